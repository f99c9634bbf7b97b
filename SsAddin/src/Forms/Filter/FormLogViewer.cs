using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SsAddin.Forms.Filter
{
	/// <summary>
	/// Lists Filtering.log, newest first. OK on a filtering entry returns the IDs of the mail and of
	/// the folder it was filed into; BizLogic.actionFilteringLog then jumps to that mail.
	/// </summary>
	public class FormLogViewer : Form
	{
		/// <summary>
		/// One log line. The IDs, subject and destination are set only for entries written by FLog.
		/// </summary>
		public class LogEntry
		{
			public string Time, Level, Message, Subject, Destination, ItemEntryId, FolderEntryId;
		}

		private readonly BizLogic logic;
		private readonly ListView list = new ListView { Bounds = new Rectangle(12, 12, 776, 380), View = View.Details,
			FullRowSelect = true, MultiSelect = false, HideSelection = false };
		private readonly Button ok = new Button { Text = "OK", Bounds = new Rectangle(612, 402, 85, 28), Enabled = false };

		public string ItemEntryId { get; private set; }
		public string FolderEntryId { get; private set; }

		public FormLogViewer(BizLogic logic)
		{
			this.logic = logic;
			Name = "FormLogViewer";
			Text = "Filtered log";
			MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(800, 440);
			list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			list.Columns.Add("Time", 130);
			list.Columns.Add("Kind", 70);
			list.Columns.Add("Message", 200);
			list.Columns.Add("Subject", 180);
			list.Columns.Add("Destination", 190);
			var cancel = new Button { Text = "Close", Bounds = new Rectangle(703, 402, 85, 28), DialogResult = DialogResult.Cancel,
				Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			ok.Click += (s, e) => accept();
			list.DoubleClick += (s, e) => accept();
			list.SelectedIndexChanged += (s, e) => ok.Enabled = selected()?.ItemEntryId != null;
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { list, ok, cancel });
			Load += (s, e) =>
			{
				this.logic.OnFormLoad(this);
				fill();
			};
			FormClosed += (s, e) => this.logic.OnFormClosed(this);
		}

		private LogEntry selected()
		{
			return list.SelectedItems.Count == 1 ? list.SelectedItems[0].Tag as LogEntry : null;
		}

		private void accept()
		{
			var entry = selected();
			if (entry?.ItemEntryId == null) return;
			ItemEntryId = entry.ItemEntryId;
			FolderEntryId = entry.FolderEntryId;
			DialogResult = DialogResult.OK;
		}

		private void fill()
		{
			string file = logic.FilteringLogFile;
			if (file == null || !File.Exists(file)) return;
			// FLog translated its labels when it wrote them; the prefixes before "{0}" find them again.
			string subject = prefix(logic.tr("Subject: {0}")), destination = prefix(logic.tr("Destination folder: {0}"));
			// The logger may hold the file open, so it is read with sharing.
			using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					var entry = ParseLine(line, subject, destination);
					if (entry == null) continue;
					string kind = entry.ItemEntryId != null ? "Filtered"
						: entry.Level == "ELOG_CRITICAL" ? "Error" : entry.Level == "ELOG_WARNING" ? "Warning" : "Information";
					var item = new ListViewItem(new[] { entry.Time, logic.tr(kind), entry.Message, entry.Subject, entry.Destination }) { Tag = entry };
					if (entry.Level == "ELOG_CRITICAL") item.ForeColor = Color.Red;
					list.Items.Insert(0, item);
				}
			}
		}

		private static string prefix(string format)
		{
			int end = format.IndexOf("{0}");
			return end < 0 ? format : format.Substring(0, end);
		}

		/// <summary>
		/// Splits "time TAB level TAB message". A filtering entry's message is
		/// "FILTER_LOG_SIGNATURE, item ID, folder ID, message, [subject_prefix]subject, [destination_prefix]path";
		/// the subject and the path may hold ", " themselves. Lines of another shape give null.
		/// </summary>
		public static LogEntry ParseLine(string line, string subject_prefix, string destination_prefix)
		{
			string[] cols = line.Split(new[] { '\t' }, 3);
			if (cols.Length < 3) return null;
			var entry = new LogEntry { Time = cols[0], Level = cols[1], Message = cols[2] };
			string[] fields = cols[2].Split(new[] { ", " }, 4, StringSplitOptions.None);
			if (fields.Length == 4 && fields[0] == BizLogic.FILTER_LOG_SIGNATURE)
			{
				entry.ItemEntryId = fields[1];
				entry.FolderEntryId = fields[2];
				string rest = fields[3];
				int s = rest.IndexOf(", " + subject_prefix);
				int d = rest.LastIndexOf(", " + destination_prefix);
				if (0 <= s && s < d)
				{
					entry.Message = rest.Substring(0, s);
					entry.Subject = rest.Substring(s + 2 + subject_prefix.Length, d - s - 2 - subject_prefix.Length);
					entry.Destination = rest.Substring(d + 2 + destination_prefix.Length);
				}
				else
				{
					entry.Message = rest;
				}
			}
			return entry;
		}
	}
}
