/*
 * Runs an external command for a spool message on a background thread stored on that message.
 * StartRunThread starts Run only if the message has no processing thread yet. Run splits the
 * command line into an existing executable path and arguments, then puts the message file path in
 * place of %filepath. It starts the process and waits, killing it after the static timeout when
 * one is set. Errors go to errorEvent, and Run ends with the log and completion events, even after
 * early returns. Split results are cached per command line in a static table.
 */
using System;
using System.Diagnostics;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using System.Threading;
using System.Collections;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Cached result of splitting one command line: the executable path and the remaining argument
	/// text.
	/// </summary>
	public class ProcessParts
	{
        public string processPart;
		public string  argPart;

		public ProcessParts(string processPart, string argPart)
		{
			this.processPart = processPart;
			this.argPart = argPart;
		}

	}

	/// <summary>
	/// Used to launch an executable after processing of a message is complete.
	/// </summary>
	public class SpoolExecutable
	{
		public event SpoolExeCompletionDelegate completionEvent;
		public event SpoolExeErrorDelegate errorEvent;
		public event SpoolExeLogDelegate logEvent;

		SpoolMessage spoolMessage;
		string commandLine = "";

		public static Hashtable processPartsHT = new Hashtable();

		/// <summary>
		/// The amount of time in ms to allow a spool executables to run (per message) before they're forced to end.  
		/// Set to 0 for no timeout.
		/// </summary>
		public static int spoolExecutableTimeOut = 0;
		public static bool visible = false;
		/// <summary>
		/// Creates an instance of the SpoolEecutable class
		/// </summary>
		public SpoolExecutable(SpoolMessage spoolMessage, string commandLine)
		{
			this.spoolMessage = spoolMessage;
			this.commandLine = commandLine;
		}


		public void StartRunThread()
		{
			try
			{
				if (spoolMessage.ProcessingThread != null)
					return;

				spoolMessage.ProcessingThread = new System.Threading.Thread(Run);
				spoolMessage.ProcessingThread.IsBackground = true;
				spoolMessage.ProcessingThread.Start();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Starts the execution process for the executable.
		/// </summary>
		public void Run()
		{
			try
			{

				string processPart = string.Empty;
				string argPart = string.Empty;
				if(SeperateParts(commandLine, out processPart,out  argPart)==false)
				{
					if (logEvent != null)
						logEvent(spoolMessage, string.Format("Unable to parse Command Line Path: {0}", commandLine));
					return;
				}

				// Special case if a person has %filepath in the CommandLineArgs, replace it with the message's file path
				int indexOfFilePath = argPart.ToLowerInvariant().IndexOf("%filepath");
				// The first match, found case-insensitively, fixes the exact token text, and
				// Replace swaps every occurrence of that text. Example: "-f %FilePath" becomes "-f
				// " followed by the message path.
				if (indexOfFilePath != -1)
					argPart = argPart.Replace(argPart.Substring(indexOfFilePath, 9), spoolMessage.MessageFilePath);



				ProcessStartInfo psi = new ProcessStartInfo(processPart, argPart);
				if (visible == false)
					psi.WindowStyle = ProcessWindowStyle.Hidden;
				if (logEvent != null)
					logEvent(spoolMessage, string.Format("Launching '{0}' command line exe.", processPart));

				Process p = Process.Start(psi);
				if (spoolExecutableTimeOut == 0)
				{
					p.WaitForExit();
				}
				else
				{
					if (!p.WaitForExit(spoolExecutableTimeOut))
					{
						if (logEvent != null)
							logEvent(spoolMessage, "Command line exe timed out.  Killing the process.");

						p.Kill();
					}
				}

			}
			catch (Exception e)
			{
				if (this.errorEvent != null)
					this.errorEvent(this.spoolMessage, e);
			}
			finally
			{
				if (logEvent != null)
					logEvent(spoolMessage, "Command line exe finished.");
				if (this.completionEvent != null)
					this.completionEvent(this.spoolMessage);
			}
		}

		private bool SeperateParts(string commandLine, out string processPart, out string argPart)
		{
			processPart = string.Empty;
			argPart = string.Empty;

			object o = processPartsHT[commandLine];
			if (o == null)
			{
				// Grows the path one space-separated token at a time until it names an existing
				// file, so unquoted paths with spaces work; later tokens become arguments.
				// Example: "C:\My Tools\run.exe -q" tests "C:\My", then "C:\My Tools\run.exe",
				// leaving "-q".
				string[] parts = commandLine.Trim().Split(' ');
				bool done = false;
				bool doesExist = false;
				foreach (string i in parts)
				{
					if (done == false)
					{
						processPart = (processPart + " " + i).Trim();
						if (File.Exists(processPart))
						{
							doesExist = true;
							done = true;
						}
					}
					else
					{
						argPart = (argPart + " " + i).Trim();
					}
				}

				// Only successful splits are cached, so a command whose file is missing is checked
				// again on every run.
				if (doesExist)
				{
					processPartsHT[commandLine] = new ProcessParts(processPart, argPart);
				}
				return doesExist;
			}
			else
			{
				if (o is ProcessParts)
				{
					ProcessParts pp = o as ProcessParts;
					argPart = pp.argPart;
					processPart = pp.processPart;
					return true;
				}
				else
				{ return false; }
			}			
		}
	}
}
