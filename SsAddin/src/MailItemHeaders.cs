using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace SsAddin
{
    /// <summary>Transport headers of a mail item.</summary>
    public static class MailItemHeaders
    {
        /// <summary>The raw transport headers, or null when the item has none.</summary>
        public static string HeaderString(this MailItem item)
        {
            PropertyAccessor accessor = item.PropertyAccessor;
            try
            {
                object headers = accessor.GetProperty(RennoVel.Globals.SchemaMailItemHeaders);
                return headers?.ToString();
            }
            catch (COMException)
            {
                // Mail sent or made locally has no transport headers.
                return null;
            }
            finally
            {
                if (accessor != null && Marshal.IsComObject(accessor)) Marshal.ReleaseComObject(accessor);
            }
        }

        /// <summary>Every value of the named header, continuation lines unfolded.</summary>
        public static string[] Headers(this MailItem item, string name)
        {
            var values = new List<string>();
            string headers = item.HeaderString();
            if (string.IsNullOrEmpty(headers)) return values.ToArray();
            foreach (string line in Regex.Replace(headers, @"\r?\n(?=[ \t])", "").Split('\n'))
            {
                if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
                {
                    values.Add(line.Substring(name.Length + 1).Trim());
                }
            }
            return values.ToArray();
        }
    }
}
