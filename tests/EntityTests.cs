/*
 * Exercises Patch and SizeLimit against temporary files built byte by byte. A patch is an 8-byte
 * header holding a 16-bit map count at offset 4, followed by one fixed-size chunk per map. The
 * tests check that opening reads the count and padded names, that Save, InjectDDSRaw and writeSig
 * write at the asserted offsets inside the chosen map's chunk, and that SizeLimit reads and
 * rewrites an int at offset 320.
 */
using System;
using System.IO;
using System.Text;
using entity;
using Xunit;

public class EntityTests
{
	/// <summary>
	/// Every map's chunk has this size, so map n's chunk starts at 8 + Chunk * n; for example, map
	/// 1 starts at 185352.
	/// </summary>
	const int Chunk = 185344;

	// An 8-byte header with the map count at offset 4, then one chunk per map with its name at 280.
	static string WritePatch(params string[] names)
	{
		string path = Path.GetTempFileName();
		byte[] data = new byte[8 + Chunk * names.Length];
		// The count is written as a 16-bit value; each name is UTF-16 at chunk offset 280, and
		// every other byte stays zero.
		BitConverter.GetBytes((short)names.Length).CopyTo(data, 4);
		for (int n = 0; n < names.Length; n++)
			Encoding.Unicode.GetBytes(names[n]).CopyTo(data, 8 + Chunk * n + 280);
		File.WriteAllBytes(path, data);
		return path;
	}

	[Fact]
	public void OpenReadsMapCountAndNames()
	{
		Patch patch = new Patch(WritePatch("Alpha", "Beta"));
		patch.FS.Close();
		Assert.Equal(2, patch.mapCount);
		Assert.Equal("Beta", patch.mapNames[1].TrimEnd('\0'));
		// Names come back padded with nulls to 32 characters, which is why every comparison trims
		// them.
		Assert.Equal(32, patch.mapNames[1].Length);
		Assert.Throws<FileNotFoundException>(() => new Patch(patch.filePath + ".missing"));
	}

	[Fact]
	public void SaveWritesHeaderFieldsOfItsChunk()
	{
		Patch patch = new Patch(WritePatch("Alpha", "Ascension"));
		// A second save of shorter strings leaves no tail of the first.
		patch.Save(1, "Delta", "scenarios\\long", 0, 0, "a longer text", 0);
		// After this save, map 1's chunk holds the ASCII scenario path at 12, the two numbers at
		// 268 and 272, the UTF-16 text at 856 and the last number at 3160.
		patch.Save(1, "Gamma", "scen", 0x11223344, 5000, "about", 3000);
		patch.FS.Close();
		byte[] data = File.ReadAllBytes(patch.filePath);
		int at = 8 + Chunk;
		Assert.Equal("scen", Encoding.ASCII.GetString(data, at + 12, 5).TrimEnd('\0'));
		Assert.Equal(0x11223344u, BitConverter.ToUInt32(data, at + 268));
		Assert.Equal(5000u, BitConverter.ToUInt32(data, at + 272));
		Assert.Equal("about", Encoding.Unicode.GetString(data, at + 856, 12).TrimEnd('\0'));
		Assert.Equal(3000u, BitConverter.ToUInt32(data, at + 3160));
		// Reopening shows the new name in map 1's chunk while map 0's name is unchanged.
		patch = new Patch(patch.filePath);
		patch.FS.Close();
		Assert.Equal("Gamma", patch.mapNames[1].TrimEnd('\0'));
		Assert.Equal("Alpha", patch.mapNames[0].TrimEnd('\0'));
	}

	[Fact]
	public void InjectedPreviewImageIsReadBack()
	{
		Patch patch = new Patch(WritePatch("Alpha", "Beta"));
		// Bytes cycle from 0 to 250, so a shifted copy would not compare equal.
		byte[] raw = new byte[182160];
		for (int i = 0; i < raw.Length; i++)
			raw[i] = (byte)(i % 251);
		patch.InjectDDSRaw(1, raw);
		patch.LoadDDSRaw(1);
		patch.FS.Close();
		Assert.Equal(raw, patch.bitmap);
		// The image bytes sit at chunk offset 3184; this checks the second of them directly in the
		// file.
		Assert.Equal(raw[1], File.ReadAllBytes(patch.filePath)[8 + Chunk + 3184 + 1]);
	}

	[Fact]
	public void RawBytesClearTheChecksumAndWriteSigSetsIt()
	{
		Patch patch = new Patch(WritePatch("Alpha", "Beta"));
		patch.writeSig(1, 0x12345678);
		// rawBytes returns the whole chunk with the field at offset 4 zeroed, even though writeSig
		// has just set it.
		byte[] raw = patch.rawBytes(1);
		Assert.Equal(Chunk, raw.Length);
		Assert.Equal(0, BitConverter.ToInt32(raw, 4));
		Assert.Equal("Beta", Encoding.Unicode.GetString(raw, 280, 8));
		patch.writeSig(1, 0x0BADF00D);
		patch.FS.Close();
		byte[] data = File.ReadAllBytes(patch.filePath);
		Assert.Equal(0x0BADF00D, BitConverter.ToInt32(data, 8 + Chunk + 4));
		// Map 0's field at the same place stays zero, so writeSig wrote only into map 1's chunk.
		Assert.Equal(0, BitConverter.ToInt32(data, 8 + 4));
	}

	[Fact]
	public void SizeLimitIsReadAndRewrittenAtOffset320()
	{
		string path = Path.GetTempFileName();
		byte[] data = new byte[400];
		BitConverter.GetBytes(1234).CopyTo(data, 320);
		File.WriteAllBytes(path, data);
		SizeLimit limit = new SizeLimit();
		Assert.Equal(1234, limit.LoadLimit(path, 0));
		// LoadLimit closes its stream, so the same file opens again.
		limit.NewLimit(4321, path, 0);
		Assert.Equal(4321, BitConverter.ToInt32(File.ReadAllBytes(path), 320));
		// Reading again after NewLimit returns the new value.
		Assert.Equal(4321, limit.LoadLimit(path, 0));
	}
}
