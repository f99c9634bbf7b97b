/*
 * Lays out, in code, a fixed-size modal dialog that collects one cross filter rule for a given
 * account and folder, and exposes what was entered through read-only properties for the caller to
 * read after the dialog closes with OK. The constructor builds the controls, preselects the mail
 * address match type and proposes the folder's display name as the rule name. The OK handler keeps
 * the dialog open until CanAccept passes. BizLogic supplies the translated warning text, the radio
 * group helpers and the load and close hooks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RennoVel;
using RennoVel.BizFilter;

namespace SsAddin.Forms.Filter
{
	/// <summary>
	/// Cross filter dialog: one rule that files mail from the text (Inbox) and mail to it (Sent Items)
	/// into the chosen folder. BizLogic.insertXrossRule builds the rules from the properties.
	/// </summary>
	public class FormXrossFilter : Form
	{
		private readonly BizLogic logic;
		private readonly TextBox nameBox = new TextBox { Bounds = new Rectangle(130, 60, 330, 23) };
		private readonly TextBox textBox = new TextBox { Bounds = new Rectangle(130, 210, 330, 23) };
		private readonly CheckBox disabledBox = new CheckBox { Text = "Disabled", Bounds = new Rectangle(130, 90, 110, 24) };
		private readonly CheckBox copyBox = new CheckBox { Text = "Copy", Bounds = new Rectangle(240, 90, 110, 24) };
		private readonly CheckBox openedBox = new CheckBox { Text = "Mark as read", Bounds = new Rectangle(350, 90, 120, 24) };
		private readonly List<RadioButton> matchButtons = new List<RadioButton>();

		public string RuleName => nameBox.Text;
		public bool Disabled => disabledBox.Checked;
		public bool Copy => copyBox.Checked;
		public bool Opened => openedBox.Checked;
		/// <summary>
		/// The int from RadioGroupValue is cast straight to EStrMatchType, the same mapping
		/// SetRadioGroup is given in the constructor, so the order of the radio buttons and the
		/// enum values have to agree.
		/// </summary>
		public EStrMatchType MatchType => (EStrMatchType)BizLogic.RadioGroupValue(matchButtons);
		public string MatchText => textBox.Text;

		public FormXrossFilter(BizLogic logic, int accountIndex, _FolderInfo folder)
		{
			this.logic = logic;
			Name = "FormXrossFilter";
			Text = "Cross filter";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(480, 290);

			var match = new GroupBox { Text = "Match type", Bounds = new Rectangle(12, 125, 456, 75) };
			string[] types = { "String", "Mail address", "Domain", "Host" };
			// Each radio sits 110 pixels right of the previous one: i = 3 puts Host at x = 342,
			// ending at 450 inside the 456-wide group box.
			for (int i = 0; i < types.Length; i++)
			{
				var radio = new RadioButton { Text = types[i], Bounds = new Rectangle(12 + i * 110, 30, 108, 24) };
				matchButtons.Add(radio);
				match.Controls.Add(radio);
			}
			BizLogic.SetRadioGroup(matchButtons, (int)EStrMatchType.MAILADDRESS);
			nameBox.Text = folder.DisplayName;

			var ok = new Button { Text = "OK", Bounds = new Rectangle(292, 250, 85, 28) };
			var cancel = new Button { Text = "Cancel", Bounds = new Rectangle(383, 250, 85, 28), DialogResult = DialogResult.Cancel };
			// The OK button has no DialogResult of its own, so setting DialogResult here is what
			// closes the form; returning early on a failed check keeps the dialog open with the
			// user's input intact.
			ok.Click += (s, e) =>
			{
				if (!CanAccept(MatchText))
				{
					MessageBox.Show(this.logic.tr("Enter the text to match."), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				DialogResult = DialogResult.OK;
			};
			AcceptButton = ok;
			CancelButton = cancel;
			// accountIndex must be a valid index into AccountList, or the constructor throws
			// before the form is shown; the folder label shows FolderPath, while the rule name box
			// starts with DisplayName.
			Controls.AddRange(new Control[] {
				new Label { Text = "Account:", Bounds = new Rectangle(12, 12, 115, 20) },
				new Label { Text = logic.AccountsManager.AccountList[accountIndex].DisplayName, Bounds = new Rectangle(130, 12, 340, 20) },
				new Label { Text = "Folder:", Bounds = new Rectangle(12, 36, 115, 20) },
				new Label { Text = folder.FolderPath, Bounds = new Rectangle(130, 36, 340, 20) },
				new Label { Text = "Rule name:", Bounds = new Rectangle(12, 63, 115, 20) }, nameBox,
				disabledBox, copyBox, openedBox, match,
				new Label { Text = "Text to match:", Bounds = new Rectangle(12, 213, 115, 20) }, textBox,
				ok, cancel });
			Load += (s, e) => this.logic.OnFormLoad(this);
			FormClosed += (s, e) => this.logic.OnFormClosed(this);
		}

		/// <summary>
		/// The rule needs a text to match: From (Inbox) and To (Sent Items) are compared with it.
		/// </summary>
		public static bool CanAccept(string match_text)
		{
			// Only null and the empty string are refused; a text made only of spaces passes.
			return !string.IsNullOrEmpty(match_text);
		}
	}
}
