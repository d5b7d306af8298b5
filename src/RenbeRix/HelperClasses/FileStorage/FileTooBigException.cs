/*
 * Exception thrown when an upload exceeds the configured maximum size or the mailbox's remaining
 * space; it carries the offending file name.
 */
using System;
using System.Runtime.Serialization;


namespace RenbeRix.HelperClasses.FileStorage
{
    [Serializable]
    public class FileTooBigException : Exception
    {
        /// <summary>
        /// Leaves Filename null.
        /// </summary>
        public FileTooBigException() { }

        /// <summary>
        /// Filename is the client-sent name of the rejected upload.
        /// </summary>
        public FileTooBigException(string message, string filename)
            : base(message)
        {
            Filename = filename;
        }

        protected FileTooBigException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {

        }

        public string Filename { get; set; }
    }
}
