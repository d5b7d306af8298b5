using System;

namespace EvbeDex.Common.Attributes
{
    /// <summary>
    /// Leaves a web service out of the web service help.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class WebServiceNoDocumentAttribute : Attribute
    {
    }
}
