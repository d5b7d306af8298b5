using System;
using System.Collections.Generic;

using ZallaLio.WebDAV.Commands;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Resources;
using System.IO;
using System.Web;

namespace RenbeRix.HelperClasses.WebDAV.Providers
{
    /// <summary>
    /// Abstract Base Class for ResourceProviders
    /// </summary>
    public abstract class ResourceProviderBase
    {
        protected List<WebDAVResource> _collectionResources;
        protected List<WebDAVResource> _fileResources;
        protected WebDAVResource _selfCollection;

        /// <summary>
        /// Get a nice title for this provider
        /// </summary>
        public abstract String DisplayName { get; }

        /// <summary>
        /// Should return the content of the file located at "path".
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>A command result representing the result of this command</returns>
        public abstract CommandResult Get(String path);

        /// <summary>
        /// Should store the file at "path" with content "Content". If there currently exist a resource
        /// It should be overwritten if "create" is false and "ifExistsEtag" does match the etag of the file.
        /// "ifExistsETag" could be null, then it should be overwritten unconditional.
        /// If "create" is true and the resource currently exists, nothing should happen, just return success.
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <param name="Content">The content to write in the file</param>
        /// <param name="create">If true, file should only be created, not overwritten, will always set retcode to success</param>
        /// <param name="ifExistsETag">The etag of the current file, for comparision with the etag of the file on disk</param>
        /// <returns>A command result representing the result of this command</returns>
        public abstract CommandResult Put(String path, String Content, bool create, String ifExistsETag);

        /// <summary>
        /// Should delete the file specified by path. If the file does not exist, return RETVAL_NOT_FOUND
        /// </summary>
        /// <param name="path">The path of the file to delete</param>
        /// <returns>A command result representing the result of this command</returns>
        public abstract CommandResult Delete(String path);

        /// <summary>
        /// The Constructor of this provider. The implementing class will normally first call "base(context, requestSettings)" and then do its own constructor logic.
        /// </summary>
        /// <param name="context">The current HttpContext of the current request</param>
        /// <param name="requestSettings">The RequsetSettings, which can contain additional informations</param>
        protected ResourceProviderBase(HttpApplication context, RequestSettings requestSettings)
        {
            // Context and RequestSettings are set before VirtualPath because VirtualPath is
            // computed from Context. A derived constructor runs after this one, so VirtualPath is
            // ready when it starts.
            Context = context;
            RequestSettings = requestSettings;
            // Path.Combine joins the application path and the relative path, and a single trailing
            // slash is forced so collection addresses always end in "/". For example "/app/" and
            // "dav/cal//" give "/app/dav/cal/". If RelativePath is rooted, Path.Combine drops the
            // application path.
            VirtualPath = Path.Combine(Context.VirtualAppPath(), Context.RelativePath()).TrimEnd('/') + "/";
        }

        /// <summary>
        /// Contains the virtual path for the resource provider, that should respect the current application path.
        /// <b>Example:</b>
        /// <code>VirtualPath = HTTPContext./*...*/VirtualPath</code>
        /// </summary>
        protected string VirtualPath { get; set; }

        /// <summary>
        /// The current HttpContext of the current request.
        /// </summary>
        protected HttpApplication Context { get; set; }

        /// <summary>
        /// The RequestSettings, which can contain additional informations.
        /// </summary>
        protected RequestSettings RequestSettings { get; set; }

        /// <summary>
        /// List of all DAV Resources that are _NOT_ collection.
        /// Example: A typical WebDAV Resource list of <code>new WebDAVResource(Properties = {new WebDAVProperty("collection", null, "0")})</code>
        /// </summary>
        public virtual List<WebDAVResource> FileResources
        {
            get
            {
                // Loading is left to the derived class on first access; the field may stay null if
                // EnsureFileResources does not assign it.
                EnsureFileResources();
                return _fileResources;
            }
        }

        /// <summary>
        /// List of all DAV Resources that are collection.
        /// Example: A typical WebDAV Resource list of <code>new WebDAVResource(Properties = { new WebDAVProperty("collection", null, "1") })</code>
        /// </summary>
        public virtual List<WebDAVResource> CollectionResources
        {
            get
            {
                // Overrides of EnsureCollectionResources are expected to call the base, or
                // _selfCollection is never built.
                EnsureCollectionResources();
                return _collectionResources;
            }
        }

        /// <summary>
        /// The Self-Resource that should represent the Collection itself.
        /// </summary>
        public WebDAVResource SelfCollection
        {
            get
            {
                // SelfCollection is filled only as a side effect of EnsureCollectionResources, so
                // reading it without this call could return null.
                EnsureCollectionResources(); // implicit ensure !!
                return _selfCollection;
            }
        }

        /// <summary>
        /// AbstractProcedure to ensure File-Resources. <b>Must</b> be implemented in the specific resource provider.
        /// </summary>
        protected abstract void EnsureFileResources();

        /// <summary>
        /// Logic to fullfill collection resources with default entries, that are required by the WebDAV protocol.
        /// You can overwrite this method to change the entries. Do not forget to call the overwritten method within your overwritten method
        /// using 'base.EnsureCollectionResource()'. If you prefer to change only the default self-collection-resource, you may 
        /// use <see cref="BuildSelfCollection"/>, if you override that method you may call the overwritten method <b>after</b> your own logic.
        /// </summary>
        protected virtual void EnsureCollectionResources()
        {
            if (_collectionResources == null)
            {
                // Only the first call builds the self collection and the list; later calls see a
                // non-null list and keep both as they are. An override that sets
                // _collectionResources before calling the base skips this, leaving _selfCollection
                // null.
                _selfCollection = BuildSelfCollection(new CollectionResource());
                // By default "this" does not support child-collections - Thus it is empty
                _collectionResources = new List<WebDAVResource>();
            }
        }

        /// <summary>
        /// This method builds a default handling collection property structure.
        /// </summary>
        /// <param name="thisCollection">CollectionResource, typically only created via new CollectionResource()</param>
        /// <returns>Returns the built CollectionResource</returns>
        protected virtual WebDAVResource BuildSelfCollection(WebDAVResource thisCollection)
        {
            // BuildSelfCollection is a virtual call, so DisplayName is read from the derived
            // class, which must be able to answer it once the lists are first used. resourcepath
            // is the address worked out in the constructor.
            thisCollection.Properties.Add(new WebDAVProperty("resourcepath", "DAV:", VirtualPath));
            thisCollection.Properties.Add(new WebDAVProperty("displayname", "DAV:", DisplayName));
            // Each call builds a new privilege set, so every self collection gets its own property
            // objects.
            thisCollection.Properties.Add(CreatePrivilegeSet());
            return thisCollection;
        }

        /// <summary>
        /// Default Privilege-Set to insert into a collection. You can override this.
        /// </summary>
        /// <returns>A WebDAVPropertyget that represents a privilege-set </returns>
        protected virtual WebDAVProperty CreatePrivilegeSet()
        {
            // The privilege set only groups its children and carries no text value of its own.
            var privilegeSet = new WebDAVProperty("current-user-privilege-set", "DAV:", "");
            // The set is fixed: every user is reported as having read and all write rights,
            // whatever they can really do. Providers with narrower rights override this method.
            privilegeSet.SubProperties.Add(CreatePrivilege("read"));
            privilegeSet.SubProperties.Add(CreatePrivilege("write"));
            privilegeSet.SubProperties.Add(CreatePrivilege("write-properties"));
            privilegeSet.SubProperties.Add(CreatePrivilege("write-content"));
            // Each of the four rights sits in its own privilege element, which the response then
            // carries as the current user's privilege set.
            return privilegeSet;
        }

        /// <summary>
        /// One right in its own privilege element, as a privilege set holds it.
        /// </summary>
        internal static WebDAVProperty CreatePrivilege(string right)
        {
            var privilege = new WebDAVProperty("privilege", "DAV:", "");
            privilege.SubProperties.Add(new WebDAVProperty(right, "DAV:", ""));
            return privilege;
        }

    }
}
