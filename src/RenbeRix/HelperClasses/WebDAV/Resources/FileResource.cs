
/*
 * A WebDAV resource of file kind. It adds nothing to WebDAVResource.
 */
namespace RenbeRix.HelperClasses.WebDAV.Resources
{
    public class FileResource : WebDAVResource
    {
        public FileResource()
        {

        }
    }
}
