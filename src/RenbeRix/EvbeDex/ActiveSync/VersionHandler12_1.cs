/*
 * Handles protocol 12.1 requests whose query string carries a base64-packed header instead of
 * plain parameters. The first read of the device info, the command or any request-parameter
 * property triggers ParseHeader. ParseHeader decodes the bytes into the command, device ID, device
 * type and a tag-keyed Parameters dictionary. When the query string is empty or does not decode as
 * base64, oldHeader is set and each of these members defers to the 12.0 handler's own behaviour.
 * ConvertCommandCode and ConvertTagCode translate the single-byte codes used inside the header.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace EvbeDex.ActiveSync
{
    public class VersionHandler12_1 : VersionHandler12_0
    {
		#region Public Methods

		public override string GetErrorMessage()
		{
            return _errorMsg;
		}

        public override ProtocolVersion GetVersion()
        {
            return ProtocolVersion.Version12_1;
        }

        protected override DeviceInfo GetDeviceInfo()
        {
            // Parsing happens on first use rather than at construction; for a packed header it
            // runs once, because headerParsed is set at the end of ParseHeader.
            if (!headerParsed) ParseHeader();
            if (oldHeader) return base.GetDeviceInfo();
            return new DeviceInfo { DeviceID = _deviceID, DeviceType = _deviceType };
        }

        protected override SyncCommand GetSyncCommand()
        {
            if (!headerParsed) ParseHeader();
            if (oldHeader) return base.GetSyncCommand();
            else return _command;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Filled by ParseHeader and keyed by the names from ConvertTagCode; a repeated tag
        /// overwrites the earlier value.
        /// </summary>
        private readonly Dictionary<String, String> Parameters = new Dictionary<string, string>();

        private readonly String _errorMsg = string.Empty;

        private bool headerParsed = false;
        /// <summary>
        /// Set when the query string is empty or is not base64, which sends every header-dependent
        /// member to the base class.
        /// </summary>
        private bool oldHeader = false;

        public override bool AcceptMultipartChunking
        {
            get
            {
                if (!headerParsed) ParseHeader();
                if (oldHeader) return base.AcceptMultipartChunking;
                // The flag is the presence of the key; ParseHeader stores the key only when mask 2
                // is set in the Options byte.
                return (Parameters.ContainsKey("AcceptMultiPart"));
            }
        }

        public override bool SaveInSent
        {
            get
            {
                if (!headerParsed) ParseHeader();
                if (oldHeader) return base.SaveInSent;
                return (Parameters.ContainsKey("SaveInSent"));
            }
        }
        public override string ItemId
        {
            get
            {
                if (!headerParsed) ParseHeader();
                if (oldHeader) return base.ItemId;
                // Without an ItemId tag, the property returns the string -1.
                if (Parameters.ContainsKey("ItemId")) return Parameters["ItemId"];
                return "-1";
            }
        }

        public override string CollectionId
        {
            get
            {
                if (!headerParsed) ParseHeader();
                if (oldHeader) return base.CollectionId;
                // Without a CollectionId tag, the property returns 0.
                if (Parameters.ContainsKey("CollectionId")) return Parameters["CollectionId"];
                return "0";
            }
        }

        public override string AttachmentName
        {
            get
            {
                if (!headerParsed) ParseHeader();
                if (oldHeader) return base.AttachmentName;
                if (Parameters.ContainsKey("AttachmentName")) return Parameters["AttachmentName"];
                return "";
            }
        }

        private string _deviceID;
        private string _deviceType;
        private SyncCommand _command;

        private void ParseHeader()
        {
            string input;
            byte[] parameters;
            try
            {
                // The whole query string text is treated as a single base64 value.
                input = Context.Request.QueryString.ToString();
                if (input.HasValue())
                {
                    // URL decoding turns + into a space, and base64 uses +, so spaces are turned
                    // back into + before decoding.
                    input = HttpUtility.UrlDecode(input);
                    input = input.Replace(" ", "+");
                }
                else
                {
                    oldHeader = true;
                    return;
                }
                parameters = System.Convert.FromBase64String(input);
            }
            catch
            {
                oldHeader = true;
                return;
            }

            // Byte layout: byte 0 is read into protocol, byte 1 is the command code, bytes 2 and 3
            // are not read, byte 4 is the device ID length, and the device ID starts at byte 5.
            byte protocol = parameters[0];
            _command = ConvertCommandCode(parameters[1]);
            int deviceIDLength = parameters[4];
            byte[] deviceIDBytes = new byte[deviceIDLength];
            Array.Copy(parameters, 5, deviceIDBytes, 0, deviceIDLength);
            try
            {
                // A 16-byte ID becomes 32 hex digits without hyphens. Any other length makes the
                // Guid constructor throw, and the bytes are then read as UTF-8 text instead.
                _deviceID = new Guid(deviceIDBytes).ToString("n");
            }
            catch
            {
                _deviceID = System.Text.Encoding.UTF8.GetString(deviceIDBytes);
            }

            // Example: a 16-byte device ID puts the policy key length at offset 21. If that byte
            // is 4, the key bytes are skipped, the device type length is read at offset 26, and
            // the type text starts at offset 27.
            var targetOffset = (5 + deviceIDLength);
            int policyKeyLength = parameters[targetOffset];

            targetOffset += (policyKeyLength + 1);
            int deviceTypeLength = parameters[targetOffset];

            targetOffset += 1;
            _deviceType = System.Text.Encoding.UTF8.GetString(parameters, targetOffset, deviceTypeLength);

            targetOffset += deviceTypeLength;
            // The remaining bytes are tag, size and value triples up to the end of the array;
            // unknown tags map to an empty key.
            while (targetOffset < parameters.Length)
            {
                var key = ConvertTagCode(parameters[targetOffset++]);
                int size = parameters[targetOffset++];
                // For Options, only the one byte after the size byte is read, whatever size says.
                // Mask 1 sets SaveInSent and mask 2 sets AcceptMultiPart, so a value of 3 sets
                // both.
                if (key.EqualsInvariant("Options"))
                {
                    byte b = parameters[targetOffset++];
                    if ((b & 1) == 1) Parameters["SaveInSent"] = "T";
                    if ((b & 2) == 2) Parameters["AcceptMultiPart"] = "T";
                }
                else
                {
                    // Every other tag takes size bytes of UTF-8 text as its value, and the offset
                    // then moves past them.
                    var value = System.Text.Encoding.UTF8.GetString(parameters, targetOffset, size);
                    targetOffset += size;
                    Parameters[key] = value;
                }
            }
            headerParsed = true;
        }

        /// <summary>
        /// Maps the header's command byte to a SyncCommand using the fixed codes 0 through 22; any
        /// other byte yields Unknown.
        /// </summary>
        private SyncCommand ConvertCommandCode(byte commandCode)
        {
            switch (commandCode)
            {
                case (0): return SyncCommand.Sync;
                case (1): return SyncCommand.SendMail;
                case (2): return SyncCommand.SmartForward;
                case (3): return SyncCommand.SmartReply;
                case (4): return SyncCommand.GetAttachment;
                case (5): return SyncCommand.GetHierarchy;
                case (6): return SyncCommand.CreateCollection;
                case (7): return SyncCommand.DeleteCollection;
                case (8): return SyncCommand.MoveCollection;
                case (9): return SyncCommand.FolderSync;
                case (10): return SyncCommand.FolderCreate;
                case (11): return SyncCommand.FolderDelete;
                case (12): return SyncCommand.FolderUpdate;
                case (13): return SyncCommand.MoveItems;
                case (14): return SyncCommand.GetItemEstimate;
                case (15): return SyncCommand.MeetingRespond;
                case (16): return SyncCommand.Search;
                case (17): return SyncCommand.Settings;
                case (18): return SyncCommand.Ping;
                case (19): return SyncCommand.ItemOperations;
                case (20): return SyncCommand.Provision;
                case (21): return SyncCommand.ResolveRecipients;
                case (22): return SyncCommand.ValidateCert;
                default: return SyncCommand.Unknown;
            }
        }

        /// <summary>
        /// Maps a parameter tag byte to the key stored in Parameters; any byte above 8 gives an
        /// empty string.
        /// </summary>
        private string ConvertTagCode(byte tag)
        {
            switch (tag)
            {
                case 0x00: return "AttachmentName";
                case 0x01: return "CollectionId";
                case 0x02: return "CollectionName";
                case 0x03: return "ItemId";
                case 0x04: return "LongId";
                case 0x05: return "ParentId";
                case 0x06: return "Occurrence";
                case 0x07: return "Options";
                case 0x08: return "User";
                default: return "";
            }
        }
        #endregion
    }
}
