using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Seal.STranslator;

namespace Seal.Slogger
{
    /// <summary>
    /// Log levels, most severe first: a line is written when its level is less than or equal to
    /// the logger's LogLevel.
    /// </summary>
    public enum ELogLevel
    {
        ELOG_CRITICAL,
        ELOG_WARNING,
        ELOG_TRACE,
        ELOG_DEBUG
    }

    /// <summary>
    /// A log file kept under a size cap: once the file passes maxSize, only its newest
    /// trimSize bytes (from a line start) are kept.
    /// </summary>
    public class SscLimitLogFileAdapter
    {
        private static readonly Encoding FileEncoding = new UTF8Encoding(false);
        public string FileName { get; private set; }
        private readonly long TrimSize;
        private readonly long MaxSize;

        public SscLimitLogFileAdapter(string filename, long trimSize, long maxSize)
        {
            FileName = Path.GetFullPath(filename);
            TrimSize = trimSize;
            MaxSize = maxSize;
        }

        public void WriteLine(string line)
        {
            lock (this)
            {
                File.AppendAllText(FileName, line + Environment.NewLine, FileEncoding);
                if (new FileInfo(FileName).Length > MaxSize)
                {
                    Trim();
                }
            }
        }

        private void Trim()
        {
            byte[] all = File.ReadAllBytes(FileName);
            int start = (int)Math.Max(0, all.Length - TrimSize);
            // Cut at a line start so no partial line is left at the top.
            while (0 < start && start < all.Length && all[start - 1] != (byte)'\n')
            {
                start++;
            }
            using (var stream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
            {
                stream.Write(all, start, all.Length - start);
            }
        }
    }

    /// <summary>
    /// Writes "yyyy-MM-dd HH:mm:ss TAB LEVEL TAB message" lines through an adapter; lines less
    /// severe than LogLevel are dropped.
    /// </summary>
    public class SscLogger
    {
        private readonly SscLimitLogFileAdapter Adapter;
        public ELogLevel LogLevel { get; set; } = ELogLevel.ELOG_DEBUG;

        public SscLogger(SscLimitLogFileAdapter adapter)
        {
            Adapter = adapter ?? throw new ArgumentNullException(nameof(adapter));
        }

        public void put(string message, ELogLevel level = ELogLevel.ELOG_DEBUG, string member = "", string file = "", int line = 0)
        {
            if (level > LogLevel)
            {
                return;
            }
            string text = (message ?? "").Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
            if (!string.IsNullOrEmpty(member) || !string.IsNullOrEmpty(file))
            {
                text += string.Format(" [{0} {1}:{2}]", member, Path.GetFileName(file ?? ""), line);
            }
            Adapter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + level + "\t" + text);
        }

        public void errorLog(string message) { put(message, ELogLevel.ELOG_CRITICAL); }
        public void commentLog(string message) { put(message, ELogLevel.ELOG_TRACE); }
        public void debugLog(string message) { put(message, ELogLevel.ELOG_DEBUG); }
        public void traceLog(string message) { put(message, ELogLevel.ELOG_TRACE); }
    }

    /// <summary>
    /// Lets the user choose the log level.
    /// </summary>
    public class FormLogLevel : Form
    {
        private readonly ComboBox LevelBox;
        public ELogLevel LogLevel => (ELogLevel)LevelBox.SelectedIndex;

        public FormLogLevel(ELogLevel current, XmlTranslator tr)
        {
            Name = "FormLogLevel";
            Text = "Log level";
            LevelBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(12, 12), Width = 260 };
            LevelBox.Items.AddRange(new object[] { "Critical", "Warning", "Trace", "Debug" });
            DialogFormLayout.Build(this, tr, LevelBox);
            LevelBox.SelectedIndex = (int)current;
        }
    }

    /// <summary>
    /// Shared layout of the small choice dialogs: one control, OK and Cancel.
    /// </summary>
    internal static class DialogFormLayout
    {
        internal static void Build(Form form, XmlTranslator tr, Control choice)
        {
            var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(116, 48) };
            var cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(197, 48) };
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = form.MaximizeBox = false;
            form.ClientSize = new System.Drawing.Size(284, 84);
            form.Controls.AddRange(new Control[] { choice, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            if (tr != null)
            {
                tr.beginGroup(form.Name);
                tr.tr_controls(form);
                if (choice is ComboBox box)
                {
                    for (int i = 0; i < box.Items.Count; i++)
                    {
                        box.Items[i] = tr.tr(box.Items[i].ToString());
                    }
                }
                tr.endGroup();
            }
        }
    }
}
