// Stand-in for the maker's licensing library (namespace Sealed): a licence-server client that always refuses.
// No server is contacted: every check and registration is refused, and nothing is granted.
using System;
using System.Drawing;
using System.Windows.Forms;
using Seal.Slogger;
using Seal.STranslator;

namespace Sealed
{
	public class LicenseChecker
	{
		private readonly SscLogger logger;
		private XmlTranslator translator;
		private string information;
		private bool initialized;
		private bool periodicVersionCheck;

		// Raised once, at the end of the first Check (the caller subscribes after construction).
		public event Sealed.SealedEventHandler Initialized;
		// Never raised: a refused licence does not change.
		public event Sealed.SealedEventHandler ConditionChanged, UpdateFinished;
		public event Sealed.SealedEventHandler InformationChanged;

		public LicenseChecker(string company, string oemKey, string productFileNode, string productKey, Version version, SscLogger logger)
		{
			this.logger = logger;
			logger?.put("no license server: " + productFileNode + " " + version + " runs unlicensed", ELogLevel.ELOG_TRACE);
		}

		public void setTranslator(XmlTranslator translator)
		{
			this.translator = translator;
		}

		// Refuses: info is left as given (no licence) and false is returned.
		public bool Check(ref LicenseInfo info)
		{
			if (!initialized)
			{
				initialized = true;
				Initialized?.Invoke(this, new SealedEventArgs());
			}
			return false;
		}

		internal bool Register(string address, string activationCode)
		{
			logger?.put("license registration refused for " + address, ELogLevel.ELOG_WARNING);
			return false;
		}

		public LicenseServerInformation getSystemInformation()
		{
			return new LicenseServerInformation();
		}

		public void CheckVersion(string appName, int versionType, bool flag, out EVersionCheckResult result)
		{
			result = EVersionCheckResult.NoServerAnswered;
			logger?.put("version check: no version server answered", ELogLevel.ELOG_TRACE);
		}

		// The periodic check is kept in memory only; nothing is contacted.
		public void VersionCheckSettings(string appName, int versionType)
		{
			using (var form = new Form { Name = "FormVersionCheck", Text = "Periodic version check", FormBorderStyle = FormBorderStyle.FixedDialog,
				MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(320, 90) })
			{
				var check = new CheckBox { Name = "checkPeriodic", Text = "Check for a newer version periodically", Checked = periodicVersionCheck, Location = new Point(12, 15), AutoSize = true };
				var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(233, 55) };
				form.Controls.AddRange(new Control[] { check, ok });
				form.AcceptButton = ok;
				translator?.beginGroup(form.Name);
				translator?.tr_controls(form);
				translator?.endGroup();
				if (form.ShowDialog() == DialogResult.OK) periodicVersionCheck = check.Checked;
			}
		}

		public void postInformation(string text)
		{
			information = text;
			InformationChanged?.Invoke(this, new SealedEventArgs());
		}

		public string peekInformation()
		{
			return information;
		}
	}
}
