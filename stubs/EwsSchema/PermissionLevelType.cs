// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public enum PermissionLevelType
    {
        Custom,
        None,
        Owner,
        PublishingEditor,
        Editor,
        PublishingAuthor,
        Author,
        NoneditingAuthor,
        Reviewer,
        Contributor
    }
}
