/*
 * Tests the product selection dialog, both at first start and from the menu, and the mapping from
 * chosen products to licence names. Choose sets the list's checks to exactly the named products
 * before it clicks a button, and Checked reads them back. Record appends to a list and returns
 * true so that it fits in a handler's && chain. Window tests run MainForm under Application.Run
 * inside WizardHost.Run and return one joined string, which is compared after the run ends.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Neurotec.ActivationWizardDotNetTrial.Forms;
using Neurotec.ActivationWizardDotNetTrial.Misc.Entities;
using Neurotec.LicenseCommon;
using Neurotec.Licensing;
using Xunit;

namespace Neurotec.Tests
{
	public class ProductTests
	{
		/// <summary>
		/// Sets the products checked in the selection dialog and clicks the button.
		/// </summary>
		private static bool Choose(Form form, string button, params string[] products)
		{
			CheckedListBox list = WizardHost.Field<CheckedListBox>(form, "clbProducts");
			// Unnamed items are unchecked, so afterwards the checked set equals products exactly.
			for (int i = 0; i < list.Items.Count; i++)
				list.SetItemChecked(i, products.Contains((string)list.Items[i]));
			return WizardHost.Click(form, button);
		}

		private static string Checked(Form form)
		{
			return string.Join(";", WizardHost.Field<CheckedListBox>(form, "clbProducts").CheckedItems.Cast<string>());
		}

		private static bool Record(List<string> seen, string value)
		{
			seen.Add(value);
			return true;
		}

		[Fact]
		public void FirstStartAsksForProductsBeforeTheMainWindowThenInstallsTheService()
		{
			string result = WizardHost.Run(() =>
			{
				MainForm main = new MainForm();
				bool mainWindowShown = false;
				// The flag lets the first handler prove that the selection dialog comes before the
				// main window is shown.
				main.Shown += (sender, e) => mainWindowShown = true;
				string panel = null;
				// The script picks two products, answers No to the question about a non-trial
				// service, then reads the service panel and closes.
				WizardHost.Answer(
					form => form is ProductSelectionForm && !mainWindowShown && Choose(form, "OK", "VeriFinger Standard SDK", "VeriEye Standard SDK"),
					form => (WizardHost.MessageText(form) ?? "").Contains("non trial") && WizardHost.Click(form, "No"),
					form => form is MainForm && (panel = WizardHost.Field<Label>(form, "lblPgIsRunning").Text) == "Running" && WizardHost.Closed(form));
				Application.Run(main);
				return string.Join(";", Singleton<ProjectSettings>.Instance.Products) + "|" + panel;
			});
			Assert.Equal("VeriFinger Standard SDK;VeriEye Standard SDK|Running", result);
			// The service table's last field is the Windows service state; 4 means running.
			Assert.EndsWith("\t4\n", WizardHost.ReadFile("services.table"));
		}

		[Fact]
		public void CancelledFirstChoiceClosesTheWizard()
		{
			string message = WizardHost.Run(() =>
			{
				// With unhandled exceptions caught, the log check below shows that cancelling ends
				// the wizard without one.
				WizardHost.CatchUnhandled();
				string text = null;
				WizardHost.Answer(
					form => form is ProductSelectionForm && Choose(form, "Cancel", "VeriFinger Standard SDK"),
					form => (text = WizardHost.MessageText(form)) != null && WizardHost.Click(form, "OK"));
				Application.Run(new MainForm());
				// The result has the form message|product count|whether the log holds an unhandled
				// exception.
				return text + "|" + Singleton<ProjectSettings>.Instance.Products.Length + "|" + Utilities.ReadLog().Contains("Unhandled exception");
			});
			Assert.Equal("No products selected. Please retry ActivationWizard.|0|False", message);
		}

		[Fact]
		public void TrialProductsMenuShowsTheChoiceAndSavesAChange()
		{
			string result = WizardHost.Run(() =>
			{
				// This preset choice is what the dialog must show checked when it is opened from
				// the menu.
				Singleton<ProjectSettings>.Instance.Products = new[] { "VeriFinger Standard SDK" };
				List<string> seen = new List<string>();
				ToolStripMenuItem menu = null;
				// The script opens the dialog from the menu, records its checks and cancels a
				// different choice. It records the settings and whether the service is installed,
				// then opens the dialog again. It confirms the new choice and waits for the
				// service to run.
				WizardHost.Answer(
					form => form is MainForm && (menu = WizardHost.Field<ToolStripMenuItem>(form, "trialProductsToolStripMenuItem")) != null
						&& WizardHost.Later(form, menu.PerformClick),
					form => form is ProductSelectionForm && Record(seen, Checked(form)) && Choose(form, "Cancel", "VeriEye Standard SDK"),
					form => form is MainForm && form.Enabled && Record(seen, string.Join(";", Singleton<ProjectSettings>.Instance.Products)
						+ ", service installed: " + WindowsServices.IsServiceInstalled("Briradex")) && WizardHost.Later(form, menu.PerformClick),
					form => form is ProductSelectionForm && Choose(form, "OK", "VeriEye Standard SDK"),
					form => form is MainForm && WizardHost.Field<Label>(form, "lblPgIsRunning").Text == "Running" && WizardHost.Closed(form));
				Application.Run(new MainForm());
				seen.Add(string.Join(";", Singleton<ProjectSettings>.Instance.Products));
				return string.Join("|", seen);
			});
			// Cancel keeps the old product and installs no service. OK replaces the list, and the
			// service then runs.
			Assert.Equal("VeriFinger Standard SDK|VeriFinger Standard SDK, service installed: False|VeriEye Standard SDK", result);
		}

		[Fact]
		public void ChosenProductsNeedTheirLicencesFromTheLibrarysCatalogue()
		{
			// Two products give three licences: the second product's own licence first, then the
			// first product's two.
			NLicenseNameList licences = ProductList.GetLicenses(ProductList.GetComponents(new[] { "VeriFinger Standard SDK", "SentiSight SDK" }));
			Assert.Equal(new[] { "SingleComputerLicense:SentiSight", "SingleComputerLicense:FingerprintExtractor", "SingleComputerLicense:FingerprintMatcher" },
				licences.Select(licence => licence.ObtainName).ToArray());

			// Every licence type that the library supports is listed; a concurrent one is obtained
			// under its bare short name.
			NLicenseName concurrent = NLicenseNameList.GetLicenseNameList().Single(name => name.LongName == "Fingerprint Extractor Concurrent");
			Assert.Equal(NLicenseType.Concurrent, concurrent.LicenseType);
			Assert.Equal("FingerprintExtractor", concurrent.ObtainName);
		}
	}
}
