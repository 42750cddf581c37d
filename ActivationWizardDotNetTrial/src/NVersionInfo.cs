/// <summary>
/// Holds compile-time constant company and DotNetVersion strings.
/// </summary>
internal static class NVersionInfo
{
	public const string Company = "Briradex";
	public const string DotNetVersion = "4.2";
}
