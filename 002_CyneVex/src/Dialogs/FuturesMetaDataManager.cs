/*
 * Loads a comma-separated file into a grid: the first non-blank line gives the column names and
 * each later line becomes a row. Save reverses that by writing the headers and rows back to the
 * same file. Read-only mode locks the cells, blocks adding and deleting rows and shows no Save
 * button.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex.ui
{
    /// <summary>
    /// Edits a futures metadata CSV file (MetaData\*.csv: a header line, then one instrument a line,
    /// comma separated). Save writes the grid back to the file; rows can be added and removed
    /// unless the editor is read-only.
    /// </summary>
    public class FuturesMetaDataManager : Form
    {
        private readonly string fileName;
        private readonly DataGridView grid = new DataGridView { Name = "grid", Dock = DockStyle.Fill };

        public FuturesMetaDataManager(string fileName, bool isReadOnly)
        {
            this.fileName = fileName;
            Text = "Futures Metadata - " + Path.GetFileName(fileName);
            Width = 900;
            Height = 500;
            grid.ReadOnly = isReadOnly;
            grid.AllowUserToAddRows = grid.AllowUserToDeleteRows = !isReadOnly;
            // Blank lines are dropped first, so a leading blank line cannot become the header; an
            // empty file gives a grid with no columns.
            var lines = File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0).ToArray();
            if (lines.Length > 0)
            {
                foreach (var column in lines[0].Split(','))
                    grid.Columns.Add(column.Trim(), column.Trim());
                foreach (var line in lines.Skip(1))
                    grid.Rows.Add(line.Split(',').Take(grid.Columns.Count).ToArray<object>());
                grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            }
            Controls.Add(grid);
            if (!isReadOnly)
            {
                var save = new Button { Name = "btnSave", Text = "Save", Dock = DockStyle.Bottom };
                save.Click += (s, e) => Save();
                Controls.Add(save);
            }
        }

        public void Save()
        {
            // Commits a cell still being edited. The header line is then rebuilt from the header
            // texts, and each row except the blank new-row placeholder is joined with its values
            // trimmed and empty cells written as blank fields.
            grid.EndEdit();
            var lines = new[] { string.Join(",", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText)) }
                .Concat(grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                    .Select(r => string.Join(",", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value?.ToString().Trim() ?? ""))));
            File.WriteAllLines(fileName, lines);
        }
    }
}
