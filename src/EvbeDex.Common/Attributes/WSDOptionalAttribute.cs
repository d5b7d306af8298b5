using System;

namespace EvbeDex.Common.Attributes
{
    /// <summary>
    /// Documents a web method parameter that may be left empty.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class WSDOptionalAttribute : WSDAttribute
    {
        public WSDOptionalAttribute(string description, params string[] values)
            : base(description, values)
        {
        }
    }
}
