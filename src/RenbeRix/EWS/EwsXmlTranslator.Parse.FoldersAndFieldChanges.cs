/*
 * Reads folder definitions, folder ids, folder-change lists and item field updates out of an XML
 * stream with the forward-only xmlReader, and builds the matching EWS types from them. Most
 * TryParse overloads read forward until the end tag of their own element, which EqualsNodeName
 * matches. Each child element is dispatched by the name GetNodeName returns, lowercased, to the
 * overload for that child type. The reader's position is the only state they share: each nested
 * call consumes its element before control returns to the caller's loop. A false result from a
 * required child is passed straight up the chain, while some optional children that fail are
 * simply dropped. GetUnindexedField separately turns a FieldURI string into an unindexed path, or
 * null when the name is unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using EWS;

namespace RenbeRix.EWS
{
    public partial class EwsXmlTranslator
    {
        /// <summary>
        /// Matching ignores case because the name is lowercased with the invariant culture first,
        /// so "Item:Subject" becomes "item:subject" and maps to itemSubject. Each recognised name
        /// sets exactly one FieldURI; a null name throws at ToLowerInvariant rather than returning
        /// null.
        /// </summary>
        private PathToUnindexedFieldType GetUnindexedField(string name)
        {
            // The result is created up front but handed back only from the bottom of the method,
            // after a case has set FieldURI.
            var result = new PathToUnindexedFieldType();
            switch (name.ToLowerInvariant())
            {
                // Cases are grouped by prefix (calendar, contacts, folder, item, message, task),
                // and the prefix is part of the text that must match: "subject" without "item:"
                // falls through to default.
                case "calendar:appointmentsequencenumber":
                    result.FieldURI = UnindexedFieldURIType.calendarAppointmentSequenceNumber;
                    break;
                case "calendar:appointmentstate":
                    result.FieldURI = UnindexedFieldURIType.calendarAppointmentState;
                    break;
                case "calendar:calendaritemtype":
                    result.FieldURI = UnindexedFieldURIType.calendarCalendarItemType;
                    break;
                case "calendar:datetimestamp":
                    result.FieldURI = UnindexedFieldURIType.calendarDateTimeStamp;
                    break;
                case "calendar:deletedoccurrences":
                    result.FieldURI = UnindexedFieldURIType.calendarDeletedOccurrences;
                    break;
                case "calendar:end":
                    result.FieldURI = UnindexedFieldURIType.calendarEnd;
                    break;
                case "calendar:endtimezone":
                    result.FieldURI = UnindexedFieldURIType.calendarEndTimeZone;
                    break;
                case "calendar:isalldayevent":
                    result.FieldURI = UnindexedFieldURIType.calendarIsAllDayEvent;
                    break;
                case "calendar:ismeeting":
                    result.FieldURI = UnindexedFieldURIType.calendarIsMeeting;
                    break;
                case "calendar:iscancelled":
                    result.FieldURI = UnindexedFieldURIType.calendarIsCancelled;
                    break;
                case "calendar:isonlinemeeting":
                    result.FieldURI = UnindexedFieldURIType.calendarIsOnlineMeeting;
                    break;
                case "calendar:isorganizer":
                    result.FieldURI = UnindexedFieldURIType.calendarIsOrganizer;
                    break;
                case "calendar:isrecurring":
                    result.FieldURI = UnindexedFieldURIType.calendarIsRecurring;
                    break;
                case "calendar:isresponserequested":
                    result.FieldURI = UnindexedFieldURIType.calendarIsResponseRequested;
                    break;
                case "calendar:legacyfreebusystatus":
                    result.FieldURI = UnindexedFieldURIType.calendarLegacyFreeBusyStatus;
                    break;
                case "calendar:location":
                    result.FieldURI = UnindexedFieldURIType.calendarLocation;
                    break;
                case "calendar:meetingrequestwassent":
                    result.FieldURI = UnindexedFieldURIType.calendarMeetingRequestWasSent;
                    break;
                case "calendar:modifiedoccurrences":
                    result.FieldURI = UnindexedFieldURIType.calendarModifiedOccurrences;
                    break;
                case "calendar:myresponsetype":
                    result.FieldURI = UnindexedFieldURIType.calendarMyResponseType;
                    break;
                case "calendar:optionalattendees":
                    result.FieldURI = UnindexedFieldURIType.calendarOptionalAttendees;
                    break;
                case "calendar:organizer":
                    result.FieldURI = UnindexedFieldURIType.calendarOrganizer;
                    break;
                case "calendar:recurrence":
                    result.FieldURI = UnindexedFieldURIType.calendarRecurrence;
                    break;
                case "calendar:recurrenceid":
                    result.FieldURI = UnindexedFieldURIType.calendarRecurrenceId;
                    break;
                case "calendar:requiredattendees":
                    result.FieldURI = UnindexedFieldURIType.calendarRequiredAttendees;
                    break;
                case "calendar:resources":
                    result.FieldURI = UnindexedFieldURIType.calendarResources;
                    break;
                case "calendar:start":
                    result.FieldURI = UnindexedFieldURIType.calendarStart;
                    break;
                case "calendar:starttimezone":
                    result.FieldURI = UnindexedFieldURIType.calendarStartTimeZone;
                    break;
                case "calendar:uid":
                    result.FieldURI = UnindexedFieldURIType.calendarUID;
                    break;
                // The contacts group holds only the unindexed contact fields; names outside this
                // list, such as indexed ones, reach default.
                case "contacts:assistantname":
                    result.FieldURI = UnindexedFieldURIType.contactsAssistantName;
                    break;
                case "contacts:birthday":
                    result.FieldURI = UnindexedFieldURIType.contactsBirthday;
                    break;
                case "contacts:businesshomepage":
                    result.FieldURI = UnindexedFieldURIType.contactsBusinessHomePage;
                    break;
                case "contacts:companies":
                    result.FieldURI = UnindexedFieldURIType.contactsCompanies;
                    break;
                case "contacts:companyname":
                    result.FieldURI = UnindexedFieldURIType.contactsCompanyName;
                    break;
                case "contacts:completename":
                    result.FieldURI = UnindexedFieldURIType.contactsCompleteName;
                    break;
                case "contacts:department":
                    result.FieldURI = UnindexedFieldURIType.contactsDepartment;
                    break;
                case "contacts:displayname":
                    result.FieldURI = UnindexedFieldURIType.contactsDisplayName;
                    break;
                case "contacts:fileas":
                    result.FieldURI = UnindexedFieldURIType.contactsFileAs;
                    break;
                case "contacts:fileasmapping":
                    result.FieldURI = UnindexedFieldURIType.contactsFileAsMapping;
                    break;
                case "contacts:givenname":
                    result.FieldURI = UnindexedFieldURIType.contactsGivenName;
                    break;
                case "contacts:children":
                    result.FieldURI = UnindexedFieldURIType.contactsChildren;
                    break;
                case "contacts:initials":
                    result.FieldURI = UnindexedFieldURIType.contactsInitials;
                    break;
                case "contacts:jobtitle":
                    result.FieldURI = UnindexedFieldURIType.contactsJobTitle;
                    break;
                case "contacts:manager":
                    result.FieldURI = UnindexedFieldURIType.contactsManager;
                    break;
                case "contacts:middlename":
                    result.FieldURI = UnindexedFieldURIType.contactsMiddleName;
                    break;
                case "contacts:mileage":
                    result.FieldURI = UnindexedFieldURIType.contactsMileage;
                    break;
                case "contacts:nickname":
                    result.FieldURI = UnindexedFieldURIType.contactsNickname;
                    break;
                case "contacts:officelocation":
                    result.FieldURI = UnindexedFieldURIType.contactsOfficeLocation;
                    break;
                case "contacts:profession":
                    result.FieldURI = UnindexedFieldURIType.contactsProfession;
                    break;
                case "contacts:spousename":
                    result.FieldURI = UnindexedFieldURIType.contactsSpouseName;
                    break;
                case "contacts:surname":
                    result.FieldURI = UnindexedFieldURIType.contactsSurname;
                    break;
                case "contacts:weddinganniversary":
                    result.FieldURI = UnindexedFieldURIType.contactsWeddingAnniversary;
                    break;
                // The folder group maps folder property names; "folder:displayname" and
                // "contacts:displayname" are different strings and give different URIs.
                case "folder:archivetag":
                    result.FieldURI = UnindexedFieldURIType.folderArchiveTag;
                    break;
                case "folder:childfoldercount":
                    result.FieldURI = UnindexedFieldURIType.folderChildFolderCount;
                    break;
                case "folder:displayname":
                    result.FieldURI = UnindexedFieldURIType.folderDisplayName;
                    break;
                case "folder:distinguishedfolderid":
                    result.FieldURI = UnindexedFieldURIType.folderDistinguishedFolderId;
                    break;
                case "folder:effectiverights":
                    result.FieldURI = UnindexedFieldURIType.folderEffectiveRights;
                    break;
                case "folder:folderclass":
                    result.FieldURI = UnindexedFieldURIType.folderFolderClass;
                    break;
                case "folder:folderid":
                    result.FieldURI = UnindexedFieldURIType.folderFolderId;
                    break;
                case "folder:managedfolderinformation":
                    result.FieldURI = UnindexedFieldURIType.folderManagedFolderInformation;
                    break;
                case "folder:parentfolderid":
                    result.FieldURI = UnindexedFieldURIType.folderParentFolderId;
                    break;
                case "folder:permissionset":
                    result.FieldURI = UnindexedFieldURIType.folderPermissionSet;
                    break;
                case "folder:policytag":
                    result.FieldURI = UnindexedFieldURIType.folderPolicyTag;
                    break;
                case "folder:replicalist":
                    result.FieldURI = UnindexedFieldURIType.folderReplicaList;
                    break;
                case "folder:searchparameters":
                    result.FieldURI = UnindexedFieldURIType.folderSearchParameters;
                    break;
                case "folder:sharingeffectiverights":
                    result.FieldURI = UnindexedFieldURIType.folderSharingEffectiveRights;
                    break;
                case "folder:totalcount":
                    result.FieldURI = UnindexedFieldURIType.folderTotalCount;
                    break;
                case "folder:unreadcount":
                    result.FieldURI = UnindexedFieldURIType.folderUnreadCount;
                    break;
                // The item group covers properties shared by all item kinds.
                case "item:attachments":
                    result.FieldURI = UnindexedFieldURIType.itemAttachments;
                    break;
                case "item:body":
                    result.FieldURI = UnindexedFieldURIType.itemBody;
                    break;
                case "item:categories":
                    result.FieldURI = UnindexedFieldURIType.itemCategories;
                    break;
                case "item:datetimecreated":
                    result.FieldURI = UnindexedFieldURIType.itemDateTimeCreated;
                    break;
                case "item:datetimereceived":
                    result.FieldURI = UnindexedFieldURIType.itemDateTimeReceived;
                    break;
                case "item:datetimesent":
                    result.FieldURI = UnindexedFieldURIType.itemDateTimeSent;
                    break;
                case "item:effectiverights":
                    result.FieldURI = UnindexedFieldURIType.itemEffectiveRights;
                    break;
                case "item:hasattachments":
                    result.FieldURI = UnindexedFieldURIType.itemHasAttachments;
                    break;
                case "item:importance":
                    result.FieldURI = UnindexedFieldURIType.itemImportance;
                    break;
                case "item:inreplyto":
                    result.FieldURI = UnindexedFieldURIType.itemInReplyTo;
                    break;
                case "item:isdraft":
                    result.FieldURI = UnindexedFieldURIType.itemIsDraft;
                    break;
                case "item:itemclass":
                    result.FieldURI = UnindexedFieldURIType.itemItemClass;
                    break;
                case "item:lastmodifiedtime":
                    result.FieldURI = UnindexedFieldURIType.itemLastModifiedTime;
                    break;
                case "item:mimecontent":
                    result.FieldURI = UnindexedFieldURIType.itemMimeContent;
                    break;
                // The accepted text is "item:mimecontentutf8".
                // Only the exact lowercased spelling in each case matches.
                case "item:mimecontentutf8":
                    result.FieldURI = UnindexedFieldURIType.itemMimeContentUTF8;
                    break;
                case "item:parentfolderid":
                    result.FieldURI = UnindexedFieldURIType.itemParentFolderId;
                    break;
                case "item:reminderdueby":
                    result.FieldURI = UnindexedFieldURIType.itemReminderDueBy;
                    break;
                case "item:reminderisset":
                    result.FieldURI = UnindexedFieldURIType.itemReminderIsSet;
                    break;
                case "item:reminderminutesbeforestart":
                    result.FieldURI = UnindexedFieldURIType.itemReminderMinutesBeforeStart;
                    break;
                case "item:sensitivity":
                    result.FieldURI = UnindexedFieldURIType.itemSensitivity;
                    break;
                case "item:size":
                    result.FieldURI = UnindexedFieldURIType.itemSize;
                    break;
                case "item:subject":
                    result.FieldURI = UnindexedFieldURIType.itemSubject;
                    break;
                // The message group.
                case "message:isread":
                    result.FieldURI = UnindexedFieldURIType.messageIsRead;
                    break;
                case "message:from":
                    result.FieldURI = UnindexedFieldURIType.messageFrom;
                    break;
                case "message:sender":
                    result.FieldURI = UnindexedFieldURIType.messageSender;
                    break;
                case "message:internetmessageid":
                    result.FieldURI = UnindexedFieldURIType.messageInternetMessageId;
                    break;
                case "message:replyto":
                    result.FieldURI = UnindexedFieldURIType.messageReplyTo;
                    break;
                case "message:torecipients":
                    result.FieldURI = UnindexedFieldURIType.messageToRecipients;
                    break;
                case "message:ccrecipients":
                    result.FieldURI = UnindexedFieldURIType.messageCcRecipients;
                    break;
                case "message:bccrecipients":
                    result.FieldURI = UnindexedFieldURIType.messageBccRecipients;
                    break;
                case "message:references":
                    result.FieldURI = UnindexedFieldURIType.messageReferences;
                    break;
                case "message:conversationindex":
                    result.FieldURI = UnindexedFieldURIType.messageConversationIndex;
                    break;
                case "message:conversationtopic":
                    result.FieldURI = UnindexedFieldURIType.messageConversationTopic;
                    break;
                case "message:receivedby":
                    result.FieldURI = UnindexedFieldURIType.messageReceivedBy;
                    break;
                case "message:receivedrepresenting":
                    result.FieldURI = UnindexedFieldURIType.messageReceivedRepresenting;
                    break;
                case "message:isreadreceiptrequested":
                    result.FieldURI = UnindexedFieldURIType.messageIsReadReceiptRequested;
                    break;
                // The task group ends the list; any name not matched above returns null.
                case "task:completedate":
                    result.FieldURI = UnindexedFieldURIType.taskCompleteDate;
                    break;
                case "task:duedate":
                    result.FieldURI = UnindexedFieldURIType.taskDueDate;
                    break;
                case "task:isrecurring":
                    result.FieldURI = UnindexedFieldURIType.taskIsRecurring;
                    break;
                case "task:percentcomplete":
                    result.FieldURI = UnindexedFieldURIType.taskPercentComplete;
                    break;
                case "task:recurrence":
                    result.FieldURI = UnindexedFieldURIType.taskRecurrence;
                    break;
                case "task:startdate":
                    result.FieldURI = UnindexedFieldURIType.taskStartDate;
                    break;
                case "task:status":
                    result.FieldURI = UnindexedFieldURIType.taskStatus;
                    break;
                // Null is returned instead of the half-built result, because an unset enum
                // FieldURI would carry the enum's zero value and hide the unknown name.
                default:
                    return null;
            }

            return result;
        }
        
        /// <summary>
        /// Collects every folderchange under the current element and stops at the closing
        /// folderchanges tag. If the stream ends first, Read returns false and whatever was
        /// collected is still returned with true.
        /// </summary>
        protected bool TryParse(out FolderChangeType[] folderChanges)
        {
            // The out array is set to empty first, so on a false return the caller gets an empty
            // array rather than a partial list.
            folderChanges = new FolderChangeType[0];
            var changes = new List<FolderChangeType>();

            while (xmlReader.Read())
            {
                // The end-tag check comes before the element check; the loop must stop here so
                // that the caller resumes after folderchanges.
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "folderchanges"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    // Other elements are not skipped as a block: Read walks into them, so a
                    // folderchange nested inside an unrelated element is also collected.
                    if (nodeName == "folderchange")
                    {
                        FolderChangeType folderChange;
                        // One bad change fails the whole list; the changes gathered so far are
                        // discarded, since folderChanges keeps its empty array.
                        if (!TryParse(out folderChange))
                        {
                            return false;
                        }

                        changes.Add(folderChange);
                    }
                }
            }

            folderChanges = changes.ToArray();
            return true;
        }
        
        /// <summary>
        /// Builds one change from its target folder (a distinguished or a normal id, both stored in
        /// Item) and its list of updates. When both id kinds appear, the one read later overwrites
        /// Item.
        /// </summary>
        protected bool TryParse(out FolderChangeType folderChange)
        {
            folderChange = new FolderChangeType();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "folderchange"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        // Fails when the Id attribute does not parse as a
                        // DistinguishedFolderIdNameType, and that failure aborts this change.
                        case "distinguishedfolderid":
                            DistinguishedFolderIdType distinguishedFolderId;
                            if (!TryParse(out distinguishedFolderId))
                            {
                                return false;
                            }

                            folderChange.Item = distinguishedFolderId;
                            break;
                        case "folderid":
                            FolderIdType folderId;
                            if (!TryParse(out folderId))
                            {
                                return false;
                            }

                            folderChange.Item = folderId;
                            break;
                        case "updates":
                            FolderChangeDescriptionType[] updates;
                            // The "updates" root name makes the nested loop stop at the closing
                            // updates tag, so this loop then goes on toward the closing
                            // folderchange tag.
                            if (!TryParse(out updates, "updates"))
                            {
                                return false;
                            }
                            folderChange.Updates = updates;
                            break;

                    }
                }
            }

            return true;

        }
        
        /// <summary>
        /// Gathers the field updates found under rootElementName up to its end tag. Only
        /// setfolderfield children add entries, and the method returns true in every case.
        /// </summary>
        protected bool TryParse(out FolderChangeDescriptionType[] folderChanges, string rootElementName)
        {
            folderChanges = new FolderChangeDescriptionType[0];

            var updates = new List<FolderChangeDescriptionType>();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "appendtofolderfield":

                            break;
                        case "deletefolderfield":

                            break;
                        case "setfolderfield":
                            SetFolderFieldType sf;
                            // A setfolderfield that fails to parse is left out, and the rest of
                            // the list is kept, unlike the id lists in this file, which abort.
                            if (TryParse(out sf))
                            {
                                updates.Add(sf);
                            }

                            break;
                    }
                }
            }

            folderChanges = updates.ToArray();
            return true;
        }

        /// <summary>
        /// Splits one setfolderfield into the path being set, held in Item (an extended or an
        /// unindexed field URI), and the new value, held in Item1 (a FolderType, or a
        /// CalendarFolderType for a displayname element). If several of either kind appear, the
        /// last one read wins.
        /// </summary>
        protected bool TryParse(out SetFolderFieldType setFolderField)
        {
            setFolderField = new SetFolderFieldType();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "setfolderfield"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "extendedfielduri":
                            PathToExtendedFieldType extendedFieldUri;
                            // A failing path aborts the whole setfolderfield, and that false then
                            // reaches the updates loop, which drops the entry.
                            if (!TryParse(out extendedFieldUri))
                            {
                                return false;
                            }

                            setFolderField.Item = extendedFieldUri;
                            break;
                        case "fielduri":
                            PathToUnindexedFieldType fieldUri;
                            if (!TryParse(out fieldUri))
                            {
                                return false;
                            }

                            setFolderField.Item = fieldUri;
                            break;
                        case "folder":
                            FolderType folder;
                            // The folder overload reads up to its own closing folder tag, so the
                            // reader is back inside setfolderfield when this loop continues.
                            if (!TryParse(out folder))
                            {
                                return false;
                            }

                            setFolderField.Item1 = folder;
                            break;
                        // A bare displayname element is wrapped in a CalendarFolderType whose
                        // DisplayName is taken from the text that follows.
                        case "displayname":
                            CalendarFolderType calendarFolder;
                            if (!TryParse(out calendarFolder))
                            {
                                return false;
                            }

                            setFolderField.Item1 = calendarFolder;
                            break;
                    }
                }            
            }

            return true;
        }
        
        /// <summary>
        /// Takes text nodes as the display name until the closing calendarFolder tag. Each text
        /// that passes HasValue overwrites the last, so the last such text before that tag is kept.
        /// Elements are not inspected and always return true.
        /// </summary>
        protected bool TryParse(out CalendarFolderType calendarFolder)
        {
            calendarFolder = new CalendarFolderType();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "calendarFolder"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    if (xmlReader.Value.HasValue())
                    {
                        calendarFolder.DisplayName = xmlReader.Value;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects each folder element up to the closing folders tag. A folder that fails to parse
        /// is skipped rather than failing the list, so the result always returns true.
        /// </summary>
        protected bool TryParse(out FolderType[] folders)
        {
            folders = new FolderType[0];

            var f = new List<FolderType>();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "folders"))
                {
                   break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    if (nodeName == "folder")
                    {
                        FolderType folder;
                        if (TryParse(out folder))
                        {
                            f.Add(folder);
                        }
                    }
                }
            }

            folders = f.ToArray();
            return true;
        }
        
        /// <summary>
        /// Builds one folder from its child elements and their text. Scalar values arrive as an
        /// Element node followed by a Text node, so the element's name is remembered in
        /// thisNodeName and the next text is read by that name. For example, in
        /// &lt;TotalCount&gt;5&lt;/TotalCount&gt; the element sets thisNodeName to "TotalCount",
        /// then the text "5" parses to TotalCount = 5 with TotalCountSpecified = true.
        /// </summary>
        protected bool TryParse(out FolderType folder)
        {
            folder = new FolderType();

            // Extended properties are gathered here and stored on the folder once at the end.
            var l = new List<ExtendedPropertyType>();

            // Starts empty, so text that appears before any child element matches no case and is
            // ignored.
            var thisNodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "folder"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    // The original casing is kept in thisNodeName and lowered only where it is
                    // compared.
                    thisNodeName = GetNodeName(xmlReader.Name);
                    var nodeName = thisNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        // Rights, extended properties and replicas that fail to parse are dropped
                        // silently; a failing folderid or parentfolderid aborts the whole folder
                        // instead.
                        case "effectiverights":
                            EffectiveRightsType effectiveRights;
                            if (TryParse(out effectiveRights))
                            {
                                folder.EffectiveRights = effectiveRights;
                            }
                            break;
                        case "extendedproperty":
                            ExtendedPropertyType extendedProperty;
                            if (TryParse(out extendedProperty))
                            {
                                l.Add(extendedProperty);
                            }

                            break;
                        case "folderid":
                            FolderIdType foid;
                            // Uses the default "folderid" root, so the nested loop stops at the
                            // closing folderid tag.
                            if (!TryParse(out foid))
                            {
                                return false;
                            }

                            folder.FolderId = foid;

                            break;
                        case "parentfolderid":
                            FolderIdType pfoid;
                            // Also uses the "folderid" root, so a non-empty ParentFolderId element
                            // is read until a closing folderid tag.
                            if (!TryParse(out pfoid))
                            {
                                return false;
                            }

                            folder.ParentFolderId = pfoid;

                            break;
                        case "replicalist":
                            string[] replicas;
                            // The "replicalist" root makes the string-array reader stop at the
                            // closing replicalist tag.
                            if (TryParse(out replicas, "replicalist"))
                            {
                                folder.ReplicaList = replicas;
                            }
                            break;
                    }
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    // thisNodeName still holds the last element seen, so text inside any element
                    // takes its meaning from that element's name.
                    var nodeName = thisNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "childfoldercount":
                            int count;
                            // Text that is not an int, such as "abc" or "", leaves
                            // ChildFolderCount unset, and its Specified flag stays false.
                            if (int.TryParse(xmlReader.Value, out count))
                            {
                                folder.ChildFolderCount = count;
                                folder.ChildFolderCountSpecified = true;
                            }

                            break;
                        case "displayname":
                            // Taken as it stands, including empty or whitespace text, and each
                            // text node for this name overwrites the one before it.
                            folder.DisplayName = xmlReader.Value;
                            break;
                        case "distinguishedfolderid":
                            DistinguishedFolderIdNameType nameType;
                            // This Enum.TryParse overload is case-sensitive and also accepts
                            // numeric strings, so "7" parses even when no member has that value.
                            if (Enum.TryParse(xmlReader.Value, out nameType))
                            {
                                folder.DistinguishedFolderId = nameType;
                                folder.DistinguishedFolderIdSpecified = true;
                            }
                            break;
                        case "folderclass":
                            folder.FolderClass = xmlReader.Value;
                            break;
                        case "totalcount":
                            int total;
                            if (int.TryParse(xmlReader.Value, out total))
                            {
                                folder.TotalCount = total;
                                folder.TotalCountSpecified = true;
                            }
                            break;
                        case "unreadcount":
                            int unreadCount;
                            if (int.TryParse(xmlReader.Value, out unreadCount))
                            {
                                folder.UnreadCount = unreadCount;
                                folder.UnreadCountSpecified = true;
                            }
                            break;
                    }
                }
            }

            // Always assigned, so a folder with no extended properties gets an empty array rather
            // than null.
            folder.ExtendedProperty = l.ToArray();

            return true;
        }

        /// <summary>
        /// Reads a folder shape: the base shape comes from the text of a baseshape element, and
        /// additional properties come from their own child list. It stops at the closing
        /// foldershape tag.
        /// </summary>
        protected bool TryParse(out FolderResponseShapeType folderShape)
        {
            folderShape = new FolderResponseShapeType();

            var thisNodeName = "";

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "foldershape"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    thisNodeName = GetNodeName(xmlReader.Name);
                    var nodeName = thisNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "additionalproperties":
                            BasePathToElementType[] additionalProperties;
                            // A failure in the additional property paths aborts the whole shape.
                            if (!TryParse(out additionalProperties))
                            {
                                return false;
                            }

                            folderShape.AdditionalProperties = additionalProperties;
                            break;
                    }
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    var nodeName = thisNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "baseshape":
                            DefaultShapeNamesType shapeNamesType;
                            // The match is case-sensitive; text that does not parse leaves
                            // BaseShape at its default value without failing.
                            if (Enum.TryParse(xmlReader.Value, out shapeNamesType))
                            {
                                folderShape.BaseShape = shapeNamesType;
                            }
                            break;
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Reads the target of a move or copy as either a normal or a distinguished folder id,
        /// stored in Item, and stops at the closing rootElementName tag.
        /// </summary>
        protected bool TryParse(out TargetFolderIdType targetFolderId, string rootElementName)
        {
            // The flag is read before anything else moves the reader, because IsEmptyElement
            // describes only the node the reader is on.
            var isEmpty = xmlReader.IsEmptyElement;
            targetFolderId = new TargetFolderIdType();

            // A self-closing element has no end tag to look for, so reading on would consume the
            // siblings that follow; it returns an empty target, with Item left null.
            if (isEmpty)
            {
                return true;
            }

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "folderid":
                            FolderIdType folderId;
                            // Passes the root name explicitly, so the id reader stops at the
                            // closing folderid tag.
                            if (!TryParse(out folderId, "folderid"))
                            {
                                return false;
                            }
                            targetFolderId.Item = folderId;
                            break;
                        case "distinguishedfolderid":
                            DistinguishedFolderIdType distFolderIdType;
                            if (!TryParse(out distFolderIdType))
                            {
                                return false;
                            }
                            targetFolderId.Item = distFolderIdType;
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Uses "folderids" as the closing tag name for the list.
        /// </summary>
        protected bool TryParse(out BaseFolderIdType[] folderIds)
        {
            return TryParse(out folderIds, "folderids");
        }
        
        /// <summary>
        /// Collects normal and distinguished ids in document order into one list. Any id that fails
        /// aborts the whole list, and the out array stays empty.
        /// </summary>
        protected bool TryParse(out BaseFolderIdType[] folderIds, string rootElementName)
        {
            folderIds = new BaseFolderIdType[0];
            var baseFolderIds = new List<BaseFolderIdType>();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "distinguishedfolderid":
                            DistinguishedFolderIdType distFolderIdType;
                            if (!TryParse(out distFolderIdType))
                            {
                                return false;
                            }

                            baseFolderIds.Add(distFolderIdType);
                            
                            break;
                        case "folderid":
                            FolderIdType folderId;
                            if (!TryParse(out folderId))
                            {
                                return false;
                            }

                            baseFolderIds.Add(folderId);

                            break;
                    }
                }
            }

            folderIds = baseFolderIds.ToArray();
            return true;
        }
        
        /// <summary>
        /// Uses "folderid" as the closing tag name.
        /// </summary>
        protected bool TryParse(out FolderIdType folderId)
        {
            return TryParse(out folderId, "folderid");
        }
        
        /// <summary>
        /// Takes Id and ChangeKey from the attributes, with names lowercased so "Id" and "id" both
        /// match, then moves the reader past the element. Other attributes are ignored, and it
        /// always returns true.
        /// </summary>
        protected bool TryParse(out FolderIdType folderId, string rootElementName)
        {
            // Captured before MoveToAttribute, because once the reader sits on an attribute node
            // IsEmptyElement is false, and a self-closing id would no longer be seen as one.
            var isEmpty = xmlReader.IsEmptyElement;
            folderId = new FolderIdType();

            for (var i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                var attrName = xmlReader.Name.ToLowerInvariant();
                switch (attrName)
                {
                    case "id":
                        folderId.Id = xmlReader.Value;
                        break;
                    case "changekey":
                        folderId.ChangeKey = xmlReader.Value;
                        break;
                }
            }

            // A self-closing id has no end tag; returning here keeps the reader from running on
            // into the elements that follow.
            if (isEmpty)
            {
                return true;
            }


            var thisNodeName = "";
            // Otherwise it reads through any child content up to the closing tag, so the caller's
            // loop picks up after this element.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    thisNodeName = GetNodeName(xmlReader.Name);
                }
            }

            return true;
        }

        /// <summary>
        /// Reads a distinguished folder id from the Id and ChangeKey attributes and then moves past
        /// the element, just as the folder id reader does. It is the only id reader here that can
        /// fail.
        /// </summary>
        protected bool TryParse(out DistinguishedFolderIdType distFolderIdType)
        {
            // Captured before the attribute loop moves the reader off the element node.
            var isEmpty = xmlReader.IsEmptyElement;
            distFolderIdType = new DistinguishedFolderIdType();

            for (var i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                var attrName = xmlReader.Name.ToLowerInvariant();
                switch (attrName)
                {
                    case "id":
                        DistinguishedFolderIdNameType idValue;
                        // The case-sensitive enum parse fails for any text that is neither a
                        // member name with the exact casing nor a number. This returns false, and
                        // callers pass it on.
                        if (!Enum.TryParse(xmlReader.Value, out idValue))
                        {
                            return false;
                        }

                        distFolderIdType.Id = idValue;
                        break;
                    case "changekey":
                        distFolderIdType.ChangeKey = xmlReader.Value;
                        break;
                }
            }

            // Self-closing ids end here so that the following siblings are not consumed.
            if (isEmpty)
            {
                return true;
            }

            var thisNodeName = "";
            while (xmlReader.Read())
            {
                // The closing tag name is fixed, so this reader stops only at a closing
                // distinguishedfolderid tag.
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "distinguishedfolderid"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    thisNodeName = GetNodeName(xmlReader.Name);
                }
            }

            return true;
        }

        /// <summary>
        /// Reads one setitemfield: the field path goes into Item (an extended, unindexed or indexed
        /// URI), and the new value goes into Item1 as a message, contact, task, calendar item or
        /// plain item, chosen by the element name. If several of either kind appear, the last one
        /// read wins, and any failing child aborts the whole update.
        /// </summary>
        protected bool TryParse(out SetItemFieldType setItem)
        {
            setItem = new SetItemFieldType();

            // These locals serve as out targets for the path readers below, and each one is
            // assigned to Item straight after a successful parse.
            PathToUnindexedFieldType fieldUri = null;
            PathToIndexedFieldType indexedFieldUri = null;
            PathToExtendedFieldType extendedFieldUri = null;

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "setitemfield"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();

                    switch (nodeName)
                    {
                        case "extendedfielduri":
                            if (!TryParse(out extendedFieldUri))
                            {
                                return false;
                            }

                            setItem.Item = extendedFieldUri;
                            break;
                        case "fielduri":
                            if (!TryParse(out fieldUri))
                            {
                                return false;
                            }

                            setItem.Item = fieldUri;
                            break;
                        case "indexedfielduri":
                            if (!TryParse(out indexedFieldUri))
                            {
                                return false;
                            }
                            setItem.Item = indexedFieldUri;
                            break;
                        case "message":
                            MessageType msg;
                            // The typed item readers consume the value element, so the reader is
                            // back inside setitemfield when this loop continues.
                            if (!TryParse(out msg))
                            {
                                return false;
                            }
                            setItem.Item1 = msg;
                            break;
                        case "contact":
                            ContactItemType contact;
                            if (!TryParse(out contact))
                            {
                                return false;
                            }

                            setItem.Item1 = contact;
                            break;
                        case "task":
                            TaskType task;
                            if (!TryParse(out task))
                            {
                                return false;
                            }

                            setItem.Item1 = task;
                            break;
                        case "calendaritem":
                            CalendarItemType calendarItem;
                            if (!TryParse(out calendarItem))
                            {
                                return false;
                            }

                            setItem.Item1 = calendarItem;

                            break;
                        case "item":
                            ItemType item;
                            if (!TryParse(out item))
                            {
                                return false;
                            }

                            setItem.Item1 = item;
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads only the path of the field to delete, since a delete carries no new value. A later
        /// path element overwrites an earlier one in Item, and a failing path returns false.
        /// </summary>
        protected bool TryParse(out DeleteItemFieldType deleteItem)
        {
            deleteItem = new DeleteItemFieldType();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "deleteitemfield"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "extendedfielduri":
                            PathToExtendedFieldType extendedFieldUri;
                            if (!TryParse(out extendedFieldUri))
                            {
                                return false;
                            }

                            deleteItem.Item = extendedFieldUri;
                            break;
                        case "fielduri":
                            PathToUnindexedFieldType fieldUri;
                            if (!TryParse(out fieldUri))
                            {
                                return false;
                            }

                            deleteItem.Item = fieldUri;

                            break;
                        case "indexedfielduri":
                            PathToIndexedFieldType indexedFieldUri;
                            if (!TryParse(out indexedFieldUri))
                            {
                                return false;
                            }

                            deleteItem.Item = indexedFieldUri;

                            break;
                    }
                }

            }

            return true;

        }

        /// <summary>
        /// Moves the reader to the closing appendtoitemfield tag so that the caller resumes after
        /// it, and returns a new AppendToItemFieldType.
        /// </summary>
        protected bool TryParse(out AppendToItemFieldType appendItem)
        {
            appendItem = new AppendToItemFieldType();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "appendtoitemfield"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    GetNodeName(xmlReader.Name).ToLowerInvariant();
                }

            }

            return true;
        }
    }
}
