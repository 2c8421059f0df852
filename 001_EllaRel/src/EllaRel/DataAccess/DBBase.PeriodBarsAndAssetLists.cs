using Pelsalia.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace EllaRel.DataAccess
{
	// The "DBBase" class is really the private engine of the DataLayer and provides all the core retrieval capabilities used by
	// (child classes of) the DataClient class.
	public partial class DBBase
	{
        //***************************************************************************************************
        // FUNC: processTableYearly (interimDaily, limit=-1)
        //
        // Processes the meta "Interim Daily" data series, specifically creating a Yearly-only dataset   Neither limit, padding 
        // or Target date range are factored into this process ... any limiting is to be performed AFTER the processing has been
        // performed.
        //***************************************************************************************************
        private List<RecOHLC> processTableYearly(List<RecOHLC> interimDaily, int limit = -1)
        {
            List<RecOHLC> tempA = new List<RecOHLC>();
            RecOHLC currentYear = null;
            int lastYear = 0;

            foreach (RecOHLC r in interimDaily)
            {
                if (currentYear == null)
                {
                    // First record is set up for Year YYYY
                    currentYear = new RecOHLC(r.Date, r.Open, r.High, r.Low, r.Close, 0, 0, 0, 0, r.Status);
                    lastYear = r.Date.Year;
                }

                // A year change closes the bar. On the very first record this is false, because
                // lastYear was just set from it.
                if (r.Date.Year != lastYear)
                {
                    // This is the first trading day of a new year.
                    lastYear = r.Date.Year;
                    // The finished bar is stored as-is. Its Date is the last trading day seen in
                    // that year, not the first.
                    tempA.Add(currentYear);
                    currentYear = new RecOHLC(r.Date, r.Open, r.High, r.Low, r.Close, 0, 0, 0, 0, r.Status);
                }

                // At this point, we've received a trading day within the Yearly window. Update relevant records.
                if (r.High > currentYear.High) currentYear.High = r.High;
                if (r.Low < currentYear.Low) currentYear.Low = r.Low;
                currentYear.Close = r.Close;

                // The bar's Date always ends up as its last trading day, so each period is dated
                // by its final day.
                currentYear.Date = r.Date; // set the date (might be redundant but who cares)
                currentYear.Volume = currentYear.Volume + r.Volume;
                // For CFD, Aux1 holds the latest value. Aux2 is always the latest value, and Aux3
                // is always a sum.
                if (this.DB == Database.CFD)
                {
                    currentYear.Aux1 = r.Aux1;
                }
                else
                {
                    // Outside CFD, Aux1 is summed over the period.
                    currentYear.Aux1 = currentYear.Aux1 + r.Aux1;
                }
                currentYear.Aux2 = r.Aux2;
                currentYear.Aux3 = currentYear.Aux3 + r.Aux3;
            }

            // If the last year is complete, it's already added . Otherwise add it now 
            if (currentYear != null) tempA.Add(currentYear);

            // Keeps the most recent `limit` bars by dropping the oldest. For example, 12 bars with
            // a limit of 5 removes the first 7. A limit of 0 or less keeps everything.
            if (limit > 0 && tempA.Count > limit)
            {
                int deleteCount = tempA.Count - limit;
                tempA.RemoveRange(0, deleteCount);
            }

            return tempA;
        }

        //***************************************************************************************************
        // FUNC: processTableQuarterly (interimDaily, limit=-1)
        //
        // Processes the meta "Interim Daily" data series, specifically creating a Quarterly OHLC   Neither limit, padding 
        // or Target date range are factored into this process ... any limiting is to be performed AFTER the processing has been
        // performed.
        //***************************************************************************************************

        private List<RecOHLC> processTableQuarterly(List<RecOHLC> interimDaily, int limit = -1)
        {
            List<RecOHLC> tempA = new List<RecOHLC>();
            RecOHLC currentQuarter = null;
            int lastYear = 0;
            int lastQuarter = 0;
            int thisQuarter;

            foreach (RecOHLC r in interimDaily)
            {
                if (currentQuarter == null)
                {
                    // First record is set up for Quarter QQ in Year YYYY
                    currentQuarter = new RecOHLC(r.Date, r.Open, r.High, r.Low, r.Close, 0, 0, 0, 0, r.Status);
                    lastYear = r.Date.Year;
                    if (r.Date.Month <= 3) lastQuarter = 1;
                    else if (r.Date.Month <= 6) lastQuarter = 2;
                    else if (r.Date.Month <= 9) lastQuarter = 3;
                    else lastQuarter = 4;
                }


                if (r.Date.Month <= 3) thisQuarter = 1;
                else if (r.Date.Month <= 6) thisQuarter = 2;
                else if (r.Date.Month <= 9) thisQuarter = 3;
                else thisQuarter = 4;
                // The year is checked too, so Q1 of one year is never merged with Q1 of the next
                // when a whole year of data is missing.
                if (thisQuarter != lastQuarter || r.Date.Year!=lastYear)
                {
                    // This is the first trading day of a new quarter.
                    lastQuarter = thisQuarter;
                    lastYear = r.Date.Year;
                    tempA.Add(currentQuarter);
                    currentQuarter = new RecOHLC(r.Date, r.Open, r.High, r.Low, r.Close, 0, 0, 0, 0, r.Status);
                }

                // At this point, we've received a trading day within the Quarterly/Monthly/... window. Update relevant records.
                if (r.High > currentQuarter.High) currentQuarter.High = r.High;
                if (r.Low < currentQuarter.Low) currentQuarter.Low = r.Low;
                currentQuarter.Close = r.Close;

                currentQuarter.Date = r.Date; // set the date (might be redundant but who cares)
                currentQuarter.Volume = currentQuarter.Volume + r.Volume;
                if (this.DB == Database.CFD)
                {
                    currentQuarter.Aux1 = r.Aux1;
                }
                else
                {
                    currentQuarter.Aux1 = currentQuarter.Aux1 + r.Aux1;
                }
                currentQuarter.Aux2 = r.Aux2;
                currentQuarter.Aux3 = currentQuarter.Aux3 + r.Aux3;
            }


            // If the last quarter is complete, it's already added . Otherwise add it now 
            if (currentQuarter != null) tempA.Add(currentQuarter);

            if (limit > 0 && tempA.Count > limit)
            {
                int deleteCount = tempA.Count - limit;
                tempA.RemoveRange(0, deleteCount);
            }

            return tempA;
        }

        private bool IsEndOfQuarter(DateTime lastDayOfData)
        {
            int thisQuarter;
            if (lastDayOfData.Date.Month <= 3) thisQuarter = 1;
            else if (lastDayOfData.Date.Month <= 6) thisQuarter = 2;
            else if (lastDayOfData.Date.Month <= 9) thisQuarter = 3;
            else thisQuarter = 4;

            // Build 01:00 on the first day of the quarter's last month. Q2 gives 1 June 01:00, and
            // after the next step that becomes 30 June 23:00, the last calendar day of the
            // quarter.
            DateTime endOfQuarter = new DateTime(lastDayOfData.Year, thisQuarter * 3, 1, 1, 0, 0);
            // Going forward one month and back two hours lands on the last day of the quarter
            // whatever its length. Starting at 01:00 rather than midnight keeps the result on the
            // same calendar day.
            endOfQuarter = endOfQuarter.AddMonths(1).AddHours(-2); // we don't want to cross DST boundaries

            // Normally this would see us on the last day of the month BUT we are 
            // dealing with some weird cases (i.e. GFUS shuts down on June 26 2020 ... January 4 2020).
            // So Iterate down beyond the 2 trading day limit to see if it's valid.
            while (endOfQuarter.DayOfWeek == DayOfWeek.Saturday || endOfQuarter.DayOfWeek == DayOfWeek.Sunday) endOfQuarter = endOfQuarter.AddDays(-1);

            // Only the date part is compared, so any time of day on the last weekday counts as the
            // end of the quarter. A date after that weekday (a weekend) also counts.
            if (lastDayOfData.Date < endOfQuarter.Date) return false;
            return true;
        }

        //***************************************************************************************************
        // FUNC: processTableMonthly (interimDaily, limit=-1, MonthlyChart)
        //
        // Processes the meta "Interim Daily" data series, specifically creating a Monthly OHLC   Neither limit, padding 
        // or Target date range are factored into this process ... any limiting is to be performed AFTER the processing has been
        // performed.
        //***************************************************************************************************

        private List<RecOHLC> processTableMonthly(List<RecOHLC> interimDaily, int limit = -1, MonthlyChartType MonthlyChart = MonthlyChartType.Completed)
        {

            // All the incomming data comes to us as a block, date ordered ascending.

            List<RecOHLC> tempA = new List<RecOHLC>();
            RecOHLC currentMonthly = null;

            int lastMonth = 0;
            int lastYear = 0;
            DateTime lastDate = DateTime.MinValue;
            foreach (RecOHLC r in interimDaily)
            {
                if (currentMonthly == null)
                {
                    // First record is set up for Month MM in Year YYYY
                    currentMonthly = new RecOHLC(r.Date, r.Open, r.High, r.Low, r.Close, 0, 0, 0, 0, r.Status);
                    lastMonth = r.Date.Month;
                    lastYear = r.Date.Year;
                }


                // Month and year together identify the period, so January 2023 and January 2024
                // stay apart even with a gap in the data.
                if (r.Date.Month != lastMonth || r.Date.Year != lastYear)
                {
                    // This is the first trading day of a new month.
                    lastMonth = r.Date.Month;
                    lastYear = r.Date.Year;
                    tempA.Add(currentMonthly);
                    currentMonthly = new RecOHLC(r.Date, r.Open, r.High, r.Low, r.Close, 0, 0, 0, 0, r.Status);
                }

                // At this point, we've received a trading day within the Quarterly/Monthly/... window. Update relevant records.
                if (r.High > currentMonthly.High) currentMonthly.High = r.High;
                if (r.Low < currentMonthly.Low) currentMonthly.Low = r.Low;
                currentMonthly.Close = r.Close;
                currentMonthly.Date = r.Date; // set the date (might be redundant but who cares)
                currentMonthly.Volume = currentMonthly.Volume + r.Volume;
                if (this.DB == Database.CFD)
                {
                    currentMonthly.Aux1 = r.Aux1;
                }
                else
                {
                    currentMonthly.Aux1 = currentMonthly.Aux1 + r.Aux1;
                }
                currentMonthly.Aux2 = r.Aux2;
                currentMonthly.Aux3 = currentMonthly.Aux3 + r.Aux3;

                lastDate = r.Date;
            }


            // If the last monthly is complete, it's already added . Otherwise add it now 
            if (currentMonthly != null)
            {
                // In Completed mode the last month is always added. Otherwise it is added only if
                // the data reaches the month's last weekday.
                if (MonthlyChart == MonthlyChartType.Completed || IsEndOfMonth(currentMonthly.Date))
                {
                    tempA.Add(currentMonthly);
                }
                else if (MonthlyChart == MonthlyChartType.IncludeBestGuessAtPartial)
                {
                    // In best-guess mode a partial month is still kept once the clock has moved
                    // past it. The month check alone would fail in December against January, so
                    // the year check covers that case.
                    if ((lastDate.Month < DateTime.Now.Month) || (lastDate.Year < DateTime.Now.Year))
                    {
                        tempA.Add(currentMonthly);
                    }
                }
            }

            // Trimming happens after the partial-period decision, so a dropped partial month does
            // not use up one of the `limit` slots.
            if (limit > 0 && tempA.Count > limit)
            {
                int deleteCount = tempA.Count - limit;
                tempA.RemoveRange(0, deleteCount);
            }

            return tempA;
        }

        private bool IsEndOfMonth(DateTime lastDayOfData)
        {
            // Build 01:00 on the first of the month. For February 2024, one month forward and two
            // hours back gives 29 February 23:00.
            DateTime endOfMonth = new DateTime(lastDayOfData.Year, lastDayOfData.Month, 1, 1, 0, 0);
            endOfMonth = endOfMonth.AddMonths(1).AddHours(-2); // we don't want to cross DST boundaries

            // Normally this would see us on the last day of the month BUT we are 
            // dealing with some weird cases (i.e. GFUS shuts down on June 26 2020 ... January 4 2020).
            // So Iterate down beyond the 2 trading day limit to see if it's valid.
            while (endOfMonth.DayOfWeek == DayOfWeek.Saturday || endOfMonth.DayOfWeek == DayOfWeek.Sunday) endOfMonth = endOfMonth.AddDays(-1);

            // Only the dates are compared. Data that stops before the month's last weekday means
            // the month is still open.
            if (lastDayOfData.Date < endOfMonth.Date) return false;
            return true;
        }
        //***************************************************************************************************
        // FUNC: processTableWeekly (interimDaily, limit=-1)
        //
        // Processes the meta "Interim Daily" data series, specifically creating a Weekly OHLC   Neither limit, padding 
        // or Target date range are factored into this process ... any limiting is to be performed AFTER the processing has been
        // performed.
        //
        // Note: There are a few wrinkles to the weekly patterns. Markets will use different conventions around the placement of the 
        //       week i.e. some will treat the week as Monday-Sunday (thereby putting the weekly bar on Monday) whilst others will use
        //       Sunday - Saturday which will place the weekly bar on Sunday (as yesterday was).
        //
        //       There is also the weekend case whereby trading occurs on a Sunday, as well as the detail for Israel, which operates 
        //       Sunday-Thursday
        //       
        //       We handle these by checking whether this enddate is less than or equal the beginning date of the subset jump to a 
        //       new week, even this means we jump slightlty ahead (a long weekend).
        //***************************************************************************************************

        private List<RecOHLC> processTableWeekly(List<RecOHLC> interimDaily, int limit = -1, WeeklyChartType weeklycharttype = WeeklyChartType.Completed)
        {

            // All the incomming data comes to us as a block, date ordered ascending.

            List<RecOHLC> tempA = new List<RecOHLC> ();
            RecOHLC currentWeek = null;
            int lastWeekday = -1;
            double lastDateofData = 0;
            foreach (RecOHLC r in interimDaily)
            {
                if (currentWeek == null)
                {
                    // First record is set up for Day x, date and weekday x

                    currentWeek = new RecOHLC(r.Date, r.Open, r.High, r.Low, r.Close, r.Volume, r.Aux1, r.Aux2, r.Aux3, r.Status);
                    // The weekly bar copies the first day's values and then adds that same day
                    // again below. Clearing the summed fields first stops the first day from being
                    // counted twice.
                    currentWeek.Volume = 0;
                    // For CFD the Aux1 field is carried as the latest value rather than summed, so
                    // it is not cleared.
                    if (DB != Database.CFD) currentWeek.Aux1 = 0;
                    currentWeek.Aux3 = 0; 
                    lastWeekday = -1;
                    var initTime = r.Date.Date;
                    // Whole-day OLE dates only, so the gap test below counts calendar days and
                    // ignores time of day.
                    lastDateofData = initTime.ToOADate();

                }

                // A new week starts when the weekday does not go up (a Monday after a Friday), or
                // when more than 6 days have passed since the last trading day. The day count
                // catches gaps where the weekday still goes up, such as a Tuesday 8 days after a
                // Monday.
                if ((int)r.Date.DayOfWeek <= lastWeekday || (r.Date.ToOADate() - lastDateofData) > 6 )
                {
                    


                    // This is the first trading day of a new week.
                    tempA.Add(currentWeek);
                    // Same clearing as for the first week. Volume, Aux1 (except CFD) and Aux3 are
                    // summed, and the update below adds this day once.
                    currentWeek = new RecOHLC(r.Date, r.Open, r.High, r.Low, r.Close, r.Volume, r.Aux1, r.Aux2, r.Aux3, r.Status);
                    currentWeek.Volume = 0;
                    if (DB != Database.CFD) currentWeek.Aux1 = 0;
                    currentWeek.Aux3 = 0;

                }
               
                // At this point, we've received a trading day within the Quarterly/Monthly/... window. Update relevant records.
                if (r.High > currentWeek.High) currentWeek.High = r.High;
                if (r.Low < currentWeek.Low) currentWeek.Low = r.Low;
                currentWeek.Close = r.Close;

                currentWeek.Date = r.Date; // set the date (might be redundant but who cares)
                currentWeek.Volume = currentWeek.Volume + r.Volume;
                if (this.DB == Database.CFD)
                {
                    currentWeek.Aux1 = r.Aux1;
                }
                else
                {
                    currentWeek.Aux1 = currentWeek.Aux1 + r.Aux1;
                }
                currentWeek.Aux2 = r.Aux2;
                currentWeek.Aux3 = currentWeek.Aux3 + r.Aux3;
                // Saved after the update so the next record compares against the last trading day
                // of the current bar.
                lastWeekday = (int)r.Date.DayOfWeek;
                var lastTime = r.Date.Date;
                lastDateofData = lastTime.ToOADate();

            }


            // In all cases, so far as ORE is concerned, the content of the week will be evaluated, so the partial weeks are
            // merely "good enough" interpretations ... but really only designed to be "better than last week".
            if (currentWeek != null )
            {
                // The last week counts as complete once data reached Friday or Saturday (DayOfWeek
                // values 5 and 6). A Sunday-only last week has value 0 and is never treated as
                // complete by this test.
                if (weeklycharttype == WeeklyChartType.Completed || lastWeekday >= (int)(DayOfWeek.Friday))
                {
                    // This is a full week (and taken to be "valid"), so add it to the pile.
                    tempA.Add(currentWeek);
                }
                else if (weeklycharttype == WeeklyChartType.IncludeBestGuessAtPartial)
                {
                    // Note that 'rightnow' represents the computer's time as an Eastern time equiv (currently +10 sinc we rarely update ToDate to current).
                    DateTime rightnow = DateTime.UtcNow.AddHours(10d);

                    // Is this RTN... the days of the week remaining in this week are less than the days of the week that we had (i.e. we're anticipating a partial end on this week)
                    // OR we're out past the 7 calendar days (very unlikely for this), then just add it.
                    if (rightnow.DayOfWeek < currentWeek.Date.DayOfWeek || rightnow.Subtract(currentWeek.Date).Days > 7)
                    {
                        tempA.Add(currentWeek);
                    }
                    else if (rightnow.DayOfWeek == DayOfWeek.Sunday)
                    {
                        // Handle the Sunday case - any Friday data will be from last week
                        tempA.Add(currentWeek);
                    }
                    else if (rightnow.DayOfWeek == DayOfWeek.Friday || rightnow.DayOfWeek == DayOfWeek.Saturday)
                    {
                        // ... or if the Time is Friday/Saturday then we need to find out the 'nextEditionTime' from the MErcury Catalog, and check that value.
                        // If it's more than 24 hours away, then allude to a complete Weekly.
                        if ((nextEdition - DateTime.Now).TotalHours > 24)
                        {
                            tempA.Add(currentWeek);
                        }
                    }

                }
            }

            if (limit > 0 && tempA.Count > limit)
            {
                int deleteCount = tempA.Count - limit;
                tempA.RemoveRange(0, deleteCount);
            }

            return tempA;
        }

		//***************************************************************************************************
		// FUNC: GetRecordCount(assetID, fromDate, toDate, paddingSetting)
		//
		// Gets record count for specified asset. If a from or to date is provided, counts records within that range.  Unless
		// specified, we don't allow missing to be set as it impacts the counts (missing records are built through a loop so can't
		// be included at the database level.
		//***************************************************************************************************
		internal (OperationResult result, int count) GetRecordCount(int assetId, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.NoPadding)
		{             
			(OperationResult result, List<RecOHLC> ohlcs) = GetData(assetId, fromDate, toDate, -1, paddingSetting, AdjustmentType.NotAdjusted);

			if (result.IsSuccess())
			{
				return (result, ohlcs.Count);
			}

			// A count of -1 marks failure, so callers can tell it apart from a real count of zero.
			return (result, -1);
		}

        //***************************************************************************************************
        // FUNC: GetAssetInfo(symbol)
        //
        // Returns an AssetInfo object (or null on failure) with the relevant information for the given asset.
        //***************************************************************************************************
        internal AssetInfo GetAssetInfo(string symbol)
        {
            AssetInfo ai = null;

            // Note that this edit now means we ignore inactive contracts (aka 'dead') when doing the lookup.
            string sql = " SELECT A1.assetid, A1.code, I1.issuername, A1.description, COALESCE(ac1.classificationid,'0') as gics, A1.firstquoted, I1.icb, A1.assettypeid, A1.statuscodeid, E1.institutionname  " +
                        " FROM asset A1 " +
                        " JOIN issuer I1 ON A1.issuerid=I1.issuerid " +
                        " JOIN exchange E1 ON E1.exchid=A1.exchid " +
                        " LEFT JOIN assetclassification ac1 ON ac1.assetid=A1.assetid AND ac1.classificationschemeid=1 AND ac1.recordstatus=1 " +
                        " WHERE A1.statuscodeid>0 " +
                        " AND A1.code LIKE ? " + 
                        String.Format(" AND (A1.pcode &{0}> 0)", APIHelper.LastUpdate)+
                        " LIMIT 1";

            #region SQL
            // This overload does not take the shared lock, unlike the by-id overload and the list
            // methods.
            using (SQLiteCommand cmdGetAssetInfo = new SQLiteCommand(sql, dbCoreCon))
            {
                cmdGetAssetInfo.Parameters.Add(new SQLiteParameter(DbType.String));
                try
                {
                    cmdGetAssetInfo.Parameters[0].Value = symbol;
                    NGTable tblAssetInfo = new NGTable(cmdGetAssetInfo);
                    if (!tblAssetInfo.EOF)
                    {
                        DateTime firstquoted = DateTime.MinValue;
                        int? val = tblAssetInfo.FieldNAsInteger(5);
                        if (val != null)
                        {
                                // firstquoted is stored as an OLE automation day number. When the
                                // value is null, the date stays DateTime.MinValue.
                                firstquoted = DateTime.FromOADate((double)val);

                        }
                        ai = new AssetInfo(tblAssetInfo.FieldAsInteger(0), tblAssetInfo.FieldNAsString(1),
                                            tblAssetInfo.FieldNAsString(2), tblAssetInfo.FieldNAsString(3),
                                            int.Parse(tblAssetInfo.FieldNAsString(4)), firstquoted, this.DB,
                                            tblAssetInfo.FieldNAsString(6), tblAssetInfo.FieldAsInteger(7), tblAssetInfo.FieldAsInteger(8));
                        ai.ExchangeName = tblAssetInfo.FieldNAsString(9);
                    }
                    tblAssetInfo.Close();
                }
                catch (Exception ex)
                {
                    // Errors are only logged. The caller gets null, the same result as when no
                    // asset is found.
                    AppendToDBLog("GetAssetInfo for DB " + this.DB.ToString() + " Exception {" + ex.Message + "}");
                }
            }
            #endregion

            return ai;
        }
        
        //***************************************************************************************************
        // FUNC: GetFirstdateLastdateReccount(assetId, out firstDate, out lastDate, out recordCount, paddingSetting, stockPriceVolumeAdjustmentSetting)
        //
        // Returns the first and last date, and the number of records available, for data of a specified padding nature and price volume adjustment type
        //***************************************************************************************************
        
                           
        internal void GetFirstdateLastdateReccount(int assetId, out DateTime firstDate, out DateTime lastDate, out int recordCount, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting)
        {
            firstDate = DateTime.MinValue;
            lastDate = DateTime.MinValue;
            // On failure or empty data the outputs stay at MinValue, MinValue and -1.
            recordCount = -1;

            (OperationResult result, List<RecOHLC> tempOHLCs) = GetData(assetId, paddingSetting, stockPriceVolumeAdjustmentSetting, -1, true);
            
            if (result.IsSuccess() && tempOHLCs.Count > 0)
            {
                firstDate = tempOHLCs[0].Date;
                // The first and last entries are used as the date range, which relies on GetData
                // returning rows in ascending date order.
                lastDate = tempOHLCs[(tempOHLCs.Count - 1)].Date;
                recordCount = tempOHLCs.Count;
            }
        }
 
        //***************************************************************************************************
        // FUNC: GetAssetTypeCollection (assetId)
        //
        // Returns an AssetTypeCollection object (or null on failure) with the specified asset's basetype and optional subtypes.
        //***************************************************************************************************
        internal AssetTypeCollection GetAssetTypeCollection(int assetId)
        {
            AssetTypeCollection atc = new AssetTypeCollection();
            atc.BaseType = AssetBaseType.Undefined;
            // these are optional and only sometimes set
            atc.Subtype1 = null;
            atc.Subtype2 = null;
            atc.Subtype3 = null;
            // new extended subtypes
            atc.ListingType = AssetListingType.Undefined;
            atc.PriceType = AssetPriceType.Undefined;
            atc.StatusCode = AssetStatusCode.Undefined;

            // The lock is taken after the defaults are set but before the query. Returning null
            // here, as opposed to an Undefined collection, tells a lock failure apart from a
            // missing asset.
            if (!getASharedLock())
            {
                AppendToDBLog("GetAssetInfo: Unable to obtain read lock on database " + DbName);
                return null;
            }

            #region SQL
            // Note that this edit now means dead contracts
            //  - are ignored when doing the lookup
            //  - are included as lite if this symbol has not been updated since before we started recording last updates
            string sql = " SELECT assetbasetypeid,assetsubtype1id,assetsubtype2id,assetsubtype3id,listingtypeid,pricetypeid,statuscodeid" +
                        " FROM asset A1 "+
                        " WHERE "+
                        " A1.assetid=? " +
                        String.Format(" AND (A1.pcode &{0}> 0)", APIHelper.LastUpdate)+
                        " LIMIT 1";
            #endregion
            using (SQLiteCommand cmdGetAsaset = new SQLiteCommand(sql, dbCoreCon))
            {
                cmdGetAsaset.Parameters.Add(new SQLiteParameter(DbType.String));
                try
                {
                    cmdGetAsaset.Parameters[0].Value = assetId;
                    NGTable tblAssetType = new NGTable(cmdGetAsaset);
                    // When no row matches, the collection keeps every field Undefined or null
                    // instead of returning null.
                    if (!tblAssetType.EOF)
                    {
                        atc.BaseType = (AssetBaseType)tblAssetType.FieldAsInteger(0);
                        atc.Subtype1 = tblAssetType.FieldNAsInteger(1);
                        atc.Subtype2 = tblAssetType.FieldNAsInteger(2);
                        atc.Subtype3 = tblAssetType.FieldNAsInteger(3);
                        atc.ListingType = (AssetListingType)tblAssetType.FieldAsInteger(4);
                        atc.PriceType = (AssetPriceType)tblAssetType.FieldAsInteger(5);
                        atc.StatusCode = (AssetStatusCode)tblAssetType.FieldAsInteger(6);
                    }
                    tblAssetType.Close();
                }
                catch (Exception ex)
                {
                    AppendToDBLog("GetAsssetTypeCollection for DB " + this.DB.ToString() + " Exception {" + ex.Message + "}");
                    // On an exception the caller gets null, but the lock is still released below.
                    atc = null;
                }
            }
            releaseLock();

            return atc;
        }

        
        //***************************************************************************************************
        // internal FUNC: GetAssetInfo(assetId)
        //
        // Returns an assetinfo object for a specific asset by Id.
        //***************************************************************************************************
        internal AssetInfo GetAssetInfo(int assetId)
        {
            if (!getASharedLock())
            {
                AppendToDBLog("GetAssetInfo: Unable to obtain read lock on database " + DbName);
                return null;
            }

            AssetInfo ai = null;
            // Note that this edit now means dead contracts
            //  - are ignored when doing the lookup
            //  - are included as lite if this symbol has not been updated since before we started recording last updates
            string sql = " SELECT A1.assetid, A1.code, I1.issuername, A1.description, COALESCE(ac1.classificationid,'0') as gics, A1.firstquoted, I1.icb, A1.assettypeid, A1.statuscodeid, E1.institutionname    " +                                            
                            " FROM asset A1 " +
                            " JOIN issuer I1 ON A1.issuerid=I1.issuerid " +
                            " JOIN exchange E1 ON E1.exchid=A1.exchid " +
                            " LEFT JOIN assetclassification ac1 ON ac1.assetid=A1.assetid AND ac1.classificationschemeid=1 AND ac1.recordstatus=1 " +
                            " WHERE A1.statuscodeid>0 " +
                         " AND A1.assetid=? " +
                        String.Format(" AND (A1.pcode &{0}> 0)", APIHelper.LastUpdate)+
                        " LIMIT 1";

            #region SQL
            using (SQLiteCommand cmdGetAssetInfo = new SQLiteCommand(sql, dbCoreCon))
            {
                cmdGetAssetInfo.Parameters.Add(new SQLiteParameter(DbType.String));
                try
                {
                    cmdGetAssetInfo.Parameters[0].Value = assetId;
                    NGTable tblAssetInfo = new NGTable(cmdGetAssetInfo);
                    if (!tblAssetInfo.EOF)
                    {
                        
                        DateTime? firstquoted = tblAssetInfo.FieldNAsDateTime(5);
                        // When the first-quoted date is null it falls back to MinValue, whereas
                        // the list methods fall back to MaxValue.
                        if (firstquoted == null) firstquoted = DateTime.MinValue;
                        ai = new AssetInfo(tblAssetInfo.FieldAsInteger(0), tblAssetInfo.FieldNAsString(1),
                                            tblAssetInfo.FieldNAsString(2), tblAssetInfo.FieldNAsString(3),
                                            int.Parse(tblAssetInfo.FieldNAsString(4)), (DateTime)firstquoted, this.DB,
                                            tblAssetInfo.FieldNAsString(6), tblAssetInfo.FieldAsInteger(7), tblAssetInfo.FieldAsInteger(8));
                        ai.ExchangeName = tblAssetInfo.FieldNAsString(9);
                    }
                    tblAssetInfo.Close();
                }
                catch (Exception ex)
                {
                    AppendToDBLog("GetAssetInfo for DB " + this.DB.ToString() + " Exception {" + ex.Message + "}");
                }
            }
            #endregion

            // The lock is released on every path after it was taken, because exceptions are caught
            // inside the using block.
            releaseLock();
            return ai;
        }


        //***************************************************************************************************
        // PUB: GetAdvancedAssetList()
        //
        // Returns a generic list containing the set of assets in the database. 
        //
        // Note that we're only looking for what's active ... so all types
        // are acceptable.
        //***************************************************************************************************
        public List<AssetInfoAdv> GetAdvancedAssetList()
        {
            List<AssetInfoAdv> assets = new List<AssetInfoAdv>();


            if (!getASharedLock())
            {
                AppendToDBLog("GetAdvancedAssetList: Unable to obtain read lock on database " + DbName);
                return null;
            }
            // The shared command object is reused, so this lock serialises its use between
            // threads. The database read lock is taken first and released last.
            lock (dbcGetAdvancedAssetListLock)
            {   
                NGTable tblAssetInfo = null;
                try
                {
                    tblAssetInfo = new NGTable(dbcGetAdvancedAssetList);

                    while (!tblAssetInfo.EOF)
                    {

                        DateTime? firstqu = tblAssetInfo.FieldNAsDateTime(5);
                        // A missing first-quoted date becomes MaxValue here, unlike the
                        // single-asset lookup, which uses MinValue.
                        if (firstqu == null) firstqu = DateTime.MaxValue;
                        int assetId = tblAssetInfo.FieldAsInteger(0);
                        string symbol = tblAssetInfo.FieldNAsString(1);
                        string description = tblAssetInfo.FieldNAsString(3);
                        string issuer = tblAssetInfo.FieldNAsString(2);
                        int? classificationResults = int.Parse(tblAssetInfo.FieldNAsString(4));
                        long? classification = null;
                        if (classificationResults != null)
                        {
                            // The classification can be null here. AssetInfoAdv takes a nullable
                            // long, unlike GetAssetList, which parses it as an int.
                            classification = (long)classificationResults;
                        }
                        string icb = tblAssetInfo.FieldNAsString(6);
                        int assettypeid = tblAssetInfo.FieldAsInteger(7);
                        int assetstatusid = tblAssetInfo.FieldAsInteger(8);
                        string exchangeName = tblAssetInfo.FieldNAsString(9);
                        string comments = tblAssetInfo.FieldNAsString(10);
                        string metadata = tblAssetInfo.FieldNAsString(11);
                                        
                        AssetInfoAdv ai = new AssetInfoAdv(assetId, symbol, issuer, description, classification, (DateTime)firstqu, this.DB, icb, assettypeid, assetstatusid, comments, metadata);
                        if (ai != null)
                        {
                            ai.ExchangeName = exchangeName;
                            assets.Add(ai);
                        }
                        // The cursor must move forward every pass or the loop never ends.
                        tblAssetInfo.Next();

                        
                    }
                }
                catch (Exception ex)
                {
                    AppendToDBLog("GetAdvancedAssetList with Exception {" + ex.Message + "}");
                    // Any failure partway through discards the rows read so far and returns null.
                    assets = null;
                }
                finally
                {
                    if (tblAssetInfo != null) tblAssetInfo.Close();
                }
            }

            releaseLock();
            return assets;
        }

        //***************************************************************************************************
        // PUB: GetAssetList()
        //
        // Returns a generic list containing the set of assets in the database. 
        //
        // Note that we're only looking for what's active ... so all types
        // are acceptable.
        //***************************************************************************************************

        [Obsolete("This function will remain active for the forseable future but it is recommended that Watchlists be used for retrieval of Asset information")] 
        public List<AssetInfo> GetAssetList()
        {
            List<AssetInfo> assets = new List<AssetInfo>();


            if (!getASharedLock())
            {
                AppendToDBLog("GetAssetList: Unable to obtain read lock on database " + DbName);
                return null;
            }
            lock (dbcGetAssetListLock)
            {
                NGTable tblAssetInfo = null;
                try
                {
                    tblAssetInfo = new NGTable(dbcGetAssetList);

                    while (!tblAssetInfo.EOF)
                    {

                        DateTime? firstqu = tblAssetInfo.FieldNAsDateTime(5);
                        if (firstqu == null) firstqu = DateTime.MaxValue;
                        int assetId = tblAssetInfo.FieldAsInteger(0);
                        string symbol = tblAssetInfo.FieldNAsString(1);
                        string description = tblAssetInfo.FieldNAsString(3);
                        string issuer = tblAssetInfo.FieldNAsString(2);
                        // int.Parse throws on a null or non-numeric classification, and the catch
                        // below then makes the whole list null.
                        int classification = int.Parse(tblAssetInfo.FieldNAsString(4));
                        string icb = tblAssetInfo.FieldNAsString(6);
                        int assettypeid = tblAssetInfo.FieldAsInteger(7);
                        int statusid = tblAssetInfo.FieldAsInteger(8);
                        AssetInfo ai = new AssetInfo(assetId, symbol, issuer, description, classification, (DateTime)firstqu, this.DB,
                            icb, assettypeid, statusid);
                        if (ai != null)
                        {
                            ai.ExchangeName = tblAssetInfo.FieldNAsString(9);
                            assets.Add(ai);
                        }
                        tblAssetInfo.Next();


                    }
                }
                catch (Exception ex)
                {
                    AppendToDBLog("getAssetList with Exception {" + ex.Message + "}");
                    assets = null;
                }
                finally
                {
                    if (tblAssetInfo != null) tblAssetInfo.Close();
                }
            }

            releaseLock();
            return assets;
        }



        //***************************************************************************************************
        // FUNC: GetValidDates()
        //
        // This is a functional part of NCLN.  It reads from the database using GetData but there is a control
        // mechanism implemented within.
        // 
        // Previously, the call was routed via Format.
        //
        // Now that this vestigial approach has been removed, we can just use GetData, pass the padding parameters, 
        // and build a collection of RecIndicator from the results.
        //***************************************************************************************************
        internal (OperationResult result, List<RecIndicator> indicators) GetValidDates (int assetId, DateTime startDate, DateTime endDate, 
                                                                                        PaddingType paddingSetting = PaddingType.NoPadding, 
                                                                                        int limit = -1)
        {
            List<RecIndicator> premiseIndicator = new List<RecIndicator>();
            (OperationResult result, List<RecOHLC> ohlcs) = GetData(assetId, startDate, endDate, paddingSetting, AdjustmentType.NotAdjusted, limit, true);

            if (!result.IsSuccess()) 
            {
                // On failure the caller gets the failing result and an empty list, never null.
                return (result, premiseIndicator);         
            }

            if (ohlcs.Count > 0)
            {
                // Make Dates collection from ohlcs results
                foreach (RecOHLC r in ohlcs)
                {

                    RecIndicator ri = new RecIndicator();
                    ri.Date = r.Date;
                    // Only the dates matter to callers, so every value is zero.
                    ri.Value = 0;
                    premiseIndicator.Add(ri);
                }
            }
            
            return (OperationResult.Success, premiseIndicator);
        }


    }

}
