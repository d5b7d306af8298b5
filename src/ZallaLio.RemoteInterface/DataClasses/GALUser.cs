using System;
namespace ZallaLio.RemoteInterface.DataClasses
{
  /// <summary>
  /// Describes a single contact as LDAP sees a contact within the GAL for ZallaLio.
  /// </summary>
  [Serializable]
  public class GALUser : IComparable<GALUser>
  {
    /// <summary>
    /// Fields start empty so sorting and display code do not meet null unless a caller assigns it.
    /// </summary>
    private string _fullName = string.Empty;
    private string _guid = string.Empty;
    private string _displayAs = string.Empty;
    private string _email = string.Empty;
    /// <summary>
    /// Defaults to false, so a user is visible through LDAP unless this is set explicitly.
    /// </summary>
    private bool _hideFromLdap;

    /// <summary>
    /// The contact's full name
    /// </summary>
    public string FullName
    {
      get
      {
        return _fullName;
      }
      set
      {
        _fullName = value;
      }
    }

    /// <summary>
    /// The contact's display name as it would show it in an email
    /// </summary>
    public string DisplayAs
    {
      get
      {
        return _displayAs;
      }
      set
      {
        _displayAs = value;
      }
    }

    /// <summary>
    /// The guid and email under the names the newer pages use
    /// </summary>
    public string Guid { get { return _guid; } set { _guid = value; } }
    public string Email { get { return _email; } set { _email = value; } }

    /// <summary>
    /// The unique GUID stored for this contact's primary email address in the GAL
    /// </summary>
    public string guid
    {
      get
      {
        return _guid;
      }
      set
      {
        _guid = value;
      }
    }

    /// <summary>
    /// The contact's email address
    /// </summary>
    public string email
    {
      get
      {
        return _email;
      }
      set
      {
        _email = value;
      }
    }

    /// <summary>
    /// Whether or not we should hide this contact from LDAP
    /// </summary>
    public bool HideFromLdap
    {
      get
      {
        return _hideFromLdap;
      }
      set
      {
        _hideFromLdap = value;
      }
    }

    /// <summary>
    /// Constructor for serializable classes
    /// </summary>
    public GALUser()
    {
    }

    /// <summary>
    /// Creates an instance of the GALUser class
    /// </summary>
    /// <param name="DisplayName"></param>
    /// <param name="EmailAddress"></param>
    public GALUser(string DisplayName, string EmailAddress)
    {
      // The full name and guid are left empty here and must be set separately.
      _displayAs = DisplayName;
      _email = EmailAddress;
    }

    /// <summary>
    /// Allows us to sort a list of GAL users by display name
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public int CompareTo(GALUser other)
    {
      // string.Compare accepts nulls and sorts them first, but a null other throws a
      // NullReferenceException.
      return string.Compare(DisplayAs, other.DisplayAs);
    }

  }
}
