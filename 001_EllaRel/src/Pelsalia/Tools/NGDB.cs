/*
 * NGDB wraps one SQLite database file, and NGTable reads query results from it. The NGDB
 * constructor opens the connection in WAL mode and loads identifying fields from an optional
 * databaseinfo table. Any failure there writes a .bad marker file, and that marker makes later
 * opens of the same file throw at once. GetTable and GetCandidateTable return an NGTable already
 * on its first row; callers step with Next, read typed columns and must Close it. Close sets the
 * connection to null, after which Closed is true and calls that use the connection throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Data.SQLite;

namespace Pelsalia.Tools
{
    [Serializable()]
    public class NGDB : IDisposable
    {
        public string DatabaseFullName;
        public string DatabaseShortName;
        public SQLiteConnection dbCon;
        /// <summary>
        /// These defaults (9999, MinValue) stay when databaseinfo is missing or empty, or holds
        /// NULL in the matching column.
        /// </summary>
        public int DbId = 9999;
        public int DbOrder = 9999;
        public DateTime GenerationDate = DateTime.MinValue;
        public DateTime DbStartDate = DateTime.MinValue;
        /// <summary>
        /// BeginTransaction checks only this flag, and Commit and RollBack clear it.
        /// </summary>
        public bool InTransaction;
        public double LastUpdate;
        public SQLiteTransaction Transaction;

        public NGDB(string dbName)
        {
            // An in-memory name skips path resolution and directory creation.
            if (dbName.ToLower().CompareTo(":memory:") == 0)
            {
                DatabaseFullName = dbName;
                DatabaseShortName = dbName;
            }
            else
            {
                FileInfo dbiRoot = new FileInfo(dbName);
                DatabaseFullName = dbiRoot.FullName;
                // The short name is the file name with its extension text removed, so
                // "prices.ngdb" gives "prices".
                DatabaseShortName = dbiRoot.Name.Replace(dbiRoot.Extension, "");
                // The folder is created first so SQLite can create a new file inside a folder that
                // does not exist yet.
                Directory.CreateDirectory(dbiRoot.DirectoryName);
            }

            // A marker from an earlier failed open blocks every later attempt until the .bad file
            // is deleted.
            if (File.Exists(DatabaseFullName + ".bad"))
            {
                throw new SQLiteException("ngdb file has previously found to be corrupt and a .bad file exists");
            }

            // Paths containing core_ or core.ngdb must already exist; otherwise opening would
            // create an empty database in their place.
            if (DatabaseFullName.Contains(@"core_") ||
                DatabaseFullName.Contains(@"core.ngdb"))
            {
                if (!File.Exists(DatabaseFullName))
                {
                    throw new SQLiteException("ngdb file does not exist");
                }
            }

            Directory.GetCurrentDirectory();
            
            // Data Source uses dbName as passed, not DatabaseFullName.
            string cs =
                $"Data Source={dbName};version=3;PRAGMA journal_mode=WAL;";
            try
            {
                dbCon = new SQLiteConnection(cs);
                dbCon.Open();
                using (var cmd = new SQLiteCommand("PRAGMA journal_mode=WAL", dbCon))
                {
                    cmd.ExecuteNonQuery();
                }

                // Only the first row of databaseinfo is read, and a NULL column keeps the field's
                // default.
                if (ExistsTable("databaseinfo"))
                {
                    string sql = "SELECT dbid,dborder,generationdate,dbstartdate FROM databaseinfo";
                    var tb = GetTable(sql);
                    int? valN;
                    DateTime? valDate;

                    if (!tb.EOF)
                    {
                        valN = tb.FieldNAsInteger(0);
                        if (valN != null) DbId = (int)valN;
                        valN = tb.FieldNAsInteger(1);
                        if (valN != null) DbOrder = (int)valN;
                        valDate = tb.FieldNAsDateTime(2);
                        if (valDate != null) GenerationDate = (DateTime)valDate;
                        valDate = tb.FieldNAsDateTime(3);
                        if (valDate != null) DbStartDate = (DateTime)valDate;
                    }

                    tb.Close();
                }
            }
            catch (Exception)
            {
                // Any failure while opening or reading databaseinfo marks the file as bad. Errors
                // while creating the marker are ignored so that the exception below is still
                // raised.
                try
                {
                    using (File.Create(DatabaseFullName + ".bad"))
                    { }
                }
                catch
                { }

                if (dbCon != null)
                {
                    try
                    {
                        dbCon.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                dbCon = null;
                // The original exception is not passed on; callers see only this message.
                throw new SQLiteException("NGDB database is corrupt ... writing out bad file");

            }

        }

        public void Dispose()
        {
            Close();
            dbCon?.Dispose();
        }

        /// <summary>
        /// Runs Close if the object was never disposed. Close accepts a null or already closed
        /// connection.
        /// </summary>
        ~NGDB()
        {
            Close();
        }

        /// <summary>
        /// Doubles embedded single quotes and wraps the text as an SQL string literal, so it's
        /// becomes 'it''s'. A null input throws.
        /// </summary>
        public static string Quote(string input)
        {
            return $"'{input.Replace("'", "''")}'";
        }

        /// <summary>
        /// Maps each ResultCode to a fixed message. A value with no case, such as an integer cast
        /// outside the enum, returns an empty string.
        /// </summary>
        public static string GetMessageForError(ResultCode errorCode)
        {
            switch (errorCode)
            {
                case ResultCode.ABORT:
                    return "Callback routine requested an abort";
                case ResultCode.AUTH:
                    return "Authorization denied";
                case ResultCode.BUSY:
                    return "The database file is locked";
                case ResultCode.CANTOPEN:
                    return "Unable to open the database file";
                case ResultCode.CONSTRAINT:
                    return "Abort due to contraint violation";
                case ResultCode.CORRUPT:
                    return "The database disk image is malformed";
                case ResultCode.EMPTY:
                    return "(Internal Only) Database table is empty";
                case ResultCode.ERROR:
                    return "SQL error or missing database";
                case ResultCode.FULL:
                    return "Insertion failed because database is full";
                case ResultCode.INTERNAL:
                    return "An internal logic error in PelsaliaDB";
                case ResultCode.INTERRUPT:
                    return "Operation terminated by interrupt()";
                case ResultCode.IOERR:
                    return "Some kind of disk I/O error occurred";
                case ResultCode.LOCKED:
                    return "A table in the database is locked";
                case ResultCode.MISMATCH:
                    return "Data type mismatch";
                case ResultCode.MISUSE:
                    return "Library used incorrectly";
                case ResultCode.NOLFS:
                    return "Uses OS features not supported on host";
                case ResultCode.NOMEM:
                    return "A malloc() failed";
                case ResultCode.NOTFOUND:
                    return "(Internal Only) Table or record not found";
                case ResultCode.OK:
                    return "Successful result";
                case ResultCode.PERM:
                    return "Access permission denied";
                case ResultCode.PROTOCOL:
                    return "Database lock protocol error";
                case ResultCode.READONLY:
                    return "Attempt to write a readonly database";
                case ResultCode.SCHEMA:
                    return "The database schema changed";
                case ResultCode.TOOBIG:
                    return "Too much data for one row of a table";
                case ResultCode.DONE:
                    return "NAE: step has finished executing";
            }
            return "";
        }

        /// <summary>
        /// Errors from closing are swallowed and dbCon is set to null either way, so Close can run
        /// more than once and Closed is true afterwards.
        /// </summary>
        public void Close()
        {
            try
            {
                if (dbCon != null)
                {
                    dbCon.Close();
                }
            }
            catch
            { }
            dbCon = null;
        }

        public bool UpdateBlob(string sql, System.IO.MemoryStream blob)
        {
            throw new System.Exception("Not refactored");
        }

        public bool UpdateBlob(string sql, byte[] blob)
        {
            throw new System.Exception("Not refactored");
        }

        /// <summary>
        /// Needs an open connection; after Close, dbCon is null and this throws.
        /// </summary>
        public void ExecSQL(String sql)
        {
            using (SQLiteCommand cmd = dbCon.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The handler is detached once the command finishes, whether or not it succeeds.
        /// </summary>
        public void ExecProgressSQL(String sql, System.Data.SQLite.SQLiteUpdateEventHandler progHandler)
        {
            try
            {
                using (SQLiteCommand cmd = dbCon.CreateCommand())
                {
                    // The handler is attached before the command runs so that it receives the
                    // connection's update notifications for rows the statement inserts, updates or
                    // deletes.
                    dbCon.Update += progHandler;
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                dbCon.Update -= progHandler;
            }
        }

        /// <summary>
        /// The returned NGTable has already run the query and read the first row. The caller must
        /// Close it to release the reader and command.
        /// </summary>
        internal NGTable GetTable(string sSQL)
        {
            return new NGTable(dbCon, sSQL);
        }

        public bool ExistsTable(string tblName)
        {
            // Looks the name up in the schema's Tables collection through a DataTable filter.
            // Quotes are doubled so the filter expression stays valid, and a null name becomes an
            // empty literal.
            return (dbCon.GetSchema("Tables").Select("TABLE_NAME = '" + tblName?.Replace("'", "''") + "'")).Length != 0;
        }

        public bool ExistsColumn(string table, string column)
        {
            var dt = new DataTable();
            // The restrictions are catalog, schema, table and column, so only columns of the named
            // table come back.
            dt = dbCon.GetSchema("Columns", new[] { null, null, table, null });
            bool bols = false;

            for (int I = 0; I < dt.Rows.Count; I++)
            {
                // Only the schema side is lower-cased, so the column argument has to be passed in
                // lower case to match.
                if (((string)dt.Rows[I]["COLUMN_NAME"]).ToLower() == column)
                {
                    bols = true;
                }
            }
            return bols;
        }


        internal NGTable GetTable(SQLiteCommand dbCmd)
        {
            // Points the caller's command at this database. NGTable(SQLiteCommand) does not keep
            // the command, so the caller still owns it and must dispose it.
            dbCmd.Connection = dbCon;
            return new NGTable(dbCmd);
        }

        /// <summary>
        /// passParam is bound as an Int32 to the parameter named :1, so the SQL must refer to :1.
        /// </summary>
        internal NGTable GetCandidateTable(string sSQL, int passParam)
        {
            return new NGTable(dbCon, sSQL, passParam);
        }

        /// <summary>
        /// Only one transaction at a time is allowed; a second call before Commit or RollBack
        /// throws.
        /// </summary>
        public System.Data.SQLite.SQLiteTransaction BeginTransaction()
        {
            if (!InTransaction)
            {
                Transaction = dbCon.BeginTransaction();
                InTransaction = true;
                return Transaction;
            }
            throw new SQLiteException("Already in transaction");
        }

        /// <summary>
        /// Clears InTransaction even when no transaction was started, so a later BeginTransaction
        /// is allowed. The Transaction field keeps the finished object.
        /// </summary>
        public void Commit()
        {
            if ((InTransaction) && (Transaction != null))
            {
                Transaction.Commit();
            }
            InTransaction = false;
        }

        /// <summary>
        /// Handles the flag the same way as Commit.
        /// </summary>
        public void RollBack()
        {
            if ((InTransaction) && (Transaction != null))
            {
                Transaction.Rollback();
            }
            InTransaction = false;
        }

        /// <summary>
        /// Returns true if this NGDB connection has been closed.
        /// </summary>
        public bool Closed
        {
            get { return dbCon == null; }
        }

        /// <summary>
        /// The numbering follows SQLite's primary result codes, with DONE at 101.
        /// </summary>
        public enum ResultCode
        {
            OK = 0,
            ERROR = 1,
            INTERNAL = 2,
            PERM = 3,
            ABORT = 4,
            BUSY = 5,
            LOCKED = 6,
            NOMEM = 7,
            READONLY = 8,
            INTERRUPT = 9,
            IOERR = 10,
            CORRUPT = 11,
            NOTFOUND = 12,
            FULL = 13,
            CANTOPEN = 14,
            PROTOCOL = 15,
            EMPTY = 16,
            SCHEMA = 17,
            TOOBIG = 18,
            CONSTRAINT = 19,
            MISMATCH = 20,
            MISUSE = 21,
            NOLFS = 22,
            AUTH = 23,
            DONE = 101
        }

    }

    /// <summary>
    /// A forward-only cursor over one query result. Each constructor runs the command and reads the
    /// first row, and sets eof when the result is empty.
    /// </summary>
    public class NGTable
    {
        private SQLiteCommand dbCmd;
        private SQLiteDataReader reader;
        public int ColCount => reader.FieldCount;
        public bool EOF => eof;

        /// <summary>
        /// These values match SQLite's fundamental datatype codes.
        /// </summary>
        public const int SQLITE_INTEGER = 1;
        public const int SQLITE_FLOAT = 2;
        public const int SQLITE_TEXT = 3;
        public const int SQLITE_BLOB = 4;
        public const int SQLITE_NULL = 5;

        private static byte[] StrToByteArray(string str)
        {
            return new ASCIIEncoding().GetBytes(str);
        }
        private bool eof = true;

        public NGTable(SQLiteConnection dbcon, string sql)
        {
            this.dbCmd = dbcon.CreateCommand();
            this.dbCmd.CommandText = sql;
            this.reader = this.dbCmd.ExecuteReader();
            this.eof = !this.reader.Read();
        } 


        public NGTable(SQLiteConnection dbcon, string sql, int passParam) 
        {
            this.dbCmd = dbcon.CreateCommand();
            this.dbCmd.CommandText = sql;

            var param = new SQLiteParameter();
            param.ParameterName = ":1";
            param.Value = passParam;
            param.DbType = DbType.Int32;

            this.dbCmd.Parameters.Add(param);
            this.reader = this.dbCmd.ExecuteReader();

            this.eof = !this.reader.Read();
        }



        public NGTable(SQLiteCommand dbCmd)
        {
            this.reader = dbCmd.ExecuteReader();
            this.eof = !this.reader.Read();
        }

        /// <summary>
        /// Maps each column name to its ordinal. SortedList.Add throws ArgumentException if the
        /// query returns two columns with the same name.
        /// </summary>
        public SortedList<string, int> GetColumnNames
        {
            get
            {
                int colCount = this.reader.FieldCount;
                var names = new SortedList<string, int>();

                for (int i = 0; i < colCount; i++)
                {
                    names.Add(this.reader.GetName(i), i);
                }

                return names;
            }
        }

        /// <summary>
        /// Moves one row forward and returns false once the result runs out, after which the
        /// FieldAs methods throw.
        /// </summary>
        public bool Next()
        {
            this.eof = !this.reader.Read();
            return !eof;
        }

        /// <summary>
        /// Releases the reader, and the command when this table created it. Setting both to null
        /// lets Close run twice.
        /// </summary>
        public void Close()
        {
            if (this.reader != null)
            {
                this.reader.Close();
                this.reader.Dispose();
                this.reader = null;
            }

            if (this.dbCmd != null) 
            {
                this.dbCmd.Dispose();
                this.dbCmd = null;
            }
        }

        /// <summary>
        /// The FieldN methods return null for SQL NULL but do not check EOF. The FieldAs methods
        /// check EOF but do not handle NULL, so they suit only non-null columns.
        /// </summary>
        public int? FieldNAsInteger(int i)
        {
            if (this.reader.IsDBNull(i)) return null;

            return this.reader.GetInt32(i);
        }

        public int FieldAsInteger(int i)
        {
            if (EOF) { throw new SQLiteException("Table is at end of file"); }
            return this.reader.GetInt32(i);
        }

        public string FieldNAsString(int i)
        {
            if (this.reader.IsDBNull(i)) return null;

            return this.reader.GetString(i); ;
        }

        public string FieldAsString(int i)
        {
            if (EOF) { throw new SQLiteException("Table is at end of file"); }
            return this.reader.GetString(i);
        }

        public bool? FieldNAsBool(int i)
        {
            if (this.reader.IsDBNull(i)) return null;

            return this.reader.GetBoolean(i);
        }

        public bool FieldAsBool(int i)
        {
            if (EOF) { throw new SQLiteException("Table is at end of file"); }
            return this.reader.GetBoolean(i);
        }

        public long? FieldNAsInt64(int i)
        {
            if (this.reader.IsDBNull(i)) return null;

            return this.reader.GetInt64(i);
        }

        public long FieldAsInt64(int i)
        {
            if (EOF) { throw new SQLiteException("Table is at end of file"); }
            return this.reader.GetInt64(i);
        }

        public double? FieldNAsDouble(int i)
        {
            if (this.reader.IsDBNull(i)) return null;
            return this.reader.GetDouble(i);
        }

        public double FieldAsDouble(int i)
        {
            if (EOF) { throw new SQLiteException("Table is at end of file"); }
            return this.reader.GetDouble(i);
        }

        public float? FieldNAsSingle(int i)
        {
            if (this.reader.IsDBNull(i)) return null;

            return (float)this.reader.GetDouble(i);
        }

        public float FieldAsSingle(int i)
        {
            if (EOF) { throw new SQLiteException("Table is at end of file"); }
            return (float)this.reader.GetDouble(i);
        }

        /// <summary>
        /// Dates are stored as OLE Automation day counts, the same encoding EditionCollection
        /// parses from the registry; a fractional part of 0.5 means noon.
        /// </summary>
        public DateTime? FieldNAsDateTime(int i)
        {
            if (this.reader.IsDBNull(i)) return null;

            return DateTime.FromOADate(this.reader.GetDouble(i));
        }

        public DateTime FieldAsDateTime(int i)
        {
            if (EOF) { throw new SQLiteException("Table is at end of file"); }
            return DateTime.FromOADate(this.reader.GetDouble(i));
        }

        /// <summary>
        /// The first GetBytes call, with a null buffer, returns the blob length, and the second
        /// copies the bytes. A zero-length blob returns an empty array, and a short copy throws
        /// instead of returning partial data.
        /// </summary>
        public byte[] FieldAsBlob(int i)
        {
            if (EOF) { throw new SQLiteException("Blob: Table is at end of file"); }

            SQLiteDataReader rdr = this.reader;
            long bytesInRecord = rdr.GetBytes(i, 0, null, 0, 0);
            long bytesCopied = 0;

            byte[] bytes = new byte[bytesInRecord];
            if (bytesInRecord > 0)
            {
                bytesCopied = rdr.GetBytes(i, 0, bytes, 0, (int)bytesInRecord);
            }

            if (bytesCopied != bytesInRecord)
            {
                throw new SQLiteException("Blob: Expected bytes (" + bytesInRecord.ToString() + ") and returned bytes (" + bytesCopied.ToString() + ") was different");
            }

            return bytes;
        }


    }
}
