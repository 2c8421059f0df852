using System.Windows.Forms;

namespace CyneVex.ImportExport
{
	partial class DeleteSystems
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
			this.lvSystemsToSelect = new System.Windows.Forms.ListView();
			this.colSystemName = new System.Windows.Forms.ColumnHeader();
			this.lvSystemsToDelete = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.btnImport = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnMoveBackAll = new System.Windows.Forms.Button();
			this.btnMoveAll = new System.Windows.Forms.Button();
			this.btnMoveBackSelected = new System.Windows.Forms.Button();
			this.btnMoveSelected = new System.Windows.Forms.Button();
			this.SuspendLayout();

			// lvSystemsToSelect
			this.lvSystemsToSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
			this.lvSystemsToSelect.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colSystemName });
			this.lvSystemsToSelect.FullRowSelect = true;
			this.lvSystemsToSelect.GridLines = true;
			this.lvSystemsToSelect.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvSystemsToSelect.HideSelection = false;
			this.lvSystemsToSelect.Location = new System.Drawing.Point(17, 21);
			this.lvSystemsToSelect.Name = "lvSystemsToSelect";
			this.lvSystemsToSelect.Size = new System.Drawing.Size(374, 398);
			this.lvSystemsToSelect.TabIndex = 11;
			this.lvSystemsToSelect.UseCompatibleStateImageBehavior = false;
			this.lvSystemsToSelect.View = System.Windows.Forms.View.Details;

			// colSystemName
			this.colSystemName.Text = "System Name";
			this.colSystemName.Width = 350;

			// lvSystemsToDelete
			this.lvSystemsToDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Right)));
			this.lvSystemsToDelete.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1 });
			this.lvSystemsToDelete.FullRowSelect = true;
			this.lvSystemsToDelete.GridLines = true;
			this.lvSystemsToDelete.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvSystemsToDelete.HideSelection = false;
			this.lvSystemsToDelete.Location = new System.Drawing.Point(470, 17);
			this.lvSystemsToDelete.Name = "lvSystemsToDelete";
			this.lvSystemsToDelete.Size = new System.Drawing.Size(374, 398);
			this.lvSystemsToDelete.TabIndex = 13;
			this.lvSystemsToDelete.UseCompatibleStateImageBehavior = false;
			this.lvSystemsToDelete.View = System.Windows.Forms.View.Details;

			// columnHeader1
			this.columnHeader1.Text = "System Name";
			this.columnHeader1.Width = 350;

			// btnImport
			this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnImport.Location = new System.Drawing.Point(603, 440);
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new System.Drawing.Size(145, 23);
			this.btnImport.TabIndex = 12;
			this.btnImport.Text = "Delete";
			this.btnImport.UseVisualStyleBackColor = true;

			// btnCancel
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(754, 440);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 18;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;

			// btnMoveBackAll
			this.btnMoveBackAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveBackAll.Location = new System.Drawing.Point(412, 165);
			this.btnMoveBackAll.Name = "btnMoveBackAll";
			this.btnMoveBackAll.Size = new System.Drawing.Size(37, 23);
			this.btnMoveBackAll.TabIndex = 17;
			this.btnMoveBackAll.Text = "<<";
			this.btnMoveBackAll.UseVisualStyleBackColor = true;

			// btnMoveAll
			this.btnMoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveAll.Location = new System.Drawing.Point(412, 78);
			this.btnMoveAll.Name = "btnMoveAll";
			this.btnMoveAll.Size = new System.Drawing.Size(37, 23);
			this.btnMoveAll.TabIndex = 16;
			this.btnMoveAll.Text = ">>";
			this.btnMoveAll.UseVisualStyleBackColor = true;

			// btnMoveBackSelected
			this.btnMoveBackSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveBackSelected.Location = new System.Drawing.Point(412, 136);
			this.btnMoveBackSelected.Name = "btnMoveBackSelected";
			this.btnMoveBackSelected.Size = new System.Drawing.Size(37, 23);
			this.btnMoveBackSelected.TabIndex = 15;
			this.btnMoveBackSelected.Text = "<";
			this.btnMoveBackSelected.UseVisualStyleBackColor = true;

			// btnMoveSelected
			this.btnMoveSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveSelected.Location = new System.Drawing.Point(412, 107);
			this.btnMoveSelected.Name = "btnMoveSelected";
			this.btnMoveSelected.Size = new System.Drawing.Size(37, 23);
			this.btnMoveSelected.TabIndex = 14;
			this.btnMoveSelected.Text = ">";
			this.btnMoveSelected.UseVisualStyleBackColor = true;

			// DeleteSystems
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(861, 481);
			this.Controls.Add(this.lvSystemsToSelect);
			this.Controls.Add(this.lvSystemsToDelete);
			this.Controls.Add(this.btnImport);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnMoveBackAll);
			this.Controls.Add(this.btnMoveAll);
			this.Controls.Add(this.btnMoveBackSelected);
			this.Controls.Add(this.btnMoveSelected);
			this.Name = "DeleteSystems";
			this.Text = "Delete Systems";
			this.ResumeLayout(false);
		}

		#endregion

		private ListView lvSystemsToSelect;
		private ColumnHeader colSystemName;
		private ListView lvSystemsToDelete;
		private ColumnHeader columnHeader1;
		private Button btnImport;
		private Button btnCancel;
		private Button btnMoveBackAll;
		private Button btnMoveAll;
		private Button btnMoveBackSelected;
		private Button btnMoveSelected;
	}
}
