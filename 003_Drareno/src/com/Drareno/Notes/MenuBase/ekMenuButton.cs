/*
 * Menu button control whose only added state is a Title dependency property; its look comes from a
 * style keyed by its own type.
 */
using System.Windows;

namespace com.Drareno.Notes.MenuBase
{
    /// <summary>
    /// Menu button showing its Title; reacts to clicks only.
    /// </summary>
    public class ekMenuButton : MenuItemBase
    {
        /// <summary>
        /// Title starts as an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ekMenuButton), new PropertyMetadata(string.Empty));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the style keyed by ekMenuButton, not the
        /// base class's.
        /// </summary>
        static ekMenuButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ekMenuButton), new FrameworkPropertyMetadata(typeof(ekMenuButton)));
        }
    }
}
