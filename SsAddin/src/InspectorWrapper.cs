/*
 * Wraps an Outlook inspector and decides once, at construction, whether its item is managed. The
 * item's type is read through ItemTypeAccessor and checked with IsTargetItemType. Only for a
 * target type is an accessor created and stored in CurrentItemInterface; otherwise the property
 * stays null. Lifecycle overrides just call the base, and attachment selection changes are also
 * forwarded to BizLogic.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;
using RennoVel;
using Forms = System.Windows.Forms;


namespace SsAddin
{
    using SsAddin.Accessor;

    /// <summary>インスペクター（メール詳細表示）のラッパークラス</summary>
    public class InspectorWrapper : global::RennoVel.InspectorWrapper
    {
        /// <summary>管理対象アイテムのアクセサ（対象外のアイテムでは null）</summary>
        public ItemInterfaceAccessor CurrentItemInterface { get; private set; }

        /// <summary>コンストラクタ</summary>
        /// <param name="logic"></param>
        /// <param name="inspector"></param>
        public InspectorWrapper(BizLogic logic, Microsoft.Office.Interop.Outlook.Inspector inspector) :
            base(logic, inspector)
        {
            object item = null;

            // Any failure while reading or classifying the item is caught and logged, so the
            // wrapper is still built, with CurrentItemInterface left null.
            try
            {
                item = this.Inspector.CurrentItem;
                // An inspector without a current item leaves CurrentItemInterface null.
                if (item != null)
                {
                    ItemTypeAccessor typeAcc = new ItemTypeAccessor(logic, item, false);

                    if (logic.IsTargetItemType(typeAcc.ItemType) == true)
                    {
                        // Because of the `as` cast, an accessor that is not an
                        // ItemInterfaceAccessor also leaves the property null.
                        this.CurrentItemInterface = logic.CreateManagingAccessor(item, false, true, true, true, true) as ItemInterfaceAccessor;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Only the exception message is logged; the stack trace is not kept.
                logic.ErrorLog("Failed to constract InspectorWrapper :" + e.Message);
            }
        }

        private void FormDropFilesClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>クローズ時に呼び出されるメソッド</summary> 
        protected override void AtClose()
        {
            base.AtClose();
        }

        /// <summary>アクティベート時に呼び出されるメソッド</summary> 
        protected override void OnActivate()
        {
            base.OnActivate();
        }

        /// <summary>ディアクティベート時に呼び出されるメソッド</summary> 
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
        }

        /// <summary>アタッチメントの選択変更時に呼び出されるメソッド</summary> 
        protected override void OnAttachmentSelectionChange()
        {
            // Base handling runs first, then BizLogic receives this wrapper.
            base.OnAttachmentSelectionChange();
            (this.Logic as BizLogic)?.OnInspectorAttachmentSelectionChange(this);
        }
    }
}
