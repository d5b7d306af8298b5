/*
 * Carries a report request between a report console and its handlers: the grouping, the user
 * address, the start and stop times, and the result table. Every constructor leaves all fields
 * non-null. Missing strings become empty, missing dates become the default DateTime, and a missing
 * table becomes an empty DataTable. The properties read and write the fields directly.
 */
using System;
using System.Data;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    public class ReportConsoleEventArgs : EventArgs
    {

        private string groupBy;
        private DateTime dtStart;
        private DateTime dtStop;
        private string userAddress;
        private DataTable rptData;

        public ReportConsoleEventArgs()
        {
            this.groupBy = String.Empty; ;
            this.userAddress = String.Empty;
            this.dtStart = new DateTime();
            this.dtStop = new DateTime();
            this.rptData = new DataTable();
        }

        public ReportConsoleEventArgs(string groupBy, string userAddress, DateTime dtStart, DateTime dtStop)
        {
            this.groupBy = groupBy;
            this.userAddress = userAddress;
            this.dtStart = dtStart;
            this.dtStop = dtStop;
            this.rptData = new DataTable();
        }

        /// <summary>
        /// The given table is stored by reference, so a handler filling DataTbl changes the table
        /// the caller passed in.
        /// </summary>
        public ReportConsoleEventArgs(string groupBy, string userAddress, DateTime dtStart, DateTime dtStop, DataTable rptData)
        {
            this.groupBy = groupBy;
            this.userAddress = userAddress;
            this.dtStart = dtStart;
            this.dtStop = dtStop;
            this.rptData = rptData;
        }

        public string GroupBy
        {
            get { return this.groupBy; }
            set { this.groupBy = value; }
        }

        public string UserAddress
        {
            get { return this.userAddress; }
            set { this.userAddress = value; }
        }

        public DateTime DTStart
        {
            get { return this.dtStart; }
            set { this.dtStart = value; }
        }

        public DateTime DTStop
        {
            get { return this.dtStop; }
            set { this.dtStop = value; }
        }

        public DataTable DataTbl
        {
            get { return rptData; }
            set { this.rptData = value; }
        }

    }
}
