using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace RenbeRix.UserControls
{
	/// <summary>
	/// A single-file upload box: a file input, its caption and a note of the largest size allowed
	/// (MaxFileSizeInBytes shown in MaxFileSizeLabelUnit). The page reads the posted file back
	/// through Filename, FileSize, Content or Stream; checking the size against the maximum is the
	/// page's job.
	/// </summary>
	public partial class FileUploader : System.Web.UI.UserControl
	{
		protected HtmlInputFile fileInput;
		protected Label lblMaxSize;

		public FileUploader()
		{
			MaxFileSizeLabelUnit = SmartBytesDisplay.ByteUnit.MBytes;
		}

		public int MaxFileSizeInBytes { get; set; }

		public SmartBytesDisplay.ByteUnit MaxFileSizeLabelUnit { get; set; }

		private HttpPostedFile PostedFile
		{
			get
			{
				EnsureChildControls();
				return fileInput.PostedFile;
			}
		}

		/// <summary>True when the request carries a file with a name in this box.</summary>
		public bool FilePosted
		{
			get { return PostedFile != null && !string.IsNullOrEmpty(PostedFile.FileName); }
		}

		/// <summary>The posted file's length in bytes; 0 when none was posted.</summary>
		public int FileSize
		{
			get { return FilePosted ? PostedFile.ContentLength : 0; }
		}

		/// <summary>The posted file's name without the client's folders; empty when none was posted.</summary>
		public string Filename
		{
			get { return FilePosted ? Path.GetFileName(PostedFile.FileName.Replace('\\', '/')) : string.Empty; }
		}

		/// <summary>The file path as the browser sent it.</summary>
		public string ClientFilePath
		{
			get { return FilePosted ? PostedFile.FileName : string.Empty; }
		}

		public Stream Stream
		{
			get { return FilePosted ? PostedFile.InputStream : null; }
		}

		/// <summary>The whole posted file, read from its start.</summary>
		public byte[] Content
		{
			get
			{
				if (!FilePosted)
					return new byte[0];
				Stream stream = PostedFile.InputStream;
				if (stream.CanSeek)
					stream.Position = 0;
				using (MemoryStream ms = new MemoryStream())
				{
					stream.CopyTo(ms);
					return ms.ToArray();
				}
			}
		}

		public void CloseStream()
		{
			if (FilePosted)
				PostedFile.InputStream.Close();
		}

		protected override void CreateChildControls()
		{
			if (fileInput == null)
			{
				Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(RenbeRix.HelperClasses.Strings.UserControls.FileUploader.LocalFilePath) + " "));
				fileInput = new HtmlInputFile();
				fileInput.ID = "fileInput";
				Controls.Add(fileInput);
			}
			if (lblMaxSize == null)
			{
				lblMaxSize = new Label();
				lblMaxSize.ID = "lblMaxSize";
				Controls.Add(lblMaxSize);
			}
			base.CreateChildControls();
		}

		protected override void OnPreRender(EventArgs e)
		{
			EnsureChildControls();
			if (Page != null && Page.Form != null)
				Page.Form.Enctype = "multipart/form-data";
			lblMaxSize.Text = " " + HttpUtility.HtmlEncode(RenbeRix.HelperClasses.Strings.UserControls.FileUploader.MaxUploadSize) + " " + FormatMaxSize();
			base.OnPreRender(e);
		}

		private string FormatMaxSize()
		{
			switch (MaxFileSizeLabelUnit)
			{
				case SmartBytesDisplay.ByteUnit.KBytes:
					return (MaxFileSizeInBytes / 1024.0).ToString("0.##") + " KB";
				case SmartBytesDisplay.ByteUnit.MBytes:
					return (MaxFileSizeInBytes / (1024.0 * 1024.0)).ToString("0.##") + " MB";
				case SmartBytesDisplay.ByteUnit.GBytes:
					return (MaxFileSizeInBytes / (1024.0 * 1024.0 * 1024.0)).ToString("0.##") + " GB";
				default:
					return MaxFileSizeInBytes + " B";
			}
		}
	}
}
