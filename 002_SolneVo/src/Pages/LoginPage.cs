/*
 * Shows a Xamarin.Forms login screen and signs the user in through the web API. The constructor
 * reads cached text and style dictionaries from sync storage and builds a scrolling form: two
 * entries, a button, a spinner, a response label and two tappable labels. A button click posts the
 * credentials to the dologin endpoint. If errors come back, a message fades in; if customer info
 * comes back, the app's login state is refreshed and the page pops to root. The two labels send a
 * "LinkTo" message with an auth URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

using Xamarin.Forms;

using Obvatra.WebApiIntefacesApp;
using V2 = Obvatra.WebApiIntefacesApp.V2;

using Newtonsoft.Json;

using SolneVo.Service;

namespace SolneVo.Pages
{
    public class LoginPage : ContentPage
    {
        readonly Entry LoginUser;
        readonly Entry LoginPass;
        readonly Button LoginButton;
        /// <summary>
        /// The spinner is always running; only IsVisible is toggled, to show it during a login
        /// request.
        /// </summary>
        readonly ActivityIndicator Spinner = new ActivityIndicator { IsEnabled = true, IsVisible = false, IsRunning = true };
        readonly Label LostPass;
        readonly Label ResendMail;
        readonly Label LoginResponse;

        /// <summary>
        /// Maps text keys to display strings, read from the cached "statictextandstyles" entry.
        /// </summary>
        Dictionary<string, string> DTexts;

        /// <summary>
        /// Maps style keys to colour strings, which FeUtils.ToColor turns into colours.
        /// </summary>
        Dictionary<string, string> DStyle;

        /// <summary>
        /// Returns the stored text for key, or "N/A" when the dictionary is null or lacks the key.
        /// </summary>
        string GetText(string key)
        {
            if (DTexts != null)
            {
                if (DTexts.ContainsKey(key))
                {
                    return DTexts[key];
                }
            }
            return "N/A";
        }

        /// <summary>
        /// Returns the stored style for key, or the red hex colour "#ff0000" when the dictionary is
        /// null or lacks the key.
        /// </summary>
        string GetStyle(string key)
        {
            if (DStyle != null)
            {
                if (DStyle.ContainsKey(key))
                {
                    return DStyle[key];
                }
            }
            return "#ff0000";
        }


        public LoginPage()
        {
            DTexts = App.Sync.Storage.Get<V2.Res.ResStaticTextAndStyles>("statictextandstyles").Texts;
            DStyle = App.Sync.Storage.Get<V2.Res.ResStaticTextAndStyles>("statictextandstyles").Styles;

            BackgroundColor = App.appConfig.ColorDefaultBackground;

            LoginUser = new Entry { IsPassword = false, Placeholder = "", TextColor = App.appConfig.ColorDefaultForeground };

            LoginPass = new Entry { IsPassword = true, Placeholder = "", TextColor = App.appConfig.ColorDefaultForeground };

            LoginResponse = new Label() { Text = "", TextColor = SolneVo.Helpers.FeUtils.ToColor(GetStyle("HighlightColor")), FontFamily = App.appConfig.FontFamilyA };
            // Sets opacity to 0 at once without awaiting, so the label stays hidden until a login
            // attempt fails.
            LoginResponse.FadeTo(0, 0, null);

            LoginButton = new Button
            {
                Text = GetText("LoginButtonText"),
                TextColor = Helpers.FeUtils.ToColor(GetStyle("ButtonForeColor")),
                BackgroundColor = Helpers.FeUtils.ToColor(GetStyle("ButtonBGColor")),
                FontFamily = App.appConfig.FontFamilyA
            };

            LostPass = new Label() { Text = GetText("LoginLostPassText"), TextColor = SolneVo.Helpers.FeUtils.ToColor(GetStyle("HighlightColor")), FontFamily = App.appConfig.FontFamilyA };

            ResendMail = new Label() { Text = GetText("LoginResendMail"), TextColor = SolneVo.Helpers.FeUtils.ToColor(GetStyle("HighlightColor")), FontFamily = App.appConfig.FontFamilyA };

            // Build the page.
            this.Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(24, 14, 24, 4),
                    Spacing = 17,
                    Children =
          {
            new Label {Text=GetText("LoginTitle"),FontSize=24,FontFamily= App.appConfig.FontFamilyA,TextColor=App.appConfig.ColorDefaultForeground},

            new Label {Text=GetText("LoginTeaser"),FontSize=14,FontFamily= App.appConfig.FontFamilyA,TextColor=App.appConfig.ColorDefaultForeground },

            new StackLayout
            {
                Spacing = 8,
                Children =
                {
                    new Label{ Text = GetText("LoginField1Text"),FontFamily= App.appConfig.FontFamilyA,FontAttributes=FontAttributes.Bold,TextColor=App.appConfig.ColorDefaultForeground},
                    LoginUser,
                     new Label{ Text = GetText("LoginField2Text"),FontFamily= App.appConfig.FontFamilyA,FontAttributes=FontAttributes.Bold,TextColor=App.appConfig.ColorDefaultForeground},
                    LoginPass

                }
            },
            LoginResponse,

            LoginButton,
              Spinner,
            LostPass,
            ResendMail
          }
                }
            };

            // Events
            LoginButton.Clicked += LoginButton_Clicked;

            {
                var tapToResendMailGestureRecognizer = new TapGestureRecognizer();
                tapToResendMailGestureRecognizer.Tapped += ResendMail_Tapped;

                var tapToLostPassGestureRecognizer = new TapGestureRecognizer();
                tapToLostPassGestureRecognizer.Tapped += LostPass_Tapped;



                ResendMail.GestureRecognizers.Add(tapToResendMailGestureRecognizer);
                LostPass.GestureRecognizers.Add(tapToLostPassGestureRecognizer);

            }

            base.BackgroundImage = "background.jpg";
        }

        /// <summary>
        /// Runs one login round trip, hiding the button while the request is in flight.
        /// </summary>
        async void LoginButton_Clicked(object sender, EventArgs e)
        {
            // Hiding the button blocks further clicks until the request finishes.
            LoginButton.IsVisible = false;

            Spinner.IsVisible = true;

            var req = new V2.Req.ReqLogin
            {
                AppPlattform = BeaconServiceImpl.BuildAppPlatformInfo(),
                ClientID = App.appConfig.ClientID,
                Username = LoginUser.Text,
                Password = LoginPass.Text,
                Version = App.appConfig.Version

            };

            // A null result is treated below as an unknown error.
            var res = await App.Sync.WebApiCallAsync<V2.Req.ReqLogin, V2.Res.ResAction>("api/appv2/dologin", req);

            if (res == null)
            {
                // Dropping to 0 in 1 ms and then fading to 1 over 250 ms flashes the message
                // again, even if the label is already visible. The text is set only after the fade
                // finishes.
                await LoginResponse.FadeTo(0, 1);
                await LoginResponse.FadeTo(1, 250);
                // This fixed German string does not come from DTexts.
                LoginResponse.Text = "Unbekannter Fehler";
            }
            else
            {
                // When there are several errors, only the value of the first one is shown.
                if (res.errors != null && res.errors.Count > 0)
                {
                    await LoginResponse.FadeTo(0, 1);
                    await LoginResponse.FadeTo(1, 250);
                    LoginResponse.Text = res.errors.First().Value;
                }
                else
                if (res.customerInfo != null)
                {
                    // Stores the customer ID and token first. The following steps then reload
                    // beacon actions, refresh the auth cookie and update the status for the new
                    // login.
                    App.Sync.ChangeLoginStateFromWebview(res.customerInfo.CustomerID, res.customerInfo.Token);
                    App.Sync.MarkBeaconActionsForReload();
                    DependencyService.Get<ICookieManager>().UpdateAuthCookie();
                    await App.INSTANCE.UpdateStatus();
                    await App.INSTANCE.HandleResAction(res);

                    // Returns to the root page after a successful login.
                    await Navigation.PopToRootAsync();



                }
            }

            // Runs for every outcome, including after navigating away.
            LoginButton.IsVisible = true;
            Spinner.IsVisible = false;


        }



        private void LostPass_Tapped(object sender, EventArgs e)
        {
            // Sends a "LinkTo" message with the lost-password URL, built from CoreUrl and the
            // ClientID. Whatever subscribes to "LinkTo" opens the link.
            MessagingCenter.Send<Page, string>(this, "LinkTo", App.appConfig.CoreUrl + "render/auth/lostpass?ClientID=" + App.appConfig.ClientID);
        }

        private void ResendMail_Tapped(object sender, EventArgs e)
        {
            // Same as LostPass_Tapped, but points to the resend-verification path.
            MessagingCenter.Send<Page, string>(this, "LinkTo", App.appConfig.CoreUrl + "render/auth/resendverification?ClientID=" + App.appConfig.ClientID);
        }



    }
}
