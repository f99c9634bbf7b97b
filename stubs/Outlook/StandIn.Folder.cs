// Stand-in for the Outlook object model for running the add-in off Windows: in-memory folders, their
// sub-folders and their items (with the ItemAdd event), kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
	public class StandInFolder : Folder
	{
		readonly StandInApplication app;
		readonly StandInStore store;
		readonly StandInFolder parent;
		readonly StandInItems items;
		internal readonly List<StandInFolder> Children = new List<StandInFolder>();
		public List<object> ItemList { get; } = new List<object>();

		internal StandInFolder(StandInApplication app, StandInStore store, StandInFolder parent, string name)
		{
			this.app = app;
			this.store = store;
			this.parent = parent;
			Name = name;
			items = new StandInItems(ItemList);
			CurrentView = new StandInView("Compact");
			EntryID = StandInApplication.Hash("folder:" + store.DisplayName + ":" + FolderPath);
		}

		public string Name { get; set; }
		// The root's parent is the session, as in Outlook.
		public dynamic Parent => (object)parent ?? app.Session;
		public Store Store => store;
		public string StoreID => store.StoreID;
		// Derived from the store and the path the folder was made with; a rename keeps it, as in Outlook.
		public string EntryID { get; }
		// "\\" then the folder names from the store root, joined by the directory separator (the add-in splits by it).
		public string FolderPath => "\\\\" + string.Join(Path.DirectorySeparatorChar.ToString(), Lineage().Select(f => f.Name));
		public string FullFolderPath => FolderPath;
		public OlItemType DefaultItemType => OlItemType.olMailItem;
		public bool ShowAsOutlookAB { get; set; }
		public View CurrentView { get; }
		public Items Items => items;
		public Folders Folders => new StandInFolders(this);

		public StandInFolder AddFolder(string name)
		{
			if (Children.Any(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)))
				throw new System.Runtime.InteropServices.COMException("Cannot create the folder. A folder with that name already exists.");
			var folder = new StandInFolder(app, store, this, name);
			Children.Add(folder);
			return folder;
		}

		IEnumerable<StandInFolder> Lineage() => parent == null ? new[] { this } : parent.Lineage().Concat(new[] { this });
		internal IEnumerable<StandInFolder> Tree() => new[] { this }.Concat(Children.SelectMany(c => c.Tree()));

		// Puts an item into this folder; it gets its EntryID on first placing. raiseAdd raises Items.ItemAdd.
		internal void Put(StandInMailItem item, bool raiseAdd)
		{
			(item.Folder as StandInFolder)?.ItemList.Remove(item);
			item.Folder = this;
			if (string.IsNullOrEmpty(item.EntryID)) item.EntryID = store.NextItemID();
			ItemList.Add(item);
			if (raiseAdd) items.RaiseItemAdd(item);
		}
	}

	public class StandInFolders : Folders
	{
		readonly StandInFolder owner;
		internal StandInFolders(StandInFolder owner) { this.owner = owner; }
		public int Count => owner.Children.Count;
		// A 1-based position or a folder name.
		public MAPIFolder this[object Index] => Index is int i ? owner.Children[i - 1]
			: owner.Children.FirstOrDefault(f => string.Equals(f.Name, Index as string, StringComparison.OrdinalIgnoreCase))
				?? throw new System.Runtime.InteropServices.COMException("The attempted operation failed. An object could not be found.");
		public MAPIFolder Add(string Name, object Type = null) => owner.AddFolder(Name);
		public IEnumerator GetEnumerator() => owner.Children.ToList().GetEnumerator();
	}

	public class StandInItems : Items
	{
		readonly List<object> list;
		internal StandInItems(List<object> list) { this.list = list; }
		public event ItemsEvents_ItemAddEventHandler ItemAdd;
		internal void RaiseItemAdd(object item) => ItemAdd?.Invoke(item);
		public int Count => list.Count;
		public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

		// Filters of the form [Property] = "value" joined by "or" (the forms the add-in writes).
		public dynamic Find(string Filter) => list.FirstOrDefault(i => Matches(i, Filter));
		public Items Restrict(string Filter) => new StandInItems(list.Where(i => Matches(i, Filter)).ToList());
		static bool Matches(object item, string filter)
		{
			foreach (var term in filter.Split(new[] { " or " }, StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = term.Split(new[] { '=' }, 2);
				if (parts.Length != 2) continue;
				var property = item.GetType().GetProperty(parts[0].Trim().Trim('[', ']'));
				if (property != null && Equals(property.GetValue(item)?.ToString(), parts[1].Trim().Trim('"', '\'')))
					return true;
			}
			return false;
		}
	}

	public class StandInView : View
	{
		public StandInView(string name) { Name = name; }
		public string Name { get; }
	}
}
