/*
 * Supplies the mail-filter product's fixed identity values to BizProduct through overrides, with
 * an empty list of named components, and reads its version information from the assembly's own
 * file.
 */
using System.Diagnostics;

namespace SsAddin
{
	/// <summary>
	/// The mail-filter product: its names, settings version and version information.
	/// </summary>
	public class FilterProduct : BizProduct
	{
		public FilterProduct() : base(new System.Collections.Generic.List<Seal.ExternallyProduct>())
		{
		}

		protected override string getProductKey() => "PRODUCT_KEY_PLACEHOLDER";
		protected override string getProductNickname() => "Mail Filter";
		public override int getSettingsVersion() => 1;
		protected override string getResourceNamespaceName() => "SsAddin";
		protected override string getAddinDll() => "SsAddin";

		protected override FileVersionInfo getFileVersionInfo()
		{
			// Read from the file once and kept in _fileVersionInfo; later calls return that same
			// object.
			if (_fileVersionInfo == null) _fileVersionInfo = FileVersionInfo.GetVersionInfo(typeof(FilterProduct).Assembly.Location);
			return _fileVersionInfo;
		}
	}
}
