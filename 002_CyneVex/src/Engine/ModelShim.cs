// TEMPORARY: stands in for PlotView (branch h5b) and the Monte Carlo model (needs util/, branch h4) until they are merged; deleted then.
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
