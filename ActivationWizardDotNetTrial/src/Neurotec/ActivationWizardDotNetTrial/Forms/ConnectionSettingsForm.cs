/*
 * Builds a fixed-size proxy dialog entirely in code, placing every control at absolute
 * coordinates, with AddField pairing each caption label with its text box. Each public property
 * reads or writes one control directly, so a caller sets the properties, calls ShowDialog, and
 * reads them back only if the result is OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Neurotec.ActivationWizardDotNetTrial.Forms
{
	/// <summary>
	/// Proxy settings dialog; its properties are the values of its fields.
	/// </summary>
	public class ConnectionSettingsForm : Form
	{
		private readonly CheckBox chbProxyEnabled;
		private readonly TextBox tbAddress;
		private readonly NumericUpDown nudPort;
		private readonly TextBox tbUsername;
		private readonly TextBox tbPassword;

		public ConnectionSettingsForm()
		{
			chbProxyEnabled = new CheckBox { Text = "Use proxy", Location = new Point(12, 12), AutoSize = true };
			tbAddress = AddField("Address:", 44);
			// ProxyPort accepts only values in this range; setting it outside -1 to 65535 makes
			// NumericUpDown throw ArgumentOutOfRangeException.
			nudPort = new NumericUpDown { Location = new Point(100, 72), Width = 80, Minimum = -1, Maximum = 65535 };
			Controls.Add(new Label { Text = "Port:", Location = new Point(12, 74), AutoSize = true });
			Controls.Add(nudPort);
			tbUsername = AddField("Username:", 100);
			tbPassword = AddField("Password:", 128);
			tbPassword.UseSystemPasswordChar = true;
			// Because each button has a DialogResult, a click closes the modal dialog with that
			// result, so no Click handlers are needed.
			Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(134, 164), Size = new Size(75, 23) };
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 164), Size = new Size(75, 23) };
			Controls.Add(chbProxyEnabled);
			Controls.Add(btnOk);
			Controls.Add(btnCancel);

			Text = "Proxy";
			ClientSize = new Size(302, 199);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
			// Enter triggers OK and Escape triggers Cancel.
			AcceptButton = btnOk;
			CancelButton = btnCancel;
		}

		private TextBox AddField(string label, int top)
		{
			// All fields share x = 100 and width 190, so AddField only needs the vertical offset.
			TextBox textBox = new TextBox { Location = new Point(100, top), Width = 190 };
			// The label sits 2 pixels below the box's top so its text lines up with the text
			// inside the box.
			Controls.Add(new Label { Text = label, Location = new Point(12, top + 2), AutoSize = true });
			Controls.Add(textBox);
			return textBox;
		}

		public bool ProxyEnabled
		{
			get { return chbProxyEnabled.Checked; }
			set { chbProxyEnabled.Checked = value; }
		}

		public string ProxyAddress
		{
			get { return tbAddress.Text; }
			set { tbAddress.Text = value; }
		}

		public int ProxyPort
		{
			get { return (int)nudPort.Value; }
			set { nudPort.Value = value; }
		}

		public string ProxyUsername
		{
			get { return tbUsername.Text; }
			set { tbUsername.Text = value; }
		}

		public string ProxyPassword
		{
			get { return tbPassword.Text; }
			set { tbPassword.Text = value; }
		}
	}
}
