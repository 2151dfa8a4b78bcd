/*
 * Builds a tooltip whose content is a grid with an icon and title on the first row and a wrapping
 * description below it. A resource dictionary is merged into the tooltip so its styles apply. The
 * third row's height, the icon path, both text colours and the dictionary source all come from
 * StringDecoder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

public sealed class ToolTipFactory
{
    /// <summary>
    /// 生成带标题和说明的提示
    /// </summary>
    public static ToolTip CreateToolTip(string title, string content)
    {
        Grid grid = new Grid();
        grid.Margin = new Thickness(0, 2, 2, 2);
        grid.ColumnDefinitions.Add(new ColumnDefinition());
        grid.ColumnDefinitions.Add(new ColumnDefinition());
        // The first column is a fixed 20 wide to hold the 14x14 icon; the text column is capped at
        // 166, so long descriptions wrap within it.
        grid.ColumnDefinitions[0].Width = new GridLength(20);
        grid.ColumnDefinitions[1].MaxWidth = 166;
        grid.RowDefinitions.Add(new RowDefinition());
        grid.RowDefinitions.Add(new RowDefinition());
        grid.RowDefinitions.Add(new RowDefinition());
        grid.RowDefinitions[0].Height = new GridLength(20);
        // The middle row is 1 high and holds no element, so it only adds a one-unit gap between
        // title and description.
        grid.RowDefinitions[1].Height = new GridLength(1);
        grid.RowDefinitions[2].Height = (GridLength)new GridLengthConverter().ConvertFrom(StringDecoder.DecodeString(-1921281806));

        Image icon = new Image();
        icon.Source = new BitmapImage(new Uri(StringDecoder.DecodeString(-1921281798), UriKind.Relative));
        icon.Width = 14;
        icon.Height = 14;
        icon.SetValue(Grid.RowProperty, 0);
        icon.SetValue(Grid.ColumnProperty, 0);
        grid.Children.Add(icon);

        TextBlock titleBlock = new TextBlock();
        titleBlock.Text = title;
        titleBlock.FontSize = 14;
        titleBlock.VerticalAlignment = VerticalAlignment.Top;
        titleBlock.SetValue(Grid.RowProperty, 0);
        titleBlock.SetValue(Grid.ColumnProperty, 1);
        // ColorConverter throws if the decoded string is not a colour it can parse, and the
        // tooltip is then never built.
        titleBlock.Foreground = new SolidColorBrush((Color)new ColorConverter().ConvertFrom(StringDecoder.DecodeString(-1921281897)));
        grid.Children.Add(titleBlock);

        TextBlock contentBlock = new TextBlock();
        contentBlock.Text = content;
        contentBlock.FontSize = 12;
        contentBlock.SetValue(Grid.RowProperty, 2);
        contentBlock.SetValue(Grid.ColumnProperty, 1);
        contentBlock.Foreground = new SolidColorBrush((Color)new ColorConverter().ConvertFrom(StringDecoder.DecodeString(-1921281883)));
        contentBlock.TextWrapping = TextWrapping.Wrap;
        grid.Children.Add(contentBlock);

        ToolTip toolTip = new ToolTip();
        ResourceDictionary dictionary = new ResourceDictionary();
        dictionary.Source = new Uri(StringDecoder.DecodeString(-1921281877), UriKind.Relative);
        // The dictionary is merged into the tooltip's own resources, so its styles reach only this
        // tooltip and its content.
        toolTip.Resources.MergedDictionaries.Add(dictionary);
        toolTip.Content = grid;
        return toolTip;
    }
}
