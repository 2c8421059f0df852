using System;
using System.Collections.Generic;

namespace EllaRel.DataAccess
{
	public class AssetInfo
	{
		public int AssetId;
		public string Code;
		public string IssuerName;
		public string Description;
		public int Classification;
		public DateTime FirstQuoted;
		public Database DB;
		public string ICB;
		public int AssetTypeId;
		public int StatusId;
		public string ExchangeName { get; set; }

		public AssetInfo(int assetId, string code, string issuerName, string description, int classification, DateTime firstQuoted, Database db, string icb, int assetTypeId, int statusId)
		{
			AssetId = assetId;
			Code = code;
			IssuerName = issuerName;
			Description = description;
			Classification = classification;
			FirstQuoted = firstQuoted;
			DB = db;
			ICB = icb;
			AssetTypeId = assetTypeId;
			StatusId = statusId;
		}
	}

	public class AssetInfoAdv
	{
		public int AssetId;
		public string Code;
		public string IssuerName;
		public string Description;
		public long? Classification;
		public DateTime FirstQuoted;
		public Database DB;
		public string ICB;
		public int AssetTypeId;
		public int StatusId;
		public string Comments;
		public string Metadata;
		public string ExchangeName { get; set; }

		public AssetInfoAdv(int assetId, string code, string issuerName, string description, long? classification, DateTime firstQuoted, Database db, string icb, int assetTypeId, int statusId, string comments, string metadata)
		{
			AssetId = assetId;
			Code = code;
			IssuerName = issuerName;
			Description = description;
			Classification = classification;
			FirstQuoted = firstQuoted;
			DB = db;
			ICB = icb;
			AssetTypeId = assetTypeId;
			StatusId = statusId;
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
			return x.AssetId.CompareTo(y.AssetId);
		}
	}

	internal class DilutionComparer : IComparer<DBBase.RecDilutionIndex>
	{
		public int Compare(DBBase.RecDilutionIndex x, DBBase.RecDilutionIndex y)
		{
			return x.assetId.CompareTo(y.assetId);
		}
	}
}
