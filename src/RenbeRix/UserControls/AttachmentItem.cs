/*
 * Holds one attachment's name, path, size, content ID and link as public fields.
 */
using System.Web;

namespace RenbeRix.UserControls
{
  public class AttachmentItem
  {
    public int size;
    public string filePath = string.Empty;
    public string fileName = string.Empty;
    public string link = string.Empty;
    public string contentID = string.Empty;
    public AttachmentItem(string filePath, string fileName, int size, string contentID, string link)
    {
      this.fileName = fileName;
      this.filePath = filePath;
      this.size = size;
      this.contentID = contentID;
      this.link = link;
    }
    public override string ToString()
    {
      // This writes fileName before filePath, unlike the constructor's argument order, and ends
      // every field with a newline, giving five lines and a trailing line break.
      return string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n", new object[] { fileName, filePath, size, contentID, link });
    }
  }
}
