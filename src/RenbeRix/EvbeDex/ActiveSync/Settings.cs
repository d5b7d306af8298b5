/*
 * Handles a Settings command. FromXml reads each property element of the request into a
 * SettingsProperty with separate Get and Set key/value maps. Execute then passes each property to
 * a handler for its type, which answers gets, applies sets and sets a status. ToXml afterwards
 * writes back whatever each property's maps still hold. The calls must come in that order, because
 * the handlers rewrite the same maps that ToXml serializes.
 */
using ZallaLio.Config;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
	#region Class Settings
	[CLSCompliant(false)]
    public class Settings : CommandBase
	{
        #region Member Variables
        /// <summary>
        /// FromXml fills this in document order, and ToXml writes one element per entry in that
        /// same order.
        /// </summary>
        public List<SettingsProperty> Properties = new List<SettingsProperty>();
        /// <summary>
        /// Nothing in this class changes it from Success, so ToXml always writes the integer value
        /// of Success here.
        /// </summary>
        public SettingsStatus Status = SettingsStatus.Success;
        #endregion
		#region Methods
		/// <summary>
		/// Types without a case, such as DevicePassword, are left exactly as parsed, so ToXml
		/// echoes their Get and Set values back unchanged.
		/// </summary>
		public override void Execute()
		{
			foreach (SettingsProperty prop in Properties)
			{
				switch (prop.Type)
				{
					case SettingsPropertyType.DeviceInformation:
						DoDeviceInformation(prop);
						break;
					case SettingsPropertyType.UserInformation:
						DoUserInformation(prop);
						break;
				    case SettingsPropertyType.Oof:
				        DoOof(prop);
				        break;
				}
			}
		}

	    private void DoOof(SettingsProperty prop)
	    {
	        if (prop.hasGet)
	        {
	            // The request keys are copied before clearing because the response is built into
	            // the same dictionary, and a dictionary cannot be changed while its keys are being
	            // enumerated.
	            var hash = new Dictionary<string,string>(prop.GetKeyVals);

	            prop.GetKeyVals.Clear();
	            // Only a BodyType key produces output, and any other requested keys are dropped by
	            // the Clear above. For example, a Get holding just BodyType "TEXT" returns
	            // OofState, the three AppliesTo entries, Enabled, BodyType and ReplyMessage.
	            foreach (var key in hash.Keys)
	            {
                    switch (key)
                    {
                        case "BodyType":
                            bool hasTextRequest = false;
                            // Any BodyType value ending with "TEXT" counts as a request for text.
                            if (hash["BodyType"].EndsWithInvariant("TEXT"))
                                hasTextRequest = true;

                            var oof = RemoteWrapper.GetUsersAutoResponseSettings(Handler.User, Handler.User.EmailAddress);
                            prop.GetKeyVals["OofState"] = oof.Enabled ? "1" : "0";
                            // A null value makes ToXml write an empty element, and the
                            // "OofMessage/" prefix groups all of these under one OofMessage parent
                            // element.
                            prop.GetKeyVals["OofMessage/AppliesToInternal"] = null;
                            prop.GetKeyVals["OofMessage/AppliesToExternalKnown"] = null;
                            prop.GetKeyVals["OofMessage/AppliesToExternalUnknown"] = null;
                            prop.GetKeyVals["OofMessage/Enabled"] = "1";
                            prop.GetKeyVals["OofMessage/BodyType"] = hash["BodyType"];

                            if (hasTextRequest)
                            {
                                // A stored HTML body is converted to plain text only for text
                                // requests. Any other body type receives the stored body
                                // unchanged, whether or not it is HTML.
                                if (oof.IsHTML)
                                    prop.GetKeyVals["OofMessage/ReplyMessage"] = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(oof.Body);
                                else
                                    prop.GetKeyVals["OofMessage/ReplyMessage"] = oof.Body;
                            }
                            else
                            {
                                prop.GetKeyVals["OofMessage/ReplyMessage"] = oof.Body;
                            }
                            break;
                    }
	            }
	        }

	        if (prop.hasSet)
	        {
	            // Text is the default, and only a BodyType ending with "HTML" switches to HTML. A
	            // request without a BodyType key keeps text.
	            bool isText = true;

	            if (prop.SetKeyVals.ContainsKey("BodyType") && prop.SetKeyVals["BodyType"].EndsWithInvariant("HTML"))
	                isText = false;

                bool enabled = false;
                // Any OofState other than "1", including a missing one, turns the auto-response
                // off.
                if (prop.SetKeyVals.ContainsKey("OofState") && prop.SetKeyVals["OofState"] == "1")
                    enabled = true;

                var body = string.Empty;
                if (prop.SetKeyVals.ContainsKey("ReplyMessage"))
                    body = prop.SetKeyVals["ReplyMessage"];

	            // The current settings are loaded first so that fields not assigned below keep
	            // their stored values. The subject is always replaced with
	            // GlobalStrings.AutoResponder, whatever the request contained.
	            var data = RemoteWrapper.GetUsersAutoResponseSettings(Handler.User, Handler.User.EmailAddress);
                data.Body = body;
	            data.Enabled = enabled;
	            data.IsHTML = !isText;
                data.Subject = GlobalStrings.AutoResponder;

                RemoteWrapper.SetUsersAutoResponseSettings(Handler.User, Handler.User.EmailAddress, data);
            }

	        
            // Clearing here keeps ToXml from echoing the set values back, and it runs even when
            // the request held no Set.
            prop.SetKeyVals.Clear();
            prop.Status = SettingsStatus.Success;
	    }

	    private void DoUserInformation(SettingsProperty prop)
		{
			// Windows Mobile v6 devices seem to need this setting for "Exchange ActiveSync 2.5"
			// It throws an exchange error if not available (type=Overwritten, error=1)
			prop.SetKeyVals.Clear();
		    // Both maps are cleared so that the response carries only the address written below.
		    // Any incoming set values are discarded.
		    prop.GetKeyVals.Clear();
			if (prop.hasGet)
			{
				// Because the key contains a slash, ToXml nests it as an SmtpAddress element
				// inside EmailAddresses.
				prop.GetKeyVals["EmailAddresses/SmtpAddress"] = Handler.User.EmailAddress;
			}
			prop.Status = SettingsStatus.Success;
		}

        private void DoDeviceInformation(SettingsProperty prop)
        {
			//Windows Mobile v6 devices seem to need this setting for "Exchange ActiveSync 2.5"
			//It throws an exchange error if not available (type=Overwritten, error=1)
			
            Handler.Device.DeviceSettings = prop.SetKeyVals;
            // The set values are consumed rather than echoed, so the device information response
            // carries only its status.
            prop.SetKeyVals.Clear();
            prop.GetKeyVals.Clear();
            prop.Status = SettingsStatus.Success;
        }
		public override void ExecuteAsyncResponse(PingResponse pr)
		{
			// This command has no asynchronous response, so calling this method always throws.
			throw new NotImplementedException();
		}

		#endregion

		#region Properties
		#endregion

        /// <summary>
        /// Writes a Settings element containing the top-level Status. Each property then gets an
        /// element named after its type, holding its own Status and, only when the maps are
        /// non-empty, a Get and a Set element.
        /// </summary>
        public override void ToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("Settings", "Settings");
            writer.WriteElementString("Status", "Settings", ((int)Status).ToString());

            foreach (SettingsProperty prop in this.Properties)
            {
                writer.WriteStartElement(prop.Type.ToString(), "Settings");
                writer.WriteElementString("Status", "Settings", ((int)prop.Status).ToString());

                if (prop.GetKeyVals.Count > 0)
                {
                    writer.WriteStartElement("Get", "Settings");

                    // Keys are grouped by the text before the first slash, and keys without a
                    // slash fall into the "" group. For example, OofState, OofMessage/Enabled and
                    // OofMessage/BodyType form the groups "" and "OofMessage". Only one level of
                    // nesting is produced, because the child name is the segment after the first
                    // slash and any later segments are ignored.
                    foreach (IGrouping<string, string> grp in prop.GetKeyVals.Keys.GroupBy(s => s.Contains('/') ? s.Split('/')[0] : ""))
                    {
                        if (grp.Key != string.Empty)
                        {
                            writer.WriteStartElement(grp.Key.Split('/')[0], "Settings");
                            foreach (string key in grp)
                            {
                                // A null value is written as an empty element. A non-null value is
                                // written with WriteFullEndElement, so even an empty string
                                // produces a separate start and end tag.
                                if (prop.GetKeyVals[key] == null)
                                {
                                    writer.WriteElementString(key.Split('/')[1], "Settings", "");
                                }
                                else
                                {
                                    writer.WriteStartElement(key.Split('/')[1], "Settings");
                                    writer.WriteString(prop.GetKeyVals[key]);
                                    writer.WriteFullEndElement();
                                }
                            }
                            writer.WriteEndElement();
                        }
                        else
                        {
                            // Keys without a slash become direct children of the Get element.
                            foreach (string key in grp)
                                writer.WriteElementString(key, "Settings", prop.GetKeyVals[key]);
                        }
                    }

                    writer.WriteEndElement();
                }

                if (prop.SetKeyVals.Count > 0)
                {
                    writer.WriteStartElement("Set", "Settings");

                    // Set values are written flat, and keys containing slashes are not nested
                    // here.
                    foreach (string key in prop.SetKeyVals.Keys)
                        writer.WriteElementString(key, "Settings", prop.SetKeyVals[key]);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads until the end tag whose name matches elementName. Elements with unknown names are
        /// passed over, but the loop still visits their children, so a known property name nested
        /// inside one is still picked up. A repeated property element adds a separate entry each
        /// time.
        /// </summary>
        public static Settings FromXml(XmlTextReader reader, string elementName)
        {
            Settings retval = new Settings();
            string elementValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant(elementName))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                    switch (elementValue.ToLowerInvariant())
                    {
                        case "deviceinformation":
                            retval.Properties.Add(LoadProperty(reader, SettingsPropertyType.DeviceInformation));
                            break;
                        case "userinformation":
                            retval.Properties.Add(LoadProperty(reader, SettingsPropertyType.UserInformation));
                            break;
                        case "devicepassword":
                            retval.Properties.Add(LoadProperty(reader, SettingsPropertyType.DevicePassword));
                            break;
                        case "oof":
                            retval.Properties.Add(LoadProperty(reader, SettingsPropertyType.Oof));
                            break;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Stops at the end tag named after the enum value, for example &lt;/Oof&gt; for Oof. The
        /// hasGet and hasSet flags are set as soon as a Get or Set element is seen, even if that
        /// element turns out to be empty.
        /// </summary>
        private static SettingsProperty LoadProperty(XmlTextReader reader, SettingsPropertyType type)
        {
            string elementValue = string.Empty;
            SettingsProperty retval = new SettingsProperty();
            retval.Type = type;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant(type.ToString()))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                    switch (elementValue.ToLowerInvariant())
                    {
                        case "get":
                            retval.hasGet = true;
                            LoadGet(reader, ref retval);
                            break;
                        case "set":
                            retval.hasSet = true;
                            LoadSet(reader, ref retval);
                            break;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Each text node is stored under the name of the most recent start element, which flattens
        /// nesting down to the leaf name. For example,
        /// &lt;OofMessage&gt;&lt;ReplyMessage&gt;hi&lt;/ReplyMessage&gt;&lt;/OofMessage&gt; yields
        /// ReplyMessage="hi", the key DoOof reads. A later element with the same name overwrites
        /// the earlier value, and an empty element has no text node, so it adds no entry.
        /// </summary>
        public static void LoadSet(XmlTextReader reader, ref SettingsProperty property)
        {
            string elementValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant("set"))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    property.SetKeyVals[elementValue] = reader.Value;
                }
            }
        }

        /// <summary>
        /// Works like LoadSet but fills GetKeyVals. For example,
        /// &lt;Get&gt;&lt;BodyType&gt;TEXT&lt;/BodyType&gt;&lt;/Get&gt; gives BodyType="TEXT",
        /// which DoOof then treats as a text request.
        /// </summary>
        public static void LoadGet(XmlTextReader reader, ref SettingsProperty property)
        {
            string elementValue = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant("get"))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    property.GetKeyVals[elementValue] = reader.Value;
                }
            }
        }
    }
	#endregion
}
