/*
 * Bridges GDI+ and WPF types: it converts rectangles both ways, merges monitor bounds, captures
 * the whole virtual screen and turns GDI bitmaps into BitmapSource objects. It also walks the
 * visual tree upward and finds a transform of a requested type inside an element's
 * RenderTransform. GetTransform uses CreateTransformGroup so that an element without a transform
 * gets a rotate, translate, scale and skew group it can then look up.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

internal static class DrawingExtensions
{
    public static Rect ToWpfRect(this System.Drawing.Rectangle rectangle)
    {
        return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    public static System.Drawing.Rectangle ToDrawingRect(this Rect rect)
    {
        // The casts truncate toward zero, so Rect(1.9, -0.5, 10.7, 3) becomes Rectangle(1, 0, 10,
        // 3).
        return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
    }

    /// <summary>
    /// 所有屏幕合并后的区域
    /// </summary>
    public static Rect GetVirtualScreenBounds()
    {
        // Starting from Rect.Empty matters: a union with an empty rect yields the other rect, so
        // the first screen seeds the bounds; with no screens the result stays Empty.
        Rect bounds = Rect.Empty;
        foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
        {
            bounds.Union(ToWpfRect(screen.Bounds));
        }
        return bounds;
    }

    /// <summary>
    /// 截取整个虚拟屏幕
    /// </summary>
    public static System.Drawing.Bitmap CaptureVirtualScreen()
    {
        try
        {
            System.Drawing.Rectangle screen = System.Windows.Forms.SystemInformation.VirtualScreen;
            // The bitmap covers the whole virtual screen, whose origin can be negative when a
            // monitor sits left of or above the primary one; CopyFromScreen reads from that origin
            // and draws at (0,0).
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(screen.Width, screen.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(screen.X, screen.Y, 0, 0, screen.Size, System.Drawing.CopyPixelOperation.SourceCopy);
            }
            return bitmap;
        }
        catch (Exception)
        {
        }
        // Any failure while allocating or copying yields null, so callers must check the result.
        return null;
    }

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    public static BitmapSource ToBitmapSource(this System.Drawing.Bitmap bitmap)
    {
        IntPtr hBitmap = IntPtr.Zero;
        try
        {
            // GetHbitmap creates a separate GDI handle that WPF copies from; the finally block
            // frees it with DeleteObject on success and on failure, so no GDI object is left
            // behind.
            hBitmap = bitmap.GetHbitmap();
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
        catch
        {
            return null;
        }
        finally
        {
            DeleteObject(hBitmap);
        }
    }

    public static T FindAncestor<T>(this DependencyObject element)
    {
        // The element itself counts if it already is T; otherwise parents are followed until a
        // match or the root, and default(T), null for reference types, comes back when none
        // matches.
        while (element != null && !(element is T))
        {
            element = VisualTreeHelper.GetParent(element);
        }
        if (element != null && element is T)
        {
            return (T)(object)element;
        }
        return default(T);
    }

    public static T GetTransform<T>(this UIElement element) where T : Transform
    {
        Matrix matrix = element.RenderTransform.Value;
        // An identity RenderTransform that is not already a group is replaced by the standard
        // four-part group; a non-identity single transform is kept and matches only if it is T
        // itself.
        if (matrix.IsIdentity && !(element.RenderTransform is TransformGroup))
        {
            element.RenderTransform = CreateTransformGroup();
        }
        if (element.RenderTransform is T)
        {
            return (T)element.RenderTransform;
        }
        TransformGroup group = element.RenderTransform as TransformGroup;
        if (group != null)
        {
            foreach (Transform transform in group.Children)
            {
                if (transform is T)
                {
                    return (T)transform;
                }
            }
        }
        // Reached when the transform is neither T nor a group containing a T, for example a
        // non-identity RotateTransform when a ScaleTransform is requested.
        throw new NotSupportedException(string.Concat(new object[]
        {
            StringDecoder.DecodeString(-1921281072),
            typeof(T).Name,
            StringDecoder.DecodeString(-1921281033),
            element,
            StringDecoder.DecodeString(-1921281148),
            element.RenderTransform
        }));
    }

    public static TransformGroup CreateTransformGroup()
    {
        // The children apply in the order they are added: rotation first, then translation, scale
        // and skew; GetTransform returns the first child of the requested type.
        TransformGroup group = new TransformGroup();
        group.Children.Add(new RotateTransform());
        group.Children.Add(new TranslateTransform());
        group.Children.Add(new ScaleTransform());
        group.Children.Add(new SkewTransform());
        return group;
    }

    public static bool IsFiniteNumber(this double value)
    {
        // True only when the value is neither NaN nor an infinity; for example 1e308 passes, while
        // 1e308 * 10 overflows to positive infinity and fails.
        return !double.IsInfinity(value) && !double.IsNaN(value) && !double.IsNegativeInfinity(value) && !double.IsPositiveInfinity(value);
    }
}
