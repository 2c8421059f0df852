/*
 * Reads one asset's daily price records from the price database file and turns them into a list of
 * OHLC bars for a requested date window. A shared read lock is taken first and released on every
 * return path. Stored blocks are located through the asset index and read into a raw price list.
 * Each record in the window is then checked for date order, padded according to the padding
 * setting, and adjusted by cumulative dilution and dividend factors. Trailing padding, removal of
 * a seed record and a count limit are applied last. GetData turns default dates into an open-ended
 * window and hands over to GetCobraPriceData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

#pragma warning disable CS0168
#pragma warning disable CS0219

namespace EllaRel.DataAccess
{
    public partial class DBBase
    {
        ///version of getPriceDate called from a C# task that won't block the CBO

        internal async Task<(OperationResult, List<RecOHLC>)> GetCobraPriceDataTASKVERSION(int assetId, CobraDateTimeRecordstatus fjd, CobraDateTimeRecordstatus ljd,
            long limit, PaddingType paddingsetting, AdjustmentType stockPriceVolumeAdjustmentSetting)
        {
            // Collects the bars for fjd..ljd in stored date order. The result code is
            // DatabaseNotAvailable when the lock fails, Warning for an asset with no index entry,
            // and DatabaseCorruption when dates repeat or go backwards. Otherwise it is Success,
            // which also covers an empty list when the asset has no blocks or no records.
            List<RecOHLC> l = new List<RecOHLC>();

            // Bring in fjd to minExFinDate
            if (fjd.DateTime < minStartDate)
            {
                // Requests that start before minStartDate are moved forward to it, so no block
                // earlier than that date is searched for.
                fjd = new CobraDateTimeRecordstatus(minStartDate);
            }

            // From here on, each return must call releaseLock, as the three later exits do.
            if (getASharedLock() == false)
            {
                AppendToDBLog("GetCobraPriceData: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, l);
            }

            RecAssetIndex ai;
            ListPrice pl;

            // The lookup uses a probe record that carries only the asset id.
            ai = assetIdx.FindAssetObject(new RecAssetIndex(assetId));
            if (ai == null)
            {
                AppendToDBLog("GetCobraPriceData: Unable to find assetindex for assetId " + assetId.ToString() + " on database " + DbName +
                    " this is probably a new listing - returning empty list");
                releaseLock();
                return (OperationResult.Warning, l);
            }
            // Both passes below assume blocks in ascending Fjd order, because they break at the
            // first block that starts after ljd.
            ai.Blox.SortOnFjd(); // Just in case.
            // pl collects raw stored records from every block that is read, in block order.
            pl = new ListPrice(ai.AssetId, ai.RexPopulated);

            ///////////////////////////////////////////////
            ////   logic to find requested data from blocks
            ///////////////////////////////////////////////
            double validThreshold = 0;
            bool dataIsStillPadded = false;

            FileStream fspr;
            // FileShare.Read lets other readers keep the file open at the same time. The using
            // block also closes the stream when the corruption exit returns from inside it.
            using (fspr = new FileStream(cobraPriceDBPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // With no blocks the method skips all processing and returns Success with an empty
                // list.
                if (ai.Blox.Count > 0)
                {
                    // If the first block already starts on or after fjd, a plain forward pass is
                    // enough. Otherwise the block that holds the first usable record at or after
                    // fjd has to be found first.
                    bool removeEarlierRecords;

                    //Is the starting block in range?
                    if (ai.Blox[0].Fjd >= fjd)
                    {
                        //Forward pass to end of search space.
                        for (int c = ai.Blox.Count, bc = 0; bc < c; bc++)
                        {
                            // A block is read only when it overlaps fjd..ljd. For example, with
                            // fjd = 10 Mar and ljd = 20 Mar, a block spanning 1–9 Mar is skipped
                            // and one spanning 21–31 Mar ends the loop.
                            RecBlockIndex blk = ai.Blox[bc];
                            //Are we past end of search space?
                            if (blk.Fjd > ljd) { break; }
                            //Is this block at least partially in range?
                            if (blk.Ljd < fjd) { continue; }
                            //Read in this block.
                            readPriceBlockUnsafe(blk, ref pl, ref fspr, paddingsetting);
                        }
                    }
                    else
                    {
                        //Reverse or mixed pass to start of search space.
                        int cPass1 = -1;
                        // cPass1 ends at the index of the first block whose Ljd reaches fjd. If no
                        // block does, it ends at the last index. For example, with three blocks
                        // where only blocks 1 and 2 end on or after fjd, the loop breaks with
                        // cPass1 = 1.
                        for (int c = 0; c < ai.Blox.Count; c++)
                        {
                            cPass1++;
                            if (ai.Blox[c].Ljd >= fjd)
                            {
                                break;
                            }
                        }

                        // Because Blox is non-empty here, cPass1 is at least 0 after the loop
                        // above.
                        if (cPass1 >= 0)
                        {
                            //So we have found the last block that might contain the required data - see if that is
                            //the case by searching within this block.
                            //If it is not, then search info the previous one, until we run out of search space.
                            int cPass2 = cPass1;
                            bool isValidBlock = false;
                            // Starting from cPass1, each step asks findFirstValidPriceRecord about
                            // one block and moves one block earlier until it reports a valid one.
                            // If no block is valid, cPass2 ends at -1.
                            while (isValidBlock == false)
                            {
                                isValidBlock = findFirstValidPriceRecord(out validThreshold,
                                                                   fjd, cPass2, ai.Blox, out dataIsStillPadded,
                                                                   ref pl, ref fspr, paddingsetting);
                                //Found or not, drop back one block.
                                if (isValidBlock == false) { cPass2--; }
                                if (cPass2 < 0) { break; }
                            }
                            // The block where the search stopped becomes the start of the second
                            // forward pass, or -1 if none was valid.
                            cPass1 = cPass2; // Used for second forward pass below
                        }
                        // The search calls write into pl. Clearing it lets the second pass rebuild
                        // pl from whole blocks without duplicates.
                        pl.Clear(); // May be data in the block after the first one in our search space. Just clear it.

                        // Second 'forward' pass. Do NOT do any checks for barriers, dates in range etc.
                        // We already know that the first block is valid, the rest will be.
                        if (cPass1 == -1) { cPass1 = 0; } // Start from the beginning of list.
                        // The same overlap filter as the first pass applies, so blocks ending
                        // before fjd are still skipped even when cPass1 points at them.
                        for (int c = ai.Blox.Count, bc = cPass1; bc < c; bc++)
                        {
                            RecBlockIndex blk = ai.Blox[bc];
                            // Same checks as pass one - quit when we are past end of search space, do not go near beginning of search space.
                            if (blk.Fjd > ljd) { break; }
                            //Is this block at least partially in range?
                            if (blk.Ljd < fjd) { continue; }
                            //Read in this block.
                            readPriceBlockUnsafe(blk, ref pl, ref fspr, paddingsetting);
                        }
                    }

                    // This becomes true only when a seed record before fjd is pulled in for
                    // forward padding. The final trim then removes it.
                    removeEarlierRecords = false;

                    //Now process the records - data is stored for the passed fjd, dd and ljd vars in pl.

                    if (pl.Count > 0)
                    {
                        //Adjustment for dividends etc.
                        //dilfacts.pvd and dilfacts.vol are stored as cumulative dividend factors;
                        SortedList<DateTime, RecDilDividendFactor> cumdilFactors = null;
                        Boolean useDilFactors = false;
                        // Factors are fetched for this asset and adjustment setting. An empty list
                        // switches off all dividend and dilution handling below.
                        cumdilFactors = getCobraDilutionDividendList(ai.AssetId, stockPriceVolumeAdjustmentSetting);
                        useDilFactors = (cumdilFactors.Count > 0);

                        // jjd becomes the index of the first record at or after fjd, and kkd the
                        // index of the last record at or before ljd. For records on 1–5 Jan with
                        // fjd = 3 Jan and ljd = 4 Jan, jjd = 2 and kkd = 3. If every record is
                        // before fjd, jjd = pl.Count. If every record is after ljd, kkd = -1 and
                        // the main loop does not run.
                        int jjd = 0;        // Index to start of range
                        int kkd = pl.Count - 1;
                        int i, j;
                        for (j = 0; j < pl.Count; j++)
                        {
                            if (pl[j].Jd >= fjd) { break; }
                            jjd++;
                        }
                        for (i = (int)pl.Count - 1; i >= 0; i--)
                        {
                            if (pl[i].Jd <= ljd) { break; }
                            kkd--;
                        }

                        // An open-ended request is clamped to the last stored
                        // date, so the trailing padding below stops there and does not fill day by
                        // day towards DateTime.MaxValue.
                        if (ljd.DateTime == DateTime.MaxValue)
                        {
                            ljd = pl[pl.Count - 1].Jd;
                        }

                        // Both cursors into cumdilFactors only move forward as i grows. This
                        // relies on the factor list being in ascending date order.
                        int cumdilIdx = 0;
                        int cumdivIdx = 0;
                        CobraDateTimeRecordstatus startJd;
                        // jjd equals pl.Count when no stored record reaches fjd. In that case
                        // nothing is produced, l stays empty, and the later padding steps are
                        // skipped.
                        if (jjd >= 0 &&
                            jjd < pl.Count
                            )
                        {
                            //Are we doing forward padding on a non-live database? If so move back one record
                            if (paddingsetting == PaddingType.Full ||
                                paddingsetting == PaddingType.Forward)
                            {

                                // With Forward or Full padding and fjd = 3 Jan but the first
                                // record on 5 Jan, jjd moves back to the record before 5 Jan. That
                                // earlier bar seeds the padded days, and its own output is trimmed
                                // at the end.
                                if (pl[jjd].Jd > fjd)
                                {
                                    //Move back one, but not more that the actual Min date
                                    jjd--;
                                    if (jjd < 0) { jjd = 0; }
                                    removeEarlierRecords = true;
                                }
                            }

                            // startJd marks the first processed date. Distributions entitled
                            // before it are skipped by the dividend cursor.
                            startJd = pl[jjd].Jd;
                            #region Adjustment of price data
                            for (i = jjd; i <= kkd; i++)
                            {
                                if (i >= 1)
                                {
                                    // The order check runs only when both the previous and the
                                    // current record have a positive status. A record after a
                                    // barrier or a non-positive status is not compared.
                                    if (pl[i - 1].Jd.RecordStatus <= 0)
                                    {
                                        //Do not do this test for the first record after a barrier,
                                        // or immediately after the first 'last' record of a data file.
                                    }
                                    else
                                    {
                                        if (pl[i].Jd.RecordStatus <= 0) // Never allowed to equal zero - barriers replace.
                                        {
                                        }
                                        else
                                        {
                                            // A repeated or earlier date between two
                                            // positive-status records means the whole result is
                                            // discarded.
                                            if (pl[i].Jd <= pl[i - 1].Jd)
                                            {
                                                Console.WriteLine("assetId " + assetId.ToString() + " is corrupted - It has out-of-date or duplicated dates - see dbLog");
                                                AppendToDBLog("assetId " + assetId.ToString() + " is corrupted - It has out-of-date or duplicated dates.");
                                                AppendToDBLog("Previous date: " + pl[i - 1].Jd.DateTime.ToString());
                                                AppendToDBLog("Current date: " + pl[i].Jd.DateTime.ToString());
                                                Console.WriteLine("Current date: " + pl[i].Jd.DateTime.ToString());
                                                // The partly built output is cleared so a corrupt
                                                // asset returns an empty list. The using block
                                                // closes the file as the method leaves.
                                                l.Clear();
                                                releaseLock();
                                                return (OperationResult.DatabaseCorruption, l);

                                            }
                                        }
                                    }
                                }

                                RecPrice pr = pl[i];

                                //Default assumes paddingsetting == NONE - sanity tests done in db.cs on valid passed options.
                                if (pr.Jd.RecordStatus >= 15 && l.Count == 0)
                                {
                                    // Records with status 15 or higher are dropped while nothing
                                    // has been output yet. This guarantees l is non-empty whenever
                                    // the Flat branch below copies from its last bar.
                                    continue;
                                }
                                switch (paddingsetting)
                                {
                                    // For None, only records with status 1 to 14 are kept.
                                    case PaddingType.None:
                                        //Default
                                        if (pr.Jd.RecordStatus < 1) { continue; } // No data - keep triple as per spec.
                                        if (pr.Jd.RecordStatus > 14) { continue; } // No data - keep triple as per spec.
                                        break;
                                    case PaddingType.Flat:
                                        // For Flat, records with status 90 or higher are dropped.
                                        // Records with status 15 to 89 keep their date but take
                                        // the last output close for all four prices.
                                        if (pr.Jd.RecordStatus >= 90) //Default check used for very low quality return value
                                        {
                                            continue; //Just ignore all bad records
                                        }
                                        if (pr.Jd.RecordStatus >= 15) // and set OHLCV to special values
                                        {
                                            pr.Op = (float)l[l.Count - 1].Close;
                                            pr.Hi = (float)l[l.Count - 1].Close;
                                            pr.Lo = (float)l[l.Count - 1].Close;
                                            pr.Cl = (float)l[l.Count - 1].Close;
                                            pr.A2 = (float)l[l.Count - 1].Aux2;
                                            // Aux1 is copied from the previous bar only for the
                                            // equity database.
                                            if (DB == Database.EQUITY) { pr.A1 = (float)l[l.Count - 1].Aux1; }
                                        }
                                        break;
                                    case PaddingType.Forward:
                                        DateTime dt;
                                        // Forward fills each weekday strictly between the last
                                        // output date and the current record. For example, last
                                        // bar Friday and current record Tuesday gives one
                                        // status-95 bar for Monday, with Saturday and Sunday
                                        // skipped.
                                        if (l.Count > 0)
                                        {
                                            dt = l[l.Count - 1].Date;
                                            while (dt < pr.Jd.DateTime.AddDays(-1.0))
                                            {
                                                dt = dt.AddDays(1.0);
                                                if (dt.DayOfWeek == DayOfWeek.Saturday ||
                                                    dt.DayOfWeek == DayOfWeek.Sunday)
                                                { continue; }
                                                // Every filler bar repeats the last close in all
                                                // four prices with zero volume and status 95. Only
                                                // EQUITY also repeats Aux1; the other databases set
                                                // it to zero.
                                                RecOHLC ro = null;
                                                if (DB == Database.EQUITY)
                                                {
                                                    ro = new RecOHLC(dt,
                                                    l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close,
                                                    0,
                                                    l[l.Count - 1].Aux1, l[l.Count - 1].Aux2,
                                                    0,
                                                    95);
                                                }
                                                else if (DB == Database.MUTFUND)
                                                {
                                                    ro = new RecOHLC(dt,
                                                    l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close,
                                                    0,
                                                    0, l[l.Count - 1].Aux2,
                                                    0,
                                                    95);
                                                }
                                                else if (DB == Database.FUTURES)
                                                {
                                                    ro = new RecOHLC(dt,
                                                   l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close,
                                                   0,
                                                   0, l[l.Count - 1].Aux2,
                                                   0,
                                                   95);
                                                }
                                                else
                                                {
                                                    ro = new RecOHLC(dt,
                                                    l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close,
                                                    0,
                                                    0, l[l.Count - 1].Aux2,
                                                    0,
                                                    95);
                                                }
                                                l.Add(ro);
                                            }
                                        }
                                        break;
                                    case PaddingType.Full:
                                        // Full fills the same gap but includes weekends. Friday to
                                        // Tuesday therefore yields bars for Saturday, Sunday and
                                        // Monday.
                                        if (l.Count > 0)
                                        {
                                            dt = l[l.Count - 1].Date;
                                            while (dt < pr.Jd.DateTime.AddDays(-1.0))
                                            {
                                                dt = dt.AddDays(1.0);
                                                RecOHLC ro = null;
                                                if (DB == Database.EQUITY)
                                                {
                                                    ro = new RecOHLC(dt,
                                                        l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close,
                                                        0,
                                                        l[l.Count - 1].Aux1, l[l.Count - 1].Aux2,
                                                        0,
                                                        95);
                                                }
                                                else if (DB == Database.MUTFUND)
                                                {
                                                    ro = new RecOHLC(dt,
                                                        l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close,
                                                        0,
                                                        0, l[l.Count - 1].Aux2,
                                                        0,
                                                        95);
                                                }
                                                else if (DB == Database.FUTURES)
                                                {
                                                    ro = new RecOHLC(dt,
                                                        l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close,
                                                        0,
                                                        0, l[l.Count - 1].Aux2,
                                                        0,
                                                        95);
                                                }
                                                else
                                                {
                                                    ro = new RecOHLC(dt,
                                                        l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close, l[l.Count - 1].Close,
                                                        0,
                                                        0, l[l.Count - 1].Aux2,
                                                        0,
                                                        95);
                                                }
                                                l.Add(ro);
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                //The output of the price record - some adjustments
                                RecOHLC rOut = new RecOHLC(pr.Jd.DateTime,
                                    pr.Op, pr.Hi, pr.Lo, pr.Cl, pr.Vo,
                                    pr.A1, pr.A2,
                                    0, // DilFactOut will be calculated below
                                    pr.Jd.RecordStatus);

                                //Cumulative dividend/dilution adjustment
                                if (useDilFactors)
                                {
                                    // cumdilIdx moves past every factor whose exDate is on or
                                    // before this record. The factor applied is the first one with
                                    // a later exDate. For example, with exDates 1 Feb and 1 May, a
                                    // 10 Mar record uses the 1 May factor, and a record on or
                                    // after 1 May uses none.
                                    while (cumdilIdx < cumdilFactors.Count && pr.Jd.DateTime >= cumdilFactors.Values[cumdilIdx].exDate) { cumdilIdx++; }

                                    // Use this as price applies for all times after exDate and before next exdate.
                                    while (cumdivIdx < cumdilFactors.Count && cumdilFactors.Values[cumdivIdx].entitleDate < startJd.DateTime) { cumdivIdx++; }

                                    // A record on or after the last exDate is left unscaled.
                                    if (cumdilIdx < cumdilFactors.Count)
                                    {
                                        rOut.Open *= (float)cumdilFactors.Values[cumdilIdx].cumdilFactorPrice;
                                        rOut.High *= (float)cumdilFactors.Values[cumdilIdx].cumdilFactorPrice;
                                        rOut.Low *= (float)cumdilFactors.Values[cumdilIdx].cumdilFactorPrice;
                                        rOut.Close *= (float)cumdilFactors.Values[cumdilIdx].cumdilFactorPrice;

                                        // A volume factor of exactly 1 or 0 leaves volume as it
                                        // is, so volume is never divided by zero.
                                        if (cumdilFactors.Values[cumdilIdx].cumdilFactorVolume != 1.0 && cumdilFactors.Values[cumdilIdx].cumdilFactorVolume != 0.0)
                                        {
                                            rOut.Volume /= (float)cumdilFactors.Values[cumdilIdx].cumdilFactorVolume;
                                        }
                                    }

                                    // The distributions summed are those whose entitleDate falls
                                    // after the previous stored record and on or before this one.
                                    // For the first record, the window is from startJd up to this
                                    // date. Several distributions can fall into one bar.
                                    double dilDiv = 0.0;
                                    // Get dividend factor for this jd - there can be many
                                    while (cumdivIdx < cumdilFactors.Count &&
                                        (i == jjd || pl[i - 1].Jd.DateTime < cumdilFactors.Values[cumdivIdx].entitleDate) &&
                                        pr.Jd.DateTime >= cumdilFactors.Values[cumdivIdx].entitleDate)
                                    {
                                        switch (stockPriceVolumeAdjustmentSetting)
                                        {
                                            case AdjustmentType.Capital:
                                            case AdjustmentType.TotalReturn:
                                                dilDiv += cumdilFactors.Values[cumdivIdx].TotalDistribution;
                                                break;
                                            case AdjustmentType.Income:
                                                dilDiv += cumdilFactors.Values[cumdivIdx].OrdinaryDistribution;
                                                break;
                                            case AdjustmentType.NA:
                                                // NA resets the sum on each matching factor, so no
                                                // distribution is reported.
                                                dilDiv = 0.0;
                                                break;
                                        }
                                        cumdivIdx++;
                                    }

                                    // Only a positive sum is written to Aux3, rounded to five
                                    // significant figures. The other bars keep the zero given at
                                    // construction.
                                    if (dilDiv > 0.0)
                                    {
                                        rOut.Aux3 = (float)roundToSignificantFigures(dilDiv,5);
                                    }
                                }

                                //Default assumes paddingsetting == NONE - sanity tests done elsewhere on valid passed options.
                                if (rOut.Status >= 15 &&
                                    i > jjd &&
                                    l.Count > 0)
                                {
                                    // After the first record, a status of 15 or higher replaces
                                    // the adjusted prices with the last output close, which has
                                    // already been adjusted. Volume and aux fields are kept.
                                    rOut.Close = l[l.Count - 1].Close;
                                    rOut.Open = rOut.Close;
                                    rOut.High = rOut.Close;
                                    rOut.Low = rOut.Close;
                                }

                                // Seed or padded records dated before minStartDate are never
                                // output.
                                if (rOut.Date >= minStartDate)
                                {
                                    l.Add(rOut);
                                }
                            }

                        }

                        #endregion Adjustment of price data

                        // Trailing padding runs in two cases. One is Forward or Full padding when
                        // the output stops before ljd. The other, for any padding setting, is when
                        // the last bar is older than the UTC date 20 hours ago.
                        if (((paddingsetting == PaddingType.Full ||
                            paddingsetting == PaddingType.Forward) &&
                            l.Count > 0 &&
                            l[l.Count - 1].Date < ljd.DateTime) ||
                            (l.Count > 0 && l[l.Count - 1].Date < DateTime.UtcNow.AddHours(-20).Date))
                        {
                            //Generate blank records from nullDate to LastReturnDate.
                            RecOHLC ohlc = l[l.Count - 1];
                            DateTime dtd = ohlc.Date;
                            // New bars copy the last bar's prices, Aux1 and Aux2, with zero
                            // volume, zero Aux3 and status 95. They run day by day up to ljd, and
                            // Forward again skips weekends.
                            while (dtd < ljd.DateTime)
                            {
                                dtd = dtd.AddDays(1.0);
                                if ((paddingsetting == PaddingType.Forward) && (dtd.DayOfWeek == DayOfWeek.Saturday || dtd.DayOfWeek == DayOfWeek.Sunday))
                                { continue; }
                                // Only dates inside the requested range are added. Each copies the
                                // last bar, except Aux3 which is zero, with zero volume and status 95.
                                if (dtd >= fjd.DateTime && dtd <= ljd.DateTime)
                                {
                                    RecOHLC roZero = new RecOHLC(dtd, ohlc.Open, ohlc.High, ohlc.Low, ohlc.Close, 0, ohlc.Aux1, ohlc.Aux2, 0, 95);
                                    l.Add(roZero);
                                }
                            }
                        }

                        if (removeEarlierRecords)
                        {
                            // This removes the seed record, and any padding before fjd, that was
                            // added only because removeEarlierRecords was set.
                            while (l.Count > 0 && l[0].Date < fjd.DateTime)
                            {
                                //Remove padded records as no records passed to plugin
                                l.RemoveAt(0);
                            }
                        }

                        //Do Limit if applicable
                        if (limit > 0 && l.Count > limit)
                        {
                            List<RecOHLC> outList = new List<RecOHLC>();
                            // Only the newest limit bars are kept. For example, with 10 bars and
                            // limit 3, indices 7 to 9 are copied. A limit of zero or below keeps
                            // everything.
                            for (int bc = (int)((long)l.Count - limit); bc < l.Count; bc++)
                            {
                                outList.Add(l[bc]);
                            }
                            l = outList;
                        }

                    } //pl.count>0
                } //in
            }
            
            releaseLock();
            // Success is also returned when nothing matched, with an empty list.
            return (OperationResult.Success, l);
        }

        /// <summary>
        /// Rounds num to n significant figures. d is the ceiling of log10 of the absolute value,
        /// and the value is scaled by 10^(n−d), rounded with Math.Round's default midpoint-to-even
        /// rule, and scaled back. For example, with 0.012345678 and n = 5, d = -1, so the value is
        /// scaled by 10^6 to 12345.678, rounded to 12346, and gives 0.012346. Zero returns 0 before
        /// the logarithm is taken.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private double roundToSignificantFigures(double num, int n)
        {
            if (num == 0) { return 0; }
            double d = Math.Ceiling(Math.Log10(num < 0 ? -num : num));
            return Math.Round(num * Math.Pow(10, (n - (int)d))) / Math.Pow(10, (n - (int)d));
        }

        /// <summary>
        /// A default DateTime for fromDate means no lower bound and becomes DateTime.MinValue. A
        /// default toDate means no upper bound and becomes DateTime.MaxValue. Limit, padding and
        /// adjustment settings are passed through unchanged.
        /// </summary>
        internal (OperationResult, List<RecOHLC>) GetData(int assetId, DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(), long limit = -1, PaddingType paddingSetting = PaddingType.None, AdjustmentType stockPriceVolumeAdjustmentSetting = AdjustmentType.NA)
        {
            CobraDateTimeRecordstatus fjd;
            if (fromDate == new DateTime())
            {
                fjd = new CobraDateTimeRecordstatus(DateTime.MinValue);
            }
            else
            {
                fjd = new CobraDateTimeRecordstatus(fromDate);
            }
            CobraDateTimeRecordstatus ljd;
            if (toDate == new DateTime())
            {
                ljd = new CobraDateTimeRecordstatus(DateTime.MaxValue);
            }
            else
            {
                ljd = new CobraDateTimeRecordstatus(toDate);
            }

            // The two fixed flags at the end are passed as true and false on every call made
            // through this method.
            return GetCobraPriceData(assetId, fjd, ljd, limit, paddingSetting, stockPriceVolumeAdjustmentSetting, true, false);
        }
    }
}
