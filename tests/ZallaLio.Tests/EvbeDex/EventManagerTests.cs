using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.Events;
using Xunit;

namespace ZallaLio.Tests.EvbeDex
{
	public class EventManagerTests
	{
		private readonly List<string> sent = new List<string>();
		private readonly List<EventHook> saved = new List<EventHook>();

		private EventManager NewManager()
		{
			EventManager manager = new EventManager(null, (hooks, group, defaults) => { saved.Clear(); saved.AddRange(hooks); }, null);
			manager.RegisterAction(new EventAction("EmailAction", "@SendEmail"), (id, inputs, args, hook) =>
			{
				sent.Add(ActionInput.GetValue(inputs, "emailsubject"));
				return true;
			});
			return manager;
		}

		private static EventHook MailboxHook(string owner, bool constrained)
		{
			EventHook hook = new EventHook { Guid = "h1", EventGuid = 30002, Owner = owner, GroupID = "" };
			EventAction action = new EventAction("EmailAction", "@SendEmail") { Constrained = constrained, ConstraintKey = "emailaddress", ConstraintFrequency = TimeSpan.FromHours(24) };
			action.Inputs.Add(new ActionInput("@EventInput_Subject", "emailsubject", "#emailaddress# is at #mailboxusagepercent#%"));
			hook.SetActions(new List<EventAction> { action });
			hook.SetConditions(new List<EventCondition> { EventCondition.ConditionFactory("evbedex.events.eventconditionint", "", "mailboxusagepercent", "75", "0", "GreaterThan") });
			return hook;
		}

		private static List<EventArgument> Usage(string user, int percent)
		{
			return new List<EventArgument> { new EventArgumentString("emailaddress", user), new EventArgumentInt("mailboxusagepercent", percent) };
		}

		[Fact]
		public void MatchingHookRunsItsActionWithArgumentsFilledIn()
		{
			EventManager manager = NewManager();
			manager.HookEvent(MailboxHook("", false));

			manager.FireEvent(30002, Usage("ann@example.test", 50));
			manager.FireEvent(30002, Usage("ann@example.test", 80));
			manager.FireEvent(30001, Usage("ann@example.test", 90));

			Assert.Equal(new[] { "ann@example.test is at 80%" }, sent);
			Assert.Single(saved);
		}

		[Fact]
		public void ConstrainedActionRunsOncePerKeyAndUserHooksSeeOnlyTheirUser()
		{
			EventManager manager = NewManager();
			manager.HookEvent(MailboxHook("", true));

			manager.FireEvent(30002, Usage("ann@example.test", 80));
			manager.FireEvent(30002, Usage("ann@example.test", 90));
			manager.FireEvent(30002, Usage("bob@example.test", 90));
			Assert.Equal(2, sent.Count);

			EventManager userManager = NewManager();
			userManager.HookEvent(MailboxHook("bob@example.test", false));
			userManager.FireEvent(30002, Usage("ann@example.test", 90));
			Assert.Equal(2, sent.Count);
		}

		[Fact]
		public void HooksSurviveTheFileExceptRestrictedEvents()
		{
			string path = Path.GetTempFileName();
			try
			{
				EventHook other = MailboxHook("", false);
				other.Guid = "h2";
				other.EventGuid = 10005;
				XmlSerializer.SerializeHooksToDisk(new List<EventHook> { MailboxHook("", false), other }, path, 3);

				EventManagerHooks hooks = new EventManagerHooks(null);
				XmlSerializer.DeserializeHooksFromDisk(path, new List<int> { 10005 }, ref hooks);

				Assert.Equal(3, hooks.DefaultsLoaded);
				EventHook hook = Assert.Single(hooks.Hooks);
				Assert.Equal("75", hook.ConditionsByKey["mailboxusagepercent"].Value1);
				Assert.IsType<EventConditionInt>(hook.Conditions[0]);
				Assert.Equal("#emailaddress# is at #mailboxusagepercent#%", hook.Actions[0].Inputs[0].Value);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
