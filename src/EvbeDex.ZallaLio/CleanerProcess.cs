/*
 * Walks every domain, user and mailbox of the mail server on one background thread, opening each
 * mailbox (or only the inbox when the option contains "inboxonly") and reporting progress through
 * a TicketResult. All run state is static, so every CleanerProcess instance sees the same run.
 * Start launches a new run only when numTasks is zero or the last run reached 100 percent.
 * UpdateStatus copies the accumulated HTML error list into the result, which the result property
 * returns. Abort stops the thread, and the worker then records the abort in that list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// Base for ticket-driven jobs: the hooks do nothing by default, and result returns a new empty
    /// TicketResult on each read.
    /// </summary>
    public class TickettedProcess
    {
        public string TicketID = "";

        public virtual void Start(string option) { }

        public virtual void UpdateStatus() { }

        public virtual TicketResult result
        {
            get { return new TicketResult(); }
        }

        public virtual void Abort() { }
    }

    public class CleanerProcess : TickettedProcess
    {
        /// <summary>
        /// Shared by all instances and replaced at the start of each run, so a reader holding the
        /// old object keeps seeing the finished run.
        /// </summary>
        static private TicketResult innerresult = new TicketResult();

        static private Thread thd = null;
        static private StringBuilder sbResults = null;


        static private bool Clean = false;


        /// <summary>
        /// Aborting raises ThreadAbortException inside DoWork, whose outer handler logs "Cleaner
        /// aborted" and sets 100 percent, which lets Start begin a new run.
        /// </summary>
        public override void Abort()
        {
            if (thd != null && thd.IsAlive)
            {
                thd.Abort();
                thd = null;
            }
        }
        public override void Start(string option)
        {
            // While a run is in progress (numTasks 1, percentCompleteOverall below 100) the call
            // does nothing and TicketID keeps its earlier value.
            if (innerresult.numTasks == 0 || innerresult.percentCompleteOverall == 100)
            {
                if (option == "delete")
                    Clean = true;

                innerresult = new TicketResult();
                innerresult.ticket = "89CBD8DC3E384E10A416E9796563FA45";
                // Lower-cased here, so the "inboxonly" test in DoWork also matches "InboxOnly".
                innerresult.options = option.ToLowerInvariant();
                // sbResults stays null until the first Start, so UpdateStatus needs Start to have
                // run first.
                sbResults = new StringBuilder();


                thd = new Thread(new ThreadStart(DoWork));
                thd.IsBackground = true;
                thd.Name = "CleanerThread";
                // Background and lowest priority, so the pass yields to other work and does not
                // keep the process alive on shutdown.
                thd.Priority = System.Threading.ThreadPriority.Lowest;
                thd.Start();

                TicketID = innerresult.ticket;
            }
        }
        public override void UpdateStatus()
        {
            innerresult.results = sbResults.ToString();
        }

        public override TicketResult result
        {
            get { return innerresult; }
        }





        static private void DoWork()
        {
            try
            {
                // With a single task, the overall percent equals the task percent.
                innerresult.currentTask = 1;
                innerresult.numTasks = 1;
                innerresult.percentCompleteOverall = 0;
                innerresult.percentCompleteTask = 0;
                innerresult.processname = "cleaner";
                innerresult.results = "";

                int i = 0;
                int dCnt = 0;
                int dIdx = 0;

                int uCntMax = 0;
                int uIdx = 0;



                try
                {
                    List<Domain> domainArr = MailServer.mailman.DomainsArr;
                    dCnt = domainArr.Count;

                    foreach (Domain domain in domainArr)
                    {
                        try
                        {
                            dIdx++;
                            uCntMax = domain.UserCount;

                            // Percent is set before each domain is processed: with 4 domains it
                            // reads 0, 25, 50, then 75, and reaches 100 only after the loop.
                            innerresult.percentCompleteTask = i * 100 / domainArr.Count;
                            innerresult.percentCompleteOverall = ((innerresult.currentTask - 1) * 100) / innerresult.numTasks + innerresult.percentCompleteTask / innerresult.numTasks;
                            i++;

                            // Short sleeps between domains and mailboxes throttle the pass.
                            Thread.Sleep(25);


                            uIdx = 0;
                            foreach (User user in domain.UsersArr)
                            {
                                try
                                {
                                    uIdx++;
                                    // The HTML progress line shows the domain position, such as
                                    // (2/5), and the user position, such as (3/40).
                                    innerresult.currentComment = string.Format("({2}/{3}) {0} :<br>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;({4}/{5}) {1}", domain.name, user.UserName, dIdx, dCnt, uIdx, uCntMax);

                                    string userEmail = string.Format("{0}@{1}", user.UserName, domain.name);
                                    MailboxManager mbm = null;

                                    if (MailServer.mailman.GetMailboxManager(userEmail, out mbm))
                                    {
                                        foreach (MailboxInfo mbi in mbm.MailboxNames)
                                        {
                                            try
                                            {
                                                bool bFlag = false;

                                                // With "inboxonly", only a mailbox named inbox
                                                // (compared case-insensitively and trimmed) is
                                                // opened; otherwise every mailbox is opened.
                                                if (innerresult.options.IndexOf("inboxonly") >= 0)
                                                {
                                                    if (mbi.name.ToLowerInvariant().Trim() == "inbox")
                                                        bFlag = true;
                                                }
                                                else
                                                {
                                                    bFlag = true;
                                                }

                                                if (bFlag)
                                                {
                                                    innerresult.currentComment = string.Format("({3}/{4}) {0} :<br>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;({5}/{6}) {1} : {2}", domain.name, user.UserName, mbi.name, dIdx, dCnt, uIdx, uCntMax);

                                                    Mailbox mb = mbm.GetMailbox(mbi.name);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Each level has its own handler, so one failing
                                                // mailbox, user or domain adds one list item and the
                                                // loop moves on. ThreadAbortException is not logged
                                                // here because it is raised again at the end of each
                                                // catch and reaches the outer handler.
                                                if (!(ex is ThreadAbortException))
                                                    sbResults.AppendFormat("<li>Error loading mailbox: {1} - {0}</li>", mbi.name, userEmail);
                                            }
                                            Thread.Sleep(5);
                                        }

                                    }

                                }
                                catch (Exception ex)
                                {
                                    if (!(ex is ThreadAbortException))
                                        sbResults.AppendFormat("<li>Error loading user: {0}</li>", string.Format("{0}@{1}", user.UserName, domain.name));
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            if (!(ex is ThreadAbortException))
                                sbResults.AppendFormat("<li>Error loading domain: {0}</li>", domain.name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!(ex is ThreadAbortException))
                        sbResults.AppendFormat("<li>Error: {0}</li>", ex.ToString());
                }

                // Reaching 100 marks the run finished and allows Start to launch the next one.
                innerresult.percentCompleteOverall = 100;
            }
            catch (Exception ex)
            {
                if (ex is ThreadAbortException)
                {
                    sbResults.Append("<li>Cleaner aborted</li>");
                }
                else
                {
                    sbResults.AppendFormat("<li>Error: {0}</li>", ex.ToString());
                }
                innerresult.percentCompleteOverall = 100;
            }


        }

    }
}
// namespace EvbeDex.ZallaLio
