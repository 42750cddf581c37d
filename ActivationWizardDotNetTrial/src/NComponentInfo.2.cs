/// <summary>
/// Constants for the component's company, product name and version.
/// </summary>
internal static class NComponentInfo
{
	public const string Company = "Briradex";
	public const string Name = "Briradex Licensing Tools";
	public const string Version = "4.1";
}
