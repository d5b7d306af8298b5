/*
 * Serializable record of four strings, each starting empty: a field's name, description, type and
 * default value.
 */
using System;
namespace ZallaLio.RemoteInterface.DataClasses
{
  [Serializable]
  public class GlobalUpdateField
  {
    public string name = "";
    public string description = "";
    public string type = "";
    public string defaultValue = "";

    /// <summary>
    /// Generic serializable class constructor
    /// </summary>
    public GlobalUpdateField()
    {
    }
  }
}
