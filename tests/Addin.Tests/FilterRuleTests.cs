// The rules the filter rests on (BizLogic.doFilter and the rule files), run by new mail arriving in Alice's Inbox.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using RennoVel.BizFilter;
using Seal.Collections;
using Xunit;
using static Addin.Tests.AddinHarness;
using static Addin.Tests.AddinTests;
using M = RennoVel.BizFilter.EStrMatchType;
using C = RennoVel.BizFilter.EStrComparisonType;

namespace Addin.Tests
{
	/// <summary>
	/// Shares the harness's collection, so these tests never run alongside the other add-in tests.
	/// </summary>
	[Collection(AddinHarness.Collection)]
	public class FilterRuleTests
	{
		/// <summary>
		/// Each case puts one condition on an Inbox target for Projects and delivers the same mail;
		/// the last argument says whether the mail must end up in Projects.
		/// </summary>
		[Theory]
		// text: partial, whole and word comparison, ignore case
		[InlineData("Subject", "report", M.STRING, C.PARTIAL_MATCH, true, false, true)]
		[InlineData("Subject", "report", M.STRING, C.PARTIAL_MATCH, false, false, false)]
		[InlineData("Subject", "monthly report", M.STRING, C.PERFECT_MATCH, true, false, true)]
		[InlineData("Subject", "Report", M.STRING, C.PERFECT_MATCH, true, false, false)]
		[InlineData("Subject", "Report", M.STRING, C.WORD, true, false, true)]
		[InlineData("Subject", "port", M.STRING, C.WORD, true, false, false)]
		// the keys
		[InlineData("Body", "attached", M.STRING, C.PARTIAL_MATCH, true, false, true)]
		[InlineData("AttachFileName", "invoice.pdf", M.STRING, C.PERFECT_MATCH, true, false, true)]
		[InlineData("X-Priority", "1", M.STRING, C.PERFECT_MATCH, true, false, true)]
		[InlineData("AllHeaders", "X-Priority", M.STRING, C.PARTIAL_MATCH, true, false, true)]
		[InlineData("To", "alice@example.com", M.MAILADDRESS, C.PARTIAL_MATCH, true, false, true)]
		[InlineData("Cc", "frank@example.org", M.MAILADDRESS, C.PARTIAL_MATCH, true, false, true)]
		// address, domain and host
		[InlineData("From", "carol@mail.example.net", M.MAILADDRESS, C.PARTIAL_MATCH, true, false, true)]
		[InlineData("From", "arol@mail.example.net", M.MAILADDRESS, C.PARTIAL_MATCH, true, false, false)]
		[InlineData("From", "carol@mail.example.ne", M.MAILADDRESS, C.PARTIAL_MATCH, true, false, false)]
		[InlineData("From", "example.net", M.DOMAIN, C.PARTIAL_MATCH, true, false, true)]
		[InlineData("From", "@mail.example.net", M.DOMAIN, C.PARTIAL_MATCH, true, false, true)]
		[InlineData("From", "ample.net", M.DOMAIN, C.PARTIAL_MATCH, true, false, false)]
		[InlineData("From", "mail.example.net", M.HOST, C.PARTIAL_MATCH, true, false, true)]
		[InlineData("From", "example.net", M.HOST, C.PARTIAL_MATCH, true, false, false)]
		// not-exist
		[InlineData("Subject", "invoice", M.STRING, C.PARTIAL_MATCH, true, true, true)]
		[InlineData("Subject", "report", M.STRING, C.PARTIAL_MATCH, true, true, false)]
		[InlineData("Reply-To", "x", M.STRING, C.PARTIAL_MATCH, true, true, true)]
		public void Condition_MatchesAsItsTypeSays(string key, string text, M match, C comparison, bool ignoreCase, bool notExist, bool filed)
		{
			using (var h = new AddinHarness())
			{
				h.AddRule(0, false, h.Folder(0, "Projects"), Cond(key, text, match, comparison, ignoreCase, notExist));
				// The cases are built on this mail. "report" matches partially only when case is
				// ignored, a whole match needs the full subject, and a word match takes "Report"
				// but not "port". Cutting the address or its domain mid-label fails, a host needs
				// its first label, and not-exist holds for absent text or a missing Reply-To
				// header.
				Receive(h, "Monthly Report", from: "Carol <carol@mail.example.net>", cc: "frank@example.org",
					body: "see the attached file", attachments: new[] { "invoice.pdf" },
					headers: new Dictionary<string, string> { { "X-Priority", "1" } });
				// Both folders are counted, so a mail that is lost or duplicated fails the case.
				Assert.Equal(filed ? 1 : 0, Subjects(h.Folder(0, "Projects")).Count);
				Assert.Equal(filed ? 0 : 1, Subjects(h.Accounts[0].Inbox).Count);
			}
		}

		[Theory]
		[InlineData("Urgent: call", "dave@example.org", true)]   // the first alternative
		[InlineData("Monthly report", "carol@example.net", true)] // the second, narrowed by its child
		[InlineData("Lunch", "carol@example.net", false)]         // parent without its child
		[InlineData("Monthly report", "dave@example.org", false)] // child without its parent
		public void ConditionTree_SiblingsAreAlternatives_ChildrenNarrow(string subject, string from, bool filed)
		{
			using (var h = new AddinHarness())
			{
				// The two top conditions are siblings, and either one files the mail.
				var target = h.AddRule(0, false, h.Folder(0, "Projects"), Cond("Subject", "urgent"), Cond("From", "example.net", M.DOMAIN));
				var child = Cond("Subject", "report");
				// ChildElements[1] is the domain condition; its new child makes that alternative
				// also require "report" in the subject, so "Lunch" from that domain fails, as does
				// "Monthly report" from another domain.
				target.TopCondition.ChildElements[1].Add(new STreeElement(child.DisplayName) { Value = child });
				Receive(h, subject, from: from);
				Assert.Equal(filed ? 1 : 0, Subjects(h.Folder(0, "Projects")).Count);
			}
		}

		[Theory]
		[InlineData(false, false)]
		[InlineData(true, false)]
		[InlineData(false, true)]
		public void Action_MoveOrCopy_AndMarkAsRead(bool copy, bool opened)
		{
			using (var h = new AddinHarness())
			{
				var target = h.AddRule(0, false, h.Folder(0, "Projects"), Cond("Subject", "report"));
				// DoCopy leaves the original in the Inbox; Opened marks the filed mail as read.
				// The cases cover move, copy, and move marked read.
				target.DoCopy = copy;
				target.Opened = opened;
				Receive(h, "report");
				var filed = h.Folder(0, "Projects").ItemList.OfType<MailItem>().Single();
				Assert.Equal(!opened, filed.UnRead);
				Assert.Equal(copy ? 1 : 0, Subjects(h.Accounts[0].Inbox).Count);
			}
		}

		[Theory]
		[InlineData(true)]  // the first target matches but is disabled
		[InlineData(false)] // the first target does not match
		public void Unlicensed_OnlyTheFirstTargetIsTried_DisabledSkipped(bool firstDisabled)
		{
			using (var h = new AddinHarness())
			{
				// Unlicensed, only one target is tried, so the Projects target is never reached;
				// whether the first target is disabled or simply does not match, the mail stays
				// and the log records the rule-count cancellation.
				h.AddRule(0, false, h.Folder(0, "News"), Cond("Subject", firstDisabled ? "report" : "nothing")).Disabled = firstDisabled;
				h.AddRule(0, false, h.Folder(0, "Projects"), Cond("Subject", "report"));
				Receive(h, "report");
				Assert.Equal(new[] { "report" }, Subjects(h.Accounts[0].Inbox));
				Assert.Contains("Mail item filter canceled by rule count", h.FilteringLog);
			}
		}

		[Fact]
		public void TargetFolderGoneFromItsPath_MailStaysAndIsLogged()
		{
			using (var h = new AddinHarness())
			{
				var projects = h.Folder(0, "Projects");
				// The target is a subfolder of Projects; renaming Projects leaves the rule's
				// stored path pointing nowhere, so the mail stays and the failure is logged.
				h.AddRule(0, false, projects.AddFolder("2026"), Cond("Subject", "report"));
				projects.Name = "Work"; // the rule keeps the old path
				Receive(h, "report");
				Assert.Equal(new[] { "report" }, Subjects(h.Accounts[0].Inbox));
				Assert.Contains("Cannot find target folder", h.FilteringLog);
			}
		}

		[Fact]
		public void RegularExpression_NamedGroupFillsTheSubFolder()
		{
			using (var h = new AddinHarness())
			{
				// The named group captures the word in brackets, and "<project>" in SubFolder
				// becomes that capture; Single() shows the second mail reused the folder the first
				// one created.
				var cond = Cond("Subject", @"\[(?<project>\w+)\]");
				cond.RegExp = true;
				h.AddRule(0, false, h.Folder(0, "Projects"), cond).SubFolder = "<project>";
				Receive(h, "[Apollo] kickoff");
				Receive(h, "[Apollo] minutes");
				var sub = h.Folder(0, "Projects").Folders.Cast<MAPIFolder>().Single();
				Assert.Equal("Apollo", sub.Name);
				Assert.Equal(2, Subjects(sub).Count);
			}
		}

		[Fact]
		public void RuleFile_SavedAndLoadedBack()
		{
			using (var h = new AddinHarness())
			{
				// Awkward values (not-exist, case-sensitive, "&", "/", "<" and ">", all flags
				// true, Flags 5, a nested child) must survive a save and load unchanged, as
				// compared through Describe.
				var parent = Cond("From", "example.net", M.DOMAIN, C.WORD, notExist: true);
				var target = h.AddRule(0, true, h.Folder(0, "News"), parent, Cond("To", "bob", M.HOST, C.PERFECT_MATCH, ignoreCase: false));
				target.TopCondition.FirstChild.Add(new STreeElement("child") { Value = Cond("Subject", "a/b <c>") });
				target.Name = "Family & friends";
				target.DoCopy = target.Opened = target.Disabled = true;
				target.Flags = 5;
				target.SubFolder = "<x>";
				string before = Describe(target);
				Assert.True(h.Rules(0).AccountRule.Save(h.Logic.Logger));
				using (var h2 = h.Restart())
				{
					// Only the Sent Items rule got a target, so the Inbox rule must load empty.
					Assert.Empty(h2.TriggerRule(0, false).TargetFolders);
					Assert.Equal(before, Describe(h2.TriggerRule(0, true).TargetFolders.Single()));

					// A rule file that cannot be written leaves its edits marked unsaved.
					var rules = h2.Rules(0).AccountRule;
					h2.TriggerRule(0, false).Changed = true;
					string file = rules.RuleFileName(h2.Rules(0).Inbox.EntryID);
					File.Delete(file);
					// A directory in place of the rule file makes the write fail, so Save must
					// return false and leave Changed set.
					Directory.CreateDirectory(file);
					Assert.False(rules.Save(h2.Logic.Logger));
					Assert.True(rules.Changed);
				}
			}
		}

		/// <summary>
		/// Flattens a target and its whole condition tree into one string, so a single equality
		/// check compares before and after loading.
		/// </summary>
		static string Describe(_TargetFolder t) =>
			string.Join("|", t.Name, t.EntryID, t.FolderPath, t.DoCopy, t.Opened, t.Disabled, t.Flags, t.SubFolder, Describe(t.TopCondition.FirstChild));

		static string Describe(STreeElement e)
		{
			var parts = new List<string>();
			// Walks the siblings in order and recurses into each one's first child; the
			// parentheses keep the nesting visible, so a change in tree shape changes the string.
			for (; e != null; e = e.NextSibling)
			{
				var c = (_Condition)e.Value;
				parts.Add($"{string.Join("/", c.Keys)}:{c.Text}:{c.MatchType}:{c.ComparisonType}:{c.IgnoreCase}:{c.NotExist}:{c.RegExp}({Describe(e.HasChild ? e.FirstChild : null)})");
			}
			return string.Join(",", parts);
		}
	}
}
