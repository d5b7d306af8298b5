using System;

namespace EvbeDex.ZallaLio.MailStore.MailingLists
{
	/// <summary>
	/// Generator class for bounce addresses
	/// </summary>
	public static class BounceAddressGenerator
	{
		/// <summary>
		/// Generates a new bounce address
		/// </summary>
		/// <returns>A new bounce address string</returns>
		public static string Generate()
		{
			return Guid.NewGuid().ToString( "N" );
		}

		/// <summary>
		/// Tries to parse the given address and returns the details
		/// </summary>
		/// <param name="address">the address to parse</param>
		/// <param name="details">the parsed details</param>
		/// <returns>true - valid address, false - invalid</returns>
		public static bool TryParse( string address, out BounceAddressDetails details )
		{
			details = new BounceAddressDetails();

			try
			{
				// The list name ends at the last '-' before the '@', since the "N" Guid holds no '-'.
				int metaPos = address.LastIndexOf( "-", address.IndexOf( "@" ) < 0 ? address.Length - 1 : address.IndexOf( "@" ) );

				if( metaPos == -1 )
				{
					return false;
				}

				// If there is no '@', domainPos is -1 and the whole address becomes the domain.
				// The Guid substring then has a wrong length and throws, which gives false.
				int domainPos = address.IndexOf( "@" );

				details.ListName = address.Substring( 0, metaPos );
				details.DomainName = address.Substring( domainPos + 1, address.Length - domainPos - 1 );
				// For "list-<32 hex>@example.com" the Guid length is the total length minus the
				// domain, the list name, and 2 for '-' and '@'.
				details.BounceAddressIdentifier = new Guid( address.Substring( metaPos + 1, address.Length - ( details.DomainName.Length + details.ListName.Length + 2 ) ) );

				return true;
			}
			catch( Exception )
			{
				return false;
			}
		}

		/// <summary>
		/// Generates the bounce address to use when sending a mailing list message to a subscriber 
		/// </summary>
		/// <param name="subscriber">the subscriber to create for</param>
		/// <param name="list">the list to create for</param>
		/// <param name="domainName">the domain that the list exists on</param>
		/// <returns>the bounce address string generated</returns>
		public static string GetForSubscriber( global::ZallaLio.Config.MailingLists.ListSubscriber subscriber, global::ZallaLio.Config.MailingLists.MailingList list, string domainName )
		{
			// Produces list-guid@domain, the layout TryParse expects. The bounce value is a
			// 32-digit "N" Guid, as made by Generate.
			return string.Format( "{0}-{1}@{2}", list.ListAddress, subscriber.BounceAddress, domainName );
		}
	}

	/// <summary>
	/// Details class for a bounce address
	/// </summary>
	public class BounceAddressDetails
	{
		/// <summary>
		/// Gets or sets the name of the list the bounce address is for
		/// </summary>
		public string ListName { get; set; }

		/// <summary>
		/// Gets or sets the domain this bounce address is from
		/// </summary>
		public string DomainName { get; set; }

		/// <summary>
		/// Gets or sets the subscriber this bounce address identifies
		/// </summary>
		public Guid BounceAddressIdentifier { get; set; }
	}
}
