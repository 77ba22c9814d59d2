/*
 * Loads the settings file named in the constructor into Values and, on Write, serializes Values
 * back over the same path. The three nested sections and the root name no fields of their own, so
 * everything inside them, and any other element, is carried through only as XmlAnyElement content.
 * The constructor must succeed before Write can run, because it both reads the file and records
 * the path.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// Instrument settings, read from and written back to one XML file
    /// </summary>
    public class InstrumentSettings
    {
        /// <summary>
        /// Set by the constructor from the file; Write serializes whatever this holds at the time
        /// of the call.
        /// </summary>
        public InstrumentSerializer Values;
        private string fileName;

        public class InstrumentSerializer
        {
            public IRLocateSettings IRLocateDefaults;
            public OverviewSettings OverviewDefaults;
            public CameraDefaultsValues CameraDefaults;

            /// <summary>
            /// Elements this class does not name, kept so that a rewrite does not lose them
            /// </summary>
            [XmlAnyElement]
            public XmlElement[] OtherElements;

            public class IRLocateSettings
            {
                [XmlAnyElement]
                public XmlElement[] OtherElements;
            }

            public class OverviewSettings
            {
                [XmlAnyElement]
                public XmlElement[] OtherElements;
            }

            public class CameraDefaultsValues
            {
                [XmlAnyElement]
                public XmlElement[] OtherElements;
            }
        }

        public InstrumentSettings(string fileName)
        {
            this.fileName = fileName;
            XmlSerializer xmlser = new XmlSerializer(typeof(InstrumentSerializer));
            // FileMode.Open throws when the file does not exist. The using block closes the
            // stream, so a later Write can reopen the same path.
            using (FileStream fs = new FileStream(fileName, FileMode.Open))
            {
                this.Values = (InstrumentSerializer)xmlser.Deserialize(fs);
            }
        }

        public void Write()
        {
            XmlSerializer xmlser = new XmlSerializer(typeof(InstrumentSerializer));
            // StreamWriter on a path creates the file or overwrites its whole content, so the
            // output holds only what Values serializes to.
            using (TextWriter textWriter = new StreamWriter(this.fileName))
            {
                xmlser.Serialize(textWriter, this.Values);
            }
        }
    }
}
