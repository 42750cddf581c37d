// Stand-in for NLicense of the vendor SDK's managed licensing assembly (Neurotec.Licensing.dll).
// It stands in for a licence server, so every licence asked for is refused.
using System;

namespace Neurotec.Licensing
{
	public static class NLicense
	{
		public static bool Obtain(string address, int timeout, string licenses)
		{
			if (address == null)
				throw new ArgumentNullException("address");
			if (licenses == null)
				throw new ArgumentNullException("licenses");
			return false;
		}

		/// <summary>
		/// Nothing is ever obtained, so there is nothing to give back.
		/// </summary>
		public static void Release(string licenses)
		{
			if (licenses == null)
				throw new ArgumentNullException("licenses");
		}
	}
}
