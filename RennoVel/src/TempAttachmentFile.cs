/*
 * Saves an Outlook attachment to a temporary file and deletes it on Dispose. The constructor gets
 * a working path from a SubstituteDrive over the add-in's work path, keeps only the attachment's
 * file name and checks that it resolves inside that path. A failure there is logged and leaves
 * TemporaryFile null. Dispose deletes the file and then removes the substitute drive.
 */
using System;
using Seal.Slogger;
using Seal.Win32;
using System.IO;

namespace RennoVel
{
    public class TempAttachmentFile : IDisposable
    {
        private AddinLogic Logic;
        private SscLogger Logger;
        private SubstituteDrive Subst;
        public string TemporaryFile { get; protected set; }

        public TempAttachmentFile(AddinLogic logic, Microsoft.Office.Interop.Outlook.Attachment attachment)
        {
            Logic = logic;
            Logger = logic.Logger;

            Subst = new SubstituteDrive(logic.AppWorkPath);
            string path = Subst.substituteDrive();
            string attachment_name = attachment.FileName;

            try
            {
                string file_name = Path.GetFileName(attachment_name);
                // The trailing separator keeps the prefix test exact: without it, "X:\w2\a.txt"
                // would pass StartsWith for base "X:\w".
                string base_dir = Path.GetFullPath(path + Path.DirectorySeparatorChar);
                if (base_dir.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
                {
                    base_dir += Path.DirectorySeparatorChar;
                }
                string full_path = Path.GetFullPath(path + Path.DirectorySeparatorChar + file_name);
                // For example, an attachment named ".." keeps ".." as its file name, resolves to
                // the parent of base_dir and is rejected; the length test rejects a name that
                // resolves to base_dir itself.
                if (string.IsNullOrEmpty(file_name)
                    || full_path.StartsWith(base_dir, StringComparison.OrdinalIgnoreCase) == false
                    || full_path.Length <= base_dir.Length)
                {
                    throw new IOException("Invalid attachment file name : " + attachment_name);
                }
                TemporaryFile = full_path;
                attachment.SaveAsFile(TemporaryFile);
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Failed to save attachment : " + e.Message);
                // A failed save does not throw, so callers must check TemporaryFile for null.
                TemporaryFile = null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (string.IsNullOrEmpty(TemporaryFile) == false)
            {
                try
                {
                    File.Delete(TemporaryFile);
                }
                catch (Exception e)
                {
                    Logic.ErrorLog("Failed to delete temporary file : " + e.Message);
                }
                TemporaryFile = null;
            }

            if (Subst != null)
            {
                // This runs after the delete because TemporaryFile was built on the substituted
                // path; clearing both fields makes a second Dispose do nothing.
                Subst.remove(Subst.DriveNumber);
                Subst = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
