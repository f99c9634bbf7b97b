/*
 * Fills a TreeView with every folder of the given store below its root, recursively, and lets the
 * user pick one. Only folders whose default item type is mail get a _FolderInfo in their Tag, and
 * OK is enabled only while such a node is selected. OK, or a double-click on such a node, stores
 * that object in Folder and closes with OK. Each COM folder object is released right after its
 * subtree is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace SsAddin.Forms.Filter
{
	/// <summary>
	/// Picks a mail folder of one store, as a target folder of the filtering manager.
	/// </summary>
	public class FormFolderSelect : Form
	{
		private readonly BizLogic logic;
		private readonly TreeView tree = new TreeView { Bounds = new Rectangle(12, 12, 356, 330), HideSelection = false };

		public RennoVel._FolderInfo Folder { get; private set; }

		public FormFolderSelect(BizLogic logic, Store store)
		{
			this.logic = logic;
			Name = "FormFolderSelect";
			Text = "Select folder";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 390);

			MAPIFolder root = store.GetRootFolder();
			// The root node gets no Tag, so the store's root can never be chosen.
			addFolders(tree.Nodes.Add(root.Name).Nodes, root);
			logic.ReleaseComObject(root);
			tree.ExpandAll();

			var ok = new Button { Text = "OK", Bounds = new Rectangle(192, 352, 85, 28), Enabled = false };
			var cancel = new Button { Text = "Cancel", Bounds = new Rectangle(283, 352, 85, 28), DialogResult = DialogResult.Cancel };
			// Only mail folders carry a folder info and can be chosen.
			tree.AfterSelect += (s, e) => ok.Enabled = e.Node.Tag != null;
			// OK is enabled only while a tagged node is selected, so SelectedNode and its Tag are
			// set here.
			ok.Click += (s, e) => { Folder = (RennoVel._FolderInfo)tree.SelectedNode.Tag; DialogResult = DialogResult.OK; };
			// A double-click on a folder that cannot be chosen does nothing.
			tree.NodeMouseDoubleClick += (s, e) => { if (ok.Enabled) ok.PerformClick(); };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { tree, ok, cancel });
			Load += (s, e) => this.logic.OnFormLoad(this);
			FormClosed += (s, e) => this.logic.OnFormClosed(this);
		}

		private void addFolders(TreeNodeCollection nodes, MAPIFolder parent)
		{
			Folders folders = parent.Folders;
			foreach (MAPIFolder folder in folders)
			{
				var node = nodes.Add(folder.Name);
				// Non-mail folders stay listed so their mail sub-folders can be reached, but they
				// carry no Tag.
				if (folder.DefaultItemType == OlItemType.olMailItem)
				{
					node.Tag = new RennoVel._FolderInfo(folder);
				}
				addFolders(node.Nodes, folder);
				// Released only after the recursion and after the _FolderInfo is made, since both
				// read from it.
				logic.ReleaseComObject(folder);
			}
			// The collection is released after the loop that enumerates it.
			logic.ReleaseComObject(folders);
		}
	}
}
