/*
 * Serializable holder filled from the descriptive properties of an NModule when constructed, so
 * module details can be stored or passed on in serialized form without the module object itself.
 */
using System;

namespace Neurotec.LicenseCommon
{

    [Serializable]
    public class ModuleInfo
    {
        public string Activated { get; set; }
        public string Copyright { get; set; }
        public string Company { get; set; }
        public string Product { get; set; }
        public string Title { get; set; }
        public Version Version { get; set; }
        public NModuleOptions Options { get; set; }

        public ModuleInfo(NModule nativeModule)
		{
    		Copyright = nativeModule.Copyright;
			Company = nativeModule.Company;
			Product = nativeModule.Product;
			Title = nativeModule.Title;
			Version = nativeModule.Version;
			Options = nativeModule.Options;
			Activated = nativeModule.Activated;
		}
    }
}
