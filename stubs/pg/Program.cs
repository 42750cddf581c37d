// Stand-in for pg.exe, the activation service that the wizard installs. The service manager
// stand-in never runs it; started by hand, it only says what it is.
using System;

internal static class Program
{
	private static int Main()
	{
		Console.Error.WriteLine("pg.exe: stand-in for the activation service; it grants no licence.");
		return 1;
	}
}
