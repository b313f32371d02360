/*
 * Reads and edits a binary patch file made of fixed 185344-byte map chunks that follow an 8-byte
 * header. The constructor opens the file, reads the map count, then decodes each chunk's name. The
 * reader and writer share one FileStream, so every method sets the position before it reads or
 * writes. To update a checksum, rawBytes zeroes the chunk's 4-byte checksum field and returns the
 * chunk, and writeSig writes the given value back to that field.
 */
using System.IO;
using System.Text;
namespace entity
{
	public class Patch
	{
		public string filePath;
		public FileStream FS;
		public BinaryReader BR;
		public BinaryWriter BW;
		public bool isOpen;
		public int mapCount;
		public string[] mapNames;
		public string[] mapScen;
		public string[] mapDecsription;
		public long[] checksum;
		public long[] mapSig;
		public long[] mapStart;
		public long[] mapEnd;
		public byte[] bitmap;
		public Patch()
		{
		}
		public Patch(string path) // constructor
		{
			filePath = path;
			FS = new FileStream(path,FileMode.Open);
			BR = new BinaryReader(FS);
			BW = new BinaryWriter(FS);
			LoadPatchHeader();
			LoadMapNames();
		}
		public void  LoadPatchHeader()
		{
			// The map count is a 16-bit integer at offset 4, and LoadMapNames sizes its array from
			// it, so this must run first.
			BR.BaseStream.Position = 4;
			mapCount = BR.ReadInt16();
		}
		public void  LoadMapNames()
		{
			mapNames = new string[mapCount];
			byte[] buffer;
			UnicodeEncoding uni = new UnicodeEncoding();
			for(int n=0; n<mapCount; n++)
			{
				// Chunk n starts at 8 + 185344*n, so for n=1 the name is read at 185632 as 64
				// bytes of UTF-16 (32 characters), with any trailing zero characters kept in the
				// string.
				BR.BaseStream.Position = 8 + (185344*n) + 280;
				buffer = BR.ReadBytes(64);
				mapNames[n] = uni.GetString(buffer);
			}
		}
		
		// save changes made to patch header
		public void Save(int chunk, string name, string scenario, uint signature, uint mapend, string description, uint mapstart)
		{
			UnicodeEncoding uni = new UnicodeEncoding();
			ASCIIEncoding ascii = new ASCIIEncoding();

			// The name fills its 32-character field with zeros and the other strings end with a
			// zero, so a shorter value leaves no old tail behind.
			byte[] scen = ascii.GetBytes(scenario + "\0");
			BW.BaseStream.Position = 8 + (185344*chunk) + 12;
			BW.Write(scen);
			BW.BaseStream.Position = 8 + (185344*chunk) + 268;
			BW.Write(signature);

			byte[] map = uni.GetBytes(name.PadRight(32, '\0'));
			BW.BaseStream.Position = 8 + (185344*chunk) + 280;
			BW.Write(map);
			
			BW.BaseStream.Position = 8 + (185344*chunk) + 272;
			BW.Write(mapend);

			byte[] tag = uni.GetBytes(description + "\0");
			// BR and BW wrap the same stream, so setting the position through BR also places BW's
			// write.
			BR.BaseStream.Position = 8 + (185344*chunk) + 856;
			BW.Write(tag);

			BW.BaseStream.Position = 8 + (185344*chunk) + 3160;
			BW.Write(mapstart);
		}

		public void LoadDDSRaw(int chunk)
		{
			BR.BaseStream.Position = 8 + (185344*chunk) + 3160 + 24;
			// The image starts 24 bytes past the map-start field at 3160, and 3184 + 182160 =
			// 185344, so it runs to the chunk's end.
			bitmap = BR.ReadBytes(182160);
		}

		// inject the DDS image
		public void InjectDDSRaw(int chunk, byte[] raw)
		{
			BW.BaseStream.Position = 8 + (185344*chunk) + 3160 + 24;
			BW.Write(raw);
		}

		// raw chunk with its checksum cleared
		public byte[] rawBytes(int chunk)
		{
			// reset checksum
			byte zero = 0x00; 
			// These four single-byte writes clear the checksum field at chunk offset 4, so the
			// returned bytes hold zero there.
			BW.BaseStream.Position = 8 + (185344*chunk) + 4;
			BW.Write(zero);
			BW.Write(zero);
			BW.Write(zero);
			BW.Write(zero);

			// return raw data
			BR.BaseStream.Position = 8 + (185344*chunk);
			return BR.ReadBytes(185344);
		}

		// update checksum/integrity signature
		public void writeSig(int chunk, int Checksum)
		{
			BW.BaseStream.Position = 8 + (185344*chunk) + 4;
			BW.Write(Checksum);
		}
	}
}
