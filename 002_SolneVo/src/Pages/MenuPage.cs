/*
 * Builds the side menu: the filtered menu list plus a beacon scanner status row that a 2-second
 * timer keeps updated. "ScannerUpdate" messages record when the scanner last reported and how many
 * beacons it saw. The timer treats the scanner as inactive when no report came in the last 10
 * seconds, Bluetooth is off or no one is logged in, and then pulses the label. UpdateData, called
 * from MasterPage.UpdateUI, rebuilds the list from stored menu data according to login state and
 * admin rights.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Obvatra.WebApiIntefacesApp;
using SolneVo.Helpers;
using SolneVo.Service;
using Obvatra.WebApiIntefacesApp.V2.Res;
using Plugin.Toasts;

namespace SolneVo.Pages
{
	public class MenuPage : ContentPage
	{
		public MenuPage ()
		{
            Title = "menu";

   
			Menu = new Controls.MenuListView ();
        
				
			var layout = new StackLayout {
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children={
					new ContentView{Padding=new Thickness(0,Device.OnPlatform<int>(20,0,0),0,0)},
					Menu,
				}
			};

			CheckinActivity = new ActivityIndicator {
				IsEnabled=true,
				IsRunning = false,
				IsVisible=true,
				HeightRequest=12,
				WidthRequest=12,
			};

			checkinWrapper = new StackLayout {
				Padding = new Thickness(10,4),
				Orientation = StackOrientation.Horizontal,
			};
			CheckinScannerLabel = new Label{
        
				Text=" ",
				FontFamily=App.appConfig.FontFamilyA,

			};	

			checkinWrapper.Children.Add (CheckinScannerLabel);
			checkinWrapper.Children.Add (CheckinActivity);
      
            
			CheckinTap = new TapGestureRecognizer ();
			CheckinTap.Tapped += CheckinTap_Tapped;
			checkinWrapper.GestureRecognizers.Add (CheckinTap);
			layout.Children.Add (checkinWrapper);


			layout.Children.Add(new Controls.LoadingProgressView());

			Content = layout;

			// The int argument is the beacon count from the latest scan; the receive time marks
			// the scanner as alive.
			MessagingCenter.Subscribe<Page, int> (this, "ScannerUpdate",
				(sender,args) => {
					lastScan=DateTime.Now;
					lastBeaconsCount=args;

				});



			bstate = DependencyService.Get<IBluetoothStateService> (DependencyFetchTarget.GlobalInstance);
			// Returning true keeps the timer repeating for as long as the app runs.
			Device.StartTimer (TimeSpan.FromSeconds (2), () => {

				// If the last report came at 12:00:00, the check at 12:00:11 falls into the
				// inactive branch. Because lastScan starts at DateTime.MinValue, the row stays
				// inactive until the first report.
				if (lastScan.AddSeconds (10) < DateTime.Now || !bstate.IsBluetoothActive () || !FeUtils.IsLoggedIn(App.Sync.loggedInCustomer)) {

					// While inactive, the row is hidden only when the beacon service knows no
					// beacons.
					if(App.BeaconService==null || App.BeaconService.Beacons==null || App.BeaconService.Beacons.Count==0)
					{
						checkinWrapper.IsVisible=false;
					}
					else{
						checkinWrapper.IsVisible=true;
					}

					CheckinScannerIsActive=false;
					CheckinActivity.IsRunning=false;
                   
					CheckinScannerLabel.Text = App.Sync.Storage.GetStaticValue("ScannerInactive");
                    
					CheckinScannerLabel.TextColor=FeUtils.ToColor(App.Sync.Storage.GetStaticValue("ScannerColor1"));

					// Each 2-second tick starts a 1.9-second fade in the other direction, so the
					// label pulses between 0.2 and full opacity.
					if(CheckinScannerLabel.Opacity<=0.21)
					{
						CheckinScannerLabel.FadeTo (1, 1900,Easing.Linear);
					}
					else{
						CheckinScannerLabel.FadeTo (0.2, 1900,Easing.Linear);
					}
				
				}
				else{

					checkinWrapper.IsVisible=true;
					CheckinScannerIsActive=true;
					CheckinActivity.IsRunning=true;

					CheckinScannerLabel.FadeTo (1, 500,Easing.Linear);
					CheckinScannerLabel.Text=App.Sync.Storage.GetStaticValue("ScannerActive")+" ("+lastBeaconsCount+")";

					// A count of 0 uses the second scanner colour and any positive count the
					// third.
					if(lastBeaconsCount==0)
					{
						CheckinScannerLabel.TextColor=FeUtils.ToColor(App.Sync.Storage.GetStaticValue("ScannerColor2"));
						CheckinActivity.Color=FeUtils.ToColor(App.Sync.Storage.GetStaticValue("ScannerColor2"));
					}
					else if(lastBeaconsCount>0)
					{
						CheckinScannerLabel.TextColor=FeUtils.ToColor(App.Sync.Storage.GetStaticValue("ScannerColor3"));
						CheckinActivity.Color=FeUtils.ToColor(App.Sync.Storage.GetStaticValue("ScannerColor3"));
					}

				}

				return true;
			});

			BackgroundColor = Color.FromHex ("#064F1B");

		}

		void CheckinTap_Tapped (object sender, EventArgs e)
		{
			// Taps only explain the inactive state, with a different toast for logged-in and
			// logged-out users; an active row does nothing on tap.
			if (!CheckinScannerIsActive) {

				if(FeUtils.IsLoggedIn(App.Sync.loggedInCustomer))
				{

                    App.INSTANCE.ShowToast(App.Sync.Storage.GetStaticValue("ScannerToastTitle"),Device.OnPlatform<string>(App.Sync.Storage.GetStaticValue("ScannerToastText1"),App.Sync.Storage.GetStaticValue("ScannerToastText2"),""),ToastNotificationType.Error,2);

				}
				else{
                    App.INSTANCE.ShowToast (App.Sync.Storage.GetStaticValue ("ScannerToastTitle2"), App.Sync.Storage.GetStaticValue ("ScannerToastText3"), ToastNotificationType.Error, 2);
				}

			}
		}

		private void updateScannerData(int beaconsCount)
		{
	
		}




		public void UpdateData ()
		{
            // Copies the stored list so RemoveAll does not change the cached menu.
            var menu_ = new List<ResMenu.MenuEntry>(App.Sync.Storage.Get<ResMenu> ("menu").Menu);
            // VisibleMode 1 keeps an entry only when logged in and VisibleMode 2 only when logged
            // out. IsDevMenu 1 keeps it only for admins.
            menu_.RemoveAll (x => {
                if (x.VisibleMode == 1 && !FeUtils.IsLoggedIn(App.Sync.loggedInCustomer)) {
                    return true;
                }
                if (x.VisibleMode == 2 && FeUtils.IsLoggedIn(App.Sync.loggedInCustomer)) {
                    return true;
                }
                if (x.IsDevMenu == 1 && !FeUtils.IsAdmin(App.Sync.loggedInCustomer)) {
                    return true;
                }
                return false;
            });
			Menu.ItemsSource = menu_;

		}


		public Xamarin.Forms.ListView Menu { get; set; }

		Label CheckinScannerLabel;
		ActivityIndicator CheckinActivity;
		TapGestureRecognizer CheckinTap;
		IBluetoothStateService bstate;
		StackLayout checkinWrapper;
		bool CheckinScannerIsActive;
		DateTime lastScan = DateTime.MinValue;
		int lastBeaconsCount;



	}
}
