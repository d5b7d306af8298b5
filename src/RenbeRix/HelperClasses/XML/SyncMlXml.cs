/*
 * Builds SyncML command and status fragments as strings with String.Format, for the caller to join
 * into a message. Command IDs, message references and URIs all come from the caller, and every
 * argument is placed into the markup as given. Only item data is ever transformed, and only when
 * the format is b64 in any letter case, by Base64-encoding its UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RenbeRix.HelperClasses.XML
{
    public static class SyncMlXml
    {
        /// <summary>
        /// Writes the status code into Data and appends an empty Sync element after the Status.
        /// </summary>
        public static String GetFinalStatusXml(int lastCmdID, int messageID, int commandRef, string commandName, int statusCode)
        {
            //<Status><CmdID>4</CmdID><MsgRef>1</MsgRef><CmdRef>32</CmdRef><Cmd>Final<Cmd/>
            return String.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>{4}</Data></Status><Sync/>", lastCmdID, messageID, commandRef, commandName, statusCode);
        }

        /// <summary>
        /// A null or empty format or type falls back to b64 or syncml:auth-basic for the challenge
        /// Meta. Format indexes 7 and 8 hold those two values, and 6, the status code, fills Data
        /// after the Chal block.
        /// </summary>
        public static String GetFailedAuth(int lastCmdID, int messageID, int commandRef, string commandName, int statusCode, string anchorNextRemote, string targetLocURI, string sourceLocURI, string format, string type)
        {
            //<Status><CmdID>3</CmdID><MsgRef>1</MsgRef><CmdRef>0</CmdRef><Cmd>SyncHdr</Cmd><TargetRef>test</TargetRef><SourceRef>29</SourceRef><Chal><Meta><Format xmlns="syncml:metinf">b64</Format><Type xmlns="syncml:metinf">syncml:auth-basic</Type></Meta></Chal><Data>407</Data></Status>
            if (format.IsNullOrEmpty())
                format = "b64";

            if (type.IsNullOrEmpty())
                type = "syncml:auth-basic";

            return String.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><TargetRef>{4}</TargetRef><SourceRef>{5}</SourceRef><Chal><Meta><Format xmlns='syncml:metinf'>{7}</Format><Type xmlns='syncml:metinf'>{8}</Type></Meta></Chal><Data>{6}</Data></Status>", lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode, format, type);
        }

        public static String GetStatusXml(int lastCmdID, int messageID, int commandRef, string commandName, int statusCode, string anchorNextRemote, string targetLocURI, string sourceLocURI)
        {
            //<Status><CmdID>5</CmdID><MsgRef>1</MsgRef><CmdRef>0</CmdRef><Cmd>SyncHdr</Cmd><TargetRef>Test</TargetRef><SourceRef>29</SourceRef><Data>200</Data><Item><Data><Anchor xmlns="syncml:metinf"><Next>b4ef6a42-73f9-4775-a734-c1268f168fb1</Next></Anchor></Data></Item></Status>
            var target = String.Empty;
            // target holds the literal placeholder {4}, spliced into the format string so that
            // TargetRef appears only when targetLocURI is non-empty; the later String.Format call
            // fills it in.
            if(!String.IsNullOrEmpty(targetLocURI))
                target = "<TargetRef>{4}</TargetRef>";
            // Without a next anchor, SourceRef comes before Data. With one, Data comes first, and
            // an Item carrying the anchor as its Next value follows.
            if (String.IsNullOrEmpty(anchorNextRemote))
                return String.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd>" + target + "<SourceRef>{5}</SourceRef><Data>{6}</Data></Status>", lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode);

            return String.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd>" + target + "<Data>{6}</Data><SourceRef>{5}</SourceRef><Item><Data><Anchor xmlns='syncml:metinf'><Next>{7}</Next></Anchor></Data></Item></Status>", lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode, anchorNextRemote);
        }

        /// <summary>
        /// statusCode is the fourth parameter but fills Data ({4}), while Cmd gets commandName
        /// ({3}).
        /// </summary>
        public static String GetSyncCmdStatusXml(int lastCmdID, int messageID, int commandRef, int statusCode, string commandName, string sourceRef)
        {
            return String.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>{4}</Data><SourceRef>{5}</SourceRef></Status>", lastCmdID, messageID, commandRef, commandName, statusCode, sourceRef);
        }
        /// <summary>
        /// Same as GetSyncCmdStatusXml, except that the sourceRef argument is written as TargetRef
        /// instead of SourceRef.
        /// </summary>
        public static String GetSyncCmdStatusTargetXml(int lastCmdID, int messageID, int commandRef, int statusCode, string commandName, string sourceRef)
        {
            return String.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>{4}</Data><TargetRef>{5}</TargetRef></Status>", lastCmdID, messageID, commandRef, commandName, statusCode, sourceRef);
        }

        /// <summary>
        /// The status is fixed at 406; there is no status code parameter.
        /// </summary>
        public static String GetNotSupportedStatusXml(int lastCmdID, int messageID, int commandRef, string commandName)
        {
            //<Status><CmdID>3</CmdID><MsgRef>1</MsgRef><CmdRef>0</CmdRef><Cmd>SyncHdr</Cmd><Data>200</Data></Status>
            return String.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>406</Data></Status>", lastCmdID, messageID, commandRef, commandName);
        }

        /// <summary>
        /// Example with b64: itemData "abc" becomes "YWJj". The Format element echoes encodeFormat
        /// as passed, and a null encodeFormat throws at ToLower.
        /// </summary>
        public static String GetAddItemXml(int lastCmdID, string encodeFormat, string metaType, string itemSourceURI, string itemData)
        {
            //<Add><CmdID>3</CmdID><Meta><Format xmlns="syncml:metinf">b64</Format><Type xmlns="syncml:metinf">text/x-vcard</Type></Meta><Item><Source><LocURI>/p6ZOGWagZ0yVklAOq5957JqCPI.vcf</LocURI></Source><Data>QkVHSU46VkNBUkQNCkZOOm5hbWUNClZFUlNJT046Mi4xDQpFTkQ6VkNBUkQNCg0K</Data></Item></Add>

            if (encodeFormat.ToLower() == "b64")
            {
                itemData = Convert.ToBase64String(Encoding.UTF8.GetBytes(itemData));
            }
            return String.Format("<Add><CmdID>{0}</CmdID><Meta><Format xmlns='syncml:metinf'>{1}</Format><Type xmlns='syncml:metinf'>{2}</Type></Meta><Item><Source><LocURI>{3}</LocURI></Source><Data>{4}</Data></Item></Add>", lastCmdID, encodeFormat, metaType, itemSourceURI, itemData);
        }

        /// <summary>
        /// Type goes in the command's Meta, while Format sits in the Item's own Meta. The Item's
        /// only URI is a Target taken from itemTargetURI.
        /// </summary>
        public static String GetReplaceItemXml(int lastCmdID, string encodeFormat, string metaType, string itemSourceURI, string itemTargetURI, string itemData)
        {
            if (encodeFormat.ToLower() == "b64")
            {
                itemData = Convert.ToBase64String(Encoding.UTF8.GetBytes(itemData));
            }
            return String.Format("<Replace><CmdID>{0}</CmdID><Meta><Type xmlns='syncml:metinf'>{2}</Type></Meta><Item><Target><LocURI>{5}</LocURI></Target><Meta><Format xmlns='syncml:metinf'>{1}</Format></Meta><Data>{4}</Data></Item></Replace>", lastCmdID, encodeFormat, metaType, itemSourceURI, itemData, itemTargetURI);
        }

        /// <summary>
        /// Built line by line with CRLF endings, one Item per id in list order. The format argument
        /// fills the Type element, and an empty list gives a Delete with no Items.
        /// </summary>
        public static String GetDeleteItemXml(int lastCmdID, string format, List<String> ids)
        {
            //<Delete><CmdID>3</CmdID><Meta><Type xmlns="syncml:metinf">application/vcard</Type></Meta><Item><Target><LocURI>/p6ZOGWagZ0yVklAOq5957JqCPI.vcf</LocURI></Target></Item></Delete>

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<Delete>");
            sb.AppendFormat("<CmdID>{0}</CmdID>\r\n", lastCmdID);
            sb.AppendLine("<Meta>");
            sb.AppendFormat("<Type xmlns='syncml:metinf'>{0}</Type>\r\n", format);
            sb.AppendLine("</Meta>");

            foreach (string id in ids)
            {
                sb.AppendFormat("<Item><Target><LocURI>{0}</LocURI></Target></Item>\r\n", id);
            }

            sb.AppendLine("</Delete>");

            return sb.ToString();
        }

        /// <summary>
        /// isWbXml picks between the devinf+wbxml and devinf+xml types, and devname becomes the
        /// target LocURI after "./".
        /// </summary>
        public static String GetDeviceInfo(int lastCmdID, string devname, bool isWbXml)
        {
            //<Get><CmdID>3</CmdID><Meta><Type xmlns="syncml:metinf">application/vnd.syncml-devinf+xml</Type></Meta><Item><Target><LocURI>./RenbeRix.HelperClasses.Devinf.xml</LocURI></Target></Item></Get>

            return String.Format("<Get><CmdID>{0}</CmdID><Meta><Type xmlns='syncml:metinf'>application/vnd.syncml-devinf+{2}xml</Type></Meta><Item><Target><LocURI>./{1}</LocURI></Target></Item></Get>", lastCmdID, devname, isWbXml ? "wb" : "");
        }

        /// <summary>
        /// Both anchors are inserted as given, with statusCode in Data and the anchors inside the
        /// Item's Meta.
        /// </summary>
        public static String GetItemAlertXml(int lastCmdID, int statusCode, string targetLocURI, string sourceLocURI, string anchorLast, string anchorNext)
        {
            //<Alert>
            //    <CmdID>3</CmdID>
            //    <Data>200</Data>
            //    <Item>
            //        <Target>
            //            <LocURI>/cal</LocURI>
            //        </Target>
            //        <Source>
            //            <LocURI>./cal</LocURI>
            //        </Source>
            //        <Meta>
            //            <Anchor xmlns="syncml:metinf">
            //                <Last>-1</Last>
            //                <Next>14e87372-0b7d-4bd3-95c5-3940bbaea90f</Next>
            //            </Anchor>
            //        </Meta>
            //    </Item>
            //</Alert>
            return String.Format("<Alert><CmdID>{0}</CmdID><Data>{1}</Data><Item><Target><LocURI>{2}</LocURI></Target><Source><LocURI>{3}</LocURI></Source><Meta><Anchor xmlns='syncml:metinf'><Last>{4}</Last><Next>{5}</Next></Anchor></Meta></Item></Alert>", lastCmdID, statusCode, targetLocURI, sourceLocURI, anchorLast, anchorNext);
        }

        /// <summary>
        /// A bare Item with no CmdID or Meta, using the same b64 rule as GetAddItemXml.
        /// </summary>
        public static String GetItemXml(string targetLocURI, string itemData, string encodeFormat)
        {
            //<Item><Target><LocURI>/cal/9bf36c32-3b83-4c6c-abc1-6e10ce1c7bf6.ics</LocURI></Target><Data>QkVHSU46VkNBUkQNCkZOOm5hbWUNClZFUlNJT046Mi4xDQpFTkQ6VkNBUkQNCg0K</Data></Item>

            if (encodeFormat.ToLower() == "b64")
            {
                itemData = Convert.ToBase64String(Encoding.UTF8.GetBytes(itemData));
            }
            return String.Format("<Item><Target><LocURI>{0}</LocURI></Target><Data>{1}</Data></Item>", targetLocURI, itemData);
        }
    }
}
