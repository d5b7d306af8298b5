/*
 * Typed list of MimeHeaderField objects built on CollectionBase. Each member passes straight
 * through to the inner List. The indexer casts back to MimeHeaderField, so only objects stored
 * through these typed members can be read without an invalid cast.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.Mime
{
	public class MimeHeaderFieldCollection : CollectionBase
	{
		public int Add(MimeHeaderField part)
		{
			return List.Add(part);
		}

		public void Insert(int index, MimeHeaderField part)
		{
			List.Insert(index, part);
		}

		public void Remove(MimeHeaderField part)
		{
			List.Remove(part);
		}

		public bool Contains(MimeHeaderField part)
		{
			return List.Contains(part);
		}

		public int IndexOf(MimeHeaderField part)
		{
			return List.IndexOf(part);
		}

		public void CopyTo(MimeHeaderField[] array, int index)
		{
			((ICollection)List).CopyTo(array, index);
		}

		public MimeHeaderField this[int index]
		{
			get { return (MimeHeaderField)List[index]; }
			set { List[index] = value; }
		}
	}//end class
}//end namespace
