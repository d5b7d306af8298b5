/*
 * A message count and the messages, which start as an empty array.
 */
using System;
namespace ZallaLio.RemoteInterface.DataClasses
{
  [Serializable]
  public class SpoolListData
  {
    public int messageCount;
    public SpoolMessageData[] messages = new SpoolMessageData[0];
  }
}
