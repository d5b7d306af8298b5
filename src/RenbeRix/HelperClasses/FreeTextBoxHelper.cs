using FreeTextBoxControls;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Summary description for FreeTextBoxHelper.
	/// </summary>
	public class FreeTextBoxHelper
	{
		public FreeTextBoxHelper()
		{
		}
		
		/// <summary>
		/// Replaces any toolbars already on the editor with three fixed rows: font menus, character
		/// styles, then paragraph and link tools.
		/// </summary>
		public static void Setup(FreeTextBox ftb)
		{
			ftb.ButtonSet = ToolbarStyleConfiguration.OfficeXP;

			ftb.AutoParseStyles = true;

			ftb.DesignModeCss = "";

			// Text placed here will be inserted in the body tag via the "class=" attribute when FTB is in design 
			// mode [TEXTMODE will not use it].
			ftb.DesignModeBodyTagCssClass = "";

			ftb.BreakMode = FreeTextBoxControls.BreakMode.LineBreak;

			ftb.ConvertHtmlSymbolsToHtmlCodes = true;

			ftb.ShowTagPath = false;

			// Setting this to TRUE will cause FTB to strip out any client-side scripting code that is inserted into the HTML.
			// Anything inside a SCRIPT tag will be ripped out.
			ftb.StripAllScripting = true;

			ftb.TabMode = TabMode.SpecialCase;

			ftb.UpdateToolbar = false;

			ftb.RemoveServerNameFromUrls = false;

			ftb.RemoveScriptNameFromBookmarks = false;

			// Reads HttpContext.Current, so this must be called while a request is being handled.
			// The editor's SSL mode follows the current request.
			ftb.EnableSsl = System.Web.HttpContext.Current.Request.IsSecureConnection;

			// Sets Toolbar
			ftb.Toolbars.Clear();
			// One variable is reused for each row. Each new Toolbar must be created before its
			// items are added, or the rows would share items.
			Toolbar tbar;
			tbar = new Toolbar();
			tbar.Items.Add(new FontFacesMenu());
			tbar.Items.Add(new FontSizesMenu());
			tbar.Items.Add(new FontForeColorsMenu());
			ftb.Toolbars.Add(tbar);

			tbar = new Toolbar();
			tbar.Items.Add(new Bold());
			tbar.Items.Add(new Italic());
			tbar.Items.Add(new Underline());
			tbar.Items.Add(new StrikeThrough());			
			tbar.Items.Add(new ToolbarSeparator());			
			tbar.Items.Add(new SuperScript());
			tbar.Items.Add(new SubScript());
			tbar.Items.Add(new RemoveFormat());
			ftb.Toolbars.Add(tbar);

			tbar = new Toolbar();
			tbar.Items.Add(new JustifyLeft());			
			tbar.Items.Add(new JustifyCenter());
			tbar.Items.Add(new JustifyRight());
			tbar.Items.Add(new JustifyFull());
			tbar.Items.Add(new ToolbarSeparator());			
			tbar.Items.Add(new BulletedList());
			tbar.Items.Add(new NumberedList());
			tbar.Items.Add(new Indent());
			tbar.Items.Add(new Outdent());
			tbar.Items.Add(new ToolbarSeparator());			
			tbar.Items.Add(new CreateLink());
			tbar.Items.Add(new Unlink());
			tbar.Items.Add(new InsertRule());
			ftb.Toolbars.Add(tbar);
			
			// The scripts and button and toolbar images all load from this folder under the
			// application's virtual path, so the folder must exist there.
			ftb.SupportFolder = EvbeDex.Web.WebPath.VirtualAppPath + "aspnet_client/FreeTextBox";
			ftb.JavaScriptLocation = ResourceLocation.SupportFolder;
			ftb.ButtonImagesLocation = ResourceLocation.SupportFolder;
			ftb.ToolbarImagesLocation = ResourceLocation.SupportFolder;
		}
	}
}
