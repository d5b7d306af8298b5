/*
 * Answers a client's request for how many items each listed collection would sync. FromXml parses
 * every Collection element into Collections. Execute wraps each in a SyncCollection, asks the
 * object returned by SyncBase.SyncFactory for an estimate, and moves the entry into Response with
 * a status. ToXml writes one Response element per entry. Execute empties Collections, so a second
 * call adds nothing further.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RenbeRix.HelperClasses;

namespace EvbeDex.ActiveSync
{
    public class GetItemEstimate : CommandBase
    {
        #region members

        /// <summary>
        /// Parsed requests, consumed by Execute.
        /// </summary>
        public List<ItemEstimateCollection> Collections = new List<ItemEstimateCollection>();
        /// <summary>
        /// Results in request order; these are the same objects as in Collections, with Status and
        /// Estimate filled in.
        /// </summary>
        public List<ItemEstimateCollection> Response = new List<ItemEstimateCollection>();

        #endregion members

        #region methods

        /// <summary>
        /// Execute our command
        /// </summary>
        /// <summary>
        /// This command never waits, so a push has nothing to answer.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
        }


        public override void Execute()
        {
            foreach (var collection in Collections)
            {
                // Set up our sync collection
                var syncCollection = new SyncCollection();
                // Only CollectionId and SyncKey are copied over; Class and FilterType from the
                // request are not passed to the sync object.
                syncCollection.CollectionId = collection.CollectionId;
                syncCollection.SyncKey = collection.SyncKey;

                // Get our sync object
                var sync = SyncBase.SyncFactory(syncCollection, Handler);

                // if Null return error
                if (sync == null)
                {
                    // A collection the factory cannot resolve still gets a response entry, with
                    // Estimate left at its default.
                    collection.Status = ItemEstimateStatus.CollectionIdInvalid;
                    Response.Add(collection);
                    continue;
                }

                // Get our estimations
                collection.Estimate = sync.GetItemEstimate();

                // see if we are in sync
                if (syncCollection.Status == SyncStatus.InvalidSyncKey)
                {
                    // not in sync
                    collection.Status = ItemEstimateStatus.InvalidSyncKey;
                    // Status is read from syncCollection after GetItemEstimate has run, so
                    // whatever the factory or the estimate call set there decides between
                    // InvalidSyncKey and Success. The estimate is kept in either case.
                    Response.Add(collection);
                }
                else
                {
                    // build our response
                    collection.Status = ItemEstimateStatus.Success;
                    Response.Add(collection);
                }
            }

            // empty our collections
            Collections.Clear();
        }

        /// <summary>
        /// Build the Xml response
        /// </summary>
        /// <param name="writer">xml writer</param>
        public override void ToXml(XmlTextWriter writer)
        {
            // Writes one Response element for each entry, in request order.
            writer.WriteStartElement("GetItemEstimate", "ItemEstimate");

            foreach (var collection in this.Response)
            {
                writer.WriteStartElement("Response", "ItemEstimate");
                writer.WriteElementString("Status", "ItemEstimate", ((int)collection.Status).ToString());

                writer.WriteStartElement("Collection", "ItemEstimate");
                // Class is echoed back only if the request contained one.
                if (collection.SpecifiedClass)
                    writer.WriteElementString("Class", "ItemEstimate", collection.Class);
                writer.WriteElementString("CollectionId", "ItemEstimate", collection.CollectionId);
                // Estimate is written for failed entries too, where it holds its default.
                writer.WriteElementString("Estimate", "ItemEstimate", collection.Estimate.ToString());
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Parse our collection objects from the xml
        /// </summary>
        /// <param name="reader">xml reader to parse from</param>
        /// <param name="elementName">root node of the command</param>
        /// <returns>an instance of GetItemEstimate</returns>
        public static GetItemEstimate FromXml(XmlTextReader reader, string elementName)
        {
            // Each Collection start tag hands the reader to LoadCollection, which consumes
            // everything up to that collection's end tag, so the child elements never reach this
            // loop. All other elements are ignored.
            var result = new GetItemEstimate();

            string currentTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant(elementName))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    currentTag = reader.Name;

                    switch (currentTag.ToLowerInvariant())
                    {
                        case "collection":
                            result.Collections.Add(LoadCollection(reader));
                            break;
                        default:
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Load our collection data
        /// </summary>
        /// <param name="reader">xml reader to parse from</param>
        /// <returns></returns>
        private static ItemEstimateCollection LoadCollection(XmlTextReader reader)
        {
            string currentTag = string.Empty;
            ItemEstimateCollection collection = new ItemEstimateCollection();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // Stops at the first end tag named "collection", which leaves the reader
                    // positioned for the outer loop.
                    if (reader.Name.EqualsInvariant("collection"))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    currentTag = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // A value that fails to parse, such as a non-numeric FilterType, is skipped
                    // and that field keeps its default, while the remaining fields still load.
                    try
                    {
                        switch (currentTag.ToLowerInvariant())
                        {
                            case "class":
                                collection.Class = reader.Value;
                                // SpecifiedClass records that Class was present, so ToXml writes
                                // it back.
                                collection.SpecifiedClass = true;
                                break;
                            case "collectionid":
                                collection.CollectionId = reader.Value;
                                break;
                            case "synckey":
                                collection.SyncKey = reader.Value;
                                break;
                            case "filtertype":
                                collection.FilterType = (FilterType)int.Parse(reader.Value);
                                break;
                        }
                    }
                    catch { }
                }
            }

            return collection;
        }
        #endregion methods
    }
}
