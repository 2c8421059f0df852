/*
 * Opens the databases for one market and reads asset details from them. InitDB loads price data
 * either from a set of cobra files, whose info file is read under a shared lock, or from a SQLite
 * price file. It then opens the per-market core file and an optional user file, attaches the
 * shared core.ngdb as maincore, and builds the asset-list commands and dividend query text.
 * PopulateAssetInfoEx fills an AssetInfoEx passed by ref from the core connection and hands off to
 * one type-specific detail reader. Close undoes InitDB, detaching maincore before closing the core
 * connection.
 */
using System;
using System.Reflection;
using System.Data.SQLite;
using Pelsalia.Tools;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;

namespace EllaRel.DataAccess
{
	public partial class DBBase
	{
		/// <summary>
		/// Steps run in a fixed order: price source, core file, optional user file, then the attach
		/// of core.ngdb. Each failure is logged and then thrown as a SQLiteException, so the caller
		/// gets no partly usable object back.
		/// </summary>
		private void InitDB(string ngdbPath, Database db, bool dbReadOnly)
		{

			// Log files go in a fixed subfolder under the local application data folder.
			logpath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			logpath = Path.Combine(logpath, @"OBVEREN\alvolix");

			fileVersion  = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

			AppendToDBLog("Init of database "+db.ToString());

			// These fields must be set before CobraDatabaseExists runs, because that method builds
			// its paths from NgdbPath.
			DB = db;
			DbName = db.ToString();
			NgdbPath = ngdbPath;

			string ngdb;
			string conStr;

			// The cobra format is used only when every one of its seven files is present;
			// otherwise the SQLite price file is tried.
			if (this.CobraDatabaseExists(db) == true)
			{
				// The shared lock covers only the read of the info file, and it is released on
				// both the success and error paths before any exception leaves.
				if(getASharedLock())
				{
					dbLoaded = TypeOfPriceDatabase.Cobra;
					string cobraDatabaseInfoFileName = Path.Combine(ngdbPath, db.ToString() + ".databaseinfo.cobra");
					if (File.Exists(cobraDatabaseInfoFileName))
					{
						try
						{
							// FileShare.Read lets other readers open the info file while it is
							// being deserialized.
							using (FileStream infoReader = new FileStream(cobraDatabaseInfoFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
							{
								XmlSerializer x = new XmlSerializer(typeof(CobraDatabaseInfo));
								dbInfo = (CobraDatabaseInfo) x.Deserialize(infoReader);
							}
						}
						catch (Exception e)
						{
							databaseIsValid = false;

							string message = "InitDB: Error loading " + db.ToString() + " databaseinfo from " + cobraDatabaseInfoFileName + "Type: " + e.GetType().FullName + " Message: " + e.Message + " Source " + e.Source+ " StackTrace: " + e.StackTrace;

							AppendToDBLog(message);

							releaseLock();

							// The original exception is kept as the inner exception, and the
							// message carries its type, source and stack trace for the log.
							throw new SQLiteException(message, e);
						}
					}

					releaseLock();
				}
				else
				{

					databaseIsValid = false;

					string message = "InitDB: Unable to obtain shared lock on " + db.ToString();

					AppendToDBLog(message);

					releaseLock();

					throw new SQLiteException(message);

				}

				// The match must be exact, so a database with a newer schema than
				// cobraSchemaVersion (13) is rejected just like an older one.
				if (this.dbInfo.SchemaVersion != cobraSchemaVersion)
				{
					this.databaseIsValid = false;

					string message = "InitDB: Expected database schema version " + cobraSchemaVersion + " but found database schema version " + this.dbInfo.SchemaVersion + " ... skppping opening of database " + db.ToString() + "... Perhaps an update needs to be run in OBVEREN and/or this app needs to be restarted";

					AppendToDBLog(message);

					throw new SQLiteException(message);
				}
			}
			else
			{
				// For a DbName of Foo, this path is ngdbPath\price_Foo.ngdb.
				ngdb = Path.Combine(ngdbPath, "price_" + DbName + ".ngdb");

				if (File.Exists(ngdb))
				{
					// version=3 selects the SQLite 3 file format in the connection string.
					conStr = "Data Source=" + ngdb + ";version=3";
					dbPriceCon = new SQLiteConnection(conStr);
					dbPriceCon.Open();
					dbLoaded = TypeOfPriceDatabase.Sqlite;
				}
				else
				{
					databaseIsValid = false;

					string message = "InitDB: " + db.ToString() + " No valid Price Database could not be found! ";

					AppendToDBLog(message);

					throw new SQLiteException(message);
				}
			}

			// The per-market core file is required whichever price format was loaded, and
			// dbCoreCon is opened on it.
			ngdb = Path.Combine(ngdbPath, "core_" + DbName + ".ngdb");

			if (!File.Exists(ngdb))
			{
				string message = "InitDB: " + db.ToString() + " Core Database could not be found!";

				AppendToDBLog(message);

				throw new SQLiteException(message);
			}

			conStr = "Data Source=" + ngdb + ";version=3";

			this.dbCoreCon = new SQLiteConnection(conStr);
			this.dbCoreCon.Open();

			//Add User MS Format DB if it exists

			ngdb = Path.Combine(ngdbPath, "user_msformat.ngdb");

			// The user file is optional. When it is absent, no connection is opened and dbUserMs
			// is left as it was.
			if (File.Exists(ngdb))
			{
				conStr = "Data Source=" + ngdb + ";version=3";
				this.dbUserMs = new SQLiteConnection(conStr);
				this.dbUserMs.Open();
			}

			// The shared core.ngdb must exist, and it must not be flagged by either marker file
			// checked next, before it is attached.
			string coreDB = Path.Combine(ngdbPath, "core.ngdb");

			if(!File.Exists(coreDB))
			{
				string message = "InitDB: " + db.ToString() + "(MAIN) Core Database could not be found!";

				AppendToDBLog(message);

				throw new SQLiteException(message);
			}

			if(File.Exists(Path.Combine(ngdbPath, "core.ngdb.bad")) || File.Exists(Path.Combine(ngdbPath, "core.corrupt")))
			{
				string message = "InitDB: " + db.ToString() + "(MAIN) Core Database is marked as corrupt!";

				AppendToDBLog(message);

				throw new SQLiteException(message);
			}

			// ATTACH makes core.ngdb's tables reachable through dbCoreCon under the schema name
			// maincore. The path is bound as a parameter, not spliced into the SQL. Close detaches
			// the same name.
			SQLiteCommand dbx = new SQLiteCommand("ATTACH ? AS maincore", this.dbCoreCon);
			dbx.Parameters.Add(new SQLiteParameter(System.Data.DbType.String) { Value = coreDB });
			dbx.ExecuteNonQuery();

			// The command is only built here, not run. It lists assets with statuscodeid above 0.
			// The left join on classification scheme 1 with recordstatus 1 keeps assets that have
			// no classification and reports '0' as their gics.
			dbcGetAssetList = new SQLiteCommand(" SELECT A1.assetid, A1.code, I1.issuername, A1.description, COALESCE(ac1.classificationid,'0') as gics, A1.firstquoted, I1.icb, A1.assettypeid, A1.statuscodeid, E1.institutionname "+ 
			                                    " FROM asset A1 "+
			                                    " JOIN issuer I1 ON A1.issuerid=I1.issuerid "+
			                                    " JOIN exchange E1 ON E1.exchid=A1.exchid "+
			                                    " LEFT JOIN assetclassification ac1 ON ac1.assetid=A1.assetid AND ac1.classificationschemeid=1 AND ac1.recordstatus=1 "+
			                                    " WHERE A1.statuscodeid>0",dbCoreCon);

			// Same rows as dbcGetAssetList, with issuerabbrname and abbrdesc added as columns 10
			// and 11.
			dbcGetAdvancedAssetList = new SQLiteCommand(" SELECT A1.assetid, A1.code, I1.issuername, A1.description, COALESCE(ac1.classificationid,'0') as gics, A1.firstquoted, I1.icb, A1.assettypeid, A1.statuscodeid, E1.institutionname, "+
			 																				" I1.issuerabbrname, A1.abbrdesc  "+
			                                    											" FROM asset A1 "+
																						" JOIN issuer I1 ON A1.issuerid=I1.issuerid "+
																						" JOIN exchange E1 ON E1.exchid=A1.exchid "+
														                                " LEFT JOIN assetclassification ac1 ON ac1.assetid=A1.assetid AND ac1.classificationschemeid=1 AND ac1.recordstatus=1 "+ 												                              " WHERE A1.statuscodeid>0"
			                                    										,dbCoreCon);

			// The ? placeholders are bound when the query runs. specialdistribution+1 is returned
			// as the fifth column, and the DESC sort lists special distributions first within one
			// exdate.
			getDividendInfo = "SELECT exdate,paiddate,divamt,COALESCE(frankedpct,0),d2.specialdistribution+1 "+
				"FROM dividend d1,dividendtype d2 "+
				"WHERE d1.assetid=? AND d1.recordstatus>=1 "+
				"AND d1.divtypeid=d2.divtypeid "+
				"ORDER BY d1.exdate,d2.specialdistribution DESC";

			// Rows are summed per exdate, and the franked percentage is weighted by amount. For
			// example, 0.50 at 100% plus 0.50 at 0% gives a sum of 1.00 and 100*(0.50*1.00+0)/1.00
			// = 50.00.
			getAggregatedDividendInfo  = "SELECT exdate,SUM(divamt),ROUND(100*SUM(divamt*COALESCE(frankedpct,0)/100)/SUM(divamt),2) "+
				"FROM dividend d1,dividendtype d2 "+
				"WHERE d1.assetid=? AND d1.recordstatus>=1 "+
				"AND d1.divtypeid=d2.divtypeid "+
				"GROUP BY d1.exdate "+
				"ORDER BY d1.exdate";

			// Newest exdate comes first, so the second parameter, LIMIT, keeps the most recent
			// dividends.
			getDividendInfoWithLimit = "SELECT exdate,paiddate,divamt,COALESCE(frankedpct,0),d2.specialdistribution+1 "+
				"FROM dividend d1,dividendtype d2 "+
				" WHERE d1.assetid=? AND d1.recordstatus>=1 "+
				"AND d1.divtypeid=d2.divtypeid "+
				"ORDER BY d1.exdate DESC,d2.specialdistribution DESC LIMIT ?";

			// This takes four parameters: asset, start date, end date and the highest recordstatus
			// allowed. Unlike the other queries, it admits recordstatus 0.
			getDividendInfoByDate = "SELECT exdate,paiddate,divamt,COALESCE(frankedpct,0),d2.specialdistribution+1 "+
				"FROM dividend d1,dividendtype d2 "+
				" WHERE d1.assetid=? AND d1.divtypeid=d2.divtypeid "+ 
				" AND d1.exdate>=? AND d1.exdate<=? AND d1.recordstatus>=0 AND d1.recordstatus<= ? "+
				" ORDER BY d1.exdate,d2.specialdistribution DESC";

			// There is no asset filter here, so assetid is returned as a sixth column to tell the
			// rows apart.
			getDividendInfoByDateAllAssets = "SELECT exdate,paiddate,divamt,COALESCE(frankedpct,0),d2.specialdistribution+1, d1.assetid "+
				"FROM dividend d1,dividendtype d2 "+
				"WHERE d1.recordstatus>=1 AND d1.divtypeid=d2.divtypeid "+ 
				" AND d1.exdate>=? AND d1.exdate<=? "+
				" ORDER BY d1.exdate,d2.specialdistribution DESC";

			// Returns dividends from the given date onward, only for assets whose recordstatus is
			// 1, grouped by asset and then by date.
			getUpcomingDividends = "SELECT d1.assetid,d1.exdate,d1.paiddate,d1.divamt,COALESCE(d1.frankedpct,0),d2.specialdistribution+1 "+
				"FROM dividend d1,dividendtype d2,asset a1 "+
				" WHERE a1.assetid=d1.assetid AND d1.divtypeid=d2.divtypeid "+ 
				" AND d1.exdate>=? AND d1.recordstatus>=0 AND a1.recordstatus=1 "+
				" ORDER BY d1.assetid,d1.exdate,d2.specialdistribution DESC";

			// Reads entitledate instead of paiddate and returns the raw divtypeid, with no join to
			// dividendtype.
			getRealTestD2 = "SELECT exdate,entitledate,divamt,COALESCE(frankedpct,0),d1.divtypeid FROM dividend d1 WHERE d1.assetid=? AND d1.recordstatus>=1 ORDER BY d1.exdate,d1.divtypeid";	

		}

		/// <summary>
		/// Returns false as soon as any of the seven cobra files is missing, which sends InitDB
		/// down the SQLite path.
		/// </summary>
		private bool CobraDatabaseExists(Database db)
		{
			string dbArg = db.ToString();

			if (!File.Exists(Path.Combine(NgdbPath , dbArg + ".price.index.cobra"))) return false;

			if (!File.Exists(Path.Combine(NgdbPath , dbArg + ".price.data.cobra"))) return false;

			if (!File.Exists(Path.Combine(NgdbPath , dbArg + ".price.bloxindex.cobra"))) return false;

			if (!File.Exists(Path.Combine(NgdbPath , dbArg + ".dilutions.index.cobra"))) return false;

			if (!File.Exists(Path.Combine(NgdbPath , dbArg + ".dilutions.data.cobra"))) return false;

			if (!File.Exists(Path.Combine(NgdbPath , dbArg + ".dilutions.bloxindex.cobra"))) return false;

			if (!File.Exists(Path.Combine(NgdbPath , dbArg + ".databaseinfo.cobra"))) return false;

			return true;
		}

		/// <summary>
		/// Each field is set to null after it is handled, so a second call finds null fields and
		/// skips the closes.
		/// </summary>
		internal void Close()
		{
			if (dbPriceCon != null) dbPriceCon.Close();

			dbPriceCon = null;

			if (dbCoreCon != null)
			{
				// maincore is detached while the connection is still open, before dbCoreCon is
				// closed and disposed.
				SQLiteCommand dbx = new SQLiteCommand (
					"DETACH maincore" ,
					this.dbCoreCon);
				dbx.ExecuteNonQuery();

				dbCoreCon.Close();
				dbCoreCon.Dispose();
			}

			dbCoreCon = null;

			if (dbUserMs != null)
			{
				dbUserMs.Close();
				dbUserMs.Dispose();
			}

			dbUserMs = null;
		}

		/// <summary>
		/// Sleeps in 5 ms steps until the total reaches the request, so the wait rounds up to a
		/// multiple of 5. For example, 12 gives three sleeps (15 ms), and 0 or a negative value
		/// gives none.
		/// </summary>
		private void WaitMilliseconds(int milliseconds)
		{
			int waitTime = 0;
			int sleepTime = 5;

			while (waitTime < milliseconds)
			{
				System.Threading.Thread.Sleep(sleepTime);
				waitTime+=sleepTime;
			} 
		}


		/// <summary>
		/// InitDB compares the cobra info file's SchemaVersion to this value.
		/// </summary>
		const int cobraSchemaVersion=13;

		/// <summary>
		/// Fills the equity fields of the caller's result when a row exists. Any exception is
		/// written to the console, which leaves result unchanged or partly filled.
		/// </summary>
		internal void GetAssetEquityDetail(int assetId, ref AssetInfoEx result)
		{
			using (SQLiteCommand cmEquity = new SQLiteCommand("SELECT issue,assetbacking,divrate,eps,frankedpct,shortsell FROM assetequitydetail WHERE assetid=?" , dbCoreCon))
			{
				cmEquity.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));

				try{					
				cmEquity.Parameters[0].Value = assetId;
				NGTable rsEquity = new NGTable(cmEquity);
				if (!rsEquity.EOF)
				{
					//Historic Issue given as a double to cover both one damn case (VOPGD.BK was failing with int and long from a sqlite db extract)
					//and to allow us a future outs being given as a decimal number
					long longIss = (long)this.GetSafeD(rsEquity.FieldNAsDouble(0));

					result.Issue = longIss;
					result.AssetBacking = this.GetSafeD(rsEquity.FieldNAsDouble(1));
					result.DivRate = this.GetSafeD(rsEquity.FieldNAsDouble(2));
					result.EPS = this.GetSafeD(rsEquity.FieldNAsDouble(3));
					result.FrankedPct = this.GetSafeD(rsEquity.FieldNAsDouble(4));
					// GetSafeN turns a null shortsell into 0, just as GetSafeD does for the double
					// columns above.
					result.ShortSell = this.GetSafeN(rsEquity.FieldNAsInteger(5));
				}
				rsEquity.Close();
				}catch (Exception x){
					Console.WriteLine ("GetAssetEquityDetail for DB " + this.DB.ToString() + " Exception {"+x.Message+"}");	
				}
			}
		}

		/// <summary>
		/// Maps a null value to 0 so that nullable column reads can be assigned to plain fields.
		/// </summary>
		int GetSafeN(int? cVal)
		{
			if(cVal.HasValue)
			{
				return cVal.Value;
			}
			else{
				return 0;
			}
		}

		double GetSafeD(double? cVal)
		{
			if(cVal.HasValue)
			{
				return cVal.Value;
			}
			else{
				return 0;
			}
		}

		/// <summary>
		/// Uses the non-nullable field readers, unlike the equity reader. Exceptions are only
		/// written to the console.
		/// </summary>
		internal void GetAssetOptionDetail(int assetId, ref AssetInfoEx result)
		{
			using (SQLiteCommand cmOption = new SQLiteCommand("SELECT issue,expirydate,exerciseprice,exercisetype,sharespercontract FROM assetoptiondetail WHERE assetid=?" , dbCoreCon))
			{
				cmOption.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
				try{
				cmOption.Parameters[0].Value=assetId;
				NGTable rsOption = new NGTable(cmOption);
				if (!rsOption.EOF)
				{
					result.Issue = (long)rsOption.FieldAsDouble(0);
					result.ExpiryDate = rsOption.FieldAsDateTime(1);
					result.ExercisePrice = rsOption.FieldAsDouble(2);
					result.ExerciseType = rsOption.FieldAsString(3);
					result.SharesPerContract = (int)rsOption.FieldAsInteger(4);
				}
				rsOption.Close();
				}catch(Exception x){
					Console.WriteLine ("GetAssetOptionDetail for DB " + this.DB.ToString() + " Exception {"+x.Message+"}");	
				}
			}
		}

		/// <summary>
		/// Issue is read as a double and truncated to long, as in the option reader.
		/// </summary>
		internal void GetAssetInterestBearingDetail(int assetId, ref AssetInfoEx result)
		{
			using (SQLiteCommand cmInterestBearing = new SQLiteCommand("SELECT issue,facevalue,interestrate FROM assetinterestbearingdetail WHERE assetid=?" , dbCoreCon))
			{
				cmInterestBearing.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));

				try{
				cmInterestBearing.Parameters[0].Value=assetId;
				NGTable rsInterestBearing = new NGTable(cmInterestBearing);
				if (!rsInterestBearing.EOF)
				{
					result.Issue = (long)rsInterestBearing.FieldAsDouble(0);
					result.FaceValue = rsInterestBearing.FieldAsDouble(1);
					result.InterestRate = rsInterestBearing.FieldAsDouble(2);
				}
				rsInterestBearing.Close();
				}catch(Exception x){
					Console.WriteLine ("GetAssetInterestBearingDetail for DB " + this.DB.ToString() + " Exception {"+x.Message+"}");	
				}
			}
		}

		/// <summary>
		/// Returns at once for AssetTypeID 0, leaving result untouched. Otherwise it reads the
		/// exchange, currency and abbreviations first, then the detail table name, and then calls
		/// one detail reader.
		/// </summary>
		internal void PopulateAssetInfoEx(ref AssetInfoEx result)
		{
			if (result.AssetTypeID == 0) return;

			using (SQLiteCommand cmAssetDetail = new SQLiteCommand(" SELECT E1.institutionname, A1.currency, A1.abbrdesc, I1.issuerabbrname  "+
															" FROM asset A1 "+
															" JOIN issuer I1 ON A1.issuerid=I1.issuerid "+
															" JOIN exchange E1 ON E1.exchid=A1.exchid "+
															" WHERE A1.statuscodeid>0 "+
															" AND A1.assetid=? "+
															" LIMIT 1",dbCoreCon))
			{
				cmAssetDetail.Parameters.Add(new SQLiteParameter(System.Data.DbType.String));

				NGTable rsAssetDetail = null;
				try{
					cmAssetDetail.Parameters[0].Value=result.AssetId;
					rsAssetDetail = new NGTable(cmAssetDetail);
					if (!rsAssetDetail.EOF)
					{
						// Columns are not read in index order. Column 3 (issuerabbrname) goes to
						// NameAbbr and column 2 (abbrdesc) goes to DescriptionAbbr.
						result.ExchangeName = rsAssetDetail.FieldNAsString(0);
						result.Currency = rsAssetDetail.FieldNAsString(1);
						result.NameAbbr = rsAssetDetail.FieldNAsString(3);
						result.DescriptionAbbr = rsAssetDetail.FieldNAsString(2);
					}
					rsAssetDetail.Close();
				}catch(Exception x){
					Console.WriteLine(x.Message);	
				}
			}
			
			// Stays empty when the asset type has no row or a null detailtable, which leads to
			// AssetDetailType.Unknown below.
			string sDetailTable = "";

			//get the detail table
			string strDetailTable="SELECT detailtable FROM assettype WHERE assettypeid=?";

			using (SQLiteCommand cmDetailTable = new SQLiteCommand(strDetailTable, dbCoreCon))
			{
				cmDetailTable.Parameters.Add(new SQLiteParameter(System.Data.DbType.Int64));
				cmDetailTable.Parameters[0].Value=result.AssetTypeID;

				using (SQLiteDataReader rsDetailTable = cmDetailTable.ExecuteReader())
				{
					if (rsDetailTable.Read())
					{
						if(!rsDetailTable.IsDBNull(0))
						{
							sDetailTable = rsDetailTable.GetString(0);
						}
					}
					rsDetailTable.Close();
				}
			}

			// The table name read from assettype picks the reader. Any name not listed here reads
			// no detail and marks the result Unknown.
			if (sDetailTable == "assetequitydetail")
			{
				result.DetailTable = AssetDetailType.Equity;
				GetAssetEquityDetail(result.AssetId, ref result);
			}
			else if (sDetailTable == "assetoptiondetail")
			{
				result.DetailTable = AssetDetailType.Option;
				GetAssetOptionDetail(result.AssetId, ref result);
			}
			else if (sDetailTable == "assetinterestbearingdetail")
			{
				result.DetailTable = AssetDetailType.InterestBearing;
				GetAssetInterestBearingDetail(result.AssetId, ref result);
			}
			else
			{
				result.DetailTable = AssetDetailType.Unknown;
			}
		}

		/// <summary>
		/// Returns the DescriptionAttribute text on the enum member if it has one, or the member's
		/// name if not.
		/// </summary>
		private string GetEnumDesc(Enum e)
		{
			System.ComponentModel.DescriptionAttribute[] attributes = (System.ComponentModel.DescriptionAttribute[])e.GetType().GetField(e.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

			if(attributes.Length >0)
			{
				return attributes[0].Description;
			}
			else
			{
				return e.ToString();
			}
		}

		/// <summary>
		/// Returns the largest timestamp from the core lastupdate rows and the cobra info's
		/// TablesLastUpdated. It returns -1 when neither source gives a value. For example, core
		/// values 100, null and 250 with a cobra value of 300 give 300.
		/// </summary>
		internal long DBLastupdatedUnixtimestamp ()
		{
			long NDTmaxtimestamp = -1;

			if(this.dbCoreCon!=null)
			{
				SQLiteCommand commandCoreDBLastUpdated = new SQLiteCommand("SELECT timestamp FROM lastupdate;" , dbCoreCon);
				NGTable lastMainUpdateTable = new NGTable(commandCoreDBLastUpdated);

				while(!lastMainUpdateTable.EOF)
				{
					// Null timestamps are skipped rather than treated as 0, so they never raise or
					// lower the maximum.
					long? updateTimestamp= lastMainUpdateTable.FieldNAsInt64(0);

					if(updateTimestamp.HasValue)
					{
						long NDTtimestamp = updateTimestamp.Value;
						if(NDTtimestamp > NDTmaxtimestamp)
						{
							NDTmaxtimestamp = NDTtimestamp;
						}
					}
					lastMainUpdateTable.Next();
				}
				lastMainUpdateTable.Close();
			}

			if(this.dbInfo!=null)
			{
				foreach(LastUpdateClass lupdated in dbInfo.TablesLastUpdated)
				{
					if( lupdated.Timestamp> NDTmaxtimestamp)
					{
						NDTmaxtimestamp=lupdated.Timestamp;
					}
				}
			}

			return NDTmaxtimestamp;
		}
	}
}
