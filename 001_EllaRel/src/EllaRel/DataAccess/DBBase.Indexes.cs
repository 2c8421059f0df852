using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace EllaRel.DataAccess
{
	public partial class DBBase
	{
		internal partial class ListAssetIndex
		{
			internal delegate void ProgressIncrementedEventHandler();
		}

		/// <summary>
		/// The dilution index, kept sorted by asset id. File layout, like the asset index: an Int32
		/// entry count, then per entry assetId, DilutionsPopulated, a block count and that many
		/// marshalled RecBlockIndex records.
		/// </summary>
		internal class ListDilutionIndex : List<RecDilutionIndex>
		{
			internal event ListAssetIndex.ProgressIncrementedEventHandler ProgressIncremented;

			DilutionComparer dc = new DilutionComparer();
			string fileextension = ".dilutions.index.cobra";

			public int FindDilutionIndex(RecDilutionIndex findRec)
			{
				return BinarySearch(findRec, dc);
			}

			public RecDilutionIndex FindDilutionObject(RecDilutionIndex findRec)
			{
				int matchIndex = BinarySearch(findRec, dc);
				if (matchIndex < 0) return null;
				return this[matchIndex];
			}

			public void Load(string path)
			{
				using (BinaryReader br = new BinaryReader(new FileStream(path + fileextension, FileMode.Open, FileAccess.Read, FileShare.Read)))
				{
					Clear();
					int allrecs = br.ReadInt32();
					for (int i = 0; i < allrecs; i++)
					{
						RecDilutionIndex rec = new RecDilutionIndex(br.ReadInt32());
						rec.DilutionsPopulated = br.ReadInt32();
						ReadBlox(br, rec.Blox);
						Add(rec);
					}
				}
			}

			public void Save(string path)
			{
				Save(path, "");
			}

			public void Save(string path, string journalName)
			{
				using (BinaryWriter bw = new BinaryWriter(new FileStream(path + fileextension + journalName, FileMode.Create, FileAccess.Write, FileShare.None, 65535, FileOptions.WriteThrough)))
				{
					bw.Write(Count);
					foreach (RecDilutionIndex rec in this)
					{
						bw.Write(rec.assetId);
						bw.Write(rec.DilutionsPopulated);
						WriteBlox(bw, rec.Blox);
						if (ProgressIncremented != null) ProgressIncremented();
					}
				}
			}
		}

		/// <summary>
		/// The index-membership index, kept sorted by asset id; same file layout as the dilution
		/// index, with IchPopulated in place of DilutionsPopulated.
		/// </summary>
		internal class ListICHIndex : List<RecICHIndex>
		{
			internal event ListAssetIndex.ProgressIncrementedEventHandler ProgressIncremented;

			ICHComparer ic = new ICHComparer();
			string fileextension = ".ich.index.cobra";

			public int FindICHIndex(RecICHIndex findRec)
			{
				return BinarySearch(findRec, ic);
			}

			public RecICHIndex FindICHObject(RecICHIndex findRec)
			{
				int matchIndex = BinarySearch(findRec, ic);
				if (matchIndex < 0) return null;
				return this[matchIndex];
			}

			public void Load(string path)
			{
				using (BinaryReader br = new BinaryReader(new FileStream(path + fileextension, FileMode.Open, FileAccess.Read, FileShare.Read)))
				{
					Clear();
					int allrecs = br.ReadInt32();
					for (int i = 0; i < allrecs; i++)
					{
						RecICHIndex rec = new RecICHIndex(br.ReadInt32());
						rec.IchPopulated = br.ReadInt32();
						ReadBlox(br, rec.Blox);
						Add(rec);
					}
				}
			}

			public void Save(string path)
			{
				Save(path, "");
			}

			public void Save(string path, string journalName)
			{
				using (BinaryWriter bw = new BinaryWriter(new FileStream(path + fileextension + journalName, FileMode.Create, FileAccess.Write, FileShare.None, 65535, FileOptions.WriteThrough)))
				{
					bw.Write(Count);
					foreach (RecICHIndex rec in this)
					{
						bw.Write(rec.assetId);
						bw.Write(rec.IchPopulated);
						WriteBlox(bw, rec.Blox);
						if (ProgressIncremented != null) ProgressIncremented();
					}
				}
			}

			class ICHComparer : IComparer<RecICHIndex>
			{
				public int Compare(RecICHIndex x, RecICHIndex y)
				{
					return x.assetId.CompareTo(y.assetId);
				}
			}
		}

		static void ReadBlox(BinaryReader br, ListBlockIndex blox)
		{
			int structSize = Marshal.SizeOf(typeof(RecBlockIndex));
			int count = br.ReadInt32();
			for (int j = 0; j < count; j++)
			{
				RecBlockIndex bi = new RecBlockIndex();
				GCHandle pinned = GCHandle.Alloc(br.ReadBytes(structSize), GCHandleType.Pinned);
				Marshal.PtrToStructure(pinned.AddrOfPinnedObject(), bi);
				pinned.Free();
				blox.Add(bi);
			}
		}

		static void WriteBlox(BinaryWriter bw, ListBlockIndex blox)
		{
			byte[] buffer = new byte[Marshal.SizeOf(typeof(RecBlockIndex))];
			GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			bw.Write(blox.Count);
			foreach (RecBlockIndex bi in blox)
			{
				Marshal.StructureToPtr(bi, pinned.AddrOfPinnedObject(), true);
				bw.Write(buffer);
			}
			pinned.Free();
		}
	}
}
