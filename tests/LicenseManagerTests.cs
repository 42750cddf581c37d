using System;
using System.Linq;
using Neurotec.Licensing;
using Xunit;

namespace Neurotec.Tests
{
	public class LicenseManagerTests
	{
		[Fact]
		public void CatalogueListsEachProductWithItsNamesPerLicenseType()
		{
			uint[] ids = NLicenseManager.GetProductIds();
			Assert.NotEmpty(ids);
			// Single both finds the product by its name and fails the test if that name is missing
			// or repeated.
			uint extractor = ids.Single(id => NLicenseManager.GetLongProductName(id, NLicenseType.SingleComputer) == "Fingerprint Extractor");

			Assert.True(NLicenseManager.IsLicenseTypeSupported(extractor, NLicenseType.Concurrent));
			Assert.False(NLicenseManager.IsLicenseTypeSupported(extractor, NLicenseType.Signed));
			Assert.Equal("FingerprintExtractor", NLicenseManager.GetShortProductName(extractor, NLicenseType.SingleComputer));
			// Asking for a non-default type appends the type to the long name.
			Assert.Equal("Fingerprint Extractor Concurrent", NLicenseManager.GetLongProductName(extractor, NLicenseType.Concurrent));
#pragma warning disable 618
			// The obsolete overloads answer as the single-computer type does.
			Assert.Equal("Fingerprint Extractor", NLicenseManager.GetLongProductName(extractor));
			Assert.Equal("FingerprintExtractor", NLicenseManager.GetShortProductName(extractor));
#pragma warning restore 618
		}

		[Fact]
		public void NameOfAnUnknownProductOrUnsupportedTypeIsAnError()
		{
			// uint.MaxValue stands for an id outside the catalogue.
			Assert.Throws<ArgumentException>(() => NLicenseManager.GetLongProductName(uint.MaxValue, NLicenseType.SingleComputer));
			uint id = NLicenseManager.GetProductIds()[0];
			// The first product does not support Signed, so asking for its name under that type
			// throws.
			Assert.Throws<ArgumentException>(() => NLicenseManager.GetShortProductName(id, NLicenseType.Signed));
			Assert.Throws<ArgumentException>(() => NLicenseManager.IsLicenseTypeSupported(uint.MaxValue, NLicenseType.SingleComputer));
		}

		[Fact]
		public void SerialGenerationIsRefused()
		{
			int distributorId;
			Assert.Throws<InvalidOperationException>(() => NLicenseManager.GenerateSerial(NLicenseManager.GetProductIds()[0], 1, out distributorId));
		}

		[Fact]
		public void LicenseGenerationIsRefused()
		{
			int sequenceNumber;
			uint productId;
			Assert.Throws<InvalidOperationException>(() => NLicenseManager.GenerateLicense("computer-id", out sequenceNumber, out productId));
		}

		[Fact]
		public void LicenseCountIsZeroWithNoDongle()
		{
			uint id = NLicenseManager.GetProductIds()[0];
			// For a known product with no dongle, the count is zero rather than an error. An
			// unknown id still throws.
			Assert.Equal(0, NLicenseManager.GetLicenseCount(id, NLicenseType.Concurrent));
#pragma warning disable 618
			Assert.Equal(0, NLicenseManager.GetLicenseCount(id));
#pragma warning restore 618
			Assert.Throws<ArgumentException>(() => NLicenseManager.GetLicenseCount(uint.MaxValue, NLicenseType.SingleComputer));
		}

		[Fact]
		public void LicenseDataIsRefused()
		{
			int sequenceNumber, distributorId;
			uint productId;
			Assert.Throws<InvalidOperationException>(() => NLicenseManager.GetLicenseData("license", out sequenceNumber, out productId, out distributorId));
		}

		[Fact]
		public void NoDongleIsFound()
		{
			Assert.Null(NLicenseManager.FindFirstDongle());
			Assert.Null(NLicenseManager.FindNextDongle());
			// The native type handle exists even though no dongle does, and a zero handle maps to
			// null.
			Assert.NotEqual(IntPtr.Zero, NLicManDongle.NativeType.Handle);
			Assert.Null(NLicManDongle.FromHandle(IntPtr.Zero));
		}

		[Fact]
		public void InfoDescribesTheLibrary()
		{
			NLibraryInfo info = NLicenseManager.GetInfo();
			Assert.Equal("Briradex", info.Company);
			Assert.Equal(new Version(4, 1, 0, 0), info.Version);
		}
	}
}
