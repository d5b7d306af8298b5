/*
 * Exception thrown when an upload's extension is on the blacklist; it carries the rejected file
 * name alongside the message.
 */
using System;
using System.Runtime.Serialization;


namespace RenbeRix.HelperClasses.FileStorage
{
    [Serializable]
    public class DisallowedFileException : Exception
    {
        /// <summary>
        /// UploadHelper passes the client-sent name, which by then has been checked to contain no
        /// directory part.
        /// </summary>
        public DisallowedFileException(string message, string fileName) : base(message)
        {
            FileName = fileName;
        }

        protected DisallowedFileException(SerializationInfo info, StreamingContext ctx)
            : base(info, ctx)
        {

        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {

        }

        public string FileName { get; set; }
    }
}
