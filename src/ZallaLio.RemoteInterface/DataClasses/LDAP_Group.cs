/*
 * Read-only after construction: the constructor stores five values and each property returns one;
 * the domains array is kept by reference, so later changes by the caller show through Domains.
 */
using System;
namespace ZallaLio.RemoteInterface.DataClasses
{
  [Serializable]
  public class LDAP_Group
  {
    public LDAP_Group(string uid, string name, string password, string[] domains, string comment)
    {
      m_uid = uid;
      m_name = name;
      m_password = password;
      m_domains = domains;
      m_comment = comment;
    }

    public string UniqueID { get { return m_uid; } }
    public string Name { get { return m_name; } }
    public string Comment { get { return m_comment; } }
    public string Password { get { return m_password; } }
    public string[] Domains { get { return m_domains; } }

    string m_uid;
    string m_name;
    string m_password;
    string[] m_domains;
    string m_comment;
  }
}
