/*
 * Models a MIME header field parameter as an attribute/value pair and keeps such pairs in a typed
 * list. A parameter is either built from its two parts or parsed from raw "attribute=value" text.
 * The collection forwards every operation to the untyped list inherited from CollectionBase and
 * casts on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
    /// <summary>
    /// Each method only narrows the argument type of the inherited List. No validation hook is
    /// overridden, so the underlying list itself accepts any object.
    /// </summary>
    public class MimeHeaderFieldParameterCollection : System.Collections.CollectionBase
    {
        public int Add(MimeHeaderFieldParameter part)
        {
            return this.List.Add(part);
        }
        public void Insert(int index, MimeHeaderFieldParameter part)
        {
            this.List.Insert(index, part);
        }
        public void Remove(MimeHeaderFieldParameter part)
        {
            this.List.Remove(part);
        }
        public bool Contains(MimeHeaderFieldParameter part)
        {
            return this.List.Contains(part);
        }
        public int IndexOf(MimeHeaderFieldParameter part)
        {
            return this.List.IndexOf(part);
        }
        public void CopyTo(MimeHeaderFieldParameter[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        public MimeHeaderFieldParameter this[int index]
        {
            // The cast throws InvalidCastException if an object of another type was stored through
            // the untyped IList interface.
            get { return (MimeHeaderFieldParameter)this.List[index]; }
            set { this.List[index] = value; }
        }
    }

    public class MimeHeaderFieldParameter
    {
        public string Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }
        public string Value
        {
            get { return val; }
            set { val = value; }
        }
        private string attribute = "";
        private string val = "";

        public MimeHeaderFieldParameter(string attribute, string val)
        {
            this.attribute = attribute;
            this.val = val;
        }
        public MimeHeaderFieldParameter(string rawParameter)
        {
            // Only the first '=' separates the attribute from the value; a pair with no '=' is
            // rejected.
            string[] bits = rawParameter.Split(new char[] { '=' }, 2);
            if (bits.Length != 2)
                throw new Exception("malformed mime header field parameter");

            // Both sides are trimmed. For example, "charset = utf-8" yields attribute "charset"
            // and value "utf-8", and "a=b=c" yields attribute "a" and value "b=c".
            attribute = bits[0].Trim();
            val = bits[1].Trim();
        }
    }
}
