using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SsSettings
{
    /// <summary>
    /// Settings of type T kept as an XML file. The file is read at construction; a missing or
    /// unreadable file leaves new T() in data and the reason in ErrorMessage.
    /// </summary>
    public class SsSettings<T> where T : new()
    {
        /// <summary>
        /// Fallback reader for a file text the normal reader cannot read; returns null when it
        /// cannot read it either.
        /// </summary>
        public delegate T FTryDeserialize(string text);

        protected T data;
        protected readonly string FileName;
        private readonly FTryDeserialize TryDeserialize;

        public T Data { get => data; set => data = value; }
        public string ErrorMessage { get; protected set; }

        public SsSettings(string filename) : this(filename, null)
        {
        }

        protected SsSettings(string filename, FTryDeserialize tryDeserialize)
        {
            FileName = filename;
            TryDeserialize = tryDeserialize;
            data = new T();
            Read();
        }

        public virtual bool Check()
        {
            return data != null;
        }

        /// <summary>
        /// Reloads the file into data and checks it; on failure data is new T().
        /// </summary>
        public virtual bool Read()
        {
            string text = null;
            try
            {
                text = File.ReadAllText(FileName, Encoding.UTF8);
                using (var reader = new StringReader(DecodeText(text)))
                {
                    data = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                T fallback = default(T);
                try
                {
                    fallback = text != null && TryDeserialize != null ? TryDeserialize(text) : default(T);
                }
                catch (Exception)
                {
                }
                if (fallback == null)
                {
                    ErrorMessage = e.Message;
                    data = new T();
                    Check();
                    return false;
                }
                data = fallback;
            }
            return Check();
        }

        /// <summary>
        /// Calls BeforeWrite and saves data, creating the folder when needed.
        /// </summary>
        public virtual bool Write()
        {
            try
            {
                BeforeWrite();
                string folder = Path.GetDirectoryName(Path.GetFullPath(FileName));
                Directory.CreateDirectory(folder);
                using (var writer = new Utf8StringWriter())
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, data);
                    File.WriteAllText(FileName, EncodeText(writer.ToString()), Encoding.UTF8);
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return false;
            }
        }

        protected virtual void BeforeWrite()
        {
        }

        /// <summary>
        /// The XML held in the file's text.
        /// </summary>
        protected virtual string DecodeText(string fileText)
        {
            return fileText;
        }

        /// <summary>
        /// The file's text for the XML.
        /// </summary>
        protected virtual string EncodeText(string xml)
        {
            return xml;
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }

    /// <summary>
    /// SsSettings whose file is AES-encrypted, with a key made from the library's own secret
    /// and the file name, so the file cannot be edited by hand.
    /// </summary>
    public class SsEncryptSettings<T> : SsSettings<T> where T : new()
    {
        private static readonly byte[] Secret = Encoding.UTF8.GetBytes("SsSettings.SsEncryptSettings/7c1f3a9e");

        public SsEncryptSettings(string filename, FTryDeserialize tryDeserialize) : base(filename, tryDeserialize)
        {
        }

        private byte[] Key()
        {
            using (var sha = SHA256.Create())
            {
                var name = Encoding.UTF8.GetBytes(Path.GetFileName(FileName).ToLowerInvariant());
                return sha.ComputeHash(Secret.Concat(name).ToArray());
            }
        }

        /// <summary>
        /// The file holds base64 of IV followed by the cipher text.
        /// </summary>
        protected override string DecodeText(string fileText)
        {
            byte[] all = Convert.FromBase64String(fileText);
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Key(), all.Take(16).ToArray()))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(all, 16, all.Length - 16));
            }
        }

        protected override string EncodeText(string xml)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(xml);
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
                }
            }
        }
    }

    public class SettingEventArgs : EventArgs
    {
        public string Message { get; }
        public bool Flag { get; }

        public SettingEventArgs() { }
        public SettingEventArgs(string message) { Message = message; }
        public SettingEventArgs(string message, bool flag) { Message = message; Flag = flag; }
    }

    public delegate void SettingEventHandler(object sender, SettingEventArgs e);
    public delegate void SettingFinishedHandler(object sender, SettingEventArgs e);

    /// <summary>
    /// A value kept by reference inside settings.
    /// </summary>
    public class SsType<T>
    {
        public T Value { get; set; }

        public SsType() { }
        public SsType(T value) { Value = value; }
    }

    /// <summary>
    /// Keeps forms' bounds in a folder, one file per form name.
    /// </summary>
    public class FormPositionKeeper
    {
        private readonly string Folder;

        public FormPositionKeeper(string folder)
        {
            Folder = folder;
        }

        private string PositionFile(Form form) => Path.Combine(Folder, form.Name + ".position");

        /// <summary>
        /// Applies the saved bounds when there are any and they are on a screen.
        /// </summary>
        public void Restore(Form form)
        {
            try
            {
                string file = PositionFile(form);
                if (!File.Exists(file))
                {
                    return;
                }
                var v = File.ReadAllText(file).Split(',').Select(int.Parse).ToArray();
                var bounds = new Rectangle(v[0], v[1], v[2], v[3]);
                if (bounds.Width > 0 && bounds.Height > 0 && Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(bounds)))
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Bounds = bounds;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the form's normal bounds.
        /// </summary>
        public void Regist(Form form)
        {
            try
            {
                var b = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
                Directory.CreateDirectory(Folder);
                File.WriteAllText(PositionFile(form), string.Format("{0},{1},{2},{3}", b.X, b.Y, b.Width, b.Height));
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Keeper of list view layouts, in the same folder as the form positions.
    /// </summary>
    public class ListViewKeeper
    {
        public string Folder { get; private set; }

        public ListViewKeeper(string folder)
        {
            Folder = folder;
        }
    }
}
