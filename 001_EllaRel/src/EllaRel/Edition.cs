/*
 * Holds one edition's settings and turns its database name into a Database enum member.
 */
using System;
using System.Runtime.InteropServices;
using EllaRel.DataAccess;
namespace EllaRel
{

	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(false)]
	internal class Edition
	{
		public DateTime ExchangeUpdateTime;
		public string TimeZone;
		public int ID;
		public Database DB;
		public string PackageName;
		public string KeyContents;
		public string EdiType;

		public Edition()
		{
			ExchangeUpdateTime = DateTime.MinValue;
			TimeZone = "UTC";
			PackageName = "none";
			KeyContents = "none";
			EdiType = "none";
			ID = -1;
		}

		public Edition(DateTime updatetime, string timezone, int id, string db, string pakname, string keycontents, string editype)
		{
			ExchangeUpdateTime = updatetime;
			PackageName = pakname;
			KeyContents = keycontents;
			EdiType = editype;
			TimeZone = timezone;
			// The name is lower-cased before the prefix is removed, so "Price_X" and "PRICE_X"
			// both become "x".
			var dbname = db.ToLower().Replace("price_", "");
			DB = MapDBToEnum(dbname);
			ID = id;
		}

		/// <summary>
		/// Compares each member name with case-sensitive string equality. With no match it returns
		/// ushort.MaxValue cast to Database as a sentinel.
		/// </summary>
		private Database MapDBToEnum(string stringSource)
		{
			foreach (Database dbtest in Enum.GetValues(typeof(Database)))
			{
				if (dbtest.ToString() == stringSource)
				{
					return dbtest;
				}
			}
			return (Database)ushort.MaxValue;
		}
	}
}
