/*
 * A typed list of header fields that calls collectionModifiedEvent before Add and after Insert,
 * Remove and CopyTo. This lets an owner such as RFC2822Header mark its text as changed. Reads do
 * not raise the event, nor do the index setter or inherited members such as Clear and RemoveAt.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.Mime
{
	public delegate void FieldCollectionModifiedDelegate();
	public class RFC2822HeaderFieldCollection : CollectionBase
	{
		/// <summary>
		/// A plain delegate field: += combines handlers, and null means no listener.
		/// </summary>
		public FieldCollectionModifiedDelegate collectionModifiedEvent = null;

		public int Add(RFC2822HeaderField part)
		{
			if(collectionModifiedEvent != null)
				collectionModifiedEvent();
			return List.Add(part);
		}
		public void Insert(int index, RFC2822HeaderField part)
		{
			List.Insert(index, part);
			if(collectionModifiedEvent != null)
				collectionModifiedEvent();
		}
		public void Remove(RFC2822HeaderField part)
		{
			List.Remove( part );
			if(collectionModifiedEvent != null)
				collectionModifiedEvent();
		}
		public bool Contains(RFC2822HeaderField part)
		{
			return List.Contains(part);
		}
		public int IndexOf(RFC2822HeaderField part)
		{
			return List.IndexOf(part);
		}
		public void CopyTo(RFC2822HeaderField[] array, int index)
		{
			((ICollection)List).CopyTo(array, index);
			if(collectionModifiedEvent != null)
				collectionModifiedEvent();
		}

		public RFC2822HeaderField this[int index]
		{
			get
			{
				return ((RFC2822HeaderField)List[index]);
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
