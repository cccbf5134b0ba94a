using System;
using System.IO;
using System.Text;

namespace Weldalio.B2B
{
	/// <summary>
	/// Reads a Win32 string-table resource (RT_STRING) out of a PE file on disk, so the launcher
	/// can read the product id that its own exe carries.
	/// </summary>
	public static class ResourceUtil
	{
		private const int RT_STRING = 6;

		/// <summary>
		/// Returns the string with this id from the file's string table (first language found),
		/// or null where the file has no such string. Strings are kept in blocks of 16: block
		/// id / 16 + 1 holds them, each as a UTF-16 length and its characters.
		/// </summary>
		public static string GetStringResource(string path, ushort id)
		{
			byte[] image = File.ReadAllBytes(path);
			int peOffset = BitConverter.ToInt32(image, 0x3C);
			if (BitConverter.ToUInt32(image, peOffset) != 0x00004550)
				throw new BadImageFormatException("No PE signature", path);

			int coff = peOffset + 4;
			int sectionCount = BitConverter.ToUInt16(image, coff + 2);
			int optionalSize = BitConverter.ToUInt16(image, coff + 16);
			int optional = coff + 20;
			// PE32 keeps its data directories at 96 bytes into the optional header, PE32+ at 112.
			int directories = optional + (BitConverter.ToUInt16(image, optional) == 0x20B ? 112 : 96);
			uint resourceRva = BitConverter.ToUInt32(image, directories + 2 * 8);
			if (resourceRva == 0)
				return null;

			int sections = optional + optionalSize;
			int rsrc = -1;
			for (int i = 0; i < sectionCount; i++)
			{
				int header = sections + i * 40;
				uint virtualAddress = BitConverter.ToUInt32(image, header + 12);
				uint rawSize = BitConverter.ToUInt32(image, header + 16);
				if (resourceRva >= virtualAddress && resourceRva < virtualAddress + rawSize)
				{
					rsrc = (int)(BitConverter.ToUInt32(image, header + 20) + (resourceRva - virtualAddress));
					break;
				}
			}
			if (rsrc < 0)
				return null;

			int names = FindEntry(image, rsrc, rsrc, RT_STRING);
			if (names < 0)
				return null;
			int languages = FindEntry(image, rsrc, names, (id >> 4) + 1);
			if (languages < 0)
				return null;
			// The first language of the block; its entry points at a data entry, not a directory.
			if (BitConverter.ToUInt16(image, languages + 12) + BitConverter.ToUInt16(image, languages + 14) == 0)
				return null;
			int dataEntry = rsrc + (int)(BitConverter.ToUInt32(image, languages + 16 + 4) & 0x7FFFFFFF);
			uint dataRva = BitConverter.ToUInt32(image, dataEntry);
			int block = rsrc + (int)(dataRva - resourceRva);

			int position = block;
			for (int index = 0; index < (id & 15); index++)
				position += 2 + 2 * BitConverter.ToUInt16(image, position);
			int length = BitConverter.ToUInt16(image, position);
			return length == 0 ? null : Encoding.Unicode.GetString(image, position + 2, 2 * length);
		}

		/// <summary>
		/// Finds the entry with this integer id in a resource directory and returns the offset of
		/// the sub-directory it points at, or -1.
		/// </summary>
		private static int FindEntry(byte[] image, int rsrc, int directory, int id)
		{
			int named = BitConverter.ToUInt16(image, directory + 12);
			int numbered = BitConverter.ToUInt16(image, directory + 14);
			for (int i = 0; i < named + numbered; i++)
			{
				int entry = directory + 16 + i * 8;
				uint name = BitConverter.ToUInt32(image, entry);
				uint target = BitConverter.ToUInt32(image, entry + 4);
				if ((name & 0x80000000) == 0 && name == id && (target & 0x80000000) != 0)
					return rsrc + (int)(target & 0x7FFFFFFF);
			}
			return -1;
		}
	}
}
