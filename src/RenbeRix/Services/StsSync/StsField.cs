using System.Xml;

namespace RenbeRix.Services.StsSync
{
	/// <summary>
	/// The SharePoint field types the lists use; the name is written as the field's Type.
	/// </summary>
	public enum StsFieldType
	{
		Text,
		Note,
		DateTime,
		Boolean,
		Integer,
		Number,
		Guid,
		Url,
		Choice,
		AllDayEvent,
		Recurrence,
		User
	}

	/// <summary>
	/// One column of a list, written as a Field element of GetList.
	/// </summary>
	public class StsField
	{
		public string id;
		public string name;
		public string staticName;
		public string displayName;
		public StsFieldType type;
		public bool required;
		public StsChoiceFieldMapping choiceMap;

		public StsField(string id, string name, string staticName, string displayName, StsFieldType type, bool required)
		{
			this.id = id;
			this.name = name;
			this.staticName = staticName;
			this.displayName = displayName;
			this.type = type;
			this.required = required;
		}

		public void SetXmlElementAttributes(XmlElement field)
		{
			field.SetAttribute("ID", id);
			field.SetAttribute("Name", name);
			field.SetAttribute("StaticName", staticName);
			field.SetAttribute("DisplayName", displayName);
			field.SetAttribute("Type", type.ToString());
			field.SetAttribute("Required", required ? "TRUE" : "FALSE");
			if (choiceMap != null)
				choiceMap.WriteXml(field);
		}
	}
}
