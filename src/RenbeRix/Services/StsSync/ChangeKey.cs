/*
 * Holds one sync change as five values and their string form, joined with semicolons in the order
 * object type, event type, GUID in D format, time in ticks and change number. Either the values
 * build the string, or the string is split back into the values.
 */
using System;

namespace RenbeRix.Services.StsSync
{
	/// <summary>
	/// Holder for change key information.  This information is used in syncing.
	/// </summary>
	public class ChangeKey
	{
		private int changeObjectType;
		private int changeEventType;
		private Guid objectGuid;
		private DateTime timeOfChange;
		private int changeNumber;

		public string Key { get { return key; } }
		public int ChangeObjectType { get { return changeObjectType; } }
		public int ChangeEventType { get { return changeEventType; } }
		public Guid ObjectGuid { get { return objectGuid; } }
		public DateTime TimeOfChange { get { return timeOfChange; } }
		public int ChangeNumber { get { return changeNumber; } }

		private string key = "";

		/// <summary>
		/// Constructor
		/// </summary>
		public ChangeKey(string key)
		{
			this.key = key;
			ParseKey();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ChangeKey(int changeObjectType, int changeEventType, Guid objectGuid, DateTime timeOfChange, int changeNumber)
		{
			this.changeObjectType = changeObjectType;
			this.changeEventType = changeEventType;
			this.objectGuid = objectGuid;
			this.timeOfChange = timeOfChange;
			this.changeNumber = changeNumber;
			// For example, values 1, 2, a GUID, a time and 7 give "1;2;<guid>;<ticks>;7".
			this.key = String.Format("{0};{1};{2};{3};{4}", changeObjectType, changeEventType, objectGuid.ToString("D"), timeOfChange.Ticks, changeNumber);
		}

		/// <summary>
		/// ToString
		/// </summary>
		public override string ToString()
		{
			return key;
		}

		/// <summary>
		/// Parses the key string
		/// </summary>
		private void ParseKey()
		{
			string[] keyComponents = key.Split(new char[] { ';' });
			// A string without exactly five parts leaves every value at its default, while Key
			// still returns the raw string.
			if (keyComponents.Length != 5)
				return;

			// Integer parts that fail to parse become 0, but a malformed GUID or tick count throws
			// out of the constructor; the rebuilt time has DateTimeKind Unspecified.
			int.TryParse(keyComponents[0], out changeObjectType);
			int.TryParse(keyComponents[1], out changeEventType);
			objectGuid = new Guid(keyComponents[2]);
			timeOfChange = new DateTime(long.Parse(keyComponents[3]));
			int.TryParse(keyComponents[4], out changeNumber);
		}
	}
}
