// Stands in for the SmartAssembly obfuscator's attribute of the same name: it marks a member or
// type whose name the obfuscator must keep. It has no effect at run time.
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DoNotObfuscateAttribute : Attribute
    {
    }
}
