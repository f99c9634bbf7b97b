/*
 * Shows one _Condition in a dialog: its header keys as a checked list, its text, two radio groups
 * for match and comparison type, and three flag boxes. The constructor loads every control from
 * the condition passed in. OK runs accept, which refuses empty text and otherwise builds a new
 * _Condition from the controls into Condition and closes with OK. The caller reads Condition only
 * after an OK result; after Cancel it stays null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoVel;
using RennoVel.BizFilter;

namespace SsAddin.Forms.Filter
{
	/// <summary>
	/// Edits one condition of a target folder's condition tree. The result is a new condition, so the
	/// one passed in stays as it was when the dialog is cancelled.
	/// </summary>
	public class FormCondition : Form
	{
		private readonly BizLogic logic;
		/// <summary>
		/// CheckOnClick lets one click toggle a key's check mark instead of first selecting the
		/// row.
		/// </summary>
		private readonly CheckedListBox keysBox = new CheckedListBox { Bounds = new Rectangle(12, 32, 170, 290), CheckOnClick = true };
		private readonly TextBox textBox = new TextBox { Bounds = new Rectangle(196, 32, 460, 23) };
		private readonly List<RadioButton> matchButtons = new List<RadioButton>();
		private readonly List<RadioButton> comparisonButtons = new List<RadioButton>();
		private readonly CheckBox ignoreCaseBox = new CheckBox { Text = "Ignore case", Bounds = new Rectangle(196, 215, 460, 24) };
		private readonly CheckBox notExistBox = new CheckBox { Text = "Not exist", Bounds = new Rectangle(196, 243, 460, 24) };
		private readonly CheckBox regExpBox = new CheckBox { Text = "Regular expression", Bounds = new Rectangle(196, 271, 460, 24) };

		/// <summary>
		/// Set only by accept, to a fresh object; null until OK succeeds.
		/// </summary>
		public _Condition Condition { get; private set; }

		public FormCondition(BizLogic logic, _Condition condition)
		{
			this.logic = logic;
			Name = "FormCondition";
			Text = "Condition";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(668, 372);

			foreach (string key in _FolderRule.HeadersPartList)
			{
				// Every key of HeadersPartList is listed and checked when the condition already
				// holds it; a key the condition holds that is not in that list is not shown, and
				// it is dropped on OK because accept takes only the checked items.
				keysBox.Items.Add(key, condition.Keys.Contains(key));
			}
			// SetRadioGroup and RadioGroupValue work on the lists filled here, with the enum
			// values passed as ints, so the order of the texts is tied to those values.
			var match = radioGroup("Match type", 65, matchButtons, "String", "Mail address", "Domain", "Host");
			var comparison = radioGroup("Comparison", 140, comparisonButtons, "Partial match", "Perfect match", "Word");
			BizLogic.SetRadioGroup(matchButtons, (int)condition.MatchType);
			BizLogic.SetRadioGroup(comparisonButtons, (int)condition.ComparisonType);
			textBox.Text = condition.Text;
			ignoreCaseBox.Checked = condition.IgnoreCase;
			notExistBox.Checked = condition.NotExist;
			// A stored RegExp flag is loaded even when the box is disabled, and accept writes the
			// box back unchanged, so editing without that licence keeps the flag.
			regExpBox.Checked = condition.RegExp;
			// Regular expressions need a licence that allows them.
			regExpBox.Enabled = BizLogic.ENABLE_REGEXP;

			// OK has no DialogResult of its own, so the dialog stays open unless accept sets one.
			var ok = new Button { Text = "OK", Bounds = new Rectangle(480, 334, 85, 28) };
			var cancel = new Button { Text = "Cancel", Bounds = new Rectangle(571, 334, 85, 28), DialogResult = DialogResult.Cancel };
			ok.Click += (s, e) => accept();
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] {
				new Label { Text = "Keys:", Bounds = new Rectangle(12, 12, 170, 20) }, keysBox,
				new Label { Text = "Text:", Bounds = new Rectangle(196, 12, 460, 20) }, textBox,
				match, comparison, ignoreCaseBox, notExistBox, regExpBox, ok, cancel });
			Load += (s, e) => this.logic.OnFormLoad(this);
			FormClosed += (s, e) => this.logic.OnFormClosed(this);
		}

		private static GroupBox radioGroup(string title, int top, List<RadioButton> buttons, params string[] texts)
		{
			var group = new GroupBox { Text = title, Bounds = new Rectangle(196, top, 460, 65) };
			for (int i = 0; i < texts.Length; i++)
			{
				// Buttons sit 112 pixels apart from x = 10: the third starts at 234, and a fourth
				// would end at 456, just inside the 460-wide group.
				var radio = new RadioButton { Text = texts[i], Bounds = new Rectangle(10 + i * 112, 28, 110, 24) };
				buttons.Add(radio);
				group.Controls.Add(radio);
			}
			return group;
		}

		private void accept()
		{
			// Empty text is refused with a warning; the dialog stays open and Condition stays
			// null.
			if (string.IsNullOrEmpty(textBox.Text))
			{
				MessageBox.Show(logic.tr("Enter the condition text."), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Built new rather than written into the condition passed in, so that one stays
			// unchanged until the caller swaps it in.
			Condition = new _Condition
			{
				Keys = keysBox.CheckedItems.Cast<string>().ToList(),
				Text = textBox.Text,
				MatchType = (EStrMatchType)BizLogic.RadioGroupValue(matchButtons),
				ComparisonType = (EStrComparisonType)BizLogic.RadioGroupValue(comparisonButtons),
				IgnoreCase = ignoreCaseBox.Checked,
				NotExist = notExistBox.Checked,
				RegExp = regExpBox.Checked,
			};
			DialogResult = DialogResult.OK;
		}
	}
}
