/*
 * Keeps the raw list of GALUser entries and returns either all of them or only those whose
 * HideFromLdap is false.
 */
using System;
using System.Collections;
namespace ZallaLio.RemoteInterface.DataClasses
{
  [Serializable]
  public class GALCache
  {
    public ArrayList RawUserList = new ArrayList();

    /// <summary>
    /// Fetches the list of users
    /// </summary>
    /// <returns>User list</returns>
    public ArrayList GetUserList(bool ShowHidden)
    {
      // With ShowHidden true the stored list itself is returned, not a copy, so a caller's changes
      // alter the cache.
      if (ShowHidden)
      {
        return RawUserList;
      }
      ArrayList retList = new ArrayList();
      foreach(GALUser user in RawUserList)
      {
        if (!user.HideFromLdap)
        {
          retList.Add(user);
        }
      }
      return retList;
    }
  }
}
