/*
 * Keeps app data in step with a web API and reports beacon sightings back to it. StorageImpl
 * caches JSON files by name in memory: the first Get loads a file, and Save2Storage writes it and
 * by default drops the cached copy. SyncImpl.DownloadAll asks check4updates which areas exist and
 * compares their dates with the stored copy. It fetches each changed area, plus the external files
 * of offline pages, then saves the new area list, and it repeats while IsInitialStart finds an
 * area file missing. BeaconServiceImpl starts the Bluetooth scan from the stored beacons, passes
 * each scan result to BeaconActionHandler and posts collected sightings at most once every 300
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Obvatra.WebApiIntefacesApp;
using Obvatra.WebApiIntefacesApp.V2;
using Obvatra.WebApiIntefacesApp.V2.Req;
using Obvatra.WebApiIntefacesApp.V2.Res;
using Obvatra.WebApiIntefacesApp.V2.Dat;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using SolneVo.Helpers;
using SolneVo.Service.Models;
using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace SolneVo.Service
{
    public class BeaconServiceImpl
    {
        /// <summary>
        /// Set from the first stored beacon by NotifiyDataLoaded; RestartBTScan does nothing while
        /// it is null.
        /// </summary>
        public String BeaconDefaultUUID;
        /// <summary>
        /// Fetched and subscribed only once, the first time RestartBTScan runs with a UUID, so the
        /// BeaconFound handler is not attached twice.
        /// </summary>
        IBluetoothService bs;
        public BeaconActionHandler beaconActionHandler;

        /// <summary>
        /// Reads the "beacons" area through Storage on every access. When nothing is stored it
        /// returns a new empty list, so callers can count it without null checks.
        /// </summary>
        public List<Obvatra.WebApiIntefacesApp.V2.Res.ResBeacons.DatBeacon> Beacons
        {
            get 
            {
                ResBeacons rBeacons = App.Sync.Storage.Get<ResBeacons>("beacons");
                if (rBeacons != null && rBeacons.Beacons != null)
                {
                    return rBeacons.Beacons;
                }
                else
                {
                    return new List<Obvatra.WebApiIntefacesApp.V2.Res.ResBeacons.DatBeacon>();
                }
            }
        }

        /// <summary>
        /// Set when the object is built, so the earliest upload happens 300 seconds after
        /// construction.
        /// </summary>
        DateTime trackLastSend = DateTime.Now;
        /// <summary>
        /// Holds one entry per UUID/Major/Minor combination until it is posted or dropped.
        /// </summary>
        List<ReqBeaconsTransmit.ObjBeaconTransmit> trackedBeacons = new List<ReqBeaconsTransmit.ObjBeaconTransmit>();
        /// <summary>
        /// Counts failures in a row while building an upload; reset after each successful send.
        /// </summary>
        int trackExceptions;

        public BeaconServiceImpl()
        {

        }

        /// <summary>
        /// Call after the beacons area has been stored. With no stored beacons the scan is not
        /// started.
        /// </summary>
        public void NotifiyDataLoaded()
        {
            if (Beacons.Count > 0)
            {
                BeaconDefaultUUID = Beacons.First().UUID;
                RestartBTScan();
            }
        }

        public void RestartBTScan()
        {
            // Runs on the main thread, where the platform Bluetooth service is fetched and
            // started.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
            {
                if (BeaconDefaultUUID != null)
                {
                    if (bs == null) 
                    {
                        bs = DependencyService.Get<IBluetoothService>(); 
                        bs.BeaconFound += bs_BeaconFound; 
                    }      
                    bs.Startscan(BeaconDefaultUUID);
                }
            });
        }
        
        /// <summary>
        /// Merges sightings by UUID, Major and Minor: a known beacon gets a new LastSeen and a
        /// higher Count, and an unknown one is added. Example: the same beacon seen in 3 scans
        /// within 300 seconds is sent as one entry.
        /// </summary>
        public void trackBeacons(List<BBeacon> BeaconsOrdered)
        {
            if (BeaconsOrdered != null)
            {
                foreach (BBeacon b in BeaconsOrdered)
                {
                    ReqBeaconsTransmit.ObjBeaconTransmit entry = trackedBeacons.Find(x => x.UUID == b.UUID && x.Major == b.Major && x.Minor == b.Minor);
                    if (entry != null) { entry.LastSeen = DateTime.Now; entry.Count++; }
                    else
                    {
                        trackedBeacons.Add(new ReqBeaconsTransmit.ObjBeaconTransmit() { LastSeen = DateTime.Now, UUID = b.UUID, Major = b.Major, Minor = b.Minor });
                    }                
                }
            }
            // trackLastSend only moves when something is sent. After a quiet spell, the next
            // sighting is therefore posted at once.
            if (trackLastSend.AddSeconds(300) <= DateTime.Now)
            {
                if (trackedBeacons.Count > 0)
                {
                    trackLastSend = DateTime.Now;
                    try
                    {
                        var req = new ReqBeaconsTransmit()
                        {
                            AppPlattform = BuildAppPlatformInfo(),
                            Version = App.appConfig.Version,
                            ClientID = App.appConfig.ClientID,
                            CustomerID = App.Sync.loggedInCustomer.GetLoggedInCustomerID()
                        };
                        req.beacons = trackedBeacons;
                        // WebApiCallAsync serializes the request before its first await, so the
                        // list is already captured as JSON when Clear runs next. WebApiCallAsync
                        // catches its own errors, so the catch below only sees exceptions from
                        // building the request.
                        App.Sync.WebApiCallAsync<ReqBeaconsTransmit, NResponse>("api/appv2/dobeaconstransmit", req);
                        trackExceptions = 0;
                        trackedBeacons.Clear();
                    }
                    catch (Exception ex)
                    {
                        trackExceptions++;
                        // Example: with a failure on each of four 300-second attempts, the fourth
                        // one drops all collected sightings so the list cannot grow without limit.
                        if (trackExceptions >= 4)
                        {
                            trackExceptions = 0;
                            trackedBeacons.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles each scan result. The action handler is created on first use and gets a copy of
        /// the scan list together with the stored beacons. ScannerUpdate reports the scan count
        /// even when it is 0, but only non-empty results are tracked.
        /// </summary>
        void bs_BeaconFound(object sender, BeaconFoundEventArgs e)
        {
            if (beaconActionHandler == null)
            {
                beaconActionHandler = new BeaconActionHandler();
            }

            if (e.Data != null)
            {
                var orderedBeacons = e.Data.ToList<BBeacon>();
                beaconActionHandler.BeaconsFound(orderedBeacons, Beacons);
                
                MessagingCenter.Send<Xamarin.Forms.Page, int>(App.INSTANCE.masterPage, "ScannerUpdate", e.Data.Count);
                if (orderedBeacons.Count > 0)
                {
                    trackBeacons(orderedBeacons);
                }
            }
        }

        static public String BuildAppPlatformInfo()
        {
            // Example: an Android device gives "Android " followed by the configured PlatformInfo.
            return Device.OS.ToString() + " " + App.appConfig.PlatformInfo;
        }


    }

    /// <summary>
    /// JSON helpers built on Newtonsoft.Json, used by StorageImpl to write and read files.
    /// </summary>
    public static class SaL
    {
            public static string ToJsonString(this NResponse val)
            {
                return JsonConvert.SerializeObject(val);
            }

            public static T ToObjFromJsonString<T>(this string val)
            {
                if (val == null) { return default (T); }
                return JsonConvert.DeserializeObject<T>(val);
            }
        
    }

    public class StorageImpl
    {
        /// <summary>
        /// Caches objects under their storage name. Get returns the cached instance itself, so
        /// changes made to it stay in memory until the name is evicted or saved.
        /// </summary>
        private Dictionary<String, Object> dataInMemory = new Dictionary<String, Object>();
        public void RefreshStorage(string name)
        {
            dataInMemory.Remove(name);
        }

        /// <summary>
        /// The cast requires callers to use the same T for a name as the one it was cached with;
        /// otherwise it throws InvalidCastException.
        /// </summary>
        public T Get<T>(string name)
        {
            if (!dataInMemory.ContainsKey(name))
            {
                T t = App.FileSystem.LoadText(name).ToObjFromJsonString<T>();
                // When the file is missing or yields null, nothing is cached, so the next Get
                // tries the file again.
                if (t == null) { return default (T);}
                dataInMemory.Add(name, t);
            }
            return (T)dataInMemory[name];
        }

        /// <summary>
        /// Returns null on success, or an error text on failure. T must derive from NResponse,
        /// because the casts below rely on that.
        /// </summary>
        public string Save2Storage<T>(T data, string name, bool CleanMemory = true)
        {
            if (data == null) { return "Download failed!"; }
            // A response that carries server errors is not written; the first error's Value is
            // returned as the message.
            if ((data as NResponse).errors != null) { return (data as NResponse).errors.First().Value; }
            App.FileSystem.SaveData(name, (data as NResponse).ToJsonString(), true);
            // Evicting the name makes the next Get reload the file just written, rather than
            // return an older cached object.
            if (CleanMemory) { this.RefreshStorage(name); }
            return null;
        }

        /// <summary>
        /// Looks up a text from the statictextandstyles area and returns "N/A" when the area or the
        /// key is absent.
        /// </summary>
        public string GetStaticValue(String key)
        {
            ResStaticTextAndStyles rs = this.Get<ResStaticTextAndStyles>("statictextandstyles");
            if (rs != null && rs.Texts != null && rs.Texts.ContainsKey(key))
            {
                return rs.Texts[key];
            }
            else
            {
                return "N/A";
            }
        }
            
    }

    public class SyncImpl
    {

        public StorageImpl Storage = new StorageImpl();
        /// <summary>
        /// Result of the latest IsInitialStart call. DownloadAll uses it to decide whether to show
        /// a toast for storage errors. It starts as true.
        /// </summary>
        bool IsInitialStartLastCheck = true;
        /// <summary>
        /// Raised once DownloadAll leaves its loop; it is not raised on the early return after
        /// check4updates.
        /// </summary>
        public event EventHandler UpdateCompleted;

        public DatCustomer loggedInCustomer
        {
            // With no stored customer, each call returns a new empty DatCustomer, and changes to
            // that object are not kept.
            get 
            {
                ResCheck4Updates cheAll = Storage.Get<ResCheck4Updates>("check4updates");
                if (cheAll == null || cheAll.customerInfo == null)
                {
                    return new DatCustomer();
                }
                else
                {
                    return cheAll.customerInfo;
                }
            }
            // Needs check4updates to be stored already. It changes only the cached object; nothing
            // here writes it to file.
            set 
            {
                ResCheck4Updates cheAll = Storage.Get<ResCheck4Updates>("check4updates");
                cheAll.customerInfo = value;
            }
        }

        /// <summary>
        /// A null argument leaves its field unchanged. The result is saved to file, which also
        /// drops the cached copy.
        /// </summary>
        public void ChangeLoginStateFromWebview(long? CustomerID, string Token)
        {
            // Before the first sync stores check4updates, an empty one without areas holds the
            // login state; IsInitialStart still counts it as an initial start.
            ResCheck4Updates cheAll = Storage.Get<ResCheck4Updates>("check4updates") ?? new ResCheck4Updates { Areas = new List<ResCheck4Updates.Area>() };
            if (cheAll.customerInfo == null) 
            {
                cheAll.customerInfo = new DatCustomer(); 
            }           
            if (CustomerID != null)
            {
                cheAll.customerInfo.CustomerID = CustomerID;
            }
            if (Token != null)
            {
                cheAll.customerInfo.Token = Token;
            }

            // A CustomerID of 0 with an empty token counts as a logout. Example: (0, "") clears
            // points and first name and sends PointsUpdate 0, while (5, "x") only stores the new
            // id and token.
            if (CustomerID == 0 && Token == "")
            {
                cheAll.customerInfo.Points = 0;
                cheAll.customerInfo.Firstname = "";
                MessagingCenter.Send<Xamarin.Forms.Page, long>(new Page(), "PointsUpdate", 0);
            }

            Storage.Save2Storage<ResCheck4Updates>(cheAll, "check4updates");
        }

        /// <summary>
        /// Example: with areas menu and news where the file "news" is missing, this returns true,
        /// and DownloadAll keeps looping.
        /// </summary>
        public bool IsInitialStart()
        {            
            ResCheck4Updates cheAll = Storage.Get<ResCheck4Updates>("check4updates");
            if (cheAll == null || cheAll.Areas.Count == 0)
            {
                IsInitialStartLastCheck = true;
                return IsInitialStartLastCheck;
            }
            foreach (var item in cheAll.Areas)
            {
                if (!App.FileSystem.FileExists(item.Name))
                {
                    IsInitialStartLastCheck = true;
                    return IsInitialStartLastCheck;
                }
            }
            IsInitialStartLastCheck = false;
            return IsInitialStartLastCheck;
        }

        /// <summary>
        /// ProgressUpdater tuples sent here are (0,99) at the start, (1, area count) once the areas
        /// are known, (-1, new total) when an offline page adds files, (i + iSub, 0) as steps
        /// finish, and (10,10) at the end.
        /// </summary>
        async public Task DownloadAll(bool breakAfterCheck4updates = false)
        {
            // Repeats the full sync, after a pause of 5 seconds, while IsInitialStart reports
            // missing area files, so a first start keeps trying until every area is on disk.
            do
            {
                MessagingCenter.Send<SyncImpl, Tuple<int, int>>(this, "ProgressUpdater", new Tuple<int, int>(0, 99));
                var reqinit = App.appConfig.GetNRequest(loggedInCustomer.GetLoggedInCustomerID(), loggedInCustomer.GetLoggedInToken());
                reqinit.AppPlattform = BeaconServiceImpl.BuildAppPlatformInfo();
                reqinit.PushNotificationToken = App.PushCurrentToken;

                // Set before the request, so it is true even when the call fails.
                App.FirstCheck4UpdatesAfterAppStartResumeDone = true;
                var rCheck4Updates = await WebApiCallAsync<NRequest, ResCheck4Updates>("api/appv2/check4updates", reqinit);

                // Returns before any area is fetched or saved, skipping the final progress message
                // and UpdateCompleted.
                if (breakAfterCheck4updates) {   return;} // e.g. Push received

                // A null result means a failed or unsuccessful call; the loop then only checks
                // IsInitialStart again.
                if (rCheck4Updates != null)
                {                    
                    int ProgressViewMax = rCheck4Updates.Areas.Count;
                    int iSub = 0;

                    MessagingCenter.Send<SyncImpl, Tuple<int, int>>(this, "ProgressUpdater", new Tuple<int, int>(1, ProgressViewMax));
                    // On server errors, a toast shows the first one and nothing is stored.
                    if (rCheck4Updates.errors != null)
                    {
                        var err = rCheck4Updates.errors.First();
                        await App.INSTANCE.ShowToast("Download Fehler", err.Value, Plugin.Toasts.ToastNotificationType.Error, 2);
                    }
                    else
                    {
                        // Read before the new list is saved, because the date comparisons below
                        // need the previous state.
                        var oldCheck4Updates = Storage.Get<ResCheck4Updates>("check4updates");
                        int i=1;
                        foreach (var item in rCheck4Updates.Areas)
                        {
                            ResCheck4Updates.Area entry = null;
                            if (oldCheck4Updates != null)
                            {
                                entry = oldCheck4Updates.Areas.Find(x => x.Name == item.Name);
                            }
                            //Aktualisieren?
                            if (entry == null || (entry.LastUpdate != item.LastUpdate) || !App.FileSystem.FileExists(item.Name))
                            {
                                // Reached for a new area, a changed server date or a missing file.
                                // An area whose name matches none of the branches below downloads
                                // nothing and leaves StorageError null.
                                string StorageError = null;
                                //Welche Art von Download?
                                if (item.Name == "menu")
                                {
                                    var resArea = await WebApiCallAsync<NRequest, ResMenu>("api/appv2/getmenu", reqinit);
                                    StorageError = Storage.Save2Storage<ResMenu>(resArea, item.Name);
                                }
                                else if (item.Name == "news")
                                {
                                    var resArea = await WebApiCallAsync<NRequest, ResNews>("api/appv2/getnews", reqinit);
                                    StorageError = Storage.Save2Storage<ResNews>(resArea, item.Name);
                                }
                                else if (item.Name == "statictextandstyles")
                                {
                                    var resArea = await WebApiCallAsync<NRequest, ResStaticTextAndStyles>("api/appv2/getstatictextandstyles", reqinit);
                                    StorageError = Storage.Save2Storage<ResStaticTextAndStyles>(resArea, item.Name);
                                }
                                else if (item.Name == "home")
                                {
                                    var resArea = await WebApiCallAsync<NRequest, ResHome>("api/appv2/gethome", reqinit);
                                    StorageError = Storage.Save2Storage<ResHome>(resArea, item.Name);
                                }
                                else if (item.Name == "beacons")
                                {
                                    var resArea = await WebApiCallAsync<NRequest, ResBeacons>("api/appv2/getbeacons", reqinit);
                                    StorageError = Storage.Save2Storage<ResBeacons>(resArea, item.Name);
                                }
                                else if (item.Name == "beaconactions")
                                {
                                    var resArea = await WebApiCallAsync<NRequest, ResBeaconActions>("api/appv2/getbeaconactions", reqinit);
                                    StorageError = Storage.Save2Storage<ResBeaconActions>(resArea, item.Name);
                                }
                                else if (item.Name.EndsWith(".offline"))
                                {
                                    // Offline pages reuse the base request data and add the area
                                    // name as Pagekey.
                                    var reqPage = new ReqHtmlpage();
                                    reqPage.SetBaseData(reqinit);
                                    reqPage.Pagekey = item.Name;
                                    var resPage = await WebApiCallAsync<NRequest, ResHtmlpage>("api/appv2/gethtmlpage", reqPage);

                                    // carfinder.offline never fetches external files; other pages
                                    // fetch theirs before the page itself is saved.
                                    if (item.Name != "carfinder.offline" && resPage != null && resPage.ExtFiles != null && resPage.ExtFiles.Count > 0)
                                    {
                                        MessagingCenter.Send<SyncImpl, Tuple<int, int>>(this, "ProgressUpdater", new Tuple<int, int>(-1, ProgressViewMax + resPage.ExtFiles.Count));
                                        foreach (var file2DL in resPage.ExtFiles)
                                        {
                                            iSub++;
                                            bool downloadFile = false;
                                            var folder = item.Name + ".data" + "/";
                                            // Example: area "shop.offline" with LocalUrl
                                            // "img/a.png" saves to "shop.offline.data/img/a.png".
                                            string localFilePath = folder + file2DL.LocalUrl;
                                            // Compares against the page saved by the previous
                                            // sync. A file is fetched when it is new there, its
                                            // date changed, or its local copy is missing.
                                            var page = Storage.Get<ResHtmlpage>(item.Name);
                                            if (page == null)
                                            {
                                                downloadFile = true;
                                            }
                                            else
                                            {
                                                var entryFile = page.ExtFiles?.Find(x => x.DownloadUrl == file2DL.DownloadUrl);
                                                if (entryFile == null || (entryFile.LastUpdate != file2DL.LastUpdate) || !App.FileSystem.FileExists(localFilePath))
                                                {
                                                    downloadFile = true;
                                                }
                                            }

                                            // Files whose LocalUrl fails the path check are
                                            // skipped without a message, but they still advance
                                            // the progress.
                                            if (downloadFile && IsRelativePathWithinFolder(file2DL.LocalUrl))
                                            {
                                                var client = new HttpClient();
                                                try
                                                {
                                                    App.FileSystem.CreateFolders(folder);
                                                    var localFile = await client.GetByteArrayAsync(file2DL.DownloadUrl);
                                                    App.FileSystem.SaveData(localFilePath, localFile, false);
                                                }
                                                catch (Exception)
                                                {
                                                    // The stored page then lacks this file's date and the area
                                                    // matches no server date, so the next sync fetches the file.
                                                    file2DL.LastUpdate = null;
                                                    item.LastUpdate = DateTime.MinValue;
                                                }
                                            }
                                            MessagingCenter.Send<SyncImpl, Tuple<int, int>>(this, "ProgressUpdater", new Tuple<int, int>(i + iSub, 0));
                                        }
                                    }
                                    
                                    // Saved after the file loop, so the stored page keeps the
                                    // cleared dates of any files that failed.
                                    StorageError = Storage.Save2Storage<ResHtmlpage>(resPage, item.Name);
                                }
                                                                
                                // Fehler im Storage?
                                if (StorageError != null)
                                {
                                    // The toast appears only while the last IsInitialStart check
                                    // reported an initial start; later syncs fail without a
                                    // message.
                                    if (IsInitialStartLastCheck)
                                    {
                                        await App.INSTANCE.ShowToast("Download Fehler", item.Name + " " + StorageError, Plugin.Toasts.ToastNotificationType.Error, 2);
                                    }
                                    // Stops processing further areas; this one and the later ones
                                    // are saved below with a date that matches no server date, so
                                    // the next sync fetches them again.
                                    foreach (var rest in rCheck4Updates.Areas.Skip(i - 1)) { rest.LastUpdate = DateTime.MinValue; }
                                    // i is the 1-based position of the current area. Example: with
                                    // areas menu, news and home and a failure on news, i is 2, so
                                    // Skip(1) marks news and home.
                                    break;
                                }
                                
                            }
                            i++;
                            // i + iSub counts finished areas plus external files seen so far,
                            // matching the extended total sent earlier.
                            MessagingCenter.Send<SyncImpl, Tuple<int, int>>(this, "ProgressUpdater", new Tuple<int, int>(i + iSub, 0));
                        }
                        /** Nach Downloads den neuen Storagestate abspeichern **/
                        Storage.Save2Storage<ResCheck4Updates>(rCheck4Updates, "check4updates");

                        //Ergebnis senden.
                        if (App.INSTANCE.masterPage != null)
                        {
                            // Sent only when the master page exists.
                            MessagingCenter.Send<Xamarin.Forms.Page>(App.INSTANCE.masterPage, "AppStreamUpdate");
                        }
                    }
                }
                // Waits only while the start still counts as initial; the loop condition then
                // reads the storage again.
                if (IsInitialStart()) { await Task.Delay(5000); }
            } while (IsInitialStart());
            MessagingCenter.Send<SyncImpl, Tuple<int, int>>(this, "ProgressUpdater", new Tuple<int, int>(10, 10));
            if (UpdateCompleted != null) { UpdateCompleted(this, EventArgs.Empty); }
        }

        private void DownloadFile()
        {
            
        }

        /// <summary>
        /// Rejects empty paths, rooted paths, drive or scheme colons and any ".." segment. Example:
        /// "img/a.png" passes, while "../a", "/a", "C:a" and "img\..\a" fail.
        /// </summary>
        private static bool IsRelativePathWithinFolder(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) { return false; }
            if (relativePath.StartsWith("/") || relativePath.StartsWith("\\") || relativePath.Contains(":")) { return false; }
            foreach (var segment in relativePath.Split('/', '\\'))
            {
                if (segment == "..") { return false; }
            }
            return true;
        }

        /// <summary>
        /// Sets the beaconactions date to DateTime.MinValue, which matches no server date, so the
        /// next DownloadAll fetches that area again. The cached actions are also dropped so they
        /// are reread from file.
        /// </summary>
        public void MarkBeaconActionsForReload()
        {
            ResCheck4Updates cheAll = Storage.Get<ResCheck4Updates>("check4updates");
            if (cheAll != null)
            {
                int entryIndex = cheAll.Areas.FindIndex(x => x.Name == "beaconactions");
                if (entryIndex != -1)
                {
                    cheAll.Areas[entryIndex].LastUpdate = DateTime.MinValue;
                    Storage.Save2Storage<ResCheck4Updates>(cheAll, "check4updates");
                    Storage.RefreshStorage("beaconactions");
                }
            }            
        }

        /// <summary>
        /// POSTs req as JSON to CoreUrl plus reqpath with a 10-second timeout and no caching. Any
        /// failure, including a non-success status, a timeout or bad JSON, returns default(S), so
        /// callers only ever see null for errors.
        /// </summary>
        public async Task<S> WebApiCallAsync<Q, S>(string reqpath, Q req)
        {
            try
            {
                var client = new HttpClient
                {
                    BaseAddress = new Uri(App.appConfig.CoreUrl)
                };
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.Timeout = TimeSpan.FromSeconds(10);
                client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                {
                    NoCache = true
                };

                HttpContent content = new StringContent(JsonConvert.SerializeObject(req), System.Text.Encoding.UTF8, "application/json");
            
                var response = await client.PostAsync(reqpath, content);
                if (response.IsSuccessStatusCode)
                {
                    string serializedResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<S>(serializedResult);
                }
                else
                {
                    return default(S); // Other error
                }
            }
            catch (Exception e)
            {
                return default(S); // No Internet
            }
        }

        /// <summary>
        /// GETs a string from CoreUrl with a 10-second timeout and returns null on any failure.
        /// </summary>
        static public async Task<String> WebGetCallAsync(string reqpathAndQuery)
        {
            try
            {
                var client = new HttpClient
                {
                    BaseAddress = new Uri(App.appConfig.CoreUrl),
                    Timeout = TimeSpan.FromSeconds(10),
                    DefaultRequestHeaders = { CacheControl = new CacheControlHeaderValue { NoCache = true } }
                };
                return await client.GetStringAsync(reqpathAndQuery);

            }
            catch (Exception e)
            {
                return null; // Other errors
            }
        }



    }

    
}
