/*
 * Builds SyncML command fragments as XML strings with string.Format: Status replies, Add, Replace,
 * Delete, Get and Alert commands, and single Items. Every argument is placed into the markup
 * exactly as given, with no escaping. Only Add, Replace and Item encode the data, and only when
 * the format is "b64". Then they turn the data into Base64 of its UTF-8 bytes.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

namespace RenbeRix.HelperClasses.Syncing
{
    public static class SyncMlXml
    {
        /// <summary>
        /// Builds a Status carrying a Chal challenge. statusCode goes into Data through {6}. When
        /// format or type is null or empty, it defaults to "b64" or "syncml:auth-basic".
        /// </summary>
        public static string GetFailedAuth(int lastCmdID, int messageID, int commandRef, string commandName, int statusCode, string anchorNextRemote, string targetLocURI, string sourceLocURI,string format,string type)
        {
            if(format.IsNullOrEmpty()){
                format="b64";
            }
            if (type.IsNullOrEmpty())
            {
                type = "syncml:auth-basic";
            }
            return string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><TargetRef>{4}</TargetRef><SourceRef>{5}</SourceRef><Chal><Meta><Format xmlns='syncml:metinf'>{7}</Format><Type xmlns='syncml:metinf'>{8}</Type></Meta></Chal><Data>{6}</Data></Status>", lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode, format, type);
        }

        /// <summary>
        /// Returns one of two shapes. Without anchorNextRemote, SourceRef comes before Data. With
        /// it, Data comes first, followed by SourceRef and an Item whose Anchor holds Next.
        /// </summary>
        public static string GetStatusXml(int lastCmdID, int messageID, int commandRef, string commandName, int statusCode, string anchorNextRemote, string targetLocURI, string sourceLocURI)
        {
            string targetRefString = string.Empty;
            // The {4} placeholder appears in the format string only when targetLocURI is
            // non-empty, so otherwise TargetRef is left out entirely rather than written empty.
            if(!string.IsNullOrEmpty(targetLocURI)){
                targetRefString="<TargetRef>{4}</TargetRef>";
            }
            if (string.IsNullOrEmpty(anchorNextRemote))
            {
                return string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd>" + targetRefString + "<SourceRef>{5}</SourceRef><Data>{6}</Data></Status>", lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode);
            }
            else
            {
                // For example, status 200 with anchor "5" yields
                // <Data>200</Data><SourceRef>…</SourceRef><Item><Data><Anchor
                // …><Next>5</Next></Anchor></Data></Item>.
                return string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd>" + targetRefString + "<Data>{6}</Data><SourceRef>{5}</SourceRef><Item><Data><Anchor xmlns='syncml:metinf'><Next>{7}</Next></Anchor></Data></Item></Status>", lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode, anchorNextRemote);
            }
        }

        /// <summary>
        /// The status code goes in Data and sourceRef goes in SourceRef. GetSyncCmdStatusTargetXml
        /// is the same except that it puts sourceRef in TargetRef.
        /// </summary>
        public static string GetSyncCmdStatusXml(int lastCmdID, int messageID, int commandRef, int statusCode, string commandName, string sourceRef)
        {
            return string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>{4}</Data><SourceRef>{5}</SourceRef></Status>", lastCmdID, messageID, commandRef, commandName, statusCode, sourceRef);
        }

        public static string GetSyncCmdStatusTargetXml(int lastCmdID, int messageID, int commandRef, int statusCode, string commandName, string sourceRef)
        {
            return string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>{4}</Data><TargetRef>{5}</TargetRef></Status>", lastCmdID, messageID, commandRef, commandName, statusCode, sourceRef);
        }

        /// <summary>
        /// Always reports status 406 and carries no source or target reference.
        /// </summary>
        public static string GetNotSupportedStatusXml(int lastCmdID, int messageID, int commandRef, string commandName)
        {
            return string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>406</Data></Status>", lastCmdID, messageID, commandRef, commandName);
        }

        /// <summary>
        /// Get add command.
        /// </summary>
        /// <param name="lastCmdID">
        /// Server provided global command.
        /// </param>
        /// <param name="encodeFormat">
        /// one of: chr, bin, bool, b64, xml
        /// </param>
        /// <param name="itemSourceURI">
        /// Path in the Client's DTD tree that identifies the object containing data to be copied.
        /// </param>
        /// <param name="itemData">
        /// Item data to add.
        /// </param>
        /// <returns>Add command in xml.</returns>
        public static string GetAddItemXml(int lastCmdID, string encodeFormat, string metaType, string itemSourceURI, string itemData)
        {
            // ToLower is called on encodeFormat, so a null format throws. For "b64", the data "hi"
            // becomes "aGk=", while the Format element keeps encodeFormat exactly as passed.
            if (encodeFormat.ToLower() == "b64")
            {
                itemData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(itemData));
            }

            return string.Format("<Add><CmdID>{0}</CmdID><Meta><Format xmlns='syncml:metinf'>{1}</Format><Type xmlns='syncml:metinf'>{2}</Type></Meta><Item><Source><LocURI>{3}</LocURI></Source><Data>{4}</Data></Item></Add>", lastCmdID, encodeFormat, metaType, itemSourceURI, itemData);
        }

        /// <summary>
        /// Get replace command.
        /// </summary>
        /// <param name="lastCmdID">
        /// Server provided global command.
        /// </param>
        /// <param name="encodeFormat">
        /// one of: chr, bin, bool, b64, xml
        /// </param>
        /// <param name="itemSourceURI">
        /// Path in the Client's DTD tree that identifies the object containing data to be copied.
        /// </param>
        /// <param name="itemTargetURI">
        /// Path in the Client's DTD tree that identifies the object where the data should be copied.
        /// </param>
        /// <param name="itemData">
        /// Item data to add.
        /// </param>
        /// <returns>Replace command in xml.</returns>
        public static string GetReplaceItemXml(int lastCmdID, string encodeFormat, string metaType, string itemSourceURI, string itemTargetURI, string itemData)
        {
            if (encodeFormat.ToLower() == "b64")
            {
                itemData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(itemData));
            }

            // Placeholders are used out of order: {3} is itemData and {4} is the target URI. Type
            // sits in the command's Meta and Format in the item's Meta.
            return string.Format("<Replace><CmdID>{0}</CmdID><Meta><Type xmlns='syncml:metinf'>{2}</Type></Meta><Item><Target><LocURI>{4}</LocURI></Target><Meta><Format xmlns='syncml:metinf'>{1}</Format></Meta><Data>{3}</Data></Item></Replace>", lastCmdID, encodeFormat, metaType, itemData, itemTargetURI);
        }

        /// <summary>
        /// Builds a Delete across several lines. The format argument is written into the Type
        /// element.
        /// </summary>
        public static string GetDeleteItemXml(int lastCmdID, string format, List<string> ids)
        {
            StringBuilder deleteCmdSb = new StringBuilder();
            deleteCmdSb.AppendLine(@"<Delete>");
            deleteCmdSb.AppendFormat("<CmdID>{0}</CmdID>\r\n", lastCmdID.ToString());
            deleteCmdSb.AppendLine(string.Format(@"<Meta>"));
            deleteCmdSb.AppendFormat("<Type xmlns='syncml:metinf'>{0}</Type>\r\n", format);
            deleteCmdSb.AppendLine(@"</Meta>");
            // Each id becomes one Item, in list order, and an empty list gives a Delete with no
            // Item.
            foreach (string id in ids)
            {
                deleteCmdSb.AppendFormat("<Item><Target><LocURI>{0}</LocURI></Target></Item>\r\n", id);
            }

            deleteCmdSb.AppendLine(@"</Delete>");

            return deleteCmdSb.ToString();
        }

        public static string GetDeviceInfo(int lastCmdID, string devname,bool isWbXml)
        {
            // The Type becomes application/vnd.syncml-devinf+wbxml when isWbXml is true and +xml
            // otherwise, and devname is prefixed with "./" in the LocURI.
            return string.Format("<Get><CmdID>{0}</CmdID><Meta><Type xmlns='syncml:metinf'>application/vnd.syncml-devinf+" + (isWbXml ? "wb" : "")+"xml</Type></Meta><Item><Target><LocURI>./{1}</LocURI></Target></Item></Get>", lastCmdID, devname);
        }

        public static string GetItemAlertXml(int lastCmdID, int statusCode, string targetLocURI, string sourceLocURI, string anchorLast, string anchorNext)
        {
            
            // statusCode goes in Data, and the two anchors are placed in the item's Meta as Last
            // and Next.
            return string.Format(@"<Alert><CmdID>{0}</CmdID><Data>{1}</Data><Item><Target><LocURI>{2}</LocURI></Target><Source><LocURI>{3}</LocURI></Source><Meta><Anchor xmlns='syncml:metinf'><Last>{4}</Last><Next>{5}</Next></Anchor></Meta></Item></Alert>", lastCmdID, statusCode, targetLocURI, sourceLocURI, anchorLast, anchorNext);
        }

        public static string GetItemXml(string targetLocURI, string itemData, string encodeFormat)
        {
            // Same b64 rule as GetAddItemXml, so a null encodeFormat throws here too.
            if (encodeFormat.ToLower() == "b64")
            {
                itemData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(itemData));
            }

            return string.Format("<Item><Target><LocURI>{0}</LocURI></Target><Data>{1}</Data></Item>", targetLocURI, itemData);
        }

    }

}
