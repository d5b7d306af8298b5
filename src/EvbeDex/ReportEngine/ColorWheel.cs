using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// The colours charts give their series, in order.
    /// </summary>
    [Serializable]
    public class ColorWheel
    {
        public List<RptColor> RptColors = new List<RptColor>();
    }
}
