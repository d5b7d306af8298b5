/*
 * Precondition helpers that throw BadDataException carrying a description when a condition is
 * false. The null check and the overloads with a default message all funnel into the same Require.
 */
using System;

namespace TcpServerLib.LDAP.Contract
{
  internal class Object
  {
    private Object()
    {
    }


    public static void Require (bool condition)
    {
      Require (condition, "Description is not available.");
    }


    public static void Require (bool condition, string description)
    {
      if (! condition)
      {
        throw new BadDataException (description);
      }
    }


    public static void RequireNotNull (object @object)
    {
      RequireNotNull (@object, "Object cannot be null.");
    }


    public static void RequireNotNull (object @object, string description)
    {
      Require (@object != null, description);
    }
  }
}
