using System;
namespace ZallaLio.RemoteInterface.DataClasses
{
  /// <summary>
  /// The data describing a single IP access object
  /// </summary>
  [Serializable]
  public class IPAccessData
  {
    /// <summary>
    /// Fields start as empty strings and BlackList so an instance made by the empty constructor is
    /// still a complete deny rule.
    /// </summary>
    protected string _address = "";
    protected IPAccessDataType _type = IPAccessDataType.BlackList;
    protected string _description = "";
		
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="Address"></param>
    /// <param name="Description"></param>
    /// <param name="Type"></param>
    public IPAccessData(string Address, string Description, IPAccessDataType Type)
    {
      // The constructor stores its arguments as given, with no check of the address format and no
      // null replacement for the description.
      _address = Address;
      _description = Description;
      _type = Type;
    }

    /// <summary>
    /// Empty constructor for serialization
    /// </summary>
    public IPAccessData()
    {
    }

    /// <summary>
    /// The address to affect, either IP in dotted decimal form or domain format
    /// </summary>
    public string address
    {
      get
      {
        return _address;
      }
      set
      {
        _address = value;
      }
    }

    /// <summary>
    /// The type of IP access (blacklist='deny', whitelist='allow')
    /// </summary>
    public IPAccessDataType type
    {
      get
      {
        return _type;
      }
      set
      {
        _type = value;
      }
    }

    /// <summary>
    /// A description, mainly used for administration
    /// </summary>
    public string description
    {
      get
      {
        return _description;
      }
      set
      {
        _description = value;
      }
    }

    /// <summary>
    /// ToString version of this class
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Any type other than BlackList is shown as allow, so a type added later to the enum would
      // also display as "(allow)".
      return (type == IPAccessDataType.BlackList ? address + " (deny)" : address + " (allow)");
    }


  	public string Address { get { return address; } set { address = value; } }
  	public IPAccessDataType DataType { get { return type; } set { type = value; } }
  	public string Description { get { return description; } set { description = value; } }
  }
}
