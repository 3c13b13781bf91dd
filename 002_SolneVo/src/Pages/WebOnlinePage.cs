namespace SolneVo.Pages
{
    /// <summary>
    /// Web page at a URL. Its navigation goes on in the page and is only reported to the router,
    /// which knows this sender and leaves web links to the page itself.
    /// </summary>
    public class WebOnlinePage : WebViewPage
    {
        public WebOnlinePage(string url) : base(url)
        {
            webView.Navigating += (sender, e) => LinkTo(e.Url);
        }
    }
}
