/*
 * Shows one sync device with its image, its name and a list of capability icons built from the
 * Supports flags on each page load. Values set after Page_Load has run are not applied, since it
 * reads the properties then.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenbeRix.UserControls
{
    public partial class SyncDevice : System.Web.UI.UserControl
    {
        public string DeviceID { get; set; }
        public string DeviceName { get; set; }
        public string ImageUrl { get; set; }
        public bool SupportsContacts { get; set; }
        public bool SupportsCalendar { get; set; }
        public bool SupportsEmail { get; set; }
        public bool SupportsTasks { get; set; }
        public bool SupportsNotes { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {

            imgDevice.ImageUrl = this.ImageUrl;

            if (this.Request.IsSecureConnection)
                imgDevice.ImageUrl = imgDevice.ImageUrl.Replace("http://", "https://");

            lblDeviceName.Text = this.DeviceName;

            // Entries follow a fixed order: Email, Calendar, Contacts, Tasks, Notes. With only
            // SupportsEmail and SupportsNotes set, the list holds readmessage.gif, then notes.gif.
            var caplist = new List<SyncCaps>();
            if (this.SupportsEmail) caplist.Add(new SyncCaps { CapImg = "readmessage.gif", CapAlt = "Email" });
            if (this.SupportsCalendar) caplist.Add(new SyncCaps { CapImg = "calendarweek.gif", CapAlt = "Calendar" });
            if (this.SupportsContacts) caplist.Add(new SyncCaps { CapImg = "contacts.gif", CapAlt = "Contacts" });
            if (this.SupportsTasks) caplist.Add(new SyncCaps { CapImg = "tasks.gif", CapAlt = "Tasks" });
            if (this.SupportsNotes) caplist.Add(new SyncCaps { CapImg = "notes.gif", CapAlt = "Notes" });
        }


        public class SyncCaps
        {
            public string CapImg { get; set; }
            public string CapAlt { get; set; }
        }
    }
}
