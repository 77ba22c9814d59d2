/*
 * Runs the built XTUpdateUtility.exe under mono with "auto" against an app folder made here, then
 * checks what the run left. The child gets the temporary root as ProgramFiles, the app folder as
 * its working directory, and a stubs folder first on PATH. Each test writes XML files, runs once
 * or twice, and checks the exit code, the backups, the versioned copies and the install log. It
 * also checks how old and new files were merged. Elements named by no serializer field must
 * survive a rewrite through OtherElements.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using Xunit;

namespace XTUpdateUtility.Tests
{
    // Runs the built XTUpdateUtility.exe with "auto", as the installer does, on an app folder
    // made here, then checks what the run left.
    public class FormUpdateXMLTests : IDisposable
    {
        /// <summary>
        /// Unique per test and passed to the child as ProgramFiles. The app folder lies two levels
        /// below it.
        /// </summary>
        private string programFiles = Path.Combine(Path.GetTempPath(), "updatexml-" + Guid.NewGuid());
        private string appFolder;
        /// <summary>
        /// The exe is expected in the test's own output folder.
        /// </summary>
        private string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XTUpdateUtility.exe");

        public FormUpdateXMLTests()
        {
            this.appFolder = Path.Combine(this.programFiles, "Northwind Labs", "DrasazoXT");
            Directory.CreateDirectory(this.appFolder);
        }

        public void Dispose()
        {
            Directory.Delete(this.programFiles, true);
        }

        private void Write(string name, string xml)
        {
            string path = Path.Combine(this.appFolder, name);
            // Creates subfolders named in the path, such as newXMLfiles or XmlBackup.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, xml);
        }

        private string Read(string name)
        {
            return File.ReadAllText(Path.Combine(this.appFolder, name));
        }

        private string Value(string name, string xpath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(this.appFolder, name));
            // SelectSingleNode gives null when nothing matches, so a missing node ends in a
            // NullReferenceException that fails the test.
            return doc.SelectSingleNode(xpath).InnerText;
        }

        private int RunAuto()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the output folder, one parent at a time, until a folder containing
            // "stubs" is found.
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));

            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + this.exe + "\" auto");
            info.UseShellExecute = false;
            info.WorkingDirectory = this.appFolder;
            info.EnvironmentVariables["ProgramFiles"] = this.programFiles;
            // Prefixing PATH makes commands started by the exe resolve to the stubs before any
            // real program.
            info.EnvironmentVariables["PATH"] = Path.Combine(root, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            using (Process process = Process.Start(info))
            {
                // After 60 seconds a hung run is killed so the test cannot block; the assert then
                // reports the hang.
                bool exited = process.WaitForExit(60000);
                if (!exited)
                    process.Kill();
                Assert.True(exited, "the auto run did not end by itself");
                return process.ExitCode;
            }
        }

        [Fact]
        public void AutoRunBacksUpAndUpdatesTheXMLFiles()
        {
            // CapDimension has an old and a new version. HardwareLoad exists only in XmlBackup,
            // and SoftwareLoad only in newXMLfiles.
            this.Write("CapDimension.xml", "<CapDimension>old</CapDimension>");
            this.Write("newXMLfiles/CapDimension.xml", "<CapDimension>new</CapDimension>");
            this.Write("XmlBackup/HardwareLoad.xml", "<Load>backup</Load>");
            this.Write("newXMLfiles/SoftwareLoad.xml", "<Load>new</Load>");
            this.Write("StageGeometry.xml", "<ContainerSerializer><geometry>" +
                "<ContainerConfig><Position>0</Position><XPosition>1</XPosition><YPosition>2</YPosition></ContainerConfig>" +
                "<ContainerConfig><Position>1</Position><XPosition>3</XPosition><YPosition>4</YPosition></ContainerConfig>" +
                "</geometry></ContainerSerializer>");
            this.Write("StageConfig.xml", "<stageSerializer><UVOvercutLength>5</UVOvercutLength><StageOffsetX>1.5</StageOffsetX>" +
                "<StageSpeed>7</StageSpeed></stageSerializer>");
            this.Write("FocusConfig.xml", "<focusSerializer><FocusSteps>42</FocusSteps></focusSerializer>");
            this.Write("InstrumentSettings.XML", "<InstrumentSerializer><SerialNumber>XT-1</SerialNumber></InstrumentSerializer>");
            this.Write("StageInsertConfig.xml", "<StageInsertConfigSerializer><CurrentInsertType>1</CurrentInsertType><StageInsert>" +
                "<StageInsertConfig><InsertType>0</InsertType><StageOffsetX>3.5</StageOffsetX><StageOffsetY>4.5</StageOffsetY>" +
                "<geometry><ContainerConfig><Position>7</Position><XPosition>8.5</XPosition></ContainerConfig></geometry></StageInsertConfig>" +
                "<StageInsertConfig><InsertType>1</InsertType><StageOffsetX>5.5</StageOffsetX><StageOffsetY>6.5</StageOffsetY></StageInsertConfig>" +
                "</StageInsert></StageInsertConfigSerializer>");
            this.Write("newXMLfiles/StageInsertConfig.xml", "<StageInsertConfigSerializer><Version>2</Version><StageInsert>" +
                "<StageInsertConfig><InsertType>1</InsertType></StageInsertConfig>" +
                "<StageInsertConfig><InsertType>0</InsertType><geometry><ContainerConfig><Position>7</Position></ContainerConfig></geometry></StageInsertConfig>" +
                "</StageInsert></StageInsertConfigSerializer>");
            this.Write("StageGeometries.xml", "<StageInsertSerializer><StageInsert><ContainerSerializer><InsertDetails>" +
                "<InsertType>0</InsertType><Container1>u1</Container1><Container2>u2</Container2><Container3>u3</Container3>" +
                "</InsertDetails></ContainerSerializer></StageInsert></StageInsertSerializer>");
            this.Write("newXMLfiles/StageGeometries.xml", "<StageInsertSerializer><Version>2</Version><StageInsert>" +
                "<ContainerSerializer><InsertDetails><InsertType>1</InsertType><Container1>plate</Container1></InsertDetails></ContainerSerializer>" +
                "<ContainerSerializer><InsertDetails><InsertType>0</InsertType><Container1>n1</Container1></InsertDetails></ContainerSerializer>" +
                "</StageInsert></StageInsertSerializer>");
            // Listed before the run so the comparison below covers only the files this test wrote.
            string[] newFiles = Directory.GetFiles(Path.Combine(this.appFolder, "newXMLfiles"));

            Assert.Equal(0, this.RunAuto());

            string version = AssemblyName.GetAssemblyName(this.exe).Version.ToString();
            // The backup folder is named with the current date as yyyyMMdd and keeps the pre-run
            // contents.
            string backup = "XmlBackup-" + DateTime.Now.ToString("yyyyMMdd") + "/";
            Assert.Equal("<CapDimension>old</CapDimension>", this.Read(backup + "CapDimension.xml"));
            Assert.Equal("XT-1", this.Value(backup + "InstrumentSettings.XML", "//SerialNumber"));
            foreach (string file in newFiles)
                Assert.Equal(File.ReadAllText(file), this.Read("XML-" + version + "/" + Path.GetFileName(file)));
            string log = this.Read("Install-" + version + ".log");
            Assert.Contains(": Completed XML update utility program auto-run.\r\n", log);

            Assert.Equal("<CapDimension>new</CapDimension>", this.Read("CapDimension.xml"));
            // HardwareLoad comes back from XmlBackup, and SoftwareLoad is taken from newXMLfiles.
            Assert.Equal("<Load>backup</Load>", this.Read("HardwareLoad.xml"));
            Assert.Equal("<Load>new</Load>", this.Read("SoftwareLoad.xml"));

            // Only the container at Position 0 (SlidePositions.id_SlideDimpleUVCalibration) is
            // rewritten; Position 1 keeps 3 and 4.
            Assert.Equal("0.551 0.236", this.Value("StageGeometry.xml", "//ContainerConfig[Position=0]/XPosition") + " " +
                this.Value("StageGeometry.xml", "//ContainerConfig[Position=0]/YPosition"));
            Assert.Equal("3 4", this.Value("StageGeometry.xml", "//ContainerConfig[Position=1]/XPosition") + " " +
                this.Value("StageGeometry.xml", "//ContainerConfig[Position=1]/YPosition"));
            // UVOvercutLength goes from 5 to 10. StageOffsetX and StageSpeed, which no field
            // names, keep their values.
            Assert.Equal("10", this.Value("StageConfig.xml", "//UVOvercutLength"));
            Assert.Equal("1.5 7", this.Value("StageConfig.xml", "//StageOffsetX") + " " + this.Value("StageConfig.xml", "//StageSpeed"));
            // FocusSteps and SerialNumber exist only as unknown elements, so they survive the
            // rewrite only through OtherElements.
            Assert.Equal("42", this.Value("FocusConfig.xml", "/focusSerializer/FocusSteps"));
            Assert.Equal("XT-1", this.Value("InstrumentSettings.XML", "/InstrumentSerializer/SerialNumber"));
            // Each of the three sections must exist after the run with empty text.
            foreach (string section in new string[] { "IRLocateDefaults", "OverviewDefaults", "CameraDefaults" })
                Assert.Equal("", this.Value("InstrumentSettings.XML", "/InstrumentSerializer/" + section));

            string inserts = "/StageInsertConfigSerializer/StageInsert/StageInsertConfig";
            // Version comes from the new file, while CurrentInsertType is kept from the old one.
            Assert.Equal("2 1", this.Value("StageInsertConfig.xml", "//Version") + " " + this.Value("StageInsertConfig.xml", "//CurrentInsertType"));
            // Old values are matched by InsertType, not by order. The new file lists insert 1
            // first, yet insert 0 still gets 3.5, 4.5 and the geometry XPosition 8.5.
            Assert.Equal("3.5 4.5 8.5", this.Value("StageInsertConfig.xml", inserts + "[InsertType=0]/StageOffsetX") + " " +
                this.Value("StageInsertConfig.xml", inserts + "[InsertType=0]/StageOffsetY") + " " +
                this.Value("StageInsertConfig.xml", inserts + "[InsertType=0]/geometry/ContainerConfig/XPosition"));
            Assert.Equal("5.5 6.5", this.Value("StageInsertConfig.xml", inserts + "[InsertType=1]/StageOffsetX") + " " +
                this.Value("StageInsertConfig.xml", inserts + "[InsertType=1]/StageOffsetY"));

            string details = "/StageInsertSerializer/StageInsert/ContainerSerializer/InsertDetails";
            // The new file supplies Version and insert 1's "plate". Insert 0's containers u1, u2
            // and u3 come from the old file, replacing "n1".
            Assert.Equal("2 plate", this.Value("StageGeometries.xml", "//Version") + " " + this.Value("StageGeometries.xml", details + "[InsertType=1]/Container1"));
            Assert.Equal("u1u2u3", this.Value("StageGeometries.xml", details + "[InsertType=0]/Container1") +
                this.Value("StageGeometries.xml", details + "[InsertType=0]/Container2") + this.Value("StageGeometries.xml", details + "[InsertType=0]/Container3"));
        }

        [Fact]
        public void AutoRunTakesStageOffsetsWithoutAnOldInsertFileAndTheOldInstallOnlyOnce()
        {
            string oldInstall = "C:/Program Files/Fabrikam Scientific/DrasazoXT/";
            this.Write(oldInstall + "Legacy.xml", "<Legacy/>");
            // Without an old StageInsertConfig.xml, the StageConfig offsets 1.5 and 2.5 are
            // expected on every insert.
            this.Write("StageConfig.xml", "<stageSerializer><StageOffsetX>1.5</StageOffsetX><StageOffsetY>2.5</StageOffsetY></stageSerializer>");
            this.Write("newXMLfiles/StageInsertConfig.xml", "<StageInsertConfigSerializer><StageInsert>" +
                "<StageInsertConfig><InsertType>0</InsertType></StageInsertConfig><StageInsertConfig><InsertType>1</InsertType></StageInsertConfig>" +
                "</StageInsert></StageInsertConfigSerializer>");

            this.RunAuto();

            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(this.appFolder, "StageInsertConfig.xml"));
            XmlNodeList inserts = doc.SelectNodes("//StageInsertConfig");
            Assert.Equal(2, inserts.Count);
            foreach (XmlNode insert in inserts)
                Assert.Equal("1.5 2.5", insert["StageOffsetX"].InnerText + " " + insert["StageOffsetY"].InnerText);
            // A file from the old install path is copied into the app folder on the first run.
            Assert.Equal("<Legacy/>", this.Read("Legacy.xml"));

            this.Write(oldInstall + "Later.xml", "<Later/>");
            // On the second run Later.xml is not copied, so the old install is taken only once.
            this.RunAuto();
            Assert.False(File.Exists(Path.Combine(this.appFolder, "Later.xml")));
        }

        [Fact]
        public void AutoRunThatFailsEndsWithAFailureCode()
        {
            // The root element is never closed, so the file is malformed XML.
            this.Write("SerialComm.xml", "<commPortSerializer><Port>COM1</Port>");

            // The failing run ends with exit code 1 and writes ": XML update failed: " to
            // Install-<version>.log.
            Assert.Equal(1, this.RunAuto());
            string version = AssemblyName.GetAssemblyName(this.exe).Version.ToString();
            Assert.Contains(": XML update failed: ", this.Read("Install-" + version + ".log"));
        }
    }
}
