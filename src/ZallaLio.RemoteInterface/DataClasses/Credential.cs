/*
 * Holds three strings that the only constructor sets together; the empty-string defaults are
 * always replaced, even by null if a caller passes null.
 */
using System;
namespace ZallaLio.RemoteInterface.DataClasses {
  [Serializable]
  public class Credential {
    public string encryptStr = "";
    public string name = "";
    public string password = "";

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="encryptStr">Encrypted credentials</param>
    /// <param name="name">Name</param>
    /// <param name="password">Password</param>
    public Credential(string encryptStr, string name, string password) {
      this.encryptStr = encryptStr;
      this.name = name;
      this.password = password;
    }
  }
}
