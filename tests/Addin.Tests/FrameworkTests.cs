// The framework (RennoVel) as the add-in joins it over the Outlook stand-in: the window wrappers and their
// events, the selection's managing accessor, Quit, and what the item accessors read of a mail.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using RennoVel;
using Xunit;

namespace Addin.Tests
{
	[Collection(AddinHarness.Collection)]
	public class FrameworkTests
	{
		[Fact]
		public void NewExplorerAndInspector_GetWrappers_TheirEventsReachTheHooks()
		{
			using (var h = new AddinHarness())
			{
				// The explorer open at the start is wrapped too (NewExplorer does not fire for it).
				Assert.IsType<SsAddin.ExplorerWrapper>(h.Logic.ExplorersManager.Find(h.Explorer));

				// Opening a second explorer raises NewExplorer, so the manager wraps this one as
				// well.
				var explorer = h.App.OpenExplorer(h.Accounts[1].Inbox);
				var wexplorer = h.Logic.ExplorersManager.Find(explorer);
				Assert.IsType<SsAddin.ExplorerWrapper>(wexplorer);
				// Activate makes this wrapper the current explorer. Close then removes it from the
				// manager.
				explorer.RaiseActivate();
				Assert.Same(wexplorer, h.Logic.CurrentExplorer);
				explorer.RaiseClose();
				Assert.Null(h.Logic.ExplorersManager.Find(explorer));

				var inspector = h.App.OpenInspector(AddinTests.Receive(h, "Open me"));
				var winspector = (SsAddin.InspectorWrapper)h.Logic.InspectorsManager.Find(inspector);
				var accessor = winspector.CurrentItemInterface;
				Assert.Equal("Open me", accessor.Subject);
				// An accessor made by an inspector wrapper is marked as an inspector child and
				// hooks the item's attachment events while it is open.
				Assert.True(accessor.InspectorChild);
				Assert.True(accessor.OnAttachmentEventsHandled);
				// Closing closes the item first (its accessor lets go of its hooks), then leaves the manager.
				Assert.True(inspector.RaiseClose());
				Assert.False(accessor.OnAttachmentEventsHandled);
				Assert.Null(h.Logic.InspectorsManager.Find(inspector));
			}
		}

		/// <summary>
		/// The cases cover one, two and no selected mails in the Inbox, and one in Drafts and in
		/// the Outbox. Only a single selected mail outside the Outbox gets a managing accessor.
		/// </summary>
		[Theory]
		[InlineData(OlDefaultFolders.olFolderInbox, 1, true)]
		[InlineData(OlDefaultFolders.olFolderInbox, 2, false)]
		[InlineData(OlDefaultFolders.olFolderInbox, 0, false)]
		[InlineData(OlDefaultFolders.olFolderDrafts, 1, true)]
		[InlineData(OlDefaultFolders.olFolderOutbox, 1, false)]
		public void Selection_GivesAManagingAccessor_OnlyForOneItemOutsideTheOutbox(OlDefaultFolders where, int count, bool managed)
		{
			using (var h = new AddinHarness())
			{
				var folder = h.Accounts[0].Store.Folder(where);
				var mails = new[] { "one", "two" }.Select(s => AddinTests.Receive(h, s)).ToList();
				// Both mails are moved into the chosen default folder of the first account before
				// they are selected.
				foreach (var mail in mails) mail.Move(folder);
				var wexplorer = h.Logic.ExplorersManager.Find(h.Explorer);
				h.Explorer.SelectFolder(folder);
				// One mail is always selected first. The zero and two cases must therefore drop an
				// accessor that already exists, not merely never make one.
				h.Explorer.Select(mails.Take(1).ToArray());
				h.Explorer.Select(mails.Take(count).ToArray());
				Assert.Equal(managed, wexplorer.SelectedAccessor != null);
				if (managed)
				{
					Assert.Equal(mails[0].EntryID, wexplorer.SelectedAccessor.EntryID);
					// GetCurrentAccessor returns the same object as the selected accessor, not a
					// new one.
					Assert.Same(wexplorer.SelectedAccessor, wexplorer.GetCurrentAccessor());
				}
			}
		}

		[Fact]
		public void Quit_DestroysTheManagers_AndUnhooksTheWrappers()
		{
			using (var h = new AddinHarness())
			{
				var wexplorer = h.Logic.ExplorersManager.Find(h.Explorer);
				// Quit sets both managers, the current explorer and the session to null.
				h.App.RaiseQuit();
				Assert.Null(h.Logic.ExplorersManager);
				Assert.Null(h.Logic.InspectorsManager);
				Assert.Null(h.Logic.CurrentExplorer);
				Assert.Null(h.Logic.OutlookSession);
				// Once the wrapper is unhooked, a selection made after quit no longer reaches it,
				// so it gets no accessor.
				h.Explorer.Select(AddinTests.Receive(h, "After quit"));
				Assert.Null(wexplorer.SelectedAccessor);
				// A new start builds new managers.
				using (var h2 = h.Restart())
				{
					Assert.NotNull(h2.Logic.ExplorersManager.Find(h2.Explorer));
				}
			}
		}

		[Fact]
		public void ItemAccessors_ReadAddressesSubjectBodyAttachmentsAndHeaders()
		{
			using (var h = new AddinHarness())
			{
				var mail = AddinTests.Receive(h, "Quarterly report", to: "alice@example.com; Dave <dave@example.org>",
					cc: "erin@example.com", body: "Numbers inside", attachments: new[] { "report.pdf", "data.csv" },
					headers: new Dictionary<string, string> { { "X-Project", "Apollo" } });
				mail.BCC = "Frank <frank@example.net>";
				// This is a managing accessor built straight from the mail with every option
				// false, without any explorer or inspector.
				var item = h.Logic.CreateManagingAccessor(mail, false, false, false, false, false);

				// From is read as the sender's name followed by the address in parentheses.
				Assert.Equal("Carol (carol@example.net)", item.From);
				// The To text is split at ';'. A display name in front of an angle-bracketed
				// address goes to Name, and the address alone goes to Mail.
				Assert.Equal(new[] { "alice@example.com", "dave@example.org" }, item.ToList.Select(a => a.Mail));
				Assert.Equal("Dave", item.ToList[1].Name);
				Assert.Equal(new[] { "erin@example.com" }, item.CcList.Select(a => a.Mail));
				Assert.Equal(new[] { "frank@example.net" }, item.BccList.Select(a => a.Mail));
				Assert.Equal("Quarterly report", item.Subject);
				Assert.Equal("Numbers inside", item.Body);
				Assert.Equal(new[] { "report.pdf", "data.csv" }, item.AttachFiles.Select(a => a.FileName));
				Assert.True(item.existsHeader("X-Project"));
				Assert.False(item.existsHeader("X-Missing"));
				// Header lookup ignores case, and the value is trimmed before it is compared.
				Assert.Equal("Apollo", item.GetHeaderValue("x-project").Trim());
				Assert.Equal("Apollo", item.LoadExtraHeader("X-Project"));
				Assert.True(item.IsValidAccount);

				// CreateAccessor builds an accessor from a type name given as a string.
				Assert.IsType<ItemEventAccessor>(h.Logic.CreateAccessor("ItemEventAccessor", mail, false, false, false, false, false));
				// CreateThreadIndex(20) returns Base64, and its decoded UTF-8 text starts with
				// '<'.
				Assert.StartsWith("<", Encoding.UTF8.GetString(Convert.FromBase64String(item.CreateThreadIndex(20))));
				// A new recipient list shows in the To text and the size read before.
				ulong size = item.MailSize;
				item.ToList = item.CcList;
				Assert.Contains("erin@example.com", item.To);
				Assert.NotEqual(size, item.MailSize);
			}
		}

		[Fact]
		public void Recipients_AreResolvedAndSortedIntoGroupAndOutsideDomains()
		{
			using (var h = new AddinHarness())
			{
				var mail = AddinTests.Receive(h, "Plan", to: "alice@example.com; Dave <dave@sub.example.com>; Erin <erin@notexample.com>");
				var item = h.Logic.CreateManagingAccessor(mail, false, false, false, false, false);
				var list = new List<MailAddressDetail>();
				var outside = new List<string>();
				int insiders = 0, outsiders = 0;
				// The group domain is "example.com". The exact domain and "sub.example.com" both
				// count as inside (2 in total). "notexample.com" counts as outside (1) even though
				// it ends with the same letters, so only whole domain labels match. Only the
				// outside domains are gathered into the list.
				item.analyzeRecipients(mail.Recipients, 1, ref list, ref insiders, ref outsiders, new List<string> { "example.com" }, ref outside);
				Assert.Equal(2, insiders);
				Assert.Equal(1, outsiders);
				Assert.Equal(new[] { "notexample.com" }, outside);

				// A recipient with no address of its own is resolved from its display name.
				string address = null, name = null;
				// This recipient carries its address only as its name, and its address field is
				// null.
				Assert.True(MailAddressDetail.GetSmtpAddress(new StandInRecipient(h.App, "frank@example.net", null, 1), ref address, ref name));
				Assert.Equal("frank@example.net", address);
				// Contacts that no entry identifies still get their own ids.
				Assert.NotEqual(new ContactDetail(h.Logic, (AddressEntry)null).Id, new ContactDetail(h.Logic, (AddressEntry)null).Id);
			}
		}

		[Theory]
		[InlineData("Re: =?UTF-8?B?5pel5pys?= =?UTF-8?B?6Kqe?= news", "Re: 日本語 news")]
		[InlineData("Quiz: what?why?B?who!", "Quiz: what?why?B?who!")]
		public void MailSubject_EncodedWordsAreDecodedInPlace(string subject, string decoded)
		{
			Assert.Equal(decoded, Globals.DecodeMailSubject(subject));
		}
	}
}
