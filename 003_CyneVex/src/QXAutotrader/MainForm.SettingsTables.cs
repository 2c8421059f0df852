/*
 * Sets up the main form's scheduler settings, status strip, menu bar, configuration grid and log
 * tabs. A single method sets layout, text, enabled state and event handlers on control fields of
 * the form, and places each control into a cell of its parent TableLayoutPanel, GroupBox, Panel or
 * TabPage. It constructs no controls itself, only fonts, sizes, row and column styles and three
 * grid cell styles, so every control field must already exist when it runs. Nesting decides where
 * each control appears, and the percentage rows and columns of each table split their parent's
 * size between children.
 */
using System;
using System.Windows.Forms;

namespace QXAutotrader {
    public partial class MainForm : Form {
        /// <summary>
        /// Sets layout, text and handlers on controls that must already exist.
        /// </summary>
        private void InitializeSettingsTables()
        {
            // Three separate style objects are created before any control is touched so the grid
            // block further down can fill each one and hand it over: the first to the column
            // headers, the second to ordinary cells and the third to the row headers.
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            // Zoom scales the image to fit the 29 by 27 box while keeping its aspect ratio;
            // TabStop false keeps the icon out of the keyboard tab order.
            pictSchedulerSettingsToolTip.Size = new System.Drawing.Size(29, 27);
            pictSchedulerSettingsToolTip.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictSchedulerSettingsToolTip.TabIndex = 231;
            pictSchedulerSettingsToolTip.TabStop = false;
            // 
            // tableLayoutPanel46
            // 
            tableLayoutPanel46.ColumnCount = 2;
            // The two equal columns split the 237-pixel width into about 118 each, which matches a
            // 112-wide control plus a 3-pixel margin on each side, as the check box and reset
            // button below use.
            tableLayoutPanel46.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel46.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            // Controls.Add takes the column first and the row second: the scheduler check box and
            // reset button share row 0, and the start-time label and its text box share row 1, so
            // the label sits beside the box it describes.
            tableLayoutPanel46.Controls.Add(chEnableScheduler, 0, 0);
            tableLayoutPanel46.Controls.Add(textQXStartTime, 1, 1);
            tableLayoutPanel46.Controls.Add(labelSchedulerStartTime, 0, 1);
            tableLayoutPanel46.Controls.Add(btnResetScheduler, 1, 0);
            tableLayoutPanel46.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel46.Location = new System.Drawing.Point(3, 3);
            tableLayoutPanel46.Name = "tableLayoutPanel46";
            tableLayoutPanel46.RowCount = 2;
            // The rows split the 84-pixel height as 33.75 and 66.25 percent, about 28 and 56
            // pixels; the 22-high check box plus its two 3-pixel margins fills the first row
            // exactly.
            tableLayoutPanel46.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.75F));
            tableLayoutPanel46.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 66.25F));
            // This table, the one at x 246 and the tasks group box at x 540 sit side by side, each
            // starting after the previous one's width plus two 3-pixel margins: 3 + 237 + 6 = 246,
            // then 246 + 288 + 6 = 540.
            tableLayoutPanel46.Size = new System.Drawing.Size(237, 84);
            tableLayoutPanel46.TabIndex = 232;
            // 
            // chEnableScheduler
            // 
            chEnableScheduler.AutoSize = true;
            chEnableScheduler.Dock = System.Windows.Forms.DockStyle.Fill;
            chEnableScheduler.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chEnableScheduler.Location = new System.Drawing.Point(3, 3);
            chEnableScheduler.Name = "chEnableScheduler";
            chEnableScheduler.Size = new System.Drawing.Size(112, 22);
            chEnableScheduler.TabIndex = 169;
            chEnableScheduler.Text = "Enable Scheduler";
            chEnableScheduler.UseVisualStyleBackColor = true;
            // Checked is never set in this block, so the box starts unticked and
            // chEnableScheduler_CheckedChanged does not run during setup; it runs only when the
            // state later changes.
            chEnableScheduler.CheckedChanged += chEnableScheduler_CheckedChanged;
            // 
            // textQXStartTime
            // 
            textQXStartTime.Anchor = AnchorStyles.Left;
            // The start-time box and its label begin disabled, so the box accepts no input until
            // code sets Enabled to true.
            textQXStartTime.Enabled = false;
            textQXStartTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            textQXStartTime.Location = new System.Drawing.Point(121, 46);
            textQXStartTime.Name = "textQXStartTime";
            textQXStartTime.Size = new System.Drawing.Size(108, 20);
            textQXStartTime.TabIndex = 232;
            // Leave fires when focus moves off the box, so the handler sees the finished entry
            // rather than each keystroke; the label beside it asks for local time in HH:mm.
            textQXStartTime.Leave += textQXStartTime_Leave;
            // 
            // labelSchedulerStartTime
            // 
            labelSchedulerStartTime.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            labelSchedulerStartTime.AutoSize = true;
            labelSchedulerStartTime.Enabled = false;
            labelSchedulerStartTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelSchedulerStartTime.Location = new System.Drawing.Point(3, 43);
            labelSchedulerStartTime.Name = "labelSchedulerStartTime";
            // The recorded 26-pixel height is two 13-pixel text lines, so with AutoSize and a
            // left-and-right anchor the long prompt wraps inside its 112-pixel column.
            labelSchedulerStartTime.Size = new System.Drawing.Size(112, 26);
            labelSchedulerStartTime.TabIndex = 231;
            labelSchedulerStartTime.Text = "CyneVex Start Time (local time in HH:mm):";
            // 
            // btnResetScheduler
            // 
            btnResetScheduler.Anchor = AnchorStyles.Left;
            btnResetScheduler.AutoSize = true;
            btnResetScheduler.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnResetScheduler.Location = new System.Drawing.Point(121, 3);
            btnResetScheduler.Name = "btnResetScheduler";
            btnResetScheduler.Size = new System.Drawing.Size(112, 22);
            btnResetScheduler.TabIndex = 233;
            btnResetScheduler.Text = "Reset Scheduler";
            btnResetScheduler.UseVisualStyleBackColor = true;
            // Clicking the reset button runs btnResetScheduler_Click; unlike the controls around
            // it, the button starts enabled, as does the scheduler check box.
            btnResetScheduler.Click += btnResetScheduler_Click;
            // 
            // gbSchedulerTasks
            // 
            gbSchedulerTasks.Controls.Add(tableLayoutPanel41);
            gbSchedulerTasks.Dock = System.Windows.Forms.DockStyle.Fill;
            gbSchedulerTasks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            gbSchedulerTasks.Location = new System.Drawing.Point(540, 3);
            gbSchedulerTasks.Name = "gbSchedulerTasks";
            gbSchedulerTasks.Size = new System.Drawing.Size(431, 84);
            gbSchedulerTasks.TabIndex = 233;
            gbSchedulerTasks.TabStop = false;
            gbSchedulerTasks.Text = "Select Tasks to Run Scheduler";
            // 
            // tableLayoutPanel41
            // 
            tableLayoutPanel41.ColumnCount = 1;
            tableLayoutPanel41.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel41.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel41.Controls.Add(chSchedulerStartQXandGenerateOrders, 0, 0);
            tableLayoutPanel41.Controls.Add(chSchedulerSendLastOrdersToTWS, 0, 1);
            tableLayoutPanel41.Dock = System.Windows.Forms.DockStyle.Fill;
            // The table starts at y 16 to clear the frame caption; two 50 percent rows of its
            // 65-pixel height give about 32 pixels each, matching a 26-high box at y 3 and a
            // 27-high box at y 35.
            tableLayoutPanel41.Location = new System.Drawing.Point(3, 16);
            tableLayoutPanel41.Name = "tableLayoutPanel41";
            tableLayoutPanel41.RowCount = 2;
            tableLayoutPanel41.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel41.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel41.Size = new System.Drawing.Size(425, 65);
            tableLayoutPanel41.TabIndex = 0;
            // 
            // chSchedulerStartQXandGenerateOrders
            // 
            chSchedulerStartQXandGenerateOrders.AutoSize = true;
            chSchedulerStartQXandGenerateOrders.Dock = System.Windows.Forms.DockStyle.Fill;
            // Both task check boxes start disabled and unticked, since Checked is not set for
            // either.
            chSchedulerStartQXandGenerateOrders.Enabled = false;
            chSchedulerStartQXandGenerateOrders.Location = new System.Drawing.Point(3, 3);
            chSchedulerStartQXandGenerateOrders.Name = "chSchedulerStartQXandGenerateOrders";
            chSchedulerStartQXandGenerateOrders.Size = new System.Drawing.Size(419, 26);
            chSchedulerStartQXandGenerateOrders.TabIndex = 0;
            chSchedulerStartQXandGenerateOrders.Text = "Task 1 - Start CyneVex application and generate orders";
            chSchedulerStartQXandGenerateOrders.UseVisualStyleBackColor = true;
            // Each task box has its own CheckedChanged handler, so ticking one task runs only that
            // task's handler.
            chSchedulerStartQXandGenerateOrders.CheckedChanged += chSchedulerStartQXandGenerateOrders_CheckedChanged;
            // 
            // chSchedulerSendLastOrdersToTWS
            // 
            chSchedulerSendLastOrdersToTWS.AutoSize = true;
            chSchedulerSendLastOrdersToTWS.Dock = System.Windows.Forms.DockStyle.Fill;
            chSchedulerSendLastOrdersToTWS.Enabled = false;
            chSchedulerSendLastOrdersToTWS.Location = new System.Drawing.Point(3, 35);
            chSchedulerSendLastOrdersToTWS.Name = "chSchedulerSendLastOrdersToTWS";
            chSchedulerSendLastOrdersToTWS.Size = new System.Drawing.Size(419, 27);
            chSchedulerSendLastOrdersToTWS.TabIndex = 1;
            chSchedulerSendLastOrdersToTWS.Text = "Task 2 - Send last orders to TWS";
            chSchedulerSendLastOrdersToTWS.UseVisualStyleBackColor = true;
            chSchedulerSendLastOrdersToTWS.CheckedChanged += chSchedulerSendLastOrdersToTWS_CheckedChanged;
            // 
            // tableLayoutPanel47
            // 
            tableLayoutPanel47.ColumnCount = 1;
            tableLayoutPanel47.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel47.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            // The retry-delay row goes in row 1 and the automatic-execution check box in row 0, so
            // the check box appears above the retry setting.
            tableLayoutPanel47.Controls.Add(tableLayoutPanel5, 0, 1);
            tableLayoutPanel47.Controls.Add(chAllowAutomaticExecutionOnRestart, 0, 0);
            tableLayoutPanel47.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel47.Location = new System.Drawing.Point(246, 3);
            tableLayoutPanel47.Name = "tableLayoutPanel47";
            tableLayoutPanel47.RowCount = 2;
            // The rows split the 84-pixel height as 36.25 and 63.75 percent, about 30 and 54
            // pixels: the 24-high check box plus margins fills 30, and the 48-high retry table at
            // y 33 plus margins fills 54.
            tableLayoutPanel47.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 36.25F));
            tableLayoutPanel47.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 63.75F));
            tableLayoutPanel47.Size = new System.Drawing.Size(288, 84);
            tableLayoutPanel47.TabIndex = 234;
            // 
            // tableLayoutPanel5
            // 
            tableLayoutPanel5.ColumnCount = 3;
            // A ColumnStyle built with no arguments is AutoSize, so the first two columns shrink
            // to their content and the 100 percent third column takes what is left.
            tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // The cells read left to right as prompt, number and unit, so the row forms one
            // sentence; with label3 166 wide at x 3, column 0 is 172 wide, putting the number box
            // at x 175 and, after its 41 pixels plus margins, the unit label at x 222.
            tableLayoutPanel5.Controls.Add(numSchedulerRetryDelayMinutes, 1, 0);
            tableLayoutPanel5.Controls.Add(label3, 0, 0);
            tableLayoutPanel5.Controls.Add(label1, 2, 0);
            tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel5.Location = new System.Drawing.Point(3, 33);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            tableLayoutPanel5.RowCount = 1;
            tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel5.Size = new System.Drawing.Size(282, 48);
            tableLayoutPanel5.TabIndex = 0;
            // 
            // numSchedulerRetryDelayMinutes
            // 
            numSchedulerRetryDelayMinutes.Anchor = AnchorStyles.Left;
            numSchedulerRetryDelayMinutes.Enabled = false;
            numSchedulerRetryDelayMinutes.Location = new System.Drawing.Point(175, 14);
            numSchedulerRetryDelayMinutes.Name = "numSchedulerRetryDelayMinutes";
            numSchedulerRetryDelayMinutes.Size = new System.Drawing.Size(41, 20);
            numSchedulerRetryDelayMinutes.TabIndex = 235;
            // 
            // label3
            // 
            label3.Anchor = AnchorStyles.Right;
            label3.AutoSize = true;
            label3.Enabled = false;
            label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label3.Location = new System.Drawing.Point(3, 17);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(166, 13);
            label3.TabIndex = 234;
            label3.Text = "On Scheduler error try again after:";
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Left;
            label1.AutoSize = true;
            label1.Enabled = false;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(222, 17);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(43, 13);
            label1.TabIndex = 236;
            label1.Text = "minutes";
            // 
            // chAllowAutomaticExecutionOnRestart
            // 
            chAllowAutomaticExecutionOnRestart.AutoSize = true;
            chAllowAutomaticExecutionOnRestart.Dock = System.Windows.Forms.DockStyle.Fill;
            // This check box starts disabled and has no handler wired here, so its state is only
            // read or changed by other code.
            chAllowAutomaticExecutionOnRestart.Enabled = false;
            chAllowAutomaticExecutionOnRestart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chAllowAutomaticExecutionOnRestart.Location = new System.Drawing.Point(3, 3);
            chAllowAutomaticExecutionOnRestart.Name = "chAllowAutomaticExecutionOnRestart";
            chAllowAutomaticExecutionOnRestart.Size = new System.Drawing.Size(282, 24);
            chAllowAutomaticExecutionOnRestart.TabIndex = 170;
            chAllowAutomaticExecutionOnRestart.Text = "Allow Automatic Execution if Restart Occurs";
            chAllowAutomaticExecutionOnRestart.UseVisualStyleBackColor = true;
            // 
            // btnSaveSettings
            // 
            btnSaveSettings.Anchor = AnchorStyles.Right;
            // The light green back colour only shows because UseVisualStyleBackColor is set to
            // false further down; with visual styles on, the theme colour would be drawn instead.
            btnSaveSettings.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            btnSaveSettings.Cursor = System.Windows.Forms.Cursors.Hand;
            btnSaveSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnSaveSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // Anchored right, the button keeps its distance from the right edge of its parent when
            // the form is resized.
            btnSaveSettings.Location = new System.Drawing.Point(911, 679);
            btnSaveSettings.Name = "btnSaveSettings";
            btnSaveSettings.Size = new System.Drawing.Size(132, 34);
            btnSaveSettings.TabIndex = 3;
            btnSaveSettings.Text = "Save Settings";
            btnSaveSettings.UseVisualStyleBackColor = false;
            // 
            // lvTasksStatus
            // 
            lvTasksStatus.Columns.AddRange(new[] { columnHeader1 });
            lvTasksStatus.FullRowSelect = true;
            lvTasksStatus.GridLines = true;
            lvTasksStatus.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            // HideSelection false keeps the selected row highlighted even after the list loses
            // focus, and FullRowSelect highlights the whole row rather than only the first cell.
            lvTasksStatus.HideSelection = false;
            // The negative location is relative to panelHiddenElements, which is made invisible
            // further down, so this list is not drawn while that panel stays hidden.
            lvTasksStatus.Location = new System.Drawing.Point(-40, -22);
            lvTasksStatus.Name = "lvTasksStatus";
            lvTasksStatus.Size = new System.Drawing.Size(252, 134);
            lvTasksStatus.TabIndex = 248;
            lvTasksStatus.UseCompatibleStateImageBehavior = false;
            lvTasksStatus.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Selected Tasks To Run";
            columnHeader1.Width = 350;
            // 
            // btnConfigureEmail
            // 
            btnConfigureEmail.Anchor = AnchorStyles.Right;
            // This button starts disabled and sits in the hidden panel; the Setup menu has its own
            // email entry wired to a different handler.
            btnConfigureEmail.Enabled = false;
            btnConfigureEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnConfigureEmail.Location = new System.Drawing.Point(-38, -4);
            btnConfigureEmail.Name = "btnConfigureEmail";
            btnConfigureEmail.Size = new System.Drawing.Size(139, 30);
            btnConfigureEmail.TabIndex = 170;
            btnConfigureEmail.Text = "Configure Email Settings";
            btnConfigureEmail.UseVisualStyleBackColor = true;
            btnConfigureEmail.Click += btnConfigureEmail_Click;
            // 
            // chAllowQXAutotraderToRestart
            // 
            chAllowQXAutotraderToRestart.Anchor = AnchorStyles.Right;
            chAllowQXAutotraderToRestart.AutoSize = true;
            // Checked is set before CheckedChanged is hooked up at the end of this block, so
            // starting ticked does not run chAllowQXAutotraderToRestart_CheckedChanged during
            // setup; CheckState is set to the matching value.
            chAllowQXAutotraderToRestart.Checked = true;
            chAllowQXAutotraderToRestart.CheckState = CheckState.Checked;
            chAllowQXAutotraderToRestart.Location = new System.Drawing.Point(3, 4);
            chAllowQXAutotraderToRestart.Name = "chAllowQXAutotraderToRestart";
            chAllowQXAutotraderToRestart.Size = new System.Drawing.Size(198, 17);
            chAllowQXAutotraderToRestart.TabIndex = 235;
            chAllowQXAutotraderToRestart.Text = "Run QXAutotrader on Windows start";
            chAllowQXAutotraderToRestart.UseVisualStyleBackColor = true;
            // Because the handler is attached last, it runs only for changes made after setup,
            // whether by the user or by code.
            chAllowQXAutotraderToRestart.CheckedChanged += chAllowQXAutotraderToRestart_CheckedChanged;
            // 
            // label5
            // 
            label5.Anchor = AnchorStyles.Right;
            label5.AutoSize = true;
            label5.Enabled = false;
            label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label5.Location = new System.Drawing.Point(-273, 13);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(233, 13);
            label5.TabIndex = 233;
            label5.Text = "Run Intraday Orders Time (local time in HH:mm):";
            // 
            // textRunIntradayTime
            // 
            textRunIntradayTime.Anchor = AnchorStyles.Left;
            // The intraday time box starts disabled and lives in the hidden panel, so it is
            // neither shown nor editable in this state.
            textRunIntradayTime.Enabled = false;
            textRunIntradayTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            textRunIntradayTime.Location = new System.Drawing.Point(120, 10);
            textRunIntradayTime.Name = "textRunIntradayTime";
            textRunIntradayTime.Size = new System.Drawing.Size(139, 20);
            textRunIntradayTime.TabIndex = 234;
            // 
            // lbConfirmationDaysOf
            // 
            lbConfirmationDaysOf.AutoSize = true;
            lbConfirmationDaysOf.Enabled = false;
            lbConfirmationDaysOf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lbConfirmationDaysOf.Location = new System.Drawing.Point(38, 24);
            lbConfirmationDaysOf.Name = "lbConfirmationDaysOf";
            lbConfirmationDaysOf.Size = new System.Drawing.Size(105, 13);
            lbConfirmationDaysOf.TabIndex = 161;
            lbConfirmationDaysOf.Text = "PolyogonIO License:";
            // 
            // textPolygonIOLicense
            // 
            textPolygonIOLicense.Enabled = false;
            textPolygonIOLicense.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            textPolygonIOLicense.Location = new System.Drawing.Point(3, 21);
            textPolygonIOLicense.Name = "textPolygonIOLicense";
            // UseSystemPasswordChar is also set to true below, and it takes precedence over
            // PasswordChar, so the text is masked with the system's character rather than the
            // asterisk.
            textPolygonIOLicense.PasswordChar = '*';
            textPolygonIOLicense.Size = new System.Drawing.Size(281, 20);
            textPolygonIOLicense.TabIndex = 162;
            textPolygonIOLicense.UseSystemPasswordChar = true;
            // 
            // label6
            // 
            label6.Anchor = System.Windows.Forms.AnchorStyles.None;
            label6.AutoSize = true;
            label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label6.ForeColor = System.Drawing.Color.Red;
            label6.Location = new System.Drawing.Point(122, 3);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(96, 20);
            label6.TabIndex = 251;
            label6.Text = "Tasks Log:";
            // 
            // textEODSchedulerLogging1
            // 
            textEODSchedulerLogging1.AcceptsReturn = true;
            // Read-only text boxes are drawn grey by default, so White is set explicitly to keep
            // the log readable.
            textEODSchedulerLogging1.BackColor = System.Drawing.Color.White;
            textEODSchedulerLogging1.Dock = System.Windows.Forms.DockStyle.Fill;
            textEODSchedulerLogging1.Location = new System.Drawing.Point(3, 34);
            textEODSchedulerLogging1.Multiline = true;
            textEODSchedulerLogging1.Name = "textEODSchedulerLogging1";
            textEODSchedulerLogging1.ReadOnly = true;
            // Only a vertical scroll bar is shown; with Multiline on and word wrap left at its
            // default, long log lines wrap instead of scrolling sideways.
            textEODSchedulerLogging1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            textEODSchedulerLogging1.Size = new System.Drawing.Size(334, 267);
            textEODSchedulerLogging1.TabIndex = 250;
            // 
            // menuStrip1
            // 
            menuStrip1.BackColor = System.Drawing.Color.LightGray;
            menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            // The order in AddRange is the left-to-right order on the bar: Setup, then Help, then
            // Actions.
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { setupToolStripMenuItem, helpToolStripMenuItem, actionsToolStripMenuItem });
            // With HorizontalStackWithOverflow, items that do not fit the strip's width move to an
            // overflow drop-down instead of being clipped.
            menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new System.Drawing.Size(1444, 24);
            menuStrip1.TabIndex = 6;
            menuStrip1.Text = "menuStrip1";
            // menuStrip1_Paint runs every time the strip repaints, so any work it does repeats on
            // each redraw.
            menuStrip1.Paint += menuStrip1_Paint;
            // 
            // setupToolStripMenuItem
            // 
            setupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { configureEmailSettingsToolStripMenuItem, editFuturesMetaDataToolStripMenuItem, symbolsMappingToolStripMenuItem, exculdeFromAdjustmentToolStripMenuItem, toolStripMenuItem1, saveSettingsToolStripMenuItem, toolStripMenuItem2, exitToolStripMenuItem });
            setupToolStripMenuItem.Name = "setupToolStripMenuItem";
            setupToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
            // The ampersand marks the next letter as the keyboard mnemonic, so Alt+S opens this
            // menu; the same rule gives C for the email entry, S for Save Settings inside the
            // drop-down and X for Exit.
            setupToolStripMenuItem.Text = "&Setup";
            // 
            // configureEmailSettingsToolStripMenuItem
            // 
            configureEmailSettingsToolStripMenuItem.Name = "configureEmailSettingsToolStripMenuItem";
            configureEmailSettingsToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            configureEmailSettingsToolStripMenuItem.Text = "&Configure Email Settings";
            configureEmailSettingsToolStripMenuItem.Click += configureEmailSettingsToolStripMenuItem_Click;
            // 
            // editFuturesMetaDataToolStripMenuItem
            // 
            editFuturesMetaDataToolStripMenuItem.Name = "editFuturesMetaDataToolStripMenuItem";
            editFuturesMetaDataToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            editFuturesMetaDataToolStripMenuItem.Text = "Edit Futures MetaData";
            editFuturesMetaDataToolStripMenuItem.Click += editFuturesMetaDataToolStripMenuItem_Click;
            // 
            // symbolsMappingToolStripMenuItem
            // 
            symbolsMappingToolStripMenuItem.Name = "symbolsMappingToolStripMenuItem";
            symbolsMappingToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            symbolsMappingToolStripMenuItem.Text = "Symbols Mapping";
            symbolsMappingToolStripMenuItem.Click += symbolsMappingToolStripMenuItem_Click;
            // 
            // exculdeFromAdjustmentToolStripMenuItem
            // 
            exculdeFromAdjustmentToolStripMenuItem.Name = "exculdeFromAdjustmentToolStripMenuItem";
            exculdeFromAdjustmentToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            exculdeFromAdjustmentToolStripMenuItem.Text = "Exculde from adjustment";
            exculdeFromAdjustmentToolStripMenuItem.Click += exculdeFromAdjustmentToolStripMenuItem_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            // At 6 pixels high this item is a thin divider rather than a clickable entry;
            // toolStripMenuItem2 uses the same size.
            toolStripMenuItem1.Size = new System.Drawing.Size(204, 6);
            // 
            // saveSettingsToolStripMenuItem
            // 
            saveSettingsToolStripMenuItem.Name = "saveSettingsToolStripMenuItem";
            saveSettingsToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            saveSettingsToolStripMenuItem.Text = "&Save Settings";
            saveSettingsToolStripMenuItem.Click += saveSettingsToolStripMenuItem_Click;
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new System.Drawing.Size(204, 6);
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            exitToolStripMenuItem.Text = "E&xit";
            exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { aboutToolStripMenuItem, checkForUpdatesToolStripMenuItem, rollbackToolStripMenuItem });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            aboutToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            aboutToolStripMenuItem.Text = "About";
            aboutToolStripMenuItem.Click += aboutToolStripMenuItem_Click;
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            checkForUpdatesToolStripMenuItem.Text = "Check for updates";
            // 
            // rollbackToolStripMenuItem
            // 
            rollbackToolStripMenuItem.Name = "rollbackToolStripMenuItem";
            rollbackToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            rollbackToolStripMenuItem.Text = "Rollback";
            rollbackToolStripMenuItem.Click += rollBackToolStripMenuItemToolStripMenuItem_Click;
            // 
            // actionsToolStripMenuItem
            // 
            actionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { sendLogsToolStripMenuItem, checkConnectToolStripMenuItem, openApplicationFolderToolStripMenuItem });
            actionsToolStripMenuItem.Name = "actionsToolStripMenuItem";
            actionsToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
            actionsToolStripMenuItem.Text = "Actions";
            // 
            // sendLogsToolStripMenuItem
            // 
            sendLogsToolStripMenuItem.Name = "sendLogsToolStripMenuItem";
            sendLogsToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
            sendLogsToolStripMenuItem.Text = "Send logs";
            sendLogsToolStripMenuItem.Click += sendLogsToolStripMenuItem_Click;
            // 
            // checkConnectToolStripMenuItem
            // 
            checkConnectToolStripMenuItem.Name = "checkConnectToolStripMenuItem";
            checkConnectToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
            checkConnectToolStripMenuItem.Text = "Ping TWS";
            checkConnectToolStripMenuItem.Click += checkConnectToolStripMenuItem_Click;
            // 
            // openApplicationFolderToolStripMenuItem
            // 
            openApplicationFolderToolStripMenuItem.Name = "openApplicationFolderToolStripMenuItem";
            openApplicationFolderToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
            openApplicationFolderToolStripMenuItem.Text = "Open application folder";
            openApplicationFolderToolStripMenuItem.Click += openApplicatoinFolder_Click;
            // 
            // textEODSchedulerLogging
            // 
            textEODSchedulerLogging.Dock = System.Windows.Forms.DockStyle.Fill;
            textEODSchedulerLogging.Location = new System.Drawing.Point(3, 29);
            textEODSchedulerLogging.Name = "textEODSchedulerLogging";
            textEODSchedulerLogging.Size = new System.Drawing.Size(334, 272);
            textEODSchedulerLogging.TabIndex = 252;
            // The text is cleared to an empty string at setup, so this log starts blank; the box
            // fills its layout cell.
            textEODSchedulerLogging.Text = "";
            // 
            // label16
            // 
            label16.Anchor = AnchorStyles.None;
            label16.AutoSize = true;
            label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label16.ForeColor = System.Drawing.Color.Red;
            label16.Location = new System.Drawing.Point(126, 5);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(87, 20);
            label16.TabIndex = 253;
            label16.Text = "TWS Log:";
            // 
            // dgMainConfigSelector
            // 
            dgMainConfigSelector.AllowUserToAddRows = false;
            dgMainConfigSelector.AllowUserToDeleteRows = false;
            dgMainConfigSelector.AllowUserToResizeColumns = false;
            dgMainConfigSelector.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            // Disabling clipboard copy means Ctrl+C in the grid copies nothing.
            dgMainConfigSelector.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            // The header's selection colours equal its normal colours, so selecting a row does not
            // highlight the column headers.
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            // This header style only takes effect because EnableHeadersVisualStyles is set to
            // false further down; with visual styles on, the theme would draw the headers instead.
            dgMainConfigSelector.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            dgMainConfigSelector.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            // The order here fixes the column indexes: 0 is Name, 1 is Next Run, 2 is Status.
            // SendLiveOrdersWithErrorHandling writes STATUS_COMPLETED through Cells[2], so that
            // value lands in the Status column, and reordering these columns would move it
            // elsewhere.
            dgMainConfigSelector.Columns.AddRange(new DataGridViewColumn[] { dgNameMainConfig, dgStatusMainConfig, twsStatusDgMainConfigSelector });
            dgMainConfigSelector.Cursor = System.Windows.Forms.Cursors.Hand;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            // Selected rows use the scroll bar system colour with normal text colour rather than
            // the default highlight colours.
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.ScrollBar;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            // WrapMode False keeps each cell to a single line, so long text is cut off instead of
            // making the row taller.
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            dgMainConfigSelector.DefaultCellStyle = dataGridViewCellStyle2;
            dgMainConfigSelector.Dock = System.Windows.Forms.DockStyle.Fill;
            // EditProgrammatically together with ReadOnly stops users from starting an edit, while
            // code can still assign a cell's Value directly, as the send-orders method does for
            // the status cell.
            dgMainConfigSelector.EditMode = DataGridViewEditMode.EditProgrammatically;
            dgMainConfigSelector.EnableHeadersVisualStyles = false;
            dgMainConfigSelector.Location = new System.Drawing.Point(3, 3);
            // With MultiSelect off and FullRowSelect on, at most one whole row is selected, and
            // moving to a different row raises the SelectionChanged handler wired below.
            dgMainConfigSelector.MultiSelect = false;
            dgMainConfigSelector.Name = "dgMainConfigSelector";
            dgMainConfigSelector.ReadOnly = true;
            dgMainConfigSelector.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // The row header font is set even though RowHeadersVisible is false just below, so it
            // has no visible effect while the row headers stay hidden.
            dgMainConfigSelector.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            dgMainConfigSelector.RowHeadersVisible = false;
            dgMainConfigSelector.RowHeadersWidth = 51;
            dgMainConfigSelector.RowTemplate.ReadOnly = true;
            dgMainConfigSelector.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgMainConfigSelector.Size = new System.Drawing.Size(360, 84);
            dgMainConfigSelector.TabIndex = 255;
            // CellMouseClick is raised for any mouse button, and also for clicks on a column
            // header, where the event's RowIndex is -1.
            dgMainConfigSelector.CellMouseClick += handleCellRightClick;
            dgMainConfigSelector.SelectionChanged += dgMainConfigSelector_SelectionChanged;
            // 
            // dgNameMainConfig
            // 
            dgNameMainConfig.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // Name and Next Run share the space left after the fixed 125-pixel Status column in a
            // 30 to 100 ratio; in the 360-wide grid about 233 pixels remain, giving Name roughly
            // 54 and Next Run roughly 179.
            dgNameMainConfig.FillWeight = 30F;
            dgNameMainConfig.HeaderText = "Name";
            dgNameMainConfig.MinimumWidth = 6;
            dgNameMainConfig.Name = "dgNameMainConfig";
            dgNameMainConfig.ReadOnly = true;
            // NotSortable stops header clicks from reordering rows, which keeps row positions
            // stable for the index-based updates elsewhere in the form.
            dgNameMainConfig.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dgStatusMainConfig
            // 
            dgStatusMainConfig.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgStatusMainConfig.HeaderText = "Next Run";
            dgStatusMainConfig.MinimumWidth = 6;
            dgStatusMainConfig.Name = "dgStatusMainConfig";
            dgStatusMainConfig.ReadOnly = true;
            dgStatusMainConfig.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // twsStatusDgMainConfigSelector
            // 
            twsStatusDgMainConfigSelector.HeaderText = "Status";
            twsStatusDgMainConfigSelector.MinimumWidth = 6;
            twsStatusDgMainConfigSelector.Name = "twsStatusDgMainConfigSelector";
            twsStatusDgMainConfigSelector.ReadOnly = true;
            // This column has no AutoSizeMode of its own, so it keeps its fixed 125-pixel width
            // while the two fill columns absorb any resizing.
            twsStatusDgMainConfigSelector.Width = 125;
            // 
            // lbStatusLabel
            // 
            lbStatusLabel.Anchor = AnchorStyles.Right;
            lbStatusLabel.AutoSize = true;
            lbStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // Anchored right in the 130-pixel first column, the label ends at 36 + 91 = 127, which
            // is 130 minus its 3-pixel right margin, so it meets the status link starting at 133.
            lbStatusLabel.Location = new System.Drawing.Point(36, 18);
            lbStatusLabel.Name = "lbStatusLabel";
            lbStatusLabel.Size = new System.Drawing.Size(91, 13);
            lbStatusLabel.TabIndex = 233;
            lbStatusLabel.Text = "Scheduler Status:";
            // 
            // groupBox4
            // 
            groupBox4.BackColor = System.Drawing.Color.GhostWhite;
            groupBox4.Controls.Add(tableLayoutPanel32);
            groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBox4.Location = new System.Drawing.Point(3, 3);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(1438, 69);
            groupBox4.TabIndex = 7;
            groupBox4.TabStop = false;
            groupBox4.Text = "Status";
            // 
            // tableLayoutPanel32
            // 
            tableLayoutPanel32.ColumnCount = 4;
            // Three columns are fixed at 130, 370 and 339 pixels, so the 100 percent column gets
            // 1432 - 839 = 593; that puts the restart table at x 130 + 593 = 723 and the version
            // table at 723 + 370 + 3 = 1096.
            tableLayoutPanel32.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            tableLayoutPanel32.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel32.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 370F));
            tableLayoutPanel32.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 339F));
            // The cells run left to right as caption, scheduler status link, restart options and
            // version with auto-update.
            tableLayoutPanel32.Controls.Add(tableLayoutPanel51, 2, 0);
            tableLayoutPanel32.Controls.Add(lbStatusLabel, 0, 0);
            tableLayoutPanel32.Controls.Add(tableLayoutPanel48, 3, 0);
            tableLayoutPanel32.Controls.Add(lbSchedulerStatus, 1, 0);
            tableLayoutPanel32.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel32.Location = new System.Drawing.Point(3, 16);
            tableLayoutPanel32.Name = "tableLayoutPanel32";
            tableLayoutPanel32.RowCount = 1;
            tableLayoutPanel32.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel32.Size = new System.Drawing.Size(1432, 50);
            tableLayoutPanel32.TabIndex = 257;
            // 
            // tableLayoutPanel51
            // 
            tableLayoutPanel51.ColumnCount = 2;
            // The columns split 370 pixels as 55.13514 and 44.86486 percent, which is 204 and 166,
            // matching the inner check-box table placed at x 204 with width 166.
            tableLayoutPanel51.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55.13514F));
            tableLayoutPanel51.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.86486F));
            // The restart check box takes the top-left cell, its prompt label the bottom-left, and
            // the two availability check boxes share the bottom-right cell through the inner
            // table.
            tableLayoutPanel51.Controls.Add(chAllowQXAutotraderToRestart, 0, 0);
            tableLayoutPanel51.Controls.Add(label15, 0, 1);
            tableLayoutPanel51.Controls.Add(tableLayoutPanel56, 1, 1);
            tableLayoutPanel51.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel51.Location = new System.Drawing.Point(723, 0);
            // A zero margin lets this table and its inner table use the full 50-pixel row height,
            // so each of its two rows is 25 pixels and the inner table sits at y 25 with height
            // 25.
            tableLayoutPanel51.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel51.Name = "tableLayoutPanel51";
            tableLayoutPanel51.RowCount = 2;
            tableLayoutPanel51.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel51.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel51.Size = new System.Drawing.Size(370, 50);
            tableLayoutPanel51.TabIndex = 252;
            // 
            // label15
            // 
            label15.Anchor = AnchorStyles.Right;
            label15.AutoSize = true;
            label15.Location = new System.Drawing.Point(27, 31);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(174, 13);
            label15.TabIndex = 239;
            label15.Text = "Restart if closed or not responding :";
            // 
            // tableLayoutPanel56
            // 
            tableLayoutPanel56.ColumnCount = 2;
            // The first column auto-sizes to the first check box, 90 wide plus 6 for margins, so
            // the second check box starts at x 99.
            tableLayoutPanel56.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel56.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // Both availability check boxes start unticked and each has its own CheckedChanged
            // handler.
            tableLayoutPanel56.Controls.Add(chCheckForQXAAvailability, 0, 0);
            tableLayoutPanel56.Controls.Add(chCheckForNorgateAvailability, 1, 0);
            tableLayoutPanel56.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel56.Location = new System.Drawing.Point(204, 25);
            tableLayoutPanel56.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel56.Name = "tableLayoutPanel56";
            tableLayoutPanel56.RowCount = 1;
            tableLayoutPanel56.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel56.Size = new System.Drawing.Size(166, 25);
            tableLayoutPanel56.TabIndex = 238;
            // 
            // chCheckForQXAAvailability
            // 
            chCheckForQXAAvailability.AutoSize = true;
            chCheckForQXAAvailability.Location = new System.Drawing.Point(3, 3);
            chCheckForQXAAvailability.Name = "chCheckForQXAAvailability";
            chCheckForQXAAvailability.Size = new System.Drawing.Size(90, 17);
            chCheckForQXAAvailability.TabIndex = 238;
            chCheckForQXAAvailability.Text = "QXAutotrader";
            chCheckForQXAAvailability.UseVisualStyleBackColor = true;
            chCheckForQXAAvailability.CheckedChanged += chCheckForQXAAvailability_CheckedChanged;
            // 
            // chCheckForNorgateAvailability
            // 
            chCheckForNorgateAvailability.AutoSize = true;
            chCheckForNorgateAvailability.Location = new System.Drawing.Point(99, 3);
            chCheckForNorgateAvailability.Name = "chCheckForNorgateAvailability";
            chCheckForNorgateAvailability.Size = new System.Drawing.Size(64, 17);
            chCheckForNorgateAvailability.TabIndex = 237;
            chCheckForNorgateAvailability.Text = "Norgate";
            chCheckForNorgateAvailability.UseVisualStyleBackColor = true;
            chCheckForNorgateAvailability.CheckedChanged += chCheckForNorgateAvailability_CheckedChanged;
            // 
            // tableLayoutPanel48
            // 
            tableLayoutPanel48.ColumnCount = 1;
            // Two 50 percent rows of the 44-pixel height give 22 pixels each: version labels on
            // top and the auto-update check box below.
            tableLayoutPanel48.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel48.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel48.Controls.Add(tableLayoutPanel34, 0, 0);
            tableLayoutPanel48.Controls.Add(chAutoUpdate, 0, 1);
            tableLayoutPanel48.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel48.Location = new System.Drawing.Point(1096, 3);
            tableLayoutPanel48.Name = "tableLayoutPanel48";
            tableLayoutPanel48.RowCount = 2;
            tableLayoutPanel48.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel48.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel48.Size = new System.Drawing.Size(333, 44);
            tableLayoutPanel48.TabIndex = 236;
            // 
            // tableLayoutPanel34
            // 
            tableLayoutPanel34.ColumnCount = 2;
            // Column 1 auto-sizes to the current-version label, 85 plus 6 for margins, leaving 331
            // - 91 = 240 for the 100 percent column; the version label starts at 243 and the
            // right-anchored new-version label ends at 126 + 111 = 237, which is 240 minus 3.
            tableLayoutPanel34.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel34.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel34.Controls.Add(lbCurrentVersion, 1, 0);
            tableLayoutPanel34.Controls.Add(lbNewVersionAvailable, 0, 0);
            // Unlike its siblings this table is not docked, so it keeps a fixed 331 by 16 size at
            // 1,1 inside its 1-pixel margin.
            tableLayoutPanel34.Location = new System.Drawing.Point(1, 1);
            tableLayoutPanel34.Margin = new System.Windows.Forms.Padding(1);
            tableLayoutPanel34.Name = "tableLayoutPanel34";
            tableLayoutPanel34.RowCount = 1;
            tableLayoutPanel34.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel34.Size = new System.Drawing.Size(331, 16);
            tableLayoutPanel34.TabIndex = 236;
            // 
            // lbCurrentVersion
            // 
            lbCurrentVersion.Anchor = AnchorStyles.Left;
            lbCurrentVersion.AutoSize = true;
            lbCurrentVersion.Location = new System.Drawing.Point(243, 1);
            lbCurrentVersion.Name = "lbCurrentVersion";
            lbCurrentVersion.Size = new System.Drawing.Size(85, 13);
            lbCurrentVersion.TabIndex = 237;
            lbCurrentVersion.Text = "Current Version: ";
            // 
            // lbNewVersionAvailable
            // 
            lbNewVersionAvailable.Anchor = AnchorStyles.Right;
            lbNewVersionAvailable.AutoSize = true;
            lbNewVersionAvailable.Cursor = System.Windows.Forms.Cursors.Hand;
            lbNewVersionAvailable.ForeColor = System.Drawing.Color.Green;
            lbNewVersionAvailable.Location = new System.Drawing.Point(126, 1);
            lbNewVersionAvailable.Name = "lbNewVersionAvailable";
            lbNewVersionAvailable.Size = new System.Drawing.Size(111, 13);
            lbNewVersionAvailable.TabIndex = 238;
            lbNewVersionAvailable.Text = "New version available";
            // The new-version label starts hidden; its hand cursor and Click handler only matter
            // once code makes it visible.
            lbNewVersionAvailable.Visible = false;
            lbNewVersionAvailable.Click += lbNewVersionAvailable_Click;
            // 
            // chAutoUpdate
            // 
            chAutoUpdate.AutoSize = true;
            // Docked right with a 1-pixel margin, the check box ends at 185 + 147 = 332, one pixel
            // inside the 333-pixel-wide table.
            chAutoUpdate.Dock = System.Windows.Forms.DockStyle.Right;
            chAutoUpdate.Location = new System.Drawing.Point(185, 23);
            chAutoUpdate.Margin = new System.Windows.Forms.Padding(1);
            chAutoUpdate.Name = "chAutoUpdate";
            chAutoUpdate.Size = new System.Drawing.Size(147, 20);
            chAutoUpdate.TabIndex = 237;
            chAutoUpdate.Text = "Enable Automatic Update";
            chAutoUpdate.UseVisualStyleBackColor = true;
            chAutoUpdate.CheckedChanged += chAutoUpdate_CheckedChanged;
            // 
            // lbSchedulerStatus
            // 
            lbSchedulerStatus.Anchor = AnchorStyles.Left;
            lbSchedulerStatus.AutoSize = true;
            // A black link colour makes the status link read like the neighbouring plain label,
            // and TabStop lets keyboard users reach it.
            lbSchedulerStatus.LinkColor = System.Drawing.Color.Black;
            // The link starts at x 133, which is the 130-pixel first column plus its 3-pixel left
            // margin.
            lbSchedulerStatus.Location = new System.Drawing.Point(133, 18);
            lbSchedulerStatus.Name = "lbSchedulerStatus";
            lbSchedulerStatus.Size = new System.Drawing.Size(130, 13);
            lbSchedulerStatus.TabIndex = 253;
            lbSchedulerStatus.TabStop = true;
            lbSchedulerStatus.Text = "Nothing to Run Scheduler";
            // 
            // panelHiddenElements
            // 
            panelHiddenElements.Controls.Add(lbLicenseExpirationDate);
            panelHiddenElements.Controls.Add(lvTasksStatus);
            panelHiddenElements.Controls.Add(lbConfirmationDaysOf);
            panelHiddenElements.Controls.Add(label5);
            panelHiddenElements.Controls.Add(textRunIntradayTime);
            panelHiddenElements.Controls.Add(textPolygonIOLicense);
            panelHiddenElements.Controls.Add(btnConfigureEmail);
            panelHiddenElements.Location = new System.Drawing.Point(739, 45);
            panelHiddenElements.Name = "panelHiddenElements";
            panelHiddenElements.Size = new System.Drawing.Size(36, 44);
            panelHiddenElements.TabIndex = 236;
            // Hiding the panel hides all seven children with it, whatever their own Visible
            // values; several have negative locations inside the small 36 by 44 panel.
            panelHiddenElements.Visible = false;
            // 
            // lbLicenseExpirationDate
            // 
            lbLicenseExpirationDate.Anchor = AnchorStyles.Right;
            lbLicenseExpirationDate.AutoSize = true;
            lbLicenseExpirationDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lbLicenseExpirationDate.Location = new System.Drawing.Point(-43, 16);
            lbLicenseExpirationDate.Name = "lbLicenseExpirationDate";
            lbLicenseExpirationDate.Size = new System.Drawing.Size(122, 13);
            lbLicenseExpirationDate.TabIndex = 235;
            lbLicenseExpirationDate.Text = "License Expiration Date:";
            // 
            // tableLayoutPanel19
            // 
            tableLayoutPanel19.ColumnCount = 1;
            tableLayoutPanel19.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel19.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel19.Controls.Add(dgMainConfigSelector, 0, 0);
            tableLayoutPanel19.Controls.Add(tabControlUserLog, 0, 1);
            tableLayoutPanel19.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel19.Location = new System.Drawing.Point(1069, 3);
            tableLayoutPanel19.Name = "tableLayoutPanel19";
            tableLayoutPanel19.RowCount = 2;
            // The rows split the 748-pixel height as about 90.9 and 657.1 pixels: the 84-high grid
            // plus margins fills the first, and the tab control at y 93 with height 652 fills the
            // second.
            tableLayoutPanel19.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.15324F));
            tableLayoutPanel19.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 87.84676F));
            tableLayoutPanel19.Size = new System.Drawing.Size(366, 748);
            tableLayoutPanel19.TabIndex = 256;
            // 
            // tabControlUserLog
            // 
            tabControlUserLog.Controls.Add(tabPage2);
            // The Log page is added first and so gets index 0, which SelectedIndex 0 below shows
            // at start; Debug is index 1.
            tabControlUserLog.Controls.Add(tabPage3);
            tabControlUserLog.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControlUserLog.Location = new System.Drawing.Point(3, 93);
            tabControlUserLog.Name = "tabControlUserLog";
            tabControlUserLog.SelectedIndex = 0;
            tabControlUserLog.Size = new System.Drawing.Size(360, 652);
            tabControlUserLog.TabIndex = 256;
            // The handler is attached to MouseClick, so it runs once a press and release complete
            // on the tab control itself; clicks that land on controls inside a page go to those
            // controls instead.
            tabControlUserLog.MouseClick += tabControlUserLog_MouseDown;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(tabUserConfigsLog);
            tabPage2.Location = new System.Drawing.Point(4, 22);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new System.Windows.Forms.Padding(3);
            // The page is 352 by 626 at 4,22 inside the 360 by 652 tab control; the 22-pixel top
            // offset leaves room for the tab headers.
            tabPage2.Size = new System.Drawing.Size(352, 626);
            tabPage2.TabIndex = 0;
            tabPage2.Text = "Log";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabUserConfigsLog
            // 
            tabUserConfigsLog.Controls.Add(tabPage4);
            tabUserConfigsLog.Dock = System.Windows.Forms.DockStyle.Fill;
            tabUserConfigsLog.Location = new System.Drawing.Point(3, 3);
            tabUserConfigsLog.Name = "tabUserConfigsLog";
            tabUserConfigsLog.SelectedIndex = 0;
            tabUserConfigsLog.Size = new System.Drawing.Size(346, 620);
            tabUserConfigsLog.TabIndex = 252;
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(textUserLogging);
            tabPage4.Location = new System.Drawing.Point(4, 22);
            tabPage4.Name = "tabPage4";
            tabPage4.Padding = new System.Windows.Forms.Padding(3);
            tabPage4.Size = new System.Drawing.Size(338, 594);
            tabPage4.TabIndex = 0;
            tabPage4.Text = "test";
            tabPage4.UseVisualStyleBackColor = true;
            // 
            // textUserLogging
            // 
            textUserLogging.AcceptsReturn = true;
            textUserLogging.BackColor = System.Drawing.Color.White;
            textUserLogging.Dock = System.Windows.Forms.DockStyle.Fill;
            textUserLogging.Location = new System.Drawing.Point(3, 3);
            textUserLogging.Multiline = true;
            textUserLogging.Name = "textUserLogging";
            textUserLogging.ReadOnly = true;
            textUserLogging.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            textUserLogging.Size = new System.Drawing.Size(332, 588);
            textUserLogging.TabIndex = 251;
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(tableLayoutPanel20);
            tabPage3.Location = new System.Drawing.Point(4, 22);
            tabPage3.Name = "tabPage3";
            tabPage3.Padding = new System.Windows.Forms.Padding(3);
            tabPage3.Size = new System.Drawing.Size(352, 626);
            tabPage3.TabIndex = 1;
            tabPage3.Text = "Debug";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel20
            // 
            tableLayoutPanel20.ColumnCount = 1;
            tableLayoutPanel20.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel20.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            // With one column, the two inner tables stack vertically: tableLayoutPanel21 in row 0
            // and tableLayoutPanel22 in row 1.
            tableLayoutPanel20.Controls.Add(tableLayoutPanel21, 0, 0);
            tableLayoutPanel20.Controls.Add(tableLayoutPanel22, 0, 1);
            tableLayoutPanel20.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel20.Location = new System.Drawing.Point(3, 3);
            tableLayoutPanel20.Name = "tableLayoutPanel20";
        }
    }
}
