using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Xml.Serialization;
using EllaRel.DataAccess;

namespace EllaRel.Tests
{
	/// <summary>
	/// Makes a small database in a temp folder: the Cobra files through DBBase's own index,
	/// journal and commit code, the core_N.ngdb tables through SQLite.
	/// </summary>
	internal static class TestDatabase
	{
		internal static readonly DateTime Monday = new DateTime(2024, 1, 1);

		internal static readonly List<string> Folders = new List<string>();

		internal static string NewFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "ellarel-" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(dir);
			Folders.Add(dir);
			return dir;
		}

		/// <summary>
		/// An empty Cobra store (no assets), the databaseinfo file and empty core files.
		/// </summary>
		internal static void CreateEmpty(string dir, string name, int schemaVersion = 13)
		{
			string stem = dir + name;
			new DBBase.ListAssetIndex().Save(stem);
			new DBBase.ListDilutionIndex().Save(stem);
			new DBBase.ListICHIndex().Save(stem);
			new DBBase.ListBlockIndex(DbNameList.Price).Save(stem);
			new DBBase.ListBlockIndex(DbNameList.Dilutions).Save(stem);
			new DBBase.ListBlockIndex(DbNameList.ICH).Save(stem);
			foreach (string part in new[] { ".price", ".dilutions", ".ich" })
				File.WriteAllBytes(stem + part + ".data.cobra", new byte[0]);
			using (var fs = File.Create(stem + ".databaseinfo.cobra"))
				new XmlSerializer(typeof(CobraDatabaseInfo)).Serialize(fs, new CobraDatabaseInfo { SchemaVersion = schemaVersion });
			File.WriteAllBytes(dir + "core_" + name + ".ngdb", new byte[0]);
			File.WriteAllBytes(dir + "core.ngdb", new byte[0]);
		}

		internal static DBBase.RecPrice Bar(DateTime date, float close, float volume)
		{
			return new DBBase.RecPrice { Jd = new CobraDateTimeRecordstatus(date, true, 1), Op = close - 1, Hi = close + 1, Lo = close - 2, Cl = close, Vo = volume, A1 = close * volume, A2 = close };
		}

		/// <summary>
		/// Journals the records with the updater's writer and commits journal, indexes and data.
		/// </summary>
		internal static void Update(string dir, string name, IEnumerable<(int, DBBase.RecPrice)> prices, IEnumerable<(int, RecDilution)> dilutions = null, IEnumerable<(int, RecICH)> memberships = null)
		{
			var w = new DBBase(dir, name);
			if (!w.loadCobraAllIndexes(false))
				throw new InvalidOperationException("indexes did not load");
			foreach (var (id, rec) in prices)
				w.WritePriceRecToJournal(id, rec, DateTime.UtcNow.Ticks);
			foreach (var (id, rec) in dilutions ?? new (int, RecDilution)[0])
				w.WriteDilutionRecToJournal(id, rec, DateTime.UtcNow.Ticks);
			foreach (var (id, rec) in memberships ?? new (int, RecICH)[0])
				w.WriteICHRecToJournal(id, rec, DateTime.UtcNow.Ticks);
			w.WritePriceJournalToDisk();
			w.WriteDilutionJournalToDisk();
			w.WriteICHJournalToDisk();

			w.TotalRecords();
			w.CommitPriceIndex();
			w.CommitDilutionIndex();
			w.CommitICHIndex();
			FileStream fs = null;
			w.OpenPriceDatabase(FileAccess.ReadWrite, ref fs);
			w.CommitPriceData(ref fs);
			w.ClosePriceDatabase(ref fs);
			fs = null;
			w.OpenDilutionDatabase(FileAccess.ReadWrite, ref fs);
			if (fs != null) w.CommitDilutionsData(ref fs);
			w.CloseDilutionDatabase(ref fs);
			fs = null;
			w.OpenICHDatabase(FileAccess.ReadWrite, ref fs);
			if (fs != null) w.CommitICHData(ref fs);
			w.CloseICHDatabase(ref fs);
		}

		internal static void Sql(string dir, string name, params string[] statements)
		{
			using (var con = new SQLiteConnection("Data Source=" + dir + "core_" + name + ".ngdb;version=3"))
			{
				con.Open();
				foreach (string s in statements)
					using (var cmd = new SQLiteCommand(s, con))
						cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The "au" test database: asset 1 (AAA) trades the ten weekdays from Monday 1 January
		/// 2024, close 10 to 19, volume 1000; a 1:2 split goes ex on 8 January and a cash dividend
		/// (factor 0.98) on 10 January; it is in the S&amp;P 500 from 3 to 10 January. Asset 2
		/// (BBB) trades the weekdays from 22 to 31 January, close 50 to 57, volume 10, and is
		/// outside the subscription (pcode 2).
		/// </summary>
		internal static string CreateAu()
		{
			string dir = NewFolder();
			CreateEmpty(dir, "au");
			var prices = new List<(int, DBBase.RecPrice)>();
			for (int i = 0, j = 0, d = 0; d < 31; d++)
			{
				DateTime day = Monday.AddDays(d);
				if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday) continue;
				if (i < 10)
					prices.Add((1, Bar(day, 10 + i++, 1000)));
				if (day.Day >= 22)
					prices.Add((2, Bar(day, 50 + j++, 10)));
			}
			var dilutions = new[]
			{
				(1, new RecDilution { DilId = 1, DilType = 1, DilFact = 0.5, TrDilFact = 0.5, Exdate = new CobraDateTimeRecordstatus(new DateTime(2024, 1, 8), true, 1), Entitledate = new CobraDateTimeRecordstatus(new DateTime(2024, 1, 5), true, 1) }),
				(1, new RecDilution { DilId = 2, DilType = 9, DilFact = 0.98, TrDilFact = 0.98, Exdate = new CobraDateTimeRecordstatus(new DateTime(2024, 1, 10), true, 1), Entitledate = new CobraDateTimeRecordstatus(new DateTime(2024, 1, 9), true, 1) })
			};
			var memberships = new[]
			{
				(1, new RecICH { IchId = 1, IndexAssetId = 392, StartDate = new CobraDateTimeRecordstatus(new DateTime(2024, 1, 3), true, 1), EndDate = new CobraDateTimeRecordstatus(new DateTime(2024, 1, 10), true, 1) })
			};
			Update(dir, "au", prices, dilutions, memberships);

			double d0 = Monday.ToOADate();
			Sql(dir, "au",
				"CREATE TABLE asset(assetid INTEGER, code TEXT, issuerid INTEGER, exchid INTEGER, description TEXT, abbrdesc TEXT, firstquoted INTEGER, lastquoted INTEGER, statuscodeid INTEGER, recordstatus INTEGER, pcode INTEGER, currency TEXT, assettypeid INTEGER, assetbasetypeid INTEGER, assetsubtype1id INTEGER, assetsubtype2id INTEGER, assetsubtype3id INTEGER, listingtypeid INTEGER, pricetypeid INTEGER)",
				"CREATE TABLE issuer(issuerid INTEGER, issuername TEXT, issuercode TEXT, issuerabbrname TEXT, icb TEXT, recordstatus INTEGER)",
				"CREATE TABLE exchange(exchid INTEGER, institutionname TEXT, abbreviation TEXT)",
				"CREATE TABLE assetclassification(assetid INTEGER, classificationschemeid INTEGER, classificationid TEXT, recordstatus INTEGER)",
				"CREATE TABLE classification(classificationschemeid INTEGER, classificationid TEXT, classificationname TEXT, description TEXT, prefix TEXT, level INTEGER)",
				"CREATE TABLE dividend(assetid INTEGER, exdate INTEGER, paiddate INTEGER, entitledate INTEGER, divamt REAL, frankedpct REAL, divtypeid INTEGER, recordstatus INTEGER)",
				"CREATE TABLE dividendtype(divtypeid INTEGER, specialdistribution INTEGER)",
				"CREATE TABLE dilution(assetid INTEGER, exdate INTEGER, dilfact REAL, diltypeid INTEGER, entitledate INTEGER, trdilfact REAL, recordstatus INTEGER, dilutioncount INTEGER)",
				"CREATE TABLE assetbasetype(assetbasetypeid INTEGER, description TEXT, recordstatus INTEGER)",
				"CREATE TABLE assetsubtype1(assetsubtype1id INTEGER, description TEXT, recordstatus INTEGER)",
				"CREATE TABLE assetsubtype2(assetsubtype2id INTEGER, description TEXT, recordstatus INTEGER)",
				"CREATE TABLE assetsubtype3(assetsubtype3id INTEGER, description TEXT, recordstatus INTEGER)",
				"CREATE TABLE listingtype(listingtypeid INTEGER, description TEXT, recordstatus INTEGER)",
				"CREATE TABLE assettype(assettypeid INTEGER, detailtable TEXT)",
				"CREATE TABLE assetequitydetail(assetid INTEGER, issue REAL, assetbacking REAL, divrate REAL, eps REAL, frankedpct REAL, shortsell INTEGER)",
				$"INSERT INTO asset VALUES(1,'AAA',10,1,'Alpha Ltd','Alpha',{d0},{d0 + 11},1,1,1,'AUD',1,1,1,NULL,NULL,1,1)",
				$"INSERT INTO asset VALUES(2,'BBB',11,1,'Beta Ltd','Beta',{d0},{d0 + 11},1,1,2,'AUD',1,1,1,NULL,NULL,1,1)",
				"INSERT INTO issuer VALUES(10,'Alpha Limited','AAA','Alpha','1010',1)",
				"INSERT INTO issuer VALUES(11,'Beta Limited','BBB','Beta','2020',1)",
				"INSERT INTO exchange VALUES(1,'Australian Securities Exchange','ASX')",
				"INSERT INTO assetclassification VALUES(1,1,'10101010',1)",
				"INSERT INTO classification VALUES(1,'10101010','Oil & Gas Drilling','Drilling rigs','GICS',4)",
				$"INSERT INTO dividend VALUES(1,{d0 + 9},{d0 + 30},{d0 + 8},0.25,100,1,1)",
				"INSERT INTO dividendtype VALUES(1,0)",
				$"INSERT INTO dilution VALUES(1,{d0 + 7},0.5,1,{d0 + 4},0.5,1,1)",
				"INSERT INTO assetbasetype VALUES(1,'Equity',1)",
				"INSERT INTO assetsubtype1 VALUES(1,'Equity',1)",
				"INSERT INTO listingtype VALUES(1,'Primary',1)",
				"INSERT INTO assettype VALUES(1,'assetequitydetail')",
				"INSERT INTO assetequitydetail VALUES(1,1000000,2.5,0.5,1.5,100,1)");
			return dir;
		}
	}
}
