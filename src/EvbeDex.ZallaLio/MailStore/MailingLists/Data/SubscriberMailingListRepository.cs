/*
 * Reads and writes the MailingListSubscribers table, whose rows link a subscriber to a mailing
 * list with a subscriber type, an opt-in flag and a subscription time. Single-row writes go
 * through SQLiteHelper with the connection string, while full replacement and bulk work open one
 * connection and run their statements inside a transaction. Every insert stamps SubscribedOn with
 * DateTime.Now.Ticks and stores the subscriber type enum as its integer, and ReadMapping reverses
 * both conversions when the base class's query methods turn rows back into SubscriberListMapping
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ZallaLio.Config.MailingLists;
using EvbeDex.MailStore.Data.SQLite;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
    public class SubscriberMailingListRepository : MailingListRepositoryBase<SubscriberListMapping>
    {
        public SubscriberMailingListRepository(string domainPath) : base(domainPath)
        {
        }

        /// <summary>
        /// The SQL in this class names the table directly, so a rename has to change it here and in
        /// every statement.
        /// </summary>
        protected override string TableName { get { return "MailingListSubscribers"; } }

        /// <summary>
        /// Because the other overload deletes and reinserts rows, this resets OptedIn to false even
        /// on lists the user had opted in to before.
        /// </summary>
        public void UpdateMailingListsForUser(int subscriberId, List<MailingList> lists, ListSubscriberType subscriberType)
        {
            // we don't want to mess with process setting OptedIn since the action should be explictily initiated by the user
            UpdateMailingListsForUser(subscriberId, lists, subscriberType, false);
        }

        /// <summary>
        /// Replaces every membership of the subscriber: all its rows are deleted, then one row per
        /// list is inserted with the same type and opt-in flag. An empty list leaves the subscriber
        /// on no lists.
        /// </summary>
        public void UpdateMailingListsForUser(int subscriberId, List<MailingList> lists, ListSubscriberType subscriberType, bool optedIn)
        {
            using (SQLiteConnection connection = new SQLiteConnection(ConnectionString))
            {
                connection.Open();
                // The delete and the inserts are meant to land together; Commit is reached only if
                // none of them throws.
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    SQLiteHelper.ExecuteNonQuery(connection, "DELETE FROM MailingListSubscribers WHERE SubscriberID = ?", subscriberId);
                    // SubscribedOn is the current local time in ticks and the enum is stored as
                    // its integer value, matching what ReadMapping reads back.
                    foreach (MailingList list in lists)
                        SQLiteHelper.ExecuteNonQuery(connection, "INSERT INTO MailingListSubscribers (MailingListID, SubscriberID, SubscribedOn, SubscriberType, OptedIn) VALUES (?,?,?,?, ?)", list.ID, subscriberId, DateTime.Now.Ticks, Convert.ToInt32(subscriberType), optedIn);
                    transaction.Commit();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts all the mappings in the collection with a single transaction.
        /// </summary>
        /// <param name="mappings"></param>
        public void BulkInsertMappings(List<SubscriberListMapping> mappings)
        {
            using (SQLiteConnection connection = new SQLiteConnection(ConnectionString))
            {
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    // OR REPLACE lets a mapping that hits a uniqueness conflict overwrite the
                    // existing row instead of aborting the whole batch.
                    command.CommandText = "INSERT OR REPLACE INTO MailingListSubscribers (MailingListID, SubscriberID, SubscribedOn, SubscriberType, OptedIn) VALUES (?,?,?,?,?)";

                    SQLiteParameter listIdParameter = command.CreateParameter();
                    SQLiteParameter subscriberIdParameter = command.CreateParameter();
                    SQLiteParameter subscribedOnParameter = command.CreateParameter();
                    SQLiteParameter subscriberTypeParameter = command.CreateParameter();
                    SQLiteParameter optedInParameter = command.CreateParameter();

                    // Parameters are positional, so this Add order must match the order of the ?
                    // placeholders.
                    command.Parameters.Add(listIdParameter);
                    command.Parameters.Add(subscriberIdParameter);
                    command.Parameters.Add(subscribedOnParameter);
                    command.Parameters.Add(subscriberTypeParameter);
                    command.Parameters.Add(optedInParameter);

                    // One command is reused for every mapping; only the parameter values change
                    // per row, all inside one transaction.
                    connection.Open();
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (SubscriberListMapping mapping in mappings)
                        {
                            listIdParameter.Value = mapping.ListID;
                            subscriberIdParameter.Value = mapping.SubscriberID;
                            // Each row is stamped with the time of the import, not with
                            // mapping.SubscribedOn.
                            subscribedOnParameter.Value = DateTime.Now.Ticks;
                            subscriberTypeParameter.Value = (int)mapping.SubscriberType;
                            optedInParameter.Value = mapping.OptedIn;

                            command.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    connection.Close();

                }
            }
        }

        /// <summary>
        /// Deletes the mappings of the given subscribers to the list with a single transaction.
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="subscriberIds"></param>
        public void BulkDeleteMappings(int listId, List<int> subscriberIds)
        {
            using (SQLiteConnection connection = new SQLiteConnection(ConnectionString))
            {
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "DELETE FROM MailingListSubscribers WHERE MailingListID = ? AND SubscriberID = ?";

                    SQLiteParameter listIdParameter = command.CreateParameter();
                    SQLiteParameter subscriberIdParameter = command.CreateParameter();

                    // The list id is fixed for the whole batch; only the subscriber id changes per
                    // loop.
                    listIdParameter.Value = listId;
                    command.Parameters.Add(listIdParameter);
                    command.Parameters.Add(subscriberIdParameter);

                    connection.Open();
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        // An empty subscriberIds list commits an empty transaction and deletes
                        // nothing.
                        foreach (int subscriberId in subscriberIds)
                        {
                            subscriberIdParameter.Value = subscriberId;
                            command.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    connection.Close();

                }
            }
        }

        /// <summary>
        /// Opts in all users for the specified list.
        /// </summary>
        /// <param name="listId"></param>
        public void OptInAllUsersForList(int listId)
        {
            // Sets the flag on every row of this list in one statement; rows of other lists are
            // left as they are.
            SQLiteHelper.ExecuteNonQuery(ConnectionString, "UPDATE MailingListSubscribers SET OptedIn = 1 WHERE MailingListID = ?", listId);
        }
        /// <summary>
        /// Saves the mapping, replacing the row of the same list and subscriber.
        /// </summary>
        public override int Save(SubscriberListMapping toSave)
        {
            // Returns last_insert_rowid, the SQLite rowid of the written row, not the list or
            // subscriber id. SubscribedOn is reset to now even when an existing row is replaced.
            return Convert.ToInt32(SQLiteHelper.ExecuteScalar(ConnectionString, "INSERT OR REPLACE INTO MailingListSubscribers (MailingListID, SubscriberID, SubscribedOn, SubscriberType, OptedIn) VALUES (?,?,?,?,?); SELECT last_insert_rowid();", toSave.ListID, toSave.SubscriberID, DateTime.Now.Ticks, (int)toSave.SubscriberType, toSave.OptedIn));
        }

        /// <summary>
        /// Deletes the mapping of the subscriber to the list.
        /// </summary>
        public override void Delete(SubscriberListMapping toDelete)
        {
            // Matches on the list and subscriber pair alone, so the mapping's type and opt-in flag
            // play no part.
            SQLiteHelper.ExecuteNonQuery(ConnectionString, "DELETE FROM MailingListSubscribers WHERE MailingListID = ? AND SubscriberID = ?", toDelete.ListID, toDelete.SubscriberID);
        }

        protected override IEnumerable<SubscriberListMapping> DefaultReaderMethod(System.Data.IDataReader reader)
        {
            return ProcessReader(reader, ReadMapping);
        }

        protected override SubscriberListMapping DefaultReaderMethodFirstOrDefault(System.Data.IDataReader reader)
        {
            return ProcessReaderFirstOrDefault(reader, ReadMapping);
        }

        /// <summary>
        /// The integer SubscriberType is cast back to the enum and SubscribedOn is rebuilt from the
        /// stored ticks.
        /// </summary>
        private static SubscriberListMapping ReadMapping(System.Data.IDataReader r)
        {
            return new SubscriberListMapping
            {
                ListID = r.ReadInt32("MailingListID"),
                SubscriberID = r.ReadInt32("SubscriberID"),
                SubscriberType = (ListSubscriberType)r.ReadInt32("SubscriberType"),
                OptedIn = r.ReadBool("OptedIn"),
                SubscribedOn = r.ReadDateTimeAsTicks("SubscribedOn")
            };
        }
    }
}
