/*
 * Appends text lines to one file and recreates that file empty when the logger is built. A failure
 * while setting up disables logging, and write errors are swallowed, so logging problems do not
 * reach the caller.
 */
using System;
using System.IO;

namespace RennoVel
{
  public class LocalLogger
  {
    public bool Enabled { get; private set; }

    internal string Filename { get; private set; }

    public LocalLogger(string filename)
    {
      this.Enabled = false;
      try
      {
        string directoryName = Path.GetDirectoryName(filename);
        if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
          Directory.CreateDirectory(directoryName);
        this.Filename = filename;
        // Deleting the old file means each logger instance starts from an empty log.
        if (File.Exists(filename))
          File.Delete(filename);
        this.Enabled = true;
      }
      catch
      {
        this.Enabled = false;
      }
    }

    public void WriteLine(string msg)
    {
      if (!this.Enabled)
        return;
      StreamWriter streamWriter = null;
      try
      {
        if (this.Filename != null)
        {
          // Opened in append mode for each line and closed in finally, so the file is not held
          // open between writes.
          streamWriter = new StreamWriter(this.Filename, true);
          streamWriter.WriteLine(msg);
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        streamWriter?.Close();
      }
    }
  }
}
