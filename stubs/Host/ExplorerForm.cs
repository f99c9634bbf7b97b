// Stand-in for Outlook itself: the Explorer window (folder tree, mail list, the add-in's ribbon tab and context menus
// built from its ribbon XML), the Inspector window, and the "Receive..." / "Send..." mail-server dialogs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using OutlookStandIn;

namespace OutlookHost
{
	// The IRibbonControl handed to the callbacks.
	class RibbonControl : IRibbonControl
	{
		public string Id { get; set; }
		public string Tag { get; set; }
	}

	// The IRibbonUI handed to onLoad: Invalidate re-reads every callback.
	class RibbonUI : IRibbonUI
	{
		public Action Refresh;
		public void Invalidate() { Refresh?.Invoke(); }
	}

	class ExplorerForm : Form
	{
		readonly StandInApplication app;
		readonly StandInExplorer explorer;
		readonly IRibbonExtensibility ribbon;
		readonly List<Action> refreshers = new List<Action>();
		readonly Dictionary<string, ContextMenuStrip> contextMenus = new Dictionary<string, ContextMenuStrip>();
		readonly TabControl ribbonTabs = new TabControl { Dock = DockStyle.Top, Height = 96 };
		readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
		readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
		bool syncing;
		string shown = "", shownList = "";

		public ExplorerForm(StandInApplication app, StandInExplorer explorer, IRibbonExtensibility ribbon, string ribbonXml)
		{
			this.app = app;
			this.explorer = explorer;
			this.ribbon = ribbon;
			Text = "Outlook host";
			Size = new Size(1100, 720);
			list.Columns.Add("From", 220);
			list.Columns.Add("Subject", 420);
			list.Columns.Add("Received", 160);

			var menu = new MenuStrip();
			var server = new ToolStripMenuItem("Mail server");
			server.DropDownItems.Add("Receive...", null, (s, e) => ReceiveDialog());
			server.DropDownItems.Add("Send...", null, (s, e) => SendDialog());
			menu.Items.Add(server);
			var split = new SplitContainer { Dock = DockStyle.Fill };
			split.Panel1.Controls.Add(tree);
			split.Panel2.Controls.Add(list);
			Controls.Add(split);
			Controls.Add(ribbonTabs);
			Controls.Add(menu);
			MainMenuStrip = menu;
			Load += (s, e) => split.SplitterDistance = 260;

			tree.AfterSelect += (s, e) => { if (!syncing && e.Node.Tag is Outlook.MAPIFolder f) { syncing = true; explorer.SelectFolder(f); syncing = false; LoadList(); } };
			tree.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) { tree.SelectedNode = e.Node; ShowContext("ContextMenuFolder", tree, e.Location); } };
			list.SelectedIndexChanged += (s, e) => { if (!syncing) { syncing = true; explorer.Select(list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToArray()); syncing = false; } };
			list.MouseUp += (s, e) =>
			{
				if (e.Button == MouseButtons.Right && list.SelectedItems.Count > 0)
					ShowContext(list.SelectedItems.Count == 1 ? "ContextMenuMailItem" : "ContextMenuMultipleItems", list, e.Location);
			};
			list.DoubleClick += (s, e) => { if (list.SelectedItems.Count == 1) OpenInspector(list.SelectedItems[0].Tag); };
			Activated += (s, e) => { explorer.RaiseActivate(); SyncView(); };
			var timer = new Timer { Interval = 1000 };
			timer.Tick += (s, e) => SyncView();
			timer.Start();

			BuildRibbon(ribbonXml);
			LoadTree();
			SyncView();
		}

		//===== Ribbon built from the add-in's customUI XML
		void BuildRibbon(string xml)
		{
			if (string.IsNullOrEmpty(xml)) return;
			var root = XElement.Parse(xml);
			// Each tab becomes a new page holding only the add-in's groups; in Outlook, a tab
			// named by idMso is the existing built-in tab, and the groups appear beside its own.
			foreach (var tab in root.Descendants().Where(e => e.Name.LocalName == "tab"))
			{
				var page = new TabPage();
				var groups = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
				page.Controls.Add(groups);
				ribbonTabs.TabPages.Add(page);
				var tabControl = Ctl(tab);
				refreshers.Add(() => page.Text = Label(tab, tabControl) ?? tab.Attr("idMso") ?? "");
				foreach (var group in tab.Elements().Where(e => e.Name.LocalName == "group"))
				{
					var box = new GroupBox { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
					var strip = new ToolStrip { Dock = DockStyle.None, AutoSize = true, GripStyle = ToolStripGripStyle.Hidden, Location = new Point(4, 16),
						ImageScalingSize = new Size(32, 32), RenderMode = ToolStripRenderMode.System };
					box.Controls.Add(strip);
					groups.Controls.Add(box);
					var groupControl = Ctl(group);
					refreshers.Add(() => { box.Text = Label(group, groupControl) ?? ""; box.Visible = Flag(group, "visible", groupControl); });
					AddItems(group, strip.Items, false);
				}
			}
			foreach (var menu in root.Descendants().Where(e => e.Name.LocalName == "contextMenu"))
			{
				var strip = new ContextMenuStrip();
				AddItems(menu, strip.Items, true);
				contextMenus[menu.Attr("idMso") ?? menu.Attr("id") ?? ""] = strip;
			}
			var onLoad = root.Attr("onLoad");
			if (onLoad != null) ribbon.GetType().GetMethod(onLoad)?.Invoke(ribbon, new object[] { new RibbonUI { Refresh = InvalidateRibbon } });
			InvalidateRibbon();
		}

		void AddItems(XElement parent, ToolStripItemCollection items, bool inMenu)
		{
			foreach (var e in parent.Elements())
			{
				switch (e.Name.LocalName)
				{
					case "button":
					case "toggleButton":
						ToolStripItem button = inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton { TextImageRelation = TextImageRelation.ImageAboveText };
						items.Add(button);
						Bind(e, button);
						break;
					case "menu":
					// This stub fills a dynamicMenu only from its child elements; Office fills it
					// from the XML returned by its getContent callback, which is never called
					// here.
					case "dynamicMenu":
						var sub = inMenu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton { TextImageRelation = TextImageRelation.ImageAboveText };
						items.Add(sub);
						Bind(e, sub);
						AddItems(e, sub.DropDownItems, true);
						break;
					// This stub adds a split button's parts as separate flat items; Office shows
					// them as one button with a drop-down.
					case "splitButton":
					case "buttonGroup":
						AddItems(e, items, inMenu);
						break;
					case "separator":
					case "menuSeparator":
						items.Add(new ToolStripSeparator());
						break;
				}
			}
		}

		// Binds an item's label, visibility, enabled state, image, tips and action to the XML attributes or callbacks.
		void Bind(XElement e, ToolStripItem item)
		{
			var control = Ctl(e);
			// This stub never reads getPressed, so a toggleButton shows no pressed state, unlike
			// in Office.
			refreshers.Add(() =>
			{
				item.Text = Label(e, control) ?? "";
				item.Available = Flag(e, "visible", control);
				item.Enabled = Flag(e, "enabled", control);
				// This stub shows only an Image returned by getImage and ignores the image and
				// imageMso attributes, which Office would display.
				item.Image = (e.Attr("getImage") != null ? Call(e.Attr("getImage"), control) : null) as Image;
				item.ToolTipText = string.Join("\n", new[] { Str(e, "screentip", control), Str(e, "supertip", control) }.Where(t => !string.IsNullOrEmpty(t)));
			});
			var action = e.Attr("onAction");
			// This stub looks up callbacks with a single IRibbonControl parameter. A toggleButton
			// onAction, which Office calls with the control and the pressed state, is therefore
			// not found, and the click does nothing.
			if (action != null) item.Click += (s, a) => { Call(action, control); SyncView(); };
		}

		static RibbonControl Ctl(XElement e) => new RibbonControl { Id = e.Attr("id") ?? e.Attr("idMso") ?? e.Attr("idQ"), Tag = e.Attr("tag") };
		string Label(XElement e, RibbonControl c) => Str(e, "label", c);

		// attribute "name" or the callback named by "getName"
		string Str(XElement e, string name, RibbonControl c)
		{
			var get = e.Attr("get" + char.ToUpper(name[0]) + name.Substring(1));
			return get != null ? Call(get, c) as string : e.Attr(name);
		}

		bool Flag(XElement e, string name, RibbonControl c)
		{
			var get = e.Attr("get" + char.ToUpper(name[0]) + name.Substring(1));
			object value = get != null ? Call(get, c) : e.Attr(name);
			return value == null || value is true || (value as string)?.ToLowerInvariant() == "true" || value as string == "1";
		}

		// Invokes a callback on the ribbon object; like Office, a failing callback gives no value.
		object Call(string name, IRibbonControl control)
		{
			try
			{
				return ribbon.GetType().GetMethod(name, new[] { typeof(IRibbonControl) })?.Invoke(ribbon, new object[] { control });
			}
			catch (TargetInvocationException ex)
			{
				Console.Error.WriteLine("host: callback " + name + ": " + ex.InnerException);
				return null;
			}
		}

		void InvalidateRibbon()
		{
			if (InvokeRequired) { BeginInvoke(new Action(InvalidateRibbon)); return; }
			foreach (var refresh in refreshers) refresh();
		}

		void ShowContext(string idMso, Control owner, Point at)
		{
			if (!contextMenus.TryGetValue(idMso, out var strip)) return;
			InvalidateRibbon();
			// This stub's menu holds only the add-in's items and is not shown at all when none of
			// them is visible; Outlook's own context menus always carry their built-in items.
			if (strip.Items.Cast<ToolStripItem>().Any(i => i.Available && !(i is ToolStripSeparator))) strip.Show(owner, at);
		}

		//===== Folder tree and mail list
		IEnumerable<Outlook.MAPIFolder> SubFolders(Outlook.MAPIFolder folder) => folder.Folders.Cast<Outlook.MAPIFolder>();

		IEnumerable<Outlook.MAPIFolder> AllFolders(Outlook.MAPIFolder folder) => new[] { folder }.Concat(SubFolders(folder).SelectMany(AllFolders));

		static List<object> ItemsOf(Outlook.MAPIFolder folder) => (folder as StandInFolder)?.ItemList ?? new List<object>();

		static int Unread(Outlook.MAPIFolder folder) => ItemsOf(folder).OfType<Outlook.MailItem>().Count(m => m.UnRead);

		void LoadTree()
		{
			syncing = true;
			tree.BeginUpdate();
			tree.Nodes.Clear();
			foreach (var account in app.AccountList) tree.Nodes.Add(Node(account.RootFolder));
			tree.ExpandAll();
			tree.SelectedNode = Find(tree.Nodes, explorer.CurrentFolder);
			tree.EndUpdate();
			syncing = false;
		}

		TreeNode Node(Outlook.MAPIFolder folder)
		{
			int unread = Unread(folder);
			var node = new TreeNode(unread > 0 ? folder.Name + " (" + unread + ")" : folder.Name) { Tag = folder };
			foreach (var sub in SubFolders(folder)) node.Nodes.Add(Node(sub));
			return node;
		}

		static TreeNode Find(TreeNodeCollection nodes, Outlook.MAPIFolder folder)
		{
			foreach (TreeNode node in nodes)
			{
				if (((Outlook.MAPIFolder)node.Tag).EntryID == folder?.EntryID) return node;
				var found = Find(node.Nodes, folder);
				if (found != null) return found;
			}
			return null;
		}

		void LoadList()
		{
			syncing = true;
			list.BeginUpdate();
			list.Items.Clear();
			var selection = explorer.Selection.Cast<object>().ToList();
			foreach (var item in ItemsOf(explorer.CurrentFolder))
			{
				var mail = item as Outlook.MailItem;
				string from = string.IsNullOrEmpty(mail?.SenderName) ? "To: " + mail?.To : mail.SenderName;
				var time = mail == null ? "" : (mail.ReceivedTime == default ? mail.SentOn : mail.ReceivedTime).ToString("yyyy-MM-dd HH:mm");
				var row = new ListViewItem(new[] { from, mail?.Subject ?? item.GetType().Name, time }) { Tag = item };
				if (mail?.UnRead == true) row.Font = new Font(list.Font, FontStyle.Bold);
				row.Selected = selection.Contains(item);
				list.Items.Add(row);
			}
			list.EndUpdate();
			syncing = false;
		}

		// Follows what the add-in or the mail server changed: folders, items, read state, current folder and selection.
		void SyncView()
		{
			var folders = app.AccountList.SelectMany(a => AllFolders(a.RootFolder)).ToList();
			string state = string.Join("|", folders.Select(f => f.FolderPath + ":" + ItemsOf(f).Count + ":" + Unread(f)));
			if (state != shown) LoadTree();
			else if ((tree.SelectedNode?.Tag as Outlook.MAPIFolder)?.EntryID != explorer.CurrentFolder?.EntryID) { syncing = true; tree.SelectedNode = Find(tree.Nodes, explorer.CurrentFolder); syncing = false; }
			string view = explorer.CurrentFolder?.EntryID + "|" + state + "|" + string.Join(",", explorer.Selection.Cast<object>().Select(i => i.GetHashCode()));
			if (view != shownList) LoadList();
			shown = state;
			shownList = view;
			Text = "Outlook host - " + explorer.CurrentFolder?.FolderPath;
		}

		void OpenInspector(object item)
		{
			var inspector = app.OpenInspector(item);
			var mail = item as Outlook.MailItem;
			if (mail != null) mail.UnRead = false;
			var text = mail == null ? item.ToString() :
				"From: " + mail.SenderName + " <" + mail.SenderEmailAddress + ">\r\nTo: " + mail.To + "\r\nCc: " + mail.CC + "\r\nSubject: " + mail.Subject +
				"\r\nAttachments: " + string.Join(", ", mail.Attachments.Cast<Outlook.Attachment>().Select(a => a.FileName)) + "\r\n\r\n" + mail.Body;
			var form = new Form { Text = mail?.Subject ?? "Item", Size = new Size(640, 480) };
			var box = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Text = text };
			form.Controls.Add(box);
			form.Shown += (s, e) => box.Select(0, 0);
			form.Activated += (s, e) => inspector.RaiseActivate();
			form.Deactivate += (s, e) => inspector.RaiseDeactivate();
			form.FormClosed += (s, e) => { inspector.RaiseClose(); SyncView(); };
			form.Show(this);
		}

		//===== Mail server
		void ReceiveDialog()
		{
			var f = Ask("Receive", "Account", "From", "To", "Cc", "Subject", "Body", "Attachment names (comma separated)", "Extra headers (Name: value lines)");
			if (f == null) return;
			var account = app.AccountList[f.Account];
			var headers = f["Extra headers (Name: value lines)"].Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
				.Where(l => l.Contains(':')).ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim(), l => l.Substring(l.IndexOf(':') + 1).Trim());
			app.Receive(account, f["From"], f["To"], f["Cc"], f["Subject"], f["Body"], Names(f["Attachment names (comma separated)"]), headers);
			SyncView();
		}

		void SendDialog()
		{
			var f = Ask("Send", "Account", "To", "Cc", "Bcc", "Subject", "Body");
			if (f == null) return;
			app.Send(app.AccountList[f.Account], f["To"], f["Cc"], f["Bcc"], f["Subject"], f["Body"]);
			SyncView();
		}

		static string[] Names(string text) => text.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToArray();

		class Answers : Dictionary<string, string> { public int Account; }

		// A plain dialog: the account to use, then one text box per field (multi-line for bodies and headers).
		Answers Ask(string title, params string[] fields)
		{
			var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(8) };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			var accounts = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
			accounts.Items.AddRange(app.AccountList.Select(a => (object)(a.DisplayName + " <" + a.SmtpAddress + ">")).ToArray());
			accounts.SelectedIndex = Math.Max(0, app.AccountList.ToList().FindIndex(a => a.Store.StoreID == explorer.CurrentFolder?.StoreID));
			layout.Controls.Add(new Label { Text = fields[0], AutoSize = true, Anchor = AnchorStyles.Left });
			layout.Controls.Add(accounts);
			var boxes = new Dictionary<string, TextBox>();
			foreach (var field in fields.Skip(1))
			{
				bool multi = field == "Body" || field.StartsWith("Extra");
				var box = new TextBox { Dock = DockStyle.Fill, Multiline = multi, Height = multi ? 90 : 20, ScrollBars = multi ? ScrollBars.Vertical : ScrollBars.None };
				boxes[field] = box;
				layout.Controls.Add(new Label { Text = field, AutoSize = true, Anchor = AnchorStyles.Left });
				layout.Controls.Add(box);
			}
			accounts.SelectedIndexChanged += (s, e) =>
			{
				if (boxes.ContainsKey("From") && boxes.ContainsKey("To")) boxes["To"].Text = app.AccountList[accounts.SelectedIndex].SmtpAddress;
			};
			if (boxes.ContainsKey("From")) { boxes["From"].Text = "Carol <carol@example.net>"; boxes["To"].Text = app.AccountList[accounts.SelectedIndex].SmtpAddress; }
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			using (var dialog = new Form { Text = title, Size = new Size(520, 460), StartPosition = FormStartPosition.CenterParent, AcceptButton = ok, CancelButton = cancel })
			{
				dialog.Controls.Add(layout);
				dialog.Controls.Add(buttons);
				if (dialog.ShowDialog(this) != DialogResult.OK) return null;
				var answers = new Answers { Account = accounts.SelectedIndex };
				foreach (var pair in boxes) answers[pair.Key] = pair.Value.Text;
				return answers;
			}
		}
	}

	static class XmlExtensions
	{
		public static string Attr(this XElement e, string name) => e.Attribute(name)?.Value;
	}
}
