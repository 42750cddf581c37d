using System.Diagnostics.CodeAnalysis;

internal static class NAssemblyInfo
{
	public const string TitleBase = "Briradex License Manager";
	public const string Variant   = null;
	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2007-2011";
}
