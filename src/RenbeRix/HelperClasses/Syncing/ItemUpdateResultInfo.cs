using System;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// The status the server answers for one item of a device's command; collected so that a
    /// failed commit can still change it before the Status markup is written.
    /// </summary>
    public class ItemUpdateResultInfo
    {
        public int commandId;
        public int messageId;
        public int commandRef;
        public int statusCode;
        public string commandName;
        public string itemId;

        public ItemUpdateResultInfo(int commandId, int messageId, int commandRef, int statusCode, string commandName, string itemId)
        {
            this.commandId = commandId;
            this.messageId = messageId;
            this.commandRef = commandRef;
            this.statusCode = statusCode;
            this.commandName = commandName;
            this.itemId = itemId;
        }
    }
}
