/*
 * Declares two enums with explicit values: a three-state validity result where NotDefined differs
 * from Invalid, and product types.
 */
namespace Neurotec
{
	#region NIsValid
	public enum NIsValid
	{
		Valid = 0,
		Invalid = 1,
		NotDefined = 2
	}
	#endregion

	#region NProductType
	public enum NProductType
	{
		Other = 0,
		VeriLook = 1,
		VeriFinger = 2,
		VeriEye = 3,
		MegaMatcher = 4,
		SentiSight = 5,
		VeriPalm = 6,
		Face = 7,
		Fingerprint = 8,
		Palmprint = 9,
		Iris = 10,
		Voice = 11
	}
	#endregion
}
