// Plays the app: sets up the platform stand-in, then uses each control and command once and
// prints what it did.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brivonia.Services.CustomControls;
using Brivonia.Services.Platform;
using Brivonia.Stubs;
using MyToolkit.Command;
using Xamarin.Forms;
using CarouselView = Brivonia.Services.CustomControls.CarouselView;

namespace Brivonia.Example
{
    /// <summary>
    /// View model that the carousel and the badge bind to. Only CurrentItem raises PropertyChanged,
    /// so a later change to Items or Unread would not reach a binding.
    /// </summary>
    public class PagesViewModel : INotifyPropertyChanged
    {
        private object _currentItem;

        public List<string> Items { get; } = new List<string> { "Red", "Green", "Blue" };

        public object CurrentItem
        {
            get { return _currentItem; }
            // Raises PropertyChanged on every set, even for the same value. A swipe on the
            // carousel writes back here through its TwoWay SelectedItem.
            set { _currentItem = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentItem))); }
        }

        public int Unread { get; set; } = 3;

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public static class Program
    {
        public static void Main()
        {
            // This must run before any control is made: it installs Device.PlatformServices and
            // registers the IPlatformRelated class that section 8 fetches from DependencyService.
            StubPlatformRelated.Init(new Size(400, 800));
            var viewModel = new PagesViewModel();

            // 1. Typing into the autocompletion bar.
            var searched = new List<string>();
            // The predicate refuses empty text. Three texts typed within the Delay are expected to
            // give the command only the last one, map, as the AutocompletionBar tests in
            // ControlsTests check.
            var bar = new AutocompletionBar { Delay = 0.3f, AutocompletionCommand = new Command<string>(t => searched.Add(t), t => t.Length > 0) };
            foreach (var text in new[] { "m", "ma", "map" })
                bar.Text = text;
            // The command runs only after the delay has passed, so the program sleeps before it
            // reads searched.
            Thread.Sleep(800);
            Console.WriteLine($"AutocompletionBar: typed m, ma, map; the command got: {string.Join(", ", searched)}");

            // 2. A carousel of three pages, swiped to the second.
            var template = new DataTemplate(() => { var label = new Label(); label.SetBinding(Label.TextProperty, "."); return label; });
            var carousel = new CarouselView(viewModel, template);
            // Lays the carousel out 400 wide. CarouselLayout.LayoutChildren then makes each page
            // 400 wide, so page n starts at x 400 × n.
            StubRenderers.Show(carousel, new Rectangle(0, 0, 400, 300));
            var pages = carousel.Descendants().OfType<CarouselLayout>().Single();
            var dots = carousel.Descendants().OfType<PagerIndicatorDots>().Single();
            string Marked() => string.Join(" ", dots.Children.Select(d => d.Opacity));
            // Raises Scrolled: round(400 / 400) = 1 selects Green, which reaches CurrentItem
            // through SelectedItem, and the dots become 0.5 1 0.5.
            pages.SetScrolledPosition(400, 0);
            Console.WriteLine($"CarouselView: swiped to x 400; CurrentItem is {viewModel.CurrentItem}; " +
                $"dot opacities {Marked()}");
            // Runs the other way: Blue is index 2, not the shown page 1, so the layout asks to
            // scroll to 2 × 400 = 800. The Scrolled that follows sets Blue again and goes no
            // further.
            viewModel.CurrentItem = viewModel.Items[2];
            Console.WriteLine($"CarouselView: CurrentItem set to {viewModel.CurrentItem}; scrolled to x {pages.ScrollX}; " +
                $"dot opacities {Marked()}");

            // 3. and 4. The infinite list: its last item appears, then the list scrolls up.
            var loads = 0;
            // Left unfinished until SetResult below, so the load command is still running when
            // item 21 appears.
            var loading = new TaskCompletionSource<bool>();
            var items = Enumerable.Range(1, 20).Select(n => "Item " + n).ToList();
            var header = new BoxView();
            var list = new InfiniteListView
            {
                ItemsSource = items,
                FloatingHeader = header,
                LoadMoreCommand = new AsyncCommand(() => { loads++; items.Add("Item " + (items.Count + 1)); return loading.Task; })
            };
            var listController = (IListViewController)list;
            // items[19] is Item 20, the last item, so its appearance runs LoadMoreCommand, which
            // adds Item 21.
            listController.SendCellAppearing(new TextCell { BindingContext = items[19] });
            // Item 21 is now last, but the first load still runs, so loads stays 1.
            listController.SendCellAppearing(new TextCell { BindingContext = items[20] });
            Console.WriteLine($"InfiniteListView: item 20 appeared, then item 21 while loading; loads run: {loads}; items: {items.Count}");
            // Ends the load before scrolling, because the header does not move while a load runs,
            // as InfiniteListViewKeepsTheHeaderWhileLoading checks.
            loading.SetResult(true);
            header.Layout(new Rectangle(0, 0, 400, 50));
            list.Layout(new Rectangle(0, 50, 400, 500));
            list.RaiseScrollEvents(new InfiniteListView.ScrollEventArgs(true, 80));
            // The slide is animated on a timer thread, so this polls every 50 ms for up to 3 s
            // until the header reaches y -50.
            for (var waited = 0; waited < 3000 && header.Y != -50; waited += 50)
                Thread.Sleep(50);
            Console.WriteLine($"InfiniteListView: scrolled up at y 80; header {header.Bounds}, list {list.Bounds}");

            // 5. A toolbar item with a bound badge, clicked.
            var item = new ToolbarItemWithBadge { BindingContext = viewModel };
            item.SetBinding(ToolbarItemWithBadge.BadgeProperty, nameof(PagesViewModel.Unread));
            item.Clicked += (sender, e) => Console.WriteLine($"ToolbarItemWithBadge: clicked, badge {item.Badge}");
            item.OnClicked();

            // 6. A command whose task runs until it is finished.
            var saving = new TaskCompletionSource<bool>();
            var save = new AsyncCommand(() => saving.Task);
            save.PropertyChanged += (sender, e) => Console.WriteLine($"AsyncCommand: {e.PropertyName} changed; IsRunning {save.IsRunning}");
            // Both TryExecute calls run while the string is built. The first returns true and the
            // second false, since the task still runs. The CanExecute change is printed before
            // this line, and printed again when SetResult ends the task.
            Console.WriteLine($"AsyncCommand: TryExecute ran: {save.TryExecute()}; a second TryExecute ran: {save.TryExecute()}");
            saving.SetResult(true);

            // 7. A command with a parameter, refused by its predicate.
            var opened = new List<int>();
            // Runs only for a page below 3, the item count. TryExecute(1) runs and finishes at
            // once; TryExecute(7) is refused, so opened holds just 1.
            var open = new AsyncCommand<int>(page => { opened.Add(page); return Task.CompletedTask; }, page => page < viewModel.Items.Count);
            Console.WriteLine($"AsyncCommand<int>: TryExecute(1) ran: {open.TryExecute(1)}; TryExecute(7) ran: {open.TryExecute(7)}; pages opened: {string.Join(", ", opened)}");

            // 8. An embedded text file, read back through the platform.
            var platform = (PlatformRelatedBase)DependencyService.Get<IPlatformRelated>();
            platform.Assembly = typeof(Program).Assembly;
            using (var reader = new StreamReader(platform.GetResourceStream("hello.txt")))
                Console.WriteLine($"GetResourceStream(\"hello.txt\"): {reader.ReadToEnd().Trim()}");
        }
    }
}
