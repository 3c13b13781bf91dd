/*
 * Provides two pages: a loading screen with a spinner and a text line, and a QR scanner page that
 * reads QR codes from the rear camera and submits them to the web API. Once a code is read, the
 * scanner stops and hands the text to ComputeResult. ComputeResult calls SendQRCode, which posts
 * the code together with the logged-in customer's ID and token. It returns either an error message
 * or an optional redirect URL. In every branch the navigation stack is then popped to its root; a
 * redirect URL is first broadcast as a "LinkTo" message.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using SolneVo.Helpers;
using Obvatra.WebApiIntefacesApp.Requests;
using Obvatra.WebApiIntefacesApp.Responses;
using SolneVo.Service;

namespace SolneVo.Pages
{
    /// <summary>
    /// Shows an activity indicator above a centered label, using the app's configured colors and
    /// font.
    /// </summary>
    public class LoadingInnerPage : ContentPage
    {
        // Dieses Label zeigt den übergebenen Text
        private Label text;

        /// <summary>
        /// The default empty text leaves only the spinner visible.
        /// </summary>
        public LoadingInnerPage(string txt = "")
        {
            // Die Hintergrundfarbe einstellen
            BackgroundColor = App.appConfig.ColorDefaultBackground;

            // Den anzuzeigenden Text erzeugen
            text = new Label()
            {
                Text = txt,
                TextColor = App.appConfig.ColorDefaultForeground,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            text.FontFamily = App.appConfig.FontFamilyA;

            // Layout
            Content = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new ActivityIndicator { IsRunning = true, IsEnabled =true, Color = App.appConfig.ColorDefaultForeground },
                    text ,
                },
                Spacing = 10,
                Padding = 5,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
        }
    }

    public class QRScannerPage : ContentPage
    {
        /// <summary>
        /// The camera view; its IsScanning and IsAnalyzing flags are switched by the scan handler
        /// and by the page's appearing and disappearing events.
        /// </summary>
        private ZXingScannerView zxing;
        private ZXingDefaultOverlay overlay;

        public QRScannerPage()
        {
            zxing = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The result event is marshalled onto the main thread, because the handler changes
            // view state, shows alerts and navigates.
            zxing.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Stop analysis until we navigate away so we don't keep reading barcodes
                    zxing.IsAnalyzing = false;
                    // Scanning is switched off before awaiting ComputeResult, so a code still in
                    // view cannot start a second submission.
                    zxing.IsScanning = false;

                    await ComputeResult(result.Text);
                });

            // Only QR codes are decoded, and only with the rear camera.
            zxing.Options = new MobileBarcodeScanningOptions()
            {
                AutoRotate = false,
                PossibleFormats = new List<ZXing.BarcodeFormat>() { ZXing.BarcodeFormat.QR_CODE },
                UseFrontCameraIfAvailable = false,
                TryHarder = true,
            };

            overlay = new ZXingDefaultOverlay()
            {
                TopText = "QR-Code",
                BottomText = "Scanner",
                ShowFlashButton = zxing.HasTorch,
            };
            overlay.FlashButtonClicked += (sender, e) =>
            {
                zxing.IsTorchOn = !zxing.IsTorchOn;
            };

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    zxing,
                    overlay
                }
            };

            Content = grid;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Scanning starts only while the page is visible and is stopped again in
            // OnDisappearing.
            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            zxing.IsScanning = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// A null or blank scan result skips the web call and shows the failure alert instead.
        /// </summary>
        public async Task ComputeResult(string result)
        {
            if (!string.IsNullOrWhiteSpace(result))
            {
                // Replaces the overlay's bottom text so the user sees progress while the request
                // runs.
                overlay.BottomText = "Analysiere Code...";    // Folgefunktiuonen und das Popup kommt abhängig von der Geschwindigkeit
                var sendResult = await SendQRCode(result);
                string error = sendResult.Item1;
                string RedirectToUrl = sendResult.Item2;
                if (string.IsNullOrEmpty(error))
                {
                    // The app status is refreshed before navigating, and only when no error came
                    // back.
                    await App.INSTANCE.UpdateStatus();
                    if (string.IsNullOrEmpty(RedirectToUrl))
                    {
                        await App.INSTANCE.masterPage.navPage.PopToRootAsync();
                    }
                    else
                    {
                        // The pop is not animated; the redirect URL then goes to whichever
                        // subscribers listen for "LinkTo" with sender type Page.
                        await App.INSTANCE.masterPage.navPage.PopToRootAsync(false);    // damit man den Begrüßungshintergrund danach kurz sehen kann
                        MessagingCenter.Send<Page, string>(new Page(), "LinkTo", RedirectToUrl);
                    }
                }
                else
                {
                    await DisplayAlert("QR-Scanner", error, "OK");
                    await App.INSTANCE.masterPage.navPage.PopToRootAsync();
                }
            }
            else
            {
                await DisplayAlert("QR-Scanner", "Scannen fehlgeschlagen", "OK");
                await App.INSTANCE.masterPage.navPage.PopToRootAsync();
            }
        }

        /// <summary>
        /// Returns (error, redirect URL). On success Item1 is null and Item2 holds the server's
        /// redirect, which may be null; on failure Item1 holds a message and Item2 is null.
        /// </summary>
        public async Task<Tuple<string,string>> SendQRCode(string code)
        {
            string retval = null;
            string RedirectToUrl = null;
            Obvatra.WebApiIntefacesApp.Requests.ReqQRCode req = new ReqQRCode()
            {
                AppPlattform = BeaconServiceImpl.BuildAppPlatformInfo(),
                ClientID = App.appConfig.ClientID
            };
            // Without a logged-in customer no request is sent and a fixed error is returned.
            if (FeUtils.IsLoggedIn(App.Sync.loggedInCustomer))
            {
                req.CustomerID = FeUtils.GetLoggedInCustomerID(App.Sync.loggedInCustomer);
                req.Token = FeUtils.GetLoggedInToken(App.Sync.loggedInCustomer);
                req.ScannedQRCode = code;

                try
                {
                    var response = await App.Sync.WebApiCallAsync<ReqQRCode, ResQRCode>("api/app/sendqrcode", req);
                    if (response.RetCode != 0)
                    {
                        // If Errors is empty, First throws, and the catch below turns that
                        // exception into a "Fehler:" message.
                        retval = response.Errors.First().Value;  // simply show the first error
                    }
                    else
                    {
                        RedirectToUrl = response.RedirectToUrl;
                    }
                }
                catch (Exception e)
                {
                    // Network and deserialization exceptions surface to the user as text instead
                    // of propagating.
                    retval = "Fehler: " + e.Message;
                }
            }
            else
            {
                retval = "Fehler: Nicht eingeloggt!";
            }

            return Tuple.Create(retval, RedirectToUrl);
        }
    }
}
