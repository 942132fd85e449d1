/*
 * Builds a fixed-size About dialog in code: a label with the product name and version read from
 * Application, and an OK button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WelreLio
{
	/// <summary>
	/// The program's name and version.
	/// </summary>
	public class About : Form
	{
		public About()
		{
			Label lblName = new Label();
			Button btnOK = new Button();
			lblName.AutoSize = true;
			lblName.Location = new Point(12, 15);
			lblName.Text = Application.ProductName + "  version " + Application.ProductVersion;
			// Under ShowDialog, clicking this button closes the form with OK; AcceptButton below
			// lets Enter do the same.
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(157, 50);
			btnOK.Text = "OK";
			Controls.Add(lblName);
			Controls.Add(btnOK);
			AcceptButton = btnOK;
			ClientSize = new Size(244, 85);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "About " + Application.ProductName;
		}
	}
}
