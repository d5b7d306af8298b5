using System;

namespace ZallaLio.Common.CustomAttributes
{
    /// <summary>
    /// The columns a report console query method fills, in order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MappedColumnsAttribute : Attribute
    {
        public string[] Columns { get; private set; }

        public MappedColumnsAttribute(params string[] columns)
        {
            Columns = columns;
        }
    }
}
