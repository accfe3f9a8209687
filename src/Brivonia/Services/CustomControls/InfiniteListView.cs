/*
 * A list view that asks for more items when its last item appears, and slides an optional floating
 * header in or out as the list scrolls. LoadMoreCommand doubles as a busy flag: while it runs, no
 * further load starts and scroll events leave the header alone. RaiseScrollEvents is not wired to
 * any event here and must be called from outside. Two private flags, whether the header shows and
 * whether an animation is running, keep animations from overlapping or repeating.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyToolkit.Command;
using Xamarin.Forms;
using System.Collections;

namespace Brivonia.Services.CustomControls
{
    public class InfiniteListView : ListView
    {
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(nameof(LoadMoreCommand), typeof(AsyncCommand), typeof(InfiniteListView), default(AsyncCommand));

        public static readonly BindableProperty FloatingHeaderProperty = BindableProperty.Create(nameof(FloatingHeader), typeof(View), typeof(InfiniteListView), default(View));

        public AsyncCommand LoadMoreCommand
        {
            get { return (AsyncCommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public View FloatingHeader
        {
            get { return (View) GetValue(FloatingHeaderProperty); }
            set { SetValue(FloatingHeaderProperty, value); }
        }

        /// <summary>
        /// True while a header animation runs, so scroll events arriving meanwhile are dropped
        /// rather than queued.
        /// </summary>
        private bool _blockFloatingHeaderAnimation;
        private bool _floatingHeaderVisible = true;

        public InfiniteListView(ListViewCachingStrategy cachingStrategy = ListViewCachingStrategy.RetainElement)
            : base(cachingStrategy)
        {
            ItemAppearing += InfiniteListView_ItemAppearing;
        }

        private void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = ItemsSource as IList;

            // Only an ItemsSource that implements IList can trigger loading, and only when the
            // last element appears.
            if (items != null && e.Item == items[items.Count - 1])
            {
                // CanExecute is false while a previous load is still running, so the last item
                // reappearing does not start a second load.
                if (LoadMoreCommand != null && LoadMoreCommand.CanExecute)
                    LoadMoreCommand.TryExecute();
            }
        }

        public async void RaiseScrollEvents(ScrollEventArgs e)
        {
            if (FloatingHeader == null || (LoadMoreCommand != null && LoadMoreCommand.IsRunning))
                return;

            // The header shows when scrolling down, or when scrolling up while within the header's
            // height of the top. With a 50-unit header, scrolling up at Y 30 shows it and at Y 200
            // hides it.
            var showFloatingHeader = !e.IsUp || e.Y <= FloatingHeader.Height;

            // Nothing happens if the header is already in the wanted state or an animation is
            // under way.
            if ((showFloatingHeader && _floatingHeaderVisible) || (!showFloatingHeader && !_floatingHeaderVisible) || _blockFloatingHeaderAnimation)
                return;

            _blockFloatingHeaderAnimation = true;

            await ToggleFloatingHeaderVisibility(showFloatingHeader);

            _blockFloatingHeaderAnimation = false;
        }

        private async Task ToggleFloatingHeaderVisibility(bool show)
        {
            const uint duration = 100;

            var floatingHeaderInitialBounds = FloatingHeader.Bounds;

            // Hiding moves the header up by its own height, just above the top edge.
            var floatingHeaderY = show ? 0.0 : -floatingHeaderInitialBounds.Height;

            var floatingHeaderEndBounds = new Rectangle(
                new Point(floatingHeaderInitialBounds.X, floatingHeaderY),
                floatingHeaderInitialBounds.Size
            );

            var contentContainerInitialBounds = Bounds;

            // The list gives up or takes back the header's height. A hidden header with a 550-high
            // list at Y 0 becomes a shown header with a 500-high list at Y 50, and hiding reverses
            // this.
            var contentContainerHeight = contentContainerInitialBounds.Height + (show ? -floatingHeaderInitialBounds.Height : floatingHeaderInitialBounds.Height);

            var contentContainerOffsetY = show ? floatingHeaderInitialBounds.Height : 0.0;

            var contentContainerEndBounds = new Rectangle(
                new Point(contentContainerInitialBounds.X, contentContainerOffsetY),
                new Size(contentContainerInitialBounds.Width, contentContainerHeight)
            );

            // Header and list move together over 100 ms with linear easing.
            await Task.WhenAll(
                FloatingHeader.LayoutTo(floatingHeaderEndBounds, duration, Easing.Linear),
                this.LayoutTo(contentContainerEndBounds, duration, Easing.Linear)
            );

            // The state changes only after both animations finish, which is also when the block
            // flag is released.
            _floatingHeaderVisible = show;
        }

        /// <summary>
        /// Scroll direction and vertical offset supplied by whoever calls RaiseScrollEvents.
        /// </summary>
        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(bool isUp, int y)
            {
                IsUp = isUp;
                Y = y;
            }

            public bool IsUp { get; }
            public int Y { get; }
        }
    }
}
