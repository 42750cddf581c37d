/// <summary>
/// Holds compile-time constant company, name and version strings.
/// </summary>
internal static class NComponentInfo
{
	public const string Company = "Briradex";
	public const string Name = "Briradex Licensing Tools";
	public const string Version = "4.2";
}
