/// <summary>
/// Holds constant company and .NET version strings for other code to reference.
/// </summary>
internal static class NVersionInfo
{
	public const string Company = "Briradex";
	public const string DotNetVersion = "4.1.NET";
}
