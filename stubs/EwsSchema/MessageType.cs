// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class MessageType : ItemType
    {
        public EmailAddressType[] BccRecipients { get; set; }
        public EmailAddressType[] CcRecipients { get; set; }
        public byte[] ConversationIndex { get; set; }
        public string ConversationTopic { get; set; }
        public SingleRecipientType From { get; set; }
        public string InternetMessageId { get; set; }
        public bool IsDeliveryReceiptRequested { get; set; }
        public bool IsDeliveryReceiptRequestedSpecified { get; set; }
        public bool IsRead { get; set; }
        public bool IsReadSpecified { get; set; }
        public bool IsReadReceiptRequested { get; set; }
        public bool IsReadReceiptRequestedSpecified { get; set; }
        public bool IsResponseRequested { get; set; }
        public bool IsResponseRequestedSpecified { get; set; }
        public SingleRecipientType ReceivedBy { get; set; }
        public SingleRecipientType ReceivedRepresenting { get; set; }
        public string References { get; set; }
        public EmailAddressType[] ReplyTo { get; set; }
        public ResponseObjectType[] ResponseObjects { get; set; }
        public SingleRecipientType Sender { get; set; }
        public EmailAddressType[] ToRecipients { get; set; }
    }
}
