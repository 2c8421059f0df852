namespace CyneVex.ImportExport
{
	partial class ExportChoiceDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.btnExportTemplate = new System.Windows.Forms.Button();
			this.btnExportSuite = new System.Windows.Forms.Button();
			this.lblPrompt = new System.Windows.Forms.Label();
			this.SuspendLayout();

			// btnExportTemplate
			this.btnExportTemplate.Location = new System.Drawing.Point(75, 55);
			this.btnExportTemplate.Name = "btnExportTemplate";
			this.btnExportTemplate.Size = new System.Drawing.Size(200, 35);
			this.btnExportTemplate.TabIndex = 1;
			this.btnExportTemplate.Text = "Export as a template";
			this.btnExportTemplate.UseVisualStyleBackColor = true;
			this.btnExportTemplate.Click += new System.EventHandler(this.btnExportTemplate_Click);

			// btnExportSuite
			this.btnExportSuite.Location = new System.Drawing.Point(75, 100);
			this.btnExportSuite.Name = "btnExportSuite";
			this.btnExportSuite.Size = new System.Drawing.Size(200, 35);
			this.btnExportSuite.TabIndex = 2;
			this.btnExportSuite.Text = "Export with suite";
			this.btnExportSuite.UseVisualStyleBackColor = true;
			this.btnExportSuite.Click += new System.EventHandler(this.btnExportSuite_Click);

			// lblPrompt
			this.lblPrompt.AutoSize = true;
			this.lblPrompt.Location = new System.Drawing.Point(12, 20);
			this.lblPrompt.Name = "lblPrompt";
			this.lblPrompt.Size = new System.Drawing.Size(149, 13);
			this.lblPrompt.TabIndex = 0;
			this.lblPrompt.Text = "How would you like to export?";

			// ExportChoiceDialog
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(350, 155);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.btnExportTemplate);
			this.Controls.Add(this.btnExportSuite);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportChoiceDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export System";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lblPrompt;
		private System.Windows.Forms.Button btnExportTemplate;
		private System.Windows.Forms.Button btnExportSuite;
	}
}
