using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.Events;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.Logging;
using Xunit;

namespace ZallaLio.Tests.Service
{
	public class ServiceLogAndEventTests
	{
		// The activation log's Forced lines are kept even by a log set to its quietest level.
		[Fact]
		public void ForcedLinesPassALogThatKeepsOnlyExceptions()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "activation.log");
			try
			{
				Log log = new Log(path, (int)LogLevels.Exception);
				log.Add("licence deactivated", LogLevels.Forced);
				log.Add("routine", LogLevels.Normal);
				log.Flush();

				string[] lines = File.ReadAllLines(path);
				Assert.Single(lines);
				Assert.EndsWith(" licence deactivated", lines[0]);
			}
			finally
			{
				if (Directory.Exists(Path.GetDirectoryName(path)))
					Directory.Delete(Path.GetDirectoryName(path), true);
			}
		}

		// The service fires its events by their long EventCode; a hook on that id runs.
		[Fact]
		public void ServiceStartEventRunsTheHookOnItsId()
		{
			List<string> ran = new List<string>();
			EventManager manager = new EventManager(null, (hooks, group, defaults) => { }, null);
			manager.RegisterAction(new EventAction("DebugPrint", "@Print"), (id, inputs, args, hook) =>
			{
				ran.Add(id + " " + ActionInput.GetValue(inputs, "text"));
				return true;
			});
			EventHook startHook = new EventHook { Guid = "h1", EventGuid = 10000, Owner = "", GroupID = "" };
			EventAction action = new EventAction("DebugPrint", "@Print");
			action.Inputs.Add(new ActionInput("@Text", "text", "#service# started"));
			startHook.SetActions(new List<EventAction> { action });
			manager.HookEvent(startHook);

			List<EventArgument> arguments = new List<EventArgument> { new EventArgumentString("service", "SMTP") };
			Assert.Equal(1, manager.FireEvent((long)EventCode.ServiceStart, arguments));
			Assert.Equal(0, manager.FireEvent((long)EventCode.ServiceStop, arguments));
			Assert.Equal(new[] { "10000 SMTP started" }, ran);
		}
	}
}
