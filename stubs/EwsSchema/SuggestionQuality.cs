// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    // The values are the element text the translators parse with Enum.TryParse (and write back with ToString).
    public enum SuggestionQuality
    {
        Excellent,
        Good,
        Fair,
        Poor,
    }
}
