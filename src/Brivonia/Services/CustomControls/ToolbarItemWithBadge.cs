/*
 * A toolbar item that carries three one-way bindable values: an integer badge count defaulting to
 * 0, and an animation string and a badge resource string both defaulting to null. The class only
 * stores these values and does not read them itself. It also exposes the click trigger publicly,
 * so other code can fire the item's click handling directly.
 */
using Xamarin.Forms;

namespace Brivonia.Services.CustomControls
{
    public class ToolbarItemWithBadge : ToolbarItem
    {
        public ToolbarItemWithBadge()
        {
        }

        #region Badge property

        /// <summary>
        /// Uses the generic, expression-based BindableProperty.Create overload, which takes the
        /// property from the lambda.
        /// </summary>
        public static readonly BindableProperty BadgeProperty = BindableProperty.Create<ToolbarItemWithBadge, int>(p => p.Badge, 0, BindingMode.OneWay);

        public int Badge
        {
            get { return (int)GetValue(BadgeProperty); }
            set { SetValue(BadgeProperty, value); }
        }

        #endregion


        #region Animation

        public static readonly BindableProperty AnimationProperty = BindableProperty.Create<ToolbarItemWithBadge, string>(p => p.Animation, null, BindingMode.OneWay);

        public string Animation
        {
            get { return (string)GetValue(AnimationProperty); }
            set { SetValue(AnimationProperty, value); }
        }

        #endregion

        #region BadgeResource property

        public static readonly BindableProperty BadgeResourceProperty = BindableProperty.Create<ToolbarItemWithBadge, string>(p => p.BadgeResource, null, BindingMode.OneWay);

        public string BadgeResource
        {
            get { return (string)GetValue(BadgeResourceProperty); }
            set { SetValue(BadgeResourceProperty, value); }
        }

        #endregion

        /// <summary>
        /// The new modifier hides the base OnClicked behind a public method that simply forwards to
        /// it.
        /// </summary>
        public new void OnClicked()
        {
            base.OnClicked();
        }
    }
}
