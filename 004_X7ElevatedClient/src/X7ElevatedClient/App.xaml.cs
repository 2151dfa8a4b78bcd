/*
 * Picks the startup window by resolving a resource string as a relative URI.
 */
using System;
using System.Windows;
using com.Drareno.Resource;

namespace X7ElevatedClient
{
    public partial class App : Application
    {
        public App()
        {
            StartupUri = new Uri(ResourceStrings.Get(1000555579), UriKind.Relative);
        }
    }
}
