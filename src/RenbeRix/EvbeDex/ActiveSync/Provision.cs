/*
 * Reads an ActiveSync Provision request and writes the matching provisioning response. FromXml
 * walks the request with a forward-only XmlTextReader and hands each known child element to a Load
 * helper, which reads until that element's end tag so the caller resumes after it; only PolicyType
 * is kept. ToXml chooses one of several response shapes from the domain's remote-wipe setting and
 * the device's ProvisionInfo, and updates ProvisionInfo as it writes. Consecutive calls from one
 * device therefore step through PolicyKey, ProvisionStep and RemoteWipeRequested. Both ToXml and
 * WriteProvisionXML read through Handler, so Handler, its Device and its DomainSettings must be
 * available first.
 */
using System;
using System.Linq;
using System.Xml;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// This class handles provisioning the device for Active Sync, and is
    /// required for Active Sync operation.
    /// </summary>
    public class Provision : CommandBase
    {
        #region Class Members
        /// <summary>
        /// Filled by LoadPolicy from the request's PolicyType text and echoed back by
        /// WriteProvisionXML; stays empty when the request carries none.
        /// </summary>
        public String PolicyType = "";
        #endregion

        #region Methods
        /// <summary>
        /// Handles the execution of the Provision command
        /// </summary>
        public override void Execute()
        {
        }

        /// <summary>
        /// Provision does not respond asynchronously.
        /// </summary>
        /// <param name="pr"></param>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
        }

        /// <summary>
        /// Writes a valid provisioning xml document to the given writer.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteProvisionXML(XmlTextWriter writer)
        {
            // Nesting is Provision > Policies > Policy > Data > EASProvisionDoc, and each
            // WriteEndElement closes the innermost open element, so the order of the end calls
            // below must match this order of starts.
            writer.WriteStartElement("Provision", "Provision");
            writer.WriteElementString("Status", "1");
            writer.WriteStartElement("Policies");
            writer.WriteStartElement("Policy");
            writer.WriteElementString("PolicyType", PolicyType);
            writer.WriteElementString("Status", "1");
            writer.WriteElementString("PolicyKey", "1");
            writer.WriteStartElement("Data");
            writer.WriteStartElement("EASProvisionDoc");
            writer.WriteElementString("AttachmentsEnabled", "1");
            writer.WriteElementString("MaxAttachmentSize", "");
            // Closes EASProvisionDoc.
            writer.WriteEndElement();
            writer.WriteEndElement();      // End Data
            writer.WriteEndElement();      //End Policy
            writer.WriteEndElement();      // End Policies
            // RemoteWipe is written inside Provision as a sibling after Policies, so this check
            // has to sit between closing Policies and closing Provision.
            if (Handler.Device.ProvisionInfo.RemoteWipeRequested == true)
                writer.WriteElementString("RemoteWipe", "");
            writer.WriteEndElement();      // End Provision
        }


        /// <summary>
        /// Loads a Provision object from the given reader.
        /// </summary>
        /// <param name="reader">The XmlTextReader pointing to the Provision element</param>
        /// <param name="elementName">The name of the element to read until</param>
        /// <param name="handler">The handler that is interpreting this request</param>
        /// <returns></returns>
        public static Provision FromXml(XmlTextReader reader, string elementName, VersionHandlerBase handler)
        {
            Provision prov = new Provision();
            string tempValue = "";
            // Each loop reads one node. It stops only at the end tag whose name equals
            // elementName, so nested elements with other names never end it. Without a matching
            // end tag it runs until Read returns false at the end of the input.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    tempValue = reader.Name;
                    // Matching is case-insensitive through ToLowerInvariant. reader.Name keeps any
                    // prefix, so the device-information case matches only when the prefix is
                    // literally "settings".
                    switch (tempValue.ToLowerInvariant())
                    {
                        case "policies":
                            LoadPolicies(reader, tempValue, ref prov);
                            break;
                        case "remotewipe":
                            LoadRemoteWipe(reader, tempValue, ref prov);
                            break;
                        case "settings:deviceinformation":
                            LoadDeviceInformation(reader, tempValue, ref prov);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // tempValue still holds the last element name seen, but with no cases here
                    // every text node at this level is ignored.
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
            }

            #region Command Logging
            reader.ToString();
            #endregion Command Logging

            // Any member other than PolicyType keeps its default value.
            return prov;
        }
        /// <summary>
        /// Consumes the whole device-information subtree without storing anything, which moves the
        /// reader past it for FromXml.
        /// </summary>
        public static void LoadDeviceInformation(XmlTextReader reader, string elementName, ref Provision provision)
        {
            string tempValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    tempValue = reader.Name;
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Every Policy child goes to LoadPolicy. With several Policy elements each one overwrites
        /// PolicyType, so the last one wins.
        /// </summary>
        public static void LoadPolicies(XmlTextReader reader, string elementName, ref Provision provision)
        {
            string tempValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    tempValue = reader.Name;
                    switch (tempValue.ToLowerInvariant())
                    {
                        case "policy":
                            LoadPolicy(reader, tempValue, ref provision);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Collects the policy's type and descends into its Data element; other children such as
        /// Status are read past without being kept.
        /// </summary>
        public static void LoadPolicy(XmlTextReader reader, string elementName, ref Provision provision)
        {
            string tempValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    tempValue = reader.Name;
                    switch (tempValue.ToLowerInvariant())
                    {
                        case "data":
                            LoadData(reader, tempValue, ref provision);
                            break;
                        case "policytype":
                            // This Read moves from the PolicyType start tag onto its text node, so
                            // Value is the type string. For an empty PolicyType element the next
                            // node is its end tag and Value is "". Either way that node is
                            // consumed here, so the Text branch never sees it.
                            reader.Read(); // Move to value
                            provision.PolicyType = reader.Value;
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Status is recognised but nothing is recorded, so the RemoteWipe subtree is only
        /// consumed.
        /// </summary>
        public static void LoadRemoteWipe(XmlTextReader reader, string elementName, ref Provision provision)
        {
            string tempValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    tempValue = reader.Name;
                    switch (tempValue.ToLowerInvariant())
                    {
                        case "status":
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Only EASProvisionDoc is forwarded; any other child of Data is read past.
        /// </summary>
        public static void LoadData(XmlTextReader reader, string elementName, ref Provision provision)
        {
            string tempValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    tempValue = reader.Name;
                    switch (tempValue.ToLowerInvariant())
                    {
                        case "easprovisiondoc":
                            LoadEASProvisionDocument(reader, tempValue, ref provision);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Reads to the EASProvisionDoc end tag and stores none of its settings.
        /// </summary>
        public static void LoadEASProvisionDocument(XmlTextReader reader, string elementName, ref Provision provision)
        {
            string tempValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    tempValue = reader.Name;
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (tempValue.ToLowerInvariant())
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Converts the command to xml data and writes it to the response writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void ToXml(XmlTextWriter writer)
        {
            // When the domain disables remote wipe, the overall Status is 1 but the Policy Status
            // is 2, with no key or type. ProvisionInfo is left unchanged.
            if (Handler.DomainSettings.enableRemoteWipe == false)
            {
                writer.WriteStartElement("Provision", "Provision");        //<Provision>
                writer.WriteElementString("Status", "1");
                writer.WriteStartElement("Policies");
                writer.WriteStartElement("Policy");
                writer.WriteElementString("Status", "2"); // failure
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                return;
            }
            else if (Handler.Device.ProvisionInfo.RemoteWipeRequested == false)
            {
                // Any CalledKey other than 1 gets the full policy document; a CalledKey of 1 gets
                // a short acknowledgement. For example, a first call with CalledKey 0 sets
                // PolicyKey to 1 and the stage to Phase2, and a later call with CalledKey 1 gets
                // the short reply.
                int callingPolKey = Handler.Device.ProvisionInfo.CalledKey;
                if (callingPolKey != 1)
                {
                    // RemoteWipeRequested is false on this branch, so the document written here
                    // has no RemoteWipe element.
                    WriteProvisionXML(writer);
                    Handler.Device.ProvisionInfo.PolicyKey = 1;
                    Handler.Device.ProvisionInfo.ProvisionStep = Types.ProvisionStage.Phase2;   
                }
                // Devices usually call in a third and seemingly unnecessary step.
                // To avoid problems with devices that dont make the third call, lets just make sure 
                // they are ok by sending job well done and applying policy 1.
                else
                {                                              //<Provision>
                    writer.WriteStartElement("Provision", "Provision");
                    writer.WriteElementString("Status", "1");
                    writer.WriteStartElement("Policies");
                    writer.WriteStartElement("Policy");
                    // The acknowledgement uses this fixed type string rather than the PolicyType
                    // field and has no Data element.
                    writer.WriteElementString("PolicyType", "MS-EAS-Provisioning-WBXML");
                    writer.WriteElementString("Status", "1");
                    writer.WriteElementString("PolicyKey", "1");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    Handler.Device.ProvisionInfo.PolicyKey = 1;
                }
            }
            else  // RemoteWipeRequested == true
            {
                // Remote wipe takes two calls. The first call finds a stage other than RemoteWipe
                // and gets the full document, which includes RemoteWipe because the flag is set,
                // and the stage is marked. The next call gets the bare RemoteWipe reply below.
                // PolicyKey is not changed on either step.
                if (Handler.Device.ProvisionInfo.ProvisionStep != Types.ProvisionStage.RemoteWipe)
                {
                    WriteProvisionXML(writer);
                    Handler.Device.ProvisionInfo.ProvisionStep = Types.ProvisionStage.RemoteWipe;
                }
                else // step == RemoteWipe
                {
                    writer.WriteStartElement("Provision", "Provision");        //<Provision>
                    writer.WriteElementString("Status", "1");
                    writer.WriteStartElement("RemoteWipe");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // Resetting the stage and clearing the flag ends the sequence, so later calls
                    // take the non-wipe branch. If the flag stayed set, the next call would start
                    // the wipe sequence again.
                    Handler.Device.ProvisionInfo.ProvisionStep = Types.ProvisionStage.None;
                    Handler.Device.ProvisionInfo.RemoteWipeRequested = false;
                }
            }
        }
        #endregion
    }
}
