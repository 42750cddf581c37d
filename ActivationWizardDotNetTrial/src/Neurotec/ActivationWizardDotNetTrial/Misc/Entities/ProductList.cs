/*
 * Holds a fixed catalogue that maps each product name to the components it ships, with each
 * component tagged by the license long names that need it. The catalogue answers queries from the
 * rest of the wizard. A private constructor fills the dictionary, then resolves every license
 * string to NLicenseName objects taken from NLicenseNameList.GetLicenseNameList(), so later calls
 * work with license objects rather than text. Every public static method first creates the single
 * instance if it does not exist yet. GetComponents(string) returns placeholders for all catalogued
 * component names plus the chosen product's own entries, GetComponents(string[]) merges several
 * such results into fresh copies, and GetLicenses collects the resolved license objects of a
 * component set.
 */
using System;
using System.Collections.Generic;


namespace Neurotec.ActivationWizardDotNetTrial.Misc.Entities
{
	/// <summary>
	/// Instances come only from the private constructor, called by the static methods below. The
	/// one built on first use is kept in _productList, and nothing in this class resets it, so the
	/// catalogue and its license lookup are built once and then reused.
	/// </summary>
	public class ProductList
	{
		/// <summary>
		/// Null until a public method first needs the catalogue; each public method checks it and
		/// builds the catalogue at that point.
		/// </summary>
		private static ProductList _productList;
		/// <summary>
		/// The key is the product name returned to callers, and the value is that product's
		/// components in the order listed below. The same component name appears under many
		/// products, each time as a separate Component object with its own license list. For
		/// example, "Media" needs nine licenses in the first entry but only "Fingerprint Extractor"
		/// in a fingerprint-only entry.
		/// </summary>
		private readonly Dictionary<string, Component[]> _products = new Dictionary<string, Component[]>();

		/// <summary>
		/// Products are added with Dictionary.Add, so every product name must be unique or
		/// construction throws ArgumentException. All products must be in place before the
		/// resolution loops at the end run, because those loops only fill LicensesNames for
		/// components already in the dictionary.
		/// </summary>
		private ProductList()
		{
			_products.Clear();
			// Each Component pairs a component name with the license long names that require it,
			// given either as one string or as an array. Here, for instance, "Images.WSQ" is
			// needed by both "Fingerprint Client" and "Palmprint Client", while
			// "Biometrics.FingerMatchingFast" is needed only by "Fingerprint Fast Matcher".
			_products.Add("MegaMatcher Standard SDK", new Component[]{
				new Component("Media", new string[]
				{"Fingerprint Extractor", "Fingerprint Client", "Face Extractor", "Face Client", "Iris Extractor", "Iris Client", "Palmprint Client", "Voice Extractor", "Voice Client"}),
                new Component("Images.Processing.FFT", new string[]{"Fingerprint Extractor", "Fingerprint Client", "Palmprint Client"}),
                new Component("Devices.FingerScanners", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("SmartCards", new string[]{"Fingerprint Extractor", "Fingerprint Client", "Face Extractor", "Face Client", "Iris Extractor", "Iris Client", "Palmprint Client", "Voice Extractor", "Voice Client"}),
                new Component("Biometrics.FingerDetectionBase", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("Biometrics.FingerDetection", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("Biometrics.FingerExtractionBase", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("Biometrics.FingerExtraction", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("Cluster.ClusterNode", new string[]{"Fingerprint Matcher", "Fingerprint Fast Matcher", "Face Matcher", "Face Fast Matcher", "Iris Matcher", "Iris Fast Matcher", "Palmprint Matcher", "Voice Matcher"}),
                new Component("Biometrics.FingerMatching", new string[]{"Fingerprint Matcher", "Fingerprint Fast Matcher"}),
                new Component("Biometrics.MatchingFusion", new string[]{"Fingerprint Matcher", "Fingerprint Fast Matcher", "Face Matcher", "Face Fast Matcher", "Iris Matcher", "Iris Fast Matcher", "Palmprint Matcher", "Voice Matcher"}),
				new Component("Biometrics.FingerMatchingFast", "Fingerprint Fast Matcher"),
				new Component("Images.WSQ", new string[]{"Fingerprint Client", "Palmprint Client"}),
				new Component("Images.IHead", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client"}),
				new Component("Images.JPEG2000", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client"}),
				new Component("Images.LosslessJPEG", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client"}),
                new Component("Biometrics.Standards.Base", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client", "Voice Client"}),
                new Component("Biometrics.Standards.FingerTemplates", "Fingerprint Client"),
                new Component("Biometrics.Standards.FingerCardTemplates", "Fingerprint Client"),
				new Component("Biometrics.Standards.Fingers", "Fingerprint Client"),
                new Component("Biometrics.Standards.Other", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client", "Voice Client"}),
				new Component("BioAPI.Base", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client", "Voice Client"}),
				new Component("BioAPI.Fingers", "Fingerprint Client"),
				new Component("Biometrics.Tools.NFIQ", "Fingerprint Client"),
				new Component("Biometrics.Tools.FingerClassification", "Fingerprint Client"),
				new Component("Biometrics.FingerSegmentation", "Fingerprint Client"),
				new Component("Biometrics.FingerQualityAssessment", "Fingerprint Client"),
				new Component("Devices.Cameras", new string[]{"Face Extractor", "Face Client"}),
				new Component("Biometrics.FaceDetectionBase", new string[]{"Face Extractor", "Face Client"}),
				new Component("Biometrics.FaceDetection", new string[]{"Face Extractor", "Face Client"}),
				new Component("Biometrics.FaceExtractionBase", new string[]{"Face Extractor", "Face Client"}),
				new Component("Biometrics.FaceExtraction", new string[]{"Face Extractor", "Face Client"}),
				new Component("Biometrics.FaceMatching", new string[]{"Face Matcher", "Face Fast Matcher"}),
				new Component("Biometrics.FaceMatchingFast", "Face Fast Matcher"),
				new Component("Biometrics.Standards.Faces", "Face Client"),
				new Component("BioAPI.Faces", "Face Client"),
				new Component("Biometrics.FaceSegmentation", "Face Client"),
				new Component("Biometrics.FaceQualityAssessment", "Face Client"),
				new Component("Devices.IrisScanners", new string[]{"Iris Extractor", "Iris Client"}),
				new Component("Biometrics.IrisDetectionBase", new string[]{"Iris Extractor", "Iris Client"}),
				new Component("Biometrics.IrisDetection", new string[]{"Iris Extractor", "Iris Client"}),
				new Component("Biometrics.IrisExtractionBase", new string[]{"Iris Extractor", "Iris Client"}),
				new Component("Biometrics.IrisExtraction", new string[]{"Iris Extractor", "Iris Client"}),
				new Component("Biometrics.IrisMatching", new string[]{"Iris Matcher", "Iris Fast Matcher"}),
				new Component("Biometrics.IrisMatchingFast", "Iris Fast Matcher"),
				new Component("Biometrics.Standards.Irises", "Iris Client"),
				new Component("BioAPI.Irises", "Iris Client"),
				new Component("Biometrics.IrisSegmentation", "Iris Client"),
				new Component("Biometrics.IrisQualityAssessment", "Iris Client"),
                new Component("Biometrics.PalmMatching", "Palmprint Matcher"),
                new Component("Devices.PalmScanners", "Palmprint Client"),
                new Component("Biometrics.Standards.Palms", "Palmprint Client"),
                new Component("Biometrics.Standards.PalmTemplates", "Palmprint Client"),
                new Component("BioAPI.Palms", "Palmprint Client"),
                new Component("Biometrics.PalmDetectionBase", "Palmprint Client"),
                new Component("Biometrics.PalmDetection", "Palmprint Client"),
                new Component("Biometrics.PalmExtractionBase", "Palmprint Client"),
                new Component("Biometrics.PalmExtraction", "Palmprint Client"),
                new Component("Biometrics.PalmSegmentation", "Palmprint Client"),
                new Component("Biometrics.PalmQualityAssessment", "Palmprint Client"),
				new Component("Cluster.Server", "Server"),
                new Component("Devices.Microphones", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceDetectionBase", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceDetection", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceExtractionBase", new string[]{"Voice Extractor", "Voice Client"}),
				new Component("Biometrics.VoiceExtraction", new string[]{"Voice Extractor", "Voice Client"}),
				new Component("Biometrics.VoiceMatching", "Voice Matcher"),
				new Component("BioAPI.Voices", "Voice Client"),
				new Component("Biometrics.VoiceSegmentation", "Voice Client"),
				new Component("Biometrics.VoiceQualityAssessment", "Voice Client")
			});
			// This entry lists only extractor and matcher licenses, with no client or fast matcher
			// names. As a result, "Media" here maps to four licenses instead of the nine in the
			// first entry.
			_products.Add("MegaMatcher Embedded SDK", new Component[]{
                new Component("Media", new string[]{"Fingerprint Extractor", "Face Extractor", "Iris Extractor", "Voice Extractor"}),
				new Component("Images.Processing.FFT", "Fingerprint Extractor"),
				new Component("Devices.FingerScanners", "Fingerprint Extractor"),
                new Component("SmartCards", new string[]{"Fingerprint Extractor", "Face Extractor", "Iris Extractor", "Voice Extractor"}),
                new Component("Biometrics.FingerDetectionBase", "Fingerprint Extractor"),
				new Component("Biometrics.FingerDetection", "Fingerprint Extractor"),
				new Component("Biometrics.FingerExtractionBase", "Fingerprint Extractor"),
				new Component("Biometrics.FingerExtraction", "Fingerprint Extractor"),
                new Component("Cluster.ClusterNode", new string[]{"Fingerprint Matcher", "Face Matcher", "Iris Matcher", "Voice Matcher"}),
				new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
                new Component("Biometrics.MatchingFusion", new string[]{"Fingerprint Matcher", "Face Matcher", "Iris Matcher", "Voice Matcher"}),
				new Component("Devices.Cameras", "Face Extractor"),
				new Component("Biometrics.FaceDetectionBase", "Face Extractor"),
				new Component("Biometrics.FaceDetection", "Face Extractor"),
				new Component("Biometrics.FaceExtractionBase", "Face Extractor"),
				new Component("Biometrics.FaceExtraction", "Face Extractor"),
				new Component("Biometrics.FaceMatching", "Face Matcher"),
				new Component("Devices.IrisScanners", "Iris Extractor"),
				new Component("Biometrics.IrisDetectionBase", "Iris Extractor"),
				new Component("Biometrics.IrisDetection", "Iris Extractor"),
				new Component("Biometrics.IrisExtractionBase", "Iris Extractor"),
				new Component("Biometrics.IrisExtraction", "Iris Extractor"),
				new Component("Biometrics.IrisMatching", "Iris Matcher"),
				new Component("Devices.Microphones", "Voice Extractor"),
				new Component("Biometrics.VoiceDetectionBase", "Voice Extractor"),
				new Component("Biometrics.VoiceDetection", "Voice Extractor"),
				new Component("Biometrics.VoiceExtractionBase", "Voice Extractor"),
				new Component("Biometrics.VoiceExtraction", "Voice Extractor"),
				new Component("Biometrics.VoiceMatching", "Voice Matcher")
			});
			// Repeats the first entry's components and licenses in the same order. It also adds
			// "Cluster.ClusterServer" under the "Cluster" license, the only place that component
			// name appears in the catalogue.
			_products.Add("MegaMatcher Extended SDK", new Component[]{
                new Component("Media", new string[]{"Fingerprint Extractor", "Fingerprint Client", "Face Extractor", "Face Client", "Iris Extractor", "Iris Client", "Palmprint Client", "Voice Extractor", "Voice Client"}),
                new Component("Images.Processing.FFT", new string[]{"Fingerprint Extractor", "Fingerprint Client", "Palmprint Client"}),
                new Component("Devices.FingerScanners", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("SmartCards", new string[]{"Fingerprint Extractor", "Fingerprint Client", "Face Extractor", "Face Client", "Iris Extractor", "Iris Client", "Palmprint Client", "Voice Extractor", "Voice Client"}),
                new Component("Biometrics.FingerDetectionBase", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("Biometrics.FingerDetection", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("Biometrics.FingerExtractionBase", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("Biometrics.FingerExtraction", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
                new Component("Cluster.ClusterNode", new string[]{"Fingerprint Matcher", "Fingerprint Fast Matcher", "Face Matcher", "Face Fast Matcher", "Iris Matcher", "Iris Fast Matcher", "Palmprint Matcher", "Voice Matcher"}),
                new Component("Biometrics.FingerMatching", new string[]{"Fingerprint Matcher", "Fingerprint Fast Matcher"}),
                new Component("Biometrics.MatchingFusion", new string[]{"Fingerprint Matcher", "Fingerprint Fast Matcher", "Face Matcher", "Face Fast Matcher", "Iris Matcher", "Iris Fast Matcher", "Palmprint Matcher", "Voice Matcher"}),
                new Component("Biometrics.FingerMatchingFast", "Fingerprint Fast Matcher"),
                new Component("Images.WSQ", new string[]{"Fingerprint Client", "Palmprint Client"}),
                new Component("Images.IHead", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client"}),
                new Component("Images.JPEG2000", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client"}),
                new Component("Images.LosslessJPEG", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client"}),
                new Component("Biometrics.Standards.Base", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client", "Voice Client"}),
                new Component("Biometrics.Standards.FingerTemplates", "Fingerprint Client"),
                new Component("Biometrics.Standards.FingerCardTemplates", "Fingerprint Client"),
                new Component("Biometrics.Standards.Fingers", "Fingerprint Client"),
                new Component("Biometrics.Standards.Other", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client", "Voice Client"}),
                new Component("BioAPI.Base", new string[]{"Fingerprint Client", "Face Client", "Iris Client", "Palmprint Client", "Voice Client"}),
                new Component("BioAPI.Fingers", "Fingerprint Client"),
                new Component("Biometrics.Tools.NFIQ", "Fingerprint Client"),
                new Component("Biometrics.Tools.FingerClassification", "Fingerprint Client"),
                new Component("Biometrics.FingerSegmentation", "Fingerprint Client"),
                new Component("Biometrics.FingerQualityAssessment", "Fingerprint Client"),
                new Component("Devices.Cameras", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceDetectionBase", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceDetection", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceExtractionBase", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceExtraction", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceMatching", new string[]{"Face Matcher", "Face Fast Matcher"}),
                new Component("Biometrics.FaceMatchingFast", "Face Fast Matcher"),
                new Component("Biometrics.Standards.Faces", "Face Client"),
                new Component("BioAPI.Faces", "Face Client"),
                new Component("Biometrics.FaceSegmentation", "Face Client"),
                new Component("Biometrics.FaceQualityAssessment", "Face Client"),
                new Component("Devices.IrisScanners", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisDetectionBase", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisDetection", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisExtractionBase", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisExtraction", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisMatching", new string[]{"Iris Matcher", "Iris Fast Matcher"}),
                new Component("Biometrics.IrisMatchingFast", "Iris Fast Matcher"),
                new Component("Biometrics.Standards.Irises", "Iris Client"),
                new Component("BioAPI.Irises", "Iris Client"),
                new Component("Biometrics.IrisSegmentation", "Iris Client"),
                new Component("Biometrics.IrisQualityAssessment", "Iris Client"),
                new Component("Biometrics.PalmMatching", "Palmprint Matcher"),
                new Component("Devices.PalmScanners", "Palmprint Client"),
                new Component("Biometrics.Standards.Palms", "Palmprint Client"),
                new Component("Biometrics.Standards.PalmTemplates", "Palmprint Client"),
                new Component("BioAPI.Palms", "Palmprint Client"),
                new Component("Biometrics.PalmDetectionBase", "Palmprint Client"),
                new Component("Biometrics.PalmDetection", "Palmprint Client"),
                new Component("Biometrics.PalmExtractionBase", "Palmprint Client"),
                new Component("Biometrics.PalmExtraction", "Palmprint Client"),
                new Component("Biometrics.PalmSegmentation", "Palmprint Client"),
                new Component("Biometrics.PalmQualityAssessment", "Palmprint Client"),
                new Component("Cluster.ClusterServer", "Cluster"),
                new Component("Cluster.Server", "Server"),
                new Component("Devices.Microphones", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceDetectionBase", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceDetection", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceExtractionBase", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceExtraction", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceMatching", "Voice Matcher"),
                new Component("BioAPI.Voices", "Voice Client"),
                new Component("Biometrics.VoiceSegmentation", "Voice Client"),
                new Component("Biometrics.VoiceQualityAssessment", "Voice Client")
			});
			// Lists only card extractor licenses, with no matcher, cluster or client entries. The
			// trailing comma after the last element is allowed in a C# array initializer and adds
			// no element.
			_products.Add("MegaMatcher On Card SDK", new Component[]{
				new Component("Media", new string[]{"Fingerprint Card Extractor", "Face Card Extractor"}),
				new Component("Devices.FingerScanners", "Fingerprint Card Extractor"),
				new Component("SmartCards", new string[]{"Fingerprint Card Extractor", "Face Card Extractor"}),
				new Component("Biometrics.Standards.FingerCardTemplates", "Fingerprint Card Extractor"),
				new Component("Biometrics.FingerDetectionBase", "Fingerprint Card Extractor"),
				new Component("Biometrics.FingerExtractionBase", "Fingerprint Card Extractor"),
				new Component("Devices.Cameras", "Face Card Extractor"),
				new Component("Biometrics.FaceDetectionBase", "Face Card Extractor"),
				new Component("Biometrics.FaceExtractionBase", "Face Card Extractor"),
			});
			// Fingerprint-only entry: extraction components map to "Fingerprint Extractor", and
			// cluster, matching and fusion map to "Fingerprint Matcher".
			_products.Add("VeriFinger Standard SDK", new Component[]{
				new Component("Media", "Fingerprint Extractor"),
				new Component("Images.Processing.FFT", "Fingerprint Extractor"),
				new Component("Devices.FingerScanners", "Fingerprint Extractor"),
				new Component("SmartCards", "Fingerprint Extractor"),
				new Component("Biometrics.FingerDetectionBase", "Fingerprint Extractor"),
				new Component("Biometrics.FingerDetection", "Fingerprint Extractor"),
				new Component("Biometrics.FingerExtractionBase", "Fingerprint Extractor"),
				new Component("Biometrics.FingerExtraction", "Fingerprint Extractor"),
				new Component("Cluster.ClusterNode", "Fingerprint Matcher"),
				new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
				new Component("Biometrics.MatchingFusion", "Fingerprint Matcher")
			});
            // Same components and license strings as the entry above; only the key differs, so
            // both products resolve to the same license objects.
            _products.Add("VeriFinger Embedded SDK", new Component[]{
                new Component("Media", "Fingerprint Extractor"),
                new Component("Images.Processing.FFT", "Fingerprint Extractor"),
                new Component("Devices.FingerScanners", "Fingerprint Extractor"),
                new Component("SmartCards", "Fingerprint Extractor"),
                new Component("Biometrics.FingerDetectionBase", "Fingerprint Extractor"),
                new Component("Biometrics.FingerDetection", "Fingerprint Extractor"),
                new Component("Biometrics.FingerExtractionBase", "Fingerprint Extractor"),
                new Component("Biometrics.FingerExtraction", "Fingerprint Extractor"),
                new Component("Cluster.ClusterNode", "Fingerprint Matcher"),
                new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
                new Component("Biometrics.MatchingFusion", "Fingerprint Matcher")
            });
			// Adds "Fingerprint Client" to the extraction components, plus client-only components
			// such as image codecs, standards and quality tools. It also adds "Cluster.Server"
			// under the "Server" license.
			_products.Add("VeriFinger Extended SDK", new Component[]{
				new Component("Media", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
				new Component("Images.Processing.FFT", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
				new Component("Devices.FingerScanners", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
				new Component("SmartCards", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
				new Component("Biometrics.FingerDetectionBase", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
				new Component("Biometrics.FingerDetection", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
				new Component("Biometrics.FingerExtractionBase", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
				new Component("Biometrics.FingerExtraction", new string[]{"Fingerprint Extractor", "Fingerprint Client"}),
				new Component("Cluster.ClusterNode", "Fingerprint Matcher"),
				new Component("Biometrics.FingerMatching", "Fingerprint Matcher"),
				new Component("Biometrics.MatchingFusion", "Fingerprint Matcher"),
                new Component("Images.WSQ", "Fingerprint Client"),
                new Component("Images.IHead", "Fingerprint Client"),
                new Component("Images.JPEG2000", "Fingerprint Client"),
                new Component("Images.LosslessJPEG", "Fingerprint Client"),
                new Component("Biometrics.Standards.Base", "Fingerprint Client"),
                new Component("Biometrics.Standards.FingerTemplates", "Fingerprint Client"),
                new Component("Biometrics.Standards.FingerCardTemplates", "Fingerprint Client"),
                new Component("Biometrics.Standards.Fingers", "Fingerprint Client"),
                new Component("Biometrics.Standards.Other", "Fingerprint Client"),
                new Component("BioAPI.Base", "Fingerprint Client"),
                new Component("BioAPI.Fingers", "Fingerprint Client"),
                new Component("Biometrics.Tools.NFIQ", "Fingerprint Client"),
                new Component("Biometrics.Tools.FingerClassification", "Fingerprint Client"),
                new Component("Biometrics.FingerSegmentation", "Fingerprint Client"),
                new Component("Biometrics.FingerQualityAssessment", "Fingerprint Client"),
				new Component("Cluster.Server", "Server")
			});
			// Face counterpart of the fingerprint-only entry above: extraction under "Face
			// Extractor", and cluster, matching and fusion under "Face Matcher".
			_products.Add("VeriLook Standard SDK", new Component[]{
				new Component("Media", "Face Extractor"),
				new Component("Devices.Cameras", "Face Extractor"),
				new Component("SmartCards", "Face Extractor"),
				new Component("Biometrics.FaceDetectionBase", "Face Extractor"),
				new Component("Biometrics.FaceDetection", "Face Extractor"),
				new Component("Biometrics.FaceExtractionBase", "Face Extractor"),
				new Component("Biometrics.FaceExtraction", "Face Extractor"),
				new Component("Cluster.ClusterNode", "Face Matcher"),
				new Component("Biometrics.FaceMatching", "Face Matcher"),
				new Component("Biometrics.MatchingFusion", "Face Matcher")
			});
            // Same components and license strings as the entry above; only the key differs.
            _products.Add("VeriLook Embedded SDK", new Component[]{
                new Component("Media", "Face Extractor"),
                new Component("Devices.Cameras", "Face Extractor"),
                new Component("SmartCards", "Face Extractor"),
                new Component("Biometrics.FaceDetectionBase", "Face Extractor"),
                new Component("Biometrics.FaceDetection", "Face Extractor"),
                new Component("Biometrics.FaceExtractionBase", "Face Extractor"),
                new Component("Biometrics.FaceExtraction", "Face Extractor"),
                new Component("Cluster.ClusterNode", "Face Matcher"),
                new Component("Biometrics.FaceMatching", "Face Matcher"),
                new Component("Biometrics.MatchingFusion", "Face Matcher")
            });
			// Like the entry above, but extraction components also need "Face Client", and face
			// client-only components are added along with "Cluster.Server" under "Server".
			_products.Add("VeriLook Extended SDK", new Component[]{
                new Component("Media", new string[]{"Face Extractor", "Face Client"}),
                new Component("Devices.Cameras", new string[]{"Face Extractor", "Face Client"}),
                new Component("SmartCards", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceDetectionBase", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceDetection", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceExtractionBase", new string[]{"Face Extractor", "Face Client"}),
                new Component("Biometrics.FaceExtraction", new string[]{"Face Extractor", "Face Client"}),
                new Component("Cluster.ClusterNode", "Face Matcher"),
                new Component("Biometrics.FaceMatching", "Face Matcher"),
                new Component("Biometrics.MatchingFusion", "Face Matcher"),
                new Component("Images.IHead", "Face Client"),
                new Component("Images.JPEG2000", "Face Client"),
                new Component("Images.LosslessJPEG", "Face Client"),
                new Component("Biometrics.Standards.Base", "Face Client"),
                new Component("Biometrics.Standards.Faces", "Face Client"),
                new Component("Biometrics.Standards.Other", "Face Client"),
                new Component("BioAPI.Base", "Face Client"),
                new Component("BioAPI.Faces", "Face Client"),
                new Component("Biometrics.FaceSegmentation", "Face Client"),
                new Component("Biometrics.FaceQualityAssessment", "Face Client"),
                new Component("Cluster.Server", "Server")
			});
			// Iris counterpart of the single-modality entries above, split between "Iris
			// Extractor" and "Iris Matcher".
			_products.Add("VeriEye Standard SDK", new Component[]{
				new Component("Media", "Iris Extractor"),
				new Component("Devices.IrisScanners", "Iris Extractor"),
				new Component("SmartCards", "Iris Extractor"),
				new Component("Biometrics.IrisDetectionBase", "Iris Extractor"),
				new Component("Biometrics.IrisDetection", "Iris Extractor"),
				new Component("Biometrics.IrisExtractionBase", "Iris Extractor"),
				new Component("Biometrics.IrisExtraction", "Iris Extractor"),
				new Component("Cluster.ClusterNode", "Iris Matcher"),
				new Component("Biometrics.IrisMatching", "Iris Matcher"),
				new Component("Biometrics.MatchingFusion", "Iris Matcher")
			});
            // Same components and license strings as the entry above; only the key differs.
            _products.Add("VeriEye Embedded SDK", new Component[]{
                new Component("Media", "Iris Extractor"),
                new Component("Devices.IrisScanners", "Iris Extractor"),
                new Component("SmartCards", "Iris Extractor"),
                new Component("Biometrics.IrisDetectionBase", "Iris Extractor"),
                new Component("Biometrics.IrisDetection", "Iris Extractor"),
                new Component("Biometrics.IrisExtractionBase", "Iris Extractor"),
                new Component("Biometrics.IrisExtraction", "Iris Extractor"),
                new Component("Cluster.ClusterNode", "Iris Matcher"),
                new Component("Biometrics.IrisMatching", "Iris Matcher"),
                new Component("Biometrics.MatchingFusion", "Iris Matcher")
            });
			// Adds "Iris Client" to the extraction components, plus iris client-only components
			// and "Cluster.Server" under "Server".
			_products.Add("VeriEye Extended SDK", new Component[]{
                new Component("Media", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Devices.IrisScanners", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("SmartCards", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisDetectionBase", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisDetection", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisExtractionBase", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Biometrics.IrisExtraction", new string[]{"Iris Extractor", "Iris Client"}),
                new Component("Cluster.ClusterNode", "Iris Matcher"),
                new Component("Biometrics.IrisMatching", "Iris Matcher"),
                new Component("Biometrics.MatchingFusion", "Iris Matcher"),
                new Component("Images.IHead", "Iris Client"),
                new Component("Images.JPEG2000", "Iris Client"),
                new Component("Images.LosslessJPEG", "Iris Client"),
                new Component("Biometrics.Standards.Base", "Iris Client"),
                new Component("Biometrics.Standards.Irises", "Iris Client"),
                new Component("Biometrics.Standards.Other", "Iris Client"),
                new Component("BioAPI.Base", "Iris Client"),
                new Component("BioAPI.Irises", "Iris Client"),
                new Component("Biometrics.IrisSegmentation", "Iris Client"),
                new Component("Biometrics.IrisQualityAssessment", "Iris Client"),
				new Component("Cluster.Server", "Server")
			});
			// Voice counterpart of the single-modality entries, split between "Voice Extractor"
			// and "Voice Matcher".
			_products.Add("VeriSpeak Standard SDK", new Component[]{
				new Component("Media", "Voice Extractor"),
                new Component("Devices.Microphones", "Voice Extractor"),
                new Component("SmartCards", "Voice Extractor"),
                new Component("Biometrics.VoiceDetectionBase", "Voice Extractor"),
                new Component("Biometrics.VoiceDetection", "Voice Extractor"),
				new Component("Biometrics.VoiceExtractionBase", "Voice Extractor"),
				new Component("Biometrics.VoiceExtraction", "Voice Extractor"),
				new Component("Cluster.ClusterNode", "Voice Matcher"),
				new Component("Biometrics.VoiceMatching", "Voice Matcher"),
				new Component("Biometrics.MatchingFusion", "Voice Matcher")
			});
			// Same components and license strings as the entry above; only the key differs.
			_products.Add("VeriSpeak Embedded SDK", new Component[]{
				new Component("Media", "Voice Extractor"),
				new Component("Devices.Microphones", "Voice Extractor"),
				new Component("SmartCards", "Voice Extractor"),
                new Component("Biometrics.VoiceDetectionBase", "Voice Extractor"),
				new Component("Biometrics.VoiceDetection", "Voice Extractor"),
				new Component("Biometrics.VoiceExtractionBase", "Voice Extractor"),
				new Component("Biometrics.VoiceExtraction", "Voice Extractor"),
				new Component("Cluster.ClusterNode", "Voice Matcher"),
				new Component("Biometrics.VoiceMatching", "Voice Matcher"),
				new Component("Biometrics.MatchingFusion", "Voice Matcher")
			});
			// "Cluster.Server" is listed first here. GetComponents(string) appends a product's
			// entries in listed order, so it also comes first among this product's returned
			// entries.
			_products.Add("VeriSpeak Extended SDK", new Component[]{
				new Component("Cluster.Server", "Server"),
				new Component("Media", new string[]{"Voice Extractor", "Voice Client"}),
				new Component("Devices.Microphones", new string[]{"Voice Extractor", "Voice Client"}),
				new Component("SmartCards", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceDetectionBase", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceDetection", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Biometrics.VoiceExtractionBase", new string[]{"Voice Extractor", "Voice Client"}),
				new Component("Biometrics.VoiceExtraction", new string[]{"Voice Extractor", "Voice Client"}),
                new Component("Cluster.ClusterNode", "Voice Matcher"),
				new Component("Biometrics.VoiceMatching", "Voice Matcher"),
				new Component("Biometrics.MatchingFusion", "Voice Matcher"),
				new Component("Biometrics.Standards.Base", "Voice Client"),
				new Component("Biometrics.Standards.Other", "Voice Client"),
				new Component("BioAPI.Base", "Voice Client"),
				new Component("BioAPI.Voices", "Voice Client"),
				new Component("Biometrics.VoiceSegmentation", "Voice Client"),
				new Component("Biometrics.VoiceQualityAssessment", "Voice Client")
			});
			// Every component maps to one shared license string, and this is the only entry
			// listing the "Surveillance" component.
			_products.Add("VeriLook Surveillance SDK", new Component[]{
				new Component("Devices.Cameras", "VeriLook Surveillance"),
				new Component("Surveillance", "VeriLook Surveillance"),
				new Component("Biometrics.FaceDetectionBase", "VeriLook Surveillance"),
				new Component("Biometrics.FaceDetection", "VeriLook Surveillance"),
				new Component("Biometrics.FaceExtractionBase", "VeriLook Surveillance"),
				new Component("Biometrics.FaceExtraction", "VeriLook Surveillance"),
				new Component("Biometrics.FaceMatching", "VeriLook Surveillance")
			});
			// The "SentiSight" component name appears only in this entry and the one below, both
			// under the same single license string.
			_products.Add("SentiSight SDK", new Component[]{
				new Component("Media", "SentiSight"),
				new Component("Devices.Cameras", "SentiSight"),
				new Component("SentiSight", "SentiSight")
			});
            // Same components and license strings as the entry above; only the key differs.
            _products.Add("SentiSight Embedded SDK", new Component[]{
                new Component("Media", "SentiSight"),
                new Component("Devices.Cameras", "SentiSight"),
                new Component("SentiSight", "SentiSight")
            });
			// Each component maps to one shared license string rather than to extractor or matcher
			// names. The resolution loop below matches by exact long name, so these components get
			// whatever NLicenseName entries carry that long name.
			_products.Add("NCheck Finger Attendance", new Component[]{
				new Component("Devices.FingerScanners", "VeriFinger"),
				new Component("SmartCards", "VeriFinger"),
				new Component("Biometrics.FingerDetectionBase", "VeriFinger"),
				new Component("Biometrics.FingerDetection", "VeriFinger"),
				new Component("Biometrics.FingerExtractionBase", "VeriFinger"),
				new Component("Biometrics.FingerExtraction", "VeriFinger"),
				new Component("Biometrics.FingerMatching", "VeriFinger")
			});
			// Holds the face extraction chain from "Media" to "Biometrics.FaceExtraction" under
			// "Face Extractor", without cluster, matching or fusion entries. The trailing comma
			// adds no element.
			_products.Add("NVeiler Filter for VirtualDUB", new Component[]{
				new Component("Media", "Face Extractor"),
				new Component("Devices.Cameras", "Face Extractor"),
				new Component("SmartCards", "Face Extractor"),
				new Component("Biometrics.FaceDetectionBase", "Face Extractor"),
				new Component("Biometrics.FaceDetection", "Face Extractor"),
				new Component("Biometrics.FaceExtractionBase", "Face Extractor"),
				new Component("Biometrics.FaceExtraction", "Face Extractor"),
			});

            // Loaded once here, so every component of every product is resolved against the same
            // list.
            NLicenseNameList licenselist = NLicenseNameList.GetLicenseNameList();
            // Walks each product, component and license string, and appends every NLicenseName
            // whose LongName equals that string. A string with no match adds nothing, and a string
            // matched by several entries adds each of them, in the order the list yields them.
            foreach (KeyValuePair<string, Component[]> p in _products)
            {
                foreach (Component c in p.Value)
                {
                    // A component listed with several licenses collects matches for each one. For
                    // example, Images.WSQ in the first entry looks up both "Fingerprint Client"
                    // and "Palmprint Client", so its LicensesNames can end up with two entries.
                    foreach (string l in c.Licenses)
                    {
                        foreach (NLicenseName t in licenselist)
                        {
                            if (t.LongName.Equals(l))
                            {
                                // This writes into the Component object stored in the dictionary,
                                // so the lookup runs once and every later reader of the catalogue
                                // sees the resolved names.
                                c.LicensesNames.Add(t);
                            }
                        }
                    }
                }
            }
		}

		#region Public code
		/// <summary>
		/// Builds the catalogue if needed and returns the product names in the dictionary's
		/// enumeration order.
		/// </summary>
		public static string[] GetProducts()
		{
			if (_productList == null)
			{
				_productList = new ProductList();
			}
			// A new list per call, so callers can change the returned array without touching the
			// dictionary's keys.
			List<string> result = new List<string>();
			foreach (KeyValuePair<string, Component[]> p in _productList._products)
			{
				result.Add(p.Key);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Returns a placeholder for every component entry of every product, with the named
		/// product's own entries replacing placeholders of the same name. If product is not a key,
		/// the dictionary indexer throws KeyNotFoundException, and a null product throws
		/// ArgumentNullException; both happen only after the placeholder loop has run.
		/// </summary>
		public static Component[] GetComponents(string product)
		{
			if (_productList == null)
			{
				_productList = new ProductList();
			}
			// The result starts with placeholders and ends with the product's real entries.
			List<Component> result = new List<Component>();
			foreach (KeyValuePair<string, Component[]> p in _productList._products)
			{
				foreach (Component c in p.Value)
				{
					// Placeholders carry only the name and string.Empty as the license, and they
					// never pass through the constructor's resolution loop. A name listed by
					// several products gets one placeholder per product; "SmartCards", for
					// example, gets one for each entry that lists it.
					result.Add(new Component(c.Name, string.Empty));
				}
			}
			// The product's entries are added as the catalogue objects themselves, not copies.
			// Changing their Licenses or LicensesNames would therefore change the catalogue for
			// every later call; GetComponents(string[]) copies them before it merges anything.
			foreach (Component c in _productList._products[product])
			{
				// Find returns the first placeholder with a matching name, and Remove drops that
				// one object. Each real entry is then appended after the remaining placeholders,
				// in the product's listed order.
				Component cToRemove = result.Find(x => x.Name == c.Name);
				if (cToRemove != null)
				{
					result.Remove(cToRemove);
				}
				result.Add(c);
			}
			return result.ToArray();
		}
        /// <summary>
        /// Gathers the resolved license names of the given components into a new list, skipping any
        /// that NLicenseNameList.Contains already reports, so first occurrences keep their order.
        /// An empty array gives an empty list, and a null array throws NullReferenceException at
        /// the foreach.
        /// </summary>
        public static NLicenseNameList GetLicenses(Component[] components)
        {
            if (_productList == null)
            {
                _productList = new ProductList();
            }
            NLicenseNameList result = new NLicenseNameList();
            foreach (Component c in components)
            {
                // Several components usually share a license, for example most client components
                // in one product need "Fingerprint Client", so the Contains check keeps each
                // resolved object at most once.
                foreach (NLicenseName l in c.LicensesNames)
                {
                    if (!result.Contains(l))
                    {
                        result.Add(l);
                    }               
                }
            }
            return result;
        }

		/// <summary>
		/// Merges the component lists of several products by component name. The first occurrence
		/// of a name is copied, later occurrences append their license strings and license names to
		/// that copy, and a final pass removes duplicates from both. An empty products array yields
		/// an empty result, and each product name must be a key, as GetComponents(string) requires.
		/// </summary>
		public static Component[] GetComponents(string[] products)
		{
			if (_productList == null)
			{
				_productList = new ProductList();
			}
			// result holds only copies made below, never catalogue objects, so every later change
			// in this method stays inside the returned array.
			List<Component> result = new List<Component>();

            foreach (string p in products)
            {
                // Each call returns placeholders for every catalogued name plus the product's real
                // entries. The merged result therefore covers every component name in the
                // catalogue, whichever products are passed.
                Component[] comps = GetComponents(p);
                foreach (Component c in comps)
                {
                    // This linear search by name keeps result at one entry per component name.
                    // Entries appear in order of products, then in each product's returned order,
                    // so placeholders usually come first.
                    Component found = result.Find(x => x.Name == c.Name);
                    if (found == null)
                    {
                        // The copy receives the source's license names through AddRange into its
                        // own list. Later merges replace found.Licenses with a new array instead
                        // of writing into the old one, so whatever array the constructor keeps is
                        // never changed in place.
                        Component copy = new Component(c.Name, c.Licenses);
                        copy.LicensesNames.AddRange(c.LicensesNames);
                        result.Add(copy);
                    }
                    else
                    {
                        // Example: merging a product whose real "Media" needs "Fingerprint
                        // Extractor" with one whose "Media" needs "Fingerprint Extractor" and
                        // "Fingerprint Client" gives the copy "Fingerprint Extractor" twice,
                        // besides what placeholders contribute, until the pass below runs.
                        List<string> tempLic = new List<string>(found.Licenses);
                        tempLic.AddRange(c.Licenses);
                        found.Licenses = tempLic.ToArray();

                        // Duplicate license objects can enter here too, for the same reason as
                        // duplicate strings; the pass below removes both.
                        found.LicensesNames.AddRange(c.LicensesNames);
                    }
                }
            }
            //remove duplicates, because NCheck consist of Fingerprint Extractor and Matcher and dublicates are possible in licenses cases
            foreach (Component c in result)
            {
                // Rebuilds the license strings, keeping the first occurrence of each in order. In
                // the example above, "Fingerprint Extractor" and "Fingerprint Client" each remain
                // once.
                List<string> tempLic = new List<string>();
                foreach (string l in c.Licenses)
                {
                    if (!tempLic.Contains(l))
                    {
                        tempLic.Add(l);
                    }
                }
                // Reassigning properties of the items is allowed inside this foreach. Only adding
                // to or removing from result would make the enumerator throw.
                c.Licenses = tempLic.ToArray();

                // Applies the same first-occurrence filter to license objects using
                // NLicenseNameList.Contains, then replaces the copy's list with the filtered one.
                NLicenseNameList tempLicNames = new NLicenseNameList();
                foreach (NLicenseName l in c.LicensesNames)
                {
                    if (!tempLicNames.Contains(l))
                    {
                        tempLicNames.Add(l);
                    }
                }
                c.LicensesNames = tempLicNames;
            }
			// Every returned component is a copy made in this method, with one entry per component
			// name, in first-seen order.
			return result.ToArray();
		}
		#endregion
	}
}
