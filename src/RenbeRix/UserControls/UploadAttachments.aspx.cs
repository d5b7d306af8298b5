/*
 * Keeps a list of file attachments for a page that runs inside a parent window. The list is read
 * lazily from session state when an AttachGuid query value is present, or otherwise from a Base64
 * text box. It is changed by uploads or by remove postbacks, written back to the same store, and
 * rendered as table rows. Uploads come from either the Telerik RadUpload context or a plain HTML
 * file input. Each upload is saved as a temp file under App_Data and added by name, and duplicate
 * names are rejected without regard to case. After each change the list is saved, re-rendered, and
 * its count is reported to the parent window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Web = EvbeDex.Web;

namespace RenbeRix.UserControls
{
	// Inside the namespace so it wins over the RenbeRix.Common namespace.
	using Common = EvbeDex.Common;

	public class UploadAttachments : HelperClasses.CustomPage
	{
		protected EvbeDex.Web.Controls.GlobalizedLabel Gl0;
		protected System.Web.UI.HtmlControls.HtmlInputFile fiUpload;
		protected EvbeDex.Web.Controls.ButtonBarIcon UploadButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
		protected System.Web.UI.WebControls.Table tblAttachments;
		protected System.Web.UI.WebControls.Literal NoAttachmentsLabel;
		protected Telerik.Web.UI.RadProgressManager ProgressManager;
		protected Telerik.Web.UI.RadProgressArea ProgressArea;
		protected System.Web.UI.WebControls.TextBox txtAttachmentData;

		/// <summary>
		/// Null means the list has not been loaded yet for this request; SaveAttachmentList does
		/// nothing while it is null.
		/// </summary>
		private List<AttachmentItem> _attachmentList = null;
		public  List<AttachmentItem> AttachmentList
		{
			get
			{
				// Lazy load, so the first access on a postback reads the posted text box value or
				// the session entry.
				if( _attachmentList == null )
				{
					LoadAttachmentList();
				}
				return _attachmentList;
			}
		}

		private void LoadAttachmentList()
		{
			// Assigned before the empty-data return so callers always get a list, never null.
			_attachmentList = new List<AttachmentItem>();

			string rawAttachData = "";
			bool decodeBase64 = true;

			string attachGuid = Request.QueryString["AttachGuid"];
			if( !string.IsNullOrEmpty( attachGuid ) )			// Attachments are stored in session under Guid
			{
				// The session copy is stored as plain text, which is why Base64 decoding is
				// switched off for this path.
				rawAttachData = (string)Session["Attachment" + attachGuid];
				decodeBase64 = false;
			}
			else												// Attachments are stored in txtAttachmentData text area
			{
				// The text box copy is Base64, matching what SaveAttachmentList writes back into
				// it.
				rawAttachData = txtAttachmentData.Text.Trim();
			}
			if( string.IsNullOrEmpty( rawAttachData ) )
			{
				return;
			}

			_attachmentList = DecodeAttachmentString( rawAttachData, decodeBase64 );
		}

		private void SaveAttachmentList()
		{
			if( _attachmentList == null )
			{
				return;
			}

			try
			{
				// Items are concatenated with no separator, so each item's ToString output must
				// carry its own field delimiters for DecodeAttachmentString to split it again.
				StringBuilder holderBuilder = new StringBuilder();
				foreach( AttachmentItem item in _attachmentList )
				{
					holderBuilder.Append( item.ToString() );
				}

				string outputStr = holderBuilder.ToString();

				// Store results
				string attachGuid = Request.QueryString["AttachGuid"];
				if( !string.IsNullOrEmpty( attachGuid ) )
				{
					Session["Attachment" + attachGuid] = outputStr;
				}
				else
				{
					// Re-encoded so the next postback's LoadAttachmentList can decode it with
					// base64 set to true.
					txtAttachmentData.Text = Common.ConvertHelper.ToBase64( outputStr );	// Store back in text area
				}
			}
			catch
			{ }
		}

		protected void Page_Load( object sender, System.EventArgs e )
		{
			Title = "uploadattachments.aspx";
			Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik");
			// On postbacks the table is rebuilt only by the remove and upload handlers, because
			// dynamically added rows do not survive a postback.
			if( !IsPostBack )
			{
				LoadAttachmentList();
				WriteAttachments();
			}

			RenbeRix.HelperClasses.Skinning.PrometheusHelper.Setup(ProgressArea, Page);

			HandleCustomEvent();
		}

		/// <summary>
		/// Handles our custom postbacks
		/// </summary>
		private void HandleCustomEvent()
		{
			// These are the values sent by the __doPostBack call that WriteAttachment puts on each
			// Remove button.
			string eventTarget = Request.Params["__EVENTTARGET"];
			string eventArg    = Request.Params["__EVENTARGUMENT"];

			if( eventTarget == null )
			{
				return;
			}

			switch( eventTarget.Trim().ToLowerInvariant() )
			{
				case "removeattachlink":
					OnRemoveAttachLinkClick( eventArg );
					break;
			}
		}

		private void OnRemoveAttachLinkClick( string fileNameEncoded )
		{
			// The argument is the Base64 of the raw fileName field, so it is compared against
			// fileName rather than the decoded display name.
			string fileNameStr      = Common.ConvertHelper.FromBase64( fileNameEncoded );
			string lowerCaseFilename = fileNameStr.Trim().ToLowerInvariant();

			List<AttachmentItem> attachList = AttachmentList;

			// Scans from the end and stops at the first hit, so if two items share a name, only
			// the last one is removed.
			for( int i = attachList.Count - 1; i >= 0; i-- )
			{
				if( lowerCaseFilename == attachList[i].fileName.Trim().ToLowerInvariant() )
				{
					attachList.RemoveAt( i );
					break;
				}
			}

			SaveAttachmentList();
			WriteAttachments();
		}

		protected void UploadButton_Click( object sender, System.EventArgs e )
		{
			string filepath = "";
			string filename = "";
			try
			{
				RadUploadContext raduploadContext = RadUploadContext.Current;

				// Check to see if this is a Telerik upload, or a HTML upload
				if( raduploadContext != null )
				{
					// Telerik upload control
					UploadedFile uploadedFile = raduploadContext.UploadedFiles[0];
					if( uploadedFile == null || uploadedFile.ContentLength == 0 )
						return;

					filename = System.IO.Path.GetFileName( uploadedFile.FileName );
					// The temp name is att_ followed by a 32-digit hex GUID and the original
					// extension, so stored files never collide even when uploaded names match.
					filepath = EvbeDex.Web.WebPath.PhysicalAppPath + @"App_Data\Temp\att_" + Guid.NewGuid().ToString( "n" ) + System.IO.Path.GetExtension( filename );

					foreach( AttachmentItem tempItem in AttachmentList )
					{
						if( tempItem.fileName.ToLowerInvariant() == filename.ToLowerInvariant() )
						{
							// A return inside the try still runs the finally block, so the list is
							// saved and redrawn, but the ClearErrorMessage script below is
							// skipped.
							return;
						}
					}
					uploadedFile.SaveAs( filepath );
					AttachmentList.Add( new AttachmentItem( filepath, filename, uploadedFile.ContentLength, string.Empty, string.Empty ) );
				}
				else
				{
					// HTML Upload control
					if( string.IsNullOrEmpty( fiUpload.PostedFile.FileName ) )
					{
						return;
					}
					filename = System.IO.Path.GetFileName( fiUpload.PostedFile.FileName );
					filepath = EvbeDex.Web.WebPath.PhysicalAppPath + @"App_Data\Temp\att_" + Guid.NewGuid().ToString( "n" ) + System.IO.Path.GetExtension( filename );
					foreach( AttachmentItem tempItem in AttachmentList )
					{
						if( tempItem.fileName.ToLowerInvariant() == filename.ToLowerInvariant() )
						{
							return;
						}
					}
					fiUpload.PostedFile.SaveAs( filepath );
					AttachmentList.Add( new AttachmentItem( filepath, filename, fiUpload.PostedFile.ContentLength, string.Empty, string.Empty ) );
				}
			}
			catch( Exception ex )
			{
				HelperClasses.Utility.LogError( ex, "Failed to upload attachment" );
				// Deletes any partly written temp file; a failure during cleanup is ignored.
				if( filepath.Length > 0 )
				{
					try
					{
						System.IO.File.Delete( filepath );
					}
					catch
					{ }
				}
			}
			finally
			{
				SaveAttachmentList();
				WriteAttachments();
			}

			// Reached only after a successful upload or a caught exception, not after the early
			// returns.
			Page.ClientScript.RegisterStartupScript( this.GetType(), "ClearAttachments", "if (parent.ClearErrorMessage) parent.ClearErrorMessage();", true );
		}
		private void WriteAttachments()
		{
			// The table is hidden when the list is empty, and the localized no-attachments text is
			// shown in its place.
			if( AttachmentList.Count == 0 )
			{
				NoAttachmentsLabel.Text = Common.ResourceManager.GetGlobalResourceString( "@NoAttachments" );
				NoAttachmentsLabel.Visible = true;
				tblAttachments.Visible = false;
			}
			else
			{
				NoAttachmentsLabel.Visible = false;
				tblAttachments.Visible = true;
			}
			foreach( AttachmentItem attItem in AttachmentList )
			{
				WriteAttachment( attItem );
			}

			// Reports the count to the hosting window only if that window defines
			// UpdateAttachments.
			System.Web.UI.ScriptManager.RegisterStartupScript( Page, GetType(), "UpdateAttachments", "if (parent.UpdateAttachments) parent.UpdateAttachments(" + AttachmentList.Count + ");", true );
		}
		private void WriteAttachment( AttachmentItem attItem )
		{
			TableRow Row1 = new TableRow();
			TableCell C1 = new TableCell();
			C1.CssClass = "AttachmentsCell";
			string fileName = Common.Text.Encoder.DecodeHeaderString(attItem.fileName);
			// Long names are cut to 35 characters in total; for example, a 40-character name
			// becomes its first 32 characters plus "...".
			string displayName = fileName.Length <= 35 ? fileName : fileName.Substring( 0, 32 ) + "...";
			C1.Text = string.Format( "{0}", System.Web.HttpUtility.HtmlEncode(displayName));
			Row1.Cells.Add( C1 );

			TableCell C2 = new TableCell();
			C2.CssClass = "AttachmentsCell";
			HtmlGenericControl outerDiv = new HtmlGenericControl("div");
			outerDiv.Attributes["class"] = "SmallButton";

			EvbeDex.Web.Controls.ButtonBarIcon button = new EvbeDex.Web.Controls.ButtonBarIcon();
			button.ResourceIDGlobal = "@Remove";
			button.ClientSideScriptOnClick = string.Format( "__doPostBack('RemoveAttachLink', '{0}');", Common.ConvertHelper.ToBase64( attItem.fileName ) );
			outerDiv.Controls.Add(button);
			C2.Controls.Add(outerDiv);
			// The Remove button spans the name row and the size row, which is why the size row has
			// only one cell.
			C2.RowSpan = 2;
			Row1.Cells.Add( C2 );

			TableRow Row2 = new TableRow();
			TableCell C3 = new TableCell();
			C3.CssClass = "AttachmentsCell";
			C3.Text = string.Format( "{0} {1}", attItem.size, Common.ResourceManager.GetGlobalResourceString( "@Bytes" ) );
			Row2.Cells.Add( C3 );

			TableRow Row3 = new TableRow();
			TableCell C4 = new TableCell();
			C4.CssClass = "AttachmentsCell";
			C4.Text = "&nbsp;";
			// The third row is a spacer across both columns, so every attachment takes three table
			// rows.
			C4.ColumnSpan = 2;
			Row3.Cells.Add( C4 );

			tblAttachments.Rows.Add( Row1 );
			tblAttachments.Rows.Add( Row2 );
			tblAttachments.Rows.Add( Row3 );
		}

		#region static methods
		public static List<AttachmentItem> DecodeAttachmentString( string encodedAttachmentStr, bool base64 )
		{
			List<AttachmentItem> list = new List<AttachmentItem>();

			try
			{
				string outputStr = encodedAttachmentStr;
				if( base64 )
				{
					outputStr = Common.ConvertHelper.FromBase64( encodedAttachmentStr );
				}

				// Fields are read in groups of five lines: name, path, size, unique id and inline
				// parameter. The AttachmentItem constructor takes the path before the name.
				string[] attachList = outputStr.Split( '\n' );

				// Steps five lines at a time; with 10 lines, i runs 0 and 5, and stops at 10
				// because 10 >= 14 is false.
				for( int i = 0; ( attachList.Length >= i + 4 ); i += 5 )
				{
					string fileName = attachList[i];
					string filePath = attachList[i + 1];
					int fileSize = int.Parse( attachList[i + 2] );
					string uniqueId = attachList[i + 3];
					string inlineParam = attachList[i + 4];

					list.Add( new AttachmentItem( filePath, fileName, fileSize, uniqueId, inlineParam ) );
				}
			}
			catch
			{ }

			// If any parse fails, the caught exception ends decoding and only the items built so
			// far are returned.
			return list;
		}
		#endregion
	}
}
