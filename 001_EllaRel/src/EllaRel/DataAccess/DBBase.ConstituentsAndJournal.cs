/*
 * Serves dividend, index-membership and dividend-info reads, and queues price, dilution and ICH
 * records into in-memory journals against block-indexed storage. The dividend-yield path walks a
 * year-long window of dividend entitlements over a price series fetched from about a year before
 * the requested dates. The index paths resolve an index name to an asset id through HICDict,
 * retrying once with spelling fixes. Each journal writer first finds or creates the asset's index
 * entry, then finds or allocates a block slot, then appends the record to a journal list, sharing
 * assetIdx, dilutionIdx, ICHIdx, the block index lists, lastBlockIndexPointer and
 * workingai/workingblock.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Data.Common;
using System.Data.SQLite; //Nuget: System.Data.SQLite.Core;

using System.Text.RegularExpressions;

namespace EllaRel.DataAccess
{
    public partial class DBBase
    {
#pragma warning disable 0067
        #region events
        internal event AddLogLineEventHandler LogLine;
        /// <summary>
        /// Raised with code 100 and a message when a journal write cannot get an index block; the
        /// write then returns false.
        /// </summary>
        internal event ErrorThrownEventHandler ErrorThrown;
        internal event ProgressChangedEventHandler ProgressChanged;
        #endregion
#pragma warning restore 0067

        #region GetDividendYieldTimeSeries
        /// <summary>
        /// Returns the valid dates between startDate and endDate, and sets each date's Value to 100
        /// times the ordinary distributions entitled in roughly the preceding year, divided by that
        /// day's close. Dates with no matching price record, or with a close of zero or less, keep
        /// the value GetValidDates gave them. The window scan uses two indexes that only move
        /// forward, so it needs the dividend list in ascending entitleDate order.
        /// </summary>
        internal (OperationResult, List<RecIndicator>) GetDividendYieldTimeSeries(int assetId,
            DateTime startDate, DateTime endDate, PaddingType paddingSetting, int limit = -1)
        {
            //get all valid dates between dates requested. Need these dates or the framework might have dates on 
            //days where we don't have the actual data and will ALWAYS use the padding option requested. 
            (OperationResult pResult, List<RecIndicator> basePriceList) = GetValidDates(assetId,
                startDate, endDate, paddingSetting, -1);

            // A failed date lookup returns its result with an empty list, not null.
            if (pResult.IsSuccess() == false)
                return (pResult, new List<RecIndicator>());

            // No valid dates: nothing to compute, so this is still a success.
            if (basePriceList.Count == 0)
                return (OperationResult.Success, basePriceList);


            List<RecOHLC>? basePriceList2 = new List<RecOHLC>();
            // The list is enumerated as key/value pairs and only the values are kept.
            var dilDivList = getCobraDilutionDividendList(assetId, AdjustmentType.DividendAdjustedOnly);
            //cleanup. not trusting Cobra on this one. we only count Dividends, only if DivdendFactor>= 0d
            List<RecDilDividendFactor> dilDivList2 = new List<RecDilDividendFactor>();
            foreach (var dil in dilDivList)
            {
                // Negative distributions are dropped; a zero distribution is kept but adds nothing
                // to the sum.
                if (dil.Value.OrdinaryDistribution >= 0d)
                    dilDivList2.Add(dil.Value);
            }
            // Without any dividends, the dates are returned with the values GetValidDates set.
            if (dilDivList2.Count == 0)
                return (OperationResult.Success, basePriceList);

            //get all prices starting one year earlier.

            basePriceList2 = new List<RecOHLC>();
            // Fetching prices from 393 days before the first date lets the loop below run through
            // a full year of earlier price dates. This moves both window indexes into place before
            // the first requested date is reached.
            DateTime earlierdate = basePriceList[0].Date.AddDays(-393); //allow for latent entitlement dates
            // The Close values from this price list are the divisors of the yield; its dates drive
            // the loop.
            var (pResult2, basePricelist2) = this.GetData(assetId, earlierdate, basePriceList[basePriceList.Count - 1].Date,
                            paddingSetting, AdjustmentType.DividendAdjustedOnly, -1, true, false);
            pResult = pResult2;
            basePriceList2 = basePricelist2;

            // indpriceidx walks the requested dates, dilfactor_forwards_idx marks the first
            // dividend still inside the window, and dilfactor_backwards_idx ends up one past the
            // last dividend entitled on or before the current price date.
            int indpriceidx = 0;
            int dilfactor_forwards_idx = 0;
            int dilfactor_backwards_idx = 0;
            double divsum = 0d;

            for (int priceidx = 0; priceidx < basePriceList2.Count; priceidx++)
            {
                // Dividends entitled more than 392 days before the price date leave the window.
                DateTime divdateminus1ywhenoldestpricerecordinyearlookbackperiod = basePriceList2[priceidx].Date.AddDays(-392); 
                while (dilfactor_forwards_idx < dilDivList2.Count &&
                    dilDivList2[dilfactor_forwards_idx].entitleDate < divdateminus1ywhenoldestpricerecordinyearlookbackperiod)
                {
                    dilfactor_forwards_idx++;
                }

                // Each dividend whose entitlement has now been reached enters the window. Entry
                // also tightens the window start to 337 days back, so a year-old dividend drops
                // out as soon as its successor arrives. For a price date of 2021-06-30, the normal
                // cutoff is 2020-06-03; when a new dividend enters, it becomes 2020-07-28, so a
                // dividend entitled 2020-07-15 is no longer counted.
                while (dilfactor_backwards_idx < dilDivList2.Count &&
                        dilDivList2[dilfactor_backwards_idx].entitleDate <= basePriceList2[priceidx].Date)
                {
                    dilfactor_backwards_idx++;

                    DateTime divdateminus1ywhenlatestpricerecordinyearlookbackperiod = basePriceList2[priceidx].Date.AddDays(-337);// allowing 4 - 5 weeks of latence - 365 days = 12*28 + 29
                    while (dilfactor_forwards_idx < dilDivList2.Count && dilDivList2[dilfactor_forwards_idx].entitleDate < divdateminus1ywhenlatestpricerecordinyearlookbackperiod)
                    {
                        dilfactor_forwards_idx++;
                    }
                }
                // Recomputed from scratch for every price date, from the current window bounds.
                divsum = 0d;
                // The upper bound is inclusive and can equal the list count or point at a future
                // dividend. The check inside the loop skips both cases.
                for (int dilfactor_idx = dilfactor_forwards_idx;
                    dilfactor_idx <= dilfactor_backwards_idx;
                    dilfactor_idx++)
                {
                    if (dilfactor_idx < dilDivList2.Count && dilDivList2[dilfactor_idx].entitleDate <= basePriceList2[priceidx].Date)
                    {
                        divsum += dilDivList2[dilfactor_idx].OrdinaryDistribution;
                    }
                }

                // The requested dates are a subset of the price dates, both ascending, so this
                // index only moves forward. It stops at the last element rather than running past
                // the end.
                while (basePriceList[indpriceidx].Date < basePriceList2[priceidx].Date &&
                        indpriceidx < basePriceList.Count - 1)
                {
                    indpriceidx++;
                }

                // Only dates present in both lists get a yield. Example: a dividend sum of 2.4
                // over a close of 60 gives 100 × 2.4 / 60 = 4.0.
                if (basePriceList[indpriceidx].Date == basePriceList2[priceidx].Date)
                {
                    // A close of zero or less would divide by zero or give a meaningless yield, so
                    // the value is left as it was.
                    if (basePriceList2[priceidx].Close > 0f)
                    {
                        basePriceList[indpriceidx].Value = 100d * divsum / basePriceList2[priceidx].Close;
                    }
                }
                // With a positive limit, only the most recent `limit` entries are kept; a limit of
                // zero or less keeps all.
                if (limit > 0 && basePriceList.Count > limit)
                {
                    basePriceList.RemoveRange(0, basePriceList.Count - limit);
                }
            }
            return (OperationResult.Success, basePriceList);

            }
        #endregion

        #region Simple Interfaces for Indicator data
        /// <summary>
        /// Converts the plain dates to CobraDateTimeRecordstatus and asks for dividend-adjusted
        /// values with no padding.
        /// </summary>
        internal (OperationResult, List<RecIndicator>) GetDividendTimeSeries(
            int assetId, DateTime startDate, DateTime endDate)
        {
            var s = new CobraDateTimeRecordstatus(startDate);
            var e = new CobraDateTimeRecordstatus(endDate);
            return GetDividendTimeSeries(assetId, s, e, AdjustmentType.DividendAdjustedOnly, PaddingType.NoPadding);
        }
        #endregion

        #region Dividend time series info
        /// <summary>
        /// Reads dividend rows for all assets between the two dates under a shared database lock.
        /// It returns DatabaseNotAvailableTemporary with an empty list if the lock cannot be taken.
        /// </summary>
        internal (OperationResult, List<DividendInfo>) GetDividendInfoAllAssets(DateTime startDate, DateTime endDate)
        {
            List<DividendInfo> dividendInfo = new List<DividendInfo>();

            if (getASharedLock() == false)
            {
                AppendToDBLog("GetDividendInfo: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, dividendInfo);
            }

            // The query runs only when dbPriceCon is null; otherwise an empty list is returned
            // with Success.
            if (dbPriceCon == null)
            {
                try
                {
                    SQLiteCommand? cmd;
                    cmd = new SQLiteCommand(getDividendInfoByDateAllAssets, dbCoreCon);
                    cmd.Parameters.Add(new SQLiteParameter(DbType.Int64));
                    cmd.Parameters.Add(new SQLiteParameter(DbType.Int64));
                    // Dates go to the query as OLE Automation day numbers of the date part, e.g.
                    // 2020-01-01 becomes 43831.
                    cmd.Parameters[0].Value = startDate.Date.ToOADate();
                    cmd.Parameters[1].Value = endDate.Date.ToOADate();

                    Pelsalia.Tools.NGTable tbl = new Pelsalia.Tools.NGTable(cmd);

                    // NGTable is read as a cursor: read the current row's fields, then Next, until
                    // EOF.
                    while (tbl.EOF == false)
                    {
                        // Column 5 holds the asset id and is passed first. Columns 1 and 4 are
                        // read as nullable fields.
                        DividendInfo di = new DividendInfo(
                                tbl.FieldAsInteger(5),
                                tbl.FieldAsDateTime(0),
                                tbl.FieldNAsDateTime(1),
                                tbl.FieldAsDouble(2),
                                tbl.FieldAsDouble(3),
                                tbl.FieldNAsInteger(4));
                        dividendInfo.Add(di);
                        tbl.Next();
                    }
                    tbl.Close();
                }
                catch { }
            }
            // Reached on every path after the lock was taken, including after an exception, so the
            // shared lock is always given back.
            releaseLock();
            return (OperationResult.Success, dividendInfo);
        }
        #endregion

        #region GetWLExecutableRange
        /// <summary>
        /// Returns the date ranges during which assetId belongs to the named index. It needs HIC
        /// privileges, and returns ErrorAccessingItem when the name resolves to no index.
        /// </summary>
        internal (OperationResult, List<(DateTime, DateTime)>) GetWLExecutableRange(int assetId, string indexName)
        {
            var results = new List<(DateTime, DateTime)>();
            if (CheckHICPrivs() == false)
                return (OperationResult.AccessDenied, results);
            int tgtassetid = GetIndexAssetId(indexName);
            if (tgtassetid == 0)
                return (OperationResult.ErrorAccessingItem, results);
            // Index asset id 32 on any database other than NDA is reported as one range from
            // DateTime.MinValue to DateTime.MaxValue, without reading the ICH table.
            if (tgtassetid == 32)
            {
                if (DB != Database.NDA)
                {
                    results.Add((DateTime.MinValue, DateTime.MaxValue));
                    return (OperationResult.Success, results);
                }
            }

            // Each entry from processCobraICHTable2 contributes its first two items as one range.
            foreach (var entry in processCobraICHTable2(assetId, tgtassetid))
                results.Add((entry.Item1, entry.Item2));
            return (OperationResult.Success, results);
        }
        #endregion

        #region Index names
        /// <summary>
        /// TryGetValue leaves indexAssetId at 0 when the name is missing, so 0 means "not found"
        /// for callers.
        /// </summary>
        private int GetIndexAssetId(string indexName)
        {
            int indexAssetId;
            HICDict.TryGetValue(indexName, out indexAssetId);
            if (indexAssetId == 0)
            {
                //retry with the common spelling variants corrected and remember the alias
                string fixedName = FixIndexNameTypos(indexName);
                // A corrected name that resolves is stored under the caller's spelling, so the
                // next lookup of that spelling hits directly. Writes go through _hicLock.
                HICDict.TryGetValue(fixedName, out indexAssetId);
                if (indexAssetId > 0)
                {
                    lock (_hicLock)
                    {
                        HICDict[indexName] = HICDict[fixedName];
                    }
                }
            }
            return indexAssetId;
        }

        /// <summary>
        /// Rewrites known spelling variants of index names in order, then trims. For example,
        /// "S&amp;P TSX Composite Current &amp; Past" becomes "S&amp;P/TSX Composite". Only the
        /// replacements given RegexOptions.IgnoreCase ignore case, so "NASDAQ 100" is left
        /// unchanged.
        /// </summary>
        private static string FixIndexNameTypos(string index)
        {
            index = Regex.Replace(index, " Current & Past", "", RegexOptions.IgnoreCase);
            index = Regex.Replace(index, "S&P TSX", "S&P/TSX");
            index = Regex.Replace(index, "S&P ASX", "S&P/ASX");
            index = Regex.Replace(index, "Nasdaq 100", "Nasdaq-100");
            index = Regex.Replace(index, "Nasdaq 150", "Nasdaq-150");
            index = Regex.Replace(index, "Nasdaq 200", "Nasdaq-200");
            index = Regex.Replace(index, "LargeCap", "Large Cap", RegexOptions.IgnoreCase);
            index = Regex.Replace(index, "MidCap", "Mid Cap", RegexOptions.IgnoreCase);
            index = Regex.Replace(index, "SmallCap", "Small Cap", RegexOptions.IgnoreCase);
            index = Regex.Replace(index, "MicroCap", "Micro Cap", RegexOptions.IgnoreCase);
            index = Regex.Replace(index, "SuperComposite", "Super Composite", RegexOptions.IgnoreCase);
            // Removing " Current & Past" can leave edge whitespace, which the trim clears.
            index = index.Trim();
            return index;
        }
        #endregion

        #region GetIndexConstituentTimeSeries

        /// <summary>
        /// Gets the requested data from the Database
        /// </summary>
        /// <param name="assetId">Which Asset you want data for</param>
        /// <param name="indexName">Which Index you want data for</param>
        /// <returns>List of Constituent Indicators</returns>
        internal (OperationResult, List<RecIndicator>) GetIndexConstituentTimeSeries(int assetId, string indexName,
            List<RecIndicator> results)
        {
            // Fills Value in the caller's results list in place, with the list's dates unchanged.
            int tgtassetid = GetIndexAssetId(indexName);

            // For index 32, every database outside this list marks every date as a member (Value
            // 1), without reading the ICH table.
            if (tgtassetid == 32 &&
                DB != Database.NDA && DB != Database.JPN && DB != Database.ASX && DB != Database.TWN &&
                DB != Database.USIndices && DB != Database.USDelisted && DB != Database.CAN &&
                DB != Database.CANDelisted && DB != Database.ASXDelisted && DB != Database.TWNDelisted &&
                DB != Database.JPNDelisted)
            {
                for (int x = 0; x < results.Count; x++)
                    results[x].Value = 1;
                return (OperationResult.Success, results);
            }

            // The privilege check runs before the not-found check. Without privileges, an unknown
            // index (id 0) therefore also returns Success with all zeros instead of IndexNotFound.
            if (tgtassetid != 32 && CheckHICPrivs() == false)
            {
                for (int x = 0; x < results.Count; x++)
                    results[x].Value = 0d;
                return (OperationResult.Success, results);
            }


            // An unknown index zeroes the values but returns null as the list, with IndexNotFound
            // and the name in the message.
            if (tgtassetid == 0)
            {
                for (int x = 0; x < results.Count; x++)
                    results[x].Value = 0d;
                OperationResult result = OperationResult.IndexNotFound;
                result.ErrorMessage = indexName + " not found";
                return (result, null);
            }

            // SQLITE
            processCobraICHTable(assetId, tgtassetid, ref results);

            return (OperationResult.Success, results);
        }
        #endregion

        #region GetWLEventDataPoints
        /// <summary>
        /// Combines the asset's fundamentals data points with a "Capital Event" point, valued 1,
        /// for each price date flagged as a capital event from startDate on.
        /// </summary>
        internal (OperationResult, List<(string, DateTime, double)>) GetWLEventDataPoints(int assetId, DateTime startDate)
        {
            var resultslist = new List<(string, DateTime, double)>();

            // The empty list created above is replaced by the fundamentals list, so capital events
            // are appended after the fundamentals entries.
            resultslist = GetWLFundamentalsData(assetId).Item2;

            //capital events
            var pricedates2 = GetData(assetId, startDate, default, -1, PaddingType.HLS, AdjustmentType.OnlyAdjustCapitalEvents);
            // A placeholder list holding one zero-valued entry per price date is the date grid
            // that GetCapitalEventTimeSeries fills in.
            List<RecIndicator> baseclosenullable2 = new List<RecIndicator>(pricedates2.Item2.Count);
            for (int i = 0; i < pricedates2.Item2.Count; i++)
                baseclosenullable2.Add(new RecIndicator(pricedates2.Item2[i].Date, 0));

            var capevents = this.GetCapitalEventTimeSeries(assetId, baseclosenullable2);
            foreach (var item in capevents.Item2)
            {
                if (item.Value == 1)
                    resultslist.Add(("Capital Event", item.Date, 1));
            }

            return (OperationResult.Success, resultslist);
        }
        #endregion

        #region Record counts
        /// <summary>
        /// Counts records from fRec to lRec inclusive whose RecordStatus is 1 to 14. This is the
        /// same rule WritePriceRecToJournal uses for RexNoPadding.
        /// </summary>
        private int GetUnpaddedRecCount(int fRec, int lRec, ref ListPrice basePriceList)
        {
            int unpaddedCount = 0;
            for (int recIdx = fRec; recIdx <= lRec; recIdx++)
            {
                if (basePriceList[recIdx].Jd.RecordStatus > 0 && basePriceList[recIdx].Jd.RecordStatus < 15)
                    unpaddedCount++;
            }
            return unpaddedCount;
        }
        #endregion

        #region Journal writing
        /// <summary>
        /// Queues a dilution record in the journal under a block number and byte offset. A DilId
        /// already in the journal keeps its slot; otherwise an existing block of the asset is
        /// searched, and a new block is added as a last resort. The journal list keeps every write,
        /// while journalDilIdDict keeps only the latest per DilId.
        /// </summary>
        internal bool WriteDilutionRecToJournal(int assetId, RecDilution rec, long lastupdated)
        {
            // Writing a dilution also stamps the asset's update times, if the asset is already
            // indexed.
            int assetIndexPos = assetIdx.FindAssetIndex(new RecAssetIndex(assetId));
            if (assetIndexPos >= 0 && assetIndexPos < assetIdx.Count)
            {
                RecAssetIndex ai = assetIdx[assetIndexPos];
                ai.LastUpdated = DateTime.UtcNow;
                ai.LastUpdatedHistoryOrDilution = DateTime.UtcNow;
            }

            int dilIndexPos = dilutionIdx.FindDilutionIndex(new RecDilutionIndex(assetId));
            int blockOffset = 0;
            int blockNr = -1;
            RecDilutionIndex di = null;
            if (dilIndexPos >= 0 && dilIndexPos < dilutionIdx.Count)
                di = dilutionIdx[dilIndexPos];

            // A missing entry is inserted at the bitwise complement of the negative position that
            // FindDilutionIndex returned, as the ~ here uses it.
            if (di == null)
            {
                di = new RecDilutionIndex();
                di.assetId = assetId;
                di.DilutionsPopulated = 1;
                dilutionIdx.Insert(~dilIndexPos, di);
            }

            // Without a block list there is nowhere to place the record, so the write is reported
            // and refused.
            if (di.Blox == null)
            {
                AppendToDBLog("*** Couldn't generate Dilution Index Block (NULL)");
                ErrorThrown?.Invoke(100, "Generating Dilution Index block (NULL)");
                return false;
            }

            bool blockFound = false;
            RecBlockIndex block = null;
            // The first block of an asset: the record takes offset 0, and RecCount counts it
            // immediately.
            if (di.Blox.Count == 0)
            {
                block = AddEmptyBlockToEndOfDilutionBlockList(di);
                block.LastUpdated = DateTime.UtcNow.ToOADate();
                block.RecCount++;
                di.Blox.Add(block);
                dilutionBlockIdx.Add(block);
                lastBlockIndexPointer = 0;
                blockOffset = 0;
                blockNr = block.BlockNr;
                blockFound = true;
            }
            else
            {
                block = null;
                //already in the journal: reuse its slot
                if (journalDilIdDict.ContainsKey(rec.DilId))
                {
                    blockFound = true;
                    blockNr = journalDilIdDict[rec.DilId].BlockNr;
                    blockOffset = journalDilIdDict[rec.DilId].Offset;
                }
                if (blockFound == false)
                {
                    blockFound = FindBlockForDilution(ref blockOffset, rec.DilId, ref di, ref block, ref blockNr);
                    if (blockFound)
                        block.LastUpdated = DateTime.UtcNow.ToOADate();
                }
                if (blockFound == false)
                {
                    // Every existing block is full: a new block is appended, and the record takes
                    // its offset 0.
                    block = AddEmptyBlockToEndOfDilutionBlockList(di);
                    block.LastUpdated = DateTime.UtcNow.ToOADate();
                    block.RecCount++;
                    di.Blox.Add(block);
                    dilutionBlockIdx.Add(block);
                    lastBlockIndexPointer = di.Blox.Count - 1;
                    blockOffset = 0;
                    blockNr = block.BlockNr;
                    blockFound = true;
                }
            }

            if (blockFound == false)
            {
                AppendToDBLog("*** Unable to create a block for dilutionid " + rec.DilId.ToString() + " for assetId " + assetId.ToString());
                ErrorThrown?.Invoke(100, "No Dilution block created (NULL)");
                return false;
            }

            // Both entries carry the same block, offset and timestamp. The dictionary overwrites
            // any earlier entry for this DilId.
            journalDilutionList.Add(new RecDilutionByassetId(assetId, blockNr, rec, blockOffset, lastupdated));
            journalDilIdDict[rec.DilId] = new RecDilutionByassetId(assetId, blockNr, rec, blockOffset, lastupdated);
            return true;
        }

        /// <summary>
        /// Two passes over the asset's blocks. First it asks each block whether it already holds
        /// dilutionid, and if so uses that offset. Otherwise it takes the first block with fewer
        /// than DilutionRexPerBlock records, e.g. a block holding 3 records gives offset 3 ×
        /// DilutionRecSize and its count becomes 4. Returns false only when every block is full.
        /// </summary>
        private bool FindBlockForDilution(ref int blockoffset, int dilutionid, ref RecDilutionIndex di, ref RecBlockIndex block, ref int blockNr)
        {
            bool found = false;
            //first look for the dilution id in the existing blocks
            for (int blockIdx = 0; blockIdx < di.Blox.Count; blockIdx++)
            {
                found = FindOffsetForDilutionidInDilutionBlockUnsafe(di.Blox[blockIdx], ref blockoffset, dilutionid, ref block);
                if (found)
                {
                    blockNr = di.Blox[blockIdx].BlockNr;
                    break;
                }
            }
            //otherwise take the first block with room left
            if (found == false)
            {
                for (int blockIdx = 0; blockIdx < di.Blox.Count; blockIdx++)
                {
                    if (found == false && di.Blox[blockIdx].RecCount < globs.DilutionRexPerBlock)
                    {
                        lastBlockIndexPointer = blockIdx;
                        blockoffset = di.Blox[blockIdx].RecCount * globs.DilutionRecSize;
                        di.Blox[blockIdx].RecCount++;
                        block = di.Blox[blockIdx];
                        blockNr = di.Blox[blockIdx].BlockNr;
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Same two-pass search as FindBlockForDilution, using the ICH block lookup, ICHRexPerBlock
        /// and ICHRecSize.
        /// </summary>
        private bool FindBlockForICH(ref int blockoffset, int ichid, ref RecICHIndex di, ref RecBlockIndex block, ref int blockNr)
        {
            bool found = false;
            //first look for the ich id in the existing blocks
            for (int blockIdx = 0; blockIdx < di.Blox.Count; blockIdx++)
            {
                found = FindOffsetForIchidInICHBlockUnsafe(di.Blox[blockIdx], ref blockoffset, ichid, ref block);
                if (found)
                {
                    blockNr = di.Blox[blockIdx].BlockNr;
                    break;
                }
            }
            //otherwise take the first block with room left
            if (found == false)
            {
                for (int blockIdx = 0; blockIdx < di.Blox.Count; blockIdx++)
                {
                    if (found == false && di.Blox[blockIdx].RecCount < globs.ICHRexPerBlock)
                    {
                        lastBlockIndexPointer = blockIdx;
                        blockoffset = di.Blox[blockIdx].RecCount * globs.ICHRecSize;
                        di.Blox[blockIdx].RecCount++;
                        block = di.Blox[blockIdx];
                        blockNr = di.Blox[blockIdx].BlockNr;
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Follows the same steps as WriteDilutionRecToJournal, keyed by IchId and using ICHIdx and
        /// ICHBlockIdx. It leaves the asset's update times unchanged.
        /// </summary>
        internal bool WriteICHRecToJournal(int assetId, RecICH rec, long lastupdated)
        {
            int ichIndexPos = ICHIdx.FindICHIndex(new RecICHIndex(assetId));
            int blockOffset = 0;
            int blockNr = -1;
            RecICHIndex ichIndex = null;
            if (ichIndexPos >= 0 && ichIndexPos < ICHIdx.Count)
                ichIndex = ICHIdx[ichIndexPos];

            if (ichIndex == null)
            {
                ichIndex = new RecICHIndex();
                ichIndex.assetId = assetId;
                ichIndex.IchPopulated = 1;
                // A new ICH index entry goes in at the position encoded by the negative search
                // result, with IchPopulated set to 1.
                ICHIdx.Insert(~ichIndexPos, ichIndex);
            }

            if (ichIndex.Blox == null)
            {
                ErrorThrown?.Invoke(100, "Generating ICH Index block (NULL)");
                return false;
            }

            bool blockFound = false;
            RecBlockIndex block = null;
            if (ichIndex.Blox.Count == 0)
            {
                block = AddBlockToEndOfICHBlockList(rec, ichIndex);
                block.LastUpdated = DateTime.UtcNow.ToOADate();
                block.RecCount++;
                ichIndex.Blox.Add(block);
                ICHBlockIdx.Add(block);
                lastBlockIndexPointer = 0;
                blockOffset = 0;
                blockNr = block.BlockNr;
                blockFound = true;
            }
            else
            {
                block = null;
                //already in the journal: reuse its slot
                if (journalIchIdDict.ContainsKey(rec.IchId))
                {
                    blockFound = true;
                    blockNr = journalIchIdDict[rec.IchId].BlockNr;
                    blockOffset = journalIchIdDict[rec.IchId].Offset;
                }
                if (blockFound == false)
                {
                    blockFound = FindBlockForICH(ref blockOffset, rec.IchId, ref ichIndex, ref block, ref blockNr);
                    if (blockFound)
                        block.LastUpdated = DateTime.UtcNow.ToOADate();
                }
                if (blockFound == false)
                {
                    // No block has room: a new block is appended, the record takes offset 0, and
                    // lastBlockIndexPointer points at the new block.
                    block = AddBlockToEndOfICHBlockList(rec, ichIndex);
                    block.LastUpdated = DateTime.UtcNow.ToOADate();
                    block.RecCount++;
                    ichIndex.Blox.Add(block);
                    ICHBlockIdx.Add(block);
                    blockNr = block.BlockNr;
                    lastBlockIndexPointer = ichIndex.Blox.Count - 1;
                    blockOffset = 0;
                    blockFound = true;
                }
            }

            if (blockFound == false)
            {
                AppendToDBLog("*** Unable to create a block for ichid " + rec.IchId.ToString());
                ErrorThrown?.Invoke(100, "No ICH block created (NULL)");
                return false;
            }

            // The list keeps every write; the dictionary keeps only the latest per IchId.
            journalICHList.Add(new RecICHByassetId(assetId, blockNr, rec, blockOffset, lastupdated));
            journalIchIdDict[rec.IchId] = new RecICHByassetId(assetId, blockNr, rec, blockOffset, lastupdated);
            return true;
        }

        /// <summary>
        /// Queues a price record with the number of the block whose date range covers it, creating
        /// blocks first if none does. Only a missing block list makes it fail; weekend records are
        /// dropped but still reported as success.
        /// </summary>
        internal bool WritePriceRecToJournal(int assetId, RecPrice rec, long lastupdated, bool historyrec = false)
        {
            //weekend records are not stored
            DayOfWeek dayOfWeek = rec.Jd.DateTime.DayOfWeek;
            if (dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday)
                return true;

            int assetIndexPos = assetIdx.FindAssetIndex(new RecAssetIndex(assetId));
            int blockNr = -1;
            RecBlockIndex newBlock = null;
            RecAssetIndex ai = null;
            if (assetIndexPos >= 0 && assetIndexPos < assetIdx.Count)
                ai = assetIdx[assetIndexPos];

            // A first record for an asset seeds its counters from that record: no volume,
            // populated when RecordStatus > 0, and unpadded when RecordStatus is 1 to 14. The
            // index is re-sorted after the append.
            if (ai == null)
            {
                ai = new RecAssetIndex();
                ai.AssetId = assetId;
                ai.LastUpdated = DateTime.UtcNow;
                ai.LastUpdatedHistoryOrDilution = DateTime.UtcNow;
                ai.RexNoPadding = 0;
                ai.RexNoVol = 0;
                ai.RexPopulated = 0;
                if (rec.Vo == 0f)
                    ai.RexNoVol++;
                if (rec.Jd.RecordStatus > 0)
                    ai.RexPopulated++;
                if (rec.Jd.RecordStatus > 0 && rec.Jd.RecordStatus < 15)
                    ai.RexNoPadding++;
                assetIdx.Add(ai);
                assetIdx.SortOnassetId();
            }

            if (ai.Blox == null)
            {
                ErrorThrown?.Invoke(100, "Error generating Asset Index block (NULL)");
                return false;
            }

            // A block covers a record when the record's date lies between the block's Fjd and Ljd,
            // both inclusive.
            int blockPos = ai.Blox.FindIndex(p => p.Fjd <= rec.Jd && p.Ljd >= rec.Jd);
            if (blockPos < 0)
            {
                workingai = ai;
                //add blocks until one covers the record's date
                do
                {
                    // Dates earlier than the first block's start grow the list backwards. Any
                    // other date appends after the last block and is also recorded in the journal
                    // control file.
                    if (ai.Blox.Count > 0 && rec.Jd < ai.Blox[0].Fjd)
                    {
                        newBlock = AddBlockToStartOfPriceBlockList(rec, ai);
                    }
                    else
                    {
                        if (journalControlFile == null)
                            journalControlFile = new JournalDBControlFile();
                        journalControlFile.AddPriceBlock(assetId, rec.Jd);
                        newBlock = AddBlockToEndOfBlockList(rec, ai);
                    }
                    ai.Blox.Add(newBlock);
                    assetBlockIdx.Add(newBlock);
                    // Re-sorting after each added block keeps Blox[0] the earliest block, which
                    // the backwards test relies on in the next pass.
                    ai.Blox.SortOnFjd();
                    assetBlockIdx.SortOnBlockIndex();
                    workingblock = newBlock;
                    blockNr = newBlock.BlockNr;
                    blockPos = ai.Blox.FindIndex(p => p.Fjd <= rec.Jd && p.Ljd >= rec.Jd);
                } while (blockPos < 0);
            }
            else
            {
                workingai = ai;
                // lastBlockIndexPointer and lastassetId are set only when an existing block
                // already covers the date.
                lastBlockIndexPointer = blockPos;
                lastassetId = assetId;
                workingblock = ai.Blox[blockPos];
                blockNr = ai.Blox[blockPos].BlockNr;
            }

            workingblock.LastUpdated = DateTime.UtcNow.ToOADate();
            ai.LastUpdated = DateTime.UtcNow;
            if (historyrec)
                ai.LastUpdatedHistoryOrDilution = DateTime.UtcNow;

            // Only the block number is stored here; no offset within the block is computed for
            // price records.
            journalPriceList.Add(new RecPriceByassetId(assetId, rec, blockNr, lastupdated));
            return true;
        }
        #endregion

        #region Block creation
        /// <summary>
        /// Builds the date range of a block that follows the asset's last block, or starts at the
        /// record's date when the asset has no blocks. It fills PriceRexPerBlock weekday
        /// placeholders and reads their first and last dates. A last block ending on Friday gives a
        /// start on Saturday, which the filler skips, so the new block starts on Monday.
        /// </summary>
        private RecBlockIndex AddBlockToEndOfBlockList(RecPrice rec, RecAssetIndex ai)
        {
            ListPrice priceList = new ListPrice(ai.AssetId, 0);
            priceList.Clear();

            //the new block starts the day after the last block ends
            CobraDateTimeRecordstatus firstDate = rec.Jd;
            if (ai.Blox.Count > 0)
            {
                firstDate = ai.Blox[ai.Blox.Count - 1].Ljd;
                firstDate = new CobraDateTimeRecordstatus(firstDate.DateTime.AddDays(1d), true, 1, false);
            }
            AddBlockOfPriceRex(firstDate, ref priceList);

            RecBlockIndex block = new RecBlockIndex() { assetId = ai.AssetId };
            // The shift right then left by 6 clears the low six bits of the raw value before it
            // becomes a block bound.
            block.Fjd.raw = priceList[0].Jd.raw >> 6 << 6;
            block.Ljd.raw = priceList[priceList.Count - 1].Jd.raw >> 6 << 6;
            block.LastUpdated = DateTime.UtcNow.ToOADate();
            block.RecCount = 0;
            // The next free position in assetBlockIdx becomes the block number; the caller adds
            // the block there. RecCount starts at 0 for an appended block.
            block.BlockNr = assetBlockIdx.Count;
            return block;
        }

        /// <summary>
        /// Dilution blocks have no date range, so both bounds are zero. The block number is the
        /// next position in dilutionBlockIdx, and the caller counts the first record.
        /// </summary>
        private RecBlockIndex AddEmptyBlockToEndOfDilutionBlockList(RecDilutionIndex di)
        {
            RecBlockIndex block = new RecBlockIndex() { assetId = di.assetId };
            block.Fjd.raw = 0ul;
            block.Ljd.raw = 0ul;
            block.LastUpdated = DateTime.UtcNow.ToOADate();
            block.RecCount = 0;
            block.BlockNr = dilutionBlockIdx.Count;
            return block;
        }

        /// <summary>
        /// ICH blocks likewise have zero bounds and take the next position in ICHBlockIdx as their
        /// number.
        /// </summary>
        private RecBlockIndex AddBlockToEndOfICHBlockList(RecICH rec, RecICHIndex di)
        {
            RecBlockIndex block = new RecBlockIndex() { assetId = di.assetId };
            block.Fjd.raw = 0ul;
            block.Ljd.raw = 0ul;
            block.LastUpdated = DateTime.UtcNow.ToOADate();
            block.RecCount = 0;
            block.BlockNr = ICHBlockIdx.Count;
            return block;
        }

        /// <summary>
        /// Places a new block just before the asset's earliest block. It steps back
        /// PriceRexPerBlock weekdays from the earliest Fjd, then fills the same count forward. With
        /// a hypothetical 5 records per block and an earliest Fjd on a Monday, the new block runs
        /// from the previous Monday to Friday.
        /// </summary>
        private RecBlockIndex AddBlockToStartOfPriceBlockList(RecPrice rec, RecAssetIndex ai)
        {
            //earliest first date over all blocks
            CobraDateTimeRecordstatus firstDate = rec.Jd;
            if (ai.Blox.Count > 0)
            {
                firstDate = ai.Blox[0].Fjd;
                for (int blockIdx = 0; blockIdx < ai.Blox.Count; blockIdx++)
                {
                    if (ai.Blox[blockIdx].Fjd < firstDate)
                        firstDate = ai.Blox[blockIdx].Fjd;
                }
            }

            //step back one block's worth of weekdays
            int weekdaysLeft = globs.PriceRexPerBlock;
            while (weekdaysLeft > 0)
            {
                firstDate = new CobraDateTimeRecordstatus(firstDate.DateTime.AddDays(-1d), true, 1, false);
                DateTime day = firstDate.DateTime;
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                    weekdaysLeft--;
            }

            ListPrice priceList = new ListPrice(ai.AssetId, 0);
            priceList.Clear();
            AddBlockOfPriceRex(firstDate, ref priceList);

            RecBlockIndex block = new RecBlockIndex() { assetId = ai.AssetId };
            block.Fjd.raw = priceList[0].Jd.raw >> 6 << 6;
            block.Ljd.raw = priceList[priceList.Count - 1].Jd.raw >> 6 << 6;
            block.LastUpdated = DateTime.UtcNow.ToOADate();
            // A block added at the start is created with RecCount already at PriceRexPerBlock,
            // while one appended at the end starts at 0.
            block.RecCount = globs.PriceRexPerBlock;
            block.BlockNr = assetBlockIdx.Count;
            return block;
        }

        /// <summary>
        /// Appends PriceRexPerBlock empty weekday records from pLastDate onward and returns the day
        /// after the last one added. Starting on a Friday with 3 records gives Friday, Monday and
        /// Tuesday, and returns Wednesday.
        /// </summary>
        private CobraDateTimeRecordstatus AddBlockOfPriceRex(CobraDateTimeRecordstatus pLastDate, ref ListPrice basePriceList)
        {
            int recsLeft = globs.PriceRexPerBlock;
            while (recsLeft > 0)
            {
                DateTime day = pLastDate.DateTime;
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                {
                    AddEmptyPriceRecord(pLastDate, ref basePriceList);
                    recsLeft--;
                }
                pLastDate = new CobraDateTimeRecordstatus(pLastDate.DateTime.AddDays(1d), true, 0, false);
            }
            return pLastDate;
        }

        /// <summary>
        /// Same weekday filling as AddBlockOfPriceRex, with empty dilution records and
        /// DilutionRexPerBlock as the count.
        /// </summary>
        private CobraDateTimeRecordstatus AddBlockOfDilutionRex(CobraDateTimeRecordstatus pLastDate, ref ListDilution baseDilutionList)
        {
            int recsLeft = globs.DilutionRexPerBlock;
            while (recsLeft > 0)
            {
                DateTime day = pLastDate.DateTime;
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                {
                    AddEmptyDilRecord(pLastDate, ref baseDilutionList);
                    recsLeft--;
                }
                pLastDate = new CobraDateTimeRecordstatus(pLastDate.DateTime.AddDays(1d), true, 0, false);
            }
            return pLastDate;
        }
        #endregion

        #region Empty records
        /// <summary>
        /// Appends a dilution placeholder dated pLastDate, with zero factors, id and type.
        /// </summary>
        private void AddEmptyDilRecord(CobraDateTimeRecordstatus pLastDate, ref ListDilution baseDilutionList)
        {
            RecDilution dilution = default(RecDilution);
            dilution.Exdate = pLastDate;
            dilution.DilFact = 0d;
            dilution.DilId = 0;
            dilution.DilType = 0;
            dilution.TrDilFact = 0d;
            baseDilutionList.Add(dilution);
        }

        /// <summary>
        /// Appends a price placeholder dated pLastDate, with all prices, volume and A1 at zero. Its
        /// date is what the block-bound code reads.
        /// </summary>
        private void AddEmptyPriceRecord(CobraDateTimeRecordstatus pLastDate, ref ListPrice basePriceList)
        {
            RecPrice price = default(RecPrice);
            price.Jd = pLastDate;
            price.Op = 0f;
            price.Hi = 0f;
            price.Lo = 0f;
            price.Cl = 0f;
            price.Vo = 0f;
            price.A1 = 0f;
            basePriceList.Add(price);
        }

        /// <summary>
        /// Appends the same zeroed, dated dilution placeholder as AddEmptyDilRecord.
        /// </summary>
        private void AddEmptyDilutionRecord(CobraDateTimeRecordstatus pLastDate, ref ListDilution baseDilutionList)
        {
            RecDilution dilution = default(RecDilution);
            dilution.Exdate = pLastDate;
            dilution.DilFact = 0d;
            dilution.DilId = 0;
            dilution.DilType = 0;
            dilution.TrDilFact = 0d;
            baseDilutionList.Add(dilution);
        }

        private void AddEmptyICHRecord(int ichId)
        {
            RecICH ich = default(RecICH);
            ich.IchId = ichId;
        }
        #endregion
    }
}
