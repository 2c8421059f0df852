namespace EllaRel.DataAccess
{
	/// <summary>
	/// The databases by name. The name is the file stem of the database's files
	/// (ToString), so the members that name files on disk are the lower-case ones.
	/// </summary>
	public enum Database : ushort
	{
		au,
		ca,
		us,
		future,
		contfuture,
		asxeto,
		AU,
		UD,
		US30Minute,
		CFD,
		NDA,
		JPN,
		ASX,
		TWN,
		USIndices,
		USDelisted,
		CAN,
		CANDelisted,
		ASXDelisted,
		TWNDelisted,
		JPNDelisted,
		EQUITY,
		MUTFUND,
		FUTURES
	}

	/// <summary>
	/// Names from the two price readers that mean the same padding share a value.
	/// </summary>
	public enum PaddingType
	{
		None = 0,
		NoPadding = 0,
		NotSet = 0,
		CarryForwardPreviousValueForFuturePrices = 1,
		Flat = 1,
		CarryForwardPreviousValue = 2,
		Forward = 2,
		CarryForwardPreviousValueWithIntradayPadding = 3,
		Full = 3,
		HLS = 4,
		INTRA = 5
	}

	/// <summary>
	/// One value feeds both the dilution-factor switch (which capital events adjust the prices)
	/// and the distribution switch (what Aux3 reports), so names of the families that mean the
	/// same adjustment share a value.
	/// </summary>
	public enum AdjustmentType
	{
		// no capital adjustment; Aux3 reports every distribution
		None = 0,
		NotAdjusted = 0,
		UNADJUSTED = 0,
		DividendAdjustedOnly = 0,
		// capital events (dilution type below 50); Aux3 reports every distribution
		Capitalisation = 1,
		Capital = 1,
		ADJUSTED = 1,
		OnlyAdjustCapitalEvents = 1,
		// capital events and spin-off specials; Aux3 reports the ordinary distributions
		CapitalAndIncome = 2,
		CapitalSpecial = 2,
		ORDINARY = 2,
		Income = 2,
		// total-return factors
		CapitalAndIncome2 = 3,
		TotalReturn = 3,
		// no capital adjustment; Aux3 stays 0
		INTERNAL = 4,
		NA = 4
	}

	public enum WeeklyChartType
	{
		Completed,
		IncludeBestGuessAtPartial,
		StartOfWeekAsTradingDay
	}

	public enum MonthlyChartType
	{
		Completed,
		IncludeBestGuessAtPartial,
		StartOfWeekAsTradingDay
	}

	public enum ClassificationResult
	{
		ClassificationID,
		ClassificationName,
		Description
	}

	/// <summary>
	/// Values are the classificationschemeid of the database.
	/// </summary>
	public enum ClassificationScheme
	{
		GICS = 1
	}

	public enum TypeOfPriceDatabase
	{
		Cobra,
		Sqlite
	}

	public enum CommitResult
	{
		ok,
		empty,
		failed
	}

	public enum CobraLockState
	{
		OK
	}

	public enum CobraBlockSize
	{
		small
	}

	public enum DbNameList
	{
		Price,
		Dilutions,
		ICH
	}

	/// <summary>
	/// Upper bound on dividend.recordstatus: Normal takes confirmed rows only, Upcoming also the
	/// announced ones.
	/// </summary>
	public enum DividendType
	{
		Normal = 1,
		Upcoming = 2
	}

	public enum RecordStatus
	{
		Normal = 1
	}

	public static class Enums
	{
		public enum DilutionType
		{
			CumulativeDividend = 9
		}

		public enum Recordstatus
		{
			Original = 1
		}
	}

	public enum AssetBaseType
	{
		Undefined = 0
	}

	public enum AssetListingType
	{
		Undefined = 0
	}

	public enum AssetPriceType
	{
		Undefined = 0
	}

	public enum AssetStatusCode
	{
		Undefined = 0
	}

	public enum AssetDetailType
	{
		Unknown,
		Equity,
		Option,
		InterestBearing
	}

	/// <summary>
	/// Subscription features, one bit each, tested against APIHelper.LastUpdate.
	/// </summary>
	[System.Flags]
	public enum APyFeature : uint
	{
		Fundamentals_au = 1u << 0,
		Fundamentals_ca = 1u << 1,
		Fundamentals_us = 1u << 2,
		ActiveStocks_au = 1u << 3,
		ActiveStocks_ca = 1u << 4,
		ActiveStocks_us = 1u << 5,
		HiddenIssueContents_au = 1u << 6,
		HiddenIssueContents_ca = 1u << 7,
		HiddenIssueContents_us = 1u << 8
	}

	internal delegate void AddLogLineEventHandler(string line);
	internal delegate void ErrorThrownEventHandler(int code, string message);
	internal delegate void ProgressChangedEventHandler(int stage, int percent);
	internal delegate void OnSetWeeklyChartTypeEvent(WeeklyChartType chartType);
	internal delegate void OnSetMonthlyChartTypeEvent(MonthlyChartType chartType);
}
