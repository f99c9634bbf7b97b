/*
 * Keeps a link from a reply, reply-all or forward item back to the mail it came from, stored as a
 * comma-separated extra header on the new item. ExternalMailHeader turns that link to and from a
 * string and reads or writes it through ItemPropertyAccessor. ItemEventAccessor subscribes to an
 * Outlook item's reply, forward and attachment events when the constructor is asked to. When a
 * response is created, it writes this item's IDs and the response type into the new item's header.
 * Its properties read those values from the header once and cache them. On Close, unless a
 * subclass cancels, it detaches its handlers and passes the item to ReleaseComObject.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace RennoVel {
        /// <summary>
        /// 返信/転送関連情報をMailItemに保存するためのクラス
        /// </summary>
        public class ExternalMailHeader {
                /// <summary>
                /// 情報を保存するヘッダー名
                /// </summary>
                public const string Header = "X-BizAttacher-External";
                /// <summary>
                /// ヘッダーのバージョン
                /// </summary>
                public string ExternalVersion { set; get; }
                /// <summary>
                /// 返信、転送、添付元のEntryID
                /// </summary>
                public string FromEntryID { set; get; }
                /// <summary>
                /// 返信・転送元のFolderEntryID
                /// </summary>
                public string FromFolderEntryID { set; get; }
                /// <summary>
                /// 返信・転送/添付
                /// </summary>
                public EResponseType ResponseType { set; get; }
                /// <summary>
                /// デフォルトコンストラクタ
                /// </summary>
                public ExternalMailHeader() {
                }

                /// <summary>
                /// ヘッダー文字列を取得する
                /// </summary>
                public override string ToString() {
                        // A null version is written as "1" and null IDs as empty fields. With
                        // FromEntryID "AB", FromFolderEntryID "CD" and a null version, the output
                        // is "1,AB,CD," followed by the enum's integer value.
                        string version = ExternalVersion == null ? "1" : ExternalVersion;
                        string entryid = FromEntryID == null ? "" : FromEntryID;
                        string folderid = FromFolderEntryID == null ? "" : FromFolderEntryID;
                        // The response type is stored as its integer value, not its name, and
                        // FromString reads it back with int.TryParse.
                        string response_type = ((int)ResponseType).ToString();

                        return string.Format("{0},{1},{2},{3}", version, entryid, folderid, response_type);
                }

                /// <summary>
                /// 文字列から情報を設定する
                /// </summary>
                public void FromString(string str) {
                        // Every field is reset first, so a null, short or unparsable string leaves
                        // "" and NONE. The version then becomes "", not null, so a later ToString
                        // writes an empty version field instead of "1".
                        ExternalVersion = "";
                        FromEntryID = "";
                        FromFolderEntryID = "";
                        ResponseType = EResponseType.NONE;
                        if (str != null) {
                                try {
                                        // The split is on every comma, so a comma inside an ID
                                        // would shift the fields after it.
                                        string[] sp = str.Split(new char[] { ',' });
                                        // At least four fields are needed; with three or fewer
                                        // nothing is copied and the reset values stay. Any fields
                                        // after the fourth are ignored.
                                        if (3 < sp.Length) {
                                                ExternalVersion = sp[0];
                                                FromEntryID = sp[1];
                                                FromFolderEntryID = sp[2];
                                                int rep = 0;
                                                // If the fourth field is not a number, TryParse
                                                // leaves rep at 0 and the enum value 0 is stored.
                                                int.TryParse(sp[3], out rep);
                                                ResponseType = (EResponseType)rep;
                                        }
                                } catch {
                                        //エラーは無視
                                }
                        }
                }

                /// <summary>
                /// ItemPropertyAccessorから情報を読み込む
                /// </summary>
                public void Load(ItemPropertyAccessor item) {
                        // Round trip: Save writes ToString() under Header, and Load passes what is
                        // stored under that name to FromString.
                        FromString(item.LoadExtraHeader(Header));
                }
                /// <summary>
                /// ItemPropertyAccessorに情報を保存する
                /// </summary>
                public void Save(ItemPropertyAccessor item) {
                        item.SaveExtraHeader(Header, ToString());
                }
        }
        /// <summary>
        /// Event受信アイテム用のプロパティアクセッサオブジェクトの基本クラス
        /// 
        /// 永続化プロパティの管理用
        /// その他イベントから引き継ぎ作業を統括する
        /// </summary>
        public class ItemEventAccessor : ItemPropertyAccessor {
                /// <summary>
                /// Loaded once in the constructor. The From* properties read from it the first
                /// time, and their setters write to it.
                /// </summary>
                private ExternalMailHeader ExternalHeader;
                /// <summary>
                /// True only while the reply, reply-all and forward handlers are attached, so
                /// resetBaseTraceDelegates detaches them at most once.
                /// </summary>
                private bool OnSetBaseDelegateHandled;

                /// <summary>
                /// 返信・転送/添付
                /// </summary>
                private EResponseType? _ResponseType;
                /// <summary>
                /// 返信・転送/添付元のEntryID
                /// </summary>
                private string _FromEntryID;
                /// <summary>
                /// 返信・転送元のFolderEntryID
                /// </summary>
                private string _FromFolderEntryID;

                private bool _ReleaseOnClose;

                /// <summary>
                /// インスペクタの子アイテムかどうか
                /// </summary>
                public bool InspectorChild { get; private set; }
                /// <summary>
                /// アカウントチェック
                /// </summary>
                public bool IsValidAccount { get; private set; }
                /// <summary>
                /// 返信・転送元(または、添付元)Itemを返す
                /// </summary>
                public ItemPropertyAccessor FromItem {
                        get {
                                // Each read looks the item up again and returns a new accessor, or
                                // null, so callers should keep the result instead of reading the
                                // property repeatedly.
                                return getFromItem();
                        }
                }
                /// <summary>
                /// 返信・転送/添付
                /// </summary>
                public EResponseType ResponseType {
                        get {
                                return getResponseType();
                        }
                        private set {
                                setResponseType(value);
                        }
                }
                /// <summary>
                /// 返信・転送元のEntryID
                /// </summary>
                public string FromEntryID {
                        get {
                                return getFromEntryID();
                        }
                        set {
                                setFromEntryID(value);
                        }
                }
                /// <summary>
                /// 返信・転送元のFolderEntryID
                /// </summary>
                public string FromFolderEntryID {
                        get {
                                return getFromFolderEntryID();
                        }
                        set {
                                setFromFolderEntryID(value);
                        }
                }
                /// <summary>
                /// Set when the attachment handlers are attached and cleared when they are
                /// detached. Subclasses may also set it.
                /// </summary>
                public bool OnAttachmentEventsHandled { get; protected set; }

                // 解除に同じインスタンスを渡すため保持するデリゲート
                private Outlook.ItemEvents_10_ReplyEventHandler replyHandler;
                private Outlook.ItemEvents_10_ReplyAllEventHandler replyAllHandler;
                private Outlook.ItemEvents_10_ForwardEventHandler forwardHandler;
                private Outlook.ItemEvents_10_BeforeAttachmentAddEventHandler beforeAttachmentAddHandler;
                private Outlook.ItemEvents_10_AttachmentAddEventHandler attachmentAddHandler;
                private Outlook.ItemEvents_10_AttachmentRemoveEventHandler attachmentRemoveHandler;
                private Outlook.ItemEvents_10_BeforeAttachmentSaveEventHandler beforeAttachmentSaveHandler;

                /// <summary>
                /// コンストラクタ
                /// </summary>
                /// <param name="logic">AddinLogicクラス</param>
                /// <param name="item">アイテム</param>
                /// <param name="is_inline">インライン返信の時 "true"</param>
                /// <param name="release_on_close">アイテムのClose時に解放する</param>
                /// <param name="inspector_child">インスペクタの子アイテム</param>
                /// <param name="manage_reply">返信・全員に返信・転送イベントを受ける</param>
                /// <param name="manage_attachments">添付ファイルイベントを受ける</param>
                public ItemEventAccessor(AddinLogic logic, object item, bool is_inline, bool release_on_close, bool inspector_child, bool manage_reply, bool manage_attachments)
                        : base(logic, item, is_inline) {
                        // Only used to decide below whether to subscribe to Close. onItemClose
                        // itself releases the item without checking this field.
                        this._ReleaseOnClose = release_on_close;
                        this.InspectorChild = inspector_child;
                        this.ExternalHeader = new ExternalMailHeader();
                        // The header is loaded before any handler is attached, so the From*
                        // getters have data even if an event fires straight away.
                        this.ExternalHeader.Load(this);
                        // Evaluated once at construction. A later move of the item to another
                        // folder does not update it.
                        this.IsValidAccount = this.checkAccount();
                        if (manage_reply) {
                                // The method-group conversions are stored in fields so that the
                                // reset methods pass these same instances when detaching.
                                this.replyHandler = this.onReply;
                                this.replyAllHandler = this.onReplyAll;
                                this.forwardHandler = this.onForward;
                                this.setReplyDelegate(this.replyHandler);
                                this.setReplyAllDelegate(this.replyAllHandler);
                                this.setForwardDelegate(this.forwardHandler);
                                this.OnSetBaseDelegateHandled = true;
                        }
                        if (manage_attachments) {
                                this.beforeAttachmentAddHandler = this.OnBeforeAttachmentAdd;
                                this.attachmentAddHandler = this.OnAttachmentAdd;
                                this.attachmentRemoveHandler = this.OnAttachmentRemove;
                                this.beforeAttachmentSaveHandler = this.OnBeforeAttachmentSave;
                                this.setAttachmentDelegates(this.beforeAttachmentAddHandler, this.attachmentAddHandler, this.attachmentRemoveHandler, this.beforeAttachmentSaveHandler);
                                this.OnAttachmentEventsHandled = true;
                        }
                        // Close is only hooked when release is requested and the item exposes
                        // ItemEvents_10_Event. Otherwise the caller keeps ownership of the COM
                        // object.
                        if (release_on_close && item is Outlook.ItemEvents_10_Event) {
                                ((Outlook.ItemEvents_10_Event)item).Close += this.onItemClose;
                        }
                }

                /// <summary>
                /// 返信・全員に返信・転送イベントの解除
                /// </summary>
                public void resetBaseTraceDelegates() {
                        // The flag makes this a no-op if the handlers were never attached or were
                        // already removed, so both Close and a caller may call it.
                        if (this.OnSetBaseDelegateHandled) {
                                this.resetReplyDelegate(this.replyHandler);
                                this.resetReplyAllDelegate(this.replyAllHandler);
                                this.resetForwardDelegate(this.forwardHandler);
                                this.OnSetBaseDelegateHandled = false;
                        }
                }

                /// <summary>
                /// 添付ファイルイベントの解除
                /// </summary>
                public void resetAttachmentDelegates() {
                        if (this.OnAttachmentEventsHandled) {
                                // Passes the four stored delegates in the same order used by
                                // setAttachmentDelegates in the constructor.
                                this.resetAttachmentDelegates(this.beforeAttachmentAddHandler, this.attachmentAddHandler, this.attachmentRemoveHandler, this.beforeAttachmentSaveHandler);
                                this.OnAttachmentEventsHandled = false;
                        }
                }

                /// <summary>
                /// アイテムのClose時: フックを呼び、取り消されなければイベントを解除してアイテムを解放する
                /// </summary>
                private void onItemClose(ref bool Cancel) {
                        // A subclass may set Cancel in OnClose. In that case the item stays open,
                        // handlers stay attached and nothing is released.
                        this.OnClose(ref Cancel);
                        if (!Cancel) {
                                ((Outlook.ItemEvents_10_Event)this.OutlookItem).Close -= this.onItemClose;
                                this.resetBaseTraceDelegates();
                                this.resetAttachmentDelegates();
                                this.Logic.ReleaseComObject(this.OutlookItem, false);
                        }
                }

                /// <summary>
                /// Hook for subclasses, called before any cleanup. Setting Cancel to true stops
                /// both the close and the release below.
                /// </summary>
                protected virtual void OnClose(ref bool Cancel) {
                }

                /// <summary>
                /// アカウントが有効なものであるかチェックします。
                /// </summary>
                private bool checkAccount() {
                        // The result is true only if the parent is a folder whose store has an
                        // account in the session. A parent that is not a folder, a missing store
                        // or no matching account all give false.
                        bool ret = false;
                        Outlook.MAPIFolder pFolder = null;
                        Outlook.Account store_account = null;
                        Outlook.Store store = null;
                        object pObj = null;
                        try {
                                // Parent comes from ItemPropertyAccessor and for a mail item is
                                // normally its folder. An exception here propagates to the
                                // constructor after the finally block releases what was acquired.
                                pObj = this.Parent;
                                if (null != pObj) {
                                        pFolder = pObj as Outlook.MAPIFolder;
                                        if (null != pFolder) {
                                                store = pFolder.Store;
                                                if (null != store) {
                                                        store_account = Accounts.GetAccountForFolderStore(this.Logic.OutlookSession, store);
                                                        ret = (null != store_account);
                                                }
                                        }
                                }
                        } finally {
                                // The COM objects created here are released in reverse order of
                                // acquisition. pObj is released only when it is not a folder,
                                // because it is the same object as pFolder when the cast succeeds.
                                if (null != store_account) {
                                        this.Logic.ReleaseComObject(store_account, false);
                                }
                                if (null != store) {
                                        this.Logic.ReleaseComObject(store, false);
                                }
                                if (null != pFolder) {
                                        this.Logic.ReleaseComObject(pFolder, false);
                                } else if (null != pObj) {
                                        this.Logic.ReleaseComObject(pObj, false);
                                }
                        }
                        return ret;
                }

                /// <summary>
                /// メッセージの添付ファイルが挿入されようとしているときに発生します。
                /// </summary>
                protected virtual void OnBeforeAttachmentAdd(Microsoft.Office.Interop.Outlook.Attachment attachment, ref bool Cancel) {
                }
                /// <summary>
                /// Attachment hooks are empty here and run only when manage_attachments was true.
                /// The two "Before" hooks can cancel the action through their ref parameter.
                /// </summary>
                protected virtual void OnAttachmentAdd(Microsoft.Office.Interop.Outlook.Attachment attachment) {
                }
                protected virtual void OnAttachmentRemove(Microsoft.Office.Interop.Outlook.Attachment attachment) {
                }
                protected virtual void OnBeforeAttachmentSave(Microsoft.Office.Interop.Outlook.Attachment att, ref bool cancel) {
                }

                /// <summary>
                /// 返信時イベント呼出
                /// </summary>
                private void onReply(object Response, ref bool Cancel) {
                        // Response is the new item Outlook is creating. The shared helper stamps
                        // it with this item's IDs.
                        set_base_item(Response, EResponseType.REPLY, ref Cancel);
                }

                /// <summary>
                /// 全員に返信時イベント呼出
                /// </summary>
                private void onReplyAll(object Response, ref bool Cancel) {
                        set_base_item(Response, EResponseType.REPLYALL, ref Cancel);
                }

                /// <summary>
                /// 転送時イベント呼出
                /// </summary>
                private void onForward(object Forward, ref bool Cancel) {
                        set_base_item(Forward, EResponseType.FORWARD, ref Cancel);
                }

                /// <summary>
                /// The new item's accessor is built with every flag false, so it hooks no events,
                /// is not released on close and is not an inspector child. Because of that, each
                /// From* setter below saves the header at once.
                /// </summary>
                private void set_base_item(object item, EResponseType response_type, ref bool cancel) {
                        try {
                                ItemEventAccessor acc = this.Logic.CreateManagingAccessor(item, false, false, false, false, false);
                                // An origin that is already recorded is never overwritten. For
                                // example, a reply created from a forward keeps the forward's
                                // original source and only logs a warning.
                                if (!string.IsNullOrEmpty(acc.FromEntryID)) {
                                        this.Logic.WarningLog("Mail already has from id");
                                        return;
                                }
                                // A message that has never been saved has no EntryID, so there is
                                // nothing to link to and only a warning is written.
                                if (!string.IsNullOrEmpty(this.EntryID) && !string.IsNullOrEmpty(this.FolderEntryID)) {
                                        acc.FromEntryID = this.EntryID;
                                        acc.FromFolderEntryID = this.FolderEntryID;
                                        // These three assignments each call ExternalHeader.Save on
                                        // the new item, so the header is written three times. Its
                                        // final value holds all three fields.
                                        acc.ResponseType = response_type;
                                        // Runs only after the link is stored, so subclasses can
                                        // use it. They may set cancel to stop the response from
                                        // being created.
                                        this.OnSetupFromItem(acc, response_type, ref cancel);
                                } else {
                                        this.Logic.WarningLog("Base EntryID is null");
                                }
                        } catch (System.Exception e) {
                                // Any failure is only logged and cancel is left as it was, so the
                                // reply or forward still goes ahead.
                                this.Logic.ErrorLog(e.Message);
                        }
                }

                protected virtual void OnSetupFromItem(ItemEventAccessor item_accessor, EResponseType response_type, ref bool cancel) {
                }

                private string getFromEntryID() {
                        // Read from the header only on first access. After that, later changes to
                        // the stored header are not seen unless the setter is used.
                        if (null == this._FromEntryID) {
                                try {
                                        this._FromEntryID = this.ExternalHeader.FromEntryID;
                                } catch (System.Exception) {
                                        // An empty string is cached on failure, so the header is
                                        // not read again.
                                        this._FromEntryID = "";
                                }
                        }
                        return this._FromEntryID;
                }

                private void setFromEntryID(string value) {
                        try {
                                this._FromEntryID = value;
                                this.ExternalHeader.FromEntryID = value;
                                // For an inspector child only the in-memory header changes and
                                // nothing is written to the item. A failed save is silently
                                // ignored, but the cached value has already changed.
                                if (!this.InspectorChild) {
                                        this.ExternalHeader.Save(this);
                                }
                        } catch (System.Exception) {
                        }
                }

                private string getFromFolderEntryID() {
                        // Same lazy read and caching as getFromEntryID, applied to the folder ID.
                        if (null == this._FromFolderEntryID) {
                                try {
                                        this._FromFolderEntryID = this.ExternalHeader.FromFolderEntryID;
                                } catch (System.Exception) {
                                        this._FromFolderEntryID = "";
                                }
                        }
                        return this._FromFolderEntryID;
                }

                private void setFromFolderEntryID(string value) {
                        try {
                                this._FromFolderEntryID = value;
                                this.ExternalHeader.FromFolderEntryID = value;
                                // Saves the whole header, so the entry ID and response type are
                                // rewritten along with the folder ID.
                                if (!this.InspectorChild) {
                                        this.ExternalHeader.Save(this);
                                }
                        } catch (System.Exception) {
                        }
                }

                private EResponseType getResponseType() {
                        // HasValue is false only before the first read or write. Any value read or
                        // set, including NONE, is cached.
                        if (!this._ResponseType.HasValue) {
                                try {
                                        this._ResponseType = this.ExternalHeader.ResponseType;
                                } catch (System.Exception) {
                                        this._ResponseType = EResponseType.NONE;
                                }
                        }
                        // After the block above _ResponseType is always set, so the NONE fallback
                        // is only a guard.
                        return this._ResponseType == null ? EResponseType.NONE : this._ResponseType.Value;
                }

                private void setResponseType(EResponseType value) {
                        try {
                                this._ResponseType = value;
                                this.ExternalHeader.ResponseType = value;
                                // As with the ID setters, Save is skipped for inspector children
                                // and any exception is swallowed.
                                if (!this.InspectorChild) {
                                        this.ExternalHeader.Save(this);
                                }
                        } catch (System.Exception) {
                        }
                }

                /// <summary>
                /// 返信・転送/添付元のItemを返します。
                /// </summary>
                private ItemPropertyAccessor getFromItem() {
                        string folder_entryid = this.FromFolderEntryID;
                        string entryid = this.FromEntryID;
                        // Both IDs must be present to link back to the origin. An empty value in
                        // either one means this item is not a reply or forward, and null is
                        // returned.
                        if (string.IsNullOrEmpty(entryid) || string.IsNullOrEmpty(folder_entryid)) {
                                return null;
                        }
                        ItemPropertyAccessor ret = null;
                        // The lookup uses this item's own store ID. The stored folder ID only
                        // takes part in the empty check above.
                        var item = this.Logic.OutlookSession.GetItemFromID(entryid, this.StoreEntryID);
                        if (null != item) {
                                // The accessor is created with is_inline false. A null result from
                                // GetItemFromID makes the property return null.
                                ret = new ItemPropertyAccessor(this.Logic, item, false);
                        }

                        return ret;
                }


        }
}
