/*
 * Checks whether a set of e-mail addresses already exists among Outlook contacts and groups,
 * starting from one root folder. findMailAddress hands the shared MailFinder list to
 * findFolderParam, which walks the folder tree depth-first. In folders shown as address books it
 * runs one Items.Find per unmatched address, then opens the folder's distribution lists through
 * findFolderItems, descending into nested groups with searchMembers. A match is recorded by
 * setting MailFinder.Processed on the shared list. The search methods return true only once
 * isFinished reports every entry processed, and that true ends the remaining search. Items
 * collections, child folders and group members are released in finally blocks.
 */
using Seal.Slogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RennoVel
{
  public class Contact
  {
    /// <summary>
    /// Restrict filter that keeps only distribution-list items, so findFolderItems iterates groups
    /// rather than ordinary contacts.
    /// </summary>
    static string RestrictDistListFilter = "[MessageClass] = \"IPM.DistList\"";

    Microsoft.Office.Interop.Outlook.MAPIFolder RootFolder;
    /// <summary>
    /// May be null, in which case log writes nothing.
    /// </summary>
    Seal.Slogger.SscLogger Logger;

    /// <summary>
    /// 全メアド検出チェック
    /// </summary>
    public static bool isFinished( List<MailFinder> mails )
    {
      // An empty list never counts as finished. With two entries and one Processed the loop
      // returns false; with both Processed it returns true. A null list throws
      // NullReferenceException at Count.
      bool res = 0 < mails.Count;
      foreach (var mail in mails)
      {
        if (!mail.Processed)
          return false;
      }
      return res;
    }

    public Contact( Microsoft.Office.Interop.Outlook.MAPIFolder rootFolder, SscLogger logger )
    {
      this.Logger = logger;
      this.RootFolder = rootFolder;
    }
    private void log( string msg )
    {
      if (this.Logger != null)
      {
        this.Logger.put(msg, ELogLevel.ELOG_DEBUG);
      }
    }

    /// <summary>
    /// 連絡先検索
    /// </summary>
    /// <param name="mails"></param>
    /// <returns></returns>
    public bool findMailAddress( List<MailFinder>mails )
    {
      // Null or empty input returns false before any folder is touched, consistent with isFinished
      // never reporting an empty list as done.
      if (mails == null || mails.Count == 0)
        return false;

      this.log(string.Format("連絡先検索開始： メール件数{0}件", mails.Count));

      // - 1st try --------------------------------------
      if (findFolderParam(this.RootFolder, mails))
      {
        this.log("連絡先検索終了-検出-" + Environment.NewLine);
        return true;
      }
      // False here means not every address was matched; entries found so far still carry Processed
      // = true, so the caller can read partial results from the list.
      this.log("連絡先検索終了-未登録-" + Environment.NewLine);
      return false;
    }

    private bool findFolderParam(
        Microsoft.Office.Interop.Outlook.MAPIFolder folder, List<MailFinder> mails)
    {
      Microsoft.Office.Interop.Outlook.Items items = null;
      bool found = false;
      // Order per folder: Find on its items if it is an address book, then its distribution lists,
      // then each child folder in turn. The first step that finishes every address returns true up
      // the recursion.
      if (folder == null)
        return false;
      try
      {
        items = folder.Items;
        if (items == null)
          return false;
        // Items type をチェックする
        if (folder.ShowAsOutlookAB) // ABフォルダー検出
        {
          // The name is used only in the log line; reading it can throw, so a fixed text replaces
          // it instead of aborting the folder.
          string foldername = "";
          try
          {
            foldername = folder.Name;
          }
          catch
          {
            foldername = "Access denyed";
          }
          this.log(string.Format("フォルダ[{0}]検索中...", foldername));
          // Addresses already matched in an earlier folder are skipped, so each address costs at
          // most one Find per address-book folder until it is found.
          foreach (var mail in mails)
          {
            if (!mail.Processed)
            {
              this.log(string.Format(" Items.Find({0} or {1})...", mail.MailAddress, mail.X400));
              // The assignment also records whether any match was found in this folder, but only
              // finishing every address returns early. The found item itself is released at once.
              object hit = items.Find(mail.FindParameter);
              if (hit != null && Marshal.IsComObject(hit)) Marshal.ReleaseComObject(hit);
              if (found = (hit != null))
              {
                this.log(string.Format(" -- 検出:{0} or {1}", mail.MailAddress, mail.X400));
                mail.Processed = true;
                if (isFinished(mails))
                {
                  this.log(" --- 全メール検索完了");
                  return true;
                }
              }
            }
          }
          // - 3rd try----------------------------------------
          found = findFolderItems(items, mails);
          if (found)
            return found;
        }
        // Children are visited even when this folder is not an address book, so address-book
        // folders nested under ordinary folders are still reached.
        if (folder.Folders != null)
        {
          foreach (Microsoft.Office.Interop.Outlook.MAPIFolder child in folder.Folders)
          {
            try
            {
              found = findFolderParam(child, mails);
              if (found)
                return found;
            }
            catch (Exception ex)
            {
              // A failure in one child is logged and the walk continues with the next sibling
              // rather than ending the whole search.
              this.log("　検索例外発生：" + ex.Message);
            }
            finally
            {
              if (Marshal.IsComObject(child)) Marshal.ReleaseComObject(child);
            }
          }
        }
      }
      finally
      {
        if (items != null)
        {
          if (Marshal.IsComObject(items)) Marshal.ReleaseComObject(items);
        }
      }
      return false;
    }

    private bool findFolderItems(Microsoft.Office.Interop.Outlook.Items items, List<MailFinder> mails)
    {
      bool found = false;
      if (items == null)
        return found;
      Microsoft.Office.Interop.Outlook.Items distLists = null;
      try
      {
        // Restrict yields a separate filtered collection; the finally at the end of the method
        // releases it.
        distLists = items.Restrict(RestrictDistListFilter);
        if (distLists != null && 0 < distLists.Count)
        {
          this.log(string.Format("グループ{0}件の検査を開始・・・", distLists.Count));
          foreach (object item in distLists)
          {
            Microsoft.Office.Interop.Outlook.DistListItem disList = null;
            try
            {
              disList = item as Microsoft.Office.Interop.Outlook.DistListItem;
              if (disList != null)
              {
                // GetMember is 1-based, hence the pre-increment. With MemberCount 3 the calls are
                // GetMember(1), GetMember(2) and GetMember(3), after which i is 3 and the loop
                // ends. The loop also stops as soon as found turns true.
                for (int i = 0; i < disList.MemberCount && !found; )
                {
                  Microsoft.Office.Interop.Outlook.Recipient member = null;
                  Microsoft.Office.Interop.Outlook.AddressEntry memberEntry = null;
                  Microsoft.Office.Interop.Outlook.AddressEntries memberMembers = null;
                  try
                  {
                    member = disList.GetMember(++i);
                    if (member != null)
                    {
                      try
                      {
                        memberEntry = member.AddressEntry;
                      }
                      catch { memberEntry = null; }
                      if (memberEntry != null)
                      {
                        try
                        {
                          // Members is non-null for a nested group. If reading it throws, the
                          // entry is treated as having no nested members.
                          memberMembers = memberEntry.Members;
                        }
                        catch { memberMembers = null; }
                      }
                      // A nested group is searched recursively and a single entry is compared by
                      // its address. When no AddressEntry could be read, the recipient's own
                      // Address is compared directly.
                      if (memberMembers != null)
                      {
                        found = searchMembers(memberMembers, mails);
                      }
                      else if (memberEntry != null)
                      {
                        found = findConactItemFromAddrEntry(memberEntry, mails);
                      }
                      else
                      {
                        // グループなのでデータ無しのため直接比較
                        foreach (MailFinder mail in mails)
                        {
                          if (!mail.Processed)
                          {
                            this.log(string.Format(" グループ名と比較中({0})...", mail.MailAddress));
                            // The comparison ignores letter case, so addresses that differ only in
                            // capitals still match.
                            if (string.Compare(member.Address, mail.MailAddress, true) == 0)
                            {
                              mail.Processed = true;
                              this.log(string.Format(" -- 検出:{0}", mail.MailAddress));
                              // found becomes true only when this match completes the whole list.
                              // The break leaves the foreach, and the for condition then ends the
                              // member loop.
                              if (found = isFinished(mails))
                              {
                                this.log(" -- 全検索終了");
                                break;
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                  finally
                  {
                    // Released innermost first, including after exceptions, so each member's
                    // wrappers are freed before the next GetMember call.
                    if (memberMembers != null && Marshal.IsComObject(memberMembers)) Marshal.ReleaseComObject(memberMembers);
                    if (memberEntry != null && Marshal.IsComObject(memberEntry)) Marshal.ReleaseComObject(memberEntry);
                    if (member != null)
                    {
                      if (Marshal.IsComObject(member)) Marshal.ReleaseComObject(member);
                    }
                  }
                }
                if (found)
                {
                  return found;
                }
              }
            }
            catch
            {
              // An exception in one group is swallowed and the next group is tried.
              found = false;
            }
            finally
            {
              // Every enumerated item is released, whether or not it was a DistListItem.
              if (item != null)
              {
                if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
              }
            }
          }
        }
        found = recursiveFindItems(items, mails);
      }
      catch (Exception ex)
      {
        this.log("　検索例外発生：" + ex.Message);
      }
      finally
      {
        if (distLists != null && Marshal.IsComObject(distLists)) Marshal.ReleaseComObject(distLists);
      }
      return found;
    }

    private bool searchMembers(Microsoft.Office.Interop.Outlook.AddressEntries members, List<MailFinder> mails)
    {
      bool found = false;
      Microsoft.Office.Interop.Outlook.AddressEntries membersChild = null;
      try
      {
        // checking member
        if (members == null)
          return false;
        // Depth-first: a member with its own Members is a nested group and is searched before its
        // next sibling. A true result means every address is matched and returns at once.
        foreach (Microsoft.Office.Interop.Outlook.AddressEntry member in members)
        {
          string membername = "";
          try
          {
            membername = member.Name;
          }
          catch
          {
            // Used only in the log line.
            membername = "error name ";
          }
          this.log(string.Format("checking member{0} ...", membername));
          try
          {
            membersChild = member.Members;
          }
          catch
          {
            membersChild = null;
          }
          if (membersChild != null)
          {
            if (searchMembers(membersChild, mails))
              return true;
          }
          else
          {
            found = findConactItemFromAddrEntry(member, mails);
            if (found)
              return found;
          }
        }
      }
      catch
      {
      }
      // Any exception while enumerating ends this group silently. found is false whenever this
      // line is reached, because every true result returns immediately.
      return found;
    }

    private bool findConactItemFromAddrEntry(
        Microsoft.Office.Interop.Outlook.AddressEntry addrEntry, List<MailFinder> mails)
    {
      // Outlook上の既存の連絡先と比較する処理
      foreach (MailFinder mail in mails)
      {
        // The loop continues after a match, so several unprocessed MailFinders holding the same
        // address are all marked by one entry.
        if (!mail.Processed)
        {
          this.log(string.Format(" MembersEntry compare({0})...", mail.MailAddress));
          if (string.Compare(mail.MailAddress, addrEntry.Address, true) == 0)
          {
            mail.Processed = true;
            this.log(string.Format(" -- 検出:{0}", mail.MailAddress));
            if (isFinished(mails))
            {
              this.log(" -- 全検索完了");
              return true;
            }
          }
        }
      }
      // False does not mean no match: entries may have been marked Processed above while others
      // remain open.
      return false;
    }

    private bool recursiveFindItems(Microsoft.Office.Interop.Outlook.Items items, List<MailFinder> mails)
    {
      return false;
    }

    /// <summary>
    /// ContactItem 向け検査
    /// </summary>
    /// <param name="addrEntry"></param>
    /// <param name="mails"></param>
    /// <returns></returns>
    private bool findConactItemFromAddrEntry2(Microsoft.Office.Interop.Outlook.AddressEntry addrEntry, List<MailFinder> mails)
    {
      bool found = true;
      Microsoft.Office.Interop.Outlook.ContactItem contact = null;
      Microsoft.Office.Interop.Outlook.ExchangeUser exuser = null;
      try
      {
        // http://msdn.microsoft.com/ja-jp/library/microsoft.office.interop.outlook.addressentryusertype.aspx
        var type = addrEntry.AddressEntryUserType;
        if (Globals.IsExchangeAddressEntry(type))
        {
          // Exchnageユーザー取得code
          try
          {
            try
            {
              exuser = addrEntry.GetExchangeUser();
            }
            catch
            {
              exuser = null;
            }
            if (exuser != null)
            {
              found = isExchangeProperty(exuser, mails);
            }
            else
            {
              try
              {
                contact = addrEntry.GetContact();
              }
              catch
              {
                contact = null;
              }
              if (contact != null)
              {
                found = isContactProperty(contact, mails);
              }
              else
              {
                // サポートされていないアドレスエントリ
                foreach (MailFinder mail in mails)
                {
                  if (!mail.Processed && string.Compare(mail.MailAddress, addrEntry.Address, true) == 0)
                  {
                    mail.Processed = true;
                    if (isFinished(mails))
                    {
                      return true;
                    }
                  }
                }
              }
            }
          }
          catch (Exception)
          {
            this.log(string.Format("cannot get exchange infomation"));
            found = false;
          }
        }
        else if (Globals.IsExchangeDistributionList(type))
        {
          this.log(string.Format("service unable: olExchangeDistributionListAddressEntry"));
        }
        else if (Globals.IsDistributionList(type))
        {
          this.log(string.Format("service unable: olOutlookDistributionListAddressEntry"));
        }
        else if (addrEntry.Type.Equals("MAPIPDL") || addrEntry.Type.Equals("MAPIDL"))
        {
          this.log(string.Format("service unable: MAPIPDL or MAPIDL"));
        }
        else
        {
          try
          {
            contact = addrEntry.GetContact();
          }
          catch
          {
            contact = null;
          }
          if (contact != null)
          {
            found = isContactProperty(contact, mails);
          }
          else
          {
            // サポートされていないアドレスエントリ
            foreach (MailFinder mail in mails)
            {
              if (!mail.Processed && string.Compare(mail.MailAddress, addrEntry.Address, true) == 0)
              {
                mail.Processed = true;
                if (isFinished(mails))
                {
                  return true;
                }
              }
            }
          }
        }
        return found;
      }
      catch (Exception ex)
      {
        this.log(string.Format("exception occured getConactItemFromAddrEntry:{0}", ex.Message));
        found = false;
      }
      finally
      {
        if (exuser != null)
        {
          if (Marshal.IsComObject(exuser)) Marshal.ReleaseComObject(exuser);
        }
        if (contact != null)
        {
          if (Marshal.IsComObject(contact)) Marshal.ReleaseComObject(contact);
        }
      }
      return found;
    }

    private bool isExchangeProperty(Microsoft.Office.Interop.Outlook.ExchangeUser exuser, List<MailFinder> mails)
    {
      if (exuser != null)
      {
        string email = exuser.PrimarySmtpAddress;
        foreach (var mail in mails)
        {
          if (!mail.Processed && string.Compare(email, mail.MailAddress, true) == 0)
          {
            mail.Processed = true;
            if (isFinished(mails))
              return true;
          }
        }
      }
      return false;
    }
    private bool isContactProperty(Microsoft.Office.Interop.Outlook.ContactItem contact, List<MailFinder> mails)
    {
      if (contact != null)
      {
        foreach (MailFinder mail in mails)
        {
          if (!mail.Processed)
          {
            if (string.Compare(mail.MailAddress, contact.Email1Address, true) == 0)
            {
              mail.Processed = true;
              if (isFinished(mails))
                return true;
            }
            else
            {
              try
              {
                if (string.Compare(mail.MailAddress, contact.Email2Address, true) == 0)
                {
                  mail.Processed = true;
                  if (isFinished(mails))
                    return true;
                }
                else if (string.Compare(mail.MailAddress, contact.Email3Address, true) == 0)
                {
                  mail.Processed = true;
                  if (isFinished(mails))
                    return true;
                }
              }
              catch
              {
                // 異常用のトラップ
              }
            }
          }
        }
      }
      return false;
    }
  }
}
