/*
 * Starts the app on a navigation page showing the overview for a saved city when the persisted
 * properties hold a city ID, and on the city-entry page otherwise. The static keys name the
 * persisted entries that the pages share.
 */
using Xamarin.Forms;

namespace EasyWeather
{
	public partial class App : Application
	{
		public App ()
		{
			InitializeComponent ();

			// Only the ID key is checked; the name is read on the assumption that both were saved
			// together, as the city-entry page does.
			if (Application.Current.Properties.ContainsKey (CITYID)) {
				int CityId = (int)Application.Current.Properties [CITYID];
				string CityName = (string)Application.Current.Properties [CITYNAME];
				MainPage = new NavigationPage (new OverviewPage (CityId, CityName));
			} else {
				MainPage = new NavigationPage (new MainPage ());
			}
		}

		public static string TEMP_KEY="TempUnit";
		public static string CITYID = "CityID";
		public static string CITYNAME = "CityName";
		public static string WEATHERDATA = "WeatherData";
		public static string WEATHERDATE = "WeatherDate";
		public static string FORECASTDATA = "ForecastData";
		public static string FORECASTDATE = "ForecastDate";

		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}
}
