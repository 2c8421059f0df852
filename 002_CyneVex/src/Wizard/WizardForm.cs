/*
 * Runs a dialog that collects the choices for a new trading system and, on finishing, builds it
 * from a selected template. The form builds its panels and buttons itself and hands them to a
 * WizardFormHelper. The helper draws each step and raises change events, which the handlers here
 * copy into a WizardManager. That manager holds all wizard state that is not UI. The form tracks
 * only the current step, whose count depends on the manager's creation mode. On the last step,
 * Next calls the manager's BuildSystemFromTemplate and closes the dialog with OK.
 */
using CyneVex;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex.Wizard
{
    public partial class WizardForm : Form
    {
        /// <summary>
        /// Holds every user choice and builds the finished system; the helper's events are its only
        /// shown inputs.
        /// </summary>
        private readonly WizardManager manager;
        /// <summary>
        /// Draws each step into the controls handed to it in InitializeWizardUI and raises events
        /// as the user changes inputs.
        /// </summary>
        private readonly WizardFormHelper helper;
        /// <summary>
        /// Settings passed by the caller; they feed the existing-name list and the final build, and
        /// may be null.
        /// </summary>
        private readonly Settings currentSettings;

        /// <summary>
        /// Titles for the four-step guided flow, indexed by CurrentStep minus one.
        /// </summary>
        private static readonly string[] WizardStepTitles = new[]
        {
            "Create System",
            "Purpose",
            "Strategy and Direction",
            "Select Template",
        };

        private static readonly string[] WizardStepDescriptions = new[]
        {
            "How would you like to create your new trading system?",
            "What is the main purpose of your trading system?",
            "Choose the trading strategy and direction.",
            "Select a template matching your criteria.",
        };

        /// <summary>
        /// Template mode has a single step, so TotalSteps is 1 and that step is also the last.
        /// </summary>
        private static readonly string[] TemplateStepTitles = new[]
        {
            "Create a System",
        };

        private static readonly string[] TemplateStepDescriptions = new[]
        {
            "How would you like to create your new trading system?",
        };

        /// <summary>
        /// Stays null unless CreateSystem succeeds, so a caller should read it only after an OK
        /// result.
        /// </summary>
        public SystemSettings CreatedSystem { get; private set; }

        /// <summary>
        /// One-based step index that GoNext and GoBack keep between 1 and TotalSteps.
        /// </summary>
        public int CurrentStep { get; private set; } = 1;

        /// <summary>
        /// The order matters: the helper must exist before InitializeWizardUI assigns its controls
        /// and before SubscribeEventHandlers attaches to its events.
        /// </summary>
        public WizardForm(Settings settings)
        {
            currentSettings = settings;
            manager = new WizardManager();
            helper = new WizardFormHelper();

            // Builds the list of existing system names, skipping systems whose name is null or
            // empty; with null settings or no system list the helper's list is not set.
            if (currentSettings?.Systems != null)
                helper.ExistingSystemNames = currentSettings.Systems
                    .Where(s => !string.IsNullOrEmpty(s.SystemName))
                    .Select(s => s.SystemName)
                    .ToList();

            InitializeComponent();
            InitializeWizardUI();
            SubscribeEventHandlers();
        }

        /// <summary>
        /// Sets the fixed 600 by 600 dialog frame and defers the first render to the Shown event.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            Text = "New Trading System Wizard";
            ClientSize = new System.Drawing.Size(600, 600);
            MinimumSize = new System.Drawing.Size(600, 600);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Shown += WizardForm_Shown;
            ResumeLayout(false);
        }

        private void WizardForm_Shown(object sender, EventArgs e)
        {
            // Rendering waits for Shown so that the controls and event handlers from the
            // constructor are in place first.
            RenderCurrentStep();
        }

        /// <summary>
        /// Splits the 600-pixel-high client area into a header from y 0 to 100, content from 100 to
        /// 540 and a footer from 540 to 600.
        /// </summary>
        private void InitializeWizardUI()
        {
            headerPanel = new Panel { Location = new System.Drawing.Point(0, 0), Size = new System.Drawing.Size(600, 100), BackColor = System.Drawing.Color.White };
            titleLabel = new Label
            {
                Text = "New System Wizard",
                Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(45, 45, 48),
                Location = new System.Drawing.Point(20, 15),
                Size = new System.Drawing.Size(350, 30)
            };
            headerPanel.Controls.Add(titleLabel);
            descriptionLabel = new Label
            {
                Text = "Create a new trading system",
                Font = new System.Drawing.Font("Microsoft Sans Serif", 10F),
                ForeColor = System.Drawing.Color.FromArgb(100, 100, 100),
                Location = new System.Drawing.Point(25, 48),
                Size = new System.Drawing.Size(370, 25)
            };
            headerPanel.Controls.Add(descriptionLabel);
            progressLabel = new Label
            {
                Text = "Step 1 of 7",
                Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(0, 122, 204),
                Location = new System.Drawing.Point(475, 30),
                Size = new System.Drawing.Size(100, 20),
                TextAlign = System.Drawing.ContentAlignment.TopRight
            };
            headerPanel.Controls.Add(progressLabel);
            // The 1-pixel separator sits at y 79, inside the 100-pixel header rather than on its
            // lower edge.
            var headerLine = new Panel { Location = new System.Drawing.Point(0, 79), Size = new System.Drawing.Size(600, 1), BackColor = System.Drawing.Color.FromArgb(220, 220, 220) };
            headerPanel.Controls.Add(headerLine);
            Controls.Add(headerPanel);

            footerPanel = new Panel { Location = new System.Drawing.Point(0, 540), Size = new System.Drawing.Size(600, 60), BackColor = System.Drawing.SystemColors.Control };
            var footerLine = new Panel { Location = new System.Drawing.Point(0, 0), Size = new System.Drawing.Size(600, 1), BackColor = System.Drawing.Color.FromArgb(220, 220, 220) };
            footerPanel.Controls.Add(footerLine);
            cancelButton = new Button { Text = "Cancel", Location = new System.Drawing.Point(20, 15), Size = new System.Drawing.Size(85, 30), Font = new System.Drawing.Font("Microsoft Sans Serif", 9F) };
            cancelButton.Click += CancelButton_Click;
            footerPanel.Controls.Add(cancelButton);
            // Back starts disabled because the wizard opens on step 1.
            backButton = new Button { Text = "< Back", Location = new System.Drawing.Point(375, 15), Size = new System.Drawing.Size(85, 30), Font = new System.Drawing.Font("Microsoft Sans Serif", 9F), Enabled = false };
            backButton.Click += BackButton_Click;
            footerPanel.Controls.Add(backButton);
            nextButton = new Button { Text = "Next >", Location = new System.Drawing.Point(475, 15), Size = new System.Drawing.Size(100, 30), Font = new System.Drawing.Font("Microsoft Sans Serif", 9F) };
            nextButton.Click += NextButton_Click;
            footerPanel.Controls.Add(nextButton);
            Controls.Add(footerPanel);

            // AutoScroll lets a step whose controls overflow the 440-pixel height scroll instead
            // of being clipped.
            contentPanel = new Panel { Location = new System.Drawing.Point(0, 100), Size = new System.Drawing.Size(600, 440), AutoScroll = true, BackColor = System.Drawing.SystemColors.Control };
            Controls.Add(contentPanel);

            // The helper gets references to these controls rather than copies, so its changes to
            // them show on this form.
            helper.ContentPanel = contentPanel;
            helper.TitleLabel = titleLabel;
            helper.DescriptionLabel = descriptionLabel;
            helper.ProgressLabel = progressLabel;
            helper.BackButton = backButton;
            helper.NextButton = nextButton;
            helper.WarningPanel = warningPanel;
            helper.WarningLabel = warningLabel;

            // Initialize stock sets folder path
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The stock sets folder is a "Stock Sets" folder in the application's base directory,
            // so it follows wherever the program is installed.
            helper.StockSetsFolder = Path.Combine(baseDir, "Stock Sets");
            helper.TemplatesFolder = WizardManager.GetTemplatesFolder();
        }

        private void SubscribeEventHandlers()
        {
            helper.CreationModeChanged += (s, mode) => manager.CreationMode = mode;
            // Picking a template loads it at once; if loading returns null, direction and name
            // keep their earlier values and CreateSystem later refuses to finish.
            helper.TemplateSelected += (s, templateName) =>
            {
                manager.SelectedTemplateName = templateName;
                manager.SelectedTemplate = WizardManager.LoadTemplate(templateName);
                if (manager.SelectedTemplate != null)
                {
                    // Any template direction other than Long maps to Short.
                    manager.Direction = manager.SelectedTemplate.Direction == CyneVex.Indicators.Direction.Long ? WizardManager.WizardDirection.Long : WizardManager.WizardDirection.Short;
                    // Falls back to the template's own name when the template carries no usable
                    // system name, e.g. a blank or whitespace-only name.
                    manager.SystemName = !string.IsNullOrWhiteSpace(manager.SelectedTemplate.SystemName) ? manager.SelectedTemplate.SystemName : templateName;
                }
            };
            helper.PurposeChanged += (s, purpose) => manager.Purpose = purpose;
            // Changing strategy overwrites both horizon and timed exit days, so a horizon or exit
            // setting chosen before the strategy is lost.
            helper.StrategyChanged += (s, strategy) =>
            {
                manager.Strategy = strategy;
                if (strategy == WizardManager.WizardStrategy.MeanReversion)
                {
                    // Mean reversion trades are typically held for days.
                    // Force horizon to Days and set a sensible default exit window.
                    manager.Horizon       = WizardManager.WizardHorizon.Days;
                    // Mean reversion sets a five-day timed exit along with the Days horizon.
                    manager.TimedExitDays = 5;
                }
                else
                {
                    manager.Horizon       = WizardManager.WizardHorizon.Months;
                    // Every other strategy sets the Months horizon and TimedExitDays to -1.
                    manager.TimedExitDays = -1;
                }
            };
            helper.DirectionChanged += (s, direction) => manager.Direction = direction;
            helper.MarketChanged += (s, market) => manager.Market = market;
            helper.CustomStockSetChanged += (s, path) => manager.CustomStockSetPath = path;
            helper.HorizonChanged += (s, horizon) => manager.Horizon = horizon;
            helper.TimedExitDaysChanged += (s, days) => manager.TimedExitDays = days;
            helper.RiskChanged += (s, risk) => manager.Risk = risk;
            helper.SystemNameChanged += (s, name) => manager.SystemName = name;
        }

        /// <summary>
        /// Follows the creation mode through StepTitle, giving 4 in guided mode and 1 in template
        /// mode.
        /// </summary>
        public int TotalSteps => StepTitle.Length;

        /// <summary>
        /// The arrays are chosen again on each read, so switching creation mode changes the step
        /// count right away.
        /// </summary>
        public string[] StepTitle
        {
            get
            {
                if (manager.CreationMode == WizardCreationMode.Template)
                {
                    return TemplateStepTitles;
                }
                else
                {
                    return WizardStepTitles;
                }
            }
        }

        public string[] StepDescription
        {
            get
            {
                if (manager.CreationMode == WizardCreationMode.Template)
                {
                    return TemplateStepDescriptions;
                }
                else
                {
                    return WizardStepDescriptions;
                }
            }
        }

        /// <summary>
        /// Disables going back from the first step.
        /// </summary>
        public bool CanGoBack => CurrentStep > 1;

        /// <summary>
        /// Decides whether Next builds the system or advances; in template mode this is true on
        /// step 1.
        /// </summary>
        public bool IsLastStep => CurrentStep == TotalSteps;

        /// <summary>
        /// Returns true whatever the state.
        /// </summary>
        public bool CanGoNext()
        {
            return true;
        }

        /// <summary>
        /// Does nothing on the last step, so CurrentStep never goes past TotalSteps.
        /// </summary>
        public void GoNext()
        {
            if (CurrentStep < TotalSteps)
                CurrentStep++;
        }

        public void GoBack()
        {
            if (CurrentStep > 1)
                CurrentStep--;
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            if (CanGoBack)
            {
                GoBack();
                RenderCurrentStep();
            }
        }

        /// <summary>
        /// On the last step Next builds the system and does not advance; otherwise it moves forward
        /// one step and redraws.
        /// </summary>
        private void NextButton_Click(object sender, EventArgs e)
        {
            if (IsLastStep)
            {
                CreateSystem();
            }
            else
            {
                GoNext();
                RenderCurrentStep();
            }
        }

        /// <summary>
        /// Closes with Cancel and leaves CreatedSystem unset.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The helper redraws from the form's CurrentStep and step text and from the manager's
        /// stored choices.
        /// </summary>
        private void RenderCurrentStep()
        {
            helper.RenderStep(this, manager);
        }

        /// <summary>
        /// Every failure keeps the dialog open so the user can correct the input and try again.
        /// </summary>
        private void CreateSystem()
        {
            try
            {
                // A loaded template is required in both creation modes, because the system is
                // always built from a template.
                if (manager.SelectedTemplate == null)
                {
                    MessageBox.Show("Please select a template.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The build gets the caller's settings, which may be null.
                CreatedSystem = manager.BuildSystemFromTemplate(currentSettings);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // An exception from loading or building is shown to the user; DialogResult is not
                // set, so the dialog stays open.
                MessageBox.Show($"Failed to create system: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Frees the designer component container when disposing, then lets the base form release
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
