using System.Linq;

namespace ZallaLio.WebDAV.HelperClasses
{
    /// <summary>
    /// Addressbook query filter types for building addressbook query sub object trees from the request body
    /// </summary>
    public enum ABQueryFilterType
    {
        /// <summary>
        /// Addressbook query filter element
        /// </summary>
        Filter,
        /// <summary>
        /// Addressbook query prop filter element
        /// </summary>
        Prop,
        /// <summary>
        /// Addressbook query text match type - note this is not recursive in implementation and does not appear in it's own tree.
        /// </summary>
        Text,
        /// <summary>
        /// Addressbook query param filter element
        /// </summary>
        Param,
        /// <summary>
        /// Addressbook query filter contains an unknown type and was not parsed into one of the known types
        /// </summary>
        NotDefined
    }
}
