// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class AttachmentResponseShapeType
    {
        public BasePathToElementType[] AdditionalProperties { get; set; }
        public BodyTypeResponseType BodyType { get; set; }
        public bool BodyTypeSpecified { get; set; }
        public bool FilterHtmlContent { get; set; }
        public bool FilterHtmlContentSpecified { get; set; }
        public bool IncludeMimeContent { get; set; }
        public bool IncludeMimeContentSpecified { get; set; }
    }
}
