/*
 * Plain data carriers for asset list entries, asset details, asset type sets and type lookup
 * entries, plus two comparers that order index records by asset id. The two asset list classes
 * pass their shared fields to one protected base constructor and add only their own fields. No
 * type here checks or changes the values it is given. AssetInfoEx, AssetTypeCollection and
 * AssetType have no constructors, so their fields keep default values until other code assigns
 * them.
 */
using System;
using System.Collections.Generic;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// The asset list fields that AssetInfo and AssetInfoAdv share; they differ in the type of
	/// Classification.
	/// </summary>
	public abstract class AssetInfoBase
	{
		public int AssetId;
		public string Code;
		public string IssuerName;
		public string Description;
		public DateTime FirstQuoted;
		public Database DB;
		public string ICB;
		public int AssetTypeId;
		public int StatusId;
		/// <summary>
		/// ExchangeName is the only property, and the constructor does not set it, so it stays null
		/// until it is assigned.
		/// </summary>
		public string ExchangeName { get; set; }

		/// <summary>
		/// Protected, so only derived classes can call it; it stores each argument exactly as
		/// passed.
		/// </summary>
		protected AssetInfoBase(int assetId, string code, string issuerName, string description, DateTime firstQuoted, Database db, string icb, int assetTypeId, int statusId)
		{
			AssetId = assetId;
			Code = code;
			IssuerName = issuerName;
			Description = description;
			FirstQuoted = firstQuoted;
			DB = db;
			ICB = icb;
			AssetTypeId = assetTypeId;
			StatusId = statusId;
		}
	}

	public class AssetInfo : AssetInfoBase
	{
		public int Classification;

		public AssetInfo(int assetId, string code, string issuerName, string description, int classification, DateTime firstQuoted, Database db, string icb, int assetTypeId, int statusId)
			: base(assetId, code, issuerName, description, firstQuoted, db, icb, assetTypeId, statusId)
		{
			Classification = classification;
		}
	}

	public class AssetInfoAdv : AssetInfoBase
	{
		/// <summary>
		/// Nullable, so an advanced entry can have no classification at all, whereas AssetInfo
		/// always holds an int.
		/// </summary>
		public long? Classification;
		public string Comments;
		public string Metadata;

		public AssetInfoAdv(int assetId, string code, string issuerName, string description, long? classification, DateTime firstQuoted, Database db, string icb, int assetTypeId, int statusId, string comments, string metadata)
			: base(assetId, code, issuerName, description, firstQuoted, db, icb, assetTypeId, statusId)
		{
			Classification = classification;
			Comments = comments;
			Metadata = metadata;
		}
	}

	/// <summary>
	/// Asset details filled by DBBase.PopulateAssetInfoEx from the asset's detail table.
	/// </summary>
	public class AssetInfoEx
	{
		public int AssetId;
		public int AssetTypeID;
		public string ExchangeName;
		public string Currency;
		public string NameAbbr;
		public string DescriptionAbbr;
		public AssetDetailType DetailTable;
		public long Issue;
		public double AssetBacking;
		public double DivRate;
		public double EPS;
		public double FrankedPct;
		public int ShortSell;
		/// <summary>
		/// Left as DateTime.MinValue when no expiry is assigned.
		/// </summary>
		public DateTime ExpiryDate;
		public double ExercisePrice;
		public string ExerciseType;
		public int SharesPerContract;
		public double FaceValue;
		public double InterestRate;
	}

	public class AssetTypeCollection
	{
		public AssetBaseType BaseType;
		public int? Subtype1;
		public int? Subtype2;
		public int? Subtype3;
		public AssetListingType ListingType;
		public AssetPriceType PriceType;
		public AssetStatusCode StatusCode;
	}

	/// <summary>
	/// One entry of the asset type lookup tables: Group names the table, Id and Name its row.
	/// </summary>
	public class AssetType
	{
		public int Id;
		public string Group;
		public string Name;
	}

	/// <summary>
	/// Orders asset index entries by asset id, for the BinarySearch lookups.
	/// </summary>
	internal class AssetComparer : IComparer<DBBase.RecAssetIndex>
	{
		public int Compare(DBBase.RecAssetIndex x, DBBase.RecAssetIndex y)
		{
			// CompareTo returns only a sign and does not subtract, so extreme ids cannot overflow
			// the result.
			return x.AssetId.CompareTo(y.AssetId);
		}
	}

	/// <summary>
	/// Orders dilution index records by assetId alone, so records that share an id compare as equal
	/// and any one of them may be found.
	/// </summary>
	internal class DilutionComparer : IComparer<DBBase.RecDilutionIndex>
	{
		public int Compare(DBBase.RecDilutionIndex x, DBBase.RecDilutionIndex y)
		{
			return x.assetId.CompareTo(y.assetId);
		}
	}
}
