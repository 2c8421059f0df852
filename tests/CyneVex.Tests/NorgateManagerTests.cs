/*
 * Builds a temporary Cobra-plus-SQLite "us" database once for the whole class through the
 * UsDatabase fixture. Before each test, the constructor points NorgateManager's static
 * DatabaseFolder and APIHelper's subscription mask at that database and reloads the US equity
 * lists. Each test then walks the sorted symbol list, hands every symbol and its GetAssetInfoEx
 * record to one stock-set or index generator, and checks which symbols reached the lists or files.
 * All of this state lives in NorgateManager and APIHelper statics, so the mask and folder must be
 * set before LoadAllUSEquities runs. Dispose clears the mask and deletes the per-test output
 * folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using CyneVex.backend;
using CyneVex.Indicators;
using CyneVex.Models;
using EllaRel.DataAccess;
using Xunit;

namespace CyneVex.Tests
{
    /// <summary>
    /// NorgateManager as Form1's stock-set generators and the AAPL probe call it, on a small "us"
    /// database the test makes (EllaRel.Tests' approach: Cobra files through DBBase's journal and
    /// commit code, core_us.ngdb through SQLite) and the subscription mask set by the test.
    /// </summary>
    public class NorgateManagerTests : IDisposable, IClassFixture<NorgateManagerTests.UsDatabase>
    {
        /// <summary>
        /// xUnit creates one instance of this fixture for every test in the class, so CreateUs runs
        /// once and the whole folder is deleted recursively after the last test.
        /// </summary>
        public class UsDatabase : IDisposable
        {
            public readonly string Folder = CreateUs();

            public void Dispose() => Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Captured once per process and used as the end date by every generator call, so all tests
        /// share the same upper bound.
        /// </summary>
        static readonly DateTime Now = DateTime.Now;
        /// <summary>
        /// Each test instance gets its own folder. The trailing slash matters because file names
        /// are appended by plain string concatenation, not Path.Combine.
        /// </summary>
        readonly string output = Path.Combine(Path.GetTempPath(), "sets-" + Guid.NewGuid().ToString("N")) + "/";

        public NorgateManagerTests(UsDatabase us)
        {
            // Must be set before LoadAllUSEquities so the load and the later filters see this
            // subscription. HIDN, whose pcode is 2, stays in the symbol list but is kept out of
            // every set and file these tests check.
            APIHelper.LastUpdate = 1 | (uint)APyFeature.ActiveStocks_us;
            NorgateManager.DatabaseFolder = us.Folder;
            // Runs for each test, so every test starts from lists loaded out of the fixture
            // folder, even after another test has set DatabaseFolder to null.
            NorgateManager.LoadAllUSEquities();
        }

        public void Dispose()
        {
            // Resets the mask so classes that run later do not inherit this subscription. The
            // output folder exists only if the test wrote files.
            APIHelper.LastUpdate = 0;
            if (Directory.Exists(output)) Directory.Delete(output, true);
        }

        static DateTime Day(int y, int m, int d) => new DateTime(y, m, d);

        /// <summary>
        /// Sorting lets the assertions compare fixed arrays and gives the generators a stable
        /// order.
        /// </summary>
        static List<string> Symbols() => NorgateManager.AllNonFutures_US.Values.OrderBy(s => s).ToList();

        [Fact]
        public void GenerateAllStockSets_WritesStockEtfAndMasterFiles()
        {
            // The fixture folder has only a "us" database, and the assertion below expects the CA
            // list to come back empty rather than the load throwing.
            NorgateManager.LoadAllCAEquities();
            NorgateManager.LoadAllAUEquities();
            NorgateManager.LoadAllWatchList(NorgateManager.AllETFs_US, "USA_ETFs_List");
            var assetTypes = Api.GetAssetTypeList();
            var stocks1993 = new List<string>();
            foreach (string symbol in Symbols())
            {
                AssetInfoEx aie = NorgateManager.GetAssetInfoEx(symbol);
                // With the 1000-a-day volume limit, only asset 1 passes: PENY trades 500 a day,
                // asset 3 is the ETF, and HIDN is outside the subscription.
                if (NorgateManager.AllowToAddToStockSet(symbol, aie, assetTypes, Day(1992, 12, 31), Now, 1000) && NorgateManager.IsAllowedStockBySector(aie))
                    stocks1993.Add(symbol);
            }
            NorgateManager.WriteStockSet(stocks1993, output + "All US stocks 1993.set");
            NorgateManager.WriteStockSet(NorgateManager.AllETFs_US.Values.ToList(), output + "All US ETFs 1993.set");
            // Each name is wrapped in quotes so a comma inside a type name stays in one CSV field.
            // The third argument becomes the header row, as the assertion on the first line shows.
            NorgateManager.WriteStockSet(assetTypes.Select(t => t.Id + "," + t.Group + ",\"" + t.Name + "\"").ToList(), output + "NDU_Asset_Types.csv", "ID,Group,Name");

            // HIDN is listed but outside the subscription, PENY trades 500 a day, SPY is an ETF
            Assert.Equal(new[] { "AAPL", "HIDN", "PENY", "SPY" }, Symbols());
            Assert.Empty(NorgateManager.AllNonFutures_CA);
            Assert.Equal(new[] { "AAPL" }, File.ReadAllLines(output + "All US stocks 1993.set"));
            Assert.Equal(new[] { "SPY" }, File.ReadAllLines(output + "All US ETFs 1993.set"));
            Assert.Equal("ID,Group,Name", File.ReadLines(output + "NDU_Asset_Types.csv").First());
            Assert.Contains("1,SubType1,\"Equity\"", File.ReadAllLines(output + "NDU_Asset_Types.csv"));
            // The serialized map shows asset id 1 keyed to its code, so AllSymbols is keyed by the
            // database asset id.
            Assert.Contains("\"1\": \"AAPL\"", System.Text.Json.JsonSerializer.Serialize(NorgateManager.AllSymbols, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        }

        [Fact]
        public void IndexConstituents_OneFilePerMemberSymbol()
        {
            // DateTime.MinValue as the start puts both index periods inside the window, so each
            // member gets exactly one row with ISO-formatted dates.
            foreach (string symbol in Symbols())
                NorgateManager.GenerateICFiles(symbol, NorgateManager.GetAssetInfoEx(symbol), null, DateTime.MinValue, Now, output);

            // The rows come straight from the index history records written in CreateUs. Only
            // assets 1 and 2 have such records, so no file appears for SPY or HIDN.
            Assert.Equal(new[] { "Index,StartDate,EndDate", "$SPX,2024-01-03,2024-01-10" }, File.ReadAllLines(output + "AAPL.csv"));
            Assert.Equal(new[] { "Index,StartDate,EndDate", "$SPX,2024-01-08,2024-01-12" }, File.ReadAllLines(output + "PENY.csv"));
            Assert.False(File.Exists(output + "SPY.csv"));
            Assert.False(File.Exists(output + "HIDN.csv"));
        }

        [Fact]
        public void IndexStockSets_MembersByIndexAndExchange_HealthCareLeftOutOfNoHC()
        {
            // A key appears only for an index that gained a member, which is why NDX is absent
            // from the dictionary afterwards.
            var sets = new ConcurrentDictionary<IndexOnlyEnum, List<string>>();
            foreach (string symbol in Symbols())
                NorgateManager.AddToIndexStockSet(symbol, NorgateManager.GetAssetInfoEx(symbol), null, DateTime.MinValue, Now, sets, true);

            // GSPC membership comes from the index history. PENY carries GICS 35201010 (health
            // care), so it is left out of GSPC_NO_HC. The exchange composites follow exchid:
            // assets 1 and 3 are on exchange 1 and PENY is on exchange 2.
            Assert.Equal(new[] { "AAPL", "PENY" }, sets[IndexOnlyEnum.GSPC].OrderBy(s => s));
            Assert.Equal(new[] { "AAPL" }, sets[IndexOnlyEnum.GSPC_NO_HC]);
            Assert.Equal(new[] { "AAPL", "SPY" }, sets[IndexOnlyEnum.NASDAQ_COMPOSITE].OrderBy(s => s));
            Assert.Equal(new[] { "PENY" }, sets[IndexOnlyEnum.NYSE_COMPOSITE]);
            Assert.False(sets.ContainsKey(IndexOnlyEnum.NDX));
        }

        [Fact]
        public void FullStockSets_VolumeThresholdAndSectorRules()
        {
            // Builds one full set from the threshold day with a chosen no-health-care flag, GICS
            // filter and volume threshold, so each assertion changes one rule at a time.
            List<string> Set(bool noHC, string gics, int threshold)
            {
                var set = new List<string>();
                foreach (string symbol in Symbols())
                    NorgateManager.AddToStockSet(symbol, NorgateManager.GetAssetInfoEx(symbol), null, Day(2023, 12, 29), Now, set, noHC, false, false, gics, threshold);
                return set;
            }

            // Worked through: at 100000, asset 1's 200000 a day passes and PENY's 500 fails. At
            // 100 both pass. The no-HC flag then drops PENY. The "3520" filter keeps only PENY,
            // whose code 35201010 begins with those digits, and drops asset 1's 45202030.
            Assert.Equal(new[] { "AAPL" }, Set(false, null, 100000));
            Assert.Equal(new[] { "AAPL", "PENY" }, Set(false, null, 100));
            Assert.Equal(new[] { "AAPL" }, Set(true, null, 100));
            Assert.Equal(new[] { "PENY" }, Set(false, "3520", 100));
        }

        [Fact]
        public void IpoStockSet_StocksFirstTradedAfterTheStart()
        {
            var set = new List<string>();
            var setNoHC = new List<string>();
            foreach (string symbol in Symbols())
            {
                AssetInfoEx aie = NorgateManager.GetAssetInfoEx(symbol);
                // Only PENY starts trading after the start day, so the plain set holds it alone.
                // The second call passes true, and since the only IPO is health care, that set
                // comes out empty.
                NorgateManager.AddToIPOStockSet(symbol, aie, null, Day(2024, 1, 1), Now, set);
                NorgateManager.AddToIPOStockSet(symbol, aie, null, Day(2024, 1, 1), Now, setNoHC, true);
            }

            Assert.Equal(new[] { "PENY" }, set);
            Assert.Empty(setNoHC);
        }

        [Fact]
        public void PennyStockSet_StocksThatClosedUnderOneDollar()
        {
            var set = new List<string>();
            foreach (string symbol in Symbols())
                NorgateManager.AddToPennyStockSet(symbol, NorgateManager.GetAssetInfoEx(symbol), null, Day(1992, 12, 31), Now, set);

            Assert.Equal(new[] { "PENY" }, set);
        }

        [Fact]
        public void BacktestPriceRead_TheDatabaseBarsBetweenTheDates()
        {
            var settings = new Settings();
            settings.GlobalSettings.StartDate = Day(2024, 1, 2);
            settings.GlobalSettings.EndDate = Day(2024, 1, 4);
            // Reads through StockDataAccess, the way a backtest does, rather than through
            // NorgateManager. The window covers three weekdays.
            var bars = new StockDataAccess().ReadStockData("AAPL", InstrumentType.Stock, settings, 0, "CapitalSpecial", true, false, null);

            // Asset 1 starts at 10 and rises by 1 on each weekday, so these are its seventh to
            // ninth bars, closing at 16, 17 and 18.
            Assert.Equal(new[] { Day(2024, 1, 2), Day(2024, 1, 3), Day(2024, 1, 4) }, bars.Select(b => b.recordDateTime));
            Assert.Equal(new float[] { 16, 17, 18 }, bars.Select(b => b.closePrice));
            Assert.Equal(200000, bars[0].volume);
            // Asset 4 has bars inside this window, yet AnalyzeStock still returns null for HIDN.
            Assert.Null(NorgateManager.AnalyzeStock("HIDN", Day(2024, 1, 2), Day(2024, 1, 4), AdjustmentType.CapitalSpecial));
        }

        [Fact]
        public void NoDatabaseFolder_LoadingThrowsSoTheFormUsesCsvFiles()
        {
            // The null lasts only for this test instance, because the next test's constructor sets
            // the folder again.
            NorgateManager.DatabaseFolder = null;
            Assert.Throws<InvalidOperationException>(() => NorgateManager.LoadAllUSEquities());
        }

        // The "us" database: AAPL (NASDAQ, GICS 45) trades the ten weekdays from 25 December 2023
        // at 10 to 19, 200000 a day, in the S&P 500 3-10 January; PENY (NYSE, health care GICS 35)
        // trades from 8 January at 0.5, 500 a day, in the S&P 500 8-12 January; SPY is an ETF;
        // HIDN is a stock outside the subscription (pcode 2).
        static string CreateUs()
        {
            // A GUID folder keeps separate runs from sharing a database.
            string dir = Path.Combine(Path.GetTempPath(), "norgate-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            // Creates the empty Cobra files first; the Update and Sql calls below write into them.
            EllaRel.Tests.TestDatabase.CreateEmpty(dir, "us");

            // Bars are collected as (asset id, record) pairs and written in a single Update call.
            var prices = new List<(int, DBBase.RecPrice)>();
            void Bars(int assetId, DateTime from, int days, float close, float volume, float step)
            {
                // Only weekdays count: the weekend check skips the decrement through continue, so
                // a ten-day run from a Monday spans two calendar weeks.
                for (DateTime day = from; days > 0; day = day.AddDays(1))
                {
                    if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday) continue;
                    // Open, high, low and close all get the same price, so whichever field a
                    // reader uses sees one value. A2 gets it too.
                    prices.Add((assetId, new DBBase.RecPrice { Jd = new CobraDateTimeRecordstatus(day, true, 1), Op = close, Hi = close, Lo = close, Cl = close, Vo = volume, A2 = close }));
                    // The step adds to the next bar's price. For asset 1 (start 10, step 1), the
                    // tenth bar closes at 19.
                    close += step;
                    days--;
                }
            }
            // These ids match the asset rows inserted below: 1 and 4 are stocks, 2 is the penny
            // stock starting a week later, and 3 is the ETF.
            Bars(1, Day(2023, 12, 25), 10, 10, 200000, 1);
            Bars(2, Day(2024, 1, 8), 5, 0.5f, 500, 0);
            Bars(3, Day(2023, 12, 25), 10, 50, 1000000, 0);
            Bars(4, Day(2023, 12, 25), 10, 20, 200000, 0);
            // The first element of each tuple is the asset id that receives the history record,
            // which ties index asset 392 to the given start and end days.
            RecICH Spx(int id, DateTime start, DateTime end) => new RecICH { IchId = id, IndexAssetId = 392, StartDate = new CobraDateTimeRecordstatus(start, true, 1), EndDate = new CobraDateTimeRecordstatus(end, true, 1) };
            EllaRel.Tests.TestDatabase.Update(dir, "us", prices, null, new[] { (1, Spx(1, Day(2024, 1, 3), Day(2024, 1, 10))), (2, Spx(2, Day(2024, 1, 8), Day(2024, 1, 12))) });
            // The SQLite tables hold the metadata the loaders join. Asset rows give code,
            // exchange, pcode and type ids; assetclassification gives the GICS codes; and the
            // subtype tables mark asset 3 as an exchange-traded ETF.
            EllaRel.Tests.TestDatabase.Sql(dir, "us",
                "CREATE TABLE asset(assetid INTEGER, code TEXT, issuerid INTEGER, exchid INTEGER, description TEXT, abbrdesc TEXT, firstquoted INTEGER, statuscodeid INTEGER, recordstatus INTEGER, pcode INTEGER, currency TEXT, assettypeid INTEGER, assetsubtype1id INTEGER, assetsubtype2id INTEGER)",
                "CREATE TABLE issuer(issuerid INTEGER, issuername TEXT, issuerabbrname TEXT, icb TEXT)",
                "CREATE TABLE exchange(exchid INTEGER, institutionname TEXT)",
                "CREATE TABLE assetclassification(assetid INTEGER, classificationschemeid INTEGER, classificationid TEXT, recordstatus INTEGER)",
                "CREATE TABLE classification(classificationschemeid INTEGER, classificationid TEXT, classificationname TEXT, description TEXT)",
                "CREATE TABLE assettype(assettypeid INTEGER, detailtable TEXT)",
                "CREATE TABLE assetbasetype(assetbasetypeid INTEGER, description TEXT, recordstatus INTEGER)",
                "CREATE TABLE assetsubtype1(assetsubtype1id INTEGER, description TEXT, recordstatus INTEGER)",
                "CREATE TABLE assetsubtype2(assetsubtype2id INTEGER, description TEXT, recordstatus INTEGER)",
                "CREATE TABLE assetsubtype3(assetsubtype3id INTEGER, description TEXT, recordstatus INTEGER)",
                "CREATE TABLE listingtype(listingtypeid INTEGER, description TEXT, recordstatus INTEGER)",
                "INSERT INTO asset VALUES(1,'AAPL',1,1,'Apple Inc','Apple',45285,1,1,1,'USD',1,1,NULL)",
                "INSERT INTO asset VALUES(2,'PENY',2,2,'Penny Corp','Penny',45299,1,1,1,'USD',1,1,NULL)",
                "INSERT INTO asset VALUES(3,'SPY',3,1,'SPDR S&P 500','SPDR',45285,1,1,1,'USD',2,2,1)",
                "INSERT INTO asset VALUES(4,'HIDN',4,1,'Hidden Inc','Hidden',45285,1,1,2,'USD',1,1,NULL)",
                "INSERT INTO issuer VALUES(1,'Apple','Apple','1'),(2,'Penny','Penny','2'),(3,'SPDR','SPDR','3'),(4,'Hidden','Hidden','4')",
                "INSERT INTO exchange VALUES(1,'NASDAQ'),(2,'NYSE')",
                "INSERT INTO assetclassification VALUES(1,1,'45202030',1),(2,1,'35201010',1),(4,1,'45202030',1)",
                "INSERT INTO classification VALUES(1,'45202030','Technology Hardware',NULL),(1,'35201010','Biotechnology',NULL)",
                "INSERT INTO assettype VALUES(1,'assetequitydetail'),(2,'assetequitydetail')",
                "INSERT INTO assetsubtype1 VALUES(1,'Equity',1),(2,'Exchange Traded Product',1)",
                "INSERT INTO assetsubtype2 VALUES(1,'ETF',1)");
            return dir;
        }
    }
}
