/*
 * Builds a fixed-size login dialog in code, with three labelled boxes and OK and Cancel buttons;
 * OK copies the trimmed e-mail into a static field, so the value outlives the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyneVex.License
{
	/// <summary>
	/// Login dialog of the licence: licence key, e-mail and password. QXAutotrader's LicenseManagerQX
	/// reads the three fields; CyneVex's first run reads the e-mail that was entered last (static email).
	/// </summary>
	public class LicenseForm : Form
	{
		/// <summary>
		/// This form sets it only when OK is clicked, so a cancelled dialog keeps the value from
		/// the last OK.
		/// </summary>
		public static string email = string.Empty;

		private readonly TextBox textLicense = new TextBox();
		private readonly TextBox textEmail = new TextBox();
		private readonly TextBox textPassword = new TextBox();

		/// <summary>
		/// Password is not trimmed, so spaces typed around it are kept.
		/// </summary>
		public string License => textLicense.Text.Trim();
		public string Email => textEmail.Text.Trim();
		public string Password => textPassword.Text;

		public LicenseForm()
		{
			Text = "License Login";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(360, 170);

			textPassword.UseSystemPasswordChar = true;

			AddRow("License:", textLicense, 15);
			AddRow("Email:", textEmail, 50);
			AddRow("Password:", textPassword, 85);

			// The buttons' DialogResult closes a ShowDialog call with that result; AcceptButton
			// and CancelButton map Enter and Escape to these buttons.
			Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(170, 125), Size = new Size(80, 28) };
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(260, 125), Size = new Size(80, 28) };
			btnOk.Click += (s, e) => email = Email;
			Controls.Add(btnOk);
			Controls.Add(btnCancel);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
		}

		private void AddRow(string caption, TextBox textBox, int top)
		{
			// The label sits 3 pixels below its box so the text lines up with it; rows at 15, 50
			// and 85 are 35 pixels apart.
			Controls.Add(new Label { Text = caption, Location = new Point(15, top + 3), AutoSize = true });
			textBox.Location = new Point(90, top);
			textBox.Width = 250;
			Controls.Add(textBox);
		}
	}
}
