using ZallaLio.Config.ContentFilters;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// A filter action to carry out for a local recipient, marked once done.
    /// </summary>
    public class DeliveryAction
    {
        public ContentFilterAction2 action;
        public bool isCompleted = false;

        public DeliveryAction(ContentFilterAction2 action)
        {
            this.action = action;
        }
    }
}
