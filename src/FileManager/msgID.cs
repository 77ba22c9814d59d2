using System;

namespace FileManager
{
    /// <summary>
    /// IDs of the messages in MessageStrings.xml
    /// </summary>
    public enum msgID
    {
        id_NotDefined
    }
}
