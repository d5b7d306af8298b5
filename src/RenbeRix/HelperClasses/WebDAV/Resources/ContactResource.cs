using System;
using System.IO;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using ZallaLio.Config.Logging;
using RenbeRix.HelperClasses.WebDAV.Property;
using ZallaLio.WebDAV.Types;
using ZallaLio.WebDAV.HelperClasses;
using System.Security.Cryptography.X509Certificates;

namespace RenbeRix.HelperClasses.WebDAV.Resources
{
	/// <summary>
	/// Exposes one contact as a WebDAV file resource and decides whether it matches an address-book
	/// query tree. Its properties are built once, in the constructor, from the contact's vCard 3.0
	/// text. Matching recurses over the filter nodes and tracks the current property and parameter
	/// names in an ABContext. Text and existence tests render the vCard again and search it. The
	/// ETag derives from the last-modified time, so it changes whenever that time does.
	/// </summary>
	public class ContactResource : FileResource
	{
		private ContactData Data { get; set; }

		public override string ETag
		{
			get
			{
				// ToBinary packs the ticks and the DateTime kind into one long, and its decimal
				// string serves as the tag.
				return Data.LastModifiedUtc.ToBinary().ToString();
			}
		}

		public ContactResource(ContactData data, string virtualPath)
		{
			Data = data;
			CreateProperties(virtualPath);
		}

		public override bool MeetsABQueryFilter(ABQueryFilter filter)
		{
			return MeetsABQueryFilter(filter, new ABContext());
		}

		/// <summary>
		/// Each prop or param filter evaluates its subqueries in its own context, so a prop or param
		/// set in one branch does not carry into the branches that follow it.
		/// </summary>
		private bool MeetsABQueryFilter(ABQueryFilter filter, ABContext context)
		{
			switch (filter.Type)
			{
			case ABQueryFilterType.Filter:
				bool myReturn;
				foreach (var subquery1 in filter.SubQueries)
				{
					myReturn = MeetsABQueryFilter(subquery1, context);
					// Requires a binaryop attribute, because the dictionary indexer throws when
					// the key is absent. With "and", every child must pass; any other value needs
					// one passing child.
					if (filter.Attributes["binaryop"] == "and")
					{
						if (!myReturn)
						{
							return false;
						}
					}
					else if (myReturn)
					{
						return true;
					}
				}
				// With no children, "and" yields true and any other binaryop yields false.
				if (filter.Attributes["binaryop"] == "and")
				{
					return true;
				}
				return false;
			case ABQueryFilterType.Prop:
				// A fresh context holds only this property's name, so a parameter chosen in an
				// outer branch does not leak in.
				var propContext = new ABContext();
				SwitchContext(propContext, filter.Attributes["name"], null);
				foreach (var subquery2 in filter.SubQueries)
				{
					myReturn = MeetsABQueryFilter(subquery2, propContext);
					if (filter.Attributes["binaryop"] == "and")
					{
						if (!myReturn)
						{
							return false;
						}
					}
					else if (myReturn)
					{
						return true;
					}
				}
				if (filter.Attributes["binaryop"] == "and")
				{
					return true;
				}
				return false;
			case ABQueryFilterType.Param:
				// Keeps the enclosing property and adds this parameter. With no children, the node
				// only checks that the parameter exists on that property.
				var paramContext = new ABContext { Prop = context.Prop };
				SwitchContext(paramContext, null, filter.Attributes["name"]);
				if (filter.SubQueries.Count == 0)
				{
					return IsContextDefined(paramContext);
				}
				// Children are combined with and; a parameter node reads no binaryop.
				using (var enumerator = filter.SubQueries.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						var subquery3 = enumerator.Current;
						if (!MeetsABQueryFilter(subquery3, paramContext))
						{
							return false;
						}
					}
				}
				return true;
			case ABQueryFilterType.Text:
				var searchType = filter.Attributes["type"];
				var result = SearchContext(context, searchType, filter.Attributes["text"]);
				// negate "yes" inverts the search result, so a text that is found makes the node
				// fail.
				if (filter.Attributes["negate"] == "yes")
				{
					return !result;
				}
				return result;
			case ABQueryFilterType.NotDefined:
				// True when the current property, or parameter, is absent from the vCard.
				return !IsContextDefined(context);
			}
			// Any other node type ends here, logs, and fails the match.
			Logging.LogException("Unsupported CalQueryFilter", "");
			return false;
		}

		private bool SearchContext(ABContext context, string type, string text)
		{
			// The vCard is rendered again on every test, so one query can serialize the contact
			// many times.
			return Data.ToVCard("3.0").DAVSearch(context.Prop, context.Param, type, text);
		}

		private bool IsContextDefined(ABContext context)
		{
			return Data.ToVCard("3.0").DAVSearchExists(context.Prop, context.Param);
		}

		private static void SwitchContext(ABContext context, string prop, string param)
		{
			// Only names for which HasValue holds overwrite a field, so passing null for one name
			// leaves that field unchanged.
			if (prop.HasValue())
			{
				context.Prop = prop;
			}
			if (param.HasValue())
			{
				context.Param = param;
			}
		}

		private void CreateProperties(string virtualPath)
		{
			var text = Data.ToVCard("3.0").ToString();
			// Path.Combine inserts the platform's directory separator unless virtualPath already
			// ends in one.
			Properties.Add(new WebDAVProperty("resourcepath", "DAV:", Path.Combine(virtualPath, Data.Guid + ".vcf")));
			Properties.Add(new WebDAVProperty("getetag", "DAV:", ETag));
			Properties.Add(new WebDAVProperty("resourcetype", "DAV:", ""));
			Properties.Add(new WebDAVProperty("getcontenttype", "DAV:", "text/vcard"));
			// The length is the character count of the vCard string, not an encoded byte count.
			Properties.Add(new WebDAVProperty("getcontentlength", "DAV:", text.Length.ToString()));
			Properties.Add(new WebDAVProperty("address-data", "urn:ietf:params:xml:ns:carddav", text));
			var property = new WebDAVProperty("current-user-privilege-set", "DAV:", "");
			// Advertises these four privileges as child elements built by CreatePrivilege.
			foreach (var right in new[] { "read", "write", "write-properties", "write-content" })
				property.SubProperties.Add(Providers.ResourceProviderBase.CreatePrivilege(right));
			Properties.Add(property);
		}

		/// <summary>
		/// Current property and parameter names that Text and NotDefined nodes test against; null
		/// means that name has not been chosen yet.
		/// </summary>
		[Serializable]
		[SmartAssembly.Attributes.DoNotObfuscateType]
		private class ABContext
		{
			public string Param;
			public string Prop;
		}
	}
}
