using System;

namespace EvbeDex.ReportEngine
{
    [Serializable]
    public class RptColor
    {
        public string DatColorHex = "";
    }
}
