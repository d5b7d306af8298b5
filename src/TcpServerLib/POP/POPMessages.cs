using System;
using System.Collections;

namespace TcpServerLib.POP
{
  /// <summary>
  /// POPMessages class
  /// The messages of one inbox, in order: the first entry is message 1
  /// </summary>
  public class POPMessages
  {
    private ArrayList messages = new ArrayList();   // POPMessage objects

    /// <summary>
    /// The POPMessage objects of the inbox
    /// </summary>
    public ArrayList Messages
    {
      get { return messages; }
    }
  }
}
