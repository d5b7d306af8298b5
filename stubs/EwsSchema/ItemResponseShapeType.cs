// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ItemResponseShapeType
    {
        public bool AddBlankTargetToLinks { get; set; }
        public bool AddBlankTargetToLinksSpecified { get; set; }
        public BasePathToElementType[] AdditionalProperties { get; set; }
        public DefaultShapeNamesType BaseShape { get; set; }
        public bool BlockExternalImages { get; set; }
        public bool BlockExternalImagesSpecified { get; set; }
        public BodyTypeResponseType BodyType { get; set; }
        public bool BodyTypeSpecified { get; set; }
        public bool ConvertHtmlCodePageToUTF8 { get; set; }
        public bool ConvertHtmlCodePageToUTF8Specified { get; set; }
        public bool FilterHtmlContent { get; set; }
        public bool FilterHtmlContentSpecified { get; set; }
        public bool IncludeMimeContent { get; set; }
        public bool IncludeMimeContentSpecified { get; set; }
        public string InlineImageUrlTemplate { get; set; }
        public int MaximumBodySize { get; set; }
        public bool MaximumBodySizeSpecified { get; set; }
        public BodyTypeResponseType NormalizedBodyType { get; set; }
        public bool NormalizedBodyTypeSpecified { get; set; }
        public BodyTypeResponseType UniqueBodyType { get; set; }
        public bool UniqueBodyTypeSpecified { get; set; }
    }
}
