/*
 * Classifies a file as a managed DLL, unmanaged DLL, or not a DLL.
 */
namespace Neurotec.LicenseCommon
{
	#region Enums

	public enum NDllType
	{
		Managed = 0,
		Unmanaged = 1,
		NotDll = 2
	}

	#endregion
}
