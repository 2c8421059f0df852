/*
 * Reads futures-market attributes (tick size, margin, point value, names, symbols) and asset
 * fundamentals (business and financial summary, website, domicile, second-last quoted date) from
 * the SQLite connection dbCoreCon. Each method that runs a query first takes a shared lock with
 * getASharedLock, reads through NGTable or a SQLiteDataReader, closes it, releases the lock, and
 * returns a tuple of an OperationResult and the value. Failures become OperationResult codes
 * instead of exceptions. The futures lookups only query when DbName is "future" or "contfuture".
 * GetFuturesMarketSessionNamePRELOADED instead answers from the
 * futuresMarketSessionsNameassetIdPars dictionary, which it fills in one query.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Pelsalia.Tools;

// ------------------------
// new DataAccess layer
// ------------------------
namespace EllaRel.DataAccess
{
    public partial class DBBase
    {
        /// <summary>
        /// Looks up the lowest-ever tick size for a symbol that may be either a futures market code
        /// or an issuer code. Returns 0 when nothing matches, 0.01 for databases other than the two
        /// futures ones, and DatabaseNotAvailable or ErrorAccessingItem on lock or query failure.
        /// </summary>
        internal (OperationResult result, double lowestevertick) GetFuturesMarketLowestEverTickSize(string marketsymbol)
        {
            // Stays 0 when the query finds no row, so callers cannot tell "no such market" from a
            // stored tick of zero by value alone.
            double result = 0;
            // Every later exit releases the lock exactly once. This early return skips releaseLock
            // because no lock was taken.
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketLowestEverTickSize: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, result);
            }
            else
            {
                try
                {
                    // Only the futures databases have the futuresmarket tables. Any other DbName
                    // skips the query and gets the fixed tick below.
                    if ((DbName == "future") || (DbName == "contfuture"))
                    {
                        // The first branch matches the symbol as a market code, the second as an
                        // issuer code joined through issuerfuturesdetail. LIMIT applies to the
                        // whole UNION, so at most one value comes back. UNION also drops
                        // duplicates, so a symbol that hits the same market both ways gives a
                        // single row.
                        SQLiteCommand cmd = new SQLiteCommand("SELECT f1.lowesteverticksize FROM  futuresmarket f1 " +
                            "WHERE f1.code=@symbol AND f1.recordstatus=1 " +
                            "UNION SELECT f1.lowesteverticksize FROM issuer i2,issuerfuturesdetail i1,futuresmarket f1 " +
                            "WHERE i2.issuercode=@symbol " +
                            "AND i2.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND i2.recordstatus=1 " +
                            "AND i1.recordstatus=1 AND f1.recordstatus=1 LIMIT 1", dbCoreCon);
                        // A null symbol is bound as an empty string, so it behaves like a lookup
                        // of an empty code rather than binding NULL.
                        cmd.Parameters.AddWithValue("@symbol", marketsymbol ?? "");
                        NGTable q = new NGTable(cmd);
                        
                        // EOF right after opening means no row matched, and the default of 0 is
                        // returned with Success.
                        if (!q.EOF)
                        {
                            result = q.FieldAsDouble(0);
                        }
                        q.Close();
                    }
                    else
                    {
                        // Non-futures databases get a fixed tick of one hundredth, for example a
                        // price step from 10.00 to 10.01.
                        result = 0.01;
                    }
                }
                catch
                {
                    // On any exception the value is reset to 0 and the lock is released here,
                    // because the shared releaseLock below is skipped by the return.
                    result = 0;
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, result);
                }
            }
            // Single release point for both the matched and the unmatched path.
            releaseLock();
            return (OperationResult.Success, result);
        }


        /// <summary>
        /// Reads the initial margin of the futures market an asset belongs to, going asset to
        /// issuerfuturesdetail to futuresmarket. Returns 0 when there is no match or the database
        /// is not a futures one, with Success in both cases.
        /// </summary>
        internal (OperationResult result,double margin) GetFuturesMargin(int assetId)
        {
            double result = 0;

            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMargin: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, result);
            }
            else
            {
                try
                {
                    //check if we're able to access the database
                    if ((DbName == "future") || (DbName == "contfuture"))
                    {
                        // assetId is an int, so concatenating it inserts only its decimal digits,
                        // for example 42 gives "a1.assetid=42". All three joined rows must have
                        // recordstatus 1 to match.
                        NGTable q = new NGTable(new SQLiteCommand("SELECT f1.initialmargin " +
                            "FROM asset a1,issuerfuturesdetail i1,futuresmarket f1 WHERE a1.assetid=" + assetId + " AND a1.issuerid=i1.issuerid " +
                            "AND i1.futuresmarketid=f1.futuresmarketid AND a1.recordstatus=1 " +
                            "AND i1.recordstatus=1 AND f1.recordstatus=1 LIMIT 1", dbCoreCon));
                        // No row leaves the margin at 0.
                        if (!q.EOF)
                        {
                            result = q.FieldAsDouble(0);
                        }
                        q.Close();
                    }
                }
                catch
                {
                    // The lock is released before this early return because the common releaseLock
                    // below is not reached.
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, result);
                }
            }
            releaseLock();
            return (OperationResult.Success, result);
        }



        /// <summary>
        /// Reads the initial margin by market code or issuer code, using the same two-branch UNION
        /// as the tick-size lookup. Unlike the asset-based version, a query failure is reported as
        /// AccessDenied with 0.
        /// </summary>
        internal (OperationResult result, double marketsector) GetFuturesMarketMargin(string marketsymbol)
        {
            double result = 0;

            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketMargin: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, result);
            }
            else
            {
                try
                {
                    //check if we're able to access the database
                    if ((DbName == "future") || (DbName == "contfuture"))
                    {
                        // LIMIT 1 covers the whole UNION, so the result is at most one margin even
                        // if the symbol matches in both branches.
                        SQLiteCommand cmd = new SQLiteCommand("SELECT f1.initialmargin FROM futuresmarket f1 WHERE f1.code = @symbol" +
                                                " AND f1.recordstatus = 1 " +
                                                " UNION  SELECT f1.initialmargin FROM issuerfuturesdetail i1, issuer i2," +
                                                "futuresmarket f1 WHERE i2.issuercode = @symbol" +
                                                " AND i2.issuerid = i1.issuerid AND i1.futuresmarketid = f1.futuresmarketid AND i2.recordstatus = 1 " +
                                                "AND i1.recordstatus = 1 AND f1.recordstatus = 1 LIMIT 1 ", dbCoreCon);
                        // A null symbol becomes an empty string before binding.
                        cmd.Parameters.AddWithValue("@symbol", marketsymbol ?? "");
                        NGTable q = new NGTable(cmd);
                        if (!q.EOF)
                        {
                            result = q.FieldAsDouble(0);
                        }
                        q.Close();
                    }
                }
                catch
                {
                    // The lock is released here because the return bypasses the shared release.
                    releaseLock();
                    return (OperationResult.AccessDenied, 0);
                }
            }
            releaseLock();
            return (OperationResult.Success, result);
        }


        /// <summary>
        /// Reads the point value by market code or issuer code. The default is 1, not 0, so a
        /// missing market still yields 1 with Success.
        /// </summary>
        internal (OperationResult result, double pointvalue) GetFuturesMarketPointValue(string marketsymbol)
        {
            // 1 is returned for no match, for a non-futures database, and on a failed lock.
            double result = 1;

            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketPointValue: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, result);
            }
            else
            {
                try
                {
                    //check if we're able to access the database
                    if ((DbName == "future") || (DbName == "contfuture"))
                    {
                        // Like the other symbol lookups, the issuer branch here filters on
                        // i2.recordstatus, so inactive issuers do not match.
                        SQLiteCommand cmd = new SQLiteCommand("SELECT f1.pointvalue " +
                            "FROM futuresmarket f1 WHERE f1.code=@symbol AND f1.recordstatus=1 " +
                            "UNION SELECT f1.pointvalue FROM issuer i2,issuerfuturesdetail i1,futuresmarket f1 WHERE i2.issuercode=@symbol" +
                            " AND i2.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND i2.recordstatus=1 AND i1.recordstatus=1 AND f1.recordstatus=1 LIMIT 1", dbCoreCon);
                        // A null symbol is looked up as an empty string.
                        cmd.Parameters.AddWithValue("@symbol", marketsymbol ?? "");
                        NGTable q = new NGTable(cmd);
                        // No row keeps the default of 1.
                        if (!q.EOF)
                        {
                            result = q.FieldAsDouble(0);
                        }
                        q.Close();
                    }
                }
                catch
                {
                    // The returned value is result as it stood when the exception was raised,
                    // normally still the default 1.
                    releaseLock();
                    return (OperationResult.AccessDenied, result);
                }
            }
            releaseLock();
            return (OperationResult.Success, result);
        }




        /// <summary>
        /// Asset-based point value, joining asset to issuerfuturesdetail to futuresmarket. It
        /// returns 1 when nothing matches, the same default as the symbol-based lookup.
        /// </summary>
        internal (OperationResult result, double pointvalue) GetPointValue(int assetId)
        {
            double result = 1;
            if (!getASharedLock())
            {
                AppendToDBLog("GetPointValue: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, result);
            }
            else
            {
                try
                {
                    //check if we're able to access the database
                    if ((DbName == "future") || (DbName == "contfuture"))
                    {
                        // The asset id is embedded as digits. The market is found through the
                        // asset's issuer, and every linked row must be active (recordstatus 1).
                        NGTable q = new NGTable(new SQLiteCommand("SELECT f1.pointvalue " +
                            "FROM asset a1,issuerfuturesdetail i1,futuresmarket f1 WHERE a1.assetid=" + assetId + " AND a1.issuerid=i1.issuerid " +
                            "AND i1.futuresmarketid=f1.futuresmarketid AND a1.recordstatus=1 " +
                            "AND i1.recordstatus=1 AND f1.recordstatus=1 LIMIT 1", dbCoreCon));
                        // Without a row the point value stays at 1.
                        if (!q.EOF)
                        {
                            result = q.FieldAsDouble(0);
                        }
                        q.Close();
                    }
                }
                catch
                {
                    // Release here because this return skips the common release.
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, result);
                }
            }
            releaseLock();
            return (OperationResult.Success, result);
        }
        /// <summary>
        /// Get BusinessSummary
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        internal (OperationResult result, string busSummary) GetBusinessSummary(int assetId)
        {
            // Stays null until a non-NULL column is read. The post-processing below turns null or
            // empty into "n/a".
            string result = null;

            if (!getASharedLock())
            {
                AppendToDBLog("GetBusinessSummary: Unable to obtain read lock on database " + DbName);
                // A lock failure is reported as DatabaseNotAvailableTemporary, unlike the futures
                // numeric lookups, which use DatabaseNotAvailable.
                return (OperationResult.DatabaseNotAvailableTemporary, result);
            }
            else
            {
                // recordatall records that a row existed, and nullvalue records that its column
                // was NULL or empty. Together they choose the OperationResult returned.
                bool recordatall = false;
                bool nullvalue = false;

                // The reader is in a try block, so an exception here closes it and releases the
                // shared lock.
                SQLiteDataReader c = null;
                try
                {
                    // Only active (recordstatus 1) assetfundamental rows are read, and only the
                    // first row returned is used.
                    c = new SQLiteCommand("SELECT businesssummary FROM assetfundamental WHERE " +
                        "assetid=" + assetId + " AND recordstatus=1", dbCoreCon).ExecuteReader();
                    if (c.Read())
                    {
                        recordatall = true;
                        // A NULL column marks nullvalue, and result stays null.
                        if (c.IsDBNull(0))
                        {
                            nullvalue = true;
                        }
                        else
                        {
                            result = c.GetString(0);
                        }
                    }
                }
                catch
                {
                    // c can still be null if ExecuteReader threw, hence the null-conditional
                    // close.
                    c?.Close();
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, null);
                }
                // Reached only when no exception was thrown, so c was assigned by ExecuteReader.
                c.Close();
                // Catches three cases: no row (result still null), a NULL column, and an empty
                // string. For example, an asset with no fundamentals row ends here with result
                // "n/a" and a Warning.
                if ((result == null) || (result.Length == 0))
                {
                    nullvalue = true;
                    result = "n/a";
                }
                // The lock is released before building the result, since the rest works only on
                // local values.
                releaseLock();
                if (nullvalue)
                {
                    // no record in database
                    OperationResult r = OperationResult.Warning;
                    // The message tells the caller which field was missing, while result carries
                    // "n/a" for display.
                    r.ErrorMessage = "No business summary exists for this security";
                    return (r, result);
                }
                else
                {
                    if (recordatall)
                    {
                        return (OperationResult.Success, result);
                    }
                    else
                    {
                        // could not find record in database
                        return (OperationResult.ErrorAccessingItem, result);
                    }
                }
            }
        }

        /// <summary>
        /// Get FinancialSummary
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        internal (OperationResult result, string finSummary) GetFinancialSummary(int assetId)
        {
            // Same flow as GetBusinessSummary, reading the financialsummary column: a missing row,
            // NULL or empty text gives a Warning with "n/a", and text gives Success.
            string result = null;
            if (!getASharedLock())
            {
                AppendToDBLog("GetFinancialSummary: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, result);
            }
            else
            {
                bool recordatall = false;
                bool nullvalue = false;
                SQLiteDataReader c = null;
                // The reader is opened inside the try so a failing query is caught, closed if it
                // exists, and the lock released.
                try
                {
                    c = new SQLiteCommand("SELECT financialsummary FROM assetfundamental WHERE " +
                        "assetid=" + assetId + " AND recordstatus=1", dbCoreCon).ExecuteReader();
                    if (c.Read())
                    {
                        recordatall = true;
                        if (c.IsDBNull(0))
                        {
                            nullvalue = true;
                        }
                        else
                        {
                            result = c.GetString(0);
                        }
                    }
                }
                catch
                {
                    c?.Close();
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, null);
                }
                c.Close();
                // Released before post-processing because nothing after this touches the database.
                releaseLock();
                // A missing row leaves result null, so it also ends as "n/a" with a Warning here.
                if ((result == null) || (result.Length == 0))
                {
                    nullvalue = true;
                    result = "n/a";
                }
                if ((result == null) || (result.Length == 0))
                {
                    nullvalue = true;
                    result = "n/a";
                }
                if (nullvalue)
                {
                    // no record in database
                    OperationResult r = OperationResult.Warning;
                    r.ErrorMessage = "No financial summary exists for this security";
                    return (r, result);
                }
                else
                {
                    if (recordatall)
                    {
                        return (OperationResult.Success, result);
                    }
                    else
                    {
                        // could not find record in database
                        return (OperationResult.ErrorAccessingItem, result);
                    }
                }
            }
        }

        /// <summary>
        /// Get Website
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        internal (OperationResult result, string assetWebsite) GetWebSite(int assetId)
        {
            // Reads the asset's website column. A missing or empty value gives a Warning with
            // "n/a", and a found value gives Success.
            string result = null;

            if (!getASharedLock())
            {
                AppendToDBLog("GetWebSite: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, result);
            }
            else
            {
                SQLiteDataReader c = null;
                bool recordatall = false;
                bool nullvalue = false;
                try
                {
                    // The SQL drops NULL websites and rows whose pcode has no bit in common with
                    // APIHelper.LastUpdate. SQLite binds & tighter than >, so with a mask of 4 a
                    // pcode of 6 passes (6&4=4) and a pcode of 2 is dropped (2&4=0).
                    c = new SQLiteCommand("SELECT website FROM asset WHERE " +
                                  "assetid=" + assetId + " AND website IS NOT NULL AND recordstatus=1" +
                                  string.Format(" AND (pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon).ExecuteReader();
                    // Since NULL websites are filtered in SQL, a row read here normally carries
                    // text, possibly empty.
                    if (c.Read())
                    {
                        recordatall = true;
                        if (c.IsDBNull(0))
                        {
                            nullvalue = true;
                        }
                        else
                        {
                            result = c.GetString(0);
                        }
                    }
                }
                catch
                {
                    c?.Close();
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, null);
                }
                c.Close();
                releaseLock();
                // An empty string or an absent row both become "n/a" and mark nullvalue.
                if ((result == null) || (result.Length == 0))
                {
                    nullvalue = true;
                    result = "n/a";
                }
                if ((result == null) || (result.Length == 0))
                {
                    nullvalue = true;
                    result = "n/a";
                }
                if (nullvalue)
                {
                    // no record in database
                    OperationResult r = OperationResult.Warning;
                    r.ErrorMessage = "No web site exists for this security";
                    return (r, result);
                }
                else
                {
                    if (recordatall)
                    {
                        return (OperationResult.Success, result);
                    }
                    else
                    {
                        // could not find record in database
                        return (OperationResult.ErrorAccessingItem, result);
                    }
                }
            }
        }



        /// <summary>
        /// Returns the long market name for a market code or issuer code. Any exception is
        /// swallowed, so a failed query, no match, or a non-futures database all end as
        /// AccessDenied with null.
        /// </summary>
        internal (OperationResult result, string futuresMarketName) GetFuturesMarketName(string futuresmarketsymbol)
        {
            string result = null;

            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketName: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, result);
            }
            else
            {
                try
                {
                    //check if we're able to access the database
                    if ((DbName == "future") || (DbName == "contfuture"))
                    {
                        // Same two-branch UNION as the numeric symbol lookups, returning
                        // alvolixlongname. LIMIT 1 keeps at most one name.
                        SQLiteCommand cmd = new SQLiteCommand("SELECT f1.alvolixlongname " +
                            "FROM futuresmarket f1 WHERE f1.code=@symbol AND f1.recordstatus=1 " +
                            "UNION SELECT f1.alvolixlongname FROM futuresmarket f1,issuerfuturesdetail i1,issuer i2 WHERE " +
                            "i2.issuercode=@symbol AND " +
                            "i2.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND i2.recordstatus=1 AND " +
                            "i1.recordstatus=1 AND f1.recordstatus=1 LIMIT 1", dbCoreCon);
                        // A null symbol is looked up as an empty string.
                        cmd.Parameters.AddWithValue("@symbol", futuresmarketsymbol ?? "");
                        NGTable q = new NGTable(cmd);
                        if (!q.EOF)
                        {
                            result = q.FieldAsString(0);
                        }
                        q.Close();
                    }
                }
                catch
                {
                }
            }
            // Reached after success or a swallowed exception. It runs only when the lock was
            // actually obtained, since a lock failure returns earlier.
            releaseLock();
            // A null result covers every failure mode, so the caller gets AccessDenied without
            // knowing which one occurred.
            if (result == null)
            {
                return (OperationResult.AccessDenied, result);
            }
            else
            {
                return (OperationResult.Success, result);
            }
        }

        /// <summary>
        /// Asset-based overload: finds the long market name through the asset's issuer link.
        /// Exceptions are swallowed, and no result gives ErrorAccessingItem with null.
        /// </summary>
        internal (OperationResult result, string futuresMarketName) GetFuturesMarketName(int assetId)
        {
            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketName: Unable to obtain read lock on database " + DbName);
                // On lock failure this overload returns an empty string rather than null, unlike
                // its success-path failure case.
                return (OperationResult.DatabaseNotAvailableTemporary, "");
            }

            string result = null;

            //check if we're able to access the database
            if ((DbName == "future") || (DbName == "contfuture"))
            {
                try
                {
                    // There is no LIMIT, but only the first row is read, so if several active
                    // links exist the name is whichever row SQLite returns first.
                    NGTable q = new NGTable(new SQLiteCommand("SELECT f1.alvolixlongname FROM futuresmarket f1,issuerfuturesdetail i1,asset a1 WHERE " +
                        "a1.assetid=" + assetId + " AND a1.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND a1.recordstatus=1 " +
                        "AND i1.recordstatus=1 AND f1.recordstatus=1", dbCoreCon));
                    if (!q.EOF)
                    {
                        result = q.FieldAsString(0);
                    }
                    q.Close();
                }
                catch
                {
                }
            }
            releaseLock();
            if (result == null)
            {
                return (OperationResult.ErrorAccessingItem, result);
            }
            else
            {
                return (OperationResult.Success, result);
            }
        }


        /// <summary>
        /// Lists the asset codes belonging to one issuer (session) code, sorted by code. An empty
        /// list is reported as AccessDenied, so callers get Success only with at least one code.
        /// </summary>
        internal (OperationResult result, List<string> futuresSymbols) GetFuturesMarketSessionContracts(string session_symbol)
        {
            List<string> result = new List<string>();
            //check if we're able to access the database
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketSessionContracts: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, result);
            }

            try
            {
                // Only the "future" database is queried. For "contfuture" or any other name the
                // list stays empty and the method returns AccessDenied.
                if (DbName == "future")
                {
                    // Assets are tied to the issuer through issuerid, and only active assets whose
                    // pcode shares a bit with APIHelper.LastUpdate are listed, ordered by a1.code.
                    SQLiteCommand cmd = new SQLiteCommand("SELECT a1.code FROM futuresmarket f1,issuerfuturesdetail i1,issuer i2,asset a1 WHERE " +
                        "i2.issuercode=@symbol AND " +
                        "i2.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND i2.recordstatus=1 AND " +
                        "i1.recordstatus=1 AND a1.issuerid=i1.issuerid AND f1.recordstatus=1 AND a1.recordstatus=1 " +
                        string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate) +
                        " ORDER BY a1.code", dbCoreCon);
                    cmd.Parameters.AddWithValue("@symbol", session_symbol ?? "");
                    NGTable q = new NGTable(cmd);
                    // NGTable is advanced with Next until EOF, adding one code per row in query
                    // order.
                    while (!q.EOF)
                    {
                        result.Add(q.FieldAsString(0));
                        q.Next();
                    }
                    q.Close();
                }
            }
            catch
            {
                // The lock is released before the early return. The list returned may hold codes
                // read before the failure.
                releaseLock();

                return (OperationResult.AccessDenied, result);
            }
            releaseLock();
            // Zero codes, whether from no match, a non-"future" database or an empty table, is
            // reported as AccessDenied.
            if (result.Count == 0)
                return (OperationResult.AccessDenied, result);
            else
                return (OperationResult.Success, result);
        }



        /// <summary>
        /// Lists each distinct futures market code that has at least one asset passing the pcode
        /// mask, sorted by code. An empty list is reported as AccessDenied.
        /// </summary>
        internal (OperationResult result, List<string> futuresSymbols) GetFuturesMarketSymbols()
        {
            List<string> result = new List<string>();

            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketSymbols: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, result);
            }
            try
            {
                //check if we're able to access the database
                if ((DbName == "future") || (DbName == "contfuture"))
                {
                    // DISTINCT collapses the many asset rows per market into one code. The join
                    // through asset exists only to apply the pcode filter.
                    NGTable q = new NGTable(new SQLiteCommand("SELECT DISTINCT f1.code " +
                        "FROM futuresmarket f1,issuerfuturesdetail i1,issuer i2,asset a1 WHERE " +
                        "i2.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND i2.recordstatus=1 AND " +
                        "i1.recordstatus=1 AND a1.issuerid=i1.issuerid AND f1.recordstatus=1 " +
                        string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate) +
                        " ORDER BY f1.code", dbCoreCon));
                    while (!q.EOF)
                    {
                        result.Add(q.FieldAsString(0));
                        q.Next();
                    }
                    q.Close();
                }
            }
            catch
            {
                releaseLock();
                return (OperationResult.AccessDenied, result);
            }
            releaseLock();
            // An empty list means no qualifying market, and it is returned with AccessDenied.
            if (result.Count == 0)
                return (OperationResult.AccessDenied, result);
            else
                return (OperationResult.Success, result);
        }



        /// <summary>
        /// Lists each distinct issuer (session) code that has assets passing the pcode mask, sorted
        /// by code. Every failure path returns a new empty list rather than a partly filled one.
        /// </summary>
        internal (OperationResult result, List<string> sessionsymbols) GetFuturesMarketSessionSymbols()
        {
            //atomic
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketSessionSymbols: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailable, new List<string>());
            }
            List<string> result = new List<string>();
            try
            {
                //check if we're able to access the database
                if ((DbName == "future") || (DbName == "contfuture"))
                {
                    // Same joins as GetFuturesMarketSymbols, but returns i2.issuercode, so one
                    // market with several issuers gives several entries.
                    NGTable q = new NGTable(new SQLiteCommand("SELECT DISTINCT i2.issuercode " +
                        "FROM futuresmarket f1,issuerfuturesdetail i1,issuer i2,asset a1 WHERE " +
                        "i2.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND i2.recordstatus=1 AND " +
                        "i1.recordstatus=1 AND a1.issuerid=i1.issuerid AND f1.recordstatus=1 " +
                        string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate) +
                        " ORDER BY i2.issuercode", dbCoreCon));

                    while (!q.EOF)
                    {
                        result.Add(q.FieldAsString(0));
                        q.Next();
                    }
                    q.Close();
                }
            }
            catch
            {
                releaseLock();
                // A fresh empty list is returned so that codes read before the exception are not
                // passed back.
                return (OperationResult.AccessDenied, new List<string>());
            }
            releaseLock();
            if (result.Count == 0)
                return (OperationResult.AccessDenied, new List<string>());
            else
                return (OperationResult.Success, result);
        }


        /// <summary>
        /// Returns the issuer name for an issuer code that is linked to an active futures market.
        /// Exceptions are swallowed, and any miss yields AccessDenied with null.
        /// </summary>
        internal (OperationResult result, string symbol) GetFuturesMarketSessionName(string futuresmarketsessionsymbol)
        {
            string result = null;

            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketSessionName: Unable to obtain read lock on database " + DbName);
                // Unlike the other lookups, a lock failure here is reported as AccessDenied, the
                // same code as a missing name.
                return (OperationResult.AccessDenied, null);
            }
            else
            {
                try
                {
                    //check if we're able to access the database
                    if ((DbName == "future") || (DbName == "contfuture"))
                    {
                        // The symbol must match issuer.issuercode. Market codes do not match here,
                        // unlike the UNION lookups above.
                        SQLiteCommand cmd = new SQLiteCommand("SELECT i2.issuername FROM futuresmarket f1,issuerfuturesdetail i1,issuer i2 WHERE " +
                            "i2.issuercode=@symbol AND " +
                            "i2.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND i2.recordstatus=1 AND " +
                            "i1.recordstatus=1 AND f1.recordstatus=1 LIMIT 1", dbCoreCon);
                        cmd.Parameters.AddWithValue("@symbol", futuresmarketsessionsymbol ?? "");
                        NGTable q = new NGTable(cmd);
                        if (!q.EOF)
                        {
                            result = q.FieldAsString(0);
                        }
                        q.Close();
                    }
                }
                catch
                {
                }
            }
            releaseLock();
            if (result == null)
            {
                return (OperationResult.AccessDenied, null);
            }
            else
            {
                return (OperationResult.Success, result);
            }
        }
        /// <summary>
        /// Answers the session (issuer) name for an asset from a dictionary filled by one bulk
        /// query. The lock is held only while that query runs, so repeated lookups never lock.
        /// </summary>
        internal (OperationResult result, string symbol) GetFuturesMarketSessionNamePRELOADED(int assetId, bool doRefresh = false)
        {
            string result = null;

            //check if we're able to access the database
            if ((DbName == "future") || (DbName == "contfuture"))
            {
                // The dictionary is created on first use. It lives on the instance, so the filled
                // cache is shared by all later calls.
                if (futuresMarketSessionsNameassetIdPars == null)
                {
                    futuresMarketSessionsNameassetIdPars = new Dictionary<int, string>();
                }
                // Reloads when the cache is empty or doRefresh is set. Because a load that finds
                // no rows leaves Count at 0, every call then reloads until rows exist.
                if ((futuresMarketSessionsNameassetIdPars.Count == 0) | doRefresh)
                {
                    //preload everything
                    // obtain a read (shared) lock
                    if (!getASharedLock())
                    {
                        AppendToDBLog("GetFuturesMarketSessionNamePRELOADED: Unable to obtain read lock on database " + DbName);
                        return (OperationResult.DatabaseNotAvailableTemporary, null);
                    }
                    try
                    {
                        //check if we're able to access the databse
                        NGTable q = new NGTable(new SQLiteCommand("SELECT a1.assetid, i2.issuername FROM futuresmarket f1,issuerfuturesdetail i1,asset a1,issuer i2 WHERE " +
                            "i1.issuerid=i2.issuerid AND a1.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND a1.recordstatus=1 " +
                            "AND i1.recordstatus=1 AND f1.recordstatus=1" + string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon));
                        while (!q.EOF)
                        {
                            // Keyed by asset id. If an asset appears on several rows, the later
                            // row's name overwrites the earlier one.
                            futuresMarketSessionsNameassetIdPars[q.FieldAsInteger(0)] = q.FieldAsString(1);
                            q.Next();
                        }
                        q.Close();
                    }
                    catch
                    {
                        // there is something wrong with the database
                        // continue...
                        futuresMarketSessionsNameassetIdPars.Clear();
                    }
                    // Released after both a full load and a failed one. The catch above clears the
                    // cache, so a later call retries the load.
                    releaseLock();
                }
                // A missing asset leaves result null, which becomes AccessDenied below. The same
                // happens for a non-futures database, where the cache is never touched.
                if (!futuresMarketSessionsNameassetIdPars.TryGetValue(assetId, out result))
                {
                    result = null;
                }
            }
            if (result == null)
            {
                return (OperationResult.AccessDenied, result);
            }
            else
            {
                return (OperationResult.Success, result);
            }
        }
        /// <summary>
        /// Per-asset, uncached version of the session-name lookup. It queries issuername directly
        /// for one asset, applying the same joins and pcode mask as the preloaded version.
        /// </summary>
        internal (OperationResult result, string symbol) GetFuturesMarketSessionName(int assetId)
        {
            string result = null;

            //atomic... 
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketSessionName: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, null);
            }

            //check if we're able to access the database
            if ((DbName == "future") || (DbName == "contfuture"))
            {
                try
                {
                    // The asset id is embedded as digits, and the pcode mask limits the result to
                    // assets flagged for APIHelper.LastUpdate. Only the first row is read.
                    NGTable q = new NGTable(new SQLiteCommand("SELECT i2.issuername FROM futuresmarket f1,issuerfuturesdetail i1,asset a1,issuer i2 WHERE " +
                        "a1.assetid=" + assetId + " AND i1.issuerid=i2.issuerid AND a1.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND a1.recordstatus=1 " +
                        "AND i1.recordstatus=1 AND f1.recordstatus=1" + string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon));
                    if (!q.EOF)
                    {
                        result = q.FieldAsString(0);
                    }
                    q.Close();
                }
                catch
                {
                }
            }
            releaseLock();
            // Swallowed exceptions, no match and a non-futures database all arrive here as null
            // and return AccessDenied.
            if (result == null)
            {
                return (OperationResult.AccessDenied, result);
            }
            else
            {
                return (OperationResult.Success, result);
            }
        }




        /// <summary>
        /// Returns the futures market code for an asset, through its issuer's issuerfuturesdetail
        /// link, with the same active-row and pcode filters. Any miss gives AccessDenied with null.
        /// </summary>
        internal (OperationResult result, string symbol) GetFuturesMarketSymbol(int assetId)
        {
            string result = null;

            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketSymbol: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, result);
            }


            //check if we're able to access the database
            if ((DbName == "future") || (DbName == "contfuture"))
            {
                try
                {
                    // Only the first returned row is read, so one code is returned even if several
                    // links qualify.
                    NGTable q = new NGTable(new SQLiteCommand("SELECT f1.code FROM futuresmarket f1,issuerfuturesdetail i1,asset a1 WHERE " +
                        "a1.assetid=" + assetId + " AND a1.issuerid=i1.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND a1.recordstatus=1 " +
                        "AND i1.recordstatus=1 AND f1.recordstatus=1" + string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon));
                    if (!q.EOF)
                    {
                        result = q.FieldAsString(0);
                    }
                    q.Close();
                }
                catch
                {
                }
            }
            releaseLock();
            if (result == null)
            {
                return (OperationResult.AccessDenied, result);
            }
            else
            {
                return (OperationResult.Success, result);
            }
        }

        /// <summary>
        /// Returns the issuer (session) code for an asset. This is the reverse of
        /// GetFuturesMarketSessionContracts, which maps an issuer code to its asset codes.
        /// </summary>
        internal (OperationResult result, string symbol) GetFuturesMarketSessionSymbol(int assetId)
        {
            string result = null;

            //obtain a read (shared) lock
            if (!getASharedLock())
            {
                AppendToDBLog("GetFuturesMarketSessionSymbol: Unable to obtain read lock on database " + DbName);
                // Lock failure returns an empty string, while a failed lookup later returns null.
                return (OperationResult.DatabaseNotAvailableTemporary, "");
            }


            //check if we're able to access the database
            if ((DbName == "future") || (DbName == "contfuture"))
            {
                try
                {
                    // Joins asset, issuerfuturesdetail and issuer on issuerid. Only i2.issuercode
                    // is selected, and the futuresmarket join just requires an active market to
                    // exist.
                    NGTable q = new NGTable(new SQLiteCommand("SELECT i2.issuercode FROM futuresmarket f1,issuerfuturesdetail i1,asset a1,issuer i2 WHERE " +
                        "a1.assetid=" + assetId + " AND a1.issuerid=i1.issuerid AND i1.issuerid=i2.issuerid AND i1.futuresmarketid=f1.futuresmarketid AND a1.recordstatus=1 " +
                        "AND i1.recordstatus=1 AND f1.recordstatus=1" + string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon));
                    if (!q.EOF)
                    {
                        result = q.FieldAsString(0);
                    }
                    q.Close();
                }
                catch
                {
                }
            }
            releaseLock();
            if (result == null)
            {
                return (OperationResult.AccessDenied, result);
            }
            else
            {
                return (OperationResult.Success, result);
            }
        }


        /// <summary>
        /// Returns the country name for an asset's domicile. Unlike the summary lookups, a missing
        /// or empty value comes back as null with a Warning, not as "n/a".
        /// </summary>
        internal (OperationResult result, string domicile) GetDomicile(int assetId)
        {
            string result = null;

            if (!getASharedLock())
            {
                AppendToDBLog("GetDomicile: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, result);
            }
            else
            {
                SQLiteDataReader c = null;
                bool recordatall = false;
                bool nullvalue = false;
                try
                {
                    // asset.domicile is matched against country.countrycode3, and the asset must
                    // be active and pass the pcode mask. An unknown code gives no row.
                    c = new SQLiteCommand("SELECT c1.countryname FROM asset a1,country c1 WHERE " +
                                            "a1.assetid=" + assetId + " AND a1.domicile=c1.countrycode3 AND a1.recordstatus=1" +
                                            string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon).ExecuteReader();
                    if (c.Read())
                    {
                        recordatall = true;
                        if (c.IsDBNull(0))
                        {
                            nullvalue = true;
                        }
                        else
                        {
                            result = c.GetString(0);
                        }
                    }
                }
                catch
                {
                    c?.Close();
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, null);
                }
                c.Close();
                releaseLock();
                // No row, a NULL name and an empty name all end here as a null result with
                // nullvalue set.
                if ((result == null) || (result.Length == 0))
                {
                    nullvalue = true;
                    result = null;
                }
                if (nullvalue)
                {
                    // no record in database
                    OperationResult r = OperationResult.Warning;
                    r.ErrorMessage = "No domicile exists for this security";
                    return (r, result);
                }
                else
                {
                    if (recordatall)
                    {
                        return (OperationResult.Success, result);
                    }
                    else
                    {
                        // could not find record in database
                        return (OperationResult.ErrorAccessingItem, result);
                    }
                }
            }
        }




        /// <summary>
        /// Returns the asset's secondlastquoted value as a DateTime. DateTime.MaxValue is the
        /// marker for "no value", and it comes back with Success.
        /// </summary>
        internal (OperationResult result, DateTime date) GetSecondLastQuotedDate(int assetId)
        {
            // MaxValue is kept when no row qualifies, so callers must compare against it instead
            // of relying on the result code.
            DateTime result = DateTime.MaxValue;

            if (!getASharedLock())
            {
                AppendToDBLog("GetSecondLastQuotedDate: Unable to obtain read lock on database " + DbName);
                return (OperationResult.DatabaseNotAvailableTemporary, result);
            }
            else
            {
                SQLiteDataReader c = null;
                try
                {
                    // The query drops NULL values and assets failing the pcode mask. Recordstatus
                    // is not filtered, so the value is read regardless of status.
                    c = new SQLiteCommand("SELECT a1.secondlastquoted FROM asset a1 WHERE " +
                                            "a1.assetid=" + assetId + " AND a1.secondlastquoted IS NOT NULL" +
                                            string.Format(" AND (a1.pcode &{0}> 0)", APIHelper.LastUpdate), dbCoreCon).ExecuteReader();
                    if (c.Read())
                    {
                        // GetDouble requires the stored value to be numeric. Any read or
                        // conversion error is caught below as ErrorAccessingItem.
                        double x = c.GetDouble(0);
                        // The column is read as OLE Automation days, so any fractional part is
                        // kept as the time of day.
                        result = DateTime.FromOADate(x);
                    }
                }
                catch
                {
                    c?.Close();
                    releaseLock();
                    return (OperationResult.ErrorAccessingItem, result);
                }
                c.Close();
                releaseLock();
                // Success covers both a found date and the MaxValue marker.
                return (OperationResult.Success, result);
            }
        }
    }
}
