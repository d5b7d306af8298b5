/*
 * A serializable wrapper around one sender string, left empty when the parameterless constructor
 * is used.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable()]
    public class SenderBlockInfo
    {
        public string sender = string.Empty;
        public SenderBlockInfo(string sender)
        {
            this.sender = sender;
        }
        public SenderBlockInfo()
        { }
    }
}
