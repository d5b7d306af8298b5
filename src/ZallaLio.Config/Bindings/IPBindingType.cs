namespace ZallaLio.Config.Bindings
{
	/// <summary>
	/// The protocol served on a binding port.
	/// </summary>
	public enum IPBindingType
	{
		SMTP,
		POP,
		IMAP,
		LDAP,
		XMPP,
		SubmissionPort
	}
}
