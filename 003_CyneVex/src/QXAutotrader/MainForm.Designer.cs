using System.Drawing;
using System;
using System.Windows.Forms;

namespace QXAutotrader
{
    public partial class MainForm : Form
    {
        private void InitializeComponent()
        {
            this.lvActiveSymbolsList = new System.Windows.Forms.ListView();
            this.colSymbol = new System.Windows.Forms.ColumnHeader();
            this.colSymbolType = new System.Windows.Forms.ColumnHeader();
            this.colActivePosition = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.colPositionType = new System.Windows.Forms.ColumnHeader();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripConnectionLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelLicenseExpirationDate = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripResourcesLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabMainTabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.taskManagerElementsLayout = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel35 = new System.Windows.Forms.TableLayoutPanel();
            this.btnRunQXandGenerateOrders = new System.Windows.Forms.Button();
            this.btnLoadLastQXOrders = new System.Windows.Forms.Button();
            this.btnSendLastOrdersToTWS = new System.Windows.Forms.Button();
            this.advancedManualProcessingMenuStrip = new System.Windows.Forms.MenuStrip();
            this.advancedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllOpenIBPositionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllOpenIBOrdersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel39 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel38 = new System.Windows.Forms.TableLayoutPanel();
            this.label4 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.textTask1RunTime = new System.Windows.Forms.Label();
            this.textTask3RunTime = new System.Windows.Forms.Label();
            this.textTotalRunTime = new System.Windows.Forms.Label();
            this.picTasksManagmentTooltip = new System.Windows.Forms.PictureBox();
            this.btnCancelCompleting = new System.Windows.Forms.Button();
            this.btnRunAllTasksNow = new System.Windows.Forms.Button();
            this.btnRunFuturesManually = new System.Windows.Forms.Button();
            this.tableLayoutPanel40 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel36 = new System.Windows.Forms.TableLayoutPanel();
            this.lbOrderFileCreationDate = new System.Windows.Forms.Label();
            this.lbLastOrdersFileLoaded = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.chManualStartQXandGenerateOrders = new System.Windows.Forms.CheckBox();
            this.chManualSendLastOrdersToTWS = new System.Windows.Forms.CheckBox();
            this.webBrowserObject = new System.Windows.Forms.WebBrowser();
            this.tabOrdersProcessing = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.plotView1 = new OxyPlot.WindowsForms.PlotView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.plotListView = new System.Windows.Forms.ListView();
            this.plotListViewName = new System.Windows.Forms.ColumnHeader();
            this.plotListViewValue = new System.Windows.Forms.ColumnHeader();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.intradaySymbol = new System.Windows.Forms.ComboBox();
            this.plotStartDate = new System.Windows.Forms.DateTimePicker();
            this.tabIntraday = new System.Windows.Forms.TabControl();
            this.tabIntradaySymbols = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.tabIntradayLog = new System.Windows.Forms.TabPage();
            this.textBoxErrorMessages = new System.Windows.Forms.TextBox();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel52 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableSettings = new System.Windows.Forms.TableLayoutPanel();
            this.gbScwabTradingSettings = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel54 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox15 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel59 = new System.Windows.Forms.TableLayoutPanel();
            this.lbSchwabAccountNumber = new System.Windows.Forms.Label();
            this.txtSchwabAccountNumber = new System.Windows.Forms.TextBox();
            this.chSchwabSafeMode = new System.Windows.Forms.CheckBox();
            this.btnSchwabCancelOpenOrders = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.pictGlobalsSettingsTooltip = new System.Windows.Forms.PictureBox();
            this.groupBoxPathSettings = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.picNorgatePathLoad = new System.Windows.Forms.PictureBox();
            this.textNorgatePath = new System.Windows.Forms.TextBox();
            this.picPrimaryExchangePathLoad = new System.Windows.Forms.PictureBox();
            this.textPrimaryExchangePath = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.labelTxtTWSPath = new System.Windows.Forms.Label();
            this.textTraderWorkstationPath = new System.Windows.Forms.TextBox();
            this.picTraderWorkstationPathLoad = new System.Windows.Forms.PictureBox();
            this.labelQXPath = new System.Windows.Forms.Label();
            this.textQXPath = new System.Windows.Forms.TextBox();
            this.picCyneVexPathLoad = new System.Windows.Forms.PictureBox();
            this.labelSuiteToRunPath = new System.Windows.Forms.Label();
            this.textQXSuiteToRun = new System.Windows.Forms.TextBox();
            this.picSuiteToRunLoad = new System.Windows.Forms.PictureBox();
            this.label17 = new System.Windows.Forms.Label();
            this.tableLayoutPanel42 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.containerBrokerType = new System.Windows.Forms.TableLayoutPanel();
            this.labelBrokerType = new System.Windows.Forms.Label();
            this.cbBrokerType = new System.Windows.Forms.ComboBox();
            this.lbConfigName = new System.Windows.Forms.Label();
            this.textConfigName = new System.Windows.Forms.TextBox();
            this.groupBoxEmail = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel37 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.numCheckEmailInterval = new System.Windows.Forms.NumericUpDown();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel11 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel15 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel17 = new System.Windows.Forms.TableLayoutPanel();
            this.textAdjustmentThresholdPercent = new System.Windows.Forms.TextBox();
            this.labelAdjustTreshHold = new System.Windows.Forms.Label();
            this.tableLayoutPanel23 = new System.Windows.Forms.TableLayoutPanel();
            this.comIBAutoadjustments = new System.Windows.Forms.ComboBox();
            this.label763 = new System.Windows.Forms.Label();
            this.tableLayoutPanel14 = new System.Windows.Forms.TableLayoutPanel();
            this.label764 = new System.Windows.Forms.Label();
            this.comIBCancelExistingOrders = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel13 = new System.Windows.Forms.TableLayoutPanel();
            this.label762 = new System.Windows.Forms.Label();
            this.comIBAutoSubmitOrders = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel12 = new System.Windows.Forms.TableLayoutPanel();
            this.label766 = new System.Windows.Forms.Label();
            this.comIBAutoTransmitOrders = new System.Windows.Forms.ComboBox();
            this.pictOrderManagementTooltip = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel43 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel16 = new System.Windows.Forms.TableLayoutPanel();
            this.comMOCEmulatedTimeZone = new System.Windows.Forms.ComboBox();
            this.lbEmulatedMOCTime = new System.Windows.Forms.Label();
            this.textMOCEmulatedTime = new System.Windows.Forms.TextBox();
            this.chSendDTOrdersNext = new System.Windows.Forms.CheckBox();
            this.chCancelDayTradingLIMITOrderBeforeMarketClose = new System.Windows.Forms.CheckBox();
            this.chUseEmulatedMOC = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
            this.comCancelTimeZoneDTOrderBeforeMarketClose = new System.Windows.Forms.ComboBox();
            this.lbCancelTimeDTOrderBeforeMarketClose = new System.Windows.Forms.Label();
            this.textCancelTimeDTOrderBeforeMarketClose = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel33 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel44 = new System.Windows.Forms.TableLayoutPanel();
            this.chShortCancelAdjustOrdersEntry = new System.Windows.Forms.CheckBox();
            this.chLongCancelAdjustOrdersEntry = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel49 = new System.Windows.Forms.TableLayoutPanel();
            this.textAdjustmentTresholdCancellingShort = new System.Windows.Forms.TextBox();
            this.labelAdjustmentTresholdCancellingShort = new System.Windows.Forms.Label();
            this.tableLayoutPanel50 = new System.Windows.Forms.TableLayoutPanel();
            this.textAdjustmentTresholdCancellingLong = new System.Windows.Forms.TextBox();
            this.labelAdjustmentTresholdCancellingLong = new System.Windows.Forms.Label();
            this.btnExculdeFromCancelAdjustment = new System.Windows.Forms.Button();
            this.chAllowCheckCrossOrders = new System.Windows.Forms.CheckBox();
            this.chCheckSuiteConfigNameOnLoadOrders = new System.Windows.Forms.CheckBox();
            this.chCheckForNorgateLastUpdateTime = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel57 = new System.Windows.Forms.TableLayoutPanel();
            this.numCrossRelatedDelayAfterOpen = new System.Windows.Forms.NumericUpDown();
            this.label18 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel18 = new System.Windows.Forms.TableLayoutPanel();
            this.picLiveTradingSettingsTooltip = new System.Windows.Forms.PictureBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel24 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel27 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel28 = new System.Windows.Forms.TableLayoutPanel();
            this.lbTWSClientIP = new System.Windows.Forms.Label();
            this.textIBClientPort = new System.Windows.Forms.TextBox();
            this.textIBClientIP = new System.Windows.Forms.TextBox();
            this.lbClientPort = new System.Windows.Forms.Label();
            this.lbClientID = new System.Windows.Forms.Label();
            this.textIBClientID = new System.Windows.Forms.TextBox();
            this.lbMinutesBeforeReRun = new System.Windows.Forms.Label();
            this.nmMinutesBeforeRerRun = new System.Windows.Forms.NumericUpDown();
            this.tableLayoutPanel29 = new System.Windows.Forms.TableLayoutPanel();
            this.label14 = new System.Windows.Forms.Label();
            this.counterMaxNumOfRetriesAutotrader = new System.Windows.Forms.NumericUpDown();
            this.counterMaxNumOfRetriesTWS = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel55 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel26 = new System.Windows.Forms.TableLayoutPanel();
            this.lbTWSLogin = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.textTraderWorkstationPassword = new System.Windows.Forms.TextBox();
            this.textTraderWorkstationLogin = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel53 = new System.Windows.Forms.TableLayoutPanel();
            this.cbRestartTws = new System.Windows.Forms.CheckBox();
            this.btnTestRestartTWS = new System.Windows.Forms.Button();
            this.btnTestTWSСommunication = new System.Windows.Forms.Button();
            this.tableLayoutPanel25 = new System.Windows.Forms.TableLayoutPanel();
            this.lbIBAccount = new System.Windows.Forms.Label();
            this.textIBAccount = new System.Windows.Forms.TextBox();
            this.chIsShowOnlySelectedAccountInReport = new System.Windows.Forms.CheckBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel45 = new System.Windows.Forms.TableLayoutPanel();
            this.pictSchedulerSettingsToolTip = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel46 = new System.Windows.Forms.TableLayoutPanel();
            this.chEnableScheduler = new System.Windows.Forms.CheckBox();
            this.textQXStartTime = new System.Windows.Forms.TextBox();
            this.labelSchedulerStartTime = new System.Windows.Forms.Label();
            this.btnResetScheduler = new System.Windows.Forms.Button();
            this.gbSchedulerTasks = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel41 = new System.Windows.Forms.TableLayoutPanel();
            this.chSchedulerStartQXandGenerateOrders = new System.Windows.Forms.CheckBox();
            this.chSchedulerSendLastOrdersToTWS = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel47 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.numSchedulerRetryDelayMinutes = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.chAllowAutomaticExecutionOnRestart = new System.Windows.Forms.CheckBox();
            this.btnSaveSettings = new System.Windows.Forms.Button();
            this.lvTasksStatus = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.btnConfigureEmail = new System.Windows.Forms.Button();
            this.chAllowQXAutotraderToRestart = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textRunIntradayTime = new System.Windows.Forms.TextBox();
            this.lbConfirmationDaysOf = new System.Windows.Forms.Label();
            this.textPolygonIOLicense = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textEODSchedulerLogging1 = new System.Windows.Forms.TextBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureEmailSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editFuturesMetaDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.symbolsMappingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exculdeFromAdjustmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.saveSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rollbackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkConnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openApplicationFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textEODSchedulerLogging = new System.Windows.Forms.RichTextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.dgMainConfigSelector = new System.Windows.Forms.DataGridView();
            this.dgNameMainConfig = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgStatusMainConfig = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.twsStatusDgMainConfigSelector = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lbStatusLabel = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel32 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel51 = new System.Windows.Forms.TableLayoutPanel();
            this.label15 = new System.Windows.Forms.Label();
            this.tableLayoutPanel56 = new System.Windows.Forms.TableLayoutPanel();
            this.chCheckForQXAAvailability = new System.Windows.Forms.CheckBox();
            this.chCheckForNorgateAvailability = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel48 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel34 = new System.Windows.Forms.TableLayoutPanel();
            this.lbCurrentVersion = new System.Windows.Forms.Label();
            this.lbNewVersionAvailable = new System.Windows.Forms.Label();
            this.chAutoUpdate = new System.Windows.Forms.CheckBox();
            this.lbSchedulerStatus = new System.Windows.Forms.LinkLabel();
            this.panelHiddenElements = new System.Windows.Forms.Panel();
            this.lbLicenseExpirationDate = new System.Windows.Forms.Label();
            this.tableLayoutPanel19 = new System.Windows.Forms.TableLayoutPanel();
            this.tabControlUserLog = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabUserConfigsLog = new System.Windows.Forms.TabControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.textUserLogging = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel20 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel21 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel22 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel30 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel31 = new System.Windows.Forms.TableLayoutPanel();
            this.statusStrip1.SuspendLayout();
            this.tabMainTabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.taskManagerElementsLayout.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.tableLayoutPanel35.SuspendLayout();
            this.advancedManualProcessingMenuStrip.SuspendLayout();
            this.tableLayoutPanel39.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.tableLayoutPanel38.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picTasksManagmentTooltip)).BeginInit();
            this.tableLayoutPanel40.SuspendLayout();
            this.tableLayoutPanel36.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.tabOrdersProcessing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.tabIntraday.SuspendLayout();
            this.tabIntradaySymbols.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tabIntradayLog.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this.tableLayoutPanel52.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableSettings.SuspendLayout();
            this.gbScwabTradingSettings.SuspendLayout();
            this.tableLayoutPanel54.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel2.SuspendLayout();
            this.groupBox15.SuspendLayout();
            this.tableLayoutPanel59.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictGlobalsSettingsTooltip)).BeginInit();
            this.groupBoxPathSettings.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picNorgatePathLoad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPrimaryExchangePathLoad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTraderWorkstationPathLoad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCyneVexPathLoad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSuiteToRunLoad)).BeginInit();
            this.tableLayoutPanel42.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.containerBrokerType.SuspendLayout();
            this.groupBoxEmail.SuspendLayout();
            this.tableLayoutPanel37.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCheckEmailInterval)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.tableLayoutPanel10.SuspendLayout();
            this.tableLayoutPanel11.SuspendLayout();
            this.tableLayoutPanel15.SuspendLayout();
            this.tableLayoutPanel17.SuspendLayout();
            this.tableLayoutPanel23.SuspendLayout();
            this.tableLayoutPanel14.SuspendLayout();
            this.tableLayoutPanel13.SuspendLayout();
            this.tableLayoutPanel12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictOrderManagementTooltip)).BeginInit();
            this.tableLayoutPanel43.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tableLayoutPanel8.SuspendLayout();
            this.tableLayoutPanel16.SuspendLayout();
            this.tableLayoutPanel9.SuspendLayout();
            this.tableLayoutPanel33.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.tableLayoutPanel44.SuspendLayout();
            this.tableLayoutPanel49.SuspendLayout();
            this.tableLayoutPanel50.SuspendLayout();
            this.tableLayoutPanel57.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCrossRelatedDelayAfterOpen)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel18.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLiveTradingSettingsTooltip)).BeginInit();
            this.panel3.SuspendLayout();
            this.tableLayoutPanel24.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tableLayoutPanel27.SuspendLayout();
            this.tableLayoutPanel28.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nmMinutesBeforeRerRun)).BeginInit();
            this.tableLayoutPanel29.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.counterMaxNumOfRetriesAutotrader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.counterMaxNumOfRetriesTWS)).BeginInit();
            this.groupBox7.SuspendLayout();
            this.tableLayoutPanel55.SuspendLayout();
            this.tableLayoutPanel26.SuspendLayout();
            this.tableLayoutPanel53.SuspendLayout();
            this.tableLayoutPanel25.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.tableLayoutPanel45.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictSchedulerSettingsToolTip)).BeginInit();
            this.tableLayoutPanel46.SuspendLayout();
            this.gbSchedulerTasks.SuspendLayout();
            this.tableLayoutPanel41.SuspendLayout();
            this.tableLayoutPanel47.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSchedulerRetryDelayMinutes)).BeginInit();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgMainConfigSelector)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.tableLayoutPanel32.SuspendLayout();
            this.tableLayoutPanel51.SuspendLayout();
            this.tableLayoutPanel56.SuspendLayout();
            this.tableLayoutPanel48.SuspendLayout();
            this.tableLayoutPanel34.SuspendLayout();
            this.panelHiddenElements.SuspendLayout();
            this.tableLayoutPanel19.SuspendLayout();
            this.tabControlUserLog.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabUserConfigsLog.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tableLayoutPanel20.SuspendLayout();
            this.tableLayoutPanel21.SuspendLayout();
            this.tableLayoutPanel22.SuspendLayout();
            this.tableLayoutPanel30.SuspendLayout();
            this.tableLayoutPanel31.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvActiveSymbolsList
            // 
            this.lvActiveSymbolsList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvActiveSymbolsList.Columns.AddRange(new ColumnHeader[] { this.colSymbol, this.colSymbolType, this.colActivePosition, this.colStatus, this.colPositionType });
            this.lvActiveSymbolsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvActiveSymbolsList.GridLines = true;
            this.lvActiveSymbolsList.HideSelection = false;
            this.lvActiveSymbolsList.Location = new Point(3, 36);
            this.lvActiveSymbolsList.MultiSelect = false;
            this.lvActiveSymbolsList.Name = "lvActiveSymbolsList";
            this.lvActiveSymbolsList.Size = new Size(1026, 247);
            this.lvActiveSymbolsList.TabIndex = 2;
            this.lvActiveSymbolsList.UseCompatibleStateImageBehavior = false;
            this.lvActiveSymbolsList.View = View.Details;
            // 
            // colSymbol
            // 
            this.colSymbol.Text = "Symbol";
            this.colSymbol.Width = 100;
            // 
            // colSymbolType
            // 
            this.colSymbolType.Text = "Instrument";
            this.colSymbolType.Width = 80;
            // 
            // colActivePosition
            // 
            this.colActivePosition.Text = "Active Position";
            this.colActivePosition.Width = 80;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Status";
            this.colStatus.Width = 100;
            // 
            // colPositionType
            // 
            this.colPositionType.Text = "Position Type";
            this.colPositionType.Width = 400;
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripConnectionLabel, this.toolStripStatus, this.toolStripStatusLabelLicenseExpirationDate, this.toolStripResourcesLabel });
            this.statusStrip1.Location = new System.Drawing.Point(0, 859);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 12, 0);
            this.statusStrip1.Size = new System.Drawing.Size(1444, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripConnectionLabel
            // 
            this.toolStripConnectionLabel.Name = "toolStripConnectionLabel";
            this.toolStripConnectionLabel.Size = new System.Drawing.Size(187, 17);
            this.toolStripConnectionLabel.Text = "Connection to TWS: Disconnected";
            // 
            // toolStripStatus
            // 
            this.toolStripStatus.Name = "toolStripStatus";
            this.toolStripStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusLabelLicenseExpirationDate
            // 
            this.toolStripStatusLabelLicenseExpirationDate.Name = "toolStripStatusLabelLicenseExpirationDate";
            this.toolStripStatusLabelLicenseExpirationDate.Size = new System.Drawing.Size(132, 17);
            this.toolStripStatusLabelLicenseExpirationDate.Text = "License Expiration Date:";
            // 
            // toolStripResourcesLabel
            // 
            this.toolStripResourcesLabel.Name = "toolStripResourcesLabel";
            this.toolStripResourcesLabel.Size = new System.Drawing.Size(60, 17);
            this.toolStripResourcesLabel.Text = "Resources";
            this.toolStripResourcesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tabMainTabControl
            // 
            this.tabMainTabControl.Controls.Add(this.tabPage1);
            this.tabMainTabControl.Controls.Add(this.tabOrdersProcessing);
            this.tabMainTabControl.Controls.Add(this.tabSettings);
            this.tabMainTabControl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tabMainTabControl.Dock = DockStyle.Fill;
            this.tabMainTabControl.Location = new Point(3, 3);
            this.tabMainTabControl.Name = "tabMainTabControl";
            this.tabMainTabControl.SelectedIndex = 0;
            this.tabMainTabControl.Size = new Size(1060, 748);
            this.tabMainTabControl.TabIndex = 5;
            this.tabMainTabControl.SelectedIndexChanged += new System.EventHandler(this.tabMainTabControl_SelectedIndexChanged);
            this.tabMainTabControl.Deselecting += new TabControlCancelEventHandler(this.tabMainTabControl_Deselecting);
            this.tabMainTabControl.Leave += new System.EventHandler(this.tabMainTabControl_Leave);
            // 
            // tabPage1
            // 
            this.tabPage1.AutoScroll = true;
            this.tabPage1.BackColor = System.Drawing.Color.FromArgb(242, 242, 242);
            this.tabPage1.Controls.Add(this.taskManagerElementsLayout);
            this.tabPage1.Controls.Add(this.webBrowserObject);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new Size(1052, 722);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "Tasks Management";
            // 
            // taskManagerElementsLayout
            // 
            this.taskManagerElementsLayout.ColumnCount = 1;
            this.taskManagerElementsLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 68.54684F));
            this.taskManagerElementsLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 31.45316F));
            this.taskManagerElementsLayout.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.taskManagerElementsLayout.Dock = DockStyle.Top;
            this.taskManagerElementsLayout.Location = new Point(3, 3);
            this.taskManagerElementsLayout.Name = "taskManagerElementsLayout";
            this.taskManagerElementsLayout.RowCount = 1;
            this.taskManagerElementsLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.taskManagerElementsLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 187F));
            this.taskManagerElementsLayout.Size = new Size(1046, 187);
            this.taskManagerElementsLayout.TabIndex = 256;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 66.71252F));
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.28748F));
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 308F));
            this.tableLayoutPanel3.Controls.Add(this.groupBox10, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel39, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel40, 0, 0);
            this.tableLayoutPanel3.Cursor = System.Windows.Forms.Cursors.Default;
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.Location = new Point(3, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.Size = new Size(1040, 181);
            this.tableLayoutPanel3.TabIndex = 2;
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.tableLayoutPanel35);
            this.groupBox10.Dock = DockStyle.Fill;
            this.groupBox10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox10.Location = new Point(491, 3);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new Size(237, 175);
            this.groupBox10.TabIndex = 1;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "Manual Processing";
            // 
            // tableLayoutPanel35
            // 
            this.tableLayoutPanel35.ColumnCount = 1;
            this.tableLayoutPanel35.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel35.Controls.Add(this.btnRunQXandGenerateOrders, 0, 0);
            this.tableLayoutPanel35.Controls.Add(this.btnLoadLastQXOrders, 0, 1);
            this.tableLayoutPanel35.Controls.Add(this.btnSendLastOrdersToTWS, 0, 2);
            this.tableLayoutPanel35.Controls.Add(this.advancedManualProcessingMenuStrip, 0, 3);
            this.tableLayoutPanel35.Dock = DockStyle.Fill;
            this.tableLayoutPanel35.Location = new Point(3, 16);
            this.tableLayoutPanel35.Name = "tableLayoutPanel35";
            this.tableLayoutPanel35.RowCount = 4;
            this.tableLayoutPanel35.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel35.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel35.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel35.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel35.Size = new Size(231, 156);
            this.tableLayoutPanel35.TabIndex = 0;
            // 
            // btnRunQXandGenerateOrders
            // 
            this.btnRunQXandGenerateOrders.Anchor = AnchorStyles.None;
            this.btnRunQXandGenerateOrders.BackColor = System.Drawing.Color.DimGray;
            this.btnRunQXandGenerateOrders.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRunQXandGenerateOrders.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnRunQXandGenerateOrders.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.btnRunQXandGenerateOrders.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRunQXandGenerateOrders.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRunQXandGenerateOrders.ForeColor = System.Drawing.SystemColors.Control;
            this.btnRunQXandGenerateOrders.Location = new Point(3, 6);
            this.btnRunQXandGenerateOrders.Name = "btnRunQXandGenerateOrders";
            this.btnRunQXandGenerateOrders.Size = new Size(225, 29);
            this.btnRunQXandGenerateOrders.TabIndex = 1;
            this.btnRunQXandGenerateOrders.Text = "Run CyneVex and generate Orders";
            this.btnRunQXandGenerateOrders.UseVisualStyleBackColor = false;
            this.btnRunQXandGenerateOrders.Click += new System.EventHandler(this.btnRunQXandGenerateOrders_Click);
            // 
            // btnLoadLastQXOrders
            // 
            this.btnLoadLastQXOrders.Anchor = AnchorStyles.None;
            this.btnLoadLastQXOrders.BackColor = System.Drawing.Color.DimGray;
            this.btnLoadLastQXOrders.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLoadLastQXOrders.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnLoadLastQXOrders.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.btnLoadLastQXOrders.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLoadLastQXOrders.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoadLastQXOrders.ForeColor = System.Drawing.SystemColors.Control;
            this.btnLoadLastQXOrders.Location = new Point(3, 48);
            this.btnLoadLastQXOrders.Name = "btnLoadLastQXOrders";
            this.btnLoadLastQXOrders.Size = new Size(225, 29);
            this.btnLoadLastQXOrders.TabIndex = 233;
            this.btnLoadLastQXOrders.Text = "Load Last CyneVex Orders";
            this.btnLoadLastQXOrders.UseVisualStyleBackColor = false;
            // 
            // btnSendLastOrdersToTWS
            // 
            this.btnSendLastOrdersToTWS.Anchor = AnchorStyles.None;
            this.btnSendLastOrdersToTWS.BackColor = System.Drawing.Color.DimGray;
            this.btnSendLastOrdersToTWS.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSendLastOrdersToTWS.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnSendLastOrdersToTWS.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.btnSendLastOrdersToTWS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSendLastOrdersToTWS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSendLastOrdersToTWS.ForeColor = System.Drawing.SystemColors.Control;
            this.btnSendLastOrdersToTWS.Location = new Point(3, 90);
            this.btnSendLastOrdersToTWS.Name = "btnSendLastOrdersToTWS";
            this.btnSendLastOrdersToTWS.Size = new Size(225, 29);
            this.btnSendLastOrdersToTWS.TabIndex = 235;
            this.btnSendLastOrdersToTWS.Text = "Send Last CyneVex Stock Orders to TWS";
            this.btnSendLastOrdersToTWS.UseVisualStyleBackColor = false;
            // 
            // advancedManualProcessingMenuStrip
            // 
            this.advancedManualProcessingMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.advancedToolStripMenuItem });
            this.advancedManualProcessingMenuStrip.Location = new Point(3, 129);
            this.advancedManualProcessingMenuStrip.Margin = new System.Windows.Forms.Padding(3);
            this.advancedManualProcessingMenuStrip.Name = "advancedManualProcessingMenuStrip";
            this.advancedManualProcessingMenuStrip.Padding = new System.Windows.Forms.Padding(0);
            this.advancedManualProcessingMenuStrip.Size = new Size(225, 24);
            this.advancedManualProcessingMenuStrip.TabIndex = 236;
            this.advancedManualProcessingMenuStrip.Text = "menuStrip2";
            // 
            // advancedToolStripMenuItem
            // 
            this.advancedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.closeAllOpenIBPositionsToolStripMenuItem, this.closeAllOpenIBOrdersToolStripMenuItem });
            this.advancedToolStripMenuItem.Name = "advancedToolStripMenuItem";
            this.advancedToolStripMenuItem.Size = new Size(72, 24);
            this.advancedToolStripMenuItem.Text = "Advanced";
            // 
            // closeAllOpenIBPositionsToolStripMenuItem
            // 
            this.closeAllOpenIBPositionsToolStripMenuItem.Name = "closeAllOpenIBPositionsToolStripMenuItem";
            this.closeAllOpenIBPositionsToolStripMenuItem.Size = new Size(212, 22);
            this.closeAllOpenIBPositionsToolStripMenuItem.Text = "Close all open IB positions";
            this.closeAllOpenIBPositionsToolStripMenuItem.Click += new System.EventHandler(this.closeAllOpenIBPositionsToolStripMenuItem_Click);
            // 
            // closeAllOpenIBOrdersToolStripMenuItem
            // 
            this.closeAllOpenIBOrdersToolStripMenuItem.Name = "closeAllOpenIBOrdersToolStripMenuItem";
            this.closeAllOpenIBOrdersToolStripMenuItem.Size = new Size(212, 22);
            this.closeAllOpenIBOrdersToolStripMenuItem.Text = "Close all open IB Orders";
            this.closeAllOpenIBOrdersToolStripMenuItem.Click += new System.EventHandler(this.closeAllOpenIBOrdersToolStripMenuItem_Click);
            // 
            // tableLayoutPanel39
            // 
            this.tableLayoutPanel39.ColumnCount = 3;
            this.tableLayoutPanel39.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 6.794297F));
            this.tableLayoutPanel39.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 78.73391F));
            this.tableLayoutPanel39.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.47179F));
            this.tableLayoutPanel39.Controls.Add(this.groupBox8, 1, 3);
            this.tableLayoutPanel39.Controls.Add(this.picTasksManagmentTooltip, 2, 0);
            this.tableLayoutPanel39.Controls.Add(this.btnCancelCompleting, 1, 2);
            this.tableLayoutPanel39.Controls.Add(this.btnRunAllTasksNow, 1, 0);
            this.tableLayoutPanel39.Controls.Add(this.btnRunFuturesManually, 1, 1);
            this.tableLayoutPanel39.Dock = DockStyle.Fill;
            this.tableLayoutPanel39.Location = new Point(734, 3);
            this.tableLayoutPanel39.Name = "tableLayoutPanel39";
            this.tableLayoutPanel39.RowCount = 4;
            this.tableLayoutPanel39.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel39.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel39.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel39.RowStyles.Add(new RowStyle(SizeType.Absolute, 78F));
            this.tableLayoutPanel39.Size = new Size(303, 175);
            this.tableLayoutPanel39.TabIndex = 2;
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.tableLayoutPanel38);
            this.groupBox8.Dock = DockStyle.Fill;
            this.groupBox8.Location = new Point(23, 99);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new Size(232, 73);
            this.groupBox8.TabIndex = 248;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Tasks RunTime";
            // 
            // tableLayoutPanel38
            // 
            this.tableLayoutPanel38.ColumnCount = 2;
            this.tableLayoutPanel38.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30F));
            this.tableLayoutPanel38.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70F));
            this.tableLayoutPanel38.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel38.Controls.Add(this.label7, 0, 1);
            this.tableLayoutPanel38.Controls.Add(this.label8, 0, 0);
            this.tableLayoutPanel38.Controls.Add(this.textTask1RunTime, 1, 0);
            this.tableLayoutPanel38.Controls.Add(this.textTask3RunTime, 1, 1);
            this.tableLayoutPanel38.Controls.Add(this.textTotalRunTime, 1, 2);
            this.tableLayoutPanel38.Dock = DockStyle.Fill;
            this.tableLayoutPanel38.Location = new Point(3, 16);
            this.tableLayoutPanel38.Name = "tableLayoutPanel38";
            this.tableLayoutPanel38.RowCount = 3;
            this.tableLayoutPanel38.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel38.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel38.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel38.Size = new Size(226, 54);
            this.tableLayoutPanel38.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.Anchor = AnchorStyles.Right;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(27, 38);
            this.label4.Name = "label4";
            this.label4.Size = new Size(37, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Total: ";
            // 
            // label7
            // 
            this.label7.Anchor = AnchorStyles.Right;
            this.label7.AutoSize = true;
            this.label7.Location = new Point(21, 20);
            this.label7.Name = "label7";
            this.label7.Size = new Size(43, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Task 2:";
            // 
            // label8
            // 
            this.label8.Anchor = AnchorStyles.Right;
            this.label8.AutoSize = true;
            this.label8.Location = new Point(21, 2);
            this.label8.Name = "label8";
            this.label8.Size = new Size(43, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Task 1:";
            // 
            // textTask1RunTime
            // 
            this.textTask1RunTime.Anchor = AnchorStyles.Left;
            this.textTask1RunTime.AutoSize = true;
            this.textTask1RunTime.Location = new Point(70, 2);
            this.textTask1RunTime.Name = "textTask1RunTime";
            this.textTask1RunTime.Size = new Size(28, 13);
            this.textTask1RunTime.TabIndex = 3;
            this.textTask1RunTime.Text = "0:00";
            // 
            // textTask3RunTime
            // 
            this.textTask3RunTime.Anchor = AnchorStyles.Left;
            this.textTask3RunTime.AutoSize = true;
            this.textTask3RunTime.Location = new Point(70, 20);
            this.textTask3RunTime.Name = "textTask3RunTime";
            this.textTask3RunTime.Size = new Size(28, 13);
            this.textTask3RunTime.TabIndex = 4;
            this.textTask3RunTime.Text = "0:00";
            // 
            // textTotalRunTime
            // 
            this.textTotalRunTime.Anchor = AnchorStyles.Left;
            this.textTotalRunTime.AutoSize = true;
            this.textTotalRunTime.Location = new Point(70, 38);
            this.textTotalRunTime.Name = "textTotalRunTime";
            this.textTotalRunTime.Size = new Size(28, 13);
            this.textTotalRunTime.TabIndex = 5;
            this.textTotalRunTime.Text = "0:00";
            // 
            // picTasksManagmentTooltip
            // 
            this.picTasksManagmentTooltip.Anchor = AnchorStyles.None;
            this.picTasksManagmentTooltip.BackColor = System.Drawing.Color.Transparent;
            this.picTasksManagmentTooltip.Image = QXAutotrader_net47.Properties.Resources.Question_512;
            this.picTasksManagmentTooltip.InitialImage = QXAutotrader_net47.Properties.Resources.Question_512;
            this.picTasksManagmentTooltip.Location = new Point(266, 3);
            this.picTasksManagmentTooltip.Name = "picTasksManagmentTooltip";
            this.picTasksManagmentTooltip.Size = new Size(28, 26);
            this.picTasksManagmentTooltip.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picTasksManagmentTooltip.TabIndex = 249;
            this.picTasksManagmentTooltip.TabStop = false;
            // 
            // btnCancelCompleting
            // 
            this.btnCancelCompleting.BackColor = System.Drawing.Color.LightGray;
            this.btnCancelCompleting.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnCancelCompleting.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancelCompleting.Enabled = false;
            this.btnCancelCompleting.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnCancelCompleting.FlatAppearance.BorderSize = 2;
            this.btnCancelCompleting.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Red;
            this.btnCancelCompleting.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCoral;
            this.btnCancelCompleting.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancelCompleting.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancelCompleting.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnCancelCompleting.Location = new Point(23, 67);
            this.btnCancelCompleting.Name = "btnCancelCompleting";
            this.btnCancelCompleting.Size = new Size(232, 26);
            this.btnCancelCompleting.TabIndex = 250;
            this.btnCancelCompleting.Text = "Cancel Completing";
            this.btnCancelCompleting.UseVisualStyleBackColor = false;
            this.btnCancelCompleting.Click += new System.EventHandler(this.btnCancelCompleting_Click);
            // 
            // btnRunAllTasksNow
            // 
            this.btnRunAllTasksNow.BackColor = System.Drawing.Color.OliveDrab;
            this.btnRunAllTasksNow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRunAllTasksNow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRunAllTasksNow.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnRunAllTasksNow.FlatAppearance.BorderSize = 2;
            this.btnRunAllTasksNow.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Orange;
            this.btnRunAllTasksNow.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(255, 192, 128);
            this.btnRunAllTasksNow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRunAllTasksNow.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRunAllTasksNow.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnRunAllTasksNow.Location = new Point(23, 3);
            this.btnRunAllTasksNow.Name = "btnRunAllTasksNow";
            this.btnRunAllTasksNow.Size = new Size(232, 26);
            this.btnRunAllTasksNow.TabIndex = 244;
            this.btnRunAllTasksNow.Text = "Run Selected Tasks for Stock";
            this.btnRunAllTasksNow.UseVisualStyleBackColor = false;
            // 
            // btnRunFuturesManually
            // 
            this.btnRunFuturesManually.AutoSize = true;
            this.btnRunFuturesManually.BackColor = System.Drawing.Color.Teal;
            this.btnRunFuturesManually.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRunFuturesManually.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRunFuturesManually.Enabled = false;
            this.btnRunFuturesManually.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnRunFuturesManually.FlatAppearance.BorderSize = 2;
            this.btnRunFuturesManually.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 192, 192);
            this.btnRunFuturesManually.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 192, 192);
            this.btnRunFuturesManually.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRunFuturesManually.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRunFuturesManually.ForeColor = System.Drawing.SystemColors.Control;
            this.btnRunFuturesManually.Location = new Point(23, 35);
            this.btnRunFuturesManually.Name = "btnRunFuturesManually";
            this.btnRunFuturesManually.Size = new Size(232, 26);
            this.btnRunFuturesManually.TabIndex = 251;
            this.btnRunFuturesManually.Text = "Futures";
            this.btnRunFuturesManually.UseVisualStyleBackColor = false;
            this.btnRunFuturesManually.Click += new System.EventHandler(this.btnRunFuturesManually_Click);
            // 
            // tableLayoutPanel40
            // 
            this.tableLayoutPanel40.ColumnCount = 1;
            this.tableLayoutPanel40.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel40.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel40.Controls.Add(this.tableLayoutPanel36, 0, 1);
            this.tableLayoutPanel40.Controls.Add(this.groupBox9, 0, 0);
            this.tableLayoutPanel40.Dock = DockStyle.Fill;
            this.tableLayoutPanel40.Location = new Point(3, 3);
            this.tableLayoutPanel40.Name = "tableLayoutPanel40";
            this.tableLayoutPanel40.RowCount = 2;
            this.tableLayoutPanel40.RowStyles.Add(new RowStyle(SizeType.Percent, 55.74713F));
            this.tableLayoutPanel40.RowStyles.Add(new RowStyle(SizeType.Percent, 44.25287F));
            this.tableLayoutPanel40.Size = new Size(482, 175);
            this.tableLayoutPanel40.TabIndex = 3;
            // 
            // tableLayoutPanel36
            // 
            this.tableLayoutPanel36.ColumnCount = 2;
            this.tableLayoutPanel36.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 175F));
            this.tableLayoutPanel36.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel36.Controls.Add(this.lbOrderFileCreationDate, 1, 1);
            this.tableLayoutPanel36.Controls.Add(this.lbLastOrdersFileLoaded, 1, 0);
            this.tableLayoutPanel36.Controls.Add(this.label9, 0, 0);
            this.tableLayoutPanel36.Controls.Add(this.label10, 0, 1);
            this.tableLayoutPanel36.Dock = DockStyle.Fill;
            this.tableLayoutPanel36.Location = new Point(3, 100);
            this.tableLayoutPanel36.Name = "tableLayoutPanel36";
            this.tableLayoutPanel36.RowCount = 2;
            this.tableLayoutPanel36.RowStyles.Add(new RowStyle(SizeType.Percent, 48F));
            this.tableLayoutPanel36.RowStyles.Add(new RowStyle(SizeType.Percent, 52F));
            this.tableLayoutPanel36.Size = new Size(476, 72);
            this.tableLayoutPanel36.TabIndex = 1;
            // 
            // lbOrderFileCreationDate
            // 
            this.lbOrderFileCreationDate.Anchor = AnchorStyles.Left;
            this.lbOrderFileCreationDate.AutoSize = true;
            this.lbOrderFileCreationDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbOrderFileCreationDate.Location = new Point(178, 46);
            this.lbOrderFileCreationDate.Name = "lbOrderFileCreationDate";
            this.lbOrderFileCreationDate.Size = new Size(33, 13);
            this.lbOrderFileCreationDate.TabIndex = 240;
            this.lbOrderFileCreationDate.Text = "None";
            // 
            // lbLastOrdersFileLoaded
            // 
            this.lbLastOrdersFileLoaded.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.lbLastOrdersFileLoaded.AutoSize = true;
            this.lbLastOrdersFileLoaded.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbLastOrdersFileLoaded.Location = new Point(178, 10);
            this.lbLastOrdersFileLoaded.Name = "lbLastOrdersFileLoaded";
            this.lbLastOrdersFileLoaded.Size = new Size(295, 13);
            this.lbLastOrdersFileLoaded.TabIndex = 238;
            this.lbLastOrdersFileLoaded.Text = "Not Loaded";
            // 
            // label9
            // 
            this.label9.Anchor = AnchorStyles.Left;
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new Point(3, 9);
            this.label9.Name = "label9";
            this.label9.Size = new Size(162, 15);
            this.label9.TabIndex = 241;
            this.label9.Text = "Last Order File Loaded: ";
            // 
            // label10
            // 
            this.label10.Anchor = AnchorStyles.Left;
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new Point(3, 45);
            this.label10.Name = "label10";
            this.label10.Size = new Size(167, 15);
            this.label10.TabIndex = 242;
            this.label10.Text = "Order File Creation Date:";
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.chManualStartQXandGenerateOrders);
            this.groupBox9.Controls.Add(this.chManualSendLastOrdersToTWS);
            this.groupBox9.Dock = DockStyle.Fill;
            this.groupBox9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox9.Location = new Point(3, 3);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new Size(476, 91);
            this.groupBox9.TabIndex = 0;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "Select Tasks To Run";
            // 
            // chManualStartQXandGenerateOrders
            // 
            this.chManualStartQXandGenerateOrders.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.chManualStartQXandGenerateOrders.AutoSize = true;
            this.chManualStartQXandGenerateOrders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chManualStartQXandGenerateOrders.Location = new Point(6, 28);
            this.chManualStartQXandGenerateOrders.Name = "chManualStartQXandGenerateOrders";
            this.chManualStartQXandGenerateOrders.Size = new Size(413, 19);
            this.chManualStartQXandGenerateOrders.TabIndex = 245;
            this.chManualStartQXandGenerateOrders.Text = "(1) Task 1 - Start CyneVex application and generate orders";
            this.chManualStartQXandGenerateOrders.UseVisualStyleBackColor = true;
            this.chManualStartQXandGenerateOrders.CheckedChanged += new System.EventHandler(this.chManualStartQXandGenerateOrders_CheckedChanged);
            // 
            // chManualSendLastOrdersToTWS
            // 
            this.chManualSendLastOrdersToTWS.Anchor = AnchorStyles.Left;
            this.chManualSendLastOrdersToTWS.AutoSize = true;
            this.chManualSendLastOrdersToTWS.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chManualSendLastOrdersToTWS.Location = new Point(6, 53);
            this.chManualSendLastOrdersToTWS.Name = "chManualSendLastOrdersToTWS";
            this.chManualSendLastOrdersToTWS.Size = new Size(257, 19);
            this.chManualSendLastOrdersToTWS.TabIndex = 247;
            this.chManualSendLastOrdersToTWS.Text = "(2) Task 2 - Send last orders to TWS";
            this.chManualSendLastOrdersToTWS.UseVisualStyleBackColor = true;
            this.chManualSendLastOrdersToTWS.CheckedChanged += new System.EventHandler(this.chManualSendLastOrdersToTWS_CheckedChanged);
            // 
            // webBrowserObject
            // 
            this.webBrowserObject.AllowWebBrowserDrop = false;
            this.webBrowserObject.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.webBrowserObject.Location = new Point(2, 196);
            this.webBrowserObject.MinimumSize = new Size(20, 20);
            InitializeTasksTab();
            InitializeSettingsTab();
            InitializeSettingsTables();
            InitializeMainLayout();
        }
    }
}
