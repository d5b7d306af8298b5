/*
 * Web control that renders one image, s.gif at the application's virtual path, sized by its
 * integer Height and Width. A companion designer shows a fixed 1x1 image at design time. Although
 * Spacer derives from Label, Render writes only the img tag, and OnInit switches view state off.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls
{
    public class SpacerDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
          return "<img src=\"file:///c:/inetpub/wwwroot/renberix05/s.gif\" height=\"1\" width=\"1\" alt=\"\"/>";
        }
    }
    
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:Spacer runat=server />")]
    [Designer(typeof(SpacerDesigner))]
    public class Spacer : Label
    {
        private int height;
        private int width;
        /// <summary>
        /// These int properties hide the Unit-typed Width and Height inherited from WebControl.
        /// DefaultValue(1) only informs the designer; the backing fields start at 0, so an unset
        /// size renders as 0.
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(1)]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        
        public CustomPage ParentPage
        {
          get
          {
            CustomPage cp = null;
            Control ctrl = this;
      
            // Search up the tree
            while (!(ctrl is CustomPage) && (ctrl != null))
            {
                ctrl = ctrl.Parent;
                if (ctrl is CustomPage)
                {
                    cp = ((CustomPage)ctrl);
                }
            }
            // The result is null when no ancestor is a CustomPage, including when the control has
            // no parent.
            return cp;
          }
        }

        protected override void OnInit(EventArgs e)
        {
            EnableViewState = false;
            base.OnInit(e);
        }
        
        protected override void  Render(System.Web.UI.HtmlTextWriter output)
        {
            string src = EvbeDex.Web.WebPath.VirtualAppPath + "s.gif";
            output.Write(string.Format("<img src=\"{0}\" height=\"{1}\" width=\"{2}\"/>", src, Height, Width));
        }
    }
}
