// Stands in for the cloud storage services of the connected services (Dropbox, Google Drive, OneDrive): starts the
// replacement (Service.cs) until the process is stopped.
using System;
using System.Threading;

namespace CloudStorage
{
	public static class Program
	{
		// CloudStorage.exe <folder> [http://127.0.0.1:17080/]
		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: CloudStorage.exe <folder> [http://127.0.0.1:17080/]");
				Environment.Exit(2);
			}
			string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:17080/";
			new Service(args[0], prefix).Start();
			Console.WriteLine("Cloud storage on " + prefix + " serving " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
