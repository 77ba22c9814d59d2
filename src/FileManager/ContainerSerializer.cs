using System;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// A stage geometry: StageGeometry.xml, or one insert of StageGeometries.xml
    /// </summary>
    public class ContainerSerializer
    {
        public ContainerConfig[] geometry;
        public InsertDetails InsertDetails;

        /// <summary>
        /// Elements this class does not name, kept so that a rewrite does not lose them
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements;
    }
}
