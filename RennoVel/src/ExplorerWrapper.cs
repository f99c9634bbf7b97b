using System;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace RennoVel
{
    /// <summary>
    /// Tracks one Outlook Explorer: the item selected in it, the inline reply open in it, and its
    /// current folder. Each instance gets its own Id.
    /// </summary>
    public class ExplorerWrapper
    {
        #region Public Properties
        /// <summary>
        /// Explorer ID
        /// </summary>
        public Guid Id { get; protected set; } = Guid.NewGuid();
        /// <summary>
        /// Outlook Explorer object
        /// </summary>
        public Outlook.Explorer Explorer { get; protected set; }
        /// <summary>
        /// Folder object for the current view
        /// </summary>
        public Outlook.MAPIFolder CurrentFolder { get; protected set; } = null;
        /// <summary>
        /// Item event accessor for inline response
        /// </summary>
        public ItemEventAccessor ActiveInlineAccessor { get; protected set; } = null;
        /// <summary>
        /// Item event accessor for the current selected item
        /// </summary>
        public ItemEventAccessor SelectedAccessor { get; protected set; } = null;
        #endregion
        #region Private Properties
        /// <summary>
        /// Current folder Id
        /// </summary>
        private string currentFolderId = null;
        #endregion

        #region Internal/Protect Properties
        /// <summary>
        /// Addin logic object
        /// </summary>
        protected AddinLogic Logic;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logic">Addin logic object</param>
        /// <param name="explorer">Outlook Explorer object</param>
        public ExplorerWrapper(AddinLogic logic, Outlook.Explorer explorer)
        {
            Logic = logic;
            Explorer = explorer;
            SetEvents(true);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Hook or unhook the explorer events
        /// </summary>
        /// <param name="hook">true to hook, false to unhook</param>
        private void SetEvents(bool hook)
        {
            Outlook.ExplorerEvents_10_Event events = (Outlook.ExplorerEvents_10_Event)Explorer;
            if (hook)
            {
                events.Activate += Explorer_Activate;
                events.SelectionChange += Explorer_SelectionChange;
                events.AttachmentSelectionChange += Explorer_AttachmentSelectionChange;
                events.InlineResponse += Explorer_InlineResponse;
                events.InlineResponseClose += Explorer_InlineResponseClose;
                events.Close += Explorer_Close;
            }
            else
            {
                events.Activate -= Explorer_Activate;
                events.SelectionChange -= Explorer_SelectionChange;
                events.AttachmentSelectionChange -= Explorer_AttachmentSelectionChange;
                events.InlineResponse -= Explorer_InlineResponse;
                events.InlineResponseClose -= Explorer_InlineResponseClose;
                events.Close -= Explorer_Close;
            }
        }
        /// <summary>
        /// Handler at explorer close: the wrapper closes and leaves the manager
        /// </summary>
        private void Explorer_Close()
        {
            Close();
            Logic.ExplorersManager?.Remove(this);
        }
        /// <summary>
        /// Run AtClose and unhook the explorer events. The manager's Destroy calls it for every
        /// wrapper.
        /// </summary>
        internal void Close()
        {
            AtClose();
            SetEvents(false);
        }
        /// <summary>
        /// Handler at explorer activated
        /// </summary>
        private void Explorer_Activate()
        {
            OnExplorerActivate();
        }
        #endregion

        #region Protected Members
        /// <summary>
        /// Handler for explorer activation event
        /// </summary>
        protected virtual void OnExplorerActivate()
        {
        }
        /// <summary>
        /// Release accessor related objects
        /// </summary>
        /// <param name="accessor">Target accessor</param>
        /// <param name="release_object">Flag to release the outlook item</param>
        protected virtual void OnResetManagingAccessor(ItemEventAccessor accessor, bool release_object = true)
        {
            // A null accessor does nothing. With release_object false the delegates are cleared,
            // but the Outlook item is left for its owner to release.
            if (accessor != null)
            {
                accessor.resetBaseTraceDelegates();
                accessor.resetAttachmentDelegates();
                if (release_object && accessor.OutlookItem != null)
                {
                    Logic.ReleaseComObject(accessor.OutlookItem, false);
                }
            }
        }
        /// <summary>
        /// Release related ojbects
        /// </summary>
        protected virtual void AtClose()
        {
            // Here the inline accessor keeps its item, while the selected accessor releases its
            // item. The current folder is released last.
            if (ActiveInlineAccessor != null)
            {
                OnResetManagingAccessor(ActiveInlineAccessor, false);
            }
            if (SelectedAccessor != null)
            {
                OnResetManagingAccessor(SelectedAccessor, true);
            }
            if (CurrentFolder != null)
            {
                Logic.ReleaseComObject(CurrentFolder, false);
            }
        }
        /// <summary>
        /// Get currently active accessor
        /// </summary>
        /// <returns>Current accessor</returns>
        public ItemEventAccessor GetCurrentAccessor()
        {
            // An open inline reply takes precedence over the selected item.
            return ActiveInlineAccessor == null ? SelectedAccessor : ActiveInlineAccessor;
        }
        /// <summary>
        /// Handler at explorer selection change
        /// </summary>
        private void Explorer_SelectionChange()
        {
            // Release accessor related objects
            OnResetManagingAccessor(SelectedAccessor, true);
            // The previous selection's delegates and item are dropped first, so no handlers stay
            // attached to an item that is no longer selected.
            SelectedAccessor = null;

            // Release current folder related objects
            if (CurrentFolder != null)
            {
                Logic.ReleaseComObject(CurrentFolder, false);
                CurrentFolder = null;
            }

            CurrentFolder = Explorer?.CurrentFolder;
            // The folder-change hook fires only when the EntryID differs from the last one seen,
            // including a move to or from no folder. Reselecting within the same folder does not
            // fire it.
            if ((CurrentFolder == null && currentFolderId != null) || ((CurrentFolder != null && CurrentFolder.EntryID != currentFolderId)))
            {
                ExplorerCurrentFolderChange(CurrentFolder);
                currentFolderId = CurrentFolder?.EntryID;
            }
            // check the current folder to see whether it is utilitiy folder
            bool is_draft_folder = false;
            // Outbox folders and stores with no linked account stop here, and
            // ExplorerSelectionChange is not called. Drafts go on, so a draft can still be
            // selected.
            if (!CheckCurrentFolder(CurrentFolder, ref is_draft_folder) && !is_draft_folder)
            {
                return;
            }
            // get current selected item
            int selected_count = 0;
            // selected_count receives the full count, while only the first item is returned.
            object selected_item = GetSelectedItem(ref selected_count);

            // Check the number of selected items
            if (selected_item != null && selected_count == 1)
            {
                // Create selected item accessor
                try
                {
                    // Only a single selection gets an accessor. With several items or none,
                    // SelectedAccessor stays null.
                    SelectedAccessor = Logic.CreateManagingAccessor(selected_item, false, false, false, true, false);
                    // Items of a type the logic does not handle are released at once, so no
                    // accessor is kept for them.
                    if (!Logic.IsTargetItemType(SelectedAccessor.ItemType))
                    {
                        OnResetManagingAccessor(SelectedAccessor, true);
                        SelectedAccessor = null;
                    }
                }
                catch
                {
                    // If creating the accessor throws, the selection is treated as having no
                    // accessor, and the item no accessor took is released.
                    if (SelectedAccessor == null) Logic.ReleaseComObject(selected_item);
                    SelectedAccessor = null;
                }
            }
            else if (selected_item != null)
            {
                // With several items selected, the first one is not kept.
                Logic.ReleaseComObject(selected_item);
            }

            try
            {
                // Errors from the override are logged and not rethrown, so they do not escape the
                // Outlook event.
                ExplorerSelectionChange();
            }
            catch (Exception e)
            {
                Logic.ErrorLog(e.Message);
            }
        }
        /// <summary>
        /// Handle selection change
        /// </summary>
        protected virtual void ExplorerSelectionChange()
        {

        }
        /// <summary>
        /// Handle current folder change
        /// </summary>
        /// <param name="folder">Folder ojbect</param>
        protected virtual void ExplorerCurrentFolderChange(Microsoft.Office.Interop.Outlook.MAPIFolder folder)
        {
        }
        /// <summary>
        /// Check the name of folder to see whether it is utility folder
        /// </summary>
        /// <param name="folder">Target folder</param>
        /// <param name="is_draft_folder">Flag to check drafts folder</param>
        /// <returns>true/false</returns>
        private bool CheckCurrentFolder(Microsoft.Office.Interop.Outlook.MAPIFolder folder, ref bool is_draft_folder)
        {
            // Returns true for a null folder or a folder without a store. Returns false for the
            // Outbox, the Drafts folder or a store with no account, and sets is_draft_folder only
            // for Drafts.
            bool ret = true;
            Microsoft.Office.Interop.Outlook.MAPIFolder olFolderOutbox = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder olFolderDrafts = null;
            Microsoft.Office.Interop.Outlook.Store folderStore = null;
            Microsoft.Office.Interop.Outlook.Account account = null;
            is_draft_folder = false;
            try
            {
                if (folder != null)
                {
                    folderStore = folder.Store;
                    if (folderStore != null)
                    {
                        account = Accounts.GetAccountForFolderStore(Logic.OutlookSession, folderStore);
                        if (account == null)
                        {
                            ret = false;
                        }
                        else
                        {
                            // avoid checking for item in Outbox or drafts
                            olFolderOutbox = folderStore.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderOutbox);
                            if (olFolderOutbox != null)
                            {
                                // Default folders are matched by EntryID, not by name.
                                if (folder.EntryID == olFolderOutbox.EntryID)
                                {
                                    ret = false;
                                }
                            }
                            olFolderDrafts = folderStore.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDrafts);
                            if (olFolderDrafts != null)
                            {
                                if (folder.EntryID == olFolderDrafts.EntryID)
                                {
                                    ret = false;
                                    is_draft_folder = true;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Intermediate COM objects are released even if a lookup throws, and the exception
                // still reaches the caller. The folder passed in belongs to the caller and is not
                // released here.
                if (account != null)
                {
                    Logic.ReleaseComObject(account, false);
                }
                if (olFolderDrafts != null)
                {
                    Logic.ReleaseComObject(olFolderDrafts, false);
                }
                if (olFolderOutbox != null)
                {
                    Logic.ReleaseComObject(olFolderOutbox, false);
                }
                if (folderStore != null)
                {
                    Logic.ReleaseComObject(folderStore, false);
                }
            }
            return ret;
        }
		/// <summary>
		/// Get selected item
		/// </summary>
		/// <param name="selected_count">Number of selected items</param>
		/// <returns>OL item</returns>
        public object GetSelectedItem(ref int selected_count)
        {
            object selected_item = null;
            Microsoft.Office.Interop.Outlook.Selection selection = null;
            try
            {
                selection = Explorer.Selection;
                selected_count = selection.Count;
                if (selection != null && 0 < selected_count)
                {
                    // Selection is a 1-based COM collection, so index 1 is the first selected
                    // item. The caller owns the returned item, while the Selection itself is
                    // released below.
                    selected_item = selection[1];
                }
            }
            finally
            {
                if (selection != null)
                {
                    Logic.ReleaseComObject(selection, false);
                }
            }
            return selected_item;
        }
        /// <summary>
        /// handler for selected attachment change
        /// </summary>
        private void Explorer_AttachmentSelectionChange()
        {
            ExplorerAttachmentSelectionChange();
        }
        /// <summary>
        /// Handler for attachment selection change at Explorer
        /// </summary>
        protected virtual void ExplorerAttachmentSelectionChange()
        {
        }
        /// <summary>
        /// Handle the inline response of item
        /// </summary>
		/// <param name="item">Inline response item</param>
        private void Explorer_InlineResponse(object item)
        {
            try
            {
                // If creation throws, the error is logged and ActiveInlineAccessor keeps its
                // previous value.
                ActiveInlineAccessor = Logic.CreateManagingAccessor(item, true, false, false, true, true);
                ExplorerInlineResponse(ActiveInlineAccessor);
            }
            catch (Exception e)
            {
                Logic.ErrorLog(e.Message);
            }
        }
        /// <summary>
        /// Handler for inline response opened at explorer
        /// </summary>
        protected virtual void ExplorerInlineResponse(ItemEventAccessor accessor)
        {
        }
        /// <summary>
        /// Handler for inline response closed at explorer
        /// </summary>
        private void Explorer_InlineResponseClose()
        {
            try
            {
                // Unlike AtClose, closing the inline reply also releases its Outlook item.
                OnResetManagingAccessor(ActiveInlineAccessor, true);
                ActiveInlineAccessor = null;
                ExplorerInlineResponseClose();
            }
            catch (Exception e)
            {
                Logic.ErrorLog(e.Message);
            }
        }
        /// <summary>
        /// Handler for inline response close event at explorer
        /// </summary>
        protected virtual void ExplorerInlineResponseClose()
        {
        }
        /// <summary>
        /// Get active inline item
        /// </summary>
        /// <returns>Active inline item</returns>
        public object getActiveInlineResponse()
        {
            object ret = null;
            try
            {
                if (Explorer != null)
                {
                    // Gives null when there is no explorer, no inline reply, or the property
                    // throws.
                    ret = Explorer.ActiveInlineResponse;
                }
            }
            catch
            {
                ret = null;
            }
            return ret;
        }
        /// <summary>
        /// Get MAPI item using store_id and entry_id
        /// </summary>
        /// <param name="store_id">Store ID</param>
        /// <param name="entry_id">Entry ID</param>
        /// <returns>MAPI Item object</returns>
        public object getStoreItemObject(string store_id, string entry_id)
        {
            Outlook.NameSpace ns = null;
            object store_item_object = null;
            try
            {
                ns = Explorer.Session;
                if (ns != null)
                {
                    // GetItemFromID takes the entry id first and the store id second. Any failure
                    // returns null. The returned item is the caller's to release, while the
                    // session reference is released below.
                    store_item_object = ns.GetItemFromID(entry_id, store_id);
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Failed to get store item object :" + e.Message);
            }
            finally
            {
                if (ns != null)
                {
                    Logic.ReleaseComObject(ns, false);
                }
            }

            return store_item_object;
        }
        #endregion
    }
}
