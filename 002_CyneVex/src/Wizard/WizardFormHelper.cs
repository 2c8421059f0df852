/*
 * Builds the controls for each page of a trading-system creation wizard inside a host panel and
 * reports the user's choices through events; it never stores those choices itself. The host
 * assigns the panel, label and button properties, subscribes to the events, and calls RenderStep
 * whenever the step changes. RenderStep disposes the previous page's controls, refreshes the
 * header and navigation buttons, and hands off to one page renderer. Page renderers read the
 * current choices from a WizardManager to preselect controls, and mostly attach their handlers
 * afterwards, so preselection alone raises no change event. Both template pages share one
 * selection-and-preview routine. The Next button's text and enabled state are set jointly by
 * UpdateButtons, the template list and the duplicate-name check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CyneVex.Wizard
{
    /// <summary>
    /// Helper class for WizardForm UI generation
    /// </summary>
    public class WizardFormHelper
    {
        /// <summary>
        /// Host-supplied controls that the renderers fill in. The small update methods skip any
        /// that are null, and RenderStep draws nothing when ContentPanel is null.
        /// </summary>
        public Panel ContentPanel { get; set; }
        public Label TitleLabel { get; set; }
        public Label DescriptionLabel { get; set; }
        public Label ProgressLabel { get; set; }
        public Button BackButton { get; set; }
        public Button NextButton { get; set; }
        public Panel WarningPanel { get; set; }
        public Label WarningLabel { get; set; }
        /// <summary>
        /// Replaced each time a template preview is drawn, so it always refers to the most recently
        /// rendered name box.
        /// </summary>
        public TextBox SystemNameTextBox { get; set; }
        public Panel SummaryPanel { get; set; }

        /// <summary>
        /// Copy of the host's last-step flag, taken in RenderStep before the page is drawn. The
        /// template selection UI reads it while rendering to decide whether Next needs a chosen
        /// template.
        /// </summary>
        private bool isLastStep { get; set; }

        // Settings for file path buttons
        public string StockSetsFolder { get; set; } = "";
        /// <summary>
        /// Starting path of the templates folder dialog, overwritten when the user picks a new
        /// folder.
        /// </summary>
        public string TemplatesFolder { get; set; } = "";
        /// <summary>
        /// Names the typed system name is compared against, trimmed and case-insensitively, to flag
        /// duplicates.
        /// </summary>
        public List<string> ExistingSystemNames { get; set; } = new List<string>();

        // Events
        public event EventHandler<WizardCreationMode> CreationModeChanged;
        /// <summary>
        /// These events are raised with null-conditional invocation, so an event with no subscriber
        /// is simply skipped.
        /// </summary>
        public event EventHandler<string> TemplateSelected;
        public event EventHandler<WizardManager.WizardPurpose> PurposeChanged;
        public event EventHandler<WizardManager.WizardStrategy> StrategyChanged;
        public event EventHandler<WizardManager.WizardDirection> DirectionChanged;
        public event EventHandler<WizardManager.WizardMarket> MarketChanged;
        public event EventHandler<string> CustomStockSetChanged;
        public event EventHandler<WizardManager.WizardHorizon> HorizonChanged;
        public event EventHandler<int> TimedExitDaysChanged;
        public event EventHandler<WizardManager.WizardRiskTolerance> RiskChanged;
        public event EventHandler<string> SystemNameChanged;

        // Step titles
        public string GetStepTitle(int step)
        {
            // Steps 5 and 6 share the Summary title, and any other unlisted number, including zero
            // or negative values, gives an empty string.
            switch (step)
            {
                case 1: return "Purpose";
                case 2: return "Strategy and Direction";
                case 3: return "Portfolio set";
                case 4: return "Time Horizon";
                case 5: case 6: return "Summary";
                default: return "";
            }
        }

        // Step descriptions
        public string GetStepDescription(int step)
        {
            // Uses the same numbering as GetStepTitle, so titles and descriptions for a given step
            // always match.
            switch (step)
            {
                case 1: return "What is the main purpose of your trading system?";
                case 2: return "Choose the trading strategy and direction.";
                case 3: return "Which portfolio do you want to trade?";
                case 4: return "How long do you want this system holds the positions?";
                case 5: case 6: return "Review your settings and create the system.";
                default: return "";
            }
        }

        // Update progress
        public void UpdateProgress(int current, int total)
        {
            if (ProgressLabel != null)
            {
                // For example, current 2 and total 5 gives "Step 2 of 5".
                ProgressLabel.Text = $"Step {current} of {total}";
            }
        }

        // Update title and description
        public void UpdateTitleAndDescription(string title, string description)
        {
            if (TitleLabel != null) TitleLabel.Text = title;
            if (DescriptionLabel != null) DescriptionLabel.Text = description;
        }

        // Update buttons
        public void UpdateButtons(bool canGoBack, bool isLastStep, bool nextButtonEnabled = true)
        {
            if (BackButton != null)
            {
                BackButton.Enabled = canGoBack;
            }

            if (NextButton != null)
            {
                // On the last step the caller decides whether Next is enabled. On every other step
                // Next is forced back to enabled, which undoes an earlier disable from an empty
                // template list or a duplicate name.
                NextButton.Text = isLastStep ? "Create System" : "Next >";
                // Only override enabled state for the last step
                NextButton.Enabled = isLastStep ? nextButtonEnabled : true;
            }
        }

        // Re-render step
        public void RenderStep(WizardForm form, WizardManager manager)
        {
            // Without a content panel the header and buttons are not refreshed either.
            if (ContentPanel == null) return;

            // Layout is suspended so the many control additions below cause a single layout pass
            // at ResumeLayout.
            ContentPanel.SuspendLayout();
            // The children are copied to a list first because disposing a control detaches it from
            // its parent and would change the collection being enumerated. Disposing also fires
            // the Disposed hooks that release the tooltips.
            var oldControls = new List<Control>();
            foreach (Control c in ContentPanel.Controls) oldControls.Add(c);
            ContentPanel.Controls.Clear();
            foreach (var c in oldControls) c.Dispose();

            UpdateProgress(form.CurrentStep, form.TotalSteps);
            // StepTitle and StepDescription are indexed from zero, so CurrentStep must be at least
            // 1 and no greater than their length.
            UpdateTitleAndDescription(form.StepTitle[form.CurrentStep - 1], form.StepDescription[form.CurrentStep - 1]);
            // Cached before rendering because RenderTemplateSelectionUI reads it during this same
            // call.
            isLastStep = form.IsLastStep;
            UpdateButtons(form.CanGoBack, form.IsLastStep);

            // Step 1 is the choice between the guided wizard and a template; every later step goes
            // through RenderWizardStep.
            if (form.CurrentStep == 1)
            {
                RenderCreationModeStep(manager);
            }
            else
            {
                RenderWizardStep(form.CurrentStep, manager);
            }

            ContentPanel.ResumeLayout(true);
        }

        private void RenderWizardStep(int step, WizardManager manager)
        {
            // Step 2 shows purpose, step 3 strategy and direction, and step 4 the filtered
            // template browser. Any other step leaves the content panel empty.
            switch (step)
            {
                case 2: RenderPurposeStepContent(manager); break;
                case 3: RenderStrategyAndDirectionStepContent(manager); break;
                case 4: RenderSummaryStepContent(manager); break;
            }
        }

        // Creation mode step (inline template panel when Template is selected)
        private Panel templateInlinePanel;

        private void RenderCreationModeStep(WizardManager manager)
        {
            // The mode options start 30 px from the top of the content panel.
            int yPos = TRACKBAR_LABEL_HEIGHT;

            // Both mode radio buttons live in this one panel, so they form a single exclusive
            // group apart from the template panel's controls.
            Panel optionsPanel = new Panel
            {
                Location = new Point(0, yPos),
                Size = new Size(600, 130)
            };
            ContentPanel.Controls.Add(optionsPanel);

            int optY = 0;
            RadioButton rbWizard = CreateRadioButton("Create with Wizard",
                "Create a trading system step by step using the guided wizard",
                manager.CreationMode == WizardCreationMode.Wizard, true, optY);
            optionsPanel.Controls.Add(rbWizard);
            // The second option sits at 0 + 50 + 10 = 60.
            optY += 50 + RADIO_BUTTON_SPACING;

            RadioButton rbTemplate = CreateRadioButton("Use a template...",
                "Choose a pre-configured system from a library of templates",
                manager.CreationMode == WizardCreationMode.Template, true, optY);
            optionsPanel.Controls.Add(rbTemplate);

            // The template panel therefore starts at 30 + 130 = 160.
            yPos += optionsPanel.Height;

            // Inline template panel — shown below radio buttons only in Template mode
            templateInlinePanel = new Panel
            {
                Location = new Point(0, yPos),
                Size = new Size(ContentPanel.Width, 500),
                Visible = manager.CreationMode == WizardCreationMode.Template
            };
            ContentPanel.Controls.Add(templateInlinePanel);

            // The template list is built even while the panel is hidden, so switching to Template
            // mode only toggles visibility.
            RenderTemplateInlineContent(manager);

            // Handlers are attached after the initial Checked values are set, so preselection
            // raises no CreationModeChanged. In a radio group both the newly checked and the newly
            // unchecked button fire CheckedChanged, and the Checked test ignores the latter.
            rbWizard.CheckedChanged += (s, e) =>
            {
                if (rbWizard.Checked)
                {
                    CreationModeChanged?.Invoke(this, WizardCreationMode.Wizard);
                    templateInlinePanel.Visible = false;
                    // Leaving template mode restores the normal navigation label and re-enables
                    // Next.
                    NextButton.Text = "Next >";
                    NextButton.Enabled = true;
                }
            };

            rbTemplate.CheckedChanged += (s, e) =>
            {
                if (rbTemplate.Checked)
                {
                    CreationModeChanged?.Invoke(this, WizardCreationMode.Template);
                    templateInlinePanel.Visible = true;
                    NextButton.Text = "Create System";
                    // With no templates available there is nothing to create, so Next stays
                    // disabled.
                    if (WizardManager.GetAvailableTemplateNames().Count == 0) NextButton.Enabled = false;
                }
            };

            // No event fired for the initial state, so the template-mode label is applied here
            // directly.
            if (manager.CreationMode == WizardCreationMode.Template) NextButton.Text = "Create System";
        }

        // Inline template panel for Step 1 using the same layout as the summary step
        private void RenderTemplateInlineContent(WizardManager manager)
        {
            // On step 1 show all templates
            var namesStep1 = WizardManager.GetAvailableTemplateNames();
            // The reload delegate rescans every template without filtering, matching the initial
            // list on this page.
            RenderTemplateSelectionUI(templateInlinePanel, manager, namesStep1, showFolderPicker: true, reloadTemplateNames: () => WizardManager.GetAvailableTemplateNames());
        }

        // Shared rendering for template selection and preview
        private void RenderTemplateSelectionUI(Panel targetPanel, WizardManager manager, List<string> templateNames, bool showFolderPicker, Func<List<string>> reloadTemplateNames = null)
        {
            // Everything is positioned with a running vertical offset: the heading at 10 and the
            // combo at 38.
            int yPos = 10;

            Label lblSelectTemplate = new Label
            {
                Text = "Select a template:",
                Location = new Point(25, yPos),
                Size = new Size(550, 25),
                Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold)
            };
            targetPanel.Controls.Add(lblSelectTemplate);
            yPos += 28;

            int folderBtnSize = 28;
            int folderBtnGap = 6;
            // With the folder picker, 550 - 28 - 6 = 516, so combo, gap and button together still
            // span 550 px.
            int comboWidth = showFolderPicker ? 550 - folderBtnSize - folderBtnGap : 550;

            ComboBox comboTemplate = new ComboBox
            {
                Location = new Point(25, yPos),
                Size = new Size(comboWidth, 28),
                Font = new Font("Microsoft Sans Serif", 10),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // The combo starts without a selection, so no preview is drawn until the user or the
            // folder reload picks one.
            foreach (var t in templateNames) comboTemplate.Items.Add(t);
            targetPanel.Controls.Add(comboTemplate);

            // An empty list hides the combo, shows the message in its place and disables Next.
            if (templateNames.Count == 0)
            {
                comboTemplate.Visible = false;
                Label lblEmpty = new Label
                {
                    Text = "No templates found matching your selected strategy and direction.\nPlease go back and adjust your criteria, or use a different templates folder.",
                    Location = new Point(25, yPos),
                    Size = new Size(550, 45),
                    Font = new Font("Microsoft Sans Serif", 9.5f),
                    ForeColor = Color.FromArgb(180, 0, 0)
                };
                targetPanel.Controls.Add(lblEmpty);
                if (NextButton != null) NextButton.Enabled = false;
            }

            if (showFolderPicker)
            {
                // The button sits just right of the combo, at x = 25 + 516 + 6 = 547.
                PictureBox folderBtn = new PictureBox
                {
                    Image = CyneVex.Properties.Resources._000550_folder_document_import,
                    Location = new Point(25 + comboWidth + folderBtnGap, yPos),
                    Size = new Size(folderBtnSize, folderBtnSize),
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Cursor = Cursors.Hand,
                    BackColor = Color.Transparent
                };
                // The tooltip is tied to the button's lifetime through the Disposed handler, so
                // re-rendering the page releases it.
                var tip = new ToolTip();
                tip.SetToolTip(folderBtn, "Choose Templates Folder");
                folderBtn.Disposed += (s, e) => tip.Dispose();
                folderBtn.Click += (s, e) =>
                {
                    using (var dlg = new FolderBrowserDialog())
                    {
                        dlg.Description = "Select templates folder";
                        // The dialog opens at the current templates folder.
                        dlg.SelectedPath = TemplatesFolder;
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            // The chosen folder is persisted through WizardManager and mirrored in
                            // TemplatesFolder. The list is then rebuilt from reloadTemplateNames
                            // when one was given, otherwise from the unfiltered template list.
                            WizardManager.SaveTemplatesFolder(dlg.SelectedPath);
                            TemplatesFolder = dlg.SelectedPath;

                            comboTemplate.Items.Clear();
                            var names = reloadTemplateNames != null ? reloadTemplateNames() : WizardManager.GetAvailableTemplateNames();
                            foreach (var t in names) comboTemplate.Items.Add(t);
                            // Selecting index 0 raises SelectedIndexChanged, which draws the
                            // preview of the first template.
                            if (names.Count > 0) comboTemplate.SelectedIndex = 0;
                            else if (NextButton != null) NextButton.Enabled = false;
                        }
                    }
                };
                targetPanel.Controls.Add(folderBtn);
            }

            yPos += 40;

            // On the last step, enable "Create System" only when a template is selected
            UpdateButtons(BackButton != null && BackButton.Enabled, isLastStep, isLastStep && (comboTemplate.SelectedItem != null));

            // Because the combo has no selection yet, the UpdateButtons call just before this
            // leaves Next disabled on the last step. It becomes enabled through the name check
            // inside the preview once a template loads. Clearing the selection instead resets Next
            // to "Next >" and enabled.
            comboTemplate.SelectedIndexChanged += (s, e) =>
            {
                if (comboTemplate.SelectedItem != null)
                {
                    string name = comboTemplate.SelectedItem.ToString();
                    TemplateSelected?.Invoke(this, name);

                    // If the template cannot be loaded (null), the previous preview stays on
                    // screen.
                    SystemSettings template = WizardManager.LoadTemplate(name);
                    if (template != null)
                    {
                        // Tagged preview controls are gathered first and removed afterwards, since
                        // removing while enumerating Controls would alter the collection. Only
                        // top-level controls carry the tag; the name box and row labels go away
                        // with their parent panels.
                        List<Control> toRemove = new List<Control>();
                        foreach (Control c in targetPanel.Controls)
                        {
                            if (c.Tag != null && c.Tag.ToString() == "TemplateSummaryItem")
                            {
                                toRemove.Add(c);
                            }
                        }

                        foreach (var c in toRemove)
                        {
                            targetPanel.Controls.Remove(c);
                            c.Dispose();
                        }

                        // The preview starts 15 px below the combo's actual bottom edge.
                        int summaryYPos = comboTemplate.Bottom + 15;
                        RenderTemplateSummary(targetPanel, template, manager.SystemName, ref summaryYPos);
                    }
                }
                else
                {
                    // No template selected: reset the buttons
                    UpdateButtons(BackButton != null && BackButton.Enabled, false, true);
                }
            };
        }

        private void RenderTemplateSummary(Panel targetPanel, SystemSettings template, string systemName, ref int yPos)
        {
            // Every top-level control here is tagged TemplateSummaryItem so the next selection can
            // remove the whole preview. yPos advances by reference as rows are added.
            Label lblSystemName = new Label
            {
                Text = "System Name:",
                Location = new Point(25, yPos),
                Size = new Size(120, 25),
                Font = new Font("Microsoft Sans Serif", 10),
                Tag = "TemplateSummaryItem"
            };
            targetPanel.Controls.Add(lblSystemName);
            yPos += 28;

            // A borderless text box docked inside a panel with 1 px padding lets the panel's
            // background act as the border, which ValidateSystemName turns red for duplicates.
            systemNameBorderPanel = new Panel
            {
                Location = new Point(25, yPos),
                Size = new Size(550, 25),
                Padding = new Padding(1),
                BackColor = SystemColors.ControlDark,
                Tag = "TemplateSummaryItem"
            };
            // Pre-filled with the manager's current name. Each edit reports the new text and
            // re-runs the duplicate check.
            SystemNameTextBox = new TextBox
            {
                Text = systemName,
                Font = new Font("Microsoft Sans Serif", 10),
                BorderStyle = BorderStyle.None,
                Dock = DockStyle.Fill,
                Tag = "TemplateSummaryItem"
            };
            SystemNameTextBox.TextChanged += (s, e) =>
            {
                SystemNameChanged?.Invoke(this, SystemNameTextBox.Text);
                ValidateSystemName(SystemNameTextBox.Text);
            };
            systemNameBorderPanel.Controls.Add(SystemNameTextBox);
            targetPanel.Controls.Add(systemNameBorderPanel);

            // Placed at yPos + 27, just under the 25 px name box, and hidden until a duplicate is
            // found.
            duplicateWarningLabel = new Label
            {
                Text = "A system with this name already exists.",
                Location = new Point(25, yPos + 27),
                Size = new Size(550, 16),
                Font = new Font("Microsoft Sans Serif", 8.25f),
                ForeColor = Color.Red,
                Visible = false,
                Tag = "TemplateSummaryItem"
            };
            targetPanel.Controls.Add(duplicateWarningLabel);
            // Validated immediately, with null treated as empty, so a pre-filled duplicate is
            // flagged at once. This call also sets Next's enabled state.
            ValidateSystemName(systemName ?? "");

            yPos += 40;

            Label lblSpecsHeader = new Label
            {
                Text = "System Specifications:",
                Location = new Point(25, yPos),
                Size = new Size(250, 25),
                Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold),
                Tag = "TemplateSummaryItem"
            };
            targetPanel.Controls.Add(lblSpecsHeader);
            yPos += 30;

            // Any direction other than Long is shown as Short.
            string dirDisplay = template.Direction == CyneVex.Indicators.Direction.Long ? "Long" : "Short";
            AddTemplateSummaryItem(targetPanel, "Direction", dirDisplay, ref yPos);

            AddTemplateSummaryItem(targetPanel, "Stock Set", template.SystemSetPath ?? "N/A", ref yPos);

            string entryOrderDisplay = "N/A";
            // A property named X with value 2 shows as "X (2%)". A value of 0 drops the suffix,
            // and a missing entry order shows N/A.
            if (template.EntryOrderType != null)
            {
                entryOrderDisplay = template.EntryOrderType.PropertyName +
                    (template.EntryOrderType.PropertyValue != 0 ? $" ({template.EntryOrderType.PropertyValue}%)" : "");
            }
            AddTemplateSummaryItem(targetPanel, "Entry Order", entryOrderDisplay, ref yPos);

            string exitOrderDisplay = "N/A";
            if (template.ExitOrderType != null)
            {
                exitOrderDisplay = template.ExitOrderType.PropertyName;
            }
            AddTemplateSummaryItem(targetPanel, "Exit Order", exitOrderDisplay, ref yPos);

            AddTemplateSummaryItem(targetPanel, "Stop Type", template.StopType.ToString(), ref yPos);

            string equityDisplay = "N/A";
            if (template.EquityManagerIndicators != null)
            {
                equityDisplay = template.EquityManagerIndicators.EquityType ?? "N/A";
            }
            AddTemplateSummaryItem(targetPanel, "Sizing Method", equityDisplay, ref yPos);

            // Missing indicator lists are counted as 0 rather than left out.
            int entryCount = template.EntryIndicators != null ? template.EntryIndicators.Count : 0;
            int exitCount = template.ExitIndicators != null ? template.ExitIndicators.Count : 0;
            int stopCount = template.StopIndicators != null ? template.StopIndicators.Count : 0;
            int rankCount = template.RankingIndicators != null ? template.RankingIndicators.Count : 0;

            AddTemplateSummaryItem(targetPanel, "Entry Indicators", entryCount.ToString(), ref yPos);
            AddTemplateSummaryItem(targetPanel, "Exit Indicators", exitCount.ToString(), ref yPos);
            AddTemplateSummaryItem(targetPanel, "Stop Indicators", stopCount.ToString(), ref yPos);
            AddTemplateSummaryItem(targetPanel, "Ranking Indicators", rankCount.ToString(), ref yPos);
        }

        private void AddTemplateSummaryItem(Panel targetPanel, string label, string value, ref int yPos)
        {
            // Each row is 24 px tall and the offset advances by 26, leaving a 2 px gap. Labels use
            // a 140 px column and values start at 145.
            Panel itemPanel = new Panel
            {
                Location = new Point(25, yPos),
                Size = new Size(550, 24),
                Tag = "TemplateSummaryItem"
            };

            Label lblItemLabel = new Label
            {
                Text = label + ":",
                Location = new Point(0, 0),
                Size = new Size(140, 24),
                Font = new Font("Microsoft Sans Serif", 9),
                ForeColor = SystemColors.GrayText
            };
            itemPanel.Controls.Add(lblItemLabel);

            Label lblItemValue = new Label
            {
                Text = value,
                Location = new Point(145, 0),
                Size = new Size(300, 24),
                Font = new Font("Microsoft Sans Serif", 9, FontStyle.Bold)
            };
            itemPanel.Controls.Add(lblItemValue);

            targetPanel.Controls.Add(itemPanel);
            yPos += 26;
        }

        // Purpose step
        private void RenderPurposeStepContent(WizardManager manager)
        {
            // Profit sits at 20 and the hedge option at 20 + 60 = 80. Both are added straight to
            // ContentPanel, so they form one group.
            int yPos = 20;

            RadioButton rbProfit = CreateRadioButton("Generate Profit",
                "Create a trading system designed to generate returns",
                manager.Purpose == WizardManager.WizardPurpose.Profit, true, yPos);
            rbProfit.CheckedChanged += (s, e) => {
                if (rbProfit.Checked) PurposeChanged?.Invoke(this, WizardManager.WizardPurpose.Profit);
            };
            ContentPanel.Controls.Add(rbProfit);
            yPos += 50 + RADIO_BUTTON_SPACING;

            // Shown disabled, unchecked and without a handler, so Profit is the only purpose this
            // page can report.
            RadioButton rbHedge = CreateRadioButton("Hedge Portfolio (Coming Soon)",
                "Build a system to hedge specific market risk",
                false, false, yPos);
            ContentPanel.Controls.Add(rbHedge);
        }

        // Strategy and Direction step
        private void RenderStrategyAndDirectionStepContent(WizardManager manager)
        {
            int yPos = 10;

            Label lblStrategyHeader = new Label
            {
                Text = "Strategy:",
                Location = new Point(25, yPos),
                Size = new Size(100, 25),
                Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold)
            };
            ContentPanel.Controls.Add(lblStrategyHeader);
            yPos += 28;

            // Strategy and direction each get their own panel because WinForms makes radio buttons
            // exclusive per container. In a shared container, choosing a strategy would uncheck
            // the direction.
            Panel strategyPanel = new Panel
            {
                Location = new Point(0, yPos),
                Size = new Size(600, 35 + 35)
            };
            ContentPanel.Controls.Add(strategyPanel);

            RadioButton rbTrend = new RadioButton
            {
                Text = "Trend Following",
                Checked = manager.Strategy == WizardManager.WizardStrategy.TrendFollowing,
                Location = new Point(25, 0),
                Size = new Size(550, 30),
                Font = new Font("Microsoft Sans Serif", 10)
            };
            rbTrend.CheckedChanged += (s, e) => {
                if (rbTrend.Checked) StrategyChanged?.Invoke(this, WizardManager.WizardStrategy.TrendFollowing);
            };
            strategyPanel.Controls.Add(rbTrend);

            RadioButton rbMeanRev = new RadioButton
            {
                Text = "Mean Reversion",
                Checked = manager.Strategy == WizardManager.WizardStrategy.MeanReversion,
                Location = new Point(25, 35),
                Size = new Size(550, 30),
                Font = new Font("Microsoft Sans Serif", 10)
            };
            rbMeanRev.CheckedChanged += (s, e) => {
                if (rbMeanRev.Checked) StrategyChanged?.Invoke(this, WizardManager.WizardStrategy.MeanReversion);
            };
            strategyPanel.Controls.Add(rbMeanRev);

            // Two 35 px rows plus a 15 px gap move the offset from 38 to 123 for the direction
            // heading.
            yPos += 35 + 35 + 15;

            Label lblDirectionHeader = new Label
            {
                Text = "Direction:",
                Location = new Point(25, yPos),
                Size = new Size(100, 25),
                Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold)
            };
            ContentPanel.Controls.Add(lblDirectionHeader);
            yPos += 28;

            Panel directionPanel = new Panel
            {
                Location = new Point(0, yPos),
                Size = new Size(600, 35 + 35)
            };
            ContentPanel.Controls.Add(directionPanel);

            RadioButton rbLong = new RadioButton
            {
                Text = "Long - Buy stocks expecting them to rise",
                Checked = manager.Direction == WizardManager.WizardDirection.Long,
                Location = new Point(25, 0),
                Size = new Size(550, 30),
                Font = new Font("Microsoft Sans Serif", 10)
            };
            rbLong.CheckedChanged += (s, e) => {
                if (rbLong.Checked) DirectionChanged?.Invoke(this, WizardManager.WizardDirection.Long);
            };
            directionPanel.Controls.Add(rbLong);

            RadioButton rbShort = new RadioButton
            {
                Text = "Short - Sell stocks expecting them to fall",
                Checked = manager.Direction == WizardManager.WizardDirection.Short,
                Enabled = true,
                Location = new Point(25, 35),
                Size = new Size(550, 30),
                Font = new Font("Microsoft Sans Serif", 10)
            };
            rbShort.CheckedChanged += (s, e) => {
                if (rbShort.Checked) DirectionChanged?.Invoke(this, WizardManager.WizardDirection.Short);
            };
            directionPanel.Controls.Add(rbShort);
        }

        // Market step
        private void RenderMarketStepContent(WizardManager manager)
        {
            int yPos = 20;

            Label lblMarketHeader = new Label
            {
                Text = "Select a portfolio:",
                Location = new Point(25, yPos),
                Size = new Size(550, 25),
                Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold)
            };
            ContentPanel.Controls.Add(lblMarketHeader);
            yPos += 30;

            // The enum's value order defines the combo's item order, so a combo index maps
            // straight back to a market through this array.
            var markets = (WizardManager.WizardMarket[])Enum.GetValues(typeof(WizardManager.WizardMarket));

            ComboBox comboMarket = new ComboBox
            {
                Location = new Point(25, yPos),
                Size = new Size(550, 28),
                Font = new Font("Microsoft Sans Serif", 10),
                DropDownStyle = ComboBoxStyle.DropDownList
            };

            foreach (var m in markets)
            {
                comboMarket.Items.Add(GetMarketDisplayName(m));
            }

            // When the current market is not found, IndexOf returns -1 and the combo is left
            // without a selection.
            int selectedIndex = Array.IndexOf(markets, manager.Market);
            if (selectedIndex >= 0) comboMarket.SelectedIndex = selectedIndex;

            // Attached after preselection, so only user changes raise MarketChanged.
            comboMarket.SelectedIndexChanged += (s, e) =>
            {
                if (comboMarket.SelectedIndex >= 0 && comboMarket.SelectedIndex < markets.Length)
                {
                    MarketChanged?.Invoke(this, markets[comboMarket.SelectedIndex]);
                }
            };
            ContentPanel.Controls.Add(comboMarket);
        }

        // Horizon step
        private void RenderHorizonStepContent(WizardManager manager)
        {
            int yPos = 20;

            // Auto-correct legacy values to the new 2-option set
            var currentHorizon = manager.Horizon;
            // Any horizon other than Day or Days is treated as Days.
            if (currentHorizon != WizardManager.WizardHorizon.Day && currentHorizon != WizardManager.WizardHorizon.Days)
                currentHorizon = WizardManager.WizardHorizon.Days;

            Panel horizonPanel = new Panel
            {
                Location = new Point(0, yPos),
                Size = new Size(600, 130)
            };
            ContentPanel.Controls.Add(horizonPanel);

            int horizonYPos = 0;
            RadioButton rbDay = CreateRadioButton("Day Trading",
                "Enter and exit positions within the same trading day",
                currentHorizon == WizardManager.WizardHorizon.Day, true, horizonYPos);
            horizonPanel.Controls.Add(rbDay);
            horizonYPos += 50 + RADIO_BUTTON_SPACING;

            RadioButton rbSwing = CreateRadioButton("Swing Trading",
                "Hold positions for 1 to 10 trading days",
                currentHorizon == WizardManager.WizardHorizon.Days, true, horizonYPos);
            horizonPanel.Controls.Add(rbSwing);
            // The timed-exit row lands at 20 + 130 + 10 = 160.
            yPos += horizonPanel.Height + RADIO_BUTTON_SPACING;

            Label lblTimedExit = new Label
            {
                Text = "Timed Exit Stop (days):",
                Location = new Point(25, yPos),
                Size = new Size(200, 25),
                Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold),
                Visible = currentHorizon == WizardManager.WizardHorizon.Days
            };
            ContentPanel.Controls.Add(lblTimedExit);

            ComboBox comboTimedExit = new ComboBox
            {
                Location = new Point(235, yPos),
                Size = new Size(80, 28),
                Font = new Font("Microsoft Sans Serif", 10),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Visible = currentHorizon == WizardManager.WizardHorizon.Days
            };
            ContentPanel.Controls.Add(comboTimedExit);

            // Fills the combo and reports the resulting days once, before the combo's own handler
            // is attached.
            UpdateTimedExitCombo(comboTimedExit, currentHorizon, manager.TimedExitDays);

            comboTimedExit.SelectedIndexChanged += (s, e) =>
            {
                // Skips an empty selection and the N/A placeholder. Real items are boxed ints, so
                // the cast below holds.
                if (comboTimedExit.SelectedItem != null && comboTimedExit.SelectedItem.ToString() != "N/A")
                {
                    int val = (int)comboTimedExit.SelectedItem;
                    TimedExitDaysChanged?.Invoke(this, val);
                }
            };

            // The possibly corrected horizon is reported right away, so the manager matches the
            // selection shown.
            HorizonChanged?.Invoke(this, currentHorizon);

            rbDay.CheckedChanged += (s, e) =>
            {
                if (rbDay.Checked)
                {
                    HorizonChanged?.Invoke(this, WizardManager.WizardHorizon.Day);
                    lblTimedExit.Visible = false;
                    comboTimedExit.Visible = false;
                    // Day trading collapses the hidden combo to a single 0 and reports 0 days.
                    UpdateTimedExitCombo(comboTimedExit, WizardManager.WizardHorizon.Day, 0);
                }
            };

            rbSwing.CheckedChanged += (s, e) =>
            {
                if (rbSwing.Checked)
                {
                    HorizonChanged?.Invoke(this, WizardManager.WizardHorizon.Days);
                    lblTimedExit.Visible = true;
                    comboTimedExit.Visible = true;
                    // Swing trading rebuilds the 1 to 10 list from the manager's current value.
                    UpdateTimedExitCombo(comboTimedExit, WizardManager.WizardHorizon.Days, manager.TimedExitDays);
                }
            };
        }

        private void UpdateTimedExitCombo(ComboBox combo, WizardManager.WizardHorizon horizon, int currentValue)
        {
            // Items are rebuilt on every call, and each branch explicitly reports the resulting
            // value.
            combo.Items.Clear();
            switch (horizon)
            {
                case WizardManager.WizardHorizon.Day:
                    combo.Enabled = true;
                    combo.Items.Add(0);
                    combo.SelectedIndex = 0;
                    TimedExitDaysChanged?.Invoke(this, 0);
                    break;
                case WizardManager.WizardHorizon.Days:
                    combo.Enabled = true;
                    for (int i = 1; i <= 10; i++)
                    {
                        combo.Items.Add(i);
                    }
                    // currentValue is 1-indexed (1-10); clamp to valid range, default to 5
                    int idx = (currentValue >= 1 && currentValue <= 10) ? currentValue - 1 : 4;
                    // For example, a current value of 3 selects index 2 and reports 3 days, while
                    // 0 or 12 falls back to index 4 and reports 5 days.
                    combo.SelectedIndex = idx;
                    TimedExitDaysChanged?.Invoke(this, (int)combo.SelectedItem);
                    break;
                // Any other horizon disables the combo, shows N/A and reports -1.
                default:
                    combo.Enabled = false;
                    combo.Items.Add("N/A");
                    combo.SelectedIndex = 0;
                    TimedExitDaysChanged?.Invoke(this, -1);
                    break;
            }
        }

        // Risk step
        private void RenderRiskStepContent(WizardManager manager)
        {
            int yPos = 20;

            Label lblRisk = new Label
            {
                Text = GetRiskDisplayName(manager.Risk),
                Location = new Point(25, yPos),
                Size = new Size(550, 30),
                Font = new Font("Microsoft Sans Serif", 12, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter
            };
            ContentPanel.Controls.Add(lblRisk);
            yPos += 45;

            // The initializer assigns Minimum and Maximum before Value. TrackBar throws
            // ArgumentOutOfRangeException when Value falls outside 0 to 2.
            TrackBar trackBar = new TrackBar
            {
                Minimum = 0,
                Maximum = 2,
                Value = (int)manager.Risk,
                TickFrequency = 1,
                LargeChange = 1,
                SmallChange = 1,
                Location = new Point(25, yPos),
                Size = new Size(510, 45),
                TickStyle = TickStyle.Both
            };
            trackBar.ValueChanged += (s, e) => {
                // The position is cast straight to the enum, so positions 0, 1 and 2 map to the
                // members with those underlying values.
                var val = (WizardManager.WizardRiskTolerance)trackBar.Value;
                lblRisk.Text = GetRiskDisplayName(val);
                RiskChanged?.Invoke(this, val);
            };
            ContentPanel.Controls.Add(trackBar);
            yPos += 45 + 10;

            // Three equal percentage columns spread the level names across the 510 px width under
            // the trackbar.
            TableLayoutPanel labelsPanel = new TableLayoutPanel
            {
                Location = new Point(25, yPos),
                Size = new Size(510, 30),
                ColumnCount = 3,
                RowCount = 1
            };
            labelsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            labelsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            labelsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));

            string[] names = { "Conservative", "Moderate", "Aggressive" };
            for (int i = 0; i < names.Length; i++)
            {
                Label lblItem = new Label
                {
                    Text = names[i],
                    TextAlign = ContentAlignment.MiddleCenter,
                    Dock = DockStyle.Fill,
                    Font = new Font("Microsoft Sans Serif", 9)
                };
                labelsPanel.Controls.Add(lblItem, i, 0);
            }
            ContentPanel.Controls.Add(labelsPanel);
        }

        // Summary step: template browser filtered by strategy and direction
        private void RenderSummaryStepContent(WizardManager manager)
        {
            // Only templates matching the chosen strategy and direction are offered, with no
            // folder picker. Because the UI is drawn straight into ContentPanel, preview cleanup
            // scans ContentPanel.
            var names = WizardManager.GetFilteredTemplates(manager.Strategy, manager.Direction);
            RenderTemplateSelectionUI(ContentPanel, manager, names, showFolderPicker: false);
        }

        // System name validation
        private Panel systemNameBorderPanel;
        /// <summary>
        /// Hold the controls from the most recent preview and are replaced on each render. They
        /// stay null until the first preview, which the null checks below allow for.
        /// </summary>
        private Label duplicateWarningLabel;
        private void ValidateSystemName(string name)
        {
            // A blank name is never a duplicate. Otherwise the trimmed name is compared ignoring
            // case, so "Alpha " matches an existing "alpha".
            bool isDuplicate = !string.IsNullOrWhiteSpace(name) &&
                ExistingSystemNames != null &&
                System.Linq.Enumerable.Any(ExistingSystemNames, n => n.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase));

            if (systemNameBorderPanel != null)
                systemNameBorderPanel.BackColor = isDuplicate ? Color.Red : SystemColors.ControlDark;

            if (duplicateWarningLabel != null)
                duplicateWarningLabel.Visible = isDuplicate;

            // Next's enabled state follows the duplicate check alone, so a unique name re-enables
            // Next whatever disabled it before.
            if (NextButton != null)
                NextButton.Enabled = !isDuplicate;
        }

        // Helper methods for controls
        private RadioButton CreateRadioButton(string title, string description, bool isChecked, bool isEnabled, int yPos)
        {
            // AutoSize is off so every option stays 550 by 50, which keeps the 50 + spacing
            // offsets used by callers valid. Disabled options are drawn italic and grey.
            RadioButton rb = new RadioButton
            {
                Text = title,
                Checked = isChecked,
                Enabled = isEnabled,
                Location = new Point(25, yPos),
                Size = new Size(550, 50),
                Font = new Font("Microsoft Sans Serif", 11, (isEnabled ? FontStyle.Regular : FontStyle.Italic)),
                ForeColor = isEnabled ? SystemColors.ControlText : SystemColors.GrayText,
                AutoSize = false
            };

            // A tooltip is created only for a non-empty description and is disposed together with
            // its button.
            if (!string.IsNullOrEmpty(description))
            {
                var toolTip = new ToolTip();
                toolTip.SetToolTip(rb, description);
                rb.Disposed += (s, e) => toolTip.Dispose();
            }

            return rb;
        }

        public static string GetRiskDisplayName(WizardManager.WizardRiskTolerance risk)
        {
            // Unknown values fall back to the enum member's name.
            switch (risk)
            {
                case WizardManager.WizardRiskTolerance.Conservative: return "Conservative (Lower risk, smaller positions)";
                case WizardManager.WizardRiskTolerance.Moderate: return "Moderate (Balanced risk/reward)";
                case WizardManager.WizardRiskTolerance.Aggressive: return "Aggressive (Higher risk, larger positions)";
                default: return risk.ToString();
            }
        }

        public static string GetMarketDisplayName(WizardManager.WizardMarket market, string customPath = "")
        {
            // Markets without a listed label fall back to the enum member's name.
            switch (market)
            {
                case WizardManager.WizardMarket.NASDAQ100: return "NASDAQ 100";
                case WizardManager.WizardMarket.SP100: return "S&P 100";
                case WizardManager.WizardMarket.SP500: return "S&P 500";
                case WizardManager.WizardMarket.SP400MC: return "S&P 400 MidCap";
                case WizardManager.WizardMarket.BIOTECH: return "Biotech";
                case WizardManager.WizardMarket.Russell1000: return "Russell 1000";
                case WizardManager.WizardMarket.Russell2000: return "Russell 2000";
                case WizardManager.WizardMarket.Russell3000: return "Russell 3000";
                case WizardManager.WizardMarket.AllUSHealthcare: return "All US Healthcare";
                case WizardManager.WizardMarket.AllUSEnergy: return "All US Energy";
                case WizardManager.WizardMarket.AllUSConsumerStaples: return "All US Consumer Staples";
                case WizardManager.WizardMarket.AllUSUtilities: return "All US Utilities";
                case WizardManager.WizardMarket.AllUSFinancials: return "All US Financials";
                case WizardManager.WizardMarket.AllUSConsumerDiscretionary: return "All US Consumer Discretionary";
                case WizardManager.WizardMarket.AllUSIndustrials: return "All US Industrials";
                case WizardManager.WizardMarket.AllUSInformationTechnology: return "All US Information Technology";
                case WizardManager.WizardMarket.AllUSMaterials: return "All US Materials";
                case WizardManager.WizardMarket.AllUSRealEstate: return "All US Real Estate";
                case WizardManager.WizardMarket.AllUSCommunicationsServices: return "All US Communications Services";
                case WizardManager.WizardMarket.AllUSStockSet: return "All US Stock Set (1993)";
                default: return market.ToString();
            }
        }

        private const int RADIO_BUTTON_HEIGHT = 50;
        /// <summary>
        /// Added to the 50 px option height to space stacked radio buttons 60 px apart.
        /// </summary>
        private const int RADIO_BUTTON_SPACING = 10;
        /// <summary>
        /// Used as the top offset of the mode options on step 1.
        /// </summary>
        private const int TRACKBAR_LABEL_HEIGHT = 30;
        private const int CONTENT_PADDING = 25;
        private const int CONTROL_WIDTH = 550;
    }
}
