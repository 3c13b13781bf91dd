using Android.App;
using Android.OS;

namespace SolneVo.Droid
{
	/// <summary>
	/// Launcher: takes the redirect a tapped notification carries into App.RedirectUrlOnNotification,
	/// starts MainActivity and finishes. App.UpdateData follows the redirect once the pages exist.
	/// </summary>
	[Activity(Theme = "@style/SplashTheme", Icon = "@drawable/icon", MainLauncher = true, NoHistory = true)]
	public class SplashActivity : Activity
	{
		public const string ExtraRedirect = "redirect";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			string redirect = Intent?.GetStringExtra(ExtraRedirect);
			if (!string.IsNullOrWhiteSpace(redirect))
			{
				App.RedirectUrlOnNotification = redirect;
			}

			StartActivity(new Android.Content.Intent(this, typeof(MainActivity)));
			Finish();
		}
	}
}
