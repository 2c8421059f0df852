using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace EllaRel.DataAccess
{
    /// <summary>
    /// High level code responsible for storing changed ctadata into cobra files
    /// Called from the state machine when the data is sent to the storage
    /// databases
    /// </summary>
    public partial class DBBase
    {
        #region Local_Data_Dilutions
        /// <summary>
        /// Saves the dilution index list to disk, for a database at this location
        /// </summary>
        internal bool CommitDilutionIndex()
        {
            //exit if there is nothing to save
            if (TotalDilutionRecords() == 0)
                return true;
            
            // All index and data file names share this base path built from the database folder
            // and name.
            string fiba         = System.IO.Path.Combine(this.NgdbPath,this.DbName);
            string fidxIndex    = fiba + ".dilutions.index.cobra";
            string fidxBlockIndex = fiba + ".dilutions.bloxindex.cobra";
            string fidb           = fiba + ".dilutions.data.cobra";

            //remove content index attribute
            try
            {
                System.IO.FileAttributes atts = System.IO.File.GetAttributes(fidxIndex);
                System.IO.File.SetAttributes(fidxIndex, atts | System.IO.FileAttributes.NotContentIndexed);
            }
            catch
            {

            }
            try
            {
                System.IO.FileAttributes atts = System.IO.File.GetAttributes(fidxBlockIndex);
                System.IO.File.SetAttributes(fidxBlockIndex, atts | System.IO.FileAttributes.NotContentIndexed);
            }
            catch
            {

            }
            try
            {
                System.IO.FileAttributes atts = System.IO.File.GetAttributes(fidb);
                System.IO.File.SetAttributes(fidb, atts | System.IO.FileAttributes.NotContentIndexed);
            }
            catch
            {

            }

            // A missing index returns false after the attributes are set but before anything is
            // saved.
            if (dilutionIdx == null)
                return false;

            // The handler is attached only for the duration of the save, so progress from later
            // saves is not reported through it twice.
            dilutionIdx.ProgressIncremented     += SaveIndex_ProgressIncremented;
            dilutionIdx.Save(fiba);//get the index to save itself to file
            dilutionIdx.ProgressIncremented     -= SaveIndex_ProgressIncremented;

            if(dilutionBlockIdx == null)
                return false;

            dilutionBlockIdx.ProgressIncremented    += SaveIndex_ProgressIncremented;
            dilutionBlockIdx.Save(fiba);
            dilutionBlockIdx.ProgressIncremented    -= SaveIndex_ProgressIncremented;

            return true;

        }
        /// <summary>
        /// Writes both dilution index lists with a ".journal" suffix instead of replacing the main
        /// index files. No progress events are hooked here.
        /// </summary>
        internal bool FlushDilutionIndexToJournal()
        {
            //exit if there is nothing to save
            if (TotalDilutionRecords() == 0)
                return true;

            string fiba         = System.IO.Path.Combine(this.NgdbPath,this.DbName);

            if (dilutionIdx == null)
                return false;

            // If the block index is missing, the index journal has already been written and false
            // is returned.
            dilutionIdx.Save(fiba,".journal");

            if (dilutionBlockIdx == null)
                return false;

            dilutionBlockIdx.Save(fiba,".journal");

            return true;
        }
#endregion
        #region Local_Data_ICH
        /// <summary>
        /// Saves the ich index list to disk, for a database at this location
        /// </summary>
        internal bool CommitICHIndex()
        {
            //exit if there is nothing to save
            if (TotalICHRecords() == 0)
                return true;

            string fiba         = System.IO.Path.Combine(this.NgdbPath,this.DbName);
            string fix          = fiba + ".ich.index.cobra";
            string fixx         = fiba + ".ich.bloxindex.cobra";
            string fid          = fiba + ".ich.data.cobra";

            //remove content index attribute
            try
            {
                System.IO.FileAttributes atts = System.IO.File.GetAttributes(fix);
                System.IO.File.SetAttributes(fix, atts | System.IO.FileAttributes.NotContentIndexed);
            }
            catch
            {

            }
            try
            {
                System.IO.FileAttributes atts = System.IO.File.GetAttributes(fixx);
                System.IO.File.SetAttributes(fixx, atts | System.IO.FileAttributes.NotContentIndexed);
            }
            catch
            {

            }
            try
            {
                System.IO.FileAttributes atts = System.IO.File.GetAttributes(fid);
                System.IO.File.SetAttributes(fid, atts | System.IO.FileAttributes.NotContentIndexed);
            }
            catch
            {

            }

            if (ICHIdx == null)
                return false;

            ICHIdx.ProgressIncremented += SaveIndex_ProgressIncremented;
            ICHIdx.Save(fiba);//get the index to save itself to file
            ICHIdx.ProgressIncremented -= SaveIndex_ProgressIncremented;

            if(ICHBlockIdx == null)
                return false;

            ICHBlockIdx.ProgressIncremented += SaveIndex_ProgressIncremented;
            ICHBlockIdx.Save(fiba);
            ICHBlockIdx.ProgressIncremented -= SaveIndex_ProgressIncremented;

            return true;
        }
        /// <summary>
        /// This is the intraday counterpart of the dilution journal flush and uses the same
        /// ".journal" suffix.
        /// </summary>
        internal bool FlushICHIndexToJournal()
        {
            //exit if there is nothing to save
            if (TotalICHRecords() == 0)
                return true;

            string fiba         = System.IO.Path.Combine(this.NgdbPath,this.DbName);

            if (ICHIdx == null)
                return false;

            ICHIdx.Save(fiba,".journal");

            if(ICHBlockIdx == null)
                return false;

            ICHBlockIdx.Save(fiba,".journal");

            return true;
        }
        /// <summary>
        /// writes the current dilution journal to disk, this journal gets accumulated during a testrun
        /// </summary>
        internal int WriteDilutionJournalToDisk()
        {
            int result = 0;
            //exit if there is nothing to save
            if (TotalDilutionRecords() == 0)
                return result;

            if (journalDilutionList != null && journalDilutionList.Count > 0)
            {//sort it by position in the file, so this can be later quickly transfered to the main cobra files
                // Sorting by block, then offset, then update time puts records in file order, and
                // rewrites of the same slot end with the newest one, which is written last.
                journalDilutionList.Sort(delegate (RecDilutionByassetId p1, RecDilutionByassetId p2)
                {
                    int c = p1.BlockNr.CompareTo(p2.BlockNr);
                    if (c == 0)
                    {
                        c = p1.Offset.CompareTo(p2.Offset);
                        if (c == 0)
                        {
                            c = p1.Lastupdated.CompareTo(p2.Lastupdated);
                        }
                    }
                    return c;
                });


                // Only an IOException is turned into -1; any other failure during serialisation
                // propagates to the caller.
                try
                {
                    // The name is formed by plain concatenation, so NgdbPath must end with a
                    // separator. FileMode.Create replaces any earlier journal.
                    using (Stream fstreamdbw = File.Open(NgdbPath + DbName + ".dilutions.data.cobra.journal", FileMode.Create))
                    {
                        BinaryFormatter bffw = new BinaryFormatter();
                        bffw.Serialize(fstreamdbw, journalDilutionList);
                    }
                    result = journalDilutionList.Count;
                }
                catch (IOException)
                {
                    result = -1;
                }
            }
            else
            {
                // An empty or missing list is reported as -1 even though the record total was
                // non-zero, so callers see it as a failure rather than as nothing to save.
                result = -1;
            }

            // The shared transaction journal is written only after the data journal succeeded, and
            // it is overwritten by whichever of the price, intraday or dilution writers runs last.
            if (result > 0)
            {
                // With no control file loaded the count from the data journal is returned and no
                // transaction journal is written.
                if (journalControlFile != null)
                {
                    try
                    {
                        using (Stream fstreamdbC = File.Open(NgdbPath + DbName + ".transaction.cobra.journal", FileMode.Create))
                        {
                            BinaryFormatter bffC = new BinaryFormatter();
                            bffC.Serialize(fstreamdbC, journalControlFile);
                        }
                        result = journalDilutionList.Count;
                    }
                    catch (IOException)
                    {
                        result = -1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// writes the current intraday journal to disk, this journal gets accumulated during a testrun
        /// </summary>
        internal int WriteICHJournalToDisk()
        {
            int result = 0;
            //exit if there is nothing to save
            if (TotalICHRecords() == 0)
                return result;

            if (journalICHList != null && journalICHList.Count > 0)
            {//sort it by position in the file, so this can be later quickly transfered to the main cobra files
                // Same ordering as the dilution journal: block, then offset, then update time, so
                // the newest write to a slot lands last.
                journalICHList.Sort(delegate (RecICHByassetId p1, RecICHByassetId p2)
                {
                    int c = p1.BlockNr.CompareTo(p2.BlockNr);
                    if (c == 0)
                    {
                        c = p1.Offset.CompareTo(p2.Offset);
                        if (c == 0)
                        {
                            c = p1.Lastupdated.CompareTo(p2.Lastupdated);
                        }
                    }
                    return c;
                });

                try
                {
                    using (Stream fstreamdbw = File.Open(NgdbPath + DbName + ".ich.data.cobra.journal", FileMode.Create))
                    {
                        BinaryFormatter bffw = new BinaryFormatter();
                        bffw.Serialize(fstreamdbw, journalICHList);
                    }
                    result = journalICHList.Count;
                }
                catch (IOException)
                {
                    result = -1;
                }
            }
            else
            {
                result = -1;
            }

            if (result > 0)
            {
                if (journalControlFile != null)
                {
                    try
                    {
                        using (Stream fstreamdbC = File.Open(NgdbPath + DbName + ".transaction.cobra.journal", FileMode.Create))
                        {
                            BinaryFormatter bffC = new BinaryFormatter();
                            bffC.Serialize(fstreamdbC, journalControlFile);
                        }
                        result = journalICHList.Count;
                    }
                    catch (IOException)
                    {
                        result = -1;
                    }
                }
            }

            return result;
        }
#endregion
        #region workingpagefile

        /// <summary>
        /// starts the commit by creating cache files for any updates made during the 
        /// update commit process. The idea of these cache files is to speed up the later
        /// task of writing these records to disk. The blocks are loaded from start to end into these
        /// files and iterating all records in order is a way of optimising the writing to disk
        /// </summary>
        /// <param name="workingblock"></param>
        /// <param name="ai"></param>
        /// <returns>false if the file couldn't be opened</returns>
        private bool startTransactionWorkingPriceDataBlock(RecBlockIndex workingblock, RecAssetIndex ai)
        {
            return startTransactionWorkingDataBlock(workingblock, ai, "price");
        }
        private bool startTransactionWorkingDilutionDataBlock(RecBlockIndex workingblock, RecAssetIndex ai)
        {
            return startTransactionWorkingDataBlock(workingblock, ai, "dilution");
        }

        /// <summary>
        /// starts the commit by creating cache files for any updates made during the 
        /// update commit process. The idea of these cache files is to speed up the later
        /// task of writing these records to disk. The blocks are loaded from start to end into these
        /// files and iterating all records in order is a way of optimising the writing to disk
        /// </summary>
        /// <param name="workingblock"></param>
        /// <param name="ai"></param>
        /// <param name="tablename">usually 'price' or 'dilutions'</param>
        /// <returns>false if the file couldn't be opened</returns>
        private bool startTransactionWorkingDataBlock(RecBlockIndex workingblock, RecAssetIndex ai, string tablename)
        {

            //lol, local db would be better in terms of performace, but there was that one time where an admin left the drive with only 20gb 
            //free, free space is not a good idea in beta 2.0 its necessary 
            string cachedir = string.Format("{0}_cache\\", NgdbPath);
            // A failure to create the directory is reported as false rather than thrown.
            if (!System.IO.Directory.Exists(cachedir))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(cachedir);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
        private bool commitWorkingPriceDataBlock(RecAssetIndex ai)
        {
            return commitWorkingDataBlock(ai, "price");
        }
        private bool commitWorkingDilutionDataBlock(RecAssetIndex ai)
        {
            return commitWorkingDataBlock(ai, "dilution");
        }

        /// <summary>
        /// this function finalises the update to the block cache pages. that contain where
        /// the records are stored from open to close
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="tablename">usually 'price'</param>
        /// <returns>whether the commit was successful</returns>
        private bool commitWorkingDataBlock(RecAssetIndex ai, string tablename)
        {

            string cachedir = string.Format("{0}_cache\\", NgdbPath);
            // Committing a working block means removing its cache and control files. A file that
            // is absent counts as already committed.
            if (File.Exists(System.IO.Path.Combine(cachedir, string.Format("_cache.{0}.{1}.bloc", DbName, tablename))))
            {
                try
                {
                    File.Delete(System.IO.Path.Combine(cachedir, string.Format("_cache.{0}.{1}.bloc", DbName, tablename)));
                }
                catch
                {
                    System.Console.WriteLine("Unable to commit (delete) " + DbName + "(" + tablename + ") Bloc Data file");
                    AppendToDBLog("Unable to commit (delete) " + DbName + "(" + tablename + ") Bloc Data file");
                    return false;
                }
            }
            // If the block file was deleted but this delete fails, false is returned with the
            // block file already gone.
            if (File.Exists(System.IO.Path.Combine(cachedir, string.Format("_cache.{0}.{1}.control", DbName, tablename))))
            {
                try
                {
                    File.Delete(System.IO.Path.Combine(cachedir, string.Format("_cache.{0}.{1}.control", DbName, tablename)));
                }
                catch
                {
                    System.Console.WriteLine("Unable to commit (delete) " + DbName + "(" + tablename + ") block control file file");
                    AppendToDBLog("Unable to commit (delete) " + DbName + "(" + tablename + ") block control file file");
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region workingprice


        /// <summary>
        /// writes the current price journal to disk, this journal gets accumulated during a testrun
        /// </summary>
        internal int WritePriceJournalToDisk()
        {
            int result = 0;
            //exit if there is nothing to save
            if (TotalPriceRecords() == 0)
                return result;

            if (journalPriceList != null && journalPriceList.Count > 0)
            {
                //lets just clean up any duplicates where backfilling has occurred
                //dictionaries and sortedlists have both been tested to see whcih was faster
                //1000000recs approx 2 secs
                 Dictionary<int, SortedDictionary<DateTime, RecPriceByassetId>> uniquePriceDict = new Dictionary<int, SortedDictionary<DateTime, RecPriceByassetId>>();
                foreach (RecPriceByassetId item in journalPriceList)
                {
                    if (!uniquePriceDict.ContainsKey(item.AssetId))
                    {

                        uniquePriceDict.Add(item.AssetId, new SortedDictionary<DateTime, RecPriceByassetId>());
                    }
                    // Keyed by asset and then by date, so a later record for the same asset and
                    // date overwrites an earlier one; only the last one in list order survives.
                    uniquePriceDict[item.AssetId][item.BaseRec.Jd.DateTime] = item;
                }

                // The list is rebuilt from the deduplicated map, so the count returned later is
                // the number of unique asset and date pairs, not the number originally buffered.
                journalPriceList = new List<RecPriceByassetId>();
                foreach (int aid in uniquePriceDict.Keys)
                {
                    foreach (DateTime dte in uniquePriceDict[aid].Keys)
                    {
                        journalPriceList.Add(uniquePriceDict[aid][dte]);
                    }

                }

                //sort it by position in the file, so this can be later quickly transfered to the main cobra files
                journalPriceList.Sort(
                    delegate (RecPriceByassetId p1, RecPriceByassetId p2)
                    {
                        int c = p1.Blocknumber.CompareTo(p2.Blocknumber);
                        if (c == 0)
                        {
                            c = p1.BaseRec.Jd.CompareTo(p2.BaseRec.Jd);
                            if (c == 0)
                            {
                                c = p1.Lastupdated.CompareTo(p2.Lastupdated);
                            }
                        }
                        return c;
                    }
                );




                try
                {
                    using (Stream fstreamdbw = File.Open(NgdbPath + DbName + ".price.data.cobra.journal", FileMode.Create))
                    {
                        BinaryFormatter bffw = new BinaryFormatter();
                        bffw.Serialize(fstreamdbw, journalPriceList);
                        // The flush happens before the stream is disposed, so the journal is
                        // complete when the count is returned.
                        fstreamdbw.Flush();
                    }
                    result = journalPriceList.Count;
                }
                catch (IOException)
                {
                    result = -1;
                }
            }
            else
            {
                result = -1;
            }

            if (result > 0)
            {
                if (journalControlFile != null)
                {
                    try
                    {
                        using (Stream fstreamdbC = File.Open(NgdbPath + DbName + ".transaction.cobra.journal", FileMode.Create))
                        {
                            BinaryFormatter bffC = new BinaryFormatter();
                            bffC.Serialize(fstreamdbC, journalControlFile);
                        }
                        result = journalPriceList.Count;
                    }
                    catch (IOException)
                    {
                        result = -1;
                    }
                }
            }

            return result;
        }
        #endregion

        #region commitprice



        /// <summary>
        /// committ the journalist to cobra
        /// </summary>
        internal CommitResult CommitICHData(ref FileStream cobraICHFs)
        {


            CommitResult result = CommitResult.ok;
            if (journalICHList == null)
                journalICHList = new List<RecICHByassetId>();

            string fijICH = NgdbPath + DbName + ".ich.data.cobra.journal";
            string fijCTL = NgdbPath + DbName + ".transaction.cobra.journal";

            // The in-memory journal wins; the file is read back only when nothing is buffered,
            // such as after a restart.
            if (journalICHList.Count == 0 && File.Exists(fijICH))
            {
                using (Stream fstreamdbR = File.Open(fijICH, FileMode.Open))
                {
                    BinaryFormatter bff = new BinaryFormatter();
                    journalICHList = (List<RecICHByassetId>)bff.Deserialize(fstreamdbR);
                }
            }
            // Returning here leaves any existing control journal on disk untouched.
            if (journalICHList.Count == 0)
            {
                return CommitResult.empty;
            }

            // The control file is loaded only when none is in memory. It is dereferenced below
            // without a further null check, so a journal list with no control file and no control
            // journal throws there.
            if (journalControlFile == null && File.Exists(fijCTL))
            {
                using (Stream fstreamdbR = File.Open(fijCTL, FileMode.Open))
                {
                    BinaryFormatter bff = new BinaryFormatter();
                    journalControlFile = (JournalDBControlFile)bff.Deserialize(fstreamdbR);
                }
            }

            int curId = -1;
            RecICHIndex curListAsset = null;

            #region add additional ich blocks if needed|i would assume most cases this has to happen
            
            // New intraday blocks must be appended to the index before records are written, since
            // journal entries may point at block numbers those additions create.
            if (journalControlFile.ICHBlocks.Count > 0)
            {
                foreach (var item in journalControlFile.ICHBlocks)
                {
                    // Control entries are grouped by ID, so the index lookup and the reset of the
                    // last asset and block pointer happen only when the ID changes.
                    if (curId != item.ID)
                    {
                        curId = item.ID;
                        curListAsset = ICHIdx.FindICHObject(new RecICHIndex(curId));
                        lastassetId = curId;
                        lastBlockIndexPointer = 0;
                    }
                    // Blocks for an asset no longer in the index are skipped and only logged.
                    if (curListAsset != null) //assets get deleted in testing a lot
                    {
                        RecICH tmp;
                        tmp = new RecICH();
                        tmp.StartDate = item.StartDate;

                        this.workingblock = AddBlockToEndOfICHBlockList(tmp, curListAsset);
                    }
                    else
                    {
                        if (LogLine != null)
                            LogLine.Invoke("No asset found CommitICHData (adding new price blocks) : " + curId.ToString());
                    }
                }
            }
            #endregion
            #region this adds in the logic to map journal items to the DB
            
            curId = -1;
            curListAsset = null;

            string ICHfile = NgdbPath + DbName + ".ich.data.cobra";
            try
            {
                FileAttributes atts = File.GetAttributes(ICHfile);
                File.SetAttributes(ICHfile, atts | FileAttributes.NotContentIndexed);
            }
            catch
            {
            }

            long fslen = cobraICHFs.Length;
            long lastposition = -1;

            // Records are written in journal order, so the sort done when the journal was written
            // decides which value ends up in a slot written more than once.
            foreach (var item in journalICHList)
            {
                currentRecsCurrentlyBeingDistributed++;

                // Progress is shared with the other commit steps through the running counters, and
                // is reported only when the whole percentage changes. The total must be non-zero
                // or this division throws.
                int percentdone = (int)((currentRecsCurrentlyBeingDistributed * 100) / numRecsCurrentlyBeingDistributed_PercentTotal);
                if (lastpercent != percentdone)
                {
                    lastpercent = percentdone;
                    if (ProgressChanged != null)
                        ProgressChanged.Invoke(0, percentdone);
                }

                // The record's byte position is its block start plus its offset inside the block,
                // worked in long so large block numbers cannot overflow int. For example block 3
                // with a block size of 4096 and offset 40 lands at byte 12328.
                long position = ((long)item.BlockNr) * globs.ICHBlockSize + ((long)item.Offset);
                // Each record is marshalled into a pinned buffer exactly ICHRecSize bytes long,
                // and those bytes are written verbatim into the data file.
                byte[] tmp = new byte[globs.ICHRecSize];
                GCHandle pinnedPacketLen = GCHandle.Alloc(tmp, GCHandleType.Pinned);
                try
                {
                // copy the struct to the locked array
                Marshal.StructureToPtr(item.BaseRec, pinnedPacketLen.AddrOfPinnedObject(), true);

                // The journal is sorted by block then offset, so consecutive records are often
                // adjacent; the seek is skipped when the stream already sits where the previous
                // write ended.
                if (position != lastposition)
                {
                    cobraICHFs.Seek(position, SeekOrigin.Begin);
                }
                //try to write it to disk
                cobraICHFs.Write(tmp, 0, globs.ICHRecSize);
                // The position after the write is kept so the next record can reuse it without
                // seeking.
                lastposition = cobraICHFs.Position;
                }
                finally
                {
                    pinnedPacketLen.Free();
                }
            }

            // The data is flushed before the journals are deleted, so the journal files stay on
            // disk until the records have reached the stream.
            cobraICHFs.Flush();


            //clean up the journal lists
            try
            {
                // If deleting either journal fails, the records are already written but the result
                // is failed, and the in-memory journals are still cleared below.
                System.IO.File.Delete(fijICH);
                System.IO.File.Delete(fijCTL);
            }
            catch (Exception ex)
            {
                if (LogLine != null)
                    LogLine.Invoke(ex.ToString());
                if (LogLine != null)
                    LogLine.Invoke("Error deleting ICH journal files");
                result = CommitResult.failed;
            }

            // The in-memory journal state is reset even when deleting the files failed, so a retry
            // in this session reads the journals back from disk.
            journalControlFile.ICHBlocks = new List<JournalBlockToAdd>();
            journalICHList = new List<RecICHByassetId>();
            journalIchIdDict.Clear();

            #endregion
            return result;
        }

        /// <summary>
        /// committ the journalist to cobra
        /// </summary>
        /// <param name="cobraPriceFs"></param>
        internal CommitResult CommitPriceData(ref FileStream cobraPriceFs)
        {
            CommitResult result = CommitResult.ok;
            if (journalPriceList == null)
                journalPriceList = new List<RecPriceByassetId>();

            string fijPrice = NgdbPath + DbName + ".price.data.cobra.journal";
            string fijCTL = NgdbPath + DbName + ".transaction.cobra.journal";

            // As with intraday data, a journal file is read only when nothing is buffered in
            // memory.
            if (journalPriceList.Count == 0 && File.Exists(fijPrice))
            {
                using (Stream fstreamdbR = File.Open(fijPrice, FileMode.Open))
                {
                    BinaryFormatter bff = new BinaryFormatter();
                    journalPriceList = (List<RecPriceByassetId>)bff.Deserialize(fstreamdbR);
                }
            }
            if (journalPriceList.Count == 0)
            {
                return CommitResult.empty;
            }

            // The same control file is shared with the intraday commit, which may already have
            // loaded it or deleted its journal.
            if (journalControlFile == null && File.Exists(fijCTL))
            {
                using (Stream fstreamdbR = File.Open(fijCTL, FileMode.Open))
                {
                    BinaryFormatter bff = new BinaryFormatter();
                    journalControlFile = (JournalDBControlFile)bff.Deserialize(fstreamdbR);
                }
            }

            int curId = -1;
            RecAssetIndex curListAsset = null;
            #region this is the section that iterates all records for a particular asset and writes it to the correct file pos

            long fslen = cobraPriceFs.Length;
            curId = -1;
            curListAsset = null;


            string Pricefile = NgdbPath + DbName + ".price.data.cobra";
            try
            {
                FileAttributes atts = File.GetAttributes(Pricefile);
                File.SetAttributes(Pricefile, atts | FileAttributes.NotContentIndexed);
            }
            catch
            {
            }

            long recsREptd = 0;

            foreach (RecPriceByassetId item in journalPriceList)
            {
                recsREptd++;

                currentRecsCurrentlyBeingDistributed++;

                int percentdone = (int)((currentRecsCurrentlyBeingDistributed * 100) / numRecsCurrentlyBeingDistributed_PercentTotal);
                if (lastpercent != percentdone)
                {
                    lastpercent = percentdone;
                    if (ProgressChanged != null)
                        ProgressChanged.Invoke(0, percentdone);
                }
                // The journal is grouped by asset after deduplication, so the index lookup runs
                // once per asset. An asset missing from the index leaves curListAsset null, and
                // its records are skipped.
                if (curId != item.AssetId)
                {
                    curId = item.AssetId;

                    int inc = assetIdx.FindAssetIndex(new RecAssetIndex(curId));
                    curListAsset = null;
                    if (inc >= 0 && inc < assetIdx.Count)
                    {
                        curListAsset = assetIdx[inc];
                    }
                }
                if (curListAsset != null)
                {
                    CobraDateTimeRecordstatus djd = item.BaseRec.Jd;
                    for (int i = 0; i < curListAsset.Blox.Count; i++)
                    {
                        // Only the first block whose date range holds the record's date receives
                        // it; a record matching no block is silently left out of the data file.
                        if (curListAsset.Blox[i].Fjd <= djd
                            && curListAsset.Blox[i].Ljd >= djd)
                        {

                            long blockposition = ((long)curListAsset.Blox[i].BlockNr) * globs.PriceBlockSize;
                            CobraDateTimeRecordstatus tmpdate = curListAsset.Blox[i].Fjd;
                            // The slot inside a block is the weekday count from the block's first
                            // date to the record's date, times the record size. A record two
                            // weekdays after the block start, with a record size of 32, goes 64
                            // bytes past the block start.
                            long position = ((long)Weekdays(tmpdate.DateTime, item.BaseRec.Jd.DateTime)) * ((long)globs.PriceRecSize);
                            long pos = blockposition + position;
                            byte[] tmp = new byte[globs.PriceRecSize];
                            GCHandle pinnedPacketLen = GCHandle.Alloc(tmp, GCHandleType.Pinned);
                            try
                            {
                            // copy the struct to the locked array
                            Marshal.StructureToPtr(item.BaseRec, pinnedPacketLen.AddrOfPinnedObject(), true);
                            // Every price record seeks before writing, because positions are
                            // derived from dates rather than from consecutive offsets.
                            cobraPriceFs.Seek(pos, SeekOrigin.Begin);
                            //try to write it to disk
                            cobraPriceFs.Write(tmp, 0, globs.PriceRecSize);
                            }
                            finally
                            {
                                pinnedPacketLen.Free();
                            }
                            break;
                        }
                    }
                }
            }

            if (LogLine != null)
                LogLine.Invoke("Flushing Cobra DB");
            // The data is flushed before the journals are removed, so a failure during the writes
            // leaves the journals available for a retry.
            cobraPriceFs.Flush();


            //clean up the journal lists
            try
            {
                System.IO.File.Delete(fijPrice);
                System.IO.File.Delete(fijCTL);
            }
            catch (Exception ex)
            {
                if (LogLine != null)
                    LogLine.Invoke(ex.ToString());
                if (LogLine != null)
                    LogLine.Invoke("Error deleting price jourmal files");
                result = CommitResult.failed;
            }

            // Only the price block list and the price journal are reset here; the intraday lists
            // are left unchanged.
            journalControlFile.PriceBlocks = new List<JournalBlockToAdd>();
            journalPriceList = new List<RecPriceByassetId>();

            #endregion
            return result;
        }

        #endregion

    }
}
