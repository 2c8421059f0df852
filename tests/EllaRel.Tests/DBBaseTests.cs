using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using EllaRel.DataAccess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EllaRel.Tests
{
	/// <summary>
	/// The "au" test database, made once; removes every folder the tests made.
	/// </summary>
	public class AuDatabase : IDisposable
	{
		internal readonly string Dir = TestDatabase.CreateAu();

		public void Dispose()
		{
			foreach (string dir in TestDatabase.Folders)
				Directory.Delete(dir, true);
		}
	}

	public class DBBaseTests : IClassFixture<AuDatabase>, IDisposable
	{
		readonly DBBase db;

		public DBBaseTests(AuDatabase au)
		{
			APIHelper.LastUpdate = 1 | (uint)APyFeature.ActiveStocks_au;
			db = new DBBase(au.Dir, Database.au);
		}

		public void Dispose()
		{
			db.Close();
			APIHelper.LastUpdate = 0;
		}

		static DateTime Day(int d) => new DateTime(2024, 1, d);

		[Fact]
		public void OpenDatabase_LoadsTheCobraStore()
		{
			Assert.Equal(TypeOfPriceDatabase.Cobra, db.DBLoaded);
			Assert.Equal(10, db.GetRecordCount(1).count);
		}

		[Fact]
		public void DailyBars_ComeBackInDateOrderWithTheirValues()
		{
			var (result, bars) = db.GetData(1, Day(10), Day(12), PaddingType.None, AdjustmentType.None);
			var closeResult = db.GetUnadjustedCloseTimeSeries(1, out List<RecIndicator> closes, Day(10), Day(12));

			Assert.True(result.IsSuccess());
			Assert.Equal(new[] { Day(10), Day(11), Day(12) }, bars.Select(b => b.Date));
			Assert.Equal(new double[] { 17, 18, 19 }, bars.Select(b => b.Close));
			Assert.Equal(1000, bars[0].Volume);
			Assert.True(closeResult.IsSuccess());
			Assert.Equal(new double[] { 17, 18, 19 }, closes.Select(r => r.Value));
		}

		[Fact]
		public void PaddingStatus_MarksTheWeekendAsPadded()
		{
			// dates the padded prices also hold between them (2 to 4 January) are not asked for
			var dates = new[] { 1, 5, 6, 7, 8 }.Select(d => new RecIndicator(Day(d), 0)).ToList();

			var (result, series) = db.GetPaddingStatusTimeSeries(1, dates, PaddingType.CarryForwardPreviousValueWithIntradayPadding);

			Assert.True(result.IsSuccess());
			Assert.Equal(new[] { 6, 7 }, series.Where(r => r.Value == 1).Select(r => r.Date.Day));
		}

		[Fact]
		public void WeeklyAndMonthlyBars_AggregateTheDays()
		{
			var (_, weeks) = db.GetDataW(1, Day(1), Day(12), PaddingType.None, AdjustmentType.INTERNAL);
			var (_, months) = db.GetDataM(2, Day(1), Day(31), PaddingType.None, AdjustmentType.INTERNAL);

			Assert.Equal(new[] { Day(5), Day(12) }, weeks.Select(w => w.Date));
			Assert.Equal(19, weeks[1].Close);
			Assert.Equal(20, weeks[1].High);
			Assert.Equal(5000, weeks[1].Volume);
			var month = Assert.Single(months);
			Assert.Equal(57, month.Close);
			Assert.Equal(48, month.Low);
			Assert.Equal(80, month.Volume);
		}

		[Fact]
		public void Adjustment_SplitOnlyWithCapital_DividendAlways()
		{
			var (_, capital) = db.GetData(1, Day(5), Day(10), PaddingType.None, AdjustmentType.Capitalisation);
			var (_, none) = db.GetData(1, Day(5), Day(10), PaddingType.None, AdjustmentType.None);

			// 5 January, before both ex-dates: split 0.5 and dividend 0.98
			Assert.Equal(14 * 0.49, capital[0].Close, 4);
			Assert.Equal(2000, capital[0].Volume, 1);
			Assert.Equal(14 * 0.98, none[0].Close, 4);
			Assert.Equal(1000, none[0].Volume, 1);
			// 9 January, after the split: only the dividend
			Assert.Equal(16 * 0.98, capital[2].Close, 4);
			// 10 January, the dividend's ex-date: unadjusted
			Assert.Equal(17, capital[3].Close, 4);
		}

		[Fact]
		public void DilutionsAndDividends_ReadFromTheCoreDatabase()
		{
			var (dilResult, dilutions) = db.GetDilutionInfo(1);
			var divResult = db.GetDividendInfo(1, out List<DividendInfo> dividends);

			Assert.True(dilResult.IsSuccess());
			var dil = Assert.Single(dilutions);
			Assert.Equal(Day(8), dil.ExDate);
			Assert.Equal(0.5, dil.DilFact);
			Assert.True(divResult.IsSuccess());
			var div = Assert.Single(dividends);
			Assert.Equal(Day(10), div.ExDate);
			Assert.Equal(0.25, div.Amount);
		}

		[Fact]
		public void AggregatedDividends_SumPerExDate()
		{
			var (result, list) = db.GetAggregatedDividendInfo(1);

			Assert.True(result.IsSuccess());
			var agg = Assert.Single(list);
			Assert.Equal(0.25, agg.Amount);
			Assert.Equal(100, agg.FrankedPct);
		}

		[Fact]
		public void IndexMembership_MarksTheDaysInTheIndex()
		{
			var dates = Enumerable.Range(1, 12).Select(d => new RecIndicator(Day(d), 0)).ToList();

			var (result, series) = db.GetIndexConstituentTimeSeries(1, "$SPX", dates);
			var (rangeResult, ranges) = db.GetWLExecutableRange(1, "$SPX");

			Assert.True(result.IsSuccess());
			Assert.Equal(Enumerable.Range(3, 8), series.Where(r => r.Value == 1).Select(r => r.Date.Day));
			Assert.True(rangeResult.IsSuccess());
			Assert.Equal((Day(3), Day(10)), Assert.Single(ranges));
		}

		[Fact]
		public void IndexMembership_WithoutTheSubscriptionBit_IsDenied()
		{
			APIHelper.LastUpdate = 1;

			Assert.False(db.GetWLExecutableRange(1, "$SPX").Item1.IsSuccess());
		}

		[Fact]
		public void AssetInfoAndLists_InfoOnlyForAssetsInTheMask()
		{
			AssetInfo info = db.GetAssetInfo("AAA");
#pragma warning disable CS0618
			List<AssetInfo> list = db.GetAssetList();
#pragma warning restore CS0618
			List<AssetInfoAdv> advanced = db.GetAdvancedAssetList();
			var ex = new AssetInfoEx { AssetId = 1, AssetTypeID = info.AssetTypeId };
			db.PopulateAssetInfoEx(ref ex);

			Assert.Equal(1, info.AssetId);
			Assert.Equal("Alpha Limited", info.IssuerName);
			Assert.Equal(10101010, info.Classification);
			Assert.Equal("Australian Securities Exchange", info.ExchangeName);
			Assert.Equal(new[] { "AAA", "BBB" }, list.Select(a => a.Code));
			Assert.Equal(new long?[] { 10101010, 0 }, advanced.Select(a => a.Classification));
			Assert.Equal(AssetDetailType.Equity, ex.DetailTable);
			Assert.Equal("AUD", ex.Currency);
			Assert.Equal(1.5, ex.EPS);
			// BBB's pcode is outside the subscription mask
			Assert.Null(db.GetAssetInfo("BBB"));
		}

		[Fact]
		public void AssetTypeList_ListsTheLookupTables()
		{
			Api.Db = db;
			try
			{
				var types = Api.GetAssetTypeList();

				Assert.Contains(types, t => t.Group == "BaseType" && t.Id == 1 && t.Name == "Equity");
				Assert.Contains(types, t => t.Group == "ListingType" && t.Name == "Primary");
			}
			finally
			{
				Api.Db = null;
			}
		}

		[Fact]
		public void Classification_GivesTheGicsName()
		{
			var (result, name) = db.GetClassification(1, ClassificationScheme.GICS, ClassificationResult.ClassificationName);

			Assert.True(result.IsSuccess());
			Assert.Equal("Oil & Gas Drilling", name);
		}

		[Fact]
		public void Update_ThroughJournalAndCommit_AddsBars()
		{
			string dir = TestDatabase.NewFolder();
			TestDatabase.CreateEmpty(dir, "ca");
			TestDatabase.Update(dir, "ca", new[] { (7, TestDatabase.Bar(Day(2), 5, 1)) });
			TestDatabase.Update(dir, "ca", new[] { (7, TestDatabase.Bar(Day(3), 6, 1)), (8, TestDatabase.Bar(Day(3), 9, 1)) });

			var ca = new DBBase(dir, Database.ca);
			try
			{
				Assert.Equal(new double[] { 5, 6 }, ca.GetData(7, Day(1), Day(31), PaddingType.None, AdjustmentType.None).Item2.Select(b => b.Close));
				Assert.Equal(9, Assert.Single(ca.GetData(8, Day(1), Day(31), PaddingType.None, AdjustmentType.None).Item2).Close);
				Assert.False(File.Exists(dir + "ca.price.data.cobra.journal"));
			}
			finally
			{
				ca.Close();
			}
		}

		[Fact]
		public void Futures_LookUpTheMarket()
		{
			string dir = TestDatabase.NewFolder();
			TestDatabase.CreateEmpty(dir, "future");
			TestDatabase.Sql(dir, "future",
				"CREATE TABLE futuresmarket(futuresmarketid INTEGER, code TEXT, alvolixlongname TEXT, ticksize REAL, lowesteverticksize REAL, initialmargin REAL, pointvalue REAL, currency TEXT, exchid INTEGER, recordstatus INTEGER)",
				"CREATE TABLE issuerfuturesdetail(issuerid INTEGER, futuresmarketid INTEGER, sessionid INTEGER, recordstatus INTEGER)",
				"CREATE TABLE issuer(issuerid INTEGER, issuername TEXT, issuercode TEXT, recordstatus INTEGER)",
				"CREATE TABLE asset(assetid INTEGER, code TEXT, issuerid INTEGER, recordstatus INTEGER, pcode INTEGER, lastquoted INTEGER)",
				"CREATE TABLE assetfuturesdetail(assetid INTEGER, contractyear INTEGER, contractmonth INTEGER)",
				"CREATE TABLE futuresdelivery(futuresmarketid INTEGER, contractyear INTEGER, contractmonth INTEGER, firstnoticedate INTEGER, priordayfnd INTEGER)",
				"INSERT INTO futuresmarket VALUES(1,'ES','E-mini S&P 500',0.25,0.25,12000,50,'USD',1,1)",
				"INSERT INTO issuerfuturesdetail VALUES(5,1,1,1)",
				"INSERT INTO issuer VALUES(5,'E-mini S&P 500 (Day)','ES.D',1)",
				"INSERT INTO asset VALUES(100,'ESH24',5,1,1,NULL)",
				"INSERT INTO assetfuturesdetail VALUES(100,2024,3)",
				$"INSERT INTO futuresdelivery VALUES(1,2024,3,{new DateTime(2024, 2, 29).ToOADate()},{new DateTime(2024, 2, 28).ToOADate()})");
			var fut = new DBBase(dir, Database.future);
			try
			{
				Assert.Equal("E-mini S&P 500", fut.GetFuturesMarketName("ES").Item2);
				Assert.Equal(50, fut.GetFuturesMarketPointValue("ES.D").Item2);
				Assert.Equal(12000, fut.GetFuturesMargin(100).Item2);
				Assert.Equal(new[] { "ES" }, fut.GetFuturesMarketSymbols().Item2);
				Assert.Equal((OperationResult.Success, (DateTime?)new DateTime(2024, 2, 29)), fut.GetFirstNoticeDate(100));
				Assert.Equal(new DateTime(2024, 2, 28), fut.GetPriorDayFND(100).Item2);
			}
			finally
			{
				fut.Close();
			}
		}

		[Fact]
		public void CobraDateTime_PacksDateAndStatus()
		{
			var daily = new CobraDateTimeRecordstatus(Day(5), true, 7);
			var intraday = new CobraDateTimeRecordstatus(new DateTime(2024, 1, 5, 10, 30, 15), false, 2);

			Assert.Equal(Day(5), daily.DateTime);
			Assert.Equal(7, daily.RecordStatus);
			Assert.Equal(new DateTime(2024, 1, 5, 10, 30, 15), intraday.DateTime);
			Assert.True(daily == intraday);
			Assert.True(daily < new CobraDateTimeRecordstatus(Day(6), true, 1));
		}

		[Fact]
		public void MissingDatabase_Throws()
		{
			Assert.Throws<SQLiteException>(() => new DBBase(TestDatabase.NewFolder(), Database.us));
		}

		[Fact]
		public void SchemaVersionOtherThan13_Throws()
		{
			string dir = TestDatabase.NewFolder();
			TestDatabase.CreateEmpty(dir, "us", 12);

			var e = Assert.Throws<SQLiteException>(() => new DBBase(dir, Database.us));
			Assert.Contains("schema version 12", e.Message);
		}

		[Fact]
		public void BadMarker_BlocksOpening()
		{
			string dir = TestDatabase.NewFolder();
			TestDatabase.CreateEmpty(dir, "us");
			File.WriteAllText(dir + "core.ngdb.bad", "");

			var e = Assert.Throws<SQLiteException>(() => new DBBase(dir, Database.us));
			Assert.Contains("corrupt", e.Message);
		}

		[Fact]
		public void EmptyDatabaseInfoTable_OpensWithoutABadMarker()
		{
			string dir = TestDatabase.NewFolder();
			TestDatabase.Sql(dir, "x", "CREATE TABLE databaseinfo(dbid INTEGER, dborder INTEGER, generationdate REAL, dbstartdate REAL)");
			string file = dir + "core_x.ngdb";

			new Pelsalia.Tools.NGDB(file).Dispose();

			Assert.False(File.Exists(file + ".bad"));
		}

		[Fact]
		public void AssetIndex_SavedUtcUpdateTimesLoadBack()
		{
			string stem = TestDatabase.NewFolder() + "x";
			var t = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
			new DBBase.ListAssetIndex { new DBBase.RecAssetIndex(7) { LastUpdated = t, LastUpdatedHistoryOrDilution = t } }.Save(stem);

			var loaded = new DBBase.ListAssetIndex();
			loaded.Load(stem);

			Assert.Equal(t, loaded[0].LastUpdated);
			Assert.Equal(t, loaded[0].LastUpdatedHistoryOrDilution);
		}
	}
}
