using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace com.Drareno.Notes.Public
{
    /// <summary>
    /// Filename and Keyword can be attached to any element. The Help command resolves them on the
    /// element or its nearest visual ancestor.
    /// </summary>
    public static class Help
    {
        // Filename/Keyword implementation
        public static readonly DependencyProperty FilenameProperty = DependencyProperty.RegisterAttached("Filename", typeof(string), typeof(Help));
        /// <summary>
        /// Both properties default to null. Null and empty strings both count as unset.
        /// </summary>
        public static readonly DependencyProperty KeywordProperty = DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(Help));

        // Constructor
        static Help()
        {
            // Register a CommandBinding for the Help command with the CommandManager
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        // Accessor for the Filename attached property
        public static string GetFilename(DependencyObject d)
        {
            // Takes no null check, so a null d throws here. The lookup helpers stop before calling
            // it with null.
            return (string)d.GetValue(FilenameProperty);
        }

        public static void SetFilename(DependencyObject d, string value)
        {

            d.SetValue(FilenameProperty, value);
        }

        public static string GetKeyword(DependencyObject d)
        {

            return (string)d.GetValue(KeywordProperty);
        }

        // Accessor for the Keyword attached property
        public static void SetKeyword(DependencyObject d, string value)
        {
            d.SetValue(KeywordProperty, value);
        }

        // CanExecute handler for the Help command CommandBinding
        private static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Is this object (or its ancestors) a candidate for providing help?
            FrameworkElement element = sender as FrameworkElement;
            // CanExecute stays false when no help file is found up the tree. The command then
            // keeps routing to other bindings.
            if (element != null)
            {
                // Does it have a file name associated with it?
                string filename = GetHelpFilename(element);

                if (!String.IsNullOrEmpty(filename))
                {
                    // Then this object can provide help
                    e.CanExecute = true;
                }
            }
        }

        // Executed handler for the Help command CommandBinding
        private static void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Get the sender of the Executed event
            DependencyObject source = e.OriginalSource as DependencyObject;

            // Get the help keyword from the sender or its ancestors
            string keyword = GetHelpKeyword(source);

            // Get the help filename from the sender or its ancestors
            string filename = GetHelpFilename(source);

            // Launch help only if we have a keyword or a filename
            if (!String.IsNullOrEmpty(keyword))
            {
                // The keyword and file come from OriginalSource, not sender, so the innermost
                // element's values win. Help is shown with no parent control.
                System.Windows.Forms.Help.ShowHelp(null, filename, keyword);
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, filename);
            }
        }

        // Returns the help keyword from the specified object or the first 
        // object that it encounters in its ancestors in the visual tree
        // that supports it
        private static string GetHelpKeyword(DependencyObject d)
        {

            if (d != null)
            {
                string keyword = GetKeyword(d);

                if (!String.IsNullOrEmpty(keyword))
                {
                    return keyword;
                }
                // Recursion ends at the visual root, where GetParent returns null. A null result
                // means no element in the chain set the property.
                return GetHelpKeyword(VisualTreeHelper.GetParent(d));
            }
            else
                return null;


        }

        // Returns the help filename from the specified object or the first 
        // object that it encounters in its ancestors in the visual tree
        // that supports it
        private static string GetHelpFilename(DependencyObject d)
        {
            if (d != null)
            {
                string filename = GetFilename(d);

                if (!String.IsNullOrEmpty(filename))
                {
                    return filename;
                }
                // Follows the visual tree only, so elements outside it, such as popups, do not
                // inherit a file from their logical owner.
                return GetHelpFilename(VisualTreeHelper.GetParent(d));

            }
            else
            {
                return null;
            }
        }
    }
}
