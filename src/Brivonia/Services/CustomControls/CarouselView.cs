/*
 * Shows a swipeable carousel that fills its parent, with an optional strip of page dots laid over
 * its bottom edge. The carousel and the dots both bind to the view model's Items and CurrentItem.
 * The carousel binds CurrentItem two-way, so swiping writes the chosen page back to the view
 * model, and the dots read that same value. The constructor must set the style and template fields
 * before it builds the carousel, because the carousel copies them when it is created.
 */
using Xamarin.Forms;

namespace Brivonia.Services.CustomControls
{
	public class CarouselView : ContentView
	{
		/// <summary>
		/// The constructor sets this before CreatePagesCarousel runs, and that method copies it
		/// into the layout.
		/// </summary>
		private CarouselLayout.IndicatorStyleEnum _indicatorStyle;

		private CarouselLayout _pagesCarousel;

		private DataTemplate _itemTemplate;
		private readonly object _viewModel;

		public float IndicatorHeight
		{
			get { return (float)GetValue(IndicatorHeightProperty); }
			set { SetValue(IndicatorHeightProperty, value); }
		}

		/// <summary>
		/// Defaults to 42. CreatePagerIndicators reads it once during construction, so the dots get
		/// a size of 42 / 7 = 6, and a later change does not resize them.
		/// </summary>
		public static readonly BindableProperty IndicatorHeightProperty =
			BindableProperty.Create("IndicatorHeight",
				typeof(float),
				typeof(CarouselView),
				42f,
				defaultBindingMode: BindingMode.OneWay);

		private CarouselLayout CreatePagesCarousel()
		{
			var carousel = new CarouselLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,

				IndicatorStyle = _indicatorStyle,
				ItemTemplate = _itemTemplate
			};
			carousel.SetBinding(CarouselLayout.ItemsSourceProperty, "Items");
			// Two-way, so swiping to a page updates the view model's CurrentItem, which the dots
			// also bind to.
			carousel.SetBinding(CarouselLayout.SelectedItemProperty, "CurrentItem", BindingMode.TwoWay);
			return carousel;
		}

		private View CreatePagerIndicatorContainer()
		{
			var pagerIndicatorContainer = new StackLayout();
			pagerIndicatorContainer.Children.Add(CreatePagerIndicators());
			return pagerIndicatorContainer;
		}

		private View CreatePagerIndicators()
		{
			var pagerIndicators = new PagerIndicatorDots
			{
				DotSize = IndicatorHeight / 7.0f,
				DotColor = Color.White,

				BindingContext = _viewModel
			};

			// Uses the same Items and CurrentItem paths as the carousel, so the dots follow its
			// item count and selection.
			pagerIndicators.SetBinding(PagerIndicatorDots.ItemsSourceProperty, "Items");
			pagerIndicators.SetBinding(PagerIndicatorDots.SelectedItemProperty, "CurrentItem");

			return pagerIndicators;
		}

		public CarouselView(object viewModel, DataTemplate itemTemplate)
		{
			_viewModel = viewModel;
			_itemTemplate = itemTemplate;
			_indicatorStyle = CarouselLayout.IndicatorStyleEnum.Dots;

			// The child views added below inherit this context, and the carousel's bindings
			// resolve against it.
			this.BindingContext = viewModel;

			_pagesCarousel = CreatePagesCarousel();

			var pagerIndicatorContainer = CreatePagerIndicatorContainer();

			var content = new RelativeLayout();

			switch (_pagesCarousel.IndicatorStyle)
			{
				case CarouselLayout.IndicatorStyleEnum.Dots:
					content.Children.Add(_pagesCarousel,
						Constraint.RelativeToParent(parent => parent.X),
						Constraint.RelativeToParent(parent => parent.Y),
						Constraint.RelativeToParent(parent => parent.Width),
						Constraint.RelativeToParent(parent => parent.Height)
					);
					content.Children.Add(pagerIndicatorContainer,
										 Constraint.Constant(0),
					Constraint.RelativeToView(_pagesCarousel, (parent, sibling) => sibling.Height - 18),
										 Constraint.RelativeToParent(parent => parent.Width),
										 Constraint.Constant(18)
					);
					break;
				// Any other style shows the carousel alone, with no dot strip.
				default:
					content.Children.Add(_pagesCarousel,
						Constraint.RelativeToParent(parent => parent.X),
						Constraint.RelativeToParent(parent => parent.Y),
						Constraint.RelativeToParent(parent => parent.Width),
						Constraint.RelativeToParent(parent => parent.Height)
					);
					break;
			}

			this.Content = content;
		}
	}
}
