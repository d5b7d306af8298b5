using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using EvbeDex.ZallaLio.Common;
using SmarterZip = EvbeDex.ZallaLio.IO.Zip;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.ZallaLioIO;
using EvbeDex.ZallaLio.MailStore.Spam1;
using SmarterSpam = EvbeDex.ZallaLio.IO.SmarterSpam;


namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// This class will facilitate the Spam Checking work done by the Relay Server
	/// </summary>
	public class SpamCheckSession
	{
		private static Mailman mailman=Mailman.Get();
		private SpamCheckResultsDelegate dw;
		/// <summary>
		/// qualifies for //event// events
		/// </summary>
		public event SpamCheckResultsDelegate resultsEvent
		{
			// Synchronized so concurrent subscribe and unsubscribe calls cannot lose a handler
			// while the delegate is recombined.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				dw+=value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				dw-=value;
			}
		}
		private SpoolMessage spoolMessage;
		private SpamCheckResult[] results=new SpamCheckResult[0];
		private SpamCheckResult[] previouslyProcessedResults=new SpamCheckResult[0];
		private Log log;
		/// <summary>
		/// The Log file
		/// </summary>
		public Log Log
		{
			get{return log;}
			set{log=value;}
		}
		/// <summary>
		/// This will allow checks to be skipped by specify them not in the list or
		/// to be queued in a specific order
		/// </summary>
		public ArrayList checkList=new ArrayList();
		/// <summary>
		/// The Results of the checking
		/// </summary>
		public SpamCheckResult[] Results
		{
			get
			{
				return results;
			}
		}
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="spoolMessage"></param>
		public SpamCheckSession(SpoolMessage spoolMessage)
		{
			this.spoolMessage=spoolMessage;
			// The spam checks the spam checks were run on last go around
			List<SpoolHeaderKeyValuePair> newList=new System.Collections.Generic.List<SpoolHeaderKeyValuePair>();
			// Keeps only stored results whose check is still enabled (name compared ignoring
			// case), plus any "External Spam Weight" entry, so disabled checks drop out of the
			// header file.
			foreach(SpoolHeaderKeyValuePair pair in spoolMessage.HeaderFile.SpamCheckResults)
			{
				foreach(global::ZallaLio.Config.Spam.SpamCheck spamCheck in mailman.settings.SpamChecks)
				{
					if(spamCheck.enabled&&String.Compare(spamCheck.name,pair.name,true,CultureInfo.InvariantCulture)==0)
					{
						newList.Add(pair);
						break;
					}
					//keep weights regardless
					else if(pair.name.StartsWith("External Spam Weight"))
					{
						newList.Add(pair);
						break;
					}
				}
			}
			spoolMessage.HeaderFile.SpamCheckResults=newList.ToArray();
			// This will be the checks done this time around
			foreach(global::ZallaLio.Config.Spam.SpamCheck spamCheck in mailman.settings.SpamChecks)
			{
				if(spamCheck.enabled)
				{
					// Contains stops a check listed twice in settings from running twice.
					if(!checkList.Contains(spamCheck.name))
						checkList.Add(spamCheck.name);
				}
			}
			// This allows us not to do the knowledgbase lookup each time.
			previouslyProcessedResults=new SpamCheckResult[spoolMessage.HeaderFile.SpamCheckResults.Length];
			// Stored names are uppercased and two underscore-prefixed names are mapped so they
			// compare equal to the uppercased names in checkList.
			for(int i=0;i<spoolMessage.HeaderFile.SpamCheckResults.Length;i++)
			{
				SpoolHeaderKeyValuePair headerPair=spoolMessage.HeaderFile.SpamCheckResults[i];
				string upper=headerPair.name.Trim().ToUpperInvariant();
				switch(upper)
				{
					case "_REVERSEDNSLOOKUP":
						previouslyProcessedResults[i]=new SpamCheckResult("REVERSE DNS LOOKUP",headerPair.val);
						break;
					case "_BAYESIANFILTERING":
						previouslyProcessedResults[i]=new SpamCheckResult("BAYESIAN FILTERING",headerPair.val);
						break;
					default:
						previouslyProcessedResults[i]=new SpamCheckResult(upper,headerPair.val);
						break;
				}
			}
		}
		/// <summary>
		/// The Check Routine.
		/// </summary>
		public void Check()
		{
			// A copy, so the lookup below works on a stable snapshot of the settings.
			global::ZallaLio.Config.Spam.SpamCheck[] globalChecks=(global::ZallaLio.Config.Spam.SpamCheck[])mailman.settings.SpamChecks.Clone();
			bool passedCheck=false;
			try
			{
				ArrayList final=new ArrayList();
				foreach(string spamCheckName in checkList)
				{
					try
					{
						// These are the checks that have already been run
						string spamCheckNameUppered=spamCheckName.Trim().ToUpperInvariant();
						bool haveBeenPreviouslyDone=false;
						for(int i=0;i<previouslyProcessedResults.Length;i++)
						{
							SpamCheckResult spamCheckRes=previouslyProcessedResults[i];
							// Exact comparison: the stored name was trimmed and uppercased in the
							// constructor, as spamCheckNameUppered is here.
							if(spamCheckRes.name==spamCheckNameUppered)
							{
								haveBeenPreviouslyDone=true;
								break;
							}
						}
						// If it was already done, we really dont need to do it again.
						if(haveBeenPreviouslyDone)
							continue;
						passedCheck=false;
						for(int i=0;i<globalChecks.Length;i++)
						{
							// Drops any checkList entry that no longer exists in the configured
							// checks, e.g. one added by a caller.
							if(globalChecks[i].name.ToUpperInvariant()==spamCheckNameUppered)
							{
								passedCheck=true;
								break;
							}
						}
						if(!passedCheck)
							continue;
						final.Add(spamCheckName);
					}
					catch
					{}
				}
				// call the spamChecks routines
				string[] checksToRun=(String[])final.ToArray(typeof(string));
				SpamCheckArgs args=new SpamCheckArgs();
				args.logFile=this.Log;
				args.messageID=this.spoolMessage.ID;
				args.sender=this.spoolMessage.HeaderFile.ReturnPath;
				args.sendersIp=spoolMessage.Message.Header.GetSendersIP(mailman.settings.SkipIPs);
				args.messagePath=this.spoolMessage.MessageFilePath;
                args.fileSize = this.spoolMessage.Size;
				if(spoolMessage.HeaderFile.CommtouchResult!=null)
					args.commtouchResult=this.spoolMessage.HeaderFile.CommtouchResult;
                if (spoolMessage.LocalRecipients != null && spoolMessage.LocalRecipients.Count > 0)
                {
                    args.localRecipients = new string[spoolMessage.LocalRecipients.Count];
                    for (var i = 0; i < args.localRecipients.Length; ++i)
                        args.localRecipients[i] = this.spoolMessage.LocalRecipients[i].RecipientAddress;
                }
                if (spoolMessage.RemoteRecipients != null && spoolMessage.RemoteRecipients.Count > 0)
                {
                    args.remoteRecipients = new string[spoolMessage.RemoteRecipients.Count];
                    for (var i = 0; i < args.remoteRecipients.Length; ++i)
                        args.remoteRecipients[i] = this.spoolMessage.RemoteRecipients[i].RecipientAddress;
                }
				// If an exception occurs before this line, results keeps its previous value,
				// initially an empty array.
				results=SpamChecks.RunChecks(checksToRun,args);
			}
			catch(Exception e)
			{
				if(log!=null)
				log.Add(string.Format("{0}\r\n{1}",e.Message,e.StackTrace),global::ZallaLio.Config.Logging.LogLevels.Exception);
			}
			finally
			{
				//invoke the delegate to submit what we are about to do
				if(dw!=null)
					dw(spoolMessage,results);
			}
		}
	}
}
