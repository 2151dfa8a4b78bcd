/*
 * Colour swatch menu control with two dependency properties: the Color it stands for and a
 * ThumbType, whose only value is MainColor. The static constructor makes WPF pick the style keyed
 * by ekThumbnail.
 */
using System.Windows;
using System.Windows.Media;

namespace com.Drareno.Notes.MenuBase
{
    public enum ThumbType
    {
        MainColor
    }

    /// <summary>
    /// Colour swatch; a click hands its Color to the handler.
    /// </summary>
    public class ekThumbnail : MenuItemBase
    {
        /// <summary>
        /// A swatch with no Color set shows Colors.Yellow.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ekThumbnail), new PropertyMetadata(Colors.Yellow));

        /// <summary>
        /// MainColor is both the default and the only member ThumbType has.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(ThumbType), typeof(ekThumbnail), new PropertyMetadata(ThumbType.MainColor));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public ThumbType Type
        {
            get { return (ThumbType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        static ekThumbnail()
        {
            // The style lookup uses the ekThumbnail type key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ekThumbnail), new FrameworkPropertyMetadata(typeof(ekThumbnail)));
        }
    }
}
