/// <summary>
/// Constants for the company name and the version string.
/// </summary>
internal static class NVersionInfo
{
    public const string Company = "Briradex";
    public const string DotNetVersion = "4.1";
}
