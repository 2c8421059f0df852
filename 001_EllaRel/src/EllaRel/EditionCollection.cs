/*
 * Loads editions from the subkeys of the editions key under the current user's registry hive, and
 * creates that key if it is missing. Each subkey is read on its own and added only when it has a
 * usable id and update time. Every key that is opened is closed in a finally block.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using EllaRel.DataAccess;
using static EllaRel.DataAccess.NduApiGlobals;

namespace EllaRel
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(false)]
	internal class EditionCollection
		: Collection<Edition>
	{
		public EditionCollection()
			: base()
		{
			string keyPath = NduRegistryHive + "\\editions";
			var key = Registry.CurrentUser.CreateSubKey(keyPath);
			if (key == null)
			{
				Console.WriteLine("Unable to find any edition information in the registry " + keyPath);
				return;
			}
			try
			{
			foreach (var editionName in key.GetSubKeyNames())
			{
				var editionKey = key.OpenSubKey(editionName);
				if (editionKey != null)
				{
					try
					{
					// The casts assume an integer id and string values elsewhere. A value of
					// another type throws InvalidCastException, which nothing here catches, so the
					// constructor fails.
					var id = (int)editionKey.GetValue("id", -1);
					var databaseString = (string)editionKey.GetValue("db", "");
					var timeZone = (string)editionKey.GetValue("tz", "");
					var updateTime = DateTime.MinValue;
					var keyContents = (string)editionKey.GetValue("keycontents", "");
					var pakName = (string)editionKey.GetValue("packname", "");
					var editType = (string)editionKey.GetValue("type", "");
					try
					{
						// The time is an OLE Automation date stored as text and parsed with the
						// invariant culture. Any parse failure is swallowed and leaves MinValue.
						var updateTimeString = (string) editionKey.GetValue("time", "");
						if (updateTimeString != "")
						{
							updateTime = DateTime.FromOADate(
								double.Parse(updateTimeString, CultureInfo.InvariantCulture));
						}
					}
					catch
					{
					}
					// Subkeys without a parsed time or an id are skipped, not added with defaults.
					if (updateTime > DateTime.MinValue && id != -1)
					{
						Add(new Edition(updateTime, timeZone, id, databaseString, pakName, keyContents, editType));
					}
					}
					finally
					{
						editionKey.Close();
					}
				}
			}
			}
			finally
			{
				key.Close();
			}
		}
	}

}
