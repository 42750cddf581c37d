/*
 * Holds a fixed table that maps product names to the components each product includes, where every
 * component entry carries the licence strings that grant it, and answers queries over that table
 * through static methods. The table lives in one lazily created instance. The first static call
 * builds it through the private constructor, which fills the dictionary and then links each
 * licence string to matching NLicenseName objects. Product names come out as the dictionary keys.
 * One product, or several, yields a list of every known component name in which only the selected
 * products' entries carry real licences; several products are merged by name with their licences
 * unioned. A component set can then be reduced to its distinct licence names.
 */
using System;
using System.Collections.Generic;

namespace Neurotec.ActivationWizardDotNetTrial.Misc.Entities
{
	/// <summary>
	/// Instances cannot be created from outside because the only constructor is private, so every
	/// caller goes through the static methods, and they all share _productList.
	/// </summary>
	public class ProductList
	{
		#region Private Fields

		/// <summary>
		/// The shared instance is null until the first static call creates it. It is only ever
		/// assigned while null, so once built the table is kept and reused for the rest of the
		/// process.
		/// </summary>
		private static ProductList _productList;
		/// <summary>
		/// Maps each product name to the components of that product. Keys use the default string
		/// comparer, so a lookup needs the exact, case-sensitive name. GetComponents(string) hands
		/// out the Component objects stored here, not copies, so changes made to returned
		/// components reach this table.
		/// </summary>
		private readonly Dictionary<string, Component[]> _products = new Dictionary<string, Component[]>();

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the product names as a new array in the dictionary's enumeration order. Changing
		/// the array does not touch the table. With the table as built there are eleven names.
		/// </summary>
		public static string[] GetProducts()
		{
			// Builds the table on first use. Each public method repeats this check, so no call
			// order is required before querying.
			if (_productList == null)		
				_productList = new ProductList();
			
			// Copies the keys into a list and then an array, so the caller never holds a live view
			// of the dictionary's key collection.
			List<string> productsList = new List<string>();
			foreach (KeyValuePair<string, Component[]> item in _productList._products)
			{
				productsList.Add(item.Key);
			}
			// ToArray copies, so each call returns a fresh array.
			return productsList.ToArray();
		}

		/// <summary>
		/// The result holds one entry for every distinct component name found anywhere in the
		/// table, whichever product is chosen. Only the chosen product's entries carry their real
		/// licences. A null product makes the dictionary indexer throw ArgumentNullException, and
		/// an unknown name throws KeyNotFoundException.
		/// </summary>
		public static Component[] GetComponents(string product)
		{
			if (_productList == null)
				_productList = new ProductList();
		
			// The list is built in two passes. The first lists every name as a placeholder, and
			// the second swaps in the chosen product's own entries.
			List<Component> componentsList = new List<Component>();
			// Placeholder order follows the dictionary's enumeration order of products, then each
			// product's array order, keeping the first time a name is seen. For example,
			// "Images.Processing.FFT" takes its place from the first product that lists it, and
			// later sightings are skipped.
			foreach (KeyValuePair<string, Component[]> item in _productList._products)
			{
				foreach (Component temp in item.Value)
				{
					// Every component name from every product is listed once with an empty licence
					// string. The components of other products therefore show up in the result
					// with no licences, and the selected product's entries then overwrite them by
					// name.
					if (!componentsList.Exists(x => x.Name == temp.Name))
						componentsList.Add(new Component(temp.Name, string.Empty));
				}
			}
		
			// The chosen product's array is read only after the placeholder pass, so an invalid
			// key still throws, but only after that pass has already run.
			foreach (Component temp in _productList._products[product])
			{
				Component component = temp;
				// Find returns the first entry with this name. The first pass listed every name in
				// the table, including this product's names, so a match is found for each entry
				// here and the list length never changes.
				Component componentTemp = componentsList.Find(x => x.Name == component.Name);
				// Removing before adding keeps each name once. If a product lists a name twice,
				// the second occurrence finds the first one already swapped in, removes it and
				// takes its place, so the later entry wins.
				if (componentTemp != null)
					componentsList.Remove(componentTemp);
				// Appending rather than replacing in place moves the chosen product's entries to
				// the end, in the product's own order. For "VeriFinger Standard SDK" the
				// placeholders for names it lacks come first, followed by its ten entries from
				// "Images.Processing.FFT" to "Cluster.ClusterNode".
				componentsList.Add(component);
			}
			// The array mixes new placeholder objects with the stored Component objects of the
			// chosen product.
			return componentsList.ToArray();
		}

		/// <summary>
		/// Collects the distinct NLicenseName objects from all the given components' LicensesNames,
		/// in order of first appearance. An empty array gives an empty list, and a null array
		/// throws when the foreach starts. The table is created here like in the other methods, but
		/// this method reads only its argument.
		/// </summary>
		public static NLicenseNameList GetLicenses(Component[] components)
		{
			if (_productList == null)
				_productList = new ProductList();
		
			// The result is a new list, so adding to it does not change any component's own
			// LicensesNames.
			NLicenseNameList licenseNameList = new NLicenseNameList();
			foreach (Component component in components)
			{
				// The walk is component by component, then in each component's list order. That
				// fixes the output order: the licences of the first component come first, then any
				// new ones from later components.
				foreach (NLicenseName licenseName in component.LicensesNames)
				{
					// The Contains check drops repeats across components. For
					// "Images.Processing.FFT" and "Devices.FingerScanners" from "VeriFinger
					// Standard SDK", both linked to "Fingerprint Extractor", the list ends up with
					// that name once per distinct matching object. The check scans the list for
					// every candidate, so the cost grows with the product of total names and
					// distinct names.
					if (!licenseNameList.Contains(licenseName))
						licenseNameList.Add(licenseName);
				}
			}
			// Ownership of the list passes to the caller, and nothing else keeps a reference to
			// it.
			return licenseNameList;
		}

		/// <summary>
		/// Merges the per-product results of GetComponents(string) by component name, unioning
		/// licences and removing duplicate licence strings and names. Every per-product result
		/// already lists every name in the table, so with at least one product the output has one
		/// entry per distinct name. An empty array returns an empty array, and an unknown or null
		/// product name throws from the inner call.
		/// </summary>
		public static Component[] GetComponents(string[] products)
		{
			if (_productList == null)					
				_productList = new ProductList();
			
			// This list holds the merged entries. Its objects are the ones returned for the first
			// product, and later products only add licences to them.
			List<Component> componentsList = new List<Component>();
			// Product order matters. The first product supplies the objects and their order, and
			// later products only append their licences, so reordering the array changes the order
			// of licences within each entry.
			foreach (string product in products)
			{
				// Each call builds its own fresh placeholders but returns the stored objects for
				// its product, so the merge below can end up working on stored table entries.
				Component[] components = GetComponents(product);
				foreach (Component temp in components)
				{
					Component component = temp;
					// Matching is by name only. The licence contents of the two entries are not
					// compared.
					Component tempList = componentsList.Find(x => x.Name == component.Name);
					// The lookup is null only during the first product: that call already lists
					// every name, so later products always find a match.
					if (tempList == null)
						componentsList.Add(component);
					else
					{
						// The existing entry's licences are copied, extended and then assigned
						// back as a new array. For "VeriFinger Standard SDK" followed by
						// "VeriFinger Extended SDK", "Images.Processing.FFT" goes from
						// {"Fingerprint Extractor"} to {"Fingerprint Extractor", "Fingerprint
						// Extractor", "Fingerprint Client"} here, before the clean-up pass.
						List<string> tempLicenseList = new List<string>(tempList.Licenses);
						tempLicenseList.AddRange(component.Licenses);
						tempList.Licenses = tempLicenseList.ToArray();
						// LicensesNames is extended in place on the existing object and may gain
						// duplicates. These are removed in the pass below.
						tempList.LicensesNames.AddRange(component.LicensesNames);
					}
				}
			}
			// The clean-up pass runs after all products are merged. Every entry is processed,
			// including entries that were never merged and entries that still hold placeholder
			// licences.
			foreach (Component component in componentsList)
			{
				// Dedup keeps the first occurrence and its position. The merged FFT list from the
				// example above becomes {"Fingerprint Extractor", "Fingerprint Client"}.
				List<string> temp = new List<string>();
				foreach (string license in component.Licenses)
				{
					// String Contains compares by value, so equal licence strings from different
					// products collapse to one.
					if (!temp.Contains(license))
						temp.Add(license);
				}
				// A new array is assigned rather than changing the old one, so any array a caller
				// got earlier from this entry keeps its old contents.
				component.Licenses = temp.ToArray();
				// The names are deduped into a new NLicenseNameList with the same keep-first rule
				// as the strings.
				NLicenseNameList name = new NLicenseNameList();
				foreach (NLicenseName licenseName in component.LicensesNames)
				{
					if (!name.Contains(licenseName))
						name.Add(licenseName);
				}
				// The component now refers to the new list. The old list is no longer referenced
				// by this component.
				component.LicensesNames = name;
			}
			// Every entry appears once, with licence strings and licence names free of repeats.
			return componentsList.ToArray();
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Runs only through the lazy creation in the static methods, so the table below is built
		/// at most once per stored instance. Dictionary.Add throws ArgumentException on a repeated
		/// key, so each product name here must be unique. Repeated component names inside one
		/// product's array are allowed.
		/// </summary>
		private ProductList()
		{
			_products.Clear();
			// Every entry in this product carries a single licence: "Fingerprint Extractor" for
			// scanning, detection and extraction, and "Fingerprint Matcher" for matching, fusion
			// and the cluster node.
			_products.Add("VeriFinger Standard SDK", new Component[]
                                                         {
                                                             new Component("Images.Processing.FFT", "Fingerprint Extractor"),
                                                             new Component("Devices.FingerScanners", "Fingerprint Extractor"),
                                                             new Component("SmartCards", "Fingerprint Extractor"),
                                                             new Component("Biometrics.FingerDetectionBase", "Fingerprint Extractor"),
                                                             new Component("Biometrics.FingerDetection", "Fingerprint Extractor"),
                                                             new Component("Biometrics.FingerExtractionBase", "Fingerprint Extractor"),
                                                             new Component("Biometrics.FingerExtraction", "Fingerprint Extractor"),
                                                             new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
                                                             new Component("Biometrics.MatchingFusion", "Fingerprint Matcher"),
                                                             new Component("Cluster.ClusterNode", "Fingerprint Matcher"),                                                            
                                                         }
				);
			// Repeats the Standard product's names with wider licence arrays and adds
			// segmentation, quality, image format, standards, BioAPI and tool entries, plus
			// "Cluster.Server". Merged with the Standard product, the shared names end up with
			// both licence sets.
			_products.Add("VeriFinger Extended SDK", new Component[]
                                                         {
                                                             new Component("Images.Processing.FFT", new [] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                             new Component("Devices.FingerScanners", new [] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                             new Component("SmartCards", new [] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                             new Component("Biometrics.FingerDetectionBase", new [] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                             new Component("Biometrics.FingerDetection", new [] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                             new Component("Biometrics.FingerExtractionBase", new [] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                             new Component("Biometrics.FingerExtraction", new [] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                             new Component("Biometrics.FingerSegmentation", new [] {"Fingerprint Client", "Fingerprint Segmenter"}),
                                                             new Component("Biometrics.FingerQualityAssessment", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Images.WSQ", new [] {"Fingerprint Client", "WSQ"}),
                                                             new Component("Images.IHead", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Images.JPEG2000", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Images.LosslessJPEG", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Biometrics.Standards.Base", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Biometrics.Standards.Fingers", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Biometrics.Standards.FingerTemplates", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Biometrics.Standards.FingerCardTemplates", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Biometrics.Standards.Other", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("BioAPI.Base", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("BioAPI.Fingers", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Biometrics.Tools.NFIQ", new [] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                             new Component("Biometrics.Tools.FingerClassification", "Fingerprint Client"),
                                                             new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
                                                             new Component("Biometrics.MatchingFusion", "Fingerprint Matcher"),
                                                             new Component("Cluster.ClusterNode", "Fingerprint Matcher"),
                                                             new Component("Cluster.Server", "Server"),
                                                         }
				);
			// The face counterpart of "VeriFinger Standard SDK". Each entry carries one licence,
			// either "Face Extractor" or "Face Matcher".
			_products.Add("VeriLook Standard SDK", new Component[]
                                                       {
                                                         new Component("Devices.Cameras", "Face Extractor"),
                                                         new Component("SmartCards", "Face Extractor"),
                                                         new Component("Biometrics.FaceDetectionBase", "Face Extractor"),
                                                         new Component("Biometrics.FaceDetection", "Face Extractor"),
                                                         new Component("Biometrics.FaceExtractionBase", "Face Extractor"),
                                                         new Component("Biometrics.FaceExtraction", "Face Extractor"),
                                                         new Component("Biometrics.FaceMatching", "Face Matcher"),
                                                         new Component("Biometrics.MatchingFusion", "Face Matcher"),
                                                         new Component("Cluster.ClusterNode", "Face Matcher")
                                                       }
				);
			// The entries are in a different order from the Standard face product. Within one
			// product, order only decides where the entries land when GetComponents appends them.
			_products.Add("VeriLook Extended SDK", new Component[]
                                                       {
                                                         new Component("Images.IHead", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("Images.JPEG2000", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("Images.LosslessJPEG", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("Devices.Cameras", new [] {"Face Extractor", "Face Client"}),
                                                         new Component("SmartCards", new [] {"Face Extractor", "Face Client"}),
                                                         new Component("Biometrics.Standards.Base", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("Biometrics.Standards.Faces", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("Biometrics.Standards.Other", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("BioAPI.Base", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("BioAPI.Faces", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("Biometrics.FaceDetectionBase", new [] {"Face Extractor", "Face Client"}),
                                                         new Component("Biometrics.FaceDetection", new [] {"Face Extractor", "Face Client"}),
                                                         new Component("Biometrics.FaceExtractionBase", new [] {"Face Extractor", "Face Client"}),
                                                         new Component("Biometrics.FaceExtraction", new [] {"Face Extractor", "Face Client"}),
                                                         new Component("Biometrics.FaceSegmentation", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("Biometrics.FaceQualityAssessment", new [] {"Face Client", "Face Biometric Standards Support"}),
                                                         new Component("Biometrics.FaceMatching", "Face Matcher"),
                                                         new Component("Biometrics.MatchingFusion", "Face Matcher"),
                                                         new Component("Cluster.ClusterNode", "Face Matcher"),
                                                         new Component("Cluster.Server", "Server"),
                                                       }
				);
			// "SmartCards" is the single entry here with three licences; every other entry carries
			// one. The detection and extraction entries are only the Base variants.
			_products.Add("MegaMatcher On Card SDK", new Component[]
                                                       {
                                                         new Component("Biometrics.FingerDetectionBase", "Fingerprint Card Extractor"),
                                                         new Component("Biometrics.FingerExtractionBase", "Fingerprint Card Extractor"),
                                                         new Component("Biometrics.FaceDetectionBase", "Face Card Extractor"),
                                                         new Component("Biometrics.FaceExtractionBase", "Face Card Extractor"),
                                                         new Component("Biometrics.IrisDetectionBase", "Iris Card Extractor"),
                                                         new Component("Biometrics.IrisExtractionBase", "Iris Card Extractor"),

                                                         new Component("Devices.FingerScanners", "Fingerprint Card Extractor"),
                                                         new Component("Devices.Cameras", "Face Card Extractor"),
                                                         new Component("Devices.IrisScanners", "Iris Card Extractor"),
                                                         new Component("Biometrics.Standards.FingerCardTemplates", "Fingerprint Card Extractor"),
                                                         new Component("SmartCards", new [] {"Fingerprint Card Extractor", "Face Card Extractor", "Iris Card Extractor"}),
                                                       }
				);
			// The iris counterpart of the Standard products above, with "Iris Extractor" and "Iris
			// Matcher" licences.
			_products.Add("VeriEye Standard SDK",new Component[]
                                                       {
                                                         new Component("Devices.IrisScanners", "Iris Extractor"),
                                                         new Component("SmartCards", "Iris Extractor"),
                                                         new Component("Biometrics.IrisDetectionBase", "Iris Extractor"),
                                                         new Component("Biometrics.IrisDetection", "Iris Extractor"),
                                                         new Component("Biometrics.IrisExtractionBase", "Iris Extractor"),
                                                         new Component("Biometrics.IrisExtraction", "Iris Extractor"),
                                                         new Component("Biometrics.IrisMatching", "Iris Matcher"),
                                                         new Component("Biometrics.MatchingFusion", "Iris Matcher"),
                                                         new Component("Cluster.ClusterNode", "Iris Matcher")
                                                       }
				);
			// Mirrors "VeriLook Extended SDK" with iris names and licences, ending with
			// "Cluster.Server" under "Server".
			_products.Add("VeriEye Extended SDK", new Component[]
                                                      {
                                                        new Component("Images.IHead", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("Images.JPEG2000", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("Images.LosslessJPEG", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("Devices.IrisScanners", new [] {"Iris Extractor", "Iris Client"}),
                                                        new Component("SmartCards", new [] {"Iris Extractor", "Iris Client"}),
                                                        new Component("Biometrics.Standards.Base", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("Biometrics.Standards.Irises", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("Biometrics.Standards.Other", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("BioAPI.Base", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("BioAPI.Irises", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("Biometrics.IrisDetectionBase", new [] {"Iris Extractor", "Iris Client"}),
                                                        new Component("Biometrics.IrisDetection", new [] {"Iris Extractor", "Iris Client"}),
                                                        new Component("Biometrics.IrisExtractionBase", new [] {"Iris Extractor", "Iris Client"}),
                                                        new Component("Biometrics.IrisExtraction", new [] {"Iris Extractor", "Iris Client"}),
                                                        new Component("Biometrics.IrisSegmentation", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("Biometrics.IrisQualityAssessment", new [] {"Iris Client", "Iris Biometric Standards Support"}),
                                                        new Component("Biometrics.IrisMatching", "Iris Matcher"),
                                                        new Component("Biometrics.MatchingFusion", "Iris Matcher"),
                                                        new Component("Cluster.ClusterNode", "Iris Matcher"),
                                                        new Component("Cluster.Server", "Server"),
                                                      }
				);
			// "Biometrics.FingerMatching" appears twice: first with {"Fingerprint Matcher"}, then
			// with {"Fingerprint Matcher", "Fingerprint Fast Matcher"}. GetComponents for this
			// product keeps only the second, because the second occurrence finds and replaces the
			// first. Both entries are still linked to licence names by the loop at the end of the
			// constructor.
			_products.Add("MegaMatcher Standard SDK", new Component[]
                                                          {
                                                            new Component("Images.Processing.FFT", new[] {"Fingerprint Extractor", "Fingerprint Client", "Palmprint Client"}),
                                                            new Component("Devices.FingerScanners", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Devices.Cameras", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Devices.IrisScanners", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Devices.PalmScanners", new[] {"Palmprint Client"}),
                                                            new Component("SmartCards", new[] {"Fingerprint Extractor", "Fingerprint Client", "Iris Extractor", "Iris Client", "Palmprint Client" }),
                                                            new Component("Biometrics.FingerDetectionBase", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Biometrics.FingerDetection", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Biometrics.FingerExtractionBase", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Biometrics.FingerExtraction", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Biometrics.FaceDetectionBase", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Biometrics.FaceDetection", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Biometrics.FaceExtractionBase", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Biometrics.FaceExtraction", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Biometrics.PalmDetectionBase", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.PalmDetection", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.PalmExtractionBase", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.PalmExtraction", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.IrisDetectionBase", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Biometrics.IrisDetection", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Biometrics.IrisExtractionBase", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Biometrics.IrisExtraction", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Biometrics.FingerSegmentation", new[] {"Fingerprint Client", "Fingerprint Segmenter"}),
                                                            new Component("Biometrics.FingerQualityAssessment", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.FaceSegmentation", new[] {"Face Client", "Face Biometric Standards Support"}),
                                                            new Component("Biometrics.FaceQualityAssessment", new[] {"Face Client", "Face Biometric Standards Support"}),
                                                            new Component("Biometrics.IrisSegmentation", new[] {"Iris Client", "Iris Biometric Standards Support"}),
                                                            new Component("Biometrics.IrisQualityAssessment", new[] {"Iris Client", "Iris Biometric Standards Support"}),
                                                            new Component("Biometrics.PalmSegmentation", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.PalmQualityAssessment", new[] {"Palmprint Client"}),
                                                            new Component("Images.WSQ", new[] {"Fingerprint Client", "WSQ", "Palmprint Client"}),
                                                            new Component("Images.IHead", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("Images.JPEG2000", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("Images.LosslessJPEG", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("Biometrics.Standards.Base", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("Biometrics.Standards.Faces", new[] {"Face Client", "Face Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.Fingers", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.FingerTemplates", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.FingerCardTemplates", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.Irises", new[] {"Iris Client", "Iris Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.Palms", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.Standards.PalmTemplates", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.Standards.Other", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("BioAPI.Base", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("BioAPI.Faces", new[] {"Face Client", "Face Biometric Standards Support"}),
                                                            new Component("BioAPI.Fingers", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("BioAPI.Irises", new[] {"Iris Client", "Iris Biometric Standards Support"}),
                                                            new Component("BioAPI.Palms", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.Tools.NFIQ", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.Tools.FingerClassification", "Fingerprint Client"),
                                                            new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
                                                            new Component("Biometrics.FingerMatching", new[] {"Fingerprint Matcher", "Fingerprint Fast Matcher"}),
                                                            new Component("Biometrics.FingerMatchingFast", "Fingerprint Fast Matcher"),
                                                            new Component("Biometrics.FaceMatching", new[] {"Face Matcher", "Face Fast Matcher"}),
                                                            new Component("Biometrics.FaceMatchingFast", "Face Fast Matcher"),
                                                            new Component("Biometrics.IrisMatching", new[] {"Iris Matcher", "Iris Fast Matcher"}),
                                                            new Component("Biometrics.IrisMatchingFast", "Iris Fast Matcher"),
                                                            new Component("Biometrics.PalmMatching", new[] {"Palmprint Matcher"}),
                                                            new Component("Biometrics.MatchingFusion", new[] {"Fingerprint Matcher", "Fingerprint Fast Matcher", "Face Matcher", "Face Fast Matcher", "Iris Matcher", "Iris Fast Matcher", "Palmprint Matcher"}),
                                                            new Component("Cluster.ClusterNode", new[] {"Fingerprint Matcher", "Fingerprint Fast Matcher", "Face Matcher", "Face Fast Matcher","Iris Matcher", "Iris Fast Matcher", "Palmprint Matcher"}),
                                                            new Component("Cluster.Server", "Server"),
                                                          }
				);
			// Ends with one entry, "Cluster.ClusterServer" under the "Cluster" licence, that the
			// Standard MegaMatcher table does not have. It also repeats the doubled
			// "Biometrics.FingerMatching" entry, with the same later-wins result.
			_products.Add("MegaMatcher Extended SDK", new Component[]
                                                          {
                                                            new Component("Images.Processing.FFT", new[] {"Fingerprint Extractor", "Fingerprint Client", "Palmprint Client"}),
                                                            new Component("Devices.FingerScanners", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Devices.Cameras", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Devices.IrisScanners", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Devices.PalmScanners", new[] {"Palmprint Client"}),
                                                            new Component("SmartCards", new[] {"Fingerprint Extractor", "Fingerprint Client", "Iris Extractor", "Iris Client", "Palmprint Client" }),
                                                            new Component("Biometrics.FingerDetectionBase", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Biometrics.FingerDetection", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Biometrics.FingerExtractionBase", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Biometrics.FingerExtraction", new[] {"Fingerprint Extractor", "Fingerprint Client"}),
                                                            new Component("Biometrics.FaceDetectionBase", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Biometrics.FaceDetection", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Biometrics.FaceExtractionBase", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Biometrics.FaceExtraction", new[] {"Face Extractor", "Face Client"}),
                                                            new Component("Biometrics.PalmDetectionBase", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.PalmDetection", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.PalmExtractionBase", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.PalmExtraction", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.IrisDetectionBase", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Biometrics.IrisDetection", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Biometrics.IrisExtractionBase", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Biometrics.IrisExtraction", new[] {"Iris Extractor", "Iris Client"}),
                                                            new Component("Biometrics.FingerSegmentation", new[] {"Fingerprint Client", "Fingerprint Segmenter"}),
                                                            new Component("Biometrics.FingerQualityAssessment", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.FaceSegmentation", new[] {"Face Client", "Face Biometric Standards Support"}),
                                                            new Component("Biometrics.FaceQualityAssessment", new[] {"Face Client", "Face Biometric Standards Support"}),
                                                            new Component("Biometrics.IrisSegmentation", new[] {"Iris Client", "Iris Biometric Standards Support"}),
                                                            new Component("Biometrics.IrisQualityAssessment", new[] {"Iris Client", "Iris Biometric Standards Support"}),
                                                            new Component("Biometrics.PalmSegmentation", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.PalmQualityAssessment", new[] {"Palmprint Client"}),
                                                            new Component("Images.WSQ", new[] {"Fingerprint Client", "WSQ", "Palmprint Client"}),
                                                            new Component("Images.IHead", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("Images.JPEG2000", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("Images.LosslessJPEG", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("Biometrics.Standards.Base", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("Biometrics.Standards.Faces", new[] {"Face Client", "Face Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.Fingers", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.FingerTemplates", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.FingerCardTemplates", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.Irises", new[] {"Iris Client", "Iris Biometric Standards Support"}),
                                                            new Component("Biometrics.Standards.Palms", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.Standards.PalmTemplates", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.Standards.Other", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("BioAPI.Base", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support", "Face Client", "Face Biometric Standards Support", "Iris Client", "Iris Biometric Standards Support", "Palmprint Client"}),
                                                            new Component("BioAPI.Faces", new[] {"Face Client", "Face Biometric Standards Support"}),
                                                            new Component("BioAPI.Fingers", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("BioAPI.Irises", new[] {"Iris Client", "Iris Biometric Standards Support"}),
                                                            new Component("BioAPI.Palms", new[] {"Palmprint Client"}),
                                                            new Component("Biometrics.Tools.NFIQ", new[] {"Fingerprint Client", "Fingerprint Biometric Standards Support"}),
                                                            new Component("Biometrics.Tools.FingerClassification", "Fingerprint Client"),
                                                            new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
                                                            new Component("Biometrics.FingerMatching", new[] {"Fingerprint Matcher", "Fingerprint Fast Matcher"}),
                                                            new Component("Biometrics.FingerMatchingFast", "Fingerprint Fast Matcher"),
                                                            new Component("Biometrics.FaceMatching", new[] {"Face Matcher", "Face Fast Matcher"}),
                                                            new Component("Biometrics.FaceMatchingFast", "Face Fast Matcher"),
                                                            new Component("Biometrics.IrisMatching", new[] {"Iris Matcher", "Iris Fast Matcher"}),
                                                            new Component("Biometrics.IrisMatchingFast", "Iris Fast Matcher"),
                                                            new Component("Biometrics.PalmMatching", new[] {"Palmprint Matcher"}),
                                                            new Component("Biometrics.MatchingFusion", new[] {"Fingerprint Matcher", "Fingerprint Fast Matcher", "Face Matcher", "Face Fast Matcher", "Iris Matcher", "Iris Fast Matcher", "Palmprint Matcher"}),
                                                            new Component("Cluster.ClusterNode", new[] {"Fingerprint Matcher", "Fingerprint Fast Matcher", "Face Matcher", "Face Fast Matcher","Iris Matcher", "Iris Fast Matcher", "Palmprint Matcher"}),
                                                            new Component("Cluster.Server", "Server"),
                                                            new Component("Cluster.ClusterServer", "Cluster"),
                                                          }
				);
			// The same ten names and licences, in the same order, as "VeriFinger Standard SDK".
			// They are separate Component objects, so linking or merging one product's entries
			// does not change the other's.
			_products.Add("NCheck", new Component[]
                                        {
                                          new Component("Images.Processing.FFT", "Fingerprint Extractor"),
                                          new Component("Devices.FingerScanners", "Fingerprint Extractor"),
                                          new Component("SmartCards", "Fingerprint Extractor"),
                                          new Component("Biometrics.FingerDetectionBase", "Fingerprint Extractor"),
                                          new Component("Biometrics.FingerDetection", "Fingerprint Extractor"),
                                          new Component("Biometrics.FingerExtractionBase", "Fingerprint Extractor"),
                                          new Component("Biometrics.FingerExtraction", "Fingerprint Extractor"),
                                          new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
                                          new Component("Biometrics.MatchingFusion", "Fingerprint Matcher"),
                                          new Component("Cluster.ClusterNode", "Fingerprint Matcher"),
                                        });
			// new[] infers Component[] from the elements. The nine entries match "VeriLook
			// Standard SDK" in name, licence and order, but are separate objects.
			_products.Add("NVeiler Filter For VirtualDUB", new[]
                                                             {
                                                               new Component("Devices.Cameras", "Face Extractor"),
                                                               new Component("SmartCards", "Face Extractor"),
                                                               new Component("Biometrics.FaceDetectionBase", "Face Extractor"),
                                                               new Component("Biometrics.FaceDetection", "Face Extractor"),
                                                               new Component("Biometrics.FaceExtractionBase", "Face Extractor"),
                                                               new Component("Biometrics.FaceExtraction", "Face Extractor"),
                                                               new Component("Biometrics.FaceMatching", "Face Matcher"),
                                                               new Component("Biometrics.MatchingFusion", "Face Matcher"),
                                                               new Component("Cluster.ClusterNode", "Face Matcher")
                                                             }
				);
			// The licence name list is fetched once and scanned again for every licence string
			// below. This step must come after all products are added, or later products' entries
			// would get no names.
			NLicenseNameList licenseNames = NLicenseNameList.GetLicenseNameList();
			// Every product and component is visited, including repeated names and equal entries
			// in different products, so each stored object gets its own links.
			foreach (KeyValuePair<string, Component[]> item in _products)
			{
				foreach (Component tempItem in item.Value)
				{
					// Runs once for each licence string on the entry. An entry with three
					// licences, like "SmartCards" in the On Card product, scans the full name list
					// three times.
					foreach (string s in tempItem.Licenses)
					{                        
			            foreach (NLicenseName licenseName in licenseNames)
			            {
				            // String.Equals is ordinal and case-sensitive, so "Fingerprint
				            // Extractor" links only to names whose LongName is exactly that text.
				            // A string with no match adds nothing, leaving LicensesNames shorter
				            // than Licenses.
				            if (licenseName.LongName.Equals(s))
				            {
								// Every matching name is added, not just the first, so two names
								// sharing one LongName both end up on the component. The per-entry
								// lists are filled here and read later by GetLicenses and the
								// merge in GetComponents(string[]).
								tempItem.LicensesNames.Add(licenseName);
				            }
			            }
					}
				}
			}
		}

		#endregion

	}
}
