/*
 * Runs the filter over an account's Inbox and Sent Items as a stepped worker that reports
 * progress. The constructor takes a snapshot of up to BizLogic.MAX_SAMETIME_MAILS entry IDs from
 * each folder. WorkStart resets the index and the result, and WorkExecute starts doInboxFilter,
 * which handles one Inbox entry per call. It then resets the index and hands over to
 * doOutboxFilter, which ends the work by setting a null step. Inbox items are filtered only
 * against InboxTarget and sent items only against OutboxTarget.
 */
using Seal.DesignPattern;
using RennoVel;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace SsAddin.Logic.Filter
{
    // 送信トレイと受信トレイ用の個別フィルタ
    public partial class CrossFilter : MessageWorker
    {
        BizLogic Logic;
        RennoVel.BizFilter._TargetFolder InboxTarget;
        RennoVel.BizFilter._TargetFolder OutboxTarget;
        AccountRuleInformation AccountItem;
        int TotalVolume;
        int ProcessedVolume;
        /// <summary>
        /// Position in whichever ID list the current step walks. Both steps share it, and it is
        /// reset to 0 between them.
        /// </summary>
        int ItemIndex;
        List<string> SelectedInboxIdList;
        List<string> SelectedOutboxIdList;

        // プログレスバーに進捗を表示
        public CrossFilter(BizLogic logic, AccountRuleInformation accountItem, RennoVel.BizFilter._TargetFolder inboxTarget, RennoVel.BizFilter._TargetFolder outboxTarget)
        {
            this.Logic = logic;
            this.AccountItem = accountItem;
            this.InboxTarget = inboxTarget;
            this.OutboxTarget = outboxTarget;

            {
                // Only entry IDs are kept, not the items. Each enumerated object is released in
                // finally, including non-mail objects, which are skipped and not counted. With a
                // limit of 100 and 250 mails, the first 100 in collection order are taken.
                int count = 0;
                SelectedInboxIdList = new List<string>();
                if (AccountItem.InboxItems != null)
                {
                    foreach (object obj in AccountItem.InboxItems)
                    {
                        MailItem item = null;
                        try
                        {
                            item = obj as MailItem;
                            if (item != null)
                            {
                                SelectedInboxIdList.Add(item.EntryID);
                                count++;
                                if (BizLogic.MAX_SAMETIME_MAILS <= count)
                                {
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            Logic.ReleaseComObject(obj);
                        }
                    }
                }
            }


            {
                // Sent items get the same snapshot with their own count, so each folder can add up
                // to the limit.
                int count = 0;
                SelectedOutboxIdList = new List<string>();
                if (AccountItem.SendboxItems != null)
                {
                    foreach (object obj in AccountItem.SendboxItems)
                    {
                        MailItem item = null;
                        try
                        {
                            item = obj as MailItem;
                            if (item != null)
                            {
                                SelectedOutboxIdList.Add(item.EntryID);
                                count++;
                                if (BizLogic.MAX_SAMETIME_MAILS <= count)
                                {
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            Logic.ReleaseComObject(obj);
                        }
                    }
                }
            }


            // Example: 30 inbox IDs and 12 sent IDs give a total of 42. ProcessedVolume rises by
            // one for each entry handled in either step.
            TotalVolume = SelectedInboxIdList.Count + SelectedOutboxIdList.Count;
            ProcessedVolume = 0;
            Terminated = false;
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
        }

        protected override void PreviousExecute()
        {
        }

        protected override void PreviousExit()
        {
        }

        protected override void WorkStart() //（FilterThreadProcedureInLogic）
        {
            // The result starts as success. Only a caught exception in a step, or cancellation in
            // ExitExit, changes it.
            WorkerResult = EWorkerResult.SUCCESS;
            ItemIndex = 0;
        }

        protected override void WorkExecute()
        {
            setNextStep(doInboxFilter);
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
            // Cancellation replaces only a success, so an exception result is kept even if the
            // work was also cancelled.
            if (WorkerResult == EWorkerResult.SUCCESS && Canceled)
            {
                WorkerResult = EWorkerResult.CANCELLED;
            }
        }

        private void doInboxFilter()
        {
            // This is checked first on every call, so a failure below stops the work on the next
            // call and no more items are read.
            if (Terminated){
                setNextStep(null);
                return;
            }

            // ここで件名、DestinationEmail取得判定処理
            if (ItemIndex < SelectedInboxIdList.Count)
            {
                MailItem mailItem = null;
                try
                {
                    string mailEntryId = SelectedInboxIdList[ItemIndex];
                    // The item is fetched again by its ID from this account's store. A null result
                    // is skipped without a message but is still counted as processed.
                    mailItem = AccountItem.findMailItem(Logic, AccountItem.Inbox, mailEntryId);
                    if (mailItem != null)
                    {
                        ItemPropertyAccessor accessor = Logic.CreateManagingAccessor(mailItem, false, false, false, false, false);
                        Logic.doFilter(this.AccountItem, this.InboxTarget, accessor);
                    }
                }
                catch (Exception e)
                {
                    // After a failure the counters below still advance. The next call sees
                    // Terminated and ends with a null step.
                    Logic.FELog(Logic.tr("Cannot execute cross filter reason by") + ": {0}", e.Message);
                    WorkerResult = EWorkerResult.EXCEPTION_THROWN; //（FilterThreadProcedureInLogic）
                    Terminated = true;
                }
                finally
                {
                    if (mailItem != null)
                    {
                        Logic.ReleaseComObject(mailItem);
                    }
                }

                // Returning with the step unchanged leaves doInboxFilter as the next step, so one
                // item is handled per call.
                ItemIndex++;
                ProcessedVolume++;
                return;
            }
            // The index is reset here because doOutboxFilter reuses it for the sent-item list.
            ItemIndex = 0;
            setNextStep(doOutboxFilter);
        }

        private void doOutboxFilter()
        {
            if (Terminated)
            {
                setNextStep(null);
                return;
            }

            // ここで件名、DestinationEmail取得判定処理
            if (ItemIndex < SelectedOutboxIdList.Count)
            {
                MailItem mailItem = null;
                try
                {
                    string mailEntryId = SelectedOutboxIdList[ItemIndex];
                    // Sent items are looked up through the Sent Items folder's store.
                    mailItem = AccountItem.findMailItem(Logic, AccountItem.Outbox, mailEntryId);
                    if (mailItem != null)
                    {
                        ItemPropertyAccessor accessor = Logic.CreateManagingAccessor(mailItem, false, false, false, false, false);
                        Logic.doFilter(this.AccountItem, this.OutboxTarget, accessor);
                    }
                }
                catch (Exception e)
                {
                    Logic.FELog(Logic.tr("Cannot execute cross filter reason by") + ": {0}", e.Message);
                    WorkerResult = EWorkerResult.EXCEPTION_THROWN; //（FilterThreadProcedureInLogic）
                    Terminated = true;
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
            // Both lists are done, and a null step ends the work.
            setNextStep(null);
        }
    }
}
