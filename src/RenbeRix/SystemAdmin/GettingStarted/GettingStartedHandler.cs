/*
 * Handles a request that updates the current user's getting-started checklist, which is stored as
 * the status whose list name is "gettingstarted" inside the global mail settings. It reads the
 * parameters i, done, completed and dontshow, loads the settings, changes that status in one of
 * three ways and writes the whole settings object back. A dontshow request marks the list
 * completed. A request with no index and no completed flag clears completion. Any other request
 * whose index is in range sets that question's flag and the completed flag. Nothing is written to
 * the response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using RenbeRix.ProductInfo;
using ZallaLio.Config.GettingStarted;
using EvbeDex.Common;
using RenbeRix.HelperClasses;
using ZallaLio.Config;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace RenbeRix.SystemAdmin.GettingStarted
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class GettingStartedHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            try
            {                
                // Missing parameters take defaults, so a request carrying none has index -1 and
                // all flags false, which lands in the reset branch below.
                int index = int.Parse(context.Request["i"] ?? "-1");
                bool done = bool.Parse(context.Request["done"] ?? "false");
                bool completed = bool.Parse(context.Request["completed"] ?? "false");
                bool dontShow = bool.Parse(context.Request["dontshow"] ?? "false");


                GlobalMailSettingsData globalMailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);


                GettingStartedStatus gettingStartedStatus = globalMailSettings.GettingStartedSettings.GettingStartedStatuses.FirstOrDefault(s => s.ListName.EqualsInvariant("gettingstarted"));

                if (dontShow)
                {
                    if (gettingStartedStatus != null)
                    {
                        gettingStartedStatus.Completed = true;
                        RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, globalMailSettings);
                    }

                    return;
                }
                else if (!dontShow && !completed && index == -1)
                {
                    if (gettingStartedStatus != null)
                    {
                        gettingStartedStatus.Completed = false;
                        RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, globalMailSettings);
                    }

                    return;
                }

                // Both bounds are checked, so completed=true with no index saves nothing. Example:
                // i=2&done=true&completed=false sets QuestionStatus[2] to true and Completed to
                // false.
                if (gettingStartedStatus != null && index < gettingStartedStatus.QuestionStatus.Length && index >= 0)
                {
                    gettingStartedStatus.QuestionStatus[index] = done;
                    gettingStartedStatus.Completed = completed;
                    RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, globalMailSettings);
                }                
            }
            catch(Exception e)
            {
                // A parameter that does not parse ends up here before anything is loaded or saved.
                System.Console.WriteLine(e);
            }     
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
