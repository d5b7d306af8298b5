/*
 * One recipient of a spooled message with its status and error text; the Pending default is always
 * replaced by the constructor's argument.
 */
using System;
namespace ZallaLio.RemoteInterface.DataClasses
{
  [Serializable]
  public class SpoolMessageRecipient
  {
    public string address;
    public SpoolMessageRecipientStatus status = SpoolMessageRecipientStatus.Pending;
    public string errorMessage;
    public SpoolMessageRecipient(string address, SpoolMessageRecipientStatus status, string error)
    {
      this.address = address;
      this.status = status;
      errorMessage = error;
    }
  }
}
