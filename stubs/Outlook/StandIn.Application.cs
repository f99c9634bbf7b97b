// Stand-in for the Outlook object model for running the add-in off Windows: the in-memory Outlook application,
// its session, accounts and stores, and the host-facing calls that stand in for the mail server
// (Receive, Send) and for Outlook's own start and quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
	public class StandInApplication : Application
	{
		readonly List<StandInAccount> accounts = new List<StandInAccount>();
		readonly StandInExplorers explorers;
		readonly StandInInspectors inspectors;
		object activeWindow;            // the window last opened or activated, while it is open
		StandInExplorer lastExplorer;
		StandInInspector lastInspector;

		public StandInApplication(int uiLanguage = 1033)
		{
			Session = new StandInNameSpace(this);
			explorers = new StandInExplorers();
			inspectors = new StandInInspectors();
			COMAddIns = new StandInCOMAddIns(this);
			LanguageSettings = new StandInLanguageSettings(uiLanguage);
		}

		public IReadOnlyList<StandInAccount> AccountList => accounts;
		public NameSpace Session { get; }
		public Explorers Explorers => explorers;
		public Inspectors Inspectors => inspectors;
		public Microsoft.Office.Core.COMAddIns COMAddIns { get; }
		public Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
		public string Name => "Outlook";
		/// <summary>
		/// A fixed string here; Outlook reports its installed version and build.
		/// </summary>
		public string Version => "16.0.0.0";

		public event ApplicationEvents_11_ItemSendEventHandler ItemSend;
		public event ApplicationEvents_11_NewMailEventHandler NewMail;
		public event ApplicationEvents_11_NewMailExEventHandler NewMailEx;
		public event ApplicationEvents_11_StartupEventHandler Startup;
		public event ApplicationEvents_11_QuitEventHandler Quit;
		public event ApplicationEvents_11_ItemLoadEventHandler ItemLoad;

		public StandInAccount AddAccount(string smtpAddress, string displayName)
		{
			var account = new StandInAccount(this, smtpAddress, displayName);
			accounts.Add(account);
			return account;
		}

		// The explorer or inspector last opened or activated that is still open.
		public Explorer ActiveExplorer() => lastExplorer ?? explorers.List.FirstOrDefault();
		public Inspector ActiveInspector() => lastInspector ?? inspectors.List.LastOrDefault();
		public dynamic ActiveWindow() => activeWindow ?? ActiveExplorer();

		internal void Activated(object window)
		{
			activeWindow = window;
			if (window is StandInExplorer e) lastExplorer = e;
			if (window is StandInInspector i) lastInspector = i;
		}
		internal void Closed(object window)
		{
			explorers.List.Remove(window as StandInExplorer);
			inspectors.List.Remove(window as StandInInspector);
			if (activeWindow == window) activeWindow = null;
			if (lastExplorer == window) lastExplorer = null;
			if (lastInspector == window) lastInspector = null;
		}

		/// <summary>
		/// ItemType is ignored and a mail item always comes back, unlike Outlook, which creates an
		/// item of the requested type, such as an appointment or contact.
		/// </summary>
		public dynamic CreateItem(OlItemType ItemType) => new StandInMailItem(this);

		public StandInExplorer OpenExplorer(MAPIFolder folder)
		{
			var explorer = new StandInExplorer(this, folder);
			explorers.List.Add(explorer);
			Activated(explorer);
			explorers.RaiseNewExplorer(explorer);
			return explorer;
		}

		public StandInInspector OpenInspector(object item)
		{
			var inspector = new StandInInspector(this, item);
			inspectors.List.Add(inspector);
			RaiseItemLoad(item);
			Activated(inspector);
			inspectors.RaiseNewInspector(inspector);
			return inspector;
		}

		// A mail from the server: built as received, put into the account's Inbox (ItemAdd there), then NewMailEx and NewMail.
		public MailItem Receive(StandInAccount account, string from, string to, string cc, string subject, string body,
			string[] attachmentNames = null, IDictionary<string, string> headers = null)
		{
			var mail = new StandInMailItem(this) { Subject = subject, Body = body, To = to, CC = cc, UnRead = true, Sent = true };
			StandInMailItem.ParseAddress(from, out string senderName, out string senderAddress);
			mail.SenderName = senderName;
			mail.SenderEmailAddress = senderAddress;
			mail.ReceivedTime = DateTime.Now;
			mail.SentOn = mail.ReceivedTime;
			var text = new StringBuilder();
			text.Append("From: ").Append(from).Append("\r\n").Append("To: ").Append(to).Append("\r\n");
			if (!string.IsNullOrEmpty(cc)) text.Append("Cc: ").Append(cc).Append("\r\n");
			text.Append("Subject: ").Append(subject).Append("\r\n");
			if (headers != null)
				foreach (var h in headers) text.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
			mail.TransportHeaders = text.ToString();
			foreach (var name in attachmentNames ?? new string[0]) mail.AttachmentList.Add(name);
			account.Inbox.Put(mail, true);
			NewMailEx?.Invoke(mail.EntryID);
			NewMail?.Invoke();
			return mail;
		}

		// A mail the user sends from the account: ItemSend (cancellable), then into the account's Sent Items (ItemAdd there).
		public MailItem Send(StandInAccount account, string to, string cc, string bcc, string subject, string body,
			string[] attachmentNames = null)
		{
			var mail = new StandInMailItem(this) { Subject = subject, Body = body, To = to, CC = cc, BCC = bcc, SendUsingAccount = account };
			foreach (var name in attachmentNames ?? new string[0]) mail.AttachmentList.Add(name);
			mail.Send();
			return mail;
		}

		internal bool RaiseItemSend(object item)
		{
			bool cancel = false;
			ItemSend?.Invoke(item, ref cancel);
			return !cancel;
		}
		internal void RaiseItemLoad(object item) => ItemLoad?.Invoke(item);

		public void RaiseStartup() => Startup?.Invoke();
		public void RaiseQuit() => Quit?.Invoke();

		internal IEnumerable<StandInFolder> AllFolders() => accounts.SelectMany(a => a.Store.Root.Tree());

		// Stable identifiers: a hex hash of the text they are derived from.
		internal static string Hash(string text)
		{
			using (var md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
		}
	}

	public class StandInNameSpace : NameSpace
	{
		readonly StandInApplication app;
		internal StandInNameSpace(StandInApplication app) { this.app = app; }

		public Accounts Accounts => new StandInAccounts(app.AccountList);
		public Stores Stores => new StandInStores(app.AccountList.Select(a => a.Store).ToList());
		public Recipient CreateRecipient(string RecipientName) => new StandInRecipient(app, RecipientName, 1);
		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => app.AccountList.FirstOrDefault()?.Store.GetDefaultFolder(FolderType);

		// Outlook fails when no folder or item has the ID.
		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
			=> app.AllFolders().FirstOrDefault(f => f.EntryID == EntryIDFolder) ?? throw NotFound();
		public dynamic GetItemFromID(string EntryIDItem, object EntryIDStore = null)
			=> app.AllFolders().SelectMany(f => f.ItemList).OfType<StandInMailItem>().FirstOrDefault(i => i.EntryID == EntryIDItem) ?? throw NotFound();
		static System.Runtime.InteropServices.COMException NotFound()
			=> new System.Runtime.InteropServices.COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
	}

	public class StandInAccount : Account
	{
		readonly StandInApplication app;
		internal StandInAccount(StandInApplication app, string smtpAddress, string displayName)
		{
			this.app = app;
			SmtpAddress = smtpAddress;
			DisplayName = displayName;
			Store = new StandInStore(app, displayName);
		}
		public string SmtpAddress { get; }
		public string DisplayName { get; }
		public string UserName => DisplayName;
		public StandInStore Store { get; }
		public Store DeliveryStore => Store;
		public Recipient CurrentUser => new StandInRecipient(app, DisplayName + " <" + SmtpAddress + ">", 1);
		public StandInFolder RootFolder => Store.Root;
		public StandInFolder Inbox => Store.Folder(OlDefaultFolders.olFolderInbox);
		public StandInFolder SentItems => Store.Folder(OlDefaultFolders.olFolderSentMail);
	}

	public class StandInAccounts : Accounts
	{
		readonly IReadOnlyList<StandInAccount> list;
		internal StandInAccounts(IReadOnlyList<StandInAccount> list) { this.list = list; }
		public int Count => list.Count;
		public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();
	}

	public class StandInStore : Store
	{
		readonly Dictionary<OlDefaultFolders, StandInFolder> defaults = new Dictionary<OlDefaultFolders, StandInFolder>();
		int itemCounter;

		internal StandInStore(StandInApplication app, string displayName)
		{
			DisplayName = displayName;
			// An MD5 hex of the display name alone, so accounts added with one display name share
			// a StoreID, and their folder EntryIDs repeat; Outlook gives each store its own ID.
			StoreID = StandInApplication.Hash("store:" + displayName);
			Root = new StandInFolder(app, this, null, displayName);
			defaults[OlDefaultFolders.olFolderInbox] = Root.AddFolder("Inbox");
			defaults[OlDefaultFolders.olFolderSentMail] = Root.AddFolder("Sent Items");
			defaults[OlDefaultFolders.olFolderOutbox] = Root.AddFolder("Outbox");
			defaults[OlDefaultFolders.olFolderDrafts] = Root.AddFolder("Drafts");
			defaults[OlDefaultFolders.olFolderDeletedItems] = Root.AddFolder("Deleted Items");
		}
		public string DisplayName { get; }
		public string StoreID { get; }
		public StandInFolder Root { get; }
		public StandInFolder Folder(OlDefaultFolders type) => defaults[type];
		/// <summary>
		/// Only the five folders made in the constructor are known; any other type, such as the
		/// calendar or contacts folder, throws KeyNotFoundException here, where Outlook returns the
		/// store's folder of that type.
		/// </summary>
		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => defaults[FolderType];
		public MAPIFolder GetRootFolder() => Root;
		// Item EntryIDs: the store's ID, a stamp of this run and a per-store counter, so no run reuses another's IDs.
		static readonly string runStamp = DateTime.UtcNow.Ticks.ToString("X16");
		internal string NextItemID() => StoreID + runStamp + (++itemCounter).ToString("X8");
	}

	public class StandInStores : Stores
	{
		readonly List<StandInStore> list;
		internal StandInStores(List<StandInStore> list) { this.list = list; }
		public int Count => list.Count;
		public IEnumerator GetEnumerator() => list.GetEnumerator();
	}

	public class StandInLanguageSettings : Microsoft.Office.Core.LanguageSettings
	{
		readonly int uiLanguage;
		internal StandInLanguageSettings(int uiLanguage) { this.uiLanguage = uiLanguage; }
		/// <summary>
		/// Gives the application's uiLanguage (1033 unless given) for every MsoAppLanguageID,
		/// unlike Office, which reports the install, user interface, help and other language
		/// settings each on their own.
		/// </summary>
		public int this[Microsoft.Office.Core.MsoAppLanguageID id] => uiLanguage;
	}

	public class StandInCOMAddIn : Microsoft.Office.Core.COMAddIn
	{
		public StandInCOMAddIn(string progId, string guid) { ProgId = progId; Guid = guid; Connect = true; }
		public bool Connect { get; set; }
		public string Guid { get; }
		public string ProgId { get; }
	}

	public class StandInCOMAddIns : Microsoft.Office.Core.COMAddIns
	{
		public readonly List<StandInCOMAddIn> List = new List<StandInCOMAddIn>();
		internal StandInCOMAddIns(Application app) { Application = app; }
		public dynamic Application { get; }
		public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();
	}
}
