using System;
using System.Windows;
using System.Windows.Controls;

// Generic.xaml (the ek* controls' default styles) lives in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace com.Drareno.Notes.MenuBase
{
    /// <summary>
    /// Base of the menu controls: a control that holds content (the tray panel's items) and can be
    /// disposed.
    /// </summary>
    public class ControlBase : ContentControl, IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
