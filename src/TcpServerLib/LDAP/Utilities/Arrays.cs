/*
 * Array helpers that return new object[] copies. Extract slices an array with checks from the
 * Contract classes, Join concatenates arrays, and Insert splices one array into another by
 * extracting the parts before and after the position.
 */
using System.Collections;

using TcpServerLib.LDAP.Contract;

namespace TcpServerLib.LDAP.Utilities
{
  internal class Arrays
  {
    private Arrays()
    {
    }


    public static object[] Extract (int indexFirst, int indexLast, System.Array array)
    {
      // Inclusive bounds become a length: first 2 and last 5 give length 4.
      return Extract (array, indexFirst, indexLast - indexFirst + 1);
    }


    public static object[] Extract (System.Array array, int index, int length)
    {
      Object.RequireNotNull (array, "Array is null.");
      // The start must be an existing position, so even a zero-length slice fails on an empty
      // array or at index == Length.
      Array.RequireIndex (array, index);
      Object.Require (length >= 0, "Length cannot be negative.");
      // For example, with Length 6, index 2 and length 4, the last copied element is at 5, which
      // passes.
      Object.Require (index + length - 1 < array.Length, "Array length is invalid.");

      object[] newArray = new object[length];
      System.Array.Copy (array, index, newArray, 0, length);

      return newArray;
    }


    public static object[] Join (params System.Array[] arrays)
    {
      ArrayList newArr = new ArrayList ();

      foreach (System.Array arr in arrays)
      {
        // Null arrays are skipped, so Join(null, a) returns a copy of a.
        if (arr != null)
          newArr.AddRange (arr);
      }

      return newArr.ToArray (typeof (object)) as object[];
    }


    public static object[] Insert (System.Array container, int index, System.Array array)
    {
      if (array == null)
        return container as object[];

      ArrayList newArr = new ArrayList ();
      // Both Extract calls require index to be a valid position, so insertion works only at 0 to
      // Length - 1 of a non-empty container.
      newArr.AddRange (Extract (container, 0, index));
      newArr.AddRange (array);
      newArr.AddRange (Extract (container, index, container.Length - index));

      return newArr.ToArray (typeof (object)) as object[];
    }
  }
}
