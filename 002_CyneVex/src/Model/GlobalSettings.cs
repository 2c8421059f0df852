/*
 * Suite-wide options saved with each suite: the backtest date range, the futures data and
 * update-server paths, the fields of the main results table, and three flags for saving after a
 * run.
 */
using System;
using System.Collections.Generic;

namespace CyneVex
{
    public class GlobalSettings
    {
        public DateTime StartDate { get; set; }
        /// <summary>
        /// An end date of DateTime.MaxValue.Date means "All Bars"; the main window shows and reads
        /// that text instead of a date.
        /// </summary>
        public DateTime EndDate { get; set; }
        public string UpgradeServerPath { get; set; }
        public string FuturesAdjustedPath { get; set; }
        public string FuturesUnAdjustedPath { get; set; }
        public ViewResultsTableFieldsConfig ViewResultsMainTableFieldsConfig { get; set; } = new ViewResultsTableFieldsConfig();
        public bool IsSaveSystemSettingsAfterRun { get; set; }
        public bool IsSaveSuiteConfigAfterRun { get; set; }
        public bool IsSaveResultAfterRun { get; set; }
    }

    /// <summary>The fields shown in the main results table.</summary>
    public class ViewResultsTableFieldsConfig
    {
        public List<string> Fields { get; set; } = new List<string>();
    }
}
