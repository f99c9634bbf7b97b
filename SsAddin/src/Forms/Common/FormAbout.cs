using System;
using System.Drawing;
using System.Windows.Forms;
using Sealed;

namespace SsAddin.Forms.Common
{
	/// <summary>
	/// About box: the product, its version and copyright, the licence state and the third-party
	/// components the product names.
	/// </summary>
	public class FormAbout : Form
	{
		private readonly BizLogic logic;

		public FormAbout(BizLogic logic, LicenseInfo info)
		{
			this.logic = logic;
			var product = BizLogic.ProductInformation;
			Name = "FormAbout";
			Text = "About";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(440, 330);

			var licence = new Label { Bounds = new Rectangle(130, 130, 300, 20) };
			var components = new ListBox { Bounds = new Rectangle(12, 182, 416, 96) };
			// A null component list leaves the box empty rather than failing.
			if (product.ExternallyProducts != null)
			{
				foreach (var component in product.ExternallyProducts)
				{
					// Each component takes one row, with its name and link two spaces apart.
					components.Items.Add(component.Name + "  " + component.Url);
				}
			}
			var ok = new Button { Text = "OK", Bounds = new Rectangle(343, 290, 85, 28), DialogResult = DialogResult.OK };
			// Enter and Esc both press OK, which closes the dialog with DialogResult.OK.
			AcceptButton = CancelButton = ok;
			Controls.AddRange(new Control[] {
				new Label { Text = product.ProductTitle, Bounds = new Rectangle(12, 12, 416, 24), Font = new Font(Font.FontFamily, 12f, FontStyle.Bold) },
				new Label { Text = product.ProductDescription, Bounds = new Rectangle(12, 40, 416, 20) },
				new Label { Text = "Version:", Bounds = new Rectangle(12, 70, 115, 20) },
				new Label { Text = logic.AddinVersion, Bounds = new Rectangle(130, 70, 300, 20) },
				new Label { Text = "Copyright:", Bounds = new Rectangle(12, 100, 115, 20) },
				new Label { Text = product.ProductCopyright, Bounds = new Rectangle(130, 100, 300, 20) },
				new Label { Text = "License:", Bounds = new Rectangle(12, 130, 115, 20) }, licence,
				new Label { Text = "Components:", Bounds = new Rectangle(12, 160, 300, 20) }, components,
				ok });
			Load += (s, e) =>
			{
				this.logic.OnFormLoad(this);
				// A refused or missing licence shows no type: CheckLicense reports it as -1.
				licence.Text = (info != null && info.Enabled)
					? string.Format(this.logic.tr("Enabled ({0})"), info.Type)
					: this.logic.tr("Not licensed");
			};
			// Paired with OnFormLoad in the Load handler, so BizLogic sees both the opening and
			// the closing of the form.
			FormClosed += (s, e) => this.logic.OnFormClosed(this);
		}
	}
}
