/*
 * Shows a message's attachments in a grid, with one extra row that downloads all of them together.
 * The query string chooses the mode. When MessageArchiveSearchGuid is present, the links address
 * an archived search result by GUID and message index. Otherwise they use the folder and the
 * message uid. Page_Load gets the attachment rows and part IDs from ReadMessageHelper, builds the
 * combined download link from those IDs, sets preview image paths, defines the columns and binds.
 * The host must set msg and FolderName before Page_Load.
 */
using System;
using System.Collections.Generic;
using System.Web;
using RenbeRix.HelperClasses;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using RenbeRix.HelperClasses.Misc;
using ReadMessageHelper = RenbeRix.HelperClasses.Misc.ReadMessageHelper;

namespace RenbeRix.UserControls
{
    public class AttachmentList : System.Web.UI.UserControl
    {
        public ZallaLio.Config.Messages.MessageData msg;
        public string FolderName;
        protected HyperGrid HGAttachmentList;
        private string attStringAll = "frmReadMail_Attachment.aspx?folder={0}&uid={1}&partids={2}&filename={3}&user={5}&mapped={6}";
        private string attStringAll_MessageArchive = "frmReadMail_Attachment.aspx?searchGuid={0}&messageIndex={1}&partids={2}&filename={3}";

        private string _messageArchiveSearchGuid;
        /// <summary>
        /// Read from the query string on first access and cached; a missing value becomes an empty
        /// string, so callers never see null.
        /// </summary>
        private string MessageArchiveSearchGuid 
        { 
            get
            {
                if (_messageArchiveSearchGuid == null)
                    _messageArchiveSearchGuid = Page.Request.QueryString["MessageArchiveSearchGuid"] ?? "";

                return _messageArchiveSearchGuid;
            }
        }

        /// <summary>
        /// Computed once from MessageArchiveSearchGuid and cached; it decides between archive links
        /// and folder links throughout the control.
        /// </summary>
        private bool IsMessageArchiveMessage
        {
            get
            {
                if(_isMessageArchiveMessage == null)
                {
                    _isMessageArchiveMessage = MessageArchiveSearchGuid.HasValue();
                }

                return _isMessageArchiveMessage.Value;
            }
        }

        private bool? _isMessageArchiveMessage = null;
        private int _messageArchiveMessageIndex = -1;
        /// <summary>
        /// -1 marks a value not read yet. A missing or non-numeric MessageIndex becomes 0, so "abc"
        /// gives 0 and "3" gives 3.
        /// </summary>
        private int MessageArchiveMessageIndex
        {
            get
            {
                if(_messageArchiveMessageIndex == -1)
                {
                    var messageIndex = Page.Request.QueryString["MessageIndex"] ?? "0";
                    if (!Int32.TryParse(messageIndex, out _messageArchiveMessageIndex))
                        _messageArchiveMessageIndex = 0;
                }
                return _messageArchiveMessageIndex;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A hidden control or a missing message skips all work, leaving the grid unbound.
            if (!Visible || msg == null) return;
            var partsWithAtt = new List<int>();
            var allAttachmentsItems = new List<AttachmentInformation>();

            // Archived messages are addressed by search GUID and message index rather than by
            // folder and message; both calls fill the two lists passed by ref.
            if(IsMessageArchiveMessage)
            {
                ReadMessageHelper.GetAttachmentList(msg.mainPart, MessageArchiveSearchGuid, MessageArchiveMessageIndex, ref partsWithAtt, ref allAttachmentsItems);
            }
            else
            {
                ReadMessageHelper.GetAttachmentList(msg.mainPart, msg, FolderName, ref partsWithAtt, ref allAttachmentsItems);
            }

            // The combined file name uses at most the first 20 characters of the subject inside
            // AllAttachmentsFmt, then strips \ / | * " : ? < >, which Windows does not allow in
            // file names.
            var allAttachmentsName = String.Format(GlobalStrings.AllAttachmentsFmt, (msg.subject.Length > 20 ? msg.subject.Substring(0, 20) : msg.subject)).Replace("\\", "").Replace("/", "").Replace("|", "").Replace("*", "").Replace("\"", "").Replace(":", "").Replace("?", "").Replace("<", "").Replace(">", "");
            var attHref = GetDownloadLink(partsWithAtt, allAttachmentsName);
            // The combined row is added last, with Size 0 and isAllAttLink set so it can be told
            // apart from the real attachments.
            allAttachmentsItems.Add(new AttachmentInformation {Filename = allAttachmentsName, Size = 0, Link = attHref, isAllAttLink = true});

            // Every row, the combined one included, gets the theme's Misc image folder as its
            // default preview path.
            allAttachmentsItems.Each(a => a.DefaultPreviewLink = WebPath.VirtualAppPath + "App_Themes/" + Page.Theme + "/Images/Misc/");

            var imageColumn = new HGImageColumn("PreviewLink", "{0}");
            // On the full message page, the preview image links to the larger preview through
            // PreviewLinkBig.
            if (Page is Main.frmMessage)
                imageColumn.ImageLinkUrlField = "PreviewLinkBig";
            HGAttachmentList.AddColumn(imageColumn).CssClass = "PreviewImg";

            HGAttachmentList.Columns.Add(new HGLinkColumn("Filename", GlobalStrings.Name, "Link", "{0}"));
            HGAttachmentList.Columns.Add(new HGNumberColumn("Size", GlobalStrings.Size, "{0:N0} " + GlobalStrings.KB) { HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right });

            HGAttachmentList.DataSource = allAttachmentsItems;
            HGAttachmentList.DataBind();
        }
   
        private string GetDownloadLink(List<int> partsWithAtt, string allAttachmentsName)
        {
            if (IsMessageArchiveMessage)
            {
                // The archive link carries no folder, user or mapped flag; part IDs are joined
                // with commas, so parts 2 and 3 give "2,3".
                return string.Format(attStringAll_MessageArchive, MessageArchiveSearchGuid, MessageArchiveMessageIndex, string.Join(",", partsWithAtt), EncodeUrlPart(allAttachmentsName));
            }

            // The folder and file name are URL-encoded, and WebHelper.Current supplies the
            // resource owner and shared flag for {5} and {6}.
            return String.Format(attStringAll, EncodeUrlPart(FolderName), msg.uid, string.Join(",", partsWithAtt), EncodeUrlPart(allAttachmentsName), "All Attachments", WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource);
        }

        private string EncodeUrlPart(string input)
        {
            // UrlEncode does not encode apostrophes, so they are replaced with %27 here.
            return HttpUtility.UrlEncode(input).Replace("'", "%27");
        }
    }
}
