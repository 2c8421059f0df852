using System;
using System.IO;

namespace CyneVex.License
{
	/// <summary>
	/// The e-mail that CyneVex's first run records, kept in its data folder under CommonApplicationData.
	/// </summary>
	public class FileManager
	{
		private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CyneVexfolder", "Data", "user.data");

		public void WriteData(string email)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, email ?? string.Empty);
		}

		public string ReadData()
		{
			return File.Exists(FilePath) ? File.ReadAllText(FilePath) : string.Empty;
		}
	}
}
