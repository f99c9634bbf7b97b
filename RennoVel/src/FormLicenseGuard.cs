using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Sealed;

namespace RennoVel
{
	/// <summary>
	/// Licence gate: tells that a function needs a licence type, with links to the request and about
	/// pages. OK gives DialogResult.OK only when the licence checked again now meets that type, so
	/// the dialog itself lets nothing pass the check.
	/// </summary>
	public class FormLicenseGuard : Form
	{
		private readonly AddinLogic logic;

		public FormLicenseGuard(AddinLogic logic, ELicenseType need_type, string url_request, string url_about)
		{
			this.logic = logic;
			Name = "FormLicenseGuard";
			Text = "License";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			ClientSize = new Size(380, 150);

			var message = new Label { Bounds = new Rectangle(12, 12, 356, 40) };
			var request = new LinkLabel { Text = "Request a license", Bounds = new Rectangle(12, 60, 356, 20) };
			var about = new LinkLabel { Text = "About licenses", Bounds = new Rectangle(12, 84, 356, 20) };
			request.LinkClicked += (s, e) => open(url_request);
			about.LinkClicked += (s, e) => open(url_about);
			var ok = new Button { Text = "OK", Bounds = new Rectangle(192, 112, 85, 28) };
			var cancel = new Button { Text = "Cancel", Bounds = new Rectangle(283, 112, 85, 28), DialogResult = DialogResult.Cancel };
			ok.Click += (s, e) => DialogResult =
				(this.logic as LicensedAddinLogic)?.CheckLicense().RunType >= need_type ? DialogResult.OK : DialogResult.Cancel;
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { message, request, about, ok, cancel });
			Load += (s, e) =>
			{
				this.logic.OnFormLoad(this);
				message.Text = string.Format(this.logic.tr("This function needs the {0} license."), need_type);
			};
			FormClosed += (s, e) => this.logic.OnFormClosed(this);
		}

		private void open(string url)
		{
			try
			{
				Process.Start(url);
			}
			catch (Exception ex)
			{
				logic.ErrorLog(ex.Message);
			}
		}
	}
}
