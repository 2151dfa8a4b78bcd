/*
 * Runs a three-step export wizard. Step 0 picks a format from ExportFormatList, step 1 picks
 * boards in a checkbox tree, and step 2 takes a target path and writes the selected notes.
 * LoadMemoTree builds the tree once in the constructor: a main-board root holding the nested
 * boards from MemoboardServer, plus a separate daily node. Each node's Tag holds a MemoboardModel,
 * and each header holds an image followed by a checkbox. okButton_Click and perButton_Click share
 * stepNumber to switch panels, and leaving step 1 gathers the ticked nodes into _memoIDs. At step
 * 2 the format's Tag string chooses Save2Txt, Save2Excl, Save2DB or Save2Ink, each given _memoIDs,
 * the protect flag and the path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.Drareno.Logging;
using com.Drareno.Model;
using com.Drareno.Resource;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;
using Microsoft.Win32;
using System.Windows.Media.Imaging;

namespace com.Drareno.Notes
{
    /// <summary>
    /// ExportMemo.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ExportMemo : Window, IDisposable
    {
        /// <summary>
        /// Board IDs gathered from ticked tree nodes when leaving step 1. The list is cleared and
        /// rebuilt on each pass, then handed to whichever Save method runs at step 2.
        /// </summary>
        private List<Guid> _memoIDs = new List<Guid>();
        /// <summary>
        /// Current wizard step, kept in the range 0 to 2 by okButton_Click and perButton_Click: 0
        /// is the format list, 1 the board tree, 2 the path and export.
        /// </summary>
        private int stepNumber = 0;
        /// <summary>
        /// Prefix written at the start of the text export and, when it has rows, at the start of
        /// the CSV export.
        /// </summary>
        private string importDataFromSoNote = "\n";

        public ExportMemo()
        {
            // InitializeComponent has to run first, because SetResourceReference and LoadMemoTree
            // both write to elements declared in the XAML, and those fields are null until it
            // runs.
            InitializeComponent();
            this.SetResourceReference();
            this.LoadMemoTree();

        }

        private string GetResourceString(string key)
        {
            return libLan.I18N(key);
        }

        /// <summary>
        /// Set Resource Items.
        /// </summary>
        private void SetResourceReference()
        {
            this.FontFamily = libLan.Instance().FontFamily;

            this.Title = GetResourceString("46");
            TitleTextBlock.Text = GetResourceString("46");
            StepDescriptionText.Text = GetResourceString("105");

            // Inlines are cleared before adding, so each bold run holds only the looked-up text
            // and none of the runs declared in the XAML.
            StepOneBold.Inlines.Clear();
            StepOneBold.Inlines.Add(GetResourceString("mu_impexp_export"));  // export

            StepOneText.Text = GetResourceString("sonote_export_to_txt");  // export to txt

            StepTwoBold.Inlines.Clear();
            StepTwoBold.Inlines.Add(GetResourceString("sonote_export_to_excel"));  // export notes as excel

            StepTwoText.Text = GetResourceString("sonote_export_to_ink");  // export to ink

            StepThreeBold.Inlines.Clear();
            StepThreeBold.Inlines.Add(GetResourceString("sonote_export_to_db"));  // export notes as db file.

            StepThreeText.Text = GetResourceString("47");

            StepFourBold.Inlines.Clear();
            StepFourBold.Inlines.Add(GetResourceString("sonote_export_to_daily"));

            StepFourText.Text = GetResourceString("sonote_export_to_daily_desc");

            PathLabel.Text = GetResourceString("100");

            BrowseButton.Content = GetResourceString("20");

            ProtectCheckBox.Content = GetResourceString("37");

            PreviousButton.Content = GetResourceString("24");
            NextButton.Content = GetResourceString("75");
        }

        /// <summary>
        /// Init data.
        /// </summary>
        public void LoadMemoTree()
        {
            // BeginInit and EndInit bracket the rebuild. Items.Clear lets this public method be
            // called again without doubling the nodes.
            MemoTree.BeginInit();
            MemoTree.Items.Clear();

            TreeViewItem root = new TreeViewItem();

            StackPanel memoMBRoot = new StackPanel();
            memoMBRoot.Orientation = Orientation.Horizontal;
            memoMBRoot.VerticalAlignment = VerticalAlignment.Center;

            Image image = new Image();
            image.Height = 16;
            image.Width = 16;

            image.Source = new BitmapImage(new Uri("..//Resource/Icons/memoboard.png", UriKind.Relative));

            //设置图片间距
            image.Margin = new Thickness(0, 0, 3, 0);
            memoMBRoot.Children.Add(image);

            //设置checkbox的名称
            string caption = GetResourceString("107");

            // The checkbox Tag points back to its own TreeViewItem, so CheckBox_Checked can reach
            // the node's children and tick them.
            CheckBox checkBox = new CheckBox();
            checkBox.Content = caption;
            checkBox.Tag = root;
            memoMBRoot.Children.Add(checkBox);
            checkBox.Checked += new RoutedEventHandler(CheckBox_Checked);
            checkBox.Unchecked += new RoutedEventHandler(CheckBox_UnChecked);

            root.Header = memoMBRoot;
            // The root stands for the main board and uses the Memo special ID as both its ID and
            // its parent ID. CollectCheckedIDs reads this ID when the root box is ticked.
            root.Tag = new MemoboardModel(PicklistServer.GetSpecialMemoID(SpecialMemoType.Memo), PicklistServer.GetSpecialMemoID(SpecialMemoType.Memo), caption, null, false, DateTime.Now, DateTime.Now);

            MemoTree.Items.Add(root);
            root.IsExpanded = true;
            
            /*用SQL语句要求列出所有MemoboardModel，列成DataTable*/
            DataTable allMBModel = new MemoboardServer().GetAllData();

            // GetAllData may return null or an empty table; then the root gets no children and
            // only the daily node follows it.
            if (allMBModel != null && allMBModel.Rows.Count > 0)
            {

                // Only boards whose PID is the Memo special ID go directly under the root.
                // Deeper boards are added by the recursion.
                bindingdata(allMBModel, PicklistServer.GetSpecialMemoID(SpecialMemoType.Memo), root);
            }
            // The daily node becomes a second top-level item after the root, so ticking the root
            // never ticks it.
            bindingDailyData();

            MemoTree.EndInit();
        }

        /// <summary>
        /// Bind data to treeview.
        /// </summary>
        /// <param name="dt">All memoboards.</param>
        /// <param name="pid">Memoboard ID.</param>
        /// <param name="parentItem">The parent node.</param>
        private void bindingdata(DataTable dt, Guid pid, TreeViewItem parentItem)
        {
            /*将DataTable中上一级为父亲id的节点取出*/
            DataRow[] rows = dt.Select("PID ='" + pid.ToString() + "'");
            // Guid text is only hex digits and dashes, so it sits unchanged inside the quoted
            // filter literal. Recursion ends at a board with no children, so PID links must
            // not form a loop.
            foreach (DataRow row in rows)
            {
                // true.Equals is true only for a boxed bool true, so a false or DBNull IsDelete
                // keeps the row. A deleted board is skipped together with its whole subtree,
                // because the recursion for its children is never entered.
                if (true.Equals(row["IsDelete"]))
                {
                    continue;
                }
                TreeViewItem item = new TreeViewItem();
                StackPanel child = new StackPanel();
                child.Orientation = Orientation.Horizontal;
                child.VerticalAlignment = VerticalAlignment.Center;

                Image image = new Image();
                image.Height = 16;
                image.Width = 16;

                image.Source = new BitmapImage(new Uri("..//Resource/Icons/memoboard.png", UriKind.Relative));

                //设置图片间距
                image.Margin = new Thickness(0, 0, 3, 0);
                child.Children.Add(image);

                CheckBox cb = new CheckBox();
                //设置checkbox的名称
                cb.Content = row["Caption"].ToString();
                cb.Checked += new RoutedEventHandler(CheckBox_Checked);
                cb.Unchecked += new RoutedEventHandler(CheckBox_UnChecked);
                // Links the checkbox back to its node for the cascade in CheckBox_Checked.
                cb.Tag = item;

                // The header must stay image at index 0 and checkbox at index 1. CheckBox_Checked
                // and CollectCheckedIDs both read Children[1].
                child.Children.Add(cb);

                item.Header = child;
                // ID and PID must parse as GUIDs, or new Guid throws and LoadMemoTree stops
                // partway through the tree.
                item.Tag = new MemoboardModel(new Guid(row["ID"].ToString()),
                    new Guid(row["PID"].ToString()), row["Caption"].ToString(), new MemoPosition(row["MemoPostion"].ToString()),
                    Convert.ToBoolean(row["IsLock"]), Convert.ToDateTime(row["Createtime"]),
                    Convert.ToDateTime(row["Updatetime"]));
                // A null parent puts the board at the top level of MemoTree; LoadMemoTree itself
                // always passes the root node.
                if (parentItem == null)
                {
                    MemoTree.Items.Add(item);
                }
                else
                {
                    parentItem.Items.Add(item);
                }
                item.IsExpanded = true;
                /*递归*/
                bindingdata(dt, new Guid(row["ID"].ToString()), item);
            }
        }


        private void bindingDailyData()
        {
            TreeViewItem daily = new TreeViewItem();
            // The top margin of 10 separates the daily node from the board tree above it.
            daily.Margin = new Thickness(0, 10, 0, 0);

            StackPanel header = new StackPanel();
            header.Orientation = Orientation.Horizontal;

            Image image = new Image();
            image.Height = 16;
            image.Width = 16;

            image.Source = new BitmapImage(new Uri("..//Resource/Icons/daily.png", UriKind.Relative));

            //设置图片间距
            image.Margin = new Thickness(0, 0, 3, 0);
            header.Children.Add(image);

            //设置checkbox的名称
            string caption = GetResourceString("108");

            CheckBox checkBox = new CheckBox();
            checkBox.Content = caption;
            checkBox.Checked += new RoutedEventHandler(CheckBox_Checked);
            checkBox.Unchecked += new RoutedEventHandler(CheckBox_UnChecked);
            checkBox.Tag = daily;

            header.Children.Add(checkBox);

            daily.Header = header;
            // Uses the Daily special ID as both ID and parent ID, and takes its position from the
            // memoboard window held by MemoboardManager, so that window must already exist when
            // the tree is built.
            daily.Tag = new MemoboardModel(PicklistServer.GetSpecialMemoID(SpecialMemoType.Daily), PicklistServer.GetSpecialMemoID(SpecialMemoType.Daily), caption, MemoboardManager.GetInstance().memoboardWindow.GetDailyPosition(), false, DateTime.Now, DateTime.Now);

            MemoTree.Items.Add(daily);
        }

        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Check if check box is checked..
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Only ticking cascades; unticking a node leaves its children as they are.
            if (sender is CheckBox)
            {
                CheckBox cb = sender as CheckBox;
                if (cb.Tag is TreeViewItem)
                {
                    TreeViewItem item = cb.Tag as TreeViewItem;
                    // Leaf nodes, such as the daily node or a board without children, have nothing
                    // to tick and return here.
                    if (item == null || !item.HasItems) return;
                    foreach (TreeViewItem subitem in item.Items)
                    {
                        if (subitem.Header is StackPanel)
                        {
                            StackPanel header = subitem.Header as StackPanel;
                            if (header.Children[1] is CheckBox)
                            {
                                CheckBox childBox = header.Children[1] as CheckBox;
                                if (childBox.IsChecked.HasValue)
                                {
                                    // Children that are already ticked are left alone.
                                    if (childBox.IsChecked.Value) continue;
                                }
                                // Setting IsChecked raises the child's own Checked event, which
                                // runs this handler for that child, so one tick spreads through
                                // the whole subtree. Example: ticking the root ticks board A, and
                                // A's handler then ticks A's child B.
                                childBox.IsChecked = true;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Iteration treeview to get checked item's id.
        /// </summary>
        /// <param name="item"></param>
        private void CollectCheckedIDs(TreeViewItem item)
        {
            // Checks this node's own box first, then walks its children; the header layout must
            // match what bindingdata builds, with the checkbox at index 1.
            if (item.Header is StackPanel)
            {
                StackPanel header = item.Header as StackPanel;
                if (header.Children[1] is CheckBox)
                {
                    CheckBox checkBox = header.Children[1] as CheckBox;
                    if (checkBox.IsChecked.Value)
                    {
                        // The Tag is the MemoboardModel set when the tree was built, so the ID is
                        // either a board ID or one of the Memo and Daily special IDs.
                        _memoIDs.Add((item.Tag as MemoboardModel).ID);
                    }
                }
            }
            if (item.HasItems)
            {
                foreach (TreeViewItem subitem in item.Items)
                {
                    if (subitem.Header is StackPanel)
                    {
                        StackPanel header = subitem.Header as StackPanel;
                        if (header.Children[1] is CheckBox)
                        {
                            CheckBox childBox = header.Children[1] as CheckBox;
                            if (childBox.IsChecked.Value)
                            {
                                _memoIDs.Add((subitem.Tag as MemoboardModel).ID);
                            }
                        }
                    }
                    // Recursion runs for each child whether or not it is ticked, so a ticked
                    // grandchild under an unticked board is still collected.
                    CollectCheckedIDs(subitem);
                }
            }
        }

        /// <summary>
        /// Click ok button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Step 0 does not advance until a format is selected, and the later steps rely on
            // SelectedItem being set.
            if (stepNumber == 0 && ExportFormatList.SelectedItem == null) return;
            if (stepNumber == 1)
            {
                // Rebuilt each time Next is pressed on step 1, so ticks changed after going back
                // are picked up.
                _memoIDs.Clear();
                foreach (TreeViewItem item in this.MemoTree.Items)
                {
                    CollectCheckedIDs(item);
                }
                // With no ticked node the wizard stays on step 1.
                if (_memoIDs.Count < 1) return;
            }
            if (stepNumber == 2)
            {
                // A whitespace-only path counts as empty: the box gets a red border and the wizard
                // stays on step 2.
                if (string.IsNullOrEmpty(PathTextBox.Text.Trim()))
                {
                    PathTextBox.BorderBrush = Brushes.Red;
                    return;
                }
                // From here on Next stays disabled whatever the outcome; perButton_Click
                // re-enables it when stepping back to step 1.
                NextButton.IsEnabled = false;
                PreviousButton.IsEnabled = true;

                try
                {
                    // With protect ticked, UnlockNote must close with DialogResult true.
                    // Cancelling or closing it returns before anything is written.
                    if (ProtectCheckBox.IsChecked.Value)
                    {
                        UnlockNote unlockNoteForm = new UnlockNote();
                        unlockNoteForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        bool? validDTResult = unlockNoteForm.ShowDialog();
                        if (validDTResult != true) return;
                    }
                    // The selected ListBoxItem's Tag string chooses the writer: "3" text, "4" CSV,
                    // "5" .sondb, "6" one file per note in a folder. btnPath_Click uses the same
                    // mapping. The protect flag is passed as the encryption argument and the path
                    // is passed untrimmed.
                    if (((ListBoxItem)ExportFormatList.SelectedItem).Tag.Equals(
                        "3"))
                    {
                        Save2Txt(_memoIDs, ProtectCheckBox.IsChecked.Value, PathTextBox.Text);
                    }
                    else if (((ListBoxItem)ExportFormatList.SelectedItem).Tag.Equals(
                        "4"))
                    {
                        Save2Excl(_memoIDs, ProtectCheckBox.IsChecked.Value, PathTextBox.Text);
                    }
                    else if (((ListBoxItem)ExportFormatList.SelectedItem).Tag.Equals(
                        "5"))
                    {
                        Save2DB(_memoIDs, ProtectCheckBox.IsChecked.Value, PathTextBox.Text);
                    }
                    else if (((ListBoxItem)ExportFormatList.SelectedItem).Tag.Equals(
                        "6"))
                    {
                        Save2Ink(_memoIDs, ProtectCheckBox.IsChecked.Value, PathTextBox.Text);
                    }
                    // The success message appears only after the save call returns without
                    // throwing.
                    MessageBox.Show(GetResourceString("106"));
                }
                catch (Exception ex)
                {
                    // Any exception from the unlock dialog or a save method is logged and shown;
                    // files written before the failure are left in place.
                    TxtLog.AsynLog(LogSeverity.Error, "SoNote [ExportMemo.okButton_Click] : " + ex.Message);
                    MessageBox.Show(GetResourceString("74") + ex.Message);
                }
                // Step 2 never advances, so stepNumber stays at 2.
                return;
            }
            // Reached only from step 0 or step 1 after their checks pass. Example: at stepNumber 0
            // with a format selected, it becomes 1 and the board tree is shown.
            stepNumber++;
            if (stepNumber == 1)
            {

                StepDescriptionText.Text = GetResourceString("123");
                NextButton.IsEnabled = true;
                PreviousButton.IsEnabled = true;
                SelectionGrid.Visibility = Visibility.Visible;
                ExportFormatList.Visibility = Visibility.Hidden;
                PathGrid.Visibility = Visibility.Hidden;
            }
            else if (stepNumber == 2)
            {
                StepDescriptionText.Text = GetResourceString("124");
                NextButton.IsEnabled = true;
                PreviousButton.IsEnabled = true;
                SelectionGrid.Visibility = Visibility.Hidden;
                ExportFormatList.Visibility = Visibility.Hidden;
                PathGrid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Click privious button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void perButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps 1 and 2 move back one step; at step 0 the button does nothing.
            if (stepNumber == 2 || stepNumber == 1)
            {
                stepNumber--;
            }
            else if (stepNumber == 0)
            {
                return;
            }

            // Panels and buttons are set for the new step. Going from 2 to 1 re-enables Next after
            // an export disabled it.
            if (stepNumber == 0)
            {
                NextButton.IsEnabled = true;
                PreviousButton.IsEnabled = false;
                StepDescriptionText.Text = GetResourceString("105");
                SelectionGrid.Visibility = Visibility.Hidden;
                ExportFormatList.Visibility = Visibility.Visible;
                PathGrid.Visibility = Visibility.Hidden;
            }
            else if (stepNumber == 1)
            {
                NextButton.IsEnabled = true;
                PreviousButton.IsEnabled = true;
                StepDescriptionText.Text = GetResourceString("123");
                SelectionGrid.Visibility = Visibility.Visible;
                ExportFormatList.Visibility = Visibility.Hidden;
                PathGrid.Visibility = Visibility.Hidden;
            }
            else
            {
                StepDescriptionText.Text = GetResourceString("124");
            }
        }

        /// <summary>
        /// Open choose path dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            // The cast assumes a selected ListBoxItem, which step 0 requires before the wizard can
            // advance.
            if (((ListBoxItem)ExportFormatList.SelectedItem).Tag.Equals(
                "3"))
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.DefaultExt = "*.txt";
                dialog.Filter = "Text File" + "|*.txt";
                bool? result = dialog.ShowDialog();
                if ((bool)result && result != null)
                {
                    PathTextBox.Text = dialog.FileName;
                }
            }
            else if (((ListBoxItem)ExportFormatList.SelectedItem).Tag.Equals(
                "4"))
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.DefaultExt = "*.csv";
                dialog.Filter = "CSV File" + "|*.csv";
                bool? result = dialog.ShowDialog();
                if ((bool)result && result != null)
                {
                    PathTextBox.Text = dialog.FileName;
                }
            }
            else if (((ListBoxItem)ExportFormatList.SelectedItem).Tag.Equals(
                "5"))
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.DefaultExt = "*.sondb";
                dialog.Filter = "SoNote DB File" + "|*.sondb";
                bool? result = dialog.ShowDialog();
                if ((bool)result && result != null)
                {
                    PathTextBox.Text = dialog.FileName;
                }
            }
            else if (((ListBoxItem)ExportFormatList.SelectedItem).Tag.Equals(
                "6"))
            {
                // Format "6" asks for a folder rather than a file, because Save2Ink writes each
                // note to its own file inside it.
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    PathTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Save to txt file
        /// </summary>
        private void Save2Txt(List<Guid> ids, bool encryption, string path)
        {
            // Layout: the file starts with the prefix. For each note it writes six tab-led lines
            // (title, content, modify time, create time, rich body, and board caption or DAILY),
            // followed by a "......" separator line.
            StringBuilder taskDetail = new StringBuilder();
            taskDetail.Append(importDataFromSoNote);
            NoteServer server = new NoteServer();
            // The protect flag is forwarded to GMemoboardModelNotesDetail; the rows are read
            // through their Title, Content, ModifyTime, CreateTime, Id and PId columns.
            DataTable table = server.GMemoboardModelNotesDetail(ids, encryption);
            foreach (DataRow row in table.Rows)
            {
                // Tabs and CRLF pairs are removed so each field stays on its own line. Example:
                // subject "A\r\nB" is written as "AB". In the rich body each CRLF becomes a space
                // instead.
                taskDetail.Append("\t")
                    .Append(row["Title"].ToString().Replace("\t", "").Replace("\r\n", string.Empty))
                    .Append("\r\n");
                // Tabs are removed as well, so a content of "x\ty" is written as "xy".
                taskDetail.Append("\t")
                    .Append(row["Content"].ToString().Replace("\t", "").Replace("\r\n", string.Empty))
                    .Append("\r\n");
                taskDetail.Append("\t").Append(row["ModifyTime"])
                    .Append("\r\n");
                taskDetail.Append("\t").Append(row["CreateTime"])
                    .Append("\r\n");
                // The rich body is loaded per note by Id. A null Rtf appends nothing, leaving a
                // line that holds only the tab.
                taskDetail.Append("\t").Append(server.GetEntity(new Guid(row["Id"].ToString())).Rtf?.Replace("\t", "").Replace("\r\n", " "))
                    .Append("\r\n");
                // Notes whose PId equals the Daily special ID get the label DAILY in place of
                // a board name.
                if (new Guid(row["PId"].ToString()) == PicklistServer.GetSpecialMemoID(SpecialMemoType.Daily))
                {
                    taskDetail.Append("\t").Append("DAILY")
                    .Append("\r\n");
                }
                else
                {
                    // The board caption is looked up per note; an unknown PId gives null and a
                    // line that holds only the tab.
                    taskDetail.Append("\t").Append(new MemoboardServer().GetEntity(new Guid(row["PId"].ToString()))?.Caption)
                    .Append("\r\n");
                }
                taskDetail.Append("......\r\n");
            }

            // FileMode.Create replaces any existing file at the path.
            FileStream stream = new FileStream(path, FileMode.Create);

            // Encoding.GetBytes emits no byte-order mark, so the file is plain UTF-8 bytes.
            byte[] bytes = new UTF8Encoding().GetBytes(taskDetail.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            stream.Close();
        }

        /// <summary>
        /// Save to ink file
        /// </summary>
        private void Save2Ink(List<Guid> ids, bool encryption, string path)
        {
            NoteServer server = new NoteServer();
            DataTable table = server.GMemoboardModelNotesDetail(ids, encryption);
            // baseFolder is the full path with exactly one trailing separator; both "C:\out" and
            // "C:\out\" become "C:\out\".
            string baseFolder = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (DataRow row in table.Rows)
            {
                // The note title is the file name. GetFullPath resolves ".." segments, so the
                // check below sees where the file would really go.
                string filePath = Path.GetFullPath(path + @"\" + row["Title"].ToString());
                // Example: the title "..\x" resolves to "C:\x", which does not start with
                // "C:\out\", so it is rejected. An empty title resolves to "C:\out\" itself, whose
                // length equals baseFolder, so it is rejected too. The throw ends the loop, files
                // already written stay, and okButton_Click reports the error.
                if (!filePath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) || filePath.Length == baseFolder.Length)
                {
                    throw new IOException("Invalid file name: " + row["Title"].ToString());
                }
                // Two notes with the same title write the same file, and the later one replaces
                // the earlier.
                FileStream stream = new FileStream(filePath, FileMode.Create);

                // Only Content goes into each file. Title, dates and rich body are left out.
                byte[] bytes = new UTF8Encoding().GetBytes(row["Content"].ToString());
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                stream.Close();
            }
        }

        /// <summary>
        /// Save to sondb file
        /// </summary>
        private void Save2DB(List<Guid> ids, bool encryption, string path)
        {
            // The whole .sondb export, including how the protect flag is used, is handled by
            // BackupControler.Export2DB.
            BackupControler.Export2DB(ids, encryption, path);
        }

        /// <summary>
        /// Save to excel file
        /// </summary>
        private void Save2Excl(List<Guid> ids, bool encryption, string path)
        {
            // Each note becomes one table row of seven cells: a running number, title, board
            // caption or DAILY, rich body, modify time, create time and content. The output ends
            // with closing tags and today's date.
            StringBuilder taskDetail = new StringBuilder();
            NoteServer server = new NoteServer();
            DataTable table = server.GMemoboardModelNotesDetail(ids, encryption);
            // With a null or empty table nothing is appended, yet the file below is still created
            // with zero bytes.
            if (table != null && table.Rows.Count > 0)
            {
                taskDetail.Append(importDataFromSoNote);
                int i = 0;
                foreach (DataRow row in table.Rows)
                {
                    // Numbering starts at 1: the first note's row gets 1, the second gets 2.
                    i++;
                    string rowFormat = @"<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td></tr>";
                    string boardName = string.Empty;
                    if (new Guid(row["PId"].ToString()) == PicklistServer.GetSpecialMemoID(SpecialMemoType.Daily))
                    {
                        boardName = "DAILY";
                    }
                    else
                    {
                        boardName = new MemoboardServer().GetEntity(new Guid(row["PId"].ToString()))?.Caption;
                    }
                    taskDetail.Append(
                        string.Format(rowFormat, i,
                        row["Title"].ToString(),
                        boardName,
                        server.GetEntity(new Guid(row["Id"].ToString())).Rtf,
                        row["ModifyTime"].ToString(),
                        row["CreateTime"].ToString(),
                        row["Content"].ToString()));
                }
                string end = @"</table>
<br /><br />{0}
</body>
</html>";
                // Today's date in yyyy-MM-dd form, placed after two line breaks.
                string endstring = string.Format(end, DateTime.Now.ToString("yyyy-MM-dd"));
                taskDetail.Append(endstring);
            }

            // Written the same way as Save2Txt: the file is replaced and the bytes are UTF-8 with
            // no byte-order mark.
            FileStream stream = new FileStream(path, FileMode.Create);

            byte[] bytes = new UTF8Encoding().GetBytes(taskDetail.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            stream.Close();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose(true) runs first, then SuppressFinalize keeps the finalizer from running
            // again after an explicit Dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
        }

        ~ExportMemo()
        {
            // The finalizer path passes false.
            Dispose(false);
        }

        #endregion
    }
}
