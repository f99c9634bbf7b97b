/*
 * Declares delegate signatures for license condition and information changes, plus enums selecting
 * how a string is matched and compared.
 */
using Seal;

namespace RennoVel
{
	public delegate void LicenseConditionChangedHandler(
		Sealed.ELicenseType type, Sealed.Sealed.ELicenseCondition condition);
	public delegate void LicenseInformationChangedHandler(
		object sender, Sealed.SealedEventArgs e);
}

namespace RennoVel.BizFilter
{
	/// <summary>
	/// STRING is listed first, so it is the zero default.
	/// </summary>
	public enum EStrMatchType
	{
		STRING,

		MAILADDRESS,
		DOMAIN,
		HOST,
	}

	public enum EStrComparisonType
	{
		PARTIAL_MATCH,
		PERFECT_MATCH,
		WORD,
	}
}
