using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// Outcome of a database call. The named results are shared instances; a caller that sets
	/// ErrorMessage on one sets it for every later use of that result.
	/// </summary>
	public class OperationResult
	{
		public static readonly OperationResult Success = new OperationResult(0);
		public static readonly OperationResult Warning = new OperationResult(1);
		public static readonly OperationResult ErrorAccessingItem = new OperationResult(2);
		public static readonly OperationResult DatabaseNotAvailable = new OperationResult(3);
		public static readonly OperationResult DatabaseNotAvailableTemporary = new OperationResult(4);
		public static readonly OperationResult AccessDenied = new OperationResult(5);
		public static readonly OperationResult IndexNotFound = new OperationResult(6);
		public static readonly OperationResult DatabaseCorruption = new OperationResult(7);

		private readonly int code;

		public string ErrorMessage;

		private OperationResult(int code)
		{
			this.code = code;
		}

		/// <summary>
		/// Only Success counts; a Warning (for example an asset with no prices) does not.
		/// </summary>
		public bool IsSuccess()
		{
			return code == 0;
		}
	}

	/// <summary>
	/// One price bar.
	/// </summary>
	public class RecOHLC
	{
		public DateTime Date;
		public double Open;
		public double High;
		public double Low;
		public double Close;
		public double Volume;
		public double Aux1;
		public double Aux2;
		public double Aux3;
		public int Status;

		public RecOHLC(DateTime date, double open, double high, double low, double close, double volume, double aux1, double aux2, double aux3, int status)
		{
			Date = date;
			Open = open;
			High = high;
			Low = low;
			Close = close;
			Volume = volume;
			Aux1 = aux1;
			Aux2 = aux2;
			Aux3 = aux3;
			Status = status;
		}
	}

	/// <summary>
	/// One value of a time series.
	/// </summary>
	public class RecIndicator
	{
		public DateTime Date;
		public double Value;

		public RecIndicator()
		{
		}

		public RecIndicator(DateTime date, double value)
		{
			Date = date;
			Value = value;
		}
	}

	/// <summary>
	/// One record of the dilution data file (Globs.DilutionRecSize bytes).
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct RecDilution
	{
		public CobraDateTimeRecordstatus Exdate;
		public CobraDateTimeRecordstatus Entitledate;
		public int DilId;
		public int DilType;
		public double DilFact;
		public double TrDilFact;
		public double SpecialDistribution;
		public double TotalDistribution;
	}

	/// <summary>
	/// One index-membership period of the ICH data file (Globs.ICHRecSize bytes). An EndDate whose
	/// raw value is all ones is an open period.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct RecICH
	{
		public int IchId;
		public int IndexAssetId;
		public CobraDateTimeRecordstatus StartDate;
		public CobraDateTimeRecordstatus EndDate;
	}

	/// <summary>
	/// Price and volume factors of one ex-date, with the distributions paid on it.
	/// </summary>
	internal class RecDilDividendFactor
	{
		public int assetId;
		public DateTime exDate;
		public DateTime entitleDate;
		public double dilFactorPrice;
		public double dilFactorVolume;
		public double cumdilFactorPrice;
		public double cumdilFactorVolume;
		public double TotalDistribution;
		public double SpecialDistribution;
		public double OrdinaryDistribution;
	}

	/// <summary>
	/// A journaled price record and the block it goes into.
	/// </summary>
	[Serializable]
	internal class RecPriceByassetId
	{
		public int AssetId;
		public DBBase.RecPrice BaseRec;
		public int Blocknumber;
		public long Lastupdated;

		public RecPriceByassetId(int assetId, DBBase.RecPrice baseRec, int blockNr, long lastUpdated)
		{
			AssetId = assetId;
			BaseRec = baseRec;
			Blocknumber = blockNr;
			Lastupdated = lastUpdated;
		}
	}

	/// <summary>
	/// A journaled dilution record and its place (block, byte offset in the block).
	/// </summary>
	[Serializable]
	internal class RecDilutionByassetId
	{
		public int AssetId;
		public int BlockNr;
		public RecDilution BaseRec;
		public int Offset;
		public long Lastupdated;

		public RecDilutionByassetId(int assetId, int blockNr, RecDilution baseRec, int offset, long lastUpdated)
		{
			AssetId = assetId;
			BlockNr = blockNr;
			BaseRec = baseRec;
			Offset = offset;
			Lastupdated = lastUpdated;
		}
	}

	/// <summary>
	/// A journaled index-membership record and its place (block, byte offset in the block).
	/// </summary>
	[Serializable]
	internal class RecICHByassetId
	{
		public int AssetId;
		public int BlockNr;
		public RecICH BaseRec;
		public int Offset;
		public long Lastupdated;

		public RecICHByassetId(int assetId, int blockNr, RecICH baseRec, int offset, long lastUpdated)
		{
			AssetId = assetId;
			BlockNr = blockNr;
			BaseRec = baseRec;
			Offset = offset;
			Lastupdated = lastUpdated;
		}
	}

	/// <summary>
	/// A block that a commit must add before the journaled records are written.
	/// </summary>
	[Serializable]
	internal class JournalBlockToAdd
	{
		public int ID;
		public CobraDateTimeRecordstatus StartDate;
	}

	/// <summary>
	/// The transaction journal: blocks to add per file.
	/// </summary>
	[Serializable]
	internal class JournalDBControlFile
	{
		public List<JournalBlockToAdd> PriceBlocks = new List<JournalBlockToAdd>();
		public List<JournalBlockToAdd> DilutionBlocks = new List<JournalBlockToAdd>();
		public List<JournalBlockToAdd> ICHBlocks = new List<JournalBlockToAdd>();

		public void AddPriceBlock(int assetId, CobraDateTimeRecordstatus start)
		{
			PriceBlocks.Add(new JournalBlockToAdd { ID = assetId, StartDate = start });
		}
	}

	public class DividendInfo
	{
		public int AssetId;
		public DateTime ExDate;
		public DateTime? PaidDate;
		public double Amount;
		public double FrankedPct;
		public int? Flag;

		public DividendInfo(int assetId, DateTime exDate, DateTime? paidDate, double amount, double frankedPct, int? flag)
		{
			AssetId = assetId;
			ExDate = exDate;
			PaidDate = paidDate;
			Amount = amount;
			FrankedPct = frankedPct;
			Flag = flag;
		}
	}

	public class AggregatedDividendInfo
	{
		public int AssetId;
		public DateTime ExDate;
		public double? Amount;
		public double? FrankedPct;

		public AggregatedDividendInfo(int assetId, DateTime exDate, double? amount, double? frankedPct)
		{
			AssetId = assetId;
			ExDate = exDate;
			Amount = amount;
			FrankedPct = frankedPct;
		}
	}

	public class DilutionInfo
	{
		public DateTime ExDate;
		public DateTime EntitleDate;
		public double DilFact;
		public double TrDilFact;
		public int DilTypeId;

		public DilutionInfo(DateTime exDate, DateTime entitleDate, double dilFact, double trDilFact, int dilTypeId)
		{
			ExDate = exDate;
			EntitleDate = entitleDate;
			DilFact = dilFact;
			TrDilFact = trDilFact;
			DilTypeId = dilTypeId;
		}
	}
}
