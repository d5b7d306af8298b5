/*
 * Wraps a single Hashtable for lookups; it starts empty, and nothing here limits its keys or
 * values.
 */
using System;
using System.Collections;
namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Summary description for CalendarLookup.
    /// </summary>
    [Serializable]
    public class CalendarLookup
    {
        public Hashtable Lookup = new Hashtable();

        public CalendarLookup()
        {

        }
    }
}
