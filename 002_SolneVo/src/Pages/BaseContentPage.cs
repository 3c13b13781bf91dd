/*
 * Base page that fills text and style dictionaries from the stored "statictextandstyles" resource,
 * offers key lookups with visible fallbacks, and sets up a hidden spinner and the default
 * background for derived pages.
 */
using System.Collections.Generic;
using SolneVo.Helpers;
using Xamarin.Forms;

namespace SolneVo.Pages
{
    public class BaseContentPage : ContentPage
    {
        private Dictionary<string, string> DTexts;
        private Dictionary<string, string> DStyle;

        protected ActivityIndicator Spinner;

        protected string GetText(string key)
        {
            // A missing key or a null dictionary yields "N/A" instead of throwing.
            if (DTexts != null && DTexts.ContainsKey(key))
            {
                return DTexts[key];
            }
            return "N/A";
        }

        protected string GetStyle(string key)
        {
            // Unknown keys or a null dictionary fall back to "#ff0000".
            if (DStyle != null && DStyle.ContainsKey(key))
            {
                return DStyle[key];
            }
            return "#ff0000";
        }

        public BaseContentPage()
        {
            DTexts = App.Sync.Storage.Get<Obvatra.WebApiIntefacesApp.V2.Res.ResStaticTextAndStyles>("statictextandstyles").Texts;
            DStyle = App.Sync.Storage.Get<Obvatra.WebApiIntefacesApp.V2.Res.ResStaticTextAndStyles>("statictextandstyles").Styles;

            // Created running but hidden, so showing it only needs IsVisible set to true.
            Spinner = new ActivityIndicator { IsEnabled = true, IsVisible = false, IsRunning = true };
            BackgroundColor = App.appConfig.ColorDefaultBackground;
        }
    }
}
