using System;
using System.Windows.Forms;

namespace RennoVel
{
  /// <summary>
  /// 製品データの概説クラス<br/>
  /// このクラスは、インスタンスを生成しない。
  /// </summary>
  public abstract class ThisProduct
  {
    public const string UrlSevenZipSharpLib = "https://github.com/squid-box/SevenZipSharp";
    public const string UrlIconion = "http://iconion.com/";

    protected System.Diagnostics.FileVersionInfo _fileVersionInfo;

    protected abstract string getProductKey();
    protected abstract System.Diagnostics.FileVersionInfo getFileVersionInfo();
    protected abstract string getProductNickname();
    public abstract int getSettingsVersion();

    public string ProductKey { get { return getProductKey(); } }
    /// <summary>
    /// Each read calls getFileVersionInfo again. ProductTitle, ProductDescription and
    /// ProductCopyright all go through it, so a null result makes them throw.
    /// </summary>
    protected System.Diagnostics.FileVersionInfo ProductFileVersionInfo { get { return getFileVersionInfo(); } }
    public string ProductNickname { get { return getProductNickname(); } }
    public string ProductTitle { get { return getProductTitle(); } }
    public string ProductDescription { get { return getProductDescription(); } }
    public string ProductCopyright { get { return getProductCopyright(); } }
    public int SettingsVersion { get { return getSettingsVersion(); } }

    public System.Collections.Generic.List<Seal.ExternallyProduct> ExternallyProducts { get; protected set; }

    /// <summary>
    /// ソフトに特有なインスタンス作成を実装した継承クラスより作製する
    /// </summary>
    /// <param name="externally_products"></param>
    public ThisProduct(System.Collections.Generic.List<Seal.ExternallyProduct> externally_products)
    {
      // The list is copied, so later changes to the caller's list do not reach ExternallyProducts.
      // A null argument stays null.
      ExternallyProducts = externally_products == null ? null : new System.Collections.Generic.List<Seal.ExternallyProduct>(externally_products);
    }

    private string getProductTitle()
    {
      return this.ProductFileVersionInfo.FileDescription;
    }
    private string getProductDescription()
    {
      return this.ProductFileVersionInfo.Comments;
    }
    private string getProductCopyright()
    {
      return this.ProductFileVersionInfo.LegalCopyright;
    }
    /// <summary>
    /// The three URL builders below call this method, so overriding it moves the license, order and
    /// help pages too.
    /// </summary>
    public virtual string getCompanyUrl()
    {
      return "https://vendor.example/";
    }
    public virtual string getCompanyDocumentUrl()
    {
      return "https://document.vendor.example/";
    }

    private string getProductNode()
    {
      // A nickname of "Mail Guard" gives the node "MailGuard", which is then used as a path
      // segment.
      return this.ProductNickname.Replace(" ", "");
    }
    public virtual string getUrlAboutLicense()
    {
      string node = this.getProductNode();
      return this.getCompanyUrl() + "mdse/" + node + "/license.html";
    }
    public virtual string getUrlRequestLicense()
    {
      string node = this.getProductNode();
      return this.getCompanyUrl() + "mdse/" + node + "/order.html";
    }
    public virtual string getUrlHelp()
    {
      string node = this.getProductNode();
      // Unlike the license and order pages, the help path uses the products segment instead of
      // mdse.
      return this.getCompanyUrl() + "products/" + node + "/help/index.html";
    }

    public string OemKey = "OEM_KEY_PLACEHOLDER";
  }
}
