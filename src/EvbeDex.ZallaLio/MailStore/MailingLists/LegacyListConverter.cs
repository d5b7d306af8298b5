/*
 * Converts an on-disk mailing list layout into repository records: each subdirectory of a domain's
 * "Lists" folder that holds a list.xml becomes one saved MailingList. DoLegacyConversion walks the
 * directories and calls ImportListSettingsXml first, because the list id returned by that save is
 * needed by every later import. It then dispatches that directory's text files to the message and
 * subscriber importers by file name, and adds a fixed set of default system messages for the list.
 * Every repository is built from the domainPath given to the constructor, while the directory to
 * scan is passed to DoLegacyConversion separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ZallaLio.Config.MailingLists;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore.MailingLists.Data;

namespace EvbeDex.ZallaLio.MailStore.MailingLists
{
    public class LegacyListConverter
    {
        /// <summary>
        /// Storage path handed to every repository this class creates. It is never used to locate
        /// the legacy files, which come from the argument of DoLegacyConversion.
        /// </summary>
        private readonly string domainPath;

        public LegacyListConverter(string domainPath)
        {
            this.domainPath = domainPath;
        }

        /// <summary>
        /// Returns null when rootDomainDirectoryName has no "Lists" subfolder, and a possibly empty
        /// list otherwise. A directory is imported only when list.xml is found, compared
        /// case-insensitively, so "LIST.XML" also qualifies. Any exception inside one directory is
        /// swallowed and the loop moves on to the next directory. A list already added to the
        /// result stays there even if its text files or default messages then fail to import.
        /// </summary>
        public List<MailingList> DoLegacyConversion(string rootDomainDirectoryName)
        {
            var lists = new List<MailingList>();

            var mailingListDirectory = new DirectoryInfo(Path.Combine(rootDomainDirectoryName, "Lists"));
            if (!mailingListDirectory.Exists)
                return null;

            foreach (var listDirectory in mailingListDirectory.GetDirectories())
            {
                try
                {
                    var files = listDirectory.GetFiles();
                    // The file array is read once and reused below, so the settings file and the
                    // content files come from the same snapshot of the directory.
                    var xmlListInfo = files.FirstOrDefault(f => f.Name.ToLowerInvariant() == "list.xml");
                    if (xmlListInfo == null)
                        continue;

                    // Parsing and saving the settings must come first, because every later import
                    // keys its rows on importedList.ID. If this call throws, for example on a bad
                    // enum name, nothing for this directory is saved and the catch below skips it.
                    var importedList = ImportListSettingsXml(xmlListInfo.FullName);
                    if (importedList == null)
                        continue;

                    lists.Add(importedList);

                    // Same file array as above; list.xml and any unrecognised names match no case
                    // and are ignored. Names are lowercased, so "Footer.TXT" maps to "footer".
                    foreach (var file in files)
                    {
                        switch (file.Name.ToLowerInvariant())
                        {
                            case "footer.txt":
                                ImportMessageTextFile("footer", file.FullName, importedList.ID);
                                break;
                            case "header.txt":
                                ImportMessageTextFile("header", file.FullName, importedList.ID);
                                break;
                            case "helpresponse.txt":
                                // Only the help and subscribe responses get a subject. The "{0}"
                                // in the subject is stored as is, not formatted here.
                                ImportMessageTextFile("help", file.FullName, importedList.ID, "Help response for {0}");
                                break;
                            case "subscriberesponse.txt":
                                ImportMessageTextFile("subscribe", file.FullName, importedList.ID, "You have subscribed to {0}");
                                break;
                            case "subscribers.txt":
                                // Normal and digest subscriber files go through the same importer
                                // and differ only in the ListSubscriberType written on each
                                // mapping.
                                ImportSubscribersFile(file.FullName, importedList.ID, ListSubscriberType.Subscriber);
                                break;
                            case "digestsubscribers.txt":
                                ImportSubscribersFile(file.FullName, importedList.ID, ListSubscriberType.Digest);
                                break;
                            case "digestfooter.txt":
                                ImportMessageTextFile("digestfooter", file.FullName, importedList.ID);
                                break;
                            case "digestheader.txt":
                                ImportMessageTextFile("digestheader", file.FullName, importedList.ID);
                                break;
                            case "digestseparator.txt":
                                ImportMessageTextFile("digestseparator", file.FullName, importedList.ID);
                                break;
                        }
                    }

                    // Runs once per imported list, after the file imports, so each list gets its
                    // own copy of the default messages.
                    ImportMiscellaneousMessages(importedList.ID);
                }
                catch { }
            }

            return lists;
        }

        /// <summary>
        /// Convenience overload for messages with no default subject; it passes String.Empty as the
        /// subject.
        /// </summary>
        private void ImportMessageTextFile(string messageName, string sourceFile, int listId)
        {
            ImportMessageTextFile(messageName, sourceFile, listId, String.Empty);
        }

        /// <summary>
        /// Saves 14 fixed default messages for one list, each tagged with listId. The "{0}"
        /// placeholders in subjects and bodies are stored unformatted. Nothing here checks for
        /// existing messages with the same name, so calling it twice for a list saves each message
        /// twice.
        /// </summary>
        private void ImportMiscellaneousMessages(int listId)
        {
            // One repository instance serves all 14 saves below.
            SystemMessageRepository systemMessageRepository = new SystemMessageRepository(this.domainPath);

            var unsubscribeEmail = new SystemMessage
            {
                MailingListID = listId,
                Name = "unsubscribeemail",
                Value = "You have unsubscribed from {0}\r\n",
                Subject = "You have unsubscribed from {0}"
            };
            systemMessageRepository.Save(unsubscribeEmail);

            var disabledMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "disabledlistemail",
                Value = "The list has been disabled.\r\n",
                Subject = "Failed to post to the {0} list"
            };
            systemMessageRepository.Save(disabledMessage);

            var invalidPasswordMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "invalidlistpasswordemail",
                Value = "The password you provided to post to the {0} mailing list was incorrect.\r\n",
                Subject = "Failed to post to the {0} list"
            };
            systemMessageRepository.Save(invalidPasswordMessage);

            var tooLargeMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "maxmessagesizeexceededemail",
                Value = "The size of your message exceeded the maximum size allowed of {0} kilobytes.\r\n",
                Subject = "Failed to post to the {0} list"
            };
            systemMessageRepository.Save(tooLargeMessage);

            var whitelistMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "insufficientpostingpermissionemail",
                Value = "Sorry, you do not have permission to post to the {0} mailing list.\r\n",
                Subject = "You do not have permission to post to the {0} list"
            };
            systemMessageRepository.Save(whitelistMessage);

            // The body lists the commands and what each one does. It is plain text with CRLF line
            // breaks.
            var helpMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "helpmessage",
                Value = "Commands:\r\n\r\nAny references to \"listname\" should be replaced with the list you are trying to use.\r\n\r\nHelp\r\nHelp listname\r\nList\r\nList listname\r\nSubscribe listname\r\nUnsubscribe listname\r\nSet mode digest listname\r\nSet mode standard listname\r\n\r\nCommand descriptions:\r\n\r\nUsing the \"Help\" command without a list name will reply with this email.\r\n\r\nUsing the \"Help listname\" command will reply with help associated to that list name\r\n\r\nUsing the \"List\" command without a list name will show all lists available.\r\n\r\nUsing the \"List listname\" command will return all subscribers for that list. This could be disabled by the moderator.\r\n\r\nUsing the \"Subscribe listname\" command will subscribe you to the list. This could be disabled if it is a private list.\r\n\r\nUsing the \"Unsubscribe listname\" command will unsubscribe you from the list you provided.\r\n\r\nUsing the \"Set mode digest listname\" command will send all messages from lists within one file based on an interval by the moderator.\r\n\r\nUsing the \"Set mode standard listname\" command will send all messages individually and is the standard option.\r\n",
                Subject = "Commands for ZallaLio List Server"
            };
            systemMessageRepository.Save(helpMessage);

            // From this message on, Subject is set before Value and some bodies have no trailing
            // CRLF. The initializer order has no effect on what is saved.
            var privateMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "privatelist",
                Subject = "The list {0} is a private list",
                Value = "Sorry, the mailing list {0} does not allow subscriptions."
            };
            systemMessageRepository.Save(privateMessage);

            var subscriberListMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "listcommandresponse",
                Subject = "Subscribers to {0}",
                Value = "The following email addresses are subscribed to {0}:"
            };
            systemMessageRepository.Save(subscriberListMessage);

            var noListMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "nolistcommand",
                Subject = "The list {0} will not give out subscribers",
                Value = "Sorry, the mailing list {0} will not give out it's list of subscribers."
            };
            systemMessageRepository.Save(noListMessage);

            var listOfListsMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "listoflists",
                Subject = "Mailing lists for {0}",
                Value = "The following lists are available for {0}:\r\n\r\n"
            };
            systemMessageRepository.Save(listOfListsMessage);

            var digestFailMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "failedtosetdigestmode",
                Subject = "Failed to set digest mode for {0}",
                Value = "Digest mode is not enabled for {0}\r\n"
            };
            systemMessageRepository.Save(digestFailMessage);

            var digestSuccessMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "setdigestmode",
                Subject = "Digest mode has been set for {0}",
                Value = "Digest mode has been set for {0}"
            };
            systemMessageRepository.Save(digestSuccessMessage);

            var standardFailMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "failedtosetstandardmode",
                Subject = "Failed to set standard mode for {0}",
                Value = "You must first subscribe to the list before you can change your mode\r\n"
            };
            systemMessageRepository.Save(standardFailMessage);

            var standardSuccessMessage = new SystemMessage
            {
                MailingListID = listId,
                Name = "setstandardmode",
                Subject = "Standard mode has been set for {0}",
                Value = "Standard mode has been set for {0}"
            };
            systemMessageRepository.Save(standardSuccessMessage);
        }

        /// <summary>
        /// Reads the file line by line and makes one subscriber per line, with no trimming or
        /// filtering. A blank line therefore becomes a subscriber with an empty address.
        /// Subscribers are inserted in bulk first, and then each id returned by BulkInsert gets a
        /// mapping to listId. A three-line file thus gives three subscribers and three mappings,
        /// all with the given subscriberType.
        /// </summary>
        private void ImportSubscribersFile(string subscribersFile, int listId, ListSubscriberType subscriberType)
        {
            List<ListSubscriber> subscribers = new List<ListSubscriber>();
            using (var stream = new StreamReader(subscribersFile))
            {
                while (!stream.EndOfStream)
                {
                    string address = stream.ReadLine();
                    // Every imported subscriber starts with a zero bounce count and its own
                    // generated bounce address.
                    var subscriber = new ListSubscriber(this.domainPath)
                    {
                        EmailAddress = address,
                        BounceCount = 0,
                        BounceAddress = BounceAddressGenerator.Generate()
                    };
                    subscribers.Add(subscriber);
                }
            }

            var subscriberRepository = new SubscriberRepository(this.domainPath);
            // The mappings need the database ids, so the insert has to finish before the mappings
            // are built.
            List<int> newSubscriberIds = subscriberRepository.BulkInsert(subscribers);
            
            var mappings = new List<SubscriberListMapping>();
            foreach (var newSubscriberId in newSubscriberIds)
            {
                // Imported subscribers are marked as already opted in. SubscribedOn is read from
                // the clock per mapping, so the timestamps can differ slightly within one file.
                mappings.Add(new SubscriberListMapping
                {
                    ListID = listId,
                    SubscriberID = newSubscriberId,
                    SubscribedOn = DateTime.UtcNow,
                    SubscriberType = subscriberType,
                    OptedIn = true
                });
            }

            // Writes all mappings in one call after the loop. If this throws, the subscribers
            // above stay inserted without list mappings.
            subscriberRepository.MapSubscribersToLists(mappings);
        }

        /// <summary>
        /// Stores the whole file text as the message body under messageName for listId, with
        /// defaultSubject as the subject. It returns without saving when the file no longer exists
        /// at this point. It does not check for an existing message of the same name.
        /// </summary>
        private void ImportMessageTextFile(string messageName, string sourceFile, int listId, string defaultSubject)
        {
            if (!File.Exists(sourceFile))
            {
                return;
            }

            var message = new SystemMessage {
                Name = messageName,
                Subject = defaultSubject
            };
            // ReadToEnd keeps the file exactly as written, including line breaks, so header and
            // footer text is stored verbatim.
            var reader = new System.IO.StreamReader(sourceFile);
            string fileText = reader.ReadToEnd();
            reader.Close();
            message.Value = fileText;
            message.MailingListID = listId;

            var repo = new SystemMessageRepository(domainPath);
            repo.Save(message);
        }

        /// <summary>
        /// Reads list.xml in one forward pass with an XmlReader and fills a MailingList from the
        /// sections ListInfo, ListOptions, PostList, KillList and DigestOptions. It then saves the
        /// list and uses the returned id to store the poster whitelist and blacklist. Section names
        /// must match case exactly, while child element names are lowercased and so match in any
        /// case.
        /// </summary>
        private MailingList ImportListSettingsXml(string listSettingsXmlPath)
        {
            var xmlRead = XmlReader.Create(listSettingsXmlPath);
            var importedList = new MailingList();
            var listDirectory = Path.GetDirectoryName(listSettingsXmlPath);
            var postWhitelist = new List<PosterWhitelistEntry>();
            var postBlacklist = new List<PosterBlacklistEntry>();

            // The list address is the last path segment of the directory. For example,
            // "C:\Mail\dom\Lists\news" gives "news". With no backslash, LastIndexOf returns -1 and
            // the +1 makes the whole path the address.
            importedList.ListAddress = listDirectory.Substring(listDirectory.LastIndexOf('\\')+1);

            while (xmlRead.Read())
            {
                // MoveToContent skips whitespace, comments and processing instructions, so the
                // element checks below see the next real node.
                xmlRead.MoveToContent();
                if (xmlRead.NodeType == XmlNodeType.Element && xmlRead.LocalName == "ListInfo")
                {
                    // Steps past the section's start element. The inner loop then reads children
                    // until it meets the matching end element; the outer Read moves past that end
                    // element.
                    xmlRead.Read();
                    while (!xmlRead.EOF)
                    {
                        xmlRead.MoveToContent();
                        if (xmlRead.NodeType == XmlNodeType.EndElement && xmlRead.LocalName == "ListInfo")
                            break;
                        // Text or other non-element nodes between children are consumed one node
                        // at a time so the loop always advances.
                        if (xmlRead.NodeType != XmlNodeType.Element)
                        {
                            xmlRead.Read();
                            continue;
                        }
                        // ReadInnerXml returns the element's content and moves the reader past its
                        // end tag, so no extra Read is needed after a match. Unknown children are
                        // jumped over whole with Skip.
                        switch (xmlRead.LocalName.ToLowerInvariant())
                        {
                            case "description":
                                importedList.Description = xmlRead.ReadInnerXml();
                                break;
                            case "moderator":
                                importedList.ModeratorAddress = xmlRead.ReadInnerXml();
                                break;
                            default:
                                xmlRead.Skip();
                                break;
                        }
                    }
                }
                else if (xmlRead.NodeType == XmlNodeType.Element && xmlRead.LocalName == "ListOptions")
                {
                    xmlRead.Read();
                    while (!xmlRead.EOF)
                    {
                        xmlRead.MoveToContent();
                        if (xmlRead.NodeType == XmlNodeType.EndElement && xmlRead.LocalName == "ListOptions")
                            break;
                        if (xmlRead.NodeType != XmlNodeType.Element)
                        {
                            xmlRead.Read();
                            continue;
                        }
                        string NodeName = xmlRead.LocalName.ToLowerInvariant();
                        switch (NodeName)
                        {
                            case "subject":
                                importedList.Subject = xmlRead.ReadInnerXml();
                                break;
                            case "useheader":
                                // Convert.ToBoolean accepts "True" or "False" in any case and
                                // throws on other text such as "1". The exception ends the whole
                                // import of this directory.
                                importedList.UseHeader = Convert.ToBoolean(xmlRead.ReadInnerXml());
                                break;
                            case "usetrailer":
                                importedList.UseTrailer = Convert.ToBoolean(xmlRead.ReadInnerXml());
                                break;
                            case "postingpermissions":
                                // Enum.Parse without ignoreCase needs the exact member name or a
                                // number, and throws otherwise.
                                importedList.PostingPermissions = (MailingListPostingPermissions)Enum.Parse(typeof(MailingListPostingPermissions), xmlRead.ReadInnerXml());
                                break;
                            case "replytolist":
                                // The ReplyToList value read here also decides ListReplyToAddress
                                // after the loop.
                                importedList.ReplyToList = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "disablelistcommand":
                                importedList.DisableListCommand = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "disablesubscriptions":
                                importedList.DisableSubscriptions = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "enabledigest":
                                importedList.EnableDigest = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "enableposterlist":
                                importedList.EnablePosterList = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "prependsubject":
                                importedList.PrependSubject = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "requirepassword":
                                importedList.RequirePassword = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "password":
                                importedList.Password = xmlRead.ReadInnerXml();
                                break;
                            case "allowunsubscribeviasubject":
                                importedList.AllowUnsubscribeViaSubject = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "maxmessagesize":
                                importedList.MaxMessageSize = xmlRead.ReadInnerXml().ToInt32();
                                break;
                            case "maxmessagessentperhourenabled":
                                importedList.MaxMessagesSentPerHourEnabled = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "maxmessagessentperhour":
                                importedList.MaxMessagesSentPerHour = xmlRead.ReadInnerXml().ToInt32();
                                break;
                            case "maxsmtpoutbandwidthperhourenabled":
                                importedList.MaxSmtpOutBandwidthPerHourEnabled = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "maxsmtpoutbandwidthperhour":
                                importedList.MaxSmtpOutBandwidthPerHour = xmlRead.ReadInnerXml().ToInt32();
                                break;
                            case "disabled":
                                // This "disabled" key only sets the flag. The disabledlistemail
                                // message is added for every list regardless of its value.
                                importedList.Disabled = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "sendsubscribeemail":
                                importedList.SendSubscribeEmail = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "sendunsubscribeemail":
                                importedList.SendUnsubscribeEmail = xmlRead.ReadInnerXml().ToBool();
                                break;
                            default:
                                xmlRead.Skip();
                                break;

                        }
                    }
                }
                else if (xmlRead.NodeType == XmlNodeType.Element && xmlRead.LocalName == "PostList")
                {
                    xmlRead.Read();
                    while (!xmlRead.EOF)
                    {
                        xmlRead.MoveToContent();
                        if (xmlRead.NodeType == XmlNodeType.EndElement && xmlRead.LocalName == "PostList")
                            break;
                        if (xmlRead.NodeType != XmlNodeType.Element)
                        {
                            xmlRead.Read();
                            continue;
                        }
                        // Only "address" children are collected, one whitelist entry per element.
                        // The entries cannot be saved yet because the list has no id until after
                        // the loop.
                        if (xmlRead.LocalName.ToLowerInvariant() == "address")
                        {
                            postWhitelist.Add(new PosterWhitelistEntry
                            {
                                EmailAddress = xmlRead.ReadInnerXml()
                            });
                        }
                        else
                            xmlRead.Skip();
                    }
                }
                else if (xmlRead.NodeType == XmlNodeType.Element && xmlRead.LocalName == "KillList")
                {
                    xmlRead.Read();
                    while (!xmlRead.EOF)
                    {
                        xmlRead.MoveToContent();
                        if (xmlRead.NodeType == XmlNodeType.EndElement && xmlRead.LocalName == "KillList")
                            break;
                        if (xmlRead.NodeType != XmlNodeType.Element)
                        {
                            xmlRead.Read();
                            continue;
                        }
                        // KillList addresses are collected the same way as PostList, but into
                        // blacklist entries.
                        if (xmlRead.LocalName.ToLowerInvariant() == "address")
                        {
                            postBlacklist.Add(new PosterBlacklistEntry
                            {
                                EmailAddress = xmlRead.ReadInnerXml()
                            });
                        }
                        else
                            xmlRead.Skip();
                    }
                }
                else if (xmlRead.NodeType == XmlNodeType.Element && xmlRead.LocalName == "DigestOptions")
                {
                    xmlRead.Read();
                    while (!xmlRead.EOF)
                    {
                        xmlRead.MoveToContent();
                        if (xmlRead.NodeType == XmlNodeType.EndElement && xmlRead.LocalName == "DigestOptions")
                            break;
                        if (xmlRead.NodeType != XmlNodeType.Element)
                        {
                            xmlRead.Read();
                            continue;
                        }
                        switch (xmlRead.LocalName.ToLowerInvariant())
                        {
                            case "mailbox":
                                importedList.DigestMailbox = xmlRead.ReadInnerXml();
                                break;
                            case "stripnontextattachments":
                                importedList.DigestStripNonTextAttachments = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "useseparator":
                                importedList.DigestUseSeparator = xmlRead.ReadInnerXml().ToBool();
                                break;
                            case "sendtriggertype":
                                // The text is parsed against the private DigestSendTriggerType
                                // below and then cast by number. For example, "Weekly" parses to 1
                                // and becomes the MailingListDigestSendTriggerType member with
                                // value 1.
                                importedList.DigestSendTriggerType = (MailingListDigestSendTriggerType)Enum.Parse(typeof(DigestSendTriggerType), xmlRead.ReadInnerXml());
                                break;
                            case "sendtype":
                                // Same name-to-number path as the trigger type: "PlainText" parses
                                // to 2 in the private DigestSendType, then is cast to
                                // MailingListDigestSendType.
                                importedList.DigestSendType = (MailingListDigestSendType)Enum.Parse(typeof(DigestSendType), xmlRead.ReadInnerXml());
                                break;
                            case "sendtriggersize":
                                importedList.DigestSendTriggerSize = xmlRead.ReadInnerXml().ToInt32();
                                break;
                            case "lastsenddate":
                                importedList.DigestLastSendDate = xmlRead.ReadInnerXml().ToDateTime();
                                break;
                            case "nextsenddate":
                                importedList.DigestNextSendDate = xmlRead.ReadInnerXml().ToDateTime();
                                break;
                            // "subject", "useheader" and "usetrailer" also appear under
                            // ListOptions. Inside DigestOptions they fill the digest fields
                            // instead, so the section decides which property is set.
                            case "subject":
                                importedList.DigestSubject = xmlRead.ReadInnerXml();
                                break;
                            case "useheader":
                                importedList.DigestUseHeader = Convert.ToBoolean(xmlRead.ReadInnerXml());
                                break;
                            case "usetrailer":
                                importedList.DigestUseTrailer = Convert.ToBoolean(xmlRead.ReadInnerXml());
                                break;
                            default:
                                xmlRead.Skip();
                                break;
                        }
                    }
                }
            }

            // The address fields hold the literal tokens "LISTADDRESS" and "POSTERADDRESS".
            // Reply-to follows ReplyToList, while To and From are fixed whatever the XML says.
            importedList.ListReplyToAddress = importedList.ReplyToList
                ? "LISTADDRESS"
                : "POSTERADDRESS";
            importedList.ListToAddress = "LISTADDRESS";
            importedList.ListFromAddress = "POSTERADDRESS";

            var mailingListRepo = new MailingListRepository(this.domainPath);
            // Save returns the new list's id. It is assigned to the poster entries below but not
            // to importedList in this method, so the caller reads ID from the same object.
            var newListId = mailingListRepo.Save(importedList);

            // Each entry is tagged with newListId before the bulk insert. Empty lists skip the
            // repository entirely.
            if (postWhitelist.Count > 0)
            {
                postWhitelist.Each(p => p.MailingListID = newListId);
                var whitelistRepo = new PosterWhitelistRepository(this.domainPath);
                whitelistRepo.BulkInsert(postWhitelist, false);
            }
            if (postBlacklist.Count > 0)
            {
                postBlacklist.Each(p => p.MailingListID = newListId);
                var blacklistRepo = new PosterBlacklistRepository(this.domainPath);
                blacklistRepo.BulkInsert(postBlacklist, false);
            }

            return importedList;
        }

        /// <summary>
        /// Used only to turn the XML's trigger names into numbers for the cast in DigestOptions.
        /// The values run from Daily = 0 to Manual = 6 in declaration order.
        /// </summary>
        private enum DigestSendTriggerType
        {
            Daily = 0,
            Weekly,
            Biweekly,
            Monthly,
            SizeExceeds,
            UserDefined,
            Manual
        }

        /// <summary>
        /// Name-to-number table for the digest send type, from Both = 0 to PlainText = 2, cast to
        /// MailingListDigestSendType after parsing.
        /// </summary>
        private enum DigestSendType
        {
            Both = 0,
            HTML,
            PlainText
        }


    }
}
