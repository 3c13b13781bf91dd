// Stand-in for the ZXing.Net.Mobile.Forms package, which no registry here serves: the overlay's
// texts and flash button over the scanner.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Unlike the library's overlay, a Grid with dimmed bands and a red scan line, this stub only
    /// stacks two labels and a plain button.
    /// </summary>
    public class ZXingDefaultOverlay : StackLayout
    {
        readonly Label topText = new Label { HorizontalTextAlignment = TextAlignment.Center };
        readonly Label bottomText = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.EndAndExpand };
        readonly Button flashButton = new Button { Text = "Flash", IsVisible = false };

        public event EventHandler FlashButtonClicked;

        public ZXingDefaultOverlay()
        {
            Children.Add(topText);
            Children.Add(bottomText);
            Children.Add(flashButton);
            flashButton.Clicked += (sender, e) => FlashButtonClicked?.Invoke(flashButton, e);
        }

        public string TopText
        {
            get { return topText.Text; }
            set { topText.Text = value; }
        }

        public string BottomText
        {
            get { return bottomText.Text; }
            set { bottomText.Text = value; }
        }

        public bool ShowFlashButton
        {
            get { return flashButton.IsVisible; }
            set { flashButton.IsVisible = value; }
        }
    }
}
