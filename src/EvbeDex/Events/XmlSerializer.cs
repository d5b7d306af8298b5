using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace EvbeDex.Events
{
    /// <summary>
    /// Writes hooks to an XML file and reads them back.
    /// </summary>
    public static class XmlSerializer
    {
        public static void SerializeHooksToDisk(List<EventHook> hooks, string path)
        {
            SerializeHooksToDisk(hooks, path, -1);
        }

        /// <summary>
        /// Writes the hooks; a defaultsLoaded of 0 or more is stored with them.
        /// </summary>
        public static void SerializeHooksToDisk(List<EventHook> hooks, string path, int defaultsLoaded)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("eventhooks");
                if (defaultsLoaded >= 0)
                    writer.WriteAttributeString("defaultsloaded", defaultsLoaded.ToString(CultureInfo.InvariantCulture));
                foreach (EventHook hook in hooks)
                {
                    writer.WriteStartElement("hook");
                    writer.WriteAttributeString("guid", hook.Guid ?? "");
                    writer.WriteAttributeString("name", hook.Name ?? "");
                    writer.WriteAttributeString("eventguid", hook.EventGuid.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("eventgroup", hook.EventGroup ?? "");
                    writer.WriteAttributeString("groupid", hook.GroupID ?? "");
                    writer.WriteAttributeString("owner", hook.Owner ?? "");
                    writer.WriteAttributeString("enabled", hook.Enabled.ToString());
                    foreach (EventCondition condition in hook.Conditions)
                    {
                        writer.WriteStartElement("condition");
                        writer.WriteAttributeString("type", condition.GetType().FullName.ToLowerInvariant());
                        writer.WriteAttributeString("name", condition.Name ?? "");
                        writer.WriteAttributeString("key", condition.Key ?? "");
                        writer.WriteAttributeString("value1", condition.Value1 ?? "");
                        writer.WriteAttributeString("value2", condition.Value2 ?? "");
                        writer.WriteAttributeString("operator", condition.Operator ?? "");
                        writer.WriteAttributeString("affectsreset", condition.AffectsReset.ToString());
                        writer.WriteEndElement();
                    }
                    foreach (EventAction action in hook.Actions)
                    {
                        writer.WriteStartElement("action");
                        writer.WriteAttributeString("id", action.Id ?? "");
                        writer.WriteAttributeString("name", action.Name ?? "");
                        writer.WriteAttributeString("constrained", action.Constrained.ToString());
                        writer.WriteAttributeString("constraintkey", action.ConstraintKey ?? "");
                        writer.WriteAttributeString("constraintfrequency", action.ConstraintFrequency.Ticks.ToString(CultureInfo.InvariantCulture));
                        foreach (ActionInput input in action.Inputs)
                        {
                            writer.WriteStartElement("input");
                            writer.WriteAttributeString("name", input.Name ?? "");
                            writer.WriteAttributeString("key", input.Key ?? "");
                            writer.WriteAttributeString("value", input.Value ?? "");
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Adds the hooks in the file to hooks, leaving out hooks on the events listed in
        /// skippedEvents (a domain's restricted events). A missing file adds nothing.
        /// </summary>
        public static void DeserializeHooksFromDisk(string path, List<int> skippedEvents, ref EventManagerHooks hooks)
        {
            if (!File.Exists(path))
                return;

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            if (root == null)
                return;

            int defaultsLoaded;
            if (int.TryParse(root.GetAttribute("defaultsloaded"), NumberStyles.Integer, CultureInfo.InvariantCulture, out defaultsLoaded))
                hooks.DefaultsLoaded = defaultsLoaded;

            foreach (XmlElement hookNode in root.SelectNodes("hook"))
            {
                EventHook hook = new EventHook();
                hook.Guid = hookNode.GetAttribute("guid");
                hook.Name = hookNode.GetAttribute("name");
                int.TryParse(hookNode.GetAttribute("eventguid"), NumberStyles.Integer, CultureInfo.InvariantCulture, out hook.EventGuid);
                hook.EventGroup = hookNode.GetAttribute("eventgroup");
                hook.GroupID = hookNode.GetAttribute("groupid");
                hook.Owner = hookNode.GetAttribute("owner");
                bool enabled;
                hook.Enabled = !bool.TryParse(hookNode.GetAttribute("enabled"), out enabled) || enabled;
                if (skippedEvents != null && skippedEvents.Contains(hook.EventGuid))
                    continue;

                List<EventCondition> conditions = new List<EventCondition>();
                foreach (XmlElement node in hookNode.SelectNodes("condition"))
                {
                    EventCondition condition = EventCondition.ConditionFactory(node.GetAttribute("type"), node.GetAttribute("name"), node.GetAttribute("key"),
                        node.GetAttribute("value1"), node.GetAttribute("value2"), node.GetAttribute("operator"));
                    if (condition == null)
                        continue;
                    bool affectsReset;
                    condition.AffectsReset = bool.TryParse(node.GetAttribute("affectsreset"), out affectsReset) && affectsReset;
                    conditions.Add(condition);
                }
                hook.SetConditions(conditions);

                List<EventAction> actions = new List<EventAction>();
                foreach (XmlElement node in hookNode.SelectNodes("action"))
                {
                    EventAction action = new EventAction(node.GetAttribute("id"), node.GetAttribute("name"));
                    bool constrained;
                    action.Constrained = bool.TryParse(node.GetAttribute("constrained"), out constrained) && constrained;
                    action.ConstraintKey = node.GetAttribute("constraintkey");
                    long ticks;
                    if (long.TryParse(node.GetAttribute("constraintfrequency"), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
                        action.ConstraintFrequency = new TimeSpan(ticks);
                    foreach (XmlElement inputNode in node.SelectNodes("input"))
                        action.Inputs.Add(new ActionInput(inputNode.GetAttribute("name"), inputNode.GetAttribute("key"), inputNode.GetAttribute("value")));
                    actions.Add(action);
                }
                hook.SetActions(actions);

                hooks.Hooks.Add(hook);
            }
        }
    }
}
