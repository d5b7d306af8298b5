using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the SOAP services and the newer RemoteWrapper call: server bindings, disposable
	/// aliases and a contact's associated items.
	/// </summary>
	public partial interface IMail
	{
		void SetBindingInfo(string sessionStr, global::ZallaLio.Config.Bindings.IPBindingManager bindings);
		AliasData GetDisposableAlias(UserData usr, string sessionStr, string domain);
		global::ZallaLio.Common.RemoteInterface.DataClasses.AssociatedItemSearchResults SearchContactAssociatedItems(string sessionStr, string ownerEmail, string contactEmail, string optionalTextQuery);
	}
}
