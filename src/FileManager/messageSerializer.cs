using System;

namespace FileManager
{
    /// <summary>
    /// The message table held by MessageStrings.xml
    /// </summary>
    public class messageSerializer
    {
        public Message[] Messages;

        public class Message
        {
            public int ID;
            public int Severity;
            public string Text;
            public string LogText;
        }

        /// <summary>
        /// Gives the Text and Severity of the message errID; false when the table lacks it
        /// </summary>
        public bool GetMessage(msgID errID, out string txt, out int sevLevel)
        {
            Message msg = this.FindMessage(errID);
            txt = (msg != null) ? msg.Text : "";
            sevLevel = (msg != null) ? msg.Severity : 0;
            return msg != null;
        }

        /// <summary>
        /// Gives the LogText and Severity of the message errID; false when the table lacks it
        /// </summary>
        public bool GetLogMessage(msgID errID, out string txt, out int sevLevel)
        {
            Message msg = this.FindMessage(errID);
            txt = (msg != null) ? msg.LogText : "";
            sevLevel = (msg != null) ? msg.Severity : 0;
            return msg != null;
        }

        private Message FindMessage(msgID errID)
        {
            if (this.Messages == null) return null;
            foreach (Message msg in this.Messages)
            {
                if (msg.ID == (int)errID)
                    return msg;
            }
            return null;
        }
    }
}
