// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class EffectiveRightsType
    {
        public bool CreateAssociated { get; set; }
        public bool CreateContents { get; set; }
        public bool CreateHierarchy { get; set; }
        public bool Delete { get; set; }
        public bool Modify { get; set; }
        public bool Read { get; set; }
        public bool ViewPrivateItems { get; set; }
        public bool ViewPrivateItemsSpecified { get; set; }
    }
}
