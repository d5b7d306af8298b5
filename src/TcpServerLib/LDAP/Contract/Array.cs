/*
 * Checks that an index lies inside an array and throws BadDataException through the Contract
 * Object helpers otherwise.
 */
using System;

namespace TcpServerLib.LDAP.Contract
{
  internal class Array
  {
    private Array()
    {
    }


    public static void RequireIndex (System.Array array, int index)
    {
      RequireIndex (array, index, "Index out of bounds of the array.");
    }


    public static void RequireIndex (System.Array array, int index, string description)
    {
      Object.RequireNotNull (array, "Array is null. " + description);
      // The valid range is 0 to Length - 1, so every index fails on an empty array.
      Object.Require (index >= 0 && index < array.Length, description);
    }
  }
}
