/*
 * Window that localizes its labels from resource strings and lets the user import a key. The
 * import handler checks the trimmed text with MyCode.Decrypt. It stores the text under a
 * LocalMachine registry key, ends the first process with a resource-string name, starts a program
 * from the app base directory and shuts this app down. Other buttons open a resource-string target
 * or close the window.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using com.Drareno.Resource;
using com.Drareno.Utility;

namespace X7ElevatedClient
{
    public partial class Main : Window
    {
        public Main()
        {
            InitializeComponent();
            InitUI();
        }

        /// <summary>
        /// Every displayed string passes through libLan.I18N after resource lookup, so resource
        /// strings act as translation keys.
        /// </summary>
        private string I18N(string s) { return libLan.I18N(s); }

        private void InitUI()
        {
            FontFamily = libLan.Instance().FontFamily;
            Title = I18N(ResourceStrings.Get(1000555913));

            HeaderLabel.Text = I18N(ResourceStrings.Get(1000555913));
            DescriptionLabel.Text = I18N(ResourceStrings.Get(1000555924));
            HintLabel.Text = I18N(ResourceStrings.Get(1000555963));
            StatusLabel.Text = I18N(ResourceStrings.Get(1000555992));

            HelpButton.Content = I18N(ResourceStrings.Get(1000556001));
            ApplyButton.Content = I18N(ResourceStrings.Get(1000555784));
            CloseButton.Content = I18N(ResourceStrings.Get(1000555804));
        }

        private void ContactCloudy(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions from Process.Start are swallowed, so a failed launch shows nothing.
                System.Diagnostics.Process.Start( ResourceStrings.Get(1000555820) );
            }
            catch
            {
            }
        }

        private void ImportKey(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input returns silently with no message.
            if ( string.IsNullOrEmpty(KeyTextBox.Text.Trim()))
                return;
            if (MyCode.Decrypt(KeyTextBox.Text.Trim()))
            {
                try
                {
                    // Opening with writable set to true needs write access to LocalMachine; a
                    // refusal lands in the catch below as a message box.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(ResourceStrings.Get(1000555867), true);
                    if (key == null)
                    {
                        // CreateSubKey covers a first run where the key does not yet exist.
                        key = Registry.LocalMachine.CreateSubKey(ResourceStrings.Get(1000555867));
                    }
                    // The value written is the text as typed, not the trimmed form passed to
                    // Decrypt.
                    key.SetValue(ResourceStrings.Get(1000555873), KeyTextBox.Text, RegistryValueKind.String);
                    key.Close();
                    MessageBox.Show(I18N(ResourceStrings.Get(1000555657)));

                    // kill the running client
                    System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcesses();
                    foreach (System.Diagnostics.Process proc in procs)
                    {
                        if (proc.ProcessName == ResourceStrings.Get(1000555670))
                        {
                            proc.Kill();
                            // Only the first process whose name matches is killed.
                            break;
                        }
                    }
                    // start the client again
                    System.Diagnostics.ProcessStartInfo newProc = new System.Diagnostics.ProcessStartInfo();
                    newProc.FileName = AppDomain.CurrentDomain.BaseDirectory + ResourceStrings.Get(1000555685);
                    newProc.UseShellExecute = true;
                    System.Diagnostics.Process newExce = new System.Diagnostics.Process { StartInfo = newProc };
                    newExce.Start();
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    // Any failure in the registry, kill or restart steps lands here, and steps
                    // already done, such as the saved value, stay done.
                    MessageBox.Show(ex.Message, ResourceStrings.Get(1000555700), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // Reached when Decrypt returns false; nothing is written.
                MessageBox.Show(I18N(ResourceStrings.Get(1000555720)));
            }
        }

        private void Cancel(object sender, RoutedEventArgs e) { Close(); }
    }
}
