using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using System.IO;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    using EmailReportFrequency = EvbeDex.ZallaLio.MailStore.Stats.EmailReportFrequency;
    using global::ZallaLio.RemoteInterface.DataClasses;

    public class ScheduledReportManager
    {
        private bool isLoaded = false;
        private List<ScheduledEmailReport> scheduledReportList = new List<ScheduledEmailReport>();
        private Dictionary<string, ScheduledEmailReport> scheduledReportDict = new Dictionary<string, ScheduledEmailReport>();
        private object scheduledReportLockObj = new object();
        private TimeZoneHelper timeZoneHelper = new TimeZoneHelper();

        private Mailman _mailman;
        private Mailman mailman
        {
            get
            {
                if (_mailman == null)
                    _mailman = Mailman.Get();
                return _mailman;
            }
        }

        /// <summary>
        /// Stores the path to the ScheduledReports.xml file used for manipulating the list of scheduled reports.
        /// </summary>
        private string filePath = "";

        /// <summary>
        /// Initializes a new instance of the ScheduledReportManager class.
        /// </summary>
        /// <param name="filePath">The file path to the ScheduledReports.xml file.  This value is used when getting, setting, or updating the list of scheduled reports.</param>
        public ScheduledReportManager(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// Gets an array of scheduled email reports that are pending to be run.
        /// </summary>
        /// <returns>Returns an array of scheduled email reports that are pending delivery.</returns>
        public ScheduledEmailReport[] GetReportsPendingDelivery()
        {
            List<ScheduledEmailReport> pendingReports = new List<ScheduledEmailReport>();
            foreach (ScheduledEmailReport report in this.ScheduledReports)
            {
                if (this.IsReportPending(report))
                {
                    pendingReports.Add(report);
                }
            }

            return pendingReports.ToArray();
        }

        /// <summary>
        /// Gets a value indicating whether the report is pending to be delivered.  The report GENERATORS are already running at this point.
        /// </summary>
        /// <param name="scheduledReport">The scheduled report to check.</param>
        /// <returns>Returns a value indicating whether the scheduled report if pending to be generated and run now.</returns>
        private bool IsReportPending(ScheduledEmailReport scheduledReport)
        {
            //We need to directly adjust for the time zone incase the TimeZoneManager is disabled
            DateTime now = DateTime.Now;
            if(scheduledReport.userAddress.Length>0)
            {
                User tmpUsr = null;
                if(this.mailman.GetUser(scheduledReport.userAddress, out tmpUsr))
                    now = timeZoneHelper.GetLocalNow(tmpUsr.Settings.timeZoneIndex);
            }
            if (now > scheduledReport.nextReportPeriod && (now.Day != scheduledReport.nextReportPeriod.Day))
                return true;

            return false;
        }

        /// <summary>
        /// Adds an email report to the list of scheduled email reports.
        /// </summary>
        /// <param name="userAddress">The tenant user address.</param>
        /// <param name="idEmailReport">The identifier for the email report.</param>
        /// <param name="frequency">Indicates the frequency at which the report is generated.</param>
        public void AddEmailReport(string userAddress, string idEmailReport, EmailReportFrequency frequency)
        {
            lock (this.scheduledReportLockObj)
            {
                if (this.isLoaded == false)
                {
                    this.LoadScheduledReports();
                }

                string key = ScheduledEmailReport.GetHashKey(idEmailReport);
                if (this.scheduledReportDict.ContainsKey(key))
                {
                    throw new Exception(string.Format("Failed to add email report. The email report with id '{0}' already exists.", idEmailReport));
                }
                int timeZoneIdx = -1;
                if (userAddress.Length > 0)
                {
                    User tmpUsr = null;
                    if (!this.mailman.GetUser(userAddress, out tmpUsr))
                        throw new Exception(string.Format("Failed to add email report.  User '{0}' does not exist.", userAddress));
                    timeZoneIdx = tmpUsr.Settings.timeZoneIndex;
                }

                DateTime nextUpdate = this.CalculateNextReportPeriod(timeZoneIdx, frequency);
                ScheduledEmailReport newReport = new ScheduledEmailReport(userAddress, idEmailReport, frequency, nextUpdate);
                this.scheduledReportDict.Add(key, newReport);
                this.scheduledReportList.Add(newReport);
                this.SaveScheduledReports();
            }
        }

        /// <summary>
        /// Updates an email report in the list of scheduled email reports.
        /// </summary>
        /// <param name="idEmailReport">The identifier for the email report to update.</param>
        /// <param name="frequency">Indicates the frequency at which the report is generated.</param>
        public void UpdateEmailReport(string idEmailReport, EmailReportFrequency frequency)
        {
            lock (this.scheduledReportLockObj)
            {
                if (this.isLoaded == false)
                {
                    this.LoadScheduledReports();
                }

                string key = ScheduledEmailReport.GetHashKey(idEmailReport);
                ScheduledEmailReport report = null;
                if (!this.scheduledReportDict.TryGetValue(key, out report))
                {
                    throw new Exception(string.Format("Failed to update email report. The email report with id '{0}' does not exist.", idEmailReport));
                }
                if (report.frequency == frequency)
                    return;

                int timeZoneIdx = -1;
                if (report.userAddress.Length > 0)
                {
                    User tmpUsr = null;
                    if (!this.mailman.GetUser(report.userAddress, out tmpUsr))
                        throw new Exception(string.Format("Failed to update email report.  User '{0}' does not exist.", report.userAddress));
                    timeZoneIdx = tmpUsr.Settings.timeZoneIndex;
                }

                DateTime nextUpdate = this.CalculateNextReportPeriod(timeZoneIdx, frequency);

                report.frequency = frequency;
                report.nextReportPeriod = nextUpdate;


                this.SaveScheduledReports();
            }
        }
        ///<summary>
        ///Removes an email report from the list of scheduled email reports.
        ///</summary>
        ///<param name='idEmailReport'>The identifier for the email report to remove</param>
        ///
        public void RemoveEmailReport(string idEmailReport)
        {
            lock (this.scheduledReportLockObj)
            {
                if (this.isLoaded == false)
                {
                    this.LoadScheduledReports();
                }
                //remove it from the dictionary
                string key = ScheduledEmailReport.GetHashKey(idEmailReport);
                this.scheduledReportDict.Remove(key);
                //remove it from the list
                string hashKey = ScheduledEmailReport.GetHashKey(idEmailReport);
                for (int i = 0; i < this.scheduledReportList.Count; i++)
                {
                    if (this.scheduledReportList[i].GetHashKey() == hashKey)
                    {
                        this.scheduledReportList.RemoveAt(i);
                        break;
                    }             
                 }
                //save the reports
                this.SaveScheduledReports();
               }
            }
        /// <summary>
        /// Updates the date that the report will be generated and sent.
        /// </summary>
        /// <param name="idEmailReport">The identifier for the email report to update.</param>
        public void UpdateNextDeliveryPeriod(string idEmailReport)
        {
            lock (this.scheduledReportLockObj)
            {
                if (this.isLoaded == false)
                {
                    this.LoadScheduledReports();
                }
                string key = ScheduledEmailReport.GetHashKey(idEmailReport);
                ScheduledEmailReport report = null;
                if (this.scheduledReportDict.TryGetValue(key, out report))
                {
                    string tmpUser = report.userAddress;
                    int tmpZone = -1;
                    if (tmpUser.Length > 0)
                    {
                        User tmpUsr = null;
                        if (this.mailman.GetUser(tmpUser, out tmpUsr))
                            tmpZone = tmpUsr.Settings.timeZoneIndex;
                    }

                    report.nextReportPeriod = CalculateNextReportPeriod(tmpZone, report.frequency);

                    this.SaveScheduledReports();
                }
            }
        }

        /// <summary>
        /// Calculates the start date of the next report period.
        /// </summary>
        /// <param name="frequency">The frequency of the report.</param>
        /// <returns>Returns the start date of the next report to be generated.</returns>
        private DateTime CalculateNextReportPeriod(int timeZoneIndex, EmailReportFrequency frequency)
        {
            DateTime dtLocal = DateTime.Now;
            if (timeZoneIndex != -1)
                dtLocal = timeZoneHelper.GetLocalNow(timeZoneIndex);

            DateTime date = dtLocal;
            switch (frequency)
            {
                case EmailReportFrequency.Daily:
                    date = new DateTime(dtLocal.Year, dtLocal.Month, dtLocal.Day, 12, 0, 0);
                    break;

                case EmailReportFrequency.Weekly:
                    date = new DateTime(dtLocal.Year, dtLocal.Month, dtLocal.Day, 12, 0, 0);
                    while (date.DayOfWeek != System.DayOfWeek.Saturday)
                        date = date.AddDays(1);
                    break;

                case EmailReportFrequency.Monthly:
                    DateTime localTime = new DateTime(dtLocal.Year, dtLocal.Month, 1);
                    localTime = localTime.AddMonths(1);
                    localTime = localTime.AddHours(-12);
                    date = localTime;
                    break;
            }

            return date;
        }

        /// <summary>
        /// Loads the list of scheduled email reports from the ScheduledReports.xml file.
        /// </summary>
        private void LoadScheduledReports()
        {
            if (File.Exists(this.filePath) == false)
            {
                //no file to load from
                this.isLoaded = true;
                return;
            }

            lock (this.scheduledReportLockObj)
            {
                //Something loaded scheduled reports already, don't go through the rigmarole again
                if (this.isLoaded)
                    return;

                try
                {
                    using (XmlTextReader reader = new XmlTextReader(this.filePath))
                    {
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "scheduledreports")
                            {
                                break;
                            }
                            else if (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement == false && reader.Name.ToLowerInvariant() == "scheduledemailreport")
                            {
                                ScheduledEmailReport emb = ScheduledEmailReport.LoadFromXml(reader);
                                if (emb != null)
                                {
                                    this.scheduledReportList.Add(emb);
                                    this.scheduledReportDict[emb.GetHashKey()] = emb;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // A file that cannot be read whole is not taken as loaded, so no save
                    // overwrites it with the part that was read.
                    this.scheduledReportList.Clear();
                    this.scheduledReportDict.Clear();
                    throw;
                }
                this.isLoaded = true;
            }
        }

        /// <summary>
        /// Saves the list of scheduled email reports to the ScheduledReports.xml file.
        /// </summary>
        public void SaveScheduledReports()
        {
            lock (this.scheduledReportLockObj)
            {
                if (this.isLoaded == false)
                {
                    this.LoadScheduledReports();
                }

                using (XmlTextWriter writer = new XmlTextWriter(this.filePath, Encoding.UTF8))
                {
                    writer.Formatting = System.Xml.Formatting.Indented;

                    writer.WriteStartDocument();
                    writer.WriteStartElement("ScheduledReports");

                    if (this.scheduledReportList.Count > 0)
                    {
                        foreach (ScheduledEmailReport sReport in this.scheduledReportList)
                        {
                            sReport.SaveToXml(writer);
                        }
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Gets the list of scheduled email reports.
        /// </summary>
        public ScheduledEmailReport[] ScheduledReports
        {
            get
            {
                ScheduledEmailReport[] tmpScheduledReportList = new ScheduledEmailReport[0];
                lock (this.scheduledReportLockObj)
                {
                    if (this.isLoaded == false)
                    {
                        this.LoadScheduledReports();
                    }
                    tmpScheduledReportList = this.scheduledReportList.ToArray();
                }
                return tmpScheduledReportList;
            }
        }
    }
}
