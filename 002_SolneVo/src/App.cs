/*
 * Hosts the Xamarin.Forms application and keeps process-wide state in static fields: the running
 * instance, the configuration, the sync and beacon services, and a pending notification redirect.
 * The constructor installs the master page and creates the beacon service. Start and resume both
 * run UpdateData. On a first start with no local data it shows a loading page and awaits a full
 * download. Otherwise it refreshes the UI and downloads in the background, finishing through the
 * UpdateCompleted event. Server action results and notification redirects become toasts and LinkTo
 * messages that pages receive through MessagingCenter.
 */
using System;
using System.Threading.Tasks;
using SolneVo.Helpers;
using Xamarin.Forms;
using SolneVo.Service;
using Obvatra.WebApiIntefacesApp.V2.Res;
using SolneVo.Pages;
using SolneVo.Service.Models;
using Plugin.Toasts;

namespace SolneVo
{
    public class App : Application
    {
        public static String PushCurrentToken;

        public static App INSTANCE;

        public static AppConfig appConfig;

        public static String RedirectUrlOnNotification;

        public static int ScreenWidth;
        public static int ScreenHeight;

        public static bool FirstCheck4UpdatesAfterAppStartResumeDone;

        /// <summary>
        /// Returns 0.8 for screens at most 600 high and 1.0 otherwise; for example, a ScreenHeight
        /// of 568 yields 0.8.
        /// </summary>
        public static double ScaleMultiplier
        {
            get
            {
                if (ScreenHeight <= 600) return 0.8;
                return 1.0f;
            }
        }

        public static SyncImpl Sync;
        private static ISaveAndLoad _fileSystem;
        /// <summary>
        /// Resolved from DependencyService on first read and cached, so later reads reuse the same
        /// platform implementation.
        /// </summary>
        public static ISaveAndLoad FileSystem
        {
            get
            {
                if (_fileSystem == null)
                    _fileSystem = DependencyService.Get<ISaveAndLoad>();
                return _fileSystem;
            }
        }

        public static BeaconServiceImpl BeaconService;
        public MasterPage masterPage;

        /// <summary>
        /// INSTANCE and appConfig are set before the master page is built, so code reached from its
        /// constructor can already read them.
        /// </summary>
        public App(AppConfig appconfig)
        {
            INSTANCE = this;
            appConfig = appconfig;
            masterPage = new MasterPage();
            this.MainPage = masterPage;

            BeaconService = new BeaconServiceImpl();
        }

        /// <summary>
        /// Returns false when no toast notificator is registered; otherwise it returns the result
        /// of the platform's Notify call.
        /// </summary>
        public async Task<bool> ShowToast(String title, String text = "", ToastNotificationType ttype = ToastNotificationType.Warning, int seconds = 2)
        {
            var notificator = DependencyService.Get<Plugin.Toasts.IToastNotificator>();

            if (notificator == null) return false;

            return await notificator.Notify(ttype, title, text, TimeSpan.FromSeconds(seconds));
        }

        protected override void OnStart()
        {
            // The task is not awaited, so OnStart returns while the sync runs.
            this.UpdateData(AppState.IsStart).ConfigureAwait(false);

        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {
            this.UpdateData(AppState.IsResume).ConfigureAwait(false);
            BeaconService.trackBeacons(null);
        }

        /// <summary>
        /// Sync is created on the first call and kept for later starts and resumes.
        /// </summary>
        private async Task UpdateData(AppState state)
        {
            Sync = Sync ?? new SyncImpl();
            bool isInitialStart = Sync.IsInitialStart();

            // Only a start with no prior data blocks on the loading page; every resume takes the
            // background path.
            if (state == AppState.IsStart && isInitialStart)
            {
                await this.masterPage.AddPage(new LoadingPage(true), false, false);

                await Sync.DownloadAll();

                this.masterPage.UpdateUI(false);
                await this.masterPage.ShowHomepage();
                BeaconService.NotifiyDataLoaded();

                // The flag is cleared after sending, so the wizard link opens on the first app
                // start only.
                if (Settings.IsFirstAppstart)
                {
                    MessagingCenter.Send<Page, String>(masterPage, "LinkTo", "wizard.app");
                    Settings.IsFirstAppstart = false;
                }

            }
            else
            {
                this.masterPage.UpdateUI(true);
                // Removing the handler before adding it keeps it attached once, however many times
                // the app resumes.
                Sync.UpdateCompleted -= new EventHandler(Sync_UpdateCompleted);
                Sync.UpdateCompleted += new EventHandler(Sync_UpdateCompleted);

                // Not awaited; the UI is refreshed again by Sync_UpdateCompleted when the download
                // finishes.
                Sync.DownloadAll();
            }

            Check4NotificationAction();
        }

        private async void Sync_UpdateCompleted(object sender, EventArgs e)
        {
            this.masterPage.UpdateUI(false);
            BeaconService.NotifiyDataLoaded();
        }

        public async Task UpdateStatus()
        {
            await Sync.DownloadAll(false);
            this.masterPage.UpdateUI(false);
        }

        #region Handle Actions

        public static void Check4NotificationAction()
        {
            // The redirect is cleared after sending, so each stored URL is followed once.
            if (!String.IsNullOrWhiteSpace(RedirectUrlOnNotification))
            {
                MessagingCenter.Send<Page, String>(new Page(), "LinkTo", RedirectUrlOnNotification);
                RedirectUrlOnNotification = null;
            }
        }

        public async Task HandleResAction(Obvatra.WebApiIntefacesApp.V2.Res.ResAction res)
        {
            // A toast appears only when title, content and message type are all present; the type
            // number is cast directly to ToastNotificationType.
            if (res.ShowMessageContent != null && res.ShowMessageTitle != null)
            {
                if (res.ShowMessageType.HasValue)
                    INSTANCE.ShowToast(res.ShowMessageTitle, res.ShowMessageContent, (ToastNotificationType)res.ShowMessageType.Value);
            }

            if (!String.IsNullOrWhiteSpace(res.RedirectTo))
            {
                MessagingCenter.Send<Page, String>(new Page(), "LinkTo", res.RedirectTo);
            }

            if (res.customerInfo != null)
            {
                // Points are copied only when a customer is logged in, and the animation message
                // is sent after the update.
                if (res.customerInfo.Points.HasValue &&
                    Sync != null && Sync.loggedInCustomer != null)
                {
                    Sync.loggedInCustomer.Points = res.customerInfo.Points;
                    MessagingCenter.Send<Page>(new Page(), "DoPointsAnimation");
                }
            }
        }

        #endregion

        private enum AppState
        {
            IsStart,
            IsResume
        }
    }
}
