/*
 * Extends the add-in logic with global settings, a lazily built account list and a license
 * checker. onStartup runs the base startup first and then loads the settings from a file in the
 * app data folder. InitializeLicenseInspector must be called before any license query gives a real
 * result. Once the checker reports that it is initialized, its condition, information and update
 * events are relayed through this class's own events. CheckLicense normalizes the checker's
 * answer, and checkLicenseGuard uses it to gate a feature behind a dialog.
 */
using Sealed;
using Seal.Slogger;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RennoVel
{
  public class LicensedAddinLogic : AddinLogic
  {
    private _AccountList _account_list;

    public AddinGlobalSettings<AddinGlobalSetting> addinGlobalSettings { get; set; }

    public _AccountList AccountList => this.getAccountList();

    public Sealed.LicenseChecker LicenseInspector { get; private set; }

    public event Sealed.Sealed.SealedEventHandler OnLicenseInitialized;

    public event LicenseConditionChangedHandler OnLicenseChanged;

    public event LicenseInformationChangedHandler OnInformationChanged;

    protected LicensedAddinLogic(Assembly assembly)
      : base(assembly)
    {
      // Construction fails unless the static product information was set beforehand, because the
      // license checker is later built from its keys.
      if (AddinLogic.ProductInformation == null)
        throw new System.Exception("No product information defined!");
    }

    public override void onStartup(Microsoft.Office.Interop.Outlook.Application application)
    {
      base.onStartup(application);
      this.setAddinGlobalSettings();
    }

    private void setAddinGlobalSettings()
    {
      try
      {
        // Builds the path by plain concatenation: AppDataPath, then the platform directory
        // separator, then addin.global.
        string path = this.AppDataPath + Path.DirectorySeparatorChar + "addin.global";
        this.addinGlobalSettings = new AddinGlobalSettings<AddinGlobalSetting>(path);
        AddinLogic.LocalLog?.WriteLine("setAddinGlobalSettings : finished");
      }
      catch (System.Exception ex)
      {
        AddinLogic.LocalLog?.WriteLine("setAddinGlobalSettings ex:" + ex.Message);
        // On failure the exception is not rethrown: the settings property is not assigned here,
        // and the message goes to InitialMessage.
        this.InitialMessage = "Failed to setup addin global settings";
      }
    }

    private _AccountList getAccountList()
    {
      // Built on first access with the session current at that moment, then reused for later
      // calls.
      if (this._account_list == null)
        this._account_list = new _AccountList(this, this.OutlookSession);
      return this._account_list;
    }

    public override void InitializeLogic(uint lcid, string translate_filepath = null)
    {
      base.InitializeLogic(lcid, translate_filepath);
    }

    public bool InitializeLicenseInspector()
    {
      bool licenseInspector = false;
      try
      {
        this.LicenseInspector = new Sealed.LicenseChecker(this.AddinCompany, AddinLogic.ProductInformation.OemKey, this.AddinFileNode, AddinLogic.ProductInformation.ProductKey, this.CurrentVersion, this.Logger);
        this.LicenseInspector.setTranslator(this.LanguageTranslator);
        // Only the Initialized event is attached here; the condition, information and update
        // events are subscribed in its handler.
        this.LicenseInspector.Initialized += new Sealed.Sealed.SealedEventHandler(this.LicenseInspector_Initialized);
        AddinLogic.LocalLog?.WriteLine("LicenseInspector initialized");
        this.DebugLog("finished to initialize license check system");
        licenseInspector = true;
      }
      catch (System.Exception ex)
      {
        AddinLogic.LocalLog?.WriteLine("failed to initialize LicenseInspector ex:" + ex.Message);
        this.ErrorLog(ex.Message);
      }
      // False means building or setting up the checker threw; the error is logged, not rethrown.
      return licenseInspector;
    }

    private void LicenseInspector_Initialized(object sender, SealedEventArgs e)
    {
      this.OnLicenseInitialized?.Invoke(sender, e);
      // These handlers are attached only after the checker reports initialization, and after
      // OnLicenseInitialized listeners have run.
      this.LicenseInspector.ConditionChanged += new Sealed.Sealed.SealedEventHandler(this.onLicenseConditionChanged);
      this.LicenseInspector.InformationChanged += new Sealed.Sealed.SealedEventHandler(this.onLicenseInformationChanged);
      this.LicenseInspector.UpdateFinished += new Sealed.Sealed.SealedEventHandler(this.onLicenseUpdateFinished);
    }

    private void onLicenseUpdateFinished(object sender, SealedEventArgs e)
    {
      this.LicenseInspector.postInformation(this.tr("License informations was updated automatically."));
    }

    private void onLicenseConditionChanged(object sender, SealedEventArgs e)
    {
      LicenseInfo licenseInfo = new LicenseInfo();
      // The boolean result of Check is not used here, and RunType is passed on as the checker
      // filled it, without the changes CheckLicense makes.
      this.LicenseInspector.Check(ref licenseInfo);
      this.OnLicenseChanged?.Invoke(licenseInfo.RunType, licenseInfo.Condition);
    }

    private void onLicenseInformationChanged(object sender, SealedEventArgs e)
    {
      this.OnInformationChanged?.Invoke(sender, e);
    }

    public LicenseInfo CheckLicense()
    {
      LicenseInfo licenseInfo = new LicenseInfo();
      if (this.LicenseInspector != null)
      {
        // Trace: a failed check gives Enabled false and Type and RunType -1; a passing check of an
        // enabled Free license gives RunType Professional; with no checker the default LicenseInfo
        // is returned unchanged.
        if (!this.LicenseInspector.Check(ref licenseInfo))
        {
          licenseInfo.Enabled = false;
          licenseInfo.Type = (ELicenseType) (-1);
          licenseInfo.RunType = (ELicenseType) (-1);
        }
        if (!licenseInfo.Enabled)
          licenseInfo.RunType = (ELicenseType) (-1);
        else if (licenseInfo.Type == ELicenseType.Free)
          licenseInfo.RunType = ELicenseType.Professional;
      }
      return licenseInfo;
    }

    protected bool checkLicenseGuard(ELicenseType need_type, string url_request, string url_about)
    {
      // Short-circuits: when RunType already reaches need_type, no dialog appears; otherwise a
      // modal guard form centred on its parent decides, and only an OK result allows the feature.
      return this.CheckLicense().RunType >= need_type || new FormLicenseGuard((AddinLogic) this, need_type, url_request, url_about)
      {
        StartPosition = FormStartPosition.CenterParent
      }.ShowDialog() == DialogResult.OK;
    }

    internal ELicenseType licenseType()
    {
      LicenseInfo licenseInfo = this.CheckLicense();
      // Matches what CheckLicense already sets, so a disabled license yields -1.
      return licenseInfo.Enabled ? licenseInfo.RunType : (ELicenseType) (-1);
    }
  }
}
