using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

namespace EllaRel.DataAccess
{
    public partial class DBBase
    {
		// Public function to get the last quoted date for an asset
		internal ValueTuple<OperationResult, DateTime> GetLastQuotedDate(int assetId)
		{
			// If no row matches, DateTime.MaxValue is returned with Success. Callers must treat
			// MaxValue as "no date".
			DateTime resultDate = DateTime.MaxValue;

			if (!getASharedLock())
			{
				AppendToDBLog("GetLastQuotedDate: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, DateTime>(OperationResult.DatabaseNotAvailable, resultDate);
			}
			try
			{
				// The pcode test returns a row only when the asset's pcode shares at least one bit
				// with the user's entitlement mask in APIHelper.LastUpdate. An asset outside the
				// subscription looks the same as an asset that was never quoted.
				SQLiteCommand cmdSQLRead = new SQLiteCommand("SELECT a1.lastquoted FROM asset a1 WHERE a1.assetid=? AND a1.lastquoted IS NOT NULL AND (a1.pcode & ? > 0)", dbCoreCon);
				cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.Int32));
				cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.UInt64));
				cmdSQLRead.Parameters[0].Value = assetId;
				cmdSQLRead.Parameters[1].Value = APIHelper.LastUpdate;
				SQLiteDataReader sqlResults = cmdSQLRead.ExecuteReader();
				// Read the returned item.  Must be called before trying to access values.
				if (sqlResults.Read())
				{
					double dblDate = sqlResults.GetDouble(0);
					// The stored value is an OLE Automation date: whole days count from the OLE
					// epoch, and any fraction is the time of day, so 0.5 is noon.
					resultDate = DateTime.FromOADate(dblDate);
				}
				// Close the connection when done with it.
				sqlResults.Close();
				releaseLock();

			}
			catch
			{
				releaseLock();
				return new ValueTuple<OperationResult, DateTime>(OperationResult.ErrorAccessingItem, resultDate);
			}
			return new ValueTuple<OperationResult, DateTime>(OperationResult.Success, resultDate);
		}

		// Public function to get the first quoted date for an asset
		internal ValueTuple<OperationResult, DateTime> GetFirstQuotedDate(int assetId)
		{
			DateTime resultDate = DateTime.MaxValue;

			if (!getASharedLock())
			{
				AppendToDBLog("GetFirstQuotedDate: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, DateTime>(OperationResult.DatabaseNotAvailable, resultDate);
			}
			SQLiteDataReader sqlResults = null;
			try
			{


				SQLiteCommand cmdSQLRead = new SQLiteCommand("SELECT a1.firstquoted FROM asset a1 WHERE a1.assetid=? AND a1.firstquoted IS NOT NULL AND (a1.pcode & ? > 0)", dbCoreCon);
				cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.Int32));
				cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.UInt64));
				cmdSQLRead.Parameters[0].Value = assetId;
				cmdSQLRead.Parameters[1].Value = APIHelper.LastUpdate;
				sqlResults = cmdSQLRead.ExecuteReader();
				// Read the returned item.  Must be called before trying to access values.
				if (sqlResults.Read())
				{
					double dblDate = sqlResults.GetDouble(0);
					resultDate = DateTime.FromOADate(dblDate);
				}
				// Close the connection when done with it.
				sqlResults.Close();
				releaseLock();
			}
			catch
			{
				if (sqlResults != null)
				{
					sqlResults.Close();
				}
				releaseLock();
				return new ValueTuple<OperationResult, DateTime>(OperationResult.ErrorAccessingItem, resultDate);
			}
			// The clamp runs only on the success path. A MaxValue result is never raised, because
			// it is already above minStartDate.
			if (resultDate < minStartDate)
			{
				resultDate = minStartDate;
			}
			return new ValueTuple<OperationResult, DateTime>(OperationResult.Success, resultDate);
		}

		// Public function to get the fundamentals data for an asset
		internal double? GetFundamentalsDataOld(int assetId, string field)
		{
			double? result;

			// Check we have fundamentals data for this database
			if (!CheckFundaPrivs())
			{
				return null;
			}


			// Initialise return values
			result = null;

			// LIKE is case-insensitive for ASCII in SQLite, and any % or _ in field acts as a
			// wildcard. Only the first matching row is used.
			string query = "SELECT value FROM assettrfundamentals a1,asset a2 WHERE a1.assetid=" + assetId.ToString() + " AND field LIKE ? AND a1.recordstatus=1 AND a1.assetid=a2.assetId";
			query += string.Format(" AND (a2.pcode &{0}> 0)", APIHelper.LastUpdate);


			SQLiteCommand cmdSQLRead = new SQLiteCommand(query, dbCoreCon);
			cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.String));
			cmdSQLRead.Parameters[0].Value = field;
			SQLiteDataReader sqlResults = cmdSQLRead.ExecuteReader();
			// Read the returned item.  Must be called before trying to access values.
			if (sqlResults.Read())
			{
				if (!sqlResults.IsDBNull(0))
				{
					result = (double)sqlResults.GetDouble(0);
				}
			}
			// Close the connection when done with it.
			sqlResults.Close();
			return result;
		}

		// Public function to get the WatchList fundamentals data for an asset
		internal ValueTuple<OperationResult, List<ValueTuple<string, DateTime, double>>> GetWLFundamentalsData(int assetId)
		{
			List<ValueTuple<string, DateTime, double>> result = new List<ValueTuple<string, DateTime, double>>();


			// Check we have fundamentals data for this database
			if (!CheckFundaPrivs())
			{
				// Access is denied before any lock is taken, so there is nothing to release on
				// this path.
				return new ValueTuple<OperationResult, List<ValueTuple<string, DateTime, double>>>(OperationResult.AccessDenied, result);
			}

			if (!getASharedLock())
			{
				AppendToDBLog("GetFundamentalsData: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, List<ValueTuple<string, DateTime, double>>>(OperationResult.DatabaseNotAvailableTemporary, result);
			}

			string query;
			// Only rows with a non-null value are returned, so every tuple added below carries a
			// real number.
			query = "SELECT field,value,datadate FROM assettrfundamentals a1,asset a2 WHERE a1.assetid=? AND a1.recordstatus=1 AND a1.value IS NOT NULL AND a1.assetid=a2.assetId AND (a2.pcode & ? > 0) ";

			// Build a SQLite command
			SQLiteCommand cmdSQLRead = new SQLiteCommand(query, dbCoreCon);
			cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.Int32));
			cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.UInt64));
			cmdSQLRead.Parameters[0].Value = assetId;
			cmdSQLRead.Parameters[1].Value = APIHelper.LastUpdate;
			SQLiteDataReader sqlResults = null;
			try
			{
				sqlResults = cmdSQLRead.ExecuteReader();
				// Read the returned item.  Must be called before trying to access values.
				while (sqlResults.Read())
				{
					string field = sqlResults.GetString(0);
					double val = sqlResults.GetDouble(1);
					DateTime dateVal = DateTime.FromOADate(sqlResults.GetDouble(2));
					result.Add(new ValueTuple<string, DateTime, double>(field, dateVal, val));
				}
				// Close the connection when done with it.
				sqlResults.Close();
			}
			catch
			{
				if (sqlResults != null)
				{
					sqlResults.Close();
				}
				releaseLock();
				return new ValueTuple<OperationResult, List<ValueTuple<string, DateTime, double>>>(OperationResult.ErrorAccessingItem, result);
			}
			releaseLock();
			return new ValueTuple<OperationResult, List<ValueTuple<string, DateTime, double>>>(OperationResult.Success, result);
		}


		// Public function to get the fundamentals data for an asset
		internal ValueTuple<OperationResult, double?, DateTime?> GetFundamentalsData(int assetId, string field)
		{
			double? val;
			DateTime? dataDate;

			// Check we have fundamentals data for this database
			if (!CheckFundaPrivs())
			{
				return new ValueTuple<OperationResult, double?, DateTime?>(OperationResult.AccessDenied, null, null);
			}


			if (!getASharedLock())
			{
				AppendToDBLog("GetFundamentalsData: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, double?, DateTime?>(OperationResult.DatabaseNotAvailableTemporary, null, null);
			}

			// Initialise return values
			val = null;
			dataDate = null;

			// The query compares with '=', which is case-sensitive in SQLite for text. Only rows
			// whose stored field name is lower case can match.
			field = field.ToLower();
			string query;
			query = "SELECT value,datadate FROM assettrfundamentals a1,asset a2 WHERE a1.assetid=? AND field = ? AND a1.recordstatus=1 AND a1.assetid=a2.assetId AND (a2.pcode & ? > 0) ";

			// Build a SQLite command
			SQLiteCommand cmdSQLRead = new SQLiteCommand(query, dbCoreCon);
			cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.Int32));
			cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.String));
			cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.UInt64));
			cmdSQLRead.Parameters[0].Value = assetId;
			cmdSQLRead.Parameters[1].Value = field;
			cmdSQLRead.Parameters[2].Value = APIHelper.LastUpdate;
			SQLiteDataReader sqlResults = null;
			bool found = false;
			try
			{
				sqlResults = cmdSQLRead.ExecuteReader();
				// Read the returned item.  Must be called before trying to access values.
				if (sqlResults.Read())
				{
					if (!sqlResults.IsDBNull(0))
					{
						found = true;
						val = (double)sqlResults.GetDouble(0);
					
					}
					if (!sqlResults.IsDBNull(1))
					{
						double dbl = (double)sqlResults.GetDouble(1);
						dataDate = DateTime.FromOADate(dbl);
					}

				}
				// Close the connection when done with it.
				sqlResults.Close();
			}
			catch
			{
				if (sqlResults != null)
				{
					sqlResults.Close();
				}
				releaseLock();
				return new ValueTuple<OperationResult, double?, DateTime?>(OperationResult.ErrorAccessingItem, null, null);
			}
			releaseLock();
			// Found means a non-null value. A row whose value is null comes back as
			// ErrorAccessingItem, even when it has a data date.
			if (found)
			{
				return new ValueTuple<OperationResult, double?, DateTime?> (OperationResult.Success, val, dataDate);
			}
			else
			{
				return new ValueTuple<OperationResult, double?, DateTime?>(OperationResult.ErrorAccessingItem, null, null);
			}
		}

		/// <summary>
		/// Fundamentals are allowed only for the au, ca and us databases, and only when the
		/// matching region bit is set. Any other DbName always gets false.
		/// </summary>
		private bool CheckFundaPrivs()
		{
			bool check = false;
			if ((DbName == "au") &&  ((APIHelper.LastUpdate & (uint)APyFeature.Fundamentals_au) > 0))
			{
				check = true;
			}
			if ((DbName == "ca") && ((APIHelper.LastUpdate & (uint)APyFeature.Fundamentals_ca) > 0))
			{
				check = true;
			}
			if ((DbName == "us") && ((APIHelper.LastUpdate & (uint)APyFeature.Fundamentals_us) > 0))
			{
				check = true;
			}
			return check;
		}

		// Utility functions for active stock feature check
		private bool CheckHICPrivs()
		{
			// Check for HIC access
			if ((DbName == "au") && ((APIHelper.LastUpdate & (uint)APyFeature.ActiveStocks_au) > 0))
			{
				return true;
			}
			if ((DbName == "au") && ((APIHelper.LastUpdate & (uint)APyFeature.HiddenIssueContents_au) > 0))
			{
				return true;
			}
			if ((DbName == "ca") && ((APIHelper.LastUpdate & (uint)APyFeature.ActiveStocks_ca) > 0))
			{
				return true;
			}
			if ((DbName == "ca") && ((APIHelper.LastUpdate & (uint)APyFeature.HiddenIssueContents_ca) > 0))
			{
				return true;
			}
			if ((DbName == "us") && ((APIHelper.LastUpdate & (uint)APyFeature.ActiveStocks_us) > 0))
			{
				return true;
			}
			if ((DbName == "us") && ((APIHelper.LastUpdate & (uint)APyFeature.HiddenIssueContents_us) > 0))
			{
				return true;
			}
			// These checks ignore DbName. Any region's active-stock or hidden-issue bit grants
			// access here, whichever database this is.
			if ((APIHelper.LastUpdate & (uint)APyFeature.ActiveStocks_au) > 0)
			{
				return true;
			}
			if ((APIHelper.LastUpdate & (uint)APyFeature.HiddenIssueContents_au) > 0)
			{
				return true;
			}
			if ((APIHelper.LastUpdate & (uint)APyFeature.ActiveStocks_ca) > 0)
			{
				return true;
			}
			if ((APIHelper.LastUpdate & (uint)APyFeature.HiddenIssueContents_ca) > 0)
			{
				return true;
			}
			if ((APIHelper.LastUpdate & (uint)APyFeature.ActiveStocks_us) > 0)
			{
				return true;
			}
			if ((APIHelper.LastUpdate & (uint)APyFeature.HiddenIssueContents_us) > 0)
			{
				return true;
			}
			return false;
		}
		// Public function to get the first termination date for a futures asset
		internal ValueTuple<OperationResult, DateTime?> GetFirstNoticeDate(int assetId)
		{
			DateTime? resultDate = null;
			if (!getASharedLock())
			{
				AppendToDBLog("GetFirstNoticeDate: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, DateTime?>(OperationResult.DatabaseNotAvailableTemporary, resultDate);
			}
			bool isFuture = false;
			bool isNA = false;

			// A row means the asset is an entitled future with a delivery entry. A null first
			// notice date gives Warning, and no row at all gives ErrorAccessingItem.
			SQLiteCommand cmdSQLRead = new SQLiteCommand("SELECT f1.firstnoticedate,a1.lastquoted FROM asset a1,assetfuturesdetail a2,issuerfuturesdetail i1,futuresdelivery f1 WHERE a1.assetid=" + assetId.ToString() + " AND a2.assetId=a1.assetId AND i1.issuerid=a1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND f1.contractyear=a2.contractyear AND f1.contractmonth=a2.contractmonth  " + string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon);
			SQLiteDataReader sqlResults = null;
			try
			{
				sqlResults = cmdSQLRead.ExecuteReader();
				// Read the returned item.  Must be called before trying to access values.
				if (sqlResults.Read())
				{
					isFuture = true;
					if (sqlResults.IsDBNull(0))
					{
						isNA = true;
					}
					else
					{
						resultDate = DateTime.FromOADate(sqlResults.GetInt32(0));
					}
				}
				// Close the connection when done with it.
				sqlResults.Close();
			}
			catch
			{
				if (sqlResults != null)
				{
					sqlResults.Close();
				}
				releaseLock();
				return new ValueTuple<OperationResult, DateTime?>(OperationResult.ErrorAccessingItem, resultDate);
			}
			releaseLock();
			if (isNA)
			{
				OperationResult result = OperationResult.Warning;
				result.ErrorMessage = "First notice date is not applicable to this contract";
				return new ValueTuple<OperationResult, DateTime?>(result, resultDate);
			}
			else if (isFuture)
			{
				return new ValueTuple<OperationResult, DateTime?>(OperationResult.Success, resultDate);
			}
			else
			{
				return new ValueTuple<OperationResult, DateTime?>(OperationResult.ErrorAccessingItem, resultDate);
			}
		}

		// Public function to get pricing day after FND for a futures asset
		internal ValueTuple<OperationResult, DateTime?> GetPriorDayFND(int assetId)
		{
			DateTime? resultDate = null;

			if (!getASharedLock())
			{
				AppendToDBLog("GetPriorDayFND: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, DateTime?>(OperationResult.DatabaseNotAvailableTemporary, resultDate);
			}
			bool isFuture = false;
			bool isNA = false;

			// Rows with a null priordayfnd are excluded here. A contract without one therefore
			// comes back as ErrorAccessingItem rather than Warning.
			SQLiteCommand cmdSQLRead = new SQLiteCommand("SELECT f1.priordayfnd FROM asset a1,assetfuturesdetail a2,issuerfuturesdetail i1,futuresdelivery f1 WHERE a1.assetid=" + assetId.ToString() + " AND a2.assetId=a1.assetId AND i1.issuerid=a1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND f1.contractyear=a2.contractyear AND f1.contractmonth=a2.contractmonth AND f1.priordayfnd IS NOT NULL " + string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon);
			SQLiteDataReader sqlResults = null;
			try
			{
				sqlResults = cmdSQLRead.ExecuteReader();
				// Read the returned item.  Must be called before trying to access values.
				if (sqlResults.Read())
				{
					isFuture = true;
					if (sqlResults.IsDBNull(0))
					{
						isNA = true;
					}
					else
					{
						resultDate = DateTime.FromOADate(sqlResults.GetInt32(0));
					}
				}
				// Close the connection when done with it.
				sqlResults.Close();
			}
			catch
			{
				if (sqlResults != null)
				{
					sqlResults.Close();
				}
				releaseLock();
				return new ValueTuple<OperationResult, DateTime?>(OperationResult.ErrorAccessingItem, resultDate);
			}
			releaseLock();

			if (isNA)
			{
				OperationResult result = OperationResult.Warning;
				result.ErrorMessage = "First notice date is not applicable to this contract";
				return new ValueTuple<OperationResult, DateTime?>(result, resultDate);
			}
			else if (isFuture)
			{
				return new ValueTuple<OperationResult, DateTime?>(OperationResult.Success, resultDate);
			}
			else
			{
				return new ValueTuple<OperationResult, DateTime?>(OperationResult.ErrorAccessingItem, resultDate);
			}
		}

		/// <summary>
		/// This method loads the whole scheme into a cache keyed by assetid. The cache keeps the cs
		/// and res of the call that filled it. Later calls with another scheme or result kind get
		/// those stored values until doRefresh is true.
		/// </summary>
		internal string GetClassificationPRELOAD(int assetId, ClassificationScheme cs, ClassificationResult res, bool doRefresh = false)
		{
			string result = null;

			if (classificationNameassetIdPars == null)
			{
				classificationNameassetIdPars = new Dictionary<int, string>();
			}

			// An empty scheme leaves the cache empty, so the query runs again on every call.
			if (((classificationNameassetIdPars.Count == 0) | doRefresh))
			{
				if (!getASharedLock())
				{
					AppendToDBLog("GetClassification: Unable to obtain read lock on database " + DbName);
					return result;
				}
				// First time function called load everything in.  Only now realised that it would be simpler to make a call ones and then it is available for all assets in this DB.
				SQLiteDataReader sqlResults = null;
				try
				{
					if (doRefresh)
					{
						classificationNameassetIdPars.Clear();
					}
					string query;
					// Search the database for this assetId.  The following code is easier to read.
					query = "SELECT c1.classificationid,c1.classificationname,COALESCE(c1.description,c1.classificationname), a1.assetid FROM classification c1,assetclassification a1,asset a2 WHERE a1.classificationschemeid='" + ((int)cs).ToString() + "' AND a1.classificationschemeid=c1.classificationschemeid AND a1.classificationid=c1.classificationid AND a1.assetid=a2.assetId" + string.Format(" AND (a2.pcode &{0}> 0)", APIHelper.LastUpdate);

					// Build a SQLite command
					SQLiteCommand cmdSQLRead = new SQLiteCommand(query, dbCoreCon);
					// Execute the command and retrieve an iterator over results
					sqlResults = cmdSQLRead.ExecuteReader();
					// Read the returned items
					while (sqlResults.Read())
					{
						string resultName = "";

						switch (res)
						{
							case ClassificationResult.ClassificationID:
								resultName = sqlResults.GetString(0);
								break;
							case ClassificationResult.ClassificationName:
								resultName = sqlResults.GetString(1);
								break;
							case ClassificationResult.Description:
								resultName = sqlResults.GetString(2);
								break;
							default:
								break;
						}
						// Add to the dictionary
						if (!classificationNameassetIdPars.ContainsKey(sqlResults.GetInt32(3)))
						{
							classificationNameassetIdPars.Add(sqlResults.GetInt32(3), resultName);
						}
					}
					// Close the connection when done with it.
					sqlResults.Close();
				}
				catch
				{
					if (sqlResults != null)
					{
						sqlResults.Close();
					}
				}
				releaseLock();
			}

			// An asset missing from the cache returns an empty string, while a lock failure
			// returns null.
			if (!classificationNameassetIdPars.TryGetValue(assetId, out result))
			{
				// Didn't find it so return an empty string
				result = "";
			}
			return result;
		}

		// Public function to get the classification name for an asset and classification scheme
		internal ValueTuple<OperationResult, string> GetClassification(int assetId, ClassificationScheme cs, ClassificationResult res)
		{
			string result = null;

			if (!getASharedLock())
			{
				AppendToDBLog("GetClassification: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, string>(OperationResult.DatabaseNotAvailableTemporary, result);
			}
			// Search the database for this assetId.  The following code is easier to read.
			try
			{
				string query;
				query = "SELECT c1.classificationid,c1.classificationname,COALESCE(c1.description,c1.classificationname) FROM classification c1,assetclassification a1,asset a2 WHERE a1.assetId = " + assetId.ToString() + " AND a1.classificationschemeid='" + ((int)cs).ToString() + "' AND a1.classificationschemeid=c1.classificationschemeid AND a1.classificationid=c1.classificationid AND a1.assetid=a2.assetId" + string.Format(" AND (a2.pcode &{0}> 0)", APIHelper.LastUpdate);

				// Build a SQLite command
				SQLiteCommand cmdSQLRead = new SQLiteCommand(query, dbCoreCon);
				// Execute the command and retrieve an iterator over results
				SQLiteDataReader sqlResults = cmdSQLRead.ExecuteReader();
				if (sqlResults.Read())
				{
					switch (res)
					{
						case ClassificationResult.ClassificationID:
							result = sqlResults.GetString(0);
							break;
						case ClassificationResult.ClassificationName:
							result = sqlResults.GetString(1);
							break;
						case ClassificationResult.Description:
							result = sqlResults.GetString(2);
							break;
						default:
							break;
					}
				}
				// Close the connection when done with it.
				sqlResults.Close();
			}
			catch
			{
				releaseLock();
				return new ValueTuple<OperationResult, string>(OperationResult.ErrorAccessingItem, result);
			}
			releaseLock();
			// Success is returned even when no row matched (result null).
			return new ValueTuple<OperationResult, string>(OperationResult.Success, result);
		}



		// Public function to get the classification name for an asset and classification scheme
		internal ValueTuple<OperationResult, string> GetClassificationAtLevel(int assetId, ClassificationScheme cs, ClassificationResult res, int level)
		{
			string result = null;
			if (!getASharedLock())
			{
				AppendToDBLog("GetClassificationAtLevel: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, string>(OperationResult.DatabaseNotAvailableTemporary, result);
			}
			// Search the database for this assetId.  The following code is easier to read.
			try
			{
				// Each classification level adds two characters of prefix. For example, level 3
				// matches c1.prefix against the first 6 characters of the asset's
				// classificationid.
				int nbrOfcharsInflatedClassid = 2;
				int prfxLength = (level * nbrOfcharsInflatedClassid);
				string query;

				// Build a SQLite command
				query = "SELECT c1.classificationid,c1.classificationname,COALESCE(c1.description,c1.classificationname) FROM classification c1,assetclassification a1,asset a2 WHERE a1.assetId = " + assetId.ToString() + " AND a1.classificationschemeid=" + ((int)cs).ToString() + " AND a1.classificationschemeid=c1.classificationschemeid AND c1.prefix = SUBSTR(a1.classificationid,1, " + prfxLength.ToString() + ") AND a1.assetid=a2.assetId";

				SQLiteCommand cmdSQLRead = new SQLiteCommand(query, dbCoreCon);
				// Execute the command and retrieve an iterator over results
				SQLiteDataReader sqlResults = cmdSQLRead.ExecuteReader();
				if (sqlResults.Read())
				{
					switch (res)
					{
						case ClassificationResult.ClassificationID:
							result = sqlResults.GetString(0);
							break;
						case ClassificationResult.ClassificationName:
							result = sqlResults.GetString(1);
							break;
						case ClassificationResult.Description:
							result = sqlResults.GetString(2);
							break;
						default:
							break;
					}
				}
				// Close the connection when done with it.
				sqlResults.Close();
			}
			catch
			{
				releaseLock();
				return new ValueTuple<OperationResult, string>(OperationResult.ErrorAccessingItem, result);
			}
			releaseLock();
			return new ValueTuple<OperationResult, string>(OperationResult.Success, result);
		}


		// Function to get the code of the industry index corresponding to a classification
		internal ValueTuple<OperationResult, string> CorrespondingIndustryIndex(int indexfamily, int indexsubfamily, int level, ClassificationScheme cs, string classification, int indexpricetype)
		{
			OperationResult result = OperationResult.ErrorAccessingItem;
			string resultcode = null;

			if (!getASharedLock())
			{
				AppendToDBLog("CorrespondingIndustryIndex: Unable to obtain read lock on database " + DbName);
				result = OperationResult.DatabaseNotAvailable;
				return new ValueTuple<OperationResult, string>(result, resultcode);
			}
			// Search the database for this assetId.  The following code is easier to read.
			try
			{

				string query;
				// The index asset must be active with statuscodeid 1. It must carry four active
				// classifications: scheme 19 equal to indexfamily, 18 equal to level, cs equal to
				// classification, and 21 equal to indexsubfamily.
				query = "SELECT a1.code FROM asset a1,assetclassification a2,assetclassification a3,assetclassification a4, assetclassification a5 WHERE a1.assetid=a2.assetId AND a1.recordstatus=1 AND a1.statuscodeid=1 ";

				// An indexpricetype of 1 excludes descriptions containing "Total", and any other
				// value requires one. LIKE here is case-insensitive for ASCII.
				if (indexpricetype == 1)
				{
					query += " AND a1.description NOT LIKE '%Total%' ";
				}
				else
				{
					query += " AND a1.description LIKE '%Total%' ";
				}

				query += "AND a2.classificationschemeid=19 AND a2.classificationid=" + indexfamily.ToString() + " AND a1.assetid=a3.assetId AND a3.classificationschemeid=18 AND a3.classificationid=" + level.ToString() + " AND a1.assetid=a4.assetId AND a4.classificationschemeid=" + ((int)cs).ToString() + " AND a4.classificationid=? AND a1.assetid=a5.assetId AND a5.classificationschemeid=21 AND a5.classificationid=" + indexsubfamily.ToString();

				query += " AND a2.recordstatus=1 AND a3.recordstatus=1 AND a4.recordstatus=1 AND a5.recordstatus=1";

				SQLiteCommand cmdSQLRead = new SQLiteCommand(query, dbCoreCon);
				cmdSQLRead.Parameters.Add(new SQLiteParameter(DbType.String));
				cmdSQLRead.Parameters[0].Value = classification;
				// Execute the command and retrieve an iterator over results
				SQLiteDataReader sqlResults = cmdSQLRead.ExecuteReader();
				// Warning is set before reading, so zero rows give Warning. An exception thrown
				// before this point leaves ErrorAccessingItem.
				result = OperationResult.Warning;
				result.ErrorMessage = "No corresponding index present";
				// When several indices match, the code from the last row read is kept.
				while (sqlResults.Read())
				{
					resultcode = sqlResults.GetString(0);
					result = OperationResult.Success;
				}
				sqlResults.Close();
			}
			catch
			{
			}
			releaseLock();
			return new ValueTuple<OperationResult, string>(result, resultcode);
		}


		/// <summary>
		/// The result always holds ten strings in this order: type, currency, last quoted,
		/// industry, industry group, exchange, tick size, lowest tick size, initial margin and tick
		/// value. With no row, the defaults are used and the type is "Stock".
		/// </summary>
		internal List<string> GetRightEdgeSymbolInfo(int assetId, string symbol)
		{
			List<string> result = new List<string>();

			int assetypeId = 1; // default to stock
			string currency = "";
			DateTime? lastquoted = null;
			string exchange = "";
			int assettype = 1;
			string industry = "";
			string industrygrp = "";
			double ticksize = 0.0;
			double lowestticksize = 0.0;
			int initialmargin = 0;
			double tickvalue = 0.0;

			SQLiteCommand cmdSQLRead;


			string query;
			// The inner join on exchange drops assets without an exchange. From scheme 9, the
			// level 1 name is matched on the first 2 characters of the classification id and the
			// level 4 name on the first 8. The futures columns are null for non-futures.
			query = "SELECT a1.assettypeid,COALESCE(a1.assetsubtype1id,0),COALESCE(a1.currency,''),a1.lastquoted,COALESCE(e1.abbreviation,''),a1.assetbasetypeid,COALESCE(c1.classificationname,''),COALESCE(c2.classificationname,''),f1.ticksize,f1.lowesteverticksize,f1.initialmargin,f1.tickvalue FROM asset a1 INNER JOIN exchange e1 ON e1.exchid=a1.exchid LEFT OUTER JOIN assetclassification a2 ON a2.assetId=a1.assetId AND a2.classificationschemeid=9 AND a2.recordstatus=1 LEFT OUTER JOIN classification c1 ON c1.classificationschemeid=9 AND SUBSTR(a2.classificationid,1,2)=SUBSTR(c1.classificationid,1,2) AND c1.level=1 LEFT OUTER JOIN classification c2 ON c2.classificationschemeid=9 AND SUBSTR(a2.classificationid,1,8)=SUBSTR(c2.classificationid,1,8) AND c2.level=4 LEFT OUTER JOIN issuerfuturesdetail i2 ON i2.issuerid=a1.issuerid AND i2.recordstatus=1 LEFT OUTER JOIN futuresmarket f1 ON i2.futuresmarketid=f1.futuresmarketid AND f1.recordstatus=1 WHERE a1.assetid=" + assetId.ToString();
			query += string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate);


			cmdSQLRead = new SQLiteCommand(query, dbCoreCon);
			SQLiteDataReader sqlResults = cmdSQLRead.ExecuteReader();
			// Read the returned item.  Must be called before trying to access values.
			if (sqlResults.Read())
			{
				// Column 0 (assettypeid) goes to assettype and column 5 (assetbasetypeid) goes to
				// assetypeId. The switch below uses the base type.
				assettype = sqlResults.GetInt32(0);
				sqlResults.GetInt32(1);
				currency = sqlResults.GetString(2);
				if (!sqlResults.IsDBNull(3))
				{
					lastquoted = DateTime.FromOADate(sqlResults.GetDouble(3));
				}
				else
				{
					lastquoted = (DateTime?)null;
				}
				exchange = sqlResults.GetString(4);
				assetypeId = sqlResults.GetInt32(5);
				industry = sqlResults.GetString(6);
				industrygrp = sqlResults.GetString(7);
				if (!sqlResults.IsDBNull(8))
				{
					ticksize = sqlResults.GetDouble(8);
				}
				if (!sqlResults.IsDBNull(9))
				{
					lowestticksize = sqlResults.GetDouble(9);
				}
				if (!sqlResults.IsDBNull(10))
				{
					initialmargin = sqlResults.GetInt32(10);
				}
				if (!sqlResults.IsDBNull(11))
				{
					tickvalue = sqlResults.GetDouble(11);
				}
			}
			// Close the connection when done with it.
			sqlResults.Close();


			// Deal with some exceptions when determining asset type
			if (DbName == "asxeto")
			{
				// The ETOs are classified as options by normal means but come back as derivatives when the 
				// underlying is not in the db
				if ((assettype == 91) || (assettype == 93))
				{
					result.Add("Option/Put");
				}
				else 
				{
                    result.Add("Option/Call");
				}
			}
			else if ((assettype == 989) || (assettype == 990) ||(assettype == 997) || (assettype == 998) || (assettype == 999))
			{
				result.Add("Index");
			}
			else if (assettype == 996)
			{
				result.Add("InterestRate");
			}
			else switch (assetypeId)
			{
				case 1:
					result.Add("Stock");
					break;
				case 2:
					// Could be option
					result.Add("Future");
    					break;
				case 3:
					result.Add("Index");
					break;
				case 4:
					// Could be forward or swap
					result.Add("Forex");
					break;
				case 5:
					// Could be option
					result.Add("InterestRate");
					break;
				case 6:
					result.Add("Stock");
					break;
				default:
					result.Add("Stock");
					break;
			}

			result.Add(currency);
			// en-us fixes '.' as the decimal separator and the date layout, whatever the current
			// culture is.
			CultureInfo culti = CultureInfo.GetCultureInfo("en-us");
			if (!lastquoted.HasValue)
			{
				result.Add("");
			}
			else
			{
				result.Add(lastquoted.Value.ToString(culti));
			}
			result.Add(industry);
			result.Add(industrygrp);
			result.Add(exchange);
			result.Add(ticksize.ToString(culti));
			result.Add(lowestticksize.ToString(culti));
			result.Add(initialmargin.ToString(culti));
			result.Add(tickvalue.ToString(culti));
			return result;  // Return a list of strings
		}

		internal ValueTuple<OperationResult, string> GetBusinessSummaryLastUpdate(int assetId)
		{
			string result = null;

			if (!getASharedLock())
			{
				AppendToDBLog("GetBusinessSummaryLastUpdate: Unable to obtain read lock on database " + DbName);
				return new ValueTuple<OperationResult, string>(OperationResult.DatabaseNotAvailableTemporary, result);
			}

			// Search the database for this assetId.  The following code is easier to read.
			SQLiteCommand cmdSQLRead = new SQLiteCommand("SELECT bslastupdated FROM assetfundamental WHERE assetid=" + assetId.ToString() + " AND recordstatus=1", dbCoreCon);
			// Execute the command and retrieve an iterator over results
			SQLiteDataReader sqlResults = null;
			bool bFound = false;
			bool isNA = false;
			try
			{
				sqlResults = cmdSQLRead.ExecuteReader();
				if (sqlResults.Read())
				{
					bFound = true;
					if (sqlResults.IsDBNull(0))
					{
						isNA = true;
					}
					else
					{
						result = sqlResults.GetString(0);
					}
				}
				sqlResults.Close();
			}
			catch
			{
				if (sqlResults != null)
				{
					sqlResults.Close();
				}
				releaseLock();
				return new ValueTuple<OperationResult, string>(OperationResult.ErrorAccessingItem, result);
			}
			releaseLock();
			// An empty string is treated like null. Because result is also null when no row is
			// read, a missing row gives Warning as well.
			if ((result == null) || (result.Length == 0))
			{
				isNA = true;
				result = null;
			}

			if (isNA)
			{
				OperationResult opResult = OperationResult.Warning;
				opResult.ErrorMessage = "No business summary exists for this security";
				return new ValueTuple<OperationResult, string>(opResult, result);
			}
			else if (bFound)
			{
				return new ValueTuple<OperationResult, string>(OperationResult.Success, result);
			}
			else
			{
				return new ValueTuple<OperationResult, string>(OperationResult.ErrorAccessingItem, result);
			}
		}
    }
}
