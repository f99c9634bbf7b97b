/*
 * Holds one mail account's Outlook objects and filter rule, and fetches a mail item again by entry
 * ID within that account's store. AccountRuleManager creates one instance per account and fills
 * every field. The _FolderInfo overload picks Inbox or Outbox by entry ID and passes the folder to
 * the MAPIFolder overload, which does the lookup.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using RennoVel;

namespace SsAddin.Logic.Filter
{
    // アカウント毎のフィルタ設定
    public class AccountRuleInformation
    {
        // 既存データ
        public string DisplayName { get; set; } // アカウントの表示名
        public Store Store { get; set; } // アカウントのストア
        public MAPIFolder Inbox { get; set; } // アカウントの受信トレイのフォルダ
        public MAPIFolder Outbox { get; set; } // アカウントの送信済みアイテムのフォルダ
        /// <summary>
        /// AccountRuleManager assigns Inbox.Items here, which is the folder's whole item
        /// collection, and attaches its ItemAdd handler to this object. Keeping it in a field keeps
        /// that Outlook event subscription alive.
        /// </summary>
        public Items InboxItems { get; set; }     // 受信トレイの未読メール
        public Items SendboxItems { get; set; }   // 送信済みアイテムのメール

        // フィルタ用データ
        public RennoVel.BizFilter._AccountRule AccountRule { get; set; } // アカウント別フィルタ情報

        public AccountRuleInformation()
        {
            this.DisplayName = null;
            this.Store = null;
            this.Inbox = null;
            this.Outbox = null;
            this.InboxItems = null;
            this.SendboxItems = null;
            this.AccountRule = null;
        }

        // エントリーIDから条件に適合したフォルダからメールを再取得する
        public MailItem findMailItem(BizLogic logic, _FolderInfo trigger_folder, string item_entry_id)
        {
            // This stays null when the trigger matches neither folder, and the overload below then
            // returns null without calling Outlook.
            MAPIFolder folder = null;
            {
                if (this.Inbox.EntryID == trigger_folder.EntryID)
                {
                    folder = this.Inbox;
                }
                else if (this.Outbox.EntryID == trigger_folder.EntryID)
                {
                    folder = this.Outbox;
                }
            }
            return findMailItem(logic, folder, item_entry_id);
        }

        // エントリーIDから再取得する
        public MailItem findMailItem(BizLogic logic, MAPIFolder trigger, string item_entry_id)
        {
            if (trigger != null && logic != null)
            {
                try
                {
                    // The folder supplies the store ID, so the lookup is limited to this account's
                    // store. Any exception here, in the lookup or in the conversion on return is
                    // logged, and null comes back.
                    string store_id = trigger.StoreID;
                    dynamic result = logic.OutlookSession.GetItemFromID(item_entry_id, store_id);
                    if (result != null)
                    {
                        return result;
                    }
                }
                catch (Exception e)
                {
                    logic.FELog(e.Message);
                }
            }
            return null;
        }

    }
}
