/*
 * Wraps one Outlook address-book identity and exposes its contact fields as lazily computed,
 * cached strings. Each constructor either takes a ContactItem or reaches an AddressEntry: it is
 * passed in directly, read from a Recipient, or obtained by resolving a string through the
 * session. When there is an AddressEntry, setContactAndExchangeUser fills in the ContactItem and,
 * depending on the entry type, the ExchangeUser or the ExchangeDistributionList. Most getters try
 * their sources in a fixed order, swallow any failure, and cache an empty string if nothing
 * answers. The finalizer releases whichever COM objects the instance still holds.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace RennoVel
{
    //
    // Wraps an outlook contact, exchange user or exchange distribution list
    //
    public class ContactDetail
    {
        /// <summary>
        /// Supplies the session used to resolve strings, the error log, and the COM release helper
        /// used for temporary objects.
        /// </summary>
        protected AddinLogic Logic;
        /// <summary>
        /// These four COM references are filled by the constructors and setContactAndExchangeUser,
        /// and are released in the finalizer. Any of them may stay null; the getters check each one
        /// before use.
        /// </summary>
        public AddressEntry AddressEntry;
        public ContactItem ContactItem;
        public ExchangeUser ExchangeUser;
        public ExchangeDistributionList ExchangeDistributionList;

        /// <summary>
        /// Each property delegates to a get method that computes the value on first read and then
        /// returns the cached field.
        /// </summary>
        public string DisplayName { get { return getDisplayName(); } }
        public string Mail { get { return getMail(); } }
        public string Name { get { return getName(); } }
        public string Domain { get { return getDomain(); } }
        public string Company { get { return getCompany(); } }
        public string Department { get { return getDepartment(); } }
        public string FirstName { get { return getFirstName(); } }
        public string LastName { get { return getLastName(); } }
        public string NickName { get { return getNickName(); } }
        public string CompanyPhone { get { return getCompanyPhone(); } }
        public string HomePhone { get { return getHomePhone(); } }
        public string MobilePhone { get { return getMobilePhone(); } }
        public string CompanyFaxNumber { get { return getCompanyFaxNumber(); } }
        public string Note { get { return getNote(); } }
        public string Suffix { get { return getSuffix(); } }
        public string JobTitle { get { return getJobTitle(); } }
        public string Id { get { return getId(); } }

        /// <summary>
        /// Backing caches for the properties. A null field means the value has not been computed
        /// yet. Any non-null value, including an empty string, is returned from then on without
        /// another COM call. The constructors that take a name preset _Name.
        /// </summary>
        protected string _DisplayName;
        protected string _Mail;
        protected string _Name;
        protected string _Domain;
        protected string _Company;
        protected string _Department;
        protected string _FirstName;
        protected string _LastName;
        protected string _NickName;
        protected string _CompanyPhone;
        protected string _HomePhone;
        protected string _MobilePhone;
        protected string _CompanyFaxNumber;
        protected string _Note;
        protected string _Suffix;
        protected string _JobTitle;
        protected string _Id;
        /// <summary>
        /// Keeps this default when no address entry is reached or reading its type throws, as in
        /// the ContactItem constructor.
        /// </summary>
        public OlAddressEntryUserType AddressEntryUserType { get; set; } = OlAddressEntryUserType.olOutlookContactAddressEntry;

        /// <summary>
        /// No try block is needed here because setContactAndExchangeUser catches its own failures.
        /// The entry passed in is kept and later released by the finalizer.
        /// </summary>
        public ContactDetail(AddinLogic logic, AddressEntry addr_entry)
        {
            Logic = logic;
            AddressEntry = addr_entry;
            setContactAndExchangeUser(AddressEntry);
        }

        /// <summary>
        /// The recipient stays the caller's and is not released here. If reading its AddressEntry
        /// throws, the error is logged and all wrapped objects stay null.
        /// </summary>
        public ContactDetail(AddinLogic logic, Recipient recipient)
        {
            Logic = logic;
            try
            {
                AddressEntry = recipient.AddressEntry;
                if (AddressEntry != null)
                {
                    setContactAndExchangeUser(AddressEntry);
                }
            }
            catch (Exception exc)
            {
                Logic.ErrorLog(exc.Message);
            }
        }
        /// <summary>
        /// Only the contact is stored. With no address entry or Exchange user, every getter falls
        /// through to the contact item's fields, and Id becomes its EntryID.
        /// </summary>
        public ContactDetail(AddinLogic logic, ContactItem contact)
        {
            Logic = logic;
            Recipient recipient = null;
            try
            {
                ContactItem = contact;
                ExchangeUser = null;
                AddressEntry = null;
            }
            catch (Exception exc)
            {
                Logic.ErrorLog(exc.Message);
            }
            finally
            {
                if (recipient != null) Logic.ReleaseComObject(recipient);
            }
        }
        public ContactDetail(AddinLogic logic, string name_and_mail)
        {
            Logic = logic;

            Recipient recipient = null;
            try
            {
                // The string is resolved through the session. The result of Resolve is not
                // checked, so AddressEntry is read even when resolution fails.
                recipient = Logic.OutlookSession.CreateRecipient(name_and_mail);
                if (recipient != null)
                {
                    recipient.Resolve();
                    AddressEntry = recipient.AddressEntry;
                    if (AddressEntry != null)
                    {
                        setContactAndExchangeUser(AddressEntry);
                    }
                }
            }
            catch (Exception exc)
            {
                Logic.ErrorLog(exc.Message);
            }
            finally
            {
                // Only the temporary recipient is released here. The AddressEntry taken from it is
                // kept in the field.
                if (recipient != null) Logic.ReleaseComObject(recipient);
            }
        }

        public ContactDetail(AddinLogic logic, string mail, string name)
        {
            Logic = logic;

            Recipient recipient = null;
            try
            {
                recipient = Logic.OutlookSession.CreateRecipient(mail);
                if (recipient != null)
                {
                    recipient.Resolve();
                    AddressEntry = recipient.AddressEntry;
                    if (AddressEntry != null)
                    {
                        setContactAndExchangeUser(AddressEntry);
                    }
                }

                // This is assigned after the lookup, so the caller's name wins over every source
                // in getName. Because _Name is then non-null, getName also skips its
                // name-and-address parsing.
                if (!string.IsNullOrEmpty(name)) _Name = name;
            }
            catch (Exception exc)
            {
                Logic.ErrorLog(exc.Message);
            }
            finally
            {
                if (recipient != null) Logic.ReleaseComObject(recipient);
            }
        }

        public ContactDetail(AddinLogic logic, string mail, string name, string token)
        {
            Logic = logic;

            Recipient recipient = null;
            try
            {
                // A non-empty token is resolved in place of the mail address. The mail address is
                // used only when the token is null or empty.
                recipient = Logic.OutlookSession.CreateRecipient(!string.IsNullOrEmpty(token) ? token : mail);
                if (recipient != null)
                {
                    recipient.Resolve();
                    AddressEntry = recipient.AddressEntry;
                    if (AddressEntry != null)
                    {
                        setContactAndExchangeUser(AddressEntry);
                    }
                }

                if (!string.IsNullOrEmpty(name)) _Name = name;
            }
            catch (Exception exc)
            {
                Logic.ErrorLog(exc.Message);
            }
            finally
            {
                if (recipient != null) Logic.ReleaseComObject(recipient);
            }
        }
        /// <summary>
        /// Uses two separate try blocks, so a failing GetContact (logged, ContactItem set to null)
        /// still lets the entry type and the Exchange object be read. At most one of ExchangeUser
        /// and ExchangeDistributionList is set, chosen by the Globals type checks on the entry's
        /// user type.
        /// </summary>
        private void setContactAndExchangeUser(AddressEntry addr_entry)
        {
            if (addr_entry != null)
            {
                try
                {
                    ContactItem = addr_entry.GetContact();
                }
                catch (Exception exc1)
                {
                    Logic.ErrorLog(exc1.Message);
                    ContactItem = null;
                }

                try
                {
                    // This is stored before the checks below, so the property reflects the entry
                    // type even when getting the Exchange object then throws.
                    AddressEntryUserType = addr_entry.AddressEntryUserType;
                    if (Globals.IsExchangeAddressEntry(AddressEntryUserType))
                    {
                        ExchangeUser = addr_entry.GetExchangeUser();
                    }
                    else if (Globals.IsExchangeDistributionList(AddressEntryUserType))
                    {
                        ExchangeDistributionList = addr_entry.GetExchangeDistributionList();
                    }
                }
                catch (Exception exc2)
                {
                    Logic.ErrorLog(exc2.Message);
                }


            }
        }
        /// <summary>
        /// The finalizer runs on the garbage collector's thread, and each reference is released at
        /// most once here. The IsComObject checks keep Marshal.ReleaseComObject from being handed a
        /// non-COM object, which it rejects.
        /// </summary>
        ~ContactDetail()
        {
            if (ExchangeUser != null && Marshal.IsComObject(ExchangeUser)) Marshal.ReleaseComObject(ExchangeUser);
            if (ExchangeDistributionList != null && Marshal.IsComObject(ExchangeDistributionList)) Marshal.ReleaseComObject(ExchangeDistributionList);
            if (ContactItem != null && Marshal.IsComObject(ContactItem)) Marshal.ReleaseComObject(ContactItem);
            if (AddressEntry != null && Marshal.IsComObject(AddressEntry)) Marshal.ReleaseComObject(AddressEntry);
        }

        /// <summary>
        /// Returns null when there is no contact item, when its Parent is not a MAPIFolder, or when
        /// reading Parent throws (logged).
        /// </summary>
        public MAPIFolder GetParentFolder()
        {
            MAPIFolder parent_folder = null;
            try
            {
                if (ContactItem != null)
                {
                    parent_folder = ContactItem.Parent as MAPIFolder;
                }
            }
            catch (Exception exc)
            {
                Logic.ErrorLog(exc.Message);
            }
            return parent_folder;
        }
        protected string getDisplayName()
        {
            if (_DisplayName == null)
            {
                string name_part = null;
                // The result depends on call order. If Name was read first and replaced _Name with
                // a parsed part, the raw name already sits in _DisplayName, so BuildDisplayName is
                // never called. If DisplayName is read first, BuildDisplayName's result overwrites
                // whatever getName stored during this call. name_part receives an output that is
                // discarded.
                _DisplayName = ItemInterface.BuildDisplayName(Name, Mail, ref name_part);
            }

            return _DisplayName;
        }

        /// <summary>
        /// Tries three sources in order: the Exchange user's addresses, then the address entry,
        /// then the contact item's three mail slots. The first non-null value is cached, and an
        /// empty string is cached if all three fail.
        /// </summary>
        protected string getMail()
        {
            if (_Mail == null)
            {

                if (ExchangeUser != null)
                {
                    try
                    {
                        _Mail = getExchangeUserMail(ExchangeUser);
                    }
                    catch
                    {
                    }
                }

                if (_Mail == null && AddressEntry != null)
                {
                    try
                    {
                        _Mail = AddressEntry.Address;
                        // If Address fails validation, the entry's Name is parsed for an address
                        // instead. When that also yields no valid mail, _Mail keeps the raw
                        // Address. Because that value is non-null, the contact-item fallback below
                        // is skipped.
                        if (!Globals.IsValidMailAddress(_Mail))
                        {
                            var name = AddressEntry.Name;
                            string mail = "", parsed_name = "";
                            Globals.getNameAndAddr(name, ref mail, ref parsed_name);
                            if (Globals.IsValidMailAddress(mail)) _Mail = mail;
                        }
                    }
                    catch
                    {
                    }
                }

                if (_Mail == null && ContactItem != null)
                {
                    try
                    {
                        _Mail = firstContactMailAddress(ContactItem);
                    }
                    catch
                    {
                    }
                }

                // An empty string means no address was found. Because it is non-null, it is cached
                // and not looked up again.
                if (_Mail == null) _Mail = "";
            }
            return _Mail;
        }
        /// <summary>
        /// Accepts the first valid value among three: PrimarySmtpAddress, then Address, then the
        /// schema property read through the PropertyAccessor. An invalid schema value becomes null.
        /// Any exception is logged and returns whatever mail held at that point, possibly an
        /// invalid string.
        /// </summary>
        private string getExchangeUserMail(ExchangeUser exchange_user)
        {
            string mail = null;
            PropertyAccessor accessor = null;

            try
            {
                if (exchange_user != null)
                {
                    mail = exchange_user.PrimarySmtpAddress;
                    if (!Globals.IsValidMailAddress(mail))
                    {
                        mail = exchange_user.Address;
                        if (!Globals.IsValidMailAddress(mail))
                        {
                            accessor = exchange_user.PropertyAccessor;
                            if (accessor != null)
                            {
                                mail = accessor.GetProperty(Globals.SchemaExuserEmailAddress);
                                if (!Globals.IsValidMailAddress(mail)) mail = null;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logic.ErrorLog(exc.Message);
            }
            finally
            {
                // The accessor is created only on the last fallback path, and it is released here
                // whether GetProperty succeeded or threw.
                if (accessor != null) Logic.ReleaseComObject(accessor);
            }

            return mail;
        }

        /// <summary>
        /// Returns the first non-empty slot among Email1Address, Email2Address and Email3Address.
        /// If all three are empty, it returns the last value read, which may be an empty string
        /// rather than null. An exception returns whatever was read before it.
        /// </summary>
        private string firstContactMailAddress(ContactItem contact)
        {
            string mail = null;

            try
            {
                mail = contact.Email1Address;
                if (string.IsNullOrEmpty(mail))
                {
                    mail = contact.Email2Address;
                }
                if (string.IsNullOrEmpty(mail))
                {
                    mail = contact.Email3Address;
                }
            }
            catch
            {
            }

            return mail;
        }

        /// <summary>
        /// The name source order is ExchangeUser.Name, then AddressEntry.Name, then
        /// ContactItem.FullName. The first non-null value is then split by Globals.getNameAndAddr.
        /// </summary>
        protected string getName()
        {
            if (_Name == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _Name = ExchangeUser.Name;
                    }
                    catch
                    {
                    }
                }

                if (_Name == null && AddressEntry != null)
                {
                    try
                    {
                        _Name = AddressEntry.Name;
                    }
                    catch
                    {
                    }
                }

                if (_Name == null && ContactItem != null)
                {
                    try
                    {
                        _Name = ContactItem.FullName;
                    }
                    catch
                    {
                    }
                }

                if (_Name == null) _Name = "";
                else
                {
                    string mail = "", name = "";
                    // The raw value is replaced only when the parse reports success and yields a
                    // non-empty name that differs case-sensitively from it. In that case, the raw
                    // string is preserved as the cached display name.
                    if (Globals.getNameAndAddr(_Name, ref mail, ref name))
                    {
                        if (string.Compare(_Name, name, false) != 0 && !string.IsNullOrEmpty(name))
                        {
                            _DisplayName = _Name;
                            _Name = name;
                        }
                    }
                }
            }
            return _Name;
        }
        protected string getDomain()
        {
            if (_Domain == null)
            {
                int i = Mail.IndexOf('@');
                _Domain = Mail.Substring(i + 1);

                if (_Domain == null) _Domain = "";
            }
            return _Domain;
        }

        /// <summary>
        /// Prefers the Exchange directory value. The contact item is tried only while the field is
        /// still null, so an empty Exchange value is kept as is. The same pattern applies to the
        /// department, first and last name, phone and job title getters below.
        /// </summary>
        protected string getCompany()
        {
            if (_Company == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _Company = ExchangeUser.CompanyName;
                    }
                    catch
                    {
                    }
                }

                if (_Company == null && ContactItem != null)
                {
                    try
                    {
                        _Company = ContactItem.CompanyName;
                    }
                    catch
                    {
                    }
                }

                if (_Company == null) _Company = "";
            }
            return _Company;
        }
        /// <summary>
        /// Same pattern: the Exchange user's Department first, then the contact item's, then an
        /// empty string.
        /// </summary>
        protected string getDepartment()
        {
            if (_Department == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _Department = ExchangeUser.Department;
                    }
                    catch
                    {
                    }
                }

                if (_Department == null && ContactItem != null)
                {
                    try
                    {
                        _Department = ContactItem.Department;
                    }
                    catch
                    {
                    }
                }

                if (_Department == null) _Department = "";
            }
            return _Department;
        }

        /// <summary>
        /// Same two-source order as the company getter, reading FirstName.
        /// </summary>
        protected string getFirstName()
        {
            if (_FirstName == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _FirstName = ExchangeUser.FirstName;
                    }
                    catch
                    {
                    }
                }

                if (_FirstName == null && ContactItem != null)
                {
                    try
                    {
                        _FirstName = ContactItem.FirstName;
                    }
                    catch
                    {
                    }
                }

                if (_FirstName == null) _FirstName = "";
            }
            return _FirstName;
        }

        /// <summary>
        /// Same two-source order, reading LastName.
        /// </summary>
        protected string getLastName()
        {
            if (_LastName == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _LastName = ExchangeUser.LastName;
                    }
                    catch
                    {
                    }
                }

                if (_LastName == null && ContactItem != null)
                {
                    try
                    {
                        _LastName = ContactItem.LastName;
                    }
                    catch
                    {
                    }
                }

                if (_LastName == null) _LastName = "";
            }
            return _LastName;
        }
        /// <summary>
        /// The nickname exists only on the contact item, so Exchange-only or unresolved entries
        /// always yield an empty string.
        /// </summary>
        protected string getNickName()
        {
            if (_NickName == null)
            {
                if (_NickName == null && ContactItem != null)
                {
                    try
                    {
                        _NickName = ContactItem.NickName;
                    }
                    catch
                    {
                    }
                }

                if (_NickName == null) _NickName = "";
            }
            return _NickName;
        }

        /// <summary>
        /// Reads the business telephone number from the Exchange user first, then from the contact
        /// item.
        /// </summary>
        protected string getCompanyPhone()
        {
            if (_CompanyPhone == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _CompanyPhone = ExchangeUser.BusinessTelephoneNumber;
                    }
                    catch
                    {
                    }
                }

                if (_CompanyPhone == null && ContactItem != null)
                {
                    try
                    {
                        _CompanyPhone = ContactItem.BusinessTelephoneNumber;
                    }
                    catch
                    {
                    }
                }

                if (_CompanyPhone == null) _CompanyPhone = "";
            }
            return _CompanyPhone;
        }
        /// <summary>
        /// Read only from the contact item; no other source is consulted.
        /// </summary>
        protected string getHomePhone()
        {
            if (_HomePhone == null)
            {
                if (_HomePhone == null && ContactItem != null)
                {
                    try
                    {
                        _HomePhone = ContactItem.HomeTelephoneNumber;
                    }
                    catch
                    {
                    }
                }

                if (_HomePhone == null) _HomePhone = "";
            }
            return _HomePhone;
        }
        /// <summary>
        /// Reads the mobile number from the Exchange user first, then from the contact item.
        /// </summary>
        protected string getMobilePhone()
        {
            if (_MobilePhone == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _MobilePhone = ExchangeUser.MobileTelephoneNumber;
                    }
                    catch
                    {
                    }
                }

                if (_MobilePhone == null && ContactItem != null)
                {
                    try
                    {
                        _MobilePhone = ContactItem.MobileTelephoneNumber;
                    }
                    catch
                    {
                    }
                }

                if (_MobilePhone == null) _MobilePhone = "";
            }
            return _MobilePhone;
        }
        /// <summary>
        /// Read only from the contact item's BusinessFaxNumber; an empty string is cached
        /// otherwise.
        /// </summary>
        protected string getCompanyFaxNumber()
        {
            if (_CompanyFaxNumber == null)
            {
                if (_CompanyFaxNumber == null && ContactItem != null)
                {
                    try
                    {
                        _CompanyFaxNumber = ContactItem.BusinessFaxNumber;
                    }
                    catch
                    {
                    }
                }

                if (_CompanyFaxNumber == null) _CompanyFaxNumber = "";
            }
            return _CompanyFaxNumber;
        }

        /// <summary>
        /// The note is the contact item's Body, which may be long. It is read once and then cached.
        /// </summary>
        protected string getNote()
        {
            if (_Note == null)
            {
                if (_Note == null && ContactItem != null)
                {
                    try
                    {
                        _Note = ContactItem.Body;
                    }
                    catch
                    {
                    }
                }

                if (_Note == null) _Note = "";
            }
            return _Note;
        }
        /// <summary>
        /// Read only from the contact item; an empty string is cached when there is none.
        /// </summary>
        protected string getSuffix()
        {
            if (_Suffix == null)
            {
                if (_Suffix == null && ContactItem != null)
                {
                    try
                    {
                        _Suffix = ContactItem.Suffix;
                    }
                    catch
                    {
                    }
                }

                if (_Suffix == null) _Suffix = "";
            }
            return _Suffix;
        }

        /// <summary>
        /// Reads JobTitle from the Exchange user first, then from the contact item.
        /// </summary>
        protected string getJobTitle()
        {
            if (_JobTitle == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _JobTitle = ExchangeUser.JobTitle;
                    }
                    catch
                    {
                    }
                }

                if (_JobTitle == null && ContactItem != null)
                {
                    try
                    {
                        _JobTitle = ContactItem.JobTitle;
                    }
                    catch
                    {
                    }
                }

                if (_JobTitle == null) _JobTitle = "";
            }
            return _JobTitle;
        }

        /// <summary>
        /// The id source order is the Exchange user's ID, then the address entry's ID, then the
        /// contact item's EntryID.
        /// </summary>
        protected string getId()
        {
            if (_Id == null)
            {
                if (ExchangeUser != null)
                {
                    try
                    {
                        _Id = ExchangeUser.ID;
                    }
                    catch
                    {
                    }
                }

                if (_Id == null && AddressEntry != null)
                {
                    try
                    {
                        _Id = AddressEntry.ID;
                    }
                    catch
                    {
                    }
                }

                if (_Id == null && ContactItem != null)
                {
                    try
                    {
                        _Id = ContactItem.EntryID;
                    }
                    catch
                    {
                    }
                }

                // When no source supplies an id, a fresh GUID is cached. This keeps the id stable
                // for this instance, but two instances wrapping the same unresolved input get
                // different ids.
                if (_Id == null) _Id = Guid.NewGuid().ToString();
            }
            return _Id;
        }
    }
}
