/*
 * Parses pieces of an incoming EWS request from XML into the EWS request types: item and alternate
 * ids, grouping, paging and calendar views, availability options, time zones and out-of-office
 * settings. Every method moves the one shared xmlReader forward. Attribute parsers walk the
 * current element's attributes with MoveToAttribute and do not read past the element. Element
 * parsers call Read until an end tag named by a fixed string or by rootElementName, and remember
 * the last non-empty start tag so each following text node can be stored in the field of that
 * name. A parent parser hands the reader to a child parser when it meets the child's start tag,
 * and carries on once the child has read through the child's end tag. If the input ends before the
 * expected end tag, the loops stop and the object built so far is returned with true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using EWS;

namespace RenbeRix.EWS
{
    public partial class EwsXmlTranslator
    {
        /// <summary>
        /// Fills an AttachmentIdType from the attributes of the element the reader is on. It
        /// returns true once an id attribute is found, and false when the element has no id
        /// attribute at all.
        /// </summary>
        protected bool TryParse(out AttachmentIdType attachmentId)
        {
            attachmentId = new AttachmentIdType();

            // MoveToAttribute leaves the reader on an attribute rather than on the element. A
            // later Read from an attribute position continues with the element's content, so a
            // caller can go straight on reading children.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                // Names are lowercased before matching, so "Id", "ID" and "id" all hit the same
                // case. This uses the raw qualified Name, not GetNodeName, so an attribute written
                // with a prefix would not match any case.
                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "id":
                        attachmentId.Id = xmlReader.Value;
                        return true;
                    case "rootitemchangekey":
                        attachmentId.RootItemChangeKey = xmlReader.Value;
                        break;
                    case "rootitemid":
                        attachmentId.RootItemId = xmlReader.Value;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the alternate ids found between the current position and the end tag named
        /// rootElementName. Callers pass that name, so the same loop serves whatever wrapper
        /// element holds the list.
        /// </summary>
        protected bool TryParse(out AlternateIdBaseType[] altIds, string rootElementName)
        {
            // Gives the out parameter an empty array before anything is read, so a caller that
            // ignores a false result never sees null.
            altIds = new AlternateIdBaseType[0];

            List<AlternateIdBaseType> altIdList = new List<AlternateIdBaseType>();

            // Child elements are dispatched on their lowercased local name. Unrecognized children
            // are passed over, and the loop keeps reading until the wrapper's end tag.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "alternateid":
                            AlternateIdType altId;
                            // A child whose parser returns false stops the whole list with false.
                            // The ids gathered so far are then not returned, because altIds still
                            // holds the empty array.
                            if (!TryParse(out altId))
                            {
                                return false;
                            }
                            altIdList.Add(altId);
                            break;
                        case "alternatepublicfolderid":
                            AlternatePublicFolderIdType altFolderId;
                            if (!TryParse(out altFolderId))
                            {
                                return false;
                            }
                            altIdList.Add(altFolderId);
                            break;
                        case "alternatepublicfolderitemid":
                            AlternatePublicFolderItemIdType altFolderItemId;
                            if (!TryParse(out altFolderItemId))
                            {
                                return false;
                            }
                            altIdList.Add(altFolderItemId);
                            break;
                    }
                }
            }
            // Ids appear in document order. For example, AlternateId, AlternatePublicFolderId,
            // AlternateId gives a three-element array in that order, and a wrapper with no
            // recognized children gives an empty array.
            altIds = altIdList.ToArray();

            return true;
        }

        /// <summary>
        /// Builds an AlternateIdType purely from attributes. It returns true whatever the attribute
        /// values are, because a value that does not convert is dropped rather than reported.
        /// </summary>
        protected bool TryParse(out AlternateIdType altId)
        {
            altId = new AlternateIdType();
            
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "format":
                        IdFormatType format;
                        // Enum.TryParse without the ignoreCase argument is case-sensitive and also
                        // accepts numeric strings. A format in the wrong casing leaves Format at
                        // the enum's default value, and the parse still succeeds.
                        if (Enum.TryParse(xmlReader.Value, out format))
                        {
                            altId.Format = format;
                        }
                        break;
                    case "id":
                        altId.Id = xmlReader.Value;
                        break;
                    case "isarchive":
                        bool isArchive;
                        // Boolean.TryParse accepts "true" or "false" in any casing, but not "1" or
                        // "0". For "1", IsArchive stays false and IsArchiveSpecified stays false,
                        // so the value is treated as absent.
                        if (Boolean.TryParse(xmlReader.Value, out isArchive))
                        {
                            altId.IsArchive = isArchive;
                            altId.IsArchiveSpecified = true;
                        }
                        break;
                    case "mailbox":
                        altId.Mailbox = xmlReader.Value;
                        break;
                }

            }
            return true;
        }

        /// <summary>
        /// Same attribute walk as the alternate id parser, limited to the Format and FolderId
        /// attributes.
        /// </summary>
        protected bool TryParse(out AlternatePublicFolderIdType altFolderId)
        {
            altFolderId = new AlternatePublicFolderIdType();
            
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "format":
                        IdFormatType format;
                        if (Enum.TryParse(xmlReader.Value, out format))
                        {
                            altFolderId.Format = format;
                        }
                        break;
                    case "folderid":
                        altFolderId.FolderId = xmlReader.Value;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Same attribute walk, reading Format, FolderId and ItemId. It never fails, so an element
        /// lacking these attributes yields an object with those fields unset.
        /// </summary>
        protected bool TryParse(out AlternatePublicFolderItemIdType altFolderItemId)
        {
            altFolderItemId = new AlternatePublicFolderItemIdType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "format":
                        IdFormatType format;
                        if (Enum.TryParse(xmlReader.Value, out format))
                        {
                            altFolderItemId.Format = format;
                        }
                        break;
                    case "folderid":
                        altFolderItemId.FolderId = xmlReader.Value;
                        break;
                    case "itemid":
                        altFolderItemId.ItemId = xmlReader.Value;
                        break;
                }
            }
            return true;
        }

        protected bool TryParse(out FieldOrderType[] fieldOrder)
        {
            fieldOrder = new FieldOrderType[0];
            return true;
        }

        protected bool TryParse(out RestrictionType restriction)
        {
            restriction = new RestrictionType();

            string currentNodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "restriction"))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                    }
                }
            }

            return true;
        }

        protected bool TryParse(out AndType and)
        {
            and = new AndType();
            and.Items = new SearchExpressionType[0];
            return true;
        }

        protected bool TryParse(out ContainsExpressionType contains)
        {
            contains = new ContainsExpressionType();
            return true;
        }

        protected bool TryParse(out ExcludesType excludes)
        {
            excludes = new ExcludesType();
            return true;
        }

        protected bool TryParse(out ExistsType exists)
        {
            exists = new ExistsType();
            return true;
        }

        protected bool TryParse(out IsEqualToType isEqualTo)
        {
            isEqualTo = new IsEqualToType();
            return true;
        }

        protected bool TryParse(out IsGreaterThanType isGreaterThan)
        {
            isGreaterThan = new IsGreaterThanType();
            return true;
        }

        protected bool TryParse(out IsGreaterThanOrEqualToType isGreaterThanOrEqualto)
        {
            isGreaterThanOrEqualto = new IsGreaterThanOrEqualToType();
            return true;
        }

        protected bool TryParse(out IsLessThanType isLessThan)
        {
            isLessThan = new IsLessThanType();
            return true;
        }

        protected bool TryParse(out IsLessThanOrEqualToType isLessThanOrEqualTo)
        {
            isLessThanOrEqualTo = new IsLessThanOrEqualToType();
            return true;
        }

        protected bool TryParse(out IsNotEqualToType isNotEqual)
        {
            isNotEqual = new IsNotEqualToType();
            return true;
        }

        protected bool TryParse(out NotType not)
        {
            not = new NotType();
            return true;
        }

        protected bool TryParse(out OrType or)
        {
            or = new OrType();
            return true;
        }

        protected bool TryParse(out SearchExpressionType searchExp)
        {
            searchExp = new ContainsExpressionType();
            return true;
        }

        /// <summary>
        /// Reads the query string options and its Value from attributes only. Each optional flag is
        /// set together with its Specified companion. For ResetCache="true", ResetCache and
        /// ResetCacheSpecified both become true. For ResetCache="yes", both stay false.
        /// </summary>
        protected bool TryParse(out QueryStringType queryString)
        {
            queryString = new QueryStringType();
            
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "resetcache":
                        bool resetCache;
                        if (Boolean.TryParse(xmlReader.Value, out resetCache))
                        {
                            queryString.ResetCache = resetCache;
                            queryString.ResetCacheSpecified = true;
                        }
                        break;
                    case "returndeleteditems":
                        bool returnDeletedItems;
                        if (Boolean.TryParse(xmlReader.Value, out returnDeletedItems))
                        {
                            queryString.ReturnDeletedItems = returnDeletedItems;
                            queryString.ReturnDeletedItemsSpecified = true;
                        }
                        break;
                    case "returnhighlightterms":
                        bool returnHighlightTerms;
                        if (Boolean.TryParse(xmlReader.Value, out returnHighlightTerms))
                        {
                            queryString.ReturnHighlightTerms = returnHighlightTerms;
                            queryString.ReturnHighlightTermsSpecified = true;
                        }
                        break;
                    case "value":
                        queryString.Value = xmlReader.Value;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the Order attribute, then walks the content up to the distinguishedgroupby end
        /// tag, looking for StandardGroupBy text. An Order that does not convert is ignored, but
        /// StandardGroupBy text that does not convert makes the whole parse return false.
        /// </summary>
        protected bool TryParse(out DistinguishedGroupByType distGroupBy)
        {
            distGroupBy = new DistinguishedGroupByType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "order":
                        SortDirectionType sortOrder;
                        if (Enum.TryParse(xmlReader.Value, out sortOrder))
                        {
                            distGroupBy.Order = sortOrder;
                        }
                        break;
                }
            }

            // currentNodeName keeps the last non-empty start tag. The text node that follows that
            // tag is matched against it, which is how element text reaches the right field.
            string currentNodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "distinguishedgroupby"))
                {
                    break;
                }
                // Self-closing elements are skipped because they carry no text node and have no
                // end tag. Recording their name would only attach the next text to the wrong
                // field.
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                }
                // Indentation between tags is reported by XmlReader as Whitespace, not Text, so it
                // never reaches this switch. Only real element content is converted.
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "standardgroupby":
                            StandardGroupByType standardGroupBy;
                            // The text must match a StandardGroupByType member name with exact
                            // casing, or be a number. Anything else ends the parse with false,
                            // leaving the reader inside the element.
                            if (Enum.TryParse(xmlReader.Value, out standardGroupBy))
                            {
                                distGroupBy.StandardGroupBy = standardGroupBy;
                            } else
                            {
                                return false;
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the Order attribute, then the children up to the groupby end tag. A field path
        /// child becomes Item, and an AggregateOn child is parsed by its own method.
        /// </summary>
        protected bool TryParse(out GroupByType groupBy)
        {
            groupBy = new GroupByType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "order":
                        SortDirectionType sortOrder;
                        if (Enum.TryParse(xmlReader.Value, out sortOrder))
                        {
                            groupBy.Order = sortOrder;
                        }
                        break;
                }
            }

            // Unlike the text-driven loops, this one acts only on start tags. Each recognized
            // child is handed to its parser, which advances the reader itself before this loop's
            // next Read.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "groupby"))
                {
                    break;
                }
                // A self-closing child element is skipped by this check, so it contributes nothing
                // to Item or AggregateOn.
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "extendedfielduri":
                            PathToExtendedFieldType extUri;
                            if (!TryParse(out extUri))
                            {
                                return false;
                            }
                            // All three field path cases write to the same Item. If several
                            // appear, the last one in the document is the one kept.
                            groupBy.Item = extUri;
                            break;
                        case "fielduri":
                            PathToUnindexedFieldType fieldUri;
                            if (!TryParse(out fieldUri))
                            {
                                return false;
                            }
                            groupBy.Item = fieldUri;
                            break;
                        case "indexedfielduri":
                            PathToIndexedFieldType indexedUri;
                            if (!TryParse(out indexedUri))
                            {
                                return false;
                            }
                            groupBy.Item = indexedUri;
                            break;
                        case "aggregateon":
                            AggregateOnType aggregateOn;
                            if (!TryParse(out aggregateOn))
                            {
                                return false;
                            }
                            groupBy.AggregateOn = aggregateOn;
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the Aggregate attribute, then the field path children up to the aggregateon end
        /// tag. When the attribute is present its value must convert, and when it is absent
        /// Aggregate keeps its default.
        /// </summary>
        protected bool TryParse(out AggregateOnType aggregateOn)
        {
            aggregateOn = new AggregateOnType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "aggregate":
                        AggregateType aggregate;
                        // A value that is not a member name in exact casing, and not a number,
                        // returns false. This happens before any children are read, so the reader
                        // is still on an attribute of the AggregateOn element.
                        if (!Enum.TryParse(xmlReader.Value, out aggregate))
                        {
                            return false;
                        }
                        aggregateOn.Aggregate = aggregate;
                        break;
                }
            }

            // The loop stops only at an end tag named "aggregateon". Any end tag seen before that
            // does not stop it.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "aggregateon"))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "extendedfielduri":
                            PathToExtendedFieldType extUri;
                            if (!TryParse(out extUri))
                            {
                                return false;
                            }
                            // As in GroupBy, the three field path cases share Item, so a later
                            // path replaces an earlier one.
                            aggregateOn.Item = extUri;
                            break;
                        case "fielduri":
                            PathToUnindexedFieldType fieldUri;
                            if (!TryParse(out fieldUri))
                            {
                                return false;
                            }
                            aggregateOn.Item = fieldUri;
                            break;
                        case "indexedfielduri":
                            PathToIndexedFieldType indexedUri;
                            if (!TryParse(out indexedUri))
                            {
                                return false;
                            }
                            aggregateOn.Item = indexedUri;
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a CalendarViewType from attributes. StartDate and EndDate must convert when
        /// present, while MaxEntriesReturned is optional. A date attribute that is missing leaves
        /// that date at DateTime's default value.
        /// </summary>
        protected bool TryParse(out CalendarViewType calendarView)
        {
            calendarView = new CalendarViewType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "enddate":
                        DateTime endDate;
                        // DateTime.TryParse uses the current culture and returns the value with
                        // the Kind it inferred. Unlike Duration, these dates are stored without
                        // ToUniversalTime.
                        if (!DateTime.TryParse(xmlReader.Value, out endDate))
                        {
                            return false;
                        }
                        calendarView.EndDate = endDate;
                        break;
                    case "maxentriesreturned":
                        int maxEntriesReturned;
                        // An invalid count such as "ten" is dropped, and
                        // MaxEntriesReturnedSpecified stays false, so the view reads as having no
                        // limit set.
                        if (int.TryParse(xmlReader.Value, out maxEntriesReturned))
                        {
                            calendarView.MaxEntriesReturned = maxEntriesReturned;
                            calendarView.MaxEntriesReturnedSpecified = true;
                        } 
                        break;
                    case "startdate":
                        DateTime startDate;
                        if (!DateTime.TryParse(xmlReader.Value, out startDate))
                        {
                            return false;
                        }
                        calendarView.StartDate = startDate;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a ContactsViewType from its InitialName, FinalName and MaxEntriesReturned
        /// attributes. Names are stored as given, and an invalid MaxEntriesReturned is dropped
        /// rather than failing.
        /// </summary>
        protected bool TryParse(out ContactsViewType contactsView)
        {
            contactsView = new ContactsViewType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "finalname":
                        contactsView.FinalName = xmlReader.Value;
                        break;
                    case "initialname":
                        contactsView.InitialName = xmlReader.Value;
                        break;
                    case "maxentriesreturned":
                        int maxEntriesReturned;
                        if (int.TryParse(xmlReader.Value, out maxEntriesReturned))
                        {
                            contactsView.MaxEntriesReturned = maxEntriesReturned;
                            contactsView.MaxEntriesReturnedSpecified = true;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a FractionalPageViewType. Numerator and Denominator must be integers when
        /// present, and MaxEntriesReturned is optional. With Numerator="1" and Denominator="abc",
        /// Numerator is set to 1 and then the method returns false at the denominator.
        /// </summary>
        protected bool TryParse(out FractionalPageViewType fractPageItemView)
        {
            fractPageItemView = new FractionalPageViewType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "denominator":
                        int denominator;
                        // No range check is made, so a denominator of "0" or a negative number
                        // converts and is stored as is.
                        if (!int.TryParse(xmlReader.Value, out denominator))
                        {
                            return false;
                        }
                        fractPageItemView.Denominator = denominator;
                        break;
                    case "numerator":
                        int numerator;
                        if (!int.TryParse(xmlReader.Value, out numerator))
                        {
                            return false;
                        }
                        fractPageItemView.Numerator = numerator;
                        break;
                    case "maxentriesreturned":
                        int maxEntriesReturned;
                        if (int.TryParse(xmlReader.Value, out maxEntriesReturned))
                        {
                            fractPageItemView.MaxEntriesReturned = maxEntriesReturned;
                            fractPageItemView.MaxEntriesReturnedSpecified = true;
                        }
                        break;
                }
            }
            return true;
        }            

        /// <summary>
        /// Builds an IndexedPageViewType. BasePoint and Offset must convert when present, and
        /// MaxEntriesReturned is optional. For Offset="10", Offset becomes 10. For Offset="x", the
        /// method returns false.
        /// </summary>
        protected bool TryParse(out IndexedPageViewType indexedPageItemView)
        {
            indexedPageItemView = new IndexedPageViewType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "basepoint":
                        IndexBasePointType basePoint;
                        // BasePoint must match an IndexBasePointType member name with exact
                        // casing, or be a number, or the whole view parse fails.
                        if (!Enum.TryParse(xmlReader.Value, out basePoint))
                        {
                            return false;
                        }
                        indexedPageItemView.BasePoint = basePoint;
                        break;
                    case "offset":
                        int offSet;
                        if (!int.TryParse(xmlReader.Value, out offSet))
                        {
                            return false;
                        }
                        indexedPageItemView.Offset = offSet;
                        break;
                    case "maxentriesreturned":
                        int maxEntriesReturned;
                        if (int.TryParse(xmlReader.Value, out maxEntriesReturned))
                        {
                            indexedPageItemView.MaxEntriesReturned = maxEntriesReturned;
                            indexedPageItemView.MaxEntriesReturnedSpecified = true;
                        }
                        break;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Reads the children of FreeBusyViewOptions up to its end tag. TimeWindow is handed to the
        /// Duration parser, MergedFreeBusyIntervalInMinutes must be an integer, and RequestedView
        /// is optional.
        /// </summary>
        protected bool TryParse(out FreeBusyViewOptionsType freeBusyViewOptions)
        {
            freeBusyViewOptions = new FreeBusyViewOptionsType();

            string currentNodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "freebusyviewoptions"))
                {
                    break;
                }
                // The same start tag both updates currentNodeName for later text and, for
                // TimeWindow, starts the nested parse right away.
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "timewindow":
                            Duration duration;
                            // The Duration parser reads through the TimeWindow end tag and leaves
                            // the reader on it. The Text check below then sees an EndElement and
                            // does nothing, and this loop's next Read moves past it.
                            if (!TryParse(out duration, "timewindow"))
                            {
                                return false;
                            }
                            freeBusyViewOptions.TimeWindow = duration;
                            break;
                    }
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "mergedfreebusyintervalinminutes":
                            int mergedFreeBusyIntervalInMinutes;
                            // For "30", the interval becomes 30 and is marked Specified. For
                            // "thirty", the whole options parse returns false, unlike
                            // RequestedView below, where a bad value is only dropped.
                            if (!int.TryParse(xmlReader.Value, out mergedFreeBusyIntervalInMinutes))
                            {
                                return false;
                            }
                            freeBusyViewOptions.MergedFreeBusyIntervalInMinutes = mergedFreeBusyIntervalInMinutes;
                            freeBusyViewOptions.MergedFreeBusyIntervalInMinutesSpecified = true;
                            break;
                        case "requestedview":
                            FreeBusyViewType requestedView;
                            if (Enum.TryParse(xmlReader.Value, out requestedView))
                            {
                                freeBusyViewOptions.RequestedView = requestedView;
                                freeBusyViewOptions.RequestedViewSpecified = true;
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads StartTime and EndTime text between the current position and the end tag named
        /// rootElementName. The same parser therefore serves TimeWindow, DetailedSuggestionsWindow
        /// and the out-of-office Duration. Either time failing to parse returns false, and a time
        /// that is absent stays at DateTime's default.
        /// </summary>
        protected bool TryParse(out Duration duration, string rootElementName)
        {
            duration = new Duration();

            string currentNodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "endtime":
                            DateTime endTime;
                            if (!DateTime.TryParse(xmlReader.Value, out endTime))
                            {
                                return false;
                            }
                            //Need to set kind to UTC because the .Kind will read as local since no ToUniversalTime was
                            //used to convert it during the parsing.  The tryparse reads xmlReader.Value as local time
                            //so therefore it needs to do the ToUniversalTime for endTime.
                            duration.EndTime = endTime.ToUniversalTime();
                            break;
                        case "starttime":
                            DateTime startTime;
                            if (!DateTime.TryParse(xmlReader.Value, out startTime))
                            {
                                return false;
                            }
                            //Need to set kind to UTC because the .Kind will read as local since no ToUniversalTime was
                            //used to convert it during the parsing.  The tryparse reads xmlReader.Value as local time
                            //so therefore it needs to do the ToUniversalTime.
                            duration.StartTime = startTime.ToUniversalTime();
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects MailboxData entries up to the end tag named rootElementName. Only non-empty
        /// MailboxData start tags are parsed, and other elements are passed over.
        /// </summary>
        protected bool TryParse(out MailboxData[] mailboxDataArr, string rootElementName)
        {
            mailboxDataArr = new MailboxData[0];
            List<MailboxData> mailboxDataList = new List<MailboxData>();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                else if(xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    if(nodeName == "mailboxdata")
                    {
                        MailboxData mailboxData;
                        // An entry whose parse returns false is left out of the list, and the scan
                        // goes on. The method as a whole still returns true.
                        if (TryParse(out mailboxData))
                        {
                            mailboxDataList.Add(mailboxData);
                        }
                    }
                }
            }
            // Entries keep their document order. No MailboxData children gives an empty array,
            // never null.
            mailboxDataArr = mailboxDataList.ToArray();

            return true;
        }

        /// <summary>
        /// Reads one MailboxData up to its end tag. Email is handed to the EmailAddress parser,
        /// AttendeeType must convert when present, and ExcludeConflicts is optional.
        /// </summary>
        protected bool TryParse(out MailboxData mailboxData)
        {
            mailboxData = new MailboxData();
                       
            string currentNodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "mailboxdata"))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "email":
                            EmailAddress email;
                            // The EmailAddress parser reads through the Email end tag. This loop
                            // then continues with the following sibling, such as AttendeeType.
                            if (!TryParse(out email, "email"))
                            {
                                return false;
                            }
                            mailboxData.Email = email;
                            break;
                    }
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "attendeetype":
                            MeetingAttendeeType attendeeType;
                            // AttendeeType text must be a MeetingAttendeeType member name with
                            // exact casing, or a number. Otherwise the whole MailboxData is
                            // rejected, and the array parser above drops it.
                            if (!Enum.TryParse(xmlReader.Value, out attendeeType))
                            {
                                return false;
                            }
                            mailboxData.AttendeeType = attendeeType;
                            break;
                        case "excludeconflicts":
                            bool excludeConflicts;
                            // ExcludeConflicts is optional. A value Boolean.TryParse rejects, such
                            // as "1", leaves ExcludeConflictsSpecified false.
                            if (Boolean.TryParse(xmlReader.Value, out excludeConflicts))
                            {
                                mailboxData.ExcludeConflicts = excludeConflicts;
                                mailboxData.ExcludeConflictsSpecified = true;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the Address, Name and RoutingType text into an EmailAddress without checking it.
        /// It never fails, and a child element that is absent or self-closing leaves that property
        /// as the new object holds it.
        /// </summary>
        protected bool TryParse(out EmailAddress email, string rootElementName)
        {
            email = new EmailAddress();
            
            string currentNodeName = "";

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "address":
                            email.Address = xmlReader.Value;
                            break;
                        case "name":
                            email.Name = xmlReader.Value;
                            break;
                        case "routingtype":
                            email.RoutingType = xmlReader.Value;
                            break;
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Reads SuggestionsViewOptions up to its end tag. DetailedSuggestionsWindow goes to the
        /// Duration parser, CurrentMeetingTime must be a date when present, and the remaining
        /// numeric and enum options are optional.
        /// </summary>
        protected bool TryParse(out SuggestionsViewOptionsType viewOptions)
        {
            viewOptions = new SuggestionsViewOptionsType();

            string currentNodeName = "";

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "suggestionsviewoptions"))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                    switch (currentNodeName.ToLowerInvariant())
                    {
                        case "detailedsuggestionswindow":
                            Duration duration;
                            // The nested Duration parse consumes the DetailedSuggestionsWindow end
                            // tag. A false result from it ends this parse with false as well.
                            if (!TryParse(out duration, "detailedsuggestionswindow"))
                            {
                                return false;
                            }
                            viewOptions.DetailedSuggestionsWindow = duration;
                            break;
                    }
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "currentmeetingtime":
                            DateTime currentMeetingTime;
                            // A CurrentMeetingTime that does not parse rejects the whole options
                            // block. A valid one is stored as DateTime.TryParse returned it,
                            // without the UTC conversion that Duration applies.
                            if (!DateTime.TryParse(xmlReader.Value, out currentMeetingTime))
                            {
                                return false;
                            }
                            viewOptions.CurrentMeetingTime = currentMeetingTime;
                            viewOptions.CurrentMeetingTimeSpecified = true;
                            break;
                        case "globalobjectid":
                            viewOptions.GlobalObjectId = xmlReader.Value;
                            break;
                        case "goodthreshold":
                            int goodThreshold;
                            // Each optional integer option follows the same rule. For "5", the
                            // value becomes 5 and its Specified flag true. For "five", both stay
                            // unset, and parsing continues.
                            if (int.TryParse(xmlReader.Value, out goodThreshold))
                            {
                                viewOptions.GoodThreshold = goodThreshold;
                                viewOptions.GoodThresholdSpecified = true;
                            }
                            break;
                        case "maximumnonworkhourresultsbyday":
                            int maxNonWorkHourResultsByDay;
                            if (int.TryParse(xmlReader.Value, out maxNonWorkHourResultsByDay))
                            {
                                viewOptions.MaximumNonWorkHourResultsByDay = maxNonWorkHourResultsByDay;
                                viewOptions.MaximumNonWorkHourResultsByDaySpecified = true;
                            }
                            break;
                        case "maximumresultsbyday":
                            int maxResultsByDay;
                            if (int.TryParse(xmlReader.Value, out maxResultsByDay))
                            {
                                viewOptions.MaximumResultsByDay = maxResultsByDay;
                                viewOptions.MaximumResultsByDaySpecified = true;
                            }
                            break;
                        case "meetingdurationinminutes":
                            int meetingDurInMin;
                            if (int.TryParse(xmlReader.Value, out meetingDurInMin))
                            {
                                viewOptions.MeetingDurationInMinutes = meetingDurInMin;
                                viewOptions.MeetingDurationInMinutesSpecified = true;
                            }
                            break;
                        case "minimumsuggestionquality":
                            SuggestionQuality minSugQua;
                            // MinimumSuggestionQuality must match a SuggestionQuality member name
                            // with exact casing, or be a number. Otherwise it is dropped and stays
                            // unspecified.
                            if (Enum.TryParse(xmlReader.Value, out minSugQua))
                            {
                                viewOptions.MinimumSuggestionQuality = minSugQua;
                                viewOptions.MinimumSuggestionQualitySpecified = true;
                            }
                            break;
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Reads a time zone up to the end tag named rootElementName. The top-level Bias text is
        /// optional, and the DaylightTime and StandardTime children go to the
        /// SerializableTimeZoneTime parser, whose failure ends this parse with false.
        /// </summary>
        protected bool TryParse(out SerializableTimeZone timeZone, string rootElementName)
        {
            timeZone = new SerializableTimeZone();
                        
            string nodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    // nodeName serves both purposes here: it dispatches the nested DaylightTime
                    // and StandardTime parses, and it remembers which element the next text node
                    // belongs to.
                    nodeName = GetNodeName(xmlReader.Name);
                    switch (nodeName.ToLowerInvariant())
                    {
                        case "daylighttime":
                            SerializableTimeZoneTime daylightTime;
                            if (!TryParse(out daylightTime, "daylighttime"))
                            {
                                return false;
                            }
                            timeZone.DaylightTime = daylightTime;
                            break;
                        case "standardtime":
                            SerializableTimeZoneTime standardTime;
                            if (!TryParse(out standardTime, "standardtime"))
                            {
                                return false;
                            }
                            timeZone.StandardTime = standardTime;
                            break;
                    }
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (nodeName.ToLowerInvariant())
                    {
                        case "bias":
                            int bias;
                            // A top-level Bias that is not an integer is ignored, and Bias keeps
                            // its default of 0. Inside DaylightTime and StandardTime, a bad Bias
                            // instead makes the parse fail.
                            if (int.TryParse(xmlReader.Value, out bias))
                            {
                                timeZone.Bias = bias;
                            };
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads one transition (Bias, DayOfWeek, DayOrder, Month, Time, Year) up to the end tag
        /// named rootElementName. The numeric fields must be integers, and DayOfWeek, Time and Year
        /// are kept as raw strings.
        /// </summary>
        protected bool TryParse(out SerializableTimeZoneTime timeZoneTime, string rootElementName)
        {
            timeZoneTime = new SerializableTimeZoneTime();

            string currentNodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "bias":
                            int bias;
                            if (!int.TryParse(xmlReader.Value, out bias))
                            {
                                return false;
                            }
                            timeZoneTime.Bias = bias;
                            break;
                        case "dayofweek":
                            // DayOfWeek is stored as the text given, such as "Sunday", with no
                            // check against day names.
                            timeZoneTime.DayOfWeek = xmlReader.Value;
                            break;
                        case "dayorder":
                            int dayOrder;
                            if (!int.TryParse(xmlReader.Value, out dayOrder))
                            {
                                return false;
                            }
                            // The value is parsed as int and then cast to short. For "2", DayOrder
                            // becomes 2. Without checked arithmetic enabled, a value beyond the
                            // short range wraps instead of failing.
                            timeZoneTime.DayOrder = (short)dayOrder;
                            break;
                        case "month":
                            int month;
                            if (!int.TryParse(xmlReader.Value, out month))
                            {
                                return false;
                            }
                            // Month uses the same int-then-short conversion as DayOrder. No 1 to
                            // 12 range check is made, so "13" is stored as 13.
                            timeZoneTime.Month = (short)month;
                            break;
                        case "time":
                            // Time and Year are copied as raw text and not validated.
                            timeZoneTime.Time = xmlReader.Value;
                            break;
                        case "year":
                            timeZoneTime.Year = xmlReader.Value;
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads out-of-office settings up to the end tag named rootElementName. Duration,
        /// ExternalReply and InternalReply are nested parses, each given its own element name as
        /// the stop tag. OofState and ExternalAudience are enum text, and a value that does not
        /// convert is dropped.
        /// </summary>
        protected bool TryParse(out UserOofSettings oofSettings, string rootElementName)
        {
            oofSettings = new UserOofSettings();
            
            string nodeName = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    nodeName = GetNodeName(xmlReader.Name);
                    switch (nodeName.ToLowerInvariant())
                    {
                        case "duration":
                            Duration duration;
                            // Passing "duration" makes the shared Duration parser stop at this
                            // element's end tag, rather than at the end tag of the settings
                            // element.
                            if (!TryParse(out duration, "duration"))
                            {
                                return false;
                            }
                            oofSettings.Duration = duration;
                            break;
                        case "externalreply":
                            ReplyBody externalReply;
                            // The reader is on the ExternalReply start tag here, so the ReplyBody
                            // parser can read that element's lang attribute before walking its
                            // content.
                            if (!TryParse(out externalReply, "externalreply"))
                            {
                                return false;
                            }
                            oofSettings.ExternalReply = externalReply;
                            break;
                        case "internalreply":
                            ReplyBody internalReply;
                            if (!TryParse(out internalReply, "internalreply"))
                            {
                                return false;
                            }
                            oofSettings.InternalReply = internalReply;
                            break;
                    }
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string currentNodeName = nodeName.ToLowerInvariant();
                    switch (currentNodeName)
                    {
                        case "oofstate":
                            OofState oofState;
                            // OofState text must match a member name with exact casing, or be a
                            // number. A value like "enabled" in the wrong casing leaves OofState
                            // at its default, and the parse still succeeds.
                            if (Enum.TryParse(xmlReader.Value, out oofState))
                            {
                                oofSettings.OofState = oofState;
                            }
                            break;
                        case "externalaudience":
                            ExternalAudience externalAudience;
                            if (Enum.TryParse(xmlReader.Value, out externalAudience))
                            {
                                oofSettings.ExternalAudience = externalAudience;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the lang attribute of the current element, then the Message text up to the end tag
        /// named rootElementName. It never returns false.
        /// </summary>
        protected bool TryParse(out ReplyBody replyBody, string rootElementName)
        {
            replyBody = new ReplyBody();
            
            string currentNodeName = "";

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);

                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "lang":
                        replyBody.lang = xmlReader.Value;
                        break;
                }
            }

            // Read from the attribute position left by the loop above moves into the element's
            // content, so Message text is found without first moving back to the element.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    currentNodeName = GetNodeName(xmlReader.Name);
                }
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = currentNodeName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "message":
                            replyBody.Message = xmlReader.Value;
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Skips the rest of the element the reader is on, stopping at the first end tag with
        /// elementName. A nested element of the same name would end the skip early. A self-closing
        /// element has no end tag to look for, so the reader is left where it is.
        /// </summary>
        protected void ReadToEndElement(string elementName)
        {
            if (!xmlReader.IsEmptyElement)
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, elementName)) break;
                }
            }
        }
    }
}
