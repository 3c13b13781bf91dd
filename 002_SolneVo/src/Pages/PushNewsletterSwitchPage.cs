/*
 * Lets a logged-in customer see and change two server-side settings, push and newsletter, each
 * bound to a switch. Each time the page appears it fetches the current states from the web API,
 * sets the switches from them and only then attaches the Toggled handlers, so loading the states
 * sends no updates. Each toggle posts the new value as 1 or 0 to its own endpoint while that
 * switch is disabled and the spinner shows. Failures and server errors go to one shared response
 * label, and replies carrying customer info go to the app's response handler.
 */
using System;
using System.Linq;

using SolneVo.Helpers;
using SolneVo.Service;

using Plugin.Toasts;

using Xamarin.Forms;

using ZXing.Net.Mobile.Forms;

using Obvatra.WebApiIntefacesApp.V2;
using Obvatra.WebApiIntefacesApp.V2.Res;
using Obvatra.WebApiIntefacesApp.V2.Req;



namespace SolneVo.Pages
{
    public class PushNewsletterSwitchPage : BaseContentPage
    {
        private Label TextResponse;
        private Switch switchPush;
        private Switch switchNewsletter;

        public PushNewsletterSwitchPage() : base()
        {
            Spinner.IsVisible = true;
            // Both switches start disabled so they cannot be flipped before the server states are
            // known; the Appearing handler enables them.
            switchPush = new Switch
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsEnabled = false
            };
            switchNewsletter = new Switch
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsEnabled = false
            };
            TextResponse = new Label
            {
                Text = "",
                TextColor = FeUtils.ToColor(GetStyle("HighlightColor")),
                FontFamily = App.appConfig.FontFamilyA
            };
            // Drops the opacity to zero at once, so the empty label stays invisible until a
            // handler fades it in with a message.
            TextResponse.FadeTo(0, 0);

            var contentScrollViewToToogleVisiblity = new ScrollView();

            // Subscribed once in the constructor, but the handler runs on every appearance, so the
            // states are reloaded each time the page is shown.
            this.Appearing += PushNewsletterSwitchPage_Appearing;

			var stackPush = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 8,
				Children =
				{
					switchPush,
					new Label{
						Text = GetText("AppPushText2"),
						FontAttributes = FontAttributes.Bold,
						TextColor=App.appConfig.ColorDefaultForeground,
						FontFamily = App.appConfig.FontFamilyA
					}
				}
			};

			var stackNewsletter = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 8,
				Children =
				{
					switchNewsletter,
					new Label{
						Text = GetText("AppNewsletterText2"),
						FontAttributes = FontAttributes.Bold,
						TextColor=App.appConfig.ColorDefaultForeground,
						FontFamily = App.appConfig.FontFamilyA
					}
				}
			};

            contentScrollViewToToogleVisiblity.Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(24,14,24,4),
				Spacing=17,
                Children =
                {
                    new Label{
                        Text = GetText("AppNewsletterPushTitle"),
                        FontSize = 24,
                        FontAttributes = FontAttributes.None,
						TextColor=App.appConfig.ColorDefaultForeground,
						FontFamily = App.appConfig.FontFamilyA
                    },
                    new Label{
                        Text = GetText("AppPushText"),
                        FontAttributes = FontAttributes.None,
						TextColor=App.appConfig.ColorDefaultForeground,
						FontFamily = App.appConfig.FontFamilyA
                    },
                    stackPush,
                    new BoxView
                    {
                        HeightRequest=10
                    },
                    new Label{
                        Text = GetText("AppNewsletterText"),
                        FontAttributes = FontAttributes.None,
						TextColor=App.appConfig.ColorDefaultForeground,
						FontFamily = App.appConfig.FontFamilyA
                    },
                    stackNewsletter,
                    TextResponse,
                    this.Spinner
                }
            };

			Content = contentScrollViewToToogleVisiblity;
        }

        /// <summary>
        /// Sends the newsletter switch's new position to the server. The switch stays disabled
        /// during the call, so further toggles wait for the reply, and it is re-enabled with the
        /// spinner hidden whichever branch is taken.
        /// </summary>
        private async void SwitchNewsletter_Toggled(object sender, ToggledEventArgs e)
        {
            Spinner.IsVisible = true;
            switchNewsletter.IsEnabled = false;

            // Identity fields come from the app config and the logged-in customer; NewStatus is 1
            // when the switch is on and 0 when it is off.
            ReqNewsletterUpdate req = new ReqNewsletterUpdate
            {
                AppPlattform = BeaconServiceImpl.BuildAppPlatformInfo(),
                ClientID = App.appConfig.ClientID,
                CustomerID = FeUtils.GetLoggedInCustomerID(App.Sync.loggedInCustomer),
                Token = FeUtils.GetLoggedInToken(App.Sync.loggedInCustomer),
                Version = App.appConfig.Version,
                NewStatus = switchNewsletter.IsToggled == true ? (short)1 : (short)0
            };

            var res = await App.Sync.WebApiCallAsync<ReqNewsletterUpdate, ResAction>("api/appv2/donewsletterupdate", req);

            // A null reply shows a generic message, and the switch keeps the position the user
            // chose because nothing here reverts it.
            if (res == null)
            {
                // Setting the opacity to 0 over 1 ms and then fading to 1 over 250 ms makes the
                // label flash in again, even when it already shows an earlier message.
                await TextResponse.FadeTo(0, 1);
                await TextResponse.FadeTo(1, 250);
                TextResponse.Text = "Unbekannter Fehler";
            }
            else if (res.errors != null && res.errors.Count > 0)
            {
                await TextResponse.FadeTo(0, 1);
                await TextResponse.FadeTo(1, 250);
                // Only the Value of the first error entry is shown; any further errors are not
                // displayed.
                TextResponse.Text = res.errors.First().Value;
            }
            else if (res.customerInfo != null)
            {
				// Only a reply with customer info is passed on; a reply with neither errors nor
				// customer info changes nothing on screen.
				await App.INSTANCE.HandleResAction (res);
            }
            Spinner.IsVisible = false;
            switchNewsletter.IsEnabled = true;
        }

        /// <summary>
        /// Same flow as the newsletter handler, but for the push setting, posting to the push
        /// update endpoint.
        /// </summary>
        private async void SwitchPush_Toggled(object sender, ToggledEventArgs e)
        {
            Spinner.IsVisible = true;
            switchPush.IsEnabled = false;

            ReqPushUpdate req = new ReqPushUpdate
            {
                AppPlattform = BeaconServiceImpl.BuildAppPlatformInfo(),
                ClientID = App.appConfig.ClientID,
                CustomerID = FeUtils.GetLoggedInCustomerID(App.Sync.loggedInCustomer),
                Token = FeUtils.GetLoggedInToken(App.Sync.loggedInCustomer),
                Version = App.appConfig.Version,
                NewStatus = switchPush.IsToggled==true?(short)1:(short)0
            };

            var res = await App.Sync.WebApiCallAsync<ReqPushUpdate, ResAction>("api/appv2/dopushupdate", req);

			if (res == null) 
			{
				await TextResponse.FadeTo(0, 1);
				await TextResponse.FadeTo(1, 250);
				TextResponse.Text = "Unbekannter Fehler";
			} 
			else if (res.errors != null && res.errors.Count > 0) 
			{
				await TextResponse.FadeTo(0, 1);
				await TextResponse.FadeTo(1, 250);
				TextResponse.Text = res.errors.First().Value;
			} 
			else if(res.customerInfo!=null)
			{
				await App.INSTANCE.HandleResAction (res);
			}
			Spinner.IsVisible= false;
			switchPush.IsEnabled = true;
        }

        private async void PushNewsletterSwitchPage_Appearing(object sender, EventArgs e)
        {
            // Detaching first means that setting IsToggled from the fetched states below fires no
            // update requests. Together with the later re-attach, it also keeps each handler
            // subscribed once across repeated appearances.
            switchPush.Toggled -= SwitchPush_Toggled;
            switchNewsletter.Toggled -= SwitchNewsletter_Toggled;

            NRequest reqCustomer = new NRequest
            {
                AppPlattform = BeaconServiceImpl.BuildAppPlatformInfo(),
                ClientID = App.appConfig.ClientID,
                CustomerID = FeUtils.GetLoggedInCustomerID(App.Sync.loggedInCustomer),
                Token = FeUtils.GetLoggedInToken(App.Sync.loggedInCustomer),
                Version = App.appConfig.Version
            };
            // Fetches the current states by sending only the identity fields, with no new values.
            var res = await App.Sync.WebApiCallAsync<NRequest, ResCustomerStates>("api/appv2/fetchcustomerstates", reqCustomer);

            if (res == null)
            {
                await TextResponse.FadeTo(0, 1);
                await TextResponse.FadeTo(1, 250);
                TextResponse.Text = "Unbekannter Fehler";
            }
            else if (res.errors != null && res.errors.Count > 0)
            {
                await TextResponse.FadeTo(0, 1);
                await TextResponse.FadeTo(1, 250);
                TextResponse.Text = res.errors.First().Value;
            }else if(res.customerInfo!=null)
            {
                // States is looked up by the keys newsletter and push; a value of "1" turns the
                // switch on and any other value turns it off.
                switchNewsletter.IsToggled = res.States["newsletter"] == "1";
                switchPush.IsToggled = res.States["push"] == "1";
             }
            // The switches are enabled even when the fetch failed, and then they keep their
            // previous positions, which are off on first load.
            switchPush.IsEnabled = true;
            switchNewsletter.IsEnabled = true;
            Spinner.IsVisible = false;

            // The handlers are re-attached only after the switches hold their loaded positions, so
            // from here on only user changes trigger updates.
            switchPush.Toggled += SwitchPush_Toggled;
            switchNewsletter.Toggled += SwitchNewsletter_Toggled;
        }
	}
}
