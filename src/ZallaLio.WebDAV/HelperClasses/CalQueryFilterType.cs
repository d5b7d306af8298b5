using System.Linq;

namespace ZallaLio.WebDAV.HelperClasses
{
    /// <summary>
    /// Calendar query filter types for building calendar query sub object trees from the request body
    /// </summary>
    public enum CalQueryFilterType
    {
        /// <summary>
        /// Calendar query filter component request
        /// </summary>
        Comp,
        /// <summary>
        /// Calendar query filter timerange request
        /// </summary>
        TimeRange,
        /// <summary>
        /// Calendar query filter
        /// </summary>
        Filter,
        /// <summary>
        /// Calendar query property
        /// </summary>
        Prop,
        /// <summary>
        /// Calendar query text match type - note this is not recursive in implementation and does not appear in it's own tree.
        /// </summary>
        Text,
        /// <summary>
        /// Calendar param request type
        /// </summary>
        Param,
        /// <summary>
        /// Calendar filter contains an unknown type and was not parsed into one of the known types
        /// </summary>
        NotDefined
    }
}
