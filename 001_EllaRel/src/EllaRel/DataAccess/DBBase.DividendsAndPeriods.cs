/*
 * Reads dividend, dilution and price history for one asset from SQLite and turns the rows into
 * DilutionInfo, AggregatedDividendInfo, DividendInfo and RecOHLC lists. Most dividend readers
 * first take a shared lock with getASharedLock, and after that every exit path, including
 * failures, calls releaseLock. GetDilutionInfo takes no lock and reads dbCoreCon directly. Several
 * readers choose dbCoreCon or dbPriceCon depending on whether dbPriceCon is null. The GetData
 * family gets daily bars from GetCobraPriceData; the W, M, Q and Y variants then group those bars
 * with the processTable helpers and can drop a trailing period that has not yet ended.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Pelsalia.Tools;
using System.Linq;

namespace EllaRel.DataAccess
{
    public partial class DBBase
    {
        /// <summary>
        /// Returns the dilution rows for an asset whose ex date is on or after the class field
        /// minStartDate, in ex-date order, paired with a status. No shared lock is taken here,
        /// unlike the dividend readers below. On an exception the rows read so far are still
        /// returned, marked ErrorAccessingItem.
        /// </summary>
        internal (OperationResult, List<DilutionInfo>) GetDilutionInfo(int assetId)
        {
            var dilutionList = new List<DilutionInfo>();
            SQLiteDataReader dilutionRdr = null;
            try
            {
                // The rows are ordered by exdate and then dilutioncount, so several events on one
                // ex date come back in a fixed order. The type and record-status filters are
                // applied in the SQL itself.
                var dilutionCmd = new SQLiteCommand("SELECT exdate,dilfact,diltypeid,entitledate,trdilfact" +
                    " FROM dilution WHERE assetid=? AND diltypeid<55 AND recordstatus=1 AND exdate>= ? ORDER BY exdate,dilutioncount");
                dilutionCmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int32));
                dilutionCmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.String));
                dilutionCmd.Connection = dbCoreCon;
                dilutionCmd.Parameters[0].Value = assetId;
                // Parameters are positional, so the order of the two Add calls above must match
                // the two question marks: asset id first, then the start date as the text form of
                // its OLE Automation day number.
                dilutionCmd.Parameters[1].Value = minStartDate.ToOADate().ToString();
                dilutionRdr = dilutionCmd.ExecuteReader();
                if (dilutionRdr.HasRows)
                {
                    while (dilutionRdr.Read())
                    {
                        // Both date columns are read as whole OLE Automation day numbers, so
                        // FromOADate gives midnight of that day with no time part.
                        DateTime exdate = DateTime.FromOADate(dilutionRdr.GetInt32(0));
                        double dilfact = dilutionRdr.GetDouble(1);
                        int diltypeid = dilutionRdr.GetInt32(2);
                        DateTime entitleDate = DateTime.FromOADate(dilutionRdr.GetInt32(3));
                        double trdilfact = dilutionRdr.GetDouble(4);
                        var dilutionInfo = new DilutionInfo(exdate, entitleDate, dilfact, trdilfact, diltypeid);
                        dilutionList.Add(dilutionInfo);
                    }
                }
                dilutionRdr.Close();
            }
            catch (Exception e)
            {
                // The error is only written to the console. The reader is closed if it was opened,
                // and the partial list goes back with ErrorAccessingItem.
                Console.WriteLine(e.Message);
                dilutionRdr?.Close();
                return (OperationResult.ErrorAccessingItem, dilutionList);
            }

            return (OperationResult.Success, dilutionList);
        }

        /// <summary>
        /// Returns aggregated dividend rows for an asset under a shared lock. If the lock can't be
        /// taken, the result is DatabaseNotAvailableTemporary with an empty list.
        /// </summary>
        internal (OperationResult, List<AggregatedDividendInfo>) GetAggregatedDividendInfo(int assetId)
        {
            var retval = new List<AggregatedDividendInfo>();
            if (!getASharedLock())
            {
                AppendToDBLog("GetAggregatedDividendInfo: Unable to obtain read lock on database " + DbName);
                // No lock is held on this path, so nothing is released before returning.
                return (OperationResult.DatabaseNotAvailableTemporary, retval);
            }

            // The query runs only when dbPriceCon is null. Otherwise nothing is read and the
            // method returns Success with an empty list.
            if (dbPriceCon == null)
            {
                Pelsalia.Tools.NGTable tbl = null;
                try
                {
                    var cmd = new SQLiteCommand(getAggregatedDividendInfo, dbCoreCon);
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                    cmd.Parameters[0].Value = assetId;

                    tbl = new Pelsalia.Tools.NGTable(cmd);

                    while (!tbl.EOF)
                    {
                        // The row holds a non-null date in column 0 and two nullable doubles in
                        // columns 1 and 2.
                        var divInfo = new AggregatedDividendInfo(assetId, tbl.FieldAsDateTime(0), tbl.FieldNAsDouble(1), tbl.FieldNAsDouble(2));
                        retval.Add(divInfo);
                        tbl.Next();
                    }
                    tbl.Close();
                }
                catch
                {
                    // The table is closed and the lock released before returning, so a failed read
                    // never leaves the shared lock held.
                    tbl?.Close();
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, retval);
                }
            }
            releaseLock();
            return (OperationResult.Success, retval);
        }

        /// <summary>
        /// Fills dividendList through the out parameter and returns only a status. The list is
        /// created before the lock is tried, so callers always get a non-null list, empty on any
        /// early return.
        /// </summary>
        internal OperationResult GetDividendInfo(int assetId, out List<DividendInfo> dividendList)
        {
            dividendList = new List<DividendInfo>();
            if (!getASharedLock())
            {
                AppendToDBLog("GetDividendInfo: Unable to obtain read lock on database " + DbName);
                // This method reports a lock failure as DatabaseNotAvailable, while the
                // tuple-returning readers here use DatabaseNotAvailableTemporary.
                return OperationResult.DatabaseNotAvailable;
            }

            if (dbPriceCon == null)
            {
                Pelsalia.Tools.NGTable tbl = null;
                try
                {
                    var cmd = new SQLiteCommand(getDividendInfo, dbCoreCon);
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                    cmd.Parameters[0].Value = assetId;

                    tbl = new Pelsalia.Tools.NGTable(cmd);

                    while (!tbl.EOF)
                    {
                        // Columns: ex date, nullable pay date, two doubles, and a nullable
                        // integer, passed in that order to DividendInfo.
                        var divInfo = new DividendInfo(assetId, tbl.FieldAsDateTime(0), tbl.FieldNAsDateTime(1), tbl.FieldAsDouble(2), tbl.FieldAsDouble(3), tbl.FieldNAsInteger(4));
                        dividendList.Add(divInfo);
                        tbl.Next();
                    }
                    tbl.Close();
                }
                catch
                {
                    tbl?.Close();
                    releaseLock();
                    return OperationResult.ErrorAccessingItem;
                }
            }

            // When dbPriceCon is null, only the core read above runs and this block is skipped.
            // When dbPriceCon is set, the core read was skipped, so the list is empty here and the
            // same getDividendInfo query runs on dbPriceCon instead.
            if (dividendList == null || dividendList.Count <= 0)
            {
                if (dbPriceCon != null)
                {
                    Pelsalia.Tools.NGTable tbl = null;
                    try
                    {
                        var cmd = new SQLiteCommand(getDividendInfo, dbPriceCon);
                        cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                        cmd.Parameters[0].Value = assetId;

                        tbl = new Pelsalia.Tools.NGTable(cmd);

                        while (!tbl.EOF)
                        {
                            var divInfo = new DividendInfo(assetId, tbl.FieldAsDateTime(0), tbl.FieldNAsDateTime(1), tbl.FieldAsDouble(2), tbl.FieldAsDouble(3), tbl.FieldNAsInteger(4));
                            dividendList.Add(divInfo);
                            tbl.Next();
                        }
                        tbl.Close();
                    }
                    catch
                    {
                        // Same cleanup as the core branch: close the table, release the lock,
                        // report ErrorAccessingItem.
                        tbl?.Close();
                        releaseLock();
                        return OperationResult.ErrorAccessingItem;
                    }
                }
            }

            releaseLock();
            return OperationResult.Success;
        }

        /// <summary>
        /// Same source choice as GetDividendInfo, using getDividendInfoWithLimit with the limit as
        /// a second parameter. It returns only the list, with no status. A lock failure gives an
        /// empty list, and a query exception keeps the rows read so far.
        /// </summary>
        internal List<DividendInfo> GetDividendInfoWithLimit(int assetId, int limit)
        {
            var dividendList = new List<DividendInfo>();
            if (!getASharedLock())
            {
                AppendToDBLog("GetDividendInfoWithLimit: Unable to obtain read lock on database " + DbName);
                return dividendList;
            }

            if (dbPriceCon == null)
            {
                Pelsalia.Tools.NGTable tbl = null;
                try
                {
                    var cmd = new SQLiteCommand(getDividendInfoWithLimit, dbCoreCon);
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                    cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                    cmd.Parameters[0].Value = assetId;
                    // The positional order matters: asset id first, then limit. How the limit is
                    // applied depends on the getDividendInfoWithLimit SQL text.
                    cmd.Parameters[1].Value = limit;

                    tbl = new Pelsalia.Tools.NGTable(cmd);

                    while (!tbl.EOF)
                    {
                        var divInfo = new DividendInfo(assetId, tbl.FieldAsDateTime(0), tbl.FieldNAsDateTime(1), tbl.FieldAsDouble(2), tbl.FieldAsDouble(3), tbl.FieldNAsInteger(4));
                        dividendList.Add(divInfo);
                        tbl.Next();
                    }
                    tbl.Close();
                }
                catch
                {
                    // After an exception, control continues to the fallback check and then to
                    // releaseLock at the end, so the lock is still released.
                    tbl?.Close();
                }
            }
            if (dividendList == null || dividendList.Count <= 0)
            {
                if (dbPriceCon != null)
                {
                    Pelsalia.Tools.NGTable tbl = null;
                    try
                    {
                        var cmd = new SQLiteCommand(getDividendInfoWithLimit, dbPriceCon);
                        cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                        cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                        cmd.Parameters[0].Value = assetId;
                        cmd.Parameters[1].Value = limit;

                        tbl = new Pelsalia.Tools.NGTable(cmd);

                        while (!tbl.EOF)
                        {
                            var divInfo = new DividendInfo(assetId, tbl.FieldAsDateTime(0), tbl.FieldNAsDateTime(1), tbl.FieldAsDouble(2), tbl.FieldAsDouble(3), tbl.FieldNAsInteger(4));
                            dividendList.Add(divInfo);
                            tbl.Next();
                        }
                        tbl.Close();
                    }
                    catch
                    {
                        tbl?.Close();
                    }
                }
            }
            // This single release covers every path after the lock was taken, because neither
            // catch block here returns early.
            releaseLock();
            return dividendList;
        }

        /// <summary>
        /// Reads normal or upcoming dividends for an asset between two dates from dbCoreCon,
        /// capping the franked percentage at 100.
        /// </summary>
        internal (OperationResult, List<DividendInfo>) GetUnadjustedDividendList(int assetId, DateTime startDate = default(DateTime), DateTime endDate = default(DateTime), bool showUpcomingDividends = false)
        {
            var dividendList = new List<DividendInfo>();
            // default(DateTime) marks an argument the caller left out. A missing start becomes
            // 1900-01-01 and a missing end becomes the current local time.
            if (startDate == default(DateTime)) startDate = new DateTime(1900, 1, 1);
            if (endDate == default(DateTime)) endDate = DateTime.Now;
            if (!getASharedLock())
            {
                AppendToDBLog("GetUnadjustedDividendList: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, dividendList);
            }

            Pelsalia.Tools.NGTable tbl = null;
            try
            {
                SQLiteCommand cmd = null;
                cmd = new SQLiteCommand(getDividendInfoByDate, dbCoreCon);
                cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                cmd.Parameters[0].Value = assetId;
                // Date drops the time of day, so both bounds are whole OLE Automation day numbers.
                // For example, an end at 14:30 is sent as that day's midnight value.
                cmd.Parameters[1].Value = startDate.Date.ToOADate();
                cmd.Parameters[2].Value = endDate.Date.ToOADate();
                // The fourth parameter picks one dividend type: Upcoming when
                // showUpcomingDividends is true, otherwise Normal.
                if (showUpcomingDividends)
                {
                    cmd.Parameters[3].Value = (int)DividendType.Upcoming;
                }
                else
                {
                    cmd.Parameters[3].Value = (int)DividendType.Normal;
                }

                tbl = new Pelsalia.Tools.NGTable(cmd);

                while (!tbl.EOF)
                {
                    var divInfo = new DividendInfo(assetId, tbl.FieldAsDateTime(0), tbl.FieldNAsDateTime(1), tbl.FieldAsDouble(2), tbl.FieldAsDouble(3), tbl.FieldNAsInteger(4));
                    // Values above 100 are clamped. For example, a stored 105 becomes 100, while
                    // values of 100 or less pass unchanged.
                    if (divInfo.FrankedPct > 100)
                    {
                        divInfo.FrankedPct = 100;
                    }
                    dividendList.Add(divInfo);
                    tbl.Next();
                }
                tbl.Close();
            }
            catch
            {
                tbl?.Close();
                releaseLock();
                return (OperationResult.ErrorAccessingItem, dividendList);
            }
            releaseLock();
            return (OperationResult.Success, dividendList);
        }

        /// <summary>
        /// Reads upcoming dividends for every asset, not just one, so the asset id comes from each
        /// row.
        /// </summary>
        internal (OperationResult, List<DividendInfo>) GetUpcomingDividendList()
        {
            var dividendList = new List<DividendInfo>();
            if (!getASharedLock())
            {
                AppendToDBLog("GetUnadjustedDividendList: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, dividendList);
            }

            Pelsalia.Tools.NGTable tbl = null;
            try
            {
                var cmd = new SQLiteCommand(getUpcomingDividends, dbCoreCon);
                cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                // The current moment is passed with its time fraction, unlike the whole-day bounds
                // in GetUnadjustedDividendList.
                cmd.Parameters[0].Value = DateTime.Now.ToOADate();

                tbl = new Pelsalia.Tools.NGTable(cmd);

                while (!tbl.EOF)
                {
                    var divAssetId = tbl.FieldAsInteger(0);
                    DateTime divExDate = DateTime.FromOADate(tbl.FieldAsInteger(1));
                    DateTime? divPayDate = null;
                    // The pay date column may be null. In that case divPayDate stays null;
                    // otherwise the day number becomes a midnight DateTime.
                    int? defaultOaDate = tbl.FieldNAsInteger(2);
                    if (defaultOaDate.HasValue)
                    {
                        divPayDate = DateTime.FromOADate(defaultOaDate.Value);
                    }
                    var divAmount = tbl.FieldAsDouble(3);
                    var divFrankedPercent = tbl.FieldAsDouble(4);
                    var divCountryId = tbl.FieldNAsInteger(5);

                    // Columns 3 to 5 hold the amount, franked percent and a nullable integer,
                    // passed in that order after the dates.
                    var divInfo = new DividendInfo(divAssetId, divExDate, divPayDate, divAmount, divFrankedPercent, divCountryId);

                    if (divInfo.FrankedPct > 100)
                    {
                        divInfo.FrankedPct = 100;
                    }


                    dividendList.Add(divInfo);
                    tbl.Next();
                }
                tbl.Close();
            }
            catch
            {
                tbl?.Close();
                releaseLock();
                return (OperationResult.ErrorAccessingItem, dividendList);
            }
            releaseLock();
            return (OperationResult.Success, dividendList);
        }

        /// <summary>
        /// Reads rows from the getRealTestD2 query for one asset, with the same column layout, 100
        /// cap and lock handling as GetUnadjustedDividendList.
        /// </summary>
        internal (OperationResult, List<DividendInfo>) GetRealTestD2(int assetId)
        {
            var dividendList = new List<DividendInfo>();
            if (!getASharedLock())
            {
                AppendToDBLog("GetRealTestD2: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, dividendList);
            }

            Pelsalia.Tools.NGTable tbl = null;
            try
            {
                var cmd = new SQLiteCommand(getRealTestD2, dbCoreCon);
                cmd.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
                cmd.Parameters[0].Value = assetId;

                tbl = new Pelsalia.Tools.NGTable(cmd);

                while (!tbl.EOF)
                {
                    var divInfo = new DividendInfo(assetId, tbl.FieldAsDateTime(0), tbl.FieldNAsDateTime(1), tbl.FieldAsDouble(2), tbl.FieldAsDouble(3), tbl.FieldNAsInteger(4));
                    if (divInfo.FrankedPct > 100)
                    {
                        divInfo.FrankedPct = 100;
                    }
                    dividendList.Add(divInfo);
                    tbl.Next();
                }
                tbl.Close();
            }
            catch
            {
                tbl?.Close();
                releaseLock();
                return (OperationResult.ErrorAccessingItem, dividendList);
            }
            releaseLock();
            return (OperationResult.Success, dividendList);
        }

        /// <summary>
        /// Converts plain dates into CobraDateTimeRecordstatus values and forwards them with
        /// PaddingType.NotSet to the overload that takes those values.
        /// </summary>
        internal OperationResult GetUnadjustedCloseTimeSeries(int assetId, out List<RecIndicator> unadjustedCloseTimeSeries, DateTime startDate, DateTime endDate)
        {
            var cobraStart = new CobraDateTimeRecordstatus(startDate);
            var cobraEnd = new CobraDateTimeRecordstatus(endDate);
            return GetUnadjustedCloseTimeSeries(assetId, out unadjustedCloseTimeSeries, cobraStart, cobraEnd, PaddingType.NotSet);
        }

        /// <summary>
        /// Tuple-returning form. Dates are converted and the call is forwarded with
        /// PaddingType.NotSet.
        /// </summary>
        internal (OperationResult, List<RecIndicator>) GetAux1TimeSeries(int assetId, DateTime startDate, DateTime endDate)
        {
            var cobraStart = new CobraDateTimeRecordstatus(startDate);
            var cobraEnd = new CobraDateTimeRecordstatus(endDate);
            return GetAux1TimeSeries(assetId, cobraStart, cobraEnd, PaddingType.NotSet);
        }

        /// <summary>
        /// Out-parameter form of the same Aux1 read, with the same conversion and
        /// PaddingType.NotSet.
        /// </summary>
        internal OperationResult GetAux1TimeSeries(int assetId, out List<RecIndicator> aux1TimeSeries, DateTime startDate, DateTime endDate)
        {
            var cobraStart = new CobraDateTimeRecordstatus(startDate);
            var cobraEnd = new CobraDateTimeRecordstatus(endDate);
            return GetAux1TimeSeries(assetId, out aux1TimeSeries, cobraStart, cobraEnd, PaddingType.NotSet);
        }

        /// <summary>
        /// Uses DateTime.MinValue and DateTime.MaxValue as the range, so the whole history is asked
        /// for and only limit restricts it.
        /// </summary>
        internal (OperationResult, List<RecOHLC>) GetData(int assetId, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            return GetData(assetId, DateTime.MinValue, DateTime.MaxValue, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
        }

        /// <summary>
        /// Daily bars, sent directly to GetCobraPriceData with both dates wrapped as
        /// CobraDateTimeRecordstatus.
        /// </summary>
        internal (OperationResult, List<RecOHLC>) GetData(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            return GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromDate), new CobraDateTimeRecordstatus(toDate), limit, paddingSetting, stockPriceVolumeAdjustmentSetting, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
        }

        /// <summary>
        /// Weekly bars over the full MinValue to MaxValue range.
        /// </summary>
        internal (OperationResult, List<RecOHLC>) GetDataW(int assetId, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            return GetDataW(assetId, DateTime.MinValue, DateTime.MaxValue, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
        }

        internal (OperationResult, List<RecOHLC>) GetDataW(int assetId, DateTime fromdate, DateTime todate, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            // Daily bars are fetched with no limit (-1) and with incomplete bars shown. The
            // caller's limit and incomplete-bar choice are applied only after grouping into weeks.
            var retTable = new List<RecOHLC>();
            (var success, var tblDaily) = GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromdate), new CobraDateTimeRecordstatus(todate), -1, paddingSetting, stockPriceVolumeAdjustmentSetting, true, forceZeroVolumeOnSuspendedBars);
            if (!success.IsSuccess())
            {
                return (success, retTable);
            }
            var appendIncompleteBar = false;
            if (!showIncompleteBar)
            {
                // Check if we end on a Friday
                //   - if we don't, the last weekly bar is incomplete and is removed
                (var incompleteSuccess, var tblIncDaily) = GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromdate), new CobraDateTimeRecordstatus(todate), 1, PaddingType.None, AdjustmentType.None, forceZeroVolumeOnSuspendedBars: forceZeroVolumeOnSuspendedBars);
                if (incompleteSuccess.IsSuccess() && tblIncDaily.Count > 0)
                {
                    // A second fetch asks GetCobraPriceData for a single unpadded, unadjusted row
                    // in the same range, and that row's Date is the one tested.
                    var lastInsertDate = tblIncDaily[tblIncDaily.Count - 1].Date;
                    // Any weekday other than Friday means the last week is treated as unfinished.
                    // For example, a last bar on a Wednesday marks the final weekly bar for
                    // removal.
                    if (lastInsertDate.DayOfWeek != DayOfWeek.Friday)
                    {
                        // The limit is raised by one so the grouping step allows for the bar
                        // removed afterwards. For example, a limit of 10 becomes 11, and removing
                        // the last bar leaves 10. A limit of -1, meaning no limit, is left as it
                        // is.
                        if (limit > 0)
                        {
                            limit += 1;
                        }
                        appendIncompleteBar = true;
                    }
                }
            }

            // Daily rows are grouped into weeks with StartOfWeekAsTradingDay, and the possibly
            // raised limit is applied.
            retTable = processTableWeekly(tblDaily, limit, WeeklyChartType.StartOfWeekAsTradingDay);
            // The last weekly bar is dropped only when the Friday test above found the week
            // unfinished and at least one bar was produced.
            if (retTable.Count > 0 & appendIncompleteBar)
            {
                retTable.RemoveAt(retTable.Count - 1);
            }

            return (success, retTable);
        }

        /// <summary>
        /// Quarterly bars over the full MinValue to MaxValue range.
        /// </summary>
        internal (OperationResult, List<RecOHLC>) GetDataQ(int assetId, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            return GetDataQ(assetId, DateTime.MinValue, DateTime.MaxValue, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
        }

        internal (OperationResult, List<RecOHLC>) GetDataQ(int assetId, DateTime fromdate, DateTime todate, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            var retTable = new List<RecOHLC>();
            (var success, var tblDaily) = GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromdate), new CobraDateTimeRecordstatus(todate), -1, paddingSetting, stockPriceVolumeAdjustmentSetting, true, forceZeroVolumeOnSuspendedBars);
            // An empty daily result returns at once with the fetch status and an empty list,
            // before the incomplete-quarter check.
            if (!success.IsSuccess() || tblDaily.Count == 0)
            {
                return (success, retTable);
            }
            var appendIncompleteBar = false;
            if (!showIncompleteBar)
            {
                // Check if we end on the last weekday of the quarter
                //   - if we don't, the last quarterly bar is incomplete and is removed
                (var incompleteSuccess, var tblIncDaily) = GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromdate), new CobraDateTimeRecordstatus(todate), 1, PaddingType.None, AdjustmentType.None, forceZeroVolumeOnSuspendedBars: forceZeroVolumeOnSuspendedBars);
                if (incompleteSuccess.IsSuccess() && tblIncDaily.Count > 0)
                {
                    var lastInsertDate = tblIncDaily[tblIncDaily.Count - 1].Date;
                    int year = lastInsertDate.Year;
                    int month = lastInsertDate.Month;
                    DateTime lastDayOfQuarter;
                    // Finds the quarter's first month by integer division. For example, month 8
                    // gives ((8-1)/3)*3+1 = 7, so July 1; adding 3 months gives October 1, and one
                    // day earlier is September 30.
                    DateTime firstDayOfQuarter = new DateTime(year, ((month - 1) / 3) * 3 + 1, 1);
                    DateTime nextQuarter = firstDayOfQuarter.AddMonths(3);
                    lastDayOfQuarter = nextQuarter.AddDays(-1);
                    // Steps back over weekends to the last weekday. For example, a quarter end on
                    // a Sunday moves back to the Friday two days before. Holidays are not
                    // considered.
                    while (lastDayOfQuarter.DayOfWeek == DayOfWeek.Sunday || lastDayOfQuarter.DayOfWeek == DayOfWeek.Saturday)
                    {
                        lastDayOfQuarter = lastDayOfQuarter.AddDays(-1);
                    }
                    // Unless the last bar falls exactly on that weekday, the quarter is
                    // unfinished. The limit is then raised by one and the final quarterly bar is
                    // dropped after grouping.
                    if (lastInsertDate != lastDayOfQuarter)
                    {
                        if (limit > 0)
                        {
                            limit += 1;
                        }
                        appendIncompleteBar = true;
                    }
                }
            }

            // Daily rows are grouped into calendar quarters, with the possibly raised limit.
            retTable = processTableQuarterly(tblDaily, limit);
            if (retTable.Count > 0 & appendIncompleteBar)
            {
                retTable.RemoveAt(retTable.Count - 1);
            }

            return (success, retTable);
        }

        /// <summary>
        /// Monthly bars over the full MinValue to MaxValue range.
        /// </summary>
        internal (OperationResult, List<RecOHLC>) GetDataM(int assetId, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            return GetDataM(assetId, DateTime.MinValue, DateTime.MaxValue, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
        }

        internal (OperationResult, List<RecOHLC>) GetDataM(int assetId, DateTime fromdate, DateTime todate, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            var retTable = new List<RecOHLC>();
            (var success, var tblDaily) = GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromdate), new CobraDateTimeRecordstatus(todate), -1, paddingSetting, stockPriceVolumeAdjustmentSetting, true, forceZeroVolumeOnSuspendedBars);
            if (!success.IsSuccess() || tblDaily.Count == 0)
            {
                return (success, retTable);
            }
            var appendIncompleteBar = false;
            if (!showIncompleteBar)
            {
                // Check if we end on the last weekday of the month
                //   - if we don't, the last monthly bar is incomplete and is removed
                (var incompleteSuccess, var tblIncDaily) = GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromdate), new CobraDateTimeRecordstatus(todate), 1, PaddingType.None, AdjustmentType.None, forceZeroVolumeOnSuspendedBars: forceZeroVolumeOnSuspendedBars);
                if (incompleteSuccess.IsSuccess() && tblIncDaily.Count > 0)
                {
                    var lastInsertDate = tblIncDaily[tblIncDaily.Count - 1].Date;
                    int year = lastInsertDate.Year;
                    int month = lastInsertDate.Month;
                    DateTime lastDayOfMonth;
                    // The last day of the month is the first of the next month minus one day. For
                    // example, February gives March 1 minus one, which is February 28 or 29
                    // depending on the year.
                    DateTime firstDayOfMonth = new DateTime(year, month, 1);
                    DateTime nextMonth = firstDayOfMonth.AddMonths(1);
                    lastDayOfMonth = nextMonth.AddDays(-1);
                    // Moves a month end that falls on a weekend back to its Friday, the date that
                    // counts as a complete month.
                    while (lastDayOfMonth.DayOfWeek == DayOfWeek.Sunday || lastDayOfMonth.DayOfWeek == DayOfWeek.Saturday)
                    {
                        lastDayOfMonth = lastDayOfMonth.AddDays(-1);
                    }
                    if (lastInsertDate != lastDayOfMonth)
                    {
                        if (limit > 0)
                        {
                            limit += 1;
                        }
                        appendIncompleteBar = true;
                    }
                }
            }

            // Daily rows are grouped into months with MonthlyChartType.StartOfWeekAsTradingDay,
            // and the limit is applied.
            retTable = processTableMonthly(tblDaily, limit, MonthlyChartType.StartOfWeekAsTradingDay);
            if (retTable.Count > 0 & appendIncompleteBar)
            {
                retTable.RemoveAt(retTable.Count - 1);
            }

            return (success, retTable);
        }

        /// <summary>
        /// Yearly bars. The flow matches the weekly and monthly versions, and no overload without
        /// dates is shown for this one.
        /// </summary>
        internal (OperationResult, List<RecOHLC>) GetDataY(int assetId, DateTime fromdate, DateTime todate, PaddingType paddingSetting, AdjustmentType stockPriceVolumeAdjustmentSetting, int limit = -1, bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            var retTable = new List<RecOHLC>();
            (var success, var tblDaily) = GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromdate), new CobraDateTimeRecordstatus(todate), -1, paddingSetting, stockPriceVolumeAdjustmentSetting, true, forceZeroVolumeOnSuspendedBars);
            if (!success.IsSuccess())
            {
                return (success, retTable);
            }
            var appendIncompleteBar = false;
            if (!showIncompleteBar)
            {
                // Check if we end on the last weekday of the year
                //   - if we don't, the last annual bar is incomplete and is removed
                (var incompleteSuccess, var tblIncDaily) = GetCobraPriceData(assetId, new CobraDateTimeRecordstatus(fromdate), new CobraDateTimeRecordstatus(todate), 1, PaddingType.None, AdjustmentType.None, forceZeroVolumeOnSuspendedBars: forceZeroVolumeOnSuspendedBars);
                if (incompleteSuccess.IsSuccess() && tblIncDaily.Count > 0)
                {
                    var lastInsertDate = tblIncDaily[tblIncDaily.Count - 1].Date;
                    int year = lastInsertDate.Year;
                    DateTime lastDayOfYear;
                    // The year end is January 1 of the next year minus one day, so December 31. If
                    // that date is a Saturday or Sunday, the loop below moves it back to Friday
                    // December 30 or 29.
                    DateTime firstDayOfYear = new DateTime(year, 1, 1);
                    DateTime nextYear = firstDayOfYear.AddYears(1);
                    lastDayOfYear = nextYear.AddDays(-1);
                    while (lastDayOfYear.DayOfWeek == DayOfWeek.Sunday || lastDayOfYear.DayOfWeek == DayOfWeek.Saturday)
                    {
                        lastDayOfYear = lastDayOfYear.AddDays(-1);
                    }

                    // Any last bar before that final weekday makes the current year incomplete, so
                    // the limit is raised by one and the last yearly bar is removed after
                    // grouping.
                    if (lastInsertDate != lastDayOfYear)
                    {
                        if (limit > 0)
                        {
                            limit += 1;
                        }
                        appendIncompleteBar = true;
                    }
                }
            }

            // Daily rows are grouped into calendar years, and the final bar is trimmed afterwards
            // if the year is unfinished.
            retTable = processTableYearly(tblDaily, limit);
            if (retTable.Count > 0 & appendIncompleteBar)
            {
                retTable.RemoveAt(retTable.Count - 1);
            }

            return (success, retTable);
        }
    }
}
