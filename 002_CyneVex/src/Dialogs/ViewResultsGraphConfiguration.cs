/*
 * Keeps one process-wide GraphConfiguration, read lazily from a JSON file through Current, and
 * offers a form to edit it. The form starts from Current's values. Its OK button builds a new
 * configuration, makes it Current and writes it to the file; closing the window any other way
 * changes neither.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace CyneVex
{
    /// <summary>
    /// How the result charts are drawn: log scale of the equity charts and the line thickness.
    /// Kept in GraphConfiguration.json beside the program; Current is what the charts read.
    /// </summary>
    public class ViewResultsGraphConfiguration : Form
    {
        public class GraphConfiguration
        {
            public bool IsLogarithmicEquity { get; set; } = true;
            /// <summary>
            /// These defaults apply when the file is absent and to any property the JSON leaves
            /// out.
            /// </summary>
            public double LineThickness { get; set; } = 1.5;
        }

        public static string ConfigurationFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GraphConfiguration.json");

        private static GraphConfiguration current;

        /// <summary>Read from the file once; the dialog's OK replaces it.</summary>
        public static GraphConfiguration Current
        {
            // The file is read only on first access; later changes to it on disk are not seen
            // while the cached value exists.
            get { return current ?? (current = File.Exists(ConfigurationFile) ? JsonConvert.DeserializeObject<GraphConfiguration>(File.ReadAllText(ConfigurationFile)) : new GraphConfiguration()); }
        }

        private readonly CheckBox chLogarithmic = new CheckBox { Name = "chLogarithmic", Text = "Logarithmic scale of the equity charts", AutoSize = true };
        /// <summary>
        /// Thickness runs from 0.5 to 10 in steps of 0.5, with one decimal shown.
        /// </summary>
        private readonly NumericUpDown numLineThickness = new NumericUpDown { Name = "numLineThickness", DecimalPlaces = 1, Increment = 0.5m, Minimum = 0.5m, Maximum = 10 };

        public ViewResultsGraphConfiguration()
        {
            Text = "Results Graphs Configuration";
            Width = 360;
            Height = 170;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            chLogarithmic.Checked = Current.IsLogarithmicEquity;
            // A stored thickness outside 0.5 to 10 makes this assignment throw, as NumericUpDown
            // rejects values beyond its range.
            numLineThickness.Value = (decimal)Current.LineThickness;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            var line = new FlowLayoutPanel { AutoSize = true };
            line.Controls.AddRange(new Control[] { new Label { Text = "Line thickness:", AutoSize = true }, numLineThickness });
            var ok = new Button { Text = "OK" };
            ok.Click += (s, e) =>
            {
                // A new object replaces the cached one, so code holding the old instance keeps the
                // old values.
                current = new GraphConfiguration
                {
                    IsLogarithmicEquity = chLogarithmic.Checked,
                    LineThickness = (double)numLineThickness.Value
                };
                File.WriteAllText(ConfigurationFile, JsonConvert.SerializeObject(current));
                DialogResult = DialogResult.OK;
                Close();
            };
            panel.Controls.AddRange(new Control[] { chLogarithmic, line, ok });
            Controls.Add(panel);
        }
    }
}
