namespace EvbeDex.Events
{
    /// <summary>
    /// Makes a condition from its class name as the web pages give it (without the namespace).
    /// </summary>
    public static class ConditionFactory
    {
        public static EventCondition Create(string typeName, string name, string key, string value1, string value2, string op)
        {
            if (typeName != null && typeName.IndexOf('.') < 0)
                typeName = typeof(EventCondition).Namespace + "." + typeName;
            return EventCondition.ConditionFactory(typeName, name, key, value1, value2, op);
        }
    }
}
