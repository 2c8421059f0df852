/*
 * Loads and saves per-asset block indexes and looks entries up by asset id. ListAssetBloxIndex
 * holds the generic file format and binary search. Each subclass supplies only the file extension,
 * how to build an entry, and how to reach its id, populated count and block list. Load and Save
 * hand each entry's block list to ReadBlox and WriteBlox, which copy RecBlockIndex records to and
 * from raw bytes. Save raises ProgressIncremented once per entry written.
 */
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
		/// A per-asset block index (dilutions, index membership), kept sorted by asset id. File
		/// layout, like the asset index: an Int32 entry count, then per entry assetId, its populated
		/// count, a block count and that many marshalled RecBlockIndex records.
		/// </summary>
		internal abstract class ListAssetBloxIndex<T> : List<T> where T : class
		{
			internal event ListAssetIndex.ProgressIncrementedEventHandler ProgressIncremented;

			IComparer<T> comparer;
			string fileextension;

			protected ListAssetBloxIndex(string fileextension)
			{
				this.fileextension = fileextension;
				// Only asset ids are compared, so a probe record needs nothing set but its
				// assetId.
				comparer = Comparer<T>.Create((x, y) => AssetId(x).CompareTo(AssetId(y)));
			}

			protected abstract T NewEntry(int assetId, int populated);
			protected abstract int AssetId(T rec);
			protected abstract int Populated(T rec);
			protected abstract ListBlockIndex Blox(T rec);

			protected int FindEntryIndex(T findRec)
			{
				// Returns the bitwise complement of the insertion point when the id is absent. The
				// result is only meaningful if the list is in ascending asset id order; Load keeps
				// file order and does not sort.
				return BinarySearch(findRec, comparer);
			}

			protected T FindEntry(T findRec)
			{
				int matchIndex = BinarySearch(findRec, comparer);
				// A negative search result becomes null here instead of being returned as a
				// complement.
				if (matchIndex < 0) return null;
				return this[matchIndex];
			}

			public void Load(string path)
			{
				using (BinaryReader br = new BinaryReader(new FileStream(path + fileextension, FileMode.Open, FileAccess.Read, FileShare.Read)))
				{
					// Clear runs only after the file has opened, so a missing file throws and
					// leaves the current entries in place.
					Clear();
					int allrecs = br.ReadInt32();
					for (int i = 0; i < allrecs; i++)
					{
						int assetId = br.ReadInt32();
						// The populated count comes before the block list, the same order Save
						// writes them in.
						T rec = NewEntry(assetId, br.ReadInt32());
						ReadBlox(br, Blox(rec));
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
				// The journal name goes after the extension, so Save(path) writes the live file
				// and a non-empty name writes a separate file beside it. FileMode.Create truncates
				// any existing file.
				using (BinaryWriter bw = new BinaryWriter(new FileStream(path + fileextension + journalName, FileMode.Create, FileAccess.Write, FileShare.None, 65535, FileOptions.WriteThrough)))
				{
					bw.Write(Count);
					foreach (T rec in this)
					{
						bw.Write(AssetId(rec));
						bw.Write(Populated(rec));
						WriteBlox(bw, Blox(rec));
						if (ProgressIncremented != null) ProgressIncremented();
					}
				}
			}
		}

		internal class ListDilutionIndex : ListAssetBloxIndex<RecDilutionIndex>
		{
			public ListDilutionIndex() : base(".dilutions.index.cobra") { }

			public int FindDilutionIndex(RecDilutionIndex findRec) { return FindEntryIndex(findRec); }
			public RecDilutionIndex FindDilutionObject(RecDilutionIndex findRec) { return FindEntry(findRec); }

			/// <summary>
			/// The entry starts with an empty block list; Load fills it afterwards through Blox.
			/// </summary>
			protected override RecDilutionIndex NewEntry(int assetId, int populated) { return new RecDilutionIndex(assetId) { DilutionsPopulated = populated }; }
			protected override int AssetId(RecDilutionIndex rec) { return rec.assetId; }
			protected override int Populated(RecDilutionIndex rec) { return rec.DilutionsPopulated; }
			protected override ListBlockIndex Blox(RecDilutionIndex rec) { return rec.Blox; }
		}

		internal class ListICHIndex : ListAssetBloxIndex<RecICHIndex>
		{
			public ListICHIndex() : base(".ich.index.cobra") { }

			public int FindICHIndex(RecICHIndex findRec) { return FindEntryIndex(findRec); }
			public RecICHIndex FindICHObject(RecICHIndex findRec) { return FindEntry(findRec); }

			protected override RecICHIndex NewEntry(int assetId, int populated) { return new RecICHIndex(assetId) { IchPopulated = populated }; }
			protected override int AssetId(RecICHIndex rec) { return rec.assetId; }
			protected override int Populated(RecICHIndex rec) { return rec.IchPopulated; }
			protected override ListBlockIndex Blox(RecICHIndex rec) { return rec.Blox; }
		}

		static void ReadBlox(BinaryReader br, ListBlockIndex blox)
		{
			int structSize = Marshal.SizeOf(typeof(RecBlockIndex));
			int count = br.ReadInt32();
			for (int j = 0; j < count; j++)
			{
				RecBlockIndex bi = new RecBlockIndex();
				// The byte array is pinned so its address stays fixed while PtrToStructure copies
				// from it, then freed on every pass.
				GCHandle pinned = GCHandle.Alloc(br.ReadBytes(structSize), GCHandleType.Pinned);
				Marshal.PtrToStructure(pinned.AddrOfPinnedObject(), bi);
				pinned.Free();
				blox.Add(bi);
			}
		}

		static void WriteBlox(BinaryWriter bw, ListBlockIndex blox)
		{
			// One buffer, pinned once, is reused for every record; finally unpins it even when a
			// write throws.
			byte[] buffer = new byte[Marshal.SizeOf(typeof(RecBlockIndex))];
			GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
			bw.Write(blox.Count);
			foreach (RecBlockIndex bi in blox)
			{
				Marshal.StructureToPtr(bi, pinned.AddrOfPinnedObject(), true);
				bw.Write(buffer);
			}
			}
			finally
			{
				pinned.Free();
			}
		}
	}
}
