using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// Columns shown by a table or plotted by a chart. The lists are parallel: entry i of each
    /// describes column i.
    /// </summary>
    [Serializable]
    public class DataItemList
    {
        public List<string> Column = new List<string>();
        public List<string> Title = new List<string>();
        public List<string> Align = new List<string>();
        public List<string> FormatString = new List<string>();
        public List<string> ColType = new List<string>();

        public void Add(string column, string title, string align, string formatString, string colType)
        {
            Column.Add(column);
            Title.Add(title);
            Align.Add(align);
            FormatString.Add(formatString);
            ColType.Add(colType);
        }

        public DataItemList Clone()
        {
            return new DataItemList
            {
                Column = new List<string>(Column),
                Title = new List<string>(Title),
                Align = new List<string>(Align),
                FormatString = new List<string>(FormatString),
                ColType = new List<string>(ColType)
            };
        }
    }
}
