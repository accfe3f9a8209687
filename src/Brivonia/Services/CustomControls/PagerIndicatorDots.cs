/*
 * Draws one dot per item and dims all but the selected one. Changing ItemsSource rebuilds the dots
 * and marks them; changing SelectedItem only marks them again, using the item's index in
 * ItemsSource.
 */
using System.Collections;
using Xamarin.Forms;

namespace Brivonia.Services.CustomControls
{
    /// <summary>
    /// A centred row of round dots, one per item of ItemsSource; the dot of SelectedItem is shown
    /// at full opacity and the others dimmed.
    /// </summary>
    public class PagerIndicatorDots : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(PagerIndicatorDots), null,
            propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).CreateDots());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(PagerIndicatorDots), null,
            propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).MarkSelectedDot());

        public PagerIndicatorDots()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
        }

        public double DotSize { get; set; }

        public Color DotColor { get; set; }

        private void CreateDots()
        {
            Children.Clear();
            var items = (IList)GetValue(ItemsSourceProperty);
            if (items == null)
                return;
            foreach (var item in items)
            {
                // DotSize and DotColor are read only here, so they must be set before ItemsSource.
                // A later change leaves existing dots as they are.
                Children.Add(new BoxView
                {
                    WidthRequest = DotSize,
                    HeightRequest = DotSize,
                    CornerRadius = DotSize / 2,
                    Color = DotColor
                });
            }
            // SelectedItem may have been set before the items, so the new dots are marked at once.
            MarkSelectedDot();
        }

        private void MarkSelectedDot()
        {
            var items = (IList)GetValue(ItemsSourceProperty);
            // An item not in the list, or no list at all, gives -1 and leaves every dot at 0.5.
            // With duplicate items, only the first matching dot is lit.
            var selected = items?.IndexOf(GetValue(SelectedItemProperty)) ?? -1;
            for (var i = 0; i < Children.Count; i++)
                Children[i].Opacity = i == selected ? 1 : 0.5;
        }
    }
}
