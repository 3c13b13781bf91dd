/*
 * Builds the app shell: a menu page as master and a navigation stack rooted at the home page as
 * detail, with every navigation request routed through Go. Links arrive as MSLinkTo messages or
 * from toolbar taps. Go parses the link, runs the actions that apply to every call (toasts,
 * logout, reloads), then pops to root, pushes a native page, rewrites a shortcut into a full web
 * URL and calls itself again, or pushes a web page. Other messages update the shared points
 * toolbar text and the app stream icon. The constructor calls SetRootPage first, because Go,
 * AddPage and the handlers all use navPage.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Obvatra.WebApiIntefacesApp;
using SolneVo.Helpers;
using System.Threading.Tasks;
using SolneVo.Service;
using Obvatra.WebApiIntefacesApp.V2.Res;
using System.Net;
using System.Linq;
using Plugin.Toasts;

namespace SolneVo.Pages
{
	public class MasterPage : MasterDetailPage
	{

        /// <summary>
        /// Message keys for MessagingCenter: MSLinkTo carries a link string, MSPointsUpdate a long
        /// point count and MSAppStreamUpdate no argument; MenuPage listens for the literal
        /// "ScannerUpdate" with an int beacon count.
        /// </summary>
        public const string MSLinkTo = "LinkTo";
		public const string MSPointsUpdate = "PointsUpdate";
		public const string MSScannerUpdate = "ScannerUpdate";
		public const string MSAppStreamUpdate = "AppStreamUpdate";
		public const string MSDoPointsAnimation = "DoPointsAnimation";
		/// <summary>
		/// Replaced on each SetRootPage call; every push and pop in this class goes through it.
		/// </summary>
		public NavigationPage navPage;
		/// <summary>
		/// Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so the logo
		/// is null on the third platform.
		/// </summary>
		public static ImageSource IconGlobal =  Device.OnPlatform (ImageSource.FromFile ("headerlogo.png"), ImageSource.FromFile("headerlogo.png"), null);
		public static FileImageSource IconGlobalMenu =  (FileImageSource)Device.OnPlatform (ImageSource.FromFile ("iconmenu.png"), ImageSource.FromFile("iconmenu.png"), null);
		public HomePage homePage;
      
   
		/// <summary>
		/// Two of these toolbar items are single instances added by AddToolbarInfoToPage to every
		/// page it is given, so the points handler updates the text on all of those pages at once.
		/// </summary>
		ToolbarItem InfoPointsText;
		ToolbarItem InfoPointsIcon;
		ToolbarItem AppStreamIcon;

        /// <summary>
        /// Set on every Go call that reaches AnalyseUrlActionsAlways: true only while the most
        /// recently routed link was a logout.
        /// </summary>
        public static bool CurrentRequestIsLogoutRequest = false;

		public MasterPage()
		{

			// iOS shows the app title; Android gets a single space.
			Title = Device.OnPlatform<string>(App.appConfig.AppTitle," ","");

			//Master 
			Master = new MenuPage();
            Master.Icon = Device.OnPlatform<string>("iconmenu.png","iconmenu.png","");

			homePage = new HomePage();
			homePage.Title = Title;
			Master.Title = Title;
			// Must run before any code that uses navPage, including the MSAppStreamUpdate send
			// below.
			SetRootPage(homePage);
            NavigationPage.SetTitleIcon(homePage, (FileImageSource)IconGlobal);


			/**
			 * 
			 * Incoming requests from elsewhere can be achieved by the following command:
			 * 
			 * 
			 * 
			 * MessagingCenter.Send<Page, string> (new Page (), MSLinkTo, "url");
			 * 
			 */


			MessagingCenter.Subscribe<Page,string> (this, MSLinkTo, async (sender,arg) => {
                   await Go(sender, arg);
			});


			// Marshalled to the main thread because the sender may post from a background thread.
			// With arg 120 and a HomePoints text of "Points", the text becomes "120 Points"; with
			// an empty HomePoints text it is just "120".
			MessagingCenter.Subscribe<Page,long> (this, MSPointsUpdate, (sender,arg) => {
				Device.BeginInvokeOnMainThread( () => {
					string PointsText="";
					if(!string.IsNullOrEmpty(App.Sync.Storage.Get<ResStaticTextAndStyles>("statictextandstyles").Texts["HomePoints"]))
					{
						PointsText=" "+App.Sync.Storage.Get<ResStaticTextAndStyles>("statictextandstyles").Texts["HomePoints"];
					}
					if (InfoPointsText != null) {
						InfoPointsText.Text = arg.ToString() + PointsText;
					}
				});
			});

            // Creates the icon once, then shows it only for a customer with an ID above 0 and an
            // AppStreamLastUpdate value, and removes it otherwise. The Contains check keeps the
            // icon from being added twice.
            MessagingCenter.Subscribe <Page>(this,  MSAppStreamUpdate, sender => {
                if (App.Sync != null) {


					if (AppStreamIcon == null) {
						AppStreamIcon = new ToolbarItem ("AppStream", "appstreamnormal.png", async () => await ClickOnAppStreamIcon(),ToolbarItemOrder.Default, 0);
						homePage.ToolbarItems.Add (AppStreamIcon);
					}
					

					if (
						App.Sync.loggedInCustomer != null && 
						FeUtils.GetLoggedInCustomerID(App.Sync.loggedInCustomer) > 0 && 
						App.Sync.loggedInCustomer.AppStreamLastUpdate.HasValue
						) {


						if (!homePage.ToolbarItems.Contains (AppStreamIcon)) {
							homePage.ToolbarItems.Add (AppStreamIcon);
						}


						Device.BeginInvokeOnMainThread(()=>{
							DateTime? lastclick = Settings.LastAppStreamClick;
							// If the last update is 10:00 and the stored last click is 09:00, or
							// there is no stored click, the "new" icon is shown. After
							// ClickOnAppStreamIcon stores 10:00, the normal icon returns until the
							// update time changes again.
							if(lastclick==null || App.Sync.loggedInCustomer.AppStreamLastUpdate.Value!=lastclick)
							{
								AppStreamIcon.Icon=(FileImageSource)ImageSource.FromFile("appstreamnew.png");
							}
							else
							{
								AppStreamIcon.Icon=(FileImageSource)ImageSource.FromFile("appstreamnormal.png");
							}
						});

					}
					else{
						homePage.ToolbarItems.Remove (AppStreamIcon);
					}
				}
			});


			// Sent once during construction so the icon starts in the right state; this page is
			// its own subscriber.
			MessagingCenter.Send<Page> (this, MSAppStreamUpdate);


			// Created after the initial send and labelled "0" until the first MSPointsUpdate
			// arrives. Both items route to points or login depending on login state.
			InfoPointsText = new ToolbarItem ("0", null, async () => await PointsLinkClick());
			InfoPointsIcon = new ToolbarItem ("Icon","iconpoints.png", async () => await PointsLinkClick());

		}

		async Task PointsLinkClick()
		{
			if (FeUtils.IsLoggedIn (App.Sync.loggedInCustomer)) {
				await Go (this, "points.app");
			} else {
				await Go (this, "login.app");
			}
		}

		async Task ClickOnAppStreamIcon()
		{
			Device.BeginInvokeOnMainThread(()=>{
				// Stores the current update time as seen, so the next MSAppStreamUpdate keeps the
				// normal icon until the server reports a newer time.
				Settings.LastAppStreamClick=App.Sync.loggedInCustomer.AppStreamLastUpdate.Value;
				AppStreamIcon.Icon=(FileImageSource)ImageSource.FromFile("appstreamnormal.png");
			});

			await Go (this, "appstream.app");
		}


		/// <summary>
		/// Shortcut links recurse with DisableIsWebViewCall set to true. This makes the http branch
		/// push a page even when the original sender was a WebOnlinePage.
		/// </summary>
		async Task Go(Page sender, string arg, bool DisableIsWebViewCall=false)
		{

			//Close MasterDetail
			IsPresented = false;

			//Determine, if it's the webview calling itself
			bool IsWebViewCall = (sender.GetType () == typeof (WebOnlinePage));
			if (DisableIsWebViewCall) {
				IsWebViewCall = false;
			}


			//Decode the URL and separate it in URL and QueryStrings
			Dictionary<string,string> querystringDict = new Dictionary<string, string> ();
			string urlWithOutParams = "";
			// Branch matching below uses the returned argParsed, while ParseUrl fills
			// querystringDict for the parameter checks. The raw arg is kept for the conversion
			// check and the web page URL.
			string argParsed = BeUtils.ParseUrl (arg,out urlWithOutParams, out querystringDict);

            // Conversion links are only requested in the background and are never displayed. An
            // optional redirect parameter is decoded and routed. The early return skips the
            // always-run actions for the conversion link itself.
            if (arg.ToLower().Contains("customercrm/conversion")) {
				await SyncImpl.WebGetCallAsync (arg);
				if(querystringDict.ContainsKey("redirect") && querystringDict["redirect"]!=null)
				{
					string url = WebUtility.UrlDecode(querystringDict["redirect"]);
					await Go(sender,url, false);
				}
				return;
			}
				

			//now analyse some urls that need to be execute on EVERY call, no matter what type of function it is
			await AnalyseUrlActionsAlways (arg,argParsed, querystringDict);


			/**
			 * 
			 * FUNCTIONS
			 * 
			 * *********************
			 * 
			 */

			//Start: Startpage
			if (argParsed.Contains ("startpage.app"))
			{
				// The else-if chain means only the first matching branch runs; the order decides
				// which branch wins for a link containing several keywords.
				await navPage.PopToRootAsync();
			}

			//Login
			else if (argParsed.Contains ("login.app") || (argParsed.ToLower().Contains("render/auth/login")))
			{
				var myPage = new LoginPage ();
				await AddPage (myPage, true);
			}


			// Newsletter push switch 
			else if  (argParsed.Contains("pushnewsletterswitch.app")  || (argParsed.ToLower().Contains("render/customeraction/switchnewsletter")) || (argParsed.ToLower().Contains("render/customeraction/switchpush") )) {
				if (FeUtils.IsLoggedIn (App.Sync.loggedInCustomer)) {
					PushNewsletterSwitchPage myPage = new PushNewsletterSwitchPage ();
					AddToolbarInfoToPage (myPage);
					await AddPage (myPage, true);
				} else {
					// Reroutes through the message bus; the MSLinkTo subscription then calls Go
					// with "login.app".
					MessagingCenter.Send<Page,string> (new Page (), MSLinkTo, "login.app");
				}
			}

			//REGISTER
			else if (argParsed.Contains ("register.app")) {
                string redirectUrlEnc = System.Net.WebUtility.UrlEncode(App.appConfig.CoreUrl);
                // Already URL-encoded path. Its reloadheaderafter and reloadmenuafter keys are
                // among those AnalyseUrlActionsAlways reacts to whenever a link carrying them is
                // routed.
                string redirectUrlAALEnc = "%2Frender%2Fcustomerinfo%2Fshowpage%3Fclientid%3D" + App.appConfig.ClientID + "%26tplname%3Dappwizard2%26reloadheaderafter%3D1%26reloadmenuafter%3D1";
                await Go(sender, App.appConfig.CoreUrl + "render/Auth/Register?ClientID="+App.appConfig.ClientID + "&autologin=1&returnurl=" + redirectUrlEnc + "&returnurlaal=" + redirectUrlAALEnc,true);
            }

            //VOUCHER
			else if (argParsed.Contains ("voucher.app")) {
                await Go(sender, App.appConfig.ShopUrl+"de/Shoppingcart/Cart",true);
			}

			else if (argParsed.Contains ("points.app")) {
				await Go (sender, App.appConfig.CoreUrl + "render/customerinfo/PointsOverview?ClientID=" + App.appConfig.ClientID,true);
			}
			else if (argParsed.Contains ("appstream.app")) {
				await Go (sender, App.appConfig.CoreUrl + "render/customerinfo/AppStream?ClientID=" + App.appConfig.ClientID,true);
			}


			//APPHEADER
			else if (argParsed.Contains ("appheader.app")) {
                // Reopens the menu, undoing the IsPresented = false at the top of Go.
                IsPresented = true;
			}

            //QR SCANNER
            else if (argParsed.Contains ("qrscan.app") || querystringDict.ContainsValue("qrscan.app")) {
                if (!FeUtils.IsLoggedIn(App.Sync.loggedInCustomer)) {

					await App.INSTANCE.ShowToast ("Bitte einloggen!", "", ToastNotificationType.Error, 2);
                } else {

                    // A loading page is pushed underneath the scanner. When the scanner is popped,
                    // Navpage_Popped finds this placeholder on top and pops it too, so back
                    // returns to the page before.
                    ContentPage tempPage = new LoadingInnerPage ("");
                    AddToolbarInfoToPage (tempPage);
                    await AddPage (tempPage, true);


                    var myPage = new QRScannerPage ();
                    AddToolbarInfoToPage (myPage);
                    await AddPage (myPage, true);
                }
            }


			//WIZARD
			else if (argParsed.Contains ("wizard.app")) {
				await Go (sender, App.appConfig.CoreUrl + "render/customerinfo/appstart?clientid=" + App.appConfig.ClientID,true);
			}

			//BEACONSCANNER
            else if (argParsed.Contains ("beaconscanner.app")) {

                ContentPage tempPage = new TestScannerPage ();
                AddToolbarInfoToPage (tempPage);
                await AddPage (tempPage);
            }


			//OFFLINE context, e.g. beaconactions
			else if (argParsed.Contains (".offline")) {
				// The parsed link is also the storage key for the cached HTML page.
				ContentPage tempPage = new WebOfflinePage (App.Sync.Storage.Get<ResHtmlpage> (argParsed).HtmlContent, argParsed){
                    Title = Device.OnPlatform<string>("", "Zurück", ""),
                    BackgroundColor = Color.Teal,
                };
				AddToolbarInfoToPage (tempPage);
				await AddPage (tempPage);
			}

			//ONLINE context, every url that starts with http
			else if (argParsed.StartsWith ("http") && !IsWebViewCall) {

				if (!arg.Contains ("nomenu=1")) {
					if (arg.Contains ("?")) {
						arg += "&nomenu=1";
					} else {
						arg += "?nomenu=1";
					}
				}

                ContentPage tempPage = new WebOnlinePage (arg){
                    Title = Device.OnPlatform<string>("", "Zurück", ""),
                    BackgroundColor = Color.Teal,
                };
				AddToolbarInfoToPage (tempPage);
				await AddPage (tempPage);
			}


			// Runs after whichever branch matched, including web view calls. It passes this as the
			// sender, so the decoded showurl link is never treated as a web view call.
			if (querystringDict.ContainsKey ("showurl")) {
				await Go (this, WebUtility.UrlDecode (querystringDict ["showurl"]));
			}

		}


		/// <summary>
		/// Always returns true. A "showtext" toast is an error when "showstyle" is "2" and a
		/// success otherwise, shown for 4 seconds with both texts URL-decoded.
		/// </summary>
		public async Task<bool> AnalyseUrlActionsAlways(string url, string urlWithOutParams,  Dictionary<string,string> querystringDict)
		{

			if (querystringDict.ContainsKey ("showtext")) {
				string title = "";
				ToastNotificationType type = ToastNotificationType.Success;

				if (querystringDict.ContainsKey ("showtitle")) {
					title = WebUtility.UrlDecode ( querystringDict ["showtitle"]);
				}
				if (querystringDict.ContainsKey("showstyle") && querystringDict["showstyle"]=="2")
				{
					type = ToastNotificationType.Error;
				}
				await App.INSTANCE.ShowToast (title, WebUtility.UrlDecode(querystringDict ["showtext"]), type, 4);
			}

			//CustomerLogout
            if (url.Contains ("/render/Auth/DoLogout") || querystringDict.ContainsKey("dologoutapp")) {
				CurrentRequestIsLogoutRequest = true;
                App.Sync.ChangeLoginStateFromWebview (0, "");
                Settings.RemoveSettings (false);
                DependencyService.Get<ICookieManager> (DependencyFetchTarget.GlobalInstance).UpdateAuthCookie (); 
				App.Sync.MarkBeaconActionsForReload ();
				if(App.BeaconService.beaconActionHandler != null)
				{
					App.BeaconService.beaconActionHandler.ResetAllLastActions();
				}
			} else {
				CurrentRequestIsLogoutRequest = false;
			}


			//RELOAD APP UI ELEMENTS
			if (querystringDict.ContainsKey("reloadheader") || 
				querystringDict.ContainsKey("reloadheaderafter") ||
				querystringDict.ContainsKey("reloadmenu") ||
				querystringDict.ContainsKey("reloadmenuafter") ||
				querystringDict.ContainsKey("reloadall")
			) {
				App.Sync.MarkBeaconActionsForReload ();
				await App.INSTANCE.UpdateStatus ();
			}

			return true;

		}

		void AddToolbarInfoToPage(Page p)
		{
			// Does nothing until both shared items exist.
			if (InfoPointsIcon != null && InfoPointsText != null) {
				p.ToolbarItems.Add (InfoPointsText);
				p.ToolbarItems.Add (InfoPointsIcon);
			}
		}

		void SetRootPage (Page rootPage)
		{

			// Detaches the handlers from the old stack so a replaced NavigationPage no longer
			// calls into this page.
			if(navPage!=null)
			{
				navPage.Pushed -= Navpage_Pushed;
				navPage.Popped -= Navpage_Popped;
				navPage.PoppedToRoot -= Navpage_PoppedToRoot;
			}

			navPage = new NavigationPage(rootPage);

			navPage.BarTextColor = App.appConfig.ColorDefaultForeground;
			navPage.BarBackgroundColor = App.appConfig.ColorDefaultBackground;

			navPage.Pushed += Navpage_Pushed;
			navPage.Popped += Navpage_Popped;
			navPage.PoppedToRoot += Navpage_PoppedToRoot;


			Detail = navPage;
			// Configured header colours override the default bar colours set above.
			if (App.appConfig.ColorHeaderBackground != null) {
				navPage.BarBackgroundColor = (Color)App.appConfig.ColorHeaderBackground;
			}

			if (App.appConfig.ColorHeaderForeground != null) {
				navPage.BarTextColor = (Color)App.appConfig.ColorHeaderForeground;
			}
		}

		/// <summary>
		/// With pop2rootBefore the stack returns to the home page first; a null page then leaves
		/// the user on the home page.
		/// </summary>
		public async Task AddPage (Page page, bool animated=true, bool pop2rootBefore=false)
		{
			if(pop2rootBefore)
			{
				await navPage.PopToRootAsync();
			}


			if (page != null) {
				await navPage.PushAsync (page,animated);
			}
		}

		/// <summary>
		/// Refreshes the home and menu data from storage, refreshes the auth cookie and restarts
		/// the carousel scroll when a carousel exists.
		/// </summary>
		public void UpdateUI(bool showBackgroundDownloader=false)
		{
			homePage.UpdateData ();
			((MenuPage)Master).UpdateData ();
			DependencyService.Get<ICookieManager> (DependencyFetchTarget.GlobalInstance).UpdateAuthCookie ();

            if (homePage.pagesCarousel != null) {
                homePage.pagesCarousel.StartAutoScroll ();
            }
		}

        public async Task ShowHomepage () {
            //Show Startpage
            await navPage.PopToRootAsync();
        }

		void Navpage_PoppedToRoot (object sender, NavigationEventArgs e)
		{
			
		}

		void Navpage_Popped (object sender, NavigationEventArgs e)
		{
			
			if(navPage.CurrentPage!=null)
			{
				// Compares exact types, so only a LoadingInnerPage placeholder left on top is
				// removed, without animation and on the main thread. Popping it raises Popped
				// again, which stops once a different page is on top.
				if(navPage.CurrentPage.GetType()==typeof(LoadingInnerPage))
				{
					Device.BeginInvokeOnMainThread(()=>{
						navPage.PopAsync(false);
					});
					
				}
			}

		}

		void Navpage_Pushed (object sender, NavigationEventArgs e)
		{
			
		}
			


		public void injectNavigationPos(string pos)
		{
			// Exact type checks: subclasses of either web page and all other pages are ignored.
			if (navPage.CurrentPage.GetType () == typeof(WebOfflinePage)) {
				((WebOfflinePage)navPage.CurrentPage).injectNavigationPos (pos);
			} else if (navPage.CurrentPage.GetType () == typeof(WebOnlinePage)) {
				((WebOnlinePage)navPage.CurrentPage).injectNavigationPos (pos);
			}
		}

	}
}
