
/*
 * A WebDAV resource of collection kind. It adds nothing to WebDAVResource.
 */
namespace RenbeRix.HelperClasses.WebDAV.Resources
{
    public class CollectionResource : WebDAVResource
    {
        public CollectionResource()
        {
            
        }
    }
}
