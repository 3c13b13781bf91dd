/*
 * Starts the Android app by recording screen size, setting up notifications, toasts and barcode
 * scanning, then loading the shared App with its client configuration.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Plugin.Toasts;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms.Android;
using Obvatra.WebApiIntefacesApp;

namespace SolneVo.Droid
{
    /// <summary>
    /// Because size and orientation changes are declared as handled here, rotation does not
    /// recreate the activity.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", Icon = "@drawable/icon", LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // These are raw pixel counts, not density-independent units.
            App.ScreenWidth = Resources.DisplayMetrics.WidthPixels;
            App.ScreenHeight = Resources.DisplayMetrics.HeightPixels;
            
            Service.LocalNotification_Droid.SplashType = typeof(SplashActivity);
            Service.LocalNotification_Droid.MainType = typeof(MainActivity);

            DependencyService.Register<ToastNotificatorImplementation>();
            ToastNotificatorImplementation.Init(this, null);

            try
            {
                // A failure here is only logged, so startup continues.
                ZXing.Net.Mobile.Forms.Android.Platform.Init();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            AppConfig config = ClientData.ClientConfigurator.GetConfig();

            // Forms must be initialized before the App is constructed and loaded.
            Forms.Init(this, bundle);
            LoadApplication(new App(config));
        }
    }
}
