/*
 * Reads one asset's price history from the block-structured price data file and turns it into OHLC
 * bars. GetCobraPriceData holds a shared lock while it works. It picks the blocks that overlap the
 * requested range, checks the date order, and fills gaps according to the padding setting. It
 * scales prices by dividend and dilution factors, records distributions in Aux3 and can cut the
 * result to the newest bars. The time-series helpers call it and copy one field of each bar into
 * an indicator list. The rest of the file stamps or clears the block index in memory and writes
 * the asset and block indexes to disk, either as the main files with progress events or as journal
 * copies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO.Compression;
using System.IO;
using System.Security.Principal;

namespace EllaRel.DataAccess
{
    public partial class DBBase
    {
        /// <summary>
        /// Returns the bars with a status; every failure path returns an empty list (or a cleared
        /// one), never null. The lock is taken first, and every return after that point releases
        /// it. The result holds bars dated from fjd to ljd, except where the padding rules add or
        /// keep others. limit keeps only the newest bars; any value of zero or below means no
        /// limit.
        /// </summary>
        internal (OperationResult, List<RecOHLC>) GetCobraPriceData(int assetId, CobraDateTimeRecordstatus fjd, CobraDateTimeRecordstatus ljd, long limit = -1, PaddingType paddingSetting = PaddingType.None, AdjustmentType stockPriceVolumeAdjustmentSetting = AdjustmentType.INTERNAL, bool showIncompleteBar = true,
                                                           bool forceZeroVolumeOnSuspendedBars = false)
        {
            List<RecOHLC> ohlcList = new List<RecOHLC>();

            // Get the lock or exit
            if (!getASharedLock())
            {
                // The lock was not obtained, so this path returns without calling releaseLock.
                AppendToDBLog($"GetCobraPriceData: Unable to obtain read lock on database {DbName}");
                return (OperationResult.DatabaseNotAvailableTemporary, ohlcList);
            }
            // Dates before minStartDate are never served, so the start of the range is raised to
            // that floor.
            if (fjd.DateTime < this.minStartDate)
                fjd = new CobraDateTimeRecordstatus(this.minStartDate);
            ListPrice priceList;
            // An asset with no index entry is reported as a Warning, not as an error, and the
            // caller gets an empty list.
            RecAssetIndex assetIndex = assetIdx.FindAssetObject(new RecAssetIndex(assetId));
            if (assetIndex == null)
            {
                AppendToDBLog($"GetCobraPriceData: Unable to find assetindex for assetId {assetId.ToString()} on database {DbName} this is probably a new listing - returning empty list");
                releaseLock(); return (OperationResult.Warning, ohlcList);
            }
            // The block loops below stop at the first block that starts after ljd, so the blocks
            // must be in Fjd order first.
            assetIndex.Blox.SortOnFjd();
            priceList = new ListPrice(assetIndex.AssetId, assetIndex.RexPopulated);
            // These two values are filled by the backward search below, through its out
            // parameters.
            double pendingCarryForwardPriceForPatching = 0;
            bool pendingCarryForwardPriceSetted = false;
            FileStream fs;
            // The data file is opened read-only and shared for reading. Leaving the using block,
            // including the early corruption return, closes it.
            using (fs = new FileStream(cobraPriceDBPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (assetIndex.Blox.Count > 0)
                {
                    // If the first block starts on or after fjd, no earlier data exists, so the
                    // blocks that overlap the range are read in order.
                    if (assetIndex.Blox[0].Fjd >= fjd)
                    {
                        foreach (RecBlockIndex blk in assetIndex.Blox)
                        {
                            if (blk.Fjd > ljd) break;
                            if (blk.Ljd < fjd) continue;
                            readPriceBlockUnsafe(blk, ref priceList, ref fs, paddingSetting);
                        }
                    }
                    else
                    {
                        // idx ends on the first block whose Ljd is on or after fjd. Blocks ending
                        // on 10, 20 and 30 with fjd 15 give idx 1. If no block reaches fjd, idx
                        // ends on the last block, so it is never negative while Blox has entries.
                        int idx = -1;
                        for (int b = 0; b < assetIndex.Blox.Count; b++)
                        {
                            idx++;
                            if (assetIndex.Blox[b].Ljd >= fjd) break;
                        }
                        // This walks back from idx one block at a time until
                        // findFirstValidPriceRecord reports a usable price, or until it runs past
                        // the first block.
                        if (idx >= 0)
                        {
                            int k = idx;
                            bool priceFound = false;
                            //The following seeks backwards through the price data in an attempt to find a valid price 
                            //we can get a pendingAdjust out of - stop when we have got a valid price
                            while (!priceFound)
                            {
                                priceFound = findFirstValidPriceRecord(out pendingCarryForwardPriceForPatching, fjd, k, assetIndex.Blox, out pendingCarryForwardPriceSetted, ref priceList, ref fs, paddingSetting);
                                if (!priceFound) k--;
                                if (k < 0) break;
                            }
                            // k can end at -1 when no block yields a valid price. That case is
                            // mapped to block 0 below.
                            idx = k;
                        }
                        // The backward search loaded records into priceList through its ref
                        // parameter. They are thrown away here, so only the blocks read by the
                        // next loop make up the result.
                        priceList.Clear();
                        if (idx == -1)
                            idx = 0;
                        for (int b = idx; b < assetIndex.Blox.Count; b++)
                        {
                            RecBlockIndex blk = assetIndex.Blox[b];
                            if (blk.Fjd > ljd) break;
                            // Blocks that end before fjd are still skipped, even when they come
                            // after idx.
                            if (blk.Ljd < fjd) continue;
                            readPriceBlockUnsafe(blk, ref priceList, ref fs, paddingSetting);
                        }
                    }

                    // This is set when the start is stepped back before fjd for padding. Bars
                    // dated before fjd are then removed at the end.
                    bool trimNeeded = false;
                    if (priceList.Count > 0)
                    {
                        SortedList<DateTime, RecDilDividendFactor> twlDividendsAndDilutions = null;
                        bool twlDividendsDilutionsPresent = false;
                        // The list is keyed by DateTime. The loop reads its Values by position and
                        // moves forward through them with two cursors.
                        twlDividendsAndDilutions = getCobraDilutionDividendList(assetIndex.AssetId, stockPriceVolumeAdjustmentSetting);
                        twlDividendsDilutionsPresent = twlDividendsAndDilutions.Count > 0;
                        // searchIndex becomes the first record dated on or after fjd, or Count if
                        // there is none. searchIndexFromEnd becomes the last record dated on or
                        // before ljd, or -1. With records on days 1 to 5, fjd day 2 and ljd day 4,
                        // they are 1 and 3.
                        int searchIndex = 0;
                        int searchIndexFromEnd = priceList.Count - 1;
                        for (int k = 0; k < priceList.Count; k++)
                        {
                            if (priceList[k].Jd >= fjd) break;
                            searchIndex++;
                        }
                        for (int k = priceList.Count - 1; k >= 0; k--)
                        {
                            if (priceList[k].Jd <= ljd) break;
                            searchIndexFromEnd--;
                        }

                        // Under the two carry-forward settings, a future ljd is pulled back to the
                        // last stored record. The trailing padding below then stops there and does
                        // not run into dates with no data. searchIndexFromEnd is already set, so
                        // this only affects that trailing padding.
                        if (paddingSetting == PaddingType.CarryForwardPreviousValueWithIntradayPadding || paddingSetting == PaddingType.CarryForwardPreviousValue)
                        {
                            // If the final date is a future date, truncate to last date
                            if (ljd.DateTime > DateTime.Now)
                                ljd = priceList[priceList.Count - 1].Jd;
                        }

                        int foundDilDivAt = 0, processedDilDivTo = 0;
                        // If every record lies before fjd, no bars are emitted. The method still
                        // returns Success with an empty list.
                        if ((searchIndex >= priceList.Count) || (searchIndex < 0))
                        {
                            //Nothing to return
                        }
                        else
                        {
                            // With any padding, the start steps back over records that are after
                            // fjd or have status 15 or above, and stops at a record that is
                            // neither. That record supplies the first real bar, whose close later
                            // padding copies. The bars before fjd are trimmed at the end. The loop
                            // condition keeps searchIndex at 0 or above.
                            while (searchIndex > 0 && paddingSetting != PaddingType.None && (priceList[searchIndex].Jd > fjd || priceList[searchIndex].Jd.RecordStatus >= 15))
                            {
                                searchIndex--;
                                if (searchIndex < 0)
                                    searchIndex = 0;
                                trimNeeded = true;
                            }
                            // The date of the first record processed. Distributions entitled
                            // before it are passed over, so they are never credited to a bar.
                            CobraDateTimeRecordstatus pcd = priceList[searchIndex].Jd;
                            for (int k = searchIndex; k <= searchIndexFromEnd; k++)
                            {
                                // Two neighbouring records that both have a positive status must
                                // have strictly increasing dates. A repeated or backwards date
                                // stops the read, which is logged and reported as
                                // DatabaseCorruption with an empty list.
                                if (k >= 1)
                                {
                                    if (priceList[k - 1].Jd.RecordStatus > 0 &&
                                        priceList[k].Jd.RecordStatus > 0)
                                    {
                                        if (priceList[k].Jd <= priceList[k - 1].Jd)
                                        {
                                            Console.WriteLine($"assetId {assetId.ToString()} is corrupted - It has out-of-date or duplicated dates - see dbLog");
                                            AppendToDBLog($"assetId {assetId.ToString()} is corrupted - It has out-of-date or duplicated dates.");
                                            AppendToDBLog("Previous date: " + priceList[k - 1].Jd.DateTime.ToString());
                                            AppendToDBLog("Current date: " + priceList[k].Jd.DateTime.ToString());
                                            Console.WriteLine("Current date: " + priceList[k].Jd.DateTime.ToString());
                                            ohlcList.Clear();
                                            // This return skips the releaseLock at the end of the
                                            // method, so the lock is released here.
                                            releaseLock();
                                            return (OperationResult.DatabaseCorruption, ohlcList);
                                        }
                                    }
                                }
                                RecPrice price = priceList[k];
                                // Records with status 15 or above need an earlier emitted bar to
                                // copy from. They are skipped until the first bar exists, which
                                // also makes ohlcList non-empty in every branch below that reads
                                // its last bar.
                                if (price.Jd.RecordStatus >= 15 && ohlcList.Count == 0)
                                {
                                    continue;   //Cannot pad to start
                                }
                                switch (paddingSetting)
                                {
                                    case PaddingType.None:
                                        // Without padding, only records with status 1 to 14 become
                                        // bars.
                                        if (price.Jd.RecordStatus < 1) continue;
                                        if (price.Jd.RecordStatus > 14) continue;
                                        break;
                                    case PaddingType.CarryForwardPreviousValueForFuturePrices:
                                        // Status 63 and above is dropped. Status 15 to 62 takes
                                        // the previous bar's close for all four prices and its
                                        // Aux2, and on AU also its Aux1. Volume and the other
                                        // fields come from the record.
                                        if (price.Jd.RecordStatus >= 63) continue;
                                        if (price.Jd.RecordStatus >= 15)
                                        {
                                            price.Op = (float)ohlcList[ohlcList.Count - 1].Close;
                                            price.Hi = (float)ohlcList[ohlcList.Count - 1].Close;
                                            price.Lo = (float)ohlcList[ohlcList.Count - 1].Close;
                                            price.Cl = (float)ohlcList[ohlcList.Count - 1].Close;
                                            price.A2 = (float)ohlcList[ohlcList.Count - 1].Aux2;
                                            if (DB == Database.AU)
                                                price.A1 = (float)ohlcList[ohlcList.Count - 1].Aux1;
                                        }
                                        break;
                                    case PaddingType.CarryForwardPreviousValue:
                                        // Fills each weekday after the last bar and before the
                                        // current record with a flat bar. It uses the last close,
                                        // volume 0 and status 95, and keeps Aux1 only on AU. If
                                        // the last bar is a Friday and the record is a Wednesday,
                                        // the loop skips Saturday and Sunday and adds Monday and
                                        // Tuesday.
                                        if (ohlcList.Count > 0)
                                        {
                                            DateTime rollingDate = ohlcList[ohlcList.Count - 1].Date;
                                            while (rollingDate < (price.Jd.DateTime.AddDays(-1)))
                                            {
                                                rollingDate = rollingDate.AddDays(1);
                                                if (rollingDate.DayOfWeek == DayOfWeek.Saturday || rollingDate.DayOfWeek == DayOfWeek.Sunday)
                                                    continue;

                                                RecOHLC ohlc = null;
                                                if (DB == Database.AU)
                                                {
                                                    // Each padding bar copies the one just added, so the
                                                    // whole run carries one close value.
                                                    ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, ohlcList[ohlcList.Count - 1].Aux1, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                                }
                                                else if (DB == Database.UD)
                                                {
                                                    ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                                }
                                                else if (this.DB == Database.US30Minute)
                                                {
                                                    ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                                }
                                                else ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                                ohlcList.Add(ohlc);

                                            }
                                        }
                                        break;
                                    case PaddingType.CarryForwardPreviousValueWithIntradayPadding:
                                        // This works like the branch above, but adds a bar for
                                        // every calendar day, weekends included. Friday to
                                        // Wednesday adds Saturday to Tuesday.
                                        if (ohlcList.Count > 0)
                                        {
                                            DateTime rollingDate = ohlcList[ohlcList.Count - 1].Date;
                                            while (rollingDate < (price.Jd.DateTime.AddDays(-1)))
                                            {
                                                rollingDate = rollingDate.AddDays(1);
                                                RecOHLC ohlc = null;
                                                if (DB == Database.AU)
                                                {
                                                    ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, ohlcList[ohlcList.Count - 1].Aux1, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                                }
                                                else if (DB == Database.UD)
                                                {
                                                    ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                                }
                                                else if (this.DB == Database.US30Minute)
                                                {
                                                    ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                                }
                                                else ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                                ohlcList.Add(ohlc);

                                            }
                                        }
                                        break;

                                }

                                // The record becomes a bar with Aux3 set to 0. Aux3 is filled only
                                // by the distribution step below.
                                RecOHLC o = new RecOHLC(price.Jd.DateTime, price.Op, price.Hi, price.Lo, price.Cl, price.Vo, price.A1, price.A2, 0, price.Jd.RecordStatus);
                                if (twlDividendsDilutionsPresent)
                                {

                                    // foundDilDivAt moves past every entry whose exDate is on or
                                    // before this record's date. The factor used is the one of the
                                    // next ex-date still to come, and bars on or after the last
                                    // ex-date are not scaled. Record dates rise through the loop,
                                    // so both cursors only move forward.
                                    while (foundDilDivAt < twlDividendsAndDilutions.Count)
                                    {
                                        if (priceList[k].Jd.DateTime >= twlDividendsAndDilutions.Values[foundDilDivAt].exDate)
                                            foundDilDivAt++;
                                        else break;
                                    }
                                    // processedDilDivTo first passes over entitle dates before the
                                    // start record, then follows the crediting loop below.
                                    while (processedDilDivTo < twlDividendsAndDilutions.Count)
                                    {
                                        if (twlDividendsAndDilutions.Values[processedDilDivTo].entitleDate < pcd.DateTime) processedDilDivTo++;
                                        else break;
                                    }
                                    // Adjust current record if it is the last ex-date record.
                                    if (foundDilDivAt < twlDividendsAndDilutions.Count)
                                    {
                                        // Prices are multiplied by the cumulative price factor.
                                        // For example, a close of 10 with a factor of 0.5 becomes
                                        // 5. Aux1, Aux2 and Aux3 are not scaled.
                                        if (o.Open != null)
                                            o.Open = o.Open * (float)twlDividendsAndDilutions.Values[foundDilDivAt].cumdilFactorPrice;
                                        if (o.High != null)
                                            o.High = o.High * (float)twlDividendsAndDilutions.Values[foundDilDivAt].cumdilFactorPrice;
                                        if (o.Low != null)
                                            o.Low = o.Low * (float)twlDividendsAndDilutions.Values[foundDilDivAt].cumdilFactorPrice;
                                        if (o.Close != null)
                                            o.Close = o.Close * (float)twlDividendsAndDilutions.Values[foundDilDivAt].cumdilFactorPrice;
                                        // Volume is divided by the cumulative volume factor.
                                        // Factors of 1 are skipped because they change nothing,
                                        // and factors of 0 are skipped to avoid dividing by zero.
                                        if (twlDividendsAndDilutions.Values[foundDilDivAt].cumdilFactorVolume != 1 && twlDividendsAndDilutions.Values[foundDilDivAt].cumdilFactorVolume != 0)
                                        {
                                            if (o.Volume != null)
                                                o.Volume = o.Volume / (float)twlDividendsAndDilutions.Values[foundDilDivAt].cumdilFactorVolume;
                                        }
                                    }

                                    double thisDivTot = 0;
                                    // Collects every distribution whose entitleDate is on or after
                                    // the previous emitted bar's date and before this bar's date.
                                    // On the last record of the range, it also collects one
                                    // entitled on this bar's exact date. The adjustment setting
                                    // picks the amount: the total, the ordinary part, or zero for
                                    // INTERNAL. INTERNAL still moves the cursor past those
                                    // entries.
                                    while (processedDilDivTo < twlDividendsAndDilutions.Count && (((ohlcList.Count > 0) && ((ohlcList[ohlcList.Count - 1].Date <= twlDividendsAndDilutions.Values[processedDilDivTo].entitleDate) && o.Date > twlDividendsAndDilutions.Values[processedDilDivTo].entitleDate))
                                           || (k == searchIndexFromEnd && o.Date == twlDividendsAndDilutions.Values[processedDilDivTo].entitleDate)))
                                    {
                                        switch (stockPriceVolumeAdjustmentSetting)
                                        {
                                            case AdjustmentType.ADJUSTED:
                                            case AdjustmentType.UNADJUSTED:
                                                thisDivTot += twlDividendsAndDilutions.Values[processedDilDivTo].TotalDistribution;
                                                break;
                                            case AdjustmentType.ORDINARY:
                                                thisDivTot += twlDividendsAndDilutions.Values[processedDilDivTo].OrdinaryDistribution;
                                                break;
                                            case AdjustmentType.INTERNAL:
                                                thisDivTot = 0d;
                                                break;
                                        }
                                        processedDilDivTo++;
                                    }

                                    // The sum is rounded to 5 significant figures and stored in
                                    // Aux3. For a bar inside the range, it goes on the previous
                                    // bar. For example, a 0.25 entitled on Tuesday between Monday
                                    // and Wednesday bars lands on Monday. For the last record of
                                    // the range, it goes on that record's own bar.
                                    if (thisDivTot > 0)
                                    {
                                        if (k != searchIndexFromEnd)
                                            ohlcList[ohlcList.Count - 1].Aux3 = (float)roundToSignificantFigures(thisDivTot, 5);
                                        else o.Aux3 = (float)roundToSignificantFigures(thisDivTot, 5);
                                    }
                                }
                                // This runs after factor scaling, so it replaces the scaled
                                // prices. Any bar with status 15 or above, except the first record
                                // processed, becomes flat at the previous bar's close.
                                if (o.Status >= 15 && k > searchIndex && ohlcList.Count > 0)
                                {
                                    o.Close = ohlcList[ohlcList.Count - 1].Close;
                                    o.Open = o.Close;
                                    o.High = o.Close;
                                    o.Low = o.Close;
                                }
                                // With the flag set, bars with status 29 or above keep their
                                // prices but get zero volume and zero Aux1.
                                if (o.Status >= 29 && forceZeroVolumeOnSuspendedBars)
                                {
                                    o.Volume = 0;
                                    o.Aux1 = 0;
                                }
                                // The stepped-back start can reach dates before minStartDate.
                                // Those bars are dropped here.
                                if (o.Date >= this.minStartDate)
                                    ohlcList.Add(o);
                            }
                        }

                        if (paddingSetting == PaddingType.CarryForwardPreviousValue || paddingSetting == PaddingType.CarryForwardPreviousValueWithIntradayPadding)
                        {
                            // Pads after the last bar toward ljd. The loop moves on only while the
                            // current day is a Friday or Saturday, so it reaches at most the
                            // Sunday after a Friday bar. The plain carry-forward setting skips
                            // those weekend days. Only dates inside fjd to ljd are added.
                            if (ohlcList.Count > 0 && ohlcList[ohlcList.Count - 1].Date < ljd.DateTime)
                            {
                                DateTime rollingDate = ohlcList[ohlcList.Count - 1].Date;
                                while (rollingDate < ljd.DateTime && (rollingDate.DayOfWeek == DayOfWeek.Friday || rollingDate.DayOfWeek == DayOfWeek.Saturday))
                                {
                                    rollingDate = rollingDate.AddDays(1);
                                    if (paddingSetting == PaddingType.CarryForwardPreviousValue &&
                                        (rollingDate.DayOfWeek == DayOfWeek.Saturday || rollingDate.DayOfWeek == DayOfWeek.Sunday))
                                        continue;

                                    if (rollingDate >= fjd.DateTime && rollingDate <= ljd.DateTime)
                                    {
                                        RecOHLC ohlc = null;
                                        if (DB == Database.AU)
                                        {
                                            ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, ohlcList[ohlcList.Count - 1].Aux1, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                        }
                                        else if (DB == Database.UD)
                                        {
                                            ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                        }
                                        else if (this.DB == Database.US30Minute)
                                        {
                                            ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                        }
                                        else ohlc = new RecOHLC(rollingDate, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, 0, 0, ohlcList[ohlcList.Count - 1].Aux2, 0, 95);
                                        ohlcList.Add(ohlc);
                                    }

                                }
                            }
                        }
                        // Removes the bars before fjd that were produced because the start stepped
                        // back.
                        if (trimNeeded)
                            while (ohlcList.Count > 0 && ohlcList[0].Date < fjd.DateTime) ohlcList.RemoveAt(0);

                        // Keeps the newest limit bars. With 10 bars and a limit of 3, it copies
                        // indexes 7, 8 and 9 into a new list.
                        if (limit > 0 && ohlcList.Count > limit)
                        {
                            List<RecOHLC> ohlcLimitedList = new List<RecOHLC>();
                            for (int i = (int)(ohlcList.Count - limit); i < ohlcList.Count; i++)
                            {
                                ohlcLimitedList.Add(ohlcList[i]);
                            }
                            ohlcList = ohlcLimitedList;
                        }
                    }
                }
            }
            // Success is returned even when the asset has no blocks or no records in range, in
            // which case the list is empty.
            releaseLock();
            return (OperationResult.Success, ohlcList);
        }

        /// <summary>
        /// Sets Value to 1 on each entry whose date exactly equals the entitleDate of an event with
        /// a price factor other than 1, and to 0 on all others. The caller's list is changed in
        /// place and the same list is returned. Because matching compares whole DateTime values, a
        /// time of day on either side prevents a match.
        /// </summary>
        internal (OperationResult, List<RecIndicator>) GetCapitalEventTimeSeries(int assetId, List<RecIndicator> capitalEventTimeSeries)
        {
            SortedList<DateTime, RecDilDividendFactor> twlDividendsAndDilutions = getCobraDilutionDividendList(assetId, AdjustmentType.ADJUSTED);

            // Used as a set. The int value is ignored, and repeated entitle dates collapse into
            // one key.
            SortedList<DateTime, int> capitalActionDates = new SortedList<DateTime, int>();
            foreach (KeyValuePair<DateTime, RecDilDividendFactor> kvp in twlDividendsAndDilutions)
            {
                if (kvp.Value.dilFactorPrice != 1d)
                {
                    capitalActionDates[kvp.Value.entitleDate] = 1;
                }
            }
            for (int i = 0; i < capitalEventTimeSeries.Count; i++)
            {
                DateTime thisDate = capitalEventTimeSeries[i].Date;

                if (capitalActionDates.ContainsKey(thisDate))
                {
                    capitalEventTimeSeries[i].Value = 1;
                }
                else
                {
                    capitalEventTimeSeries[i].Value = 0;
                }
            }

            return (OperationResult.Success, capitalEventTimeSeries);
        }

        /// <summary>
        /// Produces one indicator per bar, with Value set to Aux3, which holds the distribution
        /// credited to that bar under the given adjustment setting. The bars come from
        /// GetCobraPriceData with no limit and no volume zeroing. On failure, the status is
        /// returned with an empty list.
        /// </summary>
        internal (OperationResult, List<RecIndicator>) GetDividendTimeSeries(int assetId, CobraDateTimeRecordstatus fjd, CobraDateTimeRecordstatus ljd, AdjustmentType adjtype = AdjustmentType.ORDINARY, PaddingType paddingtype = PaddingType.None)
        {
            if (fjd.DateTime < this.minStartDate)
                fjd = new CobraDateTimeRecordstatus(this.minStartDate);

            List<RecOHLC> CobraQuoteResults = null;
            List<RecIndicator> returnResult;

            (OperationResult status, List<RecOHLC> data) = GetCobraPriceData(assetId, fjd, ljd, -1, paddingtype, adjtype, true, false);
            CobraQuoteResults = data;
            // GetCobraPriceData returns a list on every path, so data can be read before the
            // status is checked.
            returnResult = new List<RecIndicator>(CobraQuoteResults.Count);

            if (!status.IsSuccess())
                return (status, returnResult);

            foreach (RecOHLC thisQuote in CobraQuoteResults)
            {
                RecIndicator result = new RecIndicator();
                result.Date = thisQuote.Date;
                result.Value = thisQuote.Aux3;
                returnResult.Add(result);
            }
            return (OperationResult.Success, returnResult);
        }

        /// <summary>
        /// Produces one indicator per bar from Aux2. The request is made with UNADJUSTED, and the
        /// factor step in GetCobraPriceData never scales Aux2. This overload returns null on
        /// failure, unlike the out overload below.
        /// </summary>
        internal List<RecIndicator> GetUnadjustedCloseTimeSeries(int assetId, CobraDateTimeRecordstatus fjd, CobraDateTimeRecordstatus ljd, PaddingType paddingtype = PaddingType.None)
        {
            if (fjd.DateTime < this.minStartDate)
                fjd = new CobraDateTimeRecordstatus(this.minStartDate);

            List<RecOHLC> CobraQuoteResults = null;
            List<RecIndicator> returnResult = new List<RecIndicator>();
            AdjustmentType adjtype = AdjustmentType.UNADJUSTED;

            (OperationResult status, List<RecOHLC> data) = GetCobraPriceData(assetId, fjd, ljd, -1, paddingtype, adjtype, true, false);
            CobraQuoteResults = data;

            if (!status.IsSuccess())
                return null;
            foreach (RecOHLC thisQuote in CobraQuoteResults)
            {
                RecIndicator result = new RecIndicator();
                result.Date = thisQuote.Date;
                result.Value = thisQuote.Aux2;
                returnResult.Add(result);
            }
            return returnResult;
        }

        /// <summary>
        /// Does the same as the overload above, but returns the status and hands back the series
        /// through an out parameter. The out list is created first, so on failure the caller gets
        /// an empty list.
        /// </summary>
        internal OperationResult GetUnadjustedCloseTimeSeries(int assetId, out List<RecIndicator> unadjustedCloseTimeSeries, CobraDateTimeRecordstatus fjd, CobraDateTimeRecordstatus ljd, PaddingType paddingtype = PaddingType.None)
        {
            if (fjd.DateTime < this.minStartDate)
                fjd = new CobraDateTimeRecordstatus(this.minStartDate);

            List<RecOHLC> CobraQuoteResults = null;
            unadjustedCloseTimeSeries = new List<RecIndicator>();
            AdjustmentType adjtype = AdjustmentType.UNADJUSTED;

            (OperationResult status, List<RecOHLC> data) = GetCobraPriceData(assetId, fjd, ljd, -1, paddingtype, adjtype, true, false);
            CobraQuoteResults = data;

            if (!status.IsSuccess())
                return status;
            foreach (RecOHLC thisQuote in CobraQuoteResults)
            {
                RecIndicator result = new RecIndicator();
                result.Date = thisQuote.Date;
                result.Value = thisQuote.Aux2;
                unadjustedCloseTimeSeries.Add(result);
            }
            return OperationResult.Success;
        }

        /// <summary>
        /// Produces one indicator per bar from Aux1. limit is applied here, after copying, not
        /// inside GetCobraPriceData. On failure the list returned is null.
        /// </summary>
        internal (OperationResult, List<RecIndicator>) GetAux1TimeSeries(int assetId, CobraDateTimeRecordstatus fjd, CobraDateTimeRecordstatus ljd, PaddingType paddingSetting = PaddingType.None, int limit = -1)
        {
            if (fjd.DateTime < this.minStartDate)
                fjd = new CobraDateTimeRecordstatus(this.minStartDate);
            List<RecOHLC> CobraQuoteResults = null;
            List<RecIndicator> returnResult = new List<RecIndicator>();
            AdjustmentType adjtype = AdjustmentType.UNADJUSTED;

            (OperationResult status, List<RecOHLC> data) = GetCobraPriceData(assetId, fjd, ljd, -1, paddingSetting, adjtype, true, false);
            CobraQuoteResults = data;

            if (!status.IsSuccess())
                return (status, null);

            foreach (RecOHLC thisQuote in CobraQuoteResults)
            {
                RecIndicator result = new RecIndicator();
                result.Date = thisQuote.Date;
                result.Value = thisQuote.Aux1;
                returnResult.Add(result);
            }

            // Cuts from the front so the newest values remain. With 5 bars and a limit of 2, the
            // first 3 are removed. Any value other than -1 that is at least the count leaves the
            // list as it is.
            if (limit != -1 && CobraQuoteResults.Count > limit)
                returnResult.RemoveRange(0, CobraQuoteResults.Count - limit);
            return (OperationResult.Success, returnResult);
        }

        /// <summary>
        /// Does the same as the overload above, without a limit. It returns the status and sets the
        /// out list only on success; on failure the list stays empty.
        /// </summary>
        internal OperationResult GetAux1TimeSeries(int assetId, out List<RecIndicator> aux1TimeSeries, CobraDateTimeRecordstatus fjd, CobraDateTimeRecordstatus ljd, PaddingType paddingtype = PaddingType.None)
        {
            aux1TimeSeries = new List<RecIndicator>();
            if (fjd.DateTime < this.minStartDate)
                fjd = new CobraDateTimeRecordstatus(this.minStartDate);

            List<RecOHLC> CobraQuoteResults = null;
            List<RecIndicator> returnResult = new List<RecIndicator>();
            AdjustmentType stockPriceVolumeAdjustmentSetting = AdjustmentType.UNADJUSTED;
            (OperationResult status, List<RecOHLC> data) = GetCobraPriceData(assetId, fjd, ljd, -1, paddingtype, stockPriceVolumeAdjustmentSetting, true, false);
            CobraQuoteResults = data;

            if (!status.IsSuccess())
                return status;
            foreach (RecOHLC thisQuote in CobraQuoteResults)
            {
                RecIndicator result = new RecIndicator();
                result.Date = thisQuote.Date;
                result.Value = thisQuote.Aux1;
                returnResult.Add(result);
            }

            aux1TimeSeries = returnResult;
            return OperationResult.Success;
        }

        /// <summary>
        /// Stamps every block index entry with the current UTC time as an OLE Automation date. The
        /// time is read for each entry, so later entries can carry a slightly later stamp. If the
        /// block index is not loaded, nothing happens.
        /// </summary>
        internal void UpdateBlockIndexWithCurrentUTCTimestamp()
        {
            if (assetBlockIdx == null) return;
            for (int i = 0; i < assetBlockIdx.Count; i++)
            {
                assetBlockIdx[i].LastUpdated = DateTime.UtcNow.ToOADate();
            }

        }

        /// <summary>
        /// Resets reserved1 to 0 on every loaded block index entry. If the block index is not
        /// loaded, nothing happens.
        /// </summary>
        internal void UpdateBlockIndexWithReserved1()
        {
            if (assetBlockIdx == null) return;
            for (int i = 0; i < assetBlockIdx.Count; i++)
            {
                assetBlockIdx[i].reserved1 = 0;
            }

        }

        /// <summary>
        /// Writes the asset index and then the block index to the files named from NgdbPath and
        /// DbName. It returns true without writing anything when the database has no price records.
        /// It returns false if either index is not loaded; in that case, if only the block index is
        /// missing, the asset index has already been saved.
        /// </summary>
        internal bool CommitPriceIndex()
        {
            if (TotalPriceRecords() == 0) return true;

            String path = Path.Combine(this.NgdbPath, this.DbName);
            // Each file is marked NotContentIndexed on its own. Any failure, such as a missing
            // file, is ignored, and the save goes on.
            try
            {
                File.SetAttributes(path + ".price.index.cobra", File.GetAttributes(path + ".price.index.cobra") | FileAttributes.NotContentIndexed);
            }
            catch
            {
            }
            try
            {
                File.SetAttributes(path + ".price.bloxindex.cobra", File.GetAttributes(path + ".price.bloxindex.cobra") | FileAttributes.NotContentIndexed);
            }
            catch
            {
            }
            try
            {
                File.SetAttributes(path + ".price.data.cobra", File.GetAttributes(path + ".price.data.cobra") | FileAttributes.NotContentIndexed);
            }
            catch
            {
            }
            if (assetIdx == null)
            {
                return false;
            }
            // The progress handler is attached only while each save runs and is then detached.
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            assetIdx.ProgressIncremented += new ListAssetIndex.ProgressIncrementedEventHandler(SaveIndex_ProgressIncremented);
            assetIdx.Save(path);
            assetIdx.ProgressIncremented -= new ListAssetIndex.ProgressIncrementedEventHandler(SaveIndex_ProgressIncremented);

            if (assetBlockIdx == null)
            {
                return false;
            }
            assetBlockIdx.ProgressIncremented += new ListBlockIndex.ProgressIncrementedEventHandler(SaveIndex_ProgressIncremented);
            assetBlockIdx.Save(path);
            assetBlockIdx.ProgressIncremented -= new ListBlockIndex.ProgressIncrementedEventHandler(SaveIndex_ProgressIncremented);

            return true;
        }

        /// <summary>
        /// Called once per item saved. It raises ProgressChanged, with 0 as the first argument,
        /// only when the whole-number percentage changes. With a total of 400, the 4th call gives
        /// 1% and the 5th does not raise the event again. The counter and total are fields shared
        /// with the code that starts the save.
        /// </summary>
        private void SaveIndex_ProgressIncremented()
        {
            currentRecsCurrentlyBeingDistributed++;
            int percentComplete = (int)((currentRecsCurrentlyBeingDistributed * 100) / numRecsCurrentlyBeingDistributed_PercentTotal);

            if (lastpercent != percentComplete)
            {
                lastpercent = percentComplete;
                ProgressChanged?.Invoke(0, percentComplete);
            }
        }

        /// <summary>
        /// Saves both indexes under the same base path with the ".journal" argument. It attaches no
        /// progress handler and changes no file attributes. Its null checks and empty-database
        /// result work as in CommitPriceIndex.
        /// </summary>
        internal bool FlushPriceIndexToJournal()
        {
            if (TotalPriceRecords() == 0) return true;
            String path = Path.Combine(this.NgdbPath, this.DbName);

            if (assetIdx == null)
            {
                return false;
            }
            assetIdx.Save(path, ".journal");  // full save to Journal.
            if (assetBlockIdx == null)
            {
                return false;
            }
            assetBlockIdx.Save(path, ".journal");  // full save to Journal.
            return true;
        }

    }
}
