// Stand-in for the maker's licensing library (namespace Sealed): the licence registration dialog.
// Registration goes to the stand-in checker, which always refuses; no key is made.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Seal.STranslator;

namespace Sealed
{
	/// <summary>
	/// A fixed-layout registration dialog: Register passes the selected address and typed code to
	/// the checker, and on refusal shows a warning, translated when a translator is given. The
	/// dialog stays open either way.
	/// </summary>
	public class FormLicense : Form
	{
		private readonly XmlTranslator translator;
		private readonly LicenseChecker checker;
		private readonly ListBox listAddress;
		private readonly TextBox textCode;

		public FormLicense(string title, XmlTranslator translator, LicenseChecker checker, List<string> registrantAddresses)
		{
			this.translator = translator;
			this.checker = checker;
			Name = "FormLicense";
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(360, 230);
			var labelAddress = new Label { Name = "labelAddress", Text = "Registrant address", Location = new Point(12, 12), AutoSize = true };
			listAddress = new ListBox { Name = "listAddress", Location = new Point(12, 32), Size = new Size(336, 82) };
			listAddress.Items.AddRange(registrantAddresses.ToArray());
			if (listAddress.Items.Count > 0) listAddress.SelectedIndex = 0;
			var labelCode = new Label { Name = "labelCode", Text = "Activation code", Location = new Point(12, 124), AutoSize = true };
			textCode = new TextBox { Name = "textCode", Location = new Point(12, 144), Size = new Size(336, 20) };
			var buttonRegister = new Button { Name = "buttonRegister", Text = "Register", Location = new Point(192, 190) };
			var buttonClose = new Button { Name = "buttonClose", Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(273, 190) };
			buttonRegister.Click += (s, e) => Register();
			Controls.AddRange(new Control[] { labelAddress, listAddress, labelCode, textCode, buttonRegister, buttonClose });
			AcceptButton = buttonRegister;
			CancelButton = buttonClose;
			translator?.tr_controls(this);
		}

		private void Register()
		{
			if (!checker.Register(listAddress.SelectedItem as string, textCode.Text))
			{
				string message = "The license server refused the registration.";
				MessageBox.Show(this, translator?.tr(message) ?? message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
