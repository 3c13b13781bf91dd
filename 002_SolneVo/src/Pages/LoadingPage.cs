/*
 * Builds a plain waiting screen: a centred label, a running activity indicator and a
 * LoadingProgressView, stacked vertically in the middle of the page.
 */
using Xamarin.Forms;
using SolneVo.Controls;

namespace SolneVo.Pages
{
	public class LoadingPage : ContentPage
	{
		private Label lbl;

		public LoadingPage(bool hideNavbar=false)
		{
			this.lbl = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "Bitte warten",
			};

            lbl.FontFamily = App.appConfig.FontFamilyA;
			
			// The navigation bar is removed only when the caller passes true; by default it stays
			// visible.
			if(hideNavbar)
				NavigationPage.SetHasNavigationBar(this, false);

			Content = new StackLayout {
				VerticalOptions = LayoutOptions.Center,
				Children = {
					this.lbl,
					new ContentView{
						Padding = new Thickness(0, 20),
						Content = new ActivityIndicator
						{
							IsEnabled=true,
							IsRunning=true,
							IsVisible=true
						}
					},
					new ContentView{
						Padding = new Thickness(30, 0),
						Content = new Controls.LoadingProgressView()
					}
				}
			};

		}
	}
}
