namespace SolneVo.Pages
{
    /// <summary>
    /// Web page at a URL. Its navigation goes on in the page and is only reported to the router,
    /// which knows this sender and leaves web links to the page itself; a conversion link, which
    /// the router only calls in the background, is not followed by the page.
    /// </summary>
    public class WebOnlinePage : WebViewPage
    {
        public WebOnlinePage(string url) : base(url, u => u.ToLower().Contains("customercrm/conversion"))
        {
        }
    }
}
