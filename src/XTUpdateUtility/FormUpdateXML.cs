/*
 * Updates the application's XML configuration files in place after an install, carrying selected
 * user values forward into the new files. Main keeps a single command-line argument. The
 * constructor makes the application folder the current directory, so every relative path below
 * resolves there. Load opens a versioned log and then either waits for a button or, when the
 * argument contains "auto", runs the update at once and exits. UpdateAllXMLFiles fixes the order
 * of the work: copy legacy files, back up the live files to a dated folder, keep a versioned copy
 * of the shipped files, then copy, verify or rewrite each file. The rewrite methods share one
 * pattern, where GetSerializer loads the live file (or restores it) and SerializeXML writes it
 * back through the same serializer type.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

using FileManager;

namespace XTUpdateUtility
{
	/// <summary>
	/// Summary description for FormUpdateXML.
	/// </summary>
	public class FormUpdateXML : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonUpdateAll;
		private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Created in Load; every copy and update step writes to it, so it must exist before
        /// UpdateAllXMLFiles runs.
        /// </summary>
        ErrorLog2 errlog;

        /// <summary>
        /// Static because Main fills it before the form exists; it holds the argument only when
        /// exactly one was given, else it stays empty.
        /// </summary>
        private static string runArg = "";
        /// <summary>
        /// Application folder with a trailing slash, so file names can be appended directly, as the
        /// legacy copy loop does.
        /// </summary>
        private string AppFolder;

        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Opacity of the form during an auto run while the pointer is away from it; 1.0 is fully
        /// opaque.
        /// </summary>
        private double formOpacity = 0.9;
        /// <summary>
        /// Set by Cancel and cleared by the update button; each Update...XMLFile method checks it
        /// on entry, while the plain copy and verify steps do not.
        /// </summary>
        private bool StopUpdate = false;
        /// <summary>
        /// True when the argument contains auto; it decides whether the update starts from Load,
        /// whether the form fades, and whether a run ends with Application.Exit or a message box.
        /// </summary>
        private bool RunAuto = false;

		public FormUpdateXML()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // ProgramFiles plus a fixed sub-path written with forward slashes, which Windows path
            // functions accept; the trailing slash matters for the concatenation in
            // UpdateAllXMLFiles.
            this.AppFolder = System.Environment.GetEnvironmentVariable("ProgramFiles") + "/Northwind Labs/DrasazoXT/";
            // From here on every relative name resolves in this folder: log file, XML files,
            // backup folders and the executable checked in GetAppVersion. SetCurrentDirectory
            // throws if the folder is missing, before the form is shown.
            System.IO.Directory.SetCurrentDirectory(this.AppFolder);
        }

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal; the base call runs in
			// both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormUpdateXML));
            this.label1 = new System.Windows.Forms.Label();
            this.buttonUpdateAll = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(48, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(344, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            this.label1.MouseEnter += new System.EventHandler(this.FormUpdateXML_MouseEnter);
            this.label1.MouseLeave += new System.EventHandler(this.FormUpdateXML_MouseLeave);
            // 
            // buttonUpdateAll
            // 
            this.buttonUpdateAll.Location = new System.Drawing.Point(80, 78);
            this.buttonUpdateAll.Name = "buttonUpdateAll";
            this.buttonUpdateAll.Size = new System.Drawing.Size(120, 32);
            this.buttonUpdateAll.TabIndex = 1;
            this.buttonUpdateAll.Text = "Update XML Files";
            this.buttonUpdateAll.Click += new System.EventHandler(this.buttonUpdateAll_Click);
            this.buttonUpdateAll.MouseEnter += new System.EventHandler(this.FormUpdateXML_MouseEnter);
            this.buttonUpdateAll.MouseLeave += new System.EventHandler(this.FormUpdateXML_MouseLeave);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(224, 78);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(120, 32);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.MouseEnter += new System.EventHandler(this.FormUpdateXML_MouseEnter);
            this.buttonCancel.MouseLeave += new System.EventHandler(this.FormUpdateXML_MouseLeave);
            // 
            // FormUpdateXML
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(440, 134);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonUpdateAll);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormUpdateXML";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DrasazoXT Update XML Utility";
            this.Load += new System.EventHandler(this.FormUpdateXML_Load);
            this.MouseEnter += new System.EventHandler(this.FormUpdateXML_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.FormUpdateXML_MouseLeave);
            this.ResumeLayout(false);

		}
        #endregion
		#region Window events
        /// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
            // Arguments are kept only when exactly one is passed; with two or more, runArg stays
            // empty and the form opens in manual mode.
            if (args.Length > 0)
            {
                if (args.Length == 1)
                {
                    runArg = args[0];
                }
            }
            // Blocks until the main form closes or Application.Exit is called; an
            // Environment.ExitCode set in Load becomes the process exit code.
            Application.Run(new FormUpdateXML());
		}

        private void FormUpdateXML_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The version names both the log and the XML-<version> folder; with the fallback
                // version the log is Install-1.1.0.0.log. ErrorLog2 only stores the name and loads
                // its message table here, and no file is written until the first WriteToLog.
                string appVersion = this.GetAppVersion();
                string file = "Install-" + appVersion + ".log";
                errlog = new ErrorLog2(file);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Without the log the update can't run, so the program ends with a failure code.
                Environment.ExitCode = 1;
                Application.Exit();
                return;
            }

            // Case-insensitive substring test, so -auto, /AUTO or autorun all switch on auto mode;
            // an empty runArg gives -1 and manual mode.
            RunAuto = (runArg.ToLower().IndexOf("auto") >= 0);

            if (RunAuto)
            {
                try
                {
                    // The form starts slightly transparent in auto mode; the MouseEnter and
                    // MouseLeave handlers switch between this value and full opacity.
                    this.Opacity = formOpacity;
                    this.label1.Text = "Please wait while XML files are being updated to the latest version.";
                    // In auto mode an exception from the update ends the program with a failure
                    // code, so the installer sees it; its message goes to the log.
                    this.UpdateAllXMLFiles();
                }
                catch (Exception ex)
                {
                    // Application.Exit returns to this handler, so the log write below still runs.
                    Environment.ExitCode = 1;
                    Application.Exit();
                    errlog.WriteToLog("XML update failed: " + ex.Message);
                }
            }
            else
            {
                // Manual mode waits for the Update XML Files or Cancel button; nothing on disk
                // changes until then.
                this.Opacity = 1.0;
                this.label1.Text = "Please click the appropriate button to Update XML Files or Cancel.";
            }
        }

        /// <summary>
        /// Wired to the form and to all three controls, because moving the pointer onto a child
        /// control raises MouseLeave on the form; in manual mode the opacity stays at 1.0.
        /// </summary>
        private void FormUpdateXML_MouseLeave(object sender, System.EventArgs e)
        {
            if (RunAuto)
                this.Opacity = formOpacity;
        }

        private void FormUpdateXML_MouseEnter(object sender, System.EventArgs e)
        {
            if (RunAuto)
                this.Opacity = 1.0;
        }
        #endregion
        #region xml files

        private string GetNewXMLFolderName()
        {
            string newXMLFolder = "XML-" + this.GetAppVersion();
            return newXMLFolder;
        }

        private void UpdateAllXMLFiles()
        {
            // Disabled so a second click cannot start a nested run; it is enabled again only when
            // the run reaches its end without an exception.
            this.buttonUpdateAll.Enabled = false;
            string newXMLFolder = this.GetNewXMLFolderName();

            string appFileXMLFolder = "C:/Program Files/Fabrikam Scientific/DrasazoXT";

            // The legacy copy runs only while the versioned folder is absent. BackupNewXMLFiles
            // creates that folder later in this run when newXMLfiles exists, so the copy normally
            // happens once per version.
            if ((!System.IO.Directory.Exists(newXMLFolder)) &&
                (System.IO.Directory.Exists(appFileXMLFolder)))
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(appFileXMLFolder);
                System.IO.FileInfo[] filearray = di.GetFiles("*.xml");

                foreach (System.IO.FileInfo file in filearray)
                {
                    // Overwrites same-named files in the application folder, so these copies
                    // become the live files that the backup step below saves.
                    System.IO.File.Copy(appFileXMLFolder + "/" + file.Name, this.AppFolder + file.Name, true);
                }
                errlog.WriteToLog("----------------------------------------------------");
                errlog.WriteToLog("c:\\Program Files\\Fabrikam Scientific\\DrasazoXT XML files were copied to " + this.AppFolder);
            }
            if (RunAuto)
            {
                this.label1.Text = "Please wait while XML files are being updated to the latest version.";
            }
            this.label1.Invalidate();

            // Processes pending window messages so the label change can be painted before the
            // long, blocking file work starts.
            Application.DoEvents();

            errlog.WriteToLog("----------------------------------------------------");
            errlog.WriteToLog("Starting XML files update process:");

            // The backup must come before any copy below, because FindOldXMLFile later reads the
            // user's pre-update values from this dated folder.
            string backupFolder = this.BackUpOldXMLFiles();
            if (backupFolder != "")
            {
                errlog.WriteToLog("..Backed up old XML files to: " + backupFolder);
            }
            // Saves the shipped files from newXMLfiles into the versioned folder and leaves the
            // live files unchanged.
            this.BackupNewXMLFiles();

            // files that are new or didn't change, just grab the new one
            this.CopyNewXMLFile("MessageStrings.xml");
            this.CopyNewXMLFile("CapDimension.xml");
            this.CopyNewXMLFile("HardwareOperations.xml");
            this.CopyNewXMLFile("SoftwareParameters.xml");
            this.CopyNewXMLFile("CameraLoad.xml");
            this.CopyNewXMLFile("NikonTiConfig.xml");


            // These four keep the user's live file when present, and fall back first to XmlBackup
            // and then to newXMLfiles only when it is missing.
            this.VerifyXMLFile("HardwareLoad.xml");
            this.VerifyXMLFile("SoftwareLoad.xml");
            this.VerifyXMLFile("ContainerConfig.xml");
            this.VerifyXMLFile("NikonMotorConfig.xml");

            // files that changed, verify the file and update them
            this.UpdateSerialCommXMLFile();
            this.UpdateStageGeometryXMLFile();
            // StageConfig.xml is rewritten here, before UpdateStageInsertConfigXMLFile may read
            // its stage offsets as a fallback.
            this.UpdateStageConfigXMLFile();
            this.UpdateFocusConfigXMLFile();
            this.UpdateTurretConfigXMLFile();
            this.UpdateCapRobotConfigXMLFile();
            this.UpdateScopeLampConfigXMLFile();
            this.UpdateInstrumentSettingsXMLFile();
            this.UpdateHardwareSettingsXMLFile();

            // Both stage-insert merges need the dated backup folder to find the previous values,
            // because each replaces its live file with the shipped one first.
            this.UpdateStageInsertConfigXMLFile(backupFolder);
            this.UpdateStageGeometriesXMLFile(backupFolder);

            errlog.WriteToLog("All XML files have been updated.");
            errlog.WriteToLog("----------------------------------------------------\r\n");
            this.buttonUpdateAll.Enabled = true;

            // Manual runs report and return to the prompt; auto runs log completion and end the
            // application, leaving Environment.ExitCode at 0.
            if (!RunAuto)
            {
                MessageBox.Show("XML files have been updated");
                this.label1.Text = "Please click the appropriate button to Update XML Files or Cancel.";
            }
            else
            {
                errlog.WriteToLog("Completed XML update utility program auto-run.");
                errlog.WriteToLog("----------------------------------------------------\r\n");
                Application.Exit();
            }
        }

        /// <summary>
        /// Copies the shipped files from newXMLfiles into XML-&lt;version&gt; with an external
        /// xcopy, so the versioned folder holds the files that came with this install.
        /// </summary>
        private void BackupNewXMLFiles()
        {
            // if there's no new XML files then there's nothing to do
            if (!System.IO.Directory.Exists("newXMLfiles")) return;

            string newXMLFolder = this.GetNewXMLFolderName();

            if (!System.IO.Directory.Exists(newXMLFolder))
                System.IO.Directory.CreateDirectory(newXMLFolder);

            ProcessStartInfo myStartInfo = new ProcessStartInfo("xcopy");
            myStartInfo.Arguments = "/Y newXMLfiles" + System.IO.Path.DirectorySeparatorChar + "*.xml \"" + newXMLFolder.Replace("\"", "") + System.IO.Path.DirectorySeparatorChar + ".\"";
            Process myProcess = Process.Start(myStartInfo);
            // Polls every millisecond until xcopy has exited, so the files are in place before the
            // log line and the later steps.
            while (!myProcess.HasExited)
            {
                System.Threading.Thread.Sleep(1);
            }

            errlog.WriteToLog("..copied newly installed XML files to: " + newXMLFolder + "\r\n");
        }

        /// <summary>
        /// Saves every XML file in the application folder into a folder stamped with the run's
        /// year, month and day. Two runs on the same day use the same folder, and /Y lets the later
        /// copy replace the earlier files.
        /// </summary>
        private string BackUpOldXMLFiles()
        {
            DateTime myDateTime = DateTime.Now;
            string backupFolder = "XmlBackup-" + myDateTime.ToString("yyyyMMdd");
            if (!System.IO.Directory.Exists(backupFolder))
                System.IO.Directory.CreateDirectory(backupFolder);

            ProcessStartInfo myStartInfo = new ProcessStartInfo("xcopy");
            // The wildcard is relative to the current directory, which is the application folder;
            // subfolders are not included because no /S is passed.
            myStartInfo.Arguments = "/Y *.xml " + backupFolder + System.IO.Path.DirectorySeparatorChar + ".";
            Process myProcess = Process.Start(myStartInfo);
            while (!myProcess.HasExited)
            {
                System.Threading.Thread.Sleep(1);
            }
            // Returns the folder name whether or not xcopy copied anything.
            return backupFolder;
        }

        /// <summary>
        /// Returns the first path that exists: backupFolder/filename, then XmlBackup/filename, else
        /// an empty string, which callers read as no previous file.
        /// </summary>
        private string FindOldXMLFile(string filename, string backupFolder)
        {
            // look in the two possible spots for backup folders: the current backupFolder,
            // and the XmlBackup folder
            string retval = "";
            string userFile = backupFolder + "/" + filename;
            if (System.IO.File.Exists(userFile))
                retval = userFile;
            else
            {
                userFile = "XmlBackup/" + filename;
                if (System.IO.File.Exists(userFile))
                    retval = userFile;
            }

            return retval;
        }

        /// <summary>
        /// Leaves an existing live file untouched. When it is missing, the method restores it from
        /// XmlBackup and returns true, or else copies the shipped file and returns false, even if
        /// no shipped file was found either.
        /// </summary>
        private bool VerifyXMLFile(string filename)
        {
            // if file exists, don't bother updating, else look for backup or new 
            if (!System.IO.File.Exists(filename))
            {
                if (!this.CopyBackupXMLFile(filename))
                {
                    this.CopyNewXMLFile(filename);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies newXMLfiles/filename over the live file; a missing source is only logged, and the
        /// live file stays as it was.
        /// </summary>
        private void CopyNewXMLFile(string filename)
        {
            string path = "newXMLfiles/" + filename;
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Copy(path, filename, true);
                errlog.WriteToLog("..Copied new XML file: " + path);
            }
            else
            {
                errlog.WriteToLog("..New XML file not found: " + filename);
            }
        }

        /// <summary>
        /// Restores from the undated XmlBackup folder, not from the dated folder made by
        /// BackUpOldXMLFiles; returns false when no such file exists there.
        /// </summary>
        private bool CopyBackupXMLFile(string filename)
        {
            string path = "XmlBackup/" + filename;
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Copy(path, filename, true);
                errlog.WriteToLog("..Copied backup XML file: " + path);
                return true;
            }
            else
                return false;
        }

        private string GetAppVersion()
        {
            string exeFilename = "DrasazoXT.exe";
            if (System.IO.File.Exists(exeFilename))
            {
                FileVersionInfo myFileVersionInfo;
                myFileVersionInfo = FileVersionInfo.GetVersionInfo(exeFilename);

                // The version text is used verbatim in the log name and the XML folder name.
                return myFileVersionInfo.FileVersion.ToString();
            }

            try
            {
                Type type = this.GetType();
                System.Reflection.AssemblyName name = type.Assembly.GetName();
                return name.Version.ToString();
            }
            catch
            {
                return "1.1.0.0";
            }
        }

        /// <summary>
        /// Clears a Cancel flag left from an earlier click before running the whole update on the
        /// UI thread.
        /// </summary>
        private void buttonUpdateAll_Click(object sender, System.EventArgs e)
        {
            this.StopUpdate = false;
            this.UpdateAllXMLFiles();
        }

        /// <summary>
        /// event handler for Cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closing the main form ends Application.Run; the flag is what the Update...XMLFile
            // methods check before each file.
            this.StopUpdate = true;
            this.Close();
        }

        #endregion
        #region serializer functions
        /// <summary>
        /// Loads filename with xmlser into oser and returns true. A missing file is first restored
        /// from XmlBackup and then loaded. If no backup exists, the shipped copy is put in place
        /// and false tells the caller to leave that file as shipped. Exceptions from opening or
        /// deserializing reach the caller.
        /// </summary>
        private Boolean GetSerializer(System.Xml.Serialization.XmlSerializer xmlser, out Object oser, string filename)
        {
            oser = null;

            // if file exists, don't bother updating, else look for backup or new 
            if (!System.IO.File.Exists(filename))
            {
                if (!this.CopyBackupXMLFile(filename))
                {
                    this.CopyNewXMLFile(filename);
                    return false;
                }
            }

            // The using block releases the file before SerializeXML reopens the same name for
            // writing.
            using (System.IO.FileStream myFileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open))
            {
                oser = xmlser.Deserialize(myFileStream);
                myFileStream.Close();
            }

            return true;
        }

        /// <summary>
        /// Writes ser over filename through the same serializer type, so the file ends up in the
        /// layout of the current type; XML elements the type does not map are dropped on load and
        /// are not written back. Always returns true.
        /// </summary>
        private Boolean SerializeXML(System.Xml.Serialization.XmlSerializer xmlser, Object ser, string filename)
        {
            // StreamWriter opened on a path replaces any existing content of the file.
            using (TextWriter textWriter = new StreamWriter(filename))
            {
                xmlser.Serialize(textWriter, ser);
                textWriter.Close();
                errlog.WriteToLog("..updated XML file [" + filename + "]\r\n");
            }

            return true;
        }

        /// <summary>
        /// Uses the InstrumentSettings class's own load and Write instead of GetSerializer, but
        /// repeats the same restore-or-copy handling for a missing file.
        /// </summary>
        private void UpdateInstrumentSettingsXMLFile()
        {
            if (!StopUpdate)
            {
                 string instSettingXMLFile = "InstrumentSettings.XML";

                // if file exists, don't bother updating, else look for backup or new 
                if (!System.IO.File.Exists(instSettingXMLFile))
                {
                    if (!this.CopyBackupXMLFile(instSettingXMLFile))
                    {
                        this.CopyNewXMLFile(instSettingXMLFile);
                        return;
                    }
                }

                InstrumentSettings instSet = new InstrumentSettings(instSettingXMLFile);
                // Sections absent from the file come back as null after loading; each one is
                // replaced by a newly constructed object before Write saves the settings.
                if (instSet.Values.IRLocateDefaults == null)
                {
                    instSet.Values.IRLocateDefaults = new InstrumentSettings.InstrumentSerializer.IRLocateSettings();
                }
                if (instSet.Values.OverviewDefaults == null)
                {
                    instSet.Values.OverviewDefaults = new InstrumentSettings.InstrumentSerializer.OverviewSettings();
                }
                if (instSet.Values.CameraDefaults == null)
                {
                    instSet.Values.CameraDefaults = new InstrumentSettings.InstrumentSerializer.CameraDefaultsValues();
                }
                instSet.Write();

                errlog.WriteToLog("..updated XML file: instrumentsettings.xml");
            }
        }

        /// <summary>
        /// A plain round trip: the file is loaded and written back with no values changed, which
        /// brings it to the serializer's current layout.
        /// </summary>
        private void UpdateSerialCommXMLFile()
        {
            if (!StopUpdate)
            {
                string serialCommXMLFile = "SerialComm.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(commPortSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, serialCommXMLFile))
                {
                    return;
                }
                commPortSerializer commPortSer = (commPortSerializer)ser;

                this.SerializeXML(xmlser, commPortSer, serialCommXMLFile);
            }
        }

        /// <summary>
        /// Same load-and-rewrite round trip, for SoftwareParameters.xml.
        /// </summary>
        private void UpdateSoftwareParametersXMLFile()
        {
            if (!StopUpdate)
            {
                string softwareParametersXMLFile = "SoftwareParameters.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(SoftwareParameters));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, softwareParametersXMLFile))
                {
                    return;
                }
                SoftwareParameters softwareParameters = (SoftwareParameters)ser;

                this.SerializeXML(xmlser, softwareParameters, softwareParametersXMLFile);
            }
        }

        private void UpdateCameraLoadXMLFile()
        {
            if (!StopUpdate)
            {
                string cameraLoadXMLFile = "CameraLoad.xml";

                // CameraLoad.xml, HardwareLoad.xml and SoftwareLoad.xml are all read here with the
                // same serializer type.
                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(LicenseOptions.licenseOptions.assemblyTypeNamesSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, cameraLoadXMLFile))
                {
                    return;
                }
                LicenseOptions.licenseOptions.assemblyTypeNamesSerializer cameraLoadConfig = (LicenseOptions.licenseOptions.assemblyTypeNamesSerializer)ser;

                this.SerializeXML(xmlser, cameraLoadConfig, cameraLoadXMLFile);
            }
        }

        private void UpdateHardwareLoadXMLFile()
        {
            if (!StopUpdate)
            {
                 string hardwareLoadXMLFile = "HardwareLoad.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(LicenseOptions.licenseOptions.assemblyTypeNamesSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, hardwareLoadXMLFile))
                {
                    return;
                }
                LicenseOptions.licenseOptions.assemblyTypeNamesSerializer hardwareLoadConfig = (LicenseOptions.licenseOptions.assemblyTypeNamesSerializer)ser;

                this.SerializeXML(xmlser, hardwareLoadConfig, hardwareLoadXMLFile);
            }
        }

        private void UpdateSoftwareLoadXMLFile()
        {
            if (!StopUpdate)
            {
                string softwareLoadXMLFile = "SoftwareLoad.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(LicenseOptions.licenseOptions.assemblyTypeNamesSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, softwareLoadXMLFile))
                {
                    return;
                }
                LicenseOptions.licenseOptions.assemblyTypeNamesSerializer softwareLoadConfig = (LicenseOptions.licenseOptions.assemblyTypeNamesSerializer)ser;

                this.SerializeXML(xmlser, softwareLoadConfig, softwareLoadXMLFile);
            }
        }

        private void UpdateStageGeometryXMLFile()
        {
            if (!StopUpdate)
            {
                string stageGeometryXMLFile = "StageGeometry.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(ContainerSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, stageGeometryXMLFile))
                {
                    return;
                }

                ContainerSerializer stageGeometrySlides = (ContainerSerializer)ser;
                // Only entries whose Position equals the UV calibration slide id receive the fixed
                // X and Y values; every other entry is written back as loaded.
                foreach (ContainerConfig slidegeom in stageGeometrySlides.geometry)
                {
                    if (slidegeom.Position == (int)SlidePositions.id_SlideDimpleUVCalibration)
                    {
                        slidegeom.XPosition = 0.551f;
                        slidegeom.YPosition = 0.236f;
                    }
                }

                this.SerializeXML(xmlser, stageGeometrySlides, stageGeometryXMLFile);
            }
        }

        private void UpdateStageConfigXMLFile()
        {
            if (!StopUpdate)
            {
                string stageConfigXMLFile = "StageConfig.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(stageSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, stageConfigXMLFile))
                {
                    return;
                }

                stageSerializer stageSer = (stageSerializer)ser;

                // as of MMS 5.3, this is always 10um
                stageSer.UVOvercutLength = 10.0f;
                this.SerializeXML(xmlser, stageSer, stageConfigXMLFile);
            }
        }

        /// <summary>
        /// Same load-and-rewrite round trip as UpdateSerialCommXMLFile, with no values changed.
        /// </summary>
        private void UpdateFocusConfigXMLFile()
        {
            if (!StopUpdate)
            {
                string focusConfigXMLFile = "FocusConfig.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(focusSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, focusConfigXMLFile))
                {
                    return;
                }

                focusSerializer focusSer = (focusSerializer)ser;
                this.SerializeXML(xmlser, focusSer, focusConfigXMLFile);
            }
        }

        private void UpdateTurretConfigXMLFile()
        {
            if (!StopUpdate)
            {
                string turretConfigXMLFile = "TurretConfig.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(turretSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, turretConfigXMLFile))
                {
                    return;
                }
                if (!System.IO.File.Exists(turretConfigXMLFile))
                {
                    this.CopyNewXMLFile(turretConfigXMLFile);
                    return;
                }

                turretSerializer turretSer = (turretSerializer)ser;
                this.SerializeXML(xmlser, turretSer, turretConfigXMLFile);
            }
        }

        private void UpdateCapRobotConfigXMLFile()
        {
            if (!StopUpdate)
            {
                string capRobotConfigXMLFile = "CapRobotConfig.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(caprobotSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, capRobotConfigXMLFile))
                {
                    return;
                }

                caprobotSerializer caprobotSer = (caprobotSerializer)ser;

                this.SerializeXML(xmlser, caprobotSer, capRobotConfigXMLFile);
            }
        }

        private void UpdateScopeLampConfigXMLFile()
        {
            if (!StopUpdate)
            {
                string scopeLampConfigXMLFile = "ScopeLampConfig.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(lampSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, scopeLampConfigXMLFile))
                {
                    return;
                }

                lampSerializer scopeLampSer = (lampSerializer)ser;
                this.SerializeXML(xmlser, scopeLampSer, scopeLampConfigXMLFile);
            }
        }

        private void UpdateHardwareSettingsXMLFile()
        {
            if (!StopUpdate)
            {
                string settingsXMLFile = "HardwareSettings.xml";

                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(savedSerializer));
                Object ser;

                if (!this.GetSerializer(xmlser, out ser, settingsXMLFile))
                {
                    return;
                }

                savedSerializer hardwareSettingsSer = (savedSerializer)ser;

                this.SerializeXML(xmlser, hardwareSettingsSer, settingsXMLFile);
            }
        }

        /// <summary>
        /// Merges previous stage insert values into the shipped StageInsertConfig.xml. The shipped
        /// file replaces the live one, and then values come from the previous file when one is
        /// found, else from StageConfig.xml.
        /// </summary>
        private void UpdateStageInsertConfigXMLFile(string backupFolder)
        {
            if (!StopUpdate)
            {
                string stageInsertConfigXMLFile = "StageInsertConfig.xml";
                
                // look for the version in the users "XMLBackup" folder first when doing feature upgrs
                // original file
                string fname = this.FindOldXMLFile(stageInsertConfigXMLFile, backupFolder);

                // regardless of what happens, we want the new version
                this.CopyNewXMLFile(stageInsertConfigXMLFile);
                // now get the new version and store it for later
                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(StageInsertConfigSerializer));
                Object objNewStageInsertConfig;

                // Loads the just-copied shipped file; if no shipped file existed, the live file
                // left in place is loaded instead, and a false return ends the method without
                // writing.
                if (!this.GetSerializer(xmlser, out objNewStageInsertConfig, stageInsertConfigXMLFile))
                {
                    return;
                }

                StageInsertConfigSerializer newStageInsertConfig = (StageInsertConfigSerializer)objNewStageInsertConfig;

                StageInsertConfigSerializer oldStageInsertConfig = null;

                // fname is non-empty only when FindOldXMLFile found the file, so the restore
                // branch inside GetSerializer is not reached for it.
                if (fname != "")
                {
                    System.Xml.Serialization.XmlSerializer xmlbackupser = new System.Xml.Serialization.XmlSerializer(typeof(StageInsertConfigSerializer));
                    Object objOldStageInsertConfig;
                    if (this.GetSerializer(xmlbackupser, out objOldStageInsertConfig, fname))
                    {
                        oldStageInsertConfig = (StageInsertConfigSerializer)objOldStageInsertConfig;

                        // okay! now go through and make sure the offsets are the same for current slide type and insert type items!!
                        newStageInsertConfig.CurrentInsertType = oldStageInsertConfig.CurrentInsertType;
                        // Inserts are matched by InsertType, and the first match wins. If the
                        // shipped file has types 1 and 2 and the old file only has type 2, type 2
                        // gets the old offsets and slide geometry while type 1 keeps the shipped
                        // values.
                        foreach (StageInsertConfig newsc in newStageInsertConfig.StageInsert)
                        {
                            foreach (StageInsertConfig oldsc in oldStageInsertConfig.StageInsert)
                            {
                                if (newsc.InsertType == oldsc.InsertType)
                                {
                                    newsc.StageOffsetX = oldsc.StageOffsetX;
                                    newsc.StageOffsetY = oldsc.StageOffsetY;
                                    newsc.SetSlideGeometry(oldsc.geometry);
                                    break;
                                }
                            }
                        }

                    }
                }
                // Reached when no previous file was found or it could not be loaded; every insert
                // then takes the single stage offset from StageConfig.xml, which was rewritten
                // earlier in this run.
                if (oldStageInsertConfig == null)
                {
                    string stageConfigFile = "StageConfig.xml";
                    
                    System.Xml.Serialization.XmlSerializer xmlstageser = new System.Xml.Serialization.XmlSerializer(typeof(stageSerializer));
                    Object oStage;
                    // If StageConfig.xml is missing and cannot be restored, the method returns
                    // before writing, leaving the shipped StageInsertConfig.xml as copied.
                    if (!this.GetSerializer(xmlstageser, out oStage, stageConfigFile))
                    {
                        return;
                    }

                    stageSerializer stage = (stageSerializer)oStage;

                    float stageOffsetX = stage.StageOffsetX;
                    float stageOffsetY = stage.StageOffsetY;

                    // set every insert to match the StageConfig.xml offset
                    foreach (StageInsertConfig newsc in newStageInsertConfig.StageInsert)
                    {
                        newsc.StageOffsetX = stageOffsetX;
                        newsc.StageOffsetY = stageOffsetY;
                    }
                }
                // all done, so write it out:
                this.SerializeXML(xmlser, newStageInsertConfig, stageInsertConfigXMLFile);
            }
        }

        /// <summary>
        /// Same merge scheme for StageGeometries.xml, except that only the three container settings
        /// of the clips insert come from the previous file.
        /// </summary>
        private void UpdateStageGeometriesXMLFile(string backupFolder)
        {
            if (!StopUpdate)
            {
                string stageGeometriesXMLFile = "StageGeometries.xml";
                
                // look for the version in the users "XMLBackup" folder first when doing feature upgs
                // original file
                string fname = this.FindOldXMLFile(stageGeometriesXMLFile, backupFolder);

                // regardless of what happens, we want the new version
                this.CopyNewXMLFile(stageGeometriesXMLFile);
                // now get the new version and store it for later
                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(StageInsertSerializer));
                Object objNewStageInsertGeometry;

                if (!this.GetSerializer(xmlser, out objNewStageInsertGeometry, stageGeometriesXMLFile))
                {
                    return;
                }

                StageInsertSerializer newStageInsertGeometry = (StageInsertSerializer)objNewStageInsertGeometry;

                if (fname != "")
                {
                    System.Xml.Serialization.XmlSerializer xmlbackupser = new System.Xml.Serialization.XmlSerializer(typeof(StageInsertSerializer));
                    Object objOldStageInsertGeometry;
                    if (this.GetSerializer(xmlbackupser, out objOldStageInsertGeometry, fname))
                    {
                        StageInsertSerializer oldStageInsertGeometry = (StageInsertSerializer)objOldStageInsertGeometry;

                        // keep the containers of the clips insert from the old file
                        foreach (ContainerSerializer newsc in newStageInsertGeometry.StageInsert)
                        {
                            // The outer loop stops after the first clips insert of the shipped
                            // file, and the inner loop uses the first clips insert of the old
                            // file; all other inserts keep the shipped values.
                            if (newsc.InsertDetails.InsertType == (int)StageInsertTypes.id_InsertTypeClips)
                            {
                                foreach (ContainerSerializer oldsc in oldStageInsertGeometry.StageInsert)
                                {
                                    if (oldsc.InsertDetails.InsertType == (int)StageInsertTypes.id_InsertTypeClips)
                                    {
                                        newsc.InsertDetails.Container1 = oldsc.InsertDetails.Container1;
                                        newsc.InsertDetails.Container2 = oldsc.InsertDetails.Container2;
                                        newsc.InsertDetails.Container3 = oldsc.InsertDetails.Container3;
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }

                // Written even when no previous file was found, so the shipped content is saved in
                // the serializer's layout.
                this.SerializeXML(xmlser, newStageInsertGeometry, stageGeometriesXMLFile);
            }
        }

        #endregion
    }
}
