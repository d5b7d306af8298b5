/*
 * Does nothing in any step: Execute, ToXml and ExecuteAsyncResponse are all empty, so the command
 * writes no XML and ignores ping responses.
 */
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using EvbeDex;

namespace EvbeDex.ActiveSync
{
  public class UnknownCommand : CommandBase
  {
    public override void Execute()
    {
    }

    public override void ToXml(System.Xml.XmlTextWriter writer)
    {
    }

    public override void ExecuteAsyncResponse(PingResponse pr)
    {
    }

  }
}
