/*
 * Typed list of MimeHeaderFieldParameter objects on CollectionBase, with each member passing
 * through to the inner List. MimeHeaderField.Parse fills it in the order parameters appear, and
 * MimeHeaderField's indexer searches it from start to end.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.Mime
{
	public class MimeHeaderFieldParameterCollection : CollectionBase
	{
		public int Add(MimeHeaderFieldParameter part)
		{
			return List.Add(part);
		}

		public void Insert(int index, MimeHeaderFieldParameter part)
		{
			List.Insert(index, part);
		}

		public void Remove(MimeHeaderFieldParameter part)
		{
			List.Remove(part);
		}

		public bool Contains(MimeHeaderFieldParameter part)
		{
			return List.Contains(part);
		}

		public int IndexOf(MimeHeaderFieldParameter part)
		{
			return List.IndexOf(part);
		}

		public void CopyTo(MimeHeaderFieldParameter[] array, int index)
		{
			((ICollection)List).CopyTo(array, index);
		}

		public MimeHeaderFieldParameter this[int index]
		{
			// The cast assumes that only MimeHeaderFieldParameter objects were stored.
			get { return (MimeHeaderFieldParameter)List[index]; }
			set { List[index] = value; }
		}
	}//end class
}//end namespace
