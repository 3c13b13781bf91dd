using Xamarin.Forms;

namespace SolneVo.Pages
{
    /// <summary>
    /// Stored HTML of an offline page, with its downloaded files under "key.data/" as base URL.
    /// Web links go to the router, which opens them as a new page, so this page stays.
    /// </summary>
    public class WebOfflinePage : WebViewPage
    {
        public WebOfflinePage(string html, string key)
            : base(new HtmlWebViewSource { Html = html, BaseUrl = App.FileSystem.GetBaseUrl(key + ".data/") }, u => u.StartsWith("http"))
        {
        }
    }
}
