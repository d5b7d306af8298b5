/*
 * Counts how often each custom rule matches a message. Process splits the rules by source (body,
 * header or raw), each source method splits them again by kind (contains, wildcard or regular
 * expression), and each helper returns a per-rule hit count that is merged into one dictionary. A
 * rule that never matches gets no entry. Rules with any other source or kind are filtered out and
 * never checked. Every helper only reads the MessageContext given to the constructor, so that
 * context must already hold the header field map, header fields, raw text and decoded text parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EvbeDex.Spam.SpamAssassin;
using ZallaLio.Config;
using EvbeDex.ZallaLio.Mime;

/// <summary>
/// Handles checking custom rules that require a message body.
/// </summary>
namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Its only state is the context, so Process can be called again on the same message and gives
	/// the same counts each time.
	/// </summary>
	public class CustomBodyChecker
	{
		#region Variables

		/// <summary>
		/// Shared by every helper. It is never written here.
		/// </summary>
		private readonly MessageContext messageContext;

		#endregion

		/// <summary>
		/// The context is stored without a null check, so a null context fails only when a helper
		/// first reads from it.
		/// </summary>
		public CustomBodyChecker( MessageContext messageContext )
		{
			this.messageContext = messageContext;
		}


		/// <summary>
		/// Processes all checking on an email and returns the value of the rules that hit
		/// </summary>
		public Dictionary<CustomBodyRule, int> Process( List<CustomBodyRule> rulesToCheck )
		{
			// These Where filters are lazy and run when the helpers enumerate them. A rule whose
			// source is none of the three values passes no filter and is silently ignored.
			var rulesForBody = rulesToCheck.Where( r => r.RuleSource == CustomRuleSource.Body );
			var rulesForHeader = rulesToCheck.Where( r => r.RuleSource == CustomRuleSource.Header );
			var rulesForRaw = rulesToCheck.Where( r => r.RuleSource == CustomRuleSource.Raw );

			var bodyResults = ProcessBody( rulesForBody );
			var headerResults = ProcessHeader( rulesForHeader );
			var rawResults = ProcessRaw( rulesForRaw );

			var results = new Dictionary<CustomBodyRule, int>();

			// A rule has one source, so keys from the three result sets do not collide. If a key
			// did repeat, the later assignment would replace the count rather than add to it.
			bodyResults.Each( kvp => results[kvp.Key] = kvp.Value );
			headerResults.Each( kvp => results[kvp.Key] = kvp.Value );
			rawResults.Each( kvp => results[kvp.Key] = kvp.Value );

			return results;
		}

		/// <summary>
		/// Processes only rules set to check against the entire message source. Returns a list of rules that matched
		/// </summary>
		public Dictionary<CustomBodyRule, int> ProcessRaw( IEnumerable<CustomBodyRule> rulesToCheck )
		{
			// Rule kinds outside Contains, Wildcard and Regular are dropped here, in the same way
			// as in ProcessHeader and ProcessBody.
			var containsRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Contains );
			var wildcardRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Wildcard );
			var regexRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Regular );

			var regexResults = ProcessRawRegexRules( regexRules );
			var wildcardResults = ProcessRawWildcardRules( wildcardRules );
			var containsResults = ProcessRawContainsRules( containsRules );

			var results = new Dictionary<CustomBodyRule, int>();
			regexResults.Each( kvp => results[kvp.Key] = kvp.Value );
			wildcardResults.Each( kvp => results[kvp.Key] = kvp.Value );
			containsResults.Each( kvp => results[kvp.Key] = kvp.Value );

			return results;
		}

		/// <summary>
		/// Processes only rules set to check against headers. Returns a list of rules that matched
		/// </summary>
		public Dictionary<CustomBodyRule, int> ProcessHeader( IEnumerable<CustomBodyRule> rulesToCheck )
		{
			var containsRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Contains );
			var wildcardRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Wildcard );
			var regexRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Regular );

			var regexResults = ProcessHeaderRegexRules( regexRules );
			var wildcardResults = ProcessHeaderWildcardRules( wildcardRules );
			var containsResults = ProcessHeaderContainsRules( containsRules );

			var results = new Dictionary<CustomBodyRule, int>();
			regexResults.Each( kvp => results[kvp.Key] = kvp.Value );
			wildcardResults.Each( kvp => results[kvp.Key] = kvp.Value );
			containsResults.Each( kvp => results[kvp.Key] = kvp.Value );

			return results;
		}

		/// <summary>
		/// Processes only rules set to check against body sections. Returns a list of rules that matched
		/// </summary>
		public Dictionary<CustomBodyRule, int> ProcessBody( IEnumerable<CustomBodyRule> rulesToCheck )
		{
			var containsRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Contains );
			var wildcardRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Wildcard );
			var regexRules = rulesToCheck.Where( r => r.RuleType == CustomBodyRuleType.Regular );

			var regexResults = ProcessBodyRegexRules( regexRules );
			var wildcardResults = ProcessBodyWildcardRules( wildcardRules );
			var containsResults = ProcessBodyContainsRules( containsRules );

			var results = new Dictionary<CustomBodyRule, int>();
			regexResults.Each( kvp => results[kvp.Key] = kvp.Value );
			wildcardResults.Each( kvp => results[kvp.Key] = kvp.Value );
			containsResults.Each( kvp => results[kvp.Key] = kvp.Value );

			return results;
		}

		#region Helper

		private Dictionary<CustomBodyRule, int> ProcessHeaderContainsRules( IEnumerable<CustomBodyRule> containsRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in containsRules )
			{
				// RuleArg is treated as a header name and lowercased before the lookup. If the
				// message lacks that header, the rule is skipped and gets no entry.
				if( !this.messageContext.HeaderFieldMap.ContainsKey( rule.RuleArg.ToLowerInvariant() ) )
					continue;

				// The list holds positions in Header.Fields for every occurrence of the header, so
				// a repeated header is tested once per occurrence.
				List<int> indexes = this.messageContext.HeaderFieldMap[rule.RuleArg.ToLowerInvariant()];

				foreach( int utmp in indexes )
				{
					RFC2822HeaderField headerField = this.messageContext.Header.Fields[utmp];
					string headerString = headerField.UnfoldedValue;

					bool doneWithRule = false;
					// When MatchMultiple is false, the first item that hits in any occurrence ends
					// the rule with a count of 1. When it is true, every item that hits in every
					// occurrence adds one. For example, two fields with three items that are all
					// present give 6.
					foreach( string ruleItem in rule.RuleItems )
					{
						if( headerString.IndexOfInvariant( ruleItem ) != -1 )
						{
							if( !results.ContainsKey( rule ) )
								results[rule] = 1;
							else
								results[rule] += 1;

							if( !rule.MatchMultiple )
							{
								doneWithRule = true;
								break;
							}
						}
					}
					// The inner break leaves only the item loop. This flag also stops the scan
					// over the remaining occurrences.
					if( doneWithRule )
						break;
				}
			}
			return results;
		}

		private Dictionary<CustomBodyRule, int> ProcessHeaderWildcardRules( IEnumerable<CustomBodyRule> containsRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in containsRules )
			{
				if( !this.messageContext.HeaderFieldMap.ContainsKey( rule.RuleArg.ToLowerInvariant() ) )
					continue;

				List<int> indexes = this.messageContext.HeaderFieldMap[rule.RuleArg.ToLowerInvariant()];

				foreach( int utmp in indexes )
				{
					RFC2822HeaderField headerField = this.messageContext.Header.Fields[utmp];
					string headerString = headerField.UnfoldedValue;

					bool doneWithRule = false;
					foreach( string ruleItem in rule.RuleItems )
					{
						// A new WildCard is built for each item and each field. The unfolded value
						// is passed by ref, so a fresh local is used for every field.
						var wildcard = new WildCard( ruleItem );
						if( wildcard.Match( ref headerString ) )
						{
							if( !results.ContainsKey( rule ) )
								results[rule] = 1;
							else
								results[rule] += 1;

							if( !rule.MatchMultiple )
							{
								doneWithRule = true;
								break;
							}
						}
					}
					if( doneWithRule )
						break;
				}
			}
			return results;
		}

		private Dictionary<CustomBodyRule, int> ProcessHeaderRegexRules( IEnumerable<CustomBodyRule> containsRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in containsRules )
			{
				if( !this.messageContext.HeaderFieldMap.ContainsKey( rule.RuleArg.ToLowerInvariant() ) )
					continue;

				List<int> indexes = this.messageContext.HeaderFieldMap[rule.RuleArg.ToLowerInvariant()];

				foreach( int utmp in indexes )
				{
					RFC2822HeaderField headerField = this.messageContext.Header.Fields[utmp];
					string headerString = headerField.UnfoldedValue;

					bool doneWithRule = false;
					foreach( string ruleItem in rule.RuleItems )
					{
						// The static Regex.Match compiles the item as a pattern, ignoring case. An
						// invalid pattern throws ArgumentException. Nothing here catches it, so it
						// escapes Process.
						Match match = Regex.Match( headerString, ruleItem, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );
						if( match.Success )
						{
							if( !results.ContainsKey( rule ) )
								results[rule] = 1;
							else
								results[rule] += 1;

							if( !rule.MatchMultiple )
							{
								doneWithRule = true;
								break;
							}
						}
					}
					if( doneWithRule )
						break;
				}
			}
			return results;
		}

		/// <summary>
		/// Processes all regex rules on the raw header and body
		/// </summary>
		/// <param name="containsRules">The rules to check against</param>
		private Dictionary<CustomBodyRule, int> ProcessRawRegexRules( IEnumerable<CustomBodyRule> containsRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in containsRules )
			{
				foreach( string ruleItem in rule.RuleItems )
				{
					// Header text and body are joined with no separator, so a pattern can match
					// across the boundary between them. The string is rebuilt for each item.
					string raw = messageContext.RawHeaderText + messageContext.RawBody;
					Match match = Regex.Match( raw, ruleItem, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );
					if( match.Success )
					{
						if( !results.ContainsKey( rule ) )
							results[rule] = 1;
						else
							results[rule] += 1;

						// There is no outer loop here, so this break alone ends the rule. The
						// count is 1 when MatchMultiple is false. When it is true, the count is
						// the number of items that match: 3 items with 2 present give 2.
						if( !rule.MatchMultiple )
							break;
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Processes all wildcard rules on the raw header and body
		/// </summary>
		/// <param name="containsRules">The rules to check against</param>
		private Dictionary<CustomBodyRule, int> ProcessRawWildcardRules( IEnumerable<CustomBodyRule> containsRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in containsRules )
			{
				foreach( string ruleItem in rule.RuleItems )
				{
					var wildcard = new WildCard( ruleItem );
					string raw = messageContext.RawHeaderText + messageContext.RawBody;
					// The concatenated copy is passed by ref, so the context's own strings are not
					// what the matcher receives.
					if( wildcard.Match( ref raw ) )
					{
						if( !results.ContainsKey( rule ) )
							results[rule] = 1;
						else
							results[rule] += 1;

						if( !rule.MatchMultiple )
							break;
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Processes all contains rules on the raw header and body
		/// </summary>
		/// <param name="containsRules">The rules to check against</param>
		private Dictionary<CustomBodyRule, int> ProcessRawContainsRules( IEnumerable<CustomBodyRule> containsRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in containsRules )
			{
				foreach( string ruleItem in rule.RuleItems )
				{
					string raw = messageContext.RawHeaderText + messageContext.RawBody;
					// Each item adds at most one, however many times it occurs in the raw text.
					if( raw.ContainsInvariant( ruleItem ) )
					{
						if( !results.ContainsKey( rule ) )
							results[rule] = 1;
						else
							results[rule] += 1;

						if( !rule.MatchMultiple )
							break;
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Processes all body contains rules on all parts of the messages
		/// </summary>
		/// <param name="containsRules">The rules to check against</param>
		private Dictionary<CustomBodyRule, int> ProcessBodyContainsRules( IEnumerable<CustomBodyRule> containsRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in containsRules )
			{
				// Each known text part carries a plain and an HTML rendering. When MatchMultiple
				// is false, the first hit in any part ends the rule.
				foreach( KeyValuePair<MimePart, MessageContext.TextPartInfo> kvp in messageContext.KnownTextPartStrings )
				{
					bool doneWithRule = false;
					foreach( string ruleItem in rule.RuleItems )
					{
						// A hit in either rendering counts once for that item and part, even if
						// both renderings contain it.
						if( kvp.Value.PlainText.ContainsInvariant( ruleItem ) || kvp.Value.HtmlText.ContainsInvariant( ruleItem ) )
						{
							if( !results.ContainsKey( rule ) )
								results[rule] = 1;
							else
								results[rule] += 1;

							if( !rule.MatchMultiple )
							{
								doneWithRule = true;
								break;
							}
						}
					}
					// Leaves the part loop so that no later part adds to a rule that already
					// stopped.
					if( doneWithRule )
						break;
				}
			}

			return results;
		}

		/// <summary>
		/// Processes all wildcard rules on all parts of the messages
		/// </summary>
		/// <param name="wildcardRules">The rules to check against</param>
		private Dictionary<CustomBodyRule, int> ProcessBodyWildcardRules( IEnumerable<CustomBodyRule> wildcardRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in wildcardRules )
			{
				foreach( KeyValuePair<MimePart, MessageContext.TextPartInfo> kvp in messageContext.KnownTextPartStrings )
				{
					bool doneWithRule = false;

					foreach( string ruleItem in rule.RuleItems )
					{
						var wildcard = new WildCard( ruleItem );

						// HTML and plain text are tested separately, and each can add one. With
						// MatchMultiple true, an item found in both renderings of one part adds 2.
						// The contains and regex helpers add at most 1 in that case.
						string tmp = kvp.Value.HtmlText;
						if( wildcard.Match( ref tmp ) )
						{
							if( !results.ContainsKey( rule ) )
								results[rule] = 1;
							else
								results[rule] += 1;

							if( !rule.MatchMultiple )
							{
								doneWithRule = true;
								break;
							}
						}
						// Reached after an HTML hit only when MatchMultiple is true, because
						// otherwise the break above has already left the loop.
						tmp = kvp.Value.PlainText;
						if( wildcard.Match( ref tmp ) )
						{
							if( !results.ContainsKey( rule ) )
								results[rule] = 1;
							else
								results[rule] += 1;

							if( !rule.MatchMultiple )
							{
								doneWithRule = true;
								break;
							}
						}

					}
					// Stops the part loop after a non-multiple rule has matched.
					if( doneWithRule )
						break;
				}
			}
			return results;
		}

		/// <summary>
		/// Processes all regex rules on all parts of the messages
		/// </summary>
		/// <param name="regexRules">The rules to check against</param>
		private Dictionary<CustomBodyRule, int> ProcessBodyRegexRules( IEnumerable<CustomBodyRule> regexRules )
		{
			var results = new Dictionary<CustomBodyRule, int>();
			foreach( CustomBodyRule rule in regexRules )
			{
				foreach( KeyValuePair<MimePart, MessageContext.TextPartInfo> kvp in messageContext.KnownTextPartStrings )
				{
					bool doneWithRule = false;
					foreach( string ruleItem in rule.RuleItems )
					{
						// The HTML rendering is tried first. The plain text is tested only if the
						// HTML fails, so each item adds at most one per part.
						Match match = Regex.Match( kvp.Value.HtmlText, ruleItem, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );
						if( match.Success )
						{
							if( !results.ContainsKey( rule ) )
								results[rule] = 1;
							else
								results[rule] += 1;

							if( !rule.MatchMultiple )
							{
								doneWithRule = true;
								break;
							}
						}
						else
						{
							// Same pattern and options as the HTML attempt. An invalid pattern
							// would already have thrown on the first call.
							match = Regex.Match( kvp.Value.PlainText, ruleItem, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );
							if( match.Success )
							{
								if( !results.ContainsKey( rule ) )
									results[rule] = 1;
								else
									results[rule] += 1;

								if( !rule.MatchMultiple )
								{
									doneWithRule = true;
									break;
								}
							}
						}
					}
					// Ends the scan of further parts once a non-multiple rule has recorded its
					// single hit.
					if( doneWithRule )
						break;
				}
			}
			return results;
		}

		#endregion
	}
}
