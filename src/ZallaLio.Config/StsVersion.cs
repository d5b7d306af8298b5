namespace ZallaLio.Config
{
    /// <summary>
    /// The supported version modes for STS
    /// </summary>
    public enum StsVersion
    {
        /// <summary>
        /// Numbers are persisted; add new versions with new values.
        /// </summary>
        v1 = 0,
        v1_1 = 1,
        ver86 = 2
    }
}
