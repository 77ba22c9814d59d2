using System;
using System.IO;
using FileManager;
using Xunit;

namespace XTUpdateUtility.Tests
{
    // One class, so that its tests, which set the current directory, never run side by side.
    public class ErrorLog2Tests : IDisposable
    {
        private string folder = Path.Combine(Path.GetTempPath(), "errorlog2-" + Guid.NewGuid());
        private string savedDirectory = Directory.GetCurrentDirectory();

        public ErrorLog2Tests()
        {
            Directory.CreateDirectory(this.folder);
            Directory.SetCurrentDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(this.savedDirectory);
            Directory.Delete(this.folder, true);
        }

        // Each entry as "timestamp: text", after checking that every one starts with CRLF.
        private static string[] Entries(string file)
        {
            string text = File.ReadAllText(file);
            Assert.StartsWith("\r\n", text);
            return text.Substring(2).Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }

        private static void AssertEntry(string expected, string entry)
        {
            Assert.EndsWith(": " + expected, entry);
            DateTime.Parse(entry.Substring(0, entry.Length - expected.Length - 2));
        }

        [Fact]
        public void WriteToLogCreatesTheFileAndAppendsTimestampedEntries()
        {
            ErrorLog2 log = new ErrorLog2("run.log");
            log.WriteToLog("first");
            log.WriteToLog("second");

            string[] entries = Entries("run.log");
            Assert.Equal(2, entries.Length);
            AssertEntry("first", entries[0]);
            AssertEntry("second", entries[1]);
        }

        [Fact]
        public void WriteToLogWritesNothingWithoutAFileNameOrText()
        {
            new ErrorLog2("").WriteToLog("lost");
            new ErrorLog2("run.log").WriteToLog("");

            Assert.Empty(Directory.GetFiles(this.folder));
        }

        [Fact]
        public void WriteToLogStartsANewFilePast500000Bytes()
        {
            File.WriteAllText("run.log", new string('x', 500001));
            new ErrorLog2("run.log").WriteToLog("after");

            string[] entries = Entries("run.log");
            Assert.Single(entries);
            AssertEntry("after", entries[0]);
        }
    }
}
