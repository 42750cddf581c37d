namespace Neurotec.ActivationWizardDotNetTrial.Misc.Entities
{
	/// <summary>
	/// A product component and the licences it needs: their long names, and the licence names
	/// that ProductList resolves from them.
	/// </summary>
	public class Component
	{
		public Component(string name, string license)
			: this(name, new string[] { license })
		{
		}

		public Component(string name, string[] licenses)
		{
			Name = name;
			Licenses = licenses;
			LicensesNames = new NLicenseNameList();
		}

		public string Name { get; private set; }

		public string[] Licenses { get; set; }

		public NLicenseNameList LicensesNames { get; set; }
	}
}
