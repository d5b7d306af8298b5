/*
 * Matches ActiveSync ping requests held open by clients against results fetched from a remote
 * service on a timer. RegisterPing stores an AsyncRequest under its Guid in the shared Requests
 * dictionary and registers the ping remotely. On each timer tick, pending responses are fetched
 * and each matching request is removed and answered. Long-term responses instead stamp a
 * folder-change time in UserCache. The tick then drops requests whose client has disconnected.
 * Requests is guarded by lockObj, and isUpdating stops a tick from running while another is in
 * progress.
 */
using System;
using System.Collections.Generic;

using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace EvbeDex.ActiveSync
{
  public class PingThread
  {
    /// <summary>
    /// Keyed by request Guid. Every access in this class takes lockObj.
    /// </summary>
    public static Dictionary<string, AsyncRequest> Requests = new Dictionary<string, AsyncRequest>();  //guid's are keys
    public static object lockObj = new object();
    public static bool isUpdating = false;

    public static void PingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      try
      {
        // Busy? Leave now!
        if (isUpdating) return;
      }
      catch
      {
        return;
      }

      try
      {
        // Set for the length of the tick and cleared in finally, so an exception cannot leave it
        // set.
        isUpdating = true;

        List<PingResponse> responses = RemoteWrapper.GetActiveSyncPingResponses(UserData.Empty);

        ProcessResponses(responses);

        // Runs after responses are processed, so requests answered this tick are already gone.
        RemoveDeadSessions();
      }
      catch { }
      finally
      {
        isUpdating = false;
      }
    }

    private static void RemoveDeadSessions()
    {
      lock (lockObj)
      {
        // Iterates over a copy because entries are removed inside the loop, and changing the
        // dictionary during its own enumeration would throw.
        foreach (AsyncRequest request in new List<AsyncRequest>(Requests.Values))
        {
          try
          {
            if (!request.Response.Context.Response.IsClientConnected)
            {
              Requests.Remove(request.Guid);
              // Completes the request with no ping result.
              request.GiveAsyncResponse(null);
            }
          }
          catch { }
        }
      }

      try
      {
        // Force the session cleanup - there may be no sync requests, so truly inactive sessions will
        // wait forever in memory!
        ActiveSyncHandler.Cleanup(false);
      }
      catch { }
    }

    private static void ProcessResponses(List<PingResponse> responses)
    {
      string cacheString;
      foreach (PingResponse response in responses)
      {
        if (response is LongtermPingResponse)
        {
          // For a folder path "Inbox", the key is "folder--" followed by the lowercased address,
          // then "--inbox". The value is the current local time, cached for four minutes.
          cacheString = string.Format("folder--{0}--{1}", 
                        response.EmailAddress.ToLowerInvariant(),
                        response.Folder.Path.ToLowerInvariant());
          UserCache.CacheItem(cacheString, DateTime.Now.ToBinary(),
                              new TimeSpan(0, 4, 0));
        }
        else
        {
          try
          {
            lock (lockObj)
            {
              if (Requests.ContainsKey(response.PingGuid))
              {
                AsyncRequest request = Requests[response.PingGuid];
                // Removed before it is answered, so a repeated response with the same guid finds
                // no entry.
                Requests.Remove(response.PingGuid);
                request.GiveAsyncResponse(response);
              }

              // If I don't find it, most likely the transaction timed out so it was removed.  Or this is a retry ?!?
            }
          }
          catch { }
        }
      }
    }

    public static void RegisterLongtermPing(string guid, UserData user, string email)
    {
      ActiveSyncFolder[] folders = new ActiveSyncFolder[1]
      {
        new ActiveSyncFolder()
        {
          // A single wildcard path covers every folder.
          Type = FolderType.UserCreatedMail,
          Path = "*"
        }
      };

      LongtermPingRequest longtermPing = new LongtermPingRequest()
      {
        EmailAddress = email,
        ExpirationSeconds = 60 * 10, //long enough to give us good coverage
        RequestGuid = guid,
        Folders = folders
      };
      RemoteWrapper.RegisterActiveSyncPingRequest(user, longtermPing);
    }

    public static void DeRegisterLongtermPing(string guid, UserData user, string requestGuid)
    {
      RemoteWrapper.DeRegisterActiveSyncPingRequest(user, requestGuid);
    }

    public static void RegisterPing(UserData user, AsyncRequest request)
    {
      lock (lockObj)
      {
        // Stored before the remote registration, because ProcessResponses ignores any response
        // whose guid is not yet in Requests. The indexer replaces any earlier request with the
        // same guid.
        Requests[request.Guid] = request;
      }

      PingRequest pr = new PingRequest()
      {
        EmailAddress = user.EmailAddress,
        ExpirationSeconds = request.ExpirationSeconds,
        RequestGuid = request.Guid,
        Folders = request.Folders.ToArray()
      };

      RemoteWrapper.RegisterActiveSyncPingRequest(user, pr);
    }

    public static void UnregisterPing(AsyncRequestState state)
    {
      lock (lockObj)
      {
        // Only the first request with the given state is removed. The break leaves the loop before
        // the enumerator advances over the changed dictionary.
        foreach (AsyncRequest request in Requests.Values)
        {
          if (request.State == state)
          {
            Requests.Remove(request.Guid);
            break; // foreach
          }
        }
      }
    }
  }
}
