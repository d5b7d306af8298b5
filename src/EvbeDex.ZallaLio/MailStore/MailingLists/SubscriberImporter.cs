/*
 * Declares an importer type holding only an empty parameterless constructor.
 */
namespace EvbeDex.ZallaLio.MailStore.MailingLists
{
    public class SubscriberImporter
    {
        public SubscriberImporter()
        {
            
        }
    }
}
