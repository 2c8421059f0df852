/*
 * Attaches hover help to the form's icon controls in one pass. A local ToolTip with fixed timing
 * serves the toolbar icons, whose texts are literal strings written here. Every other icon goes
 * through ToolTipHelper, after it is initialized with this form, section by section: global and
 * suite parameters, entry filters, market entry, trend, pullback, order type, time-based exits,
 * profit targets, volatility and technical exits, stops, ranking, market exits and the results
 * views. Helper texts come either from members read as they are or from builder methods, some
 * called with boolean arguments.
 */
using CyneVex.Helpers;
using CyneVex.Properties;
using AutoUpdaterDotNET;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace CyneVex
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Gives the toolbar icons short hints that name their shortcuts, and the help icons beside
		/// each setting their longer texts through ToolTipHelper. Calling SetToolTip again on a
		/// toolbar icon with this instance would replace its text, so each icon is set once.
		/// </summary>
		private void SetToolTips()
		{
			// This instance serves only the toolbar icons set just below, and it is held in this
			// local alone, not in a field.
			var toolTip = new ToolTip
			{
				AutoPopDelay = 5000,
				InitialDelay = 100,
				ReshowDelay = 500,
				ShowAlways = true
			};

			// Most toolbar actions have two icons, one with the Suite prefix and one without, and
			// both get the same text, so edit each pair together. The shortcut in brackets is
			// plain text and does not follow a change to the key binding.
			toolTip.SetToolTip(picSuiteRunSystem, "Run Current System(F5)");
			// The Suite and non-Suite icons of a pair are listed in no fixed order: the Suite one
			// comes first for run, save and open, but second for add, copy, export and delete.
			toolTip.SetToolTip(picRunSystem, "Run Current System(F5)");
			// The 100% run has a single icon with no Suite-prefixed twin. Its text names F9, while
			// the normal run names F5.
			toolTip.SetToolTip(picRunSystem100Percent, "Run Current System at 100%(F9)");
			toolTip.SetToolTip(picSuiteSave, "Save Suite(Ctrl+S)");
			toolTip.SetToolTip(picSaveSystem, "Save Suite(Ctrl+S)");
			// Save As also has only one icon, and its text names Ctrl+Shift+S, so it can be told
			// apart from the plain save pair that names Ctrl+S.
			toolTip.SetToolTip(picSaveSavedSuite, "Save Suite As(Ctrl+Shift+S)");
			toolTip.SetToolTip(picSuiteOpen, "Open Saved Suite(Ctrl+O)");
			toolTip.SetToolTip(picLoadSavedSuite, "Open Saved Suite(Ctrl+O)");
			toolTip.SetToolTip(picAddSystem, "Add New System");
			toolTip.SetToolTip(picSuiteAddSystem, "Add New System");
			toolTip.SetToolTip(picCopySystem, "Copy System");
			toolTip.SetToolTip(picSuiteCopySystem, "Copy System");
			toolTip.SetToolTip(picSuiteImportSystem, "Import System");
			toolTip.SetToolTip(picImportSystem, "Import System");
			toolTip.SetToolTip(picExportSystem, "Export System");
			toolTip.SetToolTip(picSuiteExportSystem, "Export System");
			toolTip.SetToolTip(picDeleteSystem, "Delete System");
			toolTip.SetToolTip(picSuiteDeleteSystem, "Delete System");
			// Sort Systems has one icon and no twin. The lock text goes to picLockUnlockSystem and
			// picLockUnlockSystemList, a pair named by suffix rather than by the Suite prefix.
			toolTip.SetToolTip(picSortSystems, "Sort Systems");
			toolTip.SetToolTip(picLockUnlockSystem, "Lock/Unlock System Editing");
			toolTip.SetToolTip(picLockUnlockSystemList, "Lock/Unlock System Editing");

			// Called with this form before any AssignTooltip call, so new assignments belong after
			// it.
			ToolTipHelper.Initialize(this);
			// From here on, texts are assigned through ToolTipHelper and not through the local
			// toolTip, so the delays and ShowAlways set on that instance are not passed to these
			// icons by this method.
			ToolTipHelper.AssignTooltip(picGlobalElements, ToolTipHelper.GlobalElements);
			ToolTipHelper.AssignTooltip(picEntriesPositionSizing, ToolTipHelper.PositionSizing);
			ToolTipHelper.AssignTooltip(picRiskManager, ToolTipHelper.RiskManagerSettings);
			// The suite parameter icons take the member spelled SuiteGlobalSuiteElemetns. A
			// reference to the helper member must use that exact spelling.
			ToolTipHelper.AssignTooltip(picSuiteParamsGlobalElements, ToolTipHelper.SuiteGlobalSuiteElemetns);
			ToolTipHelper.AssignTooltip(picSuiteParamsAllocations, ToolTipHelper.SuiteAllocations);
			ToolTipHelper.AssignTooltip(picSuiteParamsPositionLimit, ToolTipHelper.SuitePositionLimit);
			// The robustness icon reads RobustnessTests, which lacks the Suite prefix that its
			// three neighbours' members carry.
			ToolTipHelper.AssignTooltip(picSuiteParamsRobustnessTests, ToolTipHelper.RobustnessTests);

			// The entry filter icons take fixed members. Each icon here gets its own text, except
			// the two lookback pairs that follow.
			ToolTipHelper.AssignTooltip(picEntriesPriceFilter, ToolTipHelper.EntryPriceFilter);
			ToolTipHelper.AssignTooltip(picEntriesVolumeFilter, ToolTipHelper.EntryVolumeFilter);
			ToolTipHelper.AssignTooltip(picEntriesDollarVolume, ToolTipHelper.EntryDollarVolumeFilter);
			// The long and short lookback HV icons share one text, as do the two ATR lookback
			// icons below.
			ToolTipHelper.AssignTooltip(picEntriesLongLookbackHV, ToolTipHelper.EntryLongShortLookbackHVFilter);
			ToolTipHelper.AssignTooltip(picEntriesShortLookbackHV, ToolTipHelper.EntryLongShortLookbackHVFilter);
			ToolTipHelper.AssignTooltip(picEntriesLongLookbackATRFilter, ToolTipHelper.EntryLongShortLookbackATRFilter);
			ToolTipHelper.AssignTooltip(picEntriesShortLookbackATR, ToolTipHelper.EntryLongShortLookbackATRFilter);
			// The HV range, volume HV, correlation, volume range and reentry limit icons each read
			// a separate member, so a text edit there affects one icon only.
			ToolTipHelper.AssignTooltip(picEntriesHVRange, ToolTipHelper.EntryHVRange);
			ToolTipHelper.AssignTooltip(picEntriesVolumeHVFilter, ToolTipHelper.EntryVolumeHVFilter);
			ToolTipHelper.AssignTooltip(picEntriesCorrelation, ToolTipHelper.EntryCorrelation);
			ToolTipHelper.AssignTooltip(picEntriesVolumeRange, ToolTipHelper.EntryVolumeRange);
			ToolTipHelper.AssignTooltip(picEntriesReentryLimits, ToolTipHelper.EntryReentryLimits);

			// The market entry block has nine icons, each bound to its own fixed member. There are
			// no builder calls and no shared texts.
			ToolTipHelper.AssignTooltip(picMarketEntryGlobal, ToolTipHelper.MarketEntryGlobal);
			ToolTipHelper.AssignTooltip(picMarketEntryMA, ToolTipHelper.MarketEntryMA);
			ToolTipHelper.AssignTooltip(picMarketEntryATRPercent, ToolTipHelper.MarketEntryATRPercent);
			ToolTipHelper.AssignTooltip(picMarketEntrySlope, ToolTipHelper.MarketEntrySlope);
			ToolTipHelper.AssignTooltip(picMarketEntryMarketPrice, ToolTipHelper.MarketEntryMarketPrice);
			ToolTipHelper.AssignTooltip(picMarketEntryMarketPriceSMA, ToolTipHelper.MarketEntryMarketPriceSMA);
			ToolTipHelper.AssignTooltip(picMarketEntryDonchianTrend, ToolTipHelper.MarketEntryDonchianTrend);
			ToolTipHelper.AssignTooltip(picMarketEntryDonchianTradingRange, ToolTipHelper.MarketEntryDonchianTradingRange);
			ToolTipHelper.AssignTooltip(picMarketEntryPercentReturn, ToolTipHelper.MarketEntryPercentReturn);

			// Section icons take fixed member texts, while the indicator icons below take texts
			// returned by builder methods; a trend call with no arguments runs the builder with
			// its defaults.
			ToolTipHelper.AssignTooltip(picTrend, ToolTipHelper.TrendSection);
			// Each trend indicator icon gets the result of a builder called with no arguments. The
			// returned string is assigned once here, so the icon's text is fixed from that point
			// on.
			ToolTipHelper.AssignTooltip(picTrendBollinger, ToolTipHelper.TrendBollingerBand());
			ToolTipHelper.AssignTooltip(picTrendKeltner, ToolTipHelper.TrendKeltnerChannel());
			ToolTipHelper.AssignTooltip(picTrendPriceMA, ToolTipHelper.TrendPriceMA());
			ToolTipHelper.AssignTooltip(picTrendSMACross, ToolTipHelper.TrendSMACrossOver());
			ToolTipHelper.AssignTooltip(picTrendADX, ToolTipHelper.TrendADX());
			ToolTipHelper.AssignTooltip(picTrendDonchian, ToolTipHelper.TrendDonchianChannel());
			ToolTipHelper.AssignTooltip(picTrendPercent, ToolTipHelper.TrendPercentReturn());
			ToolTipHelper.AssignTooltip(picTrendSlope, ToolTipHelper.TrendSlope());
			ToolTipHelper.AssignTooltip(picTrendRSI, ToolTipHelper.TrendRSI());
			ToolTipHelper.AssignTooltip(picTrendCloseDirectionCount, ToolTipHelper.TrendCloseDirectionCount());
			ToolTipHelper.AssignTooltip(picTrendParabolic, ToolTipHelper.TrendParabolic());
			ToolTipHelper.AssignTooltip(picTrendRelativeStrength, ToolTipHelper.TrendRelativeStrength());
			ToolTipHelper.AssignTooltip(picTrendADXTrippleSlope, ToolTipHelper.TrendADXTrippleSlope());
			ToolTipHelper.AssignTooltip(picTrendMACD, ToolTipHelper.TrendMACDCrossover());
			ToolTipHelper.AssignTooltip(picTrendConnorsRSI, ToolTipHelper.TrendConnorsRSI());
			// The icon name reads DownUp while the builder reads UpDown. Both refer to the same
			// indicator, and the pullback twin below calls the same builder.
			ToolTipHelper.AssignTooltip(picTrendConsecutiveDownUp, ToolTipHelper.TrendConsecutiveUpDown());
			ToolTipHelper.AssignTooltip(picTrendGap, ToolTipHelper.TrendGap());
			ToolTipHelper.AssignTooltip(picTrendStretchBelowAbove, ToolTipHelper.TrendStretchBelowAbove());
			ToolTipHelper.AssignTooltip(picTrendCloseInBottomTop, ToolTipHelper.TrendCloseInBottomTopPercent());
			// picTrendCloseIsLowerHigher takes TrendCloseIsPercentLowerHigherThanOpen. The builder
			// name carries the percent and open parts that the icon name leaves out.
			ToolTipHelper.AssignTooltip(picTrendCloseIsLowerHigher, ToolTipHelper.TrendCloseIsPercentLowerHigherThanOpen());
			ToolTipHelper.AssignTooltip(picTrendPercentB, ToolTipHelper.TrendPercentB());
			ToolTipHelper.AssignTooltip(picTrendWilliamsR, ToolTipHelper.TrendWilliamsR());
			ToolTipHelper.AssignTooltip(picTrendStochasticK, ToolTipHelper.TrendStochasticK());
			ToolTipHelper.AssignTooltip(picTrendZScore, ToolTipHelper.TrendZScore());
			ToolTipHelper.AssignTooltip(picTrendMoneyFlowIndex, ToolTipHelper.TrendMoneyFlowIndex());
			ToolTipHelper.AssignTooltip(picTrendDoubleB, ToolTipHelper.TrendDoublePercentB());
			ToolTipHelper.AssignTooltip(picTrendStochasticRSI, ToolTipHelper.TrendStochasticRSI());
			ToolTipHelper.AssignTooltip(picTrendDIMinus, ToolTipHelper.TrendDIMinus());
			ToolTipHelper.AssignTooltip(picTrendDIPlus, ToolTipHelper.TrendDIPlus());
			ToolTipHelper.AssignTooltip(picTrendDMI, ToolTipHelper.TrendDMI());
			ToolTipHelper.AssignTooltip(picTrendVWAP, ToolTipHelper.TrendVWAP());
			// picDeMark9 sits in the trend block, but neither the icon nor its builder has the
			// Trend prefix. A search for picTrend will not find it.
			ToolTipHelper.AssignTooltip(picDeMark9, ToolTipHelper.DeMark9());

			// The pullback section icon reads a fixed member, just as the trend section icon does
			// before the trend builders.
			ToolTipHelper.AssignTooltip(picPullback, ToolTipHelper.PullbackSection);
			// The pullback icons reuse the trend builders with true as the first argument, so an
			// edit to any builder changes the text in both sections. A new indicator needs a call
			// in the trend block and another here.
			ToolTipHelper.AssignTooltip(picPullbackBollingerBand, ToolTipHelper.TrendBollingerBand(true));
			ToolTipHelper.AssignTooltip(picPullbackKeltner, ToolTipHelper.TrendKeltnerChannel(true));
			ToolTipHelper.AssignTooltip(picPullbackPriceMA, ToolTipHelper.TrendPriceMA(true));
			ToolTipHelper.AssignTooltip(picPullbackSMACrossover, ToolTipHelper.TrendSMACrossOver(true));
			ToolTipHelper.AssignTooltip(picPullbackADXFilter, ToolTipHelper.TrendADX(true));
			ToolTipHelper.AssignTooltip(picPullbackDonchianChannel, ToolTipHelper.TrendDonchianChannel(true));
			ToolTipHelper.AssignTooltip(picPullbackPercent, ToolTipHelper.TrendPercentReturn(true));
			ToolTipHelper.AssignTooltip(picPullbackSlope, ToolTipHelper.TrendSlope(true));
			ToolTipHelper.AssignTooltip(picPullbackRSI, ToolTipHelper.TrendRSI(true));
			ToolTipHelper.AssignTooltip(picPullbackCloseDirectionCount, ToolTipHelper.TrendCloseDirectionCount(true));
			ToolTipHelper.AssignTooltip(picPullbackParabolic, ToolTipHelper.TrendParabolic(true));
			ToolTipHelper.AssignTooltip(picPullbackRelativeStrength, ToolTipHelper.TrendRelativeStrength(true));
			ToolTipHelper.AssignTooltip(picPullbackADXTrippleSlope, ToolTipHelper.TrendADXTrippleSlope(true));
			ToolTipHelper.AssignTooltip(picPullbackMACDCrossover, ToolTipHelper.TrendMACDCrossover(true));
			ToolTipHelper.AssignTooltip(picPullbackConnorsRSI, ToolTipHelper.TrendConnorsRSI(true));
			ToolTipHelper.AssignTooltip(picPullbackConsDownUp, ToolTipHelper.TrendConsecutiveUpDown(true));
			ToolTipHelper.AssignTooltip(picPullbackGap, ToolTipHelper.TrendGap(true));
			ToolTipHelper.AssignTooltip(picPullbackStretchBelowAbove, ToolTipHelper.TrendStretchBelowAbove(true));
			ToolTipHelper.AssignTooltip(picPullbackCloseBottomTopRange, ToolTipHelper.TrendCloseInBottomTopPercent(true));
			ToolTipHelper.AssignTooltip(picPullbackCloseLowerHigherThanOpen, ToolTipHelper.TrendCloseIsPercentLowerHigherThanOpen(true));
			ToolTipHelper.AssignTooltip(picPullbackPercentB, ToolTipHelper.TrendPercentB(true));
			ToolTipHelper.AssignTooltip(picPullbackWilliamsR, ToolTipHelper.TrendWilliamsR(true));
			ToolTipHelper.AssignTooltip(picPullbackStochasticK, ToolTipHelper.TrendStochasticK(true));
			ToolTipHelper.AssignTooltip(picPullbackZScore, ToolTipHelper.TrendZScore(true));
			ToolTipHelper.AssignTooltip(picPullbackMoneyFlowIndex, ToolTipHelper.TrendMoneyFlowIndex(true));
			ToolTipHelper.AssignTooltip(picPullbackDoubleB, ToolTipHelper.TrendDoublePercentB(true));
			ToolTipHelper.AssignTooltip(picPullbackStochasticRSI, ToolTipHelper.TrendStochasticRSI(true));
			// The last five pullback icons carry Pullback as a suffix (picDIMinusPullback through
			// picDeMark9Pullback), so a search on the picPullback prefix misses them.
			ToolTipHelper.AssignTooltip(picDIMinusPullback, ToolTipHelper.TrendDIMinus(true));
			ToolTipHelper.AssignTooltip(picDIPlusPullback, ToolTipHelper.TrendDIPlus(true));
			ToolTipHelper.AssignTooltip(picDMIPullback, ToolTipHelper.TrendDMI(true));
			ToolTipHelper.AssignTooltip(picVWAPPullback, ToolTipHelper.TrendVWAP(true));
			ToolTipHelper.AssignTooltip(picDeMark9Pullback, ToolTipHelper.DeMark9(true));

			// The order type icon is the only one in its group. It takes the OrderEntry builder
			// with no arguments.
			ToolTipHelper.AssignTooltip(picOrderType, ToolTipHelper.OrderEntry());

			// The time-based exit icons read fixed members. The rotation icon is named
			// picTimedBasedRotaionExit, and that spelling must be used to reach it, while its
			// member is TimedBasedRotationExit.
			ToolTipHelper.AssignTooltip(picTimedBasedDaysInTrade, ToolTipHelper.TimedBasedDaysInTrade);
			ToolTipHelper.AssignTooltip(picTimedBasedDaysNotProfitable, ToolTipHelper.TimedBasedDaysNotProfitable);
			ToolTipHelper.AssignTooltip(picTimedBasedRotaionExit, ToolTipHelper.TimedBasedRotationExit);

			// These profit target icons call the trend builders with their defaults, so they show
			// the same text as the matching trend icons. Only the percent target passes true as
			// its second argument.
			ToolTipHelper.AssignTooltip(picProfitTargetRSI, ToolTipHelper.TrendRSI());
			// False is passed explicitly as the first argument because C# positional arguments
			// need it before true can reach the second parameter.
			ToolTipHelper.AssignTooltip(picProfitTargetPercent, ToolTipHelper.TrendPercentReturn(false, true));
			// The ATR and SMA targets have builders of their own under the ProfitTarget prefix.
			// The other profit target icons borrow trend builders.
			ToolTipHelper.AssignTooltip(picProfitTargetATR, ToolTipHelper.ProfitTargetATR());
			ToolTipHelper.AssignTooltip(picProfitTargetSMA, ToolTipHelper.ProfitTargetSMA());
			// The percent R target takes the Williams R trend text. The percent B and double B
			// targets below likewise take their trend builders with defaults.
			ToolTipHelper.AssignTooltip(picProfitTargetPercentR, ToolTipHelper.TrendWilliamsR());
			ToolTipHelper.AssignTooltip(picProfitTargetPercentB, ToolTipHelper.TrendPercentB());
			ToolTipHelper.AssignTooltip(picProfitTargetDoubleB, ToolTipHelper.TrendDoublePercentB());

			// The two volatility exit icons read fixed members, not builders.
			ToolTipHelper.AssignTooltip(picVolatilityExitHV, ToolTipHelper.VolatilityExitsHVFilter);
			ToolTipHelper.AssignTooltip(picVolatilityExitATRPercent, ToolTipHelper.VolatilityExitsATRPercentFilter);

			// Ten technical exit icons take their own TechnicalExits builders with no arguments.
			// Only VWAP and DeMark 9 after them borrow trend builders.
			ToolTipHelper.AssignTooltip(picTechnicalExitBollinger, ToolTipHelper.TechnicalExitsBollingerBand());
			ToolTipHelper.AssignTooltip(picTechnicalExitKeltner, ToolTipHelper.TechnicalExitsKeltnerChannel());
			ToolTipHelper.AssignTooltip(picTechnicalExitSMACrossover, ToolTipHelper.TechnicalExitsSMACrossOver());
			// The control is named picTechnicalExitDonchain. Its builder is
			// TechnicalExitsDonchianChannel.
			ToolTipHelper.AssignTooltip(picTechnicalExitDonchain, ToolTipHelper.TechnicalExitsDonchianChannel());
			ToolTipHelper.AssignTooltip(picTechnicalExitGap, ToolTipHelper.TechnicalExitsGap());
			ToolTipHelper.AssignTooltip(picTechnicalExitSlope, ToolTipHelper.TechnicalExitsSlope());
			ToolTipHelper.AssignTooltip(picTechnicalExitParabolic, ToolTipHelper.TechnicalExitsParabolic());
			ToolTipHelper.AssignTooltip(picTechnicalExitPriceMA, ToolTipHelper.TechnicalExitsPriceMA());
			ToolTipHelper.AssignTooltip(picTechnicalExitPercent, ToolTipHelper.TechnicalExitsPercentReturn());
			ToolTipHelper.AssignTooltip(picTechnicalExitRelativeStrength, ToolTipHelper.TechnicalExitsRelativeStrength());
			// The VWAP and DeMark 9 exits have no TechnicalExits builder of their own. They reuse
			// the trend builders with the second argument set to true, and VWAP also keeps true as
			// the first.
			ToolTipHelper.AssignTooltip(picTechnicalExitVWAP, ToolTipHelper.TrendVWAP(true, true));
			// The control name begins with pict, not pic like its neighbours, so a search on
			// picTechnicalExit misses it.
			ToolTipHelper.AssignTooltip(pictTechnicalExitDeMark9, ToolTipHelper.DeMark9(false, true));

			// Stop texts are read as members rather than built by a call, so they take no section
			// flags.
			ToolTipHelper.AssignTooltip(picStopLossPercent, ToolTipHelper.StopLossPercent);
			// The two stop loss and two trailing stop icons each have a separate member, with no
			// pairing between the percent and ATR variants.
			ToolTipHelper.AssignTooltip(picStopLossATR, ToolTipHelper.StopLossATR);
			ToolTipHelper.AssignTooltip(picTrailingStopPercent, ToolTipHelper.TrailingStopPercent);
			ToolTipHelper.AssignTooltip(picTrailingStopATR, ToolTipHelper.TrailingStopATR);

			//Ranking/Reranking
			ToolTipHelper.AssignTooltip(picRankingNoRanking, ToolTipHelper.RankingNoRanking);
			// The highest and lowest icons for one indicator share a single text, so that text has
			// to read for both directions. A few indicators have only one side here, such as the
			// largest gap, and above and below SMA take separate texts.
			ToolTipHelper.AssignTooltip(picRankingHighestADL, ToolTipHelper.RankingADL);
			ToolTipHelper.AssignTooltip(picRankingLowestADL, ToolTipHelper.RankingADL);
			ToolTipHelper.AssignTooltip(picRankingHighestATRPercent, ToolTipHelper.RankingATRPercent);
			ToolTipHelper.AssignTooltip(picRankingLowestATRPercent, ToolTipHelper.RankingATRPercent);
			ToolTipHelper.AssignTooltip(picRankingHighestADLNorm, ToolTipHelper.RankingADLNormalized);
			ToolTipHelper.AssignTooltip(picRankingLowestADLNorm, ToolTipHelper.RankingADLNormalized);
			ToolTipHelper.AssignTooltip(picRankingHighestADX, ToolTipHelper.RankingADX);
			ToolTipHelper.AssignTooltip(picRankingLowestADX, ToolTipHelper.RankingADX);
			ToolTipHelper.AssignTooltip(picRankingHighestBeta, ToolTipHelper.RankingBeta);
			ToolTipHelper.AssignTooltip(picRankingLowestBeta, ToolTipHelper.RankingBeta);
			ToolTipHelper.AssignTooltip(picRankingHighestBetaCAPM, ToolTipHelper.RankingBetaCAPM);
			ToolTipHelper.AssignTooltip(picRankingLowestBetaCAPM, ToolTipHelper.RankingBetaCAPM);
			ToolTipHelper.AssignTooltip(picRankingHighestChaikinMoneyFlow, ToolTipHelper.RankingChaikinMoneyFlow);
			// The Chaikin icons do not form pairs. Money flow has only a highest icon, while the
			// oscillator and its normalized form have only lowest icons, each with its own member.
			ToolTipHelper.AssignTooltip(picRankingLowestChaikinOscillator, ToolTipHelper.RankingChaikinOscillator);
			ToolTipHelper.AssignTooltip(picRankingLowestChaikinOscillatorNorm, ToolTipHelper.RankingChaikinOscillatorNormalized);
			ToolTipHelper.AssignTooltip(picRankingHighestCorrelation, ToolTipHelper.RankingCorrelation);
			ToolTipHelper.AssignTooltip(picRankingLowestCorrelation, ToolTipHelper.RankingCorrelation);
			ToolTipHelper.AssignTooltip(picRankingHighestCRSI, ToolTipHelper.RankingCRSI);
			ToolTipHelper.AssignTooltip(picRankingLowestCRSI, ToolTipHelper.RankingCRSI);
			ToolTipHelper.AssignTooltip(picRankingHighestDIMINUS, ToolTipHelper.RankingDIMINUS);
			ToolTipHelper.AssignTooltip(picRankingLowestDIMINUS, ToolTipHelper.RankingDIMINUS);
			ToolTipHelper.AssignTooltip(picRankingHighestDIPLUS, ToolTipHelper.RankingDIPLUS);
			ToolTipHelper.AssignTooltip(picRankingLowestDIPLUS, ToolTipHelper.RankingDIPLUS);
			ToolTipHelper.AssignTooltip(picRankingHighestDollarVolume, ToolTipHelper.RankingDollarVolume);
			ToolTipHelper.AssignTooltip(picRankingLowestDollarVolume, ToolTipHelper.RankingDollarVolume);
			ToolTipHelper.AssignTooltip(picRankingHighestExpansion, ToolTipHelper.RankingExpansion);
			ToolTipHelper.AssignTooltip(picRankingLowestExpansion, ToolTipHelper.RankingExpansion);
			ToolTipHelper.AssignTooltip(picRankingLargestGap, ToolTipHelper.RankingGap);
			ToolTipHelper.AssignTooltip(picRankingHighestHV, ToolTipHelper.RankingHV);
			ToolTipHelper.AssignTooltip(picRankingLowestHV, ToolTipHelper.RankingHV);
			ToolTipHelper.AssignTooltip(picRankingHighestOBV, ToolTipHelper.RankingOBV);
			ToolTipHelper.AssignTooltip(picRankingLowestOBV, ToolTipHelper.RankingOBV);
			ToolTipHelper.AssignTooltip(picRankingHighestOBVNorm, ToolTipHelper.RankingOBVNormalized);
			ToolTipHelper.AssignTooltip(picRankingLowestOBVNorm, ToolTipHelper.RankingOBVNormalized);
			ToolTipHelper.AssignTooltip(picRankingHighestMFI, ToolTipHelper.RankingMFI);
			ToolTipHelper.AssignTooltip(picRankingLowestMFI, ToolTipHelper.RankingMFI);
			ToolTipHelper.AssignTooltip(picRankingHighestMoneyFlow, ToolTipHelper.RankingMoneyFlow);
			ToolTipHelper.AssignTooltip(picRankingLowestMoneyFlow, ToolTipHelper.RankingMoneyFlow);
			ToolTipHelper.AssignTooltip(picRankingHighestMoneyFlowNorm, ToolTipHelper.RankingMoneyFlowNormalized);
			ToolTipHelper.AssignTooltip(picRankingLowestMoneyFlowNorm, ToolTipHelper.RankingMoneyFlowNormalized);
			// Percent R has only a highest icon and percent B only a lowest one, so they read two
			// different members.
			ToolTipHelper.AssignTooltip(picRankingHighestPercentR, ToolTipHelper.RankingPercentR);
			ToolTipHelper.AssignTooltip(picRankingLowestPercentB, ToolTipHelper.RankingPercentB);
			ToolTipHelper.AssignTooltip(picRankingHighestPrice, ToolTipHelper.RankingPrice);
			ToolTipHelper.AssignTooltip(picRankingLowestPrice, ToolTipHelper.RankingPrice);
			ToolTipHelper.AssignTooltip(picRankingHighestROC, ToolTipHelper.RankingROC);
			ToolTipHelper.AssignTooltip(picRankingLowestROC, ToolTipHelper.RankingROC);
			ToolTipHelper.AssignTooltip(picRankingHighestRSI, ToolTipHelper.RankingRSI);
			ToolTipHelper.AssignTooltip(picRankingLowestRSI, ToolTipHelper.RankingRSI);
			ToolTipHelper.AssignTooltip(picRankingHighestAboveSMA, ToolTipHelper.RankingAboveSMA);
			ToolTipHelper.AssignTooltip(picRankingHighestBelowSMA, ToolTipHelper.RankingBelowSMA);
			ToolTipHelper.AssignTooltip(picRankingHighestSlope, ToolTipHelper.RankingSlope);
			ToolTipHelper.AssignTooltip(picRankingLowestSlope, ToolTipHelper.RankingSlope);
			ToolTipHelper.AssignTooltip(picRankingHighestSortino, ToolTipHelper.RankingSortino);
			ToolTipHelper.AssignTooltip(picRankingLowestSortino, ToolTipHelper.RankingSortino);
			ToolTipHelper.AssignTooltip(picRankingHighestSharpe, ToolTipHelper.RankingSharpe);
			ToolTipHelper.AssignTooltip(picRankingLowestSharpe, ToolTipHelper.RankingSharpe);
			ToolTipHelper.AssignTooltip(picRankingHighestStochastic, ToolTipHelper.RankingStochastic);
			ToolTipHelper.AssignTooltip(picRankingLowestStochastic, ToolTipHelper.RankingStochastic);
			ToolTipHelper.AssignTooltip(picRankingHighestZScore, ToolTipHelper.RankingZScore);
			ToolTipHelper.AssignTooltip(picRankingLowestZScore, ToolTipHelper.RankingZScore);
			ToolTipHelper.AssignTooltip(picRankingHighestRelativeStrength, ToolTipHelper.RankingRelativeStrength);
			// The lowest relative strength icon is named picRankingLowestRelativeSrength. It
			// shares RankingRelativeStrength with the highest icon above.
			ToolTipHelper.AssignTooltip(picRankingLowestRelativeSrength, ToolTipHelper.RankingRelativeStrength);
			// The alternate relative strength pair reads a separate member, so editing
			// RankingRelativeStrength leaves these two icons unchanged.
			ToolTipHelper.AssignTooltip(picRankingHighestRelativeStrengthAlt, ToolTipHelper.RankingRelativeStrengthAlternate);
			ToolTipHelper.AssignTooltip(picRankingLowestRelativeStrengthAlt, ToolTipHelper.RankingRelativeStrengthAlternate);
			ToolTipHelper.AssignTooltip(picRankingHighestAOC, ToolTipHelper.RankingAOC);
			ToolTipHelper.AssignTooltip(picRankingLowestAOC, ToolTipHelper.RankingAOC);
			// Consecutive up days and down days are two icons with separate members rather than a
			// highest and lowest pair sharing one text.
			ToolTipHelper.AssignTooltip(picRankingConsUpDays, ToolTipHelper.RankingConsecutiveUpDays);
			ToolTipHelper.AssignTooltip(picRankingConsDownDays, ToolTipHelper.RankingConsecutiveDownDays);

			// The eight market exit icons each read a fixed member. Unlike the market entry block,
			// there is no global icon here.
			ToolTipHelper.AssignTooltip(picMarketExitSimpleMovingAverage, ToolTipHelper.MarketExitsSimpleMovingAverage);
			ToolTipHelper.AssignTooltip(picMarketExitSlope, ToolTipHelper.MarketExitsSlope);
			ToolTipHelper.AssignTooltip(picMarketExitATRPercent, ToolTipHelper.MarketExitsATRPercent);
			ToolTipHelper.AssignTooltip(picMarketExitMarketPrice, ToolTipHelper.MarketExitsMarketPrice);
			ToolTipHelper.AssignTooltip(picMarketExitDonchianTrend, ToolTipHelper.MarketExitsDonchianTrend);
			// The member is spelled MarketExitsDonchianTrandingRange, and the icon name
			// picMarketExitDonchianTrendingRange differs from it.
			ToolTipHelper.AssignTooltip(picMarketExitDonchianTrendingRange, ToolTipHelper.MarketExitsDonchianTrandingRange);
			ToolTipHelper.AssignTooltip(picMarketExitPercentReturn, ToolTipHelper.MarketExitsPercentReturn);
			ToolTipHelper.AssignTooltip(picMarketExitMarketPriceSMA, ToolTipHelper.MarketExitsMarketPriceSMA);

			// The last two assignments cover the results view icons for the Sharpe and Sortino
			// figures and for Monte Carlo. Each reads its own member.
			ToolTipHelper.AssignTooltip(picDailyAnnualizedSharpeSortino, ToolTipHelper.ViewResultsDailyAnnualizedSharpeSortino);
			ToolTipHelper.AssignTooltip(picMonteCarlo, ToolTipHelper.ViewResultsMonteCarlo);
		}
	}
}
