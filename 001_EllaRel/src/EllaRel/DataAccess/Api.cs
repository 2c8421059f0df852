using System.Collections.Generic;
using System.Data.SQLite;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// Lookups of the database the program has opened (Db, set by the caller that opens
	/// it).
	/// </summary>
	public static class Api
	{
		internal static DBBase Db;

		/// <summary>
		/// Every row of the asset type lookup tables of the open database: base types, subtypes
		/// 1 to 3 and listing types, Group naming the table. Empty when no database is open.
		/// </summary>
		public static List<AssetType> GetAssetTypeList()
		{
			var list = new List<AssetType>();
			if (Db == null || Db.GetCoreCon == null)
				return list;

			string[,] tables = { { "BaseType", "assetbasetype" }, { "SubType1", "assetsubtype1" }, { "SubType2", "assetsubtype2" }, { "SubType3", "assetsubtype3" }, { "ListingType", "listingtype" } };
			for (int t = 0; t < tables.GetLength(0); t++)
			{
				using (var cmd = new SQLiteCommand("SELECT " + tables[t, 1] + "id,description FROM " + tables[t, 1] + " WHERE recordstatus=1 ORDER BY 1", Db.GetCoreCon))
				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
						list.Add(new AssetType { Id = rdr.GetInt32(0), Group = tables[t, 0], Name = rdr.IsDBNull(1) ? "" : rdr.GetString(1) });
				}
			}
			return list;
		}
	}
}
