/*
 * Keeps the temperature-unit setting in the application's property dictionary: the picker is
 * filled from it when the page appears, each new selection is written back, and the dictionary is
 * saved to storage when the page disappears.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EasyWeather
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Initialize pickers with current settings.
            string temp = "°C";
            // When no unit has been stored under this key yet, the picker shows °C.
            if (Application.Current.Properties.ContainsKey(App.TEMP_KEY))
            {
                temp = (string)Application.Current.Properties[App.TEMP_KEY];
            }
            temp_picker.SelectedItem = temp;
        }

        void TempPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // Update the global settings.
            Application.Current.Properties[App.TEMP_KEY] = (string)((Picker)sender).SelectedItem;
        }

        /// <summary>
        /// Because this method is async void, whatever calls it does not wait for the save to
        /// finish.
        /// </summary>
        protected override async void OnDisappearing()
        {
            // Make sure all settings are stored.
            await Application.Current.SavePropertiesAsync();
            base.OnDisappearing();
        }
    }
}
