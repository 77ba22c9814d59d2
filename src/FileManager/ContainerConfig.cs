using System;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// One container position of a stage geometry
    /// </summary>
    public class ContainerConfig
    {
        public int Position;
        public float XPosition;
        public float YPosition;

        /// <summary>
        /// Elements this class does not name, kept so that a rewrite does not lose them
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements;
    }
}
