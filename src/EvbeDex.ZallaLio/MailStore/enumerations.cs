/*
 * Defines the restriction enums for mail store settings. The level enums start at 1, so 0 is not a
 * named member, while AutoResponseRestrictionOptions names 0 as None.
 */
using EvbeDex.Licensing;

namespace EvbeDex.ZallaLio.MailStore
{
	#region Enumerations

	public enum ContentFilterBounceRestrictionLevel : int
	{
		Enabled = 1,
		Disabled,
		RequireSpfPass,
		RequireSpfNotFail
	}
    public enum AutoResponseRestrictionLevel : int
    {
        Enabled = 1,
        Disabled,
        RequireSpfPass,
        RequireSpfNotFail
    }
    public enum CatchAllRestrictionLevel : int
    {
        Enabled = 1,
        Disabled
    }
    public enum AutoResponseRestrictionOptions : int
    {
        None = 0,
        OncePerDayPerSender
    }

	#endregion
}
