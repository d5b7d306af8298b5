using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.UI;
using ZallaLio.Config.Signatures;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;

namespace RenbeRix.Main
{
	/// <summary>
	/// This class is the code behind for the Signature page
	/// </summary>
	public partial class frmSignature : CustomPage
	{
		protected ButtonBarIcon btnCancel;
		protected ButtonBarIcon btnSave;
		protected SettingsContainer SettingsContainer1;
		protected TextSetting txtName;
		protected HtmlEditor ckeditor;
		protected UpdatePanel UpdatePanel1;

		/// <summary>
		/// Returns if this is a domain signature
		/// </summary>
		private bool IsDomainLevel { get; set; }

		/// <summary>
		/// Returns the signature guid
		/// </summary>
		private string SignatureGuid { get; set; }

		/// <summary>
		/// Returns the signature being edited
		/// </summary>
		private SignatureConfig EditSignature { get; set; }

		/// <summary>
		/// Returns true if an existing signature is being edited
		/// </summary>
		private bool IsEditMode { get { return SignatureGuid.HasValue(); } }

		/// <summary>
		/// Called when the page initializes
		/// </summary>
		/// <param name="e">Event params</param>
		protected override void OnInit(EventArgs e)
		{
			IsDomainLevel = (Request.QueryString["level"] ?? "") == "domain";
			SignatureGuid = Request.QueryString["guid"] ?? "";
			// Loaded during init, before any click handler, so TrySave on an edit postback updates
			// this same object; with an empty guid it is still fetched but only used when
			// IsEditMode is true.
			EditSignature = IsDomainLevel ? RemoteWrapper.GetDomainSignature(Global.CurrentUser, Global.CurrentUser.Domain, SignatureGuid) : RemoteWrapper.GetUsersSignature(Global.CurrentUser, Global.CurrentUser.EmailAddress, SignatureGuid);

			btnSave.Click += btnSave_Click;
			Load += Page_Load;
			
			base.OnInit(e);
		}

		/// <summary>
		/// Called when the page is loaded.  Handles basic page setup
		/// </summary>
		/// <param name="sender">Page</param>
		/// <param name="e">Event params</param>
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.Signature;
			ckeditor.ConfigString = string.Format("{{toolbar:'{0}'}}", GetDefaultFullToolbar(Context));
			
			// Domain signatures require a domain admin unless impersonating; anyone else is sent
			// to logout before any data is shown or saved.
			if (IsDomainLevel && !Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating)
			{
				Response.Redirect(String.Format("{0}Logout.aspx", VPath));
				return;
			}

			// Fields are filled only on the first request so a save postback keeps the user's
			// edits instead of reloading the stored signature.
			if (!IsPostBack)
			{
				if (IsEditMode)
					LoadSignature();
				SetupVariables();
			}
		}

		/// <summary>
		/// Loads the signature
		/// </summary>
		private void LoadSignature()
		{
			// The stored name "--primary--" is shown as the localized primary label; saving keeps
			// the marker while the box still holds that label.
			txtName.Text = EditSignature.name.EqualsInvariant("--primary--") ? GlobalStrings.PrimarySignature : EditSignature.name;
			ckeditor.Text = EditSignature.text;
		}

		/// <summary>
		/// Setup the variables
		/// </summary>
		private void SetupVariables()
		{
			Dictionary<string, string> variables = SignatureHelper.GetVariableDescriptionList();
			var serializer = new JavaScriptSerializer();
			string variablesJson = serializer.Serialize(variables);
			// The JSON goes inside single quotes, so the client receives varsList as a string it
			// must parse; a quote in a variable description would end that literal early.
			string script = string.Format("$(function() {{ window.$.STCKEditor = {{}}; window.$.STCKEditor.varsList = '{0}';  }});", variablesJson);
			ScriptManager.RegisterStartupScript(this, GetType(), "variables", script, true);
		}

		/// <summary>
		/// Called when the save button is clicked
		/// </summary>
		/// <param name="sender">Button</param>
		/// <param name="e">Event params</param>
		private void btnSave_Click(object sender, EventArgs e)
		{
			string errorText;
			if (!ValidateInput(out errorText))
			{
				// Validation can fail without text, in which case no failure message is set and
				// the popup stays open.
				if (errorText.HasValue())
					ResultFailure = errorText;

				return;
			}

			if (!TrySave(out errorText))
			{
				ResultFailure = errorText;
				return;
			}

			// The popup closes only after a successful save; every failure path returns earlier.
			ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
		}

		/// <summary>
		/// Tries to save the settings to the server
		/// </summary>
		/// <param name="errorText">Error text when fails</param>
		/// <returns>True when saved</returns>
		private bool TrySave(out string errorText)
		{
			try
			{
				if (IsEditMode)
				{
					SetSignatureSettings(EditSignature);

					if (IsDomainLevel)
					{
						RemoteWrapper.UpdateDomainSignature(Global.CurrentUser, Global.CurrentUser.Domain, EditSignature);
						// Edits log at Information while additions log at Important; user
						// signatures are never logged.
						HelperClasses.Logs.AdministrativeLog.Instance.Log(String.Format("Domain signature edited on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Information);
					}
					else
						RemoteWrapper.UpdateUserSignature(Global.CurrentUser, Global.CurrentUser.EmailAddress, EditSignature);
				}
				else
				{
					var signature = new SignatureConfig();
					SetSignatureSettings(signature);

					if (IsDomainLevel)
					{
						RemoteWrapper.AddDomainSignature(Global.CurrentUser, Global.CurrentUser.Domain, signature);
						HelperClasses.Logs.AdministrativeLog.Instance.Log(String.Format("Domain signature added on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Important);
					}
					else
						RemoteWrapper.AddUserSignature(Global.CurrentUser, Global.CurrentUser.EmailAddress, signature);
				}
			}
			catch
			{
				errorText = GlobalStrings.FailedToSaveSettings;
				return false;
			}

			// Set on success as well, since an out parameter must be assigned on every return.
			errorText = "";
			return true;
		}

		/// <summary>
		/// Sets the server values on the signature
		/// </summary>
		/// <param name="signature">Signature to set</param>
		private void SetSignatureSettings(SignatureConfig signature)
		{
			signature.name = signature.name.EqualsInvariant("--primary--") && txtName.Text.Trim() == GlobalStrings.PrimarySignature ? signature.name : txtName.Text.Trim();
			signature.text = ckeditor.Text;
		}

		/// <summary>
		/// Returns if all the data is valid
		/// </summary>
		/// <param name="errorText">error text</param>
		/// <returns>True if data is valid</returns>
		private bool ValidateInput(out string errorText)
		{
			errorText = "";

			// errorText stays empty here, so a failure reports nothing beyond what the validation
			// call itself shows.
			return ValidateSettingsAndResize();
		}
	}
}
