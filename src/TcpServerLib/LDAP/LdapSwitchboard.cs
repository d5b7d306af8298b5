/*
 * Dispatches each client LDAP message to a handler chosen by its application tag and keeps
 * per-connection authentication state between calls. A bind request is always processed, and its
 * outcome replaces the stored flag, email address and search domain. Every other request runs only
 * after that flag is set; otherwise an AbortException is thrown. The email address from the most
 * recent bind is passed to each SearchRequest.
 */
using System;

using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.LDAP.ClientApplications;

namespace TcpServerLib.LDAP
{
	/// <summary>
	/// This class abstracts application specific functionality.
	/// </summary>
	internal class LdapSwitchboard
	{
    private string emailAddress = "";              // Email address used to bind

    /// <summary>
    /// A later bind that reports false clears this flag again, which blocks further requests.
    /// </summary>
    private bool                _authenticated = false;       // Was client ever authenticated
    private Domain              searchDomain = null;          // Domain being searched
    private LdapApplication     _currentApp;                  // Currently processed LDAP application

    Session session; // Session this switchboard gets output from and sends input to

		public LdapSwitchboard(Session session)
		{
      this.session = session;
		}


		public ServerMessage Process(ClientMessage message)
		{
			// The tag is recorded before dispatch, so LastProcessedApplication reflects it even
			// when processing then throws.
			_currentApp = message.AppID.Application;
			LdapProcess app = null;

			switch(_currentApp)
			{
				case LdapApplication.BindRequest:
          app = new BindRequest();
          session.LogDebug("Client requested BindRequest");
					break;
				case LdapApplication.UnbindRequest:
					app = new UnbindRequest();
          session.LogDebug("Client requested UnbindRequest");
					break;
				case LdapApplication.SearchRequest:
          // Before any bind the address is still empty, but such a search is rejected by the
          // authentication check anyway.
          app = new ClientApplications.SearchRequest(emailAddress);
          session.LogDebug("Client requested SearchRequest");
					break;
				case LdapApplication.AbandonRequest:
					app = new AbandonRequest();
          session.LogDebug("Client requested AbandonRequest");
					break;
				// Any other tag gets UnimplementedRequest, which still requires authentication
				// below.
				default:
					app = new UnimplementedRequest();
          session.LogDebug("Client requested UnimplementedRequest");
					break;
			}

      // Pass in the current session we're processing
      app.session = session;

      if (message.AppID.Application == LdapApplication.BindRequest)
			{
				ServerMessage ret = app.Process(message);
				// These casts hold because the switch created a BindRequest for this tag.
				_authenticated = ((BindRequest)app).Authenticated;
				emailAddress = ((BindRequest)app).emailAddress;
				searchDomain = ((BindRequest)app).SearchDomain;

        session.LogDebug(String.Format("Processed bind request. Results: Authenticated={0}, EmailAddress={1}, SearchDomain={2}", _authenticated, emailAddress, searchDomain));
				
				return ret;
			}
			else
			{
				// Unbind and abandon requests also need a prior successful bind.
				if (_authenticated)
				{
					ServerMessage ret = app.Process(message);
					return ret;
				}
				else
					throw new AbortException("Client did not authenticate. Access denied.");
			}
		}

		

		public LdapApplication LastProcessedApplication
		{
			get
			{
				return _currentApp;
			}
		}
	}
}
