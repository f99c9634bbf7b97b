// The dialogs' own logic, without showing them (the dialogs themselves are checked by use under the host).
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using SsAddin;
using SsAddin.Forms.Filter;
using Xunit;
using static Addin.Tests.AddinHarness;
using static Addin.Tests.AddinTests;

namespace Addin.Tests
{
	/// <summary>
	/// Tests in the same named xUnit collection never run in parallel with one another.
	/// </summary>
	[Collection(AddinHarness.Collection)]
	public class FormsTests
	{
		[Fact]
		public void LogViewer_FilteringEntry_GivesTheMailAndItsFolder()
		{
			using (var h = new AddinHarness())
			{
				var projects = h.Folder(0, "Projects");
				h.AddRule(0, false, projects, Cond("Subject", "report"));
				Receive(h, "Report, monthly");
				// Only the last line that carries the filter signature is parsed, and its '\r' is
				// trimmed so that a CRLF line ending does not reach the parser's last field.
				string line = h.FilteringLog.Split('\n').Last(l => l.Contains(BizLogic.FILTER_LOG_SIGNATURE)).TrimEnd('\r');
				// ParseLine is passed the subject and destination labels that it looks for in the
				// line.
				var entry = FormLogViewer.ParseLine(line, "Subject: ", "Destination folder: ");
				// The rule moved the one received mail into Projects, so that folder holds exactly
				// one mail, and the entry's id must be that mail's id.
				Assert.Equal(projects.ItemList.OfType<MailItem>().Single().EntryID, entry.ItemEntryId);
				Assert.Equal(projects.EntryID, entry.FolderEntryId);
				Assert.Equal("Report, monthly", entry.Subject);
				Assert.Equal(projects.FullFolderPath, entry.Destination);
			}
		}

		[Theory]
		[InlineData("2026-01-02 03:04:05\tELOG_WARNING\tMail item filter canceled by rule count", true)]
		[InlineData("not a log line", false)]
		public void LogViewer_OtherLines_HaveNoIds(string line, bool listed)
		{
			var entry = FormLogViewer.ParseLine(line, "Subject: ", "Destination folder: ");
			// A well-formed log line with no mail in it still gives an entry, with a level and
			// null ids. Text that is not a log line gives null.
			Assert.Equal(listed, entry != null);
			Assert.Null(entry?.ItemEntryId);
			if (listed) Assert.Equal("ELOG_WARNING", entry.Level);
		}

		[Fact]
		public void FilteringManager_EditsCopies_OkSavesThem()
		{
			using (var h = new AddinHarness())
			{
				h.AddRule(0, false, h.Folder(0, "Projects"), Cond("Subject", "report"));
				var accounts = h.Logic.AccountsManager.AccountList;
				// CopyRules hands back copies, so editing them leaves the live rules untouched
				// until SaveRules; the assertion below checks this.
				var copies = FormFilteringManager.CopyRules(accounts, h.Logic.Logger);
				string inbox = h.Rules(0).Inbox.EntryID;
				// The copies follow the order of the account list. The rule is the one keyed by
				// the folder that has the inbox's EntryID.
				var target = copies[accounts.IndexOf(h.Rules(0))].FilterRules.Single(r => r.Key.EntryID == inbox).Value.TargetFolders.Single();
				target.Name = "Edited";
				Assert.Equal("Projects", h.TriggerRule(0, false).TargetFolders.Single().Name); // Cancel keeps the rules
				Assert.True(FormFilteringManager.SaveRules(accounts, copies, h.Logic.Logger));
				// Restart reads the rules back from storage, which shows that SaveRules wrote
				// them.
				using (var h2 = h.Restart())
				{
					Assert.Equal("Edited", h2.TriggerRule(0, false).TargetFolders.Single().Name);
				}
			}
		}

		[Theory]
		[InlineData("", false)]
		[InlineData("example.com", true)]
		public void CrossFilter_RefusesAnEmptyMatchText(string text, bool accepted)
		{
			Assert.Equal(accepted, FormXrossFilter.CanAccept(text));
		}
	}
}
