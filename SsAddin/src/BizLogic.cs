/*
 * Runs an Outlook add-in's logic. Startup begins once, from either the application Startup event
 * or the first explorer activation. It loads settings, translations, the filtering log and the
 * account rules, and it finishes when the license layer raises OnLicenseInitialized; from then on
 * CheckAddinEnabled returns true. Mail passed to OnItemRecieve or OnItemSent is checked against
 * rules keyed by its parent folder. Each target's condition tree is matched against tokens pulled
 * from the item, and the first target that matches and moves or copies the item ends the run.
 * Ribbon actions open modal forms, and the tr_ helpers translate WinForms controls recursively.
 */
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Seal;
using Seal.General;
using Seal.Scoal;
using Seal.Slogger;
using Seal.STranslator;
using Seal.DesignPattern;
using Sealed;
using RennoVel;
using RennoVel.BizFilter;
using SsSettings;

using Exception = System.Exception;

namespace SsAddin
{
	public partial class BizLogic : LicensedAddinLogic
	{
		internal partial class OemProduct
		{
			/// <summary>
			/// Both ids are read-only and set only by the constructor, so an OemProduct never
			/// changes after creation; the OemProducts table holds the instances.
			/// </summary>
			public uint OemId { get; }
			public uint ProductId { get; }
			public OemProduct(uint oemId, uint productId)
			{
				OemId = oemId;
				ProductId = productId;
			}
		}

		/// <summary>
		/// Tells pull_up_mail_address whether a token came from an address field (From, To, Cc,
		/// Bcc) and should be reduced to its bare address, or is free text such as subject, body,
		/// header or file name that is compared as it stands.
		/// </summary>
		internal enum ETokenType { IsTextPart, IsMailPart }

		internal partial class PullToken
		{
			/// <summary>
			/// Token may be null when the source field is empty; compare_token treats a null or
			/// empty token as no match.
			/// </summary>
			public string Token { get; set; }
			public ETokenType TokenType { get; set; }
			/// <summary>
			/// The default constructor gives a null token of the text kind.
			/// </summary>
			public PullToken()
			{
				Token = null;
				TokenType = ETokenType.IsTextPart;
			}

			public PullToken(string token, ETokenType token_type = ETokenType.IsTextPart)
			{
				Token = token;
				TokenType = token_type;
			}
		}

		public bool UseFilter { get; set; }
		public Ribbons.BizRibbon Ribbon { get; private set; }
		internal Settings.LocalSettings localSettings { get; private set; }
		internal Settings.GlobalSettings globalSettings { get; private set; }
		public ListViewKeeper ListViewKeeper { get; private set; }
		public string FilterDataPath { get; private set; }
		public Logic.Filter.AccountRuleManager AccountsManager { get; private set; }
		/// <summary>
		/// Set by setFilteringLogger. When the log directory cannot be created both stay unset, and
		/// the FLog, FWLog and FELog wrappers then write nothing.
		/// </summary>
		public string FilteringLogFile { get; private set; }
		public SscLogger FilteringLogger { get; private set; }
		/// <summary>
		/// Leading field of every line written by FLog, which sets per-item filter results apart
		/// from the warning and error lines.
		/// </summary>
		public const string FILTER_LOG_SIGNATURE = "FILTERED";
		/// <summary>
		/// Holds the last answer given in overwriteConfirm, true for Yes.
		/// </summary>
		public bool ConversationResult { get; set; }
		//
		// Managing inspector creater
		//
		public override ItemEventAccessor CreateManagingAccessor(object item, bool is_inline, bool release_on_close, bool inspector_child, bool manage_reply, bool manage_attachments)
		{
			// The five flags are handed to the accessor unchanged; doFilter builds one with all of
			// them false for an item it only reads and moves.
			return new Accessor.ItemInterfaceAccessor(this, item, is_inline, release_on_close, inspector_child, manage_reply, manage_attachments);
		}
		//
		// Inspectors wraper creater
		//
		public override RennoVel.InspectorsWrapper CreateInspectorsWrapper(Inspectors inspectors)
		{
			return new RennoVel.InspectorsWrapper(this, inspectors);
		}
		//
		// Inspector wraper creater
		//
		public override RennoVel.InspectorWrapper CreateInspectorWrapper(Inspector inspector)
		{
			return new InspectorWrapper(this, inspector);
		}
		//
		// Find MailInterfaceAccessor in manager
		//   param[0] : targeted inspector
		//   param[1] : targeted item
		//   return : found MailInterfaceAccessor
		//
		internal Accessor.ItemInterfaceAccessor FindInspectorItemAccessor(Inspector inspector, Object item)
		{
			// Returns the inspector's current accessor only when its item is the very same object
			// reference as item; another wrapper type or a different item gives null.
			if (InspectorsManager.Find(inspector) is InspectorWrapper wrap && wrap.CurrentItemInterface.OutlookItem == item) return wrap.CurrentItemInterface;
			return null;
		}
		//
		// Inspector attachment selection change handler
		//   param[0] : target inspector wrapper
		//
		public virtual void OnInspectorAttachmentSelectionChange(InspectorWrapper winspector)
		{
		}

		//
		// Events
		//
		public event SsSettings.SettingEventHandler OnSettingAfterWrite;

		//
		// Constructor with main assembly
		//
		public BizLogic(Assembly assembly) : base(assembly)
		{
			// Filtering is switched on for every new instance.
			UseFilter = true;
		}
		//
		// Ribbon setter
		//    param[0] : sender ribbon object
		//
		public void setRibbon(Ribbons.BizRibbon ribbon)
		{
			// The ribbon gets a back reference to this logic. A null ribbon is stored but not
			// linked, and onSettingsChanged will then fail on Ribbon and log the error.
			Ribbon = ribbon;
			if (Ribbon != null) Ribbon.setLogic(this);
		}
		//
		// Application wrapper creater
		//   param[0] : target application driven by add-in
		//
		protected override RennoVel.ApplicationWrapper CreateApplicationWrapper(Microsoft.Office.Interop.Outlook.Application application)
		{
			return new ApplicationWrapper(this, application);
		}
		//
		// Create license information for AOS form protection
		//
		static bool license_initialized = false;
		/// <summary>
		/// AddinStarted and LogicInitialized are static, so they are process-wide. AddinStarted is
		/// set at the start of Application_Startup, and LogicInitialized only at the end of
		/// InitializeFinished. CheckAddinEnabled reads the pair to tell not started, starting and
		/// ready apart.
		/// </summary>
		public static bool AddinStarted = false;
		public static bool LogicInitialized = false;

		internal bool CheckAddinEnabled()
		{
			// Neither flag set means startup has not begun, so it is started here and the add-in
			// is reported as not ready. Started but not initialized means license initialization
			// is still pending, also not ready. Once LogicInitialized is true the add-in counts as
			// enabled, whatever AddinStarted says.
			if (!AddinStarted && !LogicInitialized)
			{
				// Explorer excuted earlier than application on some case,
				// such as it does not appear in toaster on outlook crash.
				// This code is preventer for such case.
				Application_Startup();
				return false;
			}
			else if (!LogicInitialized)
			{
				return false;
			}
			return true;
		}


		public override void onStartup(Microsoft.Office.Interop.Outlook.Application application)
		{
			// The base call comes before the lookups below, which use ExplorersManager and
			// OutlookApplication.
			base.onStartup(application);
			// The explorer open at start raises no Activate before the add-in is loaded.
			CurrentExplorer = ExplorersManager.Find(OutlookApplication.ActiveExplorer());
			// CheckAddinEnabled may already have started the add-in.
			((ApplicationEvents_11_Event)application).Startup += () => { if (!AddinStarted) Application_Startup(); };
		}

		private void Application_Startup()
		{
			// AddinStarted is set before anything else, so a second trigger cannot enter startup
			// again. The license handlers are attached before AtAddinStarted, whose
			// InitializeLogic goes on to InitializeLicenseInspector and CheckLicense.
			AddinStarted = true;

			// Check license
			OnLicenseInitialized += new Sealed.Sealed.SealedEventHandler(BizLogic_OnLicenseInitialized);
			OnLicenseChanged += new LicenseConditionChangedHandler(BizLogic_OnLicenseChanged);

			AtAddinStarted();
		}



		/// <summary>
		/// Maps product display names to their OemProduct id pairs; lookups use the dictionary's
		/// default comparer, which is ordinal and case-sensitive.
		/// </summary>
		internal static Dictionary<string, OemProduct> OemProducts = new Dictionary<string, OemProduct>()
		{
			{ "Biz Attacher", new OemProduct(2, 6) },
			{ "Biz Checker", new OemProduct(2, 10) },
			{ "Biz Addrbook", new OemProduct(2, 8) },
			{ "Biz Filter", new OemProduct(2, 12) },
			{ "Biz Secure", new OemProduct(2, 15) },
		};


		/// <summary>
		/// Set once by BizLogic_OnLicenseInitialized from CheckLicense; later license changes go
		/// through BizLogic_OnLicenseChanged and leave it as it was.
		/// </summary>
		public static LicenseInfo InitialLicenseInfo = null;

		/// <summary>
		/// Filled lazily from the running application by CheckAddinVersionUp or
		/// actionOptionUpdateChecker; once it is non-null, CheckAddinVersionUp skips its version
		/// check.
		/// </summary>
		public static string ApplicationName = null;

		/// <summary>
		/// Characters that may border an address inside a display string: space, both parentheses
		/// and both angle brackets. The address, domain and host comparisons treat a match next to
		/// one of them as cleanly delimited.
		/// </summary>
		internal static readonly string MAIL_DELIMITTER = " ()<>";


		/// <summary>
		/// Mail, appointment and meeting items are always targets; every other item type keeps the
		/// base class's answer.
		/// </summary>
		public override bool IsTargetItemType(EItemType item_type)
		{
			bool target = base.IsTargetItemType(item_type);
			switch (item_type)
			{
				case RennoVel.EItemType.MAILITEM:
					target = true;
					break;
				case RennoVel.EItemType.APPOINTMENTITEM:
				case RennoVel.EItemType.MEETINGITEM:
					target = true;
					break;
			}
			return target;
		}

		/// <summary>
		/// Both settings objects are created before migration and InitializeLogic run. The setters
		/// catch their own errors, so a missing settings file does not stop the steps that follow.
		/// A migration failure is only logged. An exception from migration or InitializeLogic skips
		/// whatever is left and is logged, leaving LogicInitialized false.
		/// </summary>
		protected virtual void AtAddinStarted()
		{
			try
			{
				setLocalSettings();
				setGlobalSettings();
				if (!Logic.SettingsMigrator.CheckMigrate(this))
				{
					AddinLogic.LocalLog.WriteLine("Setting migration failed.");
				}
				uint lcid = getLcid();

				InitializeLogic(lcid);
			}
			catch (Exception e)
			{
				AddinLogic.LocalLog.WriteLine("AtAddinStarted failed :" + e.Message);
			}
		}
		/// <summary>
		/// Builds the path from AppDataPath, the add-in file node and the .internal suffix, and
		/// routes every write to onSettingsChanged. A failure is logged and leaves localSettings
		/// unset.
		/// </summary>
		private void setLocalSettings()
		{
			try
			{
				string local_settings_path = AppDataPath+Path.DirectorySeparatorChar + AddinFileNode + ".internal";
				localSettings = new Settings.LocalSettings(local_settings_path);
				localSettings.OnAfterWrite += onSettingsChanged;
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
		}
		/// <summary>
		/// Same as setLocalSettings, with the .external suffix, for the global settings object.
		/// </summary>
		private void setGlobalSettings()
		{
			try
			{
				string path = AppDataPath + Path.DirectorySeparatorChar + AddinFileNode + ".external";
				globalSettings = new Settings.GlobalSettings(path);
				globalSettings.OnAfterWrite += onSettingsChanged;
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
		}
		/// <summary>
		/// Returns the index of the first checked button, or -1 when none is checked or the list is
		/// empty; with three buttons and the second checked, it returns 1.
		/// </summary>
		public static int RadioGroupValue(List<RadioButton> radioButtons)
		{
			for(int i=0; i< radioButtons.Count; i++)
			{
				if( radioButtons[i].Checked ) return i;
			}
			return -1;
		}
		public static void SetRadioGroup(List<RadioButton> radioButtons, int value)
		{
			// Any value outside 0..Count-1, such as the -1 that RadioGroupValue gives, clears
			// every button. A valid index only checks that one button, and unchecking the others
			// is left to the buttons themselves.
			if(value<0 || radioButtons.Count <= value)
			{
				foreach (RadioButton radioButton in radioButtons) radioButton.Checked = false;
			}
			else
			{
				radioButtons[value].Checked = true;
			}
		}
		public static void SetRadioGroupEnabled(List<RadioButton> radioButtons, bool value)
		{
			if (0 < radioButtons.Count)
			{
				foreach (RadioButton radioButton in radioButtons) radioButton.Enabled = value;
			}
		}

		protected void onSettingsChanged(object sender, SettingEventArgs e)
		{
			try
			{
				// Runs after each settings write, and once from InitializeFinished with empty
				// event args. A non-empty Message means the write failed and is logged, yet the
				// ribbon is still refreshed and OnSettingAfterWrite still raised. Any exception,
				// including a missing Ribbon, is caught and logged, so nothing throws back into
				// the settings writer.
				if (!String.IsNullOrEmpty(e.Message)) ErrorLog("Setting write failed :" + e.Message);
				//
				// Update ribbon user interface
				//
				Ribbon.OnSettingChanged();
				//
				// Dispatch void OnSettingAfterWrite event
				// 
				OnSettingAfterWrite?.Invoke(sender, e);
			}
			catch (Exception ex)
			{
				ErrorLog("onAfterWriteSettings : " + ex.Message);
			}
		}

		public override void InitializeLogic(uint lcid, string translate_filepath = null)
		{
			// The steps below run in order, and an exception in any of them is logged and skips
			// the rest, so members such as AccountsManager or the license check may be left unset.
			try
			{
				base.InitializeLogic(lcid, translate_filepath);
				// Only when the base class set up no translator and lcid is 1041 is the main
				// translation table read from the assembly named by the product's AddinDll;
				// Filter.xml is then merged into it.
				if (null == LanguageTranslator && lcid == 1041)
				{
					Assembly asm = Assembly.Load((ProductInformation as BizProduct).AddinDll);

					// A missing resource skips this step, and IncludeTranslationFile below may
					// then create the translator from Filter.xml alone.
					using (var stream = asm.GetManifestResourceStream("SsAddin.Files.Translations.xml"))
					{
						if (stream != null)
						{
							using (StreamReader reader = new StreamReader(stream)) 
							{
								try
								{
									base.SetTranslator(lcid, reader);
								}
								catch (Exception translateError)
								{
									ErrorLog("Ready to translation failed:" + translateError.Message);
								}
							}
						}
					}
					IncludeTranslationFile(asm, lcid, "Filter.xml");
				}

				// Title is translated after the translator is ready, so the product nickname can
				// appear in the chosen language.
				Title = tr(ProductInformation.ProductNickname);

				// The filter data path, the filtering logger and the account rule manager are all
				// set up before the license check. AccountsManager is what every trigger lookup
				// reads.
				ListViewKeeper = new ListViewKeeper(AppScreenKeeperPath);
				//
				// Filter initialize
				//  folders of rule setting files existence check
				FilterDataPath = _FolderRule.filterDataPath(AppDataPath);
				//
				//  daily log file existence check
				setFilteringLogger();
				//
				// setting for accounts manager
				AccountsManager = new Logic.Filter.AccountRuleManager(this);

				if (this != null)
				{
					// License inspector initialize
					InitializeLicenseInspector();

					// Check rights
					CheckLicense();
				}
				else
				{
					BizLogic_OnLicenseInitialized(this, null);
				}
			}
			catch (Exception s)
			{
				LocalLog.WriteLine(s.Message);
			}
		}

		private void DisablePastProduct(string addinName)
		{
			try
			{
				// The add-in registered under addinName is disabled only if FindAddin first
				// reports it present. Either step's error text is logged as a warning, and a
				// failed step with no text stays silent.
				string errmsg = null;
				bool result = RennoVel.Globals.FindAddin(OutlookApplication.Application, addinName, ref errmsg, false);
				if (result) result = RennoVel.Globals.DisableAddin(OutlookApplication.Application, addinName, ref errmsg);
				if (!result && !String.IsNullOrEmpty(errmsg)) WarningLog(errmsg);
			}
			catch (Exception e)
			{
				WarningLog(e.Message);
			}
		}
		private bool IncludeTranslationFile(Assembly asm, uint lcid, string filename)
		{
			// Any lcid other than 1041 returns true with nothing loaded. Otherwise the resource
			// SsAddin.Files.<filename> is read: with no translator yet it becomes the translator,
			// otherwise Include merges it in. The result is true only when Include succeeds.
			// Creating the translator, a missing resource or any exception give false.
			bool included = false;
			if (lcid != 1041) return true;
			try
			{
				string name = "SsAddin.Files." + filename;

				using (var stream = asm.GetManifestResourceStream(name))
				{
					if (stream != null)
					{
						using (StreamReader reader = new StreamReader(stream))
						{
							try
							{
								if (null == LanguageTranslator)
								{
									LanguageTranslator = new Seal.STranslator.XmlTranslator(reader);
								}
								else
								{
									included = LanguageTranslator.Include(reader);
								}
							}
							catch (Exception translateError)
							{
								included = false;
								ErrorLog("Ready to translation failed:" + translateError.Message);
							}
						}
					}
				}

			}
			catch (Exception translateError)
			{
				included = false;
				ErrorLog("Excepted to include translation file :" + translateError.Message);
			}
			return included;
		}


		private void BizLogic_OnLicenseInitialized(object sender, SealedEventArgs e)
		{
			// Runs once: the handler detaches itself first, then stores the license read at that
			// point as InitialLicenseInfo and finishes initialization.
			if (this != null)
			{
				OnLicenseInitialized -= new Sealed.Sealed.SealedEventHandler(BizLogic_OnLicenseInitialized);
			}
			InitialLicenseInfo = CheckLicense();
			license_initialized = true;

			InitializeFinished();
		}

		protected virtual void InitializeFinished()
		{
			// license_initialized is set before onSettingsChanged pushes the initial settings to
			// the ribbon and subscribers. LogicInitialized is set only after that, so
			// CheckAddinEnabled reports ready once the UI has been updated. The version check
			// comes last.
			license_initialized = true;

			onSettingsChanged(this, new SettingEventArgs());

			LogicInitialized = true;
			CheckAddinVersionUp();
		}

		//
		// Version check option setter
		//
		public void CheckAddinVersionUp()
		{
			// ApplicationName doubles as a run-once guard. The check runs only while the name is
			// null, so it happens at most once per process, and not at all if
			// actionOptionUpdateChecker filled the name earlier.
			if (ApplicationName == null)
			{
				ApplicationName = OutlookApplication.Application.Name;
				EVersionCheckResult result;
				LicenseInspector.CheckVersion(ApplicationName, getVersionType(), true, out result);
			}
		}

		private static int getVersionType()
		{
			// A pointer size of 4 means a 32-bit process. The version type combines bitness with
			// VSTO version: 0 and 1 for 32-bit, 2 and 3 for 64-bit.
			if (IntPtr.Size == 4)
			{
				return (AddinLogic.SupportVSTOVersion == 14) ? 0 : 1;
			}
			else
			{
				return (AddinLogic.SupportVSTOVersion == 14) ? 2 : 3;
			}
		}

		private void BizLogic_OnLicenseChanged(ELicenseType type, Sealed.Sealed.ELicenseCondition condition)
		{
			// License changes are ignored until license initialization has finished. After that,
			// each change re-reads the license and hands it to the global settings, the local
			// settings, the ribbon and LicenseChanged, in that order.
			if (license_initialized)
			{
				LicenseInfo linfo = CheckLicense();
				globalSettings.UpdateLicenseSettings(linfo);
				localSettings.UpdateLicenseSettings(linfo);
				Ribbon.OnLicenseChanged(linfo);
				LicenseChanged(linfo);
			}
		}

		//
		// License type handlers
		//
		public static int MAX_RULES = 1;
		/// <summary>
		/// MAX_RULES limits how many targets of one trigger folder doFilter will try. A value of -1
		/// means no limit, because doFilter only checks positive values. Both fields are static and
		/// start at the most restricted setting until LicenseChanged runs.
		/// </summary>
		public static bool ENABLE_REGEXP = false;

		protected virtual void LicenseChanged(LicenseInfo linfo)
		{
			// A disabled license, or any type below Standard, gives 1 rule and no regular
			// expressions. Standard gives 10 rules with them. Premium gives unlimited rules
			// without them, and any other enabled type gives unlimited rules with them.
			if (!linfo.Enabled || linfo.Type < ELicenseType.Standard)
			{
				MAX_RULES = 1;
				ENABLE_REGEXP = false;
			}
			else if (linfo.Type == ELicenseType.Standard)
			{
				MAX_RULES = 10;
				ENABLE_REGEXP = true;
			}
			else if (linfo.Type == ELicenseType.Premium)
			{
				MAX_RULES = -1;
				ENABLE_REGEXP = false;
			}
			else
			{
				MAX_RULES = -1;
				ENABLE_REGEXP = true;
			}
		}

		//
		// License guard for running some functions
		//
		public LicenseInfo CheckLicenseGuard(ELicenseType need_run_type)
		{
			// The license is read before the guard runs. A false guard gives null. Otherwise the
			// returned info is marked enabled, and a run type below need_run_type is raised to it.
			LicenseInfo linfo = CheckLicense();
			bool result = checkLicenseGuard(need_run_type,
				BizLogic.ProductInformation.getUrlRequestLicense(),
				BizLogic.ProductInformation.getUrlAboutLicense());

			if (!result) return null;

			if (!linfo.Enabled) linfo.Enabled = true;

			if (linfo.RunType < need_run_type)
			{
				linfo.RunType = need_run_type;
			}
			return linfo;
		}

		public static int MAX_SAMETIME_MAILS = 4096;
		public static bool ENABLE_SELECT_OTHER_ACCOUNT = false;

		private bool overwriteConfirm(string filename)
		{
			// Shows a Yes/No box that names only the file part of the path; the answer is stored
			// in ConversationResult and also returned, true for Yes.
			string name = Path.GetFileName(filename);
			DialogResult result = MessageBox.Show(
				String.Format(tr("File [{0}] already exists."), name) + tr("Are you sure to overwrite?"),
				Title, MessageBoxButtons.YesNo);
			return ConversationResult = (result == DialogResult.Yes);
		}
		//
		// Shell command function
		//
		public bool ShellOpen(string filename)
		{
			// A path that is not a directory and that CheckFileExecutable accepts is not run;
			// Explorer is opened with it selected instead. Anything else, directories included,
			// goes to ShellExecuteEx with the open verb. Size must hold the structure's own size,
			// as ShellExecuteEx expects. The result is false when the call fails or throws.
			ShellExecuteExtra.ShellExecuteInfo info = new ShellExecuteExtra.ShellExecuteInfo();
			bool result = false;
			try
			{
				if (!Directory.Exists(filename) && Common.CheckFileExecutable(filename))
				{
					return ExplorerOpen(filename);
				}

				info.File = filename;
				info.Size = Marshal.SizeOf(info);
				info.Verb = "open";
				info.Mask = 0;
				info.Show = 5;
				result = ShellExecuteExtra.ShellExecuteEx(ref info);
			}
			catch (Exception e)
			{
				ErrorLog("Failed to open file : " + e.Message);
			}
			return result;
		}

		private bool ExplorerOpen(String filename)
		{
			bool result = false;
			try
			{
				// The /select switch makes Explorer open the containing folder with the file
				// highlighted; the quotes keep a path with spaces together as one argument.
				string filepath = "explorer.exe";
				string parameters = String.Format("/select,\"{0}\"", filename);
				filename = Path.GetDirectoryName(filename);
				var info = new ShellExecuteExtra.ShellExecuteInfo();
				info.File = filepath;
				info.Parameters = parameters;
				info.Size = Marshal.SizeOf(info);
				info.Verb = "open";
				info.Mask = 0;
				info.Show = 5;
				result = ShellExecuteExtra.ShellExecuteEx(ref info);
			}
			catch (Exception e)
			{
				ErrorLog("Failed to explorer open file : " + e.Message);
			}
			return result;
		}

		//==== Outlook.Explorers handler

		// 
		// Explorer wraper creater
		//
		public override RennoVel.ExplorerWrapper CreateExplorerWrapper(Explorer explorer)
		{
			return new ExplorerWrapper(this, explorer);
		}
		//
		// Find MailInterfaceAccessor in manager
		//   param[0] : target explorer
		//   param[1] : target item
		//   return : found MailInterfaceAccessor in target explorer
		//
		internal Accessor.ItemInterfaceAccessor FindExplorerItemAccessor(Explorer explorer, Object item)
		{
			// Returns the explorer's current accessor when the wrapper is this add-in's
			// ExplorerWrapper and the accessor is an ItemInterfaceAccessor; otherwise it returns
			// null.
			if (ExplorersManager.Find(explorer) is ExplorerWrapper wrap) return (wrap.GetCurrentAccessor()) as Accessor.ItemInterfaceAccessor;
			return null;
		}
		//
		// Explorer activate handler
		//   param[0]: target explorer wrapper
		//
		public virtual void OnExplorerActivate(ExplorerWrapper wexplorer)
		{
			// Activation records the explorer and then calls CheckAddinEnabled, which starts the
			// add-in on the first activation if the application Startup event has not done so yet.
			CurrentExplorer = wexplorer;
			CheckAddinEnabled();
		}
		//
		// Explorer selection change handler
		//   param[0]: target explorer wrapper
		//
		public virtual void OnExplorerSelectionChange(ExplorerWrapper wexplorer)
		{
		}
		//
		// Explorer current folder change handler
		//   param[0]: target explorer wrapper
		//
		public virtual void OnExplorerCurrentFolderChange(ExplorerWrapper wexplorer, MAPIFolder folder)
		{
		}

		//
		// Explorer attachment selection change handler
		//   param[0] : target explorer wrapper
		//
		public virtual void OnExplorerAttachmentSelectionChange(ExplorerWrapper wexplorer)
		{
		}

		//
		// Inline response created handlers
		//   param[0] : target explorer wrapper
		//   param[1] : accessor of inline response
		//
		public virtual void OnExplorerInlineResponse(ExplorerWrapper wexplorer, ItemEventAccessor accessor)
		{
		}

		private void FormDropFilesClosed(object sender, FormClosedEventArgs e)
		{
		}
		//
		// Inline response close handlers
		//   param[0] : target explorer wrapper
		//
		public virtual void OnExplorerInlineResponseClose(ExplorerWrapper wexplorer)
		{
		}

		//
		// Other methods
		//

		//
		// Filter procedure checker
		//    param[0] : selected mail items 
		//    return : is enable yield filter on selected items
		//
		internal bool isEnableYieldFilter(Selection selection)
		{
			// Returns true as soon as any selected mail item sits in a folder that is a trigger
			// for some account; the finally block still releases that item. Non-mail items are
			// skipped, and an error on one item is logged while the scan goes on.
			try
			{
				foreach (var mSelected in selection)
				{
					try
					{
						if (mSelected is MailItem mitem)
						{
							int i = -1;
							_FolderInfo trigger = null;
							if (find_account_trigger(mitem, ref i, ref trigger))
							{
								return true;
							}
						}
					}
					catch (Exception eSelected)
					{
						ErrorLog(eSelected.Message);
					}
					finally
					{
						ReleaseComObject(mSelected);
					}
				}
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
			return false;
		}
		//
		// xross filter availability checker
		//    param[0] : target folder
		//    return : success or not
		//
		internal bool isEnableXrossFilter(Folder current_folder)
		{
			// A mail folder qualifies only if it is neither a trigger folder (compared by
			// FolderPath) nor a target of any rule (compared by EntryID) in any account. Non-mail
			// folders, missing account data and exceptions all give false.
			if (AccountsManager == null || AccountsManager.AccountList == null) return false;
			try
			{
				if (current_folder.DefaultItemType == OlItemType.olMailItem)
				{
					for (int i = 0; i < AccountsManager.AccountList.Count; i++)
					{
						foreach (var _folder in AccountsManager.AccountList[i].AccountRule.FilterRules.Keys)
						{
							if (_folder.FolderPath == current_folder.FolderPath) return false;
							_FolderRule _rule = AccountsManager.AccountList[i].AccountRule.FilterRules[_folder];
							if (_rule != null)
							{
								foreach (var _target in _rule.TargetFolders)
								{
									if (_target.EntryID == current_folder.EntryID) return false;
								}
							}
						}
					}
					return true;
				}
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
			return false;
		}
		//
		// Yield filter function for selected items
		//
		internal void yieldFilter()
		{
			// The warning box in finally appears whenever filtering did not start: an empty
			// selection, no selected mail in a trigger folder, or an exception before the check.
			// The selection is released either way.
			bool enabled = false;
			Explorer explorer = CurrentExplorer.Explorer;
			Selection mSelects = null;
			try
			{
				mSelects = explorer.Selection;
				if (mSelects != null && 0 < mSelects.Count)
				{
					// collecting selected items related account and trigger folder
					enabled = isEnableYieldFilter(mSelects);
					if (enabled)
					{
						// The worker gets the live selection and runs inside a modal progress
						// form, so this call returns only after that form closes.
						Logic.Filter.YieldFilter worker = new Logic.Filter.YieldFilter(this, mSelects);
						FormSyncExecuter work = new FormSyncExecuter(worker, tr("Filtering..."), tr("Processing yield filter"));
						work.ShowDialog();
					}
				}
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
			finally
			{
				if (mSelects != null) ReleaseComObject(mSelects);
				if (!enabled) MessageBox.Show(tr("Cannot filter this selecttion"), Title, MessageBoxButtons.OK);
			}
		}
		//
		// Cross filter function for selected folder
		//

		internal void xrossFilter()
		{
			// The early returns still run the finally block. An unset AccountsManager, or a folder
			// that is already a trigger folder, therefore also ends in the cannot-execute message.
			// enabled becomes true only after isEnableXrossFilter and the account lookup both
			// succeed.
			bool enabled = false;
			Folder current_folder = null;
			try
			{
				if (AccountsManager == null || AccountsManager.AccountList == null) return;
				current_folder = CurrentExplorer.Explorer.CurrentFolder as Folder;
				if (current_folder != null && current_folder.DefaultItemType == OlItemType.olMailItem)
				{
					for (int i = 0; i < AccountsManager.AccountList.Count; i++)
					{
						foreach (var rule in AccountsManager.AccountList[i].AccountRule.FilterRules.Keys)
						{
							if (rule.FolderPath == current_folder.FolderPath)
							{
								return;
							}
						}
					}
					enabled = isEnableXrossFilter(current_folder);
					if (enabled)
					{
						_FolderInfo folder = new _FolderInfo(current_folder);
						Folder root_folder = current_folder;
						// Climbs Parent links until the parent is no longer a Folder. The Name of
						// the top folder reached is compared with each account's DisplayName to
						// pick the account, so a store whose top folder is named differently from
						// its account gives no account.
						while (root_folder.Parent is Folder)
						{
							root_folder = root_folder.Parent;
						}
						int account_index = -1;
						for (int j = 0; j < AccountsManager.AccountList.Count; j++)
						{
							if (AccountsManager.AccountList[j].DisplayName == root_folder.Name) { account_index = j; break; }
						}
						enabled = (0 <= account_index);
						if (0 <= account_index)
						{
							Logic.Filter.AccountRuleInformation account_item = AccountsManager.AccountList[account_index];
							// The account's rules are loaded on demand here, before
							// insertXrossRule reads FilterRules.
							account_item.AccountRule.LazyLoad(Logger);
							Forms.Filter.FormXrossFilter xross_form = new Forms.Filter.FormXrossFilter(this, account_index, folder);
							if (xross_form.ShowDialog() == DialogResult.OK)
							{
								_TargetFolder target_recv = null;
								_TargetFolder target_sent = null;
								string errmsg = null;
								// A rule is executed only after it was inserted and saved and the
								// user confirms. The two target folders filled in by
								// insertXrossRule are passed on to the cross filter.
								if (!insertXrossRule(account_item, folder, xross_form.RuleName, xross_form.Disabled, xross_form.Copy, xross_form.Opened,
									xross_form.MatchType, xross_form.MatchText, ref target_recv, ref target_sent, ref errmsg))
								{
									MessageBox.Show(tr("Failed to insert new cross rule"), tr("Error"), MessageBoxButtons.OK);
								}
								else if (MessageBox.Show(tr("Do you want to execute new filter now ?"), tr("Confirm to execute"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
								{
									if (!execute_xross_filter(account_item, target_recv, target_sent, ref errmsg))
									{
										MessageBox.Show(tr("Failed to execute new cross rule"), tr("Error"), MessageBoxButtons.OK);
									}
								}
							}
						}

					}
				}


			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
			finally
			{
				if (current_folder != null) ReleaseComObject(current_folder);
				if (!enabled) MessageBox.Show(tr("Cannot execute cross filter this folder"),
					Title, MessageBoxButtons.OK);
			}
		}
		//
		// Execute these functions after cross filter form is shown
		//
		private bool insertXrossRule(Logic.Filter.AccountRuleInformation account_item, _FolderInfo target_folder,
			string rule_name, bool disabled, bool copy, bool opened,
			EStrMatchType matchType, string matchText, ref _TargetFolder target_recv_folder, ref _TargetFolder target_sent_folder,
			ref string errmsg)
		{
			// Adds a pair of targets pointing at target_folder: one under the account's Inbox rule
			// that matches the text in From, and one under its Outbox rule that matches the text
			// in To.
			_FolderRule rule_receive = null;
			_FolderRule rule_sent = null;
			_FolderInfo inbox_folder = new _FolderInfo(account_item.Inbox);
			_FolderInfo outbox_folder = new _FolderInfo(account_item.Outbox);

			try
			{
				// The existing Inbox rule is found by EntryID. If there is none, the folder is
				// added and the new rule is read back from FilterRules with the same key object.
				// Any exception here counts as not found.
				foreach (var rule in account_item.AccountRule.FilterRules)
				{
					if (rule.Key.EntryID == inbox_folder.EntryID)
					{
						rule_receive = rule.Value;
						break;
					}
				}
				if (rule_receive == null)
				{
					account_item.AccountRule.AddFolder(inbox_folder);
					rule_receive = account_item.AccountRule.FilterRules[inbox_folder];
				}
			}
			catch
			{
				rule_receive = null;
			}
			if (rule_receive == null)
			{
				errmsg = "Could not find inbox rule";
				return false;
			}
			rule_sent = null;
			try
			{
				foreach (var rule in account_item.AccountRule.FilterRules)
				{
					if (rule.Key.EntryID == outbox_folder.EntryID)
					{
						rule_sent = rule.Value;
						break;
					}
				}
				if (rule_sent == null)
				{
					account_item.AccountRule.AddFolder(outbox_folder);
					rule_sent = account_item.AccountRule.FilterRules[outbox_folder];
				}
			}
			catch
			{
				rule_sent = null;
			}
			if (rule_sent == null)
			{
				errmsg = "Could not find outbox rule";
				return false;
			}
			// An existing target for the same folder is reused; a new one is inserted at index 0,
			// so doFilter tries it before older targets. Either way its flags and name are
			// overwritten and SubFolder is cleared, so no capture-based subfolder is made.
			target_recv_folder = account_item.AccountRule.FindFolderTarget(inbox_folder, target_folder);
			if (target_recv_folder == null)
			{
				target_recv_folder = new _TargetFolder(target_folder);
				rule_receive.TargetFolders.Insert(0, target_recv_folder);
			}
			if (target_recv_folder == null)
			{
				errmsg = "Could not find inbox target";
				return false;
			}
			target_recv_folder.Disabled = disabled;
			target_recv_folder.DoCopy = copy;
			target_recv_folder.Opened = opened;
			target_recv_folder.SubFolder = null;
			target_recv_folder.Name = rule_name;
			// condition create
			_Condition cond_receive = new _Condition();
			// The condition is a case-insensitive plain-text partial match on From, using the
			// chosen match type. It is added as another child of TopCondition, so on a reused
			// target it becomes one more alternative beside the conditions already there.
			cond_receive.ComparisonType = EStrComparisonType.PARTIAL_MATCH;
			cond_receive.IgnoreCase = true;
			cond_receive.Keys.Add("From");
			cond_receive.MatchType = matchType;
			cond_receive.NotExist = false;
			cond_receive.RegExp = false;
			cond_receive.Text = matchText;

			Seal.Collections.STreeElement cond_receive_element = new Seal.Collections.STreeElement(cond_receive.DisplayName);
			cond_receive_element.Value = cond_receive;

			target_recv_folder.TopCondition.Add(cond_receive_element);

			target_sent_folder = account_item.AccountRule.FindFolderTarget(outbox_folder, target_folder);
			if (target_sent_folder == null)
			{
				target_sent_folder = new _TargetFolder(target_folder);
				rule_sent.TargetFolders.Insert(0, target_sent_folder);
			}
			if (target_sent_folder == null)
			{
				errmsg = "Could not find outbox target";
				return false;
			}
			target_sent_folder.Disabled = disabled;
			target_sent_folder.DoCopy = copy;
			target_sent_folder.Opened = opened;
			target_sent_folder.SubFolder = null;
			target_sent_folder.Name = rule_name;
			// condition create
			_Condition cond_sent = new _Condition();
			// The sent side mirrors the receive side but matches the To recipients.
			cond_sent.ComparisonType = EStrComparisonType.PARTIAL_MATCH;
			cond_sent.IgnoreCase = true;
			cond_sent.Keys.Add("To");
			cond_sent.MatchType = matchType;
			cond_sent.NotExist = false;
			cond_sent.RegExp = false;
			cond_sent.Text = matchText;

			Seal.Collections.STreeElement cond_sent_element = new Seal.Collections.STreeElement(cond_sent.DisplayName);
			cond_sent_element.Value = cond_sent;

			target_sent_folder.TopCondition.Add(cond_sent_element);

			// Nothing is persisted until this save, which writes both new targets together.
			if (!account_item.AccountRule.Save(Logger))
			{
				errmsg = "Failed to save new cross filter rules";
				return false;
			}
			return true;
		}
		//
		// Excute cross filter function
		//
		private bool execute_xross_filter(Logic.Filter.AccountRuleInformation account_item,
			_TargetFolder target_recv_folder, _TargetFolder target_sent_folder, ref string errmsg)
		{
			// Runs the cross filter modally and reports success only for a SUCCESS worker result;
			// errmsg is left as it was.
			Logic.Filter.CrossFilter cf = new Logic.Filter.CrossFilter(this, account_item, target_recv_folder, target_sent_folder);
			FormSyncExecuter work = new FormSyncExecuter(cf, tr("Filtering..."), tr("Processing cross filter"));
			work.ShowDialog();
			return cf.WorkerResult == EWorkerResult.SUCCESS;
		}

		//
		// Filter the recieved item with the filter rules
		//    param[0] : target recieving mail item
		//
		private void doFilter(MailItem mail_item)
		{
			// Only items whose parent folder is a trigger folder are filtered. Rules are loaded
			// before FilterRules is indexed with the key object that find_account_trigger
			// returned.
			int accIndex = -1;
			_FolderInfo trigger_folder = null;
			if (find_account_trigger(mail_item, ref accIndex, ref trigger_folder))
			{
				Logic.Filter.AccountRuleInformation account_item = AccountsManager.AccountList[accIndex];
				account_item.AccountRule.LazyLoad(Logger);
				_FolderRule trigger_rule = account_item.AccountRule.FilterRules[trigger_folder];
				if (trigger_rule != null && trigger_rule.TargetFolders != null)
				{
					if (0 < trigger_rule.TargetFolders.Count)
					{
						ItemPropertyAccessor wrapper_item = null;
						try
						{
							wrapper_item = CreateManagingAccessor(mail_item, false, false, false, false, false);
							// Targets are tried in list order, and the run stops at the first one
							// that moves or copies the item. execCount counts every target tried,
							// disabled ones included. With MAX_RULES at 1, the first target runs
							// and the second raises execCount to 2, which cancels the run with a
							// warning; -1 never cancels.
							int execCount = 0;
							foreach (var target_folder in trigger_rule.TargetFolders)
							{
								execCount++;
								if (0 < MAX_RULES && MAX_RULES < execCount)
								{
									FWLog(tr("Mail item filter canceled by rule count"));
									break;
								}
								if (doFilter(account_item, target_folder, wrapper_item)) break;
							}
						}
						catch (Exception e)
						{
							FELog(tr("Cannot execute filter reason by") + ": {0}", e.Message);
						}
					}
				}
			}

		}
		//
		// Filter by rules - do filter (CAUTION : Called by MailItem.Send also)
		//    param[0] : target account item
		//    param[1] : target target folder
		//    param[2] : target wrapped item
		//    return : execution count
		//
		internal bool doFilter(Logic.Filter.AccountRuleInformation account_item, _TargetFolder target_folder, ItemPropertyAccessor wrapper_item)
		{
			// A disabled target, or one without a condition tree, never acts. TopCondition is a
			// root that holds the conditions as its children. Values captured while matching are
			// passed to exec_filtering for subfolder names.
			bool exec = false;
			if (target_folder.Disabled) return exec;
			//
			// precompiled Condition tree isDone
			//
			Seal.Collections.STreeElement parent_element = target_folder.TopCondition;
			if (parent_element == null) return exec;
			if (!parent_element.HasChild) return exec;
			//
			// Find match condition
			//
			_Condition match_condition = new _Condition();
			Dictionary<string, string> match_values = new Dictionary<string, string>();

			if (find_condition(parent_element.FirstChild, wrapper_item,
				ref match_condition, ref match_values))
			{
				exec = exec_filtering(account_item, target_folder, wrapper_item, match_condition, match_values);
			}
			return exec;
		}
		//
		// Find condition loop
		//    param[0] : sheared tree node 
		//    param[1] : wrapper item to accsess target key word tokens
		//    param[2] or [3] : match condition and key words
		//    return : match or not
		//
		private bool find_condition(Seal.Collections.STreeElement child_element, ItemPropertyAccessor wrapper_item,
			ref _Condition match_condition, ref Dictionary<string, string> match_values)
		{
			// Siblings are alternatives, and children add conditions that must also hold. The walk
			// returns true at the first condition that matches and either has no children or has a
			// child branch that matches in turn. match_condition ends up as the outermost matching
			// condition, because each level overwrites it on the way back. Captures from branches
			// that later fail stay in match_values.
			bool match = false;
			 while (!match && child_element != null)
			{
				if (child_element.Value is _Condition _cond)
				{
					List<PullToken> pull_tokens = build_key_tokens(_cond, wrapper_item);
					if (0 < pull_tokens.Count)
					{
						// negative checker
						if ( match = _cond.NotExist )
						{
							// For a negative condition, compare_token returns true when the text
							// is absent, so every token must pass. The first token that contains
							// the text, or is empty, returns false from the whole walk at once,
							// without trying later siblings. If all tokens pass, the loop below
							// checks them again and descends into the children.
							foreach (var pull in pull_tokens)
							{
								if (!(match = compare_token(_cond, pull, ref match_values)))
								{
									match_condition = _cond;
									return match;
								}
							}
						}
						// A positive condition matches on any token. With children, each matching
						// token gives the child branch a chance; a failed child branch leaves
						// match false, so the loop ends false and the walk moves to the next
						// sibling.
						foreach (var pull in pull_tokens)
						{
							if (match = compare_token(_cond, pull, ref match_values))
							{
								if (!child_element.HasChild) // Match
								{
									match_condition = _cond;
									return match;
								}
								if (match = find_condition(child_element.ChildElements.BottomItem, wrapper_item,
									ref match_condition, ref match_values))
								{
									match_condition = _cond;
									return match;
								}
							}
						}
					}
					else if (match = _cond.NotExist)
					{
						// wrapper_item has no specifiedd attribute
						// negative filter pass
						if (!child_element.HasChild) // Match
						{
							match_condition = _cond;
							return match;
						}
						// A negative condition with no tokens at all holds, and its children
						// decide; if they fail, the walk moves to the next sibling.
						if (match = find_condition(child_element.ChildElements.BottomItem, wrapper_item,
							ref match_condition, ref match_values))
						{
							match_condition = _cond;
							return match;
						}
					}

				}
				// Elements whose value is not a _Condition are skipped.
				child_element = child_element.NextSibling;
			}
			return match;
		}

		//
		// Key word tokens builder
		//    param[0] : target condition
		//    param[1] : wrapper item which has word tokens
		//    return : list of key word tokens for 
		//
		private List<PullToken> build_key_tokens(_Condition condition, ItemPropertyAccessor wrapper_item)
		{
			// Each key adds zero or more tokens: one each for From, Subject, Body and the full
			// header text; one per recipient for To, Cc and Bcc; one per attachment name; and at
			// most one for any other key, read as a single mail header. Address fields are marked
			// IsMailPart so the address comparisons can strip display names.
			List<PullToken> tokens = new List<PullToken>();
			foreach (string ckey in condition.Keys)
			{
				switch (ckey)
				{
					case "From":
						tokens.Add(new PullToken(wrapper_item.From, ETokenType.IsMailPart));
						break;
					case "To":
						// A missing recipient list adds no tokens, which a negative condition then
						// treats as the attribute being absent.
						if (wrapper_item.ToList == null) break;
						foreach (var addr in wrapper_item.ToList)
						{
							tokens.Add(new PullToken(addr.Mail, ETokenType.IsMailPart));
						}
						break;
					case "Cc":
						if (wrapper_item.CcList == null) break;
						foreach (var addr in wrapper_item.CcList)
						{
							tokens.Add(new PullToken(addr.Mail, ETokenType.IsMailPart));
						}
						break;
					case "Bcc":
						if (wrapper_item.BccList == null) break;
						foreach (var addr in wrapper_item.BccList)
						{
							tokens.Add(new PullToken(addr.Mail, ETokenType.IsMailPart));
						}
						break;
					case "Subject":
						tokens.Add(new PullToken(wrapper_item.Subject, ETokenType.IsTextPart));
						break;
					case "Body":
						tokens.Add(new PullToken(wrapper_item.Body, ETokenType.IsTextPart));
						break;
					case "AttachFileName":
						foreach (var attachF in wrapper_item.AttachFiles)
						{
							tokens.Add(new PullToken(attachF.FileName, ETokenType.IsTextPart));
						}
						break;
					case "AllHeaders":
						// The full header text is read only from a MailItem; other item types add
						// no token.
						if (!(wrapper_item.OutlookItem is MailItem _titem)) break;
						tokens.Add(new PullToken(_titem.HeaderString(), ETokenType.IsTextPart));
						break;
					case "Message-Id":
					case "References":
					case "Reply-To":
					case "X-Sender":
					case "Sender":
					case "In-Reply-To":
					case "Content-Type":
					// The named header keys share the default path: any key not handled above is
					// looked up as a header of that name.
					default:
						append_header(ckey, tokens, wrapper_item);
						break;
				}
			}
			return tokens;
		}
		//
		// Append header token
		//    param[0] : target key
		//    param[1] : output key tokens
		//    param[2] : target wrapper item
		//
		private void append_header(string key, List<PullToken> check_tokens, ItemPropertyAccessor wrapper_item)
		{
			// Only MailItem headers are read, and a value is used only when exactly one header of
			// that name exists, so a missing or repeated header adds no token.
			if (!(wrapper_item?.OutlookItem is MailItem mail_item)) return ;
			var found = mail_item.Headers(key);
			if (found.Length != 1) return;
			check_tokens.Add(new PullToken(found[0], ETokenType.IsTextPart));
		}

		//
		// Compare match token
		//    param[0] : target match condition
		//    param[1] : target key word token
		//    param[2] : output key values of regular expression
		//    return : macth or not
		//
		private bool compare_token(_Condition condition, PullToken pull_token, ref Dictionary<string, string> match_values)
		{
			bool match = false;

			// An empty condition text or token returns false straight away, before the NotExist
			// inversion at the end, so even a negative condition does not hold on an empty token.
			if (String.IsNullOrEmpty(condition.Text) || String.IsNullOrEmpty(pull_token.Token)) return match;
			// String comparison match
			if (!condition.RegExp)
			{
				// Plain-text comparison dispatches on MatchType; a value with no case here leaves
				// the result false.
				switch(condition.MatchType)
				{
					case EStrMatchType.STRING:
						match = compare_string(condition, pull_token);
						break;
					case EStrMatchType.MAILADDRESS:
						match = compare_mail_address(condition, pull_token);
						break;
					case EStrMatchType.DOMAIN:
						match = compare_mail_domain(condition, pull_token);
						break;
					case EStrMatchType.HOST:
						match = compare_mail_host(condition, pull_token);
						break;
				}
			}
			// Regular expression match
			else
			{
				try
				{
					// The pattern is compiled on each call. When a positive condition matches,
					// every group name is stored with its captured text, including the whole-match
					// group "0", and earlier values of the same name are overwritten. For example,
					// (?<id>\d+) on the subject Order 42 stores both 0 and id as 42.
					Regex reg = new Regex( condition.Text, condition.IgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None );
					Match matched = reg.Match(pull_token.Token);
					if (matched.Success)
					{
						if (!condition.NotExist && 0 < matched.Groups.Count)
						{
							GroupCollection key_group = matched.Groups;
							if (key_group != null)
							{
								string[] target_keys = reg.GetGroupNames();
								foreach (string key in target_keys)
								{
									match_values[key] = key_group[key].Value;
								}
							}
						}
						match = true;
					}
				}
				catch (Exception ie)
				{
					// An invalid pattern is logged and counts as no match, which the NotExist
					// inversion turns into true for a negative condition.
					FELog(tr("Error occured in analysing regular expression: {0}"), condition.Text);
					ErrorLog(ie.Message);
				}
			}
			if (condition.NotExist) return !match;
			return match;
		}
		//
		// String comparison matching
		//    param[0] : target match condition
		//    param[1] : target key word token
		//    return : macth or not
		//
		private bool compare_string(_Condition condition, PullToken pull_token)
		{
			// Only the first occurrence is checked. PERFECT_MATCH needs it to span the whole
			// token, WORD needs whitespace or the token edge on both sides, and any other
			// comparison type accepts any occurrence. WORD with the text cat on the token scatter
			// cat fails, because the first occurrence sits inside scatter.
			bool match = string_offset_compare(pull_token.Token, condition.Text, condition.IgnoreCase, out int start, out int end);
			if (match)
			{
				if (condition.ComparisonType == EStrComparisonType.PERFECT_MATCH)
				{
					match = (start == 0 && end == pull_token.Token.Length);
				}
				else if (condition.ComparisonType == EStrComparisonType.WORD)
				{
					match = check_is_word(pull_token.Token, start, end);
				}
			}

			return match;

		}
		//
		// String find matching
		//    param[0] : target token
		//    param[1] : target text
		//    param[2] : ignore case or not
		//    return : start position
		//
		private bool string_offset_compare(string token, string text, bool ignoreCase, out int start, out int end)
		{
			// end is one past the match: the text cd in abcde gives start 2 and end 4. With no
			// match, start is -1 and end stays -1.
			end = -1;
			start = token.IndexOf(text,
				ignoreCase ?
				StringComparison.OrdinalIgnoreCase :
				StringComparison.Ordinal);
			if (0 <= start)
			{
				end = start + text.Length;
				return true;
			}
			return false;
		}
		//
		// Word match checker
		//    param[0] : target token
		//    param[1] : start position
		//    param[2] : end position
		//    return : found or not
		//
		private bool check_is_word(string token, int start, int end)
		{
			// Only whitespace counts as a boundary, so punctuation joins the word: cat in "cat,"
			// fails because the comma follows it. The end check is skipped when the match reaches
			// the end of the token.
			bool found = true;
			if (0 < start && !(Char.IsWhiteSpace(token, start - 1)))
			{
				found = false;
			}
			if (found && 0 <= start && start < end && end < token.Length && !(Char.IsWhiteSpace(token, end)))
			{
				found = false;
			}
			return found;
		}
		//
		// Mail address compare matching sub fuction
		//    param[0] : target pull token
		//    return : token or address
		//    
		private string pull_up_mail_address(PullToken pull_token)
		{
			// For address tokens, getNameAndAddr splits the token, and its address output is what
			// gets compared. Otherwise the raw token is used.
			string any_token = pull_token.Token;
			if (pull_token.TokenType == ETokenType.IsMailPart)
			{
				string addr = "";
				string name = "";
				// If getNameAndAddr cannot split an address token, the whole token is compared
				// unchanged.
				if (RennoVel.Globals.getNameAndAddr(pull_token.Token, ref addr, ref name))
				{
					any_token = addr;
				}
			}
			return any_token;
		}
		//
		// Mail account matching
		//    param[0] : target match condition
		//    param[1] : target key word token
		//    return : macth or not
		//

		private bool compare_mail_address(_Condition condition, PullToken pull_token)
		{
			// Matching text bounded by whitespace or the token edges must itself be a valid
			// address, so the condition has to name a whole address. Text bounded any other way is
			// accepted unless adding the one character before or after it still forms a valid
			// address, when that character is not a space, parenthesis or angle bracket. That
			// rejects a condition that is only the head or tail of a longer address.
			string any_token = pull_up_mail_address(pull_token);
			int start;
			int end;
			bool match = string_offset_compare(any_token, condition.Text,
				condition.IgnoreCase, out start, out end);
			if (match)
			{
				if (check_is_word(any_token, start, end))
				{
					string maybe_mail = any_token.Substring(start, end-start);
					// check mail address has been wrong
					match = RennoVel.Globals.IsValidMailAddress(maybe_mail);
				}
				else
				{
					if (0 < start)
					{
						char neighbour = any_token[start - 1];
						if (!MAIL_DELIMITTER.Contains<char>(neighbour))
						{
							string any_mail = any_token.Substring(start - 1, end - start + 1);
							if (RennoVel.Globals.IsValidMailAddress(any_mail))
							{
								match = false;
							}
						}
					}
					if (match && (end < any_token.Length))
					{
						char neighbour = any_token[end];
						if (!MAIL_DELIMITTER.Contains<char>(neighbour))
						{
							string any_mail = any_token.Substring(start, end - start + 1);
							if (RennoVel.Globals.IsValidMailAddress(any_mail))
							{
								match = false;
							}
						}
					}
				}
			}
			return match;
		}
		//
		// Mail domain matching
		//    param[0] : target match condition
		//    param[1] : target key word token (domain tokens is search only )
		//    return : macth or not
		//
		private bool compare_mail_domain(_Condition condition, PullToken pull_token)
		{
			// The match must be followed by a delimiter, the end of the token, or a dot plus a
			// letter or digit, and it must lie after the @. For the host part sub.dom.tld, the
			// text dom.tld matches because a dot and a letter precede it, sub.dom.tld matches
			// because it starts right after the @, and dom also matches on dot boundaries. Only
			// the first occurrence counts, so text that also appears in the local part fails.
			string any_token = pull_up_mail_address(pull_token);
			int start;
			int end;
			bool match = string_offset_compare(any_token, condition.Text,
				condition.IgnoreCase, out start, out end);
			if (match)
			{
				if (end < any_token.Length)
				{
					match = MAIL_DELIMITTER.Contains<char>(any_token[end]);
					if (!match)
					{
						// The dot test runs only when three or more characters follow the match;
						// otherwise a non-delimiter next character leaves no match.
						if (end < any_token.Length - 2)
						{
							match = ((any_token[end] == '.')
								&& (Char.IsLetter(any_token[end + 1]) || Char.IsNumber(any_token[end + 1])));
						}
					}
				}
				if (match)
				{
					int AT = any_token.IndexOf('@');
					if (AT < 0)
					{
						match = false;
					}
					else if (condition.Text[0] == '@')
					{
						string host = any_token.Substring(AT);
						match = (0 == host.IndexOf(condition.Text,
							condition.IgnoreCase ?
							StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
					}
					else if (start < AT + 1)
					{
						match = false;
					}
					else if (AT + 1 < start)
					{
						match = ((any_token[start - 1] == '.')
							&& (Char.IsLetter(any_token[start - 2]) || Char.IsNumber(any_token[start - 2])));
					}
				}
			}
			return match;
		}
		//
		// Mail hostname matching
		//    param[0] : target match condition
		//    param[1] : target key word token
		//    return : macth or not
		//
		private bool compare_mail_host(_Condition condition, PullToken pull_token)
		{
			// The span from just after the @ to the end of the match must equal the text without
			// any leading @, so the match has to start right at the host. For the host mx.dom.tld,
			// both mx.dom.tld and @mx.dom.tld match; dom.tld fails because the compared span is
			// mx.dom.tld, and mx fails because a dot follows it.
			string any_token = pull_up_mail_address(pull_token);

			int start;
			int end;
			bool match = string_offset_compare(any_token, condition.Text,
				condition.IgnoreCase, out start, out end);
			if (match)
			{
				if (end < any_token.Length)
				{
					// When three or more characters follow the match, the next one must be a
					// space, parenthesis or angle bracket.
					if (end < any_token.Length - 2 && !MAIL_DELIMITTER.Contains<char>(any_token[end]))
						match = false;
				}
				if (match)
				{
					int AT = any_token.IndexOf('@');
					// A match that ends before the host part (in the local part) is no host match.
					if (AT < 0 || end <= AT)
					{
						match = false;
					}
					else
					{
						string host_name = condition.Text;
						if (condition.Text[0] == '@')
						{
							host_name = condition.Text.Substring(1);
						}
						match = (0 == String.Compare(any_token.Substring(AT + 1, end - AT - 1),
							host_name, condition.IgnoreCase));
					}
				}
			}
			return match;
		}
		//
		// Execute filtering to account by target folder and message pool
		//    param[0] : target account item
		//    param[1] : target item
		//    param[2] : target matched condition
		//    return : execution finished success or not
		//
		private bool exec_filtering(Logic.Filter.AccountRuleInformation account_item, _TargetFolder target_folder,
			ItemPropertyAccessor wrapper_item, _Condition match_condition, Dictionary<string, string> match_values)
		{
			// The target is resolved by its FolderPath from the account store's root folder. A
			// missing store or folder leaves the item where it is and returns false. A non-empty
			// SubFolder pattern swaps in a subfolder named from the captures.
			bool exec = false;
			MAPIFolder root_folder = null;
			MAPIFolder dest_folder = null;
			// execute filter copy or move and opened (unread off)
			try
			{
				bool do_copy = target_folder.DoCopy;
				bool opened = target_folder.Opened;
				Store store = account_item.Store;
				if(store!= null && wrapper_item != null)
				{
					root_folder = store.GetRootFolder();
					dest_folder = RennoVel.Folders.GetFolder(root_folder, target_folder.FolderPath);
					if (dest_folder == null)
					{
						FELog(tr("Cannot find target folder:{0}"), target_folder.FolderPath);
					}
					else
					{
						if (!String.IsNullOrEmpty(target_folder.SubFolder))
						{
							dest_folder = create_sub_folder(dest_folder, target_folder, match_values);
						}
						MailItem item = null;
						try
						{
							// Copy leaves the source item in the trigger folder, while move
							// relocates it. Either way a true result stops doFilter from trying
							// later targets. Opened marks the resulting copied or moved item as
							// read, not the source.
							if (do_copy)
							{
								try
								{
									item = wrapper_item.CopyTo(dest_folder) as MailItem;
									if (item == null)
									{
										FELog(tr("Failed to copy mail item")+ ", "+ 
											tr("Subject: {0}"), wrapper_item.Subject);
									}
									else
									{
										exec = true;
										FLog(tr("Successflly copied mail item"), item, dest_folder);
									}
								}
								catch (Exception eCopy)
								{
									FELog(tr("Failed to copy mail item reason by :") + eCopy.Message);
								}
							}
							else
							{
								try
								{
									item = wrapper_item.MoveTo(dest_folder) as MailItem;
									if( item == null)
									{
										FELog(tr("Failed to move mail item")+", "+
											tr("Subject: {0}"), wrapper_item.Subject);
									}
									else
									{
										exec = true;
										FLog(tr("Successflly moved mail item"), item, dest_folder);
									}
								}
								catch (Exception eMove)
								{
									FELog(tr("Failed to move mail item reason by :") + eMove.Message);
								}
							}
							if( opened && item != null )
							{
								item.UnRead = false;
							}
						}
						catch (Exception eProc)
						{
							FELog(eProc.Message);
						}
						finally
						{
							if (item != null) ReleaseComObject(item);
						}
					}
				}
			}
			catch (Exception e)
			{
				ErrorLog("Exception occured : "+e.Message);
				// FELog fills {0}, {1} and {2} by argument position, so each translated fragment
				// keeps its own placeholder number.
				FELog(tr("Failed to execute filter")+", "+
					tr("Subject: {0}")+", "+
					tr("Destination folder: {1}")+", "+
					tr("Error message: {2}")
					, wrapper_item.Subject, dest_folder?.FullFolderPath, e.Message);
			}
			finally
			{
				// dest_folder may be the same object as root_folder, so the check avoids releasing
				// one COM reference twice.
				if (dest_folder != null && dest_folder != root_folder) ReleaseComObject(dest_folder);
				if (root_folder != null) ReleaseComObject(root_folder);
			}
			return exec;
		}
		//
		// Create subfolder for moving or copying on outlook tree
		//    param[0] : root target
		//    param[1] : target paragraph
		//    param[2] : is root target replaced ?
		//    return : created subfolder
		//
		private MAPIFolder create_sub_folder(MAPIFolder src_target, _TargetFolder target_folder,
			Dictionary<string, string> match_values)
		{
			// Looks for a child of src_target whose FolderPath equals the target's FolderPath plus
			// the built name, and adds one if there is none. When a subfolder is found or created,
			// src_target is released here and the subfolder is returned, so the caller must stop
			// using its old reference. An empty name or an exception returns src_target
			// unreleased.
			Microsoft.Office.Interop.Outlook.Folders dst_folders = null;
			MAPIFolder sel_target = null;
			string new_sub_folder = null;
			try
			{
				new_sub_folder = build_folder_name(target_folder.SubFolder, match_values);
				if (String.IsNullOrEmpty(new_sub_folder))
				{
					FWLog(tr("Warning: Cannot create empty folder name on {0}"), target_folder.SubFolder);
					return src_target;
				}
				// On Windows this separator is a backslash, the one Outlook uses in FolderPath, so
				// an existing subfolder is found by plain, case-sensitive string equality.
				string target_path = target_folder.FolderPath + Path.DirectorySeparatorChar +
					new_sub_folder;
				bool match = false;
				if ((dst_folders = src_target.Folders) != null)
				{
					foreach (MAPIFolder dst_sub_folder in dst_folders)
					{
						if (dst_sub_folder.FolderPath == target_path)
						{
							sel_target = dst_sub_folder;
							match = true;
							break;
						}
						// Subfolders that do not match are released as the loop passes them; the
						// matching one is kept as the result.
						ReleaseComObject(dst_sub_folder);
					}
				}
				if (!match)
				{
					sel_target = dst_folders.Add(new_sub_folder, Type.Missing);
					// An automatically created folder is written to the filtering log as a
					// warning.
					FWLog(tr("Created new folder automatically : {0}"), new_sub_folder);
				}
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
				if (new_sub_folder == null)
				{
					FELog(tr("Failed to build new folder name on {0}"), target_folder.SubFolder);
				}
				else
				{
					FELog(tr("Failed to create folder: {0}"), new_sub_folder);
				}
			}
			finally
			{
				// src_target is released only when a replacement exists, which keeps the caller's
				// folder alive on the fallback paths.
				if (dst_folders != null) ReleaseComObject(dst_folders);
				if (sel_target != null && src_target != null) ReleaseComObject(src_target);
			}
			return sel_target != null ? sel_target : src_target;
		}
		//
		// Build folder name by match valule replacement
		//    param[0] : target folder name pattern
		//    param[1] : macthed regulare expression key valuse
		//    return : built folder name
		//
		private string build_folder_name(string base_pattern, Dictionary<string, string> match_values)
		{
			// Each capture name becomes a <name> placeholder that is replaced with its value: the
			// pattern Client-<id> with id captured as 42 gives Client-42, and <0> stands for the
			// whole match. Placeholders with no capture stay in the name as written.
			string build_pattern = base_pattern;
			foreach (string keyname in match_values.Keys)
			{
				string formkey = string.Format("<{0}>", keyname);
				build_pattern = Regex.Replace(build_pattern, formkey, match_values[keyname]);
			}
			return build_pattern;
		}

		// ==== Top-level event handlers
		//
		// Filter new mail item
		//    param[0] : target receive item
		//
		internal void OnItemRecieve(object Item)
		{
			// Only mail items whose MessageClass is exactly IPM.Note are filtered; any other
			// class, including longer ones that begin with IPM.Note, is left alone. Errors are
			// logged and not passed back to the caller.
			if (Item is MailItem mitem)
			{
				try
				{
					if (mitem.MessageClass == "IPM.Note") doFilter(mitem);
				}
				catch (Exception ex)
				{
					ErrorLog("ApplicationEvent_ItemLoad : " + ex.Message);
				}							
			}
		}
		//
		// Filter the sent item
		//    param[0] : target sent item
		//
		internal void OnItemSent(object Item)
		{
			// Sent mail goes through the same trigger lookup as received mail, so it is filtered
			// only if its parent folder at this point is a trigger folder.
			if (Item is MailItem mitem)
			{
				try
				{
					if (mitem.MessageClass == "IPM.Note") doFilter(mitem);
				}
				catch (Exception ex)
				{
					ErrorLog("ApplicationEvent_ItemSend : " + ex.Message);
				}
			}
		}

		//===== utility
		//
		// Account and folder matching
		//    param[0] : target mail item
		//    param[1] : found account index
		//    param[2] : found trigger folder
		//
		internal bool find_account_trigger(MailItem mail, ref int accIndex, ref _FolderInfo trigger_folder)
		{
			// The item's parent folder EntryID is compared with the trigger folder keys of each
			// account in order, and the first hit sets both ref values and returns true. With no
			// match the ref values are left untouched. The parent folder is released in every
			// case.
			Folder parfolder = null;
			try
			{
				parfolder = mail.Parent as Folder;
				if (parfolder != null && AccountsManager != null && AccountsManager.AccountList != null)
				{
					for (int i = 0; i < AccountsManager.AccountList.Count; i++)
					{
						foreach (var _folderinfo in AccountsManager.AccountList[i].AccountRule.FilterRules.Keys)
						{
							if (_folderinfo.EntryID == parfolder.EntryID)
							{
								accIndex = i;
								trigger_folder = _folderinfo;
								return true;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				TraceLog(e.Message);
			}
			finally
			{
				if (parfolder != null) ReleaseComObject(parfolder);
			}
			return false;
		}

		//===== utility for filter functions
		//
		// Filtering log file setter
		//
		private void setFilteringLogger()
		{
			// If the logs directory cannot be created, the method stops before naming the file, so
			// FilteringLogFile and FilteringLogger stay as they were. The adapter gets two byte
			// limits, 1 MiB and 2 MiB, and a failure to build it leaves FilteringLogger null.
			string logdir = AppDataPath + Path.DirectorySeparatorChar
				+ "logs";
			try
			{
				if (!Directory.Exists(logdir)) Directory.CreateDirectory(logdir);
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
				return;
			}
			FilteringLogFile = logdir + Path.DirectorySeparatorChar
				+ "Filtering.log";

			try
			{
				SscLimitLogFileAdapter adapter = new SscLimitLogFileAdapter(FilteringLogFile,
					1048576L, 2097152L);
				FilteringLogger = new SscLogger(adapter);
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
				FilteringLogger = null;
			}
		}
		//
		// Filtering log message wrapper - no arguments call
		//
		public void FWLog(string message)
		{
			// Warning level; a null message or a missing logger writes nothing.
			if (FilteringLogger != null && message != null)
			{
				FilteringLogger.put(message, ELogLevel.ELOG_WARNING);
			}
		}
		//
		// Filtering log message wrapper - no arguments call
		//
		public void FELog(string message)
		{
			// Critical level, with the same null checks as the warning wrapper.
			if (FilteringLogger != null && message != null)
			{
				FilteringLogger.put(message, ELogLevel.ELOG_CRITICAL);
			}
		}
		//
		// Filtering log message wrapper - each item message call
		//
		public void FLog(string message, MailItem item, MAPIFolder target)
		{
			// Writes one trace line of comma-joined fields: the signature, the item's EntryID, the
			// target's EntryID, the message, then the translated subject and destination-folder
			// texts. When logging is on, item and target must not be null.
			if (FilteringLogger != null && message != null)
			{
				string itemmsg = string.Format(tr("Subject: {0}"), item.Subject);
				string targmsg = string.Format(tr("Destination folder: {0}"),
					target.FullFolderPath);
				string logmsg = String.Format("{0}, {1}, {2}, {3}, {4}, {5}", FILTER_LOG_SIGNATURE,
					item.EntryID, target.EntryID, message, itemmsg, targmsg);
				FilteringLogger.put(logmsg, ELogLevel.ELOG_TRACE);
			}
		}

		//
		// Filtering log message wrapper - no each item message call
		//
		public void FWLog(string format, params object[] argments)
		{
			// Placeholders are filled by plain text substitution of {0}, {1} and so on, not by
			// string.Format, so stray braces cannot throw and specifiers such as {0:N} stay as
			// written. Null arguments become empty text. For example, Cannot find target
			// folder:{0} with Inbox gives Cannot find target folder:Inbox.
			if (FilteringLogger != null && format != null)
			{
				for (int ic = 0; ic < argments.Length; ic++)
				{
					string arg = argments[ic] != null ? argments[ic].ToString() : "";
					format = format.Replace("{" + ic.ToString() + "}", arg);
				}
				FilteringLogger.put(format, ELogLevel.ELOG_WARNING);
			}
		}
		//
		// Filtering log message wrapper - no each item message call
		//
		public void FELog(string format, params object[] argments)
		{
			// Same substitution as the warning overload, written at critical level.
			if (FilteringLogger != null && format != null)
			{
				for (int ic = 0; ic < argments.Length; ic++)
				{
					string arg = argments[ic] != null ? argments[ic].ToString() : "";
					format = format.Replace("{" + ic.ToString() + "}", arg);
				}
				FilteringLogger.put(format, ELogLevel.ELOG_CRITICAL);
			}
		}

		//==== Filter functions 

		//
		// Filter manager event receiver
		//    param[0] : target sender object
		//
		public virtual void actionFilteringManager(object sender)
		{
			try
			{
				// Opens the rule manager modally; errors are logged, not shown to the user.
				var fMang = new Forms.Filter.FormFilteringManager(this);
				fMang.ShowDialog();
			}
			catch (Exception ex)
			{
				ErrorLog(ex.Message);
			}
		}
		//
		//  Filter logger viewer event receiver
		//    param[0] : target sender object
		//
		public virtual void actionFilteringLog(object sender)
		{
			// jump target
			MailItem titem = null;
			// When the log viewer closes with OK, its chosen folder and item EntryIDs are used to
			// jump there. The explorer switches folder and view only if a different folder is
			// shown, then the item is selected on its own if the view can show it. Both looked-up
			// objects are released in finally.
			MAPIFolder tfolder = null;
			try
			{
				var fViewer = new Forms.Filter.FormLogViewer(this);
				if (fViewer.ShowDialog() == DialogResult.OK)
				{
					// Folder activate on outlook
					string itemEntryID = fViewer.ItemEntryId;
					string targetEntryID = fViewer.FolderEntryId;
					tfolder = OutlookSession.GetFolderFromID(targetEntryID);
					if (tfolder != null)
					{
						string targetStoreID = tfolder.StoreID;
						if (CurrentExplorer.CurrentFolder.EntryID != tfolder.EntryID)
						{
							CurrentExplorer.Explorer.CurrentFolder = tfolder;
							CurrentExplorer.Explorer.CurrentView = tfolder.CurrentView;
						}
						// The item is looked up with the store ID of the folder that was just
						// found.
						titem = OutlookSession.GetItemFromID(itemEntryID, targetStoreID) as MailItem;
						if (titem != null)
						{
							CurrentExplorer.Explorer.ClearSelection();
							if (CurrentExplorer.Explorer.IsItemSelectableInView(titem))
							{
								CurrentExplorer.Explorer.AddToSelection(titem);
							}
						}
					}
				}
			}
			catch (Exception fe)
			{
				ErrorLog(fe.Message);
			}
			finally
			{
				if (titem != null) ReleaseComObject(titem);
				if (tfolder != null) ReleaseComObject(tfolder);
			}
		}
		//
		// Immediate yield filter trigger
		//    param[0] : target sender object
		//
		public virtual void actionYieldFilter(object sender)
		{
			try
			{
				// Wraps yieldFilter so that any exception escaping it is logged instead of
				// reaching the ribbon.
				yieldFilter();
			}
			catch (Exception fe)
			{
				ErrorLog(fe.Message);
			}
		}
		//
		// Immediate cross filter trigger
		//    param[0] : target sender object
		//
		public virtual void actionCrossFilter(object sender)
		{
			try
			{
				xrossFilter();
			}
			catch (Exception fe)
			{
				ErrorLog(fe.Message);
			}
		}

		//===== Help
		//
		// Help action trigger
		//    param[0] : target sender object
		//
		public virtual void actionHelp(object sender)
		{
			// The failure box appears when there is no help URL, when Process.Start throws, or
			// when it returns null.
			bool result = false;
			try
			{
				string url = null;
				if ((url = ProductInformation.getUrlHelp()) != null)
				{
					result = Process.Start(url) != null;
				}
			}
			catch { result = false; }
			if (!result)
			{
				MessageBox.Show(tr("Failed to open web site."), Title);
			}
		}
		//
		// About action trigger
		//    param[0] : target sender object
		//
		public virtual void actionAbout(object sender)
		{
			try
			{
				// The license is read fresh each time the About form opens.
				LicenseInfo info = CheckLicense();
				var fAbout = new Forms.Common.FormAbout(this, info);
				fAbout.ShowDialog();
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
		}

		//===== License
		//
		// License action trigger
		//    param[0] : target sender object
		//
		public virtual void actionLicense(object sender)
		{
			if (null != LicenseInspector)
			{
				// Needs a license inspector and at least one account mail address, and the
				// addresses are passed to the form; with no addresses the user is told to set up
				// accounts and no form opens.
				List<string> registrantAddress = AccountList.getMailAddressList();
				if (registrantAddress.Count == 0)
				{
					MessageBox.Show(tr("Set up your accounts."), Title, MessageBoxButtons.OK);
					return;
				}
				// The translator group is opened before the form and closed in finally, so the
				// form's texts resolve in the FormLicense group and the group is closed even if
				// the form throws.
				LanguageTranslator?.beginGroup("FormLicense");
				try
				{
					var sealLicense = new Sealed.FormLicense(Title, LanguageTranslator, LicenseInspector, registrantAddress);
					sealLicense.ShowDialog();
				}
				finally
				{
					LanguageTranslator?.endGroup();
				}
			}
		}

		//
		// License informatin action trigger
		//    param[0] : target sender object
		//
		public virtual void actionInformation(object sender)
		{
			try
			{
				if (null != LicenseInspector)
				{
					// Only a non-null information text from the inspector is shown.
					var info = LicenseInspector.peekInformation();
					if (null != info)
					{
						MessageBox.Show(info, Title, MessageBoxButtons.OK);
					}
				}
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
		}

		//===== Option
		//
		// Option update action trigger
		//    param[0] : target sender object
		//
		public virtual void actionOptionUpgrade(object sender)
		{
		}

		//
		// Option locale selection
		//    param[0] : target sender object
		//
		public virtual void actionOptionLocale(object sender)
		{
			try
			{
				// The chosen locale is saved only when the dialog returns OK, and it is written to
				// addinLocalSettings rather than to localSettings.
				var setting = new FormLanguage(addinLocalSettings.Data.Option.Locale, LanguageTranslator);
				if (setting.ShowDialog() == DialogResult.OK)
				{
					addinLocalSettings.Data.Option.Locale = setting.Locale;
					addinLocalSettings.Write();
				}
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
		}

		//
		// Option update license checker on/off
		//    param[0] : target sender object
		//
		public virtual void actionOptionUpdateChecker(object sender)
		{
			try
			{
				// Filling ApplicationName here also makes later CheckAddinVersionUp calls skip
				// their check.
				if (ApplicationName == null)
				{
					ApplicationName = OutlookApplication.Application.Name;
				}
				LicenseInspector.VersionCheckSettings(ApplicationName, getVersionType());
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}

		}

		//
		// Option change log level
		//    param[0] : target sender object
		//
		public virtual void actionOptionLogLevel(object sender)
		{
			try
			{
				// On OK the new level is applied to the live Logger and also saved in the local
				// settings.
				var logForm = new FormLogLevel(Logger.LogLevel, LanguageTranslator);
				if (logForm.ShowDialog() == DialogResult.OK)
				{
					Logger.LogLevel = logForm.LogLevel;
					addinLocalSettings.Data.Option.LogLevel = logForm.LogLevel;
					addinLocalSettings.Write();
				}
			}
			catch (Exception e)
			{
				ErrorLog(e.Message);
			}
		}

		//===== auxiliary
		public static void AddIn_Startup(Microsoft.Office.Interop.Outlook.Application application, BizLogic logic)
		{
			// A null logic does nothing. A startup exception is logged to LocalLog, when present,
			// and then thrown again to the caller.
			if (logic != null)
			{
				try
				{
					logic.onStartup(application);
				}
				catch (Exception ex)
				{
					LocalLog?.WriteLine("ThisAddIn_Startup ex: " + ex.Message);
					throw ex;
				}
			}
		}
		//
		// Controls tr translator iterator
		//    param[0] : Translateing Component
		//
		public void tr_controls(Component component)
		{
			// Every control first gets its context menu translated, then at most one type-specific
			// translator, picked by the first matching type in this chain, and then each child
			// control is handled the same way. TabPage derives from Panel, so pages reached
			// through the recursion hit the empty tr_Panel and keep the text tr_TabControl gave
			// them.
			tr_ContextMenu(component as Control); //  common component

			if (component is Form form)
			{
				tr_Form(form);
			}
			else if (component is TabControl tabc)
			{
				tr_TabControl(tabc);
			}
			else if (component is Panel)
			{
				tr_Panel(component as Panel);
			}
			else if (component is Label)
			{
				tr_Label(component as Label);
			}
			else if (component is Button)
			{
				tr_Button(component as Button);
			}
			else if (component is RadioButton)
			{
				tr_RadioButton(component as RadioButton);
			}
			else if (component is CheckBox)
			{
				tr_CheckBox(component as CheckBox);
			}
			else if (component is ComboBox)
			{
				tr_ComboBox(component as ComboBox);
			}
			else if (component is GroupBox)
			{
				tr_GroupBox(component as GroupBox);
			}
			else if (component is TextBox)
			{
				tr_TextBox(component as TextBox);
			}
			else if (component is ToolStrip)
			{
				tr_ToolStrip(component as ToolStrip);
			}
			else if (component is ListBox)
			{
				tr_ListBox(component as ListBox);
			}
			else if (component is ListView)
			{
				tr_ListView(component as ListView);
			}

			if (component is Control ctl && ctl.HasChildren)
			{
				foreach (Control child in ctl.Controls)
				{
					tr_controls(child);
				}
			}
		}

		#region Ribbon Private method
		//
		// Ribbon quick access menu translator
		//    param[0] : target ribbon tab
		//
		private void tr_ribbonTab(RibbonTab tab)
		{
			tab.Label = tr(tab.Label);
		}
		//
		// Ribbon group translator
		//    param[0] : target ribbon group
		//
		private void tr_ribbonGroup(RibbonGroup group)
		{
			group.Label = tr(group.Label);
		}
		//
		// Ribbon split button translator
		//   param[0] : target ribbon split butten
		//
		private void tr_ribbonSplitButton(RibbonSplitButton button)
		{
			// Ribbon items have their label, screen tip and super tip replaced in place by their
			// translations.
			button.Label = tr(button.Label);
			button.ScreenTip = tr(button.ScreenTip);
			button.SuperTip = tr(button.SuperTip);
		}
		//
		// Ribbon button translator
		//   param[0] : target ribbon button
		//
		private void tr_ribbonButton(RibbonButton button)
		{
			button.Label = tr(button.Label);
			button.ScreenTip = tr(button.ScreenTip);
			button.SuperTip = tr(button.SuperTip);
		}
		#endregion

		//
		// WinForm translator
		//    param[0] : target form object
		//
		public void tr_Form(Form ctl)
		{
			// Translates the caption and then the form's main menu strip; a form without one is
			// handled by the null check in tr_MenuStrip.
			ctl.Text = tr(ctl.Text);
			tr_MenuStrip(ctl.MainMenuStrip);
		}
		//
		// MenuStrip translator
		//   param[0] : target menu strip
		//
		public void tr_MenuStrip(MenuStrip menu)
		{
			if (menu != null)
			{
				ToolStripItemCollection items = menu.Items;
				if (items != null && 0 < items.Count)
				{
					foreach (ToolStripItem child in items)
					{
						tr_ToolStripMenuItem(child);
					}
				}
			}
		}
		//
		// ContextMenu translator
		//    param[0] : menu owner control
		//
		public void tr_ToolStripMenuItem(ToolStripItem child)
		{
			// Translates text and tooltip, then recurses depth-first into drop-down items, so
			// nested menus of any depth are covered.
			child.Text = tr(child.Text);
			child.ToolTipText = tr(child.ToolTipText);
			if (child is ToolStripMenuItem subchld && subchld.HasDropDownItems)
			{
				foreach (ToolStripItem sub in subchld.DropDownItems)
				{
					tr_ToolStripMenuItem(sub);
				}
			}
		}
		//
		// ContextMenu translator
		//   param[0] : context menu owner control
		//
		public void tr_ContextMenu(Control ctl)
		{
			// A null control, or one without a context menu, is ignored, which lets tr_controls
			// call this for every component.
			if (ctl != null)
			{
				ContextMenuStrip context = ctl.ContextMenuStrip;
				if (context != null)
				{
					ToolStripItemCollection items = context.Items;
					if (items != null && 0 < items.Count)
					{
						foreach (ToolStripItem child in items)
						{
							tr_ToolStripMenuItem(child);
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks legacy MenuItem trees; a child that is not a MenuItem becomes null and is skipped
		/// by the null check.
		/// </summary>
		public void tr_MenuItem(MenuItem mitem)
		{
			if (mitem != null)
			{
				mitem.Text = tr(mitem.Text);
				if (mitem.MenuItems != null)
				{
					foreach (var child in mitem.MenuItems)
					{
						tr_MenuItem(child as MenuItem);
					}
				}
			}
		}
		//
		// TabControl translator
		//   param[0] : target tab control
		//
		public void tr_TabControl(TabControl control)
		{
			// Each page's text and tooltip are translated here, not through the control recursion.
			if (control != null)
			{
				control.Text = tr(control.Text);
				if (control.TabPages != null)
				{
					foreach (TabPage child in control.TabPages)
					{
						tr_TabPage(child);
					}
				}
			}
		}
		//
		// TabPage translator
		//   param[0] : target tab page
		//
		public void tr_TabPage(TabPage control)
		{
			if (control != null)
			{
				control.Text = tr(control.Text);
				control.ToolTipText = tr(control.ToolTipText);
			}
		}
		//
		// ToolStrip translator
		//   param[0] : target tool strip
		//
		public void tr_ToolStrip(ToolStrip ctl)
		{
			// Only top-level items are translated; unlike the menu path, drop-down items are not
			// walked.
			ToolStripItemCollection items = ctl.Items;
			if (items != null && 0 < items.Count)
			{
				foreach (ToolStripItem child in items)
				{
					tr_ToolStripItem(child);
				}
			}
		}
		//
		// ToolStrip item translator
		//    param[0] : target tool strim item
		//
		public void tr_ToolStripItem(ToolStripItem child)
		{
			child.Text = tr(child.Text);
			child.ToolTipText = tr(child.ToolTipText);
		}
		//
		// Panel translator
		//    param[0] : target panel
		//
		public void tr_Panel(Panel ctl)
		{
		}
		//
		// Label translator
		//    param[0] : target label
		//
		public void tr_Label(Label ctl)
		{
			ctl.Text = tr(ctl.Text);
		}
		//
		// Button translator
		//    param[0] : target button
		//
		public void tr_Button(Button ctl)
		{
			ctl.Text = tr(ctl.Text);
		}
		//
		// RadioButton translator
		//    param[0] : target radio button
		//
		public void tr_RadioButton(RadioButton ctl)
		{
			ctl.Text = tr(ctl.Text);
		}
		//
		// CheckBox translator
		//    param[0] : target check button
		//
		public void tr_CheckBox(CheckBox ctl)
		{
			ctl.Text = tr(ctl.Text);
		}
		//
		// ComboBox translator
		//    param[0] : target combo box
		//
		public void tr_ComboBox(ComboBox ctl)
		{
			// Every item must be a string, or the foreach cast throws. The list is rebuilt from
			// translated copies, and clearing it drops the current selection, so this belongs
			// before a selection is set.
			ctl.Text = tr(ctl.Text);
			List<string> comboTrans = new List<string>();
			foreach (string combo in ctl.Items)
			{
				comboTrans.Add(tr(combo));
			}
			ctl.Items.Clear();
			foreach (string translated in comboTrans)
			{
				ctl.Items.Add(translated);
			}
		}
		//
		// GroupBox translator
		//    param[0] : target group box
		//
		public void tr_GroupBox(GroupBox ctl)
		{
			ctl.Text = tr(ctl.Text);
		}
		//
		// TextBox translator
		//    param[0] : target text box
		//
		public void tr_TextBox(TextBox ctl)
		{
			ctl.Text = tr(ctl.Text);
		}
		//
		// ListBox translator
		//   param[0] : target list box
		//
		public void tr_ListBox(ListBox ctl)
		{
			// List boxes and list views only have their Text property translated, not their items.
			ctl.Text = tr(ctl.Text);
		}
		//
		// ListView translator
		//    param[0] : target list view
		//
		public void tr_ListView(ListView ctl)
		{
			ctl.Text = tr(ctl.Text);
		}
	}
}
