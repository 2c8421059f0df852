// Stand-in for OxyPlot.WindowsForms (the OxyPlot Windows Forms control, not served by the package registry):
// PlotView holds a PlotModel and its controller, attaches itself to the model and updates it on
// InvalidatePlot, as the real control does. It does not render: the charts are not drawn.
using System.Windows.Forms;

namespace OxyPlot.WindowsForms
{
    public class PlotView : Control, IPlotView
    {
        private PlotModel model;
        private IPlotController controller;
        private IPlotController defaultController;

        public PlotModel Model
        {
            get { return model; }
            set
            {
                if (model == value) return;
                if (model != null) ((IPlotModel)model).AttachPlotView(null);
                model = value;
                if (model != null) ((IPlotModel)model).AttachPlotView(this);
                InvalidatePlot(true);
            }
        }

        public IPlotController Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        public PlotModel ActualModel => model;
        Model IView.ActualModel => model;
        public IPlotController ActualController => controller ?? (defaultController ?? (defaultController = new PlotController()));
        IController IView.ActualController => ActualController;
        public OxyRect ClientArea => new OxyRect(0, 0, ClientSize.Width, ClientSize.Height);

        public void InvalidatePlot(bool updateData = true)
        {
            if (model != null)
            {
                lock (model.SyncRoot)
                {
                    ((IPlotModel)model).Update(updateData);
                }
            }
            Invalidate();
        }

        public void HideTracker() { }
        public void ShowTracker(TrackerHitResult trackerHitResult) { }
        public void HideZoomRectangle() { }
        public void ShowZoomRectangle(OxyRect rectangle) { }
        public void SetCursorType(CursorType cursorType) { }
        public void SetClipboardText(string text) { Clipboard.SetText(text); }
    }
}
