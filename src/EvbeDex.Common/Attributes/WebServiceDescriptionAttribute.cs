using System;

namespace EvbeDex.Common.Attributes
{
    /// <summary>
    /// Documents a field or property of a web service result for the web service help.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class WebServiceDescriptionAttribute : Attribute
    {
        public WebServiceDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
