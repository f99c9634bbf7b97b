// Stand-in for the Outlook object model for running the add-in off Windows: explorers (folder view and
// selection) and inspectors (an opened item), their collections and their events. The host raises the
// window events (activate, close...) when its own windows do.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
	/// <summary>
	/// Explorers and inspectors held in memory, whose events fire only when the host calls their
	/// Raise methods. Activating or closing a window also reports it to the application, and an
	/// inspector's Close first raises its mail item's Close, which can cancel it.
	/// </summary>
	public class StandInExplorer : Explorer
	{
		readonly StandInApplication app;
		readonly List<object> selection = new List<object>();
		MAPIFolder folder;

		internal StandInExplorer(StandInApplication app, MAPIFolder folder)
		{
			this.app = app;
			this.folder = folder;
			CurrentView = folder?.CurrentView;
		}

		public NameSpace Session => app.Session;
		public string Caption => (folder?.Name ?? "") + " - " + (((StandInStore)folder?.Store)?.DisplayName ?? "") + " - Outlook";
		public int Left { get; set; }
		public int Top { get; set; }
		/// <summary>
		/// A fixed starting size, not read from a window as in Outlook; it changes only when set.
		/// </summary>
		public int Width { get; set; } = 1024;
		public int Height { get; set; } = 768;
		public dynamic CurrentView { get; set; }
		public dynamic ActiveInlineResponse { get; set; }

		// Switching folder raises BeforeFolderSwitch (cancellable), FolderSwitch, then SelectionChange (the selection is emptied).
		public MAPIFolder CurrentFolder
		{
			get => folder;
			set
			{
				bool cancel = false;
				BeforeFolderSwitch?.Invoke(value, ref cancel);
				if (cancel) return;
				folder = value;
				CurrentView = value?.CurrentView;
				selection.Clear();
				FolderSwitch?.Invoke();
				SelectionChange?.Invoke();
			}
		}
		public void SelectFolder(MAPIFolder folder) => CurrentFolder = folder;

		public Selection Selection => new StandInSelection(selection.ToList());
		public void Select(params object[] items)
		{
			selection.Clear();
			selection.AddRange(items);
			foreach (var item in items) app.RaiseItemLoad(item);
			SelectionChange?.Invoke();
		}
		public void ClearSelection() => Select();
		// Only an item of the shown folder can be selected.
		public bool IsItemSelectableInView(object Item) => (Item as StandInMailItem)?.Folder == folder;
		public void AddToSelection(object Item)
		{
			if (!IsItemSelectableInView(Item))
				throw new System.Runtime.InteropServices.COMException("The item cannot be selected in the current view.");
			selection.Add(Item);
			app.RaiseItemLoad(Item);
			SelectionChange?.Invoke();
		}

		public void RaiseActivate() { app.Activated(this); Activate?.Invoke(); }
		public void RaiseDeactivate() => Deactivate?.Invoke();
		public void RaiseClose() { Close?.Invoke(); app.Closed(this); }
		public void RaiseAttachmentSelectionChange() => AttachmentSelectionChange?.Invoke();
		public void RaiseInlineResponse(object item) { ActiveInlineResponse = item; InlineResponse?.Invoke(item); }
		public void RaiseInlineResponseClose() { InlineResponseClose?.Invoke(); ActiveInlineResponse = null; }

		public event ExplorerEvents_10_ActivateEventHandler Activate;
		public event ExplorerEvents_10_DeactivateEventHandler Deactivate;
		public event ExplorerEvents_10_CloseEventHandler Close;
		public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
		public event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
		public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
		public event ExplorerEvents_10_AttachmentSelectionChangeEventHandler AttachmentSelectionChange;
		public event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
		public event ExplorerEvents_10_InlineResponseCloseEventHandler InlineResponseClose;
	}

	public class StandInSelection : Selection
	{
		readonly List<object> list;
		internal StandInSelection(List<object> list) { this.list = list; }
		public int Count => list.Count;
		public dynamic this[object Index] => list[(int)Index - 1];
		public IEnumerator GetEnumerator() => list.GetEnumerator();
	}

	public class StandInExplorers : Explorers
	{
		internal readonly List<StandInExplorer> List = new List<StandInExplorer>();
		public int Count => List.Count;
		public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();
		public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
		internal void RaiseNewExplorer(Explorer explorer) => NewExplorer?.Invoke(explorer);
	}

	public class StandInInspector : Inspector
	{
		readonly StandInApplication app;
		internal StandInInspector(StandInApplication app, object item) { this.app = app; CurrentItem = item; }

		public dynamic CurrentItem { get; }
		public string Caption => ((CurrentItem as MailItem)?.Subject ?? "") + " - Message";
		public int Left { get; set; }
		public int Top { get; set; }
		/// <summary>
		/// As with the explorer, a fixed starting size with no window behind it.
		/// </summary>
		public int Width { get; set; } = 800;
		public int Height { get; set; } = 600;

		public void RaiseActivate() { app.Activated(this); Activate?.Invoke(); }
		public void RaiseDeactivate() => Deactivate?.Invoke();
		// The item's Close comes first and may cancel; then the inspector's Close. Returns whether it closed.
		public bool RaiseClose()
		{
			if ((CurrentItem as StandInMailItem)?.RaiseClose() == false) return false;
			Close?.Invoke();
			app.Closed(this);
			return true;
		}
		public void RaisePageChange(string pageName) => PageChange?.Invoke(ref pageName);
		public void RaiseAttachmentSelectionChange() => AttachmentSelectionChange?.Invoke();
		// Window moves: BeforeSize, BeforeMove, BeforeMinimize, BeforeMaximize may cancel.
		public bool RaiseBeforeSize() { bool c = false; BeforeSize?.Invoke(ref c); return !c; }
		public bool RaiseBeforeMove() { bool c = false; BeforeMove?.Invoke(ref c); return !c; }
		public bool RaiseBeforeMinimize() { bool c = false; BeforeMinimize?.Invoke(ref c); return !c; }
		public bool RaiseBeforeMaximize() { bool c = false; BeforeMaximize?.Invoke(ref c); return !c; }

		public event InspectorEvents_10_ActivateEventHandler Activate;
		public event InspectorEvents_10_DeactivateEventHandler Deactivate;
		public event InspectorEvents_10_CloseEventHandler Close;
		public event InspectorEvents_10_BeforeMaximizeEventHandler BeforeMaximize;
		public event InspectorEvents_10_BeforeMinimizeEventHandler BeforeMinimize;
		public event InspectorEvents_10_BeforeMoveEventHandler BeforeMove;
		public event InspectorEvents_10_BeforeSizeEventHandler BeforeSize;
		public event InspectorEvents_10_PageChangeEventHandler PageChange;
		public event InspectorEvents_10_AttachmentSelectionChangeEventHandler AttachmentSelectionChange;
	}

	public class StandInInspectors : Inspectors
	{
		internal readonly List<StandInInspector> List = new List<StandInInspector>();
		public int Count => List.Count;
		public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();
		public event InspectorsEvents_NewInspectorEventHandler NewInspector;
		internal void RaiseNewInspector(Inspector inspector) => NewInspector?.Invoke(inspector);
	}
}
