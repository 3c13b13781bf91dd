/*
 * Provides a transparent list without separators whose rows show ResMenu.MenuEntry items as an
 * icon and title, with an optional coloured bottom border. MenuListView starts with an empty list
 * and makes a CustomMenuCell for each row. Each cell builds its views once in the constructor and
 * fills them from the bound entry whenever the binding context changes. Tapping a row broadcasts
 * the entry's LinkTo value through MessagingCenter under the "LinkTo" message, the same message
 * the home grid sends.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Obvatra.WebApiIntefacesApp.V2.Res;

namespace SolneVo.Controls
{
	public class MenuListView : ListView
	{
		public MenuListView()
		{
			ItemsSource = new List<ResMenu.MenuEntry>();
			VerticalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = Color.Transparent;
			ItemTemplate = new DataTemplate(() => { 
				return new CustomMenuCell();
			});
			SeparatorVisibility = SeparatorVisibility.None;
		}
	}


	public class CustomMenuCell : ViewCell
	{
		/// <summary>
		/// Holds the last bound entry so the tap handler can read its link.
		/// </summary>
		private ResMenu.MenuEntry me;
		Label title;
		Image icon;
		StackLayout cellWrapper;		
		StackLayout cellWrapperV;
		BoxView spacer;


		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();

			if (BindingContext != null) {
				me = BindingContext as ResMenu.MenuEntry;

				cellWrapper.BackgroundColor = Helpers.FeUtils.ToColor (me.ColorBackground);

				title.TextColor = Helpers.FeUtils.ToColor (me.ColorText);

				title.Text = me.Title;

				// Only the value 1 turns italics on; any other value turns them off again.
				if (me.IsItalic == 1){
					title.FontAttributes = FontAttributes.Italic;
				} else {
					title.FontAttributes = FontAttributes.None;
				}

				// height stays 0 unless BorderBottom contains both "#" and "px" and the text
				// before "px" parses as an integer, so "#fff 2px" gives no border because "#fff 2"
				// does not parse.
				int height = 0;
				Color color = Color.Default;

				if (me.BorderBottom != null)
				if (me.BorderBottom.Contains ("#") && me.BorderBottom.Contains ("px")) {
					// Everything before "px" is read as the height, so "12px #fff" gives 12.
					if (int.TryParse (me.BorderBottom.Substring (0, me.BorderBottom.IndexOf ("px")), out height)) {
						// The colour is taken from the first "#" to the end of the string.
						color = Helpers.FeUtils.ToColor (me.BorderBottom.Substring (me.BorderBottom.IndexOf ('#')));
						spacer.IsVisible = true;
						spacer.HeightRequest = height;
						spacer.BackgroundColor = color;
					}
				}

				// Without a border, the spacer is removed from the vertical stack and the stack's
				// height request drops from its starting 1 to 0.
				if (height == 0) {
					cellWrapperV.Children.Remove (spacer);
					cellWrapperV.HeightRequest = 0;
				}

				if (!string.IsNullOrWhiteSpace (me.ImageIcon)) {
					icon.Source = Helpers.FeUtils.ToImageSource (me.ImageIcon);
				} else {					
					icon.IsVisible = false;
				}

			}
		}

		public CustomMenuCell()
		{	
			this.Tapped += CustomMenuCell_Tapped;			

			cellWrapper = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10, 4)
			};

			title = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				FontFamily = App.appConfig.FontFamilyA,
			};

			icon = new Image {
				Aspect = Aspect.AspectFit,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest=25,
			};

			// Component Footer
			spacer = new BoxView ();

			cellWrapper.Children.Add (icon);
			cellWrapper.Children.Add (title);


			cellWrapperV = new StackLayout () {
				Orientation = StackOrientation.Vertical,
				HeightRequest=1,
				Spacing=0,
			};			
			cellWrapperV.Children.Add (cellWrapper);
			cellWrapperV.Children.Add (spacer);


			View = cellWrapperV;
		}


		void CustomMenuCell_Tapped (object sender, EventArgs e)
		{
			MessagingCenter.Send(new Page (), "LinkTo", me.LinkTo);
		}
	}
}
