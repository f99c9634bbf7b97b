// The add-in's jobs (PLAN "The jobs"), run through ThisAddIn over the Outlook stand-in, unlicensed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;
using RennoVel;
using RennoVel.BizFilter;
using Seal.DesignPattern;
using Seal.Slogger;
using SsAddin;
using SsAddin.Logic;
using SsAddin.Logic.Filter;
using SsAddin.Ribbons;
using Xunit;

namespace Addin.Tests
{
	/// <summary>
	/// Every harness overwrites the same environment variables and the add-in's static flags, so
	/// these tests share the harness's collection and run one after another, never alongside the
	/// other add-in tests.
	/// </summary>
	[Collection(AddinHarness.Collection)]
	public class AddinTests
	{
		/// <summary>
		/// Returns only the mail items' subjects, sorted, so that assertions compare which mails a
		/// folder holds regardless of the order they arrived or were filed in.
		/// </summary>
		internal static List<string> Subjects(MAPIFolder folder) =>
			((OutlookStandIn.StandInFolder)folder).ItemList.OfType<MailItem>().Select(m => m.Subject).OrderBy(s => s).ToList();

		/// <summary>
		/// Delivers one mail to the first account through the application object; the tests expect
		/// the add-in's filter to have acted on it by the time this returns, and the defaults give
		/// a sender belonging to neither account.
		/// </summary>
		internal static MailItem Receive(AddinHarness h, string subject, string from = "Carol <carol@example.net>",
			string to = "alice@example.com", string cc = null, string body = "", string[] attachments = null,
			IDictionary<string, string> headers = null) =>
			h.App.Receive(h.Accounts[0], from, to, cc, subject, body, attachments, headers);

		/// <summary>
		/// The tests read WorkerResult right after this call, so they depend on Run finishing its
		/// work before it returns.
		/// </summary>
		internal static void Run(MessageWorker worker) => worker.Run();

		[Fact]
		public void Start_CreatesFolders_RefusesLicence_ShowsRibbonGroups()
		{
			// TagDefinitions is static and outlives a harness, so the group is hidden first; a
			// later getVisible of "True" then proves the start itself made it visible.
			TagDefinitions.FilterExplorerGroup.Status.Visible = false; // the start must show it again
			using (var h = new AddinHarness())
			{
				var logic = h.Logic;
				// The data folder must lie under the harness's temporary root, showing that the
				// environment variables set by the harness decide where the add-in keeps its
				// files.
				Assert.StartsWith(h.DataRoot, logic.AppDataPath);
				Assert.True(Directory.Exists(Path.Combine(logic.AppDataPath, "logs")));
				// The harness creates two accounts, so exactly two folders are expected under
				// Filters.
				Assert.Equal(2, Directory.GetDirectories(Path.Combine(logic.AppDataPath, "Filters")).Length); // one per account
				Assert.True(File.Exists(Path.Combine(logic.AppDataPath, "addin.local")));
				Assert.True(BizLogic.LogicInitialized);
				// The licence checker's Check always returns false, so both the licence captured
				// at start and a fresh check are disabled, and the limits asserted next are the
				// unlicensed ones: one rule and no regular expressions.
				Assert.False(BizLogic.InitialLicenseInfo.Enabled);
				Assert.False(logic.CheckLicense().Enabled);
				Assert.Equal(1, BizLogic.MAX_RULES);
				Assert.False(BizLogic.ENABLE_REGEXP);
				// Ribbon_Load handed the counting UI to the add-in, so any count above zero shows
				// the start invalidated the ribbon at least once.
				Assert.True(h.RibbonUI.Invalidated > 0);

				// The host reads the ribbon XML and calls the callbacks it names.
				var ui = XDocument.Parse(h.Ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
				// Finds the callback named by the element's attribute on BizRibbon by reflection
				// and calls it with a control built from the element's id and tag, as the host
				// would; Convert.ToString turns a bool result into "True" or "False".
				string Call(XElement e, string attribute) =>
					Convert.ToString(typeof(BizRibbon).GetMethod(e.Attribute(attribute).Value).Invoke(h.Ribbon,
						new object[] { new AddinHarness.Control((string)e.Attribute("id"), (string)e.Attribute("tag")) }));
				// LocalName ignores the customUI namespace; ToDictionary throws on a repeated id,
				// so duplicate group ids would fail the test here.
				var groups = ui.Descendants().Where(e => e.Name.LocalName == "group").ToDictionary(e => (string)e.Attribute("id"));
				// Labels are the English ones, because the harness defaults the UI language to
				// 1033.
				foreach (var (id, label) in new[] { ("groupFilterExplorer", "Filter"), ("groupAbout", "Other") })
				{
					Assert.Equal("True", Call(groups[id], "getVisible"));
					Assert.Equal(label, Call(groups[id], "getLabel"));
				}
				var manager = ui.Descendants().First(e => (string)e.Attribute("id") == "btnExplorerFilteringManager");
				Assert.Equal("True", Call(manager, "getVisible"));
				Assert.Equal("Filtering manager", Call(manager, "getLabel"));
			}
		}

		[Fact]
		public void NewMail_IsFiledByTheSavedRule_AndLogged()
		{
			using (var h = new AddinHarness())
			{
				// The target exists only in memory until Save writes the account's rule file;
				// without the save, the restarted add-in would start with no targets.
				h.AddRule(0, false, h.Folder(0, "Projects"), AddinHarness.Cond("Subject", "report"));
				Assert.True(h.Rules(0).AccountRule.Save(h.Logic.Logger));
				// Restart quits the first add-in and starts another on the same data folder, so
				// the rule can reach the second add-in only through its saved file.
				using (var h2 = h.Restart()) // the rule comes back from its file at the next start
				{
					// Cond defaults to a partial, case-ignoring match, so only "Monthly report"
					// contains "report" and moves; "Lunch" stays in the Inbox.
					Receive(h2, "Monthly report");
					Receive(h2, "Lunch");
					var projects = h2.Folder(0, "Projects");
					Assert.Equal(new[] { "Monthly report" }, Subjects(projects));
					Assert.Equal(new[] { "Lunch" }, Subjects(h2.Accounts[0].Inbox));
					var filed = (MailItem)projects.ItemList[0];
					// The EntryID is read from the item now in Projects, and the log line must
					// join the signature, that item's EntryID and the folder's EntryID with ", ".
					Assert.Contains(string.Join(", ", BizLogic.FILTER_LOG_SIGNATURE, filed.EntryID, projects.EntryID), h2.FilteringLog);
				}
			}
		}

		[Fact]
		public void SentMail_IsFiledByTheSentItemsRule()
		{
			using (var h = new AddinHarness())
			{
				// sent: true attaches the target to the Sent Items rule, and the condition
				// compares the To field as a mail address.
				h.AddRule(0, true, h.Folder(0, "Archive"), AddinHarness.Cond("To", "dave@example.org", EStrMatchType.MAILADDRESS));
				h.App.Send(h.Accounts[0], "dave@example.org", null, null, "Offer", "");
				h.App.Send(h.Accounts[0], "erin@example.org", null, null, "Other", "");
				Assert.Equal(new[] { "Offer" }, Subjects(h.Folder(0, "Archive")));
				Assert.Equal(new[] { "Other" }, Subjects(h.Accounts[0].SentItems));
			}
		}

		[Fact]
		public void YieldFilter_FilesTheSelectedMails()
		{
			using (var h = new AddinHarness())
			{
				// The mails arrive before the rule exists, so all three stay in the Inbox and only
				// the yield filter below can file them.
				var mails = new object[] { Receive(h, "report 1"), Receive(h, "Lunch"), Receive(h, "report 2") };
				h.AddRule(0, false, h.Folder(0, "Projects"), AddinHarness.Cond("Subject", "report"));
				h.Explorer.Select(mails);
				// The selection lies in the Inbox, a trigger folder, so the yield filter must be
				// offered before the worker is built.
				Assert.True(h.Logic.isEnableYieldFilter(h.Explorer.Selection));
				var worker = new YieldFilter(h.Logic, h.Explorer.Selection);
				Run(worker);
				Assert.Equal(EWorkerResult.SUCCESS, worker.WorkerResult);
				Assert.Equal(new[] { "report 1", "report 2" }, Subjects(h.Folder(0, "Projects")));
				Assert.Equal(new[] { "Lunch" }, Subjects(h.Accounts[0].Inbox));
			}
		}

		[Fact]
		public void YieldFilter_CannotFilterOutsideTriggerFolders()
		{
			using (var h = new AddinHarness())
			{
				h.AddRule(0, false, h.Folder(0, "Projects"), AddinHarness.Cond("Subject", "report"));
				var mail = Receive(h, "report");
				// Archive has no trigger rule of its own; a selection made there must be refused
				// by isEnableYieldFilter.
				var moved = (MailItem)mail.Move(h.Folder(0, "Archive"));
				h.Explorer.SelectFolder(h.Folder(0, "Archive"));
				h.Explorer.Select(moved);
				Assert.False(h.Logic.isEnableYieldFilter(h.Explorer.Selection));
			}
		}

		[Fact]
		public void CrossFilter_InsertsSavedRulesFirst_AndFilesInboxAndSentItems()
		{
			using (var h = new AddinHarness())
			{
				var projects = h.Folder(0, "Projects");
				Receive(h, "Hello");
				Receive(h, "Other", from: "dave@example.org");
				h.App.Send(h.Accounts[0], "carol@example.net", null, null, "Re: Hello", "");
				// This Inbox target exists before the cross rule is inserted; after the restart it
				// must come second, behind the inserted one.
				h.AddRule(0, false, h.Folder(0, "News"), AddinHarness.Cond("Subject", "Hello"));
				// A user folder that is not yet a target accepts a cross filter, while the Inbox,
				// a trigger folder, does not.
				Assert.True(h.Logic.isEnableXrossFilter(projects));
				Assert.False(h.Logic.isEnableXrossFilter((Folder)h.Accounts[0].Inbox)); // "Cannot execute cross filter"

				var info = h.Rules(0);
				// Arguments for the private insertXrossRule; Invoke copies out and ref results
				// back into this array, which is how args[8] and args[9] yield the two targets it
				// created for the worker.
				var args = new object[] { info, new _FolderInfo(projects), "Carol", false, false, true,
					EStrMatchType.MAILADDRESS, "carol@example.net", null, null, null };
				Assert.True((bool)typeof(BizLogic).GetMethod("insertXrossRule", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(h.Logic, args));
				// Once Projects is a target, a second cross filter on it is refused.
				Assert.False(h.Logic.isEnableXrossFilter(projects)); // now a target
				// Runs only the two new targets over the mail already in the Inbox and Sent Items;
				// the unrelated sender's mail must stay, and the filed ones must end up read.
				var worker = new CrossFilter(h.Logic, info, (_TargetFolder)args[8], (_TargetFolder)args[9]);
				Run(worker);
				Assert.Equal(EWorkerResult.SUCCESS, worker.WorkerResult);
				Assert.Equal(new[] { "Hello", "Re: Hello" }, Subjects(projects));
				Assert.All(projects.ItemList.OfType<MailItem>(), m => Assert.False(m.UnRead));
				Assert.Equal(new[] { "Other" }, Subjects(h.Accounts[0].Inbox));

				using (var h2 = h.Restart())
				{
					// The first target of both trigger rules must point at Projects under the
					// given name, matching on From for the Inbox and on To for Sent Items.
					foreach (var (sent, key) in new[] { (false, "From"), (true, "To") })
					{
						var first = h2.TriggerRule(0, sent).TargetFolders[0];
						Assert.Equal(projects.EntryID, first.EntryID);
						Assert.Equal("Carol", first.Name);
						Assert.Equal(key, ((_Condition)first.TopCondition.FirstChild.Value).Keys.Single());
					}
					// The earlier News target was never saved by the test, yet it is back after
					// the restart, so inserting the cross rule must have written the rule file.
					Assert.Equal(2, h2.TriggerRule(0, false).TargetFolders.Count);
				}
			}
		}

		[Fact]
		public void Locale_StoredSettingIsUsedAtTheNextStart()
		{
			using (var h = new AddinHarness())
			{
				// The key must match the translation table exactly; under English, tr returns it
				// unchanged.
				const string text = "Cannot filter this selecttion";
				Assert.Equal(1033u, h.Logic.Lcid); // Auto follows Outlook's UI language (English here)
				Assert.Equal(text, h.Logic.tr(text));
				// The locale is written to the local settings, but Lcid keeps the start value
				// until the add-in is started again.
				h.Logic.addinLocalSettings.Data.Option.Locale = Seal.STranslator.ELocale.Japanese;
				Assert.True(h.Logic.addinLocalSettings.Write());
				Assert.Equal(1033u, h.Logic.Lcid); // not before the next start
				using (var h2 = h.Restart())
				{
					Assert.Equal(1041u, h2.Logic.Lcid);
					// 1041 is Japanese, so both the message and the group label now come back
					// translated and differ from the English text.
					Assert.NotEqual(text, h2.Logic.tr(text));
					Assert.NotEqual("Filter", h2.Ribbon.getGroupText(new AddinHarness.Control("groupFilterExplorer")));
				}
			}
		}

		[Fact]
		public void LogLevel_StoredSettingDrivesTheLogger()
		{
			using (var h = new AddinHarness())
			{
				// At the default WARNING level the first debug line is dropped, so after the
				// restart at DEBUG only the second line appears in the log.
				Assert.Equal(ELogLevel.ELOG_WARNING, h.Logic.Logger.LogLevel);
				h.Logic.DebugLog("debug line one");
				h.Logic.addinLocalSettings.Data.Option.LogLevel = ELogLevel.ELOG_DEBUG;
				Assert.True(h.Logic.addinLocalSettings.Write());
				using (var h2 = h.Restart())
				{
					Assert.Equal(ELogLevel.ELOG_DEBUG, h2.Logic.Logger.LogLevel);
					h2.Logic.DebugLog("debug line two");
					// ReadShared is used because the logger may still hold the file open; the line
					// is expected as a tab, the level name, a tab and the message.
					string log = AddinHarness.ReadShared(h2.Logic.LogFile);
					Assert.DoesNotContain("debug line one", log);
					Assert.Contains("\tELOG_DEBUG\tdebug line two", log);
				}
			}
		}

		[Fact]
		public void ItemHeaders_AreSavedAndLoadedOnTheItem()
		{
			using (var h = new AddinHarness())
			{
				var item = h.Logic.CreateManagingAccessor(Receive(h, "Hi"), false, false, false, false, false);
				// Three fields are set and two are left at their defaults; the loaded header
				// prints all five comma-separated, with booleans as 1 or 0, giving "1,22,0,0,1".
				new MailItemInfoHeader(h.Logic) { IgnoreItemSend = true, Warnings = 22, PassMail = true }.Save(item);
				var info = new MailItemInfoHeader(h.Logic);
				info.Load(item);
				Assert.Equal("1,22,0,0,1", info.ToString());

				new MailerAddinHeader(h.Logic).Save(item);
				Assert.Equal("SsAddin " + h.Logic.AddinVersion, item.LoadExtraHeader(MailerAddinHeader.Header));
			}
		}

		[Fact]
		public async System.Threading.Tasks.Task Settings_WrittenReadBackAndMigrated_SyncRefusedUnlicensed()
		{
			using (var h = new AddinHarness())
			{
				int version = AddinLogic.ProductInformation.SettingsVersion;
				Assert.True(version > 0);
				Assert.Equal(version, h.Logic.addinLocalSettings.Data.Option.SettingsVersion); // migrated from a fresh 0
				// The copy constructor must yield a separate object: changing the copy's level
				// leaves the live settings at WARNING.
				new AddinLocalSetting(h.Logic.addinLocalSettings.Data).Option.LogLevel = ELogLevel.ELOG_DEBUG; // a copy is apart
				Assert.Equal(ELogLevel.ELOG_WARNING, h.Logic.addinLocalSettings.Data.Option.LogLevel);
				// An older version is written without raising change events; after the restart it
				// is back at the current version, showing migration runs when the settings load.
				h.Logic.addinLocalSettings.Data.Option.SettingsVersion = version - 1;
				Assert.True(h.Logic.addinLocalSettings.WriteNoInvoke());

				var shared = h.Logic.globalSettings;
				// Writing the locked shared settings must create the ".external" file in the
				// add-in's data folder.
				shared.Data.SettingLock.Lockable = shared.Data.SettingLock.Locked = true;
				shared.Data.SettingLock.LastUpdate = new DateTime(2024, 5, 6);
				Assert.True(shared.Write());
				Assert.True(File.Exists(Path.Combine(h.Logic.AppDataPath, h.Logic.AddinFileNode + ".external")));
				// Unlicensed, all three server calls return false.
				Assert.False(await shared.CheckNeedUpdate(h.Logic));
				Assert.False(await shared.SaveToServer(h.Logic, shared.Data));
				Assert.False(await shared.ReadFromServer(h.Logic));

				using (var h2 = h.Restart())
				{
					Assert.Equal(version, h2.Logic.addinLocalSettings.Data.Option.SettingsVersion);
					var back = h2.Logic.globalSettings;
					Assert.Equal(new DateTime(2024, 5, 6), back.Data.SettingLock.LastUpdate);
					Assert.True(back.Data.SettingLock.Locked);
					// With no licence, this call must report a change and clear both Lockable and
					// Locked.
					Assert.True(back.UpdateLicenseSettings(h2.Logic.CheckLicense())); // a lock without a licence is dropped
					Assert.False(back.Data.SettingLock.Lockable || back.Data.SettingLock.Locked);
				}
			}
		}
	}
}
