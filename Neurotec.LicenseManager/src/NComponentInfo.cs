/*
 * Constant strings for the component's company, name and version, for other code to read.
 */
using System;

internal static class NComponentInfo
{
	public const string Company = "Briradex";
	public const string Name = "Briradex Licensing Tools";
	public const string Version = "4.1";
}
