/*
 * A small editor form: it loads the list file into a multiline text box when the file exists, and
 * Save writes the box back in normalized form and closes the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex.ExclusionList
{
    /// <summary>
    /// Edits the exclusion list: symbols, one a line, kept in ExclusionList.txt beside the program.
    /// </summary>
    public class ExclusionList : Form
    {
        public static string ListFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExclusionList.txt");

        private readonly TextBox textSymbols = new TextBox { Name = "textSymbols", Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };

        public ExclusionList()
        {
            Text = "Exclusion List (one symbol a line)";
            Width = 300;
            Height = 400;
            if (File.Exists(ListFile))
                textSymbols.Lines = File.ReadAllLines(ListFile);
            var save = new Button { Text = "Save", Dock = DockStyle.Bottom };
            save.Click += (s, e) =>
            {
                // Each line is trimmed and upper-cased, then blank lines are dropped and repeats
                // removed, so " spy", "SPY" and an empty line save as a single line SPY.
                File.WriteAllLines(ListFile, textSymbols.Lines.Select(l => l.Trim().ToUpperInvariant()).Where(l => l.Length > 0).Distinct());
                Close();
            };
            Controls.Add(textSymbols);
            Controls.Add(save);
        }
    }
}
