/*
 * One node of an address-book query tree. ContactResource switches on Type, reads Attributes by
 * key and recurses into SubQueries; all three start non-null and empty.
 */
using System;
using System.Collections.Generic;
using ZallaLio.WebDAV.HelperClasses;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
	public class ABQueryFilter
	{
		public ABQueryFilterType Type = new ABQueryFilterType();
		public Dictionary<string, string> Attributes = new Dictionary<string, string>();
		public List<ABQueryFilter> SubQueries = new List<ABQueryFilter>();
	}
}
