using System.ComponentModel;
using System.Windows.Forms;

namespace CyneVex.ImportExport
{
    public partial class ImportSystems
    {
        private IContainer components = null;

        private ListView lvSystemsToSelect;

        private ColumnHeader colSystemName;

        private Button btnImport;

        private ListView lvSystemsToImport;

        private ColumnHeader columnHeader1;

        private Button btnMoveSelected;

        private Button btnMoveBackSelected;

        private Button btnMoveAll;

        private Button btnMoveBackAll;

        private Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lvSystemsToSelect = new ListView();
            colSystemName = new ColumnHeader();
            btnImport = new Button();
            lvSystemsToImport = new ListView();
            columnHeader1 = new ColumnHeader();
            btnMoveSelected = new Button();
            btnMoveBackSelected = new Button();
            btnMoveAll = new Button();
            btnMoveBackAll = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lvSystemsToSelect
            // 
            lvSystemsToSelect.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            lvSystemsToSelect.Columns.AddRange(new ColumnHeader[] { colSystemName });
            lvSystemsToSelect.FullRowSelect = true;
            lvSystemsToSelect.GridLines = true;
            lvSystemsToSelect.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lvSystemsToSelect.HideSelection = false;
            lvSystemsToSelect.Location = new System.Drawing.Point(12, 16);
            lvSystemsToSelect.Name = "lvSystemsToSelect";
            lvSystemsToSelect.Size = new System.Drawing.Size(374, 398);
            lvSystemsToSelect.TabIndex = 3;
            lvSystemsToSelect.UseCompatibleStateImageBehavior = false;
            lvSystemsToSelect.View = View.Details;
            // 
            // colSystemName
            // 
            colSystemName.Text = "System Name";
            colSystemName.Width = 350;
            // 
            // btnImport
            // 
            btnImport.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            btnImport.Location = new System.Drawing.Point(598, 435);
            btnImport.Name = "btnImport";
            btnImport.Size = new System.Drawing.Size(145, 23);
            btnImport.TabIndex = 4;
            btnImport.Text = "Import";
            btnImport.UseVisualStyleBackColor = true;
            // 
            // lvSystemsToImport
            // 
            lvSystemsToImport.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            lvSystemsToImport.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
            lvSystemsToImport.FullRowSelect = true;
            lvSystemsToImport.GridLines = true;
            lvSystemsToImport.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lvSystemsToImport.HideSelection = false;
            lvSystemsToImport.Location = new System.Drawing.Point(465, 12);
            lvSystemsToImport.Name = "lvSystemsToImport";
            lvSystemsToImport.Size = new System.Drawing.Size(374, 398);
            lvSystemsToImport.TabIndex = 5;
            lvSystemsToImport.UseCompatibleStateImageBehavior = false;
            lvSystemsToImport.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "System Name";
            columnHeader1.Width = 350;
            // 
            // btnMoveSelected
            // 
            btnMoveSelected.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            btnMoveSelected.Location = new System.Drawing.Point(407, 102);
            btnMoveSelected.Name = "btnMoveSelected";
            btnMoveSelected.Size = new System.Drawing.Size(37, 23);
            btnMoveSelected.TabIndex = 6;
            btnMoveSelected.Text = ">";
            btnMoveSelected.UseVisualStyleBackColor = true;
            // 
            // btnMoveBackSelected
            // 
            btnMoveBackSelected.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            btnMoveBackSelected.Location = new System.Drawing.Point(407, 131);
            btnMoveBackSelected.Name = "btnMoveBackSelected";
            btnMoveBackSelected.Size = new System.Drawing.Size(37, 23);
            btnMoveBackSelected.TabIndex = 7;
            btnMoveBackSelected.Text = "<";
            btnMoveBackSelected.UseVisualStyleBackColor = true;
            // 
            // btnMoveAll
            // 
            btnMoveAll.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            btnMoveAll.Location = new System.Drawing.Point(407, 73);
            btnMoveAll.Name = "btnMoveAll";
            btnMoveAll.Size = new System.Drawing.Size(37, 23);
            btnMoveAll.TabIndex = 8;
            btnMoveAll.Text = ">>";
            btnMoveAll.UseVisualStyleBackColor = true;
            // 
            // btnMoveBackAll
            // 
            btnMoveBackAll.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            btnMoveBackAll.Location = new System.Drawing.Point(407, 160);
            btnMoveBackAll.Name = "btnMoveBackAll";
            btnMoveBackAll.Size = new System.Drawing.Size(37, 23);
            btnMoveBackAll.TabIndex = 9;
            btnMoveBackAll.Text = "<<";
            btnMoveBackAll.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            btnCancel.Location = new System.Drawing.Point(749, 435);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 10;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // ImportSystems
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(861, 481);
            Controls.Add(btnCancel);
            Controls.Add(btnMoveBackAll);
            Controls.Add(btnMoveAll);
            Controls.Add(btnMoveBackSelected);
            Controls.Add(btnMoveSelected);
            Controls.Add(lvSystemsToImport);
            Controls.Add(btnImport);
            Controls.Add(lvSystemsToSelect);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "ImportSystems";
            Text = "Import Systems";
            ResumeLayout(false);
        }
    }
}
