/*
 * Turns a beacon scan into app actions. BeaconsFound matches each scanned beacon against the known
 * beacons by UUID, major and minor, and copies their details across. For each match, it runs every
 * stored action assigned to that beacon whose accuracy threshold the reading beats. It also pushes
 * the positions of located beacons to the master page. Time locks per action are kept in Settings:
 * type 50 and 700 actions repeat after a stored tick time, and type 701 runs once until
 * ResetAllLastActions clears its key. Check-ins go through the web API under a static flag, so
 * only one check-in loop runs at a time.
 */
using SolneVo.Helpers;
using Obvatra.WebApiIntefacesApp.V2;
using Obvatra.WebApiIntefacesApp.V2.Req;
using Obvatra.WebApiIntefacesApp.V2.Res;
using SolneVo.Pages;
using SolneVo.Service.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static Obvatra.WebApiIntefacesApp.V2.Res.ResBeaconActions;
using static Obvatra.WebApiIntefacesApp.V2.Res.ResBeacons;
using Xamarin.Forms;

namespace SolneVo.Service
{
    public class BeaconActionHandler
    {
        private List<BBeacon> _BeaconsFound;
        private List<DatBeacon> _BeaconsCore;
        /// <summary>
        /// Shared across instances and set while TryToCheckin is looping, so a check-in started by
        /// a later scan returns at once.
        /// </summary>
        private static bool AType700Running = false;

        public void BeaconsFound(List<BBeacon> BeaconsFound, List<DatBeacon> BeaconsCore)
        {
            _BeaconsFound = BeaconsFound;
            _BeaconsCore = BeaconsCore;

            StringBuilder navigatitonPosByBeacon = new StringBuilder();

            foreach (var bb in _BeaconsFound)
            {
                // UUIDs are compared case-insensitively; major and minor must match exactly.
                DatBeacon beacon = _BeaconsCore.Find(x => x.UUID.ToUpper() == bb.UUID.ToUpper() && x.Major == bb.Major && x.Minor == bb.Minor);
                if (beacon != null)
                {
                    bb.Title = beacon.Title;
                    bb.BeaconID = beacon.BeaconID;
                    bb.Longitude = beacon.Longitude;
                    bb.Latitude = beacon.Latitude;
                    bb.Floor = beacon.Floor;

                    var AllActions = App.Sync.Storage.Get<ResBeaconActions>("beaconactions");
                    if (AllActions != null && AllActions.Actions != null && AllActions.Actions.Count > 0)
                    {
                        // An action fires only for beacons it lists and when the reading's
                        // Accuracy is below the action's AtAccuracy; for example, AtAccuracy 3
                        // fires for a reading of 1.5 but not for 4.
                        var actionList = AllActions.Actions.FindAll(x => x.AssignedBeaconIDs.Contains(bb.BeaconID) && x.AtAccuracy > bb.Accuracy);
                        if (actionList != null && actionList.Count > 0)
                        {
                            foreach (var action in actionList)
                            {
                                handleBeaconAction(bb, action);
                            }
                        }
                    }

                    // Beacons with a zero latitude or longitude are left out of the position list.
                    if (bb.Latitude != 0 && bb.Longitude != 0)
                    {
                        // Commas become dots so numbers printed in a comma-decimal culture still
                        // read as decimals; for example, 8,25 becomes 8.25. Each entry ends with a
                        // comma.
                        navigatitonPosByBeacon.Append(string.Format("[{0},{1},{2},{3}],", bb.Longitude.ToString().Replace(",", "."), bb.Latitude.ToString().Replace(",", "."), bb.Floor, bb.Accuracy.ToString().Replace(",", ".")));
                    }
                }
            }

            if (navigatitonPosByBeacon.Length > 0)
            {
                // Drops the trailing comma, so the injected text is a comma-separated list of
                // bracketed entries.
                navigatitonPosByBeacon = navigatitonPosByBeacon.Remove(navigatitonPosByBeacon.Length - 1, 1);
                App.INSTANCE.masterPage.injectNavigationPos($@"{navigatitonPosByBeacon}");
            }

            UpdateTestScannerIfExists();
        }

        private void handleBeaconAction(DatBeacon beacon, DatBeaconAction action)
        {
            if (action.AType == 700 || action.AType == 50)
            {
                var repeatAction = TimeSpan.FromTicks(action.ActionRepeatableTicks);

                string key = CreateKeyActionBased(action);
                long recordedTimeLockLong = Settings.GetSetting<long>(key);
                DateTime recordedTimeLock = new DateTime(recordedTimeLockLong);

                // Runs when no lock is stored yet or the stored time has passed; a lock in the
                // future skips the action.
                if (recordedTimeLockLong == 0 || recordedTimeLock.Ticks <= DateTime.Now.Ticks)
                {
                    if (FeUtils.IsLoggedIn(App.Sync.loggedInCustomer))
                    {
                        if (action.AType == 50)
                        {
                            // The lock is written before notifying, so scans within the repeat
                            // span do nothing; for example, a repeat of one hour stores now plus
                            // one hour.
                            Settings.SetSetting<long>(key, (DateTime.Now.Add(repeatAction)).Ticks);
                            sendLocalNotification(action);
                        }

                        #region VERY COMPLEX CODE THAT TRIES A CHECKIN


                        if (action.AType == 700)
                        {
                            // Not awaited; the check-in stores its own lock once the server
                            // answers.
                            this.TryToCheckin(beacon, action, repeatAction, key);
                        }

                        #endregion
                    }
                }
            }
            else if (action.AType == 701)
            {
                if (FeUtils.IsLoggedIn(App.Sync.loggedInCustomer))
                {
                    string key = CreateKeyActionBased(action);
                    // Runs only while no value is stored for the key. The stored value is never
                    // compared to the clock, so the action stays done until its setting is
                    // removed.
                    if (Settings.GetSetting<long>(key) == 0)
                    {
                        Settings.SetSetting<long>(key, DateTime.Now.Ticks);
                        // With no message text, the redirect URL is called directly instead of
                        // showing a notification.
                        if (action.AMsg == null || action.AMsg.Length == 0)
                            SyncImpl.WebGetCallAsync(action.RedirectUrl);
                        else
                            sendLocalNotification(action);
                    }
                }
            }
        }

        private async Task<bool> TryToCheckin(DatBeacon beacon, DatBeaconAction action, TimeSpan repeatAction, string key)
        {
            if (AType700Running) return false;
            AType700Running = true;
            // Set to 0 once the API call returns, so a completed call ends the loop after one
            // pass. An exception before that point lets it count down, allowing up to 100
            // attempts.
            int repeatCheckin = 100;
            do
            {
                try
                {
                    // Defaults to now, so without a next value from the server the lock expires at
                    // once and the next scan can try again.
                    DateTime nextPossibleCall = DateTime.Now;

                    var c = new ReqCheckin();
                    c.ClientID = App.appConfig.ClientID;
                    c.CustomerID = FeUtils.GetLoggedInCustomerID(App.Sync.loggedInCustomer);
                    c.Token = FeUtils.GetLoggedInToken(App.Sync.loggedInCustomer);

                    c.OptionKey = action.RefOptionKey;
                    c.BeaconName = beacon.Title;

                    var res = await App.Sync.WebApiCallAsync<ReqCheckin, NResponse>("api/appv2/checkin", c);
                    repeatCheckin = 0;

                    if (res.errors != null && res.errors.Count > 0 && res.errors.ContainsKey("next"))
                    {
                        // The server's next value is parsed as a tick count and becomes the lock
                        // time.
                        nextPossibleCall = new DateTime(long.Parse(res.errors["next"]));
                    }

                    // The notification and the status refresh follow only a response without
                    // errors.
                    if (res.errors == null)
                        sendLocalNotification(action);

                    Settings.SetSetting<long>(key, nextPossibleCall.Ticks);

                    if (res.errors == null && App.INSTANCE != null)
                    {
                        // UpdateStatus updates the UI, so it is scheduled on the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            App.INSTANCE.UpdateStatus();
                        });
                    }
                }
                catch (Exception)
                {
                }
                repeatCheckin--;
            } while (repeatCheckin > 0);
            AType700Running = false;

            return true;
        }

        /// <summary>
        /// Joins the upper-cased UUID, major, minor and action type, for example AB12-1-2-700; here
        /// only ResetAllLastActions uses it, to remove such keys.
        /// </summary>
        public string CreateKey(DatBeacon beacon, DatBeaconAction action)
        {
            return beacon.UUID.ToUpper() + "-" + beacon.Major + "-" + beacon.Minor + "-" + action.AType;
        }

        public string CreateKeyActionBased(DatBeaconAction action)
        {
            // Joins "an", the ActionKey and the type, so ActionKey 5 with type 50 gives an5-50;
            // the time locks are stored under this key.
            return "an" + action.ActionKey + "-" + action.AType;
        }

        private void sendLocalNotification(DatBeaconAction action)
        {
            ILocalNotification ln = DependencyService.Get<ILocalNotification>();

            // The id is the action type plus the redirect URL length; for example, type 50 with a
            // 20-character URL gives 70.
            int notificationID = action.AType;
            if (!string.IsNullOrEmpty(action.RedirectUrl)) notificationID += action.RedirectUrl.Length;

            ln.Notify(new ObjNotification() { Id = notificationID, Title = action.ATitle, Text = action.AMsg, Redirect = action.RedirectUrl });
        }

        public void ResetAllLastActions()
        {
            // Does nothing until BeaconsFound has stored a core beacon list.
            if (_BeaconsCore != null)
            {
                var AllActions = App.Sync.Storage.Get<ResBeaconActions>("beaconactions");
                if (AllActions != null && AllActions.Actions != null && AllActions.Actions.Count > 0)
                {
                    foreach (var action in AllActions.Actions)
                    {
                        // The action-based key needs no beacon, so it goes once per action, even
                        // when none of the action's beacons is in the core list.
                        string keyNew = CreateKeyActionBased(action);
                        // Removals are posted to the main thread, so they may run after this
                        // method returns.
                        Device.BeginInvokeOnMainThread(() => Settings.RemoveSetting(keyNew));
                        var bList = _BeaconsCore.FindAll(x => action.AssignedBeaconIDs.Contains(x.BeaconID));
                        if (bList != null)
                        {
                            foreach (var beacon in bList)
                            {
                                string key = CreateKey(beacon, action);

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Settings.RemoveSetting(key);
                                });
                            }
                        }
                    }
                }
            }
        }

        private void UpdateTestScannerIfExists()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (TestScannerPage.INSTANCE != null)
                {
                    TestScannerPage.INSTANCE.lblTitle.Text = "Lastscan: " + DateTime.Now.ToString("mm:ss");
                    // Shows the latest scan sorted by major, then minor; the title time shows
                    // minutes and seconds only.
                    TestScannerPage.INSTANCE.lvBeacons.ItemsSource = _BeaconsFound.OrderBy(x => x.Major).ThenBy(x => x.Minor);
                }
            });
        }
    }
}
