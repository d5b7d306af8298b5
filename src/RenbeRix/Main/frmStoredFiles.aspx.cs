/*
 * Lists the stored files of one folder of the current user's file store in a grid, and lets the
 * user download, delete or move the checked files. The folder comes from the "path" request value
 * and falls back to the store's root folder. On each load a fresh upload token is registered for
 * that user and folder, then copied with the path, user and domain into hidden fields that
 * GetPostParameters turns into a query string. FilesGridOnRegenerateGrid defines the columns and
 * BindGrid fetches and binds the rows, and handlers that change data call both so the grid shows
 * the new state.
 */
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using RenbeRix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZallaLio.Config.FileStorage;
using ZallaLio.RemoteInterface.FileStorage;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.FileStorage;
using EvbeDex.Common.Utilities;
using System.Linq.Dynamic.Core;
using EvbeDex.Common.XSS;
using g = RenbeRix.HelperClasses.GlobalStrings;

namespace RenbeRix.Main
{
    public class frmStoredFiles : RenbeRix.HelperClasses.CustomPage
    {
        #region Private Variables 
        /// <summary>
        /// Folder being shown. It is read from the request in OnInit and again in Page_Load, where
        /// an empty value is replaced by the store's root folder path.
        /// </summary>
        string _path;
        /// <summary>
        /// Files from the last BindGrid fetch. The field is left unchanged when the remote call
        /// returns null.
        /// </summary>
        List<StoredFileData> _storedFiles;
        #endregion

        #region Controls
        protected System.Web.UI.UpdatePanel ButtonUpdatePanel;
        protected EvbeDex.Web.WebControls.MenuBar menuFilesView;
        protected EvbeDex.Web.WebControls.MenuItem PublishButton;
        protected EvbeDex.Web.WebControls.MenuItem DeleteButton;
        protected EvbeDex.Web.WebControls.MenuItem UploadButton;
        protected EvbeDex.Web.WebControls.MenuItem DownloadButton;
        protected EvbeDex.Web.WebControls.MenuContext contextFiles;
        protected System.Web.UI.WebControls.HiddenField uploadValidationToken;
        protected System.Web.UI.WebControls.HiddenField pathField;
        protected System.Web.UI.WebControls.HiddenField userField;
        protected System.Web.UI.WebControls.HiddenField domainField;
        protected System.Web.UI.UpdatePanel GridUpdatePanel;
        protected EvbeDex.HyperControls.HyperGrid FilesGrid;
        protected System.Web.UI.WebControls.LinkButton UpdateGridButton;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AttachmentsAreaPanel;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel6;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel7;
        protected System.Web.UI.WebControls.Literal ExistingAttachments;
        protected System.Web.UI.UpdatePanel UploaderPanel;
        protected EvbeDex.Web.Controls.ScriptBlock uploaderBlock;
        protected EvbeDex.Web.Controls.JavascriptIncludeControl CommonScripts2;
        #endregion

        #region Properties
        protected string EditErrorTextNoSel { get { return HelperClasses.GlobalStrings.NoItemSelected; } }
        /// <summary>
        /// Fragment for the client uploader settings. A 500 KB limit yields "max_file_size:
        /// 512000," and no limit yields an empty string, so the text can be spliced into a settings
        /// list as is. The global mail settings are read on every access.
        /// </summary>
        protected string MaxFileSize
        {
            get
            {
                var fileRestrictions = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).FileStorageSettings.FileRestriction;

                // The 1024L factor forces long arithmetic, so large KB limits can't overflow an
                // int product.
                return fileRestrictions.MaxSizeEnabled ? "max_file_size: " + (fileRestrictions.MaxSizeInKb * 1024L) + "," : "";
            }
        }

        #endregion

        #region Page Events
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            DownloadButton.Click += DownloadButtonOnClick;
            DeleteButton.Click += DeleteButtonOnClick;
            UpdateGridButton.Click += UpdateGridButtonOnClick;
            lnkRefresh.Click += UpdateGridButtonOnClick;

            FilesGrid.RegenerateGrid += FilesGridOnRegenerateGrid;
            _path = Request["path"];

            // Drag and drop is configured and handled below but switched off here. Column 1 is the
            // URL column built in FilesGridOnRegenerateGrid.
            FilesGrid.DragDropEnabled = false;
            FilesGrid.DragDropColumn = 1;
            FilesGrid.DragDropped += FilesGridOnDragDropped;
            FilesGrid.TreeViewWrapper = "StorageWrapper";

            FilesGrid.SortChanged += FilesGridOnSortChanged;
        }

        protected void Page_Load(object sender, EventArgs args)
        {
            Title = g.StoredFiles;
            _path = (string)Request["path"];

            // A new token is issued on every request, postbacks included, so the hidden field
            // always carries the token most recently registered with FileStorageAuthorizer.
            var guid = Guid.NewGuid().ToString("n");
            uploadValidationToken.Value = guid;
            userField.Value = Global.CurrentUser.UserName;
            domainField.Value = Global.CurrentUser.Domain;
            // With no path and no root folder, the page only shows the failure and returns before
            // anything is authorized or bound.
            if (_path.IsNullOrEmpty())
            {
                var rootPath = RemoteWrapper.GetFileStore(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName).RootFolder.GetPath();
                if (!rootPath.IsNullOrEmpty())
                {
                    _path = rootPath;
                }
                else
                {
                    ResultFailure = Strings.Main.frmStoredFiles.PathNotSpecified;
                    return;
                }
            }

            pathField.Value = _path;

            // Ties the token to this user and folder. The token is one of the values
            // GetPostParameters sends.
            FileStorageAuthorizer.AddAuthorization(guid, Global.CurrentUser, _path);

            // The path is HTML-sanitized and shown without its trailing separator, then the
            // literal "Root Folder" text is swapped for the localized name.
            Title = XSSHelper.SanitizeForHtml(_path.TrimEnd(Path.DirectorySeparatorChar));
            Title = Title.Replace("Root Folder", g.RootFolder);

            // Upload and download are hidden on mobile Apple browsers.
            if (BrowserHelper.IsMobileAppleBrowser())
            {
                UploadButton.Visible = false;
                DownloadButton.Visible = false;
            }

            // The row context menu offers publish, delete and download.
            contextFiles.CreateContext(FilesGrid, new object[] { PublishButton, DeleteButton, DownloadButton });

            // On postbacks only the event handlers below rebuild the grid, so the first load must
            // build the columns and data itself.
            if (IsPostBack == false)
            {
                FilesGridOnRegenerateGrid(sender, args);
                BindGrid();
            }
        }

        private void FilesGridOnSortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            FilesGridOnRegenerateGrid(sender, args);
            BindGrid();
        }

        private void FilesGridOnDragDropped(object sender, HyperGrid.DragDropEventArgs args)
        {
            var webTree = sender as HyperGrid;
            if (webTree == null) return;
            // Dropping onto the folder already shown does nothing. Otherwise the checked rows,
            // whose keys are file GUID strings, are moved to the drop folder and the grid is
            // rebuilt.
            if (args.DropFolder.EqualsInvariant(_path))
                return;

            var rowIDs = webTree.CheckedRows.Select(g => new Guid(g)).ToList();

            RemoteWrapper.MoveStorageFiles(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _path, rowIDs, args.DropFolder);
            FilesGridOnRegenerateGrid(sender, args);
            BindGrid();
        }

        private void UpdateGridButtonOnClick(object sender, EventArgs args)
        {
            FilesGridOnRegenerateGrid(sender, args);
            BindGrid();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fetches the folder's files, maps each to a GridItem, sorts by the grid's sort string and
        /// binds. It returns without touching the grid if the fetch yields null.
        /// </summary>
        private void BindGrid()
        {
            _storedFiles = RemoteWrapper.GetStoredFilesInFolder(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _path);
            if (_storedFiles == null)
            {
                return;
            }
            // Size text uses integer division, so 1536 bytes gives "1 KB" and anything under 1024
            // bytes gives "0 KB". A file counts as published when its flag is set and it has
            // either no end date or an end date still in the future.
            var items = _storedFiles.Select(file => new GridItem
            {
                ID = file.ID,
                FileName = file.FileName,
                Size = file.Size,
                SizeString = $"{(file.Size / 1024)} {g.KB}",
                Published = (file.PublishedUntil > DateTime.Now && file.Published) || (file.PublishedUntil == null && file.Published),
                DateAdded = HelperClasses.UserInformation.ConvertUtcToLocal(file.DateAdded)
            }).AsQueryable();

            // System.Linq.Dynamic.Core parses the sort string, so it must name GridItem
            // properties. FileName is the default.
            if (string.IsNullOrWhiteSpace(FilesGrid.SortString))
            {
                FilesGrid.SortString = "FileName";
            }
            var sortedItems = items.OrderBy(this.FilesGrid.SortString).ToList();
            FilesGrid.DataSource = sortedItems;
            FilesGrid.DataBind();

            // The secondary title shows the number of bound files.
            SetSecondaryTitleToItemCount(sortedItems.Count);
        }

        /// <summary>
        /// Each hidden-field value is URL-encoded, so paths or names containing &amp; or = can't
        /// break the query string.
        /// </summary>
        public string GetPostParameters()
        {
            return $"uploadValidationToken={HttpUtility.UrlEncode(this.uploadValidationToken.Value)}&pathField={HttpUtility.UrlEncode(this.pathField.Value)}&userField={HttpUtility.UrlEncode(this.userField.Value)}&domainField={HttpUtility.UrlEncode(this.domainField.Value)}";
        }

        /// <summary>
        /// Replaces the whole column set. The checkbox column keys rows by ID, and the order
        /// matters because index 1 must stay the URL column.
        /// </summary>
        private void FilesGridOnRegenerateGrid(object sender, EventArgs args)
        {
            FilesGrid.Columns = new List<HGDataColumn>
            {
                new HGCheckBoxColumn("ID"),
                new HGUrlColumn("ID", $"{WebPath.VirtualAppPath}Main/frmStoredFile.aspx?path={Server.UrlEncode(_path)}&ID={{0}}"),
                new HGDataColumn("Filename", g.Filename) { AutoSort = "Filename" },
                new HGDataColumn("SizeString", g.Size) { HorizontalAlign = HorizontalAlign.Right, AutoSort = nameof(GridItem.Size) },
                new HGDateTimeColumn("DateAdded", g.Uploaded) {AutoSort = nameof(GridItem.DateAdded)},
                new HGBooleanColumn("Published",g.Public) {AutoSort = nameof(GridItem.Published)}
            };

            // Index 1 is the URL column. Its {{0}} is escaped in the interpolated string and gives
            // a literal {0} that receives the row ID, next to the URL-encoded current path.
            FilesGrid.DoubleClickUrlColumn = FilesGrid.Columns[1] as HGUrlColumn;
            FilesGrid.DoubleClickCallback = "DoubleClick";

            // The Delete key runs the same client script as the delete menu item.
            FilesGrid.DeleteKeyCallback = DeleteButton.GetDeleteScriptName();
        }

        /// <summary>
        /// Row shape bound to the grid. The column names, AutoSort values and sort string refer to
        /// these property names.
        /// </summary>
        [SmartAssembly.Attributes.DoNotObfuscateType]
        private class GridItem
        {
            public Guid ID { get; set; }
            public string FileName { get; set; }
            public long Size { get; set; }
            public string SizeString { get; set; }
            public bool Published { get; set; }
            public DateTime DateAdded { get; set; }
        }
        #endregion

        /// <summary>
        /// Deletes the checked files from the current folder, or reports an error when none are
        /// checked. After rebinding it asks the client to call RefreshGrid, guarded so that a page
        /// without that function does not fail.
        /// </summary>
        private void DeleteButtonOnClick(object sender, EventArgs args)
        {
            var rows = FilesGrid.CheckedRows;

            if (rows.Count == 0)
            {
                ResultFailure = Strings.Main.frmStoredFiles.Error_NoFilesSelected;

                return;
            }

            // new Guid throws FormatException for a row key that is not a GUID.
            var rowIDs = rows.Select(s => new Guid(s)).ToList();

            RemoteWrapper.DeleteStoredFilesInFolder(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _path, rowIDs);

            BindGrid();
            FilesGridOnRegenerateGrid(sender, args);

            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "Refresh", "if (RefreshGrid) RefreshGrid();", true);
        }

        /// <summary>
        /// Streams the checked files to the browser as one download through RemoteStream, sized by
        /// the sender's TotalSize. Any exception becomes a failure message and the grid is rebound.
        /// </summary>
        private void DownloadButtonOnClick(object sender, EventArgs args)
        {
            try
            {
                var rows = FilesGrid.CheckedRows;

                if (rows.Count == 0)
                {
                    ResultFailure = Strings.Main.frmStoredFiles.Error_NoFilesSelected;

                    return;
                }

                var rowIDs = rows.Select(s => new Guid(s)).ToList();
                var storageSender = RemoteWrapper.GetStoredFileSender(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _path, rowIDs);

                var browser = new HelperClasses.Files.BrowserDownload(Context);
                using (var stream = new RemoteStream(storageSender, storageSender.TotalSize, 65536))
                {
                    // Internet Explorer user agents contain "msie" and get the file name
                    // URL-encoded; other browsers get it unchanged.
                    browser.DownloadFile(stream, Request.UserAgent.ContainsInvariant("msie") ? HttpUtility.UrlEncode(storageSender.FileName) : storageSender.FileName, storageSender.TotalSize);
                }

                // Ends the response so no page markup is appended after the file bytes.
                Context.Response.End();
            }
            catch (Exception exception)
            {
                ResultFailure = string.Format(Strings.Main.frmStoredFiles.Error_ErrorDownloadingFile, exception.Message);
                BindGrid();
            }
        }
    }
}
