using System;
using System.Collections.Generic;

namespace EvbeDex.Standards.Contacts
{
    [Serializable]
    public class AddressCollection : List<Address>
    {
    }
}
