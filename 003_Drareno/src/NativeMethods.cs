/*
 * Declares the user32 GetCursorPos call and a sequentially laid out two-int struct matching its
 * point argument, so the cursor's screen position can be read from managed code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;


public sealed class NativeMethods
{
    #region GetCursorPos 鼠标
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern bool GetCursorPos(out CursorPosition pt);

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct CursorPosition
    {
        public int X;
        public int Y;
        public CursorPosition(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }
    }
    #endregion GetCursorPos 鼠标
}
