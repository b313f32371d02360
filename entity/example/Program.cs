/*
 * Prints a patch file's map count and its null-trimmed map names, then closes the file. If a
 * second path is given, it also prints that file's size limit.
 */
using System;
using entity;

// Usage: example.exe PATCHFILE [LIMITFILE]
class Program
{
	static void Main(string[] args)
	{
		Patch patch = new Patch(args[0]);
		Console.WriteLine("maps: " + patch.mapCount);
		foreach (string name in patch.mapNames)
			Console.WriteLine(name.TrimEnd('\0'));
		patch.FS.Close();

		if (args.Length > 1)
		{
			SizeLimit limit = new SizeLimit();
			Console.WriteLine("size limit: " + limit.LoadLimit(args[1], 0));
		}
	}
}
