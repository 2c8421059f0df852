/*
 * Runs one daily backtest of the systems chosen from SuiteSettings and keeps the result for
 * display and saving. Run drives the order. BuildSystems picks the systems and their share of
 * StartingEquity, LoadData fills stockDataAccessPublic with bars (reusing the form's cache under a
 * hash of the request), and Backtest walks the trading dates, calling RunDay for every system and
 * summing the suite equity. RunDay fills the previous day's exits and entries at the open, values
 * positions and checks exits on the close, then ranks SMA-cross signals into next-day entries.
 * Results are saved as gzipped JSON, and ReadResults restores them through JsonInitialize.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using CyneVex;
using CyneVex.Indicators;
using CyneVex.Models;
using Newtonsoft.Json;

/// <summary>
/// One backtest run of a suite and its result: the systems it ran (Systems), their trades and
/// daily equity, the suite's equity, and the views UIHelperInstance renders. Lives in the global
/// namespace (Form1.IpoAndLowDollarStockSets.cs has `using static Suite`).
/// </summary>
public class Suite
{
    /// <summary>
    /// Each system's StartingEquity is its PercentEquity percent of StartingEquity, which defaults
    /// to this value.
    /// </summary>
    public const double DefaultStartingEquity = 100000;

    private readonly ConcurrentDictionary<int, string> allStocks, allStocksOLD, allFutures, allNonFutures;

    /// <summary>
    /// ReadResults builds its empty instance with this constructor before populating it from JSON.
    /// </summary>
    public Suite() : this(null, null, null, null) { }

    public Suite(ConcurrentDictionary<int, string> allStocksSymbols, ConcurrentDictionary<int, string> allStocksSymbolsOLD,
        ConcurrentDictionary<int, string> allFuturesSymbols, ConcurrentDictionary<int, string> allNonFuturesSymbols)
    {
        allStocks = allStocksSymbols;
        allStocksOLD = allStocksSymbolsOLD;
        allFutures = allFuturesSymbols;
        allNonFutures = allNonFuturesSymbols;
        // The helper gets a back reference so it can render this suite. Run and JsonInitialize set
        // it again.
        UIHelperInstance = new UIHelper { CurrentSuite = this };
    }

    // ---- the run's inputs and wiring (not saved) ----
    [JsonIgnore] public UIHelper UIHelperInstance { get; set; }
    /// <summary>
    /// Called with (done, total): symbols while loading, days while testing.
    /// </summary>
    [JsonIgnore] public Action<int, int> onProgressChange { get; set; }
    /// <summary>
    /// Set false from outside to cancel. LoadData checks it between symbols, Backtest between days,
    /// and Run turns it into IsCancelled.
    /// </summary>
    [JsonIgnore] public bool IsRunEnabled { get; set; }
    [JsonIgnore] public bool IsAllowEllaRel { get; set; }
    [JsonIgnore] public bool IsUseNewIC { get; set; }
    [JsonIgnore] public bool IsGenerateOrders { get; set; }
    [JsonIgnore] public bool IsExitAfterRun { get; set; }
    /// <summary>Robustness run of a combo: every system holds at most one position.</summary>
    [JsonIgnore] public bool RobustnessSuiteCombo { get; set; }
    [JsonIgnore] public object FormSystemScreenManager { get; set; }
    [JsonIgnore] public object SystemHandler { get; set; }
    [JsonIgnore] public IBApi.EReaderMonitorSignal signal { get; set; }
    [JsonIgnore] public IBApi.IBClient IBClientObject { get; set; }
    [JsonIgnore] public IsFormClosedClass isFormClosedClass { get; set; }
    /// <summary>The form's e-mail settings (CyneVex.Helpers.SendEmails): the order files are mailed with them.</summary>
    [JsonIgnore] public object SendEmailsSettings { get; set; }
    /// <summary>The form's price cache: data hash -> bars by symbol.</summary>
    [JsonIgnore] public Dictionary<string, Dictionary<string, List<StockDataStruct>>> StockDataCacheDictionary { get; set; }
    [JsonIgnore] public Dictionary<string, Dictionary<string, List<StockDataStruct>>> StockDataDividendsCacheDictionary { get; set; }

    // ---- saved with the result ----
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public Settings SuiteSettings { get; set; }
    /// <summary>Full path of the suite file (written into the order files).</summary>
    public string SuitePath { get; set; }
    public InstrumentKey CustomBenchmark { get; set; }
    /// <summary>
    /// Set by LoadData to 1.5 times the longest SMA plus 10, in calendar days.
    /// </summary>
    public int MaxLookBack { get; set; }
    /// <summary>
    /// Parsed as an AdjustmentType name on the database price path.
    /// </summary>
    public string NDUPriceConstruction { get; set; } = "CapitalSpecial";
    public string ResultFolder { get; set; } = Path.Combine(StockDataAccess.BaseFolder, "Results");
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public StockDataAccess stockDataAccessPublic { get; set; } = new StockDataAccess();
    /// <summary>
    /// Null until LoadData has hashed a request.
    /// </summary>
    public string CacheSignatureForStockData => stockDataAccessPublic?.DataHash;
    public DateTime RunDateTime { get; set; }
    public double StartingEquity { get; set; } = DefaultStartingEquity;
    /// <summary>
    /// Replace makes PopulateObject swap in the saved list instead of appending to the default one;
    /// the same holds for the other attributed members.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<SystemManager> Systems { get; set; } = new List<SystemManager>();
    /// <summary>Systems the views draw; a run carries over the previous result's (Form1), else its own.</summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<SystemManager> RenderingSystems { get; set; } = new List<SystemManager>();
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<DateTime> Dates { get; set; } = new List<DateTime>();
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<double> Equity { get; set; } = new List<double>();
    /// <summary>Equity of each suite combo whose systems ran, by combo name.</summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public Dictionary<string, List<double>> ComboEquities { get; set; } = new Dictionary<string, List<double>>();
    public bool IsCompleted { get; set; }
    public bool IsCancelled { get; set; }
    public double ElapsedSeconds { get; set; }

    /// <summary>
    /// Backtests the systems of SuiteSettings over daily bars from the start to the end date,
    /// then renders the result, writes the orders (IsGenerateOrders) and saves it when the
    /// settings ask. Stops early when IsRunEnabled turns false.
    /// </summary>
    public void Run()
    {
        var watch = Stopwatch.StartNew();
        RunDateTime = DateTime.Now;
        UIHelperInstance.CurrentSuite = this;
        try
        {
            Systems = BuildSystems();
            // A result carried over from the form keeps its RenderingSystems; otherwise this run's
            // systems are drawn.
            if (RenderingSystems == null || RenderingSystems.Count == 0) RenderingSystems = Systems;

            // LoadData must come first: it sets TestDataStruct and SmallestStartDate, which
            // Backtest reads.
            LoadData();
            Backtest();

            // A cancelled run still renders its partial result, but writes no orders and saves
            // nothing.
            IsCancelled = !IsRunEnabled;
            IsCompleted = !IsCancelled;
            ElapsedSeconds = watch.Elapsed.TotalSeconds;
            UIHelperInstance.RenderResults(true, true, true, true);
            if (IsGenerateOrders && IsCompleted)
            {
                string file = OrdersWriter.Write(this, Path.Combine(StockDataAccess.BaseFolder, "Orders"));
                CyneVex.Helpers.Log.Instance.AddToLog("Orders written to " + file);
                // The e-mail settings of the form, when they name a recipient, get the order files.
                if (SendEmailsSettings is CyneVex.Helpers.SendEmails mail && !string.IsNullOrEmpty(mail.ToEmail))
                    mail.SendEmailTo("CyneVex orders: " + Path.GetFileNameWithoutExtension(file), File.ReadAllText(file), true,
                        new List<string> { file, Path.ChangeExtension(file, ".json") });
            }
            if (IsCompleted)
                SaveAfterRun();
        }
        catch (Exception ex)
        {
            CyneVex.Helpers.Log.Instance.AddToLog("Backtest failed: " + ex);
            // Logged and rethrown. The finally block still tells the helper the run has ended.
            throw;
        }
        finally
        {
            UIHelperInstance.RunFinished();
        }
        // Placed after the finally, so it runs only when no exception escaped.
        if (IsExitAfterRun) UIHelperInstance.ExitApplication();
    }

    /// <summary>
    /// The saving the settings ask for after a run, into ResultFolder: the result
    /// (IsSaveResultAfterRun), the suite file (IsSaveSuiteConfigAfterRun) and the settings of each
    /// system run (IsSaveSystemSettingsAfterRun, or the form's "save system settings" item).
    /// </summary>
    private void SaveAfterRun()
    {
        var global = SuiteSettings.GlobalSettings;
        // Taken from RunDateTime, so the config and system files of one run share a suffix.
        string stamp = RunDateTime.ToString("yyyyMMdd_HHmmss");
        var manager = new CyneVex.Managers.SettingsManager();
        if (global.IsSaveResultAfterRun)
            SaveResults(Path.Combine(ResultFolder, "suiteResults"), this, UIHelperInstance.NextResultID ?? 0);
        if (global.IsSaveSuiteConfigAfterRun)
            manager.SaveSettings(Path.Combine(ResultFolder, "suite_" + stamp + ".config"), SuiteSettings);
        if (global.IsSaveSystemSettingsAfterRun || UIHelperInstance.saveSystemSettings)
        {
            Directory.CreateDirectory(ResultFolder);
            // Only settings of systems that took part in this run are saved.
            foreach (var system in SuiteSettings.Systems.Where(x => Systems.Any(r => r.SystemID == x.SystemID)))
                manager.SaveSystemAsTemplate(system, Path.Combine(ResultFolder, system.SystemName + "_" + stamp + ".json"));
        }
    }

    /// <summary>
    /// The systems this run takes, with their share of equity: those marked RunOnlyThisSystem;
    /// else the systems of a combo marked isRunningThisCombo at their combo percentages (times the
    /// combo's own allocation with isRunningThisComboOwnAllocation); else the enabled systems.
    /// </summary>
    internal List<SystemManager> BuildSystems()
    {
        var settings = SuiteSettings;
        var chosen = new List<Tuple<SystemSettings, float>>();
        // RunOnlyThisSystem wins over any combo and over the enabled flags.
        var only = settings.Systems.Where(s => s.RunOnlyThisSystem).ToList();
        // Only the first combo flagged isRunningThisCombo is used.
        var combo = settings.SuiteCombinations?.FirstOrDefault(c => c.isRunningThisCombo);
        if (only.Count > 0)
            chosen = only.Select(s => Tuple.Create(s, s.PercentEquity)).ToList();
        else if (combo != null)
        {
            // Example: a ComboAllocation of 50 and a member PercentEquity of 40 give 20 percent of
            // StartingEquity.
            float scale = combo.isRunningThisComboOwnAllocation ? combo.ComboAllocation / 100f : 1f;
            foreach (var member in combo.SystemsToRun)
            {
                var system = settings.Systems.FirstOrDefault(s => s.SystemID == member.SystemID);
                // Members whose SystemID no longer exists in the settings are dropped.
                if (system != null) chosen.Add(Tuple.Create(system, member.PercentEquity * scale));
            }
        }
        else
        {
            chosen = settings.Systems.Where(s => s.SystemEnabled && s.StepID == 0).Select(s => Tuple.Create(s, s.PercentEquity)).ToList();
            // The combos set to run in the suite add their systems at the combo's allocation.
            foreach (var suiteCombo in (settings.SuiteCombinations ?? new List<SuiteCombo>()).Where(c => c.isRunInSuite))
                foreach (var member in suiteCombo.SystemsToRun)
                {
                    var system = settings.Systems.FirstOrDefault(s => s.SystemID == member.SystemID);
                    // A system that is enabled and also in a run-in-suite combo is added again, as
                    // a second entry with its own share.
                    if (system != null) chosen.Add(Tuple.Create(system, member.PercentEquity * suiteCombo.ComboAllocation / 100f));
                }
        }

        var list = new List<SystemManager>();
        foreach (var c in chosen)
        {
            var rules = SystemRules.From(c.Item1);
            if (RobustnessSuiteCombo) rules.MaxPositions = 1;
            // A missing set path or an unreadable file makes ReadRawSetSymbols return null, which
            // leaves the system with no symbols.
            var symbols = stockDataAccessPublic.ReadRawSetSymbols(Path.Combine(StockDataAccess.BaseFolder, "Stock Sets", c.Item1.SystemSetPath ?? ""));
            list.Add(new SystemManager
            {
                SystemID = c.Item1.SystemID,
                SystemName = c.Item1.SystemName,
                Direction = c.Item1.Direction,
                PercentEquity = c.Item2,
                StartingEquity = StartingEquity * c.Item2 / 100.0,
                Rules = rules,
                // "@@name" lines name phantom systems, not symbols.
                Symbols = (symbols ?? new List<string>()).Where(s => !s.StartsWith("@@")).Distinct().ToList()
            });
        }
        return list;
    }

    /// <summary>
    /// Any '&amp;' in the symbol marks a future. StockDataAccess looks for it as a prefix.
    /// </summary>
    private static InstrumentType TypeOf(string symbol) => symbol.Contains("&") ? InstrumentType.Future : InstrumentType.Stock;

    /// <summary>Loads the bars of every symbol (from the form's cache when it holds this data set).</summary>
    internal void LoadData()
    {
        var global = SuiteSettings.GlobalSettings;
        int maxBars = Systems.Count == 0 ? 0 : Systems.Max(s => Math.Max(s.Rules.EntrySMADays, s.Rules.ExitSMADays));
        // Example: a longest SMA of 200 gives 200 * 3 / 2 + 10 = 310 calendar days before the
        // start date. This leaves room for the averages to fill before the first test day.
        MaxLookBack = maxBars * 3 / 2 + 10;
        // Sorting makes the hash independent of the order of the systems.
        var symbols = Systems.SelectMany(s => s.Symbols).Distinct().OrderBy(s => s).ToList();
        var sda = stockDataAccessPublic;
        sda.StartDate = global.StartDate.AddDays(-MaxLookBack);
        sda.DataHash = Hash(string.Join(",", symbols) + "|" + sda.StartDate.ToString("yyyyMMdd") + "|" + global.EndDate.ToString("yyyyMMdd") + "|" + IsAllowEllaRel + "|" + global.FuturesAdjustedPath + "|" + global.FuturesUnAdjustedPath);
        // A cache hit shares the dictionary by reference. ReadStockData then returns symbols it
        // already holds and adds missing ones into the same dictionary.
        if (StockDataCacheDictionary != null && StockDataCacheDictionary.TryGetValue(sda.DataHash, out var cached))
            sda.TestDataStruct = cached;
        else
            sda.TestDataStruct = new Dictionary<string, List<StockDataStruct>>();
        for (int i = 0; i < symbols.Count && IsRunEnabled; i++)
        {
            sda.ReadStockData(symbols[i], TypeOf(symbols[i]), SuiteSettings, MaxLookBack, NDUPriceConstruction, IsAllowEllaRel, IsUseNewIC, ResultFolder);
            onProgressChange?.Invoke(i + 1, symbols.Count);
        }
        // A load cut short by Cancel is not kept for later runs.
        if (StockDataCacheDictionary != null && IsRunEnabled) StockDataCacheDictionary[sda.DataHash] = sda.TestDataStruct;
        var firsts = sda.TestDataStruct.Values.Where(b => b.Count > 0).Select(b => b[0].recordDateTime).ToList();
        // Date indices count from the earliest first bar across all symbols. With no bars at all,
        // the requested start is used instead.
        sda.SmallestStartDate = firsts.Count > 0 ? firsts.Min() : sda.StartDate;
    }

    private static string Hash(string text)
    {
        // The MD5 digest as uppercase hex serves only as the cache key.
        using (var md5 = System.Security.Cryptography.MD5.Create())
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
    }

    /// <summary>
    /// Bars of one symbol, a date-to-index lookup, and SMA arrays computed on first use for each
    /// look-back.
    /// </summary>
    private class SymbolBars
    {
        public List<StockDataStruct> Bars;
        public Dictionary<DateTime, int> Index;
        public Dictionary<int, float[]> SMA = new Dictionary<int, float[]>();

        public float[] Average(int days)
        {
            if (!SMA.TryGetValue(days, out var values))
            {
                var ma = new MovingAverage { LookBack = days };
                // The array lines up with Bars by index. An entry is NaN until the average has
                // seen LookBack closes.
                values = Bars.Select(b => { ma.Run(b.closePrice); return ma.IsComplete ? ma.CurrentValue : float.NaN; }).ToArray();
                SMA[days] = values;
            }
            return values;
        }
    }

    /// <summary>The daily loop: exits and entries fill at the open, stops and exit rules are checked on the close, new entries are signalled on the close for the next open.</summary>
    internal void Backtest()
    {
        var global = SuiteSettings.GlobalSettings;
        var sda = stockDataAccessPublic;
        // Each calendar date maps to the first bar carrying it, so a duplicate date keeps its
        // earlier bar.
        var data = sda.TestDataStruct.ToDictionary(k => k.Key, k => new SymbolBars
        {
            Bars = k.Value,
            Index = k.Value.Select((b, i) => new { b.recordDateTime, i }).GroupBy(x => x.recordDateTime.Date).ToDictionary(g => g.Key, g => g.First().i)
        });
        Dates = data.Values.SelectMany(d => d.Bars).Select(b => b.recordDateTime.Date)
            .Where(d => d >= global.StartDate.Date && d <= global.EndDate.Date).Distinct().OrderBy(d => d).ToList();
        Equity = new List<double>();
        foreach (var sys in Systems)
        {
            // Per-run state is reset so that a repeated Backtest starts from each system's
            // StartingEquity.
            sys.Cash = sys.StartingEquity;
            sys.OpenPositions = new List<Position>();
            sys.PendingEntries = new List<SuiteOrder>();
            sys.Trades = new List<Position>();
        }
        // Example: systems holding 60% and 30% of 100000 leave 10000 counted as idle cash in the
        // suite equity.
        double unallocated = StartingEquity - Systems.Sum(s => s.StartingEquity);

        for (int day = 0; day < Dates.Count; day++)
        {
            // Trimming Dates keeps it the same length as Equity and every system's Equity list.
            if (!IsRunEnabled) { Dates = Dates.Take(day).ToList(); break; }
            DateTime date = Dates[day];
            int dateInd = (date - sda.SmallestStartDate).Days;
            foreach (var sys in Systems)
                RunDay(sys, data, date, dateInd);
            // Relies on RunDay adding exactly one equity value per system per day.
            Equity.Add(unallocated + Systems.Sum(s => s.Equity[day]));
            // Progress is reported every 20 days and on the last day.
            if (day % 20 == 0 || day == Dates.Count - 1) onProgressChange?.Invoke(day + 1, Dates.Count);
        }

        foreach (var sys in Systems)
        {
            // Positions flagged on the last close and the entries signalled then become the next
            // day's orders, priced at the last close.
            sys.NextDayOrders = sys.OpenPositions.Where(p => p.isExitTriggered)
                .Select(p => new SuiteOrder { SystemID = sys.SystemID, SystemName = sys.SystemName, Side = sys.IsLong ? "Long Exit" : "Short Exit", Symbol = p.Symbol, Quantity = p.Shares, Price = p.CurrentPrice })
                .Concat(sys.PendingEntries).ToList();
        }
        ComboEquities = new Dictionary<string, List<double>>();
        foreach (var combo in SuiteSettings.SuiteCombinations ?? new List<SuiteCombo>())
        {
            var members = Systems.Where(s => combo.SystemsToRun.Any(m => m.SystemID == s.SystemID)).ToList();
            if (members.Count > 0 && combo.Name != null)
                ComboEquities[combo.Name] = Enumerable.Range(0, Dates.Count).Select(i => members.Sum(m => m.Equity[i])).ToList();
        }
    }

    private void RunDay(SystemManager sys, Dictionary<string, SymbolBars> data, DateTime date, int dateInd)
    {
        var rules = sys.Rules;
        int orders = 0, trades = 0;
        // Exits flagged on the previous close fill at this open.
        foreach (var p in sys.OpenPositions.Where(p => p.isExitTriggered).ToList())
        {
            // With no bar today, the position stays flagged and is retried on the next day with a
            // bar.
            if (!data[p.Symbol].Index.TryGetValue(date, out int j)) continue;
            // isBuy is !IsLong, so a long exit sells below the open and a short exit buys above
            // it.
            p.CurrentPrice = Slipped(data[p.Symbol].Bars[j].openPrice, rules, !sys.IsLong);
            p.ApplyCommission(rules.CommissionPerTrade, rules.CommissionPerShare);
            sys.Cash += p.PositionValue;
            p.ExitDateInd = dateInd;
            p.ClosePosition();
            // Removing is allowed here because the loop runs over a ToList copy.
            sys.OpenPositions.Remove(p);
            trades++;
        }
        // Entries signalled on the previous close fill at this open, as far as the cash goes.
        foreach (var order in sys.PendingEntries)
        {
            if (!data[order.Symbol].Index.TryGetValue(date, out int j)) continue;
            float open = Slipped(data[order.Symbol].Bars[j].openPrice, rules, sys.IsLong);
            // Example: cash 10000 at an open of 33 allows floor(303.03) = 303 shares, so an order
            // for 500 gets 303.
            int shares = Math.Min(order.Quantity, (int)Math.Floor(sys.Cash / open));
            if (shares <= 0) continue;
            float sign = sys.IsLong ? 1 : -1;
            var p = new Position
            {
                Symbol = order.Symbol,
                BrokerSymbol = order.Symbol,
                InstrumentKey = new InstrumentKey(order.Symbol, TypeOf(order.Symbol)),
                InstrumentType = TypeOf(order.Symbol),
                SystemID = sys.SystemID,
                LongShortDirection = sys.IsLong,
                PositionDirection = sys.Direction,
                PriorSplit = 1,
                Shares = shares,
                EntryPrice = open,
                EnterDateInd = dateInd,
                EntryRules = "Close crossed SMA(" + rules.EntrySMADays + ");",
                LastSystemEquityValue = sys.Equity.Count > 0 ? sys.Equity.Last() : sys.StartingEquity
            };
            // Example: a 5% stop on an open of 100 sits at 95 for longs and 105 for shorts.
            if (rules.StopPercent > 0) p.EntryStopPrice = p.OriginalStopPrice = open * (1 - sign * rules.StopPercent / 100);
            if (rules.ProfitTargetPercent > 0) p.EntryProfitPrice = open * (1 + sign * rules.ProfitTargetPercent / 100);
            p.ApplyCommission(rules.CommissionPerTrade, rules.CommissionPerShare);
            // Cash falls by the full entry value for short entries as well as long ones.
            sys.Cash -= (double)open * shares;
            sys.Trades.Add(p);
            sys.OpenPositions.Add(p);
            orders++;
        }
        // Unfilled entries are discarded rather than carried to the next day.
        sys.PendingEntries = new List<SuiteOrder>();

        // The close: prices, stops, targets, timed and average exits.
        double exposure = 0;
        var closedToday = new List<Position>();
        foreach (var p in sys.OpenPositions)
        {
            var bars = data[p.Symbol];
            if (bars.Index.TryGetValue(date, out int j))
            {
                var bar = bars.Bars[j];
                p.CurrentPrice = bar.closePrice;
                p.CurrentHighPrice = bar.highPrice;
                p.CurrentLowPrice = bar.lowPrice;
                p.LifeDuration++;
                p.PositionPreviousNotionalValue = p.PositionValue;
                // Checked only for positions not already flagged. Longs test the low against the
                // stop, shorts the high.
                if (!p.isExitTriggered && rules.StopType == StopType.DuringDay && p.EntryStopPrice != 0
                    && (sys.IsLong ? bar.lowPrice <= p.EntryStopPrice : bar.highPrice >= p.EntryStopPrice))
                {
                    // Filled during the bar: at the stop, or at the open when the bar opened through it.
                    p.CurrentPrice = sys.IsLong ? Math.Min(bar.openPrice, p.EntryStopPrice) : Math.Max(bar.openPrice, p.EntryStopPrice);
                    p.ExitRulesList.Add(" Stop during the day: $" + p.EntryStopPrice.ToString("f2") + ";");
                    p.ApplyCommission(rules.CommissionPerTrade, rules.CommissionPerShare);
                    sys.Cash += p.PositionValue;
                    p.ExitDateInd = dateInd;
                    p.ClosePosition();
                    closedToday.Add(p);
                    trades++;
                    // A stopped position adds no exposure for the day. It is removed after the
                    // loop, since the list cannot change while it is being enumerated.
                    continue;
                }
                if (!p.isExitTriggered)
                {
                    // IsStopTriggered is read once per position per day. The resolver below notes
                    // that reading it changes the position.
                    bool exit = p.IsStopTriggered;
                    // A NaN average, while the look-back is incomplete or when ExitSMADays is 0,
                    // turns the SMA exit off.
                    float sma = rules.ExitSMADays > 0 ? bars.Average(rules.ExitSMADays)[j] : float.NaN;
                    if (!float.IsNaN(sma) && (sys.IsLong ? bar.closePrice < sma : bar.closePrice > sma))
                    {
                        p.ExitRulesList.Add(" SMA(" + rules.ExitSMADays + ") exit;");
                        exit = true;
                    }
                    if (rules.DaysInTrade > 0 && p.LifeDuration >= rules.DaysInTrade)
                    {
                        p.ExitRulesList.Add(" Days Exit: " + p.LifeDuration + ";");
                        exit = true;
                    }
                    // The flag is acted on at the next day's open, in the first loop.
                    p.isExitTriggered = exit;
                }
            }
            // A position with no bar today still counts, at its last price.
            exposure += Math.Abs((double)p.CurrentPrice * p.Shares);
        }
        sys.OpenPositions.RemoveAll(closedToday.Contains);
        double equity = sys.Cash + sys.OpenPositions.Sum(p => p.PositionValue);
        sys.Equity.Add(equity);
        // Example: 50000 held against an equity of 100000 gives an exposure of 50.
        sys.DailyExposure.Add(equity > 0 ? 100 * exposure / equity : 0);
        sys.DailyPositions.Add(sys.OpenPositions.Count);
        sys.DailyOrders.Add(orders);
        sys.DailyTrades.Add(trades);

        // Signals on this close for the next open, strongest first.
        var held = new HashSet<string>(sys.OpenPositions.Select(p => p.Symbol));
        var candidates = new List<SuiteOrder>();
        foreach (var symbol in sys.Symbols)
        {
            // Outside every TradingDates window the loop ends at once, so the day yields no
            // candidates.
            if (rules.TradingDates.Count > 0 && !rules.TradingDates.Any(r => date >= r.StartDate.Date && date <= r.EndDate.Date)) break;
            // j == 0 is skipped because the cross test needs the previous bar.
            if (held.Contains(symbol) || !data.TryGetValue(symbol, out var bars) || !bars.Index.TryGetValue(date, out int j) || j == 0) continue;
            var sma = bars.Average(rules.EntrySMADays);
            if (float.IsNaN(sma[j]) || float.IsNaN(sma[j - 1])) continue;
            float close = bars.Bars[j].closePrice, prevClose = bars.Bars[j - 1].closePrice;
            // A long cross needs today's close above the SMA and yesterday's close at or below
            // yesterday's SMA; shorts mirror this.
            bool cross = sys.IsLong ? close > sma[j] && prevClose <= sma[j - 1] : close < sma[j] && prevClose >= sma[j - 1];
            if (cross)
                candidates.Add(new SuiteOrder { SystemID = sys.SystemID, SystemName = sys.SystemName, Side = sys.IsLong ? "Long Entry" : "Short Entry", Symbol = symbol, Price = close, Rank = Math.Abs(close / sma[j] - 1) });
        }
        sys.DailyCandidates.Add(candidates.Count);
        // Positions flagged to exit leave at the next open, so they do not take up a slot.
        int slots = rules.MaxPositions - sys.OpenPositions.Count(p => !p.isExitTriggered);
        // Ties are broken by symbol. A negative slot count is clamped to 0.
        foreach (var c in candidates.OrderByDescending(c => c.Rank).ThenBy(c => c.Symbol).Take(Math.Max(0, Math.Min(slots, rules.MaxEntryOrders))))
        {
            // Sized from today's equity and close; a size of 0 drops the candidate.
            c.Quantity = rules.Shares(equity, c.Price);
            if (c.Quantity > 0) sys.PendingEntries.Add(c);
        }
    }

    /// <summary>
    /// Example: 2% slippage fills a buy at 50 as 51 and a sell at 50 as 49.
    /// </summary>
    private static float Slipped(float price, SystemRules rules, bool isBuy) => price * (1 + (isBuy ? 1 : -1) * rules.SlippageOpenPercent / 100);

    /// <summary>Lets go of the controls and the price data of a result that is being removed.</summary>
    public void ClearUIHelper()
    {
        UIHelperInstance?.Clear();
        // Dropping the bars reference lets the price data be collected even while this result
        // object is still held.
        if (stockDataAccessPublic != null) stockDataAccessPublic.TestDataStruct = null;
    }

    /// <summary>Restores what a result loaded from JSON (PopulateObject) does not carry.</summary>
    public void JsonInitialize()
    {
        if (UIHelperInstance == null) UIHelperInstance = new UIHelper();
        UIHelperInstance.CurrentSuite = this;
        if (stockDataAccessPublic == null) stockDataAccessPublic = new StockDataAccess();
        // Fills the same defaults a run would, for results saved before these members existed or
        // saved empty.
        if (RenderingSystems == null || RenderingSystems.Count == 0) RenderingSystems = Systems;
    }

    /// <summary>
    /// Shared by ToJson and ReadResults, so saving and loading see the same properties.
    /// </summary>
    private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
    {
        ContractResolver = new ResultContractResolver()
    };

    /// <summary>Leaves out the getters that are not state (Position.IsStopTriggered changes the position when read).</summary>
    private class ResultContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            // Only Position members are filtered. OngoingEquityValueDictionary is still written
            // although it is not writable.
            if (member.DeclaringType == typeof(Position) && !property.Writable && property.PropertyName != nameof(Position.OngoingEquityValueDictionary))
                property.ShouldSerialize = _ => false;
            return property;
        }
    }

    public static string ToJson(Suite suite) => JsonConvert.SerializeObject(suite, jsonSettings);

    /// <summary>Writes the result to &lt;pathBase&gt;_&lt;index&gt;.json.gz and gives that path.</summary>
    public static string SaveResults(string pathBase, Suite suite, int index)
    {
        // Example: pathBase ending in suiteResults with index 3 writes suiteResults_3.json.gz.
        string path = pathBase + "_" + index + ".json.gz";
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        // Disposing in reverse order flushes the writer and the gzip trailer before the file
        // closes.
        using (var file = File.Create(path))
        using (var zip = new GZipStream(file, CompressionMode.Compress))
        using (var writer = new StreamWriter(zip, Encoding.UTF8))
            writer.Write(ToJson(suite));
        return path;
    }

    public static Suite ReadResults(string path)
    {
        string json;
        using (var file = File.OpenRead(path))
        using (var zip = new GZipStream(file, CompressionMode.Decompress))
        using (var reader = new StreamReader(zip, Encoding.UTF8))
            json = reader.ReadToEnd();
        var suite = new Suite();
        // Populating a fresh Suite keeps the constructor's defaults for members the JSON lacks.
        JsonConvert.PopulateObject(json, suite, jsonSettings);
        suite.JsonInitialize();
        return suite;
    }
}
