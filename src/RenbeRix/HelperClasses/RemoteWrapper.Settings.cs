using System.Collections.Generic;
using System.Linq;
using ZallaLio.Config.ContentFilters;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ZallaLio.Remoting;
using ContentFilterGroup = ZallaLio.Config.ContentFilters.ContentFilterGroup;
using ContentFilterFieldType2 = ZallaLio.Config.ContentFilters.ContentFilterFieldType2;
using ContentFilterType2 = ZallaLio.Config.ContentFilters.ContentFilterType2;

namespace RenbeRix.HelperClasses
{
	// The settings screens' calls: the older one-condition content-filter rules, kept by the
	// service as filter groups of one filter and one action.
	public static partial class RemoteWrapper
	{
		private static readonly ContentFilterFieldType2[] RuleFields = { ContentFilterFieldType2.WordsInSubject, ContentFilterFieldType2.FromAddress, ContentFilterFieldType2.WordsInBody, ContentFilterFieldType2.ToAddress, ContentFilterFieldType2.WordsInFrom, ContentFilterFieldType2.WordsInHeaders, ContentFilterFieldType2.SendingServerIP, ContentFilterFieldType2.SpamWeight };
		private static readonly ContentFilterActionType2[] RuleActions = { ContentFilterActionType2.Delete, ContentFilterActionType2.Forward, ContentFilterActionType2.Bounce, ContentFilterActionType2.MoveToFolder };

		public static void AddContentFilterRule_User(UserData usr, string email, ContentFilterRule rule)
		{
			SetContentFilterRules_User(usr, email, GetContentFilterRules_User(usr, email).Concat(new[] { rule }).ToArray());
		}

		public static ContentFilterRule[] GetContentFilterRules_User(UserData usr, string email)
		{
			return ToRules(GetContentFilterGroups_User(usr, email));
		}

		public static void SetContentFilterRules_User(UserData usr, string email, ContentFilterRule[] rules)
		{
			SetContentFilterGroups_User(usr, email, ToGroups(GetContentFilterGroups_User(usr, email), rules));
		}

		public static void AddContentFilterRule_Domain(UserData usr, string domain, ContentFilterRule rule)
		{
			SetContentFilterRules_Domain(usr, domain, GetContentFilterRules_Domain(usr, domain).Concat(new[] { rule }).ToArray());
		}

		public static ContentFilterRule[] GetContentFilterRules_Domain(UserData usr, string domain)
		{
			return ToRules(SessionCallWithConnection(usr, s => RemoteMail.mail.GetDomainContentFilters(s, domain)));
		}

		public static void SetContentFilterRules_Domain(UserData usr, string domain, ContentFilterRule[] rules)
		{
			ContentFilterGroup[] groups = ToGroups(SessionCallWithConnection(usr, s => RemoteMail.mail.GetDomainContentFilters(s, domain)), rules);
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetDomainContentFilters(s, domain, groups));
		}

		// A rule is a group of one filter and one action of the kinds a rule has.
		private static bool IsRule(ContentFilterGroup group)
		{
			return group.filters.Length == 1 && group.actions.Length == 1 && RuleFields.Contains(group.filters[0].field) && RuleActions.Contains(group.actions[0].type);
		}

		private static ContentFilterRule[] ToRules(ContentFilterGroup[] groups)
		{
			return groups.Where(IsRule).Select(g =>
			{
				ContentFilter2 filter = g.filters[0];
				bool not = filter.ApplyLogicalNot || filter.type == ContentFilterType2.DoesntContain || filter.type == ContentFilterType2.DoesntEqual;
				bool equals = filter.type == ContentFilterType2.Equals || filter.type == ContentFilterType2.DoesntEqual;
				return new ContentFilterRule
				{
					Field = (ContentFilterField)System.Array.IndexOf(RuleFields, filter.field),
					Type = equals ? (not ? ContentFilterType.DoesntEqual : ContentFilterType.Equals) : (not ? ContentFilterType.DoesntContain : ContentFilterType.Contains),
					Action = (ContentFilterAction)System.Array.IndexOf(RuleActions, g.actions[0].type),
					SearchString = filter.field == ContentFilterFieldType2.SpamWeight ? "" : string.Join(",", filter.searchArguments),
					ActionArgument = g.actions[0].argument,
					SpamWeight = filter.field == ContentFilterFieldType2.SpamWeight ? int.Parse(filter.searchArguments[0]) : -1,
				};
			}).ToArray();
		}

		// The groups that are not rules stay, after them come the rules; a rule that begins or
		// ends with its text is kept as one that contains it.
		private static ContentFilterGroup[] ToGroups(ContentFilterGroup[] existing, ContentFilterRule[] rules)
		{
			List<ContentFilterGroup> groups = existing.Where(g => !IsRule(g)).ToList();
			int id = groups.Count == 0 ? 0 : groups.Max(g => g.id);
			foreach (ContentFilterRule rule in rules)
			{
				bool equals = rule.Type == ContentFilterType.Equals || rule.Type == ContentFilterType.DoesntEqual;
				bool not = rule.Type == ContentFilterType.DoesntEqual || rule.Type == ContentFilterType.DoesntContain;
				ContentFilterGroup group = new ContentFilterGroup(++id, rule.ToString());
				group.filters = new[] { new ContentFilter2(new[] { rule.Field == ContentFilterField.SpamWeight ? rule.SpamWeight.ToString() : rule.SearchString }, RuleFields[(int)rule.Field], equals ? (not ? ContentFilterType2.DoesntEqual : ContentFilterType2.Equals) : (not ? ContentFilterType2.DoesntContain : ContentFilterType2.Contains)) };
				group.actions = new[] { new ContentFilterAction2(RuleActions[(int)rule.Action], rule.ActionArgument) };
				groups.Add(group);
			}
			return groups.ToArray();
		}
	}
}
