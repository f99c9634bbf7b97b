/*
 * Builds one AccountRuleInformation per Outlook account, in the order the session lists the
 * accounts, so an index into AccountList identifies one account. For each account it records the
 * delivery store, the default Inbox and Sent Mail folders and their item collections. It creates
 * the account's rule from the filter data path and SMTP address, registers both folders on it, and
 * subscribes the item-add events to the logic's receive and sent handlers.
 */
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;

namespace SsAddin.Logic.Filter
{
    // アカウント別の設定
    public class AccountRuleManager
    {
        Accounts Accounts;
        public List<AccountRuleInformation> AccountList { get; set; }

        // アカウント毎に受信トレイと送信済みアイテムをトリガーフォルダとして登録する
        public AccountRuleManager(BizLogic logic)
        {
            AccountList = new List<AccountRuleInformation>();
            Accounts = logic.OutlookSession.Accounts;
            foreach (Account account in Accounts)
            {
                var info = new AccountRuleInformation();
                info.Store = account.DeliveryStore;
                MAPIFolder root = info.Store.GetRootFolder();
                // xrossFilter finds the account by the name of its store's root folder.
                info.DisplayName = root.Name;
                // The root folder is only needed for its name. The store, folders and Items stay
                // held by the entry, because the events and later lookups use them.
                logic.ReleaseComObject(root);
                info.Inbox = info.Store.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
                info.Outbox = info.Store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                info.InboxItems = info.Inbox.Items;
                info.SendboxItems = info.Outbox.Items;
                info.AccountRule = new RennoVel.BizFilter._AccountRule(logic.FilterDataPath, account.SmtpAddress);
                info.AccountRule.AddFolder(new RennoVel._FolderInfo(info.Inbox));
                info.AccountRule.AddFolder(new RennoVel._FolderInfo(info.Outbox));
                info.InboxItems.ItemAdd += logic.OnItemRecieve;
                info.SendboxItems.ItemAdd += logic.OnItemSent;
                AccountList.Add(info);
                logic.ReleaseComObject(account);
            }
        }
    }
}
