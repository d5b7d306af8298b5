namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// The outcome of an activation attempt.
    /// </summary>
    public class ActivationResult
    {
        public bool Result;
        public string Message = "";
    }
}
