/*
 * Asks how to export and reports the answer through DialogResult: Yes for a template export, No
 * for an export with the suite.
 */
using System;
using System.Windows.Forms;

namespace CyneVex.ImportExport
{
	public partial class ExportChoiceDialog : Form
	{
		public ExportChoiceDialog()
		{
			this.InitializeComponent();
		}

		private void btnExportTemplate_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Yes;
			this.Close();
		}

		private void btnExportSuite_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.No;
			this.Close();
		}
	}
}
