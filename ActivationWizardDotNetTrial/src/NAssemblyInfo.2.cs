using Neurotec.ActivationWizardDotNetTrial.Properties;
using Neurotec.LicenseCommon;

/// <summary>
/// Constants for the wizard's title, variant and version text.
/// </summary>
internal static class NAssemblyInfo
{
	public const string TitleBase = "Briradex Activation Wizard";
	public const string Variant = "Trial";
	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2005-2011";
}
