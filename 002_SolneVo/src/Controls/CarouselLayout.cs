using System;
using System.Collections;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolneVo.Controls
{
	/// <summary>
	/// Horizontal scroller with one view per item of ItemsSource, made from ItemTemplate with the
	/// item as BindingContext. SelectedItem follows the item shown, and setting it scrolls there.
	/// </summary>
	public class CarouselLayout : ScrollView
	{
		/// <summary>
		/// The dots are a separate PagerIndicatorDots; the app uses no built-in indicator.
		/// </summary>
		public enum IndicatorStyleEnum
		{
			None
		}

		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselLayout), null,
				propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).CreateItemViews());

		public static readonly BindableProperty SelectedItemProperty =
			BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CarouselLayout), null, BindingMode.TwoWay,
				propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).ScrollToSelectedItem());

		readonly StackLayout stack;
		bool autoScrollStarted;
		bool followingScroll;
		Task pendingScroll;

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

		public DataTemplate ItemTemplate { get; set; }

		public IndicatorStyleEnum IndicatorStyle { get; set; }

		public CarouselLayout()
		{
			Orientation = ScrollOrientation.Horizontal;
			stack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
			Content = stack;
			Scrolled += CarouselLayout_Scrolled;
		}

		/// <summary>
		/// Moves SelectedItem to the next item every 4 seconds, wrapping to the first. Only the
		/// first call starts the timer.
		/// </summary>
		public void StartAutoScroll()
		{
			if (autoScrollStarted) return;
			autoScrollStarted = true;
			Device.StartTimer(TimeSpan.FromSeconds(4), () =>
			{
				if (ItemsSource != null && ItemsSource.Count > 0)
				{
					SelectedItem = ItemsSource[(ItemsSource.IndexOf(SelectedItem) + 1) % ItemsSource.Count];
				}
				return true;
			});
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			foreach (var view in stack.Children)
			{
				view.WidthRequest = width;
			}
		}

		void CreateItemViews()
		{
			stack.Children.Clear();
			if (ItemsSource == null || ItemTemplate == null) return;
			foreach (var item in ItemsSource)
			{
				var view = (View)ItemTemplate.CreateContent();
				view.BindingContext = item;
				view.WidthRequest = Width;
				stack.Children.Add(view);
			}
			ScrollToSelectedItem();
		}

		void ScrollToSelectedItem()
		{
			if (followingScroll || ItemsSource == null) return;
			int index = ItemsSource.IndexOf(SelectedItem);
			if (index < 0 || index >= stack.Children.Count) return;
			// Not awaited: the platform may finish the scroll late or, off screen, never.
			pendingScroll = ScrollToAsync(stack.Children[index], ScrollToPosition.Start, true);
		}

		void CarouselLayout_Scrolled(object sender, ScrolledEventArgs e)
		{
			// Positions passed on the way to a requested item do not change the selection.
			if (pendingScroll != null && !pendingScroll.IsCompleted) return;
			if (ItemsSource == null || Width <= 0) return;
			int index = (int)Math.Round(e.ScrollX / Width);
			if (index < 0 || index >= ItemsSource.Count) return;
			followingScroll = true;
			SelectedItem = ItemsSource[index];
			followingScroll = false;
		}
	}
}
