// TEMPORARY: stands in for PlotView (branch h5b) until it is merged; deleted then.
namespace OxyPlot.WindowsForms
{
    public class PlotView : System.Windows.Forms.Control
    {
        public OxyPlot.PlotModel Model { get; set; }
        public OxyPlot.IPlotController Controller { get; set; }
        public void InvalidatePlot(bool updateData) { }
    }
}
