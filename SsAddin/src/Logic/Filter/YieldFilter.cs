/*
 * Filters the mail items selected in Outlook as a stepped worker that reports progress. The
 * constructor collects up to BizLogic.MAX_SAMETIME_MAILS entry IDs from the selection. It uses the
 * first mail item to find the account and trigger folder, then loads that folder's rule, and marks
 * the worker terminated if either is missing. doSelectionFilter then handles one ID per call and
 * tries the rule's target folders in order.
 */
using Microsoft.Office.Interop.Outlook;
using Seal.DesignPattern;
using RennoVel;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SsAddin.Logic.Filter
{
    public partial class YieldFilter : MessageWorker
    {
        BizLogic Logic;
        _FolderInfo TriggerFolder;
        AccountRuleInformation AccountItem;
        RennoVel.BizFilter._FolderRule AccountRule;
        List<string> SelectedIdList;
        int TotalVolume;
        int ProcessedVolume;
        int ItemIndex;

        // プログレスバーに進捗を表示
        public YieldFilter(BizLogic logic, Selection selection)
        {
            this.Logic = logic;
            this.TriggerFolder = null;
            AccountItem = null;
            AccountRule = null;
            ProcessedVolume = 0;

            //選択アイテム取得の初期化
            int account_index = -1; // なければ -1
            MailItem first = null;
            SelectedIdList = new List<string>();
            int count = 0;
            string lastEntryID = null;
            foreach (object obj in selection)
            {
                MailItem item_mailItem = null;
                // kept marks the first mail item, which is not released here because the account
                // lookup after the loop needs it. It is released there.
                bool kept = false;
                try
                {
                    // 選択されているアイテムがメールアイテムの場合
                    item_mailItem = obj as MailItem;
                    if (item_mailItem != null)
                    {
                        if (first == null)
                        {
                            kept = true;
                            first = item_mailItem;
                        }
                        // Only a repeat of the ID just before is skipped. A selection A, A, B
                        // gives [A, B], but A, B, A gives three entries.
                        if (lastEntryID != item_mailItem.EntryID)
                        {
                            lastEntryID = item_mailItem.EntryID;
                            SelectedIdList.Add(lastEntryID);
                            count++;
                        }
                        // The limit counts added IDs. Reaching it stops the loop, and finally
                        // still releases the current object unless it was kept.
                        if (BizLogic.MAX_SAMETIME_MAILS <= count)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (!kept)
                    {
                        Logic.ReleaseComObject(obj);
                    }
                }
            }
            TotalVolume = SelectedIdList.Count;

            // 対象アカウント決定
            if (0 < TotalVolume){
                // TotalVolume is above zero only if some mail item was seen, so first is set here.
                // find_account_trigger fills account_index and TriggerFolder. The rule is loaded
                // before FilterRules is indexed by that folder.
                if (logic.find_account_trigger(first, ref account_index, ref this.TriggerFolder)){
                    AccountItem = logic.AccountsManager.AccountList[account_index];
                    AccountItem.AccountRule.LazyLoad(this.Logic.Logger);
                    AccountRule = AccountItem.AccountRule.FilterRules[TriggerFolder];
                }
                Logic.ReleaseComObject(first);
            }
            // If the selection has no mail or the account lookup fails, AccountItem stays null,
            // and doSelectionFilter ends at its first call.
            if (AccountItem == null || AccountRule == null)
            {
                Terminated = true;
            }
        }

        public override int getTotalVolume()
        {
            return TotalVolume;
        }

        public override int getProcessedVolume()
        {
            return ProcessedVolume;
        }

        protected override void PreviousStart()
        {
            // The result starts as success. The catch in doSelectionFilter and ExitExit are the
            // only places here that change it.
            WorkerResult = EWorkerResult.SUCCESS;
        }

        protected override void PreviousExecute()
        {
        }

        protected override void PreviousExit()
        {
        }

        protected override void WorkStart() //（FilterThreadProcedureInLogic）
        {
            ItemIndex = 0;
        }

        protected override void WorkExecute()
        {
            setNextStep(doSelectionFilter);
        }

        protected override void WorkExit()
        {
        }

        protected override void ExitStart()
        {
        }

        protected override void ExitExecute()
        {
        }

        protected override void ExitExit()
        {
            if (WorkerResult == EWorkerResult.SUCCESS && Canceled)
            {
                WorkerResult = EWorkerResult.CANCELLED;
            }
        }

        private void doSelectionFilter()
        {
            if (Terminated)
            {
                setNextStep(null);
                return;
            }

            // ここで件名、DestinationEmail取得判定処理
            if (ItemIndex < TotalVolume)
            {
                string item_entry_id = SelectedIdList[ItemIndex];
                MailItem mailItem = null;
                try
                {
                    // The _FolderInfo overload matches TriggerFolder to the account's Inbox or
                    // Sent Items. Any other folder gives null, and the item is skipped but still
                    // counted.
                    mailItem = AccountItem.findMailItem(this.Logic, TriggerFolder, item_entry_id);
                    if (mailItem != null)
                    {
                        ItemPropertyAccessor accessor = this.Logic.CreateManagingAccessor(mailItem, 
                            false, //is_inline
                            false, //release_on_close
                            false, //inspector_child
                            false, //manage_reply
                            false); //manage_attachments
                        int rule_count = 0;
                        // Targets are tried in rule order, and the first doFilter that returns
                        // true ends the loop. With MAX_RULES at 3, a fourth target logs a warning
                        // and stops the loop. A MAX_RULES of 0 or less means no limit.
                        foreach (RennoVel.BizFilter._TargetFolder target in AccountRule.TargetFolders)
                        {
                            rule_count++;
                            if (0 < BizLogic.MAX_RULES && BizLogic.MAX_RULES < rule_count)
                            {
                                Logic.FWLog(Logic.tr("Mail item filter canceled by rule count"));
                                break;
                            }
                            if(Logic.doFilter(this.AccountItem, target, accessor))
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logic.FELog(Logic.tr("Cannot execute selection filter reason by") + ": {0}", e.Message);
                    WorkerResult = EWorkerResult.EXCEPTION_THROWN; //（FilterThreadProcedureInLogic）
                    Terminated = true;
                    // Returning here skips the counters. finally still releases the item, and the
                    // next call ends the work.
                    return;
                }
                finally
                {
                    if (mailItem != null)
                    {
                        Logic.ReleaseComObject(mailItem);
                    }
                }

                ItemIndex++;
                ProcessedVolume++;
                return;
            }

            // Every selected ID has been handled, and a null step ends the work.
            setNextStep(null);
        }
    }
}
