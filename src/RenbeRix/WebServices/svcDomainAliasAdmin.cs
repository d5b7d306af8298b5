/*
 * Exposes domain alias administration as web methods: adding an alias to a domain (through two
 * variants), deleting one, and listing a domain's aliases. Each call takes credentials, logs in
 * through RemoteWrapper.Login, checks the caller's security flags, and only then calls the
 * matching RemoteWrapper operation. Outcomes come back as a result struct holding a success flag,
 * a numeric code and a message, so remote failures are turned into codes rather than being thrown
 * to the client. Code -1 always means failed login and -20 always means insufficient permissions;
 * the other negative codes mean different things in each method.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;

namespace RenbeRix.WebServices
{
	public class svcDomainAliasAdmin : System.Web.Services.WebService
	{
		private System.ComponentModel.IContainer components = null;

		public svcDomainAliasAdmin()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent leaves components null, so this guard is what lets Dispose run
			// without a null dereference.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Structs

		/// <summary>
		/// Result is false whenever ResultCode is nonzero, and Message stays empty on success.
		/// </summary>
		public struct GenericResult{ public bool Result; public int ResultCode; public string Message; }
		/// <summary>
		/// DomainAliasNames is assigned only inside the success path of GetAliases, so it stays
		/// null for login, permission or lookup failures.
		/// </summary>
		public struct DomainAliasInfoListResult{ public bool Result; public int ResultCode; public string Message; public string[] DomainAliasNames; }
	
		#endregion

		[WebMethod(Description="Creates a new domain alias and adds it to the specified domain")]
		public GenericResult AddDomainAliasWithoutMxCheck(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName)
		{
			// Starts as success; every failure branch below overwrites all three fields.
			GenericResult result = new GenericResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			// A failed login is detected by comparing against UserData.Empty, not by an exception.
			UserData sdAuth = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(sdAuth == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in.";
				result.Result = false;
			}
			else if (!Parser.VerifyEmail("bob@" + DomainAliasName))
			{
				result.ResultCode = -6;
				result.Message = "Invalid domain alias name.";
				result.Result = false;
			}
			else if (sdAuth.securityFlags.IsSystemAdmin)
			{
				// Only system administrators reach this call, whereas AddDomainAlias also admits
				// the domain admin of the target domain.
				try
				{
					// The alias name comes before the domain name, and an extra false argument is
					// passed that AddDomainAlias omits.
					RemoteWrapper.AddDomainAlias(sdAuth, DomainAliasName, DomainName, false);
				}
				catch(DomainLimitExceededException)
				{
					result.ResultCode = -2;
					result.Message = "Domain limit exceeded.";
					result.Result = false;
				}
				catch(Exception e)
				{
					// Errors are classified by substrings of the lowercased exception message. The
					// order matters: a message containing both " already " and "mx record" gets
					// -3.
					if(e.Message.ToLower().IndexOf(" already ") > -1)
					{
						result.ResultCode = -3;
						result.Message = "That domain name is already taken.";
						result.Result = false;
					}
					else if(e.Message.ToLower().IndexOf("mx record") > -1)
					{
						result.ResultCode = -4;
						result.Message = "The MX record for the domain alias you attempted to create does not point to this machine.  You will need to update the MX record in DNS before you can create this domain alias.";
						result.Result = false;
					}
					else
					{
						result.ResultCode = -5;
						result.Message = "Failed to add the domain alias.";
						result.Result = false;
					}
				}
			}
			else
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions. Must have system administrator functions to test this function.";
				result.Result = false;
			}

			return result;
		}

		[WebMethod(Description="Creates a new domain alias and adds it to the specified domain")]
		public GenericResult AddDomainAlias(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName)
		{
			GenericResult result = new GenericResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			UserData sdAuth = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(sdAuth == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in.";
				result.Result = false;
			}
			else if (!Parser.VerifyEmail("bob@" + DomainAliasName))
			{
				result.ResultCode = -6;
				result.Message = "Invalid domain alias name.";
				result.Result = false;
			}
			else if (sdAuth.securityFlags.IsSystemAdmin || (sdAuth.securityFlags.IsDomainAdmin && sdAuth.domain.ToLower() == DomainName.ToLower()))
			{
				// A domain admin is allowed only when their own domain equals DomainName ignoring
				// case, so "Example.com" matches "example.com".
				try
				{
					RemoteWrapper.AddDomainAlias(sdAuth, DomainAliasName, DomainName);
				}
				catch(DomainLimitExceededException)
				{
					result.ResultCode = -2;
					result.Message = "Domain limit exceeded.";
					result.Result = false;
				}
				catch(Exception e)
				{
					if(e.Message.ToLower().IndexOf(" already ") > -1)
					{
						result.ResultCode = -3;
						result.Message = "That domain name is already taken.";
						result.Result = false;
					}
					else if(e.Message.ToLower().IndexOf("mx record") > -1)
					{
						result.ResultCode = -4;
						result.Message = "The MX record for the domain alias you attempted to create does not point to this machine.  You will need to update the MX record in DNS before you can create this domain alias.";
						result.Result = false;
					}
					else
					{
						result.ResultCode = -5;
						result.Message = "Failed to add the domain alias.";
						result.Result = false;
					}
				}
			}
			else
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
			}

			return result;
		}

		[WebMethod(Description="Deletes the specified domain alias")]
		public GenericResult DeleteDomainAlias(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName)
		{
			// The alias is normalized here because the loop below compares it against lowercased
			// names, and the normalized form is also what gets deleted. A null DomainAliasName
			// throws at this point, before any login.
			DomainAliasName = DomainAliasName.Trim().ToLower();

			GenericResult result = new GenericResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			UserData sdAuth = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(sdAuth == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in.";
				result.Result = false;
			}
			else if (sdAuth.securityFlags.IsSystemAdmin || (sdAuth.securityFlags.IsDomainAdmin && sdAuth.domain.ToLower() == DomainName.ToLower()))
			{
				// This lookup is outside any try block, so its exceptions reach the caller instead
				// of becoming a result code.
				DomainAliasData[] aliases = RemoteWrapper.GetDomainAliases(sdAuth, DomainName);
				bool found = false;
				foreach(DomainAliasData da in aliases)
				{
					if (da.Name.ToLower() == DomainAliasName)
					{
						found = true;
						break;
					}
				}
				// DeleteDomainAlias receives only the alias name, so this membership check is what
				// limits deletion to aliases listed under DomainName.
				if (!found)
				{
					result.ResultCode = -3;
					result.Message = "The specified domain alias was not found in the specified domain.";
					result.Result = false;
				}
				
				else
				{
					try
					{
						RemoteWrapper.DeleteDomainAlias(sdAuth,DomainAliasName);
					}
					catch(Exception e)
					{
						result.ResultCode = -2;
						// The underlying exception text is appended, unlike the add methods, which
						// return fixed messages.
						result.Message = "Failed to delete the domain alias '" + DomainAliasName + "' (" + e.Message + ")";
						result.Result = false;
					}
				}
			}
			else
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
			}
			return result;
		}

		[WebMethod(Description="Returns all domain aliases that belong to the specified domain")]
		public DomainAliasInfoListResult GetAliases(string AuthUserName, string AuthPassword, string DomainName)
		{
			DomainAliasInfoListResult result = new DomainAliasInfoListResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			UserData sdAuth = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(sdAuth == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in.";
				result.Result = false;
			}
			else if (sdAuth.securityFlags.IsSystemAdmin || (sdAuth.securityFlags.IsDomainAdmin && sdAuth.domain.ToLower() == DomainName.ToLower()))
			{
				try
				{
					// A domain with no aliases yields an empty array, not null.
					DomainAliasData[] aliases = RemoteWrapper.GetDomainAliases(sdAuth, DomainName);
					result.DomainAliasNames = new string[aliases.Length];
					for(int i=0; i<aliases.Length; i++)
					{
						result.DomainAliasNames[i] = aliases[i].Name;
					}
				}
				catch
				{
					// Any exception ends up here, including one thrown partway through the copy
					// loop. In that case DomainAliasNames may be left allocated but only partly
					// filled.
					result.ResultCode = -2;
					result.Message = "Failed to retrieve the domain aliases for '" + DomainName + "'";
					result.Result = false;
				}
			}
			else
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
			}
			return result;
		}
	}
}
