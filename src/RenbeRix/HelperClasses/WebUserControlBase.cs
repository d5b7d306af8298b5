/*
 * Base class for the site's user controls: it gives them lookups into the global resource strings,
 * with per-control ids built from the code-behind type name, and finds the page's server form.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;
using System.Web.Configuration;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	public class WebUserControlBase : System.Web.UI.UserControl
	{
        public string GlobalString( string ID )
        {
            return ResourceManager.GetGlobalResourceString(ID);
        }

        /// <summary>
        /// Gives the same result as GetResourceString.
        /// </summary>
        protected string PageString(string ID)
        {
            return GetResourceString(ID);
        }

        protected string GetResourceString(string ID)
        {
            // Strips the "RenbeRix." namespace from the code-behind type name so resource ids read
            // like "Folder.Name_ID"; BaseType is used because ASP.NET builds a subclass of the
            // control.
            string baseTypeName =  "RenbeRix.";
            string ctrlFullName = GetType().BaseType.ToString();
            if( ctrlFullName.StartsWith(baseTypeName) )
                ctrlFullName = ctrlFullName.Substring(baseTypeName.Length);

            // Example: for code-behind RenbeRix.Folder and ID "Name", the lookup key is
            // "Folder_Name", and "Folder_" is passed as the second argument.
            return ResourceManager.GetGlobalResourceString(ctrlFullName + "_" + ID, ctrlFullName + "_");
        }

        protected string GetServerFormName()
        {
            // Searches only the page's top-level controls and needs an exact HtmlForm type, so
            // nested forms or subclasses are skipped and null comes back.
            foreach (Control ctrl in Page.Controls)
            {
                if (ctrl.GetType() == typeof(HtmlForm))
                    return ((HtmlForm)ctrl).ID;
            }

            return null;
        }
	}
}
