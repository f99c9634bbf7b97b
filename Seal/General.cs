using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Seal.General
{
    public static class Common
    {
        private static readonly string[] ExecutableExtensions =
        {
            ".exe", ".com", ".bat", ".cmd", ".scr", ".pif", ".msi", ".msp", ".cpl", ".hta", ".jar",
            ".vbs", ".vbe", ".js", ".jse", ".wsf", ".wsh", ".ps1", ".lnk", ".reg", ".application"
        };

        /// <summary>
        /// Form content whose field names are the lambdas' parameter names and whose values are
        /// their results, e.g. CreatePostContent(oem => company, code => key).
        /// </summary>
        public static HttpContent CreatePostContent(params Expression<Func<object, object>>[] fields)
        {
            return new FormUrlEncodedContent(fields.Select(field =>
                new KeyValuePair<string, string>(field.Parameters[0].Name, field.Compile()(null)?.ToString() ?? "")));
        }

        /// <summary>
        /// True when opening the file would run it.
        /// </summary>
        public static bool CheckFileExecutable(string path)
        {
            string ext = Path.GetExtension(path ?? "").ToLowerInvariant();
            return ExecutableExtensions.Contains(ext);
        }
    }

    public static class StringFunc
    {
        /// <summary>
        /// Lower-case hex SHA-1 of the UTF-8 text (40 characters), the same on every run.
        /// </summary>
        public static string StringHash(string text)
        {
            using (var sha = SHA1.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }
    }

    /// <summary>
    /// UTF-8 text as base64url ('-' and '_', no padding).
    /// </summary>
    public class Base64UrlEncoder
    {
        private static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

        public string Encode(string text)
        {
            return Convert.ToBase64String(StrictUtf8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The inverse of Encode; throws FormatException when the text is not base64url of UTF-8.
        /// </summary>
        public string Decode(string encoded)
        {
            if (encoded.Any(c => !(char.IsLetterOrDigit(c) && c < 128 || c == '-' || c == '_')))
            {
                throw new FormatException("Invalid base64url text.");
            }
            string base64 = encoded.Replace('-', '+').Replace('_', '/');
            base64 += new string('=', (4 - base64.Length % 4) % 4);
            try
            {
                return StrictUtf8.GetString(Convert.FromBase64String(base64));
            }
            catch (DecoderFallbackException e)
            {
                throw new FormatException("Invalid UTF-8 in base64url text.", e);
            }
        }
    }
}
