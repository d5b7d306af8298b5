using System;
using System.Collections.Generic;

namespace ZallaLio.Config.GettingStarted
{
    /// <summary>
    /// The administrator's "getting started" checklists. ResetGettingStarted asks for them to be
    /// shown again from the start.
    /// </summary>
    [Serializable]
    public class GettingStartedSettings
    {
        public List<GettingStartedStatus> GettingStartedStatuses = new List<GettingStartedStatus>();
        public bool ResetGettingStarted;
    }
}
