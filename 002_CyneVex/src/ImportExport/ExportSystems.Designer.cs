using System.Windows.Forms;

namespace CyneVex.ImportExport
{
	partial class ExportSystems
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnMoveBackAll = new System.Windows.Forms.Button();
			this.btnMoveAll = new System.Windows.Forms.Button();
			this.btnMoveBackSelected = new System.Windows.Forms.Button();
			this.btnMoveSelected = new System.Windows.Forms.Button();
			this.lvSystemsToImport = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.btnExport = new System.Windows.Forms.Button();
			this.lvSystemsToSelect = new System.Windows.Forms.ListView();
			this.colSystemName = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();

			// btnCancel
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(753, 448);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 18;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;

			// btnMoveBackAll
			this.btnMoveBackAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveBackAll.Location = new System.Drawing.Point(411, 173);
			this.btnMoveBackAll.Name = "btnMoveBackAll";
			this.btnMoveBackAll.Size = new System.Drawing.Size(37, 23);
			this.btnMoveBackAll.TabIndex = 17;
			this.btnMoveBackAll.Text = "<<";
			this.btnMoveBackAll.UseVisualStyleBackColor = true;

			// btnMoveAll
			this.btnMoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveAll.Location = new System.Drawing.Point(411, 86);
			this.btnMoveAll.Name = "btnMoveAll";
			this.btnMoveAll.Size = new System.Drawing.Size(37, 23);
			this.btnMoveAll.TabIndex = 16;
			this.btnMoveAll.Text = ">>";
			this.btnMoveAll.UseVisualStyleBackColor = true;

			// btnMoveBackSelected
			this.btnMoveBackSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveBackSelected.Location = new System.Drawing.Point(411, 144);
			this.btnMoveBackSelected.Name = "btnMoveBackSelected";
			this.btnMoveBackSelected.Size = new System.Drawing.Size(37, 23);
			this.btnMoveBackSelected.TabIndex = 15;
			this.btnMoveBackSelected.Text = "<";
			this.btnMoveBackSelected.UseVisualStyleBackColor = true;

			// btnMoveSelected
			this.btnMoveSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveSelected.Location = new System.Drawing.Point(411, 115);
			this.btnMoveSelected.Name = "btnMoveSelected";
			this.btnMoveSelected.Size = new System.Drawing.Size(37, 23);
			this.btnMoveSelected.TabIndex = 14;
			this.btnMoveSelected.Text = ">";
			this.btnMoveSelected.UseVisualStyleBackColor = true;

			// lvSystemsToImport
			this.lvSystemsToImport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Right)));
			this.lvSystemsToImport.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1 });
			this.lvSystemsToImport.FullRowSelect = true;
			this.lvSystemsToImport.GridLines = true;
			this.lvSystemsToImport.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvSystemsToImport.HideSelection = false;
			this.lvSystemsToImport.Location = new System.Drawing.Point(469, 25);
			this.lvSystemsToImport.Name = "lvSystemsToImport";
			this.lvSystemsToImport.Size = new System.Drawing.Size(374, 398);
			this.lvSystemsToImport.TabIndex = 13;
			this.lvSystemsToImport.UseCompatibleStateImageBehavior = false;
			this.lvSystemsToImport.View = System.Windows.Forms.View.Details;

			// columnHeader1
			this.columnHeader1.Text = "System Name";
			this.columnHeader1.Width = 350;

			// btnExport
			this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnExport.Location = new System.Drawing.Point(602, 448);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(145, 23);
			this.btnExport.TabIndex = 12;
			this.btnExport.Text = "Export";
			this.btnExport.UseVisualStyleBackColor = true;

			// lvSystemsToSelect
			this.lvSystemsToSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
			this.lvSystemsToSelect.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colSystemName });
			this.lvSystemsToSelect.FullRowSelect = true;
			this.lvSystemsToSelect.GridLines = true;
			this.lvSystemsToSelect.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvSystemsToSelect.HideSelection = false;
			this.lvSystemsToSelect.Location = new System.Drawing.Point(16, 29);
			this.lvSystemsToSelect.Name = "lvSystemsToSelect";
			this.lvSystemsToSelect.Size = new System.Drawing.Size(374, 398);
			this.lvSystemsToSelect.TabIndex = 11;
			this.lvSystemsToSelect.UseCompatibleStateImageBehavior = false;
			this.lvSystemsToSelect.View = System.Windows.Forms.View.Details;

			// colSystemName
			this.colSystemName.Text = "System Name";
			this.colSystemName.Width = 350;

			// ExportSystems
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(859, 496);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnMoveBackAll);
			this.Controls.Add(this.btnMoveAll);
			this.Controls.Add(this.btnMoveBackSelected);
			this.Controls.Add(this.btnMoveSelected);
			this.Controls.Add(this.lvSystemsToImport);
			this.Controls.Add(this.btnExport);
			this.Controls.Add(this.lvSystemsToSelect);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "ExportSystems";
			this.Text = "Export Systems";
			this.ResumeLayout(false);
		}

		#endregion

		private Button btnCancel;
		private Button btnMoveBackAll;
		private Button btnMoveAll;
		private Button btnMoveBackSelected;
		private Button btnMoveSelected;
		private ListView lvSystemsToImport;
		private ColumnHeader columnHeader1;
		private Button btnExport;
		private ListView lvSystemsToSelect;
		private ColumnHeader colSystemName;
	}
}
