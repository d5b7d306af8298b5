// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ArrayOfResponseMessagesType
    {
        public ResponseMessageType[] Items { get; set; }
        public ItemsChoiceType4[] ItemsElementName { get; set; }
    }
}
