using System;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// Stage insert geometries, StageGeometries.xml
    /// </summary>
    public class StageInsertSerializer
    {
        public ContainerSerializer[] StageInsert;

        /// <summary>
        /// Elements this class does not name, kept so that a rewrite does not lose them
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements;
    }
}
