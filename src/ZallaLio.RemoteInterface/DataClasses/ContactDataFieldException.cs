using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Thrown when an error occurs in a ContactDataField object
    /// </summary>
    public class ContactDataFieldException : Exception
    {
        string m_field;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="field">the contact field that caused the error</param>
        /// <param name="message">the exception message</param>
        public ContactDataFieldException(string field, string message)
            : base(message)
        {
            m_field = field;
        }

        /// <summary>
        /// Returns the field name passed to the constructor.
        /// </summary>
        public string fullName
        {
            get
            {
                return m_field;
            }
        }
    }//end class ContactDataFieldException
}
