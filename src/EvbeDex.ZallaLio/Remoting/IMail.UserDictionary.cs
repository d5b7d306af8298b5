namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The members the spell checker page (src/RenbeRix/Common/Controls/Keyoti) calls through
	/// RemoteWrapper.
	/// </summary>
	public partial interface IMail
	{
		System.Collections.Generic.List<string> GetUserDictionary(string sessionStr, string email);
		void SetUserDictionary(string sessionStr, string email, System.Collections.Generic.List<string> words);
	}
}
