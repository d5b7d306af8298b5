/*
 * Evaluates a domain's SPF policy for a connecting IP and sender. DoCheck looks up the record
 * text, expands its %{...} macros, then walks the space-separated terms in order: the first
 * matching mechanism sets result from its prefix, a mechanism error gives PermError, and redirect
 * and exp modifiers are collected. Include terms and a trailing redirect run a new SPFChecker for
 * the other domain, handing down callCount and recursiveCount so nested checks stay within
 * maxCalls and maxRecursiveCalls. The outcome is left in the public result, failReason and
 * failExplanation fields.
 */
using System;
using System.Net;
using System.Net.Sockets;
using EvbeDex.DNS;
using System.Text.RegularExpressions;
using System.Text;
using EvbeDex.Common;
using System.Net.NetworkInformation;
using EvbeDex.Events;
using EvbeDex.ZallaLio.Utilities;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using EvbeDex.ZallaLio.Configuration;
using EvbeDex.ZallaLio.Common;
using ZallaLio.Config.Spam;
using EvbeDex.ZallaLio.DomainManagement;
using ZallaLio.Config;
using System.Net.Mail;
using System.Web;
using EvbeDex.DNS.MX;
using System.Security.Cryptography.X509Certificates;
using EvbeDex.ZallaLio.MailServices;
using EvbeDex.ZallaLio.ServiceLayer;

namespace EvbeDex.ZallaLio.SPF
{
	public class SPFChecker
	{
		//actually humans will really never reach this many.  But it might still happen if there are more lookups in the recursive calls.
		public static int maxCalls = 100;
		/// <summary>
		/// Depth limit for include and redirect sub-checks; each sub-checker starts with
		/// recursiveCount one above its parent.
		/// </summary>
		public static int maxRecursiveCalls = 10;
		/// <summary>
		/// Counts checks and sub-check calls along the chain and is compared with maxCalls before a
		/// new sub-check starts.
		/// </summary>
		int callCount = 0;
		int recursiveCount = 0;

		public string ip = "";
		public string sender = "";
		public string domain = "";
		/// <summary>
		/// Stays Neutral when no term matches and no redirect applies.
		/// </summary>
		public SPFCheckResultType result = SPFCheckResultType.Neutral;
		public string failReason = "";
		public string failExplanation = "";

		/// <summary>
		/// Holds the redirect and exp values seen so far; a second occurrence of either ends the
		/// check with PermError.
		/// </summary>
		Modifier modifier = new Modifier();
		/// <summary>
		/// Used only as the %{h} macro text and passed on to sub-checkers.
		/// </summary>
		string returnPath = "";

		/// <summary>
		/// Stores the values unchanged; sub-checkers are built this way and then given their counts
		/// by the caller.
		/// </summary>
		public SPFChecker(string ip, string sender, string domain, string returnPath)
		{
			this.ip = ip;
			this.sender = sender;
			this.domain = domain;
			this.returnPath = returnPath;
		}

		/// <summary>
		/// Trims and lowercases sender and domain, and turns "/" and "%" in the sender into "@".
		/// </summary>
		public SPFChecker(string ip, string sender, string domain, int callCount, int recursiveCount)
		{
			this.ip = ip;
			this.sender = sender.Trim().ToLowerInvariant();
			this.domain = domain.Trim().ToLowerInvariant();
			this.callCount = callCount;
			this.recursiveCount = recursiveCount;
			//Sender should be like %s or %l@%{o} or fred@example.com
			this.sender = this.sender.Replace("/", "@").Replace("%", "@").Trim().ToLowerInvariant();
			if (sender.StartsWith("@"))
				sender = "postmaster" + sender; //don't want null user names.
			else
				sender = "postmaster@" + sender; //don't want null user names.
		}

		/// <summary>
		/// Takes the values for ip, sender, domain, maxRecursiveCalls, and maxCalls, and sets the result depending on the SPF check.
		/// </summary>
		public void DoCheck()
		{
			callCount++;

			// "example.com" passes; "localhost" or ".com" fail at once without a lookup.
			if (!IsFQDN(domain))
			{
				result = SPFCheckResultType.Fail;
				failReason = "Malformed Domain";
				return;
			}

			// An empty lookup result is taken as no SPF record, giving None.
			string spfText = SPFLookup.Lookup(domain);
			
			if (spfText.Length == 0)
			{
				result = SPFCheckResultType.None;
				return;
			}

			// Macros are expanded across the whole record before it is split into terms.
			spfText = ExpandMacros(spfText);

			// Repeated spaces yield empty terms, which are skipped below along with the version
			// tag.
			string[] spfParts = spfText.Split(' ');
			//go through the rules of spf

			Mechanism mech = new Mechanism();

			for (int i = 0; i < spfParts.Length; i++)
			{
				string checkLine = spfParts[i].ToLowerInvariant().Trim();
				if (checkLine == "v=spf1" || checkLine.Length == 0)
					continue;
				// An exception while handling one term is swallowed and evaluation moves on to the
				// next term.
				try
				{
					//these fields can be prefixed with '+', '-', '~', and '?'

					if (IsMechanism(checkLine))
					{
						#region HandleMatching
						// An include replaces mech with the outcome of a full sub-check; other
						// mechanisms reuse the same Mechanism object.
						if (IsIncludeMechanism(checkLine))
						{
							mech = HandleIncludeMechanism(ip, sender, domain, checkLine);
						}
						else
						{
							//Handle the matching via the Mechanism class. 
							mech.Match(ip, sender, domain, checkLine);
						}

						// The first matching term decides, so later terms and any redirect are
						// never evaluated.
						if (mech.result == MechanismResult.Match)
						{
							//Return the value indicated by the match
							//Mechanism Results -->
							//+ (same as no indicator at all)	Pass		
							//- 								Fail		
							//~ 								SoftFail	
							//? 								Neutral		
							switch (mech.prefix)
							{
								case (MechanismPrefix.Pass):
									result = SPFCheckResultType.Pass;
									break;

								case (MechanismPrefix.Fail):
									result = SPFCheckResultType.Fail;
									failReason = "Not Permitted";
									failExplanation = "";
									break;

								case (MechanismPrefix.SoftFail):
									result = SPFCheckResultType.SoftFail;
									break;

								case (MechanismPrefix.Neutral):
									result = SPFCheckResultType.Neutral;
									break;
							}
							return;
						}
						else if (mech.result == MechanismResult.Exception)
						{
							//return back a PermError
							result = SPFCheckResultType.PermError;
							return;
						}

						#endregion

					}
					else
					{
						//the field should be a modifier.
						string[] fieldSplit = checkLine.Split('=');

						// Only name=value with a single '=' counts; other names are ignored, as is
						// a term like "exp=a=b".
						if (fieldSplit.Length == 2)
						{
							if (fieldSplit[0] == "redirect")
							{
								if (modifier.redirect.Length > 0)
								{
									result = SPFCheckResultType.PermError;
									return;
								}
								else
									modifier.redirect = fieldSplit[1];
							}
							if (fieldSplit[0] == "exp")
							{
								if (modifier.exp.Length > 0)
								{
									result = SPFCheckResultType.PermError;
									return;
								}
								else
									modifier.exp = fieldSplit[1];
							}
						}
					}
				}
				catch
				{
					//ignore any errors
				}
			}

			//if a redirect is required this should be the last thing executed.
			//This means the redirect will be ignored if a prefix match occurs first.
			if (modifier.redirect.Length > 0 && recursiveCount < maxRecursiveCalls)
			{
				// callCount is raised before the test, so at 99 it becomes 100, fails, and the
				// check returns with the result the terms left.
				if (++callCount < maxCalls)
				{
					// Only the target's result and, on Fail, its reason and explanation are copied
					// back; its callCount is not.
					SPFChecker redirectChecker = new SPFChecker(ip, sender, modifier.redirect, returnPath);
					redirectChecker.recursiveCount = recursiveCount + 1;
					redirectChecker.callCount = callCount;
					redirectChecker.DoCheck();
					result = redirectChecker.result;
					if (result == SPFCheckResultType.Fail)
					{
						failReason = redirectChecker.failReason;
						failExplanation = redirectChecker.failExplanation;
					}
				}
				else
				{
					return;
				} 
			}

			return;
		}

		private string ExpandMacros(string spfText)
		{
			MatchCollection matches = Regex.Matches(spfText, @"%{(?<macro>s|l|o|d|i|p|v|h)(?<transformers>(?:r|\d)*?)(?<delimiter>(?:\.|-|\+|,|/|_|=)?)}", RegexOptions.IgnoreCase);
			if (matches.Count == 0)
			{
				return spfText;
			}

			foreach (Match m in matches)
			{
				Group macroGroup = m.Groups["macro"];
				Group transformerGroup = m.Groups["transformers"];
				Group delimiterGroup = m.Groups["delimiter"];

				string macroText = GetReplacementTextForMacro(macroGroup.Value[0]);

				char delimiterValue = '.';
				if (delimiterGroup.Value != string.Empty)
				{
					delimiterValue = delimiterGroup.Value[0];
				}

				if (transformerGroup.Value != string.Empty)
				{
					macroText = TransformMacroText(macroText, transformerGroup.Value, delimiterValue);
				}
				spfText = spfText.Replace(m.Value, macroText);
			}

			return spfText;
		}

		private string TransformMacroText(string macroText, string transformerValue, char delimiter)
		{
			// Any 'r' reverses the list; the remaining digits give how many rightmost items to
			// keep.
			bool reverseList = transformerValue.IndexOfInvariant("r") > -1;

			string[] macroSplit = macroText.Split(delimiter);

			if (reverseList)
				Array.Reverse(macroSplit);

			string amount = transformerValue.Replace("r", "");

			int amountClosingCount = macroSplit.Length;
			// Only digits can reach the parse, so it fails only when the number is too large for
			// an int, and the macro then expands to "".
			if (amount.HasValue())
				if (!int.TryParse(amount, out amountClosingCount))
					return string.Empty;

			// A count above the list length keeps every item; a count of 0 skips the loop and
			// returns "".
			if (amountClosingCount > macroSplit.Length)
				amountClosingCount = macroSplit.Length;

			StringBuilder sb = new StringBuilder();
			// Items are rejoined with '.' whatever delimiter split them: "%{d2}" on
			// mail.example.com gives three items, starts at index 1, and yields "example.com".
			for (int i = macroSplit.Length - amountClosingCount; i < macroSplit.Length; i++)
				if (i != macroSplit.Length - 1)
					sb.AppendFormat("{0}.", macroSplit[i]);
				else
					sb.Append(macroSplit[i]);

			return sb.ToString();
		}
		
		private string GetReplacementTextForMacro(char macroLetter)
		{
			switch (macroLetter)
			{
				case 's':
					return sender;
				case 'l':
					// Text before the first '@', or the whole sender if it has none.
					return sender.Split('@')[0]; //Local part of sender
				case 'o':
				case 'd':
					return domain;
				case 'i':
					return ip;
				case 'p':
					return PTRLookup.Lookup(ip);
				case 'v':
					IPAddress address = IPAddress.Parse(ip);
					if (address == null)
						return "in-addr";
					else if (address.AddressFamily == AddressFamily.InterNetworkV6)
						return "ip6";
					else
						return "in-addr";
				case 'h':
					return returnPath;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// One leading qualifier character is ignored, so "-include:x" and "include:x" both count.
		/// </summary>
		private bool IsIncludeMechanism(string spfItem)
		{
			if (spfItem.Length == 0)
				return false;
			//match everything after any possible prefix
			if ("+-~?".IndexOf(spfItem[0]) > -1)
				spfItem = spfItem.Substring(1);
			return spfItem.StartsWith("include");
		}

		private Mechanism HandleIncludeMechanism(string ip, string sender, string domain, string spfItem)
		{
			int position = 0;
			string tmpPrefix = "";
			string tmpDomain = "";
			SPFCheckResultType checkResult = SPFCheckResultType.Neutral;
			Mechanism result = new Mechanism();

			// Parse fills tmpDomain with the include target; a term it cannot parse becomes an
			// Exception, which DoCheck turns into PermError.
			if (!result.Parse(spfItem, ref tmpPrefix, ref tmpDomain, ref position))
			{
				result.result = MechanismResult.Exception;
				result.exceptionText = string.Format("Parse of '{0}' failed",spfItem);
				return result;
			}
			else
			{
				// The depth test runs first, so callCount is not raised once the depth limit is
				// already reached.
				if (recursiveCount >= maxRecursiveCalls || ++callCount >= maxCalls)
				{
					result.result = MechanismResult.Exception;
					result.exceptionText = string.Format("Too many check_host calls.  Recursive calls = {0}, total calls = {1}", recursiveCount, callCount);
					return result;
				}
				else
				{
					//Set it up to call whatever SPF lookup is in use.
					SPFChecker subChecker = new SPFChecker(ip, sender, tmpDomain, returnPath);
					subChecker.recursiveCount = recursiveCount + 1;
					subChecker.callCount = callCount;
					subChecker.DoCheck();
					// Copying the child's count back makes lookups inside the include count
					// against this checker's budget.
					callCount = subChecker.callCount;
					checkResult = subChecker.result;

					//Handle the pathways of the returned value.  The easiest way is just to have the switch build the
					//return value, then return it and do nothing after the switch statement.
					switch (checkResult)
					{
						// Only a Pass inside the include counts as a match; Fail, SoftFail and
						// Neutral let evaluation continue with the next term, while TempError,
						// PermError and None become Exception.
						case SPFCheckResultType.Pass:
						   result.result = MechanismResult.Match;
							break;

						case SPFCheckResultType.Fail:
							result.result = MechanismResult.NotMatch;
							break;

						case SPFCheckResultType.SoftFail:
							result.result = MechanismResult.NotMatch;
							break;

						case SPFCheckResultType.Neutral:
							result.result = MechanismResult.NotMatch;
							break;

						case SPFCheckResultType.TempError:
							result.result = MechanismResult.Exception;
							result.exceptionText = "TempError";
							break;

						case SPFCheckResultType.PermError:
							result.result = MechanismResult.Exception;
							result.exceptionText = "PermError";
							break;

						case SPFCheckResultType.None:
							result.result = MechanismResult.Exception;
							result.exceptionText = "None";
							break;

					}
					return result;
				}
			}
		}

		/// <summary>
		/// A term that begins with +, -, ~ or ? is always taken as a mechanism; otherwise only the
		/// listed names count, and anything else, such as redirect=, goes to the modifier branch.
		/// </summary>
		private bool IsMechanism(string spfItem)
		{
			if (spfItem.Length == 0)
				return false;
			if ("+-~?".IndexOf(spfItem[0]) > -1)
				return true; //The empty prefix means +.
			if (
				(spfItem.StartsWith("all")) ||
				(spfItem.StartsWith("include")) ||
				(spfItem == "a") ||
				(spfItem.StartsWith("a:")) ||
				(spfItem.StartsWith("a/")) ||
				(spfItem.StartsWith("mx")) ||
				(spfItem.StartsWith("ptr")) ||
				(spfItem.StartsWith("ip4")) ||
				(spfItem.StartsWith("ip6")) ||
				(spfItem.StartsWith("exists"))) return true;
			return false;
		}

		private MechanismResult ProcessMechanism(string spfItem)
		{
			MechanismResult result = MechanismResult.NotMatch;



			return result;
		}
		
		/// <summary>
		/// Needs at least two dot-separated labels with the first two non-empty; later labels are
		/// not checked.
		/// </summary>
		private bool IsFQDN(string domain)
		{
			string[] items = domain.Split('.');
			if (items.Length < 2)
				return false;
			if (items[0].Length == 0 || items[1].Length == 0)
				return false;
			return true;
		}
	}
}
