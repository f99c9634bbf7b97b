// Stand-in for the maker's licensing library (namespace Sealed): a licence-server client that always refuses.
// These are its shared types; no licence is ever granted, so LicenseInfo keeps its "no licence" defaults.
using System;

namespace Sealed
{
	public class Sealed
	{
		public delegate void SealedEventHandler(object sender, SealedEventArgs e);

		public enum ELicenseCondition { Unregistered }
	}

	public class SealedEventArgs : EventArgs
	{
	}

	// Signed (callers use -1 for "none") and ordered: Standard < Premium < Professional.
	public enum ELicenseType : int { Free, Standard, Premium, Professional }

	public enum EVersionCheckResult { NoServerAnswered }

	public class LicenseInfo
	{
		public bool Enabled { get; set; }
		public ELicenseType Type { get; set; }
		public ELicenseType RunType { get; set; }
		public Sealed.ELicenseCondition Condition { get; }
		public bool Master { get; }
		public bool SettingLock { get; }
		public string ActivationCode { get; }
	}

	// Addresses of the settings server; nothing listens there and the add-in never gets this far unlicensed.
	public class LicenseServerInformation
	{
		public string RegistSettingsURL { get; } = "http://127.0.0.1/settings/regist";
		public string CheckNeedUpdateSettingsURL { get; } = "http://127.0.0.1/settings/check";
		public string UpdateSettingsURL { get; } = "http://127.0.0.1/settings/update";
	}
}
