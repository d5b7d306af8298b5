namespace ZallaLio.WebDAV.Resources
{
    /// <summary>
    /// Defines a collection for displaying to PropFind
    /// </summary>
    public class CollectionResource : WebDAVResource
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CollectionResource()
            : base()
        {
        }
    }
}
