/*
 * Pairs a long value with a message priority in two public fields.
 */
namespace EvbeDex.ZallaLio.RelayServer
{
    public class DeliverySessionStatArgs
    {
            public long value;
            /// <summary>
            /// The initializer's 5 is always overwritten by the only constructor.
            /// </summary>
            public int messagePriority = 5;

            public DeliverySessionStatArgs(long value, int messagePriority)
            {
                this.value = value;
                this.messagePriority = messagePriority;
            }
    }  
}
