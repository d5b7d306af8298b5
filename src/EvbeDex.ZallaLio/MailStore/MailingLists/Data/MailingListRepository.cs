/*
 * Stores mailing-list settings in the SQLite table MailingList and maps its rows back into
 * MailingList objects. Save picks an UPDATE or an INSERT by whether the object's ID is zero,
 * stamps the dates as tick counts, and writes the new row ID back onto the object. Each lookup
 * runs one statement through SQLiteHelper against ConnectionString and passes the reader to one of
 * two mapping overrides: one yields every row, the other a single list. Subscriber totals come
 * back in a separate DTO. A system-message repository built from the same domain path fills in the
 * messages when a list is loaded with details.
 */
namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
    using EvbeDex.MailStore.Data.SQLite;
    using global::ZallaLio.Config.MailingLists;
    using System.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Mailing list repository class to do CRUD operations
    /// </summary>
    public class MailingListRepository : MailingListRepositoryBase<MailingList>
    {
        /// <summary>
        /// Read only by GetMailingListWithDetails, to attach a list's system messages after the
        /// list row itself has been loaded.
        /// </summary>
        private readonly SystemMessageRepository _systemMessageRepository;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="domainPath">Path to the domain</param>
        public MailingListRepository(string domainPath) : this(domainPath, new SystemMessageRepository(domainPath))
        { 
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="domainPath">The Domain Path</param>
        /// <param name="systemMessageRepository">The System Message Repo to use</param>
        private MailingListRepository(string domainPath, SystemMessageRepository systemMessageRepository) : base(domainPath)
        {
            // Only the public constructor calls this, passing a SystemMessageRepository built from
            // the same domainPath that the base class receives.
            _systemMessageRepository = systemMessageRepository;
        }


        /// <summary>
        /// Table name associated with the mailing list repository
        /// </summary>
        protected override string TableName { get { return "MailingList"; } }


        /// <summary>
        /// Save the mailing list.
        /// </summary>
        /// <param name="toSave">An instance of the mailing list gets saved.</param>
        /// <returns>The ID of the saved mailing list instance.</returns>
        public override int Save(MailingList toSave)
        {
            // Holds whichever of the two statements is chosen below; the parameter list built
            // later fits both, because both name the columns in the same order.
            string query = string.Empty;

            // A null or empty digest mailbox is stored as string.Empty, so the column gets an
            // empty string and not a database null.
            if (toSave.DigestMailbox.IsNullOrEmpty())
                toSave.DigestMailbox = string.Empty;

            // Same rule as the digest mailbox: a missing digest subject is written as
            // string.Empty.
            if (toSave.DigestSubject.IsNullOrEmpty())
                toSave.DigestSubject = string.Empty;

            // Default it to the list address.
            if (toSave.ReplyToList && toSave.ID == 0)
            {
                // The literal token LISTADDRESS is set only when a new list is inserted with
                // ReplyToList on. An existing list keeps its stored ListReplyToAddress, so turning
                // ReplyToList on in a later save does not change this field.
                toSave.ListReplyToAddress = "LISTADDRESS";
            }

            // A nonzero ID means the row already exists and is updated in place. Zero is the only
            // value that leads to an insert.
            if (toSave.ID != 0)
            {
                // The SET order must match the first 43 entries of paramList exactly, because the
                // ? markers are filled by position. The 44th value, the ID, binds to the WHERE
                // clause.
                query = @"UPDATE MailingList 
						SET CreatedOn=?,						EditedOn=?,		
							ListAddress=?,						ListDirectory=?,
							Description=?,						ModeratorAddress=?,
							PostingPermissions=?,				ReplyToList=?,
							DisableListCommand=?,				DisableSubscriptions=?,
							EnableDigest=?,						EnablePosterList=?,
							PrependSubject=?,					Subject=?,
							RequirePassword=?,					Password=?,
							UseHeader=?,						UseTrailer=?,
							AllowUnsubscribeViaSubject=?,		MaxMessageSize=?,
							MaxMessagesSentPerHourEnabled=?,	MaxMessagesSentPerHour=?,			
							MaxSmtpOutBandwidthPerHourEnabled=?,MaxSmtpOutBandwidthPerHour=?,		
							Disabled=?,							SendSubscribeEmail=?,				
							SendUnsubscribeEmail=?,				DigestMailbox=?,					
							DigestSubject=?,					DigestStripNonTextAttachments=?,
							DigestUseSeparator=?,				DigestUseHeader=?,					
							DigestUseTrailer=?,					DigestSendTriggerType=?,			
							DigestSendType=?,					DigestSendTriggerSize=?,			
							DigestLastSendDate=?,				DigestNextSendDate=?,				
							DoubleOptIn=?,						DisableListErrorReplies=?,
							ListToAddress=?,					ListFromAddress=?,
							ListReplyToAddress=?
							WHERE ID = ?";
                // This must run before paramList is built, because the list reads EditedOn.Ticks
                // at that point. CreatedOn is left as the caller supplied it, which is normally
                // the value loaded from the row.
                toSave.EditedOn = DateTime.UtcNow;
            }
            else
            {
                // The statement batch inserts the row and then selects last_insert_rowid(), so one
                // ExecuteScalar call both writes the row and returns its new key. The column order
                // must match paramList.
                query = @"INSERT INTO MailingList 
						(
							CreatedOn,							EditedOn,
							ListAddress,						ListDirectory,
							Description,						ModeratorAddress,
							PostingPermissions,					ReplyToList,
							DisableListCommand,					DisableSubscriptions,
							EnableDigest,						EnablePosterList,
							PrependSubject,						Subject,
							RequirePassword,					Password,
							UseHeader,							UseTrailer,
							AllowUnsubscribeViaSubject,			MaxMessageSize,
							MaxMessagesSentPerHourEnabled,		MaxMessagesSentPerHour,			
							MaxSmtpOutBandwidthPerHourEnabled,	MaxSmtpOutBandwidthPerHour,		
							Disabled,							SendSubscribeEmail,				
							SendUnsubscribeEmail,				DigestMailbox,						
							DigestSubject,						DigestStripNonTextAttachments,	
							DigestUseSeparator,					DigestUseHeader,					
							DigestUseTrailer,					DigestSendTriggerType,			
							DigestSendType,						DigestSendTriggerSize,			
							DigestLastSendDate,					DigestNextSendDate,					
							DoubleOptIn,						DisableListErrorReplies,
							ListToAddress,						ListFromAddress,
							ListReplyToAddress)
						VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?);
						SELECT last_insert_rowid();";
                // Both dates are set here, overwriting whatever the caller put in them. They are
                // two separate DateTime.UtcNow reads, so they can differ by a few ticks.
                toSave.CreatedOn = DateTime.UtcNow;
                // EditedOn starts equal, or nearly equal, to CreatedOn for a brand-new list.
                toSave.EditedOn  = DateTime.UtcNow;
            }

            // The values are positional, 43 of them, matching the column lists above. The dates go
            // in as Ticks (a long), and the readers rebuild them with new DateTime(ticks). The
            // ListDirectory slot always receives string.Empty, whatever the object holds.
            var paramList = new List<object>
            {
                toSave.CreatedOn.Ticks,
                toSave.EditedOn.Ticks,
                toSave.ListAddress,
                string.Empty,
                toSave.Description,
                toSave.ModeratorAddress,
                toSave.PostingPermissions,
                toSave.ReplyToList,
                toSave.DisableListCommand,
                toSave.DisableSubscriptions,
                toSave.EnableDigest,
                toSave.EnablePosterList,
                toSave.PrependSubject,
                toSave.Subject,
                toSave.RequirePassword,
                toSave.Password,
                toSave.UseHeader,
                toSave.UseTrailer,
                toSave.AllowUnsubscribeViaSubject,
                toSave.MaxMessageSize,
                toSave.MaxMessagesSentPerHourEnabled,
                toSave.MaxMessagesSentPerHour,
                toSave.MaxSmtpOutBandwidthPerHourEnabled,
                toSave.MaxSmtpOutBandwidthPerHour,
                toSave.Disabled,
                toSave.SendSubscribeEmail,
                toSave.SendUnsubscribeEmail,
                toSave.DigestMailbox,
                toSave.DigestSubject,
                toSave.DigestStripNonTextAttachments,
                toSave.DigestUseSeparator,
                toSave.DigestUseHeader,
                toSave.DigestUseTrailer,
                toSave.DigestSendTriggerType,
                toSave.DigestSendType,
                toSave.DigestSendTriggerSize,
                toSave.DigestLastSendDate,
                toSave.DigestNextSendDate,
                toSave.DoubleOptIn,
                toSave.DisableListErrorReplies,
                toSave.ListToAddress,
                toSave.ListFromAddress,
                toSave.ListReplyToAddress
            };

            // The branch is checked again here because the update needs the ID appended and needs
            // no returned value, while the insert needs the scalar result.
            if (toSave.ID != 0)
            {
                // Added last so that it binds to the trailing WHERE ID = ? marker.
                paramList.Add(toSave.ID);
                // An UPDATE whose ID matches no row changes nothing and raises no error here.
                SQLiteHelper.ExecuteNonQuery(ConnectionString, query, paramList.ToArray());
                // The caller's ID is returned unchanged, whether or not a row actually matched it.
                return toSave.ID;
            }

            // The scalar is the rowid from last_insert_rowid(), a 64-bit value in SQLite.
            // Convert.ToInt32 throws OverflowException if it ever exceeds int.MaxValue.
            var id = Convert.ToInt32(SQLiteHelper.ExecuteScalar(ConnectionString, query, paramList.ToArray()));
            // Writing the key back means a second Save on the same object takes the UPDATE branch
            // instead of inserting a duplicate row.
            toSave.ID = id;
            // For example, inserting into a table whose last rowid was 7 returns 8, and toSave.ID
            // is now 8.
            return id;
        }

        /// <summary>
        /// Gets a list of all the mailings lists that a user has subscribed to.
        /// </summary>
        /// <param name="subscriberId">Mailbox Subscriber Id.</param>
        /// <returns>List of all mailing lists that the user has subscribed to.</returns>
        public IList<MailingList> GetMailingListsForUser(int subscriberId)
        {
            // The inner join keeps only lists with at least one MailingListSubscribers row for
            // this subscriber. If that table held two rows for the same list and subscriber, the
            // list would come back twice.
            var reader = SQLiteHelper.ExecuteReader(ConnectionString, @"SELECT ML.* from MailingList ML
				INNER JOIN MailingListSubscribers MLS on MLS.MailingListID = ML.ID
				WHERE MLS.SubscriberID = ?", subscriberId);
            // ToList enumerates every mapped row now, so callers receive a complete list rather
            // than a sequence tied to the open reader.
            return DefaultReaderMethod(reader).ToList();
        }

        /// <summary>
        /// Maps the data to instances of mailing list.
        /// </summary>
        /// <param name="reader">Database reader.</param>
        /// <returns>List of mailing lists with assigned values.</returns>
        protected override IEnumerable<MailingList> DefaultReaderMethod(IDataReader reader)
        {
            // Columns are read by name. The enum fields are parsed from their stored text with
            // Enum.Parse, which throws ArgumentException for a name the enum lacks. EditedOn and
            // CreatedOn go through Convert.ToInt64. The digest dates use a direct (long) cast,
            // which throws InvalidCastException unless the boxed value is already a long.
            // ListDirectory is not read back.
            return ProcessReader(reader, r => new MailingList
                {
                    EditedOn = new DateTime(Convert.ToInt64(reader["EditedOn"])),
                    CreatedOn = new DateTime(Convert.ToInt64(reader["CreatedOn"])),
                    Description = reader.ReadString("Description"),
                    ListAddress = reader.ReadString("ListAddress"),
                    ModeratorAddress = reader.ReadString("ModeratorAddress"),
                    PostingPermissions = (MailingListPostingPermissions)Enum.Parse(typeof(MailingListPostingPermissions), reader.ReadString("PostingPermissions")),
                    ReplyToList = reader.ReadBool("ReplyToList"),
                    DisableListCommand = reader.ReadBool("DisableListCommand"),
                    DisableSubscriptions = reader.ReadBool("DisableSubscriptions"),
                    EnableDigest = reader.ReadBool("EnableDigest"),
                    EnablePosterList = reader.ReadBool("EnablePosterList"),
                    PrependSubject = reader.ReadBool("PrependSubject"),
                    Subject = reader.ReadString("Subject"),
                    RequirePassword = reader.ReadBool("RequirePassword"),
                    Password = reader.ReadString("Password"),
                    UseHeader = reader.ReadBool("UseHeader"),
                    UseTrailer = reader.ReadBool("UseTrailer"),
                    AllowUnsubscribeViaSubject = reader.ReadBool("AllowUnsubscribeViaSubject"),
                    MaxMessageSize = reader.ReadInt32("MaxMessageSize"),
                    MaxMessagesSentPerHourEnabled = reader.ReadBool("MaxMessagesSentPerHourEnabled"),
                    MaxMessagesSentPerHour = reader.ReadInt32("MaxMessagesSentPerHour"),
                    MaxSmtpOutBandwidthPerHourEnabled = reader.ReadBool("MaxSmtpOutBandwidthPerHourEnabled"),
                    MaxSmtpOutBandwidthPerHour = reader.ReadInt32("MaxSmtpOutBandwidthPerHour"),
                    Disabled = reader.ReadBool("Disabled"),
                    SendSubscribeEmail = reader.ReadBool("SendSubscribeEmail"),
                    DigestMailbox = reader.ReadString("DigestMailbox"),
                    DigestSubject = reader.ReadString("DigestSubject"),
                    DigestStripNonTextAttachments = reader.ReadBool("DigestStripNonTextAttachments"),
                    DigestUseSeparator = reader.ReadBool("DigestUseSeparator"),
                    DigestUseHeader = reader.ReadBool("DigestUseHeader"),
                    DigestUseTrailer = reader.ReadBool("DigestUseTrailer"),
                    DigestSendTriggerType = (MailingListDigestSendTriggerType)Enum.Parse(typeof(MailingListDigestSendTriggerType), reader.ReadString("DigestSendTriggerType")),
                    DigestSendType = (MailingListDigestSendType)Enum.Parse(typeof(MailingListDigestSendType), reader.ReadString("DigestSendType")),
                    DigestSendTriggerSize = reader.ReadInt32("DigestSendTriggerSize"),
                    DigestLastSendDate = new DateTime((long)reader["DigestLastSendDate"]),
                    DigestNextSendDate = new DateTime((long)reader["DigestNextSendDate"]),
                    ID = reader.ReadInt32("ID"),
                    SendUnsubscribeEmail = reader.ReadBool("SendUnsubscribeEmail"),
                    DoubleOptIn = reader.ReadBool("DoubleOptIn"),
                    DisableListErrorReplies = reader.ReadBool("DisableListErrorReplies"),
                    ListFromAddress = reader.ReadString("ListFromAddress"),
                    ListReplyToAddress = reader.ReadString("ListReplyToAddress"),
                    ListToAddress = reader.ReadString("ListToAddress")
                });
        }
        /// <summary>
        /// Maps the data to an instance of mailing list.
        /// </summary>
        /// <param name="reader">Database reader.</param>
        /// <returns>Instance of mailing list with assigned values.</returns>
        protected override MailingList DefaultReaderMethodFirstOrDefault(IDataReader reader)
        {
            // This is the same column-to-property mapping as DefaultReaderMethod, but it goes
            // through ProcessReaderFirstOrDefault to produce at most one list. Any column added to
            // the table must be added to both initializers.
            return ProcessReaderFirstOrDefault(reader, r => new MailingList
                {
                    EditedOn = new DateTime(Convert.ToInt64(reader["EditedOn"])),
                    CreatedOn = new DateTime(Convert.ToInt64(reader["CreatedOn"])),
                    Description = reader.ReadString("Description"),
                    ListAddress = reader.ReadString("ListAddress"),
                    ModeratorAddress = reader.ReadString("ModeratorAddress"),
                    PostingPermissions = (MailingListPostingPermissions)Enum.Parse(typeof(MailingListPostingPermissions), reader.ReadString("PostingPermissions")),
                    ReplyToList = reader.ReadBool("ReplyToList"),
                    DisableListCommand = reader.ReadBool("DisableListCommand"),
                    DisableSubscriptions = reader.ReadBool("DisableSubscriptions"),
                    EnableDigest = reader.ReadBool("EnableDigest"),
                    EnablePosterList = reader.ReadBool("EnablePosterList"),
                    PrependSubject = reader.ReadBool("PrependSubject"),
                    Subject = reader.ReadString("Subject"),
                    RequirePassword = reader.ReadBool("RequirePassword"),
                    Password = reader.ReadString("Password"),
                    UseHeader = reader.ReadBool("UseHeader"),
                    UseTrailer = reader.ReadBool("UseTrailer"),
                    AllowUnsubscribeViaSubject = reader.ReadBool("AllowUnsubscribeViaSubject"),
                    MaxMessageSize = reader.ReadInt32("MaxMessageSize"),
                    MaxMessagesSentPerHourEnabled = reader.ReadBool("MaxMessagesSentPerHourEnabled"),
                    MaxMessagesSentPerHour = reader.ReadInt32("MaxMessagesSentPerHour"),
                    MaxSmtpOutBandwidthPerHourEnabled = reader.ReadBool("MaxSmtpOutBandwidthPerHourEnabled"),
                    MaxSmtpOutBandwidthPerHour = reader.ReadInt32("MaxSmtpOutBandwidthPerHour"),
                    Disabled = reader.ReadBool("Disabled"),
                    SendSubscribeEmail = reader.ReadBool("SendSubscribeEmail"),
                    DigestMailbox = reader.ReadString("DigestMailbox"),
                    DigestSubject = reader.ReadString("DigestSubject"),
                    DigestStripNonTextAttachments = reader.ReadBool("DigestStripNonTextAttachments"),
                    DigestUseSeparator = reader.ReadBool("DigestUseSeparator"),
                    DigestUseHeader = reader.ReadBool("DigestUseHeader"),
                    DigestUseTrailer = reader.ReadBool("DigestUseTrailer"),
                    DigestSendTriggerType = (MailingListDigestSendTriggerType)Enum.Parse(typeof(MailingListDigestSendTriggerType), reader.ReadString("DigestSendTriggerType")),
                    DigestSendType = (MailingListDigestSendType)Enum.Parse(typeof(MailingListDigestSendType), reader.ReadString("DigestSendType")),
                    DigestSendTriggerSize = reader.ReadInt32("DigestSendTriggerSize"),
                    DigestLastSendDate = new DateTime((long)reader["DigestLastSendDate"]),
                    DigestNextSendDate = new DateTime((long)reader["DigestNextSendDate"]),
                    ID = reader.ReadInt32("ID"),
                    SendUnsubscribeEmail = reader.ReadBool("SendUnsubscribeEmail"),
                    DoubleOptIn = reader.ReadBool("DoubleOptIn"),
                    DisableListErrorReplies = reader.ReadBool("DisableListErrorReplies"),
                    ListFromAddress = reader.ReadString("ListFromAddress"),
                    ListReplyToAddress = reader.ReadString("ListReplyToAddress"),
                    ListToAddress = reader.ReadString("ListToAddress")
                });
        }

        /// <summary>
        /// Gets all mailing lists.
        /// </summary>
        /// <returns>List of mailing lists.</returns>
        public List<MailingList> GetAll()
        {
            // There is no ORDER BY, so SQLite gives no ordering guarantee for the returned lists.
            var reader = SQLiteHelper.ExecuteReader(ConnectionString, @"SELECT ML.* from MailingList ML");
            // An empty table gives an empty list.
            return DefaultReaderMethod(reader).ToList();
        }

        /// <summary>
        /// Gets a mailing list by its name.
        /// </summary>
        /// <param name="listName">Name of the list.</param>
        /// <returns>The mailing list instance.</returns>
        public MailingList GetMailingListByName(string listName)
        {
            // The name is upper-cased before matching. SQLite's LIKE ignores case for ASCII
            // letters by default, so stored addresses in any case still match. The % and _
            // characters in listName act as wildcards, and a null listName throws
            // NullReferenceException before the query runs.
            var reader = SQLiteHelper.ExecuteReader(ConnectionString,
                "SELECT * FROM MailingList WHERE ListAddress like ?",
                listName.ToUpperInvariant());
            // Returns a single list even when the LIKE pattern matches several rows.
            return DefaultReaderMethodFirstOrDefault(reader);
        }

        /// <summary>
        /// Gets a list of all mailing lists with their corresponding subscriber counts.
        /// </summary>
        /// <returns>List of mailing lists.</returns>
        public List<MailingListWithSubscriberCountsDTO> GetMailingListsWithSubscriberCounts()
        {
            // Each count is a correlated subquery, so the outer left joins and the GROUP BY do not
            // change it. They only make sure a list with no subscribers still returns one row.
            // Example: a list with three SubscriberType 0 rows and one SubscriberType 1 row joins
            // to four rows, groups to one, and reports 3 and 1.
            var reader = SQLiteHelper.ExecuteReader(ConnectionString, @"select ml.ID,
										ml.ListAddress,
										ml.ModeratorAddress,
										ml.Description,
										ml.Disabled,
										ml.DoubleOptIn,
										(Select count(*)
										from MailingListSubscribers mls
										where MailingListID = ml.ID and mls.SubscriberType = 0) as SubscriberCount,
										(Select count(*)
										from MailingListSubscribers mls
										where MailingListID = ml.ID and mls.SubscriberType = 1) as DigestSubscriberCount
								from MailingList ml
								left outer join MailingListSubscribers mls on ml.ID = mls.MailingListID
								left outer join subscriber s on s.ID = mls.SubscriberID
								group by ml.ID");

            // The DTO renames two columns: ListAddress becomes ListName and ModeratorAddress
            // becomes Moderator. ToList reads every row before returning.
            return ProcessReader(reader, r => new MailingListWithSubscriberCountsDTO
                {
                    ID = r.ReadInt32("ID"),
                    Description = r.ReadString("Description"),
                    DigestSubscriberCount = r.ReadInt32("DigestSubscriberCount"),
                    Disabled = r.ReadBool("Disabled"),
                    ListName = r.ReadString("ListAddress"),
                    Moderator = r.ReadString("ModeratorAddress"),
                    SubscriberCount = r.ReadInt32("SubscriberCount"),
                    HasDoubleOptIn = r.ReadBool("DoubleOptIn")
                }).ToList();
        }

        /// <summary>
        /// Deletes a mailing list by name
        /// </summary>
        /// <param name="name">Mailing List name</param>
        public void DeleteListByName(string name)
        {
            // Unlike GetMailingListByName, the name is not upper-cased. LIKE still matches ASCII
            // letters in any case, and a pattern containing % or _ can delete more than one list.
            // Only MailingList rows are removed by this statement.
            SQLiteHelper.ExecuteNonQuery(ConnectionString,
                "DELETE FROM MailingList WHERE ListAddress like ?",
                name);
        }

        /// <summary>
        /// Retrieves a list, and populates its system messages
        /// </summary>
        /// <param name="listId">ID of the list</param>
        /// <returns>The mailing list with its system messages</returns>
        public MailingList GetMailingListWithDetails(int listId)
        {
            // Load comes from the base class. If it returns null, the next line throws
            // NullReferenceException.
            var list = Load(listId);
            // System messages are fetched with a second query keyed by the same listId, so this
            // method makes two round trips.
            list.SystemMessages = _systemMessageRepository.GetSystemMessagesForMailingList(listId);
            // The returned object is the one from Load, with SystemMessages now set.
            return list;
        }

        /// <summary>
        /// Get the mailing lists for the specified address that is a moderator for a list
        /// </summary>
        /// <param name="address">Address to search for</param>
        /// <returns>List of mailing lists for the moderator address</returns>
        public List<MailingList> GetMailingListsForModerator(string address)
        {
            // LIKE ignores ASCII case, and any % or _ in the address acts as a wildcard. A
            // moderator of several lists gets all of them.
            var reader = SQLiteHelper.ExecuteReader(ConnectionString,
                "SELECT * FROM MailingList WHERE ModeratorAddress like ?",
                address);
            // An address that moderates no list gives an empty list.
            return DefaultReaderMethod(reader).ToList();
        }

        /// <summary>
        /// Get the mailing list with the passed in ID
        /// </summary>
        /// <param name="id">ID to search for</param>
        /// <returns>List</returns>
        public MailingList GetMailingListByID(int id)
        {
            // This is an exact key match, so at most one row can come back.
            var reader = SQLiteHelper.ExecuteReader(ConnectionString,
                "SELECT * FROM MailingList WHERE ID=?",
                id);
            // The single-row mapper turns the reader into one MailingList object.
            return DefaultReaderMethodFirstOrDefault(reader);
        }
        /// <summary>
        /// Deletes the mailing list row with the list's ID.
        /// </summary>
        public override void Delete(MailingList toDelete)
        {
            // Only toDelete.ID is used; the other fields are ignored. A null argument throws
            // NullReferenceException, and an ID with no row deletes nothing.
            SQLiteHelper.ExecuteNonQuery(ConnectionString, "DELETE FROM MailingList WHERE ID=?", toDelete.ID);
        }
    }
}
