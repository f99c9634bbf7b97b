/*
 * Lets the user edit the filtering rules of each account in one dialog. On Load, fill calls
 * CopyRules to put copies of every account's rules into the rules list, in the same order as the
 * account combo box. Choosing an account lists its trigger folders, and choosing a trigger folder
 * lists its targets. Choosing a target shows its fields and condition tree in the detail group.
 * Every edit goes straight into the copies, and OK calls SaveRules, which swaps them into the
 * accounts and writes each rule file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RennoVel;
using RennoVel.BizFilter;
using Seal.Collections;
using Seal.Slogger;
using SsAddin.Logic.Filter;

namespace SsAddin.Forms.Filter
{
	/// <summary>
	/// Edits the rules of every account: per trigger folder its target folders in priority order,
	/// each with its flags and condition tree. The dialog works on copies; OK puts them in place and
	/// saves them, Cancel leaves the rules and their files as they were.
	/// </summary>
	public class FormFilteringManager : Form
	{
		private readonly BizLogic logic;
		/// <summary>
		/// Index i belongs to AccountList[i] and to accountBox item i, since fill builds both from
		/// the same list in the same order.
		/// </summary>
		private readonly List<_AccountRule> rules = new List<_AccountRule>(); // working copies, one per account
		private readonly ComboBox accountBox = new ComboBox { Bounds = new Rectangle(110, 12, 250, 23), DropDownStyle = ComboBoxStyle.DropDownList };
		/// <summary>
		/// DisplayMember shows each _FolderInfo's DisplayName while SelectedItem keeps the object,
		/// which currentRule uses as the key into FilterRules.
		/// </summary>
		private readonly ComboBox triggerBox = new ComboBox { Bounds = new Rectangle(500, 12, 172, 23), DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "DisplayName" };
		private readonly ListView targetList = new ListView { Bounds = new Rectangle(12, 45, 660, 180), View = View.Details,
			FullRowSelect = true, MultiSelect = false, HideSelection = false };
		/// <summary>
		/// Stays empty when MAX_RULES is 0 or less, which means no limit.
		/// </summary>
		private readonly Label limitLabel = new Label { Bounds = new Rectangle(12, 230, 756, 20) };
		private readonly GroupBox detail = new GroupBox { Text = "Target folder", Bounds = new Rectangle(12, 255, 756, 290) };
		private readonly TextBox nameBox = new TextBox { Bounds = new Rectangle(110, 22, 250, 23) };
		private readonly TextBox subFolderBox = new TextBox { Bounds = new Rectangle(480, 22, 260, 23) };
		private readonly CheckBox disabledBox = new CheckBox { Text = "Disabled", Bounds = new Rectangle(110, 52, 120, 24) };
		private readonly CheckBox copyBox = new CheckBox { Text = "Copy", Bounds = new Rectangle(230, 52, 120, 24) };
		private readonly CheckBox openedBox = new CheckBox { Text = "Mark as read", Bounds = new Rectangle(350, 52, 150, 24) };
		private readonly TreeView conditionTree = new TreeView { Bounds = new Rectangle(10, 105, 640, 175), HideSelection = false };
		/// <summary>
		/// True while showTarget fills the detail controls, so their change events do not write
		/// back into the target.
		/// </summary>
		private bool loading;

		/// <summary>
		/// Null when no trigger folder is selected; otherwise the copy's rule for that folder,
		/// looked up by the _FolderInfo key.
		/// </summary>
		private _FolderRule currentRule => triggerBox.SelectedItem is _FolderInfo key ? rules[accountBox.SelectedIndex].FilterRules[key] : null;
		/// <summary>
		/// The target is kept in the row's Tag, so it is the same object as the one in the rule's
		/// TargetFolders.
		/// </summary>
		private _TargetFolder currentTarget => targetList.SelectedItems.Count == 1 ? (_TargetFolder)targetList.SelectedItems[0].Tag : null;

		public FormFilteringManager(BizLogic logic)
		{
			this.logic = logic;
			Name = "FormFilteringManager";
			Text = "Filtering manager";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(780, 595);

			targetList.Columns.Add("Name", 130);
			targetList.Columns.Add("Folder", 220);
			targetList.Columns.Add("Disabled", 65);
			targetList.Columns.Add("Copy", 55);
			targetList.Columns.Add("Mark as read", 85);
			targetList.Columns.Add("Sub-folder", 100);
			accountBox.SelectedIndexChanged += (s, e) =>
			{
				// Switching account rebuilds the trigger list; selecting index 0 fires
				// triggerBox's handler, and with no trigger folders fillTargets(0) clears the
				// targets directly.
				triggerBox.Items.Clear();
				foreach (_FolderInfo key in rules[accountBox.SelectedIndex].FilterRules.Keys) triggerBox.Items.Add(key);
				if (triggerBox.Items.Count > 0) triggerBox.SelectedIndex = 0; else fillTargets(0);
			};
			triggerBox.SelectedIndexChanged += (s, e) => fillTargets(0);
			targetList.SelectedIndexChanged += (s, e) => showTarget();
			// All five detail controls share one handler, which copies the whole detail group into
			// the selected target.
			EventHandler changed = (s, e) => targetChanged();
			nameBox.TextChanged += changed;
			subFolderBox.TextChanged += changed;
			disabledBox.CheckedChanged += changed;
			copyBox.CheckedChanged += changed;
			openedBox.CheckedChanged += changed;
			// Double-clicking a condition opens it for editing, like the Edit button.
			conditionTree.NodeMouseDoubleClick += (s, e) => editCondition();

			detail.Controls.AddRange(new Control[] {
				new Label { Text = "Name:", Bounds = new Rectangle(10, 25, 95, 20) }, nameBox,
				new Label { Text = "Sub-folder:", Bounds = new Rectangle(375, 25, 100, 20) }, subFolderBox,
				disabledBox, copyBox, openedBox,
				new Label { Text = "Conditions (alternatives side by side, narrowing below):", Bounds = new Rectangle(10, 85, 640, 20) }, conditionTree,
				button("Add beside...", 660, 105, () => addCondition(false)),
				button("Add under...", 660, 139, () => addCondition(true)),
				button("Edit...", 660, 173, editCondition),
				button("Delete", 660, 207, deleteCondition) });
			// OK has no DialogResult here; save sets it after writing.
			var ok = button("OK", 592, 557, save);
			var cancel = new Button { Text = "Cancel", Bounds = new Rectangle(683, 557, 85, 28), DialogResult = DialogResult.Cancel };
			CancelButton = cancel;
			Controls.AddRange(new Control[] {
				new Label { Text = "Account:", Bounds = new Rectangle(12, 15, 95, 20) }, accountBox,
				new Label { Text = "Trigger folder:", Bounds = new Rectangle(375, 15, 120, 20) }, triggerBox,
				targetList,
				button("Add...", 683, 45, addTarget),
				button("Delete", 683, 79, deleteTarget),
				button("Up", 683, 113, () => moveTarget(-1)),
				button("Down", 683, 147, () => moveTarget(1)),
				limitLabel, detail, ok, cancel });
			Load += (s, e) => { this.logic.OnFormLoad(this); fill(); };
			FormClosed += (s, e) => this.logic.OnFormClosed(this);
		}

		/// <summary>
		/// Every button is 85 by 28 pixels and runs its action on click.
		/// </summary>
		private static Button button(string text, int x, int y, Action action)
		{
			var result = new Button { Text = text, Bounds = new Rectangle(x, y, 85, 28) };
			result.Click += (s, e) => action();
			return result;
		}

		// Filled after the translation of the controls, whose texts the data must not pass through.
		private void fill()
		{
			// A MAX_RULES of 0 or less means no limit, so no notice is shown.
			if (0 < BizLogic.MAX_RULES)
			{
				// Filtering tries only the first MAX_RULES targets of a trigger folder; the rest are greyed.
				limitLabel.Text = string.Format(logic.tr("Only the first {0} target folder(s) of a trigger folder are used with the current license."), BizLogic.MAX_RULES);
			}
			// Adds one copy per account in AccountList order, matching the account items added
			// next.
			rules.AddRange(CopyRules(logic.AccountsManager.AccountList, logic.Logger));
			foreach (var account in logic.AccountsManager.AccountList) accountBox.Items.Add(account.DisplayName);
			// Selecting index 0 fires SelectedIndexChanged, which fills the triggers and targets;
			// with no accounts the target list is just cleared.
			if (accountBox.Items.Count > 0) accountBox.SelectedIndex = 0; else fillTargets(0);
		}

		/// <summary>
		/// Loads every account's rules and returns copies to edit: a folder rule's clone shares its
		/// targets, so they are cloned too.
		/// </summary>
		public static List<_AccountRule> CopyRules(List<AccountRuleInformation> accounts, SscLogger logger)
		{
			var result = new List<_AccountRule>();
			foreach (var account in accounts)
			{
				// Loaded before cloning so the copy is taken from the loaded rules.
				account.AccountRule.LazyLoad(logger);
				var copy = (_AccountRule)account.AccountRule.Clone();
				foreach (var rule in copy.FilterRules.Values)
				{
					// Each target is cloned into a new list, so changes to a target's fields, or
					// replacing its TopCondition, touch only the copy.
					rule.TargetFolders = rule.TargetFolders.ConvertAll(target => (_TargetFolder)target.Clone());
				}
				result.Add(copy);
			}
			return result;
		}

		/// <summary>
		/// Puts the edited copies in place of the accounts' rules and writes every rule file.
		/// </summary>
		public static bool SaveRules(List<AccountRuleInformation> accounts, List<_AccountRule> copies, SscLogger logger)
		{
			bool saved = true;
			// Pairs copies[i] with accounts[i] by position, so the copies must come from CopyRules
			// on the same list in the same order.
			for (int i = 0; i < copies.Count; i++)
			{
				accounts[i].AccountRule.FilterRules = copies[i].FilterRules;
				// &= evaluates Save every time, so one failed file does not stop the others from
				// being written; the result is false if any one failed.
				saved &= accounts[i].AccountRule.Save(logger);
			}
			return saved;
		}

		/// <summary>
		/// Rebuilds the target rows of currentRule and selects row select if it exists; for
		/// example, 0 on an empty list selects nothing and the detail group is disabled.
		/// </summary>
		private void fillTargets(int select)
		{
			targetList.Items.Clear();
			var rule = currentRule;
			if (rule != null)
			{
				foreach (var target in rule.TargetFolders)
				{
					// Six empty texts create the sub-items that showRow fills by index, one per
					// column.
					var item = new ListViewItem(new string[6]) { Tag = target };
					// Items.Count is the index this row will get, so with MAX_RULES = 3, rows 0 to
					// 2 stay normal and rows from 3 on are greyed.
					if (0 < BizLogic.MAX_RULES && BizLogic.MAX_RULES <= targetList.Items.Count) item.ForeColor = SystemColors.GrayText;
					targetList.Items.Add(item);
					showRow(item);
				}
			}
			// Selecting fires SelectedIndexChanged and so showTarget; the call below also covers
			// the case where nothing is selected.
			if (select < targetList.Items.Count) targetList.Items[select].Selected = true;
			showTarget();
		}

		private void showRow(ListViewItem item)
		{
			var target = (_TargetFolder)item.Tag;
			string[] texts = { target.Name, target.FolderPath, yes(target.Disabled), yes(target.DoCopy), yes(target.Opened), target.SubFolder };
			// Null strings, such as an unset SubFolder, show as empty cells.
			for (int i = 0; i < texts.Length; i++) item.SubItems[i].Text = texts[i] ?? "";
		}

		private string yes(bool value)
		{
			// False shows as an empty cell, so only the set flags stand out.
			return value ? logic.tr("Yes") : "";
		}

		private void showTarget()
		{
			var target = currentTarget;
			loading = true;
			// Disabling the group when nothing is selected also disables its condition buttons, so
			// they never run without a current target.
			detail.Enabled = target != null;
			nameBox.Text = target?.Name ?? "";
			subFolderBox.Text = target?.SubFolder ?? "";
			disabledBox.Checked = target?.Disabled ?? false;
			copyBox.Checked = target?.DoCopy ?? false;
			openedBox.Checked = target?.Opened ?? false;
			conditionTree.SelectedNode = null;
			conditionTree.Nodes.Clear();
			// Starts at the first child: the top element itself only holds the conditions and is
			// not shown.
			if (target != null) addNodes(conditionTree.Nodes, target.TopCondition.FirstChild);
			conditionTree.ExpandAll();
			loading = false;
		}

		private void targetChanged()
		{
			var target = currentTarget;
			// Ignores events raised while showTarget loads the controls; otherwise setting nameBox
			// would copy the previous target's sub-folder and flags into the new one.
			if (loading || target == null) return;
			target.Name = nameBox.Text;
			// An empty box stores null, not an empty string.
			target.SubFolder = subFolderBox.Text.Length == 0 ? null : subFolderBox.Text;
			target.Disabled = disabledBox.Checked;
			target.DoCopy = copyBox.Checked;
			target.Opened = openedBox.Checked;
			showRow(targetList.SelectedItems[0]);
		}

		private void addTarget()
		{
			var rule = currentRule;
			if (rule == null) return;
			// The folder picker lists the store of the selected account, whose index also picks
			// its entry in rules.
			using (var select = new FormFolderSelect(logic, logic.AccountsManager.AccountList[accountBox.SelectedIndex].Store))
			{
				if (select.ShowDialog(this) != DialogResult.OK) return;
				// Appended last, so the new target comes after every existing one in priority; its
				// name is derived from the folder path.
				rule.TargetFolders.Add(new _TargetFolder(select.Folder) { Name = _TargetFolder.createDefaultRuleName(select.Folder.FolderPath) });
			}
			fillTargets(rule.TargetFolders.Count - 1);
		}

		private void deleteTarget()
		{
			var target = currentTarget;
			if (target == null) return;
			int index = targetList.SelectedIndices[0];
			currentRule.TargetFolders.Remove(target);
			// Selects the row above the deleted one, or row 0: deleting row 2 selects row 1, and
			// deleting row 0 selects the old row 1, now at index 0.
			fillTargets(Math.Max(0, index - 1));
		}

		private void moveTarget(int step)
		{
			var target = currentTarget;
			if (target == null) return;
			var targets = currentRule.TargetFolders;
			int index = targetList.SelectedIndices[0];
			// Stops at either end: moving row 0 up or the last row down does nothing.
			if (index + step < 0 || targets.Count <= index + step) return;
			// Removing and then inserting at index + step swaps the target with its neighbour,
			// since step is 1 or -1; the row stays selected at its new place.
			targets.RemoveAt(index);
			targets.Insert(index + step, target);
			fillTargets(index + step);
		}

		// The tree shows the target's conditions: siblings are alternatives, children narrow their parent.
		private static void addNodes(TreeNodeCollection nodes, STreeElement element)
		{
			// Only elements holding a _Condition become nodes; any other element is skipped
			// together with its children.
			for (; element != null; element = element.NextSibling)
			{
				if (element.Value is _Condition condition)
				{
					var node = nodes.Add(condition.DisplayName);
					node.Tag = condition;
					addNodes(node.Nodes, element.FirstChild);
				}
			}
		}

		private static STreeElement buildTree(STreeElement parent, TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				var condition = (_Condition)node.Tag;
				// Each node's subtree is built first and then added, so the new tree keeps the
				// TreeView's order and nesting.
				parent.Add(buildTree(new STreeElement(condition.DisplayName) { Value = condition }, node.Nodes));
			}
			return parent;
		}

		// Each edit of the tree rebuilds the target's condition tree from it.
		private void storeConditions()
		{
			// A new STreeElement tree replaces TopCondition on every edit, so no existing element
			// is changed in place.
			currentTarget.TopCondition = buildTree(new STreeElement("Filtering condition"), conditionTree.Nodes);
		}

		private void addCondition(bool under)
		{
			var selected = conditionTree.SelectedNode;
			// Adding under needs a selected parent.
			if (under && selected == null) return;
			using (var form = new FormCondition(logic, new _Condition()))
			{
				if (form.ShowDialog(this) != DialogResult.OK) return;
				var node = new TreeNode(form.Condition.DisplayName) { Tag = form.Condition };
				// Under adds the node as the last child of the selection. Beside with nothing
				// selected adds it as the last top-level node. Beside a node inserts it right
				// after that node among its siblings, at top level when the node has no parent.
				if (under) selected.Nodes.Add(node);
				else if (selected == null) conditionTree.Nodes.Add(node);
				else (selected.Parent?.Nodes ?? conditionTree.Nodes).Insert(selected.Index + 1, node);
				storeConditions();
				// The new node is selected so that the next add or edit works from it.
				conditionTree.SelectedNode = node;
			}
		}

		private void editCondition()
		{
			var selected = conditionTree.SelectedNode;
			if (selected == null) return;
			using (var form = new FormCondition(logic, (_Condition)selected.Tag))
			{
				if (form.ShowDialog(this) != DialogResult.OK) return;
				// The dialog returned a new condition, so the node's Tag is swapped; Cancel keeps
				// the old one.
				selected.Tag = form.Condition;
				selected.Text = form.Condition.DisplayName;
				storeConditions();
			}
		}

		private void deleteCondition()
		{
			var selected = conditionTree.SelectedNode;
			if (selected == null) return;
			// Removes the node together with every condition below it.
			selected.Remove();
			storeConditions();
		}

		private void save()
		{
			// A failed write is reported, yet the dialog still closes with OK, because SaveRules
			// has already put the copies in place before writing.
			if (!SaveRules(logic.AccountsManager.AccountList, rules, logic.Logger))
			{
				MessageBox.Show(logic.tr("Failed to save the filtering rules."), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
