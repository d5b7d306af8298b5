using System;

namespace EvbeDex.Common.Attributes
{
    /// <summary>
    /// Documents one input of a web method for the web service help, by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class WebMethodInputAttribute : Attribute
    {
        public WebMethodInputAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; private set; }

        public string Description { get; set; }
    }
}
