/*
 * Resolves the UI language once, then serves localized strings from the embedded Notes resources
 * and a matching WPF font. Instance() reads the default language from LanguageServer, falls back
 * to "en-US" when it is empty, and then builds the single object. That object's constructor loads
 * the ResourceManager and picks the font. The static I18N helpers read that shared
 * ResourceManager, so Instance() must run before any of them.
 */
using System;
using System.Resources;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using com.Drareno.SqliteServer;

namespace com.Drareno.Resource
{
    public class libLan
    {
        /// <summary>
        /// Lazily created singleton. Its ResourceManager and font are set once, when the first
        /// Instance() call constructs it.
        /// </summary>
        private static libLan Info;
        public static string CultureName;
        private static ResourceManager Res;
        private FontFamily _fontFamily;

        // Key names in Notes.resx for the registration reminder (RegisterTip).
        public const string RegisterTip_Register = "RegisterTip_Register";
        public const string RegisterTip_Content_1 = "RegisterTip_Content_1";
        public const string RegisterTip_RegNow = "RegisterTip_RegNow";
        public const string RegisterTip_Content_2 = "RegisterTip_Content_2";
        public const string RegisterTip_Continue = "RegisterTip_Continue";
        public const string RegisterTip_LeftTime = "RegisterTip_LeftTime";

        // Key names in Notes.resx for the page setup window (PrintSetting).
        public const string Print_Setting = "Print_Setting";
        public const string Print_Size = "Print_Size";
        public const string Print_Blank = "Print_Blank";
        public const string Print_Paper_Size = "Print_Paper_Size";
        public const string Print_With_Height = "Print_With_Height";
        public const string Print_Page_Blank = "Print_Page_Blank";
        public const string Print_Up_Down_Blank = "Print_Up_Down_Blank";
        public const string Print_Left_Right_Blank = "Print_Left_Right_Blank";
        public const string Print_Bottom_Blank = "Print_Bottom_Blank";
        public const string Print_Confirm = "Print_Confirm";
        public const string Print_Cancel = "Print_Cancel";

        public static libLan Instance()
        {
            if (libLan.Info == null)
            {
                // CultureName is set before the constructor runs because GetSystemFontFamily reads
                // it. Later changes to it affect I18N lookups but not the font already chosen.
                libLan.CultureName = new LanguageServer().GetDefaultLanguage().Language;
                if (String.IsNullOrEmpty(libLan.CultureName))
                {
                    libLan.CultureName = "en-US";
                } 
                
                libLan.Info = new libLan();
            }

            return libLan.Info;
        }

        private libLan()
        {
            // This must be stored in the static field because the static I18N methods read it.
            // Until it is set they throw a NullReferenceException.
            libLan.Res = new ResourceManager ("com.Drareno.Resource.Notes", typeof(libLan).Assembly);
            _fontFamily = GetSystemFontFamily();
        }

        public FontFamily FontFamily
        {
            get
            {
                return _fontFamily;
            }
        }

        /// <summary>
        /// Only "zh-CN" gets SimSun. "en-US" and every other culture share one rule: Segoe UI on
        /// Windows NT with major version 6 or higher, otherwise Tahoma.
        /// </summary>
        private FontFamily GetSystemFontFamily()
        {
            if (CultureName.Equals("en-US"))
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
                {
                    return new FontFamily("segoe UI");
                }
                else
                {
                    return new FontFamily("Tahoma");
                }
            }
            else if (CultureName.Equals("zh-CN"))
            {
                return new FontFamily("SimSun");
            } 
            else
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
                {
                    return new FontFamily("segoe UI");
                }
                else
                {
                    return new FontFamily("Tahoma");
                }
            }
        }
        
        public static string I18N(string resourcename)
        {
            // A new CultureInfo is built on every call. A CultureName that .NET does not recognize
            // makes this throw rather than return a value.
            return libLan.Res.GetString(resourcename, new CultureInfo(libLan.CultureName));
        }
        public static string I18N(FrameworkElement UI, string prefix, string suffix)
        {
            // The key is the three parts joined: prefix "Btn_", element name "Save" and suffix
            // "_Tip" look up "Btn_Save_Tip".
            return libLan.I18N(prefix + UI.Name + suffix);
        }
        public static void SetToolTip(FrameworkElement UI,string prefix,string suffix)
        {
            UI.ToolTip = libLan.I18N(prefix + UI.Name + suffix);
        }
        public static Hashtable GetContentList(string prefix,string name,string[] suffix)
        {
            Hashtable Sheet = new Hashtable();
            for (int i = 0; i < suffix.Length;i++ )
            {
                // Entries are keyed by suffix, so a repeated suffix overwrites the earlier entry.
                // An empty array returns an empty table.
                Sheet[suffix[i]] = libLan.I18N(prefix + name + suffix[i]);
            }
            return Sheet;
        }
    }
}
