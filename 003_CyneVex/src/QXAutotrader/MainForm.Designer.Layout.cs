/*
 * Builds three parts of MainForm's Windows Forms layout and then closes the layout pass.
 * InitializeTasksTab nests two split containers, a plot, a name/value list and a symbols/log tab
 * control into the Orders Processing tab. InitializeSettingsTab fills the Settings tab by nesting
 * group boxes inside auto-sizing tables, using the small static SetUp helpers at the end of the
 * file. InitializeMainLayout places the status group, the tabs and the right-hand log column, and
 * sets up the form. Every control these methods touch must already be constructed, because the
 * helpers only set properties and add children. InitializeMainLayout ends with EndInit and
 * ResumeLayout/PerformLayout passes, so layout changes made after it take effect immediately
 * instead of in one batch.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QXAutotrader
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Tasks Management tab (rest) and the hidden intraday tab (Orders Processing).
        /// </summary>
        private void InitializeTasksTab()
        {
            // 
            // webBrowserObject
            // 
            this.webBrowserObject.Name = "webBrowserObject";
            // The browser gets a name, a fixed 1046 by 520 size and a tab order; this method
            // assigns no Dock, Anchor or parent for it.
            this.webBrowserObject.Size = new Size(1046, 520);
            this.webBrowserObject.TabIndex = 257;
            // 
            // tabOrdersProcessing
            // 
            this.tabOrdersProcessing.Controls.Add(this.splitContainer1);
            // Padding of 3 keeps the docked splitContainer1, the tab's only child, 3 pixels from
            // each edge of the page.
            this.tabOrdersProcessing.Name = "tabOrdersProcessing";
            this.tabOrdersProcessing.Padding = new Padding(3);
            this.tabOrdersProcessing.TabIndex = 1;
            this.tabOrdersProcessing.Text = "Orders Processing";
            // With visual styles on, UseVisualStyleBackColor paints the page with the themed tab
            // background instead of a flat BackColor.
            this.tabOrdersProcessing.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            // Horizontal orientation stacks the panels. Panel1 on top holds the chart and its side
            // table, and Panel2 below holds the intraday tab control.
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2.Controls.Add(this.tabIntraday);
            this.splitContainer1.Size = new Size(1046, 716);
            // SplitterDistance is measured from the top edge here. At the 1046 by 716 design size
            // the top pane is 400 pixels high, and with the default 4-pixel splitter the bottom
            // pane gets 716 - 400 - 4 = 312.
            this.splitContainer1.SplitterDistance = 400;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Name = "splitContainer2";
            // splitContainer2 keeps the default vertical orientation, so Panel1 is the left pane
            // holding the plot and Panel2 is the right pane holding the controls table.
            this.splitContainer2.Panel1.Controls.Add(this.plotView1);
            this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer2.Size = new Size(1046, 400);
            // With a 1046-pixel width and a distance of 760, the plot pane is 760 pixels wide and
            // the right pane gets 1046 - 760 - 4 = 282 after the default splitter width.
            this.splitContainer2.SplitterDistance = 760;
            // 
            // plotView1
            // 
            this.plotView1.Dock = DockStyle.Fill;
            // Fill docking lets the chart take the whole left pane wherever the splitter sits.
            this.plotView1.Name = "plotView1";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            // Explicit cells put the input strip in column 0 row 0 and the list view in column 0
            // row 1.
            this.tableLayoutPanel2.Controls.Add(this.flowLayoutPanel2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.plotListView, 0, 1);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            // The first row is fixed at 34 pixels for the symbol box and date picker. The Percent
            // 100 row that follows gives all remaining height to the list view.
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.intradaySymbol);
            this.flowLayoutPanel2.Controls.Add(this.plotStartDate);
            this.flowLayoutPanel2.Dock = DockStyle.Fill;
            // The flow panel lines its children up left to right in the order they were added, so
            // the symbol box comes first and the date picker second.
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // intradaySymbol
            // 
            this.intradaySymbol.Name = "intradaySymbol";
            this.intradaySymbol.Size = new Size(100, 21);
            // TextChanged is raised on every change to the text, so intradaySymbol_TextChanged
            // runs once per edit and not just once when typing ends.
            this.intradaySymbol.TextChanged += new EventHandler(this.intradaySymbol_TextChanged);
            // 
            // plotStartDate
            // 
            this.plotStartDate.Format = DateTimePickerFormat.Short;
            this.plotStartDate.Name = "plotStartDate";
            // Short format shows only the date, in the current culture's short date pattern.
            this.plotStartDate.Size = new Size(120, 20);
            // ValueChanged is raised whenever the picked date changes, including when Value is set
            // from code.
            this.plotStartDate.ValueChanged += new EventHandler(this.plotStartDate_ValueChanged);
            // 
            // plotListView
            // 
            this.plotListView.Columns.AddRange(new ColumnHeader[] { this.plotListViewName, this.plotListViewValue });
            this.plotListView.Dock = DockStyle.Fill;
            this.plotListView.Name = "plotListView";
            // Details is the view that shows the column headers added above; the two columns
            // appear because of this setting.
            this.plotListView.View = View.Details;
            this.plotListViewName.Text = "Name";
            // Both columns start 120 pixels wide, 240 in total. Any extra width of the list stays
            // empty past the last column.
            this.plotListViewName.Width = 120;
            this.plotListViewValue.Text = "Value";
            this.plotListViewValue.Width = 120;
            // 
            // tabIntraday
            // 
            this.tabIntraday.Controls.Add(this.tabIntradaySymbols);
            // Symbols is added before Log, so Symbols is page 0 and Log is page 1.
            this.tabIntraday.Controls.Add(this.tabIntradayLog);
            this.tabIntraday.Dock = DockStyle.Fill;
            this.tabIntraday.Name = "tabIntraday";
            // Index 0 opens the tab control on the Symbols page.
            this.tabIntraday.SelectedIndex = 0;
            // 
            // tabIntradaySymbols
            // 
            this.tabIntradaySymbols.Controls.Add(this.tableLayoutPanel1);
            this.tabIntradaySymbols.Name = "tabIntradaySymbols";
            this.tabIntradaySymbols.Text = "Symbols";
            this.tabIntradaySymbols.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 0);
            // This uses the same two-row pattern as tableLayoutPanel2: the buttons go in row 0 and
            // the active symbols list goes in row 1.
            this.tableLayoutPanel1.Controls.Add(this.lvActiveSymbolsList, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            // The button row is fixed at 33 pixels, and the list takes the rest of the height
            // through the Percent 100 row.
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.btnAdd);
            this.flowLayoutPanel1.Controls.Add(this.btnRun);
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            // Flow order puts Add to the left of Run.
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // btnAdd
            // 
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            // Clicking Add calls btnAdd_Click.
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnRun
            // 
            this.btnRun.Name = "btnRun";
            this.btnRun.Text = "Run";
            this.btnRun.UseVisualStyleBackColor = true;
            // 
            // tabIntradayLog
            // 
            this.tabIntradayLog.Controls.Add(this.textBoxErrorMessages);
            this.tabIntradayLog.Name = "tabIntradayLog";
            this.tabIntradayLog.Text = "Log";
            this.tabIntradayLog.UseVisualStyleBackColor = true;
            // 
            // textBoxErrorMessages
            // 
            this.textBoxErrorMessages.Dock = DockStyle.Fill;
            this.textBoxErrorMessages.Multiline = true;
            this.textBoxErrorMessages.Name = "textBoxErrorMessages";
            // Combined with Multiline and a vertical scroll bar, ReadOnly lets the user read and
            // scroll the log but not type into it, so its text has to be set from code.
            this.textBoxErrorMessages.ReadOnly = true;
            this.textBoxErrorMessages.ScrollBars = ScrollBars.Vertical;
        }

        /// <summary>
        /// Settings tab: global, scheduler, live trading, order management and Schwab settings, one group
        /// under the other, and the Save button.
        /// </summary>
        private void InitializeSettingsTab()
        {
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.tableLayoutPanel52);
            // panelHiddenElements sits in the Settings tab beside the main table but is hidden a
            // few lines below. Its controls still exist and keep their values; they are simply not
            // shown.
            this.tabSettings.Controls.Add(this.panelHiddenElements);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Padding = new Padding(3);
            this.tabSettings.TabIndex = 3;
            this.tabSettings.Text = "Settings";
            this.tabSettings.UseVisualStyleBackColor = true;
            this.panelHiddenElements.Visible = false;
            // 
            // tableLayoutPanel52
            // 
            this.tableLayoutPanel52.ColumnCount = 1;
            // Row 0 holds the scrolling settings panel and row 1 holds the Save button.
            this.tableLayoutPanel52.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel52.Controls.Add(this.btnSaveSettings, 0, 1);
            this.tableLayoutPanel52.Dock = DockStyle.Fill;
            this.tableLayoutPanel52.Name = "tableLayoutPanel52";
            this.tableLayoutPanel52.RowCount = 2;
            // The Percent 100 row gives the settings panel all the height left after the fixed
            // 42-pixel button row. Save therefore stays visible at the bottom however long the
            // settings grow.
            this.tableLayoutPanel52.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel52.RowStyles.Add(new RowStyle(SizeType.Absolute, 42F));
            // Anchored only to the right, the button sits against the right edge of its cell and
            // is centred vertically in the 42-pixel row.
            this.btnSaveSettings.Anchor = AnchorStyles.Right;
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            // AutoScroll adds scroll bars when the auto-sized tableSettings inside grows larger
            // than this docked panel, which keeps the lower settings reachable.
            this.panel1.Controls.Add(this.tableSettings);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Name = "panel1";
            // 
            // tableSettings
            // 
            SetUpTable(this.tableSettings, "tableSettings", 2, this.groupBox1, this.groupBox12, this.groupBox2, this.groupBox3, this.gbScwabTradingSettings);

            // Global settings
            SetUpGroup(this.groupBox1, "groupBox1", "Global Settings", this.tableLayoutPanel4);
            // SetUpTable places children in the order given, filling each row from left to right
            // before starting the next. With 2 columns here, tableLayoutPanel7 and the help icon
            // land in row 0, and the path group and email table in row 1. By the same rule, the
            // five groups of tableSettings above fall as groupBox1 | groupBox12, then groupBox2 |
            // groupBox3, then gbScwabTradingSettings alone in row 2.
            SetUpTable(this.tableLayoutPanel4, "tableLayoutPanel4", 2, this.tableLayoutPanel7, this.pictGlobalsSettingsTooltip, this.groupBoxPathSettings, this.tableLayoutPanel42);
            // The help icon is anchored top-right, so it sits in the top-right corner of its cell
            // beside the global settings table.
            SetUpHelpPicture(this.pictGlobalsSettingsTooltip, "pictGlobalsSettingsTooltip");
            // Three columns put the config label, its text box and the nested broker table in a
            // single row.
            SetUpTable(this.tableLayoutPanel7, "tableLayoutPanel7", 3, this.lbConfigName, this.textConfigName, this.containerBrokerType);
            SetUpLabel(this.lbConfigName, "lbConfigName", "Config Name:");
            SetUpText(this.textConfigName, "textConfigName", 200);
            SetUpTable(this.containerBrokerType, "containerBrokerType", 2, this.labelBrokerType, this.cbBrokerType);
            SetUpLabel(this.labelBrokerType, "labelBrokerType", "Broker:");
            // DropDownList limits the choice to these two items. Their order fixes the indexes:
            // Interactive Brokers is 0 and Schwab is 1.
            SetUpCombo(this.cbBrokerType, "cbBrokerType", "Interactive Brokers", "Schwab");
            SetUpGroup(this.groupBoxPathSettings, "groupBoxPathSettings", "Paths", this.tableLayoutPanel6);
            // Fifteen controls in three columns give five rows, each made of a label, a text box
            // and a browse picture. The rows are CyneVex path, suite, TWS, primary exchange and
            // Norgate, in that order.
            SetUpTable(this.tableLayoutPanel6, "tableLayoutPanel6", 3,
                this.labelQXPath, this.textQXPath, this.picCyneVexPathLoad,
                this.labelSuiteToRunPath, this.textQXSuiteToRun, this.picSuiteToRunLoad,
                this.labelTxtTWSPath, this.textTraderWorkstationPath, this.picTraderWorkstationPathLoad,
                this.label11, this.textPrimaryExchangePath, this.picPrimaryExchangePathLoad,
                this.label17, this.textNorgatePath, this.picNorgatePathLoad);
            SetUpLabel(this.labelQXPath, "labelQXPath", "CyneVex Path:");
            SetUpText(this.textQXPath, "textQXPath", 400);
            // Each browse picture gets its own click handler. SetUpBrowsePicture attaches it with
            // +=, so setting up the same picture twice would run the handler twice per click.
            SetUpBrowsePicture(this.picCyneVexPathLoad, "picCyneVexPathLoad", this.picCyneVexPathLoad_Click);
            SetUpLabel(this.labelSuiteToRunPath, "labelSuiteToRunPath", "Suite To Run:");
            SetUpText(this.textQXSuiteToRun, "textQXSuiteToRun", 400);
            SetUpBrowsePicture(this.picSuiteToRunLoad, "picSuiteToRunLoad", this.picSuiteToRunLoad_Click);
            SetUpLabel(this.labelTxtTWSPath, "labelTxtTWSPath", "TWS Path:");
            SetUpText(this.textTraderWorkstationPath, "textTraderWorkstationPath", 400);
            SetUpBrowsePicture(this.picTraderWorkstationPathLoad, "picTraderWorkstationPathLoad", this.picTraderWorkstationPathLoad_Click);
            SetUpLabel(this.label11, "label11", "Primary Exchange Path:");
            SetUpText(this.textPrimaryExchangePath, "textPrimaryExchangePath", 400);
            SetUpBrowsePicture(this.picPrimaryExchangePathLoad, "picPrimaryExchangePathLoad", this.picPrimaryExchangePathLoad_Click);
            SetUpLabel(this.label17, "label17", "Norgate Path:");
            SetUpText(this.textNorgatePath, "textNorgatePath", 400);
            SetUpBrowsePicture(this.picNorgatePathLoad, "picNorgatePathLoad", this.picNorgatePathLoad_Click);
            // This one-column table holds only the email group.
            SetUpTable(this.tableLayoutPanel42, "tableLayoutPanel42", 1, this.groupBoxEmail);
            SetUpGroup(this.groupBoxEmail, "groupBoxEmail", "Email", this.tableLayoutPanel37);
            SetUpTable(this.tableLayoutPanel37, "tableLayoutPanel37", 2, this.label2, this.numCheckEmailInterval);
            SetUpLabel(this.label2, "label2", "Check unsent emails every (minutes):");
            // The interval ranges from 0 to 1440 minutes, up to 24 hours, in whole steps.
            SetUpNumber(this.numCheckEmailInterval, "numCheckEmailInterval", 0, 1440);

            // Scheduler (its inner tables are set up in InitializeSettingsTables)
            SetUpGroup(this.groupBox12, "groupBox12", "Scheduler", this.tableLayoutPanel45);
            // Four columns and four children put the two scheduler tables, the tasks group and the
            // help icon side by side in a single row.
            SetUpTable(this.tableLayoutPanel45, "tableLayoutPanel45", 4, this.tableLayoutPanel46, this.tableLayoutPanel47, this.gbSchedulerTasks, this.pictSchedulerSettingsToolTip);
            // This help icon is set up by hand, not through SetUpHelpPicture. It gets the question
            // image and a name, but keeps the PictureBox defaults for size, size mode, anchor and
            // tab stop.
            this.pictSchedulerSettingsToolTip.Image = QXAutotrader_net47.Properties.Resources.Question_512;
            this.pictSchedulerSettingsToolTip.Name = "pictSchedulerSettingsToolTip";

            // Live trading (TWS)
            SetUpGroup(this.groupBox2, "groupBox2", "Live Trading Settings", this.tableLayoutPanel18);
            // Two columns put the live trading panel on the left and its help icon on the right.
            SetUpTable(this.tableLayoutPanel18, "tableLayoutPanel18", 2, this.panel3, this.picLiveTradingSettingsTooltip);
            SetUpHelpPicture(this.picLiveTradingSettingsTooltip, "picLiveTradingSettingsTooltip");
            // panel3 auto-sizes in the Panel default GrowOnly mode. It enlarges to fit
            // tableLayoutPanel24 but does not shrink back when that content gets smaller.
            this.panel3.AutoSize = true;
            this.panel3.Controls.Add(this.tableLayoutPanel24);
            this.panel3.Name = "panel3";
            // One column stacks the TWS Connection group above the TWS Login group.
            SetUpTable(this.tableLayoutPanel24, "tableLayoutPanel24", 1, this.groupBox5, this.groupBox7);
            SetUpGroup(this.groupBox5, "groupBox5", "TWS Connection", this.tableLayoutPanel27);
            SetUpTable(this.tableLayoutPanel27, "tableLayoutPanel27", 1, this.tableLayoutPanel28, this.tableLayoutPanel29);
            // Eight controls in four columns make two rows of label/value pairs: IP and port in
            // row 0, client ID and minutes before re-run in row 1.
            SetUpTable(this.tableLayoutPanel28, "tableLayoutPanel28", 4,
                this.lbTWSClientIP, this.textIBClientIP, this.lbClientPort, this.textIBClientPort,
                this.lbClientID, this.textIBClientID, this.lbMinutesBeforeReRun, this.nmMinutesBeforeRerRun);
            SetUpLabel(this.lbTWSClientIP, "lbTWSClientIP", "TWS IP:");
            // IP, port and client ID are free-text boxes, not numeric fields, so they accept any
            // characters.
            SetUpText(this.textIBClientIP, "textIBClientIP", 120);
            SetUpLabel(this.lbClientPort, "lbClientPort", "Port:");
            SetUpText(this.textIBClientPort, "textIBClientPort", 80);
            SetUpLabel(this.lbClientID, "lbClientID", "Client ID:");
            SetUpText(this.textIBClientID, "textIBClientID", 80);
            SetUpLabel(this.lbMinutesBeforeReRun, "lbMinutesBeforeReRun", "Minutes before re-run:");
            // The re-run delay is limited to 0 through 1440 minutes.
            SetUpNumber(this.nmMinutesBeforeRerRun, "nmMinutesBeforeRerRun", 0, 1440);
            // Two columns pair each retry label with its counter, one pair per row.
            SetUpTable(this.tableLayoutPanel29, "tableLayoutPanel29", 2,
                this.label14, this.counterMaxNumOfRetriesAutotrader, this.label13, this.counterMaxNumOfRetriesTWS);
            SetUpLabel(this.label14, "label14", "Connection retries before QXAutotrader restarts:");
            // Both retry counters accept values from 0 to 1000.
            SetUpNumber(this.counterMaxNumOfRetriesAutotrader, "counterMaxNumOfRetriesAutotrader", 0, 1000);
            SetUpLabel(this.label13, "label13", "Connection retries before TWS restarts:");
            SetUpNumber(this.counterMaxNumOfRetriesTWS, "counterMaxNumOfRetriesTWS", 0, 1000);
            SetUpGroup(this.groupBox7, "groupBox7", "TWS Login", this.tableLayoutPanel55);
            // One column stacks three rows: credentials, restart options and account.
            SetUpTable(this.tableLayoutPanel55, "tableLayoutPanel55", 1, this.tableLayoutPanel26, this.tableLayoutPanel53, this.tableLayoutPanel25);
            // The login pair and the password pair share one four-column row.
            SetUpTable(this.tableLayoutPanel26, "tableLayoutPanel26", 4, this.lbTWSLogin, this.textTraderWorkstationLogin, this.label12, this.textTraderWorkstationPassword);
            SetUpLabel(this.lbTWSLogin, "lbTWSLogin", "TWS Login:");
            SetUpText(this.textTraderWorkstationLogin, "textTraderWorkstationLogin", 150);
            SetUpLabel(this.label12, "label12", "Password:");
            SetUpText(this.textTraderWorkstationPassword, "textTraderWorkstationPassword", 150);
            // Only the display is masked with the system password character; the Text property
            // still holds the typed password as plain characters.
            this.textTraderWorkstationPassword.UseSystemPasswordChar = true;
            // Three columns put the restart check box and both test buttons in one row.
            SetUpTable(this.tableLayoutPanel53, "tableLayoutPanel53", 3, this.cbRestartTws, this.btnTestRestartTWS, this.btnTestTWSСommunication);
            SetUpCheck(this.cbRestartTws, "cbRestartTws", "Allow TWS to restart");
            SetUpButton(this.btnTestRestartTWS, "btnTestRestartTWS", "Test Restart TWS");
            SetUpButton(this.btnTestTWSСommunication, "btnTestTWSСommunication", "Test TWS Communication");
            // This button reuses the check-connect menu item's handler, so both run the same code.
            // When the button is clicked, that handler receives the button as sender, not the menu
            // item.
            this.btnTestTWSСommunication.Click += new EventHandler(this.checkConnectToolStripMenuItem_Click);
            SetUpTable(this.tableLayoutPanel25, "tableLayoutPanel25", 3, this.lbIBAccount, this.textIBAccount, this.chIsShowOnlySelectedAccountInReport);
            SetUpLabel(this.lbIBAccount, "lbIBAccount", "IB Account:");
            SetUpText(this.textIBAccount, "textIBAccount", 120);
            SetUpCheck(this.chIsShowOnlySelectedAccountInReport, "chIsShowOnlySelectedAccountInReport", "Show only this account in the report");

            // Order management
            SetUpGroup(this.groupBox3, "groupBox3", "Order Management", this.tableLayoutPanel10);
            // Two columns put the order options table beside its help icon in row 0, and the day
            // trading table and the checks table in row 1.
            SetUpTable(this.tableLayoutPanel10, "tableLayoutPanel10", 2, this.tableLayoutPanel11, this.pictOrderManagementTooltip, this.tableLayoutPanel43, this.tableLayoutPanel33);
            SetUpHelpPicture(this.pictOrderManagementTooltip, "pictOrderManagementTooltip");
            // One column stacks five small tables, one order option per row.
            SetUpTable(this.tableLayoutPanel11, "tableLayoutPanel11", 1, this.tableLayoutPanel13, this.tableLayoutPanel12, this.tableLayoutPanel14, this.tableLayoutPanel23, this.tableLayoutPanel15);
            SetUpTable(this.tableLayoutPanel13, "tableLayoutPanel13", 2, this.label762, this.comIBAutoSubmitOrders);
            SetUpLabel(this.label762, "label762", "Auto Submit Orders For:");
            // The order of these eight items fixes their indexes, from All at 0 to None at 7, with
            // the combined choices in between.
            SetUpCombo(this.comIBAutoSubmitOrders, "comIBAutoSubmitOrders", "All", "Futures Only", "Stocks Only", "FOREX Only", "Futures and Stocks", "Futures and FOREX", "Stocks and FOREX", "None");
            SetUpTable(this.tableLayoutPanel12, "tableLayoutPanel12", 2, this.label766, this.comIBAutoTransmitOrders);
            SetUpLabel(this.label766, "label766", "Auto Transmit Orders:");
            // In this combo and the next two Yes/No combos, Yes is index 0 and No is index 1.
            SetUpCombo(this.comIBAutoTransmitOrders, "comIBAutoTransmitOrders", "Yes", "No");
            SetUpTable(this.tableLayoutPanel14, "tableLayoutPanel14", 2, this.label764, this.comIBCancelExistingOrders);
            SetUpLabel(this.label764, "label764", "Cancel Existing Orders:");
            SetUpCombo(this.comIBCancelExistingOrders, "comIBCancelExistingOrders", "Yes", "No");
            SetUpTable(this.tableLayoutPanel23, "tableLayoutPanel23", 2, this.label763, this.comIBAutoadjustments);
            SetUpLabel(this.label763, "label763", "Auto Adjustments:");
            SetUpCombo(this.comIBAutoadjustments, "comIBAutoadjustments", "Yes", "No");
            SetUpTable(this.tableLayoutPanel15, "tableLayoutPanel15", 1, this.tableLayoutPanel17);
            SetUpTable(this.tableLayoutPanel17, "tableLayoutPanel17", 2, this.labelAdjustTreshHold, this.textAdjustmentThresholdPercent);
            SetUpLabel(this.labelAdjustTreshHold, "labelAdjustTreshHold", "Adjustment Threshold (%):");
            // The adjustment threshold is a free-text box, so it is not limited to numbers.
            SetUpText(this.textAdjustmentThresholdPercent, "textAdjustmentThresholdPercent", 80);
            SetUpTable(this.tableLayoutPanel43, "tableLayoutPanel43", 1, this.groupBox6);
            SetUpGroup(this.groupBox6, "groupBox6", "Day Trading Orders", this.tableLayoutPanel8);
            // One column stacks the five day-trading rows: the emulated MOC check, its time row,
            // the cancel check, its time row and the next-day check.
            SetUpTable(this.tableLayoutPanel8, "tableLayoutPanel8", 1, this.chUseEmulatedMOC, this.tableLayoutPanel16, this.chCancelDayTradingLIMITOrderBeforeMarketClose, this.tableLayoutPanel9, this.chSendDTOrdersNext);
            SetUpCheck(this.chUseEmulatedMOC, "chUseEmulatedMOC", "Use emulated MOC orders");
            // CheckedChanged is raised on every toggle of the box, including toggles made from
            // code.
            this.chUseEmulatedMOC.CheckedChanged += new EventHandler(this.chUseEmulatedMOC_CheckedChanged);
            // Three columns keep the label, the time text box and the time zone on one row.
            SetUpTable(this.tableLayoutPanel16, "tableLayoutPanel16", 3, this.lbEmulatedMOCTime, this.textMOCEmulatedTime, this.comMOCEmulatedTimeZone);
            SetUpLabel(this.lbEmulatedMOCTime, "lbEmulatedMOCTime", "Emulated MOC Time:");
            SetUpText(this.textMOCEmulatedTime, "textMOCEmulatedTime", 80);
            // These four zone names are in the same order as the cancel-time combo below, so the
            // same index selects the same zone in both.
            SetUpCombo(this.comMOCEmulatedTimeZone, "comMOCEmulatedTimeZone", "US/Eastern", "US/Central", "US/Mountain", "US/Pacific");
            SetUpCheck(this.chCancelDayTradingLIMITOrderBeforeMarketClose, "chCancelDayTradingLIMITOrderBeforeMarketClose", "Cancel day trading LIMIT orders before market close");
            // The cancel check box has its own CheckedChanged handler, raised on every toggle.
            this.chCancelDayTradingLIMITOrderBeforeMarketClose.CheckedChanged += new EventHandler(this.chCancelDayTradingLIMITOrderBeforeMarketClose_CheckedChanged);
            SetUpTable(this.tableLayoutPanel9, "tableLayoutPanel9", 3, this.lbCancelTimeDTOrderBeforeMarketClose, this.textCancelTimeDTOrderBeforeMarketClose, this.comCancelTimeZoneDTOrderBeforeMarketClose);
            SetUpLabel(this.lbCancelTimeDTOrderBeforeMarketClose, "lbCancelTimeDTOrderBeforeMarketClose", "Cancel Time:");
            SetUpText(this.textCancelTimeDTOrderBeforeMarketClose, "textCancelTimeDTOrderBeforeMarketClose", 80);
            SetUpCombo(this.comCancelTimeZoneDTOrderBeforeMarketClose, "comCancelTimeZoneDTOrderBeforeMarketClose", "US/Eastern", "US/Central", "US/Mountain", "US/Pacific");
            SetUpCheck(this.chSendDTOrdersNext, "chSendDTOrdersNext", "Send day trading orders for the next day");
            // One column stacks the cancel/adjust group, three check boxes and the delay row.
            SetUpTable(this.tableLayoutPanel33, "tableLayoutPanel33", 1, this.groupBox11, this.chAllowCheckCrossOrders, this.chCheckSuiteConfigNameOnLoadOrders, this.chCheckForNorgateLastUpdateTime, this.tableLayoutPanel57);
            SetUpGroup(this.groupBox11, "groupBox11", "Cancel / Adjust Entry Orders", this.tableLayoutPanel44);
            // Five controls in two columns give three rows: the short check with its threshold
            // row, the long check with its threshold row, then the exclude button alone in column
            // 0 of row 2.
            SetUpTable(this.tableLayoutPanel44, "tableLayoutPanel44", 2, this.chShortCancelAdjustOrdersEntry, this.tableLayoutPanel49, this.chLongCancelAdjustOrdersEntry, this.tableLayoutPanel50, this.btnExculdeFromCancelAdjustment);
            SetUpCheck(this.chShortCancelAdjustOrdersEntry, "chShortCancelAdjustOrdersEntry", "Short entries");
            SetUpTable(this.tableLayoutPanel49, "tableLayoutPanel49", 2, this.labelAdjustmentTresholdCancellingShort, this.textAdjustmentTresholdCancellingShort);
            SetUpLabel(this.labelAdjustmentTresholdCancellingShort, "labelAdjustmentTresholdCancellingShort", "Threshold (%):");
            SetUpText(this.textAdjustmentTresholdCancellingShort, "textAdjustmentTresholdCancellingShort", 80);
            SetUpCheck(this.chLongCancelAdjustOrdersEntry, "chLongCancelAdjustOrdersEntry", "Long entries");
            SetUpTable(this.tableLayoutPanel50, "tableLayoutPanel50", 2, this.labelAdjustmentTresholdCancellingLong, this.textAdjustmentTresholdCancellingLong);
            SetUpLabel(this.labelAdjustmentTresholdCancellingLong, "labelAdjustmentTresholdCancellingLong", "Threshold (%):");
            SetUpText(this.textAdjustmentTresholdCancellingLong, "textAdjustmentTresholdCancellingLong", 80);
            SetUpButton(this.btnExculdeFromCancelAdjustment, "btnExculdeFromCancelAdjustment", "Exclude Symbols...");
            // Like the TWS test button, this button reuses a menu item's click handler.
            this.btnExculdeFromCancelAdjustment.Click += new EventHandler(this.exculdeFromAdjustmentToolStripMenuItem_Click);
            SetUpCheck(this.chAllowCheckCrossOrders, "chAllowCheckCrossOrders", "Check cross related orders");
            SetUpCheck(this.chCheckSuiteConfigNameOnLoadOrders, "chCheckSuiteConfigNameOnLoadOrders", "Check the suite name when loading orders");
            SetUpCheck(this.chCheckForNorgateLastUpdateTime, "chCheckForNorgateLastUpdateTime", "Check the last Norgate update before sending orders");
            SetUpTable(this.tableLayoutPanel57, "tableLayoutPanel57", 2, this.label18, this.numCrossRelatedDelayAfterOpen);
            SetUpLabel(this.label18, "label18", "Cross related orders delay after open (minutes):");
            // The delay ranges from 0 to 390 minutes, that is, up to 6 hours 30 minutes.
            SetUpNumber(this.numCrossRelatedDelayAfterOpen, "numCrossRelatedDelayAfterOpen", 0, 390);

            // Schwab (beta)
            SetUpGroup(this.gbScwabTradingSettings, "gbScwabTradingSettings", "Schwab Trading Settings (beta)", this.tableLayoutPanel54);
            // Two columns put the Schwab panel and its help icon side by side.
            SetUpTable(this.tableLayoutPanel54, "tableLayoutPanel54", 2, this.panel2, this.pictureBox1);
            SetUpHelpPicture(this.pictureBox1, "pictureBox1");
            // panel2 uses the same GrowOnly auto-sizing as panel3: it grows with the account group
            // but does not shrink.
            this.panel2.AutoSize = true;
            this.panel2.Controls.Add(this.groupBox15);
            this.panel2.Name = "panel2";
            SetUpGroup(this.groupBox15, "groupBox15", "Account", this.tableLayoutPanel59);
            // Two columns put the account label and number in row 0, and the safe mode check and
            // the cancel button in row 1.
            SetUpTable(this.tableLayoutPanel59, "tableLayoutPanel59", 2, this.lbSchwabAccountNumber, this.txtSchwabAccountNumber, this.chSchwabSafeMode, this.btnSchwabCancelOpenOrders);
            SetUpLabel(this.lbSchwabAccountNumber, "lbSchwabAccountNumber", "Account Number:");
            SetUpText(this.txtSchwabAccountNumber, "txtSchwabAccountNumber", 150);
            SetUpCheck(this.chSchwabSafeMode, "chSchwabSafeMode", "Safe mode");
            SetUpButton(this.btnSchwabCancelOpenOrders, "btnSchwabCancelOpenOrders", "Cancel Open Orders");
        }

        /// <summary>
        /// Main layout (status group on top, tabs and the profile/log column below), the form itself, and the
        /// end of the layout suspended in InitializeComponent.
        /// </summary>
        private void InitializeMainLayout()
        {
            // 
            // tableLayoutPanel20 (Debug log tab: TWS log over tasks log)
            // 
            this.tableLayoutPanel20.RowCount = 2;
            // Two equal Percent rows split the debug log height in half. At the 620-pixel design
            // height, each log table gets about 310 pixels before margins.
            this.tableLayoutPanel20.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel20.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel20.Size = new Size(346, 620);
            this.tableLayoutPanel20.TabIndex = 0;
            // Each log table gets a 26-pixel caption row above a log box that fills the rest.
            SetUpLogTable(this.tableLayoutPanel21, "tableLayoutPanel21", this.label16, this.textEODSchedulerLogging);
            SetUpLogTable(this.tableLayoutPanel22, "tableLayoutPanel22", this.label6, this.textEODSchedulerLogging1);
            // 
            // tableLayoutPanel30 (main layout)
            // 
            this.tableLayoutPanel30.ColumnCount = 1;
            // The status group takes row 0, and the tabs-plus-logs table takes row 1.
            this.tableLayoutPanel30.Controls.Add(this.groupBox4, 0, 0);
            this.tableLayoutPanel30.Controls.Add(this.tableLayoutPanel31, 0, 1);
            this.tableLayoutPanel30.Dock = DockStyle.Fill;
            this.tableLayoutPanel30.Name = "tableLayoutPanel30";
            this.tableLayoutPanel30.RowCount = 2;
            // Row 0 is fixed at 75 pixels for the status group; row 1 takes the rest of the
            // table's height.
            this.tableLayoutPanel30.RowStyles.Add(new RowStyle(SizeType.Absolute, 75F));
            this.tableLayoutPanel30.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel30.TabIndex = 6;
            // 
            // tableLayoutPanel31 (tabs | profiles and logs)
            // 
            this.tableLayoutPanel31.ColumnCount = 2;
            this.tableLayoutPanel31.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // Column 0 is Percent 100 and takes whatever width the fixed 372-pixel right column
            // leaves. At the 1444-pixel client width, that is about 1444 - 372 = 1072 pixels for
            // the main tab control, before margins.
            this.tableLayoutPanel31.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 372F));
            this.tableLayoutPanel31.Controls.Add(this.tabMainTabControl, 0, 0);
            this.tableLayoutPanel31.Controls.Add(this.tableLayoutPanel19, 1, 0);
            this.tableLayoutPanel31.Dock = DockStyle.Fill;
            this.tableLayoutPanel31.Name = "tableLayoutPanel31";
            this.tableLayoutPanel31.RowCount = 1;
            this.tableLayoutPanel31.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // LinkClicked is raised when the label's link text is clicked, and runs
            // lbSchedulerStatus_LinkClicked.
            this.lbSchedulerStatus.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbSchedulerStatus_LinkClicked);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            // Font scaling compares the runtime font size with the 6 by 13 design size. A font
            // measuring 12 by 26 would double every control's size and position.
            this.AutoScaleMode = AutoScaleMode.Font;
            // This is the client area, which excludes the title bar and borders.
            this.ClientSize = new Size(1444, 881);
            // In this adding order the Fill table is at the front of the z-order and is docked
            // last. It therefore gets only the space left after the menu strip and status strip,
            // which dock top and bottom by default.
            this.Controls.Add(this.tableLayoutPanel30);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            // MainMenuStrip marks menuStrip1 as the form's main menu, the one the Alt key
            // activates.
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            // CenterScreen centres the form on the current screen when it is first shown.
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "QXAutotrader";

            // End of the initialisation and layout suspended in InitializeComponent
            foreach (System.ComponentModel.ISupportInitialize control in new System.ComponentModel.ISupportInitialize[] {
                this.picTasksManagmentTooltip, this.splitContainer1, this.splitContainer2, this.pictureBox1, this.pictGlobalsSettingsTooltip,
                this.picNorgatePathLoad, this.picPrimaryExchangePathLoad, this.picTraderWorkstationPathLoad, this.picCyneVexPathLoad,
                this.picSuiteToRunLoad, this.numCheckEmailInterval, this.pictOrderManagementTooltip, this.numCrossRelatedDelayAfterOpen,
                this.picLiveTradingSettingsTooltip, this.nmMinutesBeforeRerRun, this.counterMaxNumOfRetriesAutotrader,
                this.counterMaxNumOfRetriesTWS, this.pictSchedulerSettingsToolTip, this.numSchedulerRetryDelayMinutes, this.dgMainConfigSelector })
                control.EndInit();

            // The loop above calls EndInit on each listed ISupportInitialize control, completing
            // its initialisation. Every container listed here had its layout suspended, so the
            // many property changes above did not each trigger a layout. ResumeLayout(false) lifts
            // the suspension without laying out, and PerformLayout then runs one layout pass for
            // that container.
            foreach (Control control in new Control[] {
                this.statusStrip1, this.tabMainTabControl, this.tabPage1, this.taskManagerElementsLayout, this.tableLayoutPanel3,
                this.groupBox10, this.tableLayoutPanel35, this.advancedManualProcessingMenuStrip, this.tableLayoutPanel39, this.groupBox8,
                this.tableLayoutPanel38, this.tableLayoutPanel40, this.tableLayoutPanel36, this.groupBox9, this.tabOrdersProcessing,
                this.splitContainer1.Panel1, this.splitContainer1.Panel2, this.splitContainer1, this.splitContainer2.Panel1,
                this.splitContainer2.Panel2, this.splitContainer2, this.tableLayoutPanel2, this.flowLayoutPanel2, this.tabIntraday,
                this.tabIntradaySymbols, this.tableLayoutPanel1, this.flowLayoutPanel1, this.tabIntradayLog, this.tabSettings,
                this.tableLayoutPanel52, this.panel1, this.tableSettings, this.gbScwabTradingSettings, this.tableLayoutPanel54,
                this.panel2, this.groupBox15, this.tableLayoutPanel59, this.groupBox1, this.tableLayoutPanel4, this.groupBoxPathSettings,
                this.tableLayoutPanel6, this.tableLayoutPanel42, this.tableLayoutPanel7, this.containerBrokerType, this.groupBoxEmail,
                this.tableLayoutPanel37, this.groupBox3, this.tableLayoutPanel10, this.tableLayoutPanel11, this.tableLayoutPanel15,
                this.tableLayoutPanel17, this.tableLayoutPanel23, this.tableLayoutPanel14, this.tableLayoutPanel13, this.tableLayoutPanel12,
                this.tableLayoutPanel43, this.groupBox6, this.tableLayoutPanel8, this.tableLayoutPanel16, this.tableLayoutPanel9,
                this.tableLayoutPanel33, this.groupBox11, this.tableLayoutPanel44, this.tableLayoutPanel49, this.tableLayoutPanel50,
                this.tableLayoutPanel57, this.groupBox2, this.tableLayoutPanel18, this.panel3, this.tableLayoutPanel24, this.groupBox5,
                this.tableLayoutPanel27, this.tableLayoutPanel28, this.tableLayoutPanel29, this.groupBox7, this.tableLayoutPanel55,
                this.tableLayoutPanel26, this.tableLayoutPanel53, this.tableLayoutPanel25, this.groupBox12, this.tableLayoutPanel45,
                this.tableLayoutPanel46, this.gbSchedulerTasks, this.tableLayoutPanel41, this.tableLayoutPanel47, this.tableLayoutPanel5,
                this.menuStrip1, this.groupBox4, this.tableLayoutPanel32, this.tableLayoutPanel51, this.tableLayoutPanel56,
                this.tableLayoutPanel48, this.tableLayoutPanel34, this.panelHiddenElements, this.tableLayoutPanel19, this.tabControlUserLog,
                this.tabPage2, this.tabUserConfigsLog, this.tabPage4, this.tabPage3, this.tableLayoutPanel20, this.tableLayoutPanel21,
                this.tableLayoutPanel22, this.tableLayoutPanel30, this.tableLayoutPanel31 })
            {
                control.ResumeLayout(false);
                control.PerformLayout();
            }
            // The form itself is resumed last, after every nested container, so its own layout
            // pass sees the final child sizes.
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Adds the controls without cell positions, so the table places them in the given order,
        /// left to right across ColumnCount columns and then on to the next row. RowCount is left
        /// unset, and rows are added as needed: 3 columns and 15 controls give 5 rows. AutoSize
        /// with GrowAndShrink makes the table fit its content in both directions, which lets nested
        /// tables and groups size themselves to what they hold.
        /// </summary>
        private static void SetUpTable(TableLayoutPanel table, string name, int columnCount, params Control[] controls)
        {
            table.AutoSize = true;
            table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table.ColumnCount = columnCount;
            table.Name = name;
            table.Controls.AddRange(controls);
        }

        /// <summary>
        /// Puts a single content control inside the group at (6, 19), inside the border and below
        /// the caption. The content is not docked, so the auto-sized group wraps around the
        /// content's own size plus that offset, growing or shrinking with it.
        /// </summary>
        private static void SetUpGroup(GroupBox group, string name, string text, Control content)
        {
            group.AutoSize = true;
            group.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            group.Controls.Add(content);
            group.Name = name;
            group.Text = text;
            content.Location = new Point(6, 19);
        }

        /// <summary>
        /// Anchoring only to the left keeps the label on the left edge of its table cell and
        /// centres it vertically, so it lines up with the taller text box or combo beside it.
        /// </summary>
        private static void SetUpLabel(Label label, string name, string text)
        {
            label.Anchor = AnchorStyles.Left;
            label.AutoSize = true;
            label.Name = name;
            label.Text = text;
        }

        /// <summary>
        /// Takes the width from the caller and uses a fixed height of 20. The box is left-anchored
        /// like the labels, so it is vertically centred in its cell.
        /// </summary>
        private static void SetUpText(TextBox textBox, string name, int width)
        {
            textBox.Anchor = AnchorStyles.Left;
            textBox.Name = name;
            textBox.Size = new Size(width, 20);
        }

        /// <summary>
        /// DropDownList allows only choosing among the items, with no typed text. Items keep the
        /// order passed, so the first is index 0. Every combo set up here is 150 by 21, and no item
        /// is preselected.
        /// </summary>
        private static void SetUpCombo(ComboBox comboBox, string name, params string[] items)
        {
            comboBox.Anchor = AnchorStyles.Left;
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Items.AddRange(items);
            comboBox.Name = name;
            comboBox.Size = new Size(150, 21);
        }

        /// <summary>
        /// The int arguments convert implicitly to the decimal Minimum and Maximum. NumericUpDown
        /// keeps Maximum at least Minimum, so if the minimum passed is above the maximum, both end
        /// equal to the minimum. Increment and decimal places keep their defaults, so values step
        /// by 1 with no decimals.
        /// </summary>
        private static void SetUpNumber(NumericUpDown number, string name, int minimum, int maximum)
        {
            number.Anchor = AnchorStyles.Left;
            number.Maximum = maximum;
            number.Minimum = minimum;
            number.Name = name;
            number.Size = new Size(60, 20);
        }

        /// <summary>
        /// Auto-sizing shows the whole caption, and the left anchor aligns the box with the labels
        /// in the same column.
        /// </summary>
        private static void SetUpCheck(CheckBox checkBox, string name, string text)
        {
            checkBox.Anchor = AnchorStyles.Left;
            checkBox.AutoSize = true;
            checkBox.Name = name;
            checkBox.Text = text;
            checkBox.UseVisualStyleBackColor = true;
        }

        /// <summary>
        /// AutoSize grows the button to fit its caption. No anchor is set here, so it keeps the
        /// default top-left placement within its table cell.
        /// </summary>
        private static void SetUpButton(Button button, string name, string text)
        {
            button.AutoSize = true;
            button.Name = name;
            button.Text = text;
            button.UseVisualStyleBackColor = true;
        }

        /// <summary>
        /// Zoom scales the shared question image to fit 28 by 26 while keeping its aspect ratio.
        /// Top-right anchoring puts the icon in the top-right corner of its table cell, and TabStop
        /// false keeps it out of the keyboard tab order.
        /// </summary>
        private static void SetUpHelpPicture(PictureBox picture, string name)
        {
            picture.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            picture.Image = QXAutotrader_net47.Properties.Resources.Question_512;
            picture.Name = name;
            picture.Size = new Size(28, 26);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.TabStop = false;
        }

        /// <summary>
        /// No image is set here, so the 20 by 20 box shows its single border, and the hand cursor
        /// marks it as clickable. The handler is attached with +=, so each call adds one more
        /// subscription.
        /// </summary>
        private static void SetUpBrowsePicture(PictureBox picture, string name, EventHandler onClick)
        {
            picture.BorderStyle = BorderStyle.FixedSingle;
            picture.Cursor = Cursors.Hand;
            picture.Name = name;
            picture.Size = new Size(20, 20);
            picture.TabStop = false;
            picture.Click += onClick;
        }

        /// <summary>
        /// Builds a two-row table with the caption label in row 0 and the log control in row 1. Row
        /// 0 is fixed at 26 pixels, and the Percent 100 row gives the log all remaining height.
        /// Unlike SetUpTable, this table docks to fill its parent and does not auto-size.
        /// </summary>
        private static void SetUpLogTable(TableLayoutPanel table, string name, Label label, Control log)
        {
            table.ColumnCount = 1;
            table.Controls.Add(label, 0, 0);
            table.Controls.Add(log, 0, 1);
            table.Dock = DockStyle.Fill;
            table.Name = name;
            table.RowCount = 2;
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        }
    }
}
