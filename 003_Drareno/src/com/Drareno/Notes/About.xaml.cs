/*
 * About window that, once loaded, applies the shared language font and, when the value stored
 * under the SoNote machine registry key passes MyCode.Decrypt, shows a translated welcome in
 * StatusText; otherwise the status text is left unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using com.Drareno.Utility;
using com.Drareno.Resource;

namespace com.Drareno.Notes
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public sealed partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Routes display text through libLan.I18N for translation.
        /// </summary>
        private string _(string str)
        {
            return libLan.I18N(str);
        }

        #region 場景初始化
        /// <summary>
        /// 場景初始化
        /// </summary>
        private void SceneInitialize()
        {
            this.FontFamily = libLan.Instance().FontFamily;

            // Stays null when the subkey is absent or opening it throws, which skips the welcome
            // check entirely.
            RegistryKey rk = null;
            try
            {
                rk = Registry.LocalMachine.OpenSubKey(@"Software\SoNote");
            }
            catch (Exception ex)
            {

                ex.ToString();
            }
            if (rk != null)
            {
                string cdkey = string.Empty;

                try
                {
                    // If the value is missing, GetValue returns null and ToString throws; the
                    // catch swallows it, so cdkey stays empty when passed to MyCode.Decrypt.
                    cdkey = rk.GetValue("key").ToString();
                    rk.Close();
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                string key = "SoNote";
                if (string.IsNullOrEmpty(key) == false)
                {
                    if (MyCode.Decrypt(cdkey.Trim()))
                        StatusText.Text = _("親愛的 SoNote 用戶 歡迎您 謝謝您一直以來對 SoNote 的支持 :-)");
                }
            }
        }
        #endregion

        #region 事件處理

        /// <summary>
        /// Initialization runs on Loaded rather than in the constructor.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            SceneInitialize();
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion


    }
}
