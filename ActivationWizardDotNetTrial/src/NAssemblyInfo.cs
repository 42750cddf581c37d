internal static class NAssemblyInfo
{
	public const string TitleBase = "Briradex Activation Wizard";
	public const string Variant = "Trial";
	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2005-2012";
}
