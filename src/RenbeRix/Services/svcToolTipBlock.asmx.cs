/*
 * Script-callable service that reports and changes whether a sender address is blocked for the
 * signed-in user, using that user's content filter groups. IsBlocked counts an address as blocked
 * when it is listed by a non-negated filter of the matcher's type in a group with a Delete action.
 * BlockUser edits the fetched groups in place and writes the whole set back in one call. Both
 * return a BlockStatus describing the opposite action, ready to be sent back as the next request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.Script.Services;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.ContentFilters;
using ContentFilterFieldType2 = ZallaLio.Config.ContentFilters.ContentFilterFieldType2;
using ContentFilterType2 = ZallaLio.Config.ContentFilters.ContentFilterType2;
using ContentFilterGroupMatchType = ZallaLio.Config.ContentFilters.ContentFilterGroupMatchType;
using System.Linq;
using EvbeDex.Common.Attributes;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.Services
{
	[WebService( Namespace = "http://tempuri.org/" ), WebServiceNoDocument]
	[WebServiceBinding( ConformsTo = WsiProfiles.BasicProfile1_1 )]
	[GenerateScriptType(typeof(SuperHyperData))]
	[ScriptService]
	public class svcToolTipBlock : WebService
	{
		/// <summary>
		/// Produces "ClassName - MethodName: (args)", or an empty string when method is null;
		/// arguments itself must not be null.
		/// </summary>
		private string CreateLogString( System.Reflection.MethodBase method, List<string> arguments )
		{
			string colOut = ListToString( arguments.ToArray() );
			if ( method != null )
				return this.GetType().Name + " - " + method.Name + ": " + colOut;
			return "";
		}

		/// <summary>
		/// For {"a", "b"} this returns "(a, b, )", trailing separator included; a null array gives
		/// an empty string rather than "()".
		/// </summary>
		private string ListToString( string[] items )
		{
			System.Text.StringBuilder sb;
			if ( items != null )
			{
				sb = new System.Text.StringBuilder( "(" );
				foreach ( string item in items )
				{
					sb.Append( item + ", " );
				}

				sb.Append( ")" );
				return sb.ToString();
			}
			return "";
		}

		/// <summary>
		/// blockUser and label name the action the client can take next, so blockUser is true when
		/// the address is not currently blocked.
		/// </summary>
		public struct BlockStatus
		{
			public string label;
			public bool blockUser;
			public string blockEmail;
			public bool chatOnline;
			public string presence;
			public string returnString;
		}

		[WebMethod( true )]
		public BlockStatus IsBlocked( string email, bool chatOnline, string presence)
		{
			var allGroups = RemoteWrapper.GetContentFilterGroups_User( Global.CurrentUser, Global.CurrentUser.EmailAddress );
			var matcher = new ContentFilter2( null, ContentFilterFieldType2.FromAddress, ContentFilterType2.Equals);
			var b = new BlockStatus();
			var blocked = new BlockStatus();

			// SearchArguments.Contains is an exact, case-sensitive match on the address. The first
			// hit returns at once, so later groups are never examined.
			foreach ( ContentFilterGroup group in allGroups )
				foreach ( ContentFilter2 filter in group.Filters )
					if ( filter.FilterType == matcher.FilterType && !filter.ApplyLogicalNot )
						foreach( ContentFilterAction2 action in group.Actions )
							if( action.ActionType == ContentFilterActionType2.Delete && filter.SearchArguments.Contains(email))
							{
								// When the address is blocked, Unblock is offered; for the user's
								// own address the self message replaces the unblocked text.
								blocked.blockUser = false;
								blocked.label = GlobalStrings.Unblock;
								blocked.blockEmail = email;
								blocked.chatOnline = chatOnline;
								blocked.presence = presence;
								blocked.returnString = blocked.blockUser ? string.Format( GlobalStrings.BlockedSender, email ) : string.Format( GlobalStrings.UnblockedSender, email );
								if( Global.CurrentUser.EmailAddress.EqualsInvariant( email ) )
								{
									blocked.returnString = GlobalStrings.CannotBlockSelf;
								}
								return blocked;
							}

			b.blockUser = true;
			b.label = GlobalStrings.Block;
			b.blockEmail = email;
			b.chatOnline = chatOnline;
			b.presence = presence;
			b.returnString = b.blockUser ? string.Format( GlobalStrings.BlockedSender, email ) : string.Format( GlobalStrings.UnblockedSender, email );
			if( Global.CurrentUser.EmailAddress.EqualsInvariant( email ) )
			{
				b.returnString = GlobalStrings.CannotBlockSelf;
			}
			return b;
		}

		/// <summary>
		/// The returned status is filled in before any change and already describes the reverse
		/// action. Blocking one's own address returns early and saves nothing, but unblocking it is
		/// allowed.
		/// </summary>
		[WebMethod( true )]
		public BlockStatus BlockUser( bool block, string email )
		{
			BlockStatus stat = new BlockStatus();
			stat.blockUser = !block;
			stat.label = block ? GlobalStrings.Unblock : GlobalStrings.Block;
			stat.blockEmail = email;
			stat.chatOnline = false;
			stat.presence = "inactive";
			stat.returnString = stat.blockUser ? string.Format( GlobalStrings.BlockedSender, email ) : string.Format( GlobalStrings.UnblockedSender, email );
			if( Global.CurrentUser.EmailAddress.EqualsInvariant( email ) & block )
			{
				stat.returnString = GlobalStrings.CannotBlockSelf;
				return stat;
			}

			ContentFilterGroup[] allGroups = RemoteWrapper.GetContentFilterGroups_User( Global.CurrentUser, Global.CurrentUser.EmailAddress );
			// groups holds the same group objects as allGroups, so the in-place edits below reach
			// the saved list, and only a newly created group must be added.
			List<ContentFilterGroup> groups = new List<ContentFilterGroup>( allGroups );
			if( !block )
			{
				ContentFilter2 matcher = new ContentFilter2( null, ContentFilterFieldType2.FromAddress, ContentFilterType2.Equals);

				foreach ( ContentFilterGroup group in allGroups )
				{
					// In the blocked-senders group, the first filter's arguments minus the address
					// are written to every filter; for example, {a, b} with email b gives {a} for
					// each filter. If this leaves args empty, the next filter recomputes from its
					// own arguments.
					if( group.InternalType == ContentFilterInternalType.BlockedSenders )
					{
						List<string> args = new List<string>();
						foreach ( ContentFilter2 filter in group.Filters )
						{
							if( args.Count == 0 )
							{
								args.AddRange( filter.SearchArguments );
								args = args.Where( s => !s.EqualsInvariant( email ) ).ToList();
							}

							filter.SearchArguments = args.ToArray();
						}
					}
					else
					{
						// In other groups, the address is removed from each non-negated matching
						// filter whose group has a Delete action.
						foreach ( ContentFilter2 filter in group.Filters )
							if ( filter.FilterType == matcher.FilterType && !filter.ApplyLogicalNot )
								foreach( ContentFilterAction2 action in group.Actions )
									if( action.ActionType == ContentFilterActionType2.Delete )
										filter.SearchArguments = filter.SearchArguments.Where( p => !p.EqualsInvariant( email ) ).ToArray();
					}
				}
			}
			else
			{
				ContentFilterGroup internalBlockGroup = allGroups.Where( g => g.InternalType == ContentFilterInternalType.BlockedSenders ).FirstOrDefault();
				if ( internalBlockGroup != null )
				{
					List<string> args = new List<string>();
					foreach ( ContentFilter2 filter in internalBlockGroup.Filters )
					{
						// The address is appended to the first filter's arguments, and that list
						// is copied to every filter; an address already listed is appended again.
						if( args.Count == 0 )
						{
							args.AddRange( filter.SearchArguments );
							args.Add( email );
						}
						filter.SearchArguments = args.ToArray();
					}
				}
				else
				{
					// With no blocked-senders group, a new one gets an ID one above the highest
					// existing ID, or 1 if there are none; IDs 3 and 7 give 8. It holds From and
					// envelope-From filters on the address and one Delete action.
					internalBlockGroup = new ContentFilterGroup( allGroups.Length == 0 ? 1 : allGroups.Max( g => g.ID ) + 1, GlobalStrings.InternalBlockedSenders, ContentFilterGroupMatchType.And ) { InternalType = ContentFilterInternalType.BlockedSenders };
					var filters = new List<ContentFilter2>();

					// Email
					ContentFilter2 filt = new ContentFilter2( new string[] { email }, ContentFilterFieldType2.FromAddress, ContentFilterType2.Equals ) { ApplyLogicalNot = false };
					filters.Add( filt );

					// Envelope Sender
					filt = new ContentFilter2( new string[] { email }, ContentFilterFieldType2.EnvelopeFromAddress, ContentFilterType2.Equals) { ApplyLogicalNot = false };
					filters.Add( filt );

					internalBlockGroup.Filters = filters.ToArray();
					var actions = new List<ContentFilterAction2>();
					actions.Add( new ContentFilterAction2( ContentFilterActionType2.Delete, "" ) );
					internalBlockGroup.Actions = actions.ToArray();
					
					//also - add this group to the list
					groups.Add( internalBlockGroup );
				}
			}
			// Nothing is stored until this call, which writes back every group, changed or not.
			RemoteWrapper.SetContentFilterGroups_User( Global.CurrentUser, Global.CurrentUser.EmailAddress, groups.ToArray() );	
			return stat;
		}
	}
}
