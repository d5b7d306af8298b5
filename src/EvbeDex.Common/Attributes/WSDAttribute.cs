using System;

namespace EvbeDex.Common.Attributes
{
    /// <summary>
    /// Documents a web method parameter, or a field of a web service type, for the web service
    /// help: a description and, where it takes a list, the accepted entries ("KEY - meaning").
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property)]
    public class WSDAttribute : Attribute
    {
        public WSDAttribute(string description, params string[] values)
        {
            Description = description;
            Values = values;
        }

        public string Description { get; private set; }

        public string[] Values { get; private set; }
    }
}
