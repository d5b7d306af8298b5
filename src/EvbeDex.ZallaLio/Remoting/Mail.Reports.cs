using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using ZallaLio.RemoteInterface.DataClasses;
using CustomReport = ZallaLio.RemoteInterface.DataClasses.CustomReport;
using CustomReportItem = ZallaLio.RemoteInterface.DataClasses.CustomReportItem;
using FavoriteReport = ZallaLio.RemoteInterface.DataClasses.FavoriteReport;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for a user's own favorite and custom reports. They are kept like the
    /// system administrator's (ReportManager's reports.xml), in a reports.xml of the user's directory.
    /// </summary>
    public partial class Mail
    {
        #region Favorite Reports

        public FavoriteReport[] GetFavoriteReports(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            List<FavoriteReport> list = new List<FavoriteReport>();
            foreach (MailStore.Stats.FavoriteReport report in ReportsLoad(email).favorites.FavoriteReports)
                list.Add(ReportsCopy(report, new FavoriteReport()));
            return list.ToArray();
        }

        public FavoriteReport GetFavoriteReport(string sessionStr, string email, string idReport)
        {
            CheckSession(sessionStr);
            MailStore.Stats.FavoriteReport report = ReportsLoad(email).favorites.GetReport(idReport);
            if (report == null)
                throw new Exception(string.Format("The favorite report with id \"{0}\" does not exist", idReport));
            return ReportsCopy(report, new FavoriteReport());
        }

        public void AddFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport)
        {
            CheckSession(sessionStr);
            ReportsFile file = ReportsLoad(email);
            file.favorites.AddReport(ReportsCopy(favoriteReport, new MailStore.Stats.FavoriteReport()));
            file.Save();
        }

        public void UpdateFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport)
        {
            CheckSession(sessionStr);
            ReportsFile file = ReportsLoad(email);
            file.favorites.UpdateFavoriteReport(ReportsCopy(favoriteReport, new MailStore.Stats.FavoriteReport()));
            file.Save();
        }

        public void RemoveFavoriteReport(string sessionStr, string email, string idReport)
        {
            CheckSession(sessionStr);
            ReportsFile file = ReportsLoad(email);
            file.favorites.RemoveReport(idReport);
            file.Save();
        }

        #endregion

        #region CustomReports

        public CustomReport[] GetCustomReports(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            List<CustomReport> list = new List<CustomReport>();
            foreach (MailStore.Stats.CustomReport report in ReportsLoad(email).customs.CustomReports)
                list.Add(ReportsConvert(report));
            return list.ToArray();
        }

        public CustomReport GetCustomReport(string sessionStr, string email, string idReport)
        {
            CheckSession(sessionStr);
            MailStore.Stats.CustomReport report = ReportsLoad(email).customs.GetReport(idReport);
            if (report == null)
                throw new Exception(string.Format("The custom report with id \"{0}\" does not exist", idReport));
            return ReportsConvert(report);
        }

        public void AddCustomReport(string sessionStr, string email, CustomReport customReport)
        {
            CheckSession(sessionStr);
            ReportsFile file = ReportsLoad(email);
            MailStore.Stats.CustomReport report = ReportsConvert(customReport);
            file.customs.AddReport(report);
            // The new id goes back to the caller's object (a local call sees it).
            customReport.id = report.id;
            file.Save();
        }

        public void UpdateCustomReport(string sessionStr, string email, CustomReport customReport)
        {
            CheckSession(sessionStr);
            ReportsFile file = ReportsLoad(email);
            file.customs.UpdateCustomReport(ReportsConvert(customReport));
            file.Save();
        }

        public void RemoveCustomReport(string sessionStr, string email, string idReport)
        {
            CheckSession(sessionStr);
            ReportsFile file = ReportsLoad(email);
            file.customs.RemoveReport(idReport);
            file.Save();
        }

        #endregion

        /// <summary>
        /// The report collections of one user's reports.xml.
        /// </summary>
        private class ReportsFile
        {
            public string path;
            public FavoriteReportCollection favorites;
            public CustomReportCollection customs;
            public EmailReportCollection emails;

            public void Save()
            {
                lock (ReportsLock)
                    ReportManager.SaveReports(path, favorites, customs, emails);
            }
        }

        private static readonly object ReportsLock = new object();

        private static ReportsFile ReportsLoad(string email)
        {
            ReportsFile file = new ReportsFile();
            file.path = Path.Combine(GetUser(email).MailboxPath, "reports.xml");
            lock (ReportsLock)
                ReportManager.LoadReports(file.path, out file.favorites, out file.customs, out file.emails);
            return file;
        }

        private static CustomReport ReportsConvert(MailStore.Stats.CustomReport report)
        {
            CustomReport r = new CustomReport();
            r.id = report.id;
            r.name = report.name;
            r.defaultDateRange = report.defaultDateRange;
            List<CustomReportItem> items = new List<CustomReportItem>();
            foreach (MailStore.Stats.CustomReportItem item in report.CustomReportItems)
                items.Add(ReportsCopy(item, new CustomReportItem()));
            r.reportItems = items.ToArray();
            return r;
        }

        private static MailStore.Stats.CustomReport ReportsConvert(CustomReport report)
        {
            MailStore.Stats.CustomReport r = new MailStore.Stats.CustomReport();
            r.id = report.id;
            r.name = report.name;
            r.defaultDateRange = report.defaultDateRange;
            foreach (CustomReportItem item in report.reportItems)
                r.AddReport(ReportsCopy(item, new MailStore.Stats.CustomReportItem()));
            return r;
        }

        /// <summary>
        /// Copies the public fields of one report class into the same-named fields of its copy on
        /// the other side (the remoting and mail store classes carry the same fields).
        /// </summary>
        private static T ReportsCopy<T>(object from, T to)
        {
            foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo target = typeof(T).GetField(field.Name, BindingFlags.Public | BindingFlags.Instance);
                if (target != null && target.FieldType == field.FieldType)
                    target.SetValue(to, field.GetValue(from));
            }
            return to;
        }
    }
}
