/*
 * Plain data holder of five string properties for a navigation button, with no behaviour or
 * validation.
 */
namespace Obvatra.WebApiIntefacesApp.V2.Res
{
    public class NavButton
    {
        public string ImageIcon { get; set; }
        public string ColorBackground { get; set; }
        public string ColorText { get; set; }
        public string Title { get; set; }
        public string LinkTo { get; set; }
    }
}
