using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;
using Utility = RenbeRix.HelperClasses;
using ZallaLio.Config.Messages;

namespace RenbeRix.Main.MailReadFiles
{
	/// <summary>
	/// Summary description for frmGetAttachment.
	/// </summary>
	public class frmGetAttachment : System.Web.UI.Page
	{
    
    #region Methods
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
      base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
    
		}
    private void Page_Load(object sender, System.EventArgs e)
    {
      //Only begin if this is not a page reload.
      if(!this.IsPostBack)
      {
        #region inline
        if(Request.QueryString["inline"]=="true")
        {
          string folder = HttpUtility.UrlDecode(Request.QueryString["folder"]);
          uint uid = Convert.ToUInt32(Request.QueryString["uid"]);
          int partID = Convert.ToInt32(Request.QueryString["partid"]);
          object cid = Request.QueryString["cid"];
        }
        #endregion
        #region list
        if(Request.QueryString["list"]=="true")
        {
          string mailListName = Request.QueryString["listname"];
          ZallaLio.RemoteInterface.DataClasses.ListTypes listType = Utility.Utility.GetListType(Request.QueryString["filetype"]);

          string[] addresses= RemoteWrapper.GetMailListSubscribers(Global.CurrentUser,mailListName.Split('@')[0] + "@" + Global.CurrentUser.domain,listType);

          string path;

          path=Path.Combine(Utility.Utility.WebSiteConstants.MailProcessingPath, "maillist-" + Global.CurrentUser.EmailAddress, DateTime.Now.Ticks.ToString());

          System.IO.Directory.CreateDirectory(path);

          string fname;

          fname = Path.Combine(path, "list.txt");


          StreamWriter writer = new StreamWriter(fname,false);

          foreach(string address in addresses)
          {
            writer.WriteLine(address);
          }

          writer.Close();

          SendFile(fname);        
        }
        #endregion
        else
        {
          string folder = HttpUtility.UrlDecode(Request.QueryString["folder"]);
          uint uid = Convert.ToUInt32(Request.QueryString["uid"]);
          int partID = Convert.ToInt32(Request.QueryString["partid"]);
          string fileName = HttpUtility.UrlDecode(Request.QueryString["filename"]);

          if(fileName.IndexOf("../") >= 0 || fileName.IndexOf("..\\") >= 0  || fileName.IndexOf(@"\\") >= 0)
            return;

          MessagePartData part = RemoteWrapper.GetMessagePart(Global.CurrentUser,Global.CurrentUser.EmailAddress,folder,uid,partID);

          string mdiFileName = GetLocalFilePath(part, fileName);

          SendFile(mdiFileName);
        }
      }
    }

    private void SendFile(string fullFileName)
    {

      Response.BufferOutput = false;
      Response.Clear();
      Response.ContentType = "application/octet-stream";
      Response.AddHeader("content-disposition", 
        "attachment; filename=\"" + System.IO.Path.GetFileName(fullFileName) + "\""); 
      Response.Flush();
      Response.WriteFile(fullFileName);
    }

		/// <summary>
		/// Gets the full path of the message part.  The part is saved under the
    /// current user's temporary directory using the given filename, so the user
    /// can tell what their original file was called when downloading.
		/// </summary>
		/// <param name="part">Selected part message part of the selected message.</param>
		/// <param name="filename">Filename of the selected message part.</param>
		/// <returns>Full path of the saved message part.</returns>
	private string GetLocalFilePath(MessagePartData part, string filename)
    {
      
      //remove bad characters from the file name
      filename = Utility.Utility.GetSafeFileName(filename);

		  // Save latest attachment to temporary location

      string strDirPath = Utility.Utility.WebSiteConstants.MailProcessingPath + Global.CurrentUser.domain.Replace("dot", "dotdot").Replace(".", "dot") + "\\" + Global.CurrentUser.userName;
      string strWebPath = Utility.Utility.WebSiteConstants.MailProcessingWebPath + Global.CurrentUser.domain.Replace("dot", "dotdot").Replace(".", "dot") + "/" + Global.CurrentUser.userName;

      System.IO.Directory.CreateDirectory(strDirPath);
      
      string filePath = strDirPath + "\\" + filename;

      byte[] bytes = part.GetBytes();

      try 
      {
        System.IO.FileStream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create);
        stream.Write(bytes, 0, bytes.Length);
        stream.Close();

      } 
      catch (Exception)
      {
        throw new Exception("Failed to save temporary attachment file");
      }

      return filePath;
    }

    #endregion
	}
}
