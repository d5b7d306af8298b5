namespace EvbeDex.Web
{
    /// <summary>
    /// Why a field of a page failed its server check (see CustomPageBase.SetFieldValidationFailure).
    /// </summary>
    public enum ValidationFailureType
    {
        /// <summary>The field was left blank but must have a value.</summary>
        Required
    }
}
