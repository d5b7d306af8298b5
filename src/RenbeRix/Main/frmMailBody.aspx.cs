using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.Main
{
	/// <summary>
	/// Shows the body of a message by itself - no header row or buttons.
	/// </summary>
	public class frmMailBody : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblMessage;

		/// <summary>
		/// Holds the message text to display.
		/// </summary>
		public string MessageText = "";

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
			if(!this.IsPostBack)
			{
				ShowMessage();
			}
		}

		/// <summary>
		/// Gets the current message (the message being passed between buttonrow, headerrow, and body pages).
		/// </summary>
		/// <returns></returns>
		private MessageData GetMessage()
		{
			return (MessageData)Session["CurrentMessage"];
		}

		/// <summary>
		/// Gets a message directly from the server.
		/// used to refresh the current message if it has changed.
		/// </summary>
		/// <param name="email"></param>
		/// <param name="folder"></param>
		/// <param name="messageid"></param>
		/// <returns></returns>
		private MessageData GetMessage(string email, string folder, uint messageid)
		{
			MessageData msg = RemoteWrapper.GetMessage(Global.CurrentUser,email,folder,messageid);
			return msg;
		}
		
		/// <summary>
		/// This is called when the page is loaded and when we need to refresh the message.
		/// it will show the message from the current message field.
		/// </summary>
		private void ShowMessage()
		{
			MessageData msg = GetMessage();
			if(msg == null)
			{
				MessageText = "This message does not exist.";
				return;
			}

			MessageText = GetHTML(msg);
		}

    /// <summary>
    /// Goes through all of the message parts to find those parts that will 
    /// contain the HTML and Text, since messages can have multiple of all
    /// different types.
    /// </summary>
    /// <param name="part">current message part to be looking through</param>
    /// <param name="sbText">Main string that will make up the browser rendered content</param>
    /// <param name="sbHTML">Main string that will make up the browser rendered content</param>
    private void ProcessPartsRecursive(MessagePartData part, System.Text.StringBuilder sbText, System.Text.StringBuilder sbHTML)
    {
      //Holds the main message email data in HTML
      if(part.type.ToLower().IndexOf("text") > -1) 
      {
        if(part.subType.ToLower().IndexOf("html") > -1) 
        {
          sbHTML.Append(part.GetDecodedString());
        } 
        else if (part.subType.ToLower().IndexOf("plain") > -1) 
        {
          sbText.Append(part.GetDecodedString());
        }
      }
      
      foreach(MessagePartData part2 in part.MessageParts)
      {
        ProcessPartsRecursive(part2, sbText, sbHTML); 
      }
    }

    /// <summary>
    /// Takes bytes of a string and converts it to a .NET CLR string
    /// </summary>
    /// <param name="bytes">Array of bytes</param>
    /// <param name="charSet">What the current bytes are being interpreted as</param>
    /// <returns>String that has been converted from the original bytes</returns>
    private string SwitchEncoding(byte[] bytes, string charSet)
    {
      if (charSet == null || charSet.ToLower() == "iso-8859-1" || charSet.Length == 0) 
      {
        // Default to System.Text.
        return System.Text.Encoding.Default.GetString(bytes);
      } 
      else 
      {
        try 
        {
          return EvbeDex.Utility.TextConverter.SwitchEncoding(bytes, charSet);
        } 
        catch 
        {
          // Default to System.Text.
          return System.Text.Encoding.Default.GetString(bytes);
        }
      }
    }

    /// <summary>
    /// Takes a string and converts it to a .NET CLR string
    /// </summary>
    /// <param name="text">the original string to convert</param>
    /// <param name="charSet">What the current bytes are being interpreted as</param>
    /// <returns>String that has been converted from the original bytes</returns>
    private string SwitchEncoding(string text, string charSet)
    {
      if (charSet == null || charSet.ToLower() == "iso-8859-1" || charSet.Length == 0)
      {
        return text;
      }
      else
      {
        string s = text;
       
        try 
        {
          return EvbeDex.Utility.TextConverter.SwitchEncoding(text,charSet) ;
        } 
        catch 
        {
          //ignore errors
        }

        return s;
      }
    }

    /// <summary>
    /// Converts a quoted-printable string into a .NET CLR string
    /// </summary>
    /// <param name="original">Original string in quoted-printable</param>
    /// <returns>String that has been converted from the original bytes</returns>
    private string translateFromQP(string original)
    {
      return EvbeDex.Utility.TextConverter.DecodeQuotedPrintable(original);
    } 

    /// <summary>
    /// Adds the header of the current message to formatted message text that can be 
    /// returned to the browser 
    /// </summary>
    /// <param name="msg">Current message to find header for</param>
    /// <param name="text">HTML formatted message text to add headers to w/ HTML format</param>
    /// <param name="html">Wheter or not the HTML formatted text being supplied is HTML</param>
    /// <returns>String containing HTML formatted message data</returns>
    private string AddHeader(MessageData msg, string text, bool html)
    {    
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      
      if(html)
      {
        string lower = text.ToLower();
        int bodypos = lower.IndexOf("<body");

        if(bodypos > -1) //we found a body tag do things properly
        {
          bodypos = lower.IndexOf(">",bodypos) + 1;
          sb.Append(text.Substring(0,bodypos));
         
          AddHeader(sb, msg);
          sb.Append(text.Substring(bodypos));
        
        }
        else //no body tag - fake it
        {
          AddHeader(sb, msg);
          sb.Append(text);
        }
    
      }
      else //it is plain text so wrap it in pretty like a gift
      {
        AddHeader(sb, msg);
        sb.Append(text);
      }
      
      return sb.ToString();
    }
    
    /// <summary>
    /// Adds the header of the current message to the formatted message text that can be returned to the browser
    /// </summary>
    /// <param name="sb">StringBuilder containing current message text to add header to</param>
    /// <param name="msg">Current message to find headers for</param>
    private void AddHeader(System.Text.StringBuilder sb, MessageData msg)
    {
      sb.Append("<table bgcolor=white width=100%>");
      
      string formatStr = "<tr><td width=60 valign=top><b><font color=black face=arial size=2>{0}</font></b></td><td><font color=black face=arial size=2>{1}</font></td></tr>\r\n";

      sb.AppendFormat(formatStr,"From:", HttpUtility.HtmlEncode(msg.from));
      sb.AppendFormat(formatStr,"To:", HttpUtility.HtmlEncode(msg.to));
      sb.AppendFormat(formatStr,"Cc:", HttpUtility.HtmlEncode(msg.cc));
      sb.AppendFormat(formatStr,"Sent:", HttpUtility.HtmlEncode(msg.date));
      sb.AppendFormat(formatStr,"Subject:", HttpUtility.HtmlEncode(msg.subject));

      sb.Append("</table><hr>");
    }

	  /// <summary>
	  /// Gets the complete message body (HTML) for the specified message.
	  /// </summary>
	  /// <param name="msg">Message to show</param>
	  private string GetHTML(MessageData msg)
	  {
      bool addheader = (Request.QueryString["printfriendly"]=="true");

      StringBuilder sbText = new System.Text.StringBuilder();
      StringBuilder sbHTML = new System.Text.StringBuilder();

      Attachments.Clear();

      ProcessPartsRecursive(msg.mainPart,sbText, sbHTML);

      if(sbHTML.Length > 0)
        {
        string s = string.Empty;
        s = sbHTML.ToString();

        if(addheader)
          s=AddHeader(msg,s,true);

        return s;
      }         
        
      string text = "";



      text = sbText.ToString();
      text = HttpUtility.HtmlEncode(text).Replace("\r\n","<br>\r\n");
      

        
      text=regexURL.Replace(text,"<a target=\"_blank\" href=\"${Protocol}://${Domain}\">$&</a>");        

      text = string.Format("<html><body><font face='courier new' size='2'>{0}</font></body></html>",text);

      if(addheader)
        text=AddHeader(msg,text,false);

        return text;
    }
    
    /// <summary>
    /// Regex for matching URLS
    /// </summary>
    static Regex regexURL=new Regex(    @"(?<Protocol>http|https|ftp):\/\/(?<Domain>\S*?)(?=\.\s|,\s|\:\s|\?\s|\!\s|\s|<|\.<|,<|\:<|\?<|\!<)",
                                        RegexOptions.Compiled 
                                            | RegexOptions.Multiline 
                                            | RegexOptions.IgnoreCase
                                        );    
    #region Attachments
    /// <summary>
    /// Holds the list of attachments that appear in the messages selected.
    /// </summary>
    private ArrayList Attachments = new ArrayList();
    #endregion
	}
}
