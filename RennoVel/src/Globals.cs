/*
 * Static helpers for an Outlook add-in, grouped in one partial class. They cover MAPI calls that
 * read a single string property from a COM object, checks on dates, mail addresses and
 * address-entry user types, and turning an add-in off both in the running Outlook session and in
 * its registry entry. They also hold property-tag tables that are turned into proptag URIs for
 * PropertyAccessor lookups, decode B-encoded subject words, and split a "name <address>" or
 * "name(address)" token. DisableAddin runs FindAddin and then FindAddinRegistry, and
 * getNameAndAddr relies on isLastChar. The only shared state is the public static tag arrays and
 * the registry path string.
 */
namespace RennoVel
{
	using System;
	using System.Text;
	using System.Net.Mail;
	using System.Runtime.InteropServices;
	public partial class Globals
	{
		// internet message header field representing Message_ID
		public const string HEADER_MESSAGE_ID = "Message-Id";
		// internet message header field representing In_Reply_To
		public const string HEADER_IN_REPLY_TO = "In-Reply-To";
		// internet message header field representing Thread_Topic
		public const string HEADER_THREAD_TOPIC = "Thread-Topic";
		// internet message header field representing Thread_Index
		public const string HEADER_THREAD_INDEX = "Thread-Index";

#region External interface
		[DllImport("MAPI32.DLL", EntryPoint = "HrGetOneProp@12", CharSet = CharSet.Ansi)]
		public static extern int HrGetOneProp32([In] IntPtr pmp, uint ulPropTag, out IntPtr ppProp);
		/// <summary>
		/// The buffer that HrGetOneProp returns must be released through this call (or its 64-bit
		/// twin), never through the .NET allocator. GetMAPIProperty frees it in its finally block.
		/// </summary>
		[DllImport("MAPI32.DLL", EntryPoint = "MAPIFreeBuffer@4", CharSet = CharSet.Ansi)]
		public static extern void MAPIFreeBuffer32(IntPtr lpBuffer);
		/// <summary>
		/// On 64-bit there is a single calling convention, so the export name carries no
		/// decoration.
		/// </summary>
		[DllImport("MAPI32.DLL", EntryPoint = "HrGetOneProp", CharSet = CharSet.Ansi)]
		public static extern int HrGetOneProp64([In] IntPtr pmp, uint ulPropTag, out IntPtr ppProp);
		[DllImport("MAPI32.DLL", EntryPoint = "MAPIFreeBuffer", CharSet = CharSet.Ansi)]
		public static extern void MAPIFreeBuffer64(IntPtr lpBuffer);

		/// <summary>
		/// Only the decorated 32-bit name is declared for this call. The HRESULT it returns is not
		/// surfaced, because the signature returns void.
		/// </summary>
		[DllImport("MAPI32.DLL", EntryPoint = "HrSetOneProp@8", CharSet = CharSet.Ansi)]
		public static extern void HrSetOneProp([In] IntPtr pmp, [In] IntPtr pprop);

		/// <summary>
		/// Passing IntPtr.Zero asks for default initialization, which is what GetMAPIProperty does.
		/// The int result is an HRESULT.
		/// </summary>
		[DllImport("mapi32.dll", EntryPoint = "MAPIInitialize", CharSet = CharSet.Ansi)]
		public static extern int MAPIInitialize(IntPtr lpMapiInit);

		/// <summary>
		/// Each call must be paired with an earlier MAPIInitialize. GetMAPIProperty calls it once
		/// on every exit after initializing.
		/// </summary>
		[DllImport("mapi32.dll", EntryPoint = "MAPIUninitialize", CharSet = CharSet.Ansi)]
		public static extern void MAPIUninitialize();
		#endregion External interface


		/// <summary>
		/// Estimates the encoded size by scaling in double arithmetic and then truncating toward
		/// zero. For example, 1000 becomes 1370 and 3 becomes 4, since 4.11 is truncated.
		/// </summary>
		public static ulong almostMimeEncodeSize(ulong attachment_size)
		{
			return (ulong)(attachment_size * 1.37);
		}
		/// <summary>
		/// Accepts only years from 1999 to 2222, both inclusive. Month, day and time are not
		/// checked.
		/// </summary>
		public static bool IsValidDateTime(DateTime time)
		{
			// For example, 1999 and 2222 pass, while 1998 and 2223 are rejected.
			if (time.Year < 1999 || 2222 < time.Year)
				return false;
			return true;
		}

		/// <summary>
		/// Treats an address as valid when System.Net.Mail.MailAddress can parse it, so any form
		/// that parser accepts counts.
		/// </summary>
		public static bool IsValidMailAddress(string address)
		{
			// Null and empty are rejected here, before the constructor can throw anything other
			// than FormatException.
			if (string.IsNullOrEmpty(address))
				return false;
			try
			{
				// The constructed object is thrown away. Only whether parsing throws matters.
				new MailAddress(address);
			}
			catch (System.FormatException)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true for five Exchange user-like entry types. The Exchange distribution-list
		/// type is not in this set and is tested by IsExchangeDistributionList.
		/// </summary>
		public static bool IsExchangeAddressEntry(Microsoft.Office.Interop.Outlook.OlAddressEntryUserType user_type)
		{
			switch (user_type)
			{
				case Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry:
				case Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeAgentAddressEntry:
				case Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeOrganizationAddressEntry:
				case Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangePublicFolderAddressEntry:
				case Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:
					return true;
			}
			return false;
		}
		/// <summary>
		/// True only for the Exchange distribution-list user type.
		/// </summary>
		public static bool IsExchangeDistributionList(Microsoft.Office.Interop.Outlook.OlAddressEntryUserType user_type)
		{
			switch (user_type)
			{
				case Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
					return true;
			}
			return false;
		}
		/// <summary>
		/// True only for an Outlook-side distribution list, not an Exchange one. Callers that need
		/// both must test both methods.
		/// </summary>
		public static bool IsDistributionList(Microsoft.Office.Interop.Outlook.OlAddressEntryUserType user_type)
		{
			switch (user_type)
			{
				case Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olOutlookDistributionListAddressEntry:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Relative to a hive. FindAddinRegistry opens it under LocalMachine first and CurrentUser
		/// second. The trailing backslash lets the ProgID be appended directly.
		/// </summary>
		static string AddinRegistryPath = @"SOFTWARE\Microsoft\Office\Outlook\Addins\";


		// Outlookのアドオンを無効にする。
		public static bool
			DisableAddin(
				Microsoft.Office.Interop.Outlook.Application application,
				string progId,
				ref string errmsg
			)
		{
			// The add-in is first disconnected in the running session. Its registry LoadBehavior
			// is changed only if FindAddin found it in the COMAddIns collection, so an add-in
			// missing from that collection leaves the registry untouched and returns false.
			bool result = FindAddin(application, progId, ref errmsg, /* disconnect */ true);
			if (result)
				result = FindAddinRegistry(application, progId, ref errmsg, /* change_load_behavior */ true);
			return result;
		}

		/*   LoadBehavior = 2 means that the add-in will not be loaded every time Outlook is started.Guaranteed.
		 */
		public static bool
			FindAddinRegistry(
				Microsoft.Office.Interop.Outlook.Application application,
				string progId,
				ref string errmsg,
				bool change_load_behavior = false,
				int load_behavior = 2
			)
		{
			// Returns true when the add-in key exists in either hive, and when
			// change_load_behavior is set, also when LoadBehavior was written there. With the
			// defaults it is only a lookup.
			bool result = false;
			// For example, a progId of "My.Addin" gives
			// SOFTWARE\Microsoft\Office\Outlook\Addins\My.Addin.
			string registryEntry = AddinRegistryPath + progId;
			try
			{
				/**
				 * HKEY_LOCAL_MACHINE for Windows when specific software has been installed for all user.
				 * https://msdn.microsoft.com/en-us/library/microsoft.win32.registryhive(v=vs.110).aspx
				 **/
				using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryEntry, change_load_behavior))
				{
					// OpenSubKey returns null for a missing key, so a missing key leaves result
					// false and lets the CurrentUser hive be tried. The key is opened writable
					// only when a value will be written.
					if (key != null)
					{
						// SetValue with an int stores a DWORD value. With the default of 2, this
						// overwrites whatever LoadBehavior the key held.
						if (change_load_behavior)
							key.SetValue("LoadBehavior", load_behavior);
						result = true;
					}
				}
			}
			catch (System.Exception ex)
			{
				result = false;
				// A failure to open or write under LocalMachine is recorded here but not rethrown,
				// so control still falls through to the CurrentUser attempt.
				errmsg = ex.Message;
			}
			// CurrentUser is consulted only when LocalMachine produced no result. When the key
			// exists under LocalMachine, a CurrentUser copy is neither read nor changed.
			if (!result)
			{
				/**
				 * HKEY_CURRENT_USER the specific software has been installed for individual logon user.
				 * https://msdn.microsoft.com/en-us/library/microsoft.win32.registryhive(v=vs.110).aspx
				 **/
				try
				{
					using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryEntry, change_load_behavior))
					{
						if (key != null)
						{
							if (change_load_behavior)
								key.SetValue("LoadBehavior", load_behavior);
							// errmsg is not cleared on this success path, so a message from a
							// failed LocalMachine attempt can remain even though the method
							// returns true.
							result = true;
						}
					}
				}
				catch (System.Exception ex)
				{
					result = false;
					errmsg = ex.Message;
				}

			}
			// Returns false when neither hive has the key or both attempts threw.
			return result;
		}


		/// <summary>
		/// Searches the session's COMAddIns for an exact ProgID match. It returns true as soon as
		/// the match is found, and first sets Connect to false on it when disconnect is requested.
		/// With disconnect false it is purely a lookup. Exceptions thrown while obtaining the
		/// collection are not caught here; the finally block only releases COM references.
		/// </summary>
		public static bool
			FindAddin(
				Microsoft.Office.Interop.Outlook.Application application,
				string progId,
				ref string errmsg,
				bool disconnect = false
			)
		{
			// Stays false unless an exception inside the loop sets it explicitly. Success always
			// leaves through the early return true.
			bool result = false;
			dynamic COMAddInApp = null;
			Microsoft.Office.Core.COMAddIns inApplicationAddins = null;
			try
			{
				// COMAddIns.Application hands back the host application object. That object is
				// cast below to reach its COMAddIns collection and is released in the outer
				// finally.
				COMAddInApp = application.COMAddIns.Application;
				if (COMAddInApp != null)
				{
					// Only the way to get Addins by Core.COMAddInsClass method which defined at
					// Microsoft Office XX.X Object Library(Microsoft.Office.Core.dll).
					inApplicationAddins = (COMAddInApp as Microsoft.Office.Interop.Outlook.Application).COMAddIns;
					// A null collection gives false with a message instead of an exception.
					if (inApplicationAddins == null)
					{
						errmsg = "No addin in this outlook application";
						return false;
					}
					//Microsoft.Office.Interop.Outlook(Outlook.dll) doesn't have "COMAddIn" object so far.
					foreach (Microsoft.Office.Core.COMAddIn inAddin in inApplicationAddins)
					{
						try
						{
							// The ProgId, Guid and Connect reads all go through COM. A failure in
							// any of them for any add-in ends the whole search in the catch below,
							// even if a later add-in would have matched.
							string IF_ProgId = inAddin.ProgId;
							string IF_Guid = inAddin.Guid;
							bool IF_Connect = inAddin.Connect;

							// The comparison is ordinal and case-sensitive, so "My.Addin" does not
							// match "my.addin".
							if (IF_ProgId == progId)
							{
								// Connect is written only when disconnect is requested and the
								// add-in is currently connected, so an add-in that is already
								// disconnected is left alone.
								if (disconnect)
								{
									if (IF_Connect)
										inAddin.Connect = false;
								}
								// Returning here still runs the per-item finally and the outer
								// finally, so every COM reference taken so far is released.
								return true;
							}
							// The inner finally still runs on continue, releasing this add-in
							// before the next one is fetched.
							continue;
						}
						catch (System.Exception ex)
						{
							result = false;
							// The text says "disconnect" even in lookup mode, because the same
							// catch serves both.
							errmsg = string.Format("Failed to disconnect addin [{0}]\n", progId);
							errmsg += ex.Message;
							// The break stops the search. Execution then falls to the outer
							// finally and returns the false set just above.
							break;
						}
						finally
						{
							// Each enumerated add-in is released as soon as it is done with, so
							// the loop does not keep a runtime callable wrapper alive for every
							// add-in in the collection.
							if (System.Runtime.InteropServices.Marshal.IsComObject(inAddin)) System.Runtime.InteropServices.Marshal.ReleaseComObject(inAddin);
						}
					}
				}
			}
			finally
			{
				// The collection and the application object are released here whatever the path:
				// early return, exception or normal end.
				if (inApplicationAddins != null)
					if (System.Runtime.InteropServices.Marshal.IsComObject(inApplicationAddins)) System.Runtime.InteropServices.Marshal.ReleaseComObject(inApplicationAddins);
				if (COMAddInApp != null)
					if (System.Runtime.InteropServices.Marshal.IsComObject(COMAddInApp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(COMAddInApp);
			}
			// Reached only when no ProgID matched or the loop broke on an exception. Both cases
			// give false.
			return result;
		}


		#region contact item property support

		// https://msdn.microsoft.com/en-us/library/office/ff868950.aspx
		/// <summary>
		/// make sure beforehands the dont throw the exception if it's got no info.
		/// "http://schemas.microsoft.com/mapi/proptag/0x8044001e", but GetProperty() throw
		/// exception every time.
		/// </summary>
		public static object
			ContactItemProperty(
				Microsoft.Office.Interop.Outlook.PropertyAccessor accessor,
				Microsoft.Office.Interop.Outlook.ContactItem contact,
				string propertyName
			)
		{
			// Looks up the tag code by exact, case-sensitive name in ContactItemPropertyTagList,
			// takes the first match, and asks the accessor for the matching proptag URI. The
			// contact argument is not used in the lookup.
			string tagCode = null;
			foreach (var property in ContactItemPropertyTagList)
				if (property.Name == propertyName)
				{
					// The x8 format gives exactly eight lowercase hex digits with leading zeros.
					// For example, 0x8080001e for "LastName" becomes ".../proptag/0x8080001e", and
					// a code such as 0x001A101E would be written as 0x001a101e.
					tagCode = string.Format("http://schemas.microsoft.com/mapi/proptag/0x{0:x8}", property.Code);
					break;
				}
			// A name missing from the table is a caller error and throws before any Outlook call
			// is made. An exception from GetProperty itself is passed through unchanged.
			if (tagCode == null)
				throw new System.Exception("Dont entry proprty!");
			return accessor.GetProperty(tagCode);
		}

		// It's all convenient for tagCode debugs.
		public static void
			DumpOutlookProperty(
				Microsoft.Office.Interop.Outlook.PropertyAccessor accessor,
				Seal.Slogger.SscLogger logger
			)
		{
			// Tries every entry of PropertyTagList in order and logs each non-empty value as
			// "Name:value". Any property the accessor cannot read is skipped without a trace.
			foreach (var property in PropertyTagList)
			{
				try
				{
					// The URI is built the same way as in ContactItemProperty, so a code from
					// either table resolves to the same proptag form.
					string tagCode = string.Format("http://schemas.microsoft.com/mapi/proptag/0x{0:x8}", property.Code);
					// Some codes appear more than once in PropertyTagList under different or
					// identical names, and each occurrence is queried and logged again.
					object obj = accessor.GetProperty(tagCode);
					if (obj != null)
					{
						string value = obj.ToString();
						// Values whose ToString is empty are left out, as are null results.
						if (!string.IsNullOrEmpty(value))
							logger.put(string.Format("{0}:{1}", property.Name, value));
					}
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Pairs a raw property tag with the label used for lookup and logging. Neither field has
		/// to be unique within a table.
		/// </summary>
		public struct OutlookPropertyTag
		{
			/// <summary>
			/// A plain value copy. No check is made on the code or the name.
			/// </summary>
			public OutlookPropertyTag(uint code, string name)
			{
				this.Code = code;
				this.Name = name;
			}
			/// <summary>
			/// The raw tag value, which is formatted into the proptag URI as eight lowercase hex
			/// digits.
			/// </summary>
			public uint Code;
			/// <summary>
			/// ContactItemProperty matches this label exactly, and DumpOutlookProperty prints it as
			/// the log prefix.
			/// </summary>
			public string Name;
		}
		// http://schemas.microsoft.com/mapi/proptag
		public static OutlookPropertyTag[] ContactItemPropertyTagList = new OutlookPropertyTag[] {
			new OutlookPropertyTag(0x8080001e, "LastName"),
			new OutlookPropertyTag(0x8005001e, "AssistantName"),
			new OutlookPropertyTag(0x8045001e, "IndexedAddress1"),
			new OutlookPropertyTag(0x8057000b, "HasIndexedAddress1"),
			new OutlookPropertyTag(0x8087001e, "MobilePhone"),
			new OutlookPropertyTag(0x80d3001e, "Office Location"),
			new OutlookPropertyTag(0x8082001e, "CompanyName"),
		};



		/// <summary>
		/// Only DumpOutlookProperty reads this table. Order decides the order of log lines, and
		/// repeated entries are queried again.
		/// </summary>
		public static OutlookPropertyTag[] PropertyTagList = new OutlookPropertyTag[] {
	new OutlookPropertyTag(0x8006001E, "AddrType"),
	new OutlookPropertyTag(0x35DD0003, "AddressBookEID"),
	new OutlookPropertyTag(0x35DB0102, "AddressBookSearchKey"),
	new OutlookPropertyTag(0x35DE0102, "AddressBookStoreEID"),
	new OutlookPropertyTag(0x0FFE0003, "AccessLevel"),
	new OutlookPropertyTag(0x0FF40003, "Access"),
	new OutlookPropertyTag(0x8008101E, "Aliases"),
	new OutlookPropertyTag(0x0FFD0102, "ConversionEits"),
	new OutlookPropertyTag(0x35DA0003, "ModifyTableVersion"),
	new OutlookPropertyTag(0x35D90003, "ProfileVersion"),
	new OutlookPropertyTag(0x35D80102, "ProfileFlags"),
	new OutlookPropertyTag(0x35D30003, "TreeVersion"),
	new OutlookPropertyTag(0x35D20102, "ProfileMap"),
	new OutlookPropertyTag(0x0FE70102, "ProfileServerEID"),
	new OutlookPropertyTag(0x00200102, "ProviderSearchKey"),
	new OutlookPropertyTag(0x6600101E, "AgingPeriod"),
	new OutlookPropertyTag(0x0FFB0102, "AgingGranularity"),
	new OutlookPropertyTag(0x36E20102, "AgingFolderEntryId"),
	new OutlookPropertyTag(0x36E80003, "AddInLastMinVerProcessed"),
	new OutlookPropertyTag(0x36700003, "OlkAccessLevel"),
	new OutlookPropertyTag(0x31070102, "AlphaFoldersEIDs"),
	new OutlookPropertyTag(0x65EE0102, "ArchiveItemEntryId"),
	new OutlookPropertyTag(0x65F00003, "ArchiveItemFolderId"),
	new OutlookPropertyTag(0x65F50003, "ArchiveItemStoreIdType"),
	new OutlookPropertyTag(0x65ED0003, "ArchiveItemType"),
	new OutlookPropertyTag(0x36D20102, "AdditionalRenEntryIds"),
	new OutlookPropertyTag(0x64150003, "AdvancedSyncEnumFlags"),
	new OutlookPropertyTag(0x654B0102, "AssocMsgSearchKey"),
	new OutlookPropertyTag(0x654C0003, "AssocMsgTableSize"),
	new OutlookPropertyTag(0x654D0003, "AssocMsgTableAllowedSize"),
	new OutlookPropertyTag(0x365C0003, "ArchivePeriod"),
	new OutlookPropertyTag(0x66AA0003, "EntryIdsAllowed"),
	new OutlookPropertyTag(0x320C0102, "BodyCrc"),
	new OutlookPropertyTag(0x0FF90102, "RecordKey"),
	new OutlookPropertyTag(0x0FF60102, "InstanceKey"),
	new OutlookPropertyTag(0x35DF0040, "BirthDate"),
	new OutlookPropertyTag(0x0E280003, "BodySize"),
	new OutlookPropertyTag(0x35E20102, "DefaultStoreEID"),
	new OutlookPropertyTag(0x66A20102, "BirthdayEventEntryId"),
	new OutlookPropertyTag(0x363E0040, "ArchiveDate"),
	new OutlookPropertyTag(0x65E90040, "ArchiveDate(Obselete)"),
	new OutlookPropertyTag(0x65EA0040, "BeginDate"),
	new OutlookPropertyTag(0x360B0040, "BeginDate"),
	new OutlookPropertyTag(0x36300040, "BeginDate"),
	new OutlookPropertyTag(0x32050040, "BirthDate"),
	new OutlookPropertyTag(0x36330040, "ArchiveDate"),
	new OutlookPropertyTag(0x66B80040, "BirthdayLocal"),
	new OutlookPropertyTag(0x66B40040, "BirthdayUTC"),
	new OutlookPropertyTag(0x635C101E, "BirthdayEventId"),
	new OutlookPropertyTag(0x365D0003, "ArchiveFlags"),
	new OutlookPropertyTag(0x365E101E, "ArchiveServer"),
	new OutlookPropertyTag(0x0FFD001E, "CodePageId"),
	new OutlookPropertyTag(0x331C0003, "CdoProfileVersion"),
	new OutlookPropertyTag(0x3606000D, "CreationVersion"),
	new OutlookPropertyTag(0x66AB000D, "CreatorEntryIdForAllNamedProperties"),
	new OutlookPropertyTag(0x8101001E, "CallbackTelephoneNumber"),
	new OutlookPropertyTag(0x0FF80101, "ContentIndexingEnable"),
	new OutlookPropertyTag(0x65E100DE, "CategoryOrder(Obselete)"),
	new OutlookPropertyTag(0x65DE000B, "CategorizedByDefault(Obselete)"),
	new OutlookPropertyTag(0x65E200DE, "CategorySortOrder(Obselete)"),
	new OutlookPropertyTag(0x65DF000B, "CategorizedByThisFolder(Obselete)"),
	new OutlookPropertyTag(0x65E0001E, "StoreCategories(Obselete)"),
	new OutlookPropertyTag(0x66A70102, "CreatorEntryIdForAllNamedProperties"),
	new OutlookPropertyTag(0x66BA000D, "CreatorVersionForAllNamedProperties"),
	new OutlookPropertyTag(0x365F0003, "ArchiveVersion"),
	new OutlookPropertyTag(0x39F3101F, "CompanyMainPhoneNumber"),
	new OutlookPropertyTag(0x36460102, "ComponentEntryIDForStore(Obselete)"),
	new OutlookPropertyTag(0x36400003, "AutoAddNewComponentsToStore1(Obselete)"),
	new OutlookPropertyTag(0x36410003, "AutoAddNewComponentsToStore2(Obselete)"),
	new OutlookPropertyTag(0x36420003, "AutoAddNewComponentsToStore3(Obselete)"),
	new OutlookPropertyTag(0x36480000, "CASBackoffCurrent"),
	new OutlookPropertyTag(0x364D0000, "CASBackoffReason"),
	new OutlookPropertyTag(0x0E510040, "CreationTime"),
	new OutlookPropertyTag(0x66830040, "CalendarLogDate"),
	new OutlookPropertyTag(0x8102001E, "CarTelephoneNumber"),
	new OutlookPropertyTag(0x0F301102, "AttachmentClsidList"),
	new OutlookPropertyTag(0x66710003, "CompositeMask"),
	new OutlookPropertyTag(0x800C001E, "Children"),
	new OutlookPropertyTag(0x795D101E, "ContactUserField1"),
	new OutlookPropertyTag(0x00420040, "ClientSubmitTime"),
	new OutlookPropertyTag(0x3FF10102, "ConversationId"),
	new OutlookPropertyTag(0x87C0001E, "Department"),
	new OutlookPropertyTag(0x0E590102, "ConversationKey"),
	new OutlookPropertyTag(0x0E5403FB, "ConversationIndexTracking"),
	new OutlookPropertyTag(0x369B1102, "AddressBookDisplayNamePrintable"),
	new OutlookPropertyTag(0x36A30040, "AddressBookFolderPathnameCRC"),
	new OutlookPropertyTag(0x81B8001E, "CompanyAddress"),
	new OutlookPropertyTag(0x81B70102, "AddressBookStoreRecordKey"),
	new OutlookPropertyTag(0x08120048, "AutoReply"),
	new OutlookPropertyTag(0x13000040, "LastModificationTime"),
	new OutlookPropertyTag(0x10FB0102, "DateNamedProperties"),
	new OutlookPropertyTag(0x80280040, "AddressBookHeirarchyListModifiedTime"),
	new OutlookPropertyTag(0x80260040, "AddressBookLastRefreshTime"),
	new OutlookPropertyTag(0x655E0003, "AlwaysUseUTF8"),
	new OutlookPropertyTag(0x64DA0102, "GwartLastModified"),
	new OutlookPropertyTag(0x367A0102, "DetailsTableClsid"),
	new OutlookPropertyTag(0x66BF000B, "DataResynchronized"),
	new OutlookPropertyTag(0x35E0001E, "DefaultProfile"),
	new OutlookPropertyTag(0x0E2B0003, "NormalMessageSize"),
	new OutlookPropertyTag(0x66550003, "ConflictType"),
	new OutlookPropertyTag(0x37060102, "DisplayEITs"),
	new OutlookPropertyTag(0x35E30102, "DefaultStoreSearchKey"),
	new OutlookPropertyTag(0x36ac1003, "DataFormatVersion"),
	new OutlookPropertyTag(0x3006001e, "TransferAgent"),
	new OutlookPropertyTag(0x300a101e, "Members"),
	new OutlookPropertyTag(0x300b1102, "DisplayNamePrintable"),
	new OutlookPropertyTag(0x301b1102, "DisplayTypeEx"),
	new OutlookPropertyTag(0x30081102, "DistributionListName"),
	new OutlookPropertyTag(0x80670102, "DistributionListChecksum"),
	new OutlookPropertyTag(0x80650121, "DistributionListOneOffMembers"),
	new OutlookPropertyTag(0x80670102, "GALmodstamp"),
	new OutlookPropertyTag(0x80680102, "DistributionListMembers"),
	new OutlookPropertyTag(0x80660102, "HasDeferredErrors"),
	new OutlookPropertyTag(0x537A0102, "DAVTransportSessionToken"),
	new OutlookPropertyTag(0x053B1106, "DisplayName"),
	new OutlookPropertyTag(0x65EC0102, "DeferredDeliveryEntryID"),
	new OutlookPropertyTag(0x65EF0102, "DeferredDeliveryFolderID"),
	new OutlookPropertyTag(0x65F40102, "DeferredDeliveryStoreID"),
	new OutlookPropertyTag(0x65EB0003, "DeferredDeliveryStoreIDType"),
	new OutlookPropertyTag(0x66040102, "DeferredSendEntryID"),
	new OutlookPropertyTag(0x66060102, "DeferredSendFolderID"),
	new OutlookPropertyTag(0x66080102, "DeferredSendStoreID"),
	new OutlookPropertyTag(0x65E90040, "DefaultArchiveLifespan(Obselete)"),
	new OutlookPropertyTag(0x65F20003, "DefaultPostMessageClass"),
	new OutlookPropertyTag(0x680D0102, "DelegatesSeeMe"),
	new OutlookPropertyTag(0x40200102, "DisplayedByDefaultPropertyCLSID"),
	new OutlookPropertyTag(0x404006A2, "DisplayedByDefaultPropertyList"),
	new OutlookPropertyTag(0x3FF60102, "DelegateFlags"),
	new OutlookPropertyTag(0x36020048, "DeliverReport"),
	new OutlookPropertyTag(0x364B0102, "DelegateEntryIds"),
	new OutlookPropertyTag(0x66D80003, "DelegateFlags"),
	new OutlookPropertyTag(0x405A0102, "DisplayedByDefaultPropertyMax"),
	new OutlookPropertyTag(0x40400102, "DisplayedByDefaultPropertyMin"),
	new OutlookPropertyTag(0x0E1C0102, "DeleteAfterSubmit"),
	new OutlookPropertyTag(0x679B000B, "DisableFXDeltaSyncRecCache"),
	new OutlookPropertyTag(0x653C0102, "DesktopDataFileId"),
	new OutlookPropertyTag(0x351A0102, "FanCKSLKGStore [EntryID]"),
	new OutlookPropertyTag(0x351B101F, "FanCKSLKGStore [Thumbprint]"),
	new OutlookPropertyTag(0x35200102, "FanHMPStore [EntryID]"),
	new OutlookPropertyTag(0x3521101F, "FanHMPStore [Thumbprint]"),
	new OutlookPropertyTag(0x35E302A2, "DefaultStoreSearchKey(Obselete"),
	new OutlookPropertyTag(0x65DB0003, "DefaultViewMessageClass"),
	new OutlookPropertyTag(0x00230102, "ContactCacheEntryID"),
	new OutlookPropertyTag(0x36040006, "DeliveryPoint"),
	new OutlookPropertyTag(0x64110003, "DamOriginalEntryID"),
	new OutlookPropertyTag(0x64120003, "DamBackPatched"),
	new OutlookPropertyTag(0x655C0003, "DBCS_SearchOptions"),
	new OutlookPropertyTag(0x365A0003, "DoAsyncCn"),
	new OutlookPropertyTag(0x0FE90102, "SortOrder"),
	new OutlookPropertyTag(0x0E1F000B, "RtfInSync"),
	new OutlookPropertyTag(0x36380003, "EFormsLocaleId(Obselete)"),
	new OutlookPropertyTag(0x8540001E, "EmailAddress"),
	new OutlookPropertyTag(0x0E200003, "EntryID"),
	new OutlookPropertyTag(0x6679101E, "ElectronicFormGuid"),
	new OutlookPropertyTag(0x66770102, "EntryMap"),
	new OutlookPropertyTag(0x660D0102, "Hierarchy - Event EntryIDs"),
	new OutlookPropertyTag(0x660E0102, "Hierarchy - Content EntryIDs"),
	new OutlookPropertyTag(0x65E80003, "StorageQuotaLimit(Obselete)"),
	new OutlookPropertyTag(0x81A7001E, "EmailAddress3"),
	new OutlookPropertyTag(0x65E60102, "ExchangeStoreGuid"),
	new OutlookPropertyTag(0x816A101E, "EmailAddress2"),
	new OutlookPropertyTag(0x401A001F, "EmailAddresses"),
	new OutlookPropertyTag(0x3FFF0102, "EntryIDsToExclude(Unicode)"),
	new OutlookPropertyTag(0x03E52102, "EntryIDsToExclude"),
	new OutlookPropertyTag(0x804D101E, "EFormsRegistryData"),
	new OutlookPropertyTag(0x81B7101E, "EmailAddressType3"),
	new OutlookPropertyTag(0x816B101E, "EmailAddressType2"),
	new OutlookPropertyTag(0x4021001F, "ElectronicFormGuids"),
	new OutlookPropertyTag(0x36340102, "ExchangeProviderPrimaryUserEID"),
	new OutlookPropertyTag(0x343D0000, "ExtendedBitmaskProperty"),
	new OutlookPropertyTag(0x66EB0102, "ExchangeDatabaseGuid"),
	new OutlookPropertyTag(0x40140102, "ExceptionReplaceTime"),
	new OutlookPropertyTag(0x401E001F, "EmailDisplayName"),
	new OutlookPropertyTag(0x36200003, "FaxNumberOfTries(Obselete)"),
	new OutlookPropertyTag(0x36210003, "FaxRetryTime(Obselete)"),
	new OutlookPropertyTag(0x3FF70003, "FolderID"),
	new OutlookPropertyTag(0x0FF30102, "ChangeKey"),
	new OutlookPropertyTag(0x0FF70102, "PredecessorChangeList"),
	new OutlookPropertyTag(0x36260003, "FaxPrioritySend(Obselete)"),
	new OutlookPropertyTag(0x3614001E, "FormName"),
	new OutlookPropertyTag(0x65E50102, "FolderWebViewInfo"),
	new OutlookPropertyTag(0x34020102, "FreeBusyCompanyEntryID"),
	new OutlookPropertyTag(0x65E40102, "FolderViewFlags"),
	new OutlookPropertyTag(0x34030048, "FreeBusyCompanyName"),
	new OutlookPropertyTag(0x35EE0102, "FilterData"),
	new OutlookPropertyTag(0x36E50003, "ExternalFolderFlags"),
	new OutlookPropertyTag(0x8024001F, "FileUnderList"),
	new OutlookPropertyTag(0x802C0102, "ABPArrowLdapPage"),
	new OutlookPropertyTag(0x802E0003, "ABPArrowLdapPageSize"),
	new OutlookPropertyTag(0x8027001E, "FileUnderId"),
	new OutlookPropertyTag(0x36DE0003, "ExternalSharingCapabilities"),
	new OutlookPropertyTag(0x36DF0003, "ExternalSharingUrlVersion"),
	new OutlookPropertyTag(0x35FC0001, "FreeBusyRangeExtendedLimit(Obselete"),
	new OutlookPropertyTag(0x35FA0003, "FreeBusyRangeExtendedLimitDays"),
	new OutlookPropertyTag(0x35F70102, "FreeBusyEntryDays2(Obselete"),
	new OutlookPropertyTag(0x641C101E, "FreeBusyConfigFileName"),
	new OutlookPropertyTag(0x34040000, "FreeBusySearchTimeOut"),
	new OutlookPropertyTag(0x34050000, "FreeBusySearchDescendants"),
	new OutlookPropertyTag(0x36EA0102, "FolderXvpMapExternalFolder"),
	new OutlookPropertyTag(0x36FDFFDF, "GroupSearchDemoted(Obselete"),
	new OutlookPropertyTag(0x35EA0102, "GalWatermarkMessages"),
	new OutlookPropertyTag(0x31230102, "GrantedForwardEIDs"),
	new OutlookPropertyTag(0x65ED0102, "GwFolderEntryId(fopi - required)"),
	new OutlookPropertyTag(0x81AE0102, "MailboxOwnerEntryId"),
	new OutlookPropertyTag(0x3D13001E, "HelpFileName"),
	new OutlookPropertyTag(0x35E70102, "HierarchySearchKey"),
	new OutlookPropertyTag(0x35E500DE, "HierarchyOrder(Obselete"),
	new OutlookPropertyTag(0x35E6101F, "FreeBusyDistributionList"),
	new OutlookPropertyTag(0x630C0102, "HasAttach"),
	new OutlookPropertyTag(0x399F0102, "HtmlBytes"),
	new OutlookPropertyTag(0x36DB0102, "HierarchyServer"),
	new OutlookPropertyTag(0x80010102, "IntendedNewsgroupList"),
	new OutlookPropertyTag(0x8050001E, "ImapHost"),
	new OutlookPropertyTag(0x80510003, "ImapPort"),
	new OutlookPropertyTag(0x80520003, "ImapRetryCount"),
	new OutlookPropertyTag(0x80530003, "ImapRetryDelay"),
	new OutlookPropertyTag(0x80560003, "ImapSiteInfoFlags"),
	new OutlookPropertyTag(0x80540003, "ImapSearchFlags"),
	new OutlookPropertyTag(0x0E080003, "MessageSize"),
	new OutlookPropertyTag(0x0FF50102, "InternetArticleNumberList(Obselete"),
	new OutlookPropertyTag(0x0FF40003, "Access"),
	new OutlookPropertyTag(0x81940102, "IpmAppointmentSearchKey"),
	new OutlookPropertyTag(0x3600000B, "IsInterpersonalMessage"),
	new OutlookPropertyTag(0x81EB0102, "IpmContactSearchKey"),
	new OutlookPropertyTag(0x03FE0102, "OriginalEntryIDs"),
	new OutlookPropertyTag(0x0FF60102, "Content Unread"),
	new OutlookPropertyTag(0x81E90102, "IpmDistributionListSearchKey"),
	new OutlookPropertyTag(0x81EA0102, "IpmJournalSearchKey"),
	new OutlookPropertyTag(0x81EC0102, "IpmNoteSearchKey"),
	new OutlookPropertyTag(0x81ED0102, "IpmTaskSearchKey"),
	new OutlookPropertyTag(0x82000102, "IpmRetentionSearchKey"),
	new OutlookPropertyTag(0x65E70102, "ItemProcessed"),
	new OutlookPropertyTag(0x10340003, "IcsChangeKey"),
	new OutlookPropertyTag(0x639B0102, "IpmDAFirstUserRootSearchKey"),
	new OutlookPropertyTag(0x63A1001E, "InTransitFlagServerId"),
	new OutlookPropertyTag(0x0E2A000B, "IsNDRReport"),
	new OutlookPropertyTag(0x0E2C0040, "IsNDRTime"),
	new OutlookPropertyTag(0x0E1E0003, "IconIndex"),
	new OutlookPropertyTag(0x8010101E, "ImapInternalDate"),
	new OutlookPropertyTag(0x634A101E, "ItemPromotionDictionary"),
	new OutlookPropertyTag(0x0FF30102, "RecordKey"),
	new OutlookPropertyTag(0x804A0102, "ImapId"),
	new OutlookPropertyTag(0x634B0102, "ItemPromotionProperties"),
	new OutlookPropertyTag(0x81B0101E, "EmailAddress1"),
	new OutlookPropertyTag(0x81CC101E, "ProxyAddresses"),
	new OutlookPropertyTag(0x81B2101E, "EmailAddress1DisplayName"),
	new OutlookPropertyTag(0x81DA0102, "EmailAddress1Props"),
	new OutlookPropertyTag(0x81B10102, "EmailAddress1EntryId"),
	new OutlookPropertyTag(0x81AB101E, "EmailAddress1Type"),
	new OutlookPropertyTag(0x81AD101E, "EmailAddress1OriginalDisplayName"),
	new OutlookPropertyTag(0x821F101E, "EmailAddress1RecipientType"),
	new OutlookPropertyTag(0x81A1101E, "EmailAddress2DisplayName"),
	new OutlookPropertyTag(0x81DB0102, "EmailAddress2Props"),
	new OutlookPropertyTag(0x81A00102, "EmailAddress2EntryId"),
	new OutlookPropertyTag(0x816D101E, "EmailAddress2Type"),
	new OutlookPropertyTag(0x816F101E, "EmailAddress2OriginalDisplayName"),
	new OutlookPropertyTag(0x8211101E, "EmailAddress2RecipientType"),
	new OutlookPropertyTag(0x81AA101E, "EmailAddress3DisplayName"),
	new OutlookPropertyTag(0x81DE0102, "EmailAddress3Props"),
	new OutlookPropertyTag(0x81A90102, "EmailAddress3EntryId"),
	new OutlookPropertyTag(0x81B6101E, "EmailAddressType3"),
	new OutlookPropertyTag(0x81A8101E, "EmailAddress3OriginalDisplayName"),
	new OutlookPropertyTag(0x8212101E, "EmailAddress3RecipientType"),
	new OutlookPropertyTag(0x81CD101E, "EmailDisplayName1"),
	new OutlookPropertyTag(0x81D7101E, "EmailDisplayName2"),
	new OutlookPropertyTag(0x81D8101E, "EmailDisplayName3"),
	new OutlookPropertyTag(0x81CB101E, "ExchangeDistributionListDisplayName"),
	new OutlookPropertyTag(0x81C90102, "ExchangeDistributionListEntryId"),
	new OutlookPropertyTag(0x81CA101E, "ExchangeDistributionListType"),
	new OutlookPropertyTag(0x81D5101E, "ExchangeDistributionListAddress"),
	new OutlookPropertyTag(0x8175101E, "PostalAddressId"),
	new OutlookPropertyTag(0x3A2F0102, "HomeAddrStreet"),
	new OutlookPropertyTag(0x3A300102, "HomeAddrCity"),
	new OutlookPropertyTag(0x3A310102, "HomeAddrPostalCode"),
	new OutlookPropertyTag(0x3A320102, "HomeAddrState"),
	new OutlookPropertyTag(0x3A330102, "HomeAddrCountry"),
	new OutlookPropertyTag(0x3A340102, "Other Address Street"),
	new OutlookPropertyTag(0x3A350102, "Other Address City"),
	new OutlookPropertyTag(0x3A360102, "Other Address Postcode"),
	new OutlookPropertyTag(0x3A370102, "Other Address State"),
	new OutlookPropertyTag(0x3A380102, "Other Address Country"),
	new OutlookPropertyTag(0x8022101E, "FreeBusyLocation3"),
	new OutlookPropertyTag(0x8047101E, "FreeBusyLocation2"),
	new OutlookPropertyTag(0x0FFE0003, "AccessLevel"),
	new OutlookPropertyTag(0x0FF40003, "Access"),
	new OutlookPropertyTag(0x3FF10102, "ConversationId"),
	new OutlookPropertyTag(0x6713101F, "MappingSignature"),
	new OutlookPropertyTag(0x10310102, "MergeMidsetDeleted"),
	new OutlookPropertyTag(0x66810000, "LocalDirectoryDn"),
	new OutlookPropertyTag(0x3FF10102, "ConversationId"),
	new OutlookPropertyTag(0x0FFE0003, "AccessLevel"),
	new OutlookPropertyTag(0x0FF40003, "Access"),
	new OutlookPropertyTag(0x0FFE0003, "AccessLevel"),
	new OutlookPropertyTag(0x0FF40003, "Access"),
	new OutlookPropertyTag(0x65FA0003, "IsCategorizedAlwaysExpanded"),
	new OutlookPropertyTag(0x65FB0048, "QuickAccessTitle"),
	new OutlookPropertyTag(0x65FC101E, "TabTitle"),
	new OutlookPropertyTag(0x3FFA001E, "LastModifierName"),
	new OutlookPropertyTag(0x66A10003, "LocalCommitTimeMax"),
	new OutlookPropertyTag(0x66A20003, "LocalCommitDeletedBeforeMax"),
	new OutlookPropertyTag(0x66830040, "CalendarLogDate"),
	new OutlookPropertyTag(0x432C001E, "ListViewSettingsDisplayed"),
	new OutlookPropertyTag(0x432D0003, "ListViewSettingsOrder"),
	new OutlookPropertyTag(0x432E0003, "ListViewSettingsWidth"),
	new OutlookPropertyTag(0x432F03E8, "ListViewWidthListHorizontalScrollOffset"),
	new OutlookPropertyTag(0x43320003, "ListViewWidthListWidth"),
	new OutlookPropertyTag(0x3FE30003, "LocalId"),
	new OutlookPropertyTag(0x65E30102, "LongTermSearchKey(Obselete)"),
	new OutlookPropertyTag(0x34080048, "MasterUserID"),
	new OutlookPropertyTag(0x8005001E, "Account"),
	new OutlookPropertyTag(0x41140102, "ActiveUserEntryID"),
	new OutlookPropertyTag(0x41130102, "DelegateEntryIDs / OnBehalfOfEntryIDs"),
	new OutlookPropertyTag(0xFFFB0102, "MailboxOwnerEntryId"),
	new OutlookPropertyTag(0x66790102, "ManagerEntryId"),
	new OutlookPropertyTag(0x67990102, "ManagerJournalKey"),
	new OutlookPropertyTag(0x4F420102, "MapiFormComposeCommand"),
	new OutlookPropertyTag(0x20410102, "MappingSignature"),
	new OutlookPropertyTag(0x55D000DE, "MAPIRowVersion"),
	new OutlookPropertyTag(0x580D0102, "MapiDisplayType"),
	new OutlookPropertyTag(0x0FF40040, "LastAccessTime"),
	new OutlookPropertyTag(0x35E80003, "TodayHeaderRowHeight"),
	new OutlookPropertyTag(0x35E80003, "TodayHeaderRowHeight(obsolete)"),
	new OutlookPropertyTag(0x0E1B000B, "MessageCcMeFlag"),
	new OutlookPropertyTag(0x04240102, "Subject Prefix (Obsolete)"),
	new OutlookPropertyTag(0x1000001E, "Body"),
	new OutlookPropertyTag(0x64180003, "MessageRecipientDeletionStatus"),
	new OutlookPropertyTag(0x0E430102, "OriginalSearchKey"),
	new OutlookPropertyTag(0x0E1B000B, "MessageToMe"),
	new OutlookPropertyTag(0x0E1D0102, "NormalizedSubject"),
	new OutlookPropertyTag(0x1090001B, "MappingSignature"),
	new OutlookPropertyTag(0x6F090102, "MappingSignature"),
	new OutlookPropertyTag(0x3A270003, "GalType"),
	new OutlookPropertyTag(0x35E4101F, "ReceiveFolderSettings"),
	new OutlookPropertyTag(0x0FE30102, "MessageSecurityProperties"),
	new OutlookPropertyTag(0x36CB101E, "SecurityProfileName"),
	new OutlookPropertyTag(0x3017101E, "MemberOfGroups"),
	new OutlookPropertyTag(0x001A101E, "MessageClass"),
	new OutlookPropertyTag(0x35DC0003, "MobilePDASequenceNumber"),
	new OutlookPropertyTag(0x8552001E, "WebPage"),
	new OutlookPropertyTag(0x8008101E, "Nickname"),
	new OutlookPropertyTag(0x819C0003, "NntpArticleNum"),
	new OutlookPropertyTag(0x8019101E, "NewsgroupComponent"),
	new OutlookPropertyTag(0x801D101E, "NewsgroupHost"),
	new OutlookPropertyTag(0x8037101E, "NntpHost"),
	new OutlookPropertyTag(0x8062101E, "NetMeetingServer"),
	new OutlookPropertyTag(0x8060101E, "NetMeetingAlias"),
	new OutlookPropertyTag(0x65160102, "NetMeetingOrganizerAlias"),
	new OutlookPropertyTag(0x8038001E, "NntpAccount"),
	new OutlookPropertyTag(0x8053001E, "NetworkMessageId"),
	new OutlookPropertyTag(0x0E2D0102, "NonreceiptNotificationRequested"),
	new OutlookPropertyTag(0x8062101E, "NetMeetingServer"),
	new OutlookPropertyTag(0x0E190003, "ObjectType"),
	new OutlookPropertyTag(0x66CA0102, "OSTID"),
	new OutlookPropertyTag(0x66820102, "OlkStoreEntryId"),
	new OutlookPropertyTag(0x431A0102, "OlkStoreEntryId"),
	new OutlookPropertyTag(0x0E210003, "Attribute hidden from Exchange 2000 and greater"),
	new OutlookPropertyTag(0x65EF101E, "EFormsCategoricalVersions"),
	new OutlookPropertyTag(0x3720001E, "OfflineAddressBookName"),
	new OutlookPropertyTag(0x3721000D, "OfflineAddressBookContainerGuid"),
	new OutlookPropertyTag(0x36C9101E, "OfflineAddressBookTruncatedProperties"),
	new OutlookPropertyTag(0x36C60003, "OfflineAddressBookTruncationSize"),
	new OutlookPropertyTag(0x666A000D, "OlkContactPhotoVersion"),
	new OutlookPropertyTag(0x66AE0048, "OlkContactPhotoOldID"),
	new OutlookPropertyTag(0x666E0048, "OlkContactPhotoNewID"),
	new OutlookPropertyTag(0x51470048, "CorrelationId"),
	new OutlookPropertyTag(0x4F450003, "OlkNetgroupCheck"),
	new OutlookPropertyTag(0x0007001F, "Outlook Internal"),
	new OutlookPropertyTag(0x65E9000D, "OutlookStoreVersion"),
	new OutlookPropertyTag(0x003F0102, "OriginalDeliveryTime"),
	new OutlookPropertyTag(0x004B0102, "OriginalDisplayCc"),
	new OutlookPropertyTag(0x004F0102, "OriginalDisplayTo"),
	new OutlookPropertyTag(0x00500102, "OriginalEntryID"),
	new OutlookPropertyTag(0x00530102, "OriginalAuthorEntryID"),
	new OutlookPropertyTag(0x00590102, "OriginalConversationIndex"),
	new OutlookPropertyTag(0x005D0102, "OriginalDeliveryTime"),
	new OutlookPropertyTag(0x0E090102, "OriginatorDeliveryReportEntryID"),
	new OutlookPropertyTag(0x0C1F0102, "OriginalSenderEntryID"),
	new OutlookPropertyTag(0x0C200102, "OriginalSenderEmailAddress"),
	new OutlookPropertyTag(0x0C210102, "OriginalSenderAddressType"),
	new OutlookPropertyTag(0x0C220102, "OriginalSenderName"),
	new OutlookPropertyTag(0x0E270102, "OriginalSubject"),
	new OutlookPropertyTag(0x0E2F0003, "OriginalSensitivity"),
	new OutlookPropertyTag(0x410D000B, "OutOfOffice"),
	new OutlookPropertyTag(0x40C40003, "PreferredByteOrder"),
	new OutlookPropertyTag(0x0C1A001E, "SenderEmailAddress"),
	new OutlookPropertyTag(0x81A7001E, "EmailAddress3"),
	new OutlookPropertyTag(0x0C1F0102, "SenderEntryId"),
	new OutlookPropertyTag(0x0FFF0102, "EntryId"),
	new OutlookPropertyTag(0x66350102, "MessageBCCEntries"),
	new OutlookPropertyTag(0x64000003, "PrivateMessageTableSize"),
	new OutlookPropertyTag(0x64010003, "PrivateFAITableSize"),
	new OutlookPropertyTag(0x3EEB0102, "PermissionsEntryId"),
	new OutlookPropertyTag(0x0FF30102, "RecordKey"),
	new OutlookPropertyTag(0x0FFE0003, "AccessLevel"),
	new OutlookPropertyTag(0x0FF40003, "Access"),
	new OutlookPropertyTag(0x7FF60102, "PFReplicaList"),
	new OutlookPropertyTag(0x3014001E, "RAdmin"),
	new OutlookPropertyTag(0x6603101E, "RowType"),
	new OutlookPropertyTag(0x3A24001E, "BusinessFaxNumber"),
	new OutlookPropertyTag(0x12470102, "ReceivedRepresentingEntryId"),
	new OutlookPropertyTag(0x0042001E, "ReceivedRepresentingAddressType"),
	new OutlookPropertyTag(0x00430102, "ReceivedRepresentingEmailAddress"),
	new OutlookPropertyTag(0x36380003, "EFormsLocaleId"),
	new OutlookPropertyTag(0x66151102, "LocalDirectoryDn"),
	new OutlookPropertyTag(0x3350101E, "RadioTelephoneNumber"),
	new OutlookPropertyTag(0x6535101E, "CertificateTemplateName"),
	new OutlookPropertyTag(0x314F0102, "ReplicaEntryID"),
	new OutlookPropertyTag(0x36340102, "PrimaryUserEntryId"),
	new OutlookPropertyTag(0x34100003, "PublicFolderFlags"),
	new OutlookPropertyTag(0x329F0102, "PublicStoreEntryID"),
	new OutlookPropertyTag(0x35DD0102, "RecipientEntryID"),
	new OutlookPropertyTag(0x0FE80102, "SourceKey"),
	new OutlookPropertyTag(0x6639000B, "RequestedAttachmentLoaded"),
	new OutlookPropertyTag(0x37010102, "RecipientDisplayTemplate"),
	new OutlookPropertyTag(0x1045101E, "RoamingLastClosingMailboxVersion"),
	new OutlookPropertyTag(0x80000102, "SmsId"),
	new OutlookPropertyTag(0x8036101E, "SchedulePlusFreeBusyConnect"),
	new OutlookPropertyTag(0x36F30102, "SerializableProperties"),
	new OutlookPropertyTag(0x35E60102, "SearchKey"),
	new OutlookPropertyTag(0x003B0102, "SenderSearchKey"),
	new OutlookPropertyTag(0x0053001E, "SenderAddressType"),
	new OutlookPropertyTag(0x00510102, "SenderSimpleDisplayName"),
	new OutlookPropertyTag(0x00520102, "SenderEntryId"),
	new OutlookPropertyTag(0x4090000B, "ScriptWrapper"),
	new OutlookPropertyTag(0x0E000003, "MessageStatus"),
	new OutlookPropertyTag(0x341B0000, "SearchState"),
	new OutlookPropertyTag(0x341E0003, "StoreSupportMask"),
	new OutlookPropertyTag(0x34200040, "StorageQuotaLimit"),
	new OutlookPropertyTag(0x34210040, "ExcessStorageUsed"),
	new OutlookPropertyTag(0x34220003, "SizeLimit"),
	new OutlookPropertyTag(0x34230003, "ExpiredMessageCountInCcMail"),
	new OutlookPropertyTag(0x34240003, "NormalMessageSize"),
	new OutlookPropertyTag(0x34260003, "TotalMessageSize"),
	new OutlookPropertyTag(0x3A2E0102, "BusinessHomePage"),
	new OutlookPropertyTag(0x0FFD102E, "SpamOriginalFolder"),
	new OutlookPropertyTag(0x6647000B, "StoreUnreadNotificationMessages"),
	new OutlookPropertyTag(0x35E40102, "SubfoldersSearchKey"),
	new OutlookPropertyTag(0x809D001E, "Suffix"),
	new OutlookPropertyTag(0x67BB0102, "SyncEventParameters0"),
	new OutlookPropertyTag(0x35F4001E, "FreeBusyOrganizerAlias"),
	new OutlookPropertyTag(0x35EC0040, "TemporaryBirthDate"),
	new OutlookPropertyTag(0x66710003, "CompositeMask"),
};
		#endregion

		#region MAPI support   REFERENCE \ MAPIDEFS.H, http://msdn.microsoft.com/en-us/library/0hh4e8xh(v=vs.80).aspx

		/// <summary>
		/// Interface identifiers in GUID string form, turned into Guid values when needed.
		/// </summary>
		private const string IID_IMAPISession = "00020300-0000-0000-C000-000000000046";
		/// <summary>
		/// GetMAPIProperty passes this identifier to QueryInterface to reach the property interface
		/// of an address-entry object.
		/// </summary>
		private const string IID_IMAPIProp = "00020303-0000-0000-C000-000000000046";
		private const string IID_IMAPITable = "00020301-0000-0000-C000-000000000046";
		private const string IID_IMAPIMsgStore = "00020306-0000-0000-C000-000000000046";
		private const string IID_IMAPIFolder = "0002030C-0000-0000-C000-000000000046";
		private const string IID_IMAPISpoolerService = "0002031E-0000-0000-C000-000000000046";
		private const string IID_IMAPIStatus = "0002031E-0000-0000-C000-000000000046";
		private const string IID_IMessage = "00020307-0000-0000-C000-000000000046";
		private const string IID_IAddrBook = "00020309-0000-0000-C000-000000000046";
		private const string IID_IProfSect = "00020304-0000-0000-C000-000000000046";
		private const string IID_IMAPIContainer = "0002030B-0000-0000-C000-000000000046";
		private const string IID_IABContainer = "0002030D-0000-0000-C000-000000000046";
		private const string IID_IMsgServiceAdmin = "0002031D-0000-0000-C000-000000000046";
		private const string IID_IProfAdmin = "0002031C-0000-0000-C000-000000000046";
		private const string IID_IMailUser = "0002030A-0000-0000-C000-000000000046";
		private const string IID_IDistList = "0002030E-0000-0000-C000-000000000046";
		private const string IID_IAttachment = "00020308-0000-0000-C000-000000000046";
		private const string IID_IMAPIControl = "0002031B-0000-0000-C000-000000000046";
		private const string IID_IMAPILogonRemote = "00020346-0000-0000-C000-000000000046";
		private const string IID_IMAPIForm = "00020327-0000-0000-C000-000000000046";
		/// <summary>
		/// Reads one property through raw MAPI and returns it as an ANSI string. It gives "" for a
		/// null object, for a failed QueryInterface, or when HrGetOneProp hands back no buffer. The
		/// value field of the returned structure is treated as a pointer to an ANSI string, so the
		/// tag is expected to name a string-valued property.
		/// </summary>
		public static string GetMAPIProperty(object addrEntry, uint propertyTag)
		{
			// A null object never reaches MAPI, so no initialize and uninitialize pair is made.
			if (addrEntry == null)
				return "";

			// "Unmapped data type '5'; no attempt has been made to map into any other type."  For
			// getting String type property From ExchangeDistributionList addressEntry, we
			// need to do Mapi transaction.
			MAPIInitialize(System.IntPtr.Zero);
			// GetIUnknownForObject returns a counted reference that has to be released. Both exit
			// paths below release it.
			IntPtr pUnknown = Marshal.GetIUnknownForObject(addrEntry);
			Guid iid = new Guid(IID_IMAPIProp);
			IntPtr pmp; // Mapi pointer
			// On success pmp is a second counted reference, released separately in the finally
			// block.
			int hr = Marshal.QueryInterface(pUnknown, ref iid, out pmp);
			// On this failure path the matching MAPIUninitialize is done by hand, because the
			// try/finally has not been entered yet.
			if (hr != 0)
			{
				// failed
				if (pUnknown != IntPtr.Zero)
					Marshal.Release(pUnknown);
				MAPIUninitialize();
				return "";
			}
			// Starts at zero so that the finally block can tell whether a buffer was allocated and
			// needs freeing.
			IntPtr ppprop = IntPtr.Zero;
			string propertyValue = "";
			try
			{
				// A pointer size of 4 means a 32-bit process, which must call the
				// stdcall-decorated export.
				if (IntPtr.Size == 4)
					HrGetOneProp32(pmp, propertyTag, out ppprop);
				else
					HrGetOneProp64(pmp, propertyTag, out ppprop);
				// The HRESULT from HrGetOneProp is not checked; a zero output pointer is taken as
				// failure. Returning here still runs the finally block.
				if (ppprop == IntPtr.Zero)
					return "";
				// The structure type is defined elsewhere in the partial class. Its Value field
				// holds the address of the string data inside the MAPI buffer.
				var prop = (SPropValue)Marshal.PtrToStructure(ppprop, typeof(SPropValue));
				// The string is copied into managed memory here, before the finally block frees
				// the MAPI buffer it points into.
				propertyValue = Marshal.PtrToStringAnsi(new IntPtr(prop.Value));
			}
			catch
			{
				// Rethrows unchanged. The finally block still runs, so buffers and references are
				// released even when marshalling fails.
				throw;
			}
			finally
			{
				// The buffer is freed through the same bitness-specific export family that
				// allocated it, and before MAPIUninitialize.
				if (ppprop != IntPtr.Zero)
				{
					if (IntPtr.Size == 4)
						MAPIFreeBuffer32(ppprop);
					else
						MAPIFreeBuffer64(ppprop);
				}
				// Interface references are released before MAPI is uninitialized, ending the
				// session only after all objects obtained through it are let go.
				if (pmp != IntPtr.Zero)
					Marshal.Release(pmp);
				if (pUnknown != IntPtr.Zero)
					Marshal.Release(pUnknown);
				MAPIUninitialize();
			}
			// Reached only after a successful read.
			return propertyValue;
		}
		#endregion

		/// <summary>
		/// Some headers ServerEx returns are encoded with UTF-8.
		/// makeWords doesn't decode them.
		/// </summary>
		/// <param name="subject">need pure UTF-8 string.</param>
		/// <returns></returns>
		public static string DecodeMailSubject(string subject)
		{
			// Null and empty subjects are returned as they are, so a null input gives null back
			// and not "".
			if (string.IsNullOrEmpty(subject))
				return subject;
			// Subject RFC2047 encoded - B-Encoding. Each encoded word "=?charset?B?payload?=" is
			// decoded in place, the text around it is kept, and white space between two encoded
			// words is dropped. A subject with no encoded word is returned unchanged.
			return System.Text.RegularExpressions.Regex.Replace(subject, @"=\?([^?]*)\?([^?]*)\?([^?]*)\?=(\s+(?==\?))?", word =>
			{
				// Assigned only in the B branch. Every other branch returns before encoded is
				// read.
				byte[] encoded;
				// The comparison is case-sensitive. A lowercase "b" or a Q-encoded word is kept
				// unchanged, and so is a payload that is not valid base64.
				if (word.Groups[2].Value == "B")
				{
					try
					{
						// For example, "=?UTF-8?B?SGk=?= =?UTF-8?B?SGk=?=" becomes "HiHi": the
						// space belongs to the first match and is replaced along with it.
						encoded = System.Convert.FromBase64String(word.Groups[3].Value);
					}
					catch (FormatException)
					{
						// word.Value holds the encoded word plus any captured trailing white
						// space, so nothing is dropped when decoding fails.
						return word.Value;
					}
					// An empty payload such as "=?UTF-8?B??=" decodes to zero bytes, and the whole
					// match, including trailing white space before another word, is removed.
					if (encoded.Length == 0)
						return "";
				}
				//quoted-Printable encoding isn't apllied. Only B-encoding supported.
				else
					return word.Value;
				// Every failure inside this try, including one from GetString, falls through to
				// returning the original match.
				try
				{
					// An unknown charset name makes GetEncoding throw. The empty catch then keeps
					// the encoded word.
					Encoding decoding = Encoding.GetEncoding(word.Groups[1].Value);
					if (decoding != null)
					{
						// Decoding uses the charset named in the word, so bytes are read under the
						// label the sender gave them.
						string decoded = decoding.GetString(encoded);
						// An empty decode keeps the encoded word rather than dropping it.
						if (!string.IsNullOrEmpty(decoded) )
							return decoded;
					}
				}
				catch
				{
				}
				// Returning the full match also keeps any white space captured before the next
				// encoded word, so that white space is dropped only when this word decodes.
				return word.Value;
			});
		}

		// {UserName UserAddress(xx@xxx.com) }{ ListHeader <xx@xxx.com> ;
		// CategoryName<Category@xxx.com>}
		public static bool
		getNameAndAddr(
		string mail_token,
		ref string mailaddress,
		ref string name)
		{
			// Splits a token into display name and address. Outside quotes, a "<" marks the
			// address, which runs up to the next ">". Failing that, the last "(" marks it, with
			// the address running up to the last ")". With neither, the whole trimmed token is the
			// address and the name is empty. It returns true when the address span is non-empty
			// before trimming.
			bool result = false;
			// Null or empty input returns false and leaves both ref arguments unchanged.
			if (string.IsNullOrEmpty(mail_token))
				return result;
			int index;
			// Skips leading spaces and tabs only. Other white space counts as content.
			for (index = 0; index != mail_token.Length; ++index)
				if (mail_token[index] != ' ' && mail_token[index] != '\t')
					break;
			// A token made only of blanks also returns false without touching the ref arguments.
			if (index == mail_token.Length)
				return false;
			int quote = 0;
			int nameStart = 0;
			int nameEnd = 0;
			// These defaults mean the address is the whole token from its first non-blank
			// character when no "<" or "(" is found. For example, "addr" gives the address "addr",
			// an empty name, and true.
			int addrStart = index;
			int addrEnd = mail_token.Length;
			int top = index;
			for (; top < mail_token.Length; ++top)
			{
				// Each double quote toggles the in-quote flag, so "<" and "(" inside a quoted
				// display name are ignored. The quote characters stay part of the name: "\"A B\"
				// <c>" gives the name "\"A B\"".
				if (mail_token[top] == '"')
				{
					quote ^= 1;
					continue;
				}
				// For example, "Name <addr>" gives the name "Name" and the address "addr".
				if (mail_token[top] == '<' && quote == 0)
				{
					addrStart = top + 1;
					// The search for ">" starts after "<". If none is found, IndexOf returns -1,
					// the test below fails, and the address runs to the end of the token: "Name
					// <addr" gives "addr".
					int i = mail_token.IndexOf('>', addrStart);
					if (top < i)
						addrEnd = i;
					// The name starts at the first non-blank character, so leading blanks are
					// never part of it.
					nameStart = index;
					nameEnd = top;
					break;
				}
				// Or Outlook : SomeOne(Department)     or IMCEA:SomeOne(Department)
				if (isLastChar(mail_token, top, /* ( */  '(') && quote == 0)
				{
					// Reached only for the last "(" outside quotes. For "SomeOne(Department)" the
					// name is "SomeOne" and the address is "Department".
					nameStart = index;
					nameEnd = top;
					// "()" - optional part
					addrStart = top + 1;
					// If no ")" follows, addrEnd stays equal to addrStart, the address is empty,
					// and the method returns false while still setting the name.
					addrEnd = addrStart;
					int j = addrEnd;
					while (true)
					{
						// Repeated searches keep the last ")" in the token, so nested parentheses
						// are kept: "A(b(c))" gives the address "b(c)".
						int k = mail_token.IndexOf(')', j);
						if (k < 0)
							break;
						addrEnd = k;
						j = k + 1;
					}
					break;
				}
			}

			// When the name span is empty, as with no delimiter found, the name is set to "" and
			// is not left unchanged.
			if (nameStart < nameEnd)
				name = mail_token.Substring(nameStart, nameEnd - nameStart);
			else
				name = "";

			// The decision is made before trimming, so "Name < >" returns true with an empty
			// mailaddress once it is trimmed below.
			if (addrStart < addrEnd)
			{
				mailaddress = mail_token.Substring(addrStart, addrEnd - addrStart);
				result = true;
			}
			else
			{
				mailaddress = "";
				result = false;
			}
			// Only spaces and tabs are trimmed, matching the leading-blank skip above.
			char[] trim = { ' ', '\t' };
			name = name.Trim(trim);
			mailaddress = mailaddress.Trim(trim);

			return result;
		}

		#region SyntaxCheck functions

		/// <summary>
		/// True only when token[index] equals c and no later occurrence of c exists. For "a(b)(c)"
		/// with c set to "(", index 1 gives false because another "(" sits at 4, and index 4 gives
		/// true.
		/// </summary>
		static bool isLastChar(string token, int index, char c)
		{
			// The caller must pass an index inside the token, since it is used to index the string
			// directly.
			bool result = token[index] == c;
			if (!result)
				return false;
			// And also it must be not found any 'c' after index.
			if (0 < token.IndexOf(c, index + 1))
				result = false;
			return result;
		}
		#endregion
	}
}
