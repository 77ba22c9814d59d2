using System;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// Stage settings, StageConfig.xml
    /// </summary>
    public class stageSerializer
    {
        public float UVOvercutLength;
        public float StageOffsetX;
        public float StageOffsetY;

        /// <summary>
        /// Elements this class does not name, kept so that a rewrite does not lose them
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements;
    }
}
