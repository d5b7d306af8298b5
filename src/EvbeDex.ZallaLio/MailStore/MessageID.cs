/*
 * Pairs a message's UID with its position in a mailbox. Neither value can change after
 * construction, and the type is serializable.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{
    [Serializable()]
	public class MessageID
	{
        /// <summary>
        /// Sentinel instance whose uid and position are both set to their type's maximum value.
        /// </summary>
        public static MessageID Empty = new MessageID(uint.MaxValue, int.MaxValue);
        private uint uid = uint.MaxValue;
        public uint Uid
        {
            get { return uid; }
        }
        private int position = -1;
        public int Position
        {
            get { return position; }
        }

        public MessageID(uint uid, int position)
        {
            this.uid = uid;
            this.position = position;
        }

	    public override string ToString()
	    {
	        return string.Format("position: {0}, uid: {1}", position, uid);
	    }
	}
}
