using System;
using System.IO;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// One row of a message's attachment list: the name, size in KB and download link of a part
    /// (or of the "all attachments" zip), and, for a message attached to another, where that
    /// message lies.
    /// </summary>
    [Serializable]
    public class AttachmentInformation
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".gif", ".png", ".bmp" };

        public string Filename { get; set; }
        public int Size { get; set; }
        public string Link { get; set; }
        public bool isAllAttLink { get; set; }
        public int PartID { get; set; }

        public bool IsAttachedMessage { get; set; }
        public string ContainingMessageFolder { get; set; }
        public string ContainingUser { get; set; }
        public uint ContainingMessageID { get; set; }
        public bool ContainingFolderMapped { get; set; }

        /// <summary>
        /// The skin's images folder (ending in '/') holding the icon shown for a file that is not
        /// an image.
        /// </summary>
        public string DefaultPreviewLink { get; set; }

        private bool IsImage
        {
            get
            {
                string extension = Path.GetExtension(Filename ?? string.Empty).ToLowerInvariant();
                return !isAllAttLink && Link != null && Array.IndexOf(ImageExtensions, extension) >= 0;
            }
        }

        /// <summary>
        /// The image shown in the list: an image attachment itself, else the paperclip icon.
        /// </summary>
        public string PreviewLink
        {
            get { return IsImage ? Link : DefaultPreviewLink + "Paperclip.gif"; }
        }

        /// <summary>
        /// Where the preview image leads: the attachment itself.
        /// </summary>
        public string PreviewLinkBig
        {
            get { return Link; }
        }
    }
}
