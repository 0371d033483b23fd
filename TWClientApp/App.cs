using Xamarin.Forms;

namespace TWClientApp
{
	public class App : Application
	{
		/// <summary>
		/// MainPage is set here so a root page exists before OnStart runs.
		/// </summary>
		public App ()
		{
			// The root page of your application
			MainPage = new CameraPage();
		}

		protected override void OnStart ()
		{
		}

		protected override void OnSleep ()
        {
		}

		protected override void OnResume ()
        {
		}
	}
}
