using System;
using System.Collections.Generic;
using System.Data;
using EvbeDex.ReportEngine.Definition;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// A report made from a definition: its own copy of the definition, the variables it was
    /// asked with and the data the query returned.
    /// </summary>
    public class Report
    {
        public string Title = "";
        public string Theme = "";
        public ReportDefinition UsedDefinition;
        public Dictionary<string, object> Vars;
        public DataTable DT;
    }
}
