/*
 * Abstract product base whose two read-only properties call subclass overrides on every read, so
 * nothing is cached.
 */
namespace SsAddin
{
	public abstract class BizProduct : RennoVel.ThisProduct
	{
		protected abstract string getResourceNamespaceName();
		protected abstract string getAddinDll();
		public string ResourceNamespaceName => getResourceNamespaceName();
		public string AddinDll => getAddinDll();

		/// <summary>
		/// Passes the list straight to the base constructor.
		/// </summary>
		public BizProduct(System.Collections.Generic.List<Seal.ExternallyProduct> externally_products)
			: base(externally_products)
		{
		}
	}
}
