/*
 * A serializable snapshot of an NModule: the constructor copies seven of its properties once into
 * publicly settable ones, so changes made afterwards to either object do not reach the other.
 */
namespace Neurotec.LicenseCommon
{
    [System.Serializable]
    public class ModuleInfo
    {
        internal ModuleInfo(NModule nativeModule)
        {
            Copyright = nativeModule.Copyright;
            Company = nativeModule.Company;
            Product = nativeModule.Product;
            Title = nativeModule.Title;
            Version = nativeModule.Version;
            Options = nativeModule.Options;
            Activated = nativeModule.Activated;
        }

        #region Public Properties

        public string Activated { get; set; }

        public string Copyright { get; set; }

        public string Company { get; set; }

        public string Product { get; set; }

        public string Title { get; set; }

        public System.Version Version { get; set; }

        public NModuleOptions Options { get; set; }
        #endregion
    }
}
