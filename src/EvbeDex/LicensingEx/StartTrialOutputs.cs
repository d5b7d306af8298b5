namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// The activation service's answer to a request for an add-on trial.
    /// </summary>
    public class StartTrialOutputs
    {
        public bool Result;
        public string Message = "";
    }
}
