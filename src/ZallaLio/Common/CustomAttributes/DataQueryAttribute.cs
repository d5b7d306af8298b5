using System;

namespace ZallaLio.Common.CustomAttributes
{
    /// <summary>
    /// Marks a report console query method: its name, the label of its grouping (e.g. "Hour",
    /// "Last Update"), a description, how many result columns it fills and whether its rows are
    /// left out of the table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class DataQueryAttribute : Attribute
    {
        public string Name { get; private set; }
        public string Category { get; private set; }
        public string Description { get; set; }
        public int ResultColumnCount { get; set; }
        public bool IgnoreRows { get; set; }

        public DataQueryAttribute(string name, string category)
        {
            Name = name;
            Category = category;
            Description = "";
        }
    }
}
