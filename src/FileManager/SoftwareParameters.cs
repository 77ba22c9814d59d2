using System;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// Software parameters, SoftwareParameters.xml
    /// </summary>
    public class SoftwareParameters
    {
        /// <summary>
        /// Elements this class does not name, kept so that a rewrite does not lose them
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements;
    }
}
