/*
 * Builds a news teaser tile: a bound image fills a white RelativeLayout, with a 40-unit title
 * strip pinned to its bottom and coloured from the stored "home" settings. Tapping the tile sends
 * the bound link through MessagingCenter as "LinkTo". The BindingContext must supply XImage,
 * TeaserTitle and Link.
 */
using System;
using Xamarin.Forms;
using SolneVo.Helpers;

namespace SolneVo.Controls
{
    public class NewsEntryView : ContentView
    {
		/// <summary>
		/// Registered under the name LinkBindet, with default "startpage.app" and one-way binding.
		/// </summary>
		public static readonly BindableProperty LinkProperty =
			BindableProperty.Create("LinkBindet", typeof(string), typeof(NewsEntryView), "startpage.app", BindingMode.OneWay);

		private void Tap_Tapped(object sender, EventArgs e)
		{
			// The sender is a new Page, so subscribers must listen for Page senders with message
			// "LinkTo"; the payload is the current LinkBindet value.
			MessagingCenter.Send<Page, string>(new Page(), "LinkTo", LinkBindet);
		}

		public string LinkBindet
		{
			get { return (string)GetValue(LinkProperty); }
			set { SetValue(LinkProperty, value); }
		}

		public NewsEntryView ()
		{

			// Rahmenlayout !White!
			RelativeLayout relativeLayoutImageFrame = new RelativeLayout {
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			//---------------------------------- W H I T E (Teaser Frame) IMAGE -------------------------------------------

			Image imageXamarin = new Image { Aspect = Aspect.AspectFill};
			imageXamarin.SetBinding(Image.SourceProperty, "XImage");
			imageXamarin.Aspect = Aspect.AspectFill;

			// The image spans the whole layout; the title strip, added later, is drawn above it.
			relativeLayoutImageFrame.Children.Add(
				view: imageXamarin,
				xConstraint: Constraint.RelativeToParent((parent) => { return parent.X;}),
				yConstraint: Constraint.RelativeToParent((parent) => { return parent.Y;}),
				widthConstraint: Constraint.RelativeToParent((parent) => { return parent.Width;}),
				heightConstraint: Constraint.RelativeToParent((parent) => { return parent.Height;})
			);

			//--------------------------------------------------------------------------------------------------

			//---------------------------------- T E A S E R   T I T L E   h e i g h t ------------------------

			int titleHeight = 40;

            // The colours are read from the stored "home" entry once, when each tile is built, and
            // are not updated afterwards.
            Label mtitle = new Label {
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				HeightRequest = titleHeight,
                TextColor = App.Sync.Storage.Get<Obvatra.WebApiIntefacesApp.V2.Res.ResHome>("home").ColorTeaserText.ToColor(),
                FontSize = 13,
                FontFamily = SolneVo.App.appConfig.FontFamilyA
            };

			mtitle.SetBinding(Label.TextProperty, "TeaserTitle");

			//-------------------------------------------------------------------------------------------

			//---------------------------------- W H I T E (Teaser Top Frame) ------------------------

			// StackLayout (Titel)!White!
			StackLayout stackTitle = new StackLayout {
				BackgroundColor = App.Sync.Storage.Get<Obvatra.WebApiIntefacesApp.V2.Res.ResHome>("home").ColorTeaserBackground.ToColor(),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(20,0),
				Children = {
					mtitle,
                
                }
			};

			// For a tile 200 units tall, Y is 200 − 40 = 160, so the strip runs from 160 to 200;
			// its height stays 40 at any size.
			relativeLayoutImageFrame.Children.Add(
				view: stackTitle,
				xConstraint: Constraint.RelativeToParent((parent) => { return parent.X;}),
				yConstraint: Constraint.RelativeToParent((parent) => { return parent.Height-titleHeight;}),
				widthConstraint: Constraint.RelativeToParent((parent) => { return parent.Width;}),
				heightConstraint: Constraint.RelativeToParent((parent) => { return titleHeight;})
			);

			//-------------------------------------------------------------------------------------------

			TapGestureRecognizer tapGestRecog = new TapGestureRecognizer();
			tapGestRecog.Tapped += Tap_Tapped;
			// The recognizer sits on the outer layout, so the whole tile is the tap target.
			relativeLayoutImageFrame.GestureRecognizers.Add (tapGestRecog);

			// The tap handler reads LinkBindet, and this binding fills it from the item's Link.
			this.SetBinding(LinkProperty, "Link");
			// Inhalt zuaweisen
			this.Content = relativeLayoutImageFrame;
		}
	}
}
