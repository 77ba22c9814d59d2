using System;

namespace FileManager
{
    /// <summary>
    /// Stage insert types, as stored in InsertType
    /// </summary>
    public enum StageInsertTypes
    {
        id_InsertTypeClips
    }
}
