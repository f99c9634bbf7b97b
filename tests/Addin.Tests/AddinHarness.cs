// AddinHarness: loads the add-in over the Outlook stand-in exactly as the host does, for the add-in tests.
//
//   using (var h = new AddinHarness())          // fresh temporary application-data folder
//   {
//       h.App, h.Accounts[0..1], h.Explorer      // stand-in Outlook: two accounts, explorer on the first Inbox
//       h.Addin, h.Ribbon, h.Logic               // ThisAddIn, its BizRibbon, its BizLogic
//       h.Folder(0, "Projects")                  // a user folder of an account (Projects, News, Archive under the root)
//       h.Rules(0)                               // the account's AccountRuleInformation, rules loaded (LazyLoad)
//       h.TriggerRule(0, sent)                   // its _FolderRule for the Inbox (sent: false) or Sent Items (sent: true)
//       h.AddRule(0, false, h.Folder(0, "Projects"), AddinHarness.Cond("Subject", "report"))
//                                                // appends a target (with one OR-alternative per condition) to the
//                                                // Inbox (sent: false) or Sent Items (sent: true) rule, in memory
//       h.FilteringLog                           // text of logs/Filtering.log ("" when missing); ReadShared(path) for other logs
//       h.Ribbon.getVisible(new AddinHarness.Control("btnHelp"))   // ribbon callbacks; h.RibbonUI counts Invalidate()
//       using (var h2 = h.Restart()) { ... }     // quits this add-in and starts a new one on the same data folder
//   }
//
// The add-in keeps static state (product, start flags), and the data folder is chosen through the environment
// (Mono reads XDG_CONFIG_HOME for ApplicationData and XDG_DATA_HOME for LocalApplicationData), so every test class
// using the harness must be in [Collection(AddinHarness.Collection)], which runs them one after another.
// Tests run the add-in unlicensed, as the program does: nothing here sets a licence, MAX_RULES or ENABLE_REGEXP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using RennoVel;
using RennoVel.BizFilter;
using SsAddin;
using SsAddin.Ribbons;
using Xunit;

namespace Addin.Tests
{
	[CollectionDefinition(AddinHarness.Collection, DisableParallelization = true)]
	public class AddinCollection { }

	public sealed class AddinHarness : IDisposable
	{
		public const string Collection = "Addin";
		public static readonly string[] UserFolders = { "Projects", "News", "Archive" };

		public StandInApplication App { get; }
		public IReadOnlyList<StandInAccount> Accounts => App.AccountList;
		public StandInExplorer Explorer { get; }
		public ThisAddIn Addin { get; }
		public BizRibbon Ribbon { get; }
		public TestRibbonUI RibbonUI { get; } = new TestRibbonUI();
		public BizLogic Logic => Addin.Logic;
		/// <summary>Root of the temporary data (stands for the user profile); the add-in's folder is Logic.AppDataPath.</summary>
		public string DataRoot { get; }
		private readonly bool ownsData;

		public AddinHarness(string dataRoot = null, int uiLanguage = 1033)
		{
			ownsData = dataRoot == null;
			DataRoot = dataRoot ?? Path.Combine(Path.GetTempPath(), "addin-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataRoot);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataRoot, "config"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(DataRoot, "local"));
			BizLogic.AddinStarted = false;
			BizLogic.LogicInitialized = false;
			BizLogic.InitialLicenseInfo = null;
			BizLogic.ApplicationName = null;

			App = new StandInApplication(uiLanguage);
			foreach (var (address, name) in new[] { ("alice@example.com", "Alice"), ("bob@example.org", "Bob") })
			{
				var account = App.AddAccount(address, name);
				foreach (var folder in UserFolders) ((StandInFolder)account.RootFolder).AddFolder(folder);
			}
			Explorer = App.OpenExplorer(Accounts[0].Inbox);

			// The host's order (PLAN "How it starts").
			Addin = new ThisAddIn();
			Addin.Initialize(App);
			Ribbon = (BizRibbon)Addin.RequestRibbon();
			Ribbon.GetCustomUI("Microsoft.Outlook.Explorer");
			Ribbon.Ribbon_Load(RibbonUI);
			Addin.RaiseStartup();
			App.RaiseStartup();
		}

		public StandInFolder Folder(int account, string name) =>
			(StandInFolder)Accounts[account].RootFolder.Folders.Cast<MAPIFolder>().First(f => f.Name == name);

		public SsAddin.Logic.Filter.AccountRuleInformation Rules(int account)
		{
			var info = Logic.AccountsManager.AccountList.First(a => a.DisplayName == Accounts[account].RootFolder.Name);
			info.AccountRule.LazyLoad(Logic.Logger);
			return info;
		}

		/// <summary>The trigger rule of an account's Inbox (sent false) or Sent Items (sent true).</summary>
		public _FolderRule TriggerRule(int account, bool sent)
		{
			var info = Rules(account);
			string id = (sent ? info.Outbox : info.Inbox).EntryID;
			return info.AccountRule.FilterRules.First(r => r.Key.EntryID == id).Value;
		}

		public _TargetFolder AddRule(int account, bool sent, MAPIFolder target, params _Condition[] conditions)
		{
			var rule = new _TargetFolder(target) { Name = target.Name };
			foreach (var c in conditions) rule.TopCondition.Add(new Seal.Collections.STreeElement(c.DisplayName) { Value = c });
			TriggerRule(account, sent).TargetFolders.Add(rule);
			return rule;
		}

		public static _Condition Cond(string key, string text, EStrMatchType match = EStrMatchType.STRING,
			EStrComparisonType comparison = EStrComparisonType.PARTIAL_MATCH, bool ignoreCase = true, bool notExist = false)
		{
			var c = new _Condition { Text = text, MatchType = match, ComparisonType = comparison, IgnoreCase = ignoreCase, NotExist = notExist };
			c.Keys.Add(key);
			return c;
		}

		public string FilteringLog =>
			File.Exists(Logic.FilteringLogFile) ? ReadShared(Logic.FilteringLogFile) : "";

		/// <summary>Reads a file the add-in may still hold open.</summary>
		public static string ReadShared(string path)
		{
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			using (var reader = new StreamReader(stream)) return reader.ReadToEnd();
		}

		/// <summary>Quits this add-in (the host's close) and starts a new one, as at the next start of the program.</summary>
		public AddinHarness Restart()
		{
			App.RaiseQuit();
			quit = true;
			return new AddinHarness(DataRoot);
		}

		private bool quit;
		public void Dispose()
		{
			if (!quit) App.RaiseQuit();
			quit = true;
			if (ownsData)
			{
				try { Directory.Delete(DataRoot, true); } catch (IOException) { }
			}
		}

		public sealed class TestRibbonUI : IRibbonUI
		{
			public int Invalidated;
			public void Invalidate() => Invalidated++;
		}

		/// <summary>The control Outlook passes to ribbon callbacks.</summary>
		public sealed class Control : IRibbonControl
		{
			public Control(string id, string tag = "Explorer") { Id = id; Tag = tag; }
			public string Id { get; }
			public string Tag { get; }
		}
	}
}
