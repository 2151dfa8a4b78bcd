/*
 * Menu entry control with a single Title dependency property; WPF draws it with the style keyed by
 * ekMenuItem.
 */
using System.Windows;

namespace com.Drareno.Notes.MenuBase
{
    /// <summary>
    /// Menu entry showing its Title; opens its SubMenu on hover.
    /// </summary>
    public class ekMenuItem : MenuItemBase
    {
        /// <summary>
        /// The default is an empty string, so bindings to Title never get null unless it is set to
        /// null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ekMenuItem), new PropertyMetadata(string.Empty));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        static ekMenuItem()
        {
            // Without this override the item would take the base class's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ekMenuItem), new FrameworkPropertyMetadata(typeof(ekMenuItem)));
        }
    }
}
