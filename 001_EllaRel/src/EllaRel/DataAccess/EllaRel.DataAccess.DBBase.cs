/*
 * Manages a three-file database of prices, dilutions and ICH records: it opens and closes the data
 * files, counts journaled records waiting to be committed, writes journaled dilution records into
 * the dilution file, loads the index files, and reads dilution and ICH blocks back into adjustment
 * factors and membership flags. loadCobraAllIndexes has to run first, because it sets the file
 * paths and builds the in-memory indexes that the commit and every reader use. Before a commit,
 * TotalRecords resets the progress counters that CommitDilutionsData advances, and the dilution
 * stream must already be open for writing. The readers open their own shared read-only stream on
 * each call and dispose of it before returning.
 */
#pragma warning disable IDE0018 // Variable declaration can be inlined

#pragma warning disable IDE0060 // Unused parameter

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using EllaRel;
using static EllaRel.DataAccess.DBBase;
using static EllaRel.DataAccess.DBBase.RecBlockIndex;

namespace EllaRel.DataAccess
{
    public partial class DBBase
    {
        #region General Functions

        /// <summary>
        /// Opens the price data file in the requested mode and hands it back through the ref
        /// parameter. FileMode.Open means the file must already exist. Write mode takes the file
        /// exclusively (FileShare.None), while Read and ReadWrite let other handles share the same
        /// access.
        /// </summary>
        internal void OpenPriceDatabase(FileAccess openAs, ref FileStream cobraPriceFs)
        {
            // bufferSize of 64k is good for faster I/O...
            int bufferSize = 1024 * 64;

            if (openAs == FileAccess.Read)
                cobraPriceFs = new FileStream(cobraPriceDBPath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize);
            else if (openAs == FileAccess.Write)
                cobraPriceFs = new FileStream(cobraPriceDBPath, FileMode.Open, FileAccess.Write, FileShare.None, bufferSize);
            else if (openAs == FileAccess.ReadWrite)
                cobraPriceFs = new FileStream(cobraPriceDBPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, bufferSize);
            return;
        }

        /// <summary>
        /// Opens the dilution data file with the same sharing rules as the price file. When no
        /// dilution records are journaled it returns at once, so the caller's stream variable stays
        /// as it was, possibly null.
        /// </summary>
        internal void OpenDilutionDatabase(FileAccess openAs, ref FileStream cobraDilFs)
        {
            if(TotalDilutionRecords() == 0)
            {
                return;
            }
            if (openAs == FileAccess.Read)
                cobraDilFs = new FileStream(cobraDilutionsDBPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            else if (openAs == FileAccess.Write)
                cobraDilFs = new FileStream(cobraDilutionsDBPath, FileMode.Open, FileAccess.Write, FileShare.None);
            else if (openAs == FileAccess.ReadWrite)
                cobraDilFs = new FileStream(cobraDilutionsDBPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            return;
        }

        /// <summary>
        /// Opens the ICH data file in the same way. It is skipped entirely when the ICH journal
        /// holds no records, which leaves the ref argument untouched.
        /// </summary>
        internal void OpenICHDatabase(FileAccess openAs, ref FileStream cobraICHFs)
        {
            if (TotalICHRecords() == 0)
            {
                return;
            }
            if (openAs == FileAccess.Read)
                cobraICHFs = new FileStream(cobraICHDBPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            else if (openAs == FileAccess.Write)
                cobraICHFs = new FileStream(cobraICHDBPath, FileMode.Open, FileAccess.Write, FileShare.None);
            else if (openAs == FileAccess.ReadWrite)
                cobraICHFs = new FileStream(cobraICHDBPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            return;
        }

        /// <summary>
        /// Closes the stream if one was opened. The caller's variable is not set to null, so it
        /// still refers to the closed stream.
        /// </summary>
        internal void ClosePriceDatabase(ref FileStream cobraPriceFs)
        {
            if (cobraPriceFs != null)
            {
                cobraPriceFs.Close();
            }
        }

        internal void CloseDilutionDatabase(ref FileStream cobraDilFs)
        {
            if (cobraDilFs != null)
            {
                cobraDilFs.Close();
            }
        }

        internal void CloseICHDatabase(ref FileStream cobraICHFs)
        {
            if (cobraICHFs != null)
            {
                cobraICHFs.Close();
            }
        }

        /// <summary>
        /// Maps a missing value to -1 and narrows a present value from double to float, so
        /// precision can be lost.
        /// </summary>
        private float ConvertNullableToFloat(Nullable<double> nullable)
        {
            if (nullable.HasValue == true)
            {
                return (float)nullable.Value;
            }
            else
                return (float)(-1);
        }

        /// <summary>
        /// Counts price records waiting in the journal, and treats a list that was never created as
        /// empty.
        /// </summary>
        internal long TotalPriceRecords()
        {
            if (journalPriceList != null)
                return journalPriceList.Count;
            else
                return 0;
        }

        internal long TotalICHRecords()
        {
            if (journalICHList != null)
                return journalICHList.Count;
            else
                return 0;
        }

        internal long TotalDilutionRecords()
        {
            if (journalDilutionList != null)
                return journalDilutionList.Count;
            else
                return 0;
        }

        /// <summary>
        /// Sums the journaled records and the entries of all six indexes, and sets up the progress
        /// state that commits use. numRecsCurrentlyBeingDistributed is captured after the journal
        /// lists alone, while the percent total also includes the index counts. The running counter
        /// goes back to zero so that CommitDilutionsData reports progress from 0 again.
        /// </summary>
        internal long TotalRecords()
        {
            long total = 0;
            if (journalPriceList != null)
                total += journalPriceList.Count;

            if (journalDilutionList != null)
                total += journalDilutionList.Count;

            if (journalICHList != null)
                total += journalICHList.Count;

            // Snapshot taken before the index counts are added, so this field holds only the
            // journal record count.
            numRecsCurrentlyBeingDistributed = total;

            if (assetIdx != null)
                total += assetIdx.Count;

            if (assetBlockIdx != null)
                total += assetBlockIdx.Count;

            if (ICHIdx != null)
                total += ICHIdx.Count;

            if (ICHBlockIdx != null)
                total += ICHBlockIdx.Count;

            if (dilutionIdx != null)
                total += dilutionIdx.Count;

            if (dilutionBlockIdx != null)
                total += dilutionBlockIdx.Count;

            // CommitDilutionsData divides by this value when it computes its progress percentage.
            numRecsCurrentlyBeingDistributed_PercentTotal = total;
            currentRecsCurrentlyBeingDistributed = 0;
            return total;
        }

        internal long TotalPriceICHDilutionRecords()
        {
            long total = 0;
            if (journalPriceList != null)
                total += journalPriceList.Count;

            if (journalDilutionList != null)
                total += journalDilutionList.Count;

            if (journalICHList != null)
                total += journalICHList.Count;
            return total;
        }

        /// <summary>
        /// Builds a status line from the counts of the three journal lists.
        /// </summary>
        internal string TotalRecordsString()
        {
            return "Price records " + journalPriceList.Count.ToString() + " Dilution records: " + journalDilutionList.Count.ToString() + " ICH records: " + journalICHList.Count.ToString();
        }

        /// <summary>
        /// Counts weekdays from the start to the end date, excluding the start day and including
        /// the end day. Sunday is renumbered from 0 to 7, so Monday to Sunday run 1 to 7 and
        /// Saturday and Sunday are the two highest values. Whole weeks add 5 each, and the
        /// remaining partial week is clamped so that weekend days add nothing. Example: Monday (1)
        /// to the Friday of the same week (5), span 4 days, gives 0 + max(min(6,6)-1,0) - 1 = 4.
        /// Friday (5) to the next Monday (1), span 3 days, takes the second formula: 0 +
        /// min(1+6-5,5) - 1 = 1.
        /// </summary>
        internal static int Weekdays(DateTime dtmStart, DateTime dtmEnd)
        {
            int iStart = ((int)dtmStart.DayOfWeek == 0) ? 7 : (int)dtmStart.DayOfWeek;
            int iEnd = ((int)dtmEnd.DayOfWeek == 0) ? 7 : (int)dtmEnd.DayOfWeek;
            TimeSpan span = dtmEnd - dtmStart;
            if (iStart <= iEnd)
                return span.Days / 7 * 5 + Math.Max(Math.Min(iEnd + 1, 6) - iStart, 0) - 1;
            // This branch handles an end weekday that comes earlier in the week than the start
            // weekday, meaning the range wraps over a weekend.
            return span.Days / 7 * 5 + Math.Min(iEnd + 6 - Math.Min(iStart, 6), 5) - 1;
        }

        #endregion General Functions

        #region Commit Functions

        /// <summary>
        /// Writes every journaled dilution record into the open dilution data file at its block and
        /// offset, then deletes the journal files and clears the in-memory journal. The journal
        /// list and the control file are loaded from disk if memory does not already hold them. It
        /// returns empty when nothing is journaled, and failed only when the journal files cannot
        /// be deleted; in that case the records have already been written and the in-memory journal
        /// is still cleared.
        /// </summary>
        internal CommitResult CommitDilutionsData(ref FileStream cobraDilFs)
        {
            CommitResult bSuccess = CommitResult.ok;
            if (journalDilutionList == null)
            {
                journalDilutionList = new List<RecDilutionByassetId>();
            }
            string dilutionFilePath = NgdbPath + DbName + ".dilutions.data.cobra.journal";

            string transactionFilePath = NgdbPath + DbName + ".transaction.cobra.journal";

            // An empty in-memory journal may still have a journal file left on disk, so that file
            // is deserialized and used instead.
            if (journalDilutionList.Count == 0 && File.Exists(dilutionFilePath) == true)
            {
                using (Stream F = File.Open(dilutionFilePath, FileMode.Open))
                {
                    BinaryFormatter Bf = new BinaryFormatter();
                    journalDilutionList = (List<RecDilutionByassetId>)Bf.Deserialize(F);
                }
            }

            if (journalDilutionList.Count == 0)
            {
                return CommitResult.empty;
            }

            // The control file lists the new blocks that have to be added to the block lists
            // before any record is written into them.
            if (journalControlFile == null && File.Exists(transactionFilePath) == true)
            {
                using (Stream F = File.Open(transactionFilePath, FileMode.Open))
                {
                    BinaryFormatter Bf = new BinaryFormatter();
                    journalControlFile = (JournalDBControlFile)Bf.Deserialize(F);
                }
            }

            int lastassetid = -1;

            RecDilutionIndex ai = null;

            // Blocks for the same asset are expected to come one after another, so the index
            // lookup runs only when the ID changes. For example, IDs 7, 7, 9 give two lookups.
            // When an asset has no dilution index entry, each of its blocks is logged and skipped.
            if (journalControlFile.DilutionBlocks.Count > 0)
            {
                foreach (JournalBlockToAdd JI in journalControlFile.DilutionBlocks)
                {
                    if (lastassetid != JI.ID)
                    {
                        lastassetid = JI.ID;

                        // Retrieve the Asset Index record so we can make calls on it.
                        int aktx = dilutionIdx.FindDilutionIndex(new RecDilutionIndex(lastassetid));
                        ai = null;
                        if (aktx >= 0 && aktx < dilutionIdx.Count)
                            ai = dilutionIdx[aktx];

                        // Records which asset is being extended and restarts its block pointer at
                        // zero before new blocks are added.
                        this.lastassetId = lastassetid;
                        this.lastBlockIndexPointer = 0;
                    }
                    if (ai != null)
                    {
                        RecDilution rI = new RecDilution();
                        rI.Exdate = JI.StartDate;

                        // Adds an empty block to the end of this asset's dilution block list. The
                        // record positions in the journal depend on these blocks existing.
                        workingblock = AddEmptyBlockToEndOfDilutionBlockList(ai);
                    }
                    else
                    {
                        if (LogLine != null)
                            LogLine("No asset found CommitDilutionData (adding new price blocks) : " + lastassetid.ToString());
                    }
                }
            }
            lastassetid = -1;
            ai = null;
            string FilePath = NgdbPath + DbName + ".dilutions.data.cobra";

            try
            {
                // Marks the data file to be left out of content indexing. Any failure is ignored
                // because the flag has no effect on the data.
                File.SetAttributes(FilePath, File.GetAttributes(FilePath) | FileAttributes.NotContentIndexed);
            }
            catch
            {
            }

            // Starts at -1 so that the first record always causes a seek.
            long newpos = -1;
            long filesize = cobraDilFs.Length;
            foreach (RecDilutionByassetId RI in journalDilutionList)
            {
                currentRecsCurrentlyBeingDistributed++;

                // Progress is measured against the total set by TotalRecords. For example, record
                // 50 of a total of 200 gives 25. The event fires only when the whole percentage
                // changes.
                int percent = (int)((currentRecsCurrentlyBeingDistributed * 100) / numRecsCurrentlyBeingDistributed_PercentTotal);
                if (lastpercent != percent)
                {
                    lastpercent = percent;
                    if (ProgressChanged != null)
                        ProgressChanged(0, percent);
                }

                // Find how far we are into the file, where this data should go.
                long bytestoRecord = (long)RI.BlockNr * (long)globs.DilutionBlockSize;
                // The byte position is the block number times the block size plus the record's
                // offset inside that block. For example, with a block size of 4096 bytes, BlockNr
                // 3 and Offset 80 give byte 12368.
                bytestoRecord += RI.Offset;

                // Fill a byte buffer with the recordback
                byte[] arr = new byte[globs.DilutionRecSize];
                // Pins the buffer so that Marshal can copy the record struct straight into it. The
                // finally block always frees the pin, even when the write throws.
                GCHandle Gch = GCHandle.Alloc(arr, GCHandleType.Pinned);
                try
                {
                // The record is serialized as exactly DilutionRecSize bytes, so the struct layout
                // has to match the record size in the file.
                Marshal.StructureToPtr(RI.BaseRec, Gch.AddrOfPinnedObject(), true);

                // Writes a record back to the database,at a 'bytestogo' offset in to the file.
                if (bytestoRecord != newpos)
                    cobraDilFs.Seek(bytestoRecord, SeekOrigin.Begin);

                cobraDilFs.Write(arr, 0, globs.DilutionRecSize);

                // Remembers where the write ended. A record that starts exactly there, such as the
                // next slot in the same block, is written without another seek.
                newpos = cobraDilFs.Position;
                }
                finally
                {
                    // Free the data
                    Gch.Free();
                }
            }
            // Flushes before the journal files are deleted, so the journal is removed only after
            // the data has been pushed to the file.
            cobraDilFs.Flush();

            try
            {
                File.Delete(dilutionFilePath);
                File.Delete(transactionFilePath);
            }
            catch (Exception ex)
            {
                if (LogLine != null)
                    LogLine(ex.ToString());
                if (LogLine != null)
                    LogLine("Error deleting dilution journal files");
                bSuccess = CommitResult.failed;
            }
            // Clears the pending blocks, records and ID lookup even when the deletion failed, so
            // the same records are not applied again in this session.
            journalControlFile.DilutionBlocks = new List<JournalBlockToAdd>();
            journalDilutionList = new List<RecDilutionByassetId>();
            journalDilIdDict.Clear();

            return bSuccess;
        }

        #endregion Commit Functions

        #region Cobra Database Functions

        /// <summary>
        /// The lock state is always reported as OK.
        /// </summary>
        private CobraLockState checkCobraLockState()
        {
            return CobraLockState.OK;
        }

        /// <summary>
        /// Loads all the indexes and works out the database paths for price, dilution and ICH.
        /// </summary>
        internal bool loadCobraAllIndexes()
        {
            // Loads the indexes in read-write mode, which includes the block indexes needed for
            // commits.
            return loadCobraAllIndexes(false);
        }

        /// <summary>
        /// Stamps every asset index entry with the current UTC time and writes the whole asset
        /// index back to disk.
        /// </summary>
        internal void UpdateAILastUpdatedToNow()
        {
            foreach (RecAssetIndex ai in assetIdx)
            {
                ai.LastUpdated = DateTime.UtcNow;
            }

            assetIdx.Save(NgdbPath + DbName);
        }

        /// <summary>
        /// Same as above, but it stamps the history-or-dilution timestamp instead of LastUpdated.
        /// </summary>
        internal void UpdateAILastUpdatedHistoryOrDilutionToNow()
        {
            foreach (RecAssetIndex ai in assetIdx)
            {
                ai.LastUpdatedHistoryOrDilution = DateTime.UtcNow;
            }

            assetIdx.Save(NgdbPath + DbName);
        }

        /// <summary>
        /// Sets up all file paths, replaces every index with an empty one, and then checks that the
        /// three data files exist. It then loads the asset, dilution and ICH indexes, plus the
        /// three block indexes unless the database is read-only. Any missing file or load failure
        /// is logged and returns false, leaving whatever indexes were loaded so far. Timing is
        /// logged only when loading succeeds.
        /// </summary>
        internal bool loadCobraAllIndexes(bool dbReadOnly, int schemaVersion = -1)
        {
            bool bSuccess = true;

            Stopwatch sw = Stopwatch.StartNew();
            // Make sure constants are initialized

            if (globs == null)
                globs = new Globs(CobraBlockSize.small);

            // Work out paths
            string myPath = System.IO.Path.Combine(NgdbPath, DbName);
            // The paths are set before the existence checks, so they are available even when
            // loading fails.
            cobraPriceDBPath = System.IO.Path.Combine(NgdbPath, DbName + pricefileextension);
            cobraDilutionsDBPath = System.IO.Path.Combine(NgdbPath, DbName + dilutionfileextension);
            cobraICHDBPath = System.IO.Path.Combine(NgdbPath, DbName + ichfileextension);

            cobraControlPath = System.IO.Path.Combine(NgdbPath, DbName + ".control.cobra");
            cobraLatestPriceDBPath = System.IO.Path.Combine(NgdbPath, DbName + latestpriceunadjustedextension);

            // Init Indexes
            assetIdx = new ListAssetIndex();
            dilutionIdx = new ListDilutionIndex();
            ICHIdx = new ListICHIndex();
            // Each block index is tagged with the database it belongs to, so all three can load
            // from the same base path.
            assetBlockIdx = new ListBlockIndex(DbNameList.Price);
            dilutionBlockIdx = new ListBlockIndex(DbNameList.Dilutions);
            ICHBlockIdx = new ListBlockIndex(DbNameList.ICH);

            // Checked after the indexes are reset, so a false return leaves empty indexes rather
            // than the ones from an earlier load.
            if (File.Exists(cobraPriceDBPath) == false)
            {
                AppendToDBLog(cobraPriceDBPath + " does not exist");
                return false;
            }
            if (File.Exists(cobraDilutionsDBPath) == false)
            {
                AppendToDBLog(cobraDilutionsDBPath + " does not exist");
                return false;
            }
            if (File.Exists(cobraICHDBPath) == false)
            {
                AppendToDBLog(cobraICHDBPath + " does not exist");
                return false;
            }

            // Load all indexes
            try
            {
                // Load the asset index
                assetIdx.Load(myPath);
            }
            catch (Exception ex)
            {
                AppendToDBLog("Problem loading asset index " + ex.Message);
                return false;
            }

            try
            {
                // Load the dilution index
                dilutionIdx.Load(myPath);
            }
            catch (Exception ex)
            {
                AppendToDBLog("Problem loading dilution index " + ex.Message);
                return false;
            }

            try
            {
                // Load the ICH assetindex
                ICHIdx.Load(myPath);
            }
            catch (Exception ex)
            {
                AppendToDBLog("Problem loading ICH index " + ex.Message);
                return false;
            }
            // The block indexes say where free and used blocks lie in the data files, and only
            // commits use them. Read-only opens skip them to load faster.
            if (dbReadOnly == false)
            {
                // Load the blockindexes for the data files. We only need this for committing back to the DB
                try
                {
                    assetBlockIdx.Load(myPath);
                    dilutionBlockIdx.Load(myPath);
                    ICHBlockIdx.Load(myPath);
                }
                catch (Exception ex)
                {
                    AppendToDBLog("Problem loading asset/dilution/ICH block indexes " + ex.Message);
                    return false;
                }
            }
            sw.Stop();
            AppendToDBLog("Index loading of " + DbName + " took " + sw.ElapsedMilliseconds.ToString() + "ms");
            return bSuccess;
        }

        /// <summary>
        /// Returns the per-ex-date dilution and dividend factors for one asset under the requested
        /// adjustment type.
        /// </summary>
        internal SortedList<DateTime, RecDilDividendFactor> getRawCobraDilutions(int assetId, AdjustmentType AdjType)
        {
            return getCobraDilutionDividendList(assetId, AdjType);
        }

        /// <summary>
        /// Extracts historical membership periods from ICH table
        /// </summary>
        internal List<(DateTime, DateTime)> processCobraICHTable2(int assetId, int indexassetId)
        {
            List<(DateTime, DateTime)> membershipPeriods = new List<(DateTime, DateTime)>();

            // Check if this ticker is even listed as an ICH in this database
            if (ICHIdx == null)
                return membershipPeriods;
            if (ICHIdx.FindICHObject(new RecICHIndex(assetId)) == null)
                return membershipPeriods;

            // Retrieve the ICH table
            SortedList<DateTime, RecICH> ichRecords = new SortedList<DateTime, RecICH>();
            ichRecords = getCobraICHList(assetId, indexassetId);
            // getCobraICHList already keeps only normal records for this index, with one record
            // per start date.
            if (ichRecords.Count == 0)
                return membershipPeriods;

            // Setup the parameters to interate thru ichRecords        
            int startindex = 0;
            DateTime timefirstday = ichRecords.ElementAt(startindex).Value.StartDate.DateTime;
            DateTime timelastday;
            if (ichRecords.ElementAt(startindex).Value.EndDate.raw == UInt64.MaxValue)
                timelastday = DateTime.UtcNow.AddDays(1); // this rule follows the historic CSI / CQG method
            else
                timelastday = ichRecords.ElementAt(startindex).Value.EndDate.DateTime;

            int howmany = ichRecords.Count;

            // Iterate thru the ichList, no dates are skipped
            for (int i = startindex; i < howmany; i++, startindex++)
            {
                timefirstday = ichRecords.ElementAt(i).Value.StartDate.DateTime;
                if (ichRecords.ElementAt(i).Value.EndDate.raw == UInt64.MaxValue)
                {
                    timelastday = DateTime.UtcNow.AddDays(1); // this rule follows the historic CSI / CQG method
                }
                else
                {
                    timelastday = ichRecords.ElementAt(i).Value.EndDate.DateTime;
                }

                // add date range to membershipPeriods list
                membershipPeriods.Add((timefirstday, timelastday));
            }

            return membershipPeriods;
        }

        /// <summary>
        /// Sets each result's Value to 1 when its date falls inside one of the asset's membership
        /// periods for the index, and to 0 otherwise. Every result gets 0 when the asset has no ICH
        /// data. The dates in results must be in ascending order, because the period pointer only
        /// moves forward. For example, with periods [10,20] and [30,open], date 25 moves past the
        /// first period, falls before 30 and gets 0, and date 35 gets 1.
        /// </summary>
        internal void processCobraICHTable(int assetId, int indexassetId, ref List<RecIndicator> results)
        {
            if (ICHIdx == null)
            {
                for (int i = 0; i < results.Count; i++)
                {
                    results[i].Value = 0;
                }
                return;
            }
            if (ICHIdx.FindICHObject(new RecICHIndex(assetId)) == null)
            {
                for (int i = 0; i < results.Count; i++)
                {
                    results[i].Value = 0;
                }
                return;
            }

            // An empty results list is returned unchanged without reading the ICH file.
            if (results.Count > 0)
            {
                SortedList<DateTime, RecICH> ichRecords = new SortedList<DateTime, RecICH>();
                ichRecords = getCobraICHList(assetId, indexassetId);

                if (ichRecords.Count == 0)
                {
                    for (int i = 0; i < results.Count; i++)
                    {
                        results[i].Value = 0;
                    }
                    return;
                }
                    
                int startindex = 0;
                DateTime timefirstday = ichRecords.ElementAt(startindex).Value.StartDate.DateTime;
                DateTime timelastday;
                if (ichRecords.ElementAt(startindex).Value.EndDate.raw == UInt64.MaxValue)
                    timelastday = DateTime.UtcNow.AddDays(1); // this rule follows the historic CSI / CQG method
                else
                    timelastday = ichRecords.ElementAt(startindex).Value.EndDate.DateTime;

                // The last period is never skipped, so dates after every period are tested against
                // it and get 0.
                int lastelement = ichRecords.Count - 1;
                int dateindex = 0;
                while (dateindex < results.Count)
                {
                    timefirstday = ichRecords.ElementAt(startindex).Value.StartDate.DateTime;
                    if (ichRecords.ElementAt(startindex).Value.EndDate.raw == UInt64.MaxValue)
                    {
                        timelastday = DateTime.UtcNow.AddDays(1); // this rule follows the historic CSI / CQG method
                    }
                    else
                    {
                        timelastday = ichRecords.ElementAt(startindex).Value.EndDate.DateTime;
                    }

                    // Moves to later periods while the current date lies past the current period's
                    // end. Dates that fall in a gap between periods stop at the next period and
                    // then fail its start-date test.
                    while ((startindex < lastelement) && (results[dateindex].Date > timelastday))
                    {
                        startindex++;
                        timefirstday = ichRecords.ElementAt(startindex).Value.StartDate.DateTime;
                        if (ichRecords.ElementAt(startindex).Value.EndDate.raw == UInt64.MaxValue)
                        {
                            timelastday = DateTime.UtcNow.AddDays(1); // this rule follows the historic CSI / CQG method
                        }
                        else
                        {
                            timelastday = ichRecords.ElementAt(startindex).Value.EndDate.DateTime;
                        }
                    }
                    // Both ends of the period are inclusive.
                    if ((results[dateindex].Date >= timefirstday) && (results[dateindex].Date <= timelastday))
                        results[dateindex].Value = 1;
                    else
                        results[dateindex].Value = 0;

                    dateindex++;
                }
            }
        }

        /// <summary>
        /// Builds a map from asset ID to the last dilution record read for that asset, taken from
        /// the end of its block reads. Assets with no blocks or no records are left out.
        /// SortedList.Add throws if two index entries carry the same asset ID.
        /// </summary>
        private SortedList<int, RecDilDividendFactor> getRawCobraLastDilutionsAdded()
        {
            ListDilution liD;

            SortedList<int, RecDilDividendFactor> dil = new SortedList<int, RecDilDividendFactor>();

            if (dilutionIdx == null)
                return dil;

            System.IO.FileStream cobraDilFs;
            using (cobraDilFs = new FileStream(cobraDilutionsDBPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                foreach (RecDilutionIndex dili in dilutionIdx)
                {
                    // The list is created again for each asset, so records never carry over
                    // between assets.
                    liD = new ListDilution(dili.assetId, -1);

                    if (dili != null && dili.Blox.Count > 0)
                    {
                        // Correct number of blocks has been extracted, now run thru them, and extract the data into the Price List.
                        int ii = (int)dili.Blox.Count;
                        for (int i = 0; i < ii; i++)
                        {
                            RecBlockIndex BI = dili.Blox[i];

                            readDilutionBlockUnsafe(BI, ref liD, ref cobraDilFs);
                        }
                        if (liD.Count > 0)
                        {
                            RecDilDividendFactor dilfactorentry = new RecDilDividendFactor();
                            dilfactorentry.assetId = dili.assetId;
                            dilfactorentry.dilFactorPrice = liD[liD.Count - 1].DilFact;
                            dilfactorentry.exDate = liD[liD.Count - 1].Exdate.DateTime;
                            dilfactorentry.SpecialDistribution = liD[liD.Count - 1].SpecialDistribution;
                            dilfactorentry.TotalDistribution = liD[liD.Count - 1].TotalDistribution;
                            dil.Add(dilfactorentry.assetId, dilfactorentry);
                        }
                    }
                }
            }
            return dil;
        }

        /// <summary>
        /// Reads every dilution record of the asset and merges the normal records with nonzero
        /// factors into one entry per ex-date. Records before minStartDate are dropped. Each entry
        /// starts with factors of 1, and every qualifying record on that date multiplies its factor
        /// in. A backward pass then sets the cumulative factors and scales the distribution
        /// amounts.
        /// </summary>
        private SortedList<DateTime, RecDilDividendFactor> getCobraDilutionDividendList(int assetId, AdjustmentType AdjType)
        {
            ListDilution liD;

            SortedList<DateTime, RecDilDividendFactor> divsandfacs = new SortedList<DateTime, RecDilDividendFactor>();

            if (dilutionIdx == null)
                return divsandfacs;

            // The map is empty when the asset has no dilution index entry.
            RecDilutionIndex dili = dilutionIdx.FindDilutionObject(new RecDilutionIndex(assetId));

            if (dili == null)
                return divsandfacs;

            liD = new ListDilution(assetId, -1);

            System.IO.FileStream cobraDilFs;
            using (cobraDilFs = new FileStream(cobraDilutionsDBPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (dili != null)
                {
                    if (dili.Blox.Count > 0)
                    {
                        // Correct number of blocks has been extracted, now run thru them, and extract the data into the Price List.
                        int ii = (int)dili.Blox.Count;
                        for (int i = 0; i < ii; i++)
                        {
                            RecBlockIndex BI = dili.Blox[i];
                            readDilutionBlockUnsafe(BI, ref liD, ref cobraDilFs);
                        }
                    }
                }
            }

            // if conversions and special dividends or spin offs will need fixing here
            foreach (RecDilution dil in liD)
            {
                if (dil.Exdate.DateTime < minStartDate)
                    continue;


                // Skips deleted or otherwise non-normal records, and records whose factor is 0,
                // because a 0 factor would zero every cumulative product before it.
                if ((dil.Exdate.RecordStatus == (int)RecordStatus.Normal) && (dil.DilFact != 0) && (dil.TrDilFact != 0))
                {
                    RecDilDividendFactor rec = null;
                    // Several records can share an ex-date, so the existing entry is reused and
                    // their factors are multiplied together.
                    if (divsandfacs.ContainsKey(dil.Exdate.DateTime) == true)
                        rec = divsandfacs[dil.Exdate.DateTime];
                    else
                    {
                        rec = new RecDilDividendFactor();
                        rec.exDate = dil.Exdate.DateTime;
                        rec.entitleDate = dil.Entitledate.DateTime;
                        rec.dilFactorPrice = 1;
                        rec.dilFactorVolume = 1;
                        rec.cumdilFactorPrice = 1;
                        rec.cumdilFactorVolume = 1;
                        rec.TotalDistribution = 0;
                        rec.SpecialDistribution = 0;
                    }

                    // DilType 50 is a spin off
                    if ((dil.DilType == 50) && (dil.TrDilFact != 1))
                    {
                        // TrDilFact is the cash value, and DilFact is the ratio (which we are not currently taking into account)
                        rec.SpecialDistribution = dil.SpecialDistribution;
                        rec.TotalDistribution = dil.TotalDistribution;
                        rec.OrdinaryDistribution = rec.TotalDistribution - rec.SpecialDistribution;
                    }

                    // DilType 9 is a cash dividend
                    if (dil.DilType == 9)
                    {
                        // That adjustment ratio must be applied without condition to all price/volume data prior to the ex-date of the dividend
                        // CSI/CQG do this as well
                        // Means that the data is always adjusted back once a cash dividend is added to the Total price
                        rec.dilFactorPrice *= dil.DilFact;
                    }
                    else
                    {
                        switch (AdjType)
                        {
                            case AdjustmentType.None:
                                break;
                            // Capitalisation uses only types below 50, so spin-offs are left out.
                            // CapitalAndIncome adds type 50, and CapitalAndIncome2 uses TrDilFact
                            // instead of DilFact.
                            case AdjustmentType.Capitalisation:
                                if (dil.DilType < 50)
                                {
                                    rec.dilFactorPrice *= dil.DilFact;
                                    rec.dilFactorVolume *= dil.DilFact;
                                }
                                break;
                            case AdjustmentType.CapitalAndIncome:
                                if (dil.DilType <= 50)
                                {
                                    rec.dilFactorPrice *= dil.DilFact;
                                    rec.dilFactorVolume *= dil.DilFact;
                                }
                                break;
                            case AdjustmentType.CapitalAndIncome2:
                                if (dil.DilType <= 50)
                                {
                                    rec.dilFactorPrice *= dil.TrDilFact;
                                    rec.dilFactorVolume *= dil.TrDilFact;
                                }
                                break;
                        }
                    }
                    // Stored by ex-date; an entry that is already present is replaced by the same
                    // object after being updated.
                    divsandfacs[rec.exDate] = rec;
                }
            }

            if (divsandfacs.Count > 0)
            {
                double cumulativedilFactorPrice = 1;
                double cumulativedilFactorVolume = 1;

                // Walks from the newest ex-date to the oldest, so each entry's cumulative factor
                // is the product of its own factor and those of all later entries. For example,
                // price factors 0.9, 1 and 0.5 from oldest to newest give cumulative factors 0.45,
                // 0.5 and 0.5.
                for (int ii = divsandfacs.Count - 1; ii >= 0; ii--)
                {
                    cumulativedilFactorPrice *= divsandfacs.Values[ii].dilFactorPrice;
                    cumulativedilFactorVolume *= divsandfacs.Values[ii].dilFactorVolume;
                    divsandfacs.Values[ii].cumdilFactorPrice = cumulativedilFactorPrice;
                    divsandfacs.Values[ii].cumdilFactorVolume = cumulativedilFactorVolume;

                    // special treatment for the Spin Off Special Dividends
                    divsandfacs.Values[ii].TotalDistribution *= divsandfacs.Values[ii].cumdilFactorPrice;
                    divsandfacs.Values[ii].SpecialDistribution *= divsandfacs.Values[ii].cumdilFactorPrice;
                    divsandfacs.Values[ii].OrdinaryDistribution *= divsandfacs.Values[ii].cumdilFactorPrice;
                }
            }

            return divsandfacs;
        }

        /// <summary>
        /// Lists each distinct index ID found in the asset's normal ICH records, in the order the
        /// records were read. The ICH file is opened even when the asset has no index entry, and
        /// the list is then empty.
        /// </summary>
        private List<int> getCobraICHindexassetIds(int assetId)
        {
            List<int> uniqueindexassetIds = new List<int>();

            RecICHIndex ich = ICHIdx.FindICHObject(new RecICHIndex(assetId));

            // If true then we have a record of this item being an ICH company
            ListICH RIL = new ListICH(assetId, -1);

            System.IO.FileStream cobraICHFs;
            using (cobraICHFs = new FileStream(cobraICHDBPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (ich != null)
                {
                    if (ich.Blox.Count > 0)
                    {
                        // Correct number of blocks has been extracted, now run thru them, and extract the data into the Price List.
                        int ii = (int)ich.Blox.Count;
                        for (int i = 0; i < ii; i++)
                        {
                            RecBlockIndex BI = ich.Blox[i];

                            // Each block read appends its records to RIL.
                            readICHBlockUnsafe(BI, ref RIL, ref cobraICHFs);
                        }
                    }
                }
            }

            foreach (RecICH ri in RIL)
            {
                // Dump records that aren't required
                if (ri.StartDate.RecordStatus != (int)RecordStatus.Normal)
                    continue;

                if (uniqueindexassetIds.Contains(ri.IndexAssetId) == false)
                    uniqueindexassetIds.Add(ri.IndexAssetId);
            }
            return uniqueindexassetIds;
        }


        /// <summary>
        /// Reads all ICH records of the asset, keeps the normal ones for the given index, and sorts
        /// them by start date. When two records share a start date, the one with the later end date
        /// is kept. An asset with no ICH index entry gives an empty list.
        /// </summary>
        private SortedList<DateTime, RecICH> getCobraICHList(int assetId, int indexassetId)
        {
            SortedList<DateTime, RecICH> ichfound = new SortedList<DateTime, RecICH>();

            RecICHIndex ich = ICHIdx.FindICHObject(new RecICHIndex(assetId));

            // If true then we have a record of this item being an ICH company
            ListICH RIL = new ListICH(assetId, -1);

            System.IO.FileStream cobraICHFs;
            using (cobraICHFs = new FileStream(cobraICHDBPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (ich != null)
                {
                    if (ich.Blox.Count > 0)
                    {
                        // Correct number of blocks has been extracted, now run thru them, and extract the data into the Price List.
                        int ii = (int)ich.Blox.Count;
                        for (int i = 0; i < ii; i++)
                        {
                            RecBlockIndex BI = ich.Blox[i];

                            readICHBlockUnsafe(BI, ref RIL, ref cobraICHFs);
                        }
                    }
                }
            }

            foreach (RecICH ri in RIL)
            {
                // Dump records that aren't required
                if (ri.StartDate.RecordStatus != (int)RecordStatus.Normal)
                    continue;

                if (ri.IndexAssetId != indexassetId)
                    continue;

                // For example, two records both starting on day 10 and ending on days 20 and 40
                // end up as a single entry ending on day 40.
                if (ichfound.ContainsKey(ri.StartDate.DateTime) == false)
                    ichfound[ri.StartDate.DateTime] = ri;
                else
                    if (ichfound[ri.StartDate.DateTime].EndDate < ri.EndDate)
                    ichfound[ri.StartDate.DateTime] = ri;
            }

            return ichfound;
        }
        #endregion Cobra Database Functions
    }
}
