using System;
using System.Xml;
using System.Xml.Serialization;

namespace FileManager
{
    /// <summary>
    /// Stage insert settings, StageInsertConfig.xml
    /// </summary>
    public class StageInsertConfigSerializer
    {
        public int CurrentInsertType;
        public StageInsertConfig[] StageInsert;

        /// <summary>
        /// Elements this class does not name, kept so that a rewrite does not lose them
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements;
    }
}
