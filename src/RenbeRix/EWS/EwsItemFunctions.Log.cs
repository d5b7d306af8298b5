namespace RenbeRix.EWS
{
    public partial class EwsItemFunctions
    {
        /// <summary>Writes s to the EWS log when IsDebugMode is on (as EwsFolderFunctions does).</summary>
        private static void AddDebugLog(string s)
        {
            if (IsDebugMode)
            {
                HelperClasses.Misc.Utility.AddEWSLog(s);
            }
        }
    }
}
