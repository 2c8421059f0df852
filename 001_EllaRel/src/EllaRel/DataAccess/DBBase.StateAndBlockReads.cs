/*
 * Keeps a shared reader lock on a per-database lock file and reads fixed-size record blocks from
 * the price, dilution and ICH data files. The lock file holds a reader count at byte 0,
 * pending-lock bytes at 1 and 2, a revision byte at 3 and a process id at bytes 4 to 7, and count
 * updates are serialized by a one-byte range lock at offset 8. getASharedLock raises the count and
 * reloads indexes when the stored revision differs from the one last loaded, and releaseLock
 * lowers the count again. Block readers seek to BlockNr times the block size, reinterpret the
 * bytes as record structs and append them to caller-owned lists, either filtered by record status
 * or unfiltered.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EllaRel.DataAccess
{
	public partial class DBBase
	{
		private readonly object dbcGetAdvancedAssetListLock = new object();
		private readonly object dbcGetAssetListLock = new object();
		private readonly object _hicLock = new object();

		internal Dictionary<int,
			RecPrice> latestPriceUnadjusted = new Dictionary<int, RecPrice>();

		private AssetComparer ac = new AssetComparer();
		private DilutionComparer dc = new DilutionComparer();

		private int lastBlockIndexPointer = -1;
		private long lastassetId = -1;
		private JournalDBControlFile journalControlFile = new JournalDBControlFile();

		private string cobraPriceDBPath = "";
		private string cobraDilutionsDBPath = "";
		private string cobraICHDBPath = "";
		private string cobraControlPath = "";
		private string cobraLatestPriceDBPath = "";

		private string pricefileextension = ".price.data.cobra";
		private string dilutionfileextension = ".dilutions.data.cobra";
		private string ichfileextension = ".ich.data.cobra";
		private string latestpriceunadjustedextension = ".latest.data.cobra";

		internal bool databaseIsValid = true;

		internal string DbName = "";

		internal DateTime minStartDate = DateTime.MinValue;

		internal string NgdbPath = "";
		private string logpath = "";

		private string getDividendInfo = "";
		private string getAggregatedDividendInfo = "";
		private string getDividendInfoWithLimit = "";
		private string getDividendInfoByDate = "";
		private string getUpcomingDividends = "";
		private string getDividendInfoByDateAllAssets = "";
		private string getRealTestD2 = "";

		private string lastSubsRaw = "";
		private DateTime nextEdition = DateTime.MinValue;

		internal DateTime NextTimeEditionInfoWasLoaded = DateTime.MinValue;

		/// <summary>
		/// Delegates all setup to InitDB, with dbReadOnly passed as false.
		/// </summary>
		public DBBase(string ngdbPath, Database db)
		{
			InitDB(ngdbPath, db, false);
		}

		public DBBase(string ngdbPath, Database db, bool dbReadOnly)
		{
			InitDB(ngdbPath, db, dbReadOnly);
		}

		/// <summary>
		/// Unlike the public constructors this one skips InitDB: it only sets the log folder, the
		/// name and the path, and starts the journal lists and id dictionaries empty.
		/// </summary>
		internal DBBase(string ngdbPath, string dbname)
		{
			logpath = Path.Combine(
				Environment.GetFolderPath(
					Environment.SpecialFolder.LocalApplicationData), "NDU\\alvolix");
			DbName = dbname;
			NgdbPath = ngdbPath;
			journalPriceList = new List<RecPriceByassetId>();
			journalDilutionList = new List<RecDilutionByassetId>();
			journalDilIdDict = new Dictionary<int, RecDilutionByassetId>();
			journalICHList = new List<RecICHByassetId>();
			journalIchIdDict = new Dictionary<int, RecICHByassetId>();
		}

		/// <summary>
		/// Decrements the one-byte reader count, never below zero, under the same one-byte lock
		/// at offset 8 that getASharedLock takes. Errors are swallowed, so a failed release leaves
		/// the count as it was.
		/// </summary>
		internal void releaseLock()
		{
			// Cleared before any file work, so the flag reads false even when the decrement below
			// fails.
			alreadyHasALock = false;
			FileStream fs = null;
			try
			{
				// The lock file name is the DB value with every "price_" and "core_" removed, so
				// names that differ only by those parts share one lock file.
				var lockfile = DB.ToString().Replace("price_", "")
					.Replace("core_", "");
				fs = File.Open(NgdbPath + lockfile + ".lock", FileMode.OpenOrCreate,
					FileAccess.ReadWrite, FileShare.ReadWrite);
				// Retries every 50 ms with no attempt limit until the range lock at offset 8 is
				// free, unlike getASharedLock, which gives up after 3000 tries.
				while (true)
				{
					try { fs.Lock(8, 1); break; }
					catch (IOException) { WaitMilliseconds(50); }
				}
				// Example: a stored count of 3 is written back as 2, and a count of 0 stays 0.
				var readerLocks = fs.ReadByte();
				if (readerLocks > 0) readerLocks--;

				fs.Position = 0;
				fs.WriteByte((byte)readerLocks);
				fs.Flush();
				fs.Unlock(8, 1);
			}
			catch
			{
				return;
			}
			finally
			{
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// Reads the revision byte at offset 3. A file shorter than four bytes is padded so that it
		/// holds revision 1, and 1 is returned. Any I/O failure yields 0.
		/// </summary>
		private int tryGetRevisionID()
		{
			var retVal = 0;
			FileStream fs = null;

			var lockfile = DB.ToString().Replace("price_", "")
				.Replace("core_", "");
			try
			{
				fs = File.Open(NgdbPath + lockfile + ".lock", FileMode.OpenOrCreate,
					FileAccess.ReadWrite, FileShare.ReadWrite);
				if (fs.Length < 3)
				{
					fs.WriteByte(0);
					fs.WriteByte(0);
					fs.WriteByte(0);
					fs.WriteByte(1);
					fs.Flush();
					retVal = 1;
				}
				else if (fs.Length < 4)
				{
					// The three existing bytes are rewritten unchanged so that revision 1 lands at
					// offset 3.
					var oldByte0 = (byte)fs.ReadByte();
					var oldByte1 = (byte)fs.ReadByte();
					var oldByte2 = (byte)fs.ReadByte();

					fs.Position = 0;
					fs.WriteByte(oldByte0);
					fs.WriteByte(oldByte1);
					fs.WriteByte(oldByte2);
					fs.WriteByte(1);
					fs.Flush();

					retVal = 1;
				}
				else
				{
					fs.Position = 3;
					retVal = fs.ReadByte();
				}
			}
			catch { }
			finally { fs?.Close(); }
			return retVal;
		}

		/// <summary>
		/// Stores revisionID at offset 3 truncated to one byte, so 257 is stored as 1. A short file
		/// is first filled out with zero bytes around it, and failures are swallowed.
		/// </summary>
		private void tryWriteRevisionID(int revisionID)
		{
			FileStream fs = null;
			var lockfile = DB.ToString().Replace("price_", "")
				.Replace("core_", "");
			try
			{
				fs = File.Open(NgdbPath + lockfile + ".lock", FileMode.OpenOrCreate,
					FileAccess.ReadWrite, FileShare.ReadWrite);
				if (fs.Length < 3)
				{
					fs.WriteByte(0);
					fs.WriteByte(0);
					fs.WriteByte(0);
					fs.WriteByte((byte)revisionID);
					fs.WriteByte(0);
					fs.WriteByte(0);
					fs.Flush();
				}
				else if (fs.Length < 4)
				{
					var oldByte0 = (byte)fs.ReadByte();
					var oldByte1 = (byte)fs.ReadByte();
					var oldByte2 = (byte)fs.ReadByte();

					fs.Position = 0;
					fs.WriteByte(oldByte0);
					fs.WriteByte(oldByte1);
					fs.WriteByte(oldByte2);
					fs.WriteByte((byte)revisionID);
					fs.WriteByte(0);
					fs.WriteByte(0);
					fs.Flush();
				}
				else
				{
					fs.Position = 3;
					fs.WriteByte((byte)revisionID);
					fs.Flush();
				}
			}
			catch { }
			finally { fs?.Close(); }
		}

		/// <summary>
		/// Registers this process as a reader by raising the count at byte 0, waiting while either
		/// pending-lock byte is set. It returns false without touching the lock file when the
		/// database info file is missing or a corrupt marker exists. On success it records the
		/// revision read at byte 3 and, if that differs from the revision last loaded, reloads all
		/// indexes before returning.
		/// </summary>
		internal bool getASharedLock()
		{
			var readerLockCounter = 0;
			FileStream fs = null;
			var hasLock = false;

			var lockfile = DB.ToString().Replace("price_", "")
				.Replace("core_", "");

			if (File.Exists(NgdbPath + lockfile + ".databaseinfo.cobra") == false
				|| File.Exists(NgdbPath + lockfile + ".price.corrupt")
				|| File.Exists(NgdbPath + "core_" + lockfile + ".corrupt"))
			{
				// A revision later read as a byte never equals -1, so the next successful lock
				// marks the database dirty and reloads.
				loadedRevisionID = -1;
				return false;
			}

			try
			{
				fs = File.Open(NgdbPath + lockfile + ".lock", FileMode.OpenOrCreate,
					FileAccess.ReadWrite, FileShare.ReadWrite);
				// A new or truncated file gets the full eight-byte layout with revision 1. Setting
				// loadedRevisionID to 0 and the dirty flag forces an index reload once the lock is
				// taken.
				if (fs.Length < 3)
				{
					fs.Position = 0;
					fs.WriteByte(0);
					fs.WriteByte(0);
					fs.WriteByte(0);
					fs.WriteByte(1); // initial revision
					fs.WriteByte(0); // no pid
					fs.WriteByte(0); // no pid
					fs.WriteByte(0); // no pid
					fs.WriteByte(0);
					fs.Flush();
					loadedRevisionID = 0;
					databaseIsDirty = true;
				}
				else if (fs.Length < 4)
				{
					// A three-byte file keeps its count and pending bytes and gains revision 1
					// plus an empty pid.
					fs.Position = 3;
					fs.WriteByte(1);
					fs.WriteByte(0); // no pid
					fs.WriteByte(0); // no pid
					fs.WriteByte(0); // no pid
					fs.WriteByte(0);
					fs.Flush();
					loadedRevisionID = 0;
					databaseIsDirty = true;
				}

				// Allows up to 3000 attempts 50 ms apart, roughly 150 seconds, before giving up.
				while (readerLockCounter < 3000)
				{
					fs.Position = 1; // look at pending lock
					var testByte = fs.ReadByte();
					var testByte022 = fs.ReadByte();
					// A -1 from ReadByte at end of file also counts as clear.
					if (testByte <= 0 && testByte022 <= 0)
					{
						// Readers serialize the count update with a one-byte lock just past the
						// 8-byte layout, leaving bytes 0-7 free for the writer; a held lock counts
						// as a busy attempt.
						try { fs.Lock(8, 1); }
						catch (IOException)
						{
							readerLockCounter++;
							WaitMilliseconds(50);
							continue;
						}
						fs.Position = 0;
						var readerLocks = fs.ReadByte();
						readerLocks++;
						fs.Position = 3;
						var revisionID = fs.ReadByte();
						// Any revision other than the one last loaded, including the first lock
						// after -1 or 0, means the indexes in memory may not match the files.
						if (revisionID != loadedRevisionID) databaseIsDirty = true;
						// Revision 0 is treated as unset: it is replaced by 1 so that later
						// comparisons have a real value, and a reload is forced.
						if (revisionID == 0)
						{
							databaseIsDirty = true;
							revisionID = 1;
							fs.Position = 3;
							fs.WriteByte((byte)revisionID);
						}

						loadedRevisionID = revisionID;
						// The raised count is written while the range lock is still held, so two
						// readers cannot both read the same old count and overwrite each other.
						fs.Position = 0;
						fs.WriteByte((byte)readerLocks);
						fs.Flush();
						fs.Unlock(8, 1);
						hasLock = true;
						break;
					}

					readerLockCounter++;
					WaitMilliseconds(50);
				}

				// Reached only when every attempt found a pending byte set or the range lock held.
				if (readerLockCounter == 3000 && hasLock == false)
					if (fs != null && fs.Length >= 8)
					{
						// Bytes 4 to 7 hold the pid of the pending locker, read as an Int32 with
						// BitConverter in machine byte order.
						fs.Position = 4;
						var b = new byte[4];
						fs.Read(b, 0, 4);
						var offendingpid = BitConverter.ToInt32(b, 0);

						var thisproc = Process.GetCurrentProcess();
						AppendToDBLog("Attempted to get reader lock on " + lockfile +
							" but failed after " + readerLockCounter + " attempts");
						AppendToDBLog("This PID is " + thisproc.Id);
						AppendToDBLog("Previous PID of locker was " + offendingpid);

						// if the other process is dead we can zero out the exclusive lock and the pid
						try
						{
							// GetProcessById throws when no process has that id, and the catch
							// below treats that as a dead lock holder.
							var lockprocess = Process.GetProcessById(offendingpid);
							if (lockprocess.Id > 0)
								AppendToDBLog("Process is still running: " +
									lockprocess.ProcessName +
									" ... this should NOT happen with a single writer...");
						}
						catch
						{
							AppendToDBLog(
								"Process is no longer running - zeroing pendinglock & exclusive log & PID");
							// Clearing bytes 1, 2 and 4 to 7 frees the pending lock, but this call
							// still returns false, so only the next call can acquire.
							fs.Position = 1; // look at pending lock;
							fs.WriteByte(0); // release pendig lock
							fs.WriteByte(0);
							fs.Position = 4;
							fs.WriteByte(0);
							fs.WriteByte(0);
							fs.WriteByte(0);
							fs.WriteByte(0);
							fs.Flush();
						}
					}
			}
			catch
			{
				hasLock = false;
			}

			try
			{
				if (fs != null) fs.Close();
			}
			catch (Exception ex)
			{
				AppendToDBLog("Exception closing lock file");
				AppendToDBLog(ex.ToString());
				hasLock = false;
			}

			// all operations with an open db MUST be holding a lock
			if (hasLock && databaseIsDirty)
			{
				AppendToDBLog("Database " + DbName + " is dirty... reloading indexes");
				// The dirty flag is cleared only after a reload under a held lock, so a failed
				// lock attempt leaves it set for the next try.
				loadCobraAllIndexes();
				databaseIsDirty = false;
			}

			// Stored for releaseLock, which clears it again.
			alreadyHasALock = hasLock;
			return hasLock;
		}

		private void AppendToDBLog(string line)
		{
			// Logging is skipped without error unless the log folder already exists, since it is
			// never created here.
			if (Directory.Exists(logpath) == false) return;
			// One log file is used per UTC day.
			var logfile = Path.Combine(logpath,
				"NduDB.dotnet." + DateTime.UtcNow.ToString("yyyyMMdd") + ".txt");
			// Uses the 24-hour "HH" format, so 01:00 and 13:00 print differently.
			var timeB4 = DateTime.UtcNow.ToString("yyyyMMdd HH:mm:ss") + " (" +
				DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + ") ";
			NgUtils.LogToFileWithLocking(logfile, timeB4 + line);
		}
		#region events

		internal event OnSetWeeklyChartTypeEvent OnSetWeeklyChartType;

		/// <summary>
		/// Reads go through the OnRequestWeeklyChartType delegate and writes raise
		/// OnSetWeeklyChartType. Either side throws when its handler is not attached, so both must
		/// be wired before use.
		/// </summary>
		internal WeeklyChartType WeeklyChart
		{
			get
			{
				if (OnRequestWeeklyChartType == null)
					throw new Exception("OnRequestWeeklyChartType handler is not assigned");
				return OnRequestWeeklyChartType();
			}
			set
			{
				if (OnSetWeeklyChartType == null)
					throw new Exception("OnSetWeeklyChartType handler is not assigned");
				OnSetWeeklyChartType(value);
			}
		}

		internal event OnSetMonthlyChartTypeEvent OnSetMonthlyChartType;

		/// <summary>
		/// Same delegate and event pairing as WeeklyChart, with each side throwing when its handler
		/// is missing.
		/// </summary>
		internal MonthlyChartType MonthlyChart
		{
			get
			{
				if (OnRequestMonthlyChartType == null)
					throw new Exception(
						"OnRequestMonthlyChartType handler is not assigned");
				return OnRequestMonthlyChartType();
			}
			set
			{
				if (OnSetMonthlyChartType == null)
					throw new Exception("OnSetMonthlyChartType handler is not assigned");
				OnSetMonthlyChartType(value);
			}
		}

		internal TypeOfPriceDatabase DBLoaded
		{
			get { return dbLoaded; }
		}

		internal DateTime NextEdition
		{
			get { return nextEdition; }
			// Setting the value also stamps NextTimeEditionInfoWasLoaded at ten hours after the
			// current UTC time.
			set
			{
				nextEdition = value;
				NextTimeEditionInfoWasLoaded = DateTime.UtcNow.AddHours(10);
			}
		}

		internal SQLiteConnection GetCoreCon
		{
			get { return dbCoreCon; }
		}

		#endregion events

		#region private stuff to open db and data

		/// <summary>
		/// Loads the block at blockIndexPointer through addValidRange, then scans backwards from
		/// the end of the list. An exact match on fjd with status 1 to 17 returns true with no last
		/// close, and the first earlier record with such a status returns true with its close.
		/// Example: for dates 10, 20 and 30, an fjd of 25 skips 30 and yields the close of 20,
		/// while an fjd of 5 returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool findFirstValidPriceRecord(out double lastClose,
			CobraDateTimeRecordstatus fjd,
			int blockIndexPointer,
			ListBlockIndex aiblox, out bool haveValidLastClose,
			ref ListPrice basePriceList, ref FileStream cobraPriceFs,
			PaddingType paddingsetting)
		{
			var br = aiblox[blockIndexPointer];
			// read pricelist
			readPriceBlockUnsafe(br, ref basePriceList, ref cobraPriceFs, paddingsetting);
			var valid = false;
			haveValidLastClose = false;
			lastClose = 0;
			// The block read appends to basePriceList, so this scan also sees records the caller
			// had already added from earlier blocks.
			if (basePriceList.Count > 0)
				for (var j = basePriceList.Count - 1; j >= 0; j--)
				{
					if (basePriceList[j].Jd == fjd
						&& basePriceList[j].Jd.RecordStatus > 0
						&& basePriceList[j].Jd.RecordStatus < 18)
					{
						valid = true;
						haveValidLastClose = false;
						break;
					}

					if (basePriceList[j].Jd < fjd && basePriceList[j].Jd.RecordStatus > 0
						&& basePriceList[j].Jd.RecordStatus < 18)
					{
						valid = true;
						haveValidLastClose = true;
						lastClose = basePriceList[j].Cl;
						break;
					}
				}

			return valid;
		}

		#endregion private stuff to open db and data

#region internal price and dilution stuff

		/// <summary>
		/// Pins buffer in place and copies count records out of it, stepping recSize bytes per
		/// record, so recSize may exceed the struct size. The buffer must be non-empty, because
		/// &amp;buffer[0] throws on an empty array, and it must hold count * recSize bytes, because
		/// the pointer reads are not bounds-checked.
		/// </summary>
		private static unsafe RecPrice[] GetMyPriceStruct(ref byte[] buffer,
			int count,
			int recSize)
		{
			var retVal = new RecPrice[count];
			fixed (byte* p = &buffer[0])
			{
				for (var i = 0; i < count; i++)
				{
					var rp = (RecPrice*)(p + recSize * i);
					retVal[i] = new RecPrice();

					retVal[i] = *rp;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Works like GetMyPriceStruct but first copies buffer into a new pinned array of the same
		/// length and reads the records from that copy.
		/// </summary>
		private static unsafe RecDilution[] GetMyDilutionStruct(ref byte[] buffer,
			int count, int recSize)
		{
			var retVal = new RecDilution[count];
			fixed (byte* p = new byte[buffer.Length])
			{
				for (var i = 0; i < buffer.Length; i++) p[i] = buffer[i];
				for (var i = 0; i < count; i++)
				{
					var rp = (RecDilution*)(p + recSize * i);
					retVal[i] = new RecDilution();

					retVal[i] = *rp;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Scans the first count records for the first DilId equal to dilutionid and returns its
		/// byte offset within the block. Example: recSize 40 with a match at index 3 gives 120. On
		/// no match, blockoffset keeps the value passed in.
		/// </summary>
		private static unsafe bool FindDilutionIdBlockOffset(ref byte[] buffer,
			int count, int recSize, int dilutionid, ref int blockoffset)
		{
			var retVal = false;
			fixed (byte* p = new byte[buffer.Length])
			{
				for (var i = 0; i < buffer.Length; i++) p[i] = buffer[i];
				for (var i = 0; i < count; i++)
				{
					var rp = (RecDilution*)(p + recSize * i);
					if (rp->DilId == dilutionid)
					{
						blockoffset = recSize * i;
						retVal = true;
						break;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Same copy-then-read approach as GetMyDilutionStruct, applied to ICH records.
		/// </summary>
		private static unsafe RecICH[] GetMyICHStruct(ref byte[] buffer, int count,
			int recSize)
		{
			var retVal = new RecICH[count];
			fixed (byte* p = new byte[buffer.Length])
			{
				for (var i = 0; i < buffer.Length; i++) p[i] = buffer[i];
				for (var i = 0; i < count; i++)
				{
					var rp = (RecICH*)(p + recSize * i);
					retVal[i] = new RecICH();

					retVal[i] = *rp;
				}
			}

			return retVal;
		}

		/// <summary>
		/// ICH counterpart of FindDilutionIdBlockOffset, matching on IchId.
		/// </summary>
		private static unsafe bool FindIchIdBlockOffset(ref byte[] buffer, int count,
			int recSize, int ichid, ref int blockoffset)
		{
			var retVal = false;
			fixed (byte* p = new byte[buffer.Length])
			{
				for (var i = 0; i < buffer.Length; i++) p[i] = buffer[i];
				for (var i = 0; i < count; i++)
				{
					var rp = (RecICH*)(p + recSize * i);
					if (rp->IchId == ichid)
					{
						blockoffset = recSize * i;
						retVal = true;
						break;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Reads one whole price block and appends only the records with a nonzero date and an
		/// allowed status, as decided by addValidRange.
		/// </summary>
		private void readPriceBlockUnsafe(RecBlockIndex br,
			ref ListPrice basePriceList, ref FileStream cobraPriceFs,
			PaddingType paddingSetting)
		{
			// The long cast keeps BlockNr times the block size from overflowing int for blocks far
			// into the file.
			var seek = (long)br.BlockNr * globs.PriceBlockSize;
			var totalRecSize = globs.PriceRexPerBlock * globs.PriceRecSize;

			// Set the stream position to the beginning of the file.
			cobraPriceFs.Seek(seek, SeekOrigin.Begin);
			var buffer = new byte[totalRecSize];
			// If the file ends inside the block, the unread tail of the buffer stays zero and
			// those records carry a zero date, which addValidRange drops.
			cobraPriceFs.Read(buffer, 0, totalRecSize);
			addValidRange(ref basePriceList,
				GetMyPriceStruct(ref buffer, globs.PriceRexPerBlock,
					globs.PriceRecSize).ToList(), paddingSetting);
		}

		/// <summary>
		/// Same read as readPriceBlockUnsafe, but every slot of the block is appended unfiltered,
		/// zero-filled ones included.
		/// </summary>
		private void readPriceBlockUnsafe_ALL(RecBlockIndex br,
			ref ListPrice basePriceList, ref FileStream cobraPriceFs)
		{
			var seek = (long)br.BlockNr * globs.PriceBlockSize;
			var totalRecSize = globs.PriceRexPerBlock * globs.PriceRecSize;

			// Set the stream position to the beginning of the file.
			cobraPriceFs.Seek(seek, SeekOrigin.Begin);
			var buffer = new byte[totalRecSize];
			cobraPriceFs.Read(buffer, 0, totalRecSize);
			addEntirePriceRange(ref basePriceList,
				GetMyPriceStruct(ref buffer, globs.PriceRexPerBlock,
					globs.PriceRecSize).ToList());
		}

		/// <summary>
		/// Appends count records straight from the buffer without an intermediate array. cnt is
		/// taken before the loop, so cnt + i is always the slot just added by Add. As in
		/// GetMyPriceStruct, the buffer must be non-empty.
		/// </summary>
		private unsafe void addEntirePriceRangeDirectly(ref ListPrice basePriceList,
			byte[] buffer, int count,
			int recSize)
		{
			var cnt = basePriceList.Count;

			fixed (byte* p = &buffer[0])
			{
				for (var i = 0; i < count; i++)
				{
					var rp = (RecPrice*)(p + recSize * i);
					basePriceList.Add(new RecPrice());
					basePriceList[cnt + i] = *rp;
				}
			}
		}

		/// <summary>
		/// Appends every dilution slot of the block unfiltered; the + 0 adds no header offset to
		/// the seek.
		/// </summary>
		private void readDilutionBlockUnsafe_ALL(RecBlockIndex br,
			ref ListDilution baseDilutionList, ref FileStream cobraDilFs)
		{
			var seek = (long)br.BlockNr * globs.DilutionBlockSize + 0;
			var totalRecSize = globs.DilutionRexPerBlock * globs.DilutionRecSize;

			// Set the stream position to the beginning of the file.
			cobraDilFs.Seek(seek, SeekOrigin.Begin);
			var buffer = new byte[totalRecSize];
			cobraDilFs.Read(buffer, 0, totalRecSize);
			addEntireDilutionRange(ref baseDilutionList,
				GetMyDilutionStruct(ref buffer, globs.DilutionRexPerBlock,
					globs.DilutionRecSize).ToList());
		}

		/// <summary>
		/// Appends every ICH slot of the block unfiltered.
		/// </summary>
		private void readICHBlockUnsafe_ALL(RecBlockIndex br,
			ref ListICH baseICHList, ref FileStream cobraICHFs)
		{
			var seek = (long)br.BlockNr * globs.ICHBlockSize;
			var totalRecSize = globs.ICHRexPerBlock * globs.ICHRecSize;

			// Set the stream position to the beginning of the file.
			cobraICHFs.Seek(seek, SeekOrigin.Begin);
			var buffer = new byte[totalRecSize];
			cobraICHFs.Read(buffer, 0, totalRecSize);
			addEntireICHRange(ref baseICHList,
				GetMyICHStruct(ref buffer, globs.ICHRexPerBlock,
					globs.ICHRecSize).ToList());
		}

		/// <summary>
		/// Plain appends with no status or date filtering, used by the _ALL block readers.
		/// </summary>
		private void addEntirePriceRange(ref ListPrice basePrList,
			List<RecPrice> newrecordslist)
		{
			foreach (var rp in newrecordslist) basePrList.Add(rp);
		}

		private void addEntireDilutionRange(ref ListDilution baseDilList,
			List<RecDilution> newrecordslist)
		{
			foreach (var rd in newrecordslist) baseDilList.Add(rd);
		}

		private void addEntireICHRange(ref ListICH baseICHList,
			List<RecICH> newrecordslist)
		{
			foreach (var ri in newrecordslist) baseICHList.Add(ri);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void addValidRange(ref ListPrice basePriceList,
			List<RecPrice> newrecordslist,
			PaddingType paddingSetting)
		{
			// getValidRange
			var fromStatus = 1;
			var toStatus = 59;

			// The default window accepts statuses 1 to 59. INTRA padding narrows it to 1 to 15,
			// and every other padding type keeps the default.
			switch (paddingSetting)
			{
				case PaddingType.INTRA:
					toStatus = 15;
					break;
			}

			foreach (var rp in newrecordslist)
			{
				var tmp = rp;
				// Records whose date raw value is 0 are dropped whatever their status.
				if (tmp.Jd.raw != 0 && tmp.Jd.RecordStatus >= fromStatus
												   && tmp.Jd.RecordStatus <= toStatus)
				{
					// For the database named "us" only, a positive volume whose A1 is not positive
					// or lies outside Lo*Vo to Hi*Vo gets A1 rebuilt as Cl*Vo. Example: Lo 10, Hi
					// 12, Cl 11 and Vo 100 allow 1000 to 1200, so an A1 of 5000 becomes 1100.
					if (DbName == "us")
						if (tmp.Vo > 0)
							if (tmp.A1 <= 0 || tmp.A1 > tmp.Hi * tmp.Vo ||
								tmp.A1 < tmp.Lo * tmp.Vo)
							{
								// RecPrice is an unmanaged struct, so the change lands on a copy
								// and newrecordslist is untouched. The continue keeps the
								// unadjusted record from being added as well.
								var fxRP = tmp;
								fxRP.A1 = tmp.Cl * tmp.Vo;
								basePriceList.Add(fxRP);
								continue;
							}

					basePriceList.Add(tmp);
				}
			}
		}

		/// <summary>
		/// Keeps only dilutions whose Exdate status is exactly 1, a narrower test than the price
		/// status window.
		/// </summary>
		private void addDilutionValidRange(ref ListDilution baseDilutionList,
			List<RecDilution> newrecordslist)
		{
			foreach (var rd in newrecordslist)
				if (rd.Exdate.RecordStatus == 1)
					baseDilutionList.Add(rd);
		}

		/// <summary>
		/// Keeps only ICH records whose StartDate status is exactly 1.
		/// </summary>
		private void addICHValidRange(ref ListICH baseICHList,
			List<RecICH> newrecordslist)
		{
			foreach (var rd in newrecordslist)
				if (rd.StartDate.RecordStatus == 1)
					baseICHList.Add(rd);
		}

		/// <summary>
		/// Opens its own read-only stream on the dilution file for each call and scans all
		/// DilutionRexPerBlock slots of block br for dilutionid. On a hit it sets block to br and
		/// blockoffset to the byte offset within that block; on a miss both refs keep their values.
		/// </summary>
		private bool FindOffsetForDilutionidInDilutionBlockUnsafe(RecBlockIndex br,
			ref int blockoffset, int dilutionid, ref RecBlockIndex block)
		{
			var retVal = false;

			var seek = (long)br.BlockNr * globs.DilutionBlockSize;

			var totalRecSize = globs.DilutionRexPerBlock * globs.DilutionRecSize;

			// open file
			using (var cobraDilFs = new FileStream(cobraDilutionsDBPath,
				FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				cobraDilFs.Seek(seek, SeekOrigin.Begin);
				var buffer = new byte[totalRecSize];
				cobraDilFs.Read(buffer, 0, totalRecSize);
				retVal = FindDilutionIdBlockOffset(ref buffer, globs.DilutionRexPerBlock,
					globs.DilutionRecSize, dilutionid, ref blockoffset);
				if (retVal)
				{
					block = br;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Reads a whole dilution block through the caller's stream and keeps the status-1 records.
		/// </summary>
		private void readDilutionBlockUnsafe(RecBlockIndex br,
			ref ListDilution baseDilutionList,
			ref FileStream cobraDilFs)
		{
			var seek = (long)br.BlockNr * globs.DilutionBlockSize;
			var totalRecSize = globs.DilutionRexPerBlock * globs.DilutionRecSize;

			// Set the stream position to the beginning of the file.
			cobraDilFs.Seek(seek, SeekOrigin.Begin);
			var buffer = new byte[totalRecSize];
			cobraDilFs.Read(buffer, 0, totalRecSize);
			addDilutionValidRange(ref baseDilutionList,
				GetMyDilutionStruct(ref buffer, globs.DilutionRexPerBlock,
					globs.DilutionRecSize).ToList());
		}

		/// <summary>
		/// Reads a whole ICH block through the caller's stream and keeps the records whose
		/// start-date status is 1.
		/// </summary>
		private void readICHBlockUnsafe(RecBlockIndex br, ref ListICH baseICHList,
			ref FileStream cobraICHFs)
		{
			var seek = (long)br.BlockNr * globs.ICHBlockSize;
			var totalRecSize = globs.ICHRexPerBlock * globs.ICHRecSize;

			// Set the stream position to the beginning of the file.
			cobraICHFs.Seek(seek, SeekOrigin.Begin);
			var buffer = new byte[totalRecSize];
			cobraICHFs.Read(buffer, 0, totalRecSize);
			addICHValidRange(ref baseICHList,
				GetMyICHStruct(ref buffer, globs.ICHRexPerBlock,
					globs.ICHRecSize).ToList());
		}

		/// <summary>
		/// Works like the dilution lookup, but scans only the first br.RecCount slots of the block
		/// for ichid.
		/// </summary>
		private bool FindOffsetForIchidInICHBlockUnsafe(RecBlockIndex br,
			ref int blockoffset, int ichid,
			ref RecBlockIndex block)
		{
			var retVal = false;

			var seek = (long)br.BlockNr * globs.ICHBlockSize;

			var totalRecSize = globs.ICHRexPerBlock * globs.ICHRecSize;

			// open file
			using (var cobraICHFs = new FileStream(cobraICHDBPath,
				FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				cobraICHFs.Seek(seek, SeekOrigin.Begin);
				var buffer = new byte[totalRecSize];
				cobraICHFs.Read(buffer, 0, totalRecSize);
				retVal = FindIchIdBlockOffset(ref buffer, br.RecCount, globs.ICHRecSize,
					ichid, ref blockoffset);
				if (retVal)
				{
					block = br;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Reads the whole block by passing the widest bounds, 0 and ulong.MaxValue, to the
		/// filtering overload.
		/// </summary>
		private void readBlock(RecBlockIndex br, ref ListPrice basePriceList,
			ref FileStream cobraPriceFs)
		{
			readBlock(br, new CobraDateTimeRecordstatus(0),
				new CobraDateTimeRecordstatus(ulong.MaxValue), ref basePriceList,
				ref cobraPriceFs);
		}

		/// <summary>
		/// Reads up to 1820 price records one at a time from the block start. When the requested
		/// range does not cover the block's own first-to-last range, it keeps records dated from
		/// fjd to ljd with status below 11 and stops at the first record past ljd, which relies on
		/// ascending dates within the block. Otherwise it keeps every record with status 1 to 10.
		/// </summary>
		private void readBlock(RecBlockIndex br,
			CobraDateTimeRecordstatus fjd,
			CobraDateTimeRecordstatus ljd, ref ListPrice basePriceList,
			ref FileStream cobraPriceFs)
		{
			var testRange = fjd > br.Fjd || ljd < br.Ljd;

			var seek = (long)br.BlockNr * globs.PriceBlockSize;

			cobraPriceFs.Seek(seek, SeekOrigin.Begin);

			var buffer = new byte[globs.PriceRecSize];
			// The buffer is pinned once and refilled in place by each Read, so the same address is
			// marshalled for every record. The handle is freed after the loops.
			var pinnedPacket = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			if (testRange)
				for (var i = 0; i < 1820; i++)
				{
					var tmp = new RecPrice();
					cobraPriceFs.Read(buffer, 0, globs.PriceRecSize);
					tmp = (RecPrice)Marshal.PtrToStructure(
						pinnedPacket.AddrOfPinnedObject(),
						typeof(RecPrice));
					if (tmp.Jd >= fjd && tmp.Jd <= ljd
						&& tmp.Jd.RecordStatus < 11)
						basePriceList.Add(tmp);
					if (tmp.Jd > ljd) break;
				}
			else
				for (var i = 0; i < 1820; i++)
				{
					var tmp = new RecPrice();
					cobraPriceFs.Read(buffer, 0, globs.PriceRecSize);
					tmp = (RecPrice)Marshal.PtrToStructure(
						pinnedPacket.AddrOfPinnedObject(),
						typeof(RecPrice));
					// Unlike the range branch, status 0 is excluded here.
					if (tmp.Jd.RecordStatus > 0 && tmp.Jd.RecordStatus < 11)
						basePriceList.Add(tmp);
				}

			pinnedPacket.Free();
		}
#endregion internal price and dilution stuff
	}
}
