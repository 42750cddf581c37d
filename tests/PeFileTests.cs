/*
 * Builds a minimal 32-bit Windows DLL in memory that holds only an export table. It checks that
 * PeFile reads the DLL's bitness and export names and rejects a file that is not a PE image. It
 * also checks that NDllOperations classifies such a DLL as unmanaged and reports that it failed to
 * load. Dll writes every header at a fixed offset so that the export directory sits at file offset
 * 0x200.
 */
using System;
using System.IO;
using System.Text;
using Neurotec.LicenseCommon;
using Xunit;

namespace Neurotec.Tests
{
	public class PeFileTests
	{
		/// <summary>
		/// A 32-bit Windows DLL of one section that exports the given names and holds no code.
		/// </summary>
		private static byte[] Dll(params string[] exports)
		{
			// The headers fill the first 0x200 bytes and the one section's raw data fills the
			// second 0x200.
			byte[] image = new byte[0x400];
			using (BinaryWriter writer = new BinaryWriter(new MemoryStream(image)))
			{
				writer.Write((ushort)0x5A4D);
				// The field at 0x3C points to the PE signature at 0x40.
				writer.Seek(0x3C, SeekOrigin.Begin);
				writer.Write(0x40);
				writer.Seek(0x40, SeekOrigin.Begin);
				writer.Write(0x00004550);
				writer.Write((ushort)0x14C); // i386
				writer.Write((ushort)1); // sections
				// Skips the time stamp, the symbol table pointer and the symbol count.
				writer.Seek(12, SeekOrigin.Current);
				writer.Write((ushort)0xE0); // optional header size
				writer.Write((ushort)0x2102); // a DLL
				writer.Write((ushort)0x10B); // PE32
				// The optional header starts at 0x58 (0x40 + 4 + 20). Its field at offset 92 holds
				// the count of data directories.
				writer.Seek(0x58 + 92, SeekOrigin.Begin);
				writer.Write(16); // data directories
				writer.Write(0x1000); // export table
				writer.Write(0x100);
				// The section table follows the 0xE0-byte optional header. The section maps
				// address 0x1000 to file offset 0x200, so address 0x1040 is file offset 0x240.
				writer.Seek(0x58 + 0xE0, SeekOrigin.Begin);
				writer.Write(Encoding.ASCII.GetBytes(".edata\0\0"));
				writer.Write(0x200); // virtual size
				writer.Write(0x1000); // virtual address
				writer.Write(0x200); // raw size
				writer.Write(0x200); // raw offset
				// In the export directory, offset 24 holds the name count, then comes the function
				// table (left 0), then the name pointer table.
				writer.Seek(0x200 + 24, SeekOrigin.Begin);
				writer.Write(exports.Length);
				writer.Write(0);
				writer.Write(0x1040); // names
				for (int i = 0; i < exports.Length; i++)
				{
					// Name i has its pointer at 0x240 + 4i and its text at 0x260 + 0x20i; the
					// second name, for example, starts at 0x280. Eight pointers fit before the
					// first string, and each name gets 31 bytes plus its terminator.
					writer.Seek(0x240 + i * 4, SeekOrigin.Begin);
					writer.Write(0x1060 + i * 0x20);
					writer.Seek(0x260 + i * 0x20, SeekOrigin.Begin);
					writer.Write(Encoding.ASCII.GetBytes(exports[i] + "\0"));
				}
			}
			return image;
		}

		[Fact]
		public void PeFileReadsTheExportsAndRefusesWhatIsNoPeImage()
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(path, Dll("NFooModuleOf", "NFooGetInfo"));
				using (PeFile file = new PeFile(path))
				{
					Assert.False(file.IsPe32Plus());
					Assert.Equal(new[] { "NFooModuleOf", "NFooGetInfo" }, file.GetExportedNames());
				}
				// The native library in the wizard folder is not a PE image on this host, so the
				// constructor throws.
				Assert.Throws<BadImageFormatException>(() => new PeFile(Path.Combine(WizardHost.Folder, "NLicenseManager.dll")));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void WindowsDllThatCannotLoadHereIsReportedAsSuch()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "NFoo.dll");
				File.WriteAllBytes(path, Dll("NFooModuleOf"));
				Assert.Equal(NDllType.Unmanaged, NDllOperations.GetDllType(path));
				NDllInformation[] info = NDllOperations.GetInfoForUnmanaged(new[] { path }, false);
				Assert.Equal(new[] { "failed to load unmanaged dll" }, info[0].Error.ToArray());
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ManagedLibraryWithANativeModuleIsFoundWithoutLoadingIt()
		{
			Assert.Equal("True", WizardHost.RunProcess("Neurotec.dll"));
		}
	}
}
