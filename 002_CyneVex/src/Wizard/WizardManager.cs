/*
 * Builds a new system for a suite from a saved template, optionally reshaped by the new-system
 * wizard's answers. Templates are JSON-serialized SystemSettings files in a folder;
 * templatesFolder.txt beside the program can override that folder. GetFilteredTemplates loads each
 * template to match a strategy and direction. The wizard fills the instance properties and
 * SelectedTemplate. BuildSystemFromTemplate then returns a deep copy with a new ID; in Wizard mode
 * ApplyHorizon and ApplyRisk rewrite its look-backs, timed exit, sizing and stops, then the
 * market's stock set and slippage are applied. The caller must add the returned system to the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using CyneVex.Indicators;

namespace CyneVex.Wizard
{
    /// <summary>
    /// In Template mode the copy only gets a new name and ID; only Wizard mode applies the wizard's
    /// choices.
    /// </summary>
    public enum WizardCreationMode
    {
        Wizard = 0,
        Template = 1,
    }

    /// <summary>
    /// The choices made in the new-system wizard, the templates folder (one system per
    /// &lt;name&gt;.json, as SettingsManager.SaveSystemAsTemplate writes it) and the building of a
    /// new system from the chosen template.
    /// </summary>
    public class WizardManager
    {
        public enum WizardMarket
        {
            NASDAQ100, SP100, SP500, SP400MC, BIOTECH, Russell1000, Russell2000, Russell3000,
            AllUSHealthcare, AllUSEnergy, AllUSConsumerStaples, AllUSUtilities, AllUSFinancials,
            AllUSConsumerDiscretionary, AllUSIndustrials, AllUSInformationTechnology, AllUSMaterials,
            AllUSRealEstate, AllUSCommunicationsServices, AllUSStockSet,
        }

        public enum WizardHorizon { Day, Days, Weeks, Months }

        // The wizard's TrackBar (0..2) casts to and from these values.
        public enum WizardRiskTolerance { Conservative = 0, Moderate = 1, Aggressive = 2 }

        public enum WizardPurpose { Profit }

        /// <summary>
        /// GetFilteredTemplates matches this enum name, lowercased, against template file names.
        /// </summary>
        public enum WizardStrategy { TrendFollowing, MeanReversion }

        public enum WizardDirection { Long, Short }

        public WizardCreationMode CreationMode { get; set; }
        public string SelectedTemplateName { get; set; }
        /// <summary>
        /// This must be set before BuildSystemFromTemplate, which copies it and falls back to its
        /// name.
        /// </summary>
        public SystemSettings SelectedTemplate { get; set; }
        public WizardDirection Direction { get; set; }
        public string SystemName { get; set; }
        public WizardPurpose Purpose { get; set; }
        // The defaults match what picking Trend Following sets (Months, no timed exit).
        public WizardStrategy Strategy { get; set; }
        public WizardHorizon Horizon { get; set; } = WizardHorizon.Months;
        /// <summary>
        /// Zero or below leaves the exit indicators alone; only a positive number of days sets a
        /// timed exit.
        /// </summary>
        public int TimedExitDays { get; set; } = -1;
        public WizardMarket Market { get; set; }
        public string CustomStockSetPath { get; set; }
        public WizardRiskTolerance Risk { get; set; } = WizardRiskTolerance.Moderate;

        private static string TemplatesFolderFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templatesFolder.txt"); }
        }

        /// <summary>The folder saved by SaveTemplatesFolder, else "Templates" beside the program.</summary>
        public static string GetTemplatesFolder()
        {
            // A file holding only whitespace trims to empty, so the default folder is used.
            if (File.Exists(TemplatesFolderFile))
            {
                string folder = File.ReadAllText(TemplatesFolderFile).Trim();
                if (folder.Length > 0)
                {
                    return folder;
                }
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");
        }

        public static void SaveTemplatesFolder(string folder)
        {
            // The text is written untrimmed; GetTemplatesFolder trims it when reading it back.
            File.WriteAllText(TemplatesFolderFile, folder);
        }

        /// <summary>The names (file names without .json) of the templates in the templates folder.</summary>
        public static List<string> GetAvailableTemplateNames()
        {
            string folder = GetTemplatesFolder();
            if (!Directory.Exists(folder))
            {
                return new List<string>();
            }
            return Directory.GetFiles(folder, "*.json")
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// The templates of the strategy (its name, e.g. "Trend Following" or "MeanReversion", is
        /// part of the template name) and of the direction (the template's Direction).
        /// </summary>
        public static List<string> GetFilteredTemplates(WizardStrategy strategy, WizardDirection direction)
        {
            // For example, TrendFollowing becomes "trendfollowing". The template name "Trend
            // Following Long" is stripped to "trendfollowinglong", which contains it, so it
            // matches.
            string strategyName = strategy.ToString().ToLowerInvariant();
            Direction systemDirection = direction == WizardDirection.Long ? Indicators.Direction.Long : Indicators.Direction.Short;
            return GetAvailableTemplateNames()
                .Where(n => new string(n.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant().Contains(strategyName))
                .Where(n => LoadTemplate(n)?.Direction == systemDirection)
                .ToList();
        }

        /// <summary>The template of that name, or null when it is missing or cannot be read.</summary>
        public static SystemSettings LoadTemplate(string name)
        {
            try
            {
                // A missing file, an unreadable file or bad JSON all end up in the catch. The
                // failure is logged and the template is treated as absent.
                return JsonSerializer.Deserialize<SystemSettings>(File.ReadAllText(Path.Combine(GetTemplatesFolder(), name + ".json")));
            }
            catch (Exception ex)
            {
                CyneVex.Helpers.Log.Instance.AddToLog("Cannot read template " + name + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A new system (next free ID, the chosen name) from a copy of the selected template. In
        /// wizard mode the wizard's choices are applied to it: direction, the horizon's indicator
        /// periods and timed exit, the risk's sizing and stops, and the market's stock set and
        /// slippage (a custom stock set wins over the market's).
        /// </summary>
        public SystemSettings BuildSystemFromTemplate(Settings current)
        {
            // The serialize/deserialize round trip gives a deep copy, so editing the new system's
            // lists never changes SelectedTemplate.
            SystemSettings system = JsonSerializer.Deserialize<SystemSettings>(JsonSerializer.Serialize(SelectedTemplate));
            system.SystemName = !string.IsNullOrWhiteSpace(SystemName) ? SystemName.Trim() : SelectedTemplate.SystemName;
            // The ID is one past the largest ID among all entries, steps included. For example,
            // IDs 1, 1 and 4 give 5; an empty list gives 1.
            system.SystemID = current.Systems.Any() ? current.Systems.Max(s => s.SystemID) + 1 : 1;
            // A StepID of 0 makes the copy a system rather than one of a system's steps, whatever
            // the template held.
            system.StepID = 0;

            if (CreationMode == WizardCreationMode.Wizard)
            {
                system.Direction = Direction == WizardDirection.Long ? Indicators.Direction.Long : Indicators.Direction.Short;
                ApplyHorizon(system, TemplateParameters.GetHorizonParameters(Horizon));
                ApplyRisk(system, TemplateParameters.GetRiskParameters(Risk));

                TemplateParameters.MarketParameters market = TemplateParameters.GetMarketParameters(Market);
                // Only the file name of a custom set is kept, since SystemSetPath is a bare name
                // in the Stock Sets folder. For example, "D:\\sets\\My.set" becomes "My.set".
                system.SystemSetPath = !string.IsNullOrEmpty(CustomStockSetPath) ? Path.GetFileName(CustomStockSetPath) : market.SystemSetPath;
                system.IndexOnlySetting = market.IndexOnlySetting;
                system.SlippageMOP = market.SlippageMOP;
                system.SlippageMOC = market.SlippageMOC;
                system.SlippageLimitOnStop = market.SlippageLimitOnStop;
            }
            return system;
        }

        private void ApplyHorizon(SystemSettings system, TemplateParameters.HorizonParameters periods)
        {
            // Null lists from a template file are replaced with empty ones, so the Concat below
            // and the later Add cannot fail.
            system.EntryIndicators = system.EntryIndicators ?? new List<IndicatorSetting>();
            system.ExitIndicators = system.ExitIndicators ?? new List<IndicatorSetting>();
            system.StopIndicators = system.StopIndicators ?? new List<IndicatorSetting>();
            system.RankingIndicators = system.RankingIndicators ?? new List<IndicatorSetting>();

            foreach (IndicatorSetting indicator in system.EntryIndicators.Concat(system.ExitIndicators).Concat(system.StopIndicators).Concat(system.RankingIndicators))
            {
                // Indicator types not listed here keep the template's look-back.
                switch (indicator.Type)
                {
                    case IndicatorType.ATR:
                    case IndicatorType.ATRPercent:
                    case IndicatorType.ATRStop:
                    case IndicatorType.ATRProfit:
                    case IndicatorType.ATRTrailingStop:
                        indicator.LookBack = periods.ATRPeriod; break;
                    case IndicatorType.RSI:
                        indicator.LookBack = periods.RSIPeriod; break;
                    case IndicatorType.SMA:
                    case IndicatorType.EMA:
                        indicator.LookBack = periods.SMAPeriod; break;
                    case IndicatorType.HHLL:
                    case IndicatorType.MomentumBreakout:
                        indicator.LookBack = periods.BreakoutPeriod; break;
                    case IndicatorType.ROC:
                        indicator.LookBack = periods.ROCPeriod; break;
                    case IndicatorType.STDEV:
                    case IndicatorType.STDEVStop:
                    case IndicatorType.STDEVProfit:
                    case IndicatorType.STDEVTrailingStop:
                        indicator.LookBack = periods.STDEVPeriod; break;
                }
            }

            if (TimedExitDays > 0)
            {
                // The first existing TimedExit rule is updated; one is added only when there is
                // none, so there is never more than one.
                IndicatorSetting timedExit = system.ExitIndicators.FirstOrDefault(i => i.Type == IndicatorType.TimedExit);
                if (timedExit == null)
                {
                    timedExit = new IndicatorSetting { Type = IndicatorType.TimedExit };
                    system.ExitIndicators.Add(timedExit);
                }
                timedExit.LookBack = TimedExitDays;
            }
        }

        private static void ApplyRisk(SystemSettings system, TemplateParameters.RiskParameters risk)
        {
            // A template without sizing settings gets a new object; its other fields, such as
            // EquityType, keep their defaults.
            system.EquityManagerIndicators = system.EquityManagerIndicators ?? new EquityManagerSettings();
            system.EquityManagerIndicators.PercentRisk = risk.PercentRisk;
            system.EquityManagerIndicators.MaxPercentOfEquity = risk.MaxPercentOfEquity;
            system.EquityManagerIndicators.MaxEntryOrders = risk.MaxEntryOrders;

            foreach (IndicatorSetting stop in system.StopIndicators)
            {
                // ATR stops take a multiplier and percent stops a percent. Other stop types keep
                // the template's value.
                switch (stop.Type)
                {
                    case IndicatorType.ATRStop: stop.Value = risk.StopMultiplier; break;
                    case IndicatorType.ATRTrailingStop: stop.Value = risk.TrailingStopMultiplier; break;
                    case IndicatorType.PercentStop: stop.Value = risk.StopPercent; break;
                    case IndicatorType.PercentTrailingStop: stop.Value = risk.TrailingStopPercent; break;
                }
            }
        }
    }
}
