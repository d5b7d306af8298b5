namespace ZallaLio.WebDAV.Types
{
    /// <summary>
    /// Actual Propfind request type based on element tag
    /// </summary>
    public enum PropFindType
    {
        /// <summary>
        /// Proprfind request type is unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// Proprfind request is for all property values
        /// </summary>
        AllProperties,
        /// <summary>
        /// Propfind request is for just property names
        /// </summary>
        PropertyNames,
        /// <summary>
        /// Propfind request is for specific named properties
        /// </summary>
        NamedProperties
    }
}
