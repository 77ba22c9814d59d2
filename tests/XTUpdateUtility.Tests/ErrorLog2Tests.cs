/*
 * Checks ErrorLog2's log file and its message lookup against MessageStrings.xml. Each test gets a
 * fresh temporary folder as the current directory, so the relative names "run.log" and
 * "MessageStrings.xml" resolve there, and Dispose restores the directory and deletes the folder.
 * The helpers read the log format the tests rely on: each entry is preceded by CRLF and has the
 * form "timestamp: text".
 */
using System;
using System.IO;
using FileManager;
using Xunit;

namespace XTUpdateUtility.Tests
{
    // One class, so that its tests, which set the current directory, never run side by side.
    public class ErrorLog2Tests : IDisposable
    {
        /// <summary>
        /// The Guid keeps each test's folder apart, since xUnit creates a new instance for every
        /// test.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), "errorlog2-" + Guid.NewGuid());
        /// <summary>
        /// Captured in the field initializer, before the constructor changes the current directory.
        /// </summary>
        private string savedDirectory = Directory.GetCurrentDirectory();

        public ErrorLog2Tests()
        {
            Directory.CreateDirectory(this.folder);
            Directory.SetCurrentDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(this.savedDirectory);
            // The directory is restored first, so the folder being deleted is no longer the
            // current one.
            Directory.Delete(this.folder, true);
        }

        // Each entry as "timestamp: text", after checking that every one starts with CRLF.
        private static string[] Entries(string file)
        {
            string text = File.ReadAllText(file);
            Assert.StartsWith("\r\n", text);
            // Dropping the leading CRLF keeps Split from giving an empty first item: "\r\nT1:
            // first\r\nT2: second" gives two entries. A trailing CRLF would add an empty last
            // entry and break the counts.
            return text.Substring(2).Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }

        private static void AssertEntry(string expected, string entry)
        {
            Assert.EndsWith(": " + expected, entry);
            // The length minus the text and the two characters of ": " leaves the timestamp;
            // DateTime.Parse throws, failing the test, if that part is not a date.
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
            // No file may appear, not even run.log: an empty file name and empty text each write
            // nothing.
            new ErrorLog2("").WriteToLog("lost");
            new ErrorLog2("run.log").WriteToLog("");

            Assert.Empty(Directory.GetFiles(this.folder));
        }

        [Fact]
        public void WriteToLogStartsANewFilePast500000Bytes()
        {
            // 500001 bytes is one past the limit. A single entry left afterwards shows the file
            // was replaced rather than appended to.
            File.WriteAllText("run.log", new string('x', 500001));
            new ErrorLog2("run.log").WriteToLog("after");

            string[] entries = Entries("run.log");
            Assert.Single(entries);
            AssertEntry("after", entries[0]);
        }

        private static void WriteMessageTable()
        {
            File.WriteAllText("MessageStrings.xml", "<messageSerializer><Messages>" +
                "<Message><ID>1</ID><Severity>2</Severity><Text>Ready</Text><LogText>ready, lamp on</LogText></Message>" +
                "<Message><ID>2</ID><Severity>-5</Severity><Text>Lamp low</Text><LogText>lamp at 10%</LogText></Message>" +
                "<Message><ID>3</ID><Severity>3</Severity><Text>Done</Text><LogText>done</LogText></Message>" +
                "<Message><ID>4</ID><Severity>-12</Severity><Text>Stage failure</Text><LogText>stage axis X stalled</LogText></Message>" +
                "</Messages></messageSerializer>");
        }

        [Fact]
        public void MessagesComeFromTheTableAndTrackTheHighestSeverity()
        {
            WriteMessageTable();
            ErrorLog2 log = new ErrorLog2("run.log");

            Assert.Equal("Ready", log.GetMessage((msgID)1));
            Assert.Equal("lamp at 10%", log.GetLogMessage((msgID)2));
            Assert.Equal("Done", log.GetMessage((msgID)3));
            // The highest error is the most negative severity seen. The positive severities 2 and
            // 3 do not displace the -5 from message 2.
            Assert.Equal(-5, log.GetHighestError());
            // Writing by ID logs the message's LogText, not its Text.
            log.WriteToLog((msgID)4);

            AssertEntry("stage axis X stalled", Entries("run.log")[0]);
            Assert.Equal(-12, log.GetHighestError());
            Assert.Equal((msgID)4, log.GetHighestErrorID());
            Assert.Equal("Stage failure", log.GetHighestErrorMessage());
            Assert.Equal(-12, log.GetCurrentSeverity());
        }

        [Fact]
        public void MessagesNotFoundGiveEmptyTextAndLeaveSeverities()
        {
            // Both lookups of message 1 fail, first with no table file and then with a file whose
            // root is not messageSerializer. Each adds a "not found" entry.
            new ErrorLog2("run.log").GetMessage((msgID)1);
            File.WriteAllText("MessageStrings.xml", "<settings><ID>1</ID></settings>");
            Assert.Equal("", new ErrorLog2("run.log").GetMessage((msgID)1));

            WriteMessageTable();
            ErrorLog2 log = new ErrorLog2("run.log");
            // id_NotDefined, as the first enum member, is 0 and is logged as "message 0".
            Assert.Equal("", log.GetMessage(msgID.id_NotDefined));
            log.GetMessage((msgID)2);
            // The test expects no log entry for 99, so only three entries are counted below.
            Assert.Equal("", log.GetMessage((msgID)99));

            string[] entries = Entries("run.log");
            Assert.Equal(3, entries.Length);
            AssertEntry("Error: message 1 not found.", entries[0]);
            AssertEntry("Error: message 1 not found.", entries[1]);
            AssertEntry("Error: message 0 not found.", entries[2]);
            // Failed lookups leave both severities at the -5 from message 2.
            Assert.Equal(-5, log.GetCurrentSeverity());
            Assert.Equal(-5, log.GetHighestError());
            Assert.Equal((msgID)2, log.GetHighestErrorID());
        }
    }
}
