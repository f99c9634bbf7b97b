/*
 * Finds a usable SMTP address and display name for Outlook accounts, recipients, address entries
 * and contacts, and builds recipient records that tell whether a domain belongs to a given group.
 * The Account overload of GetSmtpAddress falls back to the account's current user. The Recipient
 * overload tries the recipient's address, then its address entry, then a helper chosen by entry
 * type, and last AnalyzeMailAddress. All helpers write the same ref mail and name pair, so after a
 * failed step they hold the last value read and only the bool result marks success. The instance
 * side keeps the family flag, a shared outside-domain list, folder details and debug dumps.
 */
using Microsoft.Office.Interop.Outlook;
using Seal;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RennoVel
{
    /// <summary>
    /// A contact record for one mail recipient, built on ContactDetail from an address entry or a
    /// contact item. Besides the static address lookups, it holds the family flag, the containing
    /// folder's name, id and address-book flag, and a per-instance counter that limits full
    /// property dumps.
    /// </summary>
    public class MailAddressDetail : ContactDetail
    {
        /// <summary>
        /// Reads the account's SmtpAddress and UserName first and returns true at once when
        /// Globals.IsValidMailAddress accepts that address. Otherwise it takes the account's
        /// CurrentUser and runs the Recipient overload on it, which may overwrite both mail and
        /// name. Any exception on that path is caught here and turns into false, including
        /// exceptions the Recipient overload lets through; mail and name keep whatever was written
        /// last. The current-user recipient is released in the finally block, also when the lookup
        /// throws.
        /// </summary>
        public static bool GetSmtpAddress(Account account, ref string mail, ref string name)
        {
            // Mail and name are overwritten before any check, so the caller's incoming values are
            // lost even when the lookup fails.
            mail = account.SmtpAddress;
            name = account.UserName;
            bool result;
            if (!(result = Globals.IsValidMailAddress(mail)))
            {
                Recipient recipient = null;
                try
                {
                    // When CurrentUser is null, result stays false from the check above and mail
                    // and name keep the account's own values.
                    recipient = account.CurrentUser;
                    if (recipient != null)
                    {
                        // The Recipient overload replaces both mail and name at its start, so if
                        // it fails the account's values are gone and are not restored.
                        result = MailAddressDetail.GetSmtpAddress(recipient, ref mail, ref name);
                    }
                }
                catch (System.Exception)
                {
                    // This catch turns any COM or lookup error inside the try block into a plain
                    // false, so no exception from that block leaves this overload.
                    result = false;
                }
                finally
                {
                    if (recipient != null)
                    {
                        // Marshal.IsComObject guards the release because ReleaseComObject throws
                        // ArgumentException for an object that is not a COM object.
                        if (Marshal.IsComObject(recipient)) Marshal.ReleaseComObject(recipient);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tries the recipient's Address, then its AddressEntry's Address, then a helper chosen by
        /// the entry's user type, and finally AnalyzeMailAddress. It returns at the first address
        /// that Globals.IsValidMailAddress accepts. A null recipient returns false without touching
        /// mail or name. There is no catch here, so an exception from the entry or a helper passes
        /// through the finally block, which releases the address entry, and then reaches the
        /// caller.
        /// </summary>
        public static bool GetSmtpAddress(Recipient recipient, ref string mail, ref string name)
        {
            if (recipient == null)
            {
                return false;
            }

            bool result = true;
            AddressEntry addressEntry = null;
            // Name is set before any address check, so even a failing lookup returns the
            // recipient's display name unless a later helper overwrites it.
            name = recipient.Name;

            // Get address for SMTP, Exchange
            mail = recipient.Address;
            // When Address already passes the check, the address entry is never read and no COM
            // object is created.
            result = Globals.IsValidMailAddress(mail);
            if (result)
            {
                return result;
            }

            try
            {
                // The address entry is the only COM object this method creates. The finally block
                // below releases it on every path, including the early returns.
                addressEntry = recipient.AddressEntry;
                if (addressEntry != null)
                {
                    // Mail now holds the entry's Address even when that value fails the check. A
                    // distribution-list entry carries this value into AnalyzeMailAddress, where
                    // steps that find nothing leave it in place.
                    mail = addressEntry.Address;
                    result = Globals.IsValidMailAddress(mail);
                    if (result)
                    {
                        return result;
                    }

                    if (!Globals.IsValidMailAddress(mail) && addressEntry != null)
                    {
                        // Entries that Globals.IsExchangeAddressEntry accepts go to
                        // GetExchangeSmtpAddress. Entries that neither Globals distribution-list
                        // test accepts, and whose Type is neither "MAPIPDL" nor "MAPIDL", go to
                        // GetOutlookSmtpAddress. Distribution-list entries match neither branch,
                        // so result stays false and they go straight to AnalyzeMailAddress.
                        if (Globals.IsExchangeAddressEntry(addressEntry.AddressEntryUserType))
                        {
                            result = MailAddressDetail.GetExchangeSmtpAddress(addressEntry, ref mail, ref name);
                        }
                        else if (!Globals.IsExchangeDistributionList(addressEntry.AddressEntryUserType) && !Globals.IsDistributionList(addressEntry.AddressEntryUserType) && !addressEntry.Type.Equals("MAPIPDL") && !addressEntry.Type.Equals("MAPIDL"))
                        {
                            result = MailAddressDetail.GetOutlookSmtpAddress(addressEntry, ref mail, ref name);
                        }
                    }
                    // AnalyzeMailAddress is the last resort for every entry type once the
                    // type-specific helper, if any, has failed. It receives the same entry, which
                    // this method still owns and releases.
                    if (!result)
                    {
                        result = MailAddressDetail.AnalyzeMailAddress(addressEntry, ref mail, ref name);
                    }
                }
            }
            finally
            {
                if (addressEntry != null)
                {
                    if (Marshal.IsComObject(addressEntry)) Marshal.ReleaseComObject(addressEntry);
                }
            }
            return result;
        }

        /// <summary>
        /// Asks the entry for its Exchange user and tries four sources in turn: PrimarySmtpAddress,
        /// the user's Address, the property named by Globals.SchemaExuserEmailAddress, and the
        /// entry's contact through GetContactSmtpAddress. Exceptions inside the try are swallowed
        /// by the empty catch, so the method returns the result of the last completed check. The
        /// contact, accessor and Exchange user it obtained are released in the finally block.
        /// </summary>
        private static bool GetExchangeSmtpAddress(AddressEntry addrEntry, ref string mail, ref string name)
        {
            bool result = false;
            ExchangeUser exchangeUser = null;
            PropertyAccessor propertyAccessor = null;
            ContactItem contactItem = null;
            try
            {
                try
                {
                    // GetExchangeUser is wrapped on its own so that a throw becomes the same null
                    // as an entry without an Exchange user; the method then simply returns false.
                    exchangeUser = addrEntry.GetExchangeUser();
                }
                catch
                {
                    exchangeUser = null;
                }
                if (exchangeUser != null)
                {
                    // Name is taken from the Exchange user before any address test, so it stays
                    // set even if every address source then fails.
                    name = exchangeUser.Name;
                    mail = exchangeUser.PrimarySmtpAddress;
                    // Example: an Exchange user with an empty PrimarySmtpAddress but a valid
                    // Address stops at the second check with result true, and mail holds the
                    // Address value.
                    if (result = Globals.IsValidMailAddress(mail))
                    {
                        result = true;
                    }
                    else
                    {
                        mail = exchangeUser.Address;
                        if (result = Globals.IsValidMailAddress(mail))
                        {
                            result = true;
                        }
                        else
                        {
                            propertyAccessor = exchangeUser.PropertyAccessor;
                            if (propertyAccessor != null)
                            {
                                // GetProperty returns an object. The string cast throws for a
                                // non-string value, and the outer catch then ends the lookup with
                                // result false before the contact is tried.
                                mail = (string)propertyAccessor.GetProperty(Globals.SchemaExuserEmailAddress);
                                if (result = Globals.IsValidMailAddress(mail))
                                {
                                    result = true;
                                }
                            }
                            // The original entry's contact is read only when none of the Exchange
                            // user's own sources passed.
                            if (!result)
                            {
                                // The contact and the accessor are released in this method's
                                // finally block, with the Exchange user.
                                contactItem = addrEntry.GetContact();
                                if (contactItem != null)
                                {
                                    result = MailAddressDetail.GetContactSmtpAddress(contactItem, ref mail, ref name);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Releases the contact, then the accessor, then the Exchange user. Each release is
                // guarded by a null check because the lookup may have stopped before reaching that
                // object.
                if (contactItem != null && Marshal.IsComObject(contactItem)) Marshal.ReleaseComObject(contactItem);
                if (propertyAccessor != null && Marshal.IsComObject(propertyAccessor)) Marshal.ReleaseComObject(propertyAccessor);
                if (exchangeUser != null)
                {
                    if (Marshal.IsComObject(exchangeUser)) Marshal.ReleaseComObject(exchangeUser);
                }
            }
            return result;
        }

        /// <summary>
        /// Handles entries that are neither Exchange entries nor lists. It starts with the entry's
        /// Name and Address, then tries the property named by Globals.SchemaAddrEntryEmailAddress,
        /// then the entry's contact through GetContactSmtpAddress. Unlike the Exchange helper, it
        /// has no catch around GetContact or the contact's fields. Those exceptions reach
        /// GetSmtpAddress after the finally block has released the accessor and the contact.
        /// </summary>
        private static bool GetOutlookSmtpAddress(AddressEntry addrEntry, ref string mail, ref string name)
        {
            name = addrEntry.Name;
            mail = addrEntry.Address;
            bool result;
            PropertyAccessor propertyAccessor = null;
            ContactItem contactItem = null;
            try
            {
                // When the entry's own Address passes, nothing else is read and no COM object
                // needs releasing.
                if (!(result = Globals.IsValidMailAddress(mail)))
                {
                    propertyAccessor = addrEntry.PropertyAccessor;
                    if (propertyAccessor != null)
                    {
                        // An entry without the property throws here; the contact is tried next.
                        try { mail = (string)propertyAccessor.GetProperty(Globals.SchemaAddrEntryEmailAddress); } catch { }
                        if (result = Globals.IsValidMailAddress(mail))
                        {
                            name = addrEntry.Name;
                            return result;
                        }
                    }
                    // The contact is tried when the accessor is null, when the property read
                    // threw, and when the read returned an address the check rejected. In the last
                    // case mail holds the rejected value until GetContactSmtpAddress overwrites
                    // it.
                    contactItem = addrEntry.GetContact();
                    if (contactItem != null)
                    {
                        result = MailAddressDetail.GetContactSmtpAddress(contactItem, ref mail, ref name);
                    }
                }
            }
            finally
            {
                if (contactItem != null)
                {
                    if (Marshal.IsComObject(contactItem)) Marshal.ReleaseComObject(contactItem);
                }
                if (propertyAccessor != null)
                {
                    if (Marshal.IsComObject(propertyAccessor)) Marshal.ReleaseComObject(propertyAccessor);
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the contact's first, second and third e-mail slots in that order and stops at the
        /// first one Globals.IsValidMailAddress accepts, taking that slot's display name. Example:
        /// with Email1Address empty and Email2Address valid, mail comes from slot 2, name comes
        /// from Email2DisplayName, and the result is true. When no slot passes, mail holds the
        /// Email3Address value, name is left as the caller had it, and the result is false. The
        /// caller owns and releases the contact.
        /// </summary>
        private static bool GetContactSmtpAddress(ContactItem contact, ref string mail, ref string name)
        {
            mail = contact.Email1Address;
            bool result;
            if (result = Globals.IsValidMailAddress(mail))
            {
                name = contact.Email1DisplayName;
            }
            else
            {
                mail = contact.Email2Address;
                if (result = Globals.IsValidMailAddress(mail))
                {
                    name = contact.Email2DisplayName;
                }
                else
                {
                    mail = contact.Email3Address;
                    if (result = Globals.IsValidMailAddress(mail))
                    {
                        name = contact.Email3DisplayName;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Last-resort lookup that resolves the entry's name again through Outlook. In order, it
        /// picks a lookup name, resolves it through the session and reads the resolved entry by
        /// user type, resolves it again as a recipient of a new mail item, reuses the session
        /// result's Address, and parses the entry's original display name and then its Name. It
        /// returns true at the first address Globals.IsValidMailAddress accepts. When none passes,
        /// it still fills mail and name with a best guess and returns false. A null entry returns
        /// false without touching mail or name.
        /// </summary>
        private static bool AnalyzeMailAddress(AddressEntry addrEntry, ref string mail, ref string name)
        {
            bool result = false;
            if (addrEntry == null)
            {
                return false;
            }
            PropertyAccessor propertyAccessor = null;
            ExchangeUser exchangeUser = null;
            MailItem mailItem = null;
            Recipient recipient = null;
            Recipient resolvedRecipient = null;
            AddressEntry resolvedEntry = null;
            // lookupName is the string both resolution steps use. resolvedMail and resolvedName
            // first keep the session recipient's values for a later fallback, and are then reused
            // as out-parameters of Globals.getNameAndAddr.
            string lookupName = null;
            string resolvedMail = null;
            string resolvedName = null;
            try
            {
                // The lookup name prefers the property named by
                // Globals.SchemaAddrEntryTransmittableDisplayName. It falls back to the entry's
                // Name when that value is empty or the read throws, including a throw caused by a
                // null accessor.
                try
                {
                    propertyAccessor = addrEntry.PropertyAccessor;
                    lookupName = (string)propertyAccessor.GetProperty(Globals.SchemaAddrEntryTransmittableDisplayName);
                    if (string.IsNullOrEmpty(lookupName))
                    {
                        lookupName = addrEntry.Name;
                    }
                }
                catch
                {
                    lookupName = addrEntry.Name;
                }
                try
                {
                    // Resolve's bool result is not used. The Address and Name read afterwards are
                    // stored for the fallback further down, where Globals.IsValidMailAddress
                    // decides whether they count.
                    resolvedRecipient = addrEntry.Application.Session.CreateRecipient(lookupName);
                    if (resolvedRecipient != null)
                    {
                        resolvedRecipient.Resolve();
                        resolvedMail = resolvedRecipient.Address;
                        resolvedName = resolvedRecipient.Name;
                    }
                }
                catch
                {
                    // A throw anywhere in this step clears the reference, so the type switch below
                    // is skipped and the mail-item path runs next.
                    resolvedRecipient = null;
                }
                // The session recipient's address entry is read once and released, with the
                // recipient, in the finally block.
                if (resolvedRecipient != null && (resolvedEntry = resolvedRecipient.AddressEntry) != null)
                {
                    // The resolved entry's user type picks the source. Exchange users and Exchange
                    // distribution lists give their PrimarySmtpAddress; every other type gives the
                    // property named by Globals.SchemaRecipientSmtpAddress on the session
                    // recipient. An Exchange entry whose user object is null leaves mail as it
                    // came in, and that value goes through the same validity check below.
                    switch (resolvedEntry.AddressEntryUserType)
                    {
                        case OlAddressEntryUserType.olExchangeUserAddressEntry:
                            exchangeUser = resolvedEntry.GetExchangeUser();
                            if (exchangeUser != null)
                            {
                                mail = exchangeUser.PrimarySmtpAddress;
                            }
                            break;
                        case OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                            // The distribution-list object is released right after its address is
                            // read, because the finally block has no variable for it.
                            ExchangeDistributionList exchangeDistributionList = resolvedEntry.GetExchangeDistributionList();
                            if (exchangeDistributionList != null)
                            {
                                mail = exchangeDistributionList.PrimarySmtpAddress;
                                if (Marshal.IsComObject(exchangeDistributionList)) Marshal.ReleaseComObject(exchangeDistributionList);
                            }
                            break;
                        default:
                            // The accessor read above is released before reuse.
                            if (propertyAccessor != null && Marshal.IsComObject(propertyAccessor)) Marshal.ReleaseComObject(propertyAccessor);
                            propertyAccessor = null;
                            try
                            {
                                // A failing property read is swallowed and mail keeps its previous
                                // value. The accessor stays in propertyAccessor, so the next
                                // reassignment or the finally block releases it.
                                propertyAccessor = resolvedRecipient.PropertyAccessor;
                                if (propertyAccessor != null)
                                {
                                    mail = (string)propertyAccessor.GetProperty(Globals.SchemaRecipientSmtpAddress);
                                }
                            }
                            catch
                            {
                            }
                            break;
                    }
                    // Success here returns before the mail-item path; the finally block releases
                    // what was read so far.
                    if (result = Globals.IsValidMailAddress(mail))
                    {
                        // Name comes from the resolved entry, not from the caller's entry, so a
                        // successful session match can replace the name the caller passed in.
                        name = resolvedEntry.Name;
                        return result;
                    }
                }
                // A new mail item gives a second route to resolution: the lookup name is added to
                // its Recipients and resolved there. The item is released in the finally block,
                // and this method never saves or sends it. This part has no catch, so a throw here
                // leaves the method through the finally block.
                mailItem = (MailItem)addrEntry.Application.CreateItem(OlItemType.olMailItem);
                recipient = mailItem.Recipients.Add(lookupName);
                // Resolve's bool result is ignored here as well; the Address check right after it
                // decides.
                recipient.Resolve();
                mail = recipient.Address;
                if (result = Globals.IsValidMailAddress(mail))
                {
                    name = recipient.Name;
                    return result;
                }
                // The accessor from an earlier step is released before the variable is reused,
                // because the finally block only sees the variable's last value.
                if (propertyAccessor != null && Marshal.IsComObject(propertyAccessor)) Marshal.ReleaseComObject(propertyAccessor);
                propertyAccessor = recipient.PropertyAccessor;
                // A missing or null property leaves mail as it is, and the fallbacks below go on.
                try { mail = (string)propertyAccessor.GetProperty(Globals.SchemaRecipientSmtpAddress); } catch { }
                if (result = Globals.IsValidMailAddress(mail))
                {
                    name = recipient.Name;
                    return result;
                }
                // The session recipient's Address, stored before the switch, is checked only after
                // both mail-item reads have failed. Example: if the session resolved the name to a
                // valid Address but the type switch found no SMTP address and the mail-item route
                // also failed, this branch still returns that Address with the session name.
                if (Globals.IsValidMailAddress(resolvedMail))
                {
                    mail = resolvedMail;
                    name = resolvedName;
                    return true;
                }
                // Same reuse rule as above: the entry's own accessor replaces the one from the
                // mail-item recipient.
                if (propertyAccessor != null && Marshal.IsComObject(propertyAccessor)) Marshal.ReleaseComObject(propertyAccessor);
                propertyAccessor = addrEntry.PropertyAccessor;
                if (propertyAccessor != null)
                {
                    // This read has no catch. A missing property throws out of the method after
                    // the finally block releases what is held.
                    string displayname = (string)propertyAccessor.GetProperty(Globals.SchemaAddrEntryOriginalDisplayName);
                    string candidate = null;
                    // When Globals.getNameAndAddr returns true, its address out-value is the
                    // candidate; otherwise the raw display name is. Either candidate replaces mail
                    // only when it passes the check, so a failing candidate leaves the earlier
                    // mail untouched.
                    if (Globals.getNameAndAddr(displayname, ref resolvedMail, ref resolvedName))
                    {
                        candidate = resolvedMail;
                    }
                    else
                    {
                        candidate = displayname;
                    }
                    if (Globals.IsValidMailAddress(candidate))
                    {
                        mail = candidate;
                    }
                }
                // This check also covers a mail value left over from any earlier step. On success,
                // name is taken from the caller's entry.
                if (result = Globals.IsValidMailAddress(mail))
                {
                    name = addrEntry.Name;
                    return result;
                }
                // Best-guess ending, with result still false. The entry's Name is parsed the same
                // way, and when parsing fails, mail and name fall back to the entry's own Address
                // and Name. The caller receives these strings together with false.
                if (Globals.getNameAndAddr(addrEntry.Name, ref resolvedMail, ref resolvedName))
                {
                    mail = resolvedMail;
                    name = resolvedName;
                }
                else
                {
                    mail = addrEntry.Address;
                    name = addrEntry.Name;
                }
            }
            finally
            {
                // The mail-item recipient is released before its item, and the resolved entry
                // before the session recipient it came from. Each null check allows for steps that
                // were never reached.
                if (recipient != null)
                {
                    if (Marshal.IsComObject(recipient)) Marshal.ReleaseComObject(recipient);
                }
                if (mailItem != null)
                {
                    if (Marshal.IsComObject(mailItem)) Marshal.ReleaseComObject(mailItem);
                }
                if (propertyAccessor != null && Marshal.IsComObject(propertyAccessor)) Marshal.ReleaseComObject(propertyAccessor);
                if (exchangeUser != null && Marshal.IsComObject(exchangeUser)) Marshal.ReleaseComObject(exchangeUser);
                if (resolvedEntry != null && Marshal.IsComObject(resolvedEntry)) Marshal.ReleaseComObject(resolvedEntry);
                if (resolvedRecipient != null && Marshal.IsComObject(resolvedRecipient)) Marshal.ReleaseComObject(resolvedRecipient);
            }
            return result;
        }

        /// <summary>
        /// Exposes the family flag computed by the constructor that takes groupDomains. The other
        /// two constructors leave it false.
        /// </summary>
        public bool isFamily()
        {
            return this.IsFamily;
        }

        /// <summary>
        /// Every constructor here sets it to null, and this class assigns it nowhere else.
        /// </summary>
        public string ContactEntryId { get; private set; }

        /// <summary>
        /// Builds the record from an address entry through the base constructor, then replaces the
        /// name and display name with rcpName and token when those are non-empty. A non-empty
        /// Domain is tested against groupDomains; a domain outside the group is added once to
        /// outsideDomains. Because that list is shared with the caller, one list passed to several
        /// constructions collects every outside domain. Any exception in the domain step is logged
        /// and swallowed, leaving IsFamily false.
        /// </summary>
        public MailAddressDetail(AddinLogic logic, string rcpMail, string rcpName, string token, AddressEntry addrEntry, List<string> groupDomains, ref List<string> outsideDomains, bool checkParentShowAB = true)
            : base(logic, addrEntry)
        {
            this.CheckParentShowAB = checkParentShowAB;
            if (!string.IsNullOrEmpty(rcpName))
            {
                // An empty or null rcpName or token leaves the base constructor's _Name or
                // _DisplayName in place.
                this._Name = rcpName;
            }
            if (!string.IsNullOrEmpty(token))
            {
                this._DisplayName = token;
            }
            this.IsFamily = false;
            this.inContact = false;
            // This constructor always ends with AddressEntryUserType set to olOtherAddressEntry,
            // overriding any value set in the base constructor.
            this.AddressEntryUserType = OlAddressEntryUserType.olOtherAddressEntry;
            this.ContactEntryId = null;
            try
            {
                // An empty Domain skips both the family test and the outside list, so such a
                // recipient counts neither as family nor as outside.
                if (!string.IsNullOrEmpty(this.Domain))
                {
                    this.IsFamily = this.isFamily(this.Domain, groupDomains);
                    if (!this.IsFamily)
                    {
                        this.appendOutsideDomain(this.Domain, ref outsideDomains);
                    }
                }
            }
            catch
            {
                this.log("MailAddressDetail constraction expection occured.");
            }
        }

        /// <summary>
        /// Plain construction from an address entry. There is no name override and no domain check,
        /// IsFamily and inContact are false, and AddressEntryUserType is left as the base
        /// constructor set it.
        /// </summary>
        public MailAddressDetail(AddinLogic logic, AddressEntry addrEntry, bool checkParentShowAB = true)
            : base(logic, addrEntry)
        {
            this.CheckParentShowAB = checkParentShowAB;
            this.IsFamily = false;
            this.inContact = false;
            this.ContactEntryId = null;
        }

        /// <summary>
        /// Construction from a contact item. inContact is set to false here only for a null
        /// contact; for a non-null contact this constructor does not set it. IsFamily stays false
        /// because nothing here computes it.
        /// </summary>
        public MailAddressDetail(AddinLogic logic, ContactItem contact, bool checkParentShowAB = true)
            : base(logic, contact)
        {
            this.CheckParentShowAB = checkParentShowAB;
            this.ContactEntryId = null;
            if (contact == null)
            {
                this.inContact = false;
            }
        }

        /// <summary>
        /// Copies a folder's name, EntryID and ShowAsOutlookAB flag into the containing-folder
        /// fields and returns true when parent is a MAPIFolder. A null or non-folder parent returns
        /// false. When CheckParentShowAB is false, it returns true without reading anything and
        /// leaves the fields untouched.
        /// </summary>
        private bool setParentFolderProperty(object parent)
        {
            if (!this.CheckParentShowAB)
            {
                return true;
            }
            if (parent != null)
            {
                MAPIFolder mapifolder;
                if ((mapifolder = (parent as MAPIFolder)) != null)
                {
                    this.ContainingFolderName = mapifolder.Name;
                    this.ContainingFolderId = mapifolder.EntryID;
                    this.ContainingFolderShowAB = mapifolder.ShowAsOutlookAB;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Late-bound lookup of an entry's Exchange primary SMTP address. GetExchangeUser and
        /// PrimarySmtpAddress are called through Type.InvokeMember, which reaches the COM object's
        /// dispatch interface at run time instead of going through the interop signatures. It
        /// returns the empty string when the entry has no Exchange user, and releases that user
        /// through Logic.ReleaseComObject. An exception from the first call happens before the try,
        /// when there is still nothing to release.
        /// </summary>
        private string GetSMTPAddressViaOutlookObjectModel(AddressEntry entry)
        {
            object exchangeUser = entry.GetType().InvokeMember("GetExchangeUser", BindingFlags.InvokeMethod, null, entry, new object[0]);
            try
            {
                if (exchangeUser != null)
                {
                    return exchangeUser.GetType().InvokeMember("PrimarySmtpAddress", BindingFlags.GetProperty, null, exchangeUser, new object[0]).ToString();
                }
            }
            finally
            {
                if (exchangeUser != null)
                {
                    this.Logic.ReleaseComObject(exchangeUser);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Logs that this record's Mail and Name could not be resolved. While FullDumpCount is
        /// below MaxFullDump, it also writes the properties of the entry, its contact, its Exchange
        /// user and that user's contact under separate headers. With MaxFullDump at 1, each
        /// instance dumps at most once: the first call sees 0 &lt; 1, dumps and counts 1, and the
        /// next sees 1 &lt; 1 and logs only the one line. The counter is raised before the dump
        /// starts, so a dump that throws still uses up the allowance.
        /// </summary>
        private void failed_log_analyze_mail(AddressEntry addrEntry)
        {
            this.log(string.Format("cannot analyze mail:{0}, name:{1}", this.Mail, this.Name));

            if (this.FullDumpCount < MailAddressDetail.MaxFullDump)
            {
                this.FullDumpCount++;
                PropertyAccessor entryAccessor = null;
                ContactItem entryContact = null;
                PropertyAccessor contactAccessor = null;
                ExchangeUser exchangeUser = null;
                PropertyAccessor exchangeUserAccessor = null;
                ContactItem exchangeUserContact = null;
                PropertyAccessor exchangeUserContactAccessor = null;
                try
                {
                    this.log("========================================== full property dump ==");

                    // Each source is read only when the object it comes from exists. A throw from
                    // any of these calls is not caught here; it leaves after the finally block
                    // releases what was obtained.
                    entryAccessor = addrEntry.PropertyAccessor;
                    if (entryAccessor != null)
                    {
                        this.log("========================================== AddressEntry ==");

                        Globals.DumpOutlookProperty(entryAccessor, this.Logic.Logger);
                    }
                    entryContact = addrEntry.GetContact();
                    if (entryContact != null)
                    {
                        contactAccessor = entryContact.PropertyAccessor;
                        if (contactAccessor != null)
                        {
                            this.log("========================================== ContactItem ==");

                            Globals.DumpOutlookProperty(contactAccessor, this.Logic.Logger);
                        }
                    }
                    // GetExchangeUser is called even for entries that are not Exchange users; a
                    // null result just skips the last two sections.
                    exchangeUser = addrEntry.GetExchangeUser();
                    if (exchangeUser != null)
                    {
                        exchangeUserAccessor = exchangeUser.PropertyAccessor;
                        if (exchangeUserAccessor != null)
                        {
                            this.log("========================================== ExchangeUser ==");

                            Globals.DumpOutlookProperty(exchangeUserAccessor, this.Logic.Logger);
                        }
                        // The Exchange user's contact is dumped in its own section, separate from
                        // the entry's contact read above.
                        exchangeUserContact = exchangeUser.GetContact();
                        if (exchangeUserContact != null)
                        {
                            exchangeUserContactAccessor = exchangeUserContact.PropertyAccessor;
                            if (exchangeUserContactAccessor != null)
                            {
                                this.log("========================================== ExchangeUser::ContactItem ==");

                                Globals.DumpOutlookProperty(exchangeUserContactAccessor, this.Logic.Logger);
                            }
                        }
                    }
                }
                finally
                {
                    // Releases run in the reverse order of acquisition, through
                    // Logic.ReleaseComObject, so each accessor is released before the object it
                    // came from.
                    if (exchangeUserContactAccessor != null)
                    {
                        this.Logic.ReleaseComObject(exchangeUserContactAccessor);
                    }
                    if (exchangeUserContact != null)
                    {
                        this.Logic.ReleaseComObject(exchangeUserContact);
                    }
                    if (exchangeUserAccessor != null)
                    {
                        this.Logic.ReleaseComObject(exchangeUserAccessor);
                    }
                    if (exchangeUser != null)
                    {
                        this.Logic.ReleaseComObject(exchangeUser);
                    }
                    if (contactAccessor != null)
                    {
                        this.Logic.ReleaseComObject(contactAccessor);
                    }
                    if (entryContact != null)
                    {
                        this.Logic.ReleaseComObject(entryContact);
                    }
                    if (entryAccessor != null)
                    {
                        this.Logic.ReleaseComObject(entryAccessor);
                    }
                }

                // The closing marker is written only after a dump that completed; a dump that
                // throws leaves its section without it.
                this.log("========================================== end of dump ==");
            }
        }

        /// <summary>
        /// Writes a debug dump of a contact to Logic.Logger at ELOG_DEBUG. It logs a header with
        /// this record's Name and Mail, one line per non-empty string property of the ContactItem,
        /// every tag in Globals.ContactItemPropertyTagList read through the contact's property
        /// accessor, and a blank line to close the block.
        /// </summary>
        private void dumpContact(ContactItem contact)
        {
            string text = null;
            this.Logic.Logger.put(string.Format("--------contact data dump : Name={0}, Mail={1}", this.Name, this.Mail), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            // Each block below reads a property into text for the emptiness test and writes the
            // property's name and value in the form contact.Name =value. Empty and null values
            // produce no line.
            if (!string.IsNullOrEmpty(text = contact.Account))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Account", contact.Account), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Account))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Account", contact.Account), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.AssistantName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "AssistantName", contact.AssistantName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.AssistantTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "AssistantTelephoneNumber", contact.AssistantTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BillingInformation))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BillingInformation", contact.BillingInformation), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Body))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Body", contact.Body), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Business2TelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Business2TelephoneNumber", contact.Business2TelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessAddress))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessAddress", contact.BusinessAddress), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessAddressCity))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessAddressCity", contact.BusinessAddressCity), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessAddressCountry))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessAddressCountry", contact.BusinessAddressCountry), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessAddressPostalCode))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessAddressPostalCode", contact.BusinessAddressPostalCode), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessAddressPostOfficeBox))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessAddressPostOfficeBox", contact.BusinessAddressPostOfficeBox), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessAddressState))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessAddressState", contact.BusinessAddressState), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessAddressStreet))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessAddressStreet", contact.BusinessAddressStreet), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessFaxNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessFaxNumber", contact.BusinessFaxNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessHomePage))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessHomePage", contact.BusinessHomePage), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.BusinessTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "BusinessTelephoneNumber", contact.BusinessTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.CallbackTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "CallbackTelephoneNumber", contact.CallbackTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.CarTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "CarTelephoneNumber", contact.CarTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Categories))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Categories", contact.Categories), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Children))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Children", contact.Children), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Companies))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Companies", contact.Companies), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.CompanyAndFullName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "CompanyAndFullName", contact.CompanyAndFullName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.CompanyLastFirstNoSpace))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "CompanyLastFirstNoSpace", contact.CompanyLastFirstNoSpace), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.CompanyLastFirstSpaceOnly))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "CompanyLastFirstSpaceOnly", contact.CompanyLastFirstSpaceOnly), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.CompanyMainTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "CompanyMainTelephoneNumber", contact.CompanyMainTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.CompanyName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "CompanyName", contact.CompanyName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.ComputerNetworkName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "ComputerNetworkName", contact.ComputerNetworkName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.ConversationID))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "ConversationID", contact.ConversationID), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.ConversationIndex))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "ConversationIndex", contact.ConversationIndex), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.ConversationTopic))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "ConversationTopic", contact.ConversationTopic), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.CustomerID))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "CustomerID", contact.CustomerID), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Department))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Department", contact.Department), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            // The address and display name of each e-mail slot dumped here are the fields that
            // GetContactSmtpAddress, setMailAddress and setName choose from.
            if (!string.IsNullOrEmpty(text = contact.Email1Address))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email1Address", contact.Email1Address), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Email1AddressType))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email1AddressType", contact.Email1AddressType), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Email1DisplayName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email1DisplayName", contact.Email1DisplayName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Email2Address))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email2Address", contact.Email2Address), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Email2AddressType))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email2AddressType", contact.Email2AddressType), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Email2DisplayName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email2DisplayName", contact.Email2DisplayName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Email3Address))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email3Address", contact.Email3Address), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Email3AddressType))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email3AddressType", contact.Email3AddressType), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Email3DisplayName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Email3DisplayName", contact.Email3DisplayName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.EntryID))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "EntryID", contact.EntryID), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.FileAs))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "FileAs", contact.FileAs), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.FirstName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "FirstName", contact.FirstName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.FTPSite))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "FTPSite", contact.FTPSite), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.FullName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "FullName", contact.FullName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.FullNameAndCompany))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "FullNameAndCompany", contact.FullNameAndCompany), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.GovernmentIDNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "GovernmentIDNumber", contact.GovernmentIDNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Hobby))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Hobby", contact.Hobby), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Home2TelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Home2TelephoneNumber", contact.Home2TelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeAddress))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeAddress", contact.HomeAddress), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeAddressCity))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeAddressCity", contact.HomeAddressCity), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeAddressCountry))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeAddressCountry", contact.HomeAddressCountry), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeAddressPostalCode))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeAddressPostalCode", contact.HomeAddressPostalCode), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeAddressPostOfficeBox))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeAddressPostOfficeBox", contact.HomeAddressPostOfficeBox), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeAddressState))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeAddressState", contact.HomeAddressState), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeAddressStreet))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeAddressStreet", contact.HomeAddressStreet), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeFaxNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeFaxNumber", contact.HomeFaxNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.HomeTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "HomeTelephoneNumber", contact.HomeTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.IMAddress))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "IMAddress", contact.IMAddress), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Initials))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Initials", contact.Initials), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.InternetFreeBusyAddress))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "InternetFreeBusyAddress", contact.InternetFreeBusyAddress), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.ISDNNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "ISDNNumber", contact.ISDNNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.JobTitle))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "JobTitle", contact.JobTitle), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Language))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Language", contact.Language), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.LastFirstAndSuffix))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "LastFirstAndSuffix", contact.LastFirstAndSuffix), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.LastFirstNoSpace))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "LastFirstNoSpace", contact.LastFirstNoSpace), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.LastFirstNoSpaceAndSuffix))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "LastFirstNoSpaceAndSuffix", contact.LastFirstNoSpaceAndSuffix), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.LastFirstNoSpaceCompany))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "LastFirstNoSpaceCompany", contact.LastFirstNoSpaceCompany), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.LastFirstSpaceOnly))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "LastFirstSpaceOnly", contact.LastFirstSpaceOnly), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.LastFirstSpaceOnlyCompany))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "LastFirstSpaceOnlyCompany", contact.LastFirstSpaceOnlyCompany), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.LastName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "LastName", contact.LastName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.LastNameAndFirstName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "LastNameAndFirstName", contact.LastNameAndFirstName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MailingAddress))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MailingAddress", contact.MailingAddress), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MailingAddressCity))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MailingAddressCity", contact.MailingAddressCity), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MailingAddressCountry))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MailingAddressCountry", contact.MailingAddressCountry), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MailingAddressPostalCode))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MailingAddressPostalCode", contact.MailingAddressPostalCode), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MailingAddressPostOfficeBox))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MailingAddressPostOfficeBox", contact.MailingAddressPostOfficeBox), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MailingAddressState))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MailingAddressState", contact.MailingAddressState), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MailingAddressStreet))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MailingAddressStreet", contact.MailingAddressStreet), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.ManagerName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "ManagerName", contact.ManagerName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MessageClass))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MessageClass", contact.MessageClass), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MiddleName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MiddleName", contact.MiddleName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Mileage))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Mileage", contact.Mileage), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.MobileTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "MobileTelephoneNumber", contact.MobileTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.NetMeetingAlias))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "NetMeetingAlias", contact.NetMeetingAlias), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.NetMeetingServer))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "NetMeetingServer", contact.NetMeetingServer), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.NickName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "NickName", contact.NickName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OfficeLocation))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OfficeLocation", contact.OfficeLocation), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OrganizationalIDNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OrganizationalIDNumber", contact.OrganizationalIDNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherAddress))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherAddress", contact.OtherAddress), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherAddressCity))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherAddressCity", contact.OtherAddressCity), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherAddressCountry))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherAddressCountry", contact.OtherAddressCountry), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherAddressPostalCode))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherAddressPostalCode", contact.OtherAddressPostalCode), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherAddressPostOfficeBox))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherAddressPostOfficeBox", contact.OtherAddressPostOfficeBox), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherAddressState))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherAddressState", contact.OtherAddressState), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherAddressStreet))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherAddressStreet", contact.OtherAddressStreet), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherFaxNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherFaxNumber", contact.OtherFaxNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OtherTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OtherTelephoneNumber", contact.OtherTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.OutlookVersion))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "OutlookVersion", contact.OutlookVersion), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.PagerNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "PagerNumber", contact.PagerNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.PersonalHomePage))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "PersonalHomePage", contact.PersonalHomePage), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.PrimaryTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "PrimaryTelephoneNumber", contact.PrimaryTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Profession))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Profession", contact.Profession), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.RadioTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "RadioTelephoneNumber", contact.RadioTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.ReferredBy))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "ReferredBy", contact.ReferredBy), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.ReminderSoundFile))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "ReminderSoundFile", contact.ReminderSoundFile), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Spouse))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Spouse", contact.Spouse), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Subject))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Subject", contact.Subject), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Suffix))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Suffix", contact.Suffix), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.TaskSubject))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "TaskSubject", contact.TaskSubject), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.TelexNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "TelexNumber", contact.TelexNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.Title))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "Title", contact.Title), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.TTYTDDTelephoneNumber))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "TTYTDDTelephoneNumber", contact.TTYTDDTelephoneNumber), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.User1))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "User1", contact.User1), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.User2))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "User2", contact.User2), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.User3))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "User3", contact.User3), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.User4))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "User4", contact.User4), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.UserCertificate))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "UserCertificate", contact.UserCertificate), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.WebPage))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "WebPage", contact.WebPage), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.YomiCompanyName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "YomiCompanyName", contact.YomiCompanyName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.YomiFirstName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "YomiFirstName", contact.YomiFirstName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            if (!string.IsNullOrEmpty(text = contact.YomiLastName))
            {
                this.Logic.Logger.put(string.Format("contact.{0} ={1}", "YomiLastName", contact.YomiLastName), Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
            // The accessor is the only COM object this method tracks for release. The finally
            // block frees it through Logic.ReleaseComObject even when logging throws.
            PropertyAccessor propertyAccessor = null;
            try
            {
                propertyAccessor = contact.PropertyAccessor;
                if (propertyAccessor != null)
                {
                    Globals.OutlookPropertyTag[] contactItemPropertyTagList = Globals.ContactItemPropertyTagList;
                    for (int i = 0; i < contactItemPropertyTagList.Length; i++)
                    {
                        Globals.OutlookPropertyTag outlookPropertyTag = contactItemPropertyTagList[i];
                        object propertyValue = null;
                        // Each tag read is guarded on its own, so a property that cannot be read
                        // only drops its own line and the loop goes on to the next tag.
                        try
                        {
                            propertyValue = Globals.ContactItemProperty(propertyAccessor, contact, outlookPropertyTag.Name);
                        }
                        catch
                        {
                            propertyValue = null;
                        }
                        if (propertyValue != null)
                        {
                            // Values are logged through ToString in the form property.Name =
                            // value, and skipped when that string is empty.
                            text = propertyValue.ToString();
                            if (!string.IsNullOrEmpty(text))
                            {
                                this.Logic.Logger.put(string.Format("property.{0} = {1}", outlookPropertyTag.Name, text), Seal.Slogger.ELogLevel.ELOG_DEBUG);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (propertyAccessor != null)
                {
                    this.Logic.ReleaseComObject(propertyAccessor);
                }
            }
            // An empty line closes the dump, so consecutive contacts stay apart in the log.
            this.Logic.Logger.put("", Seal.Slogger.ELogLevel.ELOG_DEBUG);
        }

        /// <summary>
        /// Returns the first non-empty of Email1Address, Email2Address and Email3Address without
        /// any validity check. Unlike GetContactSmtpAddress, it can therefore return text that
        /// Globals.IsValidMailAddress would reject. Example: with slot 1 empty, slot 2 holding text
        /// that is not an address, and slot 3 valid, it returns the slot 2 text. When all three are
        /// empty, it returns Email3Address as it is, which may be null or empty.
        /// </summary>
        private string setMailAddress(ContactItem contact)
        {
            string text = contact.Email1Address;
            if (string.IsNullOrEmpty(text))
            {
                text = contact.Email2Address;
            }
            if (string.IsNullOrEmpty(text))
            {
                text = contact.Email3Address;
            }
            return text;
        }

        /// <summary>
        /// Picks the first non-empty of the three e-mail display names, then falls back to
        /// FullName. It checks the slots independently of setMailAddress. Example: for a contact
        /// with Email1DisplayName set but only Email2Address filled, the name comes from slot 1
        /// while the address comes from slot 2.
        /// </summary>
        private string setName(ContactItem contact)
        {
            string text = contact.Email1DisplayName;
            if (string.IsNullOrEmpty(text))
            {
                text = contact.Email2DisplayName;
            }
            if (string.IsNullOrEmpty(text))
            {
                text = contact.Email3DisplayName;
            }
            if (string.IsNullOrEmpty(text))
            {
                text = contact.FullName;
            }
            return text;
        }

        /// <summary>
        /// The match ignores case and takes the group domain itself or any of its sub-domains. For
        /// example, the group domain "corp.example" counts mail domain "sub.corp.example" as
        /// family, but not "corp.example.net" or "notcorp.example". Empty group entries are
        /// skipped.
        /// </summary>
        private bool isFamily(string mail_domain, List<string> groupDomains)
        {
            bool result = false;
            // A null list means there are no family domains, so every mail domain counts as
            // outside.
            if (groupDomains != null)
            {
                // The loop stops at the first matching group domain, so the order of the list does
                // not change the result.
                foreach (string groupDomain in groupDomains)
                {
                    // The leading dot makes the suffix test end on a label boundary. The
                    // constructor calls this method only with a non-empty mail_domain.
                    if (groupDomain.Length > 0 && (string.Equals(mail_domain, groupDomain, StringComparison.OrdinalIgnoreCase)
                        || mail_domain.EndsWith("." + groupDomain, StringComparison.OrdinalIgnoreCase)))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds mail_domain to the shared list unless an equal string is already there. The
        /// comparison is ==, which is ordinal and case-sensitive, while isFamily ignores case, so
        /// "Corp.example" and "corp.example" end up as two entries.
        /// </summary>
        private void appendOutsideDomain(string mail_domain, ref List<string> outsideDomainList)
        {
            bool found = false;
            foreach (string domain in outsideDomainList)
            {
                if (domain == mail_domain)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                outsideDomainList.Add(mail_domain);
            }
        }

        /// <summary>
        /// Writes one debug line through Logic.Logger. It is used for the constructor's failure
        /// note and for the header lines of failed_log_analyze_mail.
        /// </summary>
        private void log(string msg)
        {
            if (this.Logic.Logger != null)
            {
                // ELOG_DEBUG is the level these messages are written at. A null logger drops them
                // silently.
                this.Logic.Logger.put(msg, Seal.Slogger.ELogLevel.ELOG_DEBUG);
            }
        }

        /// <summary>
        /// Set to false by the first two constructors, and by the contact constructor for a null
        /// contact. Other code may change it through the public setter.
        /// </summary>
        public bool inContact { get; set; }
        /// <summary>
        /// True when the constructor that takes groupDomains finds Domain inside that list; read
        /// through isFamily().
        /// </summary>
        protected bool IsFamily;
        /// <summary>
        /// The three containing-folder fields are filled only by setParentFolderProperty, from a
        /// MAPIFolder parent, and keep their defaults otherwise.
        /// </summary>
        protected string ContainingFolderName;
        protected string ContainingFolderId;
        protected bool ContainingFolderShowAB;

        /// <summary>
        /// Each constructor overwrites this with its checkParentShowAB argument, which also
        /// defaults to true. A false value makes setParentFolderProperty skip the folder and report
        /// success.
        /// </summary>
        private bool CheckParentShowAB = true;

        /// <summary>
        /// Per-instance count of the full dumps written by failed_log_analyze_mail.
        /// </summary>
        private int FullDumpCount;

        /// <summary>
        /// Limit shared by all instances. Because it is static and not readonly, a change affects
        /// every instance's next failed lookup.
        /// </summary>
        private static int MaxFullDump = 1;
    }
}
