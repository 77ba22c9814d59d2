using System;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// The containers of a stage insert
    /// </summary>
    public class InsertDetails
    {
        public int InsertType;
        public string Container1;
        public string Container2;
        public string Container3;

        /// <summary>
        /// Elements this class does not name, kept so that a rewrite does not lose them
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements;
    }
}
