/*
 * Builds an OxyPlot model for a trade chart: a price series chosen by chart type, a volume panel
 * below it and an optional moving average of closes, all on a linear x axis that counts weekdays.
 * Each bar's date goes through DoubleDateTime and RemoveWeekEnds to its x value, and the axis
 * labels turn x back into a date through Weekday. PlotCandleVolumeManager pairs the finished model
 * with a new controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyneVex.Indicators;
using CyneVex.Models;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace CyneVex
{
    /// <summary>The model and controller shown in the trade chart (Form1.ComboActionsAndTradeChart.cs DrawTradesGraph).</summary>
    public class PlotCandleVolumeManager
    {
        public PlotCandleVolumeManager(PlotModel model, IPlotController controller)
        {
            Model = model;
            Controller = controller;
        }

        public PlotModel Model { get; set; }
        public IPlotController Controller { get; set; }
    }

    /// <summary>
    /// The price chart of a trade: candles (or bars, high-low bars, Heikin-Ashi), volume and the
    /// system's entry average. The x axis counts weekdays (RemoveWeekEnds), so weekends leave no gaps.
    /// </summary>
    public class CandleStickAndVolumeHelper
    {
        /// <summary>
        /// Origin of the weekday count; 1900-01-01 is a Monday, so day offsets modulo 7 give 0 to 4
        /// for Monday to Friday.
        /// </summary>
        private static readonly DateTime monday = new DateTime(1900, 1, 1);

        public double DoubleDateTime(DateTime date) => DateTimeAxis.ToDouble(date);

        /// <summary>Axis value of a date (DoubleDateTime) as weekdays counted from Monday 1900-01-01.</summary>
        public double RemoveWeekEnds(double value)
        {
            var date = DateTimeAxis.ToDateTime(value);
            int days = (date.Date - monday).Days;
            // Whole weeks count 5, weekdays add their offset plus time of day, and Saturday and
            // Sunday take the next Monday's value: 1900-01-10, a Wednesday (days 9), gives 1*5 + 2
            // = 7, while 1900-01-06 and 1900-01-08 both give 5.
            return days / 7 * 5 + Math.Min(days % 7, 5) + (days % 7 < 5 ? date.TimeOfDay.TotalDays : 0);
        }

        public PlotCandleVolumeManager CreateCandleStickAndVolumeSeriesExample(SystemManager system, Position position, string title,
            DateTime start, DateTime smallestStart, DateTime end, int maxLookBack, VolumeStyle volumeStyle,
            bool isShowingSignalSignified, bool isFitToStockData, double graphStart, double graphEnd, ChartType chartType,
            List<StockDataStruct> stocks)
        {
            var model = new PlotModel { Title = title };
            var xAxis = new LinearAxis { Position = AxisPosition.Bottom, LabelFormatter = x => Weekday(x).ToString("yyyy-MM-dd") };
            model.Axes.Add(xAxis);
            // Price fills the top three quarters of the plot and volume the bottom fifth, leaving
            // a gap between them.
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Key = "Price", StartPosition = 0.25, EndPosition = 1 });
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Key = "Volume", StartPosition = 0, EndPosition = 0.2 });

            var bars = (stocks ?? new List<StockDataStruct>()).Where(b => b.recordDateTime <= end).ToList();
            // Only the date is used, so bars on the same day share one x value.
            Func<StockDataStruct, double> X = b => RemoveWeekEnds(DoubleDateTime(b.recordDateTime.Date));
            if (chartType == ChartType.Bar || chartType == ChartType.BarHighLow)
            {
                var series = new HighLowSeries { YAxisKey = "Price", Title = position?.Symbol };
                foreach (var b in bars)
                    series.Items.Add(chartType == ChartType.Bar ? new HighLowItem(X(b), b.highPrice, b.lowPrice, b.openPrice, b.closePrice) : new HighLowItem(X(b), b.highPrice, b.lowPrice));
                model.Series.Add(series);
            }
            else
            {
                var series = new CandleStickSeries { YAxisKey = "Price", Title = position?.Symbol };
                double haOpen = 0, haClose = 0;
                for (int i = 0; i < bars.Count; i++)
                {
                    var b = bars[i];
                    if (chartType == ChartType.HeikinAshi)
                    {
                        // Heikin-Ashi: close = mean of OHLC, open = mid of the previous HA bar.
                        haOpen = i == 0 ? (b.openPrice + b.closePrice) / 2.0 : (haOpen + haClose) / 2;
                        haClose = (b.openPrice + b.highPrice + b.lowPrice + b.closePrice) / 4.0;
                        // High and low are widened to cover the HA open and close so the body
                        // stays inside the wick.
                        series.Items.Add(new HighLowItem(X(b), Math.Max(b.highPrice, Math.Max(haOpen, haClose)), Math.Min(b.lowPrice, Math.Min(haOpen, haClose)), haOpen, haClose));
                    }
                    else
                        series.Items.Add(new HighLowItem(X(b), b.highPrice, b.lowPrice, b.openPrice, b.closePrice));
                }
                model.Series.Add(series);
            }

            var volume = new VolumeSeries { YAxisKey = "Volume", VolumeStyle = volumeStyle, Title = "Volume" };
            foreach (var b in bars)
                volume.Items.Add(new OhlcvItem(X(b), b.openPrice, b.highPrice, b.lowPrice, b.closePrice,
                    b.closePrice >= b.openPrice ? b.volume : 0, b.closePrice < b.openPrice ? b.volume : 0));
            model.Series.Add(volume);

            if (system != null && system.Rules.EntrySMADays > 0)
            {
                var ma = new MovingAverage { LookBack = system.Rules.EntrySMADays };
                var line = new LineSeries { YAxisKey = "Price", Title = "SMA(" + system.Rules.EntrySMADays + ")" };
                foreach (var b in bars)
                {
                    ma.Run(b.closePrice);
                    // Points start only once the average reports IsComplete, so the line begins
                    // later than the bars.
                    if (ma.IsComplete) line.Points.Add(new DataPoint(X(b), ma.CurrentValue));
                }
                model.Series.Add(line);
            }

            if (!isFitToStockData && bars.Count > 0)
            {
                // Show the trade with 20 weekdays either side.
                xAxis.Minimum = RemoveWeekEnds(graphStart) - 20;
                xAxis.Maximum = RemoveWeekEnds(graphEnd) + 20;
            }
            return new PlotCandleVolumeManager(model, new PlotController());
        }

        private static DateTime Weekday(double x)
        {
            // Inverse of RemoveWeekEnds with the fraction dropped: x = 7.3 gives whole 7, which is
            // one week (7 days) plus 2, so 1900-01-10.
            int whole = (int)Math.Floor(x);
            return monday.AddDays(whole / 5 * 7 + whole % 5);
        }
    }
}
