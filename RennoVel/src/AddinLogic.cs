/*
 * Sets up the runtime environment of an Outlook add-in and gives its forms translation and
 * window-position services. File paths, version and company are read lazily from the assembly
 * passed to the constructor and cached in private fields. The constructor then builds, in a fixed
 * order, the local log, the per-user data and temp folders, the local settings, and a logger whose
 * level comes from those settings. InitializeLogic must be called afterwards to load a translator
 * and a position keeper. onStartup wraps the Outlook application, explorers and inspectors, and
 * Outlook's quit event tears them down again through onQuit.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Cryptography;

using Seal.Slogger;
using SsSettings;

namespace RennoVel
{
    public class AddinLogic
    {
        public static int SupportVSTOVersion = 15; // 15 is VSTO 2013.
        /// <summary>
        /// Static, so every instance shares one local log. It is null when creation failed, which
        /// is why every use goes through the null-conditional operator.
        /// </summary>
        public static LocalLogger LocalLog;

        // assembly
        public Assembly AddinAssembly { get; private set; }

        // addin local settings
        public AddinLocalSettings<AddinLocalSetting> addinLocalSettings { get; set; }
        
        // version information
        private Version _CurrentVersion;
        /// <summary>
        /// Computed on first read by getCurrentVersion and cached, so the assembly is asked only
        /// once.
        /// </summary>
        public Version CurrentVersion { get { return this.getCurrentVersion(); } }
        public string AddinVersion { get { return this.CurrentVersion.ToString(); } }

        // product company name
        private string _AddinCompany;
        public string AddinCompany { get { return this.getAddinCompany(); } }

        // product title
        private string _AddinTitle;
        /// <summary>
        /// Caption for the message box in checkInitialMessage. It is separate from AddinTitle and
        /// keeps this default unless a caller sets it.
        /// </summary>
        public string Title { get; set; } = "Error !";
        /// <summary>
        /// Comes from the static ProductInformation. SetProduct must therefore run before the first
        /// read, or the title is null.
        /// </summary>
        public string AddinTitle { get { return this.getProductTitle(); } }

        // fullpathname of this addin dll
        private string _AddinFullPathName;
        public string AddinFullPathName { get { return this.getAddinFullPathName(); } }
        // folder path of this addin dll
        private string _AddinPath;
        public string AddinPath { get { return this.getAddinPath(); } }
        // filename of this addin dll
        private string _AddinFileName;
        public string AddinFileName { get { return this.getAddinFileName(); } }
        // fileNode of addin dll
        private string _AddinFileNode;
        public string AddinFileNode { get { return this.getAddinFileNode(); } }

        // AppData patah
        public string AppDataPath { get; protected set; }
        // work path
        public string AppWorkPath { get; protected set; }
        // screen keeper
        protected FormPositionKeeper AppPositionKeeper;
        /// <summary>
        /// Set by setAppPaths to the "screen" folder under AppDataPath and passed to the position
        /// keeper in SetScreenKeeper.
        /// </summary>
        protected string AppScreenKeeperPath { get; private set; }

        // Product Infomation
        public static ThisProduct ProductInformation { get; private set; }
        /// <summary>
        /// Static, so all instances share one product. getProductTitle caches the title only once
        /// it is non-null, so a call made after an earlier read still takes effect.
        /// </summary>
        public static void SetProduct(ThisProduct biz_product)
        {
            AddinLogic.ProductInformation = biz_product;
        }

        // log file path
        public string LogFile { get; private set; }
        // logger
        public SscLogger Logger { get; set; }

        // message
        protected string InitialMessage;
        /// <summary>
        /// Shows the stored setup failure at most once, because the field is cleared after display.
        /// Each failing setup step overwrites the field, so only the last message is shown.
        /// </summary>
        public void checkInitialMessage()
        {
            if (this.InitialMessage != null)
            {
                System.Windows.Forms.MessageBox.Show(InitialMessage, this.Title, MessageBoxButtons.OK);
                this.InitialMessage = null;
            }
        }

        // constructor
        public AddinLogic(System.Reflection.Assembly assembly)
        {
            // Must be assigned first, because every lazy getter used by the steps below reads the
            // assembly.
            this.AddinAssembly = assembly;

            // setup local log
            this.setLocalLog();

            // AddinTitle is null here unless SetProduct ran earlier, and string.Format then writes
            // " started".
            LocalLog?.WriteLine(string.Format("{0} started", this.AddinTitle));

            // setup directories
            this.setAppPaths();

            // setup addin local settings
            this.setAddinLocalSettings();

            // setup logger
            this.setLogger();
        }

        /// <summary>
        /// Base answer for any item type is false. Derived logic overrides this to claim the item
        /// types it handles.
        /// </summary>
        public virtual bool IsTargetItemType(EItemType item_type)
        {
            return false;
        }

        // setup application paths
        protected void setAppPaths()
        {
            // On failure the error is only logged. AppDataPath and the paths after it stay null
            // and the constructor carries on.
            try
            {
                this.AppDataPath = this.applicationDataPath();
                // applicationWorkPath builds on the AppDataPath set in the line above, so these
                // two assignments must stay in this order.
                this.AppWorkPath = this.applicationWorkPath();

                this.AppScreenKeeperPath = Path.Combine(this.AppDataPath, "screen");
            }
            catch (Exception ex)
            {
                LocalLog?.WriteLine(ex.Message);
            }
        }

        // local settings
        private void setAddinLocalSettings()
        {
            // A failure leaves addinLocalSettings null and records a message that
            // checkInitialMessage can show later.
            try
            {
                var file_name = this.AppDataPath + Path.DirectorySeparatorChar + "addin.local";
                this.addinLocalSettings = new AddinLocalSettings<AddinLocalSetting>(file_name);
                LocalLog?.WriteLine("setAddinLocalSettings : finished");
            }
            catch (Exception ex)
            {
                LocalLog?.WriteLine("setAddinLocalSettings ex:" + ex.Message);
                this.InitialMessage = "Failed to setup addin local settings";
            }
        }

        // setup local log
        private void setLocalLog()
        {
            // The log name is the DLL file name without its extension, for example "Foo" for
            // C:\x\Foo.dll, or "unknown" when no path is available.
            string log = "";
            {
                if (!string.IsNullOrEmpty(this.AddinFullPathName))
                {
                    log = Path.GetFileNameWithoutExtension(this.AddinFullPathName);
                }

                if (string.IsNullOrEmpty(log))
                {
                    log = "unknown";
                }
            }

            try
            {
                // Uses the non-roaming local folder, unlike applicationDataPath, which uses the
                // roaming ApplicationData folder.
                var log_dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(log_dir))
                {
                    log_dir = @"C:\temp";
                }
                // Produces <LocalAppData>\<Company>\<FileNode>\<log>.log. Both FileNode and log
                // come from the DLL file name, so for Foo.dll this is ...\<Company>\Foo\Foo.log.
                log_dir = log_dir + Path.DirectorySeparatorChar + this.AddinCompany
                                  + Path.DirectorySeparatorChar + this.AddinFileNode
                                  + Path.DirectorySeparatorChar + log
                                  + ".log";
                LocalLog = new LocalLogger(log_dir);
            }
            catch
            {
                // Any exception, including one from the AddinCompany or AddinFileNode getters,
                // ends here and leaves the local log null.
                this.InitialMessage = "Failed to create local log.";
                LocalLog = null;
            }
        }

        // setup logger
        private void setLogger() 
        {
            // Warning is the level used when the settings carry no Option.
            ELogLevel current_log_level = ELogLevel.ELOG_WARNING;
            // The logs folder sits under the roaming data folder created by setAppPaths.
            var log_dir = this.AppDataPath + Path.DirectorySeparatorChar + "logs";

            try
            {
                if (!Directory.Exists(log_dir))
                {
                    Directory.CreateDirectory(log_dir);
                }
            }
            catch (Exception ex)
            {
                LocalLog?.WriteLine(ex.Message);
                // Returning early leaves Logger null, so ErrorLog, TraceLog, WarningLog and
                // DebugLog do nothing afterwards.
                return;
            }

            // For Foo.dll this gives ...\<Company>\Foo\logs\Foo.log.
            this.LogFile = log_dir + Path.DirectorySeparatorChar + this.AddinFileNode + ".log";

            try
            {
                var logger_adapter = new SscLimitLogFileAdapter(LogFile, 2 * 1024 * 1024, 4120576L);
                this.Logger = new SscLogger(logger_adapter);

                // current loglevel
                if (this.addinLocalSettings.Data != null)
                {
                    if (this.addinLocalSettings.Data.Option != null)
                    {
                        current_log_level = this.addinLocalSettings.Data.Option.LogLevel;
                    }
                }
            }
            catch (Exception ex)
            {
                this.InitialMessage = "Failed to create log :" + ex.Message;
                LocalLog?.WriteLine(ex.Message);
            }

            // Logger is still null here when its construction threw, and then no level is applied.
            if (this.Logger != null)
            {
                this.Logger.LogLevel = current_log_level;
            }
        }

        // get lcid
        public uint getLcid()
        {
            // Every path that fails or meets an unsupported language falls back to this value.
            uint lcid = 1033; // English

            try
            {
                // If settings, Data or Option is null, this throws to the outer catch, which logs
                // the error and returns English.
                var locale = this.addinLocalSettings.Data.Option.Locale;
                if (locale == Seal.STranslator.ELocale.Auto)
                {
                    // default locale
                    try
                    {
                        // Reads Outlook's UI language through the wrapper. If onStartup has not
                        // run, OutlookApplication is null, and the exception lands in the inner
                        // catch.
                        lcid = (uint)OutlookApplication.LanguageSettings[Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI];

                        // Only Japanese is kept as it is. Any other UI language, for example 1031,
                        // becomes 1033.
                        if (lcid != 1041) // Japanese
                        {
                            lcid = 1033;
                        }
                    }
                    catch
                    {
                        lcid = 1033; // English
                    }
                }
                else
                {
                    // An explicit locale in the settings skips Outlook's UI language and is mapped
                    // to its LCID by the translator library.
                    lcid = Seal.STranslator.Translator.GetLcid(locale);
                }
            }
            catch (Exception ex)
            {
                this.ErrorLog(ex.Message);
                lcid = 1033; // English
            }

            return lcid;
        }

        // Translate
        public string TranslatorPath { get; set; }
        public Seal.STranslator.XmlTranslator LanguageTranslator { get; protected set; }
        public uint Lcid { get; private set; }
        /// <summary>
        /// TranslatorPath is set to the add-in folder even when no file is given. A missing or
        /// nonexistent file leaves LanguageTranslator null, and tr then returns its input.
        /// </summary>
        protected void SetTranslator(uint lcid, string filename = null)
        {
            this.Lcid = lcid;
            this.LanguageTranslator = null;

            this.TranslatorPath = this.AddinPath;

            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                this.LanguageTranslator = new Seal.STranslator.XmlTranslator(filename);
            }
        }

        /// <summary>
        /// Stream variant: a null reader likewise leaves no translator.
        /// </summary>
        protected void SetTranslator(uint lcid, StreamReader reader = null)
        {
            this.Lcid = lcid;
            this.LanguageTranslator = null;

            if (reader != null)
            {
                this.LanguageTranslator = new Seal.STranslator.XmlTranslator(reader);
            }
        }

        // setup
        public virtual void InitializeLogic(uint lcid, string translate_filepath = null)
        {
            // Runs after construction and needs AppScreenKeeperPath from the constructor. It must
            // also run before OnFormLoad for translation or position restore to happen.
            this.SetTranslator(lcid, translate_filepath);
            this.SetScreenKeeper();
        }

        // screen
        private void SetScreenKeeper()
        {
            try
            {
                // On failure the keeper stays null, and OnFormLoad and OnFormClosed then skip
                // position handling.
                this.AppPositionKeeper = new FormPositionKeeper(this.AppScreenKeeperPath);
            }
            catch (Exception ex)
            {
                this.ErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Pair with OnFormClosed. beginGroup opens a translation group named after the form before
        /// the controls are translated, and OnFormClosed closes it with endGroup.
        /// </summary>
        public void OnFormLoad(Form form, bool keep_position = false)
        {
            if (keep_position)
            {
                this.AppPositionKeeper?.Restore(form);
            }

            this.LanguageTranslator?.beginGroup(form.Name);
            this.LanguageTranslator?.tr_controls(form);
        }

        public void OnFormClosed(Form form, bool keep_position = false)
        {
            this.LanguageTranslator?.endGroup();
            if (keep_position)
            {
                // Records the form's position on close so that a later OnFormLoad with
                // keep_position can restore it.
                this.AppPositionKeeper?.Regist(form);
            }
        }

        /// <summary>
        /// With no translator, or a null or empty msg, msg comes back unchanged. If the translator
        /// returns null, null is returned rather than msg.
        /// </summary>
        public string tr(string msg)
        {
            if (this.LanguageTranslator != null && !string.IsNullOrEmpty(msg))
            {
                var translated = this.LanguageTranslator.tr(msg);
                if (translated != null)
                {
                    if (0 <= translated.IndexOf(@"\n")) // マイクロソフト様送付資料の改行文字対応
                    {
                        // Replaces the two literal characters backslash and n with a real line
                        // break, so "a\nb" becomes "a", a newline and "b".
                        translated = translated.Replace(@"\n", Environment.NewLine);
                    }
                }
                return translated;
            }

            return msg;
        }

        // Product
        private Version getCurrentVersion()
        {
            // Cached after the first success. Any failure, such as a null AddinAssembly, is
            // rethrown as a generic setup exception and the original error is lost.
            if (this._CurrentVersion == null)
            {
                try
                {
                    var name = this.AddinAssembly.GetName();
                    this._CurrentVersion = name.Version;
                }
                catch
                {
                    throw new Exception("Addin setup error!");

                }
            }
            return this._CurrentVersion;
        }

        private string getAddinCompany()
        {
            if (this._AddinCompany == null)
            {
                try
                {
                    // GetCustomAttribute returns null when the assembly has no company attribute.
                    // Reading .Company then throws, and this surfaces as the generic setup
                    // exception.
                    this._AddinCompany = AddinAssembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
                }
                catch
                {
                    throw new Exception("Addin setup error!");
                }
            }
            return this._AddinCompany;
        }

        private string getProductTitle()
        {
            if (this._AddinTitle == null)
            {
                try
                {
                    // The null-conditional operator means this does not throw when no product is
                    // set. The title then stays null and is looked up again on the next read.
                    this._AddinTitle = AddinLogic.ProductInformation?.ProductTitle;
                }
                catch
                {
                    throw new Exception("Addin setup error! - no product title -");
                }
            }
            return this._AddinTitle;
        }

        private string getAddinFullPathName()
        {
            if (this._AddinFullPathName == null)
            {
                try
                {
                    // With no assembly the path stays null. AddinPath is then null too, because
                    // Path.GetDirectoryName returns null for null input.
                    if (this.AddinAssembly != null)
                    {
                        var codeBasePath = this.AddinAssembly.CodeBase;
                        this._AddinFullPathName = new Uri(codeBasePath).LocalPath;
                    }
                }
                catch
                {
                    throw new Exception("Addin setup error!");
                }
            }
            return this._AddinFullPathName;
        }

        private string getAddinPath()
        {
            if (this._AddinPath == null)
            {
                try
                {
                    this._AddinPath = Path.GetDirectoryName(this.AddinFullPathName);
                }
                catch
                {
                    throw new Exception("Addin setup error!");
                }
            }
            return this._AddinPath;
        }

        private string getAddinFileName()
        {
            // Also fills _AddinFileNode as a side effect, so AddinFileNode does not need a second
            // lookup.
            if (this._AddinFileName == null && this.AddinAssembly != null)
            {
                try
                {
                    this._AddinFileName = Path.GetFileName(this.AddinFullPathName);
                    if (this._AddinFileNode == null)
                    {
                        this._AddinFileNode = Path.GetFileNameWithoutExtension(this._AddinFileName);
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            return this._AddinFileName;
        }

        private string getAddinFileNode()
        {
            if (this._AddinFileNode == null)
            {
                // Strips the extension, so Foo.dll becomes Foo.
                this._AddinFileNode = Path.GetFileNameWithoutExtension(this.AddinFileName);
            }
            return this._AddinFileNode;
        }

        /// <summary>
        /// Builds &lt;Roaming AppData&gt;\&lt;Company&gt;\&lt;FileNode&gt; and creates each level
        /// that is missing, so the returned folder exists.
        /// </summary>
        protected string applicationDataPath()
        {
            string ret = null;
            try
            {
                ret = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                ret = ret + Path.DirectorySeparatorChar + this.AddinCompany;
                if (!Directory.Exists(ret))
                {
                    Directory.CreateDirectory(ret);
                }
                ret = ret + Path.DirectorySeparatorChar + this.AddinFileNode;
                if (!Directory.Exists(ret))
                {
                    Directory.CreateDirectory(ret);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Static variant that takes the names as arguments and only composes the path. It creates
        /// no folders.
        /// </summary>
        public static string getApplicationDataPath(string company, string product)
        {
            string ret = null;
            try
            {
                ret = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                ret = ret + Path.DirectorySeparatorChar + company;
                ret = ret + Path.DirectorySeparatorChar + product;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Returns the "temp" folder under the data folder and creates it if needed. It computes
        /// the data folder itself when AppDataPath is not yet set.
        /// </summary>
        protected string applicationWorkPath()
        {
            string ret = this.AppDataPath;
            try
            {
                if (ret == null)
                {
                    ret = this.applicationDataPath();
                }

                ret = ret + Path.DirectorySeparatorChar + "temp";
                if (!Directory.Exists(ret))
                {
                    Directory.CreateDirectory(ret);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ret;
        }

        // Logger

        public int ReleaseComObject(object com_object, bool skip = false)
        {
            // The result is the count returned by Marshal.ReleaseComObject, 0 when nothing was
            // released, or -1 when the release threw.
            int ret = 0;

            skip = false;

            try
            {
                if (!skip)
                {
                    ret = Marshal.ReleaseComObject(com_object);
                }
            }
            catch
            {
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// The caller-info attributes fill in the calling member, file and line automatically, so
        /// callers pass only the message. Nothing is written while Logger is null.
        /// </summary>
        public void ErrorLog(string message, [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "", [System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        {
            if (Logger != null)
            {
                Logger.put(message, ELogLevel.ELOG_CRITICAL, callerMemberName, callerFilePath, callerLineNumber);
            }
        }

        /// <summary>
        /// Same as ErrorLog but at trace level.
        /// </summary>
        public void TraceLog(string message, [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "", [System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        {
            if (Logger != null)
            {
                Logger.put(message, ELogLevel.ELOG_TRACE, callerMemberName, callerFilePath, callerLineNumber); 
            }
        }

        /// <summary>
        /// Same as ErrorLog but at warning level.
        /// </summary>
        public void WarningLog(string message, [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "", [System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        {
            if (Logger != null)
            {
                Logger.put(message, ELogLevel.ELOG_WARNING, callerMemberName, callerFilePath, callerLineNumber);
            }
        }

        /// <summary>
        /// Same as ErrorLog but at debug level.
        /// </summary>
        public void DebugLog(string message, [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "", [System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        {
            if (Logger != null)
            {
                Logger.put(message, ELogLevel.ELOG_DEBUG, callerMemberName, callerFilePath, callerLineNumber);
            }
        }

        // 32/64 bit macro choice
        public bool Is32bitOffice { get; private set; }
        /// <summary>
        /// Both flags are set in onStartup from IntPtr.Size: 4 bytes means 32-bit and 8 bytes means
        /// 64-bit.
        /// </summary>
        public bool Is64bitOffice { get; private set; }

        // Outlook ApplicationWapper
        public ApplicationWrapper OutlookApplication { get; private set; }


        // Outlook Session
        public Microsoft.Office.Interop.Outlook.NameSpace OutlookSession { get; private set; }


        // WrapManagerForExplorer
        public ExplorersWrapper ExplorersManager { get; private set; }

        // ExplorerWrapper
        public ExplorerWrapper CurrentExplorer { get; protected set; }



        // WrapManagerForInspector
        public InspectorsWrapper InspectorsManager { get; private set; }

        /// <summary>
        /// The wrapper is created first so that the quit handler is attached before the session,
        /// explorers and inspectors are taken. Quitting Outlook then reaches onQuit through
        /// Destroy.
        /// </summary>
        public virtual void onStartup(Microsoft.Office.Interop.Outlook.Application application)
        {
            // Determine the bitness of Outlook and, in turn, the bitness of the add-in.
            Is32bitOffice = IntPtr.Size == 4;
            Is64bitOffice = IntPtr.Size == 8;

            // A virtual hook, so derived logic can supply its own ApplicationWrapper type.
            this.OutlookApplication = this.CreateApplicationWrapper(application);
            this.OutlookApplication.OnApplicationQuit += Destroy;

            this.OutlookSession = application.Session;

            this.ExplorersManager = ExplorersWrapper.Instance(this, application.Explorers);

            this.InspectorsManager = InspectorsWrapper.Instance(this, application.Inspectors);
        }

        /// <summary>
        /// Handler for the wrapper's quit event. It only forwards to the virtual onQuit.
        /// </summary>
        private void Destroy()
        {
            this.onQuit();
        }

        // ThisAddIn_Startupで最初に呼ばれる
        protected virtual ApplicationWrapper CreateApplicationWrapper(Microsoft.Office.Interop.Outlook.Application application)
        {
            return new ApplicationWrapper(this, application);
        }

        // Outlookとの接続を切る タスクマネージャで残っているプロセスを除外する
        public virtual void onQuit()
        {
            // Dispose( Derefer )
            if (this.InspectorsManager != null)
            {
                // Tears down inspectors first, then drops the current explorer, then the
                // explorers, and releases the session COM object last. Each field is set to null,
                // so a second call does nothing.
                this.InspectorsManager.Destroy();
                this.InspectorsManager = null;
            }

            // Dispose( Derefer )
            if (this.CurrentExplorer != null)
            {
                this.CurrentExplorer = null;
            }

            // Dispose( Derefer )
            if (this.ExplorersManager != null)
            {
                this.ExplorersManager.Destroy();
                this.ExplorersManager = null;
            }

            // ReleaseCom
            if (this.OutlookSession != null)
            {
                this.ReleaseComObject(this.OutlookSession);
                this.OutlookSession = null;
            }
        }

        /// <summary>
        /// This factory and the three below are virtual, so a derived class can return its own
        /// wrapper subclasses.
        /// </summary>
        public virtual ExplorersWrapper CreateExplorersWrapper(Microsoft.Office.Interop.Outlook.Explorers explorers)
        {
            return new ExplorersWrapper(this, explorers);
        }

        public virtual ExplorerWrapper CreateExplorerWrapper(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            return new ExplorerWrapper(this, explorer);
        }

        public virtual InspectorsWrapper CreateInspectorsWrapper(Microsoft.Office.Interop.Outlook.Inspectors inspectors)
        {
            return new InspectorsWrapper(this, inspectors);
        }

        public virtual InspectorWrapper CreateInspectorWrapper(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            return new InspectorWrapper(this, inspector);
        }

        public virtual ItemAccessor CreateAccessor(string name, object item, bool is_inline,
        bool release_on_close, bool inspector_child, bool manage_reply, bool manage_attachments)
        {
            // Chooses the accessor type by exact name. An unknown name returns null. Only
            // ItemEventAccessor uses the release, inspector, reply and attachment flags, and the
            // other types ignore them.
            ItemAccessor ret = null;

            if (name == "ItemAccessor")
            {
                ret =  new ItemAccessor(this, item, is_inline);
            }
            else if (name == "ItemInterface")
            {
                ret = new ItemInterface(this, item, is_inline);
            }
            else if (name == "ItemPropertyAccessor")
            {
                ret = new ItemPropertyAccessor(this, item, is_inline);
            }
            else if (name == "ItemEventAccessor")
            {
                ret = new ItemEventAccessor(this, item, is_inline, release_on_close, inspector_child, manage_reply, manage_attachments);
            }

            return ret;
        }

        public virtual ItemEventAccessor CreateManagingAccessor(object item, bool is_inline,
                                                                     bool release_on_close, 
                                                                     bool inspector_child,
                                                                     bool manage_reply,
                                                                     bool manage_attachments)
        {
            // Always builds the event-managing accessor, whatever item is given.
            return new ItemEventAccessor(this, item, is_inline, release_on_close, inspector_child, manage_reply, manage_attachments);
        }

        public void MoveToCenterOwner(Form form)
        {
            // Needs onStartup to have run, because OutlookApplication is read without a null
            // check. It centres the form on the active window: an owner with Left 100 and Width
            // 800 and a form of Width 400 gives Left 100 + (800 - 400) / 2 = 300.
            if (this.OutlookApplication.Application != null)
            {
                dynamic owner_object = this.OutlookApplication.Application.ActiveWindow();
                if (owner_object != null)
                {
                    form.Left = (owner_object.Left + (owner_object.Width - form.Width) / 2);
                    form.Top = (owner_object.Top + (owner_object.Height - form.Height) / 2);
                }
            }
        }

        public Control GetActiveWindowControl()
        {
            // Returns null when there is no Outlook wrapper or when both lookups fail. Errors are
            // logged, not thrown.
            Control ret = null;
            if (this.OutlookApplication != null)
            {
                try
                {
                    OfficeWin32Window owin = null;

                    dynamic active_window = this.OutlookApplication.ActiveWindow();
                    // A window without a control collection fails this lookup, and the handle
                    // fallback below is used.
                    try
                    {
                        // Reads Caption by late-bound reflection. A null caption makes ToString
                        // throw, and the catch then sends control to the handle fallback.
                        string caption = active_window.GetType().InvokeMember("Caption",
                                                        BindingFlags.GetProperty,
                                                        null /* binder */,
                                                        active_window /* target */,
                                                        null /* args */).ToString();
                        if (caption != null)
                        {
                            // Searches the window's controls, children included, for one whose
                            // name equals the caption, and takes the first match.
                            Control[] found = active_window.ControlCollection.Find(caption, true);
                            ret = found.Length > 0 ? found[0] : null;
                        }
                    }
                    catch
                    {
                        ret = null;
                    }
                    if (ret == null)
                    {
                        owin = new OfficeWin32Window(active_window);

                        // Control.FromHandle finds only a WinForms control that owns this handle.
                        // FromChildHandle also accepts a handle that belongs to a child of such a
                        // control.
                        ret = Control.FromHandle(owin.Handle);
                        if (ret == null)
                        {
                            ret = Control.FromChildHandle(owin.Handle);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.ErrorLog(ex.Message);
                    ret = null;
                }
            }
            return ret;
        }
    }
}
