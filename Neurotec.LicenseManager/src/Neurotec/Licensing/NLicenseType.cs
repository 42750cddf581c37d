/*
 * Lists the license kinds passed to native license manager calls by integer value.
 */
using System.Diagnostics.CodeAnalysis;

namespace Neurotec.Licensing
{
	public enum NLicenseType
	{
		SingleComputer = 0,
		Concurrent = 1,
		Signed = 2,
	}
}
