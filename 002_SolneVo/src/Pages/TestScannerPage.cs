/*
 * Builds a debug page that shows a title label above a list of beacons, each row showing a
 * BBeacon's Readable and Title values. Both controls are public and ItemsSource starts as null, so
 * the list stays empty until other code fills it. That code can reach the page through the static
 * INSTANCE, which points to the most recently constructed page.
 */
using SolneVo.Service.Models;
using Xamarin.Forms;

namespace SolneVo.Pages
{
    public class TestScannerPage : ContentPage
    {
        public Label lblTitle;
        public ListView lvBeacons;

        public static TestScannerPage INSTANCE;

        public TestScannerPage()
        {
            lblTitle = new Label { Text = "" };
            lvBeacons = new ListView()
            {
                ItemsSource = null,
                HasUnevenRows = true,
                RowHeight = 90,
                ItemTemplate = new DataTemplate(() =>
                {
                    // Row 1
                    Label lblReadableText = new Label();
                    // A typed binding to BBeacon.Readable, so each row's item must be a BBeacon.
                    lblReadableText.SetBinding<BBeacon>(Label.TextProperty, x => x.Readable);

                    // Row 2
                    Label lblTitle = new Label();
                    // This local label shadows the field of the same name, so every row gets its
                    // own label and the page's title field is left alone.
                    lblTitle.SetBinding<BBeacon>(Label.TextProperty, x => x.Title);

                    // Stacklayout
                    return new ViewCell
                    {
                        View = new StackLayout
                        {
                            Padding = new Thickness(0, 5),
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                lblReadableText,
                                lblTitle
                            }
                        }
                    };
                })
            };
            Content = new StackLayout
            {
                // Set the center position and alignment of all elements
                VerticalOptions = LayoutOptions.Center,
                // Add all of the shown elements to the layout
                Children = {
                    lblTitle,
                    lvBeacons
                }
            };
            // Assigned last, after Content is built; each new page replaces the previous
            // reference.
            INSTANCE = this;
        }
    }
}
