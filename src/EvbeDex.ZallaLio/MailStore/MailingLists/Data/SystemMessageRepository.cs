/*
 * Stores per-mailing-list overrides of the text of automatic list replies in the SystemMessage
 * table of the domain's SQLite mailing-list database, and falls back to built-in defaults when a
 * list has none. The constructor fills a name-keyed dictionary with one default per known message
 * name. GetSystemMessage turns an enum value into such a name, and LoadByListAndName queries the
 * table, returning the stored row or the dictionary entry. Reading any row also looks up that
 * dictionary to set NeedsSubject, so every stored Name must be one of its keys. Messages are
 * written through Save or SaveMessageByName, and a message is reset to its default by deleting its
 * row with BulkDelete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using EvbeDex.MailStore.Data.SQLite;
using ZallaLio.Config.MailingLists;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
    /// <summary>
    /// Concrete repository over the SystemMessage table. It inherits Load by ID and the connection
    /// string built from the domain path given to the constructor.
    /// </summary>
    public class SystemMessageRepository : MailingListRepositoryBase<SystemMessage>
    {
        /// <summary>
        /// Built-in messages keyed by message name, built once per repository instance. It is both
        /// the fallback for names with no stored row and the only source of NeedsSubject when rows
        /// are read.
        /// </summary>
        private readonly Dictionary<string, SystemMessage> DefaultMessages;
        
        public SystemMessageRepository(string domainPath) : base(domainPath)
        {
            // The 23 keys here are exactly the names GetSystemMessage maps to, so the fallback
            // lookup finds a key for every enum case it handles. Each value is the object the
            // matching property returns at construction, and that same object is returned on every
            // later fallback for this repository.
            DefaultMessages = new Dictionary<string, SystemMessage>()
            {
                {"unsubscribeemail", DefaultUnsubscribeMessage}, 
                {"disabledlistemail", DefaultDisabledListMessage},
                {"invalidlistpasswordemail", DefaultInvalidPasswordMessage},
                {"maxmessagesizeexceededemail", DefaultMaxMessageSizeExceededMessage},
                {"insufficientpostingpermissionemail", DefaultInsufficientPostingPermissionsMessage},
                {"helpmessage", DefaultHelpMessage},
                {"privatelist", DefaultPrivateListMessage}, 
                {"listcommandresponse", DefaultListCommandMessage},
                {"nolistcommand", DefaultNoListMessage},
                {"listoflists", DefaultListOfListsMessage},
                {"failedtosetdigestmode", DefaultFailedToSetDigestModeMessage},
                {"setdigestmode", DefaultSetDigestModeMessage},
                {"failedtosetstandardmode", DefaultFailedToSetStandardModeMessage},
                {"setstandardmode", DefaultSetStandardModeMessage},
                {"doubleoptin", DefaultDoubleOptInMessage},
                {"doubleoptinreply", DefaultDoubleOptInReplyMessage},
                {"header", DefaultHeaderMessage},
                {"footer", DefaultFooterMessage},
                {"help", DefaultHelpAppendMessage},
                {"subscribe", DefaultSubscribeMessage},
                {"digestheader", DefaultDigestHeaderMessage},
                {"digestfooter", DefaultDigestFooterMessage},
                {"digestseparator", DefaultDigestSeparatorMessage},
            };
        }

        /// <summary>
        ///  Represents the digestheader SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultDigestHeaderMessage
        {
            get
            {
                // The getter builds a new object on every call, so changing a returned message
                // does not change what later reads of this property give.
                return new SystemMessage
                {
                    Name = "digestheader",
                    Subject = "",
                    Value = "",
                    NeedsSubject = false,
                };
            }
        }

        /// <summary>
        /// Represents the digestfooter SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultDigestFooterMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "digestfooter",
                    Subject = "",
                    Value = "",
                    NeedsSubject = false,
                };
            }
        }

        /// <summary>
        /// Represents the digestseparator SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultDigestSeparatorMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "digestseparator",
                    Subject = "",
                    Value = "",
                    NeedsSubject = false,
                };
            }
        }

        /// <summary>
        /// Represents the header SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultHeaderMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "header",
                    Subject = "",
                    Value = "",
                    NeedsSubject = false,
                };
            }
        }

        /// <summary>
        /// Represents the footer SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultFooterMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "footer",
                    Subject = "",
                    Value = "",
                    NeedsSubject = false,
                };
            }
        }

        /// <summary>
        /// Represents the help SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultHelpAppendMessage
        {
            get
            {
                // Unlike the header and footer entries, this empty message is marked as needing a
                // subject. That flag is copied onto any stored help row when it is read.
                return new SystemMessage
                {
                    Name = "help",
                    Subject = "",
                    Value = "",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the subscribe SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultSubscribeMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "subscribe",
                    Subject = "",
                    Value = "",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Default double opt-in request. The subject and body carry a {0} placeholder and the body
        /// repeats the #OptInUrl# token inside the link; this class does no substitution on either.
        /// </summary>
        public SystemMessage DefaultDoubleOptInMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "doubleoptin",
                    Subject = "Verify your subscription to {0}",
                    Value = "In order to verify your subscription to {0} please click on the following link<br /><a href=\"#OptInUrl#\">#OptInUrl#</a>",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Default unsubscribe confirmation, with the {0} placeholder in both subject and body.
        /// </summary>
        public SystemMessage DefaultUnsubscribeMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "unsubscribeemail",
                    Subject = "You have unsubscribed from {0}",
                    Value = "You have unsubscribed from {0}<br />",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// This reply has no subject and NeedsSubject is false, so rows saved under
        /// doubleoptinreply are also read back with NeedsSubject false.
        /// </summary>
        public SystemMessage DefaultDoubleOptInReplyMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "doubleoptinreply",
                    Subject = "",
                    Value = "You have successfully opted into the list.",
                    NeedsSubject = false,
                };
            }
        }

        /// <summary>
        /// Represents the disabledlistemail SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultDisabledListMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "disabledlistemail",
                    Subject = "Failed to post to the {0} list",
                    Value = "Failed to post to the {0} list", 
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the invalidlistpasswordemail SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultInvalidPasswordMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "invalidlistpasswordemail",
                    Subject = "Failed to post to the {0} list",
                    Value = "The password you provided to post to the {0} mailing list was incorrect.<br />",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the maxmessagesizeexceededemail SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultMaxMessageSizeExceededMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "maxmessagesizeexceededemail",
                    Subject = "Failed to post to the {0} list",
                    Value = "The size of your message exceeded the maximum size allowed of {0} kilobytes.<br />",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the insufficientpostingpermissionemail SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultInsufficientPostingPermissionsMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "insufficientpostingpermissionemail",
                    Subject = "You do not have permission to post to the {0} list",
                    Value = "Sorry, you do not have permission to post to the {0} mailing list.<br />",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the helpmessage SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultHelpMessage
        {
            get
            {
                // In this verbatim string each doubled quote yields one quote character, and the
                // line breaks are HTML br tags rather than newline characters.
                return new SystemMessage
                {
                    Name = "helpmessage",
                    Subject = "Commands for ZallaLio List Server",
                    Value = @"Commands:<br /><br />Any references to ""listname"" should be replaced with the list you are trying to use.<br /><br />Help<br />Help listname<br />List<br />List listname<br />Subscribe listname<br />Unsubscribe listname<br />Set mode digest listname<br />Set mode standard listname<br /><br />Command descriptions:<br /><br />Using the ""Help"" command without a list name will reply with this email.<br /><br />Using the ""Help listname"" command will reply with help associated to that list name<br /><br />Using the ""List"" command without a list name will show all lists available.<br /><br />Using the ""List listname"" command will return all subscribers for that list. This could be disabled by the moderator.<br /><br />Using the ""Subscribe listname"" command will subscribe you to the list. This could be disabled if it is a private list.<br /><br />Using the ""Unsubscribe listname"" command will unsubscribe you from the list you provided.<br /><br />Using the ""Set mode digest listname"" command will send all messages from lists within one file based on an interval by the moderator.<br /><br />Using the ""Set mode standard listname"" command will send all messages individually and is the standard option.<br />",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the privatelist SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultPrivateListMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "privatelist",
                    Subject = "The list {0} is a private list",
                    Value = "Sorry, the mailing list {0} does not allow subscriptions.",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the listcommandresponse SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultListCommandMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "listcommandresponse",
                    Subject = "Subscribers to {0}",
                    Value = "The following email addresses are subscribed to {0}:",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the nolistcommand SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultNoListMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "nolistcommand",
                    Subject = "The list {0} will not give out subscribers",
                    Value = "Sorry, the mailing list {0} will not give out it's list of subscribers.",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the listoflists SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultListOfListsMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "listoflists",
                    Subject = "The following lists are available for {0}:<br /><br />",
                    Value = "Mailing lists for {0}",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the failedtosetdigestmode SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultFailedToSetDigestModeMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "failedtosetdigestmode",
                    Subject = "Failed to set digest mode for {0}",
                    Value = "Digest mode is not enabled for {0}<br />",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the setdigestmode SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultSetDigestModeMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "setdigestmode",
                    Subject = "Digest mode has been set for {0}",
                    Value = "Digest mode has been set for {0}",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the failedtosetstandardmode SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultFailedToSetStandardModeMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "failedtosetstandardmode",
                    Subject = "Failed to set standard mode for {0}",
                    Value = "You must first subscribe to the list before you can change your mode<br />",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Represents the setstandardmode SystemMessage and isn't saved to the database
        /// </summary>
        public SystemMessage DefaultSetStandardModeMessage
        {
            get
            {
                return new SystemMessage
                {
                    Name = "setstandardmode",
                    Subject = "Standard mode has been set for {0}",
                    Value = "Standard mode has been set for {0}",
                    NeedsSubject = true,
                };
            }
        }

        /// <summary>
        /// Maps each SystemMessageType to its message name and loads it for the list, so the result
        /// is that list's saved row or the built-in default, never null, for every handled type.
        /// For example, HelpResponse reads the name help while HelpMessage reads helpmessage, so
        /// the two are separate texts.
        /// </summary>
        public SystemMessage GetSystemMessage(int listId, SystemMessageType type)
        {
            switch (type)
            {
                case SystemMessageType.UnsubscribeEmail:
                    return LoadByListAndName(listId, "unsubscribeemail");
                case SystemMessageType.DisabledListEmail:
                    return LoadByListAndName(listId, "disabledlistemail");
                case SystemMessageType.InvalidListPassword:
                    return LoadByListAndName(listId, "invalidlistpasswordemail");
                case SystemMessageType.MaxMessageSizeExceeded:
                    return LoadByListAndName(listId, "maxmessagesizeexceededemail");
                case SystemMessageType.InsufficientPostingPrivleges:
                    return LoadByListAndName(listId, "insufficientpostingpermissionemail");
                case SystemMessageType.HelpMessage:
                    return LoadByListAndName(listId, "helpmessage");
                case SystemMessageType.SubscribeMessage:
                    return LoadByListAndName(listId, "subscribe");
                case SystemMessageType.PrivateList:
                    return LoadByListAndName(listId, "privatelist");
                case SystemMessageType.ListCommand:
                    return LoadByListAndName(listId, "listcommandresponse");
                case SystemMessageType.NoListCommand:
                    return LoadByListAndName(listId, "nolistcommand");
                case SystemMessageType.ListOfListsCommand:
                    return LoadByListAndName(listId, "listoflists");
                case SystemMessageType.HelpResponse:
                    return LoadByListAndName(listId, "help");
                case SystemMessageType.FailedToSetDigestMode:
                    return LoadByListAndName(listId, "failedtosetdigestmode");
                case SystemMessageType.DigestModeSet:
                    return LoadByListAndName(listId, "setdigestmode");
                case SystemMessageType.FailedToSetStandardMode:
                    return LoadByListAndName(listId, "failedtosetstandardmode");
                case SystemMessageType.SetStandardMode:
                    return LoadByListAndName(listId, "setstandardmode");
                case SystemMessageType.Footer:
                    return LoadByListAndName(listId, "footer");
                case SystemMessageType.Header:
                    return LoadByListAndName(listId, "header");
                case SystemMessageType.DigestFooter:
                    return LoadByListAndName(listId, "digestfooter");
                case SystemMessageType.DigestHeader:
                    return LoadByListAndName(listId, "digestheader");
                case SystemMessageType.DigestSeparator:
                    return LoadByListAndName(listId, "digestseparator");
                case SystemMessageType.DoubleOptIn:
                    return LoadByListAndName(listId, "doubleoptin");
                case SystemMessageType.DoubleOptInReply:
                    return LoadByListAndName(listId, "doubleoptinreply");
            }

            // Reached only for a type value with no case above, such as an integer cast to the
            // enum that matches none of the listed members.
            throw new ArgumentOutOfRangeException("type");
        }

        /// <summary>
        /// The inherited Load uses this name to build its SELECT by ID.
        /// </summary>
        protected override string TableName { get { return "SystemMessage"; } }

        /// <summary>
        /// Inserts when ID is 0 and otherwise overwrites every column of the row with that ID,
        /// stamping EditedOn with the current UTC time first. It returns the new row ID for an
        /// insert and the unchanged ID for an update; the insert path does not write the new ID
        /// back into toSave.
        /// </summary>
        public override Int32 Save(SystemMessage toSave)
        {
            string sql = String.Empty;
            // The insert text appends SELECT last_insert_rowid() so that one ExecuteScalar call
            // yields the key SQLite gave the new row.
            sql = toSave.ID == 0
                    ? "INSERT INTO SystemMessage (MailingListID, Name, Subject, Value, EditedOn) VALUES (?,?,?,?,?); SELECT last_insert_rowid();"
                    : "UPDATE SystemMessage SET MailingListID = ?, Name = ?, Subject = ?, Value = ?, EditedOn = ? WHERE ID = ?";
            // EditedOn is stored as its Ticks value, in line with the Ticks date format set on the
            // connection string.
            toSave.EditedOn = DateTime.UtcNow;
            // Convert.ToInt32 narrows the 64-bit row ID that SQLite returns; an ID above
            // Int32.MaxValue makes it throw OverflowException.
            if (toSave.ID == 0)
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(ConnectionString, sql, toSave.MailingListID, toSave.Name, toSave.Subject, toSave.Value, toSave.EditedOn.Ticks));
            // Parameters are positional, so their order must follow the question marks in the
            // UPDATE text, with the ID last for the WHERE clause.
            SQLiteHelper.ExecuteNonQuery(ConnectionString, sql, toSave.MailingListID, toSave.Name, toSave.Subject, toSave.Value, toSave.EditedOn.Ticks, toSave.ID);
            return toSave.ID;
        }

        /// <summary>
        /// Loads a SystemMessage by the ListID and Message name
        /// </summary>
        /// <param name="listId">The MailingList ID associated to the SystemMessage</param>
        /// <param name="messageName">The SystemMessage name</param>
        /// <returns>The SystemMessage found by the ListId and Message name supplied or default message</returns>
        public SystemMessage LoadByListAndName(int listId, string messageName)
        {
            // With no wildcard characters in messageName, SQLite's LIKE matches the name ignoring
            // ASCII case, so a row stored as Footer is found for footer; a % or _ in the name
            // would act as a wildcard.
            var idr = SQLiteHelper.ExecuteReader(ConnectionString, "SELECT * FROM SystemMessage WHERE MailingListID=? AND Name like ?", listId, messageName);
            // ProcessReaderFirstOrDefault reads at most one row and closes the reader; it gives
            // null when no row matched.
            var systemMessage = DefaultReaderMethodFirstOrDefault(idr);   
            // The dictionary indexer is case-sensitive and throws KeyNotFoundException for a name
            // with no built-in entry, so an unknown name fails here only when no row matched it.
            return systemMessage ?? DefaultMessages[messageName];
        }

        /// <summary>
        /// ProcessReader is an iterator, so no row is read and the reader is not closed until the
        /// result is enumerated, as the ToList call in GetSystemMessagesForMailingList does.
        /// </summary>
        protected override IEnumerable<SystemMessage> DefaultReaderMethod(IDataReader reader)
        {
            return ProcessReader(reader, r =>
            {
                // The name is read first because it picks the DefaultMessages entry whose
                // NeedsSubject is copied. NeedsSubject is not read from the table, and a stored
                // name with no entry throws KeyNotFoundException.
                var name = reader.ReadString("Name");
                return new SystemMessage
                {
                    EditedOn = r.ReadDateTimeAsTicks("EditedOn"),
                    ID = r.ReadInt32("ID"),
                    MailingListID = r.ReadInt32("MailingListID"),
                    Name = name,
                    Subject = r.ReadString("Subject"),
                    Value = r.ReadString("Value"),
                    NeedsSubject = DefaultMessages[name].NeedsSubject
                };
            });
        }

        /// <summary>
        /// Same row mapping as DefaultReaderMethod, but only the first row is read and null is
        /// returned when there is none.
        /// </summary>
        protected override SystemMessage DefaultReaderMethodFirstOrDefault(IDataReader reader)
        {
            return ProcessReaderFirstOrDefault(reader, r =>
            {
                var name = reader.ReadString("Name");
                return new SystemMessage
                {
                    EditedOn = r.ReadDateTimeAsTicks("EditedOn"),
                    ID = r.ReadInt32("ID"),
                    MailingListID = r.ReadInt32("MailingListID"),
                    Name = name,
                    Subject = r.ReadString("Subject"),
                    Value = r.ReadString("Value"),
                    NeedsSubject = DefaultMessages[name].NeedsSubject
                };
            });
        }

        /// <summary>
        /// Single deletes are refused. Rows are removed by name through BulkDelete, after which
        /// reads fall back to the defaults.
        /// </summary>
        public override void Delete(SystemMessage toDelete)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns one message per name: the list's stored rows first, followed by the defaults for
        /// names that have no stored row.
        /// </summary>
        public List<SystemMessage> GetSystemMessagesForMailingList(int listId)
        {
            var idr = SQLiteHelper.ExecuteReader(ConnectionString, "SELECT * FROM SystemMessage WHERE MailingListID=?", listId);
            // ToList runs the lazy reader at once, reading every row and closing the reader before
            // the union.
            var list = DefaultReaderMethod(idr).ToList();
            // Union keeps the first item it sees for each name under the comparer, and stored rows
            // come first, so they win over defaults. For example, with only footer and header
            // stored, the result holds those two rows and then the other 21 defaults, 23 in all;
            // two stored rows with the same name collapse to the first. Default items keep ID 0,
            // so passing one to Save inserts a new row.
            var result = list.Union(DefaultMessages.Values, new SystemMessageEqualityComparar());
            return result.ToList();
        }

        /// <summary>
        /// Resets messages of one list to their defaults by deleting each named row, with names
        /// matched by LIKE as in LoadByListAndName.
        /// </summary>
        public void BulkDelete(int listId, List<string> idsToReset)
        {
            using (SQLiteConnection cn = new SQLiteConnection(ConnectionString))
            {
                using (var cmd = new SQLiteCommand("DELETE FROM SystemMessage WHERE MailingListID=? AND Name like ?", cn))
                {
                    // One command with two positional parameters serves every name: the list ID is
                    // set once, and only the name changes on each pass.
                    var listParam = cmd.CreateParameter();
                    var nameParam = cmd.CreateParameter();
                    cmd.Parameters.Add(listParam);
                    cmd.Parameters.Add(nameParam);
                    listParam.Value = listId;

                    cn.Open();
                    // All deletes run in one transaction; if any ExecuteNonQuery throws, disposing
                    // the uncommitted transaction rolls back every delete made so far.
                    using (var trans = cn.BeginTransaction())
                    {
                        // An empty idsToReset commits a transaction that changed nothing, and a
                        // name with no row deletes nothing and raises no error.
                        foreach (var name in idsToReset)
                        {
                            nameParam.Value = name;
                            cmd.ExecuteNonQuery();
                        }

                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts one message by name for a list inside a transaction. It looks for an existing
        /// row by LIKE matching and updates its subject and body, or inserts a new row when none is
        /// found.
        /// </summary>
        public void SaveMessageByName(int listId, string domainDirectory, string messageName, string messageSubject, string messageValue)
        {
            using (SQLiteConnection cn = new SQLiteConnection(ConnectionString))
            {
                cn.Open();
                using (SQLiteTransaction tran = cn.BeginTransaction())
                {
                    // The lookup runs on the already open connection inside the transaction,
                    // before either write.
                    IDataReader idr = SQLiteHelper.ExecuteReader(cn, tran, "SELECT * From SystemMessage WHERE Name like ? AND MailingListID=?", new object[] { messageName, listId }, true);
                    // ProcessReaderFirstOrDefault closes the reader before the update or insert
                    // runs on the same connection.
                    SystemMessage sm = DefaultReaderMethodFirstOrDefault(idr);
                    // On update the existing row keeps its stored Name, so a row found through
                    // case-insensitive LIKE keeps its original casing; the name is written only
                    // when inserting.
                    if (sm != null)
                        SQLiteHelper.ExecuteNonQuery(cn, "UPDATE SystemMessage SET MailingListID=?, Subject = ?, Value = ?, EditedOn=? WHERE ID=?", new object[] { listId, messageSubject, messageValue, DateTime.UtcNow.Ticks, sm.ID });
                    else
                        SQLiteHelper.ExecuteNonQuery(cn, "INSERT INTO SystemMessage (MailingListID, Subject, Value,Name, EditedOn) VALUES (?,?,?,?,?)", new object[] { listId, messageSubject, messageValue, messageName, DateTime.UtcNow.Ticks });
                    
                    // Committing here ends the transaction opened above; an exception before this
                    // line disposes it uncommitted, which rolls it back.
                    tran.Commit();
                }
                cn.Close();
            }
        }

        /// <summary>
        /// Equality by message name only, used by the Union in GetSystemMessagesForMailingList so
        /// that a stored row hides the default with the same name.
        /// </summary>
        private class SystemMessageEqualityComparar : IEqualityComparer<SystemMessage>
        {
            public bool Equals(SystemMessage x, SystemMessage y)
            {
                // This comparison is ordinal and case-sensitive, unlike the LIKE matching in the
                // queries, so a stored Footer and the default footer count as different names and
                // both appear in the union.
                return x.Name == y.Name;
            }

            public int GetHashCode(SystemMessage obj)
            {
                // The hash uses the name alone, in line with Equals; a message with a null Name
                // throws NullReferenceException here.
                return obj.Name.GetHashCode();
            }
        }
    }
}
