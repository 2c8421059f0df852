using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using EllaRel.DataAccess;
using Xunit;

namespace EllaRel.Tests
{
	/// <summary>
	/// Reads of the "au" test database: dividends, the asset list, period turnover and a corrupt price block.
	/// </summary>
	public class DBBaseAuReadTests : IDisposable
	{
		readonly string dir = TestDatabase.CreateAu();
		readonly DBBase db;

		public DBBaseAuReadTests()
		{
			APIHelper.LastUpdate = 1 | (uint)APyFeature.ActiveStocks_au;
			db = new DBBase(dir, Database.au);
		}

		public void Dispose()
		{
			db.Close();
			APIHelper.LastUpdate = 0;
			TestDatabase.Folders.Remove(dir);
			Directory.Delete(dir, true);
		}

		static DateTime Day(int d) => new DateTime(2024, 1, d);

		[Fact]
		public void DividendsOfAllAssets_ListTheDividendWithItsAsset()
		{
			var (result, list) = db.GetDividendInfoAllAssets(Day(1), Day(31));

			Assert.True(result.IsSuccess());
			var div = Assert.Single(list);
			Assert.Equal(1, div.AssetId);
			Assert.Equal(Day(10), div.ExDate);
		}

		[Fact]
		public void AdvancedAssetList_CanBeReadTwice()
		{
			db.GetAdvancedAssetList();

			Assert.Equal(2, db.GetAdvancedAssetList()?.Count);
		}

		[Fact]
		public void MonthlyQuarterlyYearlyTurnover_SumsEachDayOnce()
		{
			// BBB trades 22 to 31 January: closes 50 to 57 at volume 10, turnover 4280
			var (_, m) = db.GetDataM(2, Day(1), Day(31), PaddingType.None, AdjustmentType.None);
			var (_, q) = db.GetDataQ(2, Day(1), Day(31), PaddingType.None, AdjustmentType.None);
			var (_, y) = db.GetDataY(2, Day(1), Day(31), PaddingType.None, AdjustmentType.None);

			Assert.Equal(new double[] { 4280, 4280, 4280 }, new[] { m, q, y }.Select(bars => Assert.Single(bars).Aux1));
		}

		[Fact]
		public void CorruptPriceBlock_ReportsCorruptionAndReleasesTheReadLock()
		{
			// AAA's 3 January bar is stamped 2 January, so the block holds that date twice
			ulong day2 = TestDatabase.Bar(Day(2), 0, 0).Jd.raw, day3 = TestDatabase.Bar(Day(3), 0, 0).Jd.raw;
			byte[] data = File.ReadAllBytes(dir + "au.price.data.cobra");
			int size = Marshal.SizeOf(typeof(DBBase.RecPrice));
			int at = Enumerable.Range(0, data.Length / size).Select(i => i * size).First(i => BitConverter.ToUInt64(data, i) == day3);
			BitConverter.GetBytes(day2).CopyTo(data, at);
			File.WriteAllBytes(dir + "au.price.data.cobra", data);

			var (result, bars) = db.GetData(1, Day(1), Day(12), PaddingType.None, AdjustmentType.None);

			Assert.Same(OperationResult.DatabaseCorruption, result);
			Assert.Empty(bars);
			Assert.Equal(0, File.ReadAllBytes(dir + "au.lock")[0]);
		}
	}
}
