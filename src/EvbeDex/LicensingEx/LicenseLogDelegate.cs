namespace EvbeDex.LicensingEx
{
    public delegate void LicenseLogDelegate(string operationLog);
}
