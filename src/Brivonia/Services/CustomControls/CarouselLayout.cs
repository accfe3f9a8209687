/*
 * Keeps a horizontal row of pages, one per item, in step with a selected item in both directions.
 * Setting ItemsSource rebuilds the pages from ItemTemplate. Each Scrolled event turns the scroll
 * position into an index and writes that item to the TwoWay SelectedItem. Setting SelectedItem
 * scrolls to its page unless that page is already shown. LayoutChildren keeps every page as wide
 * as the layout, which the index arithmetic relies on.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace Brivonia.Services.CustomControls
{
    /// <summary>
    /// Horizontal scroll view over a row of pages, one per item of ItemsSource, each as wide as
    /// the carousel. The page at round(ScrollX / Width) is the SelectedItem.
    /// </summary>
    public class CarouselLayout : ScrollView
    {
        public enum IndicatorStyleEnum
        {
            None,
            Dots
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(CarouselLayout), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).CreatePages());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(CarouselLayout), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).ScrollToSelectedItem());

        private readonly StackLayout _pages = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public CarouselLayout()
        {
            Orientation = ScrollOrientation.Horizontal;
            Content = _pages;
            Scrolled += (sender, e) => UpdateSelectedItem();
        }

        public IndicatorStyleEnum IndicatorStyle { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        private IList Items => (IList)GetValue(ItemsSourceProperty);

        /// <summary>
        /// Rounds to the nearest page: with Width 400, ScrollX 450 gives 1.125 and so page 1.
        /// Callers check that Width is above 0 before using it.
        /// </summary>
        private int ShownPage => (int)Math.Round(ScrollX / Width);

        private void CreatePages()
        {
            _pages.Children.Clear();
            if (Items == null)
                return;
            foreach (var item in Items)
            {
                // ItemTemplate has to be set before ItemsSource, since pages are made when
                // ItemsSource changes. The WidthRequest set here is only a start; LayoutChildren
                // sets it again.
                var page = (View)ItemTemplate.CreateContent();
                page.BindingContext = item;
                page.WidthRequest = Width;
                _pages.Children.Add(page);
            }
        }

        private void UpdateSelectedItem()
        {
            if (Items == null || Items.Count == 0 || Width <= 0)
                return;
            // Clamps an overscroll past either end to the first or last item.
            var index = Math.Max(0, Math.Min(Items.Count - 1, ShownPage));
            SetValue(SelectedItemProperty, Items[index]);
        }

        private void ScrollToSelectedItem()
        {
            var index = Items?.IndexOf(GetValue(SelectedItemProperty)) ?? -1;
            // Comparing with ShownPage ends the round trip: a swipe sets SelectedItem to the shown
            // page's item, and that change then scrolls nowhere. With duplicate items, IndexOf
            // finds the first.
            if (index >= 0 && Width > 0 && index != ShownPage)
                ScrollToAsync(index * Width, 0, true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Every page is as wide as the carousel.
            foreach (var page in _pages.Children)
                page.WidthRequest = width;
            base.LayoutChildren(x, y, width, height);
        }
    }
}
