/*
 * Handles an LDAP bind request. It reads the protocol version, the bind name and the simple
 * password in that order, checks the credentials through DataProvider and answers with a
 * BindResponse result code. On success it records the bind name and looks up the domain after the
 * '@'. Authenticated and SearchDomain expose the outcome.
 */
using System;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.ClientApplications.Common;
using TcpServerLib.LDAP.ZallaLio;

namespace TcpServerLib.LDAP.ClientApplications
{
	internal class BindRequest : LdapProcess
	{
		/// <summary>
		/// Every path through Process assigns this, so a failed re-bind clears an earlier success.
		/// </summary>
		private bool _authenticated;


		// FIELDS =================================================================================
		private Domain searchDomain;

		/// <summary>
		/// Holds the full bind name after a successful bind. A failed bind leaves an earlier value
		/// in place.
		/// </summary>
		public string emailAddress = "";
		public override ServerMessage Process(ClientMessage message)
		{
			byte[] response;
			ApplicationIdentifier appIdentifier = new ApplicationIdentifier(message.AppID.BerClass, message.AppID.BerEncoding, LdapApplication.BindResponse);
			// Each field is read at index, and index then advances by that element's AllBytes
			// length.
			int index = message.LdapDataIndex;

			Integer clientProtocolVersion = new Integer(message.Content, index, true);
			// Version 1 or lower gets ProtocolError at once, before the name or password is
			// parsed.
			if (clientProtocolVersion.Value < 2)
			{
				this.session.LogDebug("Rejecting request due to unsupported version: " + clientProtocolVersion.Value);
				_authenticated = false;
				return ResponseHelper.BuildServerMessage(message, LdapApplication.BindResponse, ResponseHelper.BuildBasicResponse(message, appIdentifier, ResultCode.ProtocolError));
			}
			index += clientProtocolVersion.AllBytes.Length;

			Utf8String bindDistinguishedName = new Utf8String(message.Content, index, true);
			index += bindDistinguishedName.AllBytes.Length;

			// Only the choice tag byte is skipped, so the password is read with false, i.e.
			// without a type byte of its own.
			index += 1; // skip authentication choice identifier

			Utf8String password = new Utf8String(message.Content, index, false);
			index += password.AllBytes.Length;

			// An empty name or an empty password never reaches DataProvider and gets
			// InappropriateAuthentication.
			if (bindDistinguishedName.Value.Length > 0 && password.Value.Length > 0)
			{
				this.session.LogDebug(string.Format("Attempting authentication with username: {0}", bindDistinguishedName.Value));
				_authenticated = DataProvider.AuthenticateUser(bindDistinguishedName.Value, password.Value);
				if (_authenticated)
				{
					this.session.LogDebug("Authentication succeeded");

					int internalIndex = bindDistinguishedName.Value.IndexOf('@');
					this.emailAddress = bindDistinguishedName.Value;
					string domainName = bindDistinguishedName.Value.Substring(internalIndex + 1);
					Domain domain = DataProvider.GetDomain(domainName);
					this.searchDomain = domain;
					response = ResponseHelper.BuildBasicResponse(message, appIdentifier, ResultCode.Success);
				}
				else
				{
					response = ResponseHelper.BuildBasicResponse(message, appIdentifier, ResultCode.InvalidCredentials);
				}

			}
			else
			{
				if (bindDistinguishedName.Value.Length == 0)
				{
					this.session.LogDebug("Unable to authenticate because username is blank");
				}

				if (password.Value.Length == 0)
				{
					this.session.LogDebug("Unable to authenticate because password is blank");
				}

				_authenticated = false;
				response = ResponseHelper.BuildBasicResponse(message, appIdentifier, ResultCode.InappropriateAuthentication);
			}

			return ResponseHelper.BuildServerMessage(message, LdapApplication.BindResponse, response);
		}

		public bool Authenticated
		{
			get { return _authenticated; }
		}

		public Domain SearchDomain
		{
			get { return searchDomain; }
		}
	}
}
