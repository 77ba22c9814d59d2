using System;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// Offsets and geometry of one stage insert type
    /// </summary>
    public class StageInsertConfig
    {
        public int InsertType;
        public float StageOffsetX;
        public float StageOffsetY;
        public ContainerConfig[] geometry;

        /// <summary>
        /// Elements this class does not name, kept so that a rewrite does not lose them
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements;

        public void SetSlideGeometry(ContainerConfig[] geometry)
        {
            this.geometry = geometry;
        }
    }
}
