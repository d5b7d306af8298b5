using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls
{
    /// <summary>
    /// The web control for image browse button and image preview.
    /// </summary>
    public class ImageUploadSettingEx : BaseSetting
    {
        private readonly LinkButton ResetImage;

        /// <summary>
        /// ResetImageClicked event.
        /// </summary>
        public EventHandler ResetImageClicked;

        /// <summary>
        /// Initializes a new instance of the ImageUploadSettingEx class.
        /// </summary>
        public ImageUploadSettingEx()
        {
            // View state is off and TabIndex -1 keeps the reset link out of keyboard tab order.
            // The click handler is attached in the constructor, so it exists before postback
            // events are raised.
            ResetImage = new LinkButton {EnableViewState = false, TabIndex = -1};
            ResetImage.Click += ResetImage_Click;
            ResetImageUrl = "icon-recurring";
            FileUpload = new FileUpload();
            Image = new System.Web.UI.WebControls.Image();
        }

        /// <summary>
        /// Uploaded File
        /// </summary>
        public FileUpload FileUpload { get; private set; }

        /// <summary>
        /// Image Control
        /// </summary>
        public System.Web.UI.WebControls.Image Image { get; private set; }

        /// <summary>
        /// Gets/sets whether or not to show the reset image column
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(true)]
        public bool ShowResetImage { get; set; }

        /// <summary>
        /// Gets whether or not HasFile in the upload object.
        /// </summary>
        public bool HasFile
        {
            // This is true only when the posted request carried a file in this input.
            get { return FileUpload.HasFile; }
        }

        /// <summary>
        /// Gets/sets the ResetImageUrl for the reset image button.
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public string ResetImageUrl { get; set; }

        /// <summary>
        /// Gets/sets the resource id for the restrictions text (typically MaxUploadSize and accepted types)
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public string UploadRestrictionsResourceID { get; set; }


        /// <summary>
        /// Gets/sets the width of the upload object.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("250px")]
        [Bindable(true)]
        public string UploadWidth { get { return FileUpload.Width.ToString(); } set { FileUpload.Width = Unit.Parse(value); } }


        /// <summary>
        /// Gets/sets the max width of the displayed image.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("84px")]
        [Bindable(true)]
        public string MaxWidthToDisplay { get; set; }

        /// <summary>
        /// Raised when the reset image is clicked.
        /// </summary>
        protected void ResetImage_Click(object sender, EventArgs e)
        {
            // The event has no subscribers unless the host page attaches one, so it is raised only
            // when non-null.
            if (ResetImageClicked != null)
                ResetImageClicked(sender, e);
        }

        /// <summary>
        /// Creates the setting inside this wrapper object.
        /// </summary>
        protected override void CreateControls()
        {
            // Add label
            if (ShowLabelColumn)
            {
                colLabel.ID = ID + "_Label";
                colLabel.Text = GlobalString(LabelResourceID);
                Controls.Add(colLabel);
            }

            // Child IDs are built from this control's ID, so an ID of "Logo" gives
            // "Logo_TheImage". Two settings on one page need different IDs to keep these unique.
            Image.ID = ID + "_TheImage";
            Image.CssClass = "text";
            Image.ImageAlign = ImageAlign.AbsMiddle;

            FileUpload.ID = ID + "_SettingText";
            FileUpload.CssClass = "text";

            colSetting.ID = ID + "_Setting";
            colSetting.ColumnSpan = 2;

            // Without a label column the label text is placed inside the setting cell instead. The
            // label element opens in one literal and closes in the next, after the line break.
            if (!ShowLabelColumn)
            {
                colSetting.Controls.Add(new LiteralControl("<label>" + GlobalString(LabelResourceID)));
                colSetting.Controls.Add(new LiteralControl("<br /></label>"));
            }

            // These pass-through literals write raw table markup in pieces: opening tags and their
            // closing tags sit in different literals. The order of the Add calls therefore decides
            // the table nesting, and moving one call reorders the markup.
            colSetting.Controls.Add(new Literal { Mode = LiteralMode.PassThrough, Text = "<table class='MultiLineTextSettingBar'>" });
            colSetting.Controls.Add(new Literal { Mode = LiteralMode.PassThrough, Text = "<tr><td class='Buttons'>" });
            ResetImage.Text = "<span class='icon recurring'></span>";
            colSetting.Controls.Add(ResetImage);
            colSetting.Controls.Add(new Literal { Mode = LiteralMode.PassThrough, Text = "</td></tr>" });
            colSetting.Controls.Add(new Literal { Mode = LiteralMode.PassThrough, Text = "<tr><td class='MultilineImage'><div class='MultilineImageDiv'>" });
            // The displayed image is capped at 84 pixels wide.
            Image.Attributes["style"] = "max-width:84px";
            colSetting.Controls.Add(Image);
            colSetting.Controls.Add(new Literal { Mode = LiteralMode.PassThrough, Text = "</div></td></tr><tr><td class='MultilineUpload'>" + GlobalStrings.Upload + ": " });
            colSetting.Controls.Add(FileUpload);
            colSetting.Controls.Add(new Literal { Mode = LiteralMode.PassThrough, Text = "</td></tr><tr><td id='imgUploadText' class='Variables text-warning'>" + GlobalStrings.FileUploadWarning + "</td></td>" });
            // The restrictions row is emitted only when a resource ID is set. An empty or null ID
            // leaves it out.
            if (!string.IsNullOrEmpty(UploadRestrictionsResourceID))
            {
                colSetting.Controls.Add(new Literal { Mode = LiteralMode.PassThrough, Text = "</td></tr><tr><td id='imgUploadText' class='Variables'>" + GlobalString(UploadRestrictionsResourceID) });
            }
            colSetting.Controls.Add(new Literal { Mode = LiteralMode.PassThrough, Text = "</td></tr></table>" });
            Controls.Add(colSetting);
        }

        /// <summary>
        /// Override focus function.
        /// </summary>
        public override void Focus()
        {
            // The file input is focused after the base call, so it ends up holding focus.
            base.Focus();
            FileUpload.Focus();
        }

        /// <summary>
        /// Validates the setting.
        /// </summary>
        /// <returns>False if the setting fails validation and true otherwise.</returns>
        public override bool Validate(string validationGroup, out string reason)
        {
            // Validation always succeeds with an empty reason. Any checks on the uploaded file
            // have to be made by whoever reads FileUpload.
            reason = string.Empty;

            return true;
        }

        /// <summary>
        /// Server control event to add output to the writer.
        /// </summary>
        /// <param name="output">Writer to output to.</param>
        protected override void Render(HtmlTextWriter output)
        {
            // Visibility is decided at render time, so a ReadOnly value set late in the page cycle
            // still hides the file input. A control with Visible false is not rendered at all.
            FileUpload.Visible = !ReadOnly;

            base.Render(output);
        }

        /// <summary>
        /// Register client validation methods
        /// </summary>
        protected override void RegisterClientModules(EvbeDex.HyperControls.ValidationSettings settings)
        {
        }
    }
}
