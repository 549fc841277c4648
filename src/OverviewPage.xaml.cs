/*
 * Shows current weather and a forecast grouped by day for one city, identified by a numeric ID.
 * The constructor and OnAppearing call GetWeather and GetForecast. Each either fetches from
 * OpenWeatherMap or reparses a string cached in Application.Current.Properties while that string
 * is under an hour old. Results go into two bindable properties that the page's bindings read.
 * OnAppearing also compares _cityID with the city ID stored in application properties and reloads
 * both when they differ, so the page follows a city change made elsewhere.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EasyWeather.Services;
using EasyWeather.Converter;
using System.Linq;

namespace EasyWeather
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : ContentPage
    {
        /// <summary>
        /// Starts as null and is filled by GetWeather; one-way, so bound views only read it.
        /// </summary>
        public static readonly BindableProperty WeatherResultProperty = BindableProperty.Create(propertyName: "WeatherResult",
                                                                                                returnType: typeof(WeatherResult),
                                                                                                declaringType: typeof (OverviewPage),
                                                                                                defaultValue: null,
                                                                                                defaultBindingMode: BindingMode.OneWay);
        public WeatherResult WeatherResult
        {
            get { return (WeatherResult)GetValue(WeatherResultProperty); }
            set 
            {
                SetValue(WeatherResultProperty, value);
                OnPropertyChanged("WeatherResult");
            }
        }

        /// <summary>
        /// Holds one group per local calendar day, as built by GroupResultsToList from the flat
        /// forecast list.
        /// </summary>
        public static readonly BindableProperty ForecastResultProperty = BindableProperty.Create(propertyName: "ForecastResult",
                                                                                                returnType: typeof(List<GroupedResults<WeatherResult>>),
                                                                                                declaringType: typeof(OverviewPage),
                                                                                                defaultValue: null,
                                                                                                defaultBindingMode: BindingMode.OneWay);
        public List<GroupedResults<WeatherResult>> ForecastResult
        {
            get { return (List<GroupedResults<WeatherResult>>)GetValue(ForecastResultProperty); }
            set 
            {
                SetValue(ForecastResultProperty, value);
                OnPropertyChanged("ForecastResult");
            }
        }

        /// <summary>
        /// A value of 0 means no city. The constructor loads nothing then, and OnAppearing skips
        /// the reload check.
        /// </summary>
        private int _cityID;

        public OverviewPage(int cityId,string cityName)
        {
            InitializeComponent();
            Title = cityName;
            _cityID = cityId;

            if(_cityID != 0)
            {
                // Both loads are async void, so the constructor returns before any data arrives,
                // and the properties fill in later.
                GetWeather(_cityID, false);
                GetForecast(_cityID, false);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The unboxing cast needs App.CITYID to be present and to hold an int, or this line
            // throws.
            var currentCityID = (int)Application.Current.Properties[App.CITYID];
            if (_cityID != 0 && currentCityID != 0 && _cityID != currentCityID)
            {
                Title = (string)Application.Current.Properties[App.CITYNAME];
                
                var cityEdited = (_cityID == currentCityID) ? false : true;

                GetWeather(currentCityID, cityEdited);
                GetForecast(currentCityID, cityEdited);
                _cityID = currentCityID;
            }

            // The ad is added only while Stack is empty, so appearing again does not stack extra
            // ads.
            if (!Stack.Children.Any())
            {
                AdView adView = new AdView();
                adView.HeightRequest = 50;
				adView.WidthRequest = 320;
                adView.HorizontalOptions = LayoutOptions.Center;
                Stack.Children.Add(adView);
            }
        }

        private async void GetWeather(int cityId,bool cityEdited)
        {
            // A missing key is treated as an empty string, which forces a network fetch below.
            var data = (Application.Current.Properties.ContainsKey(App.WEATHERDATA)) ? (string)Application.Current.Properties[App.WEATHERDATA] : "";
            // The timestamp is parsed only when cached data exists. Otherwise UtcNow is a
            // placeholder that the empty-data test already overrides.
            var dataDate = (data != "") ? DateTime.Parse((string)Application.Current.Properties[App.WEATHERDATE]) : DateTime.UtcNow;

            // Data stored at 10:00 is refetched at 11:30, because 11:00 < 11:30. A city change
            // always refetches, whatever the data's age.
            if (string.IsNullOrEmpty(data) || dataDate.AddHours(1) < DateTime.UtcNow || cityEdited)
            {
                Indi.IsRunning = true;
                Indi.IsVisible = true;
                WeatherResult = await OpenWeatherMap.GetCurrentWeatherForCity(cityId);
                Indi.IsRunning = false;
                Indi.IsVisible = false;
            }
            else
            {
                WeatherResult = OpenWeatherMap.ParseWeatherResult(data);
            }

        }

        private async void GetForecast(int cityId, bool cityEdited)
        {
            var data = (Application.Current.Properties.ContainsKey(App.FORECASTDATA)) ? (string)Application.Current.Properties[App.FORECASTDATA] : "";
            var dataDate = (data != "") ? DateTime.Parse((string)Application.Current.Properties[App.FORECASTDATE]) : DateTime.UtcNow;

            if (string.IsNullOrEmpty(data) || dataDate.AddHours(1) < DateTime.UtcNow || cityEdited)
            {
                Indi.IsRunning = true;
				Indi.IsVisible = true;
                var res = await OpenWeatherMap.GetForecastForCity(cityId);
                // The raw list is regrouped the same way on both paths, so the bound shape does
                // not depend on where the data came from.
                ForecastResult = GroupResultsToList(res); 
                Indi.IsRunning = false;
                Indi.IsVisible = false;
            }
            else
            {
                var res = OpenWeatherMap.ParseForecastResult(data);
                ForecastResult = GroupResultsToList(res); 
            }

        }

        async void SettingsClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage(),true);
        }

        void ChangeCityClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MainPage(),true);
        }

        private List<GroupedResults<WeatherResult>> GroupResultsToList(List<WeatherResult> list)
        {
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
      
            // dt is Unix seconds. For example, dt = 86400 is 1970-01-02 00:00 UTC. In UTC+2 that
            // becomes 02:00 local, keyed Jan 2; in UTC−5 it becomes 19:00 on Jan 1, keyed Jan 1.
            return list.GroupBy<WeatherResult, DateTime>(x => { DateTime dtCalc = start.AddSeconds(x.dt);
                                                                dtCalc = dtCalc.ToLocalTime();
                                                                return dtCalc.Date;
            }).Select(g => new GroupedResults<WeatherResult>(g.Key.ToString(), g.ToList())).ToList();
        }
    }
}
