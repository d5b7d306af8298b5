/*
 * One node of a calendar query tree; the base WebDAVResource.MeetsCalQueryFilter accepts any node
 * without looking at it.
 */
using System;
using System.Collections.Generic;
using ZallaLio.WebDAV.HelperClasses;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
	public class CalQueryFilter
	{
		public CalQueryFilterType Type = new CalQueryFilterType();
		public Dictionary<string, string> Attributes = new Dictionary<string, string>();
		public List<CalQueryFilter> SubQueries = new List<CalQueryFilter>();
	}
}
