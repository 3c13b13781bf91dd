using Xamarin.Forms;

namespace SolneVo.Pages
{
    /// <summary>
    /// Empty page titled "..."; hideNavbar also removes the navigation bar.
    /// </summary>
    public class BlankPage : ContentPage
    {
        public BlankPage(bool hideNavbar = false)
        {         
            // set the title
            Title = "...";
            if(hideNavbar)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }

            // set the blank content for page            
            Content = new StackLayout();
        }
    }
}
