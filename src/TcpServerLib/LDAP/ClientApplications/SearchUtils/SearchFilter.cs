/*
 * Parses an LDAP search filter out of a byte buffer at a given offset. The tag byte is read into a
 * FilterIdentifier, and BuildBasicType sets this filter's length and bytes. The content is then
 * read according to the filter type. And/Or/Not recurse into child SearchFilters. Substrings,
 * Present and EqualityMatch read SearchString items until the end of this filter's bytes.
 * Comparison, approximate and extensible types are rejected through Debugging.BreakOrThrow.
 */
using System.Collections;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
    internal class SearchFilter : BasicType
    {
        /// <summary>
        /// _innerFilters is filled only for And/Or/Not, and _searchStrings only for the three
        /// string types. The field that does not apply stays null.
        /// </summary>
        private FilterIdentifier _identifier;
        private SearchFilter[] _innerFilters;
        private SearchString[] _searchStrings;

        public SearchFilter(byte[] container, int index)
        {
            _identifier = new FilterIdentifier(container[index]);
            // Every type except Present steps past its own tag byte before the length bytes. For
            // Present the reading starts at index itself.
            bool accountForContentTypeDefinition = ShouldAccountForContentTypeDefinition(_identifier.Type);
            int innerIndex;
            if (accountForContentTypeDefinition)
            {
                innerIndex = index + 1;
            }
            else
            {
                innerIndex = index;
            }

            // This call has to come before the loops, because they use DataLength and AllBytes to
            // find where the content starts and ends.
            this.BuildBasicType(container, index, true);

            // The length field's byte count is added, so innerIndex now points at the first
            // content byte (or, for Present, at an offset shifted by the same amount from index).
            innerIndex += this.DataLength.Bytes.Length;

            switch (_identifier.Type)
            {
                case FilterType.And:
                case FilterType.Or:
                case FilterType.Not:
                    ArrayList filters = new ArrayList();
                    // The loop runs until the end of this filter. A filter at index 10 whose
                    // AllBytes is 8 long covers 10–17, so children are read while innerIndex ≤ 17.
                    while (innerIndex <= index + this.AllBytes.Length - 1)
                    {
                        // Each child parses itself from the shared buffer. The cursor then moves
                        // by the child's full encoded size, tag and length included.
                        SearchFilter filter = new SearchFilter(container, innerIndex);
                        innerIndex += filter.AllBytes.Length;
                        filters.Add(filter);
                    }
                    _innerFilters = filters.ToArray(typeof(SearchFilter)) as SearchFilter[];
                    break;

                case FilterType.Substrings:
                    ArrayList strings = new ArrayList();
                    while (innerIndex <= index + this.AllBytes.Length - 1)
                    {
                        // Substring items are told whether to skip a type byte (true here, because
                        // Substrings counts its tag) and are given true as their last flag.
                        SearchString searchString = new SearchString(container, innerIndex, accountForContentTypeDefinition, true);
                        strings.Add(searchString);
                        innerIndex += searchString.Length;

                    }
                    _searchStrings = strings.ToArray(typeof(SearchString)) as SearchString[];
                    break;

                case FilterType.Present:
                    ArrayList strings2 = new ArrayList();
                    // This is a do-while, so at least one SearchString is read for Present even
                    // when no content byte lies inside the bound.
                    do
                    {
                        SearchString searchString = new SearchString(container, innerIndex, accountForContentTypeDefinition, false);
                        strings2.Add(searchString);
                        innerIndex += searchString.Length;

                    } while (innerIndex <= index + this.AllBytes.Length - 1);
                    _searchStrings = strings2.ToArray(typeof(SearchString)) as SearchString[];
                    break;

                case FilterType.EqualityMatch:
                    ArrayList strings3 = new ArrayList();
                    while (innerIndex <= index + this.AllBytes.Length - 1)
                    {
                        // Equality items are read as ExactMatch SearchStrings, and each one
                        // advances the cursor by its own Length.
                        SearchString searchString = new SearchString(container, innerIndex, SearchString.Type.ExactMatch);
                        strings3.Add(searchString);
                        innerIndex += searchString.Length;

                    }
                    _searchStrings = strings3.ToArray(typeof(SearchString)) as SearchString[];
                    break;

                case FilterType.GreaterOrEqual:
                    // Without a debugger this throws NotSupportedException. With one attached, it
                    // breaks and then returns, so construction finishes with both arrays left
                    // null. The same happens for the three cases below.
                    Debugging.BreakOrThrow(new System.NotSupportedException("FilterType.GreaterOrEqual"));
                    break;

                case FilterType.LessOrEqual:
                    Debugging.BreakOrThrow(new System.NotSupportedException("FilterType.LessOrEqual"));
                    break;

                case FilterType.ApproxMatch:
                    Debugging.BreakOrThrow(new System.NotSupportedException("FilterType.ApproxMatch"));
                    break;

                case FilterType.ExtensibleMatch:
                    Debugging.BreakOrThrow(new System.NotSupportedException("FilterType.ExtensibleMatch"));
                    break;
            }
        }

        /// <summary>
        /// Returns true for every filter type except Present, including values not listed in the
        /// switch.
        /// </summary>
        private bool ShouldAccountForContentTypeDefinition(FilterType type)
        {
            switch (type)
            {
                case FilterType.And:
                case FilterType.Or:
                case FilterType.Not:
                case FilterType.Substrings:
                case FilterType.EqualityMatch:
                case FilterType.GreaterOrEqual:
                case FilterType.LessOrEqual:
                case FilterType.ApproxMatch:
                case FilterType.ExtensibleMatch:
                    return true;

                case FilterType.Present:
                    return false;

                default:
                    return true;
            }
        }

        #region Properties

        public FilterType Type { get { return _identifier.Type; } }
        public FilterIdentifier Identifier { get { return _identifier; } }
        public SearchFilter[] InnerFilters { get { return _innerFilters; } }
        public SearchString[] SearchStrings { get { return _searchStrings; } }

        #endregion
    }
}
