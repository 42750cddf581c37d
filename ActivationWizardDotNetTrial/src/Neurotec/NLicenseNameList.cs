/*
 * Keeps license names in a List and builds, once per process, the list of every product and
 * license type that NLicenseManager reports, handing the same cached instance to all later
 * callers.
 */
#region Using Directives

using System.Collections.Generic;
using System.Windows.Forms;
using Common = Neurotec.LicenseCommon;

#endregion

namespace Neurotec
{
    public class NLicenseNameList : List<NLicenseName>
    {
        /// <summary>
        /// Static cache, null until GetLicenseNameList first completes without an exception.
        /// </summary>
        private static NLicenseNameList _licenseNameList;

        #region Static methods
       

        /// <summary>
        /// A product appears once for each licence type it supports, in the order SingleComputer,
        /// Concurrent, Signed. If NLicenseManager throws, nothing is cached and the next call tries again.
        /// </summary>
        public static NLicenseNameList GetLicenseNameList()
        {
            if (_licenseNameList == null)
            {
                NLicenseNameList list = new NLicenseNameList();
                uint[] productIds = Licensing.NLicenseManager.GetProductIds();
                foreach (uint productId in productIds)
                {
                    if (Licensing.NLicenseManager.IsLicenseTypeSupported(productId, Licensing.NLicenseType.SingleComputer))
                    {
                        var name = new NLicenseName(productId, Licensing.NLicenseManager.GetShortProductName(productId, Licensing.NLicenseType.SingleComputer), Licensing.NLicenseManager.GetLongProductName(productId, Licensing.NLicenseType.SingleComputer), Licensing.NLicenseType.SingleComputer);
                        list.Add(name);
                    }
                    if (Licensing.NLicenseManager.IsLicenseTypeSupported(productId, Licensing.NLicenseType.Concurrent))
                    {
                        var name = new NLicenseName(productId, Licensing.NLicenseManager.GetShortProductName(productId, Licensing.NLicenseType.Concurrent), Licensing.NLicenseManager.GetLongProductName(productId, Licensing.NLicenseType.Concurrent), Licensing.NLicenseType.Concurrent);
                        list.Add(name);
                    }
                    if (Licensing.NLicenseManager.IsLicenseTypeSupported(productId, Licensing.NLicenseType.Signed))
                    {
                        var name = new NLicenseName(productId, Licensing.NLicenseManager.GetShortProductName(productId, Licensing.NLicenseType.Signed), Licensing.NLicenseManager.GetLongProductName(productId, Licensing.NLicenseType.Signed), Licensing.NLicenseType.Signed);
                        list.Add(name);
                    }
                }
                // Published only once complete; an empty product id array still caches an empty
                // list, so later calls do not query again.
                _licenseNameList = list;
            }
            // The same mutable instance is returned to every caller, so changes one caller makes
            // are seen by all later callers.
            return _licenseNameList;
        }
        #endregion
    }
}
