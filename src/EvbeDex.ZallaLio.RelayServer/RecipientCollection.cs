using System.Collections;

namespace EvbeDex.ZallaLio.RelayServer
{
    public class RecipientCollection : CollectionBase
    {
        public Recipient this[int index]
        {
            get { return (Recipient)List[index]; }
        }

        public int Add(Recipient recipient)
        {
            return List.Add(recipient);
        }

        public bool Contains(Recipient recipient)
        {
            return List.Contains(recipient);
        }

        public void Remove(Recipient recipient)
        {
            List.Remove(recipient);
        }

        public string[] ToStringArray()
        {
            string[] addresses = new string[Count];
            for (int i = 0; i < Count; i++)
                addresses[i] = this[i].RecipientAddress;
            return addresses;
        }
    }
}
