/*
 * Builds EWS item objects (generic items, messages, meeting responses, and their nested rights,
 * flag, address lists and MIME content) from the forward-only XML reader held in the shared
 * xmlReader field. Each TryParse overload is entered with the reader on its own start element. It
 * reads node by node until the end element with that name, and leaves the reader there so the
 * caller's next Read continues after the child. Element nodes either pass the reader to the
 * overload for a nested structure or just record the element name, and the following Text node is
 * interpreted by that remembered name. Values that fail to parse are skipped, which leaves the
 * property at its default and its Specified flag false. A few required children make the whole
 * parse return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EWS;

namespace RenbeRix.EWS
{
	public partial class EwsXmlTranslator
	{
		/// <summary>
		/// Fills a generic item from the children of an item element, with the reader on that
		/// element's start tag. Child names are matched case-insensitively on what GetNodeName
		/// returns. It returns false only when a mimecontent child fails to parse. Any other
		/// failure just leaves that one property unset and the scan goes on.
		/// </summary>
		protected bool TryParse(out ItemType item)
		{
            item = new ItemType();
            // Repeated extendedproperty children pile up here in document order, and the array is
            // built once after the loop.
            List<ExtendedPropertyType> extendedProps = new List<ExtendedPropertyType>();
            // Declared outside the loop so the name of the last start element survives into the
            // next pass, where its Text node is routed by it. After a nested parser returns, this
            // still holds that child's name (for example body). No text case matches that name, so
            // any stray text is ignored.
            string localName = "";

            // Each pass handles one node. The loop also ends if Read runs out of input before the
            // end tag is found.
            while (xmlReader.Read())
			{
				// Checked first so the loop stops on the item's own closing tag and leaves the
				// reader there for the caller.
				if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "item"))
					break;
                

				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
				{
                    localName = GetNodeName(xmlReader.Name);

                    // Lowercased with the invariant culture so Body, body and BODY all reach the
                    // same case.
                    switch (localName.ToLowerInvariant())
					{
						case "attachments":
                            AttachmentType[] attachments;
							// The nested overload reads the whole attachments subtree. On failure,
							// continue moves straight to the next node and Attachments stays null.
							if (!TryParse(out attachments))
								continue;

							item.Attachments = attachments;

							break;
						case "body":
                            BodyType body;
                            if (!TryParse(out body))
                                continue;

                            item.Body = body;

							break;
						case "categories":
							string[] categories;
                            // A failed or empty list still gives an empty array, so Categories is
                            // not left null once the element has appeared.
                            if (!TryParse(out categories, "categories") || categories.Length == 0)
                            {
                                item.Categories = new string[] { };
                            }
                            else
                            {
                                item.Categories = categories;
                            }

                            break;
                        // Uses the same ItemIdType overload as itemid, so both ids are parsed the
                        // same way.
                        case "conversationid":
                            ItemIdType conversationId;
                            if (!TryParse(out conversationId))
                                continue;

                            item.ConversationId = conversationId;

                            break;
						case "effectiverights":
							EffectiveRightsType effectiveRights;
							// A self-closing EffectiveRights element has no end tag, so the nested
							// parser would read on past it looking for one. Testing IsEmptyElement
							// first skips that case.
							if (xmlReader.IsEmptyElement || !TryParse(out effectiveRights))
								continue;
							item.EffectiveRights = effectiveRights;
							break;
						case "extendedproperty":
							ExtendedPropertyType extendedProp;
							if (!TryParse(out extendedProp))
								continue;
							// Unlike the single-valued children, every extended property that
							// parses is kept rather than overwritten.
							extendedProps.Add(extendedProp);

							break;
                        case "flag":
                            FlagType flag;
                            if (!TryParse(out flag))
                                continue;

                            item.Flag = flag;

							break;
                        case "itemid":
                            ItemIdType itemId;
                            if (!TryParse(out itemId))
                                continue;

                            item.ItemId = itemId;

                            break;
						case "mimecontent":
							MimeContentType mimeContent;
							// The MIME parser reads the characterset attribute before anything
							// else, so it must be called while the reader still sits on this start
							// tag, as it is here. A false result abandons the item at once,
							// without reading to its end tag.
							if (!TryParse(out mimeContent))
								return false;  //This is required

							item.MimeContent = mimeContent;
							break;

                        // normalizedbody, textbody and uniquebody reuse the BodyType parser from
                        // body and differ only in which property gets the result.
                        case "normalizedbody":
                            BodyType normalizedBody;
                            if (!TryParse(out normalizedBody))
                                continue;

                            item.NormalizedBody = normalizedBody;

							break;
						case "parentfolderid":
							FolderIdType parentFolderId;
							// The element's own name is handed to the folder-id overload.
							// ParentFolderId is set only when that parse succeeds.
							if (!TryParse(out parentFolderId, "parentfolderid"))
								continue;
							item.ParentFolderId = parentFolderId;

							break;
                        case "textbody":
                            BodyType textBody;
                            if (!TryParse(out textBody))
                                continue;

                            item.TextBody = textBody;

							break;

                        case "uniquebody":
                            BodyType uniqueBody;
                            if (!TryParse(out uniqueBody))
                                continue;

                            item.UniqueBody = uniqueBody;

							break;
					}

				}
				else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
				{
                    // A Text node carries the value of the element named in localName. For
                    // example, <Subject>Hi</Subject> sets localName to Subject on the start tag,
                    // and Hi is assigned here. Whitespace between elements is reported as a
                    // Whitespace node, not Text, so it never reaches this switch.
                    switch (localName.ToLowerInvariant())
					{
                        case "datetimecreated":
                            DateTime dttcreated;
                            // DateTime.TryParse uses the current culture, and a trailing Z or
                            // offset is converted to local time. Text it cannot read is skipped,
                            // so DateTimeCreatedSpecified stays false.
                            if (!DateTime.TryParse(xmlReader.Value, out dttcreated))
                                continue;
                            item.DateTimeCreated = dttcreated;
                            // Specified flags are set only after a successful parse, so false
                            // means the value was absent or unreadable rather than
                            // DateTime.MinValue.
                            item.DateTimeCreatedSpecified = true;
                            break;
                        case "datetimereceived":
                            DateTime dttreceived;
                            if (!DateTime.TryParse(xmlReader.Value, out dttreceived))
                                continue;
                            item.DateTimeReceived = dttreceived;
                            item.DateTimeReceivedSpecified = true;
                            break;
						case "datetimesent":
							DateTime dts;
							if (!DateTime.TryParse(xmlReader.Value, out dts))
								continue;
							item.DateTimeSent = dts;
                            item.DateTimeSentSpecified = true;

							break;
                        case "displaycc":
                            // Plain string fields are copied exactly as read, with no validation.
                            item.DisplayCc = xmlReader.Value;
                            break;
                        case "displayto":
                            item.DisplayTo = xmlReader.Value;
                            break;
						case "hasattachments":
                            bool ha;
                            // bool.TryParse accepts true or false in any letter case, with
                            // surrounding whitespace. The XML forms 1 and 0 fail here and are
                            // skipped.
                            if (!bool.TryParse(xmlReader.Value, out ha))
                                continue;
                            item.HasAttachments = ha;
                            item.HasAttachmentsSpecified = true;
							break;
						case "hasblockedimages":
							bool hbi;
							if (!bool.TryParse(xmlReader.Value, out hbi))
								continue;
							item.HasBlockedImages = hbi;
							item.HasBlockedImagesSpecified = true;
							break;
                        case "importance":
                            ImportanceChoicesType importance;
                            // Without ignoreCase, Enum.TryParse needs the member name in exact
                            // case, so High works but high is skipped. A numeric string such as 7
                            // parses even when no member has that value.
                            if (!Enum.TryParse<ImportanceChoicesType>(xmlReader.Value, out importance))
                                continue;
                            item.Importance = importance;
                            item.ImportanceSpecified = true;
                            break;
						case "inreplyto":
							item.InReplyTo =  xmlReader.Value;
							break;
						case "instancekey":
							// Convert.FromBase64String throws FormatException on malformed text.
							// That exception leaves this method instead of being skipped like the
							// TryParse cases.
							item.InstanceKey = Convert.FromBase64String(xmlReader.Value);
							break;
						case "isassociated":
							bool ia;
							if (!bool.TryParse(xmlReader.Value, out ia))
								continue;
							item.IsAssociated = ia;
							item.IsAssociatedSpecified = true;

							break;
						case "isclutter":
							bool ic;
							if (!bool.TryParse(xmlReader.Value, out ic))
								continue;
							item.IsClutter = ic;
							item.IsClutterSpecified = true;
							break;
						case "isdraft":
							bool id;
							if (!bool.TryParse(xmlReader.Value, out id))
								continue;
							item.IsDraft = id;
							item.IsDraftSpecified = true;
                            break;
						case "isfromme":
							bool ifm;
							if (!bool.TryParse(xmlReader.Value, out ifm))
								continue;
							item.IsFromMe = ifm;
							item.IsFromMeSpecified = true;
							break;
						case "isresend":
							bool ir;
							if (!bool.TryParse(xmlReader.Value, out ir))
								continue;
							item.IsResend = ir;
							item.IsResendSpecified = true;

							break;
						case "issubmitted":
							bool iss;
							if (!bool.TryParse(xmlReader.Value, out iss))
								continue;
							item.IsSubmitted = iss;
							item.IsSubmittedSpecified = true;
						break;
						case "isunmodified":
                            bool iu;
                            if (!bool.TryParse(xmlReader.Value, out iu))
                                continue;
                            item.IsUnmodified = iu;
                            item.IsUnmodifiedSpecified = true;

							break;
						case "itemclass":
							// ItemClass is taken as raw text and drives no branching here.
							item.ItemClass = xmlReader.Value;
							break;
                        case "lastmodifiedname":
                            item.LastModifiedName = xmlReader.Value;
                            break;
                        case "lastmodifiedtime":
                            DateTime lm;
                            if (!DateTime.TryParse(xmlReader.Value, out lm))
                                continue;
                            item.LastModifiedTime = lm;
                            item.LastModifiedTimeSpecified = true;

							break;
						case "preview":
							item.Preview = xmlReader.Value;
							break;			
                        case "reminderdueby":
                            DateTime rdb;
                            if (!DateTime.TryParse(xmlReader.Value, out rdb))
                                continue;
                            item.ReminderDueBy = rdb;
                            item.ReminderDueBySpecified = true;
                        break;	
                    case "reminderisset":
                            bool ris;
                            if (!bool.TryParse(xmlReader.Value, out ris))
                                continue;
                            item.ReminderIsSet = ris;
                            item.ReminderIsSetSpecified = true;
                            break;
                        case "reminderminutesbeforestart":                         
                            // Kept as the raw string, with no number conversion in this parser.
                            item.ReminderMinutesBeforeStart  = xmlReader.Value;
			    		    break;
						case "remindernexttime":
              				DateTime rnt;
							if (!DateTime.TryParse(xmlReader.Value, out rnt))
								continue;
							item.ReminderNextTime = rnt;
							item.ReminderNextTimeSpecified = true;
                            break;			
						case "retentiondate":
							DateTime rd;
							if (!DateTime.TryParse(xmlReader.Value, out rd))
								continue;
							item.RetentionDate = rd;
							item.RetentionDateSpecified = true;
							break;

						case "sensitivity":
							SensitivityChoicesType sensitivity;
							if (!Enum.TryParse<SensitivityChoicesType>(xmlReader.Value, out sensitivity))
								continue;
							item.Sensitivity = sensitivity;
							item.SensitivitySpecified = true;
							break;
						case "size":
							int size;
							// int.TryParse fails for text outside the Int32 range, such as
							// 3000000000. Such a size is skipped and SizeSpecified stays false.
							if (!int.TryParse(xmlReader.Value, out size))
								continue;

							item.Size = size;
							item.SizeSpecified = true;
						break;
						case "storeentryid":
							// Decoded like instancekey, so text that is not Base64 throws.
							item.StoreEntryId = Convert.FromBase64String(xmlReader.Value);
							break;
                        case "subject":
                            item.Subject = xmlReader.Value;
                            break;
                        case "webclienteditformquerystring":
                            item.WebClientEditFormQueryString = xmlReader.Value;
                            break;
                        case "webclientreadformquerystring":
                            item.WebClientReadFormQueryString = xmlReader.Value;
                            break;
					}
				}
			}
            // Reached when the end tag is found or input runs out. The early mimecontent return
            // skips this, so only a completed scan assigns the array.
            item.ExtendedProperty = extendedProps.ToArray();
            return true;
		}

        /// <summary>
        /// Reads a tentativelyacceptitem element and keeps only its referenceitemid child. Every
        /// other child and all text are read past and ignored. It returns true even when the
        /// reference id fails to parse, in which case ReferenceItemId stays null.
        /// </summary>
        protected bool TryParse(out TentativelyAcceptItemType acceptItem)
        {
            acceptItem = new TentativelyAcceptItemType();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "tentativelyacceptitem"))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // The name is lowercased once per element. No localName is kept across passes
                    // because this parser routes no text values.
                    string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    
                    switch (localName)
                    {
                        case "referenceitemid":
                            ItemIdType itemId;
                            if (!TryParse(out itemId))
                                continue;
                            acceptItem.ReferenceItemId = itemId;
                            break;
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Same scan as the tentative-accept parser, ending at the acceptitem end tag instead.
        /// </summary>
        protected bool TryParse(out AcceptItemType acceptItem)
        {
            acceptItem = new AcceptItemType();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "acceptitem"))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();

                    switch (localName)
                    {
                        case "referenceitemid":
                            ItemIdType itemId;
                            if (!TryParse(out itemId))
                                continue;
                            acceptItem.ReferenceItemId = itemId;
                            break;
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Same shape again, stopping at declineitem. ReferenceItemId is the only property it can
        /// set, and the result is always true.
        /// </summary>
        protected bool TryParse(out DeclineItemType declineItem)
        {
            declineItem = new DeclineItemType();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "declineitem"))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();

                    switch (localName)
                    {
                        case "referenceitemid":
                            ItemIdType itemId;
                            if (!TryParse(out itemId))
                                continue;
                            declineItem.ReferenceItemId = itemId;
                            break;
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Reads a cancelcalendaritem element the same way. Only its reference id is captured, and
        /// the return value is always true.
        /// </summary>
        protected bool TryParse(out CancelCalendarItemType cancelCalendarItem)
        {
            cancelCalendarItem = new CancelCalendarItemType();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "cancelcalendaritem"))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();

                    switch (localName)
                    {
                        case "referenceitemid":
                            ItemIdType itemId;
                            if (!TryParse(out itemId))
                                continue;
                            cancelCalendarItem.ReferenceItemId = itemId;
                            break;
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Fills a message from a message element with the same element-then-text scheme as the
        /// ItemType parser. It adds recipient lists, sender fields, receipt flags and conversation
        /// data. It returns false at once when mimecontent, from, sender, receivedby or
        /// receivedrepresenting fails, and the remaining children are not read. ItemType and
        /// MessageType are filled by separate switches, so a field added to one is not picked up by
        /// the other.
        /// </summary>
        protected bool TryParse(out MessageType messageItem)
        {
            messageItem = new MessageType();
            // Collects every extendedproperty child, exactly as in the item parser.
            List<ExtendedPropertyType> extendedProps = new List<ExtendedPropertyType>();
            string localName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "message"))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    localName = GetNodeName(xmlReader.Name);

                    switch (localName.ToLowerInvariant())
                    {
                        case "attachments":
                            AttachmentType[] attachments;
                            if (!TryParse(out attachments))
                                continue;

                            messageItem.Attachments = attachments;

                            break;
                        case "bccrecipients":
                            EmailAddressType[] bccRecipients;
                            // The element name becomes the address-list parser's stop tag, which
                            // lets one overload serve torecipients, ccrecipients, bccrecipients
                            // and replyto.
                            if (!TryParse(out bccRecipients, "bccrecipients"))
                                continue;

                            messageItem.BccRecipients = bccRecipients;

                            break;
                        case "body":
                            BodyType body;
                            if (!TryParse(out body))
                                continue;

                            messageItem.Body = body;

                            break;
                        case "categories":
                            string[] categories;
                            // The same empty-array fallback as for items, so Categories is
                            // non-null whenever the element is present.
                            if (!TryParse(out categories, "categories") || categories.Length == 0)
                            {
                                messageItem.Categories = new string[] { };
                            }
                            else
                            {
                                messageItem.Categories = categories;
                            }
                            break;
                        case "ccrecipients":
                            EmailAddressType[] ccRecipients;
                            if (!TryParse(out ccRecipients, "ccrecipients"))
                                continue;
                            messageItem.CcRecipients = ccRecipients;
                            break;
                        case "conversationid":
                            ItemIdType conversationId;
                            if (!TryParse(out conversationId))
                                continue;

                            messageItem.ConversationId = conversationId;

                            break;
                        case "effectiverights":
                            EffectiveRightsType effectiveRights;
                            // Same empty-element guard as in the item parser, so the rights parser
                            // never starts on a tag without an end.
                            if (xmlReader.IsEmptyElement || !TryParse(out effectiveRights))
                                continue;
                            messageItem.EffectiveRights = effectiveRights;
                            break;
                        case "extendedproperty":
                            ExtendedPropertyType extendedProp;
                            if (!TryParse(out extendedProp))
                                continue;
                            extendedProps.Add(extendedProp);

                            break;
                        case "flag":
                            FlagType flag;
                            if (!TryParse(out flag))
                                continue;

                            messageItem.Flag = flag;

                            break;
                        case "from":
                            SingleRecipientType from;
                            // A from that fails to parse ends the whole message parse with false.
                            // Optional children such as body only continue on failure.
                            if (!TryParse(out from, "from"))
                                return false;    //This is required

                            messageItem.From = from;

                            break;
                        case "itemid":
                            ItemIdType itemId;
                            if (!TryParse(out itemId))
                                continue;

                            messageItem.ItemId = itemId;

                            break;
                        case "mimecontent":
                            MimeContentType mimeContent;
                            if (!TryParse(out mimeContent))
                                return false;  //This is required

                            messageItem.MimeContent = mimeContent;

                            break;
                        case "normalizedbody":
                            BodyType normalizedBody;
                            if (!TryParse(out normalizedBody))
                                continue;

                            messageItem.NormalizedBody = normalizedBody;

                            break;
                        case "parentfolderid":
                            FolderIdType parentFolderId;
                            if (!TryParse(out parentFolderId, "parentfolderid"))
                                continue;

                            messageItem.ParentFolderId = parentFolderId;
                            break;
                        case "receivedby":
                            SingleRecipientType receivedBy;
                            // receivedby, receivedrepresenting and sender follow the same
                            // all-or-nothing rule as from.
                            if (!TryParse(out receivedBy, "receivedby"))
                                return false;    //This is required

                            messageItem.ReceivedBy = receivedBy;

                            break;
                        case "receivedrepresenting":
                            SingleRecipientType receivedRepresenting;
                            if (!TryParse(out receivedRepresenting, "receivedrepresenting"))
                                return false;    //This is required

                            messageItem.ReceivedRepresenting = receivedRepresenting;

                            break;
                        case "replyto":
                            EmailAddressType[] replyTo;
                            // A failed replyto parse leaves ReplyTo null. A successful parse with
                            // no mailboxes gives an empty array.
                            if (!TryParse(out replyTo, "replyto"))
                                continue;
                            messageItem.ReplyTo = replyTo;
                            break;
                        case "sender":
                            SingleRecipientType sender;
                            if (!TryParse(out sender, "sender"))
                                return false;    //This is required

                            messageItem.Sender = sender;

                            break;
                        case "textbody":
                            BodyType textBody;
                            if (!TryParse(out textBody))
                                continue;

                            messageItem.TextBody = textBody;

                            break;
                        case "torecipients":
                            EmailAddressType[] toRecipients;
                            if (!TryParse(out toRecipients, "torecipients"))
                                continue;
                            messageItem.ToRecipients = toRecipients;
                            break;
                        case "uniquebody":
                            BodyType uniqueBody;
                            if (!TryParse(out uniqueBody))
                                continue;

                            messageItem.UniqueBody = uniqueBody;

                            break;
                    }
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    // Mirrors the item text switch and adds message-only fields such as
                    // conversationindex, conversationtopic, references and the receipt flags.
                    switch (localName.ToLowerInvariant())
                    {
                        case "conversationindex":
                            // Decoded from Base64, so malformed text throws instead of being
                            // skipped.
                            messageItem.ConversationIndex = Convert.FromBase64String(xmlReader.Value);
                            break;
                        case "conversationtopic":
                            messageItem.ConversationTopic = xmlReader.Value;
                            break;
                        case "datetimecreated":
                            DateTime dttcreated;
                            if (!DateTime.TryParse(xmlReader.Value, out dttcreated))
                                continue;
                            messageItem.DateTimeCreated = dttcreated;
                            messageItem.DateTimeCreatedSpecified = true;
                            break;
                        case "datetimereceived":
                            DateTime dttreceived;
                            if (!DateTime.TryParse(xmlReader.Value, out dttreceived))
                                continue;
                            messageItem.DateTimeReceived = dttreceived;
                            messageItem.DateTimeReceivedSpecified = true;
                            break;
                        case "datetimesent":
                            DateTime dts;
                            if (!DateTime.TryParse(xmlReader.Value, out dts))
                                continue;
                            messageItem.DateTimeSent = dts;
                            messageItem.DateTimeSentSpecified = true;

                            break;
                        case "displaycc":
                            messageItem.DisplayCc = xmlReader.Value;
                            break;
                        case "displayto":
                            messageItem.DisplayTo = xmlReader.Value;
                            break;
                        case "hasattachments":
                            bool ha;
                            if (!bool.TryParse(xmlReader.Value, out ha))
                                continue;
                            messageItem.HasAttachments = ha;
                            messageItem.HasAttachmentsSpecified = true;

                            break;
                        case "hasblockedimages":
                            bool hbi;
                            if (!bool.TryParse(xmlReader.Value, out hbi))
                                continue;
                            messageItem.HasBlockedImages = hbi;
                            messageItem.HasBlockedImagesSpecified = true;
                            break;
                        case "importance":
                            ImportanceChoicesType importance;
                            if (!Enum.TryParse<ImportanceChoicesType>(xmlReader.Value, out importance))
                                continue;
                            messageItem.Importance = importance;
                            messageItem.ImportanceSpecified = true;
                            break;
                        case "inreplyto":
                            messageItem.InReplyTo = xmlReader.Value;
                            break;
                        case "instancekey":
                            messageItem.InstanceKey = Convert.FromBase64String(xmlReader.Value);
                            break;
                        case "isassociated":
                            bool ia;
                            if (!bool.TryParse(xmlReader.Value, out ia))
                                continue;
                            messageItem.IsAssociated = ia;
                            messageItem.IsAssociatedSpecified = true;
                            break;
                        case "isclutter":
                            bool ic;
                            if (!bool.TryParse(xmlReader.Value, out ic))
                                continue;
                            messageItem.IsClutter = ic;
                            messageItem.IsClutterSpecified = true;
                            break;
                        case "isdeliveryreceiptrequested":
                            bool idrr;
                            // Each receipt and response flag follows the bool rule: true or false
                            // in any case sets it with its Specified flag, and anything else
                            // leaves it unspecified.
                            if (!bool.TryParse(xmlReader.Value, out idrr))
                                continue;
                            messageItem.IsDeliveryReceiptRequested = idrr;
                            messageItem.IsDeliveryReceiptRequestedSpecified = true;
                            break;
                        case "isdraft":
                            bool id;
                            if (!bool.TryParse(xmlReader.Value, out id))
                                continue;
                            messageItem.IsDraft = id;
                            messageItem.IsDraftSpecified = true;
                            break;
                        case "isfromme":
                            bool ifm;
                            if (!bool.TryParse(xmlReader.Value, out ifm))
                                continue;
                            messageItem.IsFromMe = ifm;
                            messageItem.IsFromMeSpecified = true;
                            break;
                        case "isread":
                            bool ir;
                            if (!bool.TryParse(xmlReader.Value, out ir))
                                continue;
                            messageItem.IsRead = ir;
                            messageItem.IsReadSpecified = true;

                            break;
                        case "isreadreceiptrequested":
                            bool irrr;
                            if (!bool.TryParse(xmlReader.Value, out irrr))
                                continue;
                            messageItem.IsReadReceiptRequested = irrr;
                            messageItem.IsReadReceiptRequestedSpecified = true;
                            break;
                        case "isresend":
                            bool iresend;
                            if (!bool.TryParse(xmlReader.Value, out iresend))
                                continue;
                            messageItem.IsResend = iresend;
                            messageItem.IsResendSpecified = true;

                            break;
                        case "isresponserequested":
                            bool irr;
                            if (!bool.TryParse(xmlReader.Value, out irr))
                                continue;
                            messageItem.IsResponseRequested = irr;
                            messageItem.IsResponseRequestedSpecified = true;
                            break;
                        case "issubmitted":
                            bool iss;
                            if (!bool.TryParse(xmlReader.Value, out iss))
                                continue;
                            messageItem.IsSubmitted = iss;
                            messageItem.IsSubmittedSpecified = true;
                            break;
                        case "isunmodified":
                            bool iu;
                            if (!bool.TryParse(xmlReader.Value, out iu))
                                continue;
                            messageItem.IsUnmodified = iu;
                            messageItem.IsUnmodifiedSpecified = true;
                            break;
                        case "itemclass":
                            messageItem.ItemClass = xmlReader.Value;
                            break;
                        case "lastmodifiedname":
                            messageItem.LastModifiedName = xmlReader.Value;
                            break;
                        case "lastmodifiedtime":
                            DateTime lm;
                            if (!DateTime.TryParse(xmlReader.Value, out lm))
                                continue;
                            messageItem.LastModifiedTime = lm;
                            messageItem.LastModifiedTimeSpecified = true;

                            break;
                        case "preview":
                            messageItem.Preview = xmlReader.Value;
                            break;
                        case "references":
                            // References is stored as one raw string, not split into separate ids.
                            messageItem.References = xmlReader.Value;
                            break;
                        case "reminderdueby":
                            DateTime rdb;
                            if (!DateTime.TryParse(xmlReader.Value, out rdb))
                                continue;
                            messageItem.ReminderDueBy = rdb;
                            messageItem.ReminderDueBySpecified = true;
                            break;
                        case "reminderisset":
                            bool ris;
                            if (!bool.TryParse(xmlReader.Value, out ris))
                                continue;
                            messageItem.ReminderIsSet = ris;
                            messageItem.ReminderIsSetSpecified = true;
                            break;
                        case "reminderminutesbeforestart":
                            messageItem.ReminderMinutesBeforeStart = xmlReader.Value;
                            break;
                        case "remindernexttime":
                            DateTime rnt;
                            if (!DateTime.TryParse(xmlReader.Value, out rnt))
                                continue;
                            messageItem.ReminderNextTime = rnt;
                            messageItem.ReminderNextTimeSpecified = true;
                            break;
                        case "retentiondate":
                            DateTime rd;
                            if (!DateTime.TryParse(xmlReader.Value, out rd))
                                continue;
                            messageItem.RetentionDate = rd;
                            messageItem.RetentionDateSpecified = true;
                            break;

                        case "sensitivity":
                            SensitivityChoicesType sensitivity;
                            if (!Enum.TryParse<SensitivityChoicesType>(xmlReader.Value, out sensitivity))
                                continue;
                            messageItem.Sensitivity = sensitivity;
                            messageItem.SensitivitySpecified = true;
                            break;
                        case "size":
                            int size;
                            if (!int.TryParse(xmlReader.Value, out size))
                                continue;
                            messageItem.Size = size;
                            messageItem.SizeSpecified = true;
                            break;
                        case "storeentryid":
                            messageItem.StoreEntryId = Convert.FromBase64String(xmlReader.Value);
                            break;
                        case "subject":
                            messageItem.Subject = xmlReader.Value;
                            break;
                        case "webclienteditformquerystring":
                            messageItem.WebClientEditFormQueryString = xmlReader.Value;
                            break;
                        case "webclientreadformquerystring":
                            messageItem.WebClientReadFormQueryString = xmlReader.Value;
                            break;
                    }
                }
            }
            // Because the array is built from the list, a message with no extended properties gets
            // an empty array, not null.
            messageItem.ExtendedProperty = extendedProps.ToArray();
            return true;
        }

        /// <summary>
        /// Reads an effectiverights element whose children each hold a boolean. The item and
        /// message parsers skip the self-closing form before calling, because this loop needs an
        /// end tag to stop at. Only ViewPrivateItems gets a Specified flag, so for the other rights
        /// a missing or unreadable value looks the same as false. It always returns true.
        /// </summary>
        protected bool TryParse(out EffectiveRightsType effectiveRights)
        {
            effectiveRights = new EffectiveRightsType();
            // Holds the latest child element name so the following Text node knows which right it
            // sets.
            string localName = "";

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "effectiverights"))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    localName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (localName.ToLowerInvariant())
                    {
                        case "createassociated":
                            bool ca;
                            if (!bool.TryParse(xmlReader.Value, out ca))
                                continue;
                            effectiveRights.CreateAssociated = ca;
                         break;
                        case "createcontents":
                          bool cc;
                          if (!bool.TryParse(xmlReader.Value, out cc))
                            continue;
                          effectiveRights.CreateContents = cc;           
                        break;
                        case "createhierarchy":
                          bool ch;
                          if (!bool.TryParse(xmlReader.Value, out ch))
                            continue;
                          effectiveRights.CreateHierarchy = ch;          
                        break;
                        case "delete":
                          bool d;
                          if (!bool.TryParse(xmlReader.Value, out d))
                            continue;
                          effectiveRights.Delete = d;
                        break;
                        case "modify":
                          bool m;
                          if (!bool.TryParse(xmlReader.Value, out m))
                            continue;
                          effectiveRights.Modify = m;
                        break;
                        case "read":
                          bool r;
                          if (!bool.TryParse(xmlReader.Value, out r))
                            continue;
                          effectiveRights.Read = r;
                        break;
                        case "viewprivateitems":
                            bool vi;
                            // The test is written the other way round from the cases above, but
                            // the effect is the same: bad text leaves ViewPrivateItems and its
                            // Specified flag untouched.
                            if (bool.TryParse(xmlReader.Value, out vi))
                            {
                                effectiveRights.ViewPrivateItems = vi;
                                effectiveRights.ViewPrivateItemsSpecified = true;
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a flag element's dates and status with the same name-then-text routing. The three
        /// dates get Specified flags. FlagStatus has none, so an unreadable status stays at the
        /// enum's default value. It always returns true.
        /// </summary>
        protected bool TryParse(out FlagType flag)
        {
            flag = new FlagType();
            string localName = "";

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "flag"))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    localName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    // Lowercased once so the case labels below can be plain lowercase names.
                    string stringValLower = localName.ToLowerInvariant();
                    switch (stringValLower)
                    {
                        case "completedate":
                            DateTime cd;
                            if (!DateTime.TryParse(xmlReader.Value, out cd))  continue;
                            flag.CompleteDate = cd;
                            flag.CompleteDateSpecified = true;
                            break;
                        case "duedate":
                            DateTime dd;
                            if (!DateTime.TryParse(xmlReader.Value, out dd))  continue;
                                flag.DueDate = dd;
                                flag.DueDateSpecified = true;
                            break;
                        case "flagstatus":
                            FlagStatusType dm;
                            // The generic type is inferred from dm, so this is
                            // Enum.TryParse<FlagStatusType> with exact-case name matching.
                            if (!Enum.TryParse(xmlReader.Value, out dm))  continue;
                          flag.FlagStatus = dm;
                          break;
                        case "startdate":
                            DateTime sd;
                            if (!DateTime.TryParse(xmlReader.Value, out sd))  continue;
                                flag.StartDate = sd;
                                flag.StartDateSpecified = true;
                            break;

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects every mailbox child of the element named rootElementName into an array.
        /// Mailboxes that fail to parse are dropped, and any other child is ignored. The result is
        /// an empty array, not null, when no mailbox parses, and the method always returns true.
        /// </summary>
        protected bool TryParse(out EmailAddressType[] emailAddresses, string rootElementName)
        {
            emailAddresses = new EmailAddressType[] { };
            List<EmailAddressType> emailAddressesList = new List<EmailAddressType>();

            while (xmlReader.Read())
            {
                // rootElementName decides which end tag stops the scan, so the caller must pass
                // the list's own element name.
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Only element nodes are examined. Text lying directly inside the list element
                    // is passed over.
                    string localName = GetNodeName(xmlReader.Name).ToLower();
                    EmailAddressType emailAddress;
                    switch (localName)
                    {
                        case "mailbox":
                            if (TryParse(out emailAddress)) emailAddressesList.Add(emailAddress);
                            break;
                    }

                }
            }

            emailAddresses = emailAddressesList.ToArray();
            return true;
        }

        /// <summary>
        /// Reads a mimecontent element: first the characterset attribute, then its text into Value.
        /// It must be entered with the reader on the start tag, because attributes can only be
        /// reached from there. It always returns true.
        /// </summary>
        protected bool TryParse(out MimeContentType mimeContent)
        {
            mimeContent = new MimeContentType();

            for (int x = 0; x < xmlReader.AttributeCount; x++)
            {
                // MoveToAttribute leaves the reader on that attribute. The Read call below then
                // moves on to the element's content, so no move back to the element is needed.
                xmlReader.MoveToAttribute(x);
                // Attribute names are compared lowercased, so CharacterSet and characterset both
                // match.
                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "characterset":
                        mimeContent.CharacterSet = xmlReader.Value;
                        break;
                }
            }


            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "mimecontent"))
                    break;

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    // If the content arrives as several Text nodes, each one overwrites Value, so
                    // only the last is kept.
                    mimeContent.Value = xmlReader.Value;
                }
            }
            return true;
        }
	}
}
