/*
 * Shows a print settings dialog that edits the paper size and page margins held by a PrintNoteList
 * window. On load it copies that window's HeaderText, PaperSize and PageMargin into the combo box
 * and six text boxes. Choosing a preset in the combo refills the width and height boxes from the
 * item's tag. Save writes every box back to the list window and closes with true only when all six
 * boxes parse as numbers; Cancel closes with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.Drareno.Resource;

namespace com.Drareno.Notes
{
    /// <summary>
    /// PrintSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PrintSetting : Window, IDisposable
    {
        /// <summary>
        /// The list window read on load and written on save; PrintSetting_Loaded dereferences it,
        /// and Dispose sets it to null.
        /// </summary>
        private PrintNoteList window;

        public PrintSetting(PrintNoteList listWindow)
        {
            InitializeComponent();
            ChangeLanguage();
            window = listWindow;
        }

        //根据多语言的值获取多语言的文本
        private string I18N(string value)
        {
            return libLan.I18N(value);
        }

        //将页面中所有的控件（TextBlock、Button）中的文本设置为从多语言配置文件中获取的新值
        private void ChangeLanguage()
        {
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = I18N(libLan.Print_Setting);
            headerText.Text = I18N(libLan.Print_Setting);
            paperGroup.Header = I18N(libLan.Print_Size);
            marginGroup.Header = I18N(libLan.Print_Blank);
            pageSizeLabel.Text = I18N(libLan.Print_Paper_Size);
            customSizeLabel.Text = I18N(libLan.Print_With_Height);
            marginLeftLabel.Text = I18N(libLan.Print_Page_Blank);
            marginTopLabel.Text = I18N(libLan.Print_Up_Down_Blank);
            marginRightLabel.Text = I18N(libLan.Print_Left_Right_Blank);
            marginBottomLabel.Text = I18N(libLan.Print_Bottom_Blank);
            saveButton.Content = I18N(libLan.Print_Confirm);
            cancelButton.Content = I18N(libLan.Print_Cancel);
        }

        void sizeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // customSizePanel can still be null if a selection is raised while the XAML is
            // loading; the handler then does nothing.
            if (customSizePanel != null)
            {
                // Choosing Custom clears both size boxes so the user types a size. A preset tag
                // "W*H" in centimetres is split into the boxes, so "21*29.7" gives "21" and "29.7".
                if (((ComboBoxItem)((ComboBox)sender).SelectedItem).Tag.Equals("Custom"))
                {
                    customSizePanel.Visibility = Visibility.Visible;
                    customWidthBox.Text = "";
                    customHeightBox.Text = "";
                }
                else
                {
                    string[] vals = ((ComboBoxItem)((ComboBox)sender).SelectedItem).Tag.ToString().Split('*');
                    
                    // For a preset the panel is hidden, but the boxes still hold the preset size,
                    // and Save reads it from there.
                    customSizePanel.Visibility = Visibility.Hidden;
                    customWidthBox.Text = vals[0];
                    customHeightBox.Text = vals[1];
                }
            }
        }

        void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog closes with a result only when all six boxes hold numbers.
            // Otherwise it stays open and shows no message.
            if (double.TryParse(customWidthBox.Text.Trim(), out _)&&double.TryParse(customHeightBox.Text.Trim(), out _)&&double.TryParse(marginLeftBox.Text.Trim(), out _)&&double.TryParse(marginTopBox.Text.Trim(), out _)&&double.TryParse(marginRightBox.Text.Trim(), out _)&&double.TryParse(marginBottomBox.Text.Trim(), out _))
            {
                // Stores the selected tag, either "Custom" or the preset's size string, so
                // PrintSetting_Loaded can select the same item next time.
                window.HeaderText = ((ComboBoxItem)pageSizeCombo.SelectedItem).Tag.ToString();
                window.PaperSize.Width = Convert.ToDouble(customWidthBox.Text.Trim());
                window.PaperSize.Height = Convert.ToDouble(customHeightBox.Text.Trim());
                window.PageMargin.Left = Convert.ToDouble(marginLeftBox.Text.Trim());
                window.PageMargin.Top = Convert.ToDouble(marginTopBox.Text.Trim());
                window.PageMargin.Right = Convert.ToDouble(marginRightBox.Text.Trim());
                window.PageMargin.Bottom = Convert.ToDouble(marginBottomBox.Text.Trim());

                // Setting DialogResult closes a window opened with ShowDialog and makes that call
                // return true.
                this.DialogResult = true;
            }
        }

        void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        void size_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only main-row digits, Backspace and the keypad decimal point get through; any other
            // key, such as keypad digits, Delete or the main-row period, is marked handled and
            // never reaches the box. Pasted text raises no key events, so Save still parses each
            // box.
            if (e.Key == Key.D0 || e.Key == Key.D1 || e.Key == Key.D2 || e.Key == Key.D3 || e.Key == Key.D4 || e.Key == Key.D5 || e.Key == Key.D6 || e.Key == Key.D7 || e.Key == Key.D8 || e.Key == Key.D9 || e.Key == Key.D9 || e.Key == Key.Back || e.Key == Key.Decimal)
            {
                e.Handled = false;

            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects the first item whose tag equals val and returns true; if none matches, for
        /// example an empty HeaderText, it returns false and the selection is unchanged.
        /// </summary>
        private bool SetIndex(ComboBox cb ,string val)
        {
            bool flag = false;
            for (int i = 0; i < cb.Items.Count; i++)
            {
                if (((ComboBoxItem)cb.Items[i]).Tag.ToString().Equals(val))
                {
                    ((ComboBoxItem)cb.Items[i]).IsSelected = true;
                    flag = true;
                    break;
                }
            }
            return flag;
    
        }

        void PrintSetting_Loaded(object sender, RoutedEventArgs e)
        {

            // Selecting the item raises SelectionChanged, which overwrites the width and height
            // boxes or clears them for Custom. The size lines must run after it so the stored size
            // replaces the preset's.
            SetIndex(this.pageSizeCombo, window.HeaderText);
            this.customWidthBox.Text = window.PaperSize.Width.ToString();
            this.customHeightBox.Text = window.PaperSize.Height.ToString();
            this.marginLeftBox.Text = window.PageMargin.Left.ToString();
            this.marginTopBox.Text = window.PageMargin.Top.ToString();
            this.marginRightBox.Text = window.PageMargin.Right.ToString();
            this.marginBottomBox.Text = window.PageMargin.Bottom.ToString();
            
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only drops the reference to the list window, whether called from Dispose or from the
        /// finalizer.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            window = null;
        }

        ~PrintSetting()
        {
            Dispose(false);
        }
    }
}
