/*
 * Orders SpoolMessageData items by a key string fixed when the sorter is built: a field name,
 * optionally followed by asc or desc. Compare lowercases the key and switches on it, and a bare
 * field name sorts ascending. Text fields use string.Compare, number fields subtract, and dates
 * use DateTime.CompareTo.
 */
using System;
using System.Collections.Generic;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     Allows for sorting of SpoolMessageData
    /// </summary>
    public class SpoolMessageDataSorter : IComparer<SpoolMessageData>
    {
        /// <summary>
        /// The key is kept as given and lowercased on every Compare, so "From DESC" and "from desc"
        /// pick the same case; a null key throws when Compare runs.
        /// </summary>
        private string sortType;

        /// <summary>
        ///     Instantiates a new sorter
        /// </summary>
        /// <param name="type"> Sort order in the form of "&lt;fieldToSortBy&gt; &lt;asc OR desc&gt;" - i.e. "From asc" </param>
        public SpoolMessageDataSorter(string type)
        {
            sortType = type;
        }

        /// <summary>
        ///     Compares two items
        /// </summary>
        /// <param name="x"> First SpoolMessageData </param>
        /// <param name="y"> Second SpoolMessageData </param>
        /// <returns> -1 if the first is less than the second, 0 if equal, 1 if greater than </returns>
        public int Compare(SpoolMessageData x, SpoolMessageData y)
        {
            // Only the exact forms listed match, so extra spaces or a swapped order such as "asc
            // from" fall to the default case.
            switch (sortType.ToLowerInvariant())
            {
                case "from asc":
                case "from":
                    {
                        return string.Compare(x.from, y.from);
                    }

                case "from desc":
                    {
                        return -string.Compare(x.from, y.from);
                    }

                case "filename asc":
                case "filename":
                    {
                        return string.Compare(x.fileName, y.fileName);
                    }

                case "filename desc":
                    {
                        return -string.Compare(x.fileName, y.fileName);
                    }

                case "spoolname asc":
                case "spoolname":
                    {
                        return string.Compare(x.spoolName, y.spoolName);
                    }

                case "spoolname desc":
                    {
                        return -string.Compare(x.spoolName, y.spoolName);
                    }

                case "size asc":
                case "size":
                    {
                        // Subtraction gives the sign of the difference: sizes of 2048 and 512 give
                        // 1536, so the 2048-byte message sorts after the other.
                        return x.size - y.size;
                    }

                case "size desc":
                    {
                        return y.size - x.size;
                    }

                case "totalrecipients asc":
                case "totalrecipients":
                    {
                        // TotalRecipients is completed plus pending, so a message with 3 completed
                        // and 2 pending (5) sorts after one with 4 completed and 0 pending (4).
                        return x.TotalRecipients - y.TotalRecipients;
                    }

                case "totalrecipients desc":
                    {
                        return y.TotalRecipients - x.TotalRecipients;
                    }

                case "deliveryattempts asc":
                case "deliveryattempts":
                    {
                        return x.deliveryAttempts - y.deliveryAttempts;
                    }

                case "deliveryattempts desc":
                    {
                        return y.deliveryAttempts - x.deliveryAttempts;
                    }

                case "status asc":
                case "status":
                    {
                        // The sort compares the enum's underlying numbers, so the order follows
                        // SpoolMessageStatus values, not the alphabetical order of StatusStr.
                        return (int)x.status - (int)y.status;
                    }

                case "status desc":
                    {
                        return (int)y.status - (int)x.status;
                    }

                case "nextdeliveryattempt asc":
                case "nextdeliveryattempt":
                    {
                        return x.nextDeliveryAttempt.CompareTo(y.nextDeliveryAttempt);
                    }

                case "nextdeliveryattempt desc":
                    {
                        return y.nextDeliveryAttempt.CompareTo(x.nextDeliveryAttempt);
                    }

                case "creationdate asc":
                case "creationdate":
                    {
                        return x.creationDate.CompareTo(y.creationDate);
                    }

                case "creationdate desc":
                    {
                        return y.creationDate.CompareTo(x.creationDate);
                    }
                default:
                    // Returning 0 for every pair means an unrecognised key leaves the list in
                    // whatever order the sort produces, which for List.Sort need not be the input
                    // order.
                    return 0;
            }
        }
    }
}
