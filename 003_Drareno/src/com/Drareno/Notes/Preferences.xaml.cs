/*
 * Preferences window that edits the stored ConfigModel and the global hotkeys. The constructor
 * localizes labels and fills the fixed choice lists first, so that LoadConfig can select the
 * stored values in them, then builds one row per hotkey. Menus opened from the window change
 * BodyBox and the colour swatch in place, and the hotkey rows edit their HotkeyModel objects
 * directly. OK copies every control back into the config, stores it, reloads the shared config,
 * applies auto-start, registers and stores changed hotkeys, then closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;

namespace com.Drareno.Notes
{
    /// <summary>
    /// 个人喜好设置
    /// </summary>
    public partial class Preferences : Window
    {
        /// <summary>
        /// Loaded from ConfigProvider in LoadConfig; the same object is filled and stored in
        /// OkButton_Click.
        /// </summary>
        private ConfigModel config;
        /// <summary>
        /// Holds each edited hotkey once, by reference; only these are registered and stored on OK.
        /// </summary>
        private List<HotkeyModel> changedHotkeys = new List<HotkeyModel>();
        /// <summary>
        /// The body format as first shown, so an unchanged font is not written as a style of its own.
        /// </summary>
        private string shownBodyFormat;

        public Preferences()
        {
            InitializeComponent();
            SetLanguage();
            LoadConfig();
            LoadHotkeys();
        }

        /// <summary>
        /// Short alias for libLan.I18N, used by the labels below.
        /// </summary>
        private string _(string key)
        {
            return libLan.I18N(key);
        }

        #region 初始化

        private void SetLanguage()
        {
            this.FontFamily = libLan.Instance().FontFamily;
            this.Title = _("Preferences_Title");
            GeneralTab.Header = _("Preferences_GeneralTab");
            NoteTab.Header = _("Preferences_NoteTab");
            HotkeyTab.Header = _("Preferences_HotkeyTab");
            AutoRunCheck.Content = _("Preferences_AutoRun");
            NotepadDisplayLabel.Text = _("Preferences_NotepadDisplay");
            NotepadDisplayLeft.Content = _("Preferences_NotepadDisplay_left");
            NotepadDisplayRight.Content = _("Preferences_NotepadDisplay_right");
            NotepadDisplayClose.Content = _("Preferences_NotepadDisplay_close");
            SoundLabel.Text = _("Preferences_Sound");
            SoundBrowseButton.Content = _("Preferences_Browse");
            RepeatSoundCheck.Content = _("Preferences_RepeatSound");
            SnoozeLabel.Text = _("Preferences_Snooze");
            FixedColorRadio.Content = _("Preferences_FixedColor");
            RandomColorRadio.Content = _("Preferences_RandomColor");
            TransparencyLabel.Text = _("Preferences_Transparency");
            StayOnTopCheck.Content = _("Preferences_StayOnTop");
            TitleCheck.Content = _("Preferences_Title_Default");
            BodyCheck.Content = _("Preferences_Body_Default");
            FontButton.Content = _("Preferences_Font");
            OkButton.Content = _("Preferences_OK");
            CancelButton.Content = _("Preferences_Cancel");

            // Repeat counts 1 to 10, so box index = count - 1 in LoadConfig and OkButton_Click.
            for (int i = 1; i <= 10; i++)
            {
                SoundRepeatTimesBox.Items.Add(i.ToString());
            }
            // Preset snooze choices as strings; LoadConfig appends a stored value that is not
            // among them.
            foreach (string m in new string[] { "1", "5", "10", "15", "30", "60" })
            {
                SnoozeBox.Items.Add(m);
            }
            // The four levels of the note's transparency menu, indexes 1 to 4.
            foreach (string level in new string[] { "MenuNone", "MenuLow", "MenuMedium", "MenuHigh" })
            {
                // Box index is the level minus one, e.g. level 3 sits at index 2.
                TransparencyBox.Items.Add(_("Tansparency" + level));
            }
        }

        private void LoadConfig()
        {
            config = ConfigProvider.GetInstance().LoadConfigModel();
            AutoRunCheck.IsChecked = config.AutoRun;
            // Tags are compared case-sensitively with the lower-cased stored value, so only
            // lower-case Tags can match.
            foreach (ComboBoxItem item in NotepadDisplayBox.Items)
            {
                if (item.Tag.ToString().Equals(config.NotepadDisplay.ToLower()))
                {
                    NotepadDisplayBox.SelectedItem = item;
                }
            }
            if (NotepadDisplayBox.SelectedIndex < 0)
            {
                // With no match, such as an unknown stored value, the first entry is chosen, so OK
                // always has an item to read.
                NotepadDisplayBox.SelectedIndex = 0;
            }
            SoundBox.Text = config.ReminderSound;
            RepeatSoundCheck.IsChecked = config.IsRepeatSound;
            // Clamped into the list: a stored 0 selects 1, 15 selects 10, and 3 selects index 2.
            SoundRepeatTimesBox.SelectedIndex = Math.Max(0, Math.Min(9, config.SoundRepeatTimes - 1));
            // A stored snooze such as "20" is not a preset, so it is added as a seventh item
            // before being selected.
            if (!SnoozeBox.Items.Contains(config.ReminderSnooze))
            {
                SnoozeBox.Items.Add(config.ReminderSnooze);
            }
            SnoozeBox.SelectedItem = config.ReminderSnooze;

            // Colour type 1 means fixed; any other value shows as random, and OK writes back 1 or
            // 2.
            FixedColorRadio.IsChecked = config.NoteColorType == 1;
            RandomColorRadio.IsChecked = config.NoteColorType != 1;
            // A brush of its own, because the note colour menu changes its Color in place.
            LsRectangle.Background = new SolidColorBrush(config.NoteColor.ToColor());
            // Picklist index 1 to 4 becomes box index 0 to 3.
            TransparencyBox.SelectedIndex = config.Transparency.Index - 1;
            StayOnTopCheck.IsChecked = config.IsStayonTop;

            // Type 1 leaves the default unchecked; any other value checks it, and OK writes 2 or
            // 1.
            TitleCheck.IsChecked = config.TitleType != 1;
            TitleBox.Text = config.Title;
            config.TitleFormat.SetStyle(TitleBox);
            BodyCheck.IsChecked = config.BodyType != 1;
            BodyBox.Text = config.Body;
            config.BodyFormat.SetStyle(BodyBox);
            // Taken after SetStyle, so it reflects the stored format as the box shows it.
            shownBodyFormat = ReadFormat(BodyBox);
        }

        private string ReadFormat(TextBox box)
        {
            // A blank style filled from the box; its string form is used only to compare the body
            // box before and after editing.
            TextboxStyle style = new TextboxStyle(string.Empty);
            style.Update(box);
            return style.ToString();
        }

        #endregion

        #region 菜单

        /// <summary>
        /// Called by the font colour menu: the default body's text colour.
        /// </summary>
        public void SetComboBox_FontColor(Color color)
        {
            // Only the preview box changes now; nothing is stored until OK.
            BodyBox.Foreground = new SolidColorBrush(color);
        }

        private void FontButton_Click(object sender, RoutedEventArgs e)
        {
            // The font menus act on SharedHolder<Preferences>.Instance.BodyBox.
            new PreferencesMenu.FontMenu
            {
                Placement = PlacementMode.Bottom,
                PlacementTarget = FontButton
            }.ShowMenu<Preferences>(this);
        }

        private void LsRectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Picking a swatch colour implies a fixed note colour, so the radio is set before the
            // menu opens.
            FixedColorRadio.IsChecked = true;
            new PreferencesMenu.NoteColor
            {
                Placement = PlacementMode.Bottom,
                PlacementTarget = LsRectangle
            }.ShowMenu<Preferences>(this);
        }

        private void SoundBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            // ShowDialog returns bool?, so cancel or close leaves the sound path unchanged.
            if (dialog.ShowDialog() == true)
            {
                SoundBox.Text = dialog.FileName;
            }
        }

        #endregion

        #region 快捷键

        private void LoadHotkeys()
        {
            List<HotkeyModel> hotkeys = HotkeyServer.GHotkeyModelList();
            for (int i = 0; i < hotkeys.Count; i++)
            {
                // One auto-height row per hotkey: the localized action label in column 0, a box in
                // column 1.
                HotkeyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                TextBlock label = new TextBlock { Text = _("Preferences_Hotkey_" + hotkeys[i].Action), Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
                // Read-only keeps typed characters out of the box while PreviewKeyDown still sees
                // the keys; Tag links the row to its model.
                TextBox box = new TextBox { Text = hotkeys[i].Hotkey, Tag = hotkeys[i], IsReadOnly = true, Margin = new Thickness(2) };
                box.PreviewKeyDown += new KeyEventHandler(HotkeyBox_PreviewKeyDown);
                Grid.SetRow(label, i);
                Grid.SetRow(box, i);
                Grid.SetColumn(box, 1);
                HotkeyGrid.Children.Add(label);
                HotkeyGrid.Children.Add(box);
            }
        }

        /// <summary>
        /// Reads the pressed keys into the row's Hotkey text and key names, modifiers first. The
        /// hotkey manager takes its modifiers from the first two keys, so one or two modifiers
        /// and one other key make a hotkey; other presses leave the row as it is.
        /// </summary>
        private void HotkeyBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // A modifier on its own is ignored; the row waits for the key that completes the
            // combination.
            if (key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftAlt || key == Key.RightAlt
                || key == Key.LeftShift || key == Key.RightShift || key == Key.LWin || key == Key.RWin)
            {
                return;
            }
            List<string> names = new List<string>();
            List<string> codes = new List<string>();
            // Modifiers come from Keyboard.Modifiers in the fixed order Ctrl, Alt, Shift, Win;
            // codes always use the left-hand key names, whichever side was pressed.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                names.Add("Ctrl");
                codes.Add(Key.LeftCtrl.ToString());
            }
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
            {
                names.Add("Alt");
                codes.Add(Key.LeftAlt.ToString());
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                names.Add("Shift");
                codes.Add(Key.LeftShift.ToString());
            }
            if ((Keyboard.Modifiers & ModifierKeys.Windows) != 0)
            {
                names.Add("Win");
                codes.Add(Key.LWin.ToString());
            }
            // No modifier, or three or four, leaves the row unchanged and the key unhandled.
            if (codes.Count == 0 || codes.Count > 2)
            {
                return;
            }
            // Example: Ctrl+Shift+N gives Hotkey "Ctrl + Shift + N" and HotkeyCodeText
            // "LeftCtrl+LeftShift+N".
            names.Add(key.ToString());
            codes.Add(key.ToString());

            TextBox box = (TextBox)sender;
            HotkeyModel hm = (HotkeyModel)box.Tag;
            hm.Hotkey = string.Join(" + ", names.ToArray());
            hm.HotkeyCodeText = string.Join("+", codes.ToArray());
            box.Text = hm.Hotkey;
            // A second combination on the same row only updates the model; the list keeps one
            // entry for it.
            if (!changedHotkeys.Contains(hm))
            {
                changedHotkeys.Add(hm);
            }
            // Marked handled so the combination is not processed further by the box or the window.
            e.Handled = true;
        }

        /// <summary>
        /// Each changed hotkey is registered again first and stored only when that works; a key
        /// already taken shows the registration's own message.
        /// </summary>
        private void SaveHotkeys()
        {
            foreach (HotkeyModel hm in changedHotkeys)
            {
                try
                {
                    // Registration comes before the write, so a key whose registration throws is
                    // not stored.
                    HotkeyManager.GetInstance().UpdateHotkey(hm);
                    HotkeyServer.Update(hm);
                }
                catch (Exception ex)
                {
                    // A failure is shown and the loop goes on with the next hotkey.
                    MessageBox.Show(this, ex.Message);
                }
            }
        }

        #endregion

        #region 保存

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            config.AutoRun = AutoRunCheck.IsChecked == true;
            // LoadConfig always leaves an item selected, so the cast has one to read; its Tag
            // string is what gets stored.
            config.NotepadDisplay = ((ComboBoxItem)NotepadDisplayBox.SelectedItem).Tag.ToString();
            config.ReminderSound = SoundBox.Text;
            config.IsRepeatSound = RepeatSoundCheck.IsChecked == true;
            // Index back to count, e.g. index 2 stores 3.
            config.SoundRepeatTimes = SoundRepeatTimesBox.SelectedIndex + 1;
            config.ReminderSnooze = SnoozeBox.SelectedItem.ToString();
            config.NoteColorType = FixedColorRadio.IsChecked == true ? 1 : 2;
            // The colour is read from the swatch brush that the colour menu edits in place.
            config.NoteColor = new NoteColor(((SolidColorBrush)LsRectangle.Background).Color);
            // Box index 0 to 3 is looked up as index 1 to 4 of the NoteTransparency picklist.
            config.Transparency = PicklistServer.GPicklistModel(TransparencyBox.SelectedIndex + 1, "NoteTransparency", "Value");
            config.IsStayonTop = StayOnTopCheck.IsChecked == true;
            config.TitleType = TitleCheck.IsChecked == true ? 2 : 1;
            config.Title = TitleBox.Text;
            config.BodyType = BodyCheck.IsChecked == true ? 2 : 1;
            config.Body = BodyBox.Text;
            if (!ReadFormat(BodyBox).Equals(shownBodyFormat))
            {
                config.BodyFormat.Update(BodyBox);
            }

            new ConfigServer().UpdatePreferences(config);
            // Reloads the shared config after the write; the returned model is not used here.
            ConfigProvider.GetInstance().LoadConfigModel();
            // Auto-start follows the saved checkbox each time OK is pressed.
            AutoStartManager.SetAutoStart(config.AutoRun);
            // Hotkeys are saved after the config, so a refused hotkey shows its message once the
            // preferences are stored; the window closes either way.
            SaveHotkeys();
            this.Close();
        }

        #endregion
    }
}
