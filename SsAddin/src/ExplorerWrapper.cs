/*
 * Passes Outlook explorer events on to the business logic. Each override first runs the base class
 * handling, then hands this wrapper (plus the folder or item accessor, where the event has one) to
 * the matching BizLogic method. The `as` cast with `?.` means that when Logic is not a BizLogic,
 * nothing is forwarded and no exception is thrown.
 */
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using RennoVel;

namespace SsAddin
{
    /// <summary>エクスプローラーのラッパークラス</summary>
    public class ExplorerWrapper : global::RennoVel.ExplorerWrapper
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="logic"></param>
        /// <param name="explorer"></param>
        public ExplorerWrapper(BizLogic logic, Microsoft.Office.Interop.Outlook.Explorer explorer) :
            base(logic, explorer)
        { }

        /// <summary>エクスプローラーアクティベートイベントハンドラ</summary>
        protected override void OnExplorerActivate()
        {
            // Base handling runs before BizLogic is told of the activation.
            base.OnExplorerActivate();
            (this.Logic as BizLogic)?.OnExplorerActivate(this);
        }

        /// <summary>エクスプローラー選択変更イベントハンドラ</summary>
        protected override void ExplorerSelectionChange()
        {
            base.ExplorerSelectionChange();
            (this.Logic as BizLogic)?.OnExplorerSelectionChange(this);
        }

        /// <summary>エクスプローラーフォルダ変更イベントハンドラ</summary>
        /// <param name="folder"></param>
        protected override void ExplorerCurrentFolderChange(MAPIFolder folder)
        {
            // The new folder from the event is passed to BizLogic unchanged, after the base class
            // has handled it.
            base.ExplorerCurrentFolderChange(folder);
            (this.Logic as BizLogic)?.OnExplorerCurrentFolderChange(this, folder);
        }

        /// <summary>エクスプローラー添付ファイル選択変更イベントハンドラ</summary>
        protected override void ExplorerAttachmentSelectionChange()
        {
            base.ExplorerAttachmentSelectionChange();
            (this.Logic as BizLogic)?.OnExplorerAttachmentSelectionChange(this);
        }

        /// <summary>エクスプローラー返信表示イベントハンドラ</summary>
        /// <param name="accessor"></param>
        protected override void ExplorerInlineResponse(ItemEventAccessor accessor)
        {
            // The same accessor the base class received is handed on, so BizLogic works with the
            // reply item that the base handled.
            base.ExplorerInlineResponse(accessor);
            (this.Logic as BizLogic)?.OnExplorerInlineResponse(this, accessor);
        }

        /// <summary>エクスプローラー返信終了イベントハンドラ</summary>
        protected override void ExplorerInlineResponseClose()
        {
            base.ExplorerInlineResponseClose();
            (this.Logic as BizLogic)?.OnExplorerInlineResponseClose(this);
        }
    }
}
