using System;
using EvbeDex.ActiveSync.Types;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A device's provisioning state: the policy key it was given (0 or -1: none), the key it
    /// called with on its last request, its provisioning stage, and whether an administrator
    /// asked to wipe it.
    /// </summary>
    [Serializable]
    public class ProvisionInfo
    {
        public int PolicyKey;
        public int CalledKey;
        public ProvisionStage ProvisionStep;
        public bool RemoteWipeRequested;
    }
}
