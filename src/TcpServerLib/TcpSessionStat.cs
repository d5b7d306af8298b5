using System;

using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace TcpServerLib
{
  /// <summary>
  /// Class to handle the keeping track of statistics and reporting
  ///  them to the appropriate places (Current user and domain as well
  ///  as a TcpSessionStatReportDelegate
  /// </summary>
  public class TcpSessionStat
	{
		#region Member variables

		public TcpSessionStatReportDelegate	statReportEvent;      // Event to report stats to
		
		private long				lastEventReportedTotal = 0L;	      // Last total bytes reported
		private long				lastDomainAndUserReportedTotal=0L;  // Last total bytes reported
		private long				total = 0L;			                    // Total bytes accumulated
		
		private bool				reportToUser = false;		            // Whether report should be to user/domain
		private bool				completed = false;		              // Whether the final report has been done  
		
		private Mailman				mailman;			                      // To write stats to databases etc
		
		private DomainStatType			domainStatType = DomainStatType.SmtpOut_Bandwidth;	// Type of stat to report to Domain
		private UserStatType			userStatType = UserStatType.SmtpOut_Bandwidth;	// Type of stat to report to User
		
		/// <summary>
		/// The first periodic report is due 30 seconds after construction. After that, UpdateStat
		/// schedules one every 15 seconds.
		/// </summary>
		private DateTime			nextStatsReportTime = DateTime.Now.AddSeconds(30);	// Next time to do a report
		
		private string				userAddress = "";			        // Useraddress to report to
		private string				domainName = "";			        // Domain name to report to

    private object valueUpdateLockObj = new object();       // Object for locking regarding value updates

    #endregion
		#region Constructors
    
    public TcpSessionStat (DomainStatType domainStatType, UserStatType userStatType)
		{
			this.domainStatType	= domainStatType;
			this.userStatType	  = userStatType;
			
			mailman		= Mailman.Get();
		}

    #endregion
		#region Set report user and domain
    
    /// <summary>
		/// Called to set user and domain to report to
		/// </summary>
		/// <param name="userAddress">Email Address</param>
		/// <param name="domainName">Domain Name</param>
		public void SetUserAndDomainToReportTo (string userAddress, string domainName)
		{
			this.userAddress	= userAddress.Trim();
			this.domainName		= domainName.Trim();

			// User/domain reporting is turned on when at least one name is non-empty, and nothing
			// here turns it off. Both arguments must be non-null because Trim is called on them.
			if (this.userAddress.Length > 0 || this.domainName.Length > 0)
				reportToUser	= true;
		}
    
    #endregion
		#region Update stat
		
		/// <summary>
		/// Updates the stat by given number of bytes.
		/// Report stats when over certain amounts sent
		/// </summary>
		/// <param name="valueToAdd">Number of bytes to add to the stat.</param>
		public void UpdateStat (int valueToAdd)
		{
			bool	reportNow				= false;
			long	curTotal				= 0L;


      // The lock guards total, completed and the report time. The report itself runs after the
      // lock is released, using the total copied inside it.
      lock (valueUpdateLockObj)
			{
				if (completed)
					return;
				
				total	+= valueToAdd;
				
				if (DateTime.Now > nextStatsReportTime)
				{
					reportNow	= true;
					curTotal	= total;
					
					nextStatsReportTime = DateTime.Now.AddSeconds(15);
				}
			}
			
			if (reportNow)
				ReportStat(curTotal);
		}
		#endregion
    #region Do final report

    /// <summary>
    /// Does a final report of stats.  After this is done, future calls to UpdateStat 
    /// will have no effect
    /// </summary>
    public void DoFinalReport()
    {
      // Setting completed under the same lock makes every later UpdateStat return before adding
      // bytes.
      lock (valueUpdateLockObj)
      {
        completed = true;
        ReportStat (total);
      }
    }

    #endregion
		#region Report stat
		
		/// <summary>
		/// Reports the stat
		/// </summary>
		void ReportStat (long statTotal)
		{
			#region Report via event
			// Failures are swallowed so an event handler error does not stop the user/domain
			// report.
			try
			{
				if (statReportEvent != null)
				{
					// Only the growth since the last event report is sent. A zero delta sends
					// nothing but still moves the mark. Example: a report at 5000 and then at 8000
					// sends 3000.
					long	tmpValueSincePrev	= statTotal - lastEventReportedTotal;
					
					if (tmpValueSincePrev > 0L)
						statReportEvent(tmpValueSincePrev);
					
					lastEventReportedTotal = statTotal;
				}
			}
			catch {}
			#endregion
			#region Report to user and domain stats
			try
			{
				if (reportToUser)
				{
					// The delta is narrowed to int. A gap above int.MaxValue bytes wraps on this
					// cast, and a negative result is not reported.
					int	tmpValueSincePrev = (int) (statTotal - lastDomainAndUserReportedTotal);
					
					if (tmpValueSincePrev > 0)
					{
						mailman.AddDomainStat(domainName, domainStatType, tmpValueSincePrev);
						mailman.AddUserStat(userAddress, userStatType, tmpValueSincePrev);
					}
					
					lastDomainAndUserReportedTotal = statTotal;
				}
			}
			catch {}
			#endregion
		}
		#endregion
	}
}
