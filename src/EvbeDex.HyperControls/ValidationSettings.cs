using System.Collections.Generic;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The client validation settings of one control, serialized to JSON for the page's $vc(...)
    /// call: the label text, the validated input's client ID, the validation modules and their
    /// parameters.
    /// </summary>
    public class ValidationSettings
    {
        public string lt;
        public string vcID;
        public List<string> VMs = new List<string>();
        public Dictionary<string, object> VPs = new Dictionary<string, object>();
    }
}
