using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CyneVex.Models;
using Newtonsoft.Json;

namespace CyneVex
{
    /// <summary>
    /// Reads daily bars, stock sets and instrument metadata. Bars come from CSV files
    /// Data/&lt;SYMBOL&gt;.csv (any subfolder of Data) with a header line naming the columns
    /// Date (yyyy-MM-dd), Open, High, Low, Close, Volume and, optional, UnadjustedClose, Dividend,
    /// SplitRatio; other columns are ignored. Folders are under BaseFolder (the program's folder).
    /// A future (&amp;SYMBOL) is read from the suite's futures adjusted folder when set, its
    /// unadjusted close from the Close of the futures unadjusted folder's file when set.
    /// </summary>
    public class StockDataAccess
    {
        public static string BaseFolder { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Key of the loaded data in the form's cache.</summary>
        public string DataHash { get; set; }

        /// <summary>Loaded bars by symbol; null once the cache is cleared.</summary>
        [JsonIgnore]
        public Dictionary<string, List<StockDataStruct>> TestDataStruct { get; set; }

        /// <summary>First date asked for: the test start less the look-back.</summary>
        public DateTime StartDate { get; set; } = DateTime.MinValue;

        /// <summary>Earliest bar loaded; date indices (Position.EnterDateInd) count days from it.</summary>
        public DateTime SmallestStartDate { get; set; } = DateTime.MinValue;

        public static string DataFolder => Path.Combine(BaseFolder, "Data");

        public IEnumerable<string> GetAllFoldersList(List<string> folders, string root)
        {
            string start = root ?? DataFolder;
            if (Directory.Exists(start))
            {
                folders.Add(start);
                foreach (var dir in Directory.GetDirectories(start, "*", SearchOption.AllDirectories))
                    folders.Add(dir);
            }
            return folders;
        }

        /// <summary>True when &lt;symbol&gt;.csv is in one of the folders; exportFolder is that folder.</summary>
        public bool LoadCSV(string symbol, string[] folders, out string exportFolder)
        {
            exportFolder = null;
            foreach (var folder in folders)
            {
                if (File.Exists(Path.Combine(folder, symbol + ".csv")))
                {
                    exportFolder = folder;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Symbols of a stock set file, one a line; null when the file can't be read.</summary>
        public IEnumerable<string> ReadRawSetSymbols(string setPath)
        {
            try
            {
                return File.ReadAllLines(setPath).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// MetaData/*.csv: a header line of Instrument property names, then one instrument a line.
        /// With isFutures the instruments are futures.
        /// </summary>
        public static List<Instrument> ReadMetaData(bool isFutures)
        {
            string folder = Path.Combine(BaseFolder, "MetaData");
            if (!Directory.Exists(folder)) return null;
            var list = new List<Instrument>();
            foreach (var file in Directory.GetFiles(folder, "*.csv"))
            {
                var lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).ToArray();
                if (lines.Length == 0) continue;
                var header = lines[0].Split(',').Select(h => typeof(Instrument).GetProperty(h.Trim())).ToArray();
                foreach (var line in lines.Skip(1))
                {
                    var cells = line.Split(',');
                    var instrument = new Instrument { Type = isFutures ? InstrumentType.Future : InstrumentType.Stock };
                    for (int i = 0; i < header.Length && i < cells.Length; i++)
                    {
                        var prop = header[i];
                        if (prop == null || !prop.CanWrite) continue;
                        var text = cells[i].Trim();
                        object value = prop.PropertyType.IsEnum ? Enum.Parse(prop.PropertyType, text, true)
                            : Convert.ChangeType(text, prop.PropertyType, CultureInfo.InvariantCulture);
                        prop.SetValue(instrument, value);
                    }
                    list.Add(instrument);
                }
            }
            return list;
        }

        /// <summary>
        /// Bars of one symbol from the test start less maxLookBack days to the test end, from the
        /// loaded data when it holds the symbol, else from the database (isAllowEllaRel) or the CSV file.
        /// </summary>
        public List<StockDataStruct> ReadStockData(string ticker, InstrumentType instrumentType, Settings settings, int maxLookBack,
            string nduPriceConstruction, bool isAllowEllaRel, bool isUseNewIC, string resultFolder)
        {
            DateTime start = settings.GlobalSettings.StartDate.AddDays(-maxLookBack);
            DateTime end = settings.GlobalSettings.EndDate;
            if (TestDataStruct != null && TestDataStruct.TryGetValue(ticker, out var cached)) return cached;

            List<StockDataStruct> bars = null;
            if (isAllowEllaRel)
                bars = ReadStockDataFromDatabase(ticker, instrumentType, start, end, nduPriceConstruction, isUseNewIC);
            if (bars == null)
            {
                var global = settings.GlobalSettings;
                bool future = ticker.StartsWith("&");
                string root = future && !string.IsNullOrEmpty(global.FuturesAdjustedPath) ? global.FuturesAdjustedPath : null;
                if (!LoadCSV(ticker, GetAllFoldersList(new List<string>(), root).ToArray(), out var folder)) return new List<StockDataStruct>();
                bars = ReadCSVFile(Path.Combine(folder, ticker + ".csv")).Where(b => b.recordDateTime >= start && b.recordDateTime <= end).ToList();
                if (future && !string.IsNullOrEmpty(global.FuturesUnAdjustedPath)
                    && LoadCSV(ticker, GetAllFoldersList(new List<string>(), global.FuturesUnAdjustedPath).ToArray(), out var unadjustedFolder))
                {
                    var closes = ReadCSVFile(Path.Combine(unadjustedFolder, ticker + ".csv")).ToDictionary(b => b.recordDateTime, b => b.closePrice);
                    bars = bars.Select(b => { if (closes.TryGetValue(b.recordDateTime, out var close)) b.unadjusted_close_price = close; return b; }).ToList();
                }
            }
            if (TestDataStruct == null) TestDataStruct = new Dictionary<string, List<StockDataStruct>>();
            TestDataStruct[ticker] = bars;
            return bars;
        }

        /// <summary>
        /// The single call point of the database (Norgate/EllaRel) price path: the bars
        /// NorgateManager reads with the price construction (an AdjustmentType name); null, and so
        /// the CSV file, when the database does not hold the symbol.
        /// </summary>
        private List<StockDataStruct> ReadStockDataFromDatabase(string ticker, InstrumentType instrumentType, DateTime start, DateTime end,
            string nduPriceConstruction, bool isUseNewIC)
        {
            return backend.NorgateManager.AnalyzeStock(ticker, start, end, (EllaRel.DataAccess.AdjustmentType)Enum.Parse(typeof(EllaRel.DataAccess.AdjustmentType), nduPriceConstruction))?.Bars;
        }

        public static List<StockDataStruct> ReadCSVFile(string path)
        {
            var bars = new List<StockDataStruct>();
            var lines = File.ReadAllLines(path);
            if (lines.Length == 0) return bars;
            var header = lines[0].Split(',').Select(h => h.Trim().ToLowerInvariant()).ToList();
            int Col(string name) => header.IndexOf(name);
            int date = Col("date"), open = Col("open"), high = Col("high"), low = Col("low"), close = Col("close"), volume = Col("volume"),
                unadjusted = Col("unadjustedclose"), dividend = Col("dividend"), split = Col("splitratio");
            float Num(string[] cells, int i) => i >= 0 && i < cells.Length && cells[i].Trim().Length > 0 ? float.Parse(cells[i], CultureInfo.InvariantCulture) : 0f;
            foreach (var line in lines.Skip(1))
            {
                if (line.Trim().Length == 0) continue;
                var c = line.Split(',');
                var bar = new StockDataStruct
                {
                    recordDateTime = DateTime.ParseExact(c[date].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture),
                    openPrice = Num(c, open),
                    highPrice = Num(c, high),
                    lowPrice = Num(c, low),
                    closePrice = Num(c, close),
                    volume = Num(c, volume),
                    dividend = Num(c, dividend),
                    splitRatio = split >= 0 ? Num(c, split) : 1f,
                    isValidRecord = true
                };
                bar.unadjusted_close_price = unadjusted >= 0 ? Num(c, unadjusted) : bar.closePrice;
                bars.Add(bar);
            }
            return bars.OrderBy(b => b.recordDateTime).ToList();
        }
    }
}
