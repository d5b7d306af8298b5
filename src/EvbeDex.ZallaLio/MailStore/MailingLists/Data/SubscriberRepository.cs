namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
	#region

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SQLite;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	using global::ZallaLio.Config.MailingLists;

	using EvbeDex.Common.SQLite;
	using EvbeDex.MailStore.Data.SQLite;

	#endregion

	/// <summary>The repository for subscribers</summary>
	public class SubscriberRepository : MailingListRepositoryBase<ListSubscriber>
	{
		/// <summary>The mailing list repository</summary>
		private readonly MailingListRepository _mailingListRepository;

		/// <summary>The subscriber field definition repository</summary>
		private readonly SubscriberFieldDefinitionRepository _fieldDefinitionRepository;

		/// <summary>The subscriber field repository</summary>
		private readonly SubscriberFieldRepository _fieldRepository;

		/// <summary>The subscriber mailing list repository</summary>
		private readonly SubscriberMailingListRepository _subscriberMailingListRepository;

		/// <summary>The log for bounces for this subscriber</summary>
		private readonly BounceLogRepository _bounceLogRepository;

		/// <summary>The repository for system messages</summary>
		private readonly SystemMessageRepository _systemMessageRepository;

		/// <summary>The messages for this subscriber</summary>
		private readonly MessageLogRepository _messageLogRepository;

		/// <summary>Initializes a new instance of the SubscriberRepository class.</summary>
		/// <param name="domainPath">The domain path</param>
		public SubscriberRepository(string domainPath)
			: this(
				domainPath,
				new MailingListRepository(domainPath),
				new SubscriberFieldDefinitionRepository(domainPath),
				new SubscriberFieldRepository(domainPath),
				new SubscriberMailingListRepository(domainPath),
				new BounceLogRepository(domainPath),
				new SystemMessageRepository(domainPath),
				new MessageLogRepository(domainPath))
		{
		}

		/// <summary>Initializes a new instance of the SubscriberRepository class.</summary>
		/// <param name="path">The path.</param>
		/// <param name="mailingListRepository">The mailing list repository</param>
		/// <param name="fieldDefinitionRepository">The field definition repository.</param>
		/// <param name="fieldRepository">The field repository.</param>
		/// <param name="subscriberMailingListRepository">The subscriber mailing list repository.</param>
		/// <param name="bounceLogRepository">The bounce log repository.</param>
		/// <param name="systemMessageRepository">The system message repository</param>
		/// <param name="messageLogRepository">The message log repository</param>
		private SubscriberRepository(
			string path, MailingListRepository mailingListRepository, SubscriberFieldDefinitionRepository fieldDefinitionRepository,
			SubscriberFieldRepository fieldRepository, SubscriberMailingListRepository subscriberMailingListRepository,
			BounceLogRepository bounceLogRepository, SystemMessageRepository systemMessageRepository, MessageLogRepository messageLogRepository)
			: base(path)
		{
			_messageLogRepository = messageLogRepository;
			_mailingListRepository = mailingListRepository;
			_fieldDefinitionRepository = fieldDefinitionRepository;
			_fieldRepository = fieldRepository;
			_subscriberMailingListRepository = subscriberMailingListRepository;
			_bounceLogRepository = bounceLogRepository;
			_systemMessageRepository = systemMessageRepository;
		}

		/// <summary>The Subscriber database table name</summary>
		protected override string TableName
		{
			get { return "Subscriber"; }
		}

		/// <summary>Inserts or Updates an object of type ListSubscriber into the database and returns the ID.</summary>
		/// <param name="toSave">Subscriber to save to the database</param>
		/// <returns>The ID of the inserted or updated ListSubscriber</returns>
		public override int Save(ListSubscriber toSave)
		{
			string sql = string.Empty;

			if (toSave.ID == 0)
			{
				// INSERT OR IGNORE means a row skipped by a constraint inserts nothing, so the id
				// is read back by email address and is the stored subscriber's id either way.
				sql =
					"INSERT OR IGNORE INTO Subscriber (EmailAddress, BounceCount, BounceAddress, EditedOn, CreatedOn) VALUES (?,?,?,?,?); SELECT ID FROM Subscriber WHERE EmailAddress = ?;";
			}
			else
			{
				sql =
					"UPDATE Subscriber SET EmailAddress = ?, BounceCount = ?, BounceAddress=?, EditedOn=?, CreatedOn=? WHERE ID=?";
			}

			// The bounce address is filled in before either statement runs, so an existing
			// subscriber saved with an empty bounce address gets a new one and the change is
			// written by the UPDATE.
			if (toSave.BounceAddress.IsNullOrEmpty())
			{
				toSave.BounceAddress = BounceAddressGenerator.Generate();
			}

			if (toSave.ID == 0)
			{
				// creating a new subscriber, be sure the CreatedOn datetime matches the saved EditedOn
				toSave.CreatedOn = DateTime.UtcNow;
				toSave.EditedOn = DateTime.UtcNow;
				// A new subscriber gets both timestamps from separate clock reads, so CreatedOn
				// and EditedOn can differ by a few ticks; both are stored as DateTime ticks, not
				// as text.
				return
					Convert.ToInt32(
						SQLiteHelper.ExecuteScalar(
							ConnectionString, 
							sql, 
							toSave.EmailAddress, 
							toSave.BounceCount, 
							toSave.BounceAddress, 
							toSave.EditedOn.Ticks, 
							toSave.CreatedOn.Ticks,
							toSave.EmailAddress));
			}

			// Updates keep the caller's CreatedOn and write it back unchanged; only EditedOn is
			// refreshed.
			toSave.EditedOn = DateTime.UtcNow;
			SQLiteHelper.ExecuteNonQuery(
				ConnectionString, 
				sql, 
				toSave.EmailAddress, 
				toSave.BounceCount, 
				toSave.BounceAddress, 
				toSave.EditedOn.Ticks, 
				toSave.CreatedOn.Ticks, 
				toSave.ID);
			// The update path returns the id passed in even when no row has that ID, since
			// ExecuteNonQuery's affected count is not checked.
			return toSave.ID;
		}

		/// <summary>Converts a datareader returned by an inherited class' ExecuteReader function into a list of listsubscribers</summary>
		/// <param name="reader">The IDataReader to be converted into a list of listsubscribers</param>
		/// <returns>List; where T = ListSubscriber</returns>
		protected override IEnumerable<ListSubscriber> DefaultReaderMethod(IDataReader reader)
		{
			// Ticks columns are read back into DateTime values; ID and BounceCount fall back to 0
			// when the column is null.
			return ProcessReader(
				reader, 
				r => new ListSubscriber
					{
						EditedOn = r.ReadDateTimeAsTicks("EditedOn"),
						CreatedOn = r.ReadDateTimeAsTicks("CreatedOn"),
						ID = r.ReadInt32("ID", 0),
						EmailAddress = r.ReadString("EmailAddress"),
						BounceCount = r.ReadInt32("BounceCount", 0),
						BounceAddress = r.ReadString("BounceAddress")
					});
		}

		/// <summary>
		///     Converts a datareader returned by an inherited class' ExecuteReader function into
		///     a single listsubscriber object
		/// </summary>
		/// <param name="reader">The IDataReader to be converted into a listsubscriber object</param>
		/// <returns>An object of type ListSubscriber</returns>
		protected override ListSubscriber DefaultReaderMethodFirstOrDefault(IDataReader reader)
		{
			return ProcessReaderFirstOrDefault(
				reader, 
				r => new ListSubscriber
					{
						EditedOn = r.ReadDateTimeAsTicks("EditedOn"),
						CreatedOn = r.ReadDateTimeAsTicks("CreatedOn"),
						ID = r.ReadInt32("ID", 0),
						EmailAddress = r.ReadString("EmailAddress"),
						BounceCount = r.ReadInt32("BounceCount", 0),
						BounceAddress = r.ReadString("BounceAddress")
					});
		}

		/// <summary>Deletes an object of type ListSubscriber from the database.</summary>
		/// <param name="toDelete">Object to be deleted from the database</param>
		public override void Delete(ListSubscriber toDelete)
		{
			// Only the Subscriber row is deleted here; mappings, field values and bounce log rows
			// are not touched by this statement.
			SQLiteHelper.ExecuteNonQuery(ConnectionString, "DELETE FROM Subscriber WHERE ID=?", toDelete.ID);
		}

		/// <summary>Inserts a list of subscribers into the database at one time.</summary>
		/// <param name="subscribers">The list of subscribers to add to the database</param>
		/// <returns>The list of new ID's for the inserted subscribers.</returns>
		public List<int> BulkInsert(List<ListSubscriber> subscribers)
		{
			var ids = new List<int>();

			// An empty input returns an empty id list without opening a connection.
			if (subscribers.Count == 0)
			{
				return ids;
			}

			// Open a database connection to the current domain
			string connectionString = ConnectionString;
			// One timestamp is taken for the whole batch, so every inserted or updated row gets
			// the same EditedOn and CreatedOn.
			var createTicks = DateTime.UtcNow.Ticks;
			var connection = new SQLiteConnection(connectionString);
			var insertCommand = new SQLiteCommand(connection);

			// Create our paraemters.
			SQLiteParameter emailAddressParameter = insertCommand.CreateParameter();
			SQLiteParameter bounceCountParameter = insertCommand.CreateParameter();
			SQLiteParameter bounceAddressParameter = insertCommand.CreateParameter();
			SQLiteParameter createdOnParameter = insertCommand.CreateParameter();
			SQLiteParameter editedOnParameter = insertCommand.CreateParameter();
			SQLiteParameter subscriberIDParameter = insertCommand.CreateParameter();

			// set the createddon and editedon parameters
			editedOnParameter.Value = createTicks;
			createdOnParameter.Value = createTicks;

			// Add the parameters to our command object
			insertCommand.Parameters.Add(emailAddressParameter);
			insertCommand.Parameters.Add(bounceCountParameter);
			insertCommand.Parameters.Add(bounceAddressParameter);
			// Parameters are positional, so the order they are added must match the column order
			// in the SQL: EmailAddress, BounceCount, BounceAddress, EditedOn, CreatedOn, then ID.
			// EditedOn is added before CreatedOn on purpose to match the statements.
			insertCommand.Parameters.Add(editedOnParameter);
			insertCommand.Parameters.Add(createdOnParameter);
			// The sixth parameter is only consumed by the UPDATE; the INSERT has five
			// placeholders.
			insertCommand.Parameters.Add(subscriberIDParameter);

			// This text is replaced inside the loop on every row, because one command object
			// switches between INSERT and UPDATE.
			insertCommand.CommandText =
				"INSERT INTO Subscriber (EmailAddress, BounceCount, BounceAddress, EditedOn, CreatedOn) Values (?,?,?,?,?);SELECT last_insert_rowid();";

			// create a list of subscriber fields
			var fields = new List<SubscriberField>();

			// Open the connection and begin the transaction.
			connection.Open();
			using (var myTransaction = connection.BeginTransaction())
			{
				try
				{
					for (int i = 0; i < subscribers.Count; i++)
					{
						// Set our parameter values. 
						emailAddressParameter.Value = subscribers[i].EmailAddress;
						bounceCountParameter.Value = subscribers[i].BounceCount;

						// Generate a unique bounce address for the subscriber
						if (subscribers[i].BounceAddress == null)
						{
							subscribers[i].BounceAddress = BounceAddressGenerator.Generate();
						}

						bounceAddressParameter.Value = subscribers[i].BounceAddress;

						int newId = 0;

						// check to see if the email is already present in the list and if so, update instead of insert
						// we will not use ON CONFLICT in the main statement because of the fields that need to be updated.
						ListSubscriber existingSubscriber =
							GetSubscriberByEmailAddressWithExistingConnection(connection, subscribers[i].EmailAddress);

						if (existingSubscriber != null)
						{
							subscriberIDParameter.Value = existingSubscriber.ID;
							// An existing subscriber keeps the bounce address already stored, so
							// bounce mail sent to the old address still matches.
							bounceAddressParameter.Value = existingSubscriber.BounceAddress;
							// The update also overwrites CreatedOn with the batch time, so an
							// existing subscriber's creation date moves forward.
							insertCommand.CommandText =
								"UPDATE Subscriber SET EmailAddress=?, BounceCount=?, BounceAddress=?, EditedOn=?, CreatedOn=? WHERE ID=?";

							newId = existingSubscriber.ID;
							insertCommand.ExecuteNonQuery();
						}
						else
						{
							insertCommand.CommandText =
								"INSERT INTO Subscriber (EmailAddress, BounceCount, BounceAddress, EditedOn, CreatedOn) Values (?,?,?,?,?);SELECT last_insert_rowid();";

							newId = Convert.ToInt32(insertCommand.ExecuteScalar());
						}

						// Add the subscriber to the return list
						ids.Add(newId);

						// Add the subscriber fields to our temporary list with the newly created subscriber's id
						if (subscribers[i].FieldValues.Count > 0)
						{
							// Field values are bound to the final id before being queued, so the
							// later field insert attaches them to the right subscriber whether it
							// was inserted or updated.
							subscribers[i].FieldValues.Each(s => s.SubscriberID = newId);
							fields.AddRange(subscribers[i].FieldValues);
						}
					}

					// Commit the transaction
					myTransaction.Commit();
				}
				finally
				{
					// Closing in finally ends the connection even when a row fails; the
					// transaction is then disposed without Commit, so none of the batch is saved.
					connection.Close();
				}
			}

			// Batch insert all the new subscriber fields.
			_fieldRepository.BulkInsertFieldsByName(fields);
			return ids;
		}

		/// <summary>
		///     Bulk insert subscribers that are of the same type and subscribe all to one specific list
		///     Listsubscribertype should be passed in the form of lowercased. Subscribers, digestsubscribers
		/// </summary>
		/// <param name="subscribers">List of subscribers get insert</param>
		/// <param name="listType">Type of subscribers</param>
		/// <param name="listId">List id to get subscribed to</param>
		public void BulkInsertAndSubscribeToSpecificList(List<ListSubscriber> subscribers, string listType, int listId)
		{
			string connectionString = ConnectionString;

			// Any list type other than the two known names falls back to Subscribers.
			var subscriberType = ListSubscriberType.Subscriber;
			switch (listType.ToLowerInvariant())
			{
				case "subscribers":
					subscriberType = ListSubscriberType.Subscriber;
					break;
				case "digestsubscribers":
					subscriberType = ListSubscriberType.Digest;
					break;
			}

			// Open a database connection to the current domain
			var connection = new SQLiteConnection(connectionString);
			// This command only ever inserts: existing subscribers are found first and reused
			// unchanged, so their count, bounce address and dates are not updated.
			var insertCommand = new SQLiteCommand("INSERT OR IGNORE INTO Subscriber (EmailAddress, BounceCount, BounceAddress, EditedOn, CreatedOn) Values (?,?,?,?,?);SELECT last_insert_rowid();", connection);

			// Create our paraemters.
			SQLiteParameter emailAddressParameter = insertCommand.CreateParameter();
			SQLiteParameter bounceCountParameter = insertCommand.CreateParameter();
			SQLiteParameter bounceAddressParameter = insertCommand.CreateParameter();
			SQLiteParameter createdOnParameter = insertCommand.CreateParameter();
			SQLiteParameter editedOnParameter = insertCommand.CreateParameter();

			// set the createddon and editedon parameters
			editedOnParameter.Value = DateTime.UtcNow.Ticks;
			createdOnParameter.Value = DateTime.UtcNow.Ticks;

			// Add the parameters to our command object
			insertCommand.Parameters.Add(emailAddressParameter);
			// Positional parameters must follow the column order of the INSERT, with EditedOn
			// before CreatedOn.
			insertCommand.Parameters.Add(bounceCountParameter);
			insertCommand.Parameters.Add(bounceAddressParameter);
			insertCommand.Parameters.Add(editedOnParameter);
			insertCommand.Parameters.Add(createdOnParameter);

			insertCommand.CommandText =
				"INSERT OR IGNORE INTO Subscriber (EmailAddress, BounceCount, BounceAddress, EditedOn, CreatedOn) Values (?,?,?,?,?);SELECT last_insert_rowid();";

			// Create a list of subscriber fields
			var fields = new List<SubscriberField>();

			// Create a list of mapping
			var mappings = new List<SubscriberListMapping>();

			// Open the connection and begin the transaction.
			connection.Open();
			using (SQLiteTransaction myTransaction = connection.BeginTransaction())
			{
				for (int i = 0; i < subscribers.Count; i++)
				{
					// Set our parameter values. 
					emailAddressParameter.Value = subscribers[i].EmailAddress;
					bounceCountParameter.Value = subscribers[i].BounceCount;

					if (subscribers[i].BounceAddress == null)
					{
						subscribers[i].BounceAddress = BounceAddressGenerator.Generate();
					}

					bounceAddressParameter.Value = subscribers[i].BounceAddress;

					// Were going to do a Get then a Save because then we can get the id
					ListSubscriber subscriber = GetSubscriberByEmailAddressWithExistingConnection(connection, subscribers[i].EmailAddress);

					// Check to see if we got back null, if not, this email address is already used (OK), so, set newid
					// to the id returned by the get subscriber call.
					int newId = subscriber != null ? subscriber.ID : Convert.ToInt32(insertCommand.ExecuteScalar());

					// create a new mapping object in preparation for adding it to our list
					mappings.Add(new SubscriberListMapping { ListID = listId, SubscriberID = newId, SubscriberType = subscriberType, OptedIn = true });

					// Add the subscriber fields to our temporary list with the newly created subscriber's id
					if (subscribers[i].FieldValues.Count > 0)
					{
						subscribers[i].FieldValues.Each(s => s.SubscriberID = newId);
						fields.AddRange(subscribers[i].FieldValues);
					}
				}

				// Commit the transaction
				myTransaction.Commit();
			}

			connection.Close();
			// Mappings and field values are written only after the subscriber transaction commits;
			// if either fails, the subscribers remain saved.
			_subscriberMailingListRepository.BulkInsertMappings(mappings);

			// Batch insert all the new subscriber fields.
			_fieldRepository.BulkInsertFieldsByName(fields);
		}

		private ListSubscriber GetSubscriberByEmailAddressWithExistingConnection(SQLiteConnection connection, string emailAddress)
		{
			var command = connection.CreateCommand();
			// LIKE in SQLite is case-insensitive for ASCII, so addresses differing only in letter
			// case match; '%' or '_' inside an address also act as wildcards. Only the first
			// matching row is returned.
			command.CommandText = "SELECT * From Subscriber WHERE EmailAddress like ?";
			var emailParam = command.CreateParameter();
			emailParam.Value = emailAddress;
			command.Parameters.Add(emailParam);

			IDataReader reader = null;
			try
			{
				// The reader is closed in finally so the shared connection can run the next
				// command in the batch loop.
				reader = command.ExecuteReader();
				return DefaultReaderMethodFirstOrDefault(reader);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
		}

		/// <summary>Gets a subscriber by their email address</summary>
		/// <param name="address">The email address</param>
		/// <returns>The subscriber with the matching email address</returns>
		public ListSubscriber GetSubscriberByEmailAddress(string address)
		{
			// Same case-insensitive LIKE match as the lookup above; returns the first match or the
			// reader method's default when none.
			IDataReader reader = SQLiteHelper.ExecuteReader(ConnectionString, "SELECT * FROM Subscriber WHERE EmailAddress like ?", address);
			return DefaultReaderMethodFirstOrDefault(reader);
		}

		/// <summary>Gets a list of subscribers based on a filter by list, page number, sort criteria and quantity to return</summary>
		/// <param name="pageNumber">The page of subscribers to get</param>
		/// <param name="numberPerPage">The number of subscribers to get per page</param>
		/// <param name="filterByListId">The list id to filter subscribers by. Pass in zero to not filter by list</param>
		/// <param name="listType">The list subscription type Subscribers, DigestSubscribers, All</param>
		/// <param name="orderBy">Sqlite order by string</param>
		/// <param name="totalItems">Out parameter of the total items available</param>
		/// <returns>List of Subscribers. Bounce count and email address only</returns>
		public List<ListSubscriberForGridDTO> GetSubscribersByPage(int pageNumber, int numberPerPage, int filterByListId, string listType, string orderBy, out long totalItems)
		{
			var queryBuilder = new SQLiteSelectQueryBuilder();

			// Format our final select clause statement
			queryBuilder.SelectClause.Append("s.*");

			// Format our final from clause statement
			queryBuilder.FromClause.Append("Subscriber s");

			// Format our final where clause statement
			var addedList = false;

			// Translate the incoming list type
			if (listType != string.Empty)
			{
				queryBuilder.JoinClause.Append("INNER JOIN MailingListSubscribers mls on mls.SubscriberID = s.ID");
				switch (listType.ToLowerInvariant())
				{
					case "subscribers":
						queryBuilder.WhereClause.AppendFormat("mls.SubscriberType = {0}", (int)ListSubscriberType.Subscriber);
						addedList = true;
						break;
					case "digestsubscribers":
						queryBuilder.WhereClause.AppendFormat("mls.SubscriberType = {0}", (int)ListSubscriberType.Digest);
						addedList = true;
						break;
				}
			}

			// A list id filter refers to the mls alias, which is joined here when listType is
			// empty.
			if (filterByListId != 0)
			{
				if (listType == string.Empty)
				{
					queryBuilder.JoinClause.Append("INNER JOIN MailingListSubscribers mls on mls.SubscriberID = s.ID");
				}
				if (addedList)
				{
					queryBuilder.WhereClause.AppendFormat(" AND ");
				}

				queryBuilder.WhereClause.AppendFormat("mls.MailingListID = {0}", filterByListId);
			}

			queryBuilder.IgnoreCase = true;

			// Format our count query, by setting our select clause and building the query
			string countQuery = queryBuilder.BuildQuery().Replace("s.*", "count(*)");

			// Format our final order by clause statement
			queryBuilder.OrderByClause.Append(SanitizeOrderBy(orderBy));

			// Format our final limit clause statement.  Leave at zero for no returned rows
			queryBuilder.Limit = numberPerPage;

			// Format our final offset clause statement based on the page they are requesting
			queryBuilder.Offset = pageNumber * numberPerPage;

			string pagedQuery = queryBuilder.BuildQuery();

			// Execute the count query, which doesn't take a limit or offset
			totalItems = (long)SQLiteHelper.ExecuteScalar(ConnectionString, countQuery);

			// Execute the paged query, which will take a limit and offset & return a datareader
			IDataReader reader = SQLiteHelper.ExecuteReader(ConnectionString, pagedQuery);

			// Convert the data returned
			return
				ProcessReader(
					reader,
					r => new ListSubscriberForGridDTO
					{
						ID = Convert.ToInt32((long)r["ID"]),
						BounceCount = Convert.ToInt32((long)r["BounceCount"]),
						EmailAddress = (string)r["EmailAddress"]
					}).ToList();
		}

		/// <summary>Gets a list of subscribers based on a filter by list, page number, sort criteria and quantity to return</summary>
		/// <param name="pageNumber">The page of subscribers to get</param>
		/// <param name="numberPerPage">The number of subscribers to get per page</param>
		/// <param name="orderBy">Sqlite order by case it sort on, iE S.EmailAddress desc</param>
		/// <param name="filterByListId">The list id to filter subscribers by. Pass in zero to not filter by list</param>
		/// <param name="searchBy">The search type search email(0) or field name(1). Maps to FieldDefinition ID</param>
		/// <param name="searchString">The search string</param>
		/// <param name="listType">
		/// Type of list whether its subscribers, subscribers and not opted in, 
		/// digest subscribers or digest subscribers and not opted in
		/// </param>
		/// <param name="totalItems">Out param which is total amount of rows required for the query</param>
		/// <returns>List of Subscribers. Bounce count and email address only</returns>
		public List<ListSubscriberForGridDTO> GetSubscribersByPage(int pageNumber, int numberPerPage, string orderBy, int filterByListId, int searchBy, string searchString, string listType, out long totalItems)
		{
			var query = new SQLiteSelectQueryBuilder();

			// Set the select statement
			query.SelectClause.Append("* ");

			// Set the from statement
			query.FromClause.AppendFormat("Subscriber s ");

			// Create the search string
			searchString = string.Format("%{0}%", searchString);
			var parameters = new List<object>();

			// Search filter
			if (searchBy > 0)
			{
				// A positive searchBy is a field definition ID; the search matches that field's
				// value instead of the email address.
				query.JoinClause.Append("INNER JOIN SubscriberField sf ON s.id = sf.SubscriberID ");
				query.JoinClause.Append("INNER JOIN FieldDefinition fd on sf.FieldID = fd.ID ");
				query.WhereClause.Append("sf.Value like ? ");
				query.WhereClause.Append("and fd.ID = ? ");
				parameters.Add(searchString);
				parameters.Add(searchBy);
			}
			else
			{
				// email address search
				query.WhereClause.Append("s.EmailAddress like ? ");
				parameters.Add(searchString);
			}

			var listSet = false;

			// List type filter
			if (listType != string.Empty)
			{
				// listSet records that the mls join was added, so the list id filter below does
				// not add it twice.
				listSet = true;
				query.JoinClause.Append("INNER JOIN MailingListSubscribers mls on mls.SubscriberID = s.ID ");
				switch (listType.ToLowerInvariant())
				{
					case "subscribers":

						if (query.WhereClause.Length > 0)
						{
							query.WhereClause.Append("and ");
						}

						query.WhereClause.AppendFormat("mls.SubscriberType = {0} ", (int)ListSubscriberType.Subscriber);
						break;
					case "digestsubscribers":
						if (query.WhereClause.Length > 0)
						{
							query.WhereClause.Append("and ");
						}

						query.WhereClause.AppendFormat("mls.SubscriberType = {0} ", (int)ListSubscriberType.Digest);
						break;
				}
			}

			// List filter
			if (filterByListId > 0)
			{
				if (!listSet)
				{
					query.JoinClause.Append("INNER JOIN MailingListSubscribers mls on mls.SubscriberID = s.ID ");
				}

				// Each condition checks whether the where clause already has text before prefixing
				// "and", so conditions can be added in any combination.
				if (query.WhereClause.Length > 0)
				{
					query.WhereClause.Append("and ");
				}

				query.WhereClause.Append("mls.MailingListID = ? ");

				parameters.Add(filterByListId);
			}

			// Format our count query, by setting our select clause and building the query
			string countQuery = query.BuiltQuery;
			// Replacing "* " turns the select list into count(*) for the total; the text is built
			// before limit and offset are set.
			string cleanCountQuery = countQuery.Replace("* ", "count(*) ");

			totalItems = (long)SQLiteHelper.ExecuteScalar(ConnectionString, cleanCountQuery, parameters.ToArray());

			// Format our final limit clause statement.  Leave at zero for no returned rows
			query.Limit = numberPerPage;

			// Format our final offset clause statement based on the page they are requesting
			// Make sure page isn't out of range, in which case default it to the last possible page
			query.Offset = Convert.ToInt32(pageNumber * numberPerPage > totalItems ? totalItems - numberPerPage : pageNumber * numberPerPage);

			// Sort 
			query.OrderByClause.Append(SanitizeOrderBy(orderBy));

			// Ignore case typically, if not just set it do true
			query.IgnoreCase = true;

			// Build final query
			string finalQuery = query.BuildQuery();

			// Execute the paged query, which will take a limit and offset & return a datareader
			IDataReader reader = SQLiteHelper.ExecuteReader(ConnectionString, finalQuery, parameters.ToArray());

			// Convert the data returned
			return
				ProcessReader(
					reader,
					r => new ListSubscriberForGridDTO
					{
						ID = Convert.ToInt32((long)r["ID"]),
						BounceCount = Convert.ToInt32((long)r["BounceCount"]),
						EmailAddress = (string)r["EmailAddress"]
					}).ToList();
		}

		/// <summary>Deletes the subscribers with the given ids</summary>
		/// <param name="toDelete">List of ids to delete</param>
		public void BulkDelete(List<int> toDelete)
		{
			// An empty list returns early, since "IN ()" would otherwise be built from an empty
			// string.
			if (toDelete.Count == 0)
			{
				return;
			}

			var idinBuilder = new StringBuilder(); // used to build the "in" list

			foreach (int i in toDelete)
			{
				// used to build the "in" list
				idinBuilder.AppendFormat("{0},", i);
			}

			// The trailing comma is trimmed off the id list: ids 3, 7 give "3,7". The ids are
			// integers, so formatting them into the SQL cannot inject text.
			string sql = string.Format("DELETE FROM Subscriber WHERE ID in ({0});", idinBuilder.ToString(0, idinBuilder.Length - 1));

			SQLiteHelper.ExecuteNonQuery(ConnectionString, sql);
		}

		/// <summary>
		/// Map subscribers to lists, This doesn't remove existing mappings. 
		/// That method is directly on MailingListRepository
		/// </summary>
		/// <param name="mappings">List of mappings to save</param>
		public void MapSubscribersToLists(List<SubscriberListMapping> mappings)
		{
			// save the mappings using a transaction.
			using (var conn = new SQLiteConnection(ConnectionString))
			{
				conn.Open();
				using (SQLiteTransaction tran = conn.BeginTransaction())
				{
					foreach (SubscriberListMapping mapping in mappings)
					{
						// Every mapping gets the current time as SubscribedOn, overwriting
						// whatever the caller set.
						mapping.SubscribedOn = DateTime.UtcNow;
						SQLiteHelper.ExecuteNonQuery(
							conn,
							"INSERT OR IGNORE INTO MailingListSubscribers (MailingListID, SubscriberID, SubscribedOn, SubscriberType, OptedIn) VALUES (?,?,?,?,0)",
							mapping.ListID,
							mapping.SubscriberID,
							mapping.SubscribedOn.Ticks,
							(int)mapping.SubscriberType);
					}

					tran.Commit();
				}

				conn.Close();
			}
		}

		/// <summary>Gets a subscriber, their field values, and the lists they are subscribed to</summary>
		/// <param name="subscriberId">The subscriber id.</param>
		/// <returns>The listsubscriber complete with all of it's child objects</returns>
		public ListSubscriber GetSubscriberWithDetails(int subscriberId)
		{
			// Select the default mailing list fields from the domain
			IDataReader reader =
				SQLiteHelper.ExecuteReader(
					ConnectionString,
					@"SELECT s.* from Subscriber s
									WHERE s.Id = ?",
					subscriberId);

			// build out returned subscriber.
			ListSubscriber subscriberRequested = DefaultReaderMethodFirstOrDefault(reader);

			// append field values and subscribed lists
			subscriberRequested.SubscribedLists.AddRange(_mailingListRepository.GetMailingListsForUser(subscriberId));
			subscriberRequested.FieldValues.AddRange(_fieldRepository.GetFieldsForUser(subscriberId));
			subscriberRequested.Bounces.AddRange(_bounceLogRepository.GetBounceLogEntriesForSubscriber(subscriberId));
			subscriberRequested.MessageLog.AddRange(_messageLogRepository.GetAllLogEntriesForSubscriber(subscriberId));

			return subscriberRequested;
		}

		/// <summary>Gets all the subscribers available to the service for a particular subscription type. We will return any subscriber type.</summary>
		/// <param name="listType">The subscriber type of subscriber to get</param>
		/// <param name="listId">The ID of the list you want to return subscribers from, 0 for all</param>
		/// <returns>A list of listsubscribers</returns>
		public List<ListSubscriber> GetSubscribersWithDetailsByListTypeAndList(string listType, int listId)
		{
			var subscriberType = ListSubscriberType.Subscriber;

			// Unknown list type names fall back to Subscribers.
			switch (listType.ToLowerInvariant())
			{
				case "subscribers":
					subscriberType = ListSubscriberType.Subscriber;
					break;
				case "digestsubscribers":
					subscriberType = ListSubscriberType.Digest;
					break;
			}

			// Build the query
			var queryBuilder = new SQLiteSelectQueryBuilder();

			// Build out the select fields
			queryBuilder.SelectClause.Append("s.ID, s.EmailAddress, fd.Name as FieldName, sf.Value as FieldValue, fd.ID as FieldID");

			// Build out the from clause
			queryBuilder.FromClause.Append("subscriber s");

			// Build out the joins
			queryBuilder.JoinClause.Append("left outer join SubscriberField sf on sf.SubscriberID = s.ID ");
			queryBuilder.JoinClause.Append("left outer join FieldDefinition fd on fd.ID = sf.FieldID ");

			// Set up the join between the mapping table
			// Build out the where clauses
			queryBuilder.JoinClause.Append("inner join MailingListSubscribers mls on mls.SubscriberID = s.ID ");
			// The list id is always filtered on here, so 0 only returns subscribers mapped to a
			// list with ID 0; it does not mean all lists.
			queryBuilder.WhereClause.Append("mls.MailingListID = ? and mls.SubscriberType = ?");

			// Build the query
			string query = queryBuilder.BuiltQuery;

			// Query the database
			IDataReader reader = SQLiteHelper.ExecuteReader(ConnectionString, query, listId, (int)subscriberType);

			// Iterate through and put the info into a structure that we can iterate through
			var rowStructure =
				ProcessReader(
					reader, 
					r => new
						{
							ID = r.ReadInt32("ID", 0),
							EmailAddress = r.ReadString("EmailAddress"),
							FieldName = r.ReadString("FieldName", string.Empty),
							FieldValue = r.ReadString("FieldValue", string.Empty),
							FieldId = r.ReadInt32("FieldID", 0)
						});

			// Put together the output structure
			var wholeList = new Dictionary<int, ListSubscriber>();
			foreach (var row in rowStructure)
			{
				// if the subscriber is already in the structure add the current field (if it has one)
				if (wholeList.ContainsKey(row.ID))
				{
					// Check for subscriber fields
					if (row.FieldName != string.Empty || row.FieldValue != string.Empty)
					{
						wholeList[row.ID].FieldValues.Add(new SubscriberField { FieldID = row.FieldId, Name = row.FieldName, Value = row.FieldValue });
					}
				}
				else
				{
					// Otherwise add the subscriber
					wholeList.Add(row.ID, new ListSubscriber { ID = row.ID, EmailAddress = row.EmailAddress });

					// Check for subscriber fields
					if (row.FieldName != string.Empty || row.FieldValue != string.Empty)
					{
						wholeList[row.ID].FieldValues.Add(new SubscriberField { FieldID = row.FieldId, Name = row.FieldName, Value = row.FieldValue });
					}
				}
			}

			var subscriberList = new List<ListSubscriber>(wholeList.Values);

			// Match up the subscribers that are missing field definitions something wrong but this is a workaround
			List<SubscriberFieldDefinition> fieldDefinitions = _fieldDefinitionRepository.GetFieldsForDomain();
			foreach (var subscriber in subscriberList)
			{
				// Subscribers lacking a value for a domain field get an empty value added, matched
				// by field name, so every subscriber lists every defined field.
				if (subscriber.FieldValues.Count != fieldDefinitions.Count)
				{
					foreach (var fieldDefinition in fieldDefinitions)
					{
						if (!subscriber.FieldValues.Any(s => s.Name == fieldDefinition.Name))
						{
							subscriber.FieldValues.Add(new SubscriberField { FieldID = fieldDefinition.ID, Name = fieldDefinition.Name, Value = string.Empty });
						}
					}
				}
			}

			return subscriberList;
		}

		/// <summary>Gets all the subscribers available, and their subscriptions to users as well as optinstate</summary>
		/// <returns>A list of listsubscribers</returns>
		public List<ListSubscriber> GetSubscribersWithDetails()
		{
			// 999 is used as a sentinel meaning no subscriber type filter, together with list id 0
			// for no list filter.
			return GetSubscribersWithDetails(0, (ListSubscriberType)999);
		}

		/// <summary>Gets the subscribers subscribed to a list, MailingListSubscribers.SubscriberType is set to Subscribers</summary>
		/// <param name="listId">The list Id</param>
		/// <returns>A list of subscribers</returns>
		public List<ListSubscriber> GetSubscribersSubscribedToList(int listId)
		{
			return GetSubscribersSubscribedToList(listId, ListSubscriberType.Subscriber);
		}

		/// <summary>Gets the subscribers subscribed to a list and subscription type</summary>
		/// <param name="listId">The list Id</param>
		/// <param name="subscriberType">The subscriber type</param>
		/// <returns>A list of listsubscribers</returns>
		public List<ListSubscriber> GetSubscribersSubscribedToList(int listId, ListSubscriberType subscriberType)
		{
			List<ListSubscriber> subscribersSubscribed = GetSubscribersWithDetails(listId, subscriberType);
			return subscribersSubscribed;
		}

		/// <summary>Gets all the subscribers available, and their subscriptions to users as well as optinstate</summary>
		/// <param name="listId">The mailing list ID.  Pass 0 for all lists</param>
		/// <param name="subscriberType">The subscriber type</param>
		/// <returns>A list of listsubscribers</returns>
		public List<ListSubscriber> GetSubscribersWithDetails(int listId, ListSubscriberType subscriberType)
		{
			var parameters = new List<object>();

			// Build the query
			var queryBuilder = new SQLiteSelectQueryBuilder();

			// Build out the select fields
			queryBuilder.SelectClause.Append(
				"s.ID, s.EmailAddress, s.BounceAddress, fd.Name as FieldName, sf.Value as FieldValue, fd.ID as FieldID");

			// Build out the from clause
			queryBuilder.FromClause.Append("Subscriber s");

			// Build out the joins
			queryBuilder.JoinClause.Append("left outer join SubscriberField sf on sf.SubscriberID = s.ID ");
			queryBuilder.JoinClause.Append("left outer join FieldDefinition fd on fd.ID = sf.FieldID ");

			// Build out the where clauses
			if ((int)subscriberType != 999)
			{
				queryBuilder.WhereClause.Append(listId > 0 ? " MLS.SubscriberType = ? " : " s.ID IN (SELECT SubscriberID FROM MailingListSubscribers WHERE SubscriberType = ?) ");
				parameters.Add((int)subscriberType);
			}

			if (listId > 0)
			{
				// Set up the join between the mapping table
				queryBuilder.JoinClause.Append(" INNER JOIN MailingListSubscribers MLS on MLS.SubscriberID = s.ID ");
				// The where text begins with AND only when a subscriber type condition is
				// already present.
				queryBuilder.WhereClause.Append(queryBuilder.WhereClause.Length > 0 ? " AND MLS.MailingListID = ? " : " MLS.MailingListID = ? ");

				// Set the list ID as a where clause
				parameters.Add(listId);

				// Lists with double opt-in only return subscribers who confirmed; other lists
				// return every mapped subscriber.
				MailingList mailingList = _mailingListRepository.Load(listId);

				if (mailingList.DoubleOptIn)
				{
					queryBuilder.WhereClause.Append(" AND mls.OptedIn = 1 ");
				}
			}

			// Build the query
			string query = queryBuilder.BuildQuery();

			// Query the database
			IDataReader reader = SQLiteHelper.ExecuteReader(ConnectionString, query, parameters.ToArray());

			// Iterate through and put the info into a structure that we can iterate through
			var rowStructure =
				ProcessReader(
					reader,
					r => new
					{
						ID = r.ReadInt32("ID", 0),
						EmailAddress = r.ReadString("EmailAddress"),
						BounceAddress = r.ReadString("BounceAddress"),
						FieldName = r.ReadString("FieldName", string.Empty),
						FieldValue = r.ReadString("FieldValue", string.Empty),
						FieldId = r.ReadInt32("FieldID", 0)
					});

			// Put together the output structure
			var wholeList = new Dictionary<int, ListSubscriber>();

			// Build an subscriber field definition lookup list
			List<SubscriberFieldDefinition> subFieldDefinitionsOnDomain = _fieldDefinitionRepository.GetFieldsForDomain();

			// Iterate through the subscriber field list and build the return list
			foreach (var row in rowStructure)
			{
				// if the subscriber is not yet in the structure, add the subscriber
				if (!wholeList.ContainsKey(row.ID))
				{
					wholeList.Add(row.ID, new ListSubscriber { ID = row.ID, EmailAddress = row.EmailAddress, BounceAddress = row.BounceAddress });
				}

				// Check for subscriber fields
				if (row.FieldName != string.Empty || row.FieldValue != string.Empty)
				{
					SubscriberFieldDefinition subFieldDefinition = subFieldDefinitionsOnDomain.FirstOrDefault(sfd => sfd.ID == row.FieldId);

					string value = string.Empty;

					// this is for handling blank values on custom field. we do not want the script tags saved so we default
					// back to a value of string.empty.
					if (row.FieldValue.IsNullOrEmpty())
					{
						if (subFieldDefinition != null)
						{
							value = subFieldDefinition.DefaultValue;
						}
					}
					else
					{
						value = row.FieldValue;
					}

					wholeList[row.ID].FieldValues.Add(
							 new SubscriberField { FieldID = row.FieldId, Name = row.FieldName, Value = value });
				}
			}

			var subscriberList = new List<ListSubscriber>(wholeList.Values);

			// Match up the subscribers that are missing field definitions something wrong but this is a workaround
			foreach (ListSubscriber subscriber in subscriberList)
			{
				// Missing fields are filled with the definition's default value here, where the
				// other detail queries fill them with an empty string.
				if (subscriber.FieldValues.Count != subFieldDefinitionsOnDomain.Count)
				{
					foreach (SubscriberFieldDefinition fieldDefinition in subFieldDefinitionsOnDomain)
					{
						if (!subscriber.FieldValues.Any(s => s.Name == fieldDefinition.Name))
						{
							subscriber.FieldValues.Add(
								new SubscriberField { FieldID = fieldDefinition.ID, Name = fieldDefinition.Name, Value = fieldDefinition.DefaultValue });
						}
					}
				}
			}

			return subscriberList;
		}

		/// <summary>Saves a subscriber and their field values into the database.</summary>
		/// <param name="subscriber">The subscriber to save</param>
		/// <param name="subscriberType">The subscriber type being added</param>
		public void SaveWithDetails(ListSubscriber subscriber, ListSubscriberType subscriberType)
		{
			// Check if the email address exists already
			ListSubscriber existingSubscriber = GetSubscriberByEmailAddress(subscriber.EmailAddress);

			// An existing email address is saved onto the existing subscriber's data path;
			// subscriber.ID is set from existingSubscriber after Save, so a new object (ID 0)
			// leaves the stored row as it is and the mapping update uses the stored subscriber's ID.
			if (existingSubscriber != null)
			{
				// Insert the new mappings for the subscriber                 
				var mappings = new List<SubscriberListMapping>();

				foreach (MailingList list in subscriber.SubscribedLists)
				{
					// New mappings for an existing subscriber are built as opted in with the
					// requested type.
					mappings.Add(
							new SubscriberListMapping { ListID = list.ID, SubscriberID = existingSubscriber.ID, OptedIn = true, SubscriberType = subscriberType });
				}

				subscriber.FieldValues.Each(f => f.SubscriberID = existingSubscriber.ID);

				Save(subscriber);
				subscriber.ID = existingSubscriber.ID;
				// This update always uses the Subscribers type, while the mappings built above use
				// the type passed in.
				_subscriberMailingListRepository.UpdateMailingListsForUser(subscriber.ID, subscriber.SubscribedLists, ListSubscriberType.Subscriber, true);
				_subscriberMailingListRepository.BulkInsertMappings(mappings);

				// Save the fields
				_fieldRepository.BulkInsertFieldsByName(subscriber.FieldValues);
			}
			else
			{
				// Save the subscriber
				subscriber.ID = Save(subscriber);

				// Append our subscriber IDs into the subscriber FIELD list. We need that below.
				foreach (SubscriberField sfield in subscriber.FieldValues)
				{
					sfield.SubscriberID = subscriber.ID;
					_fieldRepository.Save(sfield);
				}

				// Save the subscriber's subscriptions
				_subscriberMailingListRepository.UpdateMailingListsForUser(
					subscriber.ID,
					subscriber.SubscribedLists,
					subscriberType);

				// Save the fields
				_fieldRepository.BulkInsertFieldsByName(subscriber.FieldValues);
			}
		}

		/// <summary>Checks to see if an email address is subscribed to the list</summary>
		/// <param name="listId">The list id</param>
		/// <param name="emailAddress">The email address</param>
		/// <returns>True if the email address is subscribed to the list. False if not</returns>
		public bool IsAddressSubscribedToList(int listId, string emailAddress)
		{
			// Any mapping counts, of either subscriber type and whether opted in or not; the email
			// match is case-insensitive LIKE.
			int count =
				Convert.ToInt32(
					SQLiteHelper.ExecuteScalar(
						ConnectionString,
						@"SELECT count(*) 
									FROM Subscriber s 
									INNER JOIN MailingListSubscribers mls on mls.SubscriberID = s.ID 
									INNER JOIN MailingList ML on ML.ID = mls.MailingListID 
									WHERE ML.ID=? AND s.EmailAddress like ?",
						listId,
						emailAddress));
			return count > 0;
		}

		/// <summary>Removes subscribers from a list</summary>
		/// <param name="listId">The list id to remove subscribers from</param>
		/// <param name="subscribers">The email addresses to remove</param>
		/// <param name="listSubscriberType">The type of subscriber to remove (subscriber or digest subscriber)</param>
		public void RemoveSubscribersFromList(int listId, string[] subscribers, ListSubscriberType listSubscriberType)
		{
			using (var connection = new SQLiteConnection(ConnectionString))
			{
				var deleteCommand = new SQLiteCommand(connection);

				// Parameters are positional and must follow the placeholders: email, type, list
				// id.
				SQLiteParameter subscriberEmail = deleteCommand.CreateParameter();
				SQLiteParameter subscriberType = deleteCommand.CreateParameter();
				SQLiteParameter mailingListId = deleteCommand.CreateParameter();
				subscriberType.Value = (int)listSubscriberType;
				mailingListId.Value = listId;

				deleteCommand.Parameters.Add(subscriberEmail);
				deleteCommand.Parameters.Add(subscriberType);
				deleteCommand.Parameters.Add(mailingListId);

				deleteCommand.CommandText =
					@"DELETE FROM MailingListSubscribers 
								WHERE SubscriberID IN (SELECT ID FROM Subscriber WHERE Subscriber.EmailAddress like ?) 
								AND SubscriberType = ? AND MailingListID = ?";
				connection.Open();

				// All removals run in one transaction, so either every address is removed or none
				// are.
				using (SQLiteTransaction myTransaction = connection.BeginTransaction())
				{
					foreach (string subscriber in subscribers)
					{
						subscriberEmail.Value = subscriber;
						deleteCommand.ExecuteNonQuery();
					}

					myTransaction.Commit();
				}

				connection.Close();
			}
		}

		/// <summary>Get a subscriber based on the bounce email address [a generated GUID with a subscriber prefix]</summary>
		/// <param name="bounceAddressIdentifier">The bounce address to find the subscriber for</param>
		/// <returns>The subscriber with the matching bounce address</returns>
		public ListSubscriber GetSubscriberByBounceAddress(string bounceAddressIdentifier)
		{
			// LIKE makes the bounce address match case-insensitive; the first matching row is
			// returned.
			IDataReader reader =
				SQLiteHelper.ExecuteReader(ConnectionString, @"SELECT s.* FROM Subscriber s WHERE BounceAddress like ?", bounceAddressIdentifier);
			return DefaultReaderMethodFirstOrDefault(reader);
		}

		/// <summary>Clears the bounce count on the subscriber</summary>
		/// <param name="subscriberId">The subscriber ID to clear the bounce count on</param>
		public void ClearBounceCountsForSubscriber(int subscriberId)
		{
			SQLiteHelper.ExecuteNonQuery(ConnectionString, @"UPDATE Subscriber set BounceCount = 0 WHERE ID = ?", subscriberId);
		}

		/// <summary>This is a way to subscribe a subscriber to a new list if they are already existing.</summary>
		/// <param name="userId">The formatted string version (N) of the bounce address</param>
		/// <param name="listId">The list the subscriber is to be subscribed to</param>
		/// <returns>The system reply, subscribesuccess</returns>
		public string SetOptInForUser(Guid userId, int listId)
		{
			// The bounce address is matched in the "N" format, 32 hex digits with no hyphens. Only
			// the given list's mapping is changed; no row changes when the address or mapping is
			// missing.
			SQLiteHelper.ExecuteNonQuery(
				ConnectionString,
				@"UPDATE MailingListSubscribers 
								SET OptedIn = 1
								WHERE (SELECT ID FROM Subscriber WHERE BounceAddress like ?) = MailingListSubscribers.SubscriberID
									AND MailingListID = ?",
				userId.ToString("N"),
				listId);

			// The subscribe success message for the list is returned whether or not any row was
			// updated.
			return _systemMessageRepository.GetSystemMessage(listId, SystemMessageType.SubscribeMessage).Value;
		}

		/// <summary>Increases the bounce count for the subscriber by the specified bounce address and return it's id</summary>
		/// <param name="bounceAddressIdentifier">The bounce address to be incremented by</param>
		/// <returns>The subscriber ID for the bounce address specified</returns>
		public int IncrementBounceCountByBounceAddress(string bounceAddressIdentifier)
		{
			// The update and the select run as one command; the id returned is that of the first
			// matching subscriber, and with no match the result is converted from null.
			return
				Convert.ToInt32(
					SQLiteHelper.ExecuteScalar(
						ConnectionString, 
						@"update subscriber set bouncecount = bouncecount+1 where BounceAddress like ?; select id from subscriber where bounceaddress like ?;", 
						bounceAddressIdentifier, 
						bounceAddressIdentifier));
		}

		/// <summary>Get a list of subscribers by their email address</summary>
		/// <param name="emailFragment">The fragment of the email address to search for</param>
		/// <param name="listId">The list id to return subscribers for</param>
		/// <returns>A list of subscribers who's email address contains the email fragment</returns>
		public IEnumerable<ListSubscriber> GetSubscribersWithDetailsByEmailFragment(string emailFragment, int listId)
		{
			// This is a prefix match, not a contains match: "ann" matches "anna@..." but not
			// "joanne@...". listId is not used and at most five rows come back.
			string searchString = string.Format("{0}%", emailFragment);
			IDataReader reader =
				SQLiteHelper.ExecuteReader(
					ConnectionString, 
					@"SELECT * FROM Subscriber WHERE EmailAddress LIKE ? limit 5", 
					searchString);
			return DefaultReaderMethod(reader).ToList();
		}

		/// <summary>Gets all the subscribers available to the service for a particular subscription type. We will return any subscriber type.</summary>
		/// <param name="subscriberType">The subscriber type of subscriber to get</param>
		/// <param name="listAddress">The list address if wanting subscribers from a particular list</param>
		/// <returns>A list of listsubscribers</returns>
		public List<ListSubscriber> GetSubscribersWithDetailsByListTypeAndListName(ListSubscriberType subscriberType, string listAddress)
		{
			var parameters = new List<object>();

			// Build the query
			var queryBuilder = new SQLiteSelectQueryBuilder();

			// Build out the select fields
			queryBuilder.SelectClause.Append(
				"s.ID, s.EmailAddress, s.BounceAddress, fd.Name as FieldName, sf.Value as FieldValue, fd.ID as FieldID");

			// Build out the from clause
			queryBuilder.FromClause.Append("Subscriber s");

			// Build out the joins
			queryBuilder.JoinClause.Append("left outer join SubscriberField sf on sf.SubscriberID = s.ID ");
			queryBuilder.JoinClause.Append("left outer join FieldDefinition fd on fd.ID = sf.FieldID ");

			// Build out the where clauses
			if ((int)subscriberType != 999)
			{
				// The where text refers to MLS, which is joined only when a list address is given.
				queryBuilder.WhereClause.Append(" MLS.SubscriberType = ? ");
				parameters.Add((int)subscriberType);
			}

			if (listAddress.HasValue())
			{
				// Set up the join between the mapping table
				queryBuilder.JoinClause.Append(" INNER JOIN MailingListSubscribers MLS on MLS.SubscriberID = s.ID ");
				// The address condition begins with AND, so it relies on a subscriber type
				// condition already being present.
				queryBuilder.WhereClause.Append(" AND MLS.ListAddress like ? ");

				// Set the list address as a where clause
				parameters.Add(listAddress);

				// The returned mailing list is not used.
				_mailingListRepository.GetMailingListByName(listAddress);
			}

			// Build the query
			string query = queryBuilder.BuildQuery();

			// Query the database
			IDataReader reader = SQLiteHelper.ExecuteReader(ConnectionString, query, parameters.ToArray());

			// Iterate through and put the info into a structure that we can iterate through
			var rowStructure =
				ProcessReader(
					reader,
					r => new
					{
						ID = r.ReadInt32("ID", 0),
						EmailAddress = r.ReadString("EmailAddress"),
						BounceAddress = r.ReadString("BounceAddress"),
						FieldName = r.ReadString("FieldName", string.Empty),
						FieldValue = r.ReadString("FieldValue", string.Empty),
						FieldId = r.ReadInt32("FieldID", 0)
					});

			// Put together the output structure
			var wholeList = new Dictionary<int, ListSubscriber>();
			foreach (var row in rowStructure)
			{
				// if the subscriber is already in the structure add the current field (if it has one)
				if (wholeList.ContainsKey(row.ID))
				{
					// Check for subscriber fields
					if (row.FieldName != string.Empty || row.FieldValue != string.Empty)
					{
						wholeList[row.ID].FieldValues.Add(new SubscriberField { FieldID = row.FieldId, Name = row.FieldName, Value = row.FieldValue });
					}
				}
				else
				{
					// Otherwise add the subscriber
					wholeList.Add(row.ID, new ListSubscriber { ID = row.ID, EmailAddress = row.EmailAddress, BounceAddress = row.BounceAddress });

					// Check for subscriber fields
					if (row.FieldName != string.Empty || row.FieldValue != string.Empty)
					{
						wholeList[row.ID].FieldValues.Add(new SubscriberField { FieldID = row.FieldId, Name = row.FieldName, Value = row.FieldValue });
					}
				}
			}

			var subscriberList = new List<ListSubscriber>(wholeList.Values);

			// Match up the subscribers that are missing field definitions something wrong but this is a workaround
			List<SubscriberFieldDefinition> fieldDefinitions = _fieldDefinitionRepository.GetFieldsForDomain();
			foreach (ListSubscriber subscriber in subscriberList)
			{
				if (subscriber.FieldValues.Count != fieldDefinitions.Count)
				{
					foreach (SubscriberFieldDefinition fieldDefinition in fieldDefinitions)
					{
						if (!subscriber.FieldValues.Any(s => s.Name == fieldDefinition.Name))
						{
							subscriber.FieldValues.Add(new SubscriberField { FieldID = fieldDefinition.ID, Name = fieldDefinition.Name, Value = string.Empty });
						}
					}
				}
			}

			return subscriberList;
		}

		/// <summary>Only lets through order by clauses made of column names, sort directions and commas</summary>
		/// <param name="orderBy">The order by clause</param>
		/// <returns>The order by clause, or an empty string when it holds anything else</returns>
		private static string SanitizeOrderBy(string orderBy)
		{
			if (orderBy == null)
			{
				return null;
			}

			// Only letters, digits, underscores, dots, whitespace and commas are let through, e.g.
			// "s.EmailAddress desc, s.ID"; anything else, such as quotes or parentheses, gives an
			// empty order by. Null stays null.
			return Regex.IsMatch(orderBy, @"^[\w\.\s,]*$") ? orderBy : string.Empty;
		}
	}
}
