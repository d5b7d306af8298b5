/*
 * Stores each subscriber's values for the domain's custom mailing-list fields in the
 * SubscriberField table, keyed by field definition ID and subscriber ID. Field definitions come
 * from a SubscriberFieldDefinitionRepository built for the same domain path. Reads merge those
 * definitions with the stored values, so every definition appears for a subscriber. Bulk writes
 * first create any definitions that are missing by name, then insert the values. Writes use INSERT
 * OR REPLACE and store EditedOn as DateTime ticks, while deleting and the base class's generic
 * readers throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZallaLio.Config.MailingLists;
using EvbeDex.MailStore.Data.SQLite;
using System.Data;
using System.Data.SQLite;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
	public class SubscriberFieldRepository : MailingListRepositoryBase<SubscriberField>
	{
		/// <summary>
		/// Source of the domain's field definitions; both GetFieldsForUser and
		/// BulkInsertFieldsByName list them first, to map names to IDs and to supply default
		/// values.
		/// </summary>
		private readonly SubscriberFieldDefinitionRepository _fieldDefinitionRepository;

		public SubscriberFieldRepository(string domainPath)
			: this(domainPath, new SubscriberFieldDefinitionRepository(domainPath))
		{
		}

		private SubscriberFieldRepository(string domainPath, SubscriberFieldDefinitionRepository fieldDefinitionRepository)
			: base(domainPath)
		{
			_fieldDefinitionRepository = fieldDefinitionRepository;
		}

		public IList<SubscriberField> GetFieldsForUser(int subscriberId)
		{
			List<SubscriberFieldDefinition> domainFields = _fieldDefinitionRepository.GetFieldsForDomain();
			// The where clause on the subscriber's ID drops any row whose outer joins found no
			// value for this subscriber, so this returns only fields with a stored value;
			// definitions without one are filled in below.
			IDataReader reader = SQLiteHelper.ExecuteReader(
				ConnectionString,
				"select fd.ID as FieldID, s.ID as SubscriberID, fd.Name, sf.Value from FieldDefinition fd" +
								"\r\n\t\t\t\t\t\t\t\t\tleft outer join SubscriberField sf on fd.ID = sf.FieldID" +
								"\r\n\t\t\t\t\t\t\t\t\tleft outer join Subscriber s on s.ID = sf.SubscriberID" +
								"\r\n\t\t\t\t\t\t\t\t\twhere s.ID = ?", subscriberId);
			List<SubscriberField> existingFields = new List<SubscriberField>();
			ProcessReader(reader, existingFields, r =>
			                                      	{
			                                      		SubscriberField t = new SubscriberField
			                                      		                    	{
			                                      		                    		FieldID = r.ReadInt32("FieldID", 0),
			                                      		                    		SubscriberID = r.ReadInt32("SubscriberID", 0),
			                                      		                    		Name = r.ReadString("Name"),
			                                      		                    		Value = r.ReadString("Value", string.Empty),
			                                      		                    	};
			                                      		return t;
			                                      	});

			// Left join done in memory: each definition yields one field, taking the stored value
			// when it is present and non-empty and the definition's DefaultValue otherwise. For
			// example, definitions 1 (default "x") and 2 (default "y") with stored values 1="a"
			// and 2="" give 1="a" and 2="y"; a definition with no stored row gets the subscriberId
			// that was passed in.
			var fields = (from fd in domainFields
						 join f in existingFields on fd.ID equals f.FieldID into g
						 from o in g.DefaultIfEmpty()
						 select new SubscriberField
						             	{
						             		FieldID = fd.ID,
						             		Name = fd.Name,
						             		SubscriberID = o == null ? subscriberId : o.SubscriberID,
											Value = o == null || o.Value == string.Empty ? fd.DefaultValue : o.Value,
						             	}).ToList();
			return fields;
		}

		#region Overrides of MailingListRepositoryBase<SubscriberField>

		protected override string TableName
		{
			get { return "SubscriberField"; }
		}

		public override int Save(SubscriberField toSave)
		{
			// INSERT OR REPLACE lets the same call either create a value or overwrite an existing
			// one.
			SQLiteHelper.ExecuteNonQuery(ConnectionString,
				"INSERT OR REPLACE INTO SubscriberField (FieldID, SubscriberID, Value, EditedOn) VALUES (?, ?, ?, ?)",
				toSave.FieldID, toSave.SubscriberID, toSave.Value, toSave.EditedOn.Ticks);
			// Returns 0 rather than a row ID.
			return 0;
		}

		public override void Delete(SubscriberField toDelete)
		{
			// Individual field values cannot be deleted through this repository.
			throw new System.NotSupportedException();
		}

		protected override IEnumerable<SubscriberField> DefaultReaderMethod(IDataReader reader)
		{
			// Reads go through GetFieldsForUser's own row mapping rather than the base class's
			// default readers, which are not supported here.
			throw new System.NotSupportedException();
		}

		protected override SubscriberField DefaultReaderMethodFirstOrDefault(IDataReader reader)
		{
			throw new System.NotSupportedException();
		}

		#endregion

		/// <summary>
		/// Bulk inserts a list of subscriber fields by name
		/// This method is trusting that the SubscriberIDs passed in are valid IDs
		/// </summary>
		/// <param name="fields"></param>
		public void BulkInsertFieldsByName(List<SubscriberField> fields)
		{
			List<SubscriberFieldDefinition> domainFields = _fieldDefinitionRepository.GetFieldsForDomain();
			Dictionary<string, int> fieldIds = new Dictionary<string, int>();

			foreach (SubscriberField field in fields)
			{
				// A name with no definition gets one, and the list is then reloaded so that a
				// later field with the same name finds the new definition instead of creating
				// another.
				if (!domainFields.Any(fd => fd.Name == field.Name))
				{
					SubscriberFieldDefinition definition = new SubscriberFieldDefinition {Name = field.Name};
					definition.ID = _fieldDefinitionRepository.Save(definition);
					domainFields = _fieldDefinitionRepository.GetFieldsForDomain();
				}
			}

			foreach (SubscriberFieldDefinition definition in domainFields)
			{
				// Add throws if two definitions share a name. This dictionary is what turns each
				// incoming field name into its FieldID below.
				fieldIds.Add(definition.Name, definition.ID);
			}

			using (SQLiteConnection connection = new SQLiteConnection(ConnectionString))
			using (SQLiteCommand command =
				new SQLiteCommand("INSERT OR REPLACE INTO SubscriberField (FieldID, SubscriberID, Value, EditedOn) VALUES (?, ?, ?, ?)",
				                  connection))
			{
				SQLiteParameter fieldIdParam = command.CreateParameter();
				SQLiteParameter subscriberIdParam = command.CreateParameter();
				SQLiteParameter valueParam = command.CreateParameter();
				SQLiteParameter editedOnParam = command.CreateParameter();
				command.Parameters.Add(fieldIdParam);
				command.Parameters.Add(subscriberIdParam);
				command.Parameters.Add(valueParam);
				command.Parameters.Add(editedOnParam);
				// Set once, so every row written in this call gets the same EditedOn.
				editedOnParam.Value = DateTime.UtcNow.Ticks;
				connection.Open();
				// One prepared command, with its parameters reused for each row, runs inside a
				// single transaction; if a row fails before Commit, disposing the transaction
				// leaves none of this call's rows written.
				using (SQLiteTransaction transaction = connection.BeginTransaction())
				{
					foreach (SubscriberField field in fields)
					{
						// This lookup relies on the first loop having given every name a
						// definition.
						fieldIdParam.Value = fieldIds[field.Name];
						subscriberIdParam.Value = field.SubscriberID;
						valueParam.Value = field.Value;
						command.ExecuteNonQuery();
					}
					transaction.Commit();
				}
				connection.Close();
			}
		}
	}
}
