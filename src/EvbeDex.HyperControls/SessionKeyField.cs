/*
 * Hidden field given a new hyphen-free GUID each time the control initializes.
 */
using System;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
	public class SessionKeyField : System.Web.UI.WebControls.HiddenField
	{
		protected override void OnInit(EventArgs e)
		{
			this.Value = System.Guid.NewGuid().ToString("n");
			base.OnInit(e);
		}
	}
}
