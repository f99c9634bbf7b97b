/*
 * Builds a snapshot of the Outlook session's accounts as plain AccountInformation records holding
 * only strings, a Guid and a flag, so no COM object is kept after construction. _AccountList's
 * constructor reads the inbox's store ID, wraps each account, marks the one whose delivery store
 * matches as default, and releases each account as it goes. The lookup methods then scan Items in
 * list order and return the first match or null, with no further calls into Outlook.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace RennoVel
{
    /// <summary>account informations</summary>
    public class AccountInformation
    {
        /// <summary>Account ID</summary>
        public Guid Id { get; internal set; }
        /// <summary>delivery store ID</summary>
        public string DeliveryStoreId { get; internal set; }
        /// <summary>mail address</summary>
        public string SmtpAddress { get; internal set; }
        /// <summary>username displayed for merge</summary>
        public string UserName { get; internal set; }
        /// <summary>account display name (for account switching)</summary>
        public string DisplayName { get; internal set; }
        /// <summary>is this the default account</summary>
        public bool IsDefault { get; internal set; }
        /// <summary>folder ID of the deleted items folder</summary>
        public string IgnoreFolderId { get; private set; }

        /// <summary>constructor</summary>
        public AccountInformation()
        {
            // Id is a fresh Guid for each instance, so two records built from the same account
            // never share an Id; every other value starts empty.
            Id = Guid.NewGuid();
            DeliveryStoreId = null;
            SmtpAddress = null;
            UserName = null;
            DisplayName = null;
            IsDefault = false;
            IgnoreFolderId = null;
        }

        /// <summary>constructor</summary>
        /// <param name="account"></param>
        public AccountInformation(Outlook.Account account)
        {
            Id = Guid.NewGuid();
            DeliveryStoreId = null;
            // These start as empty strings and are passed by ref to GetSmtpAddress, whose results
            // are then copied into SmtpAddress and UserName.
            string mail_address = "";
            string name = "";
            IsDefault = false;

            Outlook.Store store = null;
            Outlook.MAPIFolder ignore_folder = null;

            try
            {
                DisplayName = account.DisplayName;

                MailAddressDetail.GetSmtpAddress(account, ref mail_address, ref name);

                SmtpAddress = mail_address;
                UserName = name;

                // A display name is built from UserName and SmtpAddress only when the account
                // reports none; the name_part output is discarded.
                if (string.IsNullOrEmpty(DisplayName))
                {
                    string name_part = null;
                    DisplayName = ItemInterface.BuildDisplayName(UserName, SmtpAddress, ref name_part);
                }

                store = account.DeliveryStore;
                if (store != null)
                {
                    DeliveryStoreId = store.StoreID;
                    // Deleted Items folder of the delivery store; its EntryID is kept only when
                    // non-empty, so IgnoreFolderId otherwise stays null.
                    ignore_folder = store.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
                    if (ignore_folder != null && !string.IsNullOrEmpty(ignore_folder.EntryID))
                    {
                        IgnoreFolderId = ignore_folder.EntryID;
                    }
                }
            }
            catch (System.Exception)
            {
                // Any throw in the try lands here. DisplayName keeps whatever was read before the
                // failure, SmtpAddress and UserName are overwritten from the account's own
                // properties, and DeliveryStoreId and IgnoreFolderId stay null unless they were
                // set before the throw.
                SmtpAddress = account.SmtpAddress;
                UserName = account.UserName;
            }
            finally
            {
                // Folder and store are released on success and failure alike; the account itself
                // is not released here because the caller owns it.
                if (ignore_folder != null)
                {
                    if (Marshal.IsComObject(ignore_folder)) Marshal.ReleaseComObject(ignore_folder);
                }
                if (store != null)
                {
                    if (Marshal.IsComObject(store)) Marshal.ReleaseComObject(store);
                }
            }
        }
    }

    /// <summary>Account list manager</summary>
    public class _AccountList
    {
        /// <summary>account list</summary>
        public List<AccountInformation> Items { get; private set; }

        /// <summary>constructor</summary>
        /// <param name="logic">add-in logic</param>
        /// <param name="session">application session</param>
        public _AccountList(AddinLogic logic, NameSpace session)
        {
            Outlook.Accounts accounts = null;
            Outlook.MAPIFolder default_folder = null;

            try
            {
                // The inbox lookup has its own try. If it fails, inbox_store_id stays null, no
                // account is marked default, and the list is still built.
                string inbox_store_id = null;
                try
                {
                    default_folder = session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
                    if (default_folder != null)
                    {
                        inbox_store_id = default_folder.StoreID;
                    }
                }
                catch
                {
                    default_folder = null;
                }

                Items = new List<AccountInformation>();
                accounts = session.Accounts;
                if (accounts != null)
                {
                    foreach (Account account in accounts)
                    {
                        AccountInformation ai = new AccountInformation(account);
                        // The account whose delivery store holds the inbox is marked default; the
                        // null check keeps an account without a store from matching when the inbox
                        // lookup also failed and left inbox_store_id null.
                        if (ai.DeliveryStoreId != null && ai.DeliveryStoreId == inbox_store_id)
                        {
                            ai.IsDefault = true;
                        }
                        Items.Add(ai);
                        // Each account COM object is released as soon as its record exists, since
                        // the record copies only strings and flags from it.
                        logic.ReleaseComObject(account, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure while walking the accounts is only logged: Items keeps the records
                // added before it, and the remaining accounts are skipped.
                logic.ErrorLog("Failed to build account list : " + ex.Message);
            }
            finally
            {
                if (accounts != null)
                {
                    // Collection and inbox folder are released whether or not the walk succeeded.
                    logic.ReleaseComObject(accounts, false);
                }
                if (default_folder != null)
                {
                    logic.ReleaseComObject(default_folder, false);
                }
            }
        }

        /// <summary>get all email address</summary>
        /// <returns>list of email</returns>
        public List<string> getMailAddressList()
        {
            // Holds one entry per item in list order, with duplicates and null or empty addresses
            // included; the list is empty when Items is null.
            List<string> l = new List<string>();
            if (Items != null)
            {
                foreach (AccountInformation ai in Items)
                {
                    l.Add(ai.SmtpAddress);
                }
            }
            return l;
        }

        /// <summary>find account info for the given display name</summary>
        /// <param name="display_name">display name</param>
        /// <returns>account info if found or null</returns>
        public AccountInformation findAccountInfo(string display_name)
        {
            if (Items != null)
            {
                foreach (AccountInformation ai in Items)
                {
                    // Uses ordinal string equality and returns the first match; a null
                    // display_name matches a record whose DisplayName is null.
                    if (ai.DisplayName == display_name)
                    {
                        return ai;
                    }
                }
            }
            return null;
        }

        /// <summary>find account info for the given Delivery Store Id</summary>
        /// <param name="store_id">Delivery Store Id</param>
        /// <returns>account infp if found or null</returns>
        public AccountInformation GetAccountForStore(string store_id)
        {
            foreach (AccountInformation ai in Items)
            {
                // Returns the first record with an equal store ID. Accounts without a delivery
                // store keep a null DeliveryStoreId, so a null store_id matches the first of
                // those.
                if (ai.DeliveryStoreId == store_id)
                {
                    return ai;
                }
            }
            return null;
        }

    }
}
