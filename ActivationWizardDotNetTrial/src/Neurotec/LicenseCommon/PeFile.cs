using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Neurotec.LicenseCommon
{
	/// <summary>
	/// Reads the headers of a PE image (an .exe or .dll for Windows). A file that is no PE image
	/// throws from the constructor.
	/// </summary>
	public class PeFile : IDisposable
	{
		#region Private constants

		private const ushort MagicPe32 = 0x10B;
		private const ushort MagicPe32Plus = 0x20B;
		private const int SectionHeaderSize = 40;

		#endregion

		#region Private fields

		private readonly FileStream _stream;
		private readonly BinaryReader _reader;
		private readonly ushort _magic;
		private readonly uint _exportTableRva;
		private readonly uint[] _sectionVirtualAddresses;
		private readonly uint[] _sectionVirtualSizes;
		private readonly uint[] _sectionRawOffsets;

		#endregion

		public PeFile(string path)
		{
			_stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			_reader = new BinaryReader(_stream);
			try
			{
				if (_reader.ReadUInt16() != 0x5A4D) // "MZ"
				{
					throw new BadImageFormatException("Not a PE image: no DOS header.", path);
				}
				_stream.Position = 0x3C;
				uint peOffset = _reader.ReadUInt32();
				_stream.Position = peOffset;
				if (_reader.ReadUInt32() != 0x00004550) // "PE\0\0"
				{
					throw new BadImageFormatException("Not a PE image: no PE signature.", path);
				}
				// COFF file header: machine, number of sections, time stamp, symbol table,
				// symbol count, size of the optional header, characteristics.
				_reader.ReadUInt16();
				ushort sectionCount = _reader.ReadUInt16();
				_stream.Position += 12;
				ushort optionalHeaderSize = _reader.ReadUInt16();
				_reader.ReadUInt16();

				long optionalHeader = _stream.Position;
				_magic = _reader.ReadUInt16();
				if (_magic != MagicPe32 && _magic != MagicPe32Plus)
				{
					throw new BadImageFormatException("Not a PE image: unknown optional header.", path);
				}
				// The data directories start at 96 (PE32) or 112 (PE32+); the first is the
				// export table, preceded by their count.
				int directories = _magic == MagicPe32Plus ? 112 : 96;
				_stream.Position = optionalHeader + directories - 4;
				uint directoryCount = _reader.ReadUInt32();
				_exportTableRva = directoryCount > 0 ? _reader.ReadUInt32() : 0;

				_stream.Position = optionalHeader + optionalHeaderSize;
				_sectionVirtualAddresses = new uint[sectionCount];
				_sectionVirtualSizes = new uint[sectionCount];
				_sectionRawOffsets = new uint[sectionCount];
				for (int i = 0; i < sectionCount; i++)
				{
					long header = _stream.Position;
					_stream.Position = header + 8;
					uint virtualSize = _reader.ReadUInt32();
					_sectionVirtualAddresses[i] = _reader.ReadUInt32();
					// Some linkers leave the virtual size 0; the raw size then covers the section.
					_sectionVirtualSizes[i] = Math.Max(virtualSize, _reader.ReadUInt32());
					_sectionRawOffsets[i] = _reader.ReadUInt32();
					_stream.Position = header + SectionHeaderSize;
				}
			}
			catch (EndOfStreamException e)
			{
				Dispose();
				throw new BadImageFormatException("Not a PE image: the file is too short.", path, e);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public bool IsPe32Plus()
		{
			return _magic == MagicPe32Plus;
		}

		/// <summary>
		/// The names in the export directory, in its order; none when the image exports nothing.
		/// </summary>
		public string[] GetExportedNames()
		{
			List<string> names = new List<string>();
			if (_exportTableRva == 0)
			{
				return names.ToArray();
			}
			_stream.Position = RvaToOffset(_exportTableRva) + 24;
			uint nameCount = _reader.ReadUInt32();
			_reader.ReadUInt32(); // address of functions
			uint namesRva = _reader.ReadUInt32();
			for (uint i = 0; i < nameCount; i++)
			{
				_stream.Position = RvaToOffset(namesRva + i * 4);
				_stream.Position = RvaToOffset(_reader.ReadUInt32());
				names.Add(ReadAsciiz());
			}
			return names.ToArray();
		}

		public void Dispose()
		{
			_reader.Close();
			_stream.Dispose();
		}

		private long RvaToOffset(uint rva)
		{
			for (int i = 0; i < _sectionVirtualAddresses.Length; i++)
			{
				if (rva >= _sectionVirtualAddresses[i] && rva < _sectionVirtualAddresses[i] + _sectionVirtualSizes[i])
				{
					return rva - _sectionVirtualAddresses[i] + _sectionRawOffsets[i];
				}
			}
			throw new BadImageFormatException(string.Format("Address 0x{0:X} lies in no section.", rva));
		}

		private string ReadAsciiz()
		{
			StringBuilder sb = new StringBuilder();
			int b;
			while ((b = _stream.ReadByte()) > 0)
			{
				sb.Append((char)b);
			}
			return sb.ToString();
		}
	}
}
