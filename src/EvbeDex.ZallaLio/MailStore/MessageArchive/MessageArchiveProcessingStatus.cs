/*
 * Names the archive processing stages, with None as the idle state.
 */
namespace EvbeDex.ZallaLio.MailStore.MessageArchive
{
    public enum MessageArchiveProcessingStatus
    {
        None = 0,
        Indexing = 1,
        SortingIndexFiles = 2,
        MovingToIndexedFolder = 3
    }
}
