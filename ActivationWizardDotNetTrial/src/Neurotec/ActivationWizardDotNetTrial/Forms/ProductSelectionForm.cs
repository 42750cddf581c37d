/*
 * Fills a checked list with every name from ProductList.GetProducts and pre-checks those already
 * in the shared ProjectSettings.Products. The OK Click handler runs before ShowDialog returns and
 * replaces the whole Products array with the checked names. Saved names that GetProducts no longer
 * returns are never shown, so pressing OK drops them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Neurotec.ActivationWizardDotNetTrial.Misc.Entities;
using Neurotec.LicenseCommon;

namespace Neurotec.ActivationWizardDotNetTrial.Forms
{
	/// <summary>
	/// Lets the user choose the trial products. OK saves the checked ones into
	/// ProjectSettings.Products; Cancel changes nothing.
	/// </summary>
	public class ProductSelectionForm : Form
	{
		private readonly CheckedListBox clbProducts;
		private readonly Button btnOk;
		private readonly Button btnCancel;

		public ProductSelectionForm()
		{
			clbProducts = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
			btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(214, 8), Size = new Size(75, 23) };
			btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(295, 8), Size = new Size(75, 23) };
			Panel pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
			pnlButtons.Controls.Add(btnOk);
			pnlButtons.Controls.Add(btnCancel);
			// The Fill list is added before the Bottom panel so the panel is docked first and the
			// list takes only the space left; in the other order the panel would cover the bottom
			// of the list.
			Controls.Add(clbProducts);
			Controls.Add(pnlButtons);

			Text = "Trial Products";
			ClientSize = new Size(380, 400);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			btnOk.Click += btnOk_Click;

			// Copied into a list for Contains; a null Products array makes this constructor throw
			// ArgumentNullException.
			List<string> saved = new List<string>(Singleton<ProjectSettings>.Instance.Products);
			foreach (string product in ProductList.GetProducts())
			{
				clbProducts.Items.Add(product, saved.Contains(product));
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			List<string> products = new List<string>();
			// CheckedItems keeps list order, so the saved array follows GetProducts order, not the
			// order of clicks.
			foreach (object item in clbProducts.CheckedItems)
			{
				products.Add((string)item);
			}
			Singleton<ProjectSettings>.Instance.Products = products.ToArray();
		}
	}
}
