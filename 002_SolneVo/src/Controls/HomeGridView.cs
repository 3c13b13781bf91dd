/*
 * Lays out the stored home screen's navigation buttons as equal tiles in a two-column grid, each
 * tile showing an icon above a title in the button's own colours. The constructor reads the
 * ResHome record from App.Sync.Storage under the key "home" and places the tiles left to right,
 * then top to bottom. Tapping a tile plays a short shrink-and-restore animation and then
 * broadcasts the button's link through MessagingCenter under the "LinkTo" message.
 */
using System;

using Xamarin.Forms;
using Obvatra.WebApiIntefacesApp.V2.Res;

namespace SolneVo.Controls
{
	public class HomeGridView : Grid
	{

		public DateTime lastUpdate;

		public HomeGridView(DateTime lastUpdate)
		{
			this.lastUpdate = lastUpdate;


			VerticalOptions = LayoutOptions.FillAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;

			ColumnSpacing = 0;
			RowSpacing = 0;

			// Two star rows and two star columns split the grid into four equal cells.
			RowDefinitions = new RowDefinitionCollection ();
			RowDefinitions.Add ( 
				 new RowDefinition {  
					Height = new GridLength(1,GridUnitType.Star),		
				}
			);

			RowDefinitions.Add ( 
				 new RowDefinition {  
					Height = new GridLength(1,GridUnitType.Star),		
				}
			);

			ColumnDefinitions = new ColumnDefinitionCollection ();
			ColumnDefinitions.Add ( 
				 new ColumnDefinition {  
					Width = new GridLength(1,GridUnitType.Star),		
				}
			);

			ColumnDefinitions.Add ( 
				new ColumnDefinition {  
					Width = new GridLength(1,GridUnitType.Star),		
				}
			);

			// col and row move left to right and wrap after the second column, so buttons 0, 1 and
			// 2 land in cells (0,0), (1,0) and (0,1).
			int col = 0; int row = 0;
			ResHome Home = App.Sync.Storage.Get<ResHome> ("home");

			foreach (var navButton in Home.NavButtons) {
				var mainLayout = new StackLayout {
					Orientation = StackOrientation.Vertical,
					BackgroundColor = Helpers.FeUtils.ToColor(navButton.ColorBackground),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
				};

				var layout = new StackLayout {					
					VerticalOptions = LayoutOptions.CenterAndExpand,
					BackgroundColor = Helpers.FeUtils.ToColor(navButton.ColorBackground),
				};

				var label = new Label {
					Text = navButton.Title,
					TextColor = Helpers.FeUtils.ToColor(navButton.ColorText),	
					FontSize = 12,			
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Center,
					FontFamily = App.appConfig.FontFamilyA
				};

				var img = Helpers.FeUtils.ToImage(navButton.ImageIcon);
				img.HeightRequest = 50* App.ScaleMultiplier;
				img.Aspect = Aspect.AspectFit;

				layout.Children.Add (img);
				layout.Children.Add (label);

				mainLayout.Children.Add (layout);

				Children.Add (mainLayout, col, row);

				// https://forums.xamarin.com/discussion/22891/using-same-conentview-component-but-with-different-contents
				var tapGestureRecognizer = new TapGestureRecognizer ();
				// The link is carried on the recognizer's CommandParameter so that the one shared
				// Tap_Tapped handler can tell the tiles apart.
				tapGestureRecognizer.CommandParameter = navButton.LinkTo;
				tapGestureRecognizer.Tapped += Tap_Tapped;
				layout.GestureRecognizers.Add (tapGestureRecognizer);

				col += 1;

				if (col == 2) {
					col = 0;
					row += 1;
				}

			}

		}


		async void Tap_Tapped (object sender, EventArgs e)
		{
			var ly = (StackLayout)sender;
			// Reads the link back from the first recognizer on the layout, so the tap recognizer
			// must stay first in that collection.
			var lnk = ((TapGestureRecognizer)ly.GestureRecognizers[0]).CommandParameter.ToString ();
			// Both scale animations are awaited, so the message is sent only after the tap
			// feedback has finished.
			await ly.ScaleTo (0.7, 50);
			await ly.ScaleTo (1, 100);

			MessagingCenter.Send(new Page (), "LinkTo", lnk);

		}

	}
}
