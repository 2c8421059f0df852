/*
 * Reads descriptive attributes of assets and futures markets, such as exchange names, equity and
 * listing types, classification subtypes, currencies, tick sizes and session types, mostly from
 * queries on dbCoreCon. Two helpers instead work from price data: one reads the in-memory asset
 * index and the other reads price rows through GetData. Most lookups follow one pattern: take a
 * shared lock with getASharedLock, run one query through NGTable, read at most the first row,
 * close the reader, and call releaseLock on each exit path before returning an OperationResult
 * with the value. The futures-specific lookups query only when DbName is "future" or "contfuture".
 * GetExchangeNameFullPRELOAD keeps a per-instance cache of full exchange names, and GetEquityType
 * calls GetSubType1 and GetSubType2, each of which takes and releases its own lock before
 * GetEquityType takes its own.
 */
using System;
using System.Collections.Generic;
using Pelsalia.Tools;
using System.Data.SQLite;

namespace EllaRel.DataAccess
{
    public partial class DBBase
    {
        /// <summary>
        /// Cache of asset id to full exchange institution name, filled by
        /// GetExchangeNameFullPRELOAD. It is created lazily on the first call, so it can be null
        /// before then.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, string> exchangeNameFullassetIdPars;
        private System.Collections.Generic.Dictionary<int, string> futuresMarketSessionsNameassetIdPars;
        private System.Collections.Generic.Dictionary<int, string> classificationNameassetIdPars;

        private RecBlockIndex workingblock;
        private RecAssetIndex workingai;
        private RecDilutionIndex workingdi;
        private RecICHIndex workingichi;

        private List<RecPriceByassetId> journalPriceList;
        private List<RecDilutionByassetId> journalDilutionList;
        Dictionary<int, RecDilutionByassetId> journalDilIdDict;
        private List<RecICHByassetId> journalICHList;
        Dictionary<int, RecICHByassetId> journalIchIdDict;

        private Int64 numRecsCurrentlyBeingDistributed = 0;
        private Int64 numRecsCurrentlyBeingDistributed_PercentTotal = 0;
        private Int64 currentRecsCurrentlyBeingDistributed = 0;
        private int lastpercent;

        Globs globs;
        /// <summary>
        /// In-memory asset index. GetPriceLastUpdated reads LastUpdated from it without taking the
        /// database lock.
        /// </summary>
        ListAssetIndex assetIdx;
        ListBlockIndex assetBlockIdx;
        ListDilutionIndex dilutionIdx;
        ListBlockIndex dilutionBlockIdx;
        ListICHIndex ICHIdx;
        ListBlockIndex ICHBlockIdx;

        SQLiteConnection dbPriceCon;
        /// <summary>
        /// Connection used by every SQL query in this part of the class.
        /// </summary>
        SQLiteConnection dbCoreCon;
        SQLiteConnection dbUserMs;

        private SQLiteCommand dbcGetAssetList;
        private SQLiteCommand dbcGetAdvancedAssetList;

        internal Database DB;
        string fileVersion;
        private CobraDatabaseInfo dbInfo;
        private int loadedRevisionID;
        private bool databaseIsDirty;
        private bool alreadyHasALock;
        private int intflavour;
        internal Func<WeeklyChartType> OnRequestWeeklyChartType;
        internal Func<MonthlyChartType> OnRequestMonthlyChartType;
        private TypeOfPriceDatabase dbLoaded;

        /// <summary>
        /// Looks the asset up in the in-memory asset index by building a probe RecAssetIndex from
        /// the id. When the asset is not found it returns ErrorAccessingItem together with
        /// DateTime.MinValue, so callers must check the result before using the date.
        /// </summary>
        internal (OperationResult result, DateTime lastUpdated) GetPriceLastUpdated(int assetId)
        {
            DateTime dt = DateTime.MinValue;
            var ai = assetIdx.FindAssetObject(new RecAssetIndex(assetId));
            if (ai == null)
                return (OperationResult.ErrorAccessingItem, dt);
            dt = ai.LastUpdated;
            return (OperationResult.Success, dt);
        }

        /// <summary>
        /// Marks entries of the caller's list whose date has a matching price row with Status of at
        /// least 15 by setting their Value to 1, and then returns that same list. It never resets
        /// Value on other entries, so whatever they held before is kept. The list must be sorted by
        /// ascending Date, because the method walks it and the price rows together in one forward
        /// pass.
        /// </summary>
        internal (OperationResult result, List<RecIndicator> response) GetPaddingStatusTimeSeries(int assetId, List<RecIndicator> result, PaddingType paddingSetting)
        {
            #region Check Parameters

            // An empty list needs no price query, so it comes back unchanged as a success.
            if (result.Count == 0)
            {
                return (OperationResult.Success, result);
            }
            // Requests prices only across the span of the list, from its first to its last date,
            // so the list's ordering sets the query range. If the fetch fails, the failed result
            // is passed on and the list is not returned.
            var (res, prices) = GetData(assetId, result[0].Date, result[result.Count - 1].Date, paddingSetting, AdjustmentType.None, -1, true);
            if (!res.IsSuccess())
                return (res, null);
            // j is the position in result that the current price row is compared with. It moves
            // past the result dates that come before each price row.
            int j = 0; ;
            foreach (var v in prices)
            {
                // Skips list entries that are earlier than the current price row. For example,
                // with list dates 1, 2 and 3 and price dates 2 and 3, the first row moves j from 0
                // to 1 and the second moves it to 2.
                while (j < result.Count && result[j].Date < v.Date)
                    j++;
                // Once every list entry is behind the current price row, later rows cannot match
                // anything, so the loop stops.
                if (j == result.Count)
                    break;
                // A price row whose date falls between two list dates leaves j where it is and
                // changes nothing. j only moves forward, so the next row is compared against the
                // same entry.
                if (v.Date == result[j].Date)
                {
                    if (v.Status >= 15)
                    {
                        result[j].Value = 1;
                    }
                }
            }
            // The returned list is the same object that was passed in, now updated in place.
            return (OperationResult.Success, result);

            #endregion Check Parameters
        }

        #region Exchanges Load and GetEquityType

        /// <summary>
        /// Finds the exchange abbreviation for a futures market symbol. On success exchangename may
        /// still be null when no active row matches, so a null name does not mean failure.
        /// </summary>
        internal OperationResult GetFuturesMarketExchangeNamel(string futuresmarketsymbol, out String exchangename)
        {
            exchangename = null;
            // If the shared lock cannot be taken, the attempt is logged and the method returns
            // without touching the database. There is no lock to release on this path.
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketExchangeName: Unable to obtain read lock on database " + DbName);
                return OperationResult.DatabaseNotAvailable;
            }
            try
            {
                // The UNION matches the symbol either directly as an active futures market code or
                // as an issuer code linked to an active market through issuerfuturesdetail. LIMIT
                // 1 applies to the combined result, and the symbol is passed as the @symbol
                // parameter.
                SQLiteCommand cmd = new SQLiteCommand("SELECT e1.abbreviation FROM futuresmarket f1,exchange e1 WHERE code=@symbol AND f1.recordstatus=1 " +
                                                                       "AND f1.exchid=e1.exchid " +
                                                                       "UNION SELECT e1.abbreviation FROM futuresmarket f1,exchange e1,issuer i2,issuerfuturesdetail i1 WHERE i2.issuercode=" +
                                                                       "@symbol AND i2.issuerid=i1.issuerid " +
                                                                       "AND i1.futuresmarketid=f1.futuresmarketid " +
                                                                       "AND i1.recordstatus=1 " +
                                                                       "AND f1.recordstatus=1 " +
                                                                       "AND f1.exchid=e1.exchid LIMIT 1 ", dbCoreCon);
                cmd.Parameters.AddWithValue("@symbol", futuresmarketsymbol);
                Pelsalia.Tools.NGTable dr = new NGTable(cmd);
                // Only the first row is read, even if both branches of the UNION return one.
                if (!dr.EOF)
                {
                    exchangename = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                // Any exception is swallowed and reported as ErrorAccessingItem after the lock is
                // released, so the lock is not held past a failed query.
                releaseLock();
                return OperationResult.ErrorAccessingItem;
            }
            releaseLock();
            return OperationResult.Success;
        }

        /// <summary>
        /// Returns the exchange abbreviation for an active asset. If no active asset row or
        /// exchange join is found, the result is Success with a null string.
        /// </summary>
        internal (OperationResult, string) GetExchangeName(int assetId)
        {
            string retStr = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetExchangeName: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, null);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT e1.abbreviation FROM asset a1,exchange e1 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.exchid=e1.exchid " +
                                                                      "AND a1.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    retStr = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, retStr);
            }
            releaseLock();
            return (OperationResult.Success, retStr);
        }
        /// <summary>
        /// Serves full exchange names from an in-memory dictionary. All active assets are loaded in
        /// one query the first time the dictionary is empty, or whenever doRefresh is true. Later
        /// calls answer from memory without taking the lock. An asset id that is not in the loaded
        /// set gives ErrorAccessingItem with null.
        /// </summary>
        internal (OperationResult, string) GetExchangeNameFullPRELOAD(int assetId, Boolean doRefresh = false)
        {
            if (this.exchangeNameFullassetIdPars == null)
            {
                this.exchangeNameFullassetIdPars = new Dictionary<int, string>();
            }
            // The emptiness test doubles as the "not loaded yet" flag. If the query returns no
            // rows, the dictionary stays empty and every call queries again.
            if (this.exchangeNameFullassetIdPars.Count == 0 || doRefresh)
            {
                if (!getASharedLock())
                {
                    AppendToDBLog("GetExchangeNameFull: Unable to obtain read lock on database " + DbName);
                    return (OperationResult.DatabaseNotAvailable, null);
                }
                try
                {
                    Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT a1.assetid, e1.institutionname FROM asset a1,exchange e1 " +
                                                                          "WHERE a1.exchid=e1.exchid " +
                                                                          "AND a1.recordstatus=1", dbCoreCon));
                    // The clear happens only after the query has produced a reader, so a failure
                    // to take the lock on refresh leaves the old contents in place.
                    if (doRefresh)
                    {
                        exchangeNameFullassetIdPars.Clear();
                    }
                    for (; !dr.EOF; dr.Next())
                    {
                        // Dictionary.Add throws on a repeated asset id. That exception goes to the
                        // catch below, which releases the lock and returns ErrorAccessingItem for
                        // the current call.
                        exchangeNameFullassetIdPars.Add(dr.FieldAsInteger(0), dr.FieldAsString(1));
                    }
                    dr.Close();
                }
                catch (Exception e)
                {
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, null);
                }
                releaseLock();
            }
            // The asset lookup runs whether or not a load just happened. For example, after
            // loading the ids 10 and 11, a request for 12 returns ErrorAccessingItem.
            if (this.exchangeNameFullassetIdPars.TryGetValue(assetId, out var re))
            {
                return (OperationResult.Success, re);
            }
            else
            {
                return (OperationResult.ErrorAccessingItem, null);
            }
        }

        /// <summary>
        /// Same query shape as GetExchangeName, but it returns the exchange's institutionname
        /// rather than its abbreviation, and it queries on each call instead of using the preload
        /// cache.
        /// </summary>
        internal (OperationResult, string) GetExchangeNameFull(int assetId)
        {
            string retStr = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetExchangeNameFull: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, retStr);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT e1.institutionname FROM asset a1,exchange e1 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.exchid=e1.exchid " +
                                                                      "AND a1.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    retStr = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, retStr);
            }
            releaseLock();
            return (OperationResult.Success, retStr);
        }

        /// <summary>
        /// Full-name counterpart of GetFuturesMarketExchangeNamel, using the same two-branch UNION,
        /// and limited to futures databases.
        /// </summary>
        internal OperationResult GetFuturesMarketExchangeNameFull(string futuresmarketsymbol, out String exchangenamefull)
        {
            exchangenamefull = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketExchangeNameFull: Unable to obtain read lock on database " + DbName);
                return OperationResult.DatabaseNotAvailable;
            }
            // The lock is taken before the database kind is checked, so every path through the
            // method, including the non-futures one, must release it.
            if (DbName == "future" || DbName == "contfuture")
            {
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand("SELECT e1.institutionname FROM futuresmarket f1,exchange e1 WHERE code=@symbol AND f1.recordstatus=1 " +
                                                                           "AND f1.exchid=e1.exchid " +
                                                                           "UNION SELECT e1.institutionname FROM futuresmarket f1,exchange e1,issuer i2,issuerfuturesdetail i1 WHERE i2.issuercode=" +
                                                                           "@symbol AND i2.issuerid=i1.issuerid " +
                                                                           "AND i1.futuresmarketid=f1.futuresmarketid " +
                                                                           "AND i1.recordstatus=1 " +
                                                                           "AND f1.recordstatus=1 " +
                                                                           "AND f1.exchid=e1.exchid LIMIT 1 ", dbCoreCon);
                    cmd.Parameters.AddWithValue("@symbol", futuresmarketsymbol);
                    Pelsalia.Tools.NGTable dr = new NGTable(cmd);
                    if (!dr.EOF)
                    {
                        exchangenamefull = dr.FieldAsString(0);
                    }
                    dr.Close();
                }
                catch
                {
                    releaseLock();
                    return OperationResult.ErrorAccessingItem;
                }
                releaseLock();
                return OperationResult.Success;
            }
            // On a database that is not a futures database, no query runs and the caller gets
            // ErrorAccessingItem with exchangenamefull left null.
            releaseLock();
            return OperationResult.ErrorAccessingItem;
        }

        /// <summary>
        /// Derives an equity type label in steps. An "Exchange Traded Product" is classified by
        /// keywords in its subtype 2 description. Any subtype 1 other than "Equity" stops with no
        /// label. An equity is then classified from its asset row's description and assettypeid.
        /// </summary>
        internal (OperationResult, string) GetEquityType(int assetId)
        {
            string returnStr = null;
            string catStr = "";
            int theType = 0;
            // GetSubType1 manages its own lock, so this call has to finish before this method
            // takes its own lock further down.
            var (subtype1Result, subtype1Name) = GetSubType1(assetId);
            if (!subtype1Result.IsSuccess())
                return (OperationResult.ErrorAccessingItem, null);
            // Exchange traded products are answered from subtype 2 alone, and the asset row is
            // never read for them.
            if (subtype1Name == "Exchange Traded Product")
            {
                var (subtype2Result, subtype2Name) = GetSubType2(assetId);
                // Checks run in the order ETF, ETN, ETMF, so a description holding more than one
                // keyword gets the first match. A description with none of them, including an
                // empty one, gives "Other ETP".
                if (subtype2Name.Contains("ETF"))
                {
                    return (OperationResult.Success, "ETF");
                }
                else if (subtype2Name.Contains("ETN"))
                {
                    return (OperationResult.Success, "ETN");
                }
                else if (subtype2Name.Contains("ETMF"))
                {
                    return (OperationResult.Success, "ETMF");
                }
                else
                {
                    return (OperationResult.Success, "Other ETP");
                }
            }
            else if (subtype1Name != "Equity")
            {
                // For non-equities the message is set on OperationResult.Warning, and the caller
                // receives the GetSubType1 result with a null label.
                OperationResult.Warning.ErrorMessage = "Security is not an equity so equitytype is not set";
                return (subtype1Result, null);
            }
            // The lock is taken only once both subtype lookups have returned and released theirs.
            if (!getASharedLock())
            {
                AppendToDBLog("GetBaseType: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, null);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT a1.assettypeid,a1.description FROM asset a1 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.recordstatus=1 ", dbCoreCon));
                if (!dr.EOF)
                {
                    theType = dr.FieldAsInteger(0);
                    catStr = dr.FieldAsString(1);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, null);
            }
            releaseLock();
            // The description checks take priority over the type id. For example, an asset of type
            // 1 whose description contains "Unit" returns "Unit", not the common label. "Stapled"
            // is recognised only when DbName is "au", and on other databases such a description
            // falls through to the later checks.
            if (DbName == "au" && catStr.Contains("Stapled"))
            {
                return (OperationResult.Success,"Stapled Security");
            }
            else if (catStr.Contains("Unit"))
            {
                return (OperationResult.Success,"Unit");
            }
            else if (catStr.Contains("N-vtd Pfd"))
            {
                return (OperationResult.Success, "N-vtd Pfd");
            }
            else if (theType == 1 || theType == 8 || theType == 300)
            {
                return (OperationResult.Success, "Commmon/Ordinary");
            }
            else
            {
                // When nothing matches, or no active asset row was found (type 0 and an empty
                // description), the result is Success with a null label.
                return (OperationResult.Success, returnStr);
            }
        }

        /// <summary>
        /// Maps the asset's listingtypeid to a fixed label. If no active asset row exists, theType
        /// stays 0 and falls to the default, so a missing asset also reports "Primary" with
        /// Success.
        /// </summary>
        internal (OperationResult, string) GetListingType(int assetId)
        {
            int theType = 0;
            if (!getASharedLock())
            {
                AppendToDBLog("GetBaseType: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, null);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT a1.listingtypeid FROM asset a1 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.recordstatus=1 ", dbCoreCon));
                if (!dr.EOF)
                {
                    theType = dr.FieldAsInteger(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, null);
            }
            releaseLock();
            // Codes 5, 8, 9, 10, 12, 13 and 14 all share the "Other DR" label. Any code not listed
            // here is treated the same as 1.
            switch (theType)
            {
                case 1:
                    return (OperationResult.Success, "Primary");
                case 6:
                    return (OperationResult.Success, "ADR");
                case 7:
                    return (OperationResult.Success, "CDI");
                case 15:
                    return (OperationResult.Success, "CDR");
                case 3:
                    return (OperationResult.Success, "Depository Share");
                case 5:
                case 8:
                case 9:
                case 10:
                case 12:
                case 13:
                case 14:
                    return (OperationResult.Success, "Other DR");
                default:
                    return (OperationResult.Success, "Primary");
            }
        }

        /// <summary>
        /// Returns the description of the asset's base type, joined through assetbasetypeid, with
        /// both rows required to be active. If no row matches, the result is Success with null.
        /// </summary>
        internal (OperationResult, string) GetBaseType(int assetId)
        {
            string retStr = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetBaseType: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, null);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT a2.description FROM asset a1,assetbasetype a2 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.assetbasetypeid=a2.assetbasetypeid " +
                                                                      "AND a1.recordstatus=1 " +
                                                                      "AND a2.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    retStr = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, null);
            }
            releaseLock();
            return (OperationResult.Success, retStr);
        }


        /// <summary>
        /// Method to obtain the secondary classification for a given security
        /// </summary>
        /// <param name="assetId">A alvolix siv</param>
        /// <returns>A string description, or an empty string if not found</returns>
        internal (OperationResult, string) GetSubType1(int assetId)
        {
            // On lock or query failure null is returned instead, so callers can tell a failure
            // from a missing row by the string as well as by the result.
            string retStr = "";
            if (!getASharedLock())
            {
                AppendToDBLog("GetSubType1: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, null);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT a2.description FROM asset a1,assetsubtype1 a2 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.assetsubtype1id=a2.assetsubtype1id " +
                                                                      "AND a1.recordstatus=1 " +
                                                                      "AND a2.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    retStr = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, null);
            }
            releaseLock();
            return (OperationResult.Success, retStr);
        }

        /// <summary>
        /// Same lookup as GetSubType1, but against assetsubtype2. It returns "" when no active row
        /// matches and null on failure. GetEquityType relies on it to classify exchange traded
        /// products.
        /// </summary>
        internal (OperationResult, string) GetSubType2(int assetId)
        {
            string retStr = "";
            if (!getASharedLock())
            {
                AppendToDBLog("GetSubType2: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, null);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT a2.description FROM asset a1,assetsubtype2 a2 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.assetsubtype2id=a2.assetsubtype2id " +
                                                                      "AND a1.recordstatus=1 " +
                                                                      "AND a2.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    retStr = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, null);
            }
            releaseLock();
            return (OperationResult.Success, retStr);
        }

        /// <summary>
        /// Same lookup as GetSubType1, but against assetsubtype3, with the same "" for a missing
        /// row and null for a failure.
        /// </summary>
        internal (OperationResult, string) GetSubType3(int assetId)
        {
            string retStr = "";
            if (!getASharedLock())
            {
                AppendToDBLog("GetSubType3: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, null);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT a2.description FROM asset a1,assetsubtype3 a2 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.assetsubtype3id=a2.assetsubtype3id " +
                                                                      "AND a1.recordstatus=1 " +
                                                                      "AND a2.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    retStr = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, null);
            }
            releaseLock();
            return (OperationResult.Success, retStr);
        }

        /// <summary>
        /// Unlike the tuple overload, which maps codes to fixed labels, this overload returns the
        /// listingtype table's own description. listingtype is left null when no active row
        /// matches.
        /// </summary>
        internal OperationResult GetListingType(int assetId, out String listingtype)
        {
            listingtype = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetListingType: Unable to obtain read lock on database " + DbName);
                return OperationResult.DatabaseNotAvailable;
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT a2.description FROM asset a1,listingtype a2 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.listingtypeid=a2.listingtypeid " +
                                                                      "AND a1.recordstatus=1 " +
                                                                      "AND a2.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    listingtype = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return OperationResult.ErrorAccessingItem;
            }
            releaseLock();
            return OperationResult.Success;
        }

        /// <summary>
        /// Returns the currency column of the active asset row, or Success with null when no row
        /// matches.
        /// </summary>
        internal (OperationResult, string) GetCurrency(int assetId)
        {
            string retStr = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetCurrency: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, null);
            }
            try
            {
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT currency FROM asset a1 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    retStr = dr.FieldAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, null);
            }
            releaseLock();
            return (OperationResult.Success, retStr);
        }

        /// <summary>
        /// Reads the reporting currency from assetfundamental rather than from asset. When no row
        /// matches, retStr stays null.
        /// </summary>
        internal (OperationResult, string) GetReportingCurrency(int assetId)
        {
            string retStr = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetCurrency: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, null);
            }
            try
            {
                // COALESCE turns a NULL reportingcurrency into an empty string, so a row that
                // exists with no currency reads as "", while a missing row gives null.
                Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT COALESCE(reportingcurrency,'') FROM assetfundamental a1 " +
                                                                      "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                      "AND a1.recordstatus=1", dbCoreCon));
                if (!dr.EOF)
                {
                    retStr = dr.FieldNAsString(0);
                }
                dr.Close();
            }
            catch
            {
                releaseLock();
                return (OperationResult.ErrorAccessingItem, null);
            }
            releaseLock();
            return (OperationResult.Success, retStr);
        }


        /// <summary>
        /// Futures-only currency lookup by symbol. On any other database it releases the lock and
        /// returns ErrorAccessingItem with currency left null.
        /// </summary>
        internal OperationResult GetFuturesMarketCurrency(string futuresmarketsymbol, out String currency)
        {
            currency = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketCurrency: Unable to obtain read lock on database " + DbName);
                return OperationResult.DatabaseNotAvailable;
            }
            if (DbName == "future" || DbName == "contfuture")
            {
                try
                {
                    // As in the exchange lookups, the symbol can match either a market code
                    // directly or an issuer code linked through issuerfuturesdetail. Here the
                    // issuer branch also requires the issuer row to be active.
                    SQLiteCommand cmd = new SQLiteCommand("SELECT f1.currency FROM futuresmarket f1 WHERE f1.code=@symbol AND f1.recordstatus=1 " +
                                                                           "UNION SELECT f1.currency FROM futuresmarket f1,issuer i1,issuerfuturesdetail i2 WHERE i1.issuercode=@symbol" +
                                                                           " AND i2.recordstatus=1 AND i1.issuerid=i2.issuerid " +
                                                                           "AND i2.futuresmarketid=f1.futuresmarketid " +
                                                                           "AND i1.recordstatus=1 " +
                                                                           "AND f1.recordstatus=1 LIMIT 1", dbCoreCon);
                    cmd.Parameters.AddWithValue("@symbol", futuresmarketsymbol);
                    Pelsalia.Tools.NGTable dr = new NGTable(cmd);
                    if (!dr.EOF)
                    {
                        currency = dr.FieldAsString(0);
                    }
                    dr.Close();
                }
                catch
                {
                    releaseLock();
                    return OperationResult.ErrorAccessingItem;
                }
                releaseLock();
                return OperationResult.Success;
            }
            releaseLock();
            return OperationResult.ErrorAccessingItem;
        }

        /// <summary>
        /// Tick size for an asset. On a futures database it is read from the linked futures market,
        /// and if no active chain of rows exists the result is Success with 0. On other databases
        /// the lock is still taken, but 0.01 is returned without a query.
        /// </summary>
        internal (OperationResult, double) GetTickSize(int assetId)
        {
            double retDbl = 0;
            if (!getASharedLock())
            {
                AppendToDBLog("GetTickSize: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, retDbl);
            }
            try
            {
                // The database kind is checked inside the try, so the non-futures path releases
                // the lock through the common exit below.
                if (DbName == "future" || DbName == "contfuture")
                {
                    Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT f1.ticksize FROM asset a1,issuerfuturesdetail i1,futuresmarket f1 " +
                                                                           "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                           "AND a1.issuerid=i1.issuerid " +
                                                                           "AND i1.futuresmarketid=f1.futuresmarketid " +
                                                                           "AND a1.recordstatus=1 " +
                                                                           "AND i1.recordstatus=1 " +
                                                                           "AND f1.recordstatus=1 LIMIT 1", dbCoreCon));
                    if (!dr.EOF)
                    {
                        retDbl = dr.FieldAsDouble(0);
                    }
                    dr.Close();
                }
                else
                {
                    retDbl = 0.01;
                }
            }
            catch
            {
                // A failed query reports 0.0 with ErrorAccessingItem, so a returned zero alone
                // cannot tell a failure from a missing row.
                retDbl = 0.0;
                releaseLock();
                return (OperationResult.ErrorAccessingItem, retDbl);
            }
            releaseLock();
            return (OperationResult.Success, retDbl);
        }

        /// <summary>
        /// Symbol-based version of GetTickSize, using the two-branch UNION on market code or issuer
        /// code. Unlike GetTickSize, it reports DatabaseNotAvailableTemporary when the lock cannot
        /// be taken.
        /// </summary>
        internal (OperationResult, double) GetFuturesMarketTickSize(string futuresMarketSessionSymbol)
        {
            double retDbl = 0;
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketTickSize: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, retDbl);
            }
            try
            {
                if (DbName == "future" || DbName == "contfuture")
                {
                    SQLiteCommand cmd = new SQLiteCommand("SELECT f1.ticksize FROM futuresmarket f1 " +
                                                                           "WHERE f1.code=@symbol " +
                                                                           "AND f1.recordstatus=1 UNION SELECT f1.ticksize FROM issuer i2,issuerfuturesdetail i1,futuresmarket f1 " +
                                                                           "WHERE i2.issuercode=@symbol " +
                                                                           "AND i2.issuerid=i1.issuerid " +
                                                                           "AND i1.futuresmarketid=f1.futuresmarketid " +
                                                                           "AND i2.recordstatus=1 " +
                                                                           "AND i1.recordstatus=1 " +
                                                                           "AND f1.recordstatus=1 LIMIT 1", dbCoreCon);
                    cmd.Parameters.AddWithValue("@symbol", futuresMarketSessionSymbol);
                    Pelsalia.Tools.NGTable dr = new NGTable(cmd);
                    if (!dr.EOF)
                    {
                        retDbl = dr.FieldAsDouble(0);
                    }
                    dr.Close();
                }
                else
                {
                    retDbl = 0.01;
                }
            }
            catch
            {
                retDbl = 0.0;
                releaseLock();
                return (OperationResult.ErrorAccessingItem, retDbl);
            }
            releaseLock();
            return (OperationResult.Success, retDbl);
        }

        /// <summary>
        /// Returns the session type description for an issuer symbol. Any outcome without a value,
        /// whether a non-futures database, no matching row or an exception, is reported as
        /// AccessDenied rather than as a successful null.
        /// </summary>
        internal (OperationResult, string) GetFuturesMarketSessionType(string futuresmarketsessionsymbol)
        {
            string rs = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketSessionType: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, null);
            }
            try
            {
                if (DbName == "future" || DbName == "contfuture")
                {
                    // Only the issuer-code path is queried here. A bare futures market code with
                    // no matching issuer yields no row, and so AccessDenied.
                    SQLiteCommand cmd = new SQLiteCommand("SELECT s1.sessiontypedesc FROM issuer i2,issuerfuturesdetail i1,futuresmarket f1,sessiontype s1 WHERE i2.issuercode=" +
                                                                           "@symbol AND i2.issuerid=i1.issuerid " +
                                                                           "AND i1.futuresmarketid=f1.futuresmarketid " +
                                                                           "AND s1.sessiontypeid=i1.sessionid " +
                                                                           "AND i2.recordstatus=1 " +
                                                                           "AND i1.recordstatus=1 " +
                                                                           "AND f1.recordstatus=1 LIMIT 1", dbCoreCon);
                    cmd.Parameters.AddWithValue("@symbol", futuresmarketsessionsymbol);
                    Pelsalia.Tools.NGTable dr = new NGTable(cmd);
                    if (!dr.EOF)
                    {
                        rs = dr.FieldAsString(0);
                    }
                    dr.Close();
                }
            }
            catch
            {
                releaseLock();
                return (OperationResult.AccessDenied, null);
            }
            releaseLock();
            // rs is still null when no futures query ran or no row matched, and both cases end
            // here.
            if (rs == null)
            {
                return (OperationResult.AccessDenied, null);
            }
            else
            {
                return (OperationResult.Success, rs);
            }
        }

        /// <summary>
        /// Asset-id version of GetFuturesMarketSessionType. It follows the asset row through
        /// issuerfuturesdetail to the sessiontype table, and reports AccessDenied on the same
        /// non-futures, no-row and exception cases.
        /// </summary>
        internal (OperationResult, string) GetSessionType(int assetId)
        {
            string rs = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetSessionType: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, null);
            }
            try
            {
                // On a non-futures database nothing is queried, and the null check below turns
                // that into AccessDenied.
                if (DbName == "future" || DbName == "contfuture")
                {
                    Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT s1.sessiontypedesc FROM asset a1,issuerfuturesdetail i1,futuresmarket f1,sessiontype s1 WHERE a1.assetid='" +
                                                                           assetId.ToString() + "' AND a1.issuerid=i1.issuerid " +
                                                                           "AND i1.futuresmarketid=f1.futuresmarketid " +
                                                                           "AND s1.sessiontypeid=i1.sessionid " +
                                                                           "AND a1.recordstatus=1 " +
                                                                           "AND i1.recordstatus=1 " +
                                                                           "AND f1.recordstatus=1 LIMIT 1", dbCoreCon));
                    if (!dr.EOF)
                    {
                        rs = dr.FieldAsString(0);
                    }
                    dr.Close();
                }
            }
            catch
            {
                releaseLock();
                return (OperationResult.AccessDenied, null);
            }
            releaseLock();
            // The returned string here is null, so the first element is the only signal of what
            // happened.
            if (rs == null)
            {
                return (OperationResult.AccessDenied, rs);
            }
            else
            {
                return (OperationResult.Success, rs);
            }
        }

        /// <summary>
        /// Same structure as GetTickSize, but it reads lowesteverticksize. Non-futures databases
        /// get 0.01 without a query, and a failure gives 0.0 with ErrorAccessingItem.
        /// </summary>
        internal (OperationResult, double) GetLowestEverTickSize(int assetId)
        {
            double retDbl = 0;
            if (!getASharedLock())
            {
                AppendToDBLog("GetLowestEverTickSize: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, retDbl);
            }
            try
            {
                if (DbName == "future" || DbName == "contfuture")
                {
                    Pelsalia.Tools.NGTable dr = new NGTable(new SQLiteCommand("SELECT f1.lowesteverticksize FROM asset a1,issuerfuturesdetail i1,futuresmarket f1 " +
                                                                           "WHERE a1.assetid=" + assetId.ToString() + " " +
                                                                           "AND a1.issuerid=i1.issuerid " +
                                                                           "AND i1.futuresmarketid=f1.futuresmarketid " +
                                                                           "AND a1.recordstatus=1 " +
                                                                           "AND i1.recordstatus=1 " +
                                                                           "AND f1.recordstatus=1 LIMIT 1", dbCoreCon));
                    if (!dr.EOF)
                    {
                        retDbl = dr.FieldAsDouble(0);
                    }
                    dr.Close();
                }
                else
                {
                    retDbl = 0.01;
                }
            }
            catch
            {
                retDbl = 0.0;
                releaseLock();
                return (OperationResult.ErrorAccessingItem, retDbl);
            }
            releaseLock();
            return (OperationResult.Success, retDbl);
        }

        #endregion

    }
}
