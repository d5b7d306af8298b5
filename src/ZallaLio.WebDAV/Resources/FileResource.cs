namespace ZallaLio.WebDAV.Resources
{
    /// <summary>
    /// Defines a file for displaying to PropFind
    /// </summary>
    public class FileResource : WebDAVResource
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public FileResource()
            : base()
        {
        }
    }
}
