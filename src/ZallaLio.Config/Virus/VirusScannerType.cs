namespace ZallaLio.Config.Virus
{
    /// <summary>
    /// Specifies the type of virus scanner to use
    /// </summary>
    public enum VirusScannerType : int
    {
        /// <summary>
        /// Use no virus scanner
        /// </summary>
        None = 0,
        /// <summary>
        /// Use the TrendMicro virus scanner / engine
        /// </summary>
        TrendMicro = 1
    }
}
