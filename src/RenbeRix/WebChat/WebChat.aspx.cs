/*
 * Code-behind for the web chat popup: registers its CSS on load and exposes two string properties,
 * the chat sound URL and whether sounds are on. Each getter falls back to a default when its
 * lookup throws.
 */
using System;
using System.Web.UI;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Web.HttpHandlers;
using RenbeRix.HelperClasses;

namespace RenbeRix.WebChat
{
    public class WebChat : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CommonCssHandler.RegisterCommonCssFile(this, "WebChatPopup");
        }

        public string ChatSoundUrl
        {
            get
            {
                string theme = "Default";
                try
                {
                    // This line also sets the page's Theme; if it throws, theme stays "Default".
                    // E.g. theme "Blue" gives "../" plus the skin path combined with
                    // "Blue/Sounds/Chat_ClientMessage.mp3".
                    theme = Theme = SkinHelper.GetTheme();
                }
                catch { }

                return "../" + WebPath.Combine(WebPath.VirtualSkinPath, theme, "Sounds/Chat_ClientMessage.mp3");
            }
        }

        public string IsChatSoundsEnabled
        {
            get
            {
                string enabled = "true";

                try
                {
                    // Just to be on the safe side
                    UserMailSettingsData mailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                    if (mailSettings != null)
                        enabled = mailSettings.EnableSounds.ToString().ToLowerInvariant();
                }
                catch { }

                return enabled;
            }
        }
    }
}
