namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// An address of this server that a backup server (smart host) accepts mail for: a user, alias or
	/// mailing list of a domain, or a domain alias with the domain it points to.
	/// </summary>
	public class SmarthostAccount
	{
		public string name = "";
		public string domainName = "";
		public bool canReceiveMail;

		public SmarthostAccount(string name, string domainName, bool canReceiveMail)
		{
			this.name = name;
			this.domainName = domainName;
			this.canReceiveMail = canReceiveMail;
		}
	}
}
