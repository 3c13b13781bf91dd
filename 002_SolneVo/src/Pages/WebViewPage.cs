using SolneVo.Controls;
using Xamarin.Forms;

namespace SolneVo.Pages
{
    /// <summary>
    /// A CookieWebView filling the page; its app links go to the router with this page as sender.
    /// </summary>
    public abstract class WebViewPage : ContentPage
    {
        protected readonly CookieWebView webView;

        protected WebViewPage(WebViewSource source)
        {
            webView = new CookieWebView
            {
                Source = source,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            webView.Callurl += (sender, e) => LinkTo(e.Url);
            Content = webView;
        }

        protected void LinkTo(string url)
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
