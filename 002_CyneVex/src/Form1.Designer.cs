using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyneVex
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable; Dispose is in Form1.ResultsMenuAndFutures.cs.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.loadSavedSuiteToolStripMenuItem = new ToolStripMenuItem();
            this.saveCurrentSuiteToolStripMenuItem = new ToolStripMenuItem();
            this.loadDefaultSystemsToolStripMenuItem = new ToolStripMenuItem();
            this.loadResultsToolStripMenuItem = new ToolStripMenuItem();
            this.saveCurrentResultsToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItemSaveResult = new ToolStripMenuItem();
            this.clearResultsFolderToolStripMenuItem = new ToolStripMenuItem();
            this.showCurrentSuiteLocationToolStripMenuItem = new ToolStripMenuItem();
            this.showCurrentResultsLocationToolStripMenuItem = new ToolStripMenuItem();
            this.showCurrentStockSetsLocationToolStripMenuItem = new ToolStripMenuItem();
            this.settingsToolStripMenuItem = new ToolStripMenuItem();
            this.saveSystemSettingsToolStripMenuItem = new ToolStripMenuItem();
            this.enableSavingSuiteConfigAfterRunToolStripMenuItem = new ToolStripMenuItem();
            this.enableSavingResultAfterRunToolStripMenuItem = new ToolStripMenuItem();
            this.resultToolStripMenuItem = new ToolStripMenuItem();
            this.resultsGraphsConfigurationToolStripMenuItem = new ToolStripMenuItem();
            this.emailConfigurationToolStripMenuItem = new ToolStripMenuItem();
            this.configureExclusionListToolStripMenuItem = new ToolStripMenuItem();
            this.editFuturesMetaDataToolStripMenuItem = new ToolStripMenuItem();
            this.stockSetsToolStripMenuItem = new ToolStripMenuItem();
            this.generateAllStockSetsAndICFilesToolStripMenuItem = new ToolStripMenuItem();
            this.generateIndexConstituentsToolStripMenuItem = new ToolStripMenuItem();
            this.generateIndexStockSetsToolStripMenuItem = new ToolStripMenuItem();
            this.generateFullStockSetsToolStripMenuItem = new ToolStripMenuItem();
            this.generateIPOStockSetToolStripMenuItem = new ToolStripMenuItem();
            this.generateLowDollarValueStockSetToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.rollBackToolStripMenuItemToolStripMenuItem = new ToolStripMenuItem();
            this.signOutToolStripMenuItem = new ToolStripMenuItem();
            this.goToEntryToolStripMenuItem = new ToolStripMenuItem();
            this.goToEndToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripDebugTrades = new ToolStripMenuItem();
            this.contextMenuStripTradesList = new ContextMenuStrip();
            this.tabMainTabControl = new TabControl();
            this.tabControl = new TabControl();
            this.tabResearchBacktest = new TabPage();
            this.tabLiveTrading = new TabPage();
            this.tabSuite = new TabPage();
            this.tabAddEditSystem = new TabPage();
            this.tabMonteCarlo = new TabPage();
            this.tabViewResults = new TabPage();
            this.tabResultTrades = new TabPage();
            this.tabCharts = new TabPage();
            this.tabOrders = new TabPage();
            this.splitContainer4 = new SplitContainer();
            this.splitContainer3 = new SplitContainer();
            this.panAllResultsSystemParams = new Panel();
            this.panelSuiteCenter = new FlowLayoutPanel();
            this.panelAddEditSystem = new FlowLayoutPanel();
            this.panelPhantomAdvanced = new Panel();
            this.panel256 = new Panel();
            this.panRunRubustnessIV = new Panel();
            this.panelShowHideStats = new Panel();
            this.panel4 = new FlowLayoutPanel();
            this.flowResultsButtons = new FlowLayoutPanel();
            this.flowSuiteToolbar = new FlowLayoutPanel();
            this.flowComboButtons = new FlowLayoutPanel();
            this.flowSystemToolbar = new FlowLayoutPanel();
            this.flowHelpSystem = new FlowLayoutPanel();
            this.flowMonteCarlo = new FlowLayoutPanel();
            this.flowResultOptions = new FlowLayoutPanel();
            this.flowResultLists = new FlowLayoutPanel();
            this.flowCharts = new FlowLayoutPanel();
            this.tableAllResultsSystemParams = new TableLayoutPanel();
            this.tableSuiteParams = new TableLayoutPanel();
            this.tableSuiteAllSystems = new TableLayoutPanel();
            this.tableAddEditSystem = new TableLayoutPanel();
            this.tableViewResults = new TableLayoutPanel();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.groupSuiteComboSystems = new GroupBox();
            this.groupBox18 = new GroupBox();
            this.runTestButton = new Button();
            this.btnRunOrders = new Button();
            this.btnCancel = new Button();
            this.btnCheckForUpdate = new Button();
            this.btwQTXBacktester = new Button();
            this.btnClearSelectedResults = new Button();
            this.btnClearResultsCache = new Button();
            this.button11 = new Button();
            this.butSuiteAddCombo = new Button();
            this.butSuiteModifyCombo = new Button();
            this.butCopySuiteCombo = new Button();
            this.butSuiteDeleteCombo = new Button();
            this.button1 = new Button();
            this.butSuiteRunSelectedCombo = new Button();
            this.btnRunCurrentSuiteComboAtAllocation = new Button();
            this.btnRobustnessComboRunMaxPositions1 = new Button();
            this.btnUpdateSystems = new Button();
            this.btnSendToMainSuite = new Button();
            this.btnEditStockSet = new Button();
            this.btnSetSystemCalendar = new Button();
            this.btnRunMonteCarloSimulation = new Button();
            this.btnRunRubustnessIV = new Button();
            this.btnResetShowSystems = new Button();
            this.progressFileLoad = new ProgressBar();
            this.progressLabel = new Label();
            this.labExecutionTime = new Label();
            this.labPhantomCount = new Label();
            this.lbVersion = new Label();
            this.lbNewVersion = new Label();
            this.lbDefaultInterestRate = new Label();
            this.lbLockUnlockSystem = new Label();
            this.lbPhantomAdvancedSettings = new Label();
            this.label35 = new Label();
            this.lbSystemSettingsShowHide = new Label();
            this.labRobustnessIV_SelectedOptions = new Label();
            this.lbAdjustedCAGR_MDD = new Label();
            this.labelShowHideStats = new Label();
            this.labelShowHideBySuiteComboEquities = new Label();
            this.lbShowHideSystemsPerformaceCurve = new Label();
            this.listAllResults = new ListView();
            this.listFullResultsRecord = new ListView();
            this.lvSystems = new ListView();
            this.lvSuiteSuiteCombos = new ListView();
            this.lvSuiteCombos = new ListView();
            this.lvMonteCarloStatistics = new ListView();
            this.lvTestResults = new ListView();
            this.listViewStatsForSuite = new ListView();
            this.lvYearlySummary = new ListView();
            this.lvMonthlyPerformance = new ListView();
            this.listTrades = new ListView();
            this.lvCorrelationMatrix = new ListView();
            this.lvLastGeneratedOrders = new ListView();
            this.textStartDate = new TextBox();
            this.textEndDate = new TextBox();
            this.textCustomBenchmarkSymbol = new TextBox();
            this.textDefaultInterestFrom = new TextBox();
            this.textDefaultInterestTo = new TextBox();
            this.textFuturesAdjustedPath = new TextBox();
            this.textFuturesUnAdjustedPath = new TextBox();
            this.textUpgradeServerPath = new TextBox();
            this.textSuiteComboSuiteAllocation = new TextBox();
            this.textSystemName = new TextBox();
            this.textStockPath = new TextBox();
            this.textPercentEquity = new TextBox();
            this.textKeltnerDays = new TextBox();
            this.textMonteCarloNumerOfEquities = new TextBox();
            this.textMonteCarloIterations = new TextBox();
            this.textMonteCarloDuration = new TextBox();
            this.textRobustnessIVPercentage = new TextBox();
            this.comAutosaveConfig = new ComboBox();
            this.comIsAllowNDU = new ComboBox();
            this.comLiveOrdersMode = new ComboBox();
            this.comSystemStockSetList = new ComboBox();
            this.comDirection = new ComboBox();
            this.comPhantomSystem = new ComboBox();
            this.comMonteCarloTypeOfSimulation = new ComboBox();
            this.comMonteCarloSimulationOn = new ComboBox();
            this.comMonteCarloAutostart = new ComboBox();
            this.comShowBenchmark = new ComboBox();
            this.comShowHideDrawDown = new ComboBox();
            this.comShowHideBenchmarkDrawDown = new ComboBox();
            this.comGroupSelection = new ComboBox();
            this.comSharpeSortino = new ComboBox();
            this.comChartType = new ComboBox();
            this.comShowAllOrSomeDailyPositions = new ComboBox();
            this.comShowAllOrSomeExposures = new ComboBox();
            this.comShowAllOrSomeRollingReturns = new ComboBox();
            this.comShowAllOrSomeRollingCAGR = new ComboBox();
            this.comShowCorrelationBy = new ComboBox();
            this.chUseAllDays = new CheckBox();
            this.chApplyInterestRates = new CheckBox();
            this.chSuiteComboSuiteRun = new CheckBox();
            this.chEnableRobustnessTests = new CheckBox();
            this.chRobustnessIVRemoveFromBottom = new CheckBox();
            this.chBoxListBySuiteCombos = new CheckedListBox();
            this.chLbPerformanceCurveSystems = new CheckedListBox();
            this.trackBarRobustnessIV_Sensitivity = new TrackBar();
            this.webBrowserSettings = new WebBrowser();
            this.plotView1 = new OxyPlot.WindowsForms.PlotView();
            this.plotLogSuiteCombos = new OxyPlot.WindowsForms.PlotView();
            this.plotDD = new OxyPlot.WindowsForms.PlotView();
            this.plotLinearAll = new OxyPlot.WindowsForms.PlotView();
            this.plotLinearCombined = new OxyPlot.WindowsForms.PlotView();
            this.plotView2 = new OxyPlot.WindowsForms.PlotView();
            this.plotViewMonteCarlo = new OxyPlot.WindowsForms.PlotView();
            this.plotDailyOrders = new OxyPlot.WindowsForms.PlotView();
            this.plotDailyTrades = new OxyPlot.WindowsForms.PlotView();
            this.plotDailyPositions = new OxyPlot.WindowsForms.PlotView();
            this.plotTotalExposure = new OxyPlot.WindowsForms.PlotView();
            this.plotTotalOvernightExposure = new OxyPlot.WindowsForms.PlotView();
            this.plotFuturesTotalExposure = new OxyPlot.WindowsForms.PlotView();
            this.plotFuturesOvernightExposure = new OxyPlot.WindowsForms.PlotView();
            this.plotRollingReturns = new OxyPlot.WindowsForms.PlotView();
            this.plotDailyCAGR = new OxyPlot.WindowsForms.PlotView();
            this.plotDailySharpeRatio = new OxyPlot.WindowsForms.PlotView();
            this.plotHV100 = new OxyPlot.WindowsForms.PlotView();
            this.plotRollingCandidatesSuiteCount = new OxyPlot.WindowsForms.PlotView();
            this.picSuiteOpen = new PictureBox();
            this.picSuiteSave = new PictureBox();
            this.picSaveSavedSuite = new PictureBox();
            this.picSuiteRunSystem = new PictureBox();
            this.picSuiteAddSystem = new PictureBox();
            this.picSuiteCopySystem = new PictureBox();
            this.picSuiteImportSystem = new PictureBox();
            this.picSuiteExportSystem = new PictureBox();
            this.picSuiteDeleteSystem = new PictureBox();
            this.picSortSystems = new PictureBox();
            this.picLockUnlockSystemList = new PictureBox();
            this.picEditSystem = new PictureBox();
            this.picLoadSavedSuite = new PictureBox();
            this.picSaveSystem = new PictureBox();
            this.picRunSystem = new PictureBox();
            this.picRunSystem100Percent = new PictureBox();
            this.picAddSystem = new PictureBox();
            this.picCopySystem = new PictureBox();
            this.picImportSystem = new PictureBox();
            this.picExportSystem = new PictureBox();
            this.picDeleteSystem = new PictureBox();
            this.picLockUnlockSystem = new PictureBox();
            this.picSelectAdjustedFuturesPath = new PictureBox();
            this.picSelectUnAdjustedFuturesPath = new PictureBox();
            this.picSuiteParamsGlobalElements = new PictureBox();
            this.picSuiteParamsAllocations = new PictureBox();
            this.picSuiteParamsPositionLimit = new PictureBox();
            this.picSuiteParamsRobustnessTests = new PictureBox();
            this.picDailyAnnualizedSharpeSortino = new PictureBox();
            this.picMonteCarlo = new PictureBox();
            this.picDIMinusPullback = new PictureBox();
            this.picDIPlusPullback = new PictureBox();
            this.picDMIPullback = new PictureBox();
            this.picDeMark9 = new PictureBox();
            this.picDeMark9Pullback = new PictureBox();
            this.picEntriesCorrelation = new PictureBox();
            this.picEntriesDollarVolume = new PictureBox();
            this.picEntriesHVRange = new PictureBox();
            this.picEntriesLongLookbackATRFilter = new PictureBox();
            this.picEntriesLongLookbackHV = new PictureBox();
            this.picEntriesPositionSizing = new PictureBox();
            this.picEntriesPriceFilter = new PictureBox();
            this.picEntriesReentryLimits = new PictureBox();
            this.picEntriesShortLookbackATR = new PictureBox();
            this.picEntriesShortLookbackHV = new PictureBox();
            this.picEntriesVolumeFilter = new PictureBox();
            this.picEntriesVolumeHVFilter = new PictureBox();
            this.picEntriesVolumeRange = new PictureBox();
            this.picGlobalElements = new PictureBox();
            this.picMarketEntryATRPercent = new PictureBox();
            this.picMarketEntryDonchianTradingRange = new PictureBox();
            this.picMarketEntryDonchianTrend = new PictureBox();
            this.picMarketEntryGlobal = new PictureBox();
            this.picMarketEntryMA = new PictureBox();
            this.picMarketEntryMarketPrice = new PictureBox();
            this.picMarketEntryMarketPriceSMA = new PictureBox();
            this.picMarketEntryPercentReturn = new PictureBox();
            this.picMarketEntrySlope = new PictureBox();
            this.picMarketExitATRPercent = new PictureBox();
            this.picMarketExitDonchianTrend = new PictureBox();
            this.picMarketExitDonchianTrendingRange = new PictureBox();
            this.picMarketExitMarketPrice = new PictureBox();
            this.picMarketExitMarketPriceSMA = new PictureBox();
            this.picMarketExitPercentReturn = new PictureBox();
            this.picMarketExitSimpleMovingAverage = new PictureBox();
            this.picMarketExitSlope = new PictureBox();
            this.picOrderType = new PictureBox();
            this.picProfitTargetATR = new PictureBox();
            this.picProfitTargetDoubleB = new PictureBox();
            this.picProfitTargetPercent = new PictureBox();
            this.picProfitTargetPercentB = new PictureBox();
            this.picProfitTargetPercentR = new PictureBox();
            this.picProfitTargetRSI = new PictureBox();
            this.picProfitTargetSMA = new PictureBox();
            this.picPullback = new PictureBox();
            this.picPullbackADXFilter = new PictureBox();
            this.picPullbackADXTrippleSlope = new PictureBox();
            this.picPullbackBollingerBand = new PictureBox();
            this.picPullbackCloseBottomTopRange = new PictureBox();
            this.picPullbackCloseDirectionCount = new PictureBox();
            this.picPullbackCloseLowerHigherThanOpen = new PictureBox();
            this.picPullbackConnorsRSI = new PictureBox();
            this.picPullbackConsDownUp = new PictureBox();
            this.picPullbackDonchianChannel = new PictureBox();
            this.picPullbackDoubleB = new PictureBox();
            this.picPullbackGap = new PictureBox();
            this.picPullbackKeltner = new PictureBox();
            this.picPullbackMACDCrossover = new PictureBox();
            this.picPullbackMoneyFlowIndex = new PictureBox();
            this.picPullbackParabolic = new PictureBox();
            this.picPullbackPercent = new PictureBox();
            this.picPullbackPercentB = new PictureBox();
            this.picPullbackPriceMA = new PictureBox();
            this.picPullbackRSI = new PictureBox();
            this.picPullbackRelativeStrength = new PictureBox();
            this.picPullbackSMACrossover = new PictureBox();
            this.picPullbackSlope = new PictureBox();
            this.picPullbackStochasticK = new PictureBox();
            this.picPullbackStochasticRSI = new PictureBox();
            this.picPullbackStretchBelowAbove = new PictureBox();
            this.picPullbackWilliamsR = new PictureBox();
            this.picPullbackZScore = new PictureBox();
            this.picRankingConsDownDays = new PictureBox();
            this.picRankingConsUpDays = new PictureBox();
            this.picRankingHighestADL = new PictureBox();
            this.picRankingHighestADLNorm = new PictureBox();
            this.picRankingHighestADX = new PictureBox();
            this.picRankingHighestAOC = new PictureBox();
            this.picRankingHighestATRPercent = new PictureBox();
            this.picRankingHighestAboveSMA = new PictureBox();
            this.picRankingHighestBelowSMA = new PictureBox();
            this.picRankingHighestBeta = new PictureBox();
            this.picRankingHighestBetaCAPM = new PictureBox();
            this.picRankingHighestCRSI = new PictureBox();
            this.picRankingHighestChaikinMoneyFlow = new PictureBox();
            this.picRankingHighestCorrelation = new PictureBox();
            this.picRankingHighestDIMINUS = new PictureBox();
            this.picRankingHighestDIPLUS = new PictureBox();
            this.picRankingHighestDollarVolume = new PictureBox();
            this.picRankingHighestExpansion = new PictureBox();
            this.picRankingHighestHV = new PictureBox();
            this.picRankingHighestMFI = new PictureBox();
            this.picRankingHighestMoneyFlow = new PictureBox();
            this.picRankingHighestMoneyFlowNorm = new PictureBox();
            this.picRankingHighestOBV = new PictureBox();
            this.picRankingHighestOBVNorm = new PictureBox();
            this.picRankingHighestPercentR = new PictureBox();
            this.picRankingHighestPrice = new PictureBox();
            this.picRankingHighestROC = new PictureBox();
            this.picRankingHighestRSI = new PictureBox();
            this.picRankingHighestRelativeStrength = new PictureBox();
            this.picRankingHighestRelativeStrengthAlt = new PictureBox();
            this.picRankingHighestSharpe = new PictureBox();
            this.picRankingHighestSlope = new PictureBox();
            this.picRankingHighestSortino = new PictureBox();
            this.picRankingHighestStochastic = new PictureBox();
            this.picRankingHighestZScore = new PictureBox();
            this.picRankingLargestGap = new PictureBox();
            this.picRankingLowestADL = new PictureBox();
            this.picRankingLowestADLNorm = new PictureBox();
            this.picRankingLowestADX = new PictureBox();
            this.picRankingLowestAOC = new PictureBox();
            this.picRankingLowestATRPercent = new PictureBox();
            this.picRankingLowestBeta = new PictureBox();
            this.picRankingLowestBetaCAPM = new PictureBox();
            this.picRankingLowestCRSI = new PictureBox();
            this.picRankingLowestChaikinOscillator = new PictureBox();
            this.picRankingLowestChaikinOscillatorNorm = new PictureBox();
            this.picRankingLowestCorrelation = new PictureBox();
            this.picRankingLowestDIMINUS = new PictureBox();
            this.picRankingLowestDIPLUS = new PictureBox();
            this.picRankingLowestDollarVolume = new PictureBox();
            this.picRankingLowestExpansion = new PictureBox();
            this.picRankingLowestHV = new PictureBox();
            this.picRankingLowestMFI = new PictureBox();
            this.picRankingLowestMoneyFlow = new PictureBox();
            this.picRankingLowestMoneyFlowNorm = new PictureBox();
            this.picRankingLowestOBV = new PictureBox();
            this.picRankingLowestOBVNorm = new PictureBox();
            this.picRankingLowestPercentB = new PictureBox();
            this.picRankingLowestPrice = new PictureBox();
            this.picRankingLowestROC = new PictureBox();
            this.picRankingLowestRSI = new PictureBox();
            this.picRankingLowestRelativeSrength = new PictureBox();
            this.picRankingLowestRelativeStrengthAlt = new PictureBox();
            this.picRankingLowestSharpe = new PictureBox();
            this.picRankingLowestSlope = new PictureBox();
            this.picRankingLowestSortino = new PictureBox();
            this.picRankingLowestStochastic = new PictureBox();
            this.picRankingLowestZScore = new PictureBox();
            this.picRankingNoRanking = new PictureBox();
            this.picRiskManager = new PictureBox();
            this.picStopLossATR = new PictureBox();
            this.picStopLossPercent = new PictureBox();
            this.picTechnicalExitBollinger = new PictureBox();
            this.picTechnicalExitDonchain = new PictureBox();
            this.picTechnicalExitGap = new PictureBox();
            this.picTechnicalExitKeltner = new PictureBox();
            this.picTechnicalExitParabolic = new PictureBox();
            this.picTechnicalExitPercent = new PictureBox();
            this.picTechnicalExitPriceMA = new PictureBox();
            this.picTechnicalExitRelativeStrength = new PictureBox();
            this.picTechnicalExitSMACrossover = new PictureBox();
            this.picTechnicalExitSlope = new PictureBox();
            this.picTechnicalExitVWAP = new PictureBox();
            this.picTimedBasedDaysInTrade = new PictureBox();
            this.picTimedBasedDaysNotProfitable = new PictureBox();
            this.picTimedBasedRotaionExit = new PictureBox();
            this.picTrailingStopATR = new PictureBox();
            this.picTrailingStopPercent = new PictureBox();
            this.picTrend = new PictureBox();
            this.picTrendADX = new PictureBox();
            this.picTrendADXTrippleSlope = new PictureBox();
            this.picTrendBollinger = new PictureBox();
            this.picTrendCloseDirectionCount = new PictureBox();
            this.picTrendCloseInBottomTop = new PictureBox();
            this.picTrendCloseIsLowerHigher = new PictureBox();
            this.picTrendConnorsRSI = new PictureBox();
            this.picTrendConsecutiveDownUp = new PictureBox();
            this.picTrendDIMinus = new PictureBox();
            this.picTrendDIPlus = new PictureBox();
            this.picTrendDMI = new PictureBox();
            this.picTrendDonchian = new PictureBox();
            this.picTrendDoubleB = new PictureBox();
            this.picTrendGap = new PictureBox();
            this.picTrendKeltner = new PictureBox();
            this.picTrendMACD = new PictureBox();
            this.picTrendMoneyFlowIndex = new PictureBox();
            this.picTrendParabolic = new PictureBox();
            this.picTrendPercent = new PictureBox();
            this.picTrendPercentB = new PictureBox();
            this.picTrendPriceMA = new PictureBox();
            this.picTrendRSI = new PictureBox();
            this.picTrendRelativeStrength = new PictureBox();
            this.picTrendSMACross = new PictureBox();
            this.picTrendSlope = new PictureBox();
            this.picTrendStochasticK = new PictureBox();
            this.picTrendStochasticRSI = new PictureBox();
            this.picTrendStretchBelowAbove = new PictureBox();
            this.picTrendVWAP = new PictureBox();
            this.picTrendWilliamsR = new PictureBox();
            this.picTrendZScore = new PictureBox();
            this.picVWAPPullback = new PictureBox();
            this.picVolatilityExitATRPercent = new PictureBox();
            this.picVolatilityExitHV = new PictureBox();
            this.pictTechnicalExitDeMark9 = new PictureBox();
            this.menuStrip1.SuspendLayout();
            this.tabMainTabControl.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();

            this.fileToolStripMenuItem.Text = "File";
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.loadSavedSuiteToolStripMenuItem, this.saveCurrentSuiteToolStripMenuItem, this.loadDefaultSystemsToolStripMenuItem, new ToolStripSeparator(), this.loadResultsToolStripMenuItem, this.saveCurrentResultsToolStripMenuItem, this.toolStripMenuItemSaveResult, this.clearResultsFolderToolStripMenuItem, new ToolStripSeparator(), this.showCurrentSuiteLocationToolStripMenuItem, this.showCurrentResultsLocationToolStripMenuItem, this.showCurrentStockSetsLocationToolStripMenuItem });
            this.loadSavedSuiteToolStripMenuItem.Text = "Open Suite... (Ctrl+O)";
            this.loadSavedSuiteToolStripMenuItem.Click += new EventHandler(this.loadSavedSuiteToolStripMenuItem_Click);
            this.saveCurrentSuiteToolStripMenuItem.Text = "Save Suite As... (Ctrl+Shift+S)";
            this.saveCurrentSuiteToolStripMenuItem.Click += new EventHandler(this.saveCurrentSuiteToolStripMenuItem_Click);
            this.loadDefaultSystemsToolStripMenuItem.Text = "Load Default Suite";
            this.loadDefaultSystemsToolStripMenuItem.Click += new EventHandler(this.loadDefaultSystemsToolStripMenuItem_Click);
            this.loadResultsToolStripMenuItem.Text = "Load Results...";
            this.loadResultsToolStripMenuItem.Click += new EventHandler(this.loadResultsToolStripMenuItem_Click);
            this.saveCurrentResultsToolStripMenuItem.Text = "Save Current Results";
            this.saveCurrentResultsToolStripMenuItem.Click += new EventHandler(this.saveCurrentResultsToolStripMenuItem_Click);
            this.toolStripMenuItemSaveResult.Text = "Save Selected Result Archive";
            this.toolStripMenuItemSaveResult.Click += new EventHandler(this.toolStripMenuItemSaveResult_Click);
            this.clearResultsFolderToolStripMenuItem.Text = "Clear Results Folder...";
            this.clearResultsFolderToolStripMenuItem.Click += new EventHandler(this.clearResultsFolderToolStripMenuItem_Click);
            this.showCurrentSuiteLocationToolStripMenuItem.Text = "Show Current Suite Location";
            this.showCurrentSuiteLocationToolStripMenuItem.Click += new EventHandler(this.showCurrentSuiteLocationToolStripMenuItem_Click);
            this.showCurrentResultsLocationToolStripMenuItem.Text = "Show Results Location";
            this.showCurrentResultsLocationToolStripMenuItem.Click += new EventHandler(this.showCurrentResultsLocationToolStripMenuItem_Click);
            this.showCurrentStockSetsLocationToolStripMenuItem.Text = "Show Stock Sets Location";
            this.showCurrentStockSetsLocationToolStripMenuItem.Click += new EventHandler(this.showCurrentStockSetsLocationToolStripMenuItem_Click);

            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.saveSystemSettingsToolStripMenuItem, this.enableSavingSuiteConfigAfterRunToolStripMenuItem, this.enableSavingResultAfterRunToolStripMenuItem, new ToolStripSeparator(), this.resultToolStripMenuItem, this.resultsGraphsConfigurationToolStripMenuItem, this.emailConfigurationToolStripMenuItem, this.configureExclusionListToolStripMenuItem, this.editFuturesMetaDataToolStripMenuItem });
            this.saveSystemSettingsToolStripMenuItem.Text = "Save System Settings After Run";
            this.saveSystemSettingsToolStripMenuItem.CheckOnClick = true;
            this.saveSystemSettingsToolStripMenuItem.Click += new EventHandler(this.resultsCheckBoxSettingChanged);
            this.enableSavingSuiteConfigAfterRunToolStripMenuItem.Text = "Save Suite Config After Run";
            this.enableSavingSuiteConfigAfterRunToolStripMenuItem.CheckOnClick = true;
            this.enableSavingSuiteConfigAfterRunToolStripMenuItem.Click += new EventHandler(this.resultsCheckBoxSettingChanged);
            this.enableSavingResultAfterRunToolStripMenuItem.Text = "Save Result After Run";
            this.enableSavingResultAfterRunToolStripMenuItem.CheckOnClick = true;
            this.enableSavingResultAfterRunToolStripMenuItem.Click += new EventHandler(this.resultsCheckBoxSettingChanged);
            this.resultToolStripMenuItem.Text = "Results Tables Configuration...";
            this.resultToolStripMenuItem.Click += new EventHandler(this.resultToolStripMenuItem_Click);
            this.resultsGraphsConfigurationToolStripMenuItem.Text = "Results Graphs Configuration...";
            this.resultsGraphsConfigurationToolStripMenuItem.Click += new EventHandler(this.resultsGraphsConfigurationToolStripMenuItem_Click);
            this.emailConfigurationToolStripMenuItem.Text = "E-mail Configuration...";
            this.emailConfigurationToolStripMenuItem.Click += new EventHandler(this.emailConfigurationToolStripMenuItem_Click);
            this.configureExclusionListToolStripMenuItem.Text = "Exclusion List...";
            this.configureExclusionListToolStripMenuItem.Click += new EventHandler(this.configureExclusionListToolStripMenuItem_Click);
            this.editFuturesMetaDataToolStripMenuItem.Text = "Edit Futures Metadata...";
            this.editFuturesMetaDataToolStripMenuItem.Click += new EventHandler(this.editFuturesMetaDataToolStripMenuItem_Click);

            this.stockSetsToolStripMenuItem.Text = "Stock Sets";
            this.stockSetsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.generateAllStockSetsAndICFilesToolStripMenuItem, this.generateIndexConstituentsToolStripMenuItem, this.generateIndexStockSetsToolStripMenuItem, this.generateFullStockSetsToolStripMenuItem, this.generateIPOStockSetToolStripMenuItem, this.generateLowDollarValueStockSetToolStripMenuItem });
            this.generateAllStockSetsAndICFilesToolStripMenuItem.Text = "Generate All Stock Sets and IC Files";
            this.generateAllStockSetsAndICFilesToolStripMenuItem.Click += new EventHandler(this.generateAllStockSetsAndICFilesToolStripMenuItem_Click);
            this.generateIndexConstituentsToolStripMenuItem.Text = "Generate Index Constituents";
            this.generateIndexConstituentsToolStripMenuItem.Click += new EventHandler(this.generateIndexConstituentsToolStripMenuItem_Click);
            this.generateIndexStockSetsToolStripMenuItem.Text = "Generate Index Stock Sets";
            this.generateIndexStockSetsToolStripMenuItem.Click += new EventHandler(this.generateIndexStockSetsToolStripMenuItem_Click);
            this.generateFullStockSetsToolStripMenuItem.Text = "Generate Full Stock Sets";
            this.generateFullStockSetsToolStripMenuItem.Click += new EventHandler(this.generateFullStockSetsToolStripMenuItem_Click);
            this.generateIPOStockSetToolStripMenuItem.Text = "Generate IPO Stock Sets";
            this.generateIPOStockSetToolStripMenuItem.Click += new EventHandler(this.generateIPOStockSetToolStripMenuItem_Click);
            this.generateLowDollarValueStockSetToolStripMenuItem.Text = "Generate Low Dollar Value Stock Sets";
            this.generateLowDollarValueStockSetToolStripMenuItem.Click += new EventHandler(this.generateLowDollarValueStockSetToolStripMenuItem_Click);

            this.helpToolStripMenuItem.Text = "Help";
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.aboutToolStripMenuItem, this.rollBackToolStripMenuItemToolStripMenuItem, this.signOutToolStripMenuItem });
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            this.rollBackToolStripMenuItemToolStripMenuItem.Text = "Roll Back Last Update";
            this.rollBackToolStripMenuItemToolStripMenuItem.Click += new EventHandler(this.rollBackToolStripMenuItemToolStripMenuItem_Click);
            this.signOutToolStripMenuItem.Text = "Sign Out";
            this.signOutToolStripMenuItem.Click += new EventHandler(this.signOutToolStripMenuItem_Click);
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem, this.settingsToolStripMenuItem, this.stockSetsToolStripMenuItem, this.helpToolStripMenuItem });

            this.panel4.Dock = DockStyle.Bottom;
            this.panel4.Height = 36;
            this.panel4.Paint += new PaintEventHandler(this.panel4_Paint);
            this.runTestButton.Text = "Run Suite (F10)";
            this.runTestButton.AutoSize = true;
            this.runTestButton.Click += new EventHandler(this.RunSuite_Click);
            this.btnRunOrders.Text = "Generate Orders (F7)";
            this.btnRunOrders.AutoSize = true;
            this.btnRunOrders.Click += new EventHandler(this.RunOrders_Click);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.AutoSize = true;
            this.btnCancel.Enabled = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.progressFileLoad.Size = new Size(200, 23);
            this.progressLabel.AutoSize = true;
            this.progressLabel.Margin = new Padding(3, 8, 3, 0);
            this.labExecutionTime.AutoSize = true;
            this.labExecutionTime.Margin = new Padding(3, 8, 3, 0);
            this.labPhantomCount.AutoSize = true;
            this.labPhantomCount.Margin = new Padding(3, 8, 3, 0);
            this.btnCheckForUpdate.Text = "Check for Update";
            this.btnCheckForUpdate.AutoSize = true;
            this.btnCheckForUpdate.Click += new EventHandler(this.btnCheckForUpdate_Click);
            this.lbVersion.AutoSize = true;
            this.lbVersion.Margin = new Padding(3, 8, 3, 0);
            this.lbNewVersion.Text = "A new version is available";
            this.lbNewVersion.AutoSize = true;
            this.lbNewVersion.Margin = new Padding(3, 8, 3, 0);
            this.lbNewVersion.ForeColor = Color.Red;
            this.lbNewVersion.Cursor = Cursors.Hand;
            this.lbNewVersion.Visible = false;
            this.lbNewVersion.Click += new EventHandler(this.btnCheckForUpdate_Click);
            this.panel4.Controls.AddRange(new Control[] { this.runTestButton, this.btnRunOrders, this.btnCancel, this.progressFileLoad, this.progressLabel, this.labExecutionTime, this.labPhantomCount, this.btnCheckForUpdate, this.lbVersion, this.lbNewVersion });

            this.tabMainTabControl.Size = new Size(1400, 840);
            this.tabMainTabControl.Dock = DockStyle.Fill;
            this.tabMainTabControl.Controls.Add(this.tabResearchBacktest);
            this.tabResearchBacktest.Text = "Research and Backtest";
            this.tabResearchBacktest.Size = new Size(1392, 814);
            this.tabResearchBacktest.Controls.Add(this.splitContainer4);
            this.tabLiveTrading.Text = "Live Trading";
            this.btwQTXBacktester.Text = "Back to Research and Backtest";
            this.btwQTXBacktester.AutoSize = true;
            this.btwQTXBacktester.Location = new Point(12, 12);
            this.btwQTXBacktester.Click += new EventHandler(this.btwQTXBacktester_Click);
            this.tabLiveTrading.Controls.Add(this.btwQTXBacktester);

            this.splitContainer4.Size = new Size(1380, 808);
            this.splitContainer4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.splitContainer4.SplitterDistance = 990;
            this.splitContainer4.FixedPanel = FixedPanel.Panel2;
            this.splitContainer4.Panel1.Controls.Add(this.tabControl);
            this.splitContainer4.Panel2.Controls.Add(this.panAllResultsSystemParams);
            this.splitContainer4.Panel1.Resize += new EventHandler(this.splitContainer4_Panel1_Resize);
            this.splitContainer4.Panel2.Resize += new EventHandler(this.splitContainer4_Panel2_Resize);

            this.panAllResultsSystemParams.Size = new Size(380, 760);
            this.panAllResultsSystemParams.Dock = DockStyle.Fill;
            this.panAllResultsSystemParams.AutoScroll = true;
            this.panAllResultsSystemParams.Controls.Add(this.tableAllResultsSystemParams);
            this.tableAllResultsSystemParams.Dock = DockStyle.Fill;
            this.tableAllResultsSystemParams.ColumnCount = 1;
            this.tableAllResultsSystemParams.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableAllResultsSystemParams.RowCount = 3;
            this.tableAllResultsSystemParams.RowStyles.Add(new RowStyle(SizeType.Absolute, 0F));
            this.tableAllResultsSystemParams.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tableAllResultsSystemParams.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableAllResultsSystemParams.Controls.Add(this.listAllResults, 0, 0);
            this.tableAllResultsSystemParams.Controls.Add(this.flowResultsButtons, 0, 1);
            this.tableAllResultsSystemParams.Controls.Add(this.listFullResultsRecord, 0, 2);
            this.listAllResults.Dock = DockStyle.Fill;
            this.listAllResults.Height = 220;
            this.listAllResults.View = View.Details;
            this.listAllResults.CheckBoxes = true;
            this.listAllResults.FullRowSelect = true;
            this.listAllResults.HideSelection = false;
            this.listAllResults.MultiSelect = false;
            this.listAllResults.Columns.Add("Result", 150);
            this.listAllResults.Columns.Add("CAGR / MDD", 90);
            this.listAllResults.SelectedIndexChanged += new EventHandler(this.listAllResults_SelectedIndexChanged);
            this.listAllResults.Resize += new EventHandler(this.listAllResults_Resize);
            this.flowResultsButtons.AutoSize = true;
            this.flowResultsButtons.Dock = DockStyle.Fill;
            this.flowResultsButtons.Controls.AddRange(new Control[] { this.btnClearSelectedResults, this.btnClearResultsCache, this.button11 });
            this.btnClearSelectedResults.Text = "Clear Checked Results";
            this.btnClearSelectedResults.AutoSize = true;
            this.btnClearSelectedResults.Click += new EventHandler(this.btnClearSelectedResults_Click);
            this.btnClearResultsCache.Text = "Clear Data Cache";
            this.btnClearResultsCache.AutoSize = true;
            this.btnClearResultsCache.Click += new EventHandler(this.btnClearResultsCache_Click);
            this.button11.Text = "Load Saved Result (JSON)...";
            this.button11.AutoSize = true;
            this.button11.Click += new EventHandler(this.LoadSavedResult_Click);
            this.listFullResultsRecord.Dock = DockStyle.Fill;
            this.listFullResultsRecord.View = View.Details;
            this.listFullResultsRecord.FullRowSelect = true;
            this.listFullResultsRecord.Click += new EventHandler(this.listFullResultsRecord_Click);

            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Controls.AddRange(new Control[] { this.tabSuite, this.tabAddEditSystem, this.tabMonteCarlo, this.tabViewResults, this.tabResultTrades, this.tabCharts, this.tabOrders });
            this.tabControl.Selected += new TabControlEventHandler(this.tabControl_Selected);
            this.tabControl.SelectedIndexChanged += new EventHandler(this.tabControl_SelectedIndexChanged);
            this.tabSuite.Text = "Suite";
            this.tabAddEditSystem.Text = "Add/Edit System";
            this.tabMonteCarlo.Text = "Monte Carlo and Robustness";
            this.tabViewResults.Text = "View Results";
            this.tabViewResults.AutoScroll = true;
            this.tabViewResults.Click += new EventHandler(this.tabViewResults_Click);
            this.tabResultTrades.Text = "Trades";
            this.tabResultTrades.Click += new EventHandler(this.tabResultTrades_Click);
            this.tabCharts.Text = "Charts";
            this.tabOrders.Text = "Orders";

            // Suite tab: toolbar, systems list, suite parameters and suite combos.
            this.flowSuiteToolbar.Dock = DockStyle.Top;
            this.flowSuiteToolbar.Height = 40;
            this.flowSuiteToolbar.Controls.AddRange(new Control[] { this.picSuiteOpen, this.picSuiteSave, this.picSaveSavedSuite, this.picSuiteRunSystem, this.picSuiteAddSystem, this.picSuiteCopySystem, this.picSuiteImportSystem, this.picSuiteExportSystem, this.picSuiteDeleteSystem, this.picSortSystems, this.picLockUnlockSystemList, this.picEditSystem });
            this.picEditSystem.Tag = this.textSystemName;
            this.lvSystems.Dock = DockStyle.Left;
            this.lvSystems.Width = 240;
            this.lvSystems.View = View.Details;
            this.lvSystems.FullRowSelect = true;
            this.lvSystems.HideSelection = false;
            this.lvSystems.MultiSelect = false;
            this.lvSystems.Columns.Add("System", 190);
            this.lvSystems.Columns.Add("Lock", 40);
            this.lvSystems.SelectedIndexChanged += new EventHandler(this.lvSystems_SelectedIndexChanged);
            this.lvSuiteSuiteCombos.Dock = DockStyle.Right;
            this.lvSuiteSuiteCombos.Width = 220;
            this.lvSuiteSuiteCombos.View = View.Details;
            this.lvSuiteSuiteCombos.CheckBoxes = true;
            this.lvSuiteSuiteCombos.FullRowSelect = true;
            this.lvSuiteSuiteCombos.HideSelection = false;
            this.lvSuiteSuiteCombos.MultiSelect = false;
            this.lvSuiteSuiteCombos.Columns.Add("Suite Combo", 110);
            this.lvSuiteSuiteCombos.Columns.Add("Allocation", 70);
            this.lvSuiteSuiteCombos.Columns.Add("", 40);
            this.lvSuiteSuiteCombos.SelectedIndexChanged += new EventHandler(this.lvSuiteSuiteCombos_SelectedIndexChanged);
            this.lvSuiteSuiteCombos.ItemChecked += new ItemCheckedEventHandler(this.lvSuiteSuiteCombos_ItemChecked);
            this.panelSuiteCenter.Dock = DockStyle.Fill;
            this.panelSuiteCenter.FlowDirection = FlowDirection.TopDown;
            this.panelSuiteCenter.WrapContents = false;
            this.panelSuiteCenter.Controls.Add(this.tableSuiteParams);
            this.panelSuiteCenter.Controls.Add(this.groupSuiteComboSystems);
            this.tabSuite.Controls.Add(this.panelSuiteCenter);
            this.tabSuite.Controls.Add(this.lvSuiteSuiteCombos);
            this.tabSuite.Controls.Add(this.lvSystems);
            this.tabSuite.Controls.Add(this.flowSuiteToolbar);

            this.tableSuiteParams.Dock = DockStyle.Top;
            this.tableSuiteParams.AutoSize = true;
            this.tableSuiteParams.ColumnCount = 4;
            this.tableSuiteParams.Controls.Add(new Label { Text = "Start date", AutoSize = true }, 0, 0);
            this.tableSuiteParams.Controls.Add(this.textStartDate, 1, 0);
            this.tableSuiteParams.Controls.Add(this.picSuiteParamsGlobalElements, 3, 0);
            this.tableSuiteParams.Controls.Add(new Label { Text = "End date", AutoSize = true }, 0, 1);
            this.tableSuiteParams.Controls.Add(this.textEndDate, 1, 1);
            this.tableSuiteParams.Controls.Add(this.chUseAllDays, 2, 1);
            this.tableSuiteParams.Controls.Add(new Label { Text = "Autosave suite", AutoSize = true }, 0, 2);
            this.tableSuiteParams.Controls.Add(this.comAutosaveConfig, 1, 2);
            this.tableSuiteParams.Controls.Add(this.picSuiteParamsAllocations, 3, 2);
            this.tableSuiteParams.Controls.Add(new Label { Text = "Use Norgate data (NDU)", AutoSize = true }, 0, 3);
            this.tableSuiteParams.Controls.Add(this.comIsAllowNDU, 1, 3);
            this.tableSuiteParams.Controls.Add(this.picSuiteParamsPositionLimit, 3, 3);
            this.tableSuiteParams.Controls.Add(new Label { Text = "Custom benchmark", AutoSize = true }, 0, 4);
            this.tableSuiteParams.Controls.Add(this.textCustomBenchmarkSymbol, 1, 4);
            this.tableSuiteParams.Controls.Add(this.picSuiteParamsRobustnessTests, 3, 4);
            this.tableSuiteParams.Controls.Add(this.chApplyInterestRates, 0, 5);
            this.tableSuiteParams.Controls.Add(this.lbDefaultInterestRate, 1, 5);
            this.tableSuiteParams.Controls.Add(this.textDefaultInterestFrom, 2, 5);
            this.tableSuiteParams.Controls.Add(this.textDefaultInterestTo, 3, 5);
            this.tableSuiteParams.Controls.Add(new Label { Text = "Futures adjusted path", AutoSize = true }, 0, 6);
            this.tableSuiteParams.Controls.Add(this.textFuturesAdjustedPath, 1, 6);
            this.tableSuiteParams.Controls.Add(this.picSelectAdjustedFuturesPath, 2, 6);
            this.tableSuiteParams.Controls.Add(new Label { Text = "Futures unadjusted path", AutoSize = true }, 0, 7);
            this.tableSuiteParams.Controls.Add(this.textFuturesUnAdjustedPath, 1, 7);
            this.tableSuiteParams.Controls.Add(this.picSelectUnAdjustedFuturesPath, 2, 7);
            this.tableSuiteParams.Controls.Add(new Label { Text = "Update server", AutoSize = true }, 0, 8);
            this.tableSuiteParams.Controls.Add(this.textUpgradeServerPath, 1, 8);
            this.tableSuiteParams.Controls.Add(new Label { Text = "Live orders mode", AutoSize = true }, 0, 9);
            this.tableSuiteParams.Controls.Add(this.comLiveOrdersMode, 1, 9);
            this.textStartDate.Width = 120;
            this.textStartDate.Leave += new EventHandler(this.textSuiteGlobalParams_Leave);
            this.textEndDate.Width = 120;
            this.textEndDate.Leave += new EventHandler(this.textSuiteGlobalParams_Leave);
            this.chUseAllDays.Text = "All Bars";
            this.chUseAllDays.AutoSize = true;
            this.chUseAllDays.CheckedChanged += new EventHandler(this.chUseAllDays_CheckedChanged);
            this.comAutosaveConfig.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comAutosaveConfig.Items.AddRange(new object[] { "Yes", "No" });
            this.comAutosaveConfig.SelectedIndex = 0;
            this.comAutosaveConfig.MouseWheel += new MouseEventHandler(this.control_MouseWheel);
            this.comIsAllowNDU.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comIsAllowNDU.Items.AddRange(new object[] { "Yes", "No" });
            this.comIsAllowNDU.SelectedIndex = 0;
            this.comIsAllowNDU.MouseWheel += new MouseEventHandler(this.control_MouseWheel);
            this.textCustomBenchmarkSymbol.Width = 120;
            this.textCustomBenchmarkSymbol.Leave += new EventHandler(this.textSuiteGlobalParams_Leave);
            this.chApplyInterestRates.Text = "Apply interest rates";
            this.chApplyInterestRates.AutoSize = true;
            this.chApplyInterestRates.CheckedChanged += new EventHandler(this.chApplyInterestRates_CheckedChanged);
            this.lbDefaultInterestRate.Text = "Default interest rate from / to (%)";
            this.lbDefaultInterestRate.AutoSize = true;
            this.lbDefaultInterestRate.Visible = false;
            this.textDefaultInterestFrom.Width = 60;
            this.textDefaultInterestFrom.Visible = false;
            this.textDefaultInterestFrom.Leave += new EventHandler(this.textSuiteGlobalParams_Leave);
            this.textDefaultInterestTo.Width = 60;
            this.textDefaultInterestTo.Visible = false;
            this.textDefaultInterestTo.Leave += new EventHandler(this.textSuiteGlobalParams_Leave);
            this.textFuturesAdjustedPath.Width = 220;
            this.textFuturesAdjustedPath.Leave += new EventHandler(this.textSuiteGlobalParams_Leave);
            this.picSelectAdjustedFuturesPath.Click += new EventHandler(this.picSelectAdjustedFuturesPath_Click);
            this.textFuturesUnAdjustedPath.Width = 220;
            this.textFuturesUnAdjustedPath.Leave += new EventHandler(this.textSuiteGlobalParams_Leave);
            this.picSelectUnAdjustedFuturesPath.Click += new EventHandler(this.picSelectUnAdjustedFuturesPath_Click);
            this.textUpgradeServerPath.Width = 200;
            this.textUpgradeServerPath.Leave += new EventHandler(this.textSuiteGlobalParams_Leave);
            this.comLiveOrdersMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comLiveOrdersMode.Items.AddRange(new object[] { "Yes", "No" });
            this.comLiveOrdersMode.MouseWheel += new MouseEventHandler(this.control_MouseWheel);
            this.comLiveOrdersMode.SelectedIndexChanged += new EventHandler(this.comLiveOrdersMode_SelectedIndexChanged);

            this.groupSuiteComboSystems.Text = "Suite Combos";
            this.groupSuiteComboSystems.Size = new Size(700, 420);
            this.groupSuiteComboSystems.Dock = DockStyle.Fill;
            this.groupSuiteComboSystems.Controls.Add(this.tableSuiteAllSystems);
            this.groupSuiteComboSystems.Controls.Add(this.lvSuiteCombos);
            this.groupSuiteComboSystems.Controls.Add(this.flowComboButtons);
            this.flowComboButtons.Dock = DockStyle.Top;
            this.flowComboButtons.AutoSize = true;
            this.flowComboButtons.Controls.AddRange(new Control[] { this.butSuiteAddCombo, this.butSuiteModifyCombo, this.butCopySuiteCombo, this.butSuiteDeleteCombo, this.button1, this.butSuiteRunSelectedCombo, this.btnRunCurrentSuiteComboAtAllocation, this.btnRobustnessComboRunMaxPositions1, this.btnUpdateSystems, this.btnSendToMainSuite, this.chSuiteComboSuiteRun, this.textSuiteComboSuiteAllocation });
            this.butSuiteAddCombo.Text = "Add Combo";
            this.butSuiteAddCombo.AutoSize = true;
            this.butSuiteAddCombo.Click += new EventHandler(this.butSuiteAddCombo_Click);
            this.butSuiteModifyCombo.Text = "Modify";
            this.butSuiteModifyCombo.AutoSize = true;
            this.butSuiteModifyCombo.Click += new EventHandler(this.butSuiteModifyCombo_Click);
            this.butCopySuiteCombo.Text = "Copy";
            this.butCopySuiteCombo.AutoSize = true;
            this.butCopySuiteCombo.Click += new EventHandler(this.butCopySuiteCombo_Click);
            this.butSuiteDeleteCombo.Text = "Delete Checked";
            this.butSuiteDeleteCombo.AutoSize = true;
            this.butSuiteDeleteCombo.Click += new EventHandler(this.butSuiteDeleteCombo_Click);
            this.button1.Text = "Sort / Allocate";
            this.button1.AutoSize = true;
            this.button1.Click += new EventHandler(this.SortAllocateCombos_Click);
            this.butSuiteRunSelectedCombo.Text = "Run Combo";
            this.butSuiteRunSelectedCombo.AutoSize = true;
            this.butSuiteRunSelectedCombo.Click += new EventHandler(this.butSuiteRunSelectedCombo_Click);
            this.btnRunCurrentSuiteComboAtAllocation.Text = "Run at Combo Allocation";
            this.btnRunCurrentSuiteComboAtAllocation.AutoSize = true;
            this.btnRunCurrentSuiteComboAtAllocation.Click += new EventHandler(this.btnRunCurrentSuiteComboAtAllocation_Click);
            this.btnRobustnessComboRunMaxPositions1.Text = "Robustness Run";
            this.btnRobustnessComboRunMaxPositions1.AutoSize = true;
            this.btnRobustnessComboRunMaxPositions1.Click += new EventHandler(this.btnRobustnessComboRunMaxPositions1_Click);
            this.btnUpdateSystems.Text = "Update";
            this.btnUpdateSystems.AutoSize = true;
            this.btnUpdateSystems.Click += new EventHandler(this.btnUpdateSystems_Click);
            this.btnSendToMainSuite.Text = "Send to Main Suite";
            this.btnSendToMainSuite.AutoSize = true;
            this.btnSendToMainSuite.Click += new EventHandler(this.btnSendToMainSuite_Click);
            this.chSuiteComboSuiteRun.Text = "Run in suite, allocation %";
            this.chSuiteComboSuiteRun.AutoSize = true;
            this.chSuiteComboSuiteRun.CheckedChanged += new EventHandler(this.chSuiteComboSuiteRun_CheckedChanged);
            this.textSuiteComboSuiteAllocation.Width = 60;
            this.lvSuiteCombos.Dock = DockStyle.Left;
            this.lvSuiteCombos.Width = 220;
            this.lvSuiteCombos.View = View.Details;
            this.lvSuiteCombos.CheckBoxes = true;
            this.lvSuiteCombos.FullRowSelect = true;
            this.lvSuiteCombos.HideSelection = false;
            this.lvSuiteCombos.MultiSelect = false;
            this.lvSuiteCombos.Columns.Add("Suite Combo", 200);
            this.lvSuiteCombos.SelectedIndexChanged += new EventHandler(this.lvSuiteCombos_SelectedIndexChanged);
            this.tableSuiteAllSystems.Dock = DockStyle.Fill;
            this.tableSuiteAllSystems.AutoScroll = true;
            this.tableSuiteAllSystems.ColumnCount = 4;

            // Add/Edit System tab: toolbar, system fields, settings help.
            this.flowSystemToolbar.Dock = DockStyle.Top;
            this.flowSystemToolbar.Height = 40;
            this.flowSystemToolbar.Controls.AddRange(new Control[] { this.picLoadSavedSuite, this.picSaveSystem, this.picRunSystem, this.picRunSystem100Percent, this.picAddSystem, this.picCopySystem, this.picImportSystem, this.picExportSystem, this.picDeleteSystem, this.picLockUnlockSystem, this.lbLockUnlockSystem });
            this.lbLockUnlockSystem.Text = "Lock system";
            this.lbLockUnlockSystem.AutoSize = true;
            this.lbLockUnlockSystem.Margin = new Padding(3, 12, 3, 0);
            this.lbLockUnlockSystem.Cursor = Cursors.Hand;
            this.lbLockUnlockSystem.Click += new EventHandler(this.btnLockUnlockSystem);
            this.panelAddEditSystem.Dock = DockStyle.Fill;
            this.panelAddEditSystem.AutoScroll = true;
            this.panelAddEditSystem.FlowDirection = FlowDirection.TopDown;
            this.panelAddEditSystem.WrapContents = false;
            this.panelAddEditSystem.Controls.Add(this.tableAddEditSystem);
            this.panelAddEditSystem.Controls.Add(this.groupBox18);
            this.tabAddEditSystem.Controls.Add(this.panelAddEditSystem);
            this.tabAddEditSystem.Controls.Add(this.flowSystemToolbar);

            this.tableAddEditSystem.Dock = DockStyle.Top;
            this.tableAddEditSystem.AutoSize = true;
            this.tableAddEditSystem.ColumnCount = 3;
            this.tableAddEditSystem.Controls.Add(new Label { Text = "System name", AutoSize = true }, 0, 0);
            this.tableAddEditSystem.Controls.Add(this.textSystemName, 1, 0);
            this.tableAddEditSystem.Controls.Add(new Label { Text = "Stock set", AutoSize = true }, 0, 1);
            this.tableAddEditSystem.Controls.Add(this.comSystemStockSetList, 1, 1);
            this.tableAddEditSystem.Controls.Add(this.btnEditStockSet, 2, 1);
            this.tableAddEditSystem.Controls.Add(new Label { Text = "Stock path", AutoSize = true }, 0, 2);
            this.tableAddEditSystem.Controls.Add(this.textStockPath, 1, 2);
            this.tableAddEditSystem.Controls.Add(new Label { Text = "Direction", AutoSize = true }, 0, 3);
            this.tableAddEditSystem.Controls.Add(this.comDirection, 1, 3);
            this.tableAddEditSystem.Controls.Add(new Label { Text = "Allocation (% of equity)", AutoSize = true }, 0, 4);
            this.tableAddEditSystem.Controls.Add(this.textPercentEquity, 1, 4);
            this.tableAddEditSystem.Controls.Add(new Label { Text = "Keltner days", AutoSize = true }, 0, 5);
            this.tableAddEditSystem.Controls.Add(this.textKeltnerDays, 1, 5);
            this.tableAddEditSystem.Controls.Add(new Label { Text = "Phantom system", AutoSize = true }, 0, 6);
            this.tableAddEditSystem.Controls.Add(this.comPhantomSystem, 1, 6);
            this.tableAddEditSystem.Controls.Add(this.lbPhantomAdvancedSettings, 2, 6);
            this.tableAddEditSystem.Controls.Add(this.panelPhantomAdvanced, 1, 7);
            this.tableAddEditSystem.Controls.Add(this.btnSetSystemCalendar, 1, 8);
            this.textSystemName.Width = 300;
            this.textSystemName.TextChanged += new EventHandler(this.textSystemName_TextChanged);
            this.textSystemName.Leave += new EventHandler(this.textKeltnerDays_Leave);
            this.comSystemStockSetList.Width = 300;
            this.comSystemStockSetList.MouseWheel += new MouseEventHandler(this.control_MouseWheel);
            this.comSystemStockSetList.Leave += new EventHandler(this.textKeltnerDays_Leave);
            this.btnEditStockSet.Text = "Edit Stock Set...";
            this.btnEditStockSet.AutoSize = true;
            this.btnEditStockSet.Click += new EventHandler(this.btnEditStockSet_Click);
            this.textStockPath.Width = 300;
            this.textStockPath.Leave += new EventHandler(this.textKeltnerDays_Leave);
            this.comDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comDirection.Items.AddRange(new object[] { "Long", "Short" });
            this.comDirection.MouseWheel += new MouseEventHandler(this.control_MouseWheel);
            this.comDirection.Leave += new EventHandler(this.textKeltnerDays_Leave);
            this.textPercentEquity.Width = 80;
            this.textPercentEquity.Leave += new EventHandler(this.textKeltnerDays_Leave);
            this.textKeltnerDays.Width = 80;
            this.textKeltnerDays.Leave += new EventHandler(this.textKeltnerDays_Leave);
            this.comPhantomSystem.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comPhantomSystem.Items.AddRange(new object[] { "Yes", "No" });
            this.comPhantomSystem.MouseWheel += new MouseEventHandler(this.control_MouseWheel);
            this.comPhantomSystem.SelectedIndexChanged += new EventHandler(this.comPhantomSystem_SelectedIndexChanged);
            this.comPhantomSystem.Leave += new EventHandler(this.textKeltnerDays_Leave);
            this.lbPhantomAdvancedSettings.Text = "Advanced settings...";
            this.lbPhantomAdvancedSettings.AutoSize = true;
            this.lbPhantomAdvancedSettings.Cursor = Cursors.Hand;
            this.lbPhantomAdvancedSettings.Visible = false;
            this.lbPhantomAdvancedSettings.Click += new EventHandler(this.lbPhantomAdvancedSettings_Click);
            this.panelPhantomAdvanced.Size = new Size(300, 60);
            this.panelPhantomAdvanced.BorderStyle = BorderStyle.FixedSingle;
            this.panelPhantomAdvanced.Visible = false;
            this.btnSetSystemCalendar.Text = "Set System Calendar...";
            this.btnSetSystemCalendar.AutoSize = true;
            this.btnSetSystemCalendar.Click += new EventHandler(this.btnSetSystemCalendar_Click);

            this.groupBox18.Text = "Settings Help";
            this.groupBox18.Size = new Size(840, 450);
            this.groupBox18.Dock = DockStyle.Fill;
            this.groupBox18.Controls.Add(this.flowHelpSystem);
            this.groupBox18.Controls.Add(this.panel256);
            this.panel256.Dock = DockStyle.Top;
            this.panel256.Height = 100;
            this.panel256.Controls.Add(this.webBrowserSettings);
            this.panel256.Controls.Add(this.lbSystemSettingsShowHide);
            this.panel256.Controls.Add(this.label35);
            this.label35.Text = "System settings guide";
            this.label35.Dock = DockStyle.Top;
            this.label35.Cursor = Cursors.Hand;
            this.label35.Click += new EventHandler(this.SystemSettingsShowHide_Click);
            this.lbSystemSettingsShowHide.Text = "Show/Hide: --";
            this.lbSystemSettingsShowHide.Dock = DockStyle.Top;
            this.lbSystemSettingsShowHide.Cursor = Cursors.Hand;
            this.lbSystemSettingsShowHide.Click += new EventHandler(this.SystemSettingsShowHide_Click);
            this.webBrowserSettings.Dock = DockStyle.Top;
            this.webBrowserSettings.Height = 20;
            this.webBrowserSettings.Visible = false;
            this.flowHelpSystem.Dock = DockStyle.Fill;
            this.flowHelpSystem.AutoScroll = true;
            this.flowHelpSystem.Controls.AddRange(new Control[] { this.picDIMinusPullback, this.picDIPlusPullback, this.picDMIPullback, this.picDeMark9, this.picDeMark9Pullback,
                this.picEntriesCorrelation, this.picEntriesDollarVolume, this.picEntriesHVRange, this.picEntriesLongLookbackATRFilter, this.picEntriesLongLookbackHV,
                this.picEntriesPositionSizing, this.picEntriesPriceFilter, this.picEntriesReentryLimits, this.picEntriesShortLookbackATR, this.picEntriesShortLookbackHV,
                this.picEntriesVolumeFilter, this.picEntriesVolumeHVFilter, this.picEntriesVolumeRange, this.picGlobalElements, this.picMarketEntryATRPercent,
                this.picMarketEntryDonchianTradingRange, this.picMarketEntryDonchianTrend, this.picMarketEntryGlobal, this.picMarketEntryMA, this.picMarketEntryMarketPrice,
                this.picMarketEntryMarketPriceSMA, this.picMarketEntryPercentReturn, this.picMarketEntrySlope, this.picMarketExitATRPercent, this.picMarketExitDonchianTrend,
                this.picMarketExitDonchianTrendingRange, this.picMarketExitMarketPrice, this.picMarketExitMarketPriceSMA, this.picMarketExitPercentReturn, this.picMarketExitSimpleMovingAverage,
                this.picMarketExitSlope, this.picOrderType, this.picProfitTargetATR, this.picProfitTargetDoubleB, this.picProfitTargetPercent,
                this.picProfitTargetPercentB, this.picProfitTargetPercentR, this.picProfitTargetRSI, this.picProfitTargetSMA, this.picPullback,
                this.picPullbackADXFilter, this.picPullbackADXTrippleSlope, this.picPullbackBollingerBand, this.picPullbackCloseBottomTopRange, this.picPullbackCloseDirectionCount,
                this.picPullbackCloseLowerHigherThanOpen, this.picPullbackConnorsRSI, this.picPullbackConsDownUp, this.picPullbackDonchianChannel, this.picPullbackDoubleB,
                this.picPullbackGap, this.picPullbackKeltner, this.picPullbackMACDCrossover, this.picPullbackMoneyFlowIndex, this.picPullbackParabolic,
                this.picPullbackPercent, this.picPullbackPercentB, this.picPullbackPriceMA, this.picPullbackRSI, this.picPullbackRelativeStrength,
                this.picPullbackSMACrossover, this.picPullbackSlope, this.picPullbackStochasticK, this.picPullbackStochasticRSI, this.picPullbackStretchBelowAbove,
                this.picPullbackWilliamsR, this.picPullbackZScore, this.picRankingConsDownDays, this.picRankingConsUpDays, this.picRankingHighestADL,
                this.picRankingHighestADLNorm, this.picRankingHighestADX, this.picRankingHighestAOC, this.picRankingHighestATRPercent, this.picRankingHighestAboveSMA,
                this.picRankingHighestBelowSMA, this.picRankingHighestBeta, this.picRankingHighestBetaCAPM, this.picRankingHighestCRSI, this.picRankingHighestChaikinMoneyFlow,
                this.picRankingHighestCorrelation, this.picRankingHighestDIMINUS, this.picRankingHighestDIPLUS, this.picRankingHighestDollarVolume, this.picRankingHighestExpansion,
                this.picRankingHighestHV, this.picRankingHighestMFI, this.picRankingHighestMoneyFlow, this.picRankingHighestMoneyFlowNorm, this.picRankingHighestOBV,
                this.picRankingHighestOBVNorm, this.picRankingHighestPercentR, this.picRankingHighestPrice, this.picRankingHighestROC, this.picRankingHighestRSI,
                this.picRankingHighestRelativeStrength, this.picRankingHighestRelativeStrengthAlt, this.picRankingHighestSharpe, this.picRankingHighestSlope, this.picRankingHighestSortino,
                this.picRankingHighestStochastic, this.picRankingHighestZScore, this.picRankingLargestGap, this.picRankingLowestADL, this.picRankingLowestADLNorm,
                this.picRankingLowestADX, this.picRankingLowestAOC, this.picRankingLowestATRPercent, this.picRankingLowestBeta, this.picRankingLowestBetaCAPM,
                this.picRankingLowestCRSI, this.picRankingLowestChaikinOscillator, this.picRankingLowestChaikinOscillatorNorm, this.picRankingLowestCorrelation, this.picRankingLowestDIMINUS,
                this.picRankingLowestDIPLUS, this.picRankingLowestDollarVolume, this.picRankingLowestExpansion, this.picRankingLowestHV, this.picRankingLowestMFI,
                this.picRankingLowestMoneyFlow, this.picRankingLowestMoneyFlowNorm, this.picRankingLowestOBV, this.picRankingLowestOBVNorm, this.picRankingLowestPercentB,
                this.picRankingLowestPrice, this.picRankingLowestROC, this.picRankingLowestRSI, this.picRankingLowestRelativeSrength, this.picRankingLowestRelativeStrengthAlt,
                this.picRankingLowestSharpe, this.picRankingLowestSlope, this.picRankingLowestSortino, this.picRankingLowestStochastic, this.picRankingLowestZScore,
                this.picRankingNoRanking, this.picRiskManager, this.picStopLossATR, this.picStopLossPercent, this.picTechnicalExitBollinger,
                this.picTechnicalExitDonchain, this.picTechnicalExitGap, this.picTechnicalExitKeltner, this.picTechnicalExitParabolic, this.picTechnicalExitPercent,
                this.picTechnicalExitPriceMA, this.picTechnicalExitRelativeStrength, this.picTechnicalExitSMACrossover, this.picTechnicalExitSlope, this.picTechnicalExitVWAP,
                this.picTimedBasedDaysInTrade, this.picTimedBasedDaysNotProfitable, this.picTimedBasedRotaionExit, this.picTrailingStopATR, this.picTrailingStopPercent,
                this.picTrend, this.picTrendADX, this.picTrendADXTrippleSlope, this.picTrendBollinger, this.picTrendCloseDirectionCount,
                this.picTrendCloseInBottomTop, this.picTrendCloseIsLowerHigher, this.picTrendConnorsRSI, this.picTrendConsecutiveDownUp, this.picTrendDIMinus,
                this.picTrendDIPlus, this.picTrendDMI, this.picTrendDonchian, this.picTrendDoubleB, this.picTrendGap,
                this.picTrendKeltner, this.picTrendMACD, this.picTrendMoneyFlowIndex, this.picTrendParabolic, this.picTrendPercent,
                this.picTrendPercentB, this.picTrendPriceMA, this.picTrendRSI, this.picTrendRelativeStrength, this.picTrendSMACross,
                this.picTrendSlope, this.picTrendStochasticK, this.picTrendStochasticRSI, this.picTrendStretchBelowAbove, this.picTrendVWAP,
                this.picTrendWilliamsR, this.picTrendZScore, this.picVWAPPullback, this.picVolatilityExitATRPercent, this.picVolatilityExitHV,
                this.pictTechnicalExitDeMark9 });

            // Monte Carlo and robustness tab.
            this.flowMonteCarlo.Dock = DockStyle.Fill;
            this.flowMonteCarlo.AutoScroll = true;
            this.flowMonteCarlo.Controls.AddRange(new Control[] {
                new Label { Text = "Equity curves", AutoSize = true }, this.textMonteCarloNumerOfEquities,
                new Label { Text = "Iterations", AutoSize = true }, this.textMonteCarloIterations,
                new Label { Text = "Sample grouping (days)", AutoSize = true }, this.textMonteCarloDuration,
                new Label { Text = "Type", AutoSize = true }, this.comMonteCarloTypeOfSimulation,
                new Label { Text = "Simulation on", AutoSize = true }, this.comMonteCarloSimulationOn,
                new Label { Text = "Autostart on backtest", AutoSize = true }, this.comMonteCarloAutostart,
                this.btnRunMonteCarloSimulation, this.picMonteCarlo, this.lvMonteCarloStatistics, this.plotViewMonteCarlo, this.panRunRubustnessIV });
            this.flowMonteCarlo.SetFlowBreak(this.picMonteCarlo, true);
            this.tabMonteCarlo.Controls.Add(this.flowMonteCarlo);
            this.textMonteCarloNumerOfEquities.Width = 60;
            this.textMonteCarloIterations.Width = 60;
            this.textMonteCarloDuration.Width = 60;
            this.comMonteCarloTypeOfSimulation.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comMonteCarloTypeOfSimulation.Items.AddRange(new object[] { "Reorder", "Resample" });
            this.comMonteCarloTypeOfSimulation.SelectedIndex = 0;
            this.comMonteCarloSimulationOn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comMonteCarloSimulationOn.Items.AddRange(new object[] { "Daily returns", "Trades" });
            this.comMonteCarloSimulationOn.SelectedIndex = 0;
            this.comMonteCarloAutostart.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comMonteCarloAutostart.Items.AddRange(new object[] { "No", "Yes" });
            this.comMonteCarloAutostart.SelectedIndex = 0;
            this.btnRunMonteCarloSimulation.Text = "Run Simulation";
            this.btnRunMonteCarloSimulation.AutoSize = true;
            this.btnRunMonteCarloSimulation.Click += new EventHandler(this.btnRunMonteCarloSimulation_Click);
            this.lvMonteCarloStatistics.Size = new Size(450, 320);
            this.lvMonteCarloStatistics.View = View.Details;
            this.plotViewMonteCarlo.Size = new Size(560, 320);
            this.panRunRubustnessIV.Size = new Size(1000, 80);
            this.panRunRubustnessIV.Controls.AddRange(new Control[] {
                this.chEnableRobustnessTests, new Label { Text = "Remove top trades (%)", AutoSize = true }, this.textRobustnessIVPercentage, this.chRobustnessIVRemoveFromBottom,
                new Label { Text = "Sensitivity", AutoSize = true }, this.trackBarRobustnessIV_Sensitivity, this.btnRunRubustnessIV, this.labRobustnessIV_SelectedOptions, this.lbAdjustedCAGR_MDD });
            this.chEnableRobustnessTests.Text = "Enable robustness tests";
            this.chEnableRobustnessTests.AutoSize = true;
            this.textRobustnessIVPercentage.Width = 50;
            this.chRobustnessIVRemoveFromBottom.Text = "Remove from bottom";
            this.chRobustnessIVRemoveFromBottom.AutoSize = true;
            this.trackBarRobustnessIV_Sensitivity.Width = 150;
            this.btnRunRubustnessIV.Text = "Run Robustness";
            this.btnRunRubustnessIV.AutoSize = true;
            this.btnRunRubustnessIV.Click += new EventHandler(this.btnRunRubustnessIV_Click);
            this.labRobustnessIV_SelectedOptions.AutoSize = true;
            this.lbAdjustedCAGR_MDD.AutoSize = true;

            // View Results tab.
            this.tableViewResults.Dock = DockStyle.Top;
            this.tableViewResults.AutoSize = true;
            this.tableViewResults.ColumnCount = 2;
            this.tableViewResults.Controls.Add(this.lvTestResults, 0, 0);
            this.tableViewResults.SetColumnSpan(this.lvTestResults, 2);
            this.tableViewResults.Controls.Add(this.flowResultOptions, 0, 1);
            this.tableViewResults.SetColumnSpan(this.flowResultOptions, 2);
            this.tableViewResults.Controls.Add(this.panelShowHideStats, 0, 2);
            this.tableViewResults.Controls.Add(this.flowResultLists, 1, 2);
            this.tableViewResults.Controls.Add(this.plotView1, 0, 3);
            this.tableViewResults.Controls.Add(this.plotLogSuiteCombos, 1, 3);
            this.tableViewResults.Controls.Add(this.plotDD, 0, 4);
            this.tableViewResults.Controls.Add(this.plotLinearAll, 1, 4);
            this.tableViewResults.Controls.Add(this.plotLinearCombined, 0, 5);
            this.tableViewResults.Controls.Add(this.lvYearlySummary, 1, 5);
            this.tableViewResults.Controls.Add(this.lvMonthlyPerformance, 0, 6);
            this.tableViewResults.SetColumnSpan(this.lvMonthlyPerformance, 2);
            this.tabViewResults.Controls.Add(this.tableViewResults);
            this.lvTestResults.Size = new Size(1280, 200);
            this.lvTestResults.View = View.Details;
            this.lvTestResults.FullRowSelect = true;
            this.lvTestResults.HideSelection = false;
            this.lvTestResults.SelectedIndexChanged += new EventHandler(this.lvTestResults_SelectedIndexChanged);
            this.lvTestResults.ColumnClick += new ColumnClickEventHandler(this.lvViewResults_ColumnClick);
            this.flowResultOptions.AutoSize = true;
            this.flowResultOptions.Controls.AddRange(new Control[] {
                new Label { Text = "Benchmark", AutoSize = true }, this.comShowBenchmark,
                new Label { Text = "Drawdown", AutoSize = true }, this.comShowHideDrawDown,
                new Label { Text = "Benchmark drawdown", AutoSize = true }, this.comShowHideBenchmarkDrawDown,
                new Label { Text = "Group", AutoSize = true }, this.comGroupSelection,
                this.comSharpeSortino, this.picDailyAnnualizedSharpeSortino, this.labelShowHideStats, this.labelShowHideBySuiteComboEquities, this.lbShowHideSystemsPerformaceCurve, this.btnResetShowSystems });
            this.comShowBenchmark.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comShowBenchmark.Items.AddRange(new object[] { "SPY", "QQQ", "DIA", "IWM", "MDY", "EFA", "EEM", "VTI", "TLT", "IEF", "AGG", "GLD", "SLV", "USO", "VNQ", "XLF", "XLK", "XLE", "XLV" });
            this.comShowBenchmark.SelectedIndex = 0;
            this.comShowBenchmark.SelectedIndexChanged += new EventHandler(this.comShowBenchmark_SelectedIndexChanged);
            this.comShowHideDrawDown.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comShowHideDrawDown.Items.AddRange(new object[] { "Show", "Hide" });
            this.comShowHideDrawDown.SelectedIndex = 0;
            this.comShowHideDrawDown.SelectedIndexChanged += new EventHandler(this.comShowHideDrawDown_SelectedIndexChanged);
            this.comShowHideBenchmarkDrawDown.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comShowHideBenchmarkDrawDown.Items.AddRange(new object[] { "Show", "Hide" });
            this.comShowHideBenchmarkDrawDown.SelectedIndex = 0;
            this.comShowHideBenchmarkDrawDown.SelectedIndexChanged += new EventHandler(this.comShowHideBenchmarkDrawDown_SelectedIndexChanged);
            this.comGroupSelection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comGroupSelection.Items.AddRange(new object[] { "Systems", "Suite Combos" });
            this.comGroupSelection.SelectedIndex = 0;
            this.comGroupSelection.SelectedIndexChanged += new EventHandler(this.comGroupSelection_Selected);
            this.comSharpeSortino.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comSharpeSortino.Items.AddRange(new object[] { "Sharpe", "Sortino" });
            this.comSharpeSortino.SelectedIndex = 0;
            this.labelShowHideStats.Text = "Show/Hide Stats";
            this.labelShowHideStats.AutoSize = true;
            this.labelShowHideStats.Cursor = Cursors.Hand;
            this.labelShowHideStats.Click += new EventHandler(this.labelShowHideStats_Click);
            this.labelShowHideBySuiteComboEquities.Text = "Show/Hide Suite Combo Equities";
            this.labelShowHideBySuiteComboEquities.AutoSize = true;
            this.labelShowHideBySuiteComboEquities.Cursor = Cursors.Hand;
            this.labelShowHideBySuiteComboEquities.Click += new EventHandler(this.labelShowHideBySuiteComboEquities_Click);
            this.lbShowHideSystemsPerformaceCurve.Text = "Show/Hide System Curves";
            this.lbShowHideSystemsPerformaceCurve.AutoSize = true;
            this.lbShowHideSystemsPerformaceCurve.Cursor = Cursors.Hand;
            this.lbShowHideSystemsPerformaceCurve.Click += new EventHandler(this.lbShowHideSystemsPerformaceCurve_Click);
            this.btnResetShowSystems.Text = "Reset Shown Systems";
            this.btnResetShowSystems.AutoSize = true;
            this.panelShowHideStats.Size = new Size(630, 260);
            this.panelShowHideStats.Controls.Add(this.listViewStatsForSuite);
            this.listViewStatsForSuite.Dock = DockStyle.Fill;
            this.listViewStatsForSuite.View = View.Details;
            this.flowResultLists.Size = new Size(630, 260);
            this.flowResultLists.Controls.AddRange(new Control[] { this.chBoxListBySuiteCombos, this.chLbPerformanceCurveSystems });
            this.chBoxListBySuiteCombos.Size = new Size(300, 250);
            this.chBoxListBySuiteCombos.CheckOnClick = true;
            this.chLbPerformanceCurveSystems.Size = new Size(300, 250);
            this.chLbPerformanceCurveSystems.CheckOnClick = true;
            this.plotView1.Size = new Size(630, 320);
            this.plotLogSuiteCombos.Size = new Size(630, 320);
            this.plotDD.Size = new Size(630, 320);
            this.plotLinearAll.Size = new Size(630, 320);
            this.plotLinearCombined.Size = new Size(630, 320);
            this.lvYearlySummary.Size = new Size(630, 320);
            this.lvYearlySummary.View = View.Details;
            this.lvMonthlyPerformance.Size = new Size(1280, 260);
            this.lvMonthlyPerformance.View = View.Details;

            // Trades tab.
            this.splitContainer3.Dock = DockStyle.Fill;
            this.splitContainer3.Size = new Size(1000, 700);
            this.splitContainer3.SplitterDistance = 520;
            this.splitContainer3.Panel1.Controls.Add(this.listTrades);
            this.splitContainer3.Panel1.Paint += new PaintEventHandler(this.splitContainer3_Panel1_Paint);
            this.splitContainer3.Panel2.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer3.Panel2.Controls.Add(this.comChartType);
            this.tabResultTrades.Controls.Add(this.splitContainer3);
            this.listTrades.Dock = DockStyle.Fill;
            this.listTrades.View = View.Details;
            this.listTrades.FullRowSelect = true;
            this.listTrades.HideSelection = false;
            this.listTrades.MultiSelect = false;
            this.listTrades.ContextMenuStrip = this.contextMenuStripTradesList;
            this.listTrades.SelectedIndexChanged += new EventHandler(this.listTrades_SelectedIndexChanged);
            this.listTrades.ColumnClick += new ColumnClickEventHandler(this.listTrades_ColumnClick);
            this.contextMenuStripTradesList.Items.AddRange(new ToolStripItem[] { this.goToEntryToolStripMenuItem, this.goToEndToolStripMenuItem, this.toolStripDebugTrades });
            this.contextMenuStripTradesList.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTradesList_Opening);
            this.goToEntryToolStripMenuItem.Text = "Go to Entry";
            this.goToEntryToolStripMenuItem.Click += new EventHandler(this.goToEntryToolStripMenuItem_Click);
            this.goToEndToolStripMenuItem.Text = "Go to Exit";
            this.goToEndToolStripMenuItem.Click += new EventHandler(this.goToEndToolStripMenuItem_Click);
            this.toolStripDebugTrades.Text = "Show Debug Rows";
            this.toolStripDebugTrades.Click += new EventHandler(this.toolStripDebugTrades_Click);
            this.comChartType.Dock = DockStyle.Top;
            this.comChartType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comChartType.Items.AddRange(new object[] { "Candlestick", "Bar chart", "Bar chart just High and Low", "Heikin-Ashi" });
            this.comChartType.SelectedIndex = 0;
            this.comChartType.SelectedIndexChanged += new EventHandler(this.ComChartType_SelectedIndexChanged);
            this.tableLayoutPanel3.Location = new Point(0, 25);
            this.tableLayoutPanel3.Size = new Size(600, 600);
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.Controls.Add(this.plotView2, 0, 0);
            this.plotView2.Dock = DockStyle.Fill;

            // Charts tab.
            this.flowCharts.Dock = DockStyle.Fill;
            this.flowCharts.AutoScroll = true;
            this.flowCharts.Controls.AddRange(new Control[] {
                new Label { Text = "Daily positions", AutoSize = true }, this.comShowAllOrSomeDailyPositions,
                new Label { Text = "Exposures", AutoSize = true }, this.comShowAllOrSomeExposures,
                new Label { Text = "Rolling returns", AutoSize = true }, this.comShowAllOrSomeRollingReturns,
                new Label { Text = "Rolling CAGR", AutoSize = true }, this.comShowAllOrSomeRollingCAGR,
                new Label { Text = "Correlation by", AutoSize = true }, this.comShowCorrelationBy,
                this.plotDailyOrders, this.plotDailyTrades, this.plotDailyPositions, this.plotTotalExposure, this.plotTotalOvernightExposure,
                this.plotFuturesTotalExposure, this.plotFuturesOvernightExposure, this.plotRollingReturns, this.plotDailyCAGR, this.plotDailySharpeRatio,
                this.plotHV100, this.plotRollingCandidatesSuiteCount, this.lvCorrelationMatrix });
            this.flowCharts.SetFlowBreak(this.comShowCorrelationBy, true);
            this.tabCharts.Controls.Add(this.flowCharts);
            this.comShowAllOrSomeDailyPositions.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comShowAllOrSomeDailyPositions.Items.AddRange(new object[] { "All", "Suite only" });
            this.comShowAllOrSomeDailyPositions.SelectedIndex = 0;
            this.comShowAllOrSomeDailyPositions.SelectedIndexChanged += new EventHandler(this.comShowAllOrSomeDailyPositions_SelectedIndexChanged);
            this.comShowAllOrSomeExposures.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comShowAllOrSomeExposures.Items.AddRange(new object[] { "All", "Suite only" });
            this.comShowAllOrSomeExposures.SelectedIndex = 0;
            this.comShowAllOrSomeExposures.SelectedIndexChanged += new EventHandler(this.comShowAllOrSomeExposures_SelectedIndexChanged);
            this.comShowAllOrSomeRollingReturns.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comShowAllOrSomeRollingReturns.Items.AddRange(new object[] { "All", "Suite only" });
            this.comShowAllOrSomeRollingReturns.SelectedIndex = 0;
            this.comShowAllOrSomeRollingReturns.SelectedIndexChanged += new EventHandler(this.comShowAllOrSomeRollingReturns_SelectedIndexChanged);
            this.comShowAllOrSomeRollingCAGR.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comShowAllOrSomeRollingCAGR.Items.AddRange(new object[] { "All", "Suite only" });
            this.comShowAllOrSomeRollingCAGR.SelectedIndex = 0;
            this.comShowAllOrSomeRollingCAGR.SelectedIndexChanged += new EventHandler(this.comShowAllOrSomeRollingCAGR_SelectedIndexChanged);
            this.comShowCorrelationBy.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comShowCorrelationBy.Items.AddRange(new object[] { "Systems", "Suite Combos" });
            this.comShowCorrelationBy.SelectedIndex = 0;
            this.comShowCorrelationBy.SelectedIndexChanged += new EventHandler(this.comShowCorrelationBy_SelectedIndexChanged);
            foreach (Control chart in new Control[] { this.plotDailyOrders, this.plotDailyTrades, this.plotDailyPositions, this.plotTotalExposure, this.plotTotalOvernightExposure, this.plotFuturesTotalExposure, this.plotFuturesOvernightExposure, this.plotRollingReturns, this.plotDailyCAGR, this.plotDailySharpeRatio, this.plotHV100, this.plotRollingCandidatesSuiteCount, this.lvCorrelationMatrix })
                chart.Size = new Size(630, 300);
            this.lvCorrelationMatrix.View = View.Details;

            // Orders tab.
            this.lvLastGeneratedOrders.Dock = DockStyle.Fill;
            this.lvLastGeneratedOrders.View = View.Details;
            this.lvLastGeneratedOrders.FullRowSelect = true;
            this.tabOrders.Controls.Add(this.lvLastGeneratedOrders);

            // Toolbar icons carry a blank image, which SetControlDisabledState needs to draw its
            // cross on; the help icons only carry tooltips.
            foreach (PictureBox pic in new PictureBox[] { this.picSuiteOpen, this.picSuiteSave, this.picSaveSavedSuite, this.picSuiteRunSystem, this.picSuiteAddSystem, this.picSuiteCopySystem, this.picSuiteImportSystem, this.picSuiteExportSystem, this.picSuiteDeleteSystem, this.picSortSystems, this.picLockUnlockSystemList, this.picEditSystem, this.picLoadSavedSuite, this.picSaveSystem, this.picRunSystem, this.picRunSystem100Percent, this.picAddSystem, this.picCopySystem, this.picImportSystem, this.picExportSystem, this.picDeleteSystem, this.picLockUnlockSystem, this.picSelectAdjustedFuturesPath, this.picSelectUnAdjustedFuturesPath })
            {
                pic.Size = new Size(32, 32);
                pic.Image = new Bitmap(32, 32);
                pic.BorderStyle = BorderStyle.FixedSingle;
                pic.Cursor = Cursors.Hand;
            }
            this.picSuiteOpen.Click += new EventHandler(this.loadSavedSuiteToolStripMenuItem_Click);
            this.picSuiteSave.Click += new EventHandler(this.SaveSettings_Click);
            this.picSaveSavedSuite.Click += new EventHandler(this.saveCurrentSuiteToolStripMenuItem_Click);
            this.picSuiteRunSystem.Click += new EventHandler(this.RunCurrentSystem_Click);
            this.picSuiteAddSystem.Click += new EventHandler(this.butAddSystem_Click);
            this.picSuiteCopySystem.Click += new EventHandler(this.butCopySystem_Click);
            this.picSuiteImportSystem.Click += new EventHandler(this.butImportSystem_Click);
            this.picSuiteExportSystem.Click += new EventHandler(this.butExportSystem_Click);
            this.picSuiteDeleteSystem.Click += new EventHandler(this.butDeleteSystem_Click);
            this.picSortSystems.Click += new EventHandler(this.LbSortSystems_Click);
            this.picLockUnlockSystemList.Click += new EventHandler(this.btnLockUnlockSystem);
            this.picEditSystem.Click += new EventHandler(this.PicSendToObject_Click);
            this.picLoadSavedSuite.Click += new EventHandler(this.loadSavedSuiteToolStripMenuItem_Click);
            this.picSaveSystem.Click += new EventHandler(this.SaveSettings_Click);
            this.picRunSystem.Click += new EventHandler(this.RunCurrentSystem_Click);
            this.picRunSystem100Percent.Click += new EventHandler(this.RunCurrentSystem100Percent_Click);
            this.picAddSystem.Click += new EventHandler(this.butAddSystem_Click);
            this.picCopySystem.Click += new EventHandler(this.butCopySystem_Click);
            this.picImportSystem.Click += new EventHandler(this.butImportSystem_Click);
            this.picExportSystem.Click += new EventHandler(this.butExportSystem_Click);
            this.picDeleteSystem.Click += new EventHandler(this.butDeleteSystem_Click);
            this.picLockUnlockSystem.Click += new EventHandler(this.btnLockUnlockSystem);
            foreach (PictureBox pic in new PictureBox[] { this.picDIMinusPullback, this.picDIPlusPullback, this.picDMIPullback, this.picDeMark9, this.picDeMark9Pullback,
                this.picEntriesCorrelation, this.picEntriesDollarVolume, this.picEntriesHVRange, this.picEntriesLongLookbackATRFilter, this.picEntriesLongLookbackHV,
                this.picEntriesPositionSizing, this.picEntriesPriceFilter, this.picEntriesReentryLimits, this.picEntriesShortLookbackATR, this.picEntriesShortLookbackHV,
                this.picEntriesVolumeFilter, this.picEntriesVolumeHVFilter, this.picEntriesVolumeRange, this.picGlobalElements, this.picMarketEntryATRPercent,
                this.picMarketEntryDonchianTradingRange, this.picMarketEntryDonchianTrend, this.picMarketEntryGlobal, this.picMarketEntryMA, this.picMarketEntryMarketPrice,
                this.picMarketEntryMarketPriceSMA, this.picMarketEntryPercentReturn, this.picMarketEntrySlope, this.picMarketExitATRPercent, this.picMarketExitDonchianTrend,
                this.picMarketExitDonchianTrendingRange, this.picMarketExitMarketPrice, this.picMarketExitMarketPriceSMA, this.picMarketExitPercentReturn, this.picMarketExitSimpleMovingAverage,
                this.picMarketExitSlope, this.picOrderType, this.picProfitTargetATR, this.picProfitTargetDoubleB, this.picProfitTargetPercent,
                this.picProfitTargetPercentB, this.picProfitTargetPercentR, this.picProfitTargetRSI, this.picProfitTargetSMA, this.picPullback,
                this.picPullbackADXFilter, this.picPullbackADXTrippleSlope, this.picPullbackBollingerBand, this.picPullbackCloseBottomTopRange, this.picPullbackCloseDirectionCount,
                this.picPullbackCloseLowerHigherThanOpen, this.picPullbackConnorsRSI, this.picPullbackConsDownUp, this.picPullbackDonchianChannel, this.picPullbackDoubleB,
                this.picPullbackGap, this.picPullbackKeltner, this.picPullbackMACDCrossover, this.picPullbackMoneyFlowIndex, this.picPullbackParabolic,
                this.picPullbackPercent, this.picPullbackPercentB, this.picPullbackPriceMA, this.picPullbackRSI, this.picPullbackRelativeStrength,
                this.picPullbackSMACrossover, this.picPullbackSlope, this.picPullbackStochasticK, this.picPullbackStochasticRSI, this.picPullbackStretchBelowAbove,
                this.picPullbackWilliamsR, this.picPullbackZScore, this.picRankingConsDownDays, this.picRankingConsUpDays, this.picRankingHighestADL,
                this.picRankingHighestADLNorm, this.picRankingHighestADX, this.picRankingHighestAOC, this.picRankingHighestATRPercent, this.picRankingHighestAboveSMA,
                this.picRankingHighestBelowSMA, this.picRankingHighestBeta, this.picRankingHighestBetaCAPM, this.picRankingHighestCRSI, this.picRankingHighestChaikinMoneyFlow,
                this.picRankingHighestCorrelation, this.picRankingHighestDIMINUS, this.picRankingHighestDIPLUS, this.picRankingHighestDollarVolume, this.picRankingHighestExpansion,
                this.picRankingHighestHV, this.picRankingHighestMFI, this.picRankingHighestMoneyFlow, this.picRankingHighestMoneyFlowNorm, this.picRankingHighestOBV,
                this.picRankingHighestOBVNorm, this.picRankingHighestPercentR, this.picRankingHighestPrice, this.picRankingHighestROC, this.picRankingHighestRSI,
                this.picRankingHighestRelativeStrength, this.picRankingHighestRelativeStrengthAlt, this.picRankingHighestSharpe, this.picRankingHighestSlope, this.picRankingHighestSortino,
                this.picRankingHighestStochastic, this.picRankingHighestZScore, this.picRankingLargestGap, this.picRankingLowestADL, this.picRankingLowestADLNorm,
                this.picRankingLowestADX, this.picRankingLowestAOC, this.picRankingLowestATRPercent, this.picRankingLowestBeta, this.picRankingLowestBetaCAPM,
                this.picRankingLowestCRSI, this.picRankingLowestChaikinOscillator, this.picRankingLowestChaikinOscillatorNorm, this.picRankingLowestCorrelation, this.picRankingLowestDIMINUS,
                this.picRankingLowestDIPLUS, this.picRankingLowestDollarVolume, this.picRankingLowestExpansion, this.picRankingLowestHV, this.picRankingLowestMFI,
                this.picRankingLowestMoneyFlow, this.picRankingLowestMoneyFlowNorm, this.picRankingLowestOBV, this.picRankingLowestOBVNorm, this.picRankingLowestPercentB,
                this.picRankingLowestPrice, this.picRankingLowestROC, this.picRankingLowestRSI, this.picRankingLowestRelativeSrength, this.picRankingLowestRelativeStrengthAlt,
                this.picRankingLowestSharpe, this.picRankingLowestSlope, this.picRankingLowestSortino, this.picRankingLowestStochastic, this.picRankingLowestZScore,
                this.picRankingNoRanking, this.picRiskManager, this.picStopLossATR, this.picStopLossPercent, this.picTechnicalExitBollinger,
                this.picTechnicalExitDonchain, this.picTechnicalExitGap, this.picTechnicalExitKeltner, this.picTechnicalExitParabolic, this.picTechnicalExitPercent,
                this.picTechnicalExitPriceMA, this.picTechnicalExitRelativeStrength, this.picTechnicalExitSMACrossover, this.picTechnicalExitSlope, this.picTechnicalExitVWAP,
                this.picTimedBasedDaysInTrade, this.picTimedBasedDaysNotProfitable, this.picTimedBasedRotaionExit, this.picTrailingStopATR, this.picTrailingStopPercent,
                this.picTrend, this.picTrendADX, this.picTrendADXTrippleSlope, this.picTrendBollinger, this.picTrendCloseDirectionCount,
                this.picTrendCloseInBottomTop, this.picTrendCloseIsLowerHigher, this.picTrendConnorsRSI, this.picTrendConsecutiveDownUp, this.picTrendDIMinus,
                this.picTrendDIPlus, this.picTrendDMI, this.picTrendDonchian, this.picTrendDoubleB, this.picTrendGap,
                this.picTrendKeltner, this.picTrendMACD, this.picTrendMoneyFlowIndex, this.picTrendParabolic, this.picTrendPercent,
                this.picTrendPercentB, this.picTrendPriceMA, this.picTrendRSI, this.picTrendRelativeStrength, this.picTrendSMACross,
                this.picTrendSlope, this.picTrendStochasticK, this.picTrendStochasticRSI, this.picTrendStretchBelowAbove, this.picTrendVWAP,
                this.picTrendWilliamsR, this.picTrendZScore, this.picVWAPPullback, this.picVolatilityExitATRPercent, this.picVolatilityExitHV,
                this.pictTechnicalExitDeMark9, this.picSuiteParamsGlobalElements, this.picSuiteParamsAllocations, this.picSuiteParamsPositionLimit, this.picSuiteParamsRobustnessTests, this.picDailyAnnualizedSharpeSortino, this.picMonteCarlo })
            {
                pic.Size = new Size(16, 16);
                pic.BorderStyle = BorderStyle.FixedSingle;
            }

            foreach (var field in typeof(Form1).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (field.GetValue(this) is Control control) control.Name = field.Name;
                else if (field.GetValue(this) is ToolStripItem item) item.Name = field.Name;
            }
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1400, 900);
            this.Controls.Add(this.tabMainTabControl);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "CyneVex";
            this.Resize += new EventHandler(this.Form1_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.tabMainTabControl.ResumeLayout(false);
            this.splitContainer4.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal MenuStrip menuStrip1;
        internal ToolStripMenuItem fileToolStripMenuItem;
        internal ToolStripMenuItem loadSavedSuiteToolStripMenuItem;
        internal ToolStripMenuItem saveCurrentSuiteToolStripMenuItem;
        internal ToolStripMenuItem loadDefaultSystemsToolStripMenuItem;
        internal ToolStripMenuItem loadResultsToolStripMenuItem;
        internal ToolStripMenuItem saveCurrentResultsToolStripMenuItem;
        internal ToolStripMenuItem toolStripMenuItemSaveResult;
        internal ToolStripMenuItem clearResultsFolderToolStripMenuItem;
        internal ToolStripMenuItem showCurrentSuiteLocationToolStripMenuItem;
        internal ToolStripMenuItem showCurrentResultsLocationToolStripMenuItem;
        internal ToolStripMenuItem showCurrentStockSetsLocationToolStripMenuItem;
        internal ToolStripMenuItem settingsToolStripMenuItem;
        internal ToolStripMenuItem saveSystemSettingsToolStripMenuItem;
        internal ToolStripMenuItem enableSavingSuiteConfigAfterRunToolStripMenuItem;
        internal ToolStripMenuItem enableSavingResultAfterRunToolStripMenuItem;
        internal ToolStripMenuItem resultToolStripMenuItem;
        internal ToolStripMenuItem resultsGraphsConfigurationToolStripMenuItem;
        internal ToolStripMenuItem emailConfigurationToolStripMenuItem;
        internal ToolStripMenuItem configureExclusionListToolStripMenuItem;
        internal ToolStripMenuItem editFuturesMetaDataToolStripMenuItem;
        internal ToolStripMenuItem stockSetsToolStripMenuItem;
        internal ToolStripMenuItem generateAllStockSetsAndICFilesToolStripMenuItem;
        internal ToolStripMenuItem generateIndexConstituentsToolStripMenuItem;
        internal ToolStripMenuItem generateIndexStockSetsToolStripMenuItem;
        internal ToolStripMenuItem generateFullStockSetsToolStripMenuItem;
        internal ToolStripMenuItem generateIPOStockSetToolStripMenuItem;
        internal ToolStripMenuItem generateLowDollarValueStockSetToolStripMenuItem;
        internal ToolStripMenuItem helpToolStripMenuItem;
        internal ToolStripMenuItem aboutToolStripMenuItem;
        internal ToolStripMenuItem rollBackToolStripMenuItemToolStripMenuItem;
        internal ToolStripMenuItem signOutToolStripMenuItem;
        internal ToolStripMenuItem goToEntryToolStripMenuItem;
        internal ToolStripMenuItem goToEndToolStripMenuItem;
        internal ToolStripMenuItem toolStripDebugTrades;
        internal ContextMenuStrip contextMenuStripTradesList;
        internal TabControl tabMainTabControl;
        internal TabControl tabControl;
        internal TabPage tabResearchBacktest;
        internal TabPage tabLiveTrading;
        internal TabPage tabSuite;
        internal TabPage tabAddEditSystem;
        internal TabPage tabMonteCarlo;
        internal TabPage tabViewResults;
        internal TabPage tabResultTrades;
        internal TabPage tabCharts;
        internal TabPage tabOrders;
        internal SplitContainer splitContainer4;
        internal SplitContainer splitContainer3;
        internal Panel panAllResultsSystemParams;
        internal FlowLayoutPanel panelSuiteCenter;
        internal FlowLayoutPanel panelAddEditSystem;
        internal Panel panelPhantomAdvanced;
        internal Panel panel256;
        internal Panel panRunRubustnessIV;
        internal Panel panelShowHideStats;
        internal FlowLayoutPanel panel4;
        internal FlowLayoutPanel flowResultsButtons;
        internal FlowLayoutPanel flowSuiteToolbar;
        internal FlowLayoutPanel flowComboButtons;
        internal FlowLayoutPanel flowSystemToolbar;
        internal FlowLayoutPanel flowHelpSystem;
        internal FlowLayoutPanel flowMonteCarlo;
        internal FlowLayoutPanel flowResultOptions;
        internal FlowLayoutPanel flowResultLists;
        internal FlowLayoutPanel flowCharts;
        internal TableLayoutPanel tableAllResultsSystemParams;
        internal TableLayoutPanel tableSuiteParams;
        internal TableLayoutPanel tableSuiteAllSystems;
        internal TableLayoutPanel tableAddEditSystem;
        internal TableLayoutPanel tableViewResults;
        internal TableLayoutPanel tableLayoutPanel3;
        internal GroupBox groupSuiteComboSystems;
        internal GroupBox groupBox18;
        internal Button runTestButton;
        internal Button btnRunOrders;
        internal Button btnCancel;
        internal Button btnCheckForUpdate;
        internal Button btwQTXBacktester;
        internal Button btnClearSelectedResults;
        internal Button btnClearResultsCache;
        internal Button button11;
        internal Button butSuiteAddCombo;
        internal Button butSuiteModifyCombo;
        internal Button butCopySuiteCombo;
        internal Button butSuiteDeleteCombo;
        internal Button button1;
        internal Button butSuiteRunSelectedCombo;
        internal Button btnRunCurrentSuiteComboAtAllocation;
        internal Button btnRobustnessComboRunMaxPositions1;
        internal Button btnUpdateSystems;
        internal Button btnSendToMainSuite;
        internal Button btnEditStockSet;
        internal Button btnSetSystemCalendar;
        internal Button btnRunMonteCarloSimulation;
        internal Button btnRunRubustnessIV;
        internal Button btnResetShowSystems;
        internal ProgressBar progressFileLoad;
        internal Label progressLabel;
        internal Label labExecutionTime;
        internal Label labPhantomCount;
        internal Label lbVersion;
        internal Label lbNewVersion;
        internal Label lbDefaultInterestRate;
        internal Label lbLockUnlockSystem;
        internal Label lbPhantomAdvancedSettings;
        internal Label label35;
        internal Label lbSystemSettingsShowHide;
        internal Label labRobustnessIV_SelectedOptions;
        internal Label lbAdjustedCAGR_MDD;
        internal Label labelShowHideStats;
        internal Label labelShowHideBySuiteComboEquities;
        internal Label lbShowHideSystemsPerformaceCurve;
        internal ListView listAllResults;
        internal ListView listFullResultsRecord;
        internal ListView lvSystems;
        internal ListView lvSuiteSuiteCombos;
        internal ListView lvSuiteCombos;
        internal ListView lvMonteCarloStatistics;
        internal ListView lvTestResults;
        internal ListView listViewStatsForSuite;
        internal ListView lvYearlySummary;
        internal ListView lvMonthlyPerformance;
        internal ListView listTrades;
        internal ListView lvCorrelationMatrix;
        internal ListView lvLastGeneratedOrders;
        internal TextBox textStartDate;
        internal TextBox textEndDate;
        internal TextBox textCustomBenchmarkSymbol;
        internal TextBox textDefaultInterestFrom;
        internal TextBox textDefaultInterestTo;
        internal TextBox textFuturesAdjustedPath;
        internal TextBox textFuturesUnAdjustedPath;
        internal TextBox textUpgradeServerPath;
        internal TextBox textSuiteComboSuiteAllocation;
        internal TextBox textSystemName;
        internal TextBox textStockPath;
        internal TextBox textPercentEquity;
        internal TextBox textKeltnerDays;
        internal TextBox textMonteCarloNumerOfEquities;
        internal TextBox textMonteCarloIterations;
        internal TextBox textMonteCarloDuration;
        internal TextBox textRobustnessIVPercentage;
        internal ComboBox comAutosaveConfig;
        internal ComboBox comIsAllowNDU;
        internal ComboBox comLiveOrdersMode;
        internal ComboBox comSystemStockSetList;
        internal ComboBox comDirection;
        internal ComboBox comPhantomSystem;
        internal ComboBox comMonteCarloTypeOfSimulation;
        internal ComboBox comMonteCarloSimulationOn;
        internal ComboBox comMonteCarloAutostart;
        internal ComboBox comShowBenchmark;
        internal ComboBox comShowHideDrawDown;
        internal ComboBox comShowHideBenchmarkDrawDown;
        internal ComboBox comGroupSelection;
        internal ComboBox comSharpeSortino;
        internal ComboBox comChartType;
        internal ComboBox comShowAllOrSomeDailyPositions;
        internal ComboBox comShowAllOrSomeExposures;
        internal ComboBox comShowAllOrSomeRollingReturns;
        internal ComboBox comShowAllOrSomeRollingCAGR;
        internal ComboBox comShowCorrelationBy;
        internal CheckBox chUseAllDays;
        internal CheckBox chApplyInterestRates;
        internal CheckBox chSuiteComboSuiteRun;
        internal CheckBox chEnableRobustnessTests;
        internal CheckBox chRobustnessIVRemoveFromBottom;
        internal CheckedListBox chBoxListBySuiteCombos;
        internal CheckedListBox chLbPerformanceCurveSystems;
        internal TrackBar trackBarRobustnessIV_Sensitivity;
        internal WebBrowser webBrowserSettings;
        internal OxyPlot.WindowsForms.PlotView plotView1;
        internal OxyPlot.WindowsForms.PlotView plotLogSuiteCombos;
        internal OxyPlot.WindowsForms.PlotView plotDD;
        internal OxyPlot.WindowsForms.PlotView plotLinearAll;
        internal OxyPlot.WindowsForms.PlotView plotLinearCombined;
        internal OxyPlot.WindowsForms.PlotView plotView2;
        internal OxyPlot.WindowsForms.PlotView plotViewMonteCarlo;
        internal OxyPlot.WindowsForms.PlotView plotDailyOrders;
        internal OxyPlot.WindowsForms.PlotView plotDailyTrades;
        internal OxyPlot.WindowsForms.PlotView plotDailyPositions;
        internal OxyPlot.WindowsForms.PlotView plotTotalExposure;
        internal OxyPlot.WindowsForms.PlotView plotTotalOvernightExposure;
        internal OxyPlot.WindowsForms.PlotView plotFuturesTotalExposure;
        internal OxyPlot.WindowsForms.PlotView plotFuturesOvernightExposure;
        internal OxyPlot.WindowsForms.PlotView plotRollingReturns;
        internal OxyPlot.WindowsForms.PlotView plotDailyCAGR;
        internal OxyPlot.WindowsForms.PlotView plotDailySharpeRatio;
        internal OxyPlot.WindowsForms.PlotView plotHV100;
        internal OxyPlot.WindowsForms.PlotView plotRollingCandidatesSuiteCount;
        internal PictureBox picSuiteOpen;
        internal PictureBox picSuiteSave;
        internal PictureBox picSaveSavedSuite;
        internal PictureBox picSuiteRunSystem;
        internal PictureBox picSuiteAddSystem;
        internal PictureBox picSuiteCopySystem;
        internal PictureBox picSuiteImportSystem;
        internal PictureBox picSuiteExportSystem;
        internal PictureBox picSuiteDeleteSystem;
        internal PictureBox picSortSystems;
        internal PictureBox picLockUnlockSystemList;
        internal PictureBox picEditSystem;
        internal PictureBox picLoadSavedSuite;
        internal PictureBox picSaveSystem;
        internal PictureBox picRunSystem;
        internal PictureBox picRunSystem100Percent;
        internal PictureBox picAddSystem;
        internal PictureBox picCopySystem;
        internal PictureBox picImportSystem;
        internal PictureBox picExportSystem;
        internal PictureBox picDeleteSystem;
        internal PictureBox picLockUnlockSystem;
        internal PictureBox picSelectAdjustedFuturesPath;
        internal PictureBox picSelectUnAdjustedFuturesPath;
        internal PictureBox picSuiteParamsGlobalElements;
        internal PictureBox picSuiteParamsAllocations;
        internal PictureBox picSuiteParamsPositionLimit;
        internal PictureBox picSuiteParamsRobustnessTests;
        internal PictureBox picDailyAnnualizedSharpeSortino;
        internal PictureBox picMonteCarlo;
        internal PictureBox picDIMinusPullback, picDIPlusPullback, picDMIPullback, picDeMark9;
        internal PictureBox picDeMark9Pullback, picEntriesCorrelation, picEntriesDollarVolume, picEntriesHVRange;
        internal PictureBox picEntriesLongLookbackATRFilter, picEntriesLongLookbackHV, picEntriesPositionSizing, picEntriesPriceFilter;
        internal PictureBox picEntriesReentryLimits, picEntriesShortLookbackATR, picEntriesShortLookbackHV, picEntriesVolumeFilter;
        internal PictureBox picEntriesVolumeHVFilter, picEntriesVolumeRange, picGlobalElements, picMarketEntryATRPercent;
        internal PictureBox picMarketEntryDonchianTradingRange, picMarketEntryDonchianTrend, picMarketEntryGlobal, picMarketEntryMA;
        internal PictureBox picMarketEntryMarketPrice, picMarketEntryMarketPriceSMA, picMarketEntryPercentReturn, picMarketEntrySlope;
        internal PictureBox picMarketExitATRPercent, picMarketExitDonchianTrend, picMarketExitDonchianTrendingRange, picMarketExitMarketPrice;
        internal PictureBox picMarketExitMarketPriceSMA, picMarketExitPercentReturn, picMarketExitSimpleMovingAverage, picMarketExitSlope;
        internal PictureBox picOrderType, picProfitTargetATR, picProfitTargetDoubleB, picProfitTargetPercent;
        internal PictureBox picProfitTargetPercentB, picProfitTargetPercentR, picProfitTargetRSI, picProfitTargetSMA;
        internal PictureBox picPullback, picPullbackADXFilter, picPullbackADXTrippleSlope, picPullbackBollingerBand;
        internal PictureBox picPullbackCloseBottomTopRange, picPullbackCloseDirectionCount, picPullbackCloseLowerHigherThanOpen, picPullbackConnorsRSI;
        internal PictureBox picPullbackConsDownUp, picPullbackDonchianChannel, picPullbackDoubleB, picPullbackGap;
        internal PictureBox picPullbackKeltner, picPullbackMACDCrossover, picPullbackMoneyFlowIndex, picPullbackParabolic;
        internal PictureBox picPullbackPercent, picPullbackPercentB, picPullbackPriceMA, picPullbackRSI;
        internal PictureBox picPullbackRelativeStrength, picPullbackSMACrossover, picPullbackSlope, picPullbackStochasticK;
        internal PictureBox picPullbackStochasticRSI, picPullbackStretchBelowAbove, picPullbackWilliamsR, picPullbackZScore;
        internal PictureBox picRankingConsDownDays, picRankingConsUpDays, picRankingHighestADL, picRankingHighestADLNorm;
        internal PictureBox picRankingHighestADX, picRankingHighestAOC, picRankingHighestATRPercent, picRankingHighestAboveSMA;
        internal PictureBox picRankingHighestBelowSMA, picRankingHighestBeta, picRankingHighestBetaCAPM, picRankingHighestCRSI;
        internal PictureBox picRankingHighestChaikinMoneyFlow, picRankingHighestCorrelation, picRankingHighestDIMINUS, picRankingHighestDIPLUS;
        internal PictureBox picRankingHighestDollarVolume, picRankingHighestExpansion, picRankingHighestHV, picRankingHighestMFI;
        internal PictureBox picRankingHighestMoneyFlow, picRankingHighestMoneyFlowNorm, picRankingHighestOBV, picRankingHighestOBVNorm;
        internal PictureBox picRankingHighestPercentR, picRankingHighestPrice, picRankingHighestROC, picRankingHighestRSI;
        internal PictureBox picRankingHighestRelativeStrength, picRankingHighestRelativeStrengthAlt, picRankingHighestSharpe, picRankingHighestSlope;
        internal PictureBox picRankingHighestSortino, picRankingHighestStochastic, picRankingHighestZScore, picRankingLargestGap;
        internal PictureBox picRankingLowestADL, picRankingLowestADLNorm, picRankingLowestADX, picRankingLowestAOC;
        internal PictureBox picRankingLowestATRPercent, picRankingLowestBeta, picRankingLowestBetaCAPM, picRankingLowestCRSI;
        internal PictureBox picRankingLowestChaikinOscillator, picRankingLowestChaikinOscillatorNorm, picRankingLowestCorrelation, picRankingLowestDIMINUS;
        internal PictureBox picRankingLowestDIPLUS, picRankingLowestDollarVolume, picRankingLowestExpansion, picRankingLowestHV;
        internal PictureBox picRankingLowestMFI, picRankingLowestMoneyFlow, picRankingLowestMoneyFlowNorm, picRankingLowestOBV;
        internal PictureBox picRankingLowestOBVNorm, picRankingLowestPercentB, picRankingLowestPrice, picRankingLowestROC;
        internal PictureBox picRankingLowestRSI, picRankingLowestRelativeSrength, picRankingLowestRelativeStrengthAlt, picRankingLowestSharpe;
        internal PictureBox picRankingLowestSlope, picRankingLowestSortino, picRankingLowestStochastic, picRankingLowestZScore;
        internal PictureBox picRankingNoRanking, picRiskManager, picStopLossATR, picStopLossPercent;
        internal PictureBox picTechnicalExitBollinger, picTechnicalExitDonchain, picTechnicalExitGap, picTechnicalExitKeltner;
        internal PictureBox picTechnicalExitParabolic, picTechnicalExitPercent, picTechnicalExitPriceMA, picTechnicalExitRelativeStrength;
        internal PictureBox picTechnicalExitSMACrossover, picTechnicalExitSlope, picTechnicalExitVWAP, picTimedBasedDaysInTrade;
        internal PictureBox picTimedBasedDaysNotProfitable, picTimedBasedRotaionExit, picTrailingStopATR, picTrailingStopPercent;
        internal PictureBox picTrend, picTrendADX, picTrendADXTrippleSlope, picTrendBollinger;
        internal PictureBox picTrendCloseDirectionCount, picTrendCloseInBottomTop, picTrendCloseIsLowerHigher, picTrendConnorsRSI;
        internal PictureBox picTrendConsecutiveDownUp, picTrendDIMinus, picTrendDIPlus, picTrendDMI;
        internal PictureBox picTrendDonchian, picTrendDoubleB, picTrendGap, picTrendKeltner;
        internal PictureBox picTrendMACD, picTrendMoneyFlowIndex, picTrendParabolic, picTrendPercent;
        internal PictureBox picTrendPercentB, picTrendPriceMA, picTrendRSI, picTrendRelativeStrength;
        internal PictureBox picTrendSMACross, picTrendSlope, picTrendStochasticK, picTrendStochasticRSI;
        internal PictureBox picTrendStretchBelowAbove, picTrendVWAP, picTrendWilliamsR, picTrendZScore;
        internal PictureBox picVWAPPullback, picVolatilityExitATRPercent, picVolatilityExitHV, pictTechnicalExitDeMark9;
    }
}
