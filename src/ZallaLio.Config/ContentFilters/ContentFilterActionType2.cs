/*
 * Lists the action codes a content filter can take, stored as fixed integers from None at 0 to
 * CopyToAddress at 7.
 */
namespace ZallaLio.Config.ContentFilters
{
    /// <summary>
    /// Possible actions to take.
    /// </summary>
    public enum ContentFilterActionType2
    {
        None = 0,

        Delete = 1,
       
        Forward = 2,
        
        Bounce = 3,
        
        MoveToFolder = 4,
    
        AddHeader = 5,
   
        PrefixSubject = 6,
    
        CopyToAddress = 7
    }
}
