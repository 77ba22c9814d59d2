using System;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace FileManager
{
    /// <summary>
    /// Summary description for ErrorLog.
    /// </summary>
    public class ErrorLog2
    {
        public string fileName = "";
        private messageSerializer mser = null;
        // severity of 0 is not an error, negative value >= -10 is a warning and < -10 is error
        private int hiSevLevel = 0;
        private int curSevLevel = 0;
        /// <summary>
        /// hiSevID tracks the msgID with the highest severity encountered on a run
        /// </summary>
        private msgID hiSevID = msgID.id_NotDefined;

        /// <summary>
        /// Constructor, make sure there is a filename for the log
        /// </summary>
        /// <param name="s"></param>
        public ErrorLog2(string s)
        {
            // A relative name resolves against the process current directory at the moment of each
            // write.
            fileName = s;
            this.Initialize();
        }

        /// <summary>
        /// function GetHighestError returns the highest severity level of errors reported
        /// </summary>
        /// <returns></returns>
        public int GetHighestError()
        {
            return hiSevLevel;
        }

        /// <summary>
        /// function GetHighestErrorID returns the msg ID of the highest severity encountered
        /// </summary>
        /// <returns></returns>
        public msgID GetHighestErrorID()
        {
            return hiSevID;
        }

        /// <summary>
        /// function GetHighestErrorMessage returns the msg text of the highest severity encountered
        /// </summary>
        /// <returns></returns>
        public string GetHighestErrorMessage()
        {
            return this.GetMessage(hiSevID);
        }

        /// <summary>
        /// function GetCurrentSeverity returns the highest severity level of the currentmessage
        /// </summary>
        /// <returns></returns>
        public int GetCurrentSeverity()
        {
            return curSevLevel;
        }

        /// <summary>
        /// function GetMessage returns the external text for the error ID specified
        /// </summary>
        /// <param name="errID"></param>
        /// <returns></returns>
        public string GetMessage(msgID errID)
        {
            string txt = "";
            int sevLevel;
            // With no serializer or an undefined ID, this logs a not-found line with the ID's
            // integer value and returns an empty string. Severity is updated only when a text is
            // found.
            if (mser != null && (errID != msgID.id_NotDefined))
            {
                if (mser.GetMessage(errID, out txt, out sevLevel))
                    this.UpdateSevLevel(sevLevel, errID);
            }
            else
                this.WriteToLog(String.Format("Error: message {0} not found.", Convert.ToInt32(errID)));

            return txt;
        }

        /// <summary>
        /// function GetLogMessage returns the log message for the error specified.  The string can be identical to the MessageString
        /// but can also include engineering information not meant for text or display.
        /// </summary>
        /// <param name="errID"></param>
        /// <returns></returns>
        public string GetLogMessage(msgID errID)
        {
            string txt = "";
            int sevLevel;
            if (mser != null && (errID != msgID.id_NotDefined))
            {
                if (mser.GetLogMessage(errID, out txt, out sevLevel))
                    this.UpdateSevLevel(sevLevel, errID);
            }
            else
                this.WriteToLog(String.Format("Error: log message {0} not found.", Convert.ToInt32(errID)));
            return txt;
        }

        /// <summary>
        /// WriteToLog writes the internal log message for the errID passed to the log file
        /// </summary>
        /// <param name="errID"></param>
        public void WriteToLog(msgID errID)
        {
            // An empty fileName turns off logging without any notice.
            if (fileName == "") return; // no filename
            if (errID == msgID.id_NotDefined) return; // no ID

            string txt;
            int sevLevel;
            // With no serializer nothing is written and no severity is recorded.
            if (mser != null && (errID != msgID.id_NotDefined))
            {
                if (mser.GetLogMessage(errID, out txt, out sevLevel))
                    this.UpdateSevLevel(sevLevel, errID);
                this.WriteToLog(txt);
            }

            return;
        }

        /// <summary>
        /// Writes the specified message to the log file
        /// </summary>
        /// <param name="s">Message to write to log</param>
        public void WriteToLog(string s)
        {
            if (fileName == "") return; // no filename
            if (s == "") return; // no string
            // Create the file.
            if (File.Exists(fileName))
            {
                try
                {
                    FileStream fs = File.Open(fileName, FileMode.Append);
                    // A log over 500000 bytes is deleted and started again, so the new file holds
                    // only this entry and every earlier entry is lost. The file is opened in
                    // Append mode, so the later Seek to the end changes nothing.
                    if (fs.Length > 500000)
                    // if the logfile gets bigger than 500KB then start a new logfile
                    {
                        fs.Close();
                        File.Delete(fileName);
                        using (FileStream fs2 = File.Create(fileName))
                        {
                            this.AddText(fs2, s);
                            fs2.Close();
                        }
                    }
                    else
                    {
                        fs.Seek(0, SeekOrigin.End);
                        this.AddText(fs, s);
                        fs.Close();
                    }
                }
                catch (Exception e)
                {
                    // A failed append or rollover only shows a message box, and this entry is
                    // dropped.
                    MessageBox.Show(e.Message);
                }
            }
            else
                using (FileStream fs = File.Create(fileName))
                {
                    this.AddText(fs, s);
                    fs.Close();
                }
            return;
        }

        /// <summary>
        /// Initialize function
        /// </summary>
        /// <returns>always true</returns>
        private bool Initialize()
        {
            // Reads the message table from the current directory. Where it is missing or not a
            // message table, mser stays null and every look-up takes the not-found path.
            try
            {
                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(messageSerializer));
                using (FileStream fs = new FileStream("MessageStrings.xml", FileMode.Open, FileAccess.Read))
                {
                    mser = (messageSerializer)xmlser.Deserialize(fs);
                }
            }
            catch
            {}
			return true;
		}

        /// <summary>
        /// Tracks the current and highest severity levels reported
        /// </summary>
        /// <param name="sevLevel"></param>
        private void UpdateSevLevel(int sevLevel, msgID errID)
        {
            curSevLevel = sevLevel;
            // The highest level only climbs while it is still zero or positive. Once a negative
            // (warning or error) level is seen, only a more negative level replaces it, and only
            // that branch records hiSevID. For example, levels 2, -5, 3, -12 leave hiSevLevel at
            // -12 with the ID of the -12 message, and a 3 that comes after a -5 leaves -5 in
            // place.
            if (sevLevel > hiSevLevel && hiSevLevel >= 0)
            {
                hiSevLevel = sevLevel;
            }
            else if (sevLevel < hiSevLevel && sevLevel < 0)
            {
                hiSevLevel = sevLevel;
                hiSevID = errID;
            }
        }

        private void AddText(FileStream fs, string v)
        {
            DateTime myDateTime = DateTime.Now;
            string newV = "\r\n" + myDateTime.ToString() + ": " + v;
            // GetBytes writes no byte-order mark even though the encoding is built with one. Each
            // entry begins with CRLF, so a new log starts with a blank line.
            byte[] info = new UTF8Encoding(true).GetBytes(newV);
            fs.Write(info, 0, info.Length);
        }
    }
}
