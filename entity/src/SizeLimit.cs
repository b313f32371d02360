using System.IO;

namespace entity
{
	/// <summary>
	/// Summary description for SizeLimit.
	/// </summary>
	
	public class SizeLimit
	{
		public string filePath;
		public int mapnumber;
		public FileStream FS;
		public BinaryReader BR;
		public BinaryWriter BW;

		public SizeLimit() 
		{}
		public int LoadLimit(string path, int Mapnumber)
		{
			filePath = path;
			mapnumber = Mapnumber;
			FS = new FileStream(path,FileMode.Open);
			BR = new BinaryReader(FS);
			BW = new BinaryWriter(FS);
			// The limit is a 32-bit integer at offset 320; the stream is closed after reading.
			BR.BaseStream.Position = 320;
			int limit = BR.ReadInt32();
			FS.Close();
			return limit;
		}

		public void NewLimit(int limit, string path, int Mapnumber)
		{
			filePath = path;
			mapnumber = Mapnumber;
			FS = new FileStream(path,FileMode.Open);
			BR = new BinaryReader(FS);
			BW = new BinaryWriter(FS);
			BW.BaseStream.Position = 320;
			BW.Write(limit);
			FS.Close();
			BR.Close();
			BW.Close();
		}

	}

}
