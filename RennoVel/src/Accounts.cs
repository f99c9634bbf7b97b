/*
 * Static helpers over the session's Outlook accounts. One returns all accounts; the others find
 * the account whose delivery store has the same StoreID as a given store, and
 * GetCurrentSmtpAddress chains the explorer's current folder, its store and that lookup to yield
 * an SMTP address. Each method releases the collections and non-matching items it opens, while any
 * Account or Store it returns, directly or through a ref, stays live and becomes the caller's to
 * release. Exceptions are not caught; they reach the caller after the finally blocks release what
 * was acquired.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace RennoVel
{
    /// <summary>Account manager</summary>
    public class Accounts
    {
        /// <summary>Get account list</summary>
        /// <param name="application">application</param>
        /// <returns>account list</returns>
        public static List<Account> GetAccountList(Application application)
        {
            // Only the session and the Accounts collection are released; the Account objects added
            // to result stay live for the caller.
            NameSpace session = null;
            Outlook.Accounts accounts = null;
            List<Account> result = new List<Account>();

            try
            {
                session = application.Session;
                accounts = session.Accounts;
                if (accounts != null)
                {
                    foreach (Account account in accounts)
                    {
                        result.Add(account);
                    }
                }
            }
            catch
            {
                // Rethrows unchanged, so the failure propagates with its original stack after the
                // finally block runs.
                throw;
            }
            finally
            {
                if (accounts != null)
                {
                    if (Marshal.IsComObject(accounts)) Marshal.ReleaseComObject(accounts);
                }
                if (session != null)
                {
                    if (Marshal.IsComObject(session)) Marshal.ReleaseComObject(session);
                }
            }
            // Empty when the session returns no accounts collection.
            return result;
        }

        /// <summary>Get current account mail for current explorer</summary>
        /// <param name="session">outlook session</param>
        /// <param name="explorer">current explorer</param>
        /// <returns>SMTP Address</returns>
        public static string GetCurrentSmtpAddress(NameSpace session, Explorer explorer)
        {
            // Stays null when the current folder's store is not the delivery store of any account.
            string result = null;

            Outlook.MAPIFolder folder = null;
            Outlook.Store folder_store = null;
            Outlook.Store account_store = null;
            Outlook.Account target_account = null;

            try
            {
                folder = explorer.CurrentFolder;
                folder_store = folder.Store;
                // On a match the private lookup hands back both the account and its store
                // unreleased, which is why the finally block below releases them.
                if (folder_store != null && Accounts.GetAccountForStore(session, folder_store, ref account_store, ref target_account))
                {
                    result = target_account.SmtpAddress;
                }
            }
            finally
            {
                // Releases in reverse order of acquisition; each null check covers a step that
                // threw or found nothing.
                if (target_account != null)
                {
                    if (Marshal.IsComObject(target_account)) Marshal.ReleaseComObject(target_account);
                }
                if (account_store != null)
                {
                    if (Marshal.IsComObject(account_store)) Marshal.ReleaseComObject(account_store);
                }
                if (folder_store != null)
                {
                    if (Marshal.IsComObject(folder_store)) Marshal.ReleaseComObject(folder_store);
                }
                if (folder != null)
                {
                    if (Marshal.IsComObject(folder)) Marshal.ReleaseComObject(folder);
                }
            }

            return result;
        }

        /// <summary>Get account associated to a delivery folder store</summary>
        /// <param name="session">Outlook session</param>
        /// <param name="store">folder delivery store</param>
        /// <param name="target_store">delivery store of the account</param>
        /// <param name="target_account">account associated</param>
        /// <returns>true if the account has been found</returns>
        private static bool GetAccountForStore(NameSpace session, Store store, ref Store target_store, ref Account target_account)
        {
            Outlook.Accounts accounts = null;
            try
            {
                // StoreID strings are compared, and store.StoreID is read again on every pass.
                accounts = session.Accounts;
                foreach (Account account in accounts)
                {
                    Store account_store = account.DeliveryStore;
                    if (account_store != null)
                    {
                        if (account_store.StoreID == store.StoreID)
                        {
                            // The matching store and account are not released: ownership passes to
                            // the caller through the refs, and the loop exits at once.
                            target_store = account_store;
                            target_account = account;
                            return true;
                        }
                        if (Marshal.IsComObject(account_store)) Marshal.ReleaseComObject(account_store);
                    }
                    // Non-matching accounts are released on each pass, after their store.
                    if (Marshal.IsComObject(account)) Marshal.ReleaseComObject(account);
                }
            }
            finally
            {
                if (accounts != null)
                {
                    if (Marshal.IsComObject(accounts)) Marshal.ReleaseComObject(accounts);
                }
            }
            // When false is returned, the ref arguments keep the values the caller passed in.
            return false;
        }

        /// <summary>Get account associated to a folder</summary>
        /// <param name="session">Outlook session</param>
        /// <param name="folder_store">delivery store of the folder</param>
        /// <returns>Outlook account or null</returns>
        public static Account GetAccountForFolderStore(NameSpace session, Store folder_store)
        {
            Outlook.Accounts accounts = null;
            try
            {
                accounts = session.Accounts;
                if (accounts != null)
                {
                    foreach (Account account in accounts)
                    {
                        // An account without a delivery store is skipped; the store read on each
                        // pass is released at once.
                        Store account_store = account.DeliveryStore;
                        // The match is decided before the store is released, so the store is freed
                        // on both the matching and non-matching paths.
                        bool matched = account_store != null && account_store.StoreID == folder_store.StoreID;
                        if (account_store != null && Marshal.IsComObject(account_store)) Marshal.ReleaseComObject(account_store);
                        if (matched)
                        {
                            // The returned account is not released; the caller owns it.
                            return account;
                        }
                        if (Marshal.IsComObject(account)) Marshal.ReleaseComObject(account);
                    }
                }
            }
            finally
            {
                if (accounts != null)
                {
                    if (Marshal.IsComObject(accounts)) Marshal.ReleaseComObject(accounts);
                }
            }
            // Null when no account's delivery store has the folder store's ID, or when the session
            // returns no accounts collection.
            return null;
        }

    }
}
