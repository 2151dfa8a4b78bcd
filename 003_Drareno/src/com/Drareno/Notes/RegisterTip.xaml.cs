/*
 * Shows the registration reminder dialog with the days left in the trial and buttons to buy,
 * register or continue. When loaded it reads an encrypted trial record from a current-user
 * registry key, fills the progress bar and days label, and wires the continue button to close with
 * false while the trial runs or with true once it is over. A missing, malformed or undecryptable
 * record counts as an ended trial. The buy and register buttons each start an external process and
 * show any start error in a message box.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using com.Drareno.Utility;
using com.Drareno.Resource;

namespace com.Drareno.Notes
{
    /// <summary>
    /// RegisterTip.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterTip : Window, IDisposable
    {
        /// <summary>
        /// Set to true by getLive when the trial is judged over, so it is only meaningful after the
        /// dialog has loaded.
        /// </summary>
        public bool TrialExpired;
        public RegisterTip()
        {
            InitializeComponent();
            ShowShieldImage();
            ChangeLanguage();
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
            this.Title =I18N(libLan.RegisterTip_Register);
            titleLabel.Text = I18N(libLan.RegisterTip_Register);
            descriptionLabel.Text = I18N(libLan.RegisterTip_Content_1);
            purchaseButton.Content = I18N(libLan.RegisterTip_RegNow);
            noteLabel.Text = I18N(libLan.RegisterTip_Content_2);
            continueButton.Content = I18N(libLan.RegisterTip_Continue);
        }

        /// <summary>
        /// "continue"按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Wired to the continue button by getLive only while the trial is still running.
            this.DialogResult = false;
        }

        /// <summary>
        /// 试用期满时"continue"按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnReg_Click(object sender, RoutedEventArgs e)
        {
            // Wired to the continue button when the trial is over, together with TrialExpired
            // being set.
            this.DialogResult = true;
        }

        /// <summary>
        /// "about web"按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BuyBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The target comes from TrayIconHost's GetExitLabel; a failure to start it is
                // shown rather than thrown.
                Process.Start(TrayIconHost.GetInstance().GetExitLabel());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// "register"按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RegisterBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = ConstVar.REGISTERPROGRAMNAME;
                // The Verb is applied only when shell execution is on.
                startInfo.UseShellExecute = true;
                startInfo.Verb = ConstVar.REGISTERPROGRAMVERB;
                Process process = new Process();
                process.StartInfo = startInfo;
                process.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        void ShowShieldImage()
        {
            // The 12 by 12 system shield icon goes to a bitmap, then to PNG bytes in memory, which
            // ImageSourceConverter turns into a WPF ImageSource.
            System.Drawing.Icon icon = new System.Drawing.Icon(System.Drawing.SystemIcons.Shield, 12, 12);
            System.Drawing.Bitmap bitmap = System.Drawing.Bitmap.FromHicon(icon.Handle);
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ImageSourceConverter isc = new ImageSourceConverter();
            shieldImage.Source = isc.ConvertFrom(ms) as ImageSource;

        }

        /// <summary>
        /// Encrypted name of the registry subkey holding the trial record; getLive decrypts it with
        /// RSA.DecryptProcess.
        /// </summary>
        string subkeyStr = "S3pOS0t6NlhKa2RqTmFRdFZ3TnVYdz09";
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected void Dispose(bool disposing)
        {
        }

        ~RegisterTip()
        {
            Dispose(false);
        }

        void RegisterTip_Loaded(object sender, RoutedEventArgs e)
        {
            // The continue button gets its Click handler only here, so it does nothing until the
            // dialog has loaded.
            getLive();
        }

        private void getLive()
        {
            Microsoft.Win32.RegistryKey key = null;
            try
            {
                // If the name fails to decrypt or the open throws, key stays null.
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(new RSA().DecryptProcess(subkeyStr), true);
            }
            catch
            { }
            string thestr = string.Empty;
            try
            {
                // With a null key or missing value this throws, and the empty catch leaves thestr
                // empty, which counts as an ended trial.
                thestr = key.GetValue(ConstVar.PROGRAMSUBKEYNAME).ToString();
            }
            catch { }
            if (key != null && !String.IsNullOrEmpty(thestr))
            {
                // The value must hold exactly three '@'-separated encrypted parts: two dates and a
                // spent value.
                string[] str = thestr.Split('@');
                if (str.Length == 3)
                {
                    try
                    {
                        DateTime DTtaked = Convert.ToDateTime(RSA.RSADecrypt(str[0]));
                        DateTime DTnow = Convert.ToDateTime(RSA.RSADecrypt(str[1]));
                        double spentTime = Convert.ToDouble(RSA.RSADecrypt(str[2]));

                        TimeSpan DTSpan = DTnow - DTtaked;
                        // Days left are 30 minus the rounded days between the dates: 12.4 days
                        // gives 18, 12.6 gives 17. The label shows 0 for negative results, while
                        // the progress bar gets the unclamped value.
                        trialProgress.Value = 30 - Convert.ToInt32(DTSpan.TotalDays);//天数差
                        daysLeftLabel.Text = String.Format(I18N(libLan.RegisterTip_LeftTime), (30 - Convert.ToInt32(DTSpan.TotalDays)) < 0 ? 0 : 30 - Convert.ToInt32(DTSpan.TotalDays));
                        // The trial ends once 30 or more days have passed or the spent value
                        // reaches 43200.
                        if (DTSpan.TotalDays >= 30 || spentTime >= 43200)
                        {
                            TrialExpired = true;
                            continueButton.Click += new RoutedEventHandler(btnReg_Click);

                        }
                        else
                        {
                            continueButton.Click += new RoutedEventHandler(btnClose_Click);
                        }
                    }
                    catch
                    {
                        // A failed decrypt or parse of any part counts as an ended trial.
                        TrialExpired = true; continueButton.Click += new RoutedEventHandler(btnReg_Click);

                    }
                }
                else
                {
                    TrialExpired = true;
                    continueButton.Click += new RoutedEventHandler(btnReg_Click);
                    return;
                }
            }
            else
            {
                TrialExpired = true;
                continueButton.Click += new RoutedEventHandler(btnReg_Click);

            }
        }

    }
}
