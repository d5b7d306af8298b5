using System;
using System.Web;
using System.Security.Cryptography;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Delegate to handle the collection being modified.
	/// </summary>
	public delegate void FieldCollectionModifiedDelegate();
}
