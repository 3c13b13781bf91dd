/*
 * Keeps a centred horizontal row of dots in step with two bindable properties. A new ItemsSource
 * rebuilds every dot, and a new SelectedItem only re-sets each dot's opacity to 1 or 0.3.
 */
using System.Collections;
using Xamarin.Forms;

namespace SolneVo.Controls
{
	/// <summary>
	/// One dot per item of ItemsSource; the dot of SelectedItem is opaque, the others faded.
	/// </summary>
	public class PagerIndicatorDots : StackLayout
	{
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(PagerIndicatorDots), null,
				propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).CreateDots());

		public static readonly BindableProperty SelectedItemProperty =
			BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PagerIndicatorDots), null,
				propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).FadeDots());

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// Read only when the dots are built, so a later change shows only after ItemsSource is set
		/// again.
		/// </summary>
		public double DotSize { get; set; }

		public Color DotColor { get; set; }

		public PagerIndicatorDots()
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.Center;
		}

		void CreateDots()
		{
			Children.Clear();
			if (ItemsSource == null) return;
			// The list is read only once here. Adding to or removing from the same list object
			// raises no change, so the row keeps its old count.
			foreach (var item in ItemsSource)
			{
				Children.Add(new BoxView { WidthRequest = DotSize, HeightRequest = DotSize, Color = DotColor });
			}
			FadeDots();
		}

		void FadeDots()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				// Indexes ItemsSource by child position, relying on the row matching the list item
				// for item, as CreateDots leaves it. If several items equal SelectedItem, all
				// their dots turn opaque.
				Children[i].Opacity = Equals(ItemsSource[i], SelectedItem) ? 1 : 0.3;
			}
		}
	}
}
