// Stand-in for the Outlook object model for running the add-in off Windows: the in-memory mail item with
// its recipients, address entries, attachments, property accessor (set properties and transport headers),
// item properties, user properties and item events (Reply, ReplyAll, Forward, attachment events, Close).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
	public class StandInMailItem : MailItem
	{
		readonly StandInApplication app;
		string html, conversationIndex;
		object rtf;
		internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

		public StandInMailItem(StandInApplication app)
		{
			this.app = app;
			Recipients = new StandInRecipients(app);
			AttachmentList = new StandInAttachments(this);
			UserProperties = new StandInUserProperties();
		}

		public string EntryID { get; internal set; } = "";
		public dynamic Parent => Folder;
		internal MAPIFolder Folder;
		public string MessageClass { get; set; } = "IPM.Note";
		public string Subject { get; set; }
		public string Body { get; set; }
		public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatPlain;
		// Outlook renders a plain body as HTML when no HTML body was set.
		public string HTMLBody
		{
			get => html ?? "<html><body><pre>" + WebUtility.HtmlEncode(Body) + "</pre></body></html>";
			set { html = value; BodyFormat = OlBodyFormat.olFormatHTML; }
		}
		// Outlook gives the RTF body as bytes.
		public dynamic RTFBody
		{
			get => rtf ?? Encoding.ASCII.GetBytes("{\\rtf1\\ansi " + Body + "}");
			set => rtf = value;
		}
		public string SenderEmailAddress { get; set; }
		public string SenderName { get; set; }
		public string SenderEmailType => "SMTP";
		public AddressEntry Sender
		{
			get => SenderEmailAddress == null ? null : new StandInAddressEntry(app, SenderName, SenderEmailAddress);
			set { SenderName = value?.Name; SenderEmailAddress = value?.Address; }
		}
		public Account SendUsingAccount { get; set; }
		public bool UnRead { get; set; }
		public bool Sent { get; set; }
		public DateTime ReceivedTime { get; set; }
		public DateTime SentOn { get; set; }
		public DateTime DeferredDeliveryTime { get; set; } = new DateTime(4501, 1, 1);
		// The transport headers of a received mail (null for mail made here).
		public string TransportHeaders { get; set; }
		public Recipients Recipients { get; }
		public StandInAttachments AttachmentList { get; }
		public Attachments Attachments => AttachmentList;
		public UserProperties UserProperties { get; }
		public ItemProperties ItemProperties => new StandInItemProperties(this);
		public PropertyAccessor PropertyAccessor => new StandInPropertyAccessor(Properties, MailProperty);

		// To, CC and BCC show the recipients of type 1, 2 and 3; setting one replaces those recipients.
		public string To { get => RecipientText(1); set => SetRecipients(1, value); }
		public string CC { get => RecipientText(2); set => SetRecipients(2, value); }
		public string BCC { get => RecipientText(3); set => SetRecipients(3, value); }
		StandInRecipients RecipientList => (StandInRecipients)Recipients;
		string RecipientText(int type) => string.Join("; ", RecipientList.List.Where(r => r.Type == type).Select(r => r.Name));
		void SetRecipients(int type, string value)
		{
			RecipientList.List.RemoveAll(r => r.Type == type);
			foreach (var part in (value ?? "").Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
				RecipientList.List.Add(new StandInRecipient(app, part, type));
		}

		public string ConversationID => StandInApplication.Hash("conversation:" + Topic(Subject));
		// A thread's first mail has a 22-byte index (44 hex digits); each response adds 5 bytes.
		public string ConversationIndex => conversationIndex ?? (conversationIndex = ("01" + StandInApplication.Hash("index:" + EntryID + Subject)).PadRight(44, '0'));
		static string Topic(string subject)
		{
			var s = (subject ?? "").Trim();
			while (s.StartsWith("RE:", StringComparison.OrdinalIgnoreCase) || s.StartsWith("FW:", StringComparison.OrdinalIgnoreCase))
				s = s.Substring(3).Trim();
			return s;
		}

		public int Size => Encoding.UTF8.GetByteCount((Subject ?? "") + (Body ?? "") + (html ?? "") + (TransportHeaders ?? ""))
			+ AttachmentList.List.Sum(a => a.Size);

		// Move keeps the item and its EntryID and raises the destination's ItemAdd.
		public dynamic Move(MAPIFolder DestFldr)
		{
			((StandInFolder)DestFldr).Put(this, true);
			return this;
		}
		// Copy makes a new item (new EntryID) in the same folder. Outlook reports it to that folder's ItemAdd
		// only later; the add-in moves it on at once, so here ItemAdd is raised only where it is moved to.
		public dynamic Copy()
		{
			var copy = Clone();
			(Folder as StandInFolder)?.Put(copy, false);
			return copy;
		}
		StandInMailItem Clone()
		{
			var copy = new StandInMailItem(app)
			{
				MessageClass = MessageClass, Subject = Subject, Body = Body, BodyFormat = BodyFormat, SenderEmailAddress = SenderEmailAddress,
				SenderName = SenderName, SendUsingAccount = SendUsingAccount, UnRead = UnRead, Sent = Sent, ReceivedTime = ReceivedTime,
				SentOn = SentOn, DeferredDeliveryTime = DeferredDeliveryTime, TransportHeaders = TransportHeaders, html = html, rtf = rtf
			};
			copy.RecipientList.List.AddRange(RecipientList.List.Select(r => new StandInRecipient(app, r.Name, r.Address, r.Type)));
			copy.AttachmentList.List.AddRange(AttachmentList.List.Select(a => new StandInAttachment(copy.AttachmentList, a.FileName, a.Content)));
			foreach (var p in Properties) copy.Properties[p.Key] = p.Value;
			return copy;
		}

		// Save files a new item in the Drafts of the default store; a filed item stays where it is.
		public void Save()
		{
			if (Folder == null) app.AccountList.First().Store.Folder(OlDefaultFolders.olFolderDrafts).Put(this, true);
		}
		public void SaveAs(string Path, object Type = null)
			=> File.WriteAllText(Path, (TransportHeaders ?? "Subject: " + Subject + "\r\n") + "\r\n" + Body);
		public void Display(object Modal = null) => app.OpenInspector(this);

		// Send raises the application's ItemSend; unless cancelled the mail goes to the sending account's Sent Items.
		public void Send()
		{
			if (!app.RaiseItemSend(this)) return;
			var account = SendUsingAccount as StandInAccount ?? app.AccountList.First();
			SenderEmailAddress = account.SmtpAddress;
			SenderName = account.DisplayName;
			Sent = true;
			SentOn = DateTime.Now;
			account.SentItems.Put(this, true);
		}

		// Responses: a new unsaved mail, offered to the item's event, which may cancel it (then null is returned).
		public MailItem Reply() => Respond("RE: ", false, r => { bool c = false; reply?.Invoke(r, ref c); return c; });
		public MailItem ReplyAll() => Respond("RE: ", true, r => { bool c = false; replyAll?.Invoke(r, ref c); return c; });
		public MailItem Forward() => Respond("FW: ", null, r => { bool c = false; forward?.Invoke(r, ref c); return c; });
		public MailItem RaiseReply() => Reply();
		public MailItem RaiseReplyAll() => ReplyAll();
		public MailItem RaiseForward() => Forward();
		// all: null for a forward (no recipients, attachments kept), false for the sender only, true for everyone.
		StandInMailItem Respond(string prefix, bool? all, Func<StandInMailItem, bool> cancelled)
		{
			var response = new StandInMailItem(app) { Subject = prefix + Topic(Subject), SendUsingAccount = SendUsingAccount };
			response.Body = "\r\n\r\n-----Original Message-----\r\nFrom: " + SenderName + "\r\nSubject: " + Subject + "\r\n\r\n" + Body;
			response.conversationIndex = ConversationIndex + StandInApplication.Hash("reply:" + response.Subject + DateTime.Now.Ticks).Substring(0, 10);
			if (all == null)
				response.AttachmentList.List.AddRange(AttachmentList.List.Select(a => new StandInAttachment(response.AttachmentList, a.FileName, a.Content)));
			else
			{
				if (SenderEmailAddress != null) response.RecipientList.List.Add(new StandInRecipient(app, SenderName, SenderEmailAddress, 1));
				if (all == true)
					response.RecipientList.List.AddRange(RecipientList.List.Where(r => r.Type != 3)
						.Select(r => new StandInRecipient(app, r.Name, r.Address, r.Type)));
			}
			return cancelled(response) ? null : response;
		}

		// The item's property accessor answers set properties first, then the transport headers.
		object MailProperty(string key)
		{
			if (key == StandInPropertyAccessor.TransportHeadersTag) return TransportHeaders;
			if (key.StartsWith(StandInPropertyAccessor.InternetHeaders) && TransportHeaders != null)
				return StandInPropertyAccessor.HeaderValues(TransportHeaders, key.Substring(StandInPropertyAccessor.InternetHeaders.Length)).FirstOrDefault();
			return null;
		}

		// Closing the item's inspector raises Close, which may cancel it.
		internal bool RaiseClose()
		{
			bool cancel = false;
			close?.Invoke(ref cancel);
			return !cancel;
		}
		internal bool RaiseBeforeAttachmentAdd(Attachment a) { bool c = false; beforeAttachmentAdd?.Invoke(a, ref c); return !c; }
		internal void RaiseAttachmentAdd(Attachment a) => attachmentAdd?.Invoke(a);
		internal void RaiseAttachmentRemove(Attachment a) => attachmentRemove?.Invoke(a);
		internal bool RaiseBeforeAttachmentSave(Attachment a) { bool c = false; beforeAttachmentSave?.Invoke(a, ref c); return !c; }

		ItemEvents_10_ReplyEventHandler reply;
		ItemEvents_10_ReplyAllEventHandler replyAll;
		ItemEvents_10_ForwardEventHandler forward;
		ItemEvents_10_BeforeAttachmentAddEventHandler beforeAttachmentAdd;
		ItemEvents_10_AttachmentAddEventHandler attachmentAdd;
		ItemEvents_10_AttachmentRemoveEventHandler attachmentRemove;
		ItemEvents_10_BeforeAttachmentSaveEventHandler beforeAttachmentSave;
		ItemEvents_10_CloseEventHandler close;
		event ItemEvents_10_ReplyEventHandler ItemEvents_10_Event.Reply { add => reply += value; remove => reply -= value; }
		event ItemEvents_10_ReplyAllEventHandler ItemEvents_10_Event.ReplyAll { add => replyAll += value; remove => replyAll -= value; }
		event ItemEvents_10_ForwardEventHandler ItemEvents_10_Event.Forward { add => forward += value; remove => forward -= value; }
		event ItemEvents_10_BeforeAttachmentAddEventHandler ItemEvents_10_Event.BeforeAttachmentAdd { add => beforeAttachmentAdd += value; remove => beforeAttachmentAdd -= value; }
		event ItemEvents_10_AttachmentAddEventHandler ItemEvents_10_Event.AttachmentAdd { add => attachmentAdd += value; remove => attachmentAdd -= value; }
		event ItemEvents_10_AttachmentRemoveEventHandler ItemEvents_10_Event.AttachmentRemove { add => attachmentRemove += value; remove => attachmentRemove -= value; }
		event ItemEvents_10_BeforeAttachmentSaveEventHandler ItemEvents_10_Event.BeforeAttachmentSave { add => beforeAttachmentSave += value; remove => beforeAttachmentSave -= value; }
		event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close { add => close += value; remove => close -= value; }

		// "Name <address>", "\"Name\" <address>" or a bare address (then the name is the address).
		public static void ParseAddress(string text, out string name, out string address)
		{
			text = (text ?? "").Trim();
			int lt = text.LastIndexOf('<'), gt = text.LastIndexOf('>');
			if (lt >= 0 && gt > lt)
			{
				address = text.Substring(lt + 1, gt - lt - 1).Trim();
				name = text.Substring(0, lt).Trim().Trim('"').Trim();
				if (name.Length == 0) name = address;
			}
			else
				name = address = text;
		}
	}

	public class StandInPropertyAccessor : PropertyAccessor
	{
		internal const string TransportHeadersTag = "http://schemas.microsoft.com/mapi/proptag/0x007d001e";
		internal const string InternetHeaders = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-c000-000000000046}/";
		readonly Dictionary<string, object> values;
		readonly Func<string, object> owner;
		internal StandInPropertyAccessor(Dictionary<string, object> values, Func<string, object> owner) { this.values = values; this.owner = owner; }

		// Schema names compare without case; a proptag's Unicode (001F) and ANSI (001E) forms are one property.
		static string Key(string name)
		{
			var key = name.ToLowerInvariant();
			return key.Contains("/proptag/") && key.EndsWith("001f") ? key.Substring(0, key.Length - 4) + "001e" : key;
		}
		// As in Outlook, a property that was never set and that the owner does not have throws.
		public dynamic GetProperty(string SchemaName)
		{
			var key = Key(SchemaName);
			if (values.TryGetValue(key, out object value)) return value;
			return owner?.Invoke(key) ?? throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", unchecked((int)0x8004010F));
		}
		// Outlook puts an error code in the place of a property it cannot get.
		public dynamic GetProperties(object SchemaNames)
			=> ((IEnumerable)SchemaNames).Cast<object>().Select(n =>
			{
				try { return (object)GetProperty((string)n); }
				catch (COMException e) { return e.ErrorCode; }
			}).ToArray();
		public void SetProperty(string SchemaName, object Value) => values[Key(SchemaName)] = Value;

		// Every value of one header in a header block (folded lines joined).
		public static IEnumerable<string> HeaderValues(string headers, string name)
		{
			var unfolded = headers.Replace("\r\n", "\n").Replace("\n ", " ").Replace("\n\t", " ");
			foreach (var line in unfolded.Split('\n'))
			{
				int colon = line.IndexOf(':');
				if (colon > 0 && string.Equals(line.Substring(0, colon).Trim(), name, StringComparison.OrdinalIgnoreCase))
					yield return line.Substring(colon + 1).Trim();
			}
		}
		// What a recipient's or address entry's accessor answers for the MAPI address properties.
		internal static object AddressProperty(string key, string name, string address)
		{
			if (!key.Contains("/proptag/0x")) return null;
			switch (key.Substring(key.Length - 8))
			{
				case "39fe001e": case "3003001e": return address;      // PR_SMTP_ADDRESS, PR_EMAIL_ADDRESS
				case "3002001e": return "SMTP";                          // PR_ADDRTYPE
				case "3001001e": case "3a20001e": case "3a13001e": return name; // display, transmittable and original display names
				default: return null;
			}
		}
	}

	public class StandInRecipient : Recipient
	{
		readonly StandInApplication app;
		AddressEntry entry;
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public StandInRecipient(StandInApplication app, string text, int type)
		{
			this.app = app;
			StandInMailItem.ParseAddress(text, out string name, out string address);
			Name = name; Address = address; Type = type;
		}
		public StandInRecipient(StandInApplication app, string name, string address, int type)
		{
			this.app = app;
			Name = name; Address = address; Type = type;
		}
		public string Name { get; private set; }
		public string Address { get; private set; }
		public int Type { get; set; }
		public bool Sendable { get; set; } = true;
		public AddressEntry AddressEntry
		{
			get => entry ?? new StandInAddressEntry(app, Name, Address);
			set { entry = value; Name = value?.Name; Address = value?.Address; }
		}
		public PropertyAccessor PropertyAccessor => new StandInPropertyAccessor(properties, k => StandInPropertyAccessor.AddressProperty(k, Name, Address));
		// An SMTP address resolves by itself.
		public bool Resolve() => Address != null && Address.Contains("@");
	}

	public class StandInRecipients : Recipients
	{
		readonly StandInApplication app;
		internal readonly List<StandInRecipient> List = new List<StandInRecipient>();
		internal StandInRecipients(StandInApplication app) { this.app = app; }
		public int Count => List.Count;
		public Recipient this[object Index] => List[(int)Index - 1];
		public Recipient Add(string Name)
		{
			var recipient = new StandInRecipient(app, Name, 1);
			List.Add(recipient);
			return recipient;
		}
		public void Remove(int Index) => List.RemoveAt(Index - 1);
		public bool ResolveAll() => List.All(r => r.Resolve());
		public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();
	}

	// An SMTP address entry: no Exchange user, list or contact stands behind it.
	public class StandInAddressEntry : AddressEntry
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public StandInAddressEntry(StandInApplication app, string name, string address)
		{
			Application = app; Name = name; Address = address;
		}
		public string Address { get; set; }
		public string Name { get; set; }
		public string Type { get; set; } = "SMTP";
		public OlAddressEntryUserType AddressEntryUserType => OlAddressEntryUserType.olSmtpAddressEntry;
		public Application Application { get; }
		public string ID => StandInApplication.Hash("address:" + Address);
		public AddressEntries Members => null;
		public PropertyAccessor PropertyAccessor => new StandInPropertyAccessor(properties, k => StandInPropertyAccessor.AddressProperty(k, Name, Address));
		public ContactItem GetContact() => null;
		public ExchangeDistributionList GetExchangeDistributionList() => null;
		public ExchangeUser GetExchangeUser() => null;
	}

	public class StandInAttachment : Attachment
	{
		readonly StandInAttachments owner;
		internal StandInAttachment(StandInAttachments owner, string fileName, byte[] content)
		{
			this.owner = owner; FileName = fileName; DisplayName = fileName; Content = content ?? new byte[0];
		}
		public string FileName { get; }
		public string DisplayName { get; set; }
		public byte[] Content { get; }
		public int Size => Content.Length;
		public int Index => owner.List.IndexOf(this) + 1;
		public OlAttachmentType Type => OlAttachmentType.olByValue;
		public void SaveAsFile(string Path)
		{
			if (owner.Owner.RaiseBeforeAttachmentSave(this)) File.WriteAllBytes(Path, Content);
		}
	}

	public class StandInAttachments : Attachments
	{
		internal readonly StandInMailItem Owner;
		internal readonly List<StandInAttachment> List = new List<StandInAttachment>();
		internal StandInAttachments(StandInMailItem item) { Owner = item; }
		public int Count => List.Count;
		public Attachment this[object Index] => List[(int)Index - 1];
		public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();
		// Adds an attachment by file name with its content, raising the item's BeforeAttachmentAdd and AttachmentAdd.
		public Attachment Add(string fileName, byte[] content = null)
		{
			var attachment = new StandInAttachment(this, fileName, content);
			if (!Owner.RaiseBeforeAttachmentAdd(attachment)) return null;
			List.Add(attachment);
			Owner.RaiseAttachmentAdd(attachment);
			return attachment;
		}
		public void Remove(int Index)
		{
			var attachment = List[Index - 1];
			List.RemoveAt(Index - 1);
			Owner.RaiseAttachmentRemove(attachment);
		}
	}

	// Item properties by name: the item's own public properties.
	public class StandInItemProperties : ItemProperties
	{
		readonly object item;
		internal StandInItemProperties(object item) { this.item = item; }
		public ItemProperty this[object Index] => new StandInItemProperty(item, item.GetType().GetProperty((string)Index)
			?? throw new COMException("The property \"" + Index + "\" is unknown."));
		public IEnumerator GetEnumerator() => item.GetType().GetProperties().Select(p => new StandInItemProperty(item, p)).GetEnumerator();
	}

	public class StandInItemProperty : ItemProperty
	{
		readonly object item;
		readonly System.Reflection.PropertyInfo property;
		internal StandInItemProperty(object item, System.Reflection.PropertyInfo property) { this.item = item; this.property = property; }
		public string Name => property.Name;
		public dynamic Value { get => property.GetValue(item); set => property.SetValue(item, value); }
	}

	// The mail made here has no user-defined fields.
	public class StandInUserProperties : UserProperties
	{
		public IEnumerator GetEnumerator() => Enumerable.Empty<object>().GetEnumerator();
	}
}
