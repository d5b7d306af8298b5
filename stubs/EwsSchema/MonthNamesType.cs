// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    // (MonthNamesType)(month - 1) in the callers: January is 0. The names are the element text Enum.TryParse reads.
    public enum MonthNamesType
    {
        January,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December,
    }
}
