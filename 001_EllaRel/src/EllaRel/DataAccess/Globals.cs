using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// Sizes of the Cobra data files. Block k of a data file starts at k * BlockSize; a block
	/// holds RexPerBlock records of RecSize bytes. A price block has one slot per weekday.
	/// </summary>
	internal class Globs
	{
		public int PriceRexPerBlock;
		public int PriceRecSize;
		public int PriceBlockSize;
		public int DilutionRexPerBlock;
		public int DilutionRecSize;
		public int DilutionBlockSize;
		public int ICHRexPerBlock;
		public int ICHRecSize;
		public int ICHBlockSize;

		public Globs(CobraBlockSize blockSize)
		{
			// small: seven years of weekdays per price block, 64 dilutions or membership periods
			// per block
			PriceRexPerBlock = 1820;
			DilutionRexPerBlock = 64;
			ICHRexPerBlock = 64;

			PriceRecSize = Marshal.SizeOf(typeof(DBBase.RecPrice));
			DilutionRecSize = Marshal.SizeOf(typeof(RecDilution));
			ICHRecSize = Marshal.SizeOf(typeof(RecICH));

			PriceBlockSize = PriceRexPerBlock * PriceRecSize;
			DilutionBlockSize = DilutionRexPerBlock * DilutionRecSize;
			ICHBlockSize = ICHRexPerBlock * ICHRecSize;
		}
	}

	/// <summary>
	/// The N.databaseinfo.cobra file (XML).
	/// </summary>
	public class CobraDatabaseInfo
	{
		public int SchemaVersion;
		public List<LastUpdateClass> TablesLastUpdated = new List<LastUpdateClass>();
	}

	public class LastUpdateClass
	{
		public long Timestamp;
	}

	/// <summary>
	/// The subscription: LastUpdate is the mask of what the user's subscription entitles, tested
	/// against asset.pcode and the APyFeature bits. Nothing here opens it; it starts at 0.
	/// </summary>
	public static class APIHelper
	{
		public static uint LastUpdate;
	}

	internal static class NduApiGlobals
	{
		internal const string NduRegistryHive = @"Software\NDU";
	}

	internal static class NgUtils
	{
		static readonly object fileLock = new object();

		/// <summary>
		/// Appends one line to the file; writers in this process take turns, and another process
		/// holding the file is waited for up to a second.
		/// </summary>
		internal static void LogToFileWithLocking(string file, string line)
		{
			lock (fileLock)
			{
				for (int attempt = 0; attempt < 20; attempt++)
				{
					try
					{
						using (StreamWriter sw = new StreamWriter(new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.Read)))
							sw.WriteLine(line);
						return;
					}
					catch (IOException)
					{
						Thread.Sleep(50);
					}
				}
			}
		}
	}
}
