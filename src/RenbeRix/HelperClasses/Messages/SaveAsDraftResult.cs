/*
 * Holds the outcome of saving a message as a draft and its message ID.
 */
namespace RenbeRix.HelperClasses.Messages
{
    public class SaveAsDraftResult
    {
        public bool Success { get; set; }
        public string MessageID { get; set; }
    }
}
