/*
 * Lets the user type a city name and looks it up through OpenWeatherMap. After the user confirms
 * the match, it saves the city's ID and name to the app properties. It then either returns to the
 * previous page or replaces itself with that city's overview page.
 */
using System;
using EasyWeather.Services;
using Xamarin.Forms;

namespace EasyWeather
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent ();
        }

		async void OkClicked(object sender, EventArgs e){
			Indi.IsRunning = true;
			if (!String.IsNullOrEmpty (cityNameEntry.Text)) {
				City city = await OpenWeatherMap.GetCityFromJsonAsync (cityNameEntry.Text);
				if (city != null) {
					bool confirmed = await DisplayAlert ("Is this your City?", city.Name + ", " + city.Country, "Yes", "No");
					if (confirmed) {
						// Dictionary Add throws on an existing key, so the first save adds entries
						// and later saves overwrite them.
						if (!Application.Current.Properties.ContainsKey (App.CITYID)) {
							Application.Current.Properties.Add (App.CITYID, city.Id);
							Application.Current.Properties.Add (App.CITYNAME, city.Name);
						} else {
							Application.Current.Properties [App.CITYID] = city.Id;
							Application.Current.Properties [App.CITYNAME] = city.Name;
						}
						await Application.Current.SavePropertiesAsync ();

						if (Navigation.NavigationStack.Count > 1) {
							await Navigation.PopAsync ();
						} else {
							await Navigation.PushAsync (new OverviewPage (city.Id, city.Name),true);
							Navigation.RemovePage (this);
						}
					}
				}
			}
			Indi.IsRunning = false;
        }
   }
}
