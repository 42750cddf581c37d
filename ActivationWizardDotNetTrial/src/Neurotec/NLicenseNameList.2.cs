/*
 * Builds the list of license names from the license manager: for each product id it adds a
 * Floating entry and then a Local entry, each only when that type is supported, so one id yields
 * zero, one or two entries, in the order the ids are returned.
 */
using System.Collections.Generic;
using Neurotec.Licensing;

namespace Neurotec
{
    public class NLicenseNameList : List<NLicenseName>
    {
        public static NLicenseNameList GetLicenseNameList()
        {
            NLicenseNameList list = new NLicenseNameList();

            uint[] productIds = NLicenseManager.GetProductIds();
            foreach (uint id in productIds)
            {
                // Short and long names are looked up per license type, so the two entries for one
                // id are built separately.
                if (NLicenseManager.IsLicenseTypeSupported(id, NLicenseType.Floating))
                {
                    NLicenseName name = new NLicenseName(id, NLicenseManager.GetShortProductName(id, NLicenseType.Floating), NLicenseManager.GetLongProductName(id, NLicenseType.Floating));
                    list.Add(name);
                }

                if (NLicenseManager.IsLicenseTypeSupported(id, NLicenseType.Local))
                {
                    NLicenseName name = new NLicenseName(id, NLicenseManager.GetShortProductName(id, NLicenseType.Local), NLicenseManager.GetLongProductName(id, NLicenseType.Local));
                    list.Add(name);
                }
            }

            return list;
        }
    }
}
