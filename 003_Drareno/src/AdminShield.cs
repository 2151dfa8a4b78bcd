/*
 * Shows a small shield icon in a WPF Image when the current Windows user is not in the built-in
 * Administrators role; for an administrator the image is left untouched.
 */
using System.Drawing;
using System.IO;
using System.Security.Principal;
using System.Windows;
using System.Windows.Media;

public sealed class AdminShield
{
    /// <summary>
    /// 非管理员时显示盾牌图标
    /// </summary>
    /// <param name="image"></param>
    public static void ShowShieldIcon(System.Windows.Controls.Image image)
    {
        if (!IsAdministrator())
        {
            MemoryStream stream = new MemoryStream();
            // The system shield icon is sized to 12x12, turned into a GDI+ bitmap and saved as PNG
            // into the memory stream, so WPF's ImageSourceConverter can read it back as an image
            // source.
            using (Icon shieldIcon = new Icon(SystemIcons.Shield, 12, 12))
            using (Bitmap bitmap = Bitmap.FromHicon(shieldIcon.Handle))
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            }
            ImageSourceConverter converter = new ImageSourceConverter();
            // The width and right margin are set only in the non-admin case, so for an
            // administrator the control keeps its own layout.
            image.Margin = new Thickness(0, 0, 5, 0);
            image.Width = 15;
            image.Source = (ImageSource)converter.ConvertFrom(stream);
        }
    }

    private static bool IsAdministrator()
    {
        WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }
}
