using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using CyneVex.Indicators;
using CyneVex.Models;
using EllaRel.DataAccess;

namespace CyneVex.backend
{
    /// <summary>
    /// Bars of one symbol read from the database (AnalyzeStock); null from AnalyzeStock when the
    /// symbol has no bars there.
    /// </summary>
    public class DivData
    {
        public List<StockDataStruct> Bars { get; set; }
    }

    /// <summary>
    /// CyneVex's access to the Norgate-style (NDU) database that EllaRel's DBBase reads: the
    /// "us", "ca" and "au" databases in the folder named by the app setting ellaRelDatabaseFolder.
    /// Symbol dictionaries map asset id to symbol. The stock-set rules: a stock is a
    /// common/ordinary equity; it belongs to a year set when it has bars between the start and
    /// end dates with an average volume of at least the threshold, to the low-dollar (penny) set
    /// when it closed under $1 (as traded) on one of those bars, and to the IPO set when its first bar comes
    /// after the start date. Sector rules use the GICS code of the asset (scheme 1).
    /// </summary>
    public static class NorgateManager
    {
        /// <summary>Database folder; without it (no setting) the equity loads throw and nothing is read.</summary>
        public static string DatabaseFolder { get; set; } = ConfigurationManager.AppSettings["ellaRelDatabaseFolder"];

        public static ConcurrentDictionary<int, string> AllNonFutures_US { get; } = new ConcurrentDictionary<int, string>();
        public static ConcurrentDictionary<int, string> AllNonFutures_CA { get; } = new ConcurrentDictionary<int, string>();
        public static ConcurrentDictionary<int, string> AllNonFutures_AU { get; } = new ConcurrentDictionary<int, string>();
        public static ConcurrentDictionary<int, string> AllETFs_US { get; } = new ConcurrentDictionary<int, string>();
        public static ConcurrentDictionary<int, string> AllETNs_US { get; } = new ConcurrentDictionary<int, string>();

        /// <summary>Every loaded asset of the three databases: asset id to symbol.</summary>
        public static ConcurrentDictionary<int, string> AllSymbols { get; } = new ConcurrentDictionary<int, string>();

        private static readonly Database[] Databases = { Database.us, Database.ca, Database.au };
        private static readonly Dictionary<string, DBBase> openDatabases = new Dictionary<string, DBBase>();
        private static readonly ConcurrentDictionary<int, DBBase> assetDatabase = new ConcurrentDictionary<int, DBBase>();

        /// <summary>Watch lists: the database and the equity type (DBBase.GetEquityType) they hold.</summary>
        private static readonly Dictionary<string, (Database, string)> WatchLists = new Dictionary<string, (Database, string)>
        {
            { "USA_ETFs_List", (Database.us, "ETF") },
            { "USA_ETNs_List", (Database.us, "ETN") },
        };

        private const string GicsEnergy = "10", GicsMaterials = "15", GicsHealthCare = "35";

        /// <summary>
        /// The index sets and IC files: each index, its _NO_HC partner and its name in the
        /// database's index list; the two composites go by the asset's exchange instead.
        /// </summary>
        private static readonly (IndexOnlyEnum Index, IndexOnlyEnum NoHC, string Name, string Exchange)[] Indexes =
        {
            (IndexOnlyEnum.GSPC, IndexOnlyEnum.GSPC_NO_HC, "$SPX", null),
            (IndexOnlyEnum.SP100, IndexOnlyEnum.SP100_NO_HC, "$OEX", null),
            (IndexOnlyEnum.BIOTECH, IndexOnlyEnum.BIOTECH, "$NBI", null),
            (IndexOnlyEnum.DIJA, IndexOnlyEnum.DIJA_NO_HC, "$DJI", null),
            (IndexOnlyEnum.NDX, IndexOnlyEnum.NDX_NO_HC, "$NDX", null),
            (IndexOnlyEnum.NASDAQ_COMPOSITE, IndexOnlyEnum.NASDAQ_COMPOSITE_NO_HC, null, "NASDAQ"),
            (IndexOnlyEnum.NYSE_COMPOSITE, IndexOnlyEnum.NYSE_COMPOSITE_NO_HC, null, "NYSE"),
            (IndexOnlyEnum.NQX, IndexOnlyEnum.NQX_NO_HC, "$NXTQ", null),
            (IndexOnlyEnum.NGX, IndexOnlyEnum.NGX_NO_HC, "$NGX", null),
            (IndexOnlyEnum.RUSSELL1000, IndexOnlyEnum.RUSSELL1000_NO_HC, "$RUI", null),
            (IndexOnlyEnum.RUSSELL2000, IndexOnlyEnum.RUSSELL2000_NO_HC, "$RUT", null),
            (IndexOnlyEnum.RUSSELL3000, IndexOnlyEnum.RUSSELL3000_NO_HC, "$RUA", null),
            (IndexOnlyEnum.RUSSELLMC, IndexOnlyEnum.RUSSELLMC_NO_HC, "$RMC", null),
            (IndexOnlyEnum.RUSSELLMICRO, IndexOnlyEnum.RUSSELLMICRO_NO_HC, "$RUMIC", null),
            (IndexOnlyEnum.SP500DA, IndexOnlyEnum.SP500DA_NO_HC, "$SPDAUDP", null),
            (IndexOnlyEnum.SPMC400, IndexOnlyEnum.SPMC400_NO_HC, "$MID", null),
            (IndexOnlyEnum.SPSC600, IndexOnlyEnum.SPSC600_NO_HC, "$SML", null),
            (IndexOnlyEnum.SPC1500, IndexOnlyEnum.SPC1500_NO_HC, "$SP1500", null),
            (IndexOnlyEnum.NDXPLUSNGX100, IndexOnlyEnum.NDXPLUSNGX100_NO_HC, "$N200", null),
            (IndexOnlyEnum.NDXPLUSNQX50, IndexOnlyEnum.NDXPLUSNQX50_NO_HC, "$N150", null),
            (IndexOnlyEnum.NASDAQ100TECHNOLOGY, IndexOnlyEnum.NASDAQ100TECHNOLOGY_NO_HC, "$NDXT", null),
            (IndexOnlyEnum.RUSSELL2000PLUSMICROCAP, IndexOnlyEnum.RUSSELL2000PLUSMICROCAP_NO_HC, "$R1001-4000", null),
            (IndexOnlyEnum.RUSSELL2000BOTTOM1000, IndexOnlyEnum.RUSSELL2000BOTTOM1000_NO_HC, "$R2001-3000", null),
            (IndexOnlyEnum.RUSSELL3000PLUSMICROCAP, IndexOnlyEnum.RUSSELL3000PLUSMICROCAP_NO_HC, "$R1-4000", null),
            (IndexOnlyEnum.RUSSELL_MICROCAP_EXCLUDING_2000, IndexOnlyEnum.RUSSELL_MICROCAP_EXCLUDING_2000_NO_HC, "$R3001-4000", null),
            (IndexOnlyEnum.RUSSELLSMALLCAPCOMPLETENESS, IndexOnlyEnum.RUSSELLSMALLCAPCOMPLETENESS_NO_HC, "$RSCC", null),
            (IndexOnlyEnum.RUSSELLTOP200, IndexOnlyEnum.RUSSELLTOP200_NO_HC, "$RT200", null),
            (IndexOnlyEnum.SP1000, IndexOnlyEnum.SP1000_NO_HC, "$SP1000", null),
            (IndexOnlyEnum.SP500_ESG, IndexOnlyEnum.SP500_ESG_NO_HC, "$SPESG", null),
            (IndexOnlyEnum.SP500_EXCLUDE_100, IndexOnlyEnum.SP500_EXCLUDE_100_NO_HC, "$SP101-500", null),
            (IndexOnlyEnum.SP900, IndexOnlyEnum.SP900_NO_HC, "$SP900", null),
            (IndexOnlyEnum.SPASX_20, IndexOnlyEnum.SPASX_20_NO_HC, "$XTL", null),
            (IndexOnlyEnum.SPASX_50, IndexOnlyEnum.SPASX_50_NO_HC, "$XFL", null),
            (IndexOnlyEnum.SPASX_100, IndexOnlyEnum.SPASX_100_NO_HC, "$XTO", null),
            (IndexOnlyEnum.SPASX_200, IndexOnlyEnum.SPASX_200_NO_HC, "$XJO", null),
            (IndexOnlyEnum.SPASX_300, IndexOnlyEnum.SPASX_300_NO_HC, "$XKO", null),
            (IndexOnlyEnum.SPASX_ALLORDINARIES, IndexOnlyEnum.SPASX_ALLORDINARIES_NO_HC, "$XAO", null),
            (IndexOnlyEnum.SPASXTECHNOLOGY, IndexOnlyEnum.SPASXTECHNOLOGY_NO_HC, "$XTX", null),
            (IndexOnlyEnum.SPASXMIDCAP50, IndexOnlyEnum.SPASXMIDCAP50_NO_HC, "$XMD", null),
            (IndexOnlyEnum.SPASXSMALLORDINARIES, IndexOnlyEnum.SPASXSMALLORDINARIES_NO_HC, "$XSO", null),
            (IndexOnlyEnum.SPASX300EXCLUDE50, IndexOnlyEnum.SPASX300EXCLUDE50_NO_HC, "$XKO.ex.XFL", null),
            (IndexOnlyEnum.SPASX300EXCLUDE200, IndexOnlyEnum.SPASX300EXCLUDE200_NO_HC, "S&P/ASX 300 excl S&P/ASX 200", null),
            (IndexOnlyEnum.SPASXALLORDINARIEXCLUDE100, IndexOnlyEnum.SPASXALLORDINARIEXCLUDE100_NO_HC, "$XAO.ex.XTO", null),
            (IndexOnlyEnum.SPASXALLORDINARIEXCLUDE200, IndexOnlyEnum.SPASXALLORDINARIEXCLUDE200_NO_HC, "$XAO.ex.XJO", null),
            (IndexOnlyEnum.SPASXALLORDINARIEXCLUDE300, IndexOnlyEnum.SPASXALLORDINARIEXCLUDE300_NO_HC, "$XAO.ex.XKO", null),
            (IndexOnlyEnum.SPTSX, IndexOnlyEnum.SPTSX_NO_HC, "$SPTSX", null),
            (IndexOnlyEnum.SPTSX60, IndexOnlyEnum.SPTSX60_NO_HC, "$SPTSX60", null),
            (IndexOnlyEnum.SPTSXCOMP, IndexOnlyEnum.SPTSXCOMP_NO_HC, "$SPTSXC", null),
            (IndexOnlyEnum.SPTSXSMALLCAP, IndexOnlyEnum.SPTSXSMALLCAP_NO_HC, "$SPTSXSC", null),
            (IndexOnlyEnum.SPTSXCANADIANDIVIDENDARISTOCRATS, IndexOnlyEnum.SPTSXCANADIANDIVIDENDARISTOCRATS_NO_HC, "$SPTSXDA", null),
            (IndexOnlyEnum.SPTSXMIDCAP, IndexOnlyEnum.SPTSXMIDCAP_NO_HC, "S&P/TSX Mid Cap", null),
        };

        public static void LoadAllUSEquities() => LoadAllEquities(Database.us, AllNonFutures_US);

        public static void LoadAllCAEquities() => LoadAllEquities(Database.ca, AllNonFutures_CA);

        public static void LoadAllAUEquities() => LoadAllEquities(Database.au, AllNonFutures_AU);

        /// <summary>Fills symbols with the assets of the watch list named watchlistName.</summary>
        public static void LoadAllWatchList(ConcurrentDictionary<int, string> symbols, string watchlistName)
        {
            var (database, equityType) = WatchLists[watchlistName];
            symbols.Clear();
            DBBase db = Open(database);
            if (db == null) return;
            foreach (var asset in AssetList(db))
            {
                lock (db)
                {
                    if (db.GetEquityType(asset.Key).Item2 == equityType)
                        symbols[asset.Key] = asset.Value;
                }
            }
        }

        /// <summary>The asset of symbol in the first database that lists it, or null.</summary>
        public static AssetInfoEx GetAssetInfoEx(string symbol)
        {
            foreach (var database in Databases)
            {
                DBBase db = Open(database);
                if (db == null) continue;
                lock (db)
                {
                    AssetInfo ai = db.GetAssetInfo(symbol);
                    if (ai == null) continue;
                    var aie = new AssetInfoEx { AssetId = ai.AssetId, AssetTypeID = ai.AssetTypeId };
                    db.PopulateAssetInfoEx(ref aie);
                    assetDatabase[aie.AssetId] = db;
                    return aie;
                }
            }
            return null;
        }

        /// <summary>
        /// Daily bars of symbol between startDate and endDate with the given adjustment; null when
        /// the symbol is in no database or has no bars there.
        /// </summary>
        public static DivData AnalyzeStock(string symbol, DateTime startDate, DateTime endDate, AdjustmentType adjustment)
        {
            AssetInfoEx aie = GetAssetInfoEx(symbol);
            if (aie == null) return null;
            List<RecOHLC> bars = Bars(aie, startDate, endDate, adjustment);
            if (bars.Count == 0) return null;
            return new DivData
            {
                Bars = bars.Select(b => new StockDataStruct
                {
                    recordDateTime = b.Date,
                    openPrice = (float)b.Open,
                    highPrice = (float)b.High,
                    lowPrice = (float)b.Low,
                    closePrice = (float)b.Close,
                    volume = (float)b.Volume,
                    turnover_price = (float)b.Aux1,
                    unadjusted_close_price = (float)b.Aux2,
                    dividend = (float)b.Aux3,
                    splitRatio = 1f,
                    isValidRecord = true
                }).ToList()
            };
        }

        /// <summary>Dividends of symbol with ex-dates between startDate and endDate; null when the symbol is in no database.</summary>
        public static List<DividendInfo> AnalyzeStockDividents(string symbol, DateTime startDate, DateTime endDate)
        {
            AssetInfoEx aie = GetAssetInfoEx(symbol);
            if (aie == null) return null;
            DBBase db = assetDatabase[aie.AssetId];
            lock (db)
            {
                return db.GetUnadjustedDividendList(aie.AssetId, startDate, endDate).Item2;
            }
        }

        /// <summary>
        /// Writes one index-membership file per symbol, directory + symbol + ".csv": a line
        /// "Index,StartDate,EndDate" and then one line per membership period that overlaps
        /// startDate..endDate, the index by its database name ($SPX, ...). No file when the symbol
        /// was in none of the indexes.
        /// </summary>
        public static void GenerateICFiles(string symbol, AssetInfoEx assetInfoEx, List<AssetType> assetTypes, DateTime startDate, DateTime endDate, string directory)
        {
            if (assetInfoEx == null) return;
            var lines = new List<string>();
            foreach (var index in Indexes.Where(i => i.Name != null))
            {
                foreach (var (start, end) in Membership(assetInfoEx, index.Name, startDate, endDate))
                    lines.Add(index.Name + "," + start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "," + end.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            if (lines.Count > 0)
                WriteStockSet(lines, directory + symbol + ".csv", "Index,StartDate,EndDate");
        }

        /// <summary>
        /// Adds symbol to the list of every index it was a member of between startDate and
        /// endDate and, with addToNoHC, to the _NO_HC partner list when it is not health care.
        /// </summary>
        public static void AddToIndexStockSet(string symbol, AssetInfoEx assetInfoEx, List<AssetType> assetTypes, DateTime startDate, DateTime endDate,
            ConcurrentDictionary<IndexOnlyEnum, List<string>> indexStockSets, bool addToNoHC)
        {
            if (assetInfoEx == null) return;
            foreach (var index in Indexes)
            {
                bool member = index.Name != null
                    ? Membership(assetInfoEx, index.Name, startDate, endDate).Count > 0
                    : string.Equals(assetInfoEx.ExchangeName, index.Exchange, StringComparison.OrdinalIgnoreCase);
                if (!member) continue;
                Add(indexStockSets.GetOrAdd(index.Index, _ => new List<string>()), symbol);
                if (addToNoHC && index.NoHC != index.Index && IsAllowedStockBySector(assetInfoEx, true))
                    Add(indexStockSets.GetOrAdd(index.NoHC, _ => new List<string>()), symbol);
            }
        }

        /// <summary>A stock with bars between startDate and endDate whose average volume is at least minAverageVolume.</summary>
        public static bool AllowToAddToStockSet(string symbol, AssetInfoEx assetInfoEx, List<AssetType> assetTypes, DateTime startDate, DateTime endDate, int minAverageVolume)
        {
            List<RecOHLC> bars = StockBars(assetInfoEx, startDate, endDate);
            return bars.Count > 0 && bars.Average(b => b.Volume) >= minAverageVolume;
        }

        /// <summary>A stock that closed under $1 on one of its bars between startDate and endDate.</summary>
        public static bool AllowToAddToPennyStockSet(string symbol, AssetInfoEx assetInfoEx, List<AssetType> assetTypes, DateTime startDate, DateTime endDate)
        {
            return StockBars(assetInfoEx, startDate, endDate).Any(b => b.Close < 1);
        }

        /// <summary>A stock whose first bar comes after startDate and no later than endDate.</summary>
        public static bool AllowToAddToIPOStockSet(string symbol, AssetInfoEx assetInfoEx, List<AssetType> assetTypes, DateTime startDate, DateTime endDate)
        {
            List<RecOHLC> bars = StockBars(assetInfoEx, DateTime.MinValue, endDate);
            return bars.Count > 0 && bars[0].Date > startDate;
        }

        /// <summary>
        /// False for health care (noHC), energy (noEnergy) or materials (noMaterials) stocks, and,
        /// with gicsCode, for stocks whose GICS code does not start with it.
        /// </summary>
        public static bool IsAllowedStockBySector(AssetInfoEx assetInfoEx, bool noHC = false, bool noEnergy = false, bool noMaterials = false, string gicsCode = null)
        {
            if (assetInfoEx == null) return false;
            string gics = Gics(assetInfoEx) ?? "";
            if (noHC && gics.StartsWith(GicsHealthCare)) return false;
            if (noEnergy && gics.StartsWith(GicsEnergy)) return false;
            if (noMaterials && gics.StartsWith(GicsMaterials)) return false;
            return gicsCode == null || gics.StartsWith(gicsCode);
        }

        public static void AddToStockSet(string symbol, AssetInfoEx assetInfoEx, List<AssetType> assetTypes, DateTime startDate, DateTime endDate,
            List<string> stockSet, bool noHC, bool noEnergy, bool noMaterials, string gicsCode, int minAverageVolume)
        {
            if (AllowToAddToStockSet(symbol, assetInfoEx, assetTypes, startDate, endDate, minAverageVolume)
                && IsAllowedStockBySector(assetInfoEx, noHC, noEnergy, noMaterials, gicsCode))
                Add(stockSet, symbol);
        }

        public static void AddToIPOStockSet(string symbol, AssetInfoEx assetInfoEx, List<AssetType> assetTypes, DateTime startDate, DateTime endDate,
            List<string> stockSet, bool noHC = false)
        {
            if (AllowToAddToIPOStockSet(symbol, assetInfoEx, assetTypes, startDate, endDate) && IsAllowedStockBySector(assetInfoEx, noHC))
                Add(stockSet, symbol);
        }

        public static void AddToPennyStockSet(string symbol, AssetInfoEx assetInfoEx, List<AssetType> assetTypes, DateTime startDate, DateTime endDate,
            List<string> stockSet, bool noHC = false)
        {
            if (AllowToAddToPennyStockSet(symbol, assetInfoEx, assetTypes, startDate, endDate) && IsAllowedStockBySector(assetInfoEx, noHC))
                Add(stockSet, symbol);
        }

        /// <summary>Writes the lines to path, one a line, after header when given.</summary>
        public static void WriteStockSet(List<string> lines, string path, string header = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, header == null ? lines : new[] { header }.Concat(lines));
        }

        private static void LoadAllEquities(Database database, ConcurrentDictionary<int, string> symbols)
        {
            if (string.IsNullOrEmpty(DatabaseFolder))
                throw new InvalidOperationException("No database folder: set appSettings ellaRelDatabaseFolder");
            symbols.Clear();
            DBBase db = Open(database);
            if (db == null) return;
            foreach (var asset in AssetList(db))
            {
                symbols[asset.Key] = asset.Value;
                AllSymbols[asset.Key] = asset.Value;
            }
        }

        private static List<KeyValuePair<int, string>> AssetList(DBBase db)
        {
            lock (db)
            {
                return (db.GetAssetList() ?? new List<AssetInfo>()).Select(a => new KeyValuePair<int, string>(a.AssetId, a.Code)).ToList();
            }
        }

        /// <summary>
        /// The opened database, or null when the folder holds none of that name (its core file is
        /// missing); a database that is there but can't be opened throws.
        /// </summary>
        private static DBBase Open(Database database)
        {
            if (string.IsNullOrEmpty(DatabaseFolder)) return null;
            string folder = DatabaseFolder.EndsWith("/") || DatabaseFolder.EndsWith("\\") ? DatabaseFolder : DatabaseFolder + Path.DirectorySeparatorChar;
            lock (openDatabases)
            {
                string key = folder + database;
                if (!openDatabases.TryGetValue(key, out DBBase db))
                {
                    db = File.Exists(Path.Combine(folder, "core_" + database + ".ngdb")) ? new DBBase(folder, database) : null;
                    openDatabases[key] = db;
                    if (db != null && (Api.Db == null || database == Database.us)) Api.Db = db;
                }
                return db;
            }
        }

        private static List<RecOHLC> Bars(AssetInfoEx aie, DateTime startDate, DateTime endDate, AdjustmentType adjustment)
        {
            DBBase db = assetDatabase[aie.AssetId];
            lock (db)
            {
                var (result, bars) = db.GetData(aie.AssetId, startDate, endDate, PaddingType.None, adjustment);
                return result.IsSuccess() && bars != null ? bars : new List<RecOHLC>();
            }
        }

        /// <summary>Unadjusted bars (prices as traded) of a common/ordinary stock, none for other assets.</summary>
        private static List<RecOHLC> StockBars(AssetInfoEx aie, DateTime startDate, DateTime endDate)
        {
            if (aie == null) return new List<RecOHLC>();
            DBBase db = assetDatabase[aie.AssetId];
            lock (db)
            {
                if (db.GetEquityType(aie.AssetId).Item2 != "Commmon/Ordinary") return new List<RecOHLC>();
            }
            return Bars(aie, startDate, endDate, AdjustmentType.NotAdjusted);
        }

        private static List<(DateTime, DateTime)> Membership(AssetInfoEx aie, string indexName, DateTime startDate, DateTime endDate)
        {
            DBBase db = assetDatabase[aie.AssetId];
            lock (db)
            {
                var (result, periods) = db.GetWLExecutableRange(aie.AssetId, indexName);
                return result.IsSuccess() ? periods.Where(p => p.Item1 <= endDate && p.Item2 >= startDate).ToList() : new List<(DateTime, DateTime)>();
            }
        }

        private static string Gics(AssetInfoEx aie)
        {
            DBBase db = assetDatabase[aie.AssetId];
            lock (db)
            {
                return db.GetClassification(aie.AssetId, ClassificationScheme.GICS, ClassificationResult.ClassificationID).Item2;
            }
        }

        private static void Add(List<string> list, string symbol)
        {
            lock (list)
            {
                list.Add(symbol);
            }
        }
    }
}
