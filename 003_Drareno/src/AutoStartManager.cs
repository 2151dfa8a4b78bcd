/*
 * Adds or removes a value under the current user's Windows Run key so the program starts at logon,
 * using a path built from the running executable's folder. Every exception, including one from a
 * missing key, is caught and dropped without a message.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;

public sealed class AutoStartManager
{
    private static string keyName = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private static string valueName = StringDecoder.DecodeString(-1921283783);
    private static string directoryStr = StringDecoder.DecodeString(-1921283783);


    /// <summary>
    /// 设置开机自动运行
    /// </summary>
    /// <param name="isAutoStart"></param>
    public static void SetAutoStart(Boolean isAutoStart)
    {
        try
        {
            //windows启动项注册表中
            RegistryKey currentUser = Registry.CurrentUser;
            // OpenSubKey opened for writing returns null when the key is absent; the null checks
            // and the outer catch handle that case.
            RegistryKey autoStartPath = currentUser.OpenSubKey(keyName, true);
            if (isAutoStart)
            {
                string autoStartExePath = string.Empty;
                try
                {
                    // GetValue returns null when the value is missing, so ToString throws; the
                    // empty catch leaves the path empty, and that empty path is what allows the
                    // write below.
                    autoStartExePath = autoStartPath.GetValue(valueName).ToString();
                }
                catch
                {
                }
                // 添加启动注册表键值
                if (string.IsNullOrEmpty(autoStartExePath) && autoStartPath != null)
                {
                    try
                    {
                        // Reached only when no entry exists yet, so an existing value is never
                        // overwritten, even if it points to another folder; the stored path is the
                        // executable's directory joined with directoryStr.
                        autoStartPath.SetValue(valueName, Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + @"\" + directoryStr + @"");
                    }
                    catch
                    {
                    }
                }
                
            }
            else
            {
                // 移除启动注册表键值
                if (autoStartPath != null)
                {
                    try
                    {
                        // DeleteValue throws when the value does not exist; the empty catch means
                        // turning auto start off twice does no harm.
                        autoStartPath.DeleteValue(valueName);
                    }
                    catch
                    {
                    }
                }
            }
            autoStartPath.Close();
        }
        catch
        {
        }
    }
}
