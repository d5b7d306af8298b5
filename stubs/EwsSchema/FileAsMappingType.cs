// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public enum FileAsMappingType
    {
        LastCommaFirst,
        None,
        FirstSpaceLast,
        Company,
        LastCommaFirstCompany,
        CompanyLastFirst,
        LastFirst,
        LastFirstCompany,
        CompanyLastCommaFirst,
        LastFirstSuffix,
        LastSpaceFirstCompany,
        CompanyLastSpaceFirst,
        LastSpaceFirst,
        DisplayName,
        FirstName,
        LastFirstMiddleSuffix,
        LastName,
        Empty
    }
}
