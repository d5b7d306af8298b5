/*
 * Checks that the application can read, write and delete files in its App_Data folder. It reads
 * the page permissions list, writes a test file and then deletes that same file. It reports
 * success only when all three tests pass.
 */
using System;
using System.Web;
using System.IO;
using EvbeDex.Web;

namespace RenbeRix.HelperClasses
{
  public class FolderPermissions
  {
    public static bool CheckFolderPermissions()
    {
      String readFile = WebPath.PhysicalAppPath + "App_Data\\PagePermissions.txt";
      String writeFile = WebPath.PhysicalAppPath + "App_Data\\TestFile-DeleteMe.txt";
      String deleteFile = WebPath.PhysicalAppPath + "App_Data\\TestFile-DeleteMe.txt";

      bool canRead = false;
      bool canWrite = false;
      bool canDelete = false;
      RunTests(readFile, writeFile, deleteFile, out canRead, out canWrite, out canDelete);

      if (canRead && canWrite)
        return canDelete;

      return false;
    }

    /// <summary>
    /// Each test runs in its own try block, so a failure only leaves its flag false, and the later
    /// tests still run.
    /// </summary>
    public static void RunTests(string readFile, string writeFile, string deleteFile, out bool canRead, out bool canWrite, out bool canDelete)
    {
      canRead = false;
      canWrite = false;
      canDelete = false;

      try // Try to read a file
      {
        using (StreamReader reader = new StreamReader(readFile))
        {
        }
        canRead = true;
      }
      catch { }

      try // Try to write a file
      {
        using (StreamWriter writer = new StreamWriter(writeFile))
        {
          writer.WriteLine("This is a test file.  Feel free to delete it.");
        }
        canWrite = true;
      }
      catch { }

      try // Try to delete a file
      {
        // File.Delete does not throw for a missing file, so this can pass even when the write
        // failed.
        File.Delete(deleteFile);
        canDelete = true;
      }
      catch { }
    }
  }
}
