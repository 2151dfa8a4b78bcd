using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The tests share one database file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Drareno.Tests
{
    internal static class TestEnvironment
    {
        public static string Root;

        // Runs before any test touches AppFilePath: LocalApplicationData (XDG_DATA_HOME on Linux,
        // LOCALAPPDATA on Windows) points at a temporary folder, never the user's own data.
        [ModuleInitializer]
        internal static void Init()
        {
            Root = Path.Combine(Path.GetTempPath(), "drareno-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Root);
        }
    }
}
