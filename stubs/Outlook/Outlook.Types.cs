// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook) for running the add-in off Windows:
// the interfaces, enums and event delegates the add-in calls, shaped as the primary interop assembly declares them.
// Only the members the add-in and the framework use are declared. No type named Exception is declared here
// (it would make `catch (Exception)` ambiguous in files that import this namespace).
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlAddressEntryUserType
	{
		olExchangeUserAddressEntry = 0, olExchangeDistributionListAddressEntry = 1, olExchangePublicFolderAddressEntry = 2,
		olExchangeAgentAddressEntry = 3, olExchangeOrganizationAddressEntry = 4, olExchangeRemoteUserAddressEntry = 5,
		olOutlookContactAddressEntry = 10, olOutlookDistributionListAddressEntry = 11, olSmtpAddressEntry = 30, olOtherAddressEntry = 40
	}
	public enum OlAttachmentType { olByValue = 1 }
	public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
	public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderDrafts = 16 }
	public enum OlItemType { olMailItem = 0 }
	public enum OlMeetingRecipientType { olRequired = 1, olOptional = 2, olResource = 3 }

	// Application
	public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
	public delegate void ApplicationEvents_11_NewMailEventHandler();
	public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);
	public delegate void ApplicationEvents_11_StartupEventHandler();
	public delegate void ApplicationEvents_11_QuitEventHandler();
	public delegate void ApplicationEvents_11_ItemLoadEventHandler(object Item);
	public interface _Application
	{
		Explorer ActiveExplorer();
		Inspector ActiveInspector();
		dynamic ActiveWindow();
		Microsoft.Office.Core.COMAddIns COMAddIns { get; }
		dynamic CreateItem(OlItemType ItemType);
		Explorers Explorers { get; }
		Inspectors Inspectors { get; }
		Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
		string Name { get; }
		NameSpace Session { get; }
		string Version { get; }
	}
	public interface ApplicationEvents_11_Event
	{
		event ApplicationEvents_11_ItemSendEventHandler ItemSend;
		event ApplicationEvents_11_NewMailEventHandler NewMail;
		event ApplicationEvents_11_NewMailExEventHandler NewMailEx;
		event ApplicationEvents_11_StartupEventHandler Startup;
		event ApplicationEvents_11_QuitEventHandler Quit;
		event ApplicationEvents_11_ItemLoadEventHandler ItemLoad;
	}
	/// <summary>
	/// Outlook's interop assembly marks Application with a CoClass, so new Application() compiles
	/// and starts Outlook; this stub's plain interface cannot be constructed that way, and a
	/// StandInApplication is built directly instead.
	/// </summary>
	public interface Application : _Application, ApplicationEvents_11_Event { }

	// Session, accounts, stores
	public interface _NameSpace
	{
		Accounts Accounts { get; }
		Stores Stores { get; }
		Recipient CreateRecipient(string RecipientName);
		MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
		MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null);
		dynamic GetItemFromID(string EntryIDItem, object EntryIDStore = null);
	}
	public interface NameSpace : _NameSpace { }
	public interface Account
	{
		Recipient CurrentUser { get; }
		Store DeliveryStore { get; }
		string DisplayName { get; }
		string SmtpAddress { get; }
		string UserName { get; }
	}
	public interface Accounts : IEnumerable { int Count { get; } }
	public interface Store
	{
		string StoreID { get; }
		MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
		MAPIFolder GetRootFolder();
	}
	public interface Stores : IEnumerable { int Count { get; } }

	// Folders and their items
	public interface MAPIFolder
	{
		View CurrentView { get; }
		OlItemType DefaultItemType { get; }
		string EntryID { get; }
		string FolderPath { get; }
		Folders Folders { get; }
		string FullFolderPath { get; }
		Items Items { get; }
		string Name { get; set; }
		dynamic Parent { get; }
		bool ShowAsOutlookAB { get; set; }
		Store Store { get; }
		string StoreID { get; }
	}
	public interface Folder : MAPIFolder { }
	public interface Folders : IEnumerable
	{
		int Count { get; }
		MAPIFolder this[object Index] { get; }
		MAPIFolder Add(string Name, object Type = null);
	}
	public interface View { string Name { get; } }
	public delegate void ItemsEvents_ItemAddEventHandler(object Item);
	public interface _Items : IEnumerable
	{
		int Count { get; }
		dynamic Find(string Filter);
		Items Restrict(string Filter);
	}
	public interface ItemsEvents_Event { event ItemsEvents_ItemAddEventHandler ItemAdd; }
	public interface Items : _Items, ItemsEvents_Event { }

	// Items
	public delegate void ItemEvents_10_ReplyEventHandler(object Response, ref bool Cancel);
	public delegate void ItemEvents_10_ReplyAllEventHandler(object Response, ref bool Cancel);
	public delegate void ItemEvents_10_ForwardEventHandler(object Forward, ref bool Cancel);
	public delegate void ItemEvents_10_BeforeAttachmentAddEventHandler(Attachment Attachment, ref bool Cancel);
	public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);
	public delegate void ItemEvents_10_AttachmentRemoveEventHandler(Attachment Attachment);
	public delegate void ItemEvents_10_BeforeAttachmentSaveEventHandler(Attachment Attachment, ref bool Cancel);
	public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
	public interface ItemEvents_10_Event
	{
		event ItemEvents_10_ReplyEventHandler Reply;
		event ItemEvents_10_ReplyAllEventHandler ReplyAll;
		event ItemEvents_10_ForwardEventHandler Forward;
		event ItemEvents_10_BeforeAttachmentAddEventHandler BeforeAttachmentAdd;
		event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
		event ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove;
		event ItemEvents_10_BeforeAttachmentSaveEventHandler BeforeAttachmentSave;
		event ItemEvents_10_CloseEventHandler Close;
	}
	public interface _MailItem
	{
		Attachments Attachments { get; }
		string BCC { get; set; }
		string Body { get; set; }
		OlBodyFormat BodyFormat { get; set; }
		string CC { get; set; }
		string ConversationID { get; }
		string ConversationIndex { get; }
		dynamic Copy();
		System.DateTime DeferredDeliveryTime { get; set; }
		void Display(object Modal = null);
		string EntryID { get; }
		MailItem Forward();
		string HTMLBody { get; set; }
		ItemProperties ItemProperties { get; }
		string MessageClass { get; set; }
		dynamic Move(MAPIFolder DestFldr);
		dynamic Parent { get; }
		PropertyAccessor PropertyAccessor { get; }
		System.DateTime ReceivedTime { get; }
		Recipients Recipients { get; }
		MailItem Reply();
		MailItem ReplyAll();
		dynamic RTFBody { get; set; }
		void Save();
		void SaveAs(string Path, object Type = null);
		void Send();
		AddressEntry Sender { get; set; }
		string SenderEmailAddress { get; }
		string SenderEmailType { get; }
		string SenderName { get; }
		Account SendUsingAccount { get; set; }
		bool Sent { get; }
		System.DateTime SentOn { get; }
		int Size { get; }
		string Subject { get; set; }
		string To { get; set; }
		bool UnRead { get; set; }
		UserProperties UserProperties { get; }
	}
	public interface MailItem : _MailItem, ItemEvents_10_Event { }
	public interface _MeetingItem
	{
		Attachments Attachments { get; }
		string Body { get; set; }
		string ConversationID { get; }
		string ConversationIndex { get; }
		dynamic Copy();
		System.DateTime DeferredDeliveryTime { get; set; }
		void Display(object Modal = null);
		string EntryID { get; }
		ItemProperties ItemProperties { get; }
		string MessageClass { get; set; }
		dynamic Move(MAPIFolder DestFldr);
		dynamic Parent { get; }
		PropertyAccessor PropertyAccessor { get; }
		Recipients Recipients { get; }
		MailItem Reply();
		MailItem ReplyAll();
		dynamic RTFBody { get; set; }
		void Save();
		void SaveAs(string Path, object Type = null);
		void Send();
		string SenderEmailAddress { get; }
		string SenderEmailType { get; }
		string SenderName { get; }
		Account SendUsingAccount { get; set; }
		bool Sent { get; }
		int Size { get; }
		string Subject { get; set; }
		bool UnRead { get; set; }
		UserProperties UserProperties { get; }
	}
	public interface MeetingItem : _MeetingItem, ItemEvents_10_Event { }
	public interface _AppointmentItem
	{
		Attachments Attachments { get; }
		string Body { get; set; }
		string ConversationID { get; }
		string ConversationIndex { get; }
		dynamic Copy();
		void Display(object Modal = null);
		string EntryID { get; }
		ItemProperties ItemProperties { get; }
		string MessageClass { get; set; }
		dynamic Move(MAPIFolder DestFldr);
		dynamic Parent { get; }
		PropertyAccessor PropertyAccessor { get; }
		Recipients Recipients { get; }
		dynamic RTFBody { get; set; }
		void Save();
		void SaveAs(string Path, object Type = null);
		Account SendUsingAccount { get; set; }
		int Size { get; }
		string Subject { get; set; }
		bool UnRead { get; set; }
		UserProperties UserProperties { get; }
	}
	public interface AppointmentItem : _AppointmentItem, ItemEvents_10_Event { }
	public interface DistListItem
	{
		int MemberCount { get; }
		Recipient GetMember(int Index);
	}
	public interface Attachment
	{
		string DisplayName { get; set; }
		string FileName { get; }
		int Index { get; }
		int Size { get; }
		OlAttachmentType Type { get; }
		void SaveAsFile(string Path);
	}
	public interface Attachments : IEnumerable
	{
		int Count { get; }
		Attachment this[object Index] { get; }
	}
	public interface ItemProperty { dynamic Value { get; set; } }
	public interface ItemProperties : IEnumerable { ItemProperty this[object Index] { get; } }
	public interface UserProperties : IEnumerable { }
	public interface PropertyAccessor
	{
		dynamic GetProperties(object SchemaNames);
		dynamic GetProperty(string SchemaName);
		void SetProperty(string SchemaName, object Value);
	}

	// Addresses
	public interface Recipient
	{
		string Address { get; }
		AddressEntry AddressEntry { get; set; }
		string Name { get; }
		PropertyAccessor PropertyAccessor { get; }
		bool Sendable { get; set; }
		int Type { get; set; }
		bool Resolve();
	}
	public interface Recipients : IEnumerable
	{
		int Count { get; }
		Recipient this[object Index] { get; }
		Recipient Add(string Name);
		void Remove(int Index);
		bool ResolveAll();
	}
	public interface AddressEntry
	{
		string Address { get; set; }
		OlAddressEntryUserType AddressEntryUserType { get; }
		Application Application { get; }
		string ID { get; }
		AddressEntries Members { get; }
		string Name { get; set; }
		PropertyAccessor PropertyAccessor { get; }
		string Type { get; set; }
		ContactItem GetContact();
		ExchangeDistributionList GetExchangeDistributionList();
		ExchangeUser GetExchangeUser();
	}
	public interface AddressEntries : IEnumerable { }
	public interface ExchangeDistributionList { string PrimarySmtpAddress { get; } }
	public interface ExchangeUser
	{
		string Address { get; }
		string BusinessTelephoneNumber { get; }
		string CompanyName { get; }
		string Department { get; }
		string FirstName { get; }
		string ID { get; }
		string JobTitle { get; }
		string LastName { get; }
		string MobileTelephoneNumber { get; }
		string Name { get; }
		string PrimarySmtpAddress { get; }
		PropertyAccessor PropertyAccessor { get; }
		ContactItem GetContact();
	}

	// Windows
	public delegate void ExplorerEvents_10_ActivateEventHandler();
	public delegate void ExplorerEvents_10_DeactivateEventHandler();
	public delegate void ExplorerEvents_10_CloseEventHandler();
	public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
	public delegate void ExplorerEvents_10_BeforeFolderSwitchEventHandler(object NewFolder, ref bool Cancel);
	public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
	public delegate void ExplorerEvents_10_AttachmentSelectionChangeEventHandler();
	public delegate void ExplorerEvents_10_InlineResponseEventHandler(object Item);
	public delegate void ExplorerEvents_10_InlineResponseCloseEventHandler();
	public interface _Explorer
	{
		dynamic ActiveInlineResponse { get; }
		string Caption { get; }
		MAPIFolder CurrentFolder { get; set; }
		dynamic CurrentView { get; set; }
		int Height { get; set; }
		int Left { get; set; }
		Selection Selection { get; }
		NameSpace Session { get; }
		int Top { get; set; }
		int Width { get; set; }
		void AddToSelection(object Item);
		void ClearSelection();
		bool IsItemSelectableInView(object Item);
	}
	public interface ExplorerEvents_10_Event
	{
		event ExplorerEvents_10_ActivateEventHandler Activate;
		event ExplorerEvents_10_DeactivateEventHandler Deactivate;
		event ExplorerEvents_10_CloseEventHandler Close;
		event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
		event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
		event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
		event ExplorerEvents_10_AttachmentSelectionChangeEventHandler AttachmentSelectionChange;
		event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
		event ExplorerEvents_10_InlineResponseCloseEventHandler InlineResponseClose;
	}
	public interface Explorer : _Explorer, ExplorerEvents_10_Event { }
	public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
	public interface _Explorers : IEnumerable { int Count { get; } }
	public interface ExplorersEvents_Event { event ExplorersEvents_NewExplorerEventHandler NewExplorer; }
	public interface Explorers : _Explorers, ExplorersEvents_Event { }
	public interface Selection : IEnumerable
	{
		int Count { get; }
		dynamic this[object Index] { get; }
	}

	public delegate void InspectorEvents_10_ActivateEventHandler();
	public delegate void InspectorEvents_10_DeactivateEventHandler();
	public delegate void InspectorEvents_10_CloseEventHandler();
	public delegate void InspectorEvents_10_BeforeMaximizeEventHandler(ref bool Cancel);
	public delegate void InspectorEvents_10_BeforeMinimizeEventHandler(ref bool Cancel);
	public delegate void InspectorEvents_10_BeforeMoveEventHandler(ref bool Cancel);
	public delegate void InspectorEvents_10_BeforeSizeEventHandler(ref bool Cancel);
	public delegate void InspectorEvents_10_PageChangeEventHandler(ref string ActivePageName);
	public delegate void InspectorEvents_10_AttachmentSelectionChangeEventHandler();
	public interface _Inspector
	{
		string Caption { get; }
		dynamic CurrentItem { get; }
		int Height { get; set; }
		int Left { get; set; }
		int Top { get; set; }
		int Width { get; set; }
	}
	public interface InspectorEvents_10_Event
	{
		event InspectorEvents_10_ActivateEventHandler Activate;
		event InspectorEvents_10_DeactivateEventHandler Deactivate;
		event InspectorEvents_10_CloseEventHandler Close;
		event InspectorEvents_10_BeforeMaximizeEventHandler BeforeMaximize;
		event InspectorEvents_10_BeforeMinimizeEventHandler BeforeMinimize;
		event InspectorEvents_10_BeforeMoveEventHandler BeforeMove;
		event InspectorEvents_10_BeforeSizeEventHandler BeforeSize;
		event InspectorEvents_10_PageChangeEventHandler PageChange;
		event InspectorEvents_10_AttachmentSelectionChangeEventHandler AttachmentSelectionChange;
	}
	public interface Inspector : _Inspector, InspectorEvents_10_Event { }
	public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
	public interface _Inspectors : IEnumerable { int Count { get; } }
	public interface InspectorsEvents_Event { event InspectorsEvents_NewInspectorEventHandler NewInspector; }
	public interface Inspectors : _Inspectors, InspectorsEvents_Event { }
}
