/*
 * Declares an empty class for shared items, holding no members.
 */
namespace ZallaLio.RemoteInterface.Sharing
{
    public class SharedItem
    {
    }
}
