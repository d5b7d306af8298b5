/*
 * Distinguishes a white list from a black list of IP access entries.
 */
namespace ZallaLio.RemoteInterface.DataClasses
{
    public enum IPAccessDataType
    {
        WhiteList,
        BlackList
    }
}
