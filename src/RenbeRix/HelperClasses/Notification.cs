/*
 * Keeps a per-session table of notifications keyed by ID, so callers can add or replace, remove,
 * clear and read them sorted by severity. Every public method gets the table through GetHT and
 * locks its SyncRoot before touching it. With no current HTTP context, GetHT returns a new empty
 * table on each call, so adds are dropped and reads come back empty.
 */
using System;
using System.Web;
using System.Collections;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Represents a notification request received from the service
	/// </summary>
	public class Notification : IComparable
	{
		public enum WarningLevel { None = 0, Information = 1, Warning = 2, Error = 3 };

		public string ID;
		public string Title;
		public string Body;
		public string HelpLink;
		public WarningLevel Level;

		private Notification()
		{}

		public int CompareTo(object obj)
		{
			int ret = 0;
			try
			{
				Notification md = (Notification)obj;
				// Negating the comparison puts higher levels first, e.g. Error (3) before
				// Information (1); if obj is null or not a Notification, the catch leaves 0 and
				// the two count as equal.
				ret = -1 * this.Level.CompareTo(md.Level);
			}
			catch{}
			return ret;
		}

        private static Hashtable GetHT()
        {
            HttpContext hc = HttpContext.Current;
            object o = null;

            if (hc != null)
            {
                // The table lives in session state under a fixed key and is created on first use,
                // so later calls in the same session share it.
                o = hc.Session["NotificationList_29487"];
                if (o == null)
                {
                    o = new Hashtable();
                    hc.Session["NotificationList_29487"] = o;
                }
            } 

            if (o == null)
            {
                return new Hashtable();
            }
            return (Hashtable)o;
        }

        public static Notification[] GetAll()
        {
            ArrayList al = new ArrayList();

            Hashtable notificationList = GetHT();
            lock (notificationList.SyncRoot)
            {
                IEnumerator ie = notificationList.Values.GetEnumerator();
                while (ie.MoveNext())
                {
                    al.Add(ie.Current);
                }
            }

            // The sort runs outside the lock on the copied list and uses CompareTo, so the most
            // severe notifications come first.
            al.Sort();

            return (Notification[])al.ToArray(typeof(Notification));
        }


		public static void Add(string notificationID, string title, string body, string helpLink, WarningLevel level)
		{
            Hashtable notificationList = GetHT();
            lock (notificationList.SyncRoot)
            {
                // An entry that already has this ID is updated in place, so the same ID never
                // appears twice.
                object o = notificationList[notificationID];
                Notification n;
                if (o == null)
                {
                    n = new Notification();
                }
                else
                {
                    n = (Notification)o;
                }
                n.ID = notificationID;
                n.Title = title;
                n.Body = body;
                n.HelpLink = helpLink;
                n.Level = level;
                notificationList[notificationID] = n;
            }
		}


		/// <summary>
		/// Clears all Notifications
		/// </summary>
		public static void Clear()
		{
            Hashtable notificationList = GetHT();
            lock (notificationList.SyncRoot)
            {
                notificationList.Clear();
            }
		}


        /// <summary>
        /// Clears a Notification with the specified ID
        /// </summary>
        public static void Remove(string notificationID)
        {
            Hashtable notificationList = GetHT();
            lock (notificationList.SyncRoot)
            {
                // Removing an ID that is not present leaves the table unchanged.
                notificationList.Remove(notificationID);
            }
        }




	}
}
