
namespace RenbeRix
{
	/// <summary>
	/// Every field starts as "", so the properties return an empty string, not null, until they are
	/// set.
	/// </summary>
	public class MailUser
	{
		protected string _FirstName = "";
		protected string _LastName = "";
		protected string _DomainName = "";
		protected string _Directory = "";

		public MailUser()
		{}

		public string FirstName
		{
			get{ return _FirstName;}
			set{ _FirstName = value;}
		}
		
		public string LastName
		{
			get{ return _LastName;}
			set{ _LastName = value;}
		}

		public string DomainName
		{
			get{ return _DomainName;}
			set{ _DomainName = value;}
		}

		public string Directory
		{
			get{ return _Directory;}
			set{ _Directory = value;}
		}

		public static MailUser ValidateUser(string username, string password)
		{
			return null;
		}
	}
}
