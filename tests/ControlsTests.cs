using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brivonia.Services.CustomControls;
using Brivonia.Services.Platform;
using Brivonia.Stubs;
using MyToolkit.Command;
using Xamarin.Forms;
using Xunit;
using CarouselView = Brivonia.Services.CustomControls.CarouselView;

// The platform stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brivonia.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so Init runs before each one and sets the
        /// screen size and registrations afresh.
        /// </summary>
        public ControlsTests()
        {
            StubPlatformRelated.Init(new Size(400, 800));
        }

        /// <summary>
        /// Polls every 10 ms for up to 3 s, then asserts the condition, so a timeout fails the test
        /// instead of passing silently.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 3000)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        private static List<string> Type(AutocompletionBar bar, params string[] texts)
        {
            var got = new List<string>();
            // A new command on each call keeps texts from one call out of the next. Its predicate
            // refuses empty text.
            bar.AutocompletionCommand = new Command<string>(t => got.Add(t), t => t.Length > 0);
            foreach (var text in texts)
                bar.Text = text;
            // The timer may fire late on a loaded machine: wait up to a second for the command, then a
            // while longer for any call too many.
            var watch = Stopwatch.StartNew();
            while (got.Count == 0 && watch.ElapsedMilliseconds < 1000)
                Thread.Sleep(10);
            Thread.Sleep(300);
            return got;
        }

        [Fact]
        public void AutocompletionBarRunsTheCommandOnceWithTheLastText()
        {
            var bar = new AutocompletionBar { Delay = 0.1f };
            Assert.Equal(new[] { "abc" }, Type(bar, "a", "ab", "abc"));
            Assert.Equal(new[] { "abcd" }, Type(bar, "abcd"));
        }

        [Fact]
        public void AutocompletionBarSkipsATextTheCommandRefuses()
        {
            // Text starts as a so that typing the empty text is a change. The command's predicate
            // refuses that text, so the command is expected not to run.
            var bar = new AutocompletionBar { Delay = 0.1f, Text = "a" };
            Assert.Empty(Type(bar, ""));
        }

        /// <summary>
        /// Unlike the example's model, Items raises PropertyChanged, which lets a test swap the
        /// whole list.
        /// </summary>
        public class PagesViewModel : INotifyPropertyChanged
        {
            private object _currentItem;
            private List<string> _items = new List<string> { "one", "two", "three" };

            public List<string> Items
            {
                get { return _items; }
                set { _items = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Items))); }
            }

            public object CurrentItem
            {
                get { return _currentItem; }
                set { _currentItem = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentItem))); }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        [Fact]
        public void CarouselViewFollowsSwipesAndTheViewModel()
        {
            var viewModel = new PagesViewModel();
            // The labels carry no binding. CreatePages sets each one's BindingContext to its item,
            // which the first assertion reads.
            var carousel = new CarouselView(viewModel, new DataTemplate(typeof(Label)));
            StubRenderers.Show(carousel, new Rectangle(0, 0, 300, 200));
            var pages = carousel.Descendants().OfType<CarouselLayout>().Single();
            var dots = carousel.Descendants().OfType<PagerIndicatorDots>().Single();
            var marked = new Func<double[]>(() => dots.Children.Select(d => d.Opacity).ToArray());

            Assert.Equal(new object[] { "one", "two", "three" }, pages.Descendants().OfType<Label>().Select(l => l.BindingContext));
            // LayoutChildren makes each page as wide as the carousel, 300 here.
            Assert.All(pages.Descendants().OfType<Label>(), l => Assert.Equal(300, l.Width));
            Assert.All(dots.Children, d => Assert.Equal(6, d.Width));

            // 300 / 300 gives page 1, so two is selected and written back to the view model, and
            // the middle dot is lit.
            pages.SetScrolledPosition(300, 0);
            Assert.Equal("two", viewModel.CurrentItem);
            Assert.Equal(new[] { 0.5, 1, 0.5 }, marked());

            viewModel.CurrentItem = "three";
            // three is index 2, not the shown page 1, so the layout scrolls to 2 × 300 = 600,
            // which StubRenderers applies without animation.
            Assert.Equal(600, pages.ScrollX);
            Assert.Equal(new[] { 0.5, 0.5, 1 }, marked());
        }

        [Fact]
        public void CarouselViewRebuildsPagesAndDotsForNewItems()
        {
            var viewModel = new PagesViewModel();
            var carousel = new CarouselView(viewModel, new DataTemplate(typeof(Label)));
            var pages = carousel.Descendants().OfType<CarouselLayout>().Single();
            var dots = carousel.Descendants().OfType<PagerIndicatorDots>().Single();

            // The carousel was never shown or laid out; rebuilding its pages and dots for new
            // items needs neither.
            viewModel.Items = new List<string> { "four", "five" };

            Assert.Equal(new object[] { "four", "five" }, pages.Descendants().OfType<Label>().Select(l => l.BindingContext));
            Assert.Equal(2, dots.Children.Count);
        }

        private static (InfiniteListView, BoxView, TaskCompletionSource<bool>, List<string>) CreateList()
        {
            // Stays unfinished until a test sets it, so the load command keeps running and refuses
            // further loads.
            var load = new TaskCompletionSource<bool>();
            var items = new List<string> { "a", "b", "c" };
            var header = new BoxView();
            // The load command adds loaded at once and returns the unfinished task, so items.Count
            // shows each load as soon as it starts.
            var list = new InfiniteListView
            {
                ItemsSource = items,
                FloatingHeader = header,
                LoadMoreCommand = new AsyncCommand(() => { items.Add("loaded"); return load.Task; })
            };
            // A header 50 high at the top with the list below it: the positions the header slide
            // starts from.
            header.Layout(new Rectangle(0, 0, 400, 50));
            list.Layout(new Rectangle(0, 50, 400, 500));
            return (list, header, load, items);
        }

        private static void Appear(InfiniteListView list, object item) =>
            ((IListViewController)list).SendCellAppearing(new TextCell { BindingContext = item });

        [Fact]
        public void InfiniteListViewLoadsMoreOnceWhenTheLastItemAppears()
        {
            var (list, _, load, items) = CreateList();
            // b is not the last item, so nothing loads.
            Appear(list, "b");
            Assert.Equal(3, items.Count);

            Appear(list, "c");
            Assert.Equal(4, items.Count);
            // loaded is now last, but the first load still runs, so no second load starts.
            Appear(list, "loaded");
            Assert.Equal(4, items.Count);

            load.SetResult(true);
            // With the load finished, the last item appearing loads again.
            Appear(list, "loaded");
            Assert.Equal(5, items.Count);
        }

        [Fact]
        public void InfiniteListViewLeavesASourceThatIsNoList()
        {
            var (list, _, _, items) = CreateList();
            // A LINQ query is not an IList, so even the last item appearing is expected to add
            // nothing.
            list.ItemsSource = items.Select(i => i);
            Appear(list, "c");
            Assert.Equal(3, items.Count);
        }

        [Fact]
        public void InfiniteListViewSlidesTheHeaderAwayAndBack()
        {
            var (list, header, _, _) = CreateList();
            list.RaiseScrollEvents(new InfiniteListView.ScrollEventArgs(true, 80));
            // The header moves up by its height of 50, to y -50, and the list grows upward by 50
            // to fill 0, 0, 400, 550.
            WaitFor(() => header.Y == -50 && list.Bounds == new Rectangle(0, 0, 400, 550));

            // As while a user scrolls, events keep coming: one that arrives as the first animation ends is skipped.
            WaitFor(() =>
            {
                list.RaiseScrollEvents(new InfiniteListView.ScrollEventArgs(true, 30));
                return header.Y == 0 && list.Bounds == new Rectangle(0, 50, 400, 500);
            });
        }

        [Fact]
        public void InfiniteListViewKeepsTheHeaderWhileLoading()
        {
            var (list, header, load, _) = CreateList();
            Appear(list, "c");
            list.RaiseScrollEvents(new InfiniteListView.ScrollEventArgs(true, 80));
            // Gives an animation time to start; the header and the list are expected to stay where
            // they are.
            Thread.Sleep(300);
            Assert.Equal(0, header.Y);
            Assert.Equal(50, list.Y);
            // xUnit waits for the command's async void Execute, so the load ends here.
            load.SetResult(true);
        }

        [Fact]
        public void ToolbarItemWithBadgeTakesBoundValuesAndFiresClicked()
        {
            // An anonymous object serves as the binding context; each binding reads its property
            // by name.
            var item = new ToolbarItemWithBadge { BindingContext = new { Count = 4, Name = "pulse", Icon = "badge.png" } };
            item.SetBinding(ToolbarItemWithBadge.BadgeProperty, "Count");
            item.SetBinding(ToolbarItemWithBadge.AnimationProperty, "Name");
            item.SetBinding(ToolbarItemWithBadge.BadgeResourceProperty, "Icon");
            var clicks = 0;
            item.Clicked += (sender, e) => clicks++;

            item.OnClicked();

            // Compares all four as one tuple: the three bound values and a single Clicked.
            Assert.Equal((4, "pulse", "badge.png", 1), (item.Badge, item.Animation, item.BadgeResource, clicks));
        }

        [Fact]
        public void GetResourceStreamReadsTheEmbeddedFileOrGivesNull()
        {
            var platform = (PlatformRelatedBase)DependencyService.Get<IPlatformRelated>();
            platform.Assembly = typeof(ControlsTests).Assembly;
            using (var stream = platform.GetResourceStream("note.txt"))
                Assert.Equal("note", new System.IO.StreamReader(stream).ReadToEnd().Trim());
            // A file that is not embedded gives null rather than an exception.
            Assert.Null(platform.GetResourceStream("missing.txt"));
        }
    }
}
