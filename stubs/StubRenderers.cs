/*
 * Stand-in for the platform's renderers: a view is shown as a platform shows a page, with every
 * element in it platform-enabled (Xamarin.Forms lays out no children until they are), and each
 * scroll view moved at once to where ScrollToAsync asks.
 */
using System.Linq;
using Xamarin.Forms;

namespace Brivonia.Stubs
{
    public static class StubRenderers
    {
        public static void Show(VisualElement view, Rectangle bounds)
        {
            Render(view);
            foreach (var element in view.Descendants())
                Render(element);
            view.DescendantAdded += (sender, e) => Render(e.Element);
            view.Layout(bounds);
        }

        private static void Render(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (element is ScrollView scrollView)
            {
                scrollView.ScrollToRequested += (sender, e) =>
                {
                    scrollView.SetScrolledPosition(e.ScrollX, e.ScrollY);
                    scrollView.SendScrollFinished();
                };
            }
        }
    }
}
