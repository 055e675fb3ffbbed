/*
 * Tests that NativeOpenFile.Open hands a file to the system's opener. A stub xdg-open is put first
 * on PATH, and it writes the path it gets to the file named by XDG_OPEN_RECORD. The test also
 * checks that empty, null and missing paths are refused, then restores both variables.
 */
using System;
using System.IO;
using System.Threading;
using Telrevia.NativeOpenFile;
using Xunit;

namespace Tests
{
    public class NativeOpenFileTests : EngineTest
    {
        [Fact]
        public void Open_hands_an_existing_file_to_the_default_program_and_refuses_empty_or_missing_paths()
        {
            string record = Path.Combine(dataPath, "opened.log");
            string file = Path.Combine(dataPath, "report.txt");
            File.WriteAllText(file, "report");
            string opener = Path.Combine(UnityEngine.Application.projectRoot, "stubs", "xdg-open");
            string path = Environment.GetEnvironmentVariable("PATH");
            // Putting the stub folder first makes it the xdg-open that the search along PATH finds
            // first.
            Environment.SetEnvironmentVariable("PATH", opener + Path.PathSeparator + path);
            Environment.SetEnvironmentVariable("XDG_OPEN_RECORD", record);
            try
            {
                Assert.True(NativeOpenFile.Open(file));
                // The opener may run apart from this thread, so the test polls up to 100 times, 50
                // ms apart, until the record is complete, which it takes to mean ending in a
                // newline.
                for (int i = 0; i < 100 && !(File.Exists(record) && File.ReadAllText(record).EndsWith('\n')); i++) Thread.Sleep(50);
                Assert.Equal(file, File.ReadAllText(record).Trim());

                Assert.False(NativeOpenFile.Open(""));
                Assert.False(NativeOpenFile.Open(null));
                Assert.False(NativeOpenFile.Open(Path.Combine(dataPath, "missing.txt")));
            }
            finally
            {
                // Restored in finally so that a failed assertion leaves no stub on PATH for later
                // tests.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("XDG_OPEN_RECORD", null);
            }
        }
    }
}
