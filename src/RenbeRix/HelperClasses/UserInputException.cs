/*
 * An exception for rejected user input that can carry the web control the input came from; the
 * protected constructor rebuilds instances from serialized data.
 */
using System;
using System.Runtime.Serialization;
using System.Web.UI;

namespace RenbeRix.HelperClasses
{
    [Serializable]
    public class UserInputException : Exception
    {
        #region Member Variables
        /// <summary>
        /// Null when built from a message alone or from serialized data, because only the
        /// two-argument constructor sets it.
        /// </summary>
        private Control m_control;
        #endregion

        #region Constructors and Serialization
        protected UserInputException(SerializationInfo info, StreamingContext ctx) : base(info, ctx)
        {
        }

        public UserInputException(string message) : base(message)
        {
        }

        public UserInputException(Control control, string message) : base(message)
        {
            m_control = control;
        }
        #endregion
    }
}
