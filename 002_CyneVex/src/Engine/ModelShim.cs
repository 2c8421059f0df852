// TEMPORARY: stands in for the suite model of branch h4 until it is merged; deleted then.
using System;
using System.Collections.Generic;
using CyneVex.Indicators;

namespace CyneVex
{
    public class Settings
    {
        public List<SystemSettings> Systems { get; set; } = new List<SystemSettings>();
        public List<SuiteCombo> SuiteCombinations { get; set; } = new List<SuiteCombo>();
        public GlobalSettings GlobalSettings { get; set; } = new GlobalSettings();
    }
    public class GlobalSettings
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsSaveResultAfterRun { get; set; }
    }
    public class SystemSettings
    {
        public int SystemID { get; set; }
        public int StepID { get; set; }
        public string SystemName { get; set; }
        public string SystemSetPath { get; set; }
        public bool SystemEnabled { get; set; }
        public bool RunOnlyThisSystem { get; set; }
        public bool PhantomSystem { get; set; }
        public float PercentEquity { get; set; }
        public Direction Direction { get; set; }
    }
    public class SuiteCombo
    {
        public int SuiteID { get; set; }
        public string Name { get; set; }
        public bool isRunInSuite { get; set; }
        public bool isRunningThisCombo { get; set; }
        public bool isRunningThisComboOwnAllocation { get; set; }
        public float ComboAllocation { get; set; }
        public List<SystemCombo> SystemsToRun { get; set; } = new List<SystemCombo>();
    }
    public class SystemCombo
    {
        public int SystemID { get; set; }
        public float PercentEquity { get; set; }
    }
}
namespace OxyPlot.WindowsForms
{
    public class PlotView : System.Windows.Forms.Control
    {
        public OxyPlot.PlotModel Model { get; set; }
        public OxyPlot.IPlotController Controller { get; set; }
        public void InvalidatePlot(bool updateData) { }
    }
}
namespace CyneVex
{
    public class ResultsMonteCarloModel
    {
        public System.Windows.Forms.ComboBox AutostartOnBacktest { get; set; }
        public bool RunSimulationClicked { get; set; }
        public void Run(Suite suite, OxyPlot.WindowsForms.PlotView plot) { }
    }
}
