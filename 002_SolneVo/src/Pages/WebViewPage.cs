using System;
using SolneVo.Controls;
using Xamarin.Forms;

namespace SolneVo.Pages
{
    /// <summary>
    /// A CookieWebView filling the page; its app links and its navigation go to the router with
    /// this page as sender. The page does not follow a navigation that keepPage holds.
    /// </summary>
    public abstract class WebViewPage : ContentPage
    {
        protected readonly CookieWebView webView;

        protected WebViewPage(WebViewSource source, Func<string, bool> keepPage)
        {
            webView = new CookieWebView
            {
                Source = source,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            webView.Callurl += (sender, e) => LinkTo(e.Url);
            webView.Navigating += (sender, e) =>
            {
                e.Cancel = keepPage(e.Url);
                LinkTo(e.Url);
            };
            Content = webView;
        }

        void LinkTo(string url)
        {
            MessagingCenter.Send<Page, string>(this, MasterPage.MSLinkTo, url);
        }

        /// <summary>
        /// Hands the beacon positions, e.g. "[8.5,47.3,2,1.25],[...]", to the page's map script.
        /// </summary>
        public void injectNavigationPos(string pos)
        {
            webView.Eval("injectNavigationPos([" + pos + "]);");
        }
    }
}
