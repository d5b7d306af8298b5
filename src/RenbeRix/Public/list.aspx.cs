/*
 * Handles subscribe and unsubscribe links for a mailing list. OnInit reads action, email, domain
 * and list from the query string, checks them and shows only the button that matches the action.
 * The visitor's click then sends the request to the remote service and writes a confirmation.
 * Invalid input and remote failures both go through FailPage, whose failed flag also turns later
 * clicks into no-ops.
 */
namespace RenbeRix.Public
{
    using System;

    using EvbeDex.Common.ExtensionMethods;
    using RenbeRix.HelperClasses;
    using Strings = RenbeRix.HelperClasses.Strings.Public.list;

    public class list : System.Web.UI.Page
    {
        #region Enumerations

        private enum PageAction
        {
            Subscribe,
            Unsubscribe
        }

        #endregion

        #region Private Fields

        private PageAction action;

        private string emailAddress;

        private string domainName;

        /// <summary>
        /// Set once FailPage has written its error, so the error text is written at most once and
        /// ButtonOnClick does nothing afterwards.
        /// </summary>
        private bool failed;

        private string listName;

        #endregion

        #region Properties

        #region Protected Members

        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected EvbeDex.Web.Controls.ButtonBarIcon SubscribeButton;

        protected EvbeDex.Web.Controls.ButtonBarIcon UnsubscribeButton;

        #endregion

        #endregion

        #region System.Web.UI.Page Implementation

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.UnsubscribeButton.Click += this.ButtonOnClick;
            this.SubscribeButton.Click += this.ButtonOnClick;

            // The query values are re-read on every request, postbacks included, because the
            // fields do not persist between requests.
            string tempAction = this.Request.QueryString["action"];
            string tempEmail = this.Request.QueryString["email"];
            string tempDomain = this.Request.QueryString["domain"];
            string tempList = this.Request.QueryString["list"];

            // Domain is not checked here, so it may be null when it is passed on to the remote
            // calls.
            if (tempAction.IsNullOrEmpty() || tempEmail.IsNullOrEmpty() || tempList.IsNullOrEmpty())
            {
                this.FailPage();
                return;
            }

            this.emailAddress = tempEmail;
            this.domainName = tempDomain;
            this.listName = tempList;


            // The action is matched case-insensitively, e.g. "UnSubscribe" becomes "unsubscribe".
            // Any other value fails the page and leaves action at its default, Subscribe, which
            // the failed flag keeps from being used.
            switch (tempAction.ToLowerInvariant())
            {
                case "subscribe":
                    this.action = PageAction.Subscribe;
                    this.UnsubscribeButton.Visible = false;
                    this.SubscribeButton.Visible = true;
                    break;
                case "unsubscribe":
                    this.action = PageAction.Unsubscribe;
                    this.UnsubscribeButton.Visible = true;
                    this.SubscribeButton.Visible = false;
                    break;
                default:
                    this.FailPage();
                    break;
            }
        }

        #endregion

        #region Private Methods

        private void FailPage()
        {
            if (this.failed == false)
            {
                // Sets status 500 with a plain message; Response.End is not called, so the page
                // still renders after it.
                this.Response.StatusCode = 500;
                this.Response.Write("Error processing request.");
                this.failed = true;
            }
        }

        private void ButtonOnClick(object sender, EventArgs eventArgs)
        {
            // A failed page never calls the remote service, even if a button postback arrives.
            if (this.failed)
            {
                return;
            }

            try
            {
                switch (this.action)
                {
                    case PageAction.Subscribe:
                        // The confirmation is written only after the remote call returns; the
                        // button is then hidden, so it cannot be pressed again on the rendered
                        // page.
                        RemoteWrapper.AddMailListSubscriberWithOptInCheck(this.emailAddress, listName, this.domainName);

                        this.Response.Write(Strings.SubscriptionRequestReceived);
                        this.SubscribeButton.Visible = false;
                        break;
                    case PageAction.Unsubscribe:
                        RemoteWrapper.UnsubscribeSubscribersFromListViaPublicInterface(this.emailAddress, listName, this.domainName);
                        
                        this.Response.Write(Strings.UnsubscribeRequestReceived);
                        this.UnsubscribeButton.Visible = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception)
            {
                // Any remote error becomes the generic 500 message.
                this.FailPage();
            }
        }

        #endregion
    }
}
