using CyneVex.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace CyneVex.ui
{
    partial class DialogStockSelector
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableDialogStockSelectorButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancelChanges = new System.Windows.Forms.Button();
            this.btnSaveStockSet = new System.Windows.Forms.Button();
            this.listViewPhantomSystems = new System.Windows.Forms.ListView();
            this.phantomSystem = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dgStocksSetList = new System.Windows.Forms.DataGridView();
            this.columnStocks = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnAction = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contexMenuMultipleDeletion = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteStocksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.picDeleteStock = new System.Windows.Forms.PictureBox();
            this.picAddNewStockSet = new System.Windows.Forms.PictureBox();
            this.picCopyStockSet = new System.Windows.Forms.PictureBox();
            this.cbSystemsStockSetList = new System.Windows.Forms.ComboBox();
            this.btnAddStock = new System.Windows.Forms.Button();
            this.txtStockName = new System.Windows.Forms.TextBox();
            this.columnStocksInSet = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gbStockSetFilesConfig = new System.Windows.Forms.GroupBox();
            this.gbStockConfigurator = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableDialogStockSelectorButtons.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgStocksSetList)).BeginInit();
            this.contexMenuMultipleDeletion.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picDeleteStock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAddNewStockSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCopyStockSet)).BeginInit();
            this.gbStockSetFilesConfig.SuspendLayout();
            this.gbStockConfigurator.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.tableDialogStockSelectorButtons, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel7, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 65);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 88.77284F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 11.22715F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(699, 389);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // tableDialogStockSelectorButtons
            // 
            this.tableDialogStockSelectorButtons.ColumnCount = 2;
            this.tableDialogStockSelectorButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableDialogStockSelectorButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableDialogStockSelectorButtons.Controls.Add(this.btnCancelChanges, 1, 0);
            this.tableDialogStockSelectorButtons.Controls.Add(this.btnSaveStockSet, 0, 0);
            this.tableDialogStockSelectorButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableDialogStockSelectorButtons.Location = new System.Drawing.Point(3, 348);
            this.tableDialogStockSelectorButtons.Name = "tableDialogStockSelectorButtons";
            this.tableDialogStockSelectorButtons.RowCount = 1;
            this.tableDialogStockSelectorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
            this.tableDialogStockSelectorButtons.Size = new System.Drawing.Size(693, 38);
            this.tableDialogStockSelectorButtons.TabIndex = 11;
            // 
            // btnCancelChanges
            // 
            this.btnCancelChanges.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnCancelChanges.BackColor = System.Drawing.Color.Transparent;
            this.btnCancelChanges.FlatAppearance.BorderColor = System.Drawing.Color.DarkGray;
            this.btnCancelChanges.Location = new System.Drawing.Point(349, 7);
            this.btnCancelChanges.Name = "btnCancelChanges";
            this.btnCancelChanges.Size = new System.Drawing.Size(90, 23);
            this.btnCancelChanges.TabIndex = 5;
            this.btnCancelChanges.Text = "Cancel";
            this.btnCancelChanges.UseVisualStyleBackColor = false;
            this.btnCancelChanges.Click += new System.EventHandler(this.btnCancelChanges_Click);
            // 
            // btnSaveStockSet
            // 
            this.btnSaveStockSet.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnSaveStockSet.BackColor = System.Drawing.Color.Transparent;
            this.btnSaveStockSet.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.btnSaveStockSet.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSaveStockSet.Location = new System.Drawing.Point(253, 7);
            this.btnSaveStockSet.Name = "btnSaveStockSet";
            this.btnSaveStockSet.Size = new System.Drawing.Size(90, 23);
            this.btnSaveStockSet.TabIndex = 4;
            this.btnSaveStockSet.Text = "OK";
            this.btnSaveStockSet.UseVisualStyleBackColor = false;
            this.btnSaveStockSet.Click += new System.EventHandler(this.btnSaveStockSet_Click);
            // 
            // listViewPhantomSystems
            // 
            this.listViewPhantomSystems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.phantomSystem});
            this.listViewPhantomSystems.ContextMenuStrip = this.contextMenuStrip1;
            this.listViewPhantomSystems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewPhantomSystems.FullRowSelect = true;
            this.listViewPhantomSystems.GridLines = true;
            this.listViewPhantomSystems.HideSelection = false;
            this.listViewPhantomSystems.Location = new System.Drawing.Point(463, 2);
            this.listViewPhantomSystems.Margin = new System.Windows.Forms.Padding(2);
            this.listViewPhantomSystems.Name = "listViewPhantomSystems";
            this.listViewPhantomSystems.Size = new System.Drawing.Size(228, 335);
            this.listViewPhantomSystems.TabIndex = 10;
            this.listViewPhantomSystems.UseCompatibleStateImageBehavior = false;
            this.listViewPhantomSystems.View = System.Windows.Forms.View.Details;
            this.listViewPhantomSystems.DoubleClick += new System.EventHandler(this.listViewPhantomSystems_DoubleClick);
            // 
            // phantomSystem
            // 
            this.phantomSystem.Text = "Available Phantom Systems";
            this.phantomSystem.Width = 301;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(95, 26);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.addToolStripMenuItem.Text = "add";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToStockSetToolStripMenuItem_Click);
            // 
            // dgStocksSetList
            // 
            this.dgStocksSetList.AllowUserToAddRows = false;
            this.dgStocksSetList.AllowUserToDeleteRows = false;
            this.dgStocksSetList.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(250)))));
            this.dgStocksSetList.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgStocksSetList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgStocksSetList.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgStocksSetList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgStocksSetList.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(120)))), ((int)(((byte)(200)))));
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgStocksSetList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgStocksSetList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnStocks,
            this.columnAction});
            this.dgStocksSetList.ContextMenuStrip = this.contexMenuMultipleDeletion;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.MidnightBlue;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgStocksSetList.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgStocksSetList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgStocksSetList.EnableHeadersVisualStyles = false;
            this.dgStocksSetList.GridColor = System.Drawing.Color.LightGray;
            this.dgStocksSetList.Location = new System.Drawing.Point(2, 2);
            this.dgStocksSetList.Margin = new System.Windows.Forms.Padding(2);
            this.dgStocksSetList.Name = "dgStocksSetList";
            this.dgStocksSetList.ReadOnly = true;
            this.dgStocksSetList.RowHeadersVisible = false;
            this.dgStocksSetList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgStocksSetList.Size = new System.Drawing.Size(457, 335);
            this.dgStocksSetList.TabIndex = 1;
            this.dgStocksSetList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgStocksSetList_CellContentClick);
            this.dgStocksSetList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgStocksSetList_KeyDown);
            // 
            // columnStocks
            // 
            this.columnStocks.HeaderText = "Stocks";
            this.columnStocks.Name = "columnStocks";
            this.columnStocks.ReadOnly = true;
            // 
            // columnAction
            // 
            this.columnAction.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Red;
            dataGridViewCellStyle4.NullValue = "X";
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.Red;
            this.columnAction.DefaultCellStyle = dataGridViewCellStyle4;
            this.columnAction.HeaderText = "";
            this.columnAction.Name = "columnAction";
            this.columnAction.ReadOnly = true;
            this.columnAction.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.columnAction.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.columnAction.Width = 5;
            // 
            // contexMenuMultipleDeletion
            // 
            this.contexMenuMultipleDeletion.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteStocksToolStripMenuItem});
            this.contexMenuMultipleDeletion.Name = "contexMenuMultipleDeletion";
            this.contexMenuMultipleDeletion.Size = new System.Drawing.Size(145, 26);
            // 
            // deleteStocksToolStripMenuItem
            // 
            this.deleteStocksToolStripMenuItem.Name = "deleteStocksToolStripMenuItem";
            this.deleteStocksToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.deleteStocksToolStripMenuItem.Text = "Delete Stocks";
            this.deleteStocksToolStripMenuItem.Click += new System.EventHandler(this.deleteStocksToolStripMenuItem_Click);
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 4;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.Controls.Add(this.picDeleteStock, 3, 0);
            this.tableLayoutPanel4.Controls.Add(this.picAddNewStockSet, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.picCopyStockSet, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.cbSystemsStockSetList, 0, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(337, 31);
            this.tableLayoutPanel4.TabIndex = 0;
            // 
            // picDeleteStock
            // 
            this.picDeleteStock.BackColor = System.Drawing.Color.Transparent;
            this.picDeleteStock.Image = global::CyneVex.Properties.Resources.delete_a_file;
            this.picDeleteStock.Location = new System.Drawing.Point(310, 3);
            this.picDeleteStock.Name = "picDeleteStock";
            this.picDeleteStock.Size = new System.Drawing.Size(24, 25);
            this.picDeleteStock.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picDeleteStock.TabIndex = 14;
            this.picDeleteStock.TabStop = false;
            this.picDeleteStock.Click += new System.EventHandler(this.picDeleteStock_Click);
            // 
            // picAddNewStockSet
            // 
            this.picAddNewStockSet.BackColor = System.Drawing.Color.Transparent;
            this.picAddNewStockSet.Image = global::CyneVex.Properties.Resources.new_487543;
            this.picAddNewStockSet.Location = new System.Drawing.Point(250, 3);
            this.picAddNewStockSet.Name = "picAddNewStockSet";
            this.picAddNewStockSet.Size = new System.Drawing.Size(24, 25);
            this.picAddNewStockSet.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picAddNewStockSet.TabIndex = 12;
            this.picAddNewStockSet.TabStop = false;
            this.picAddNewStockSet.Click += new System.EventHandler(this.picAddNewStockSet_Click);
            // 
            // picCopyStockSet
            // 
            this.picCopyStockSet.BackColor = System.Drawing.Color.Transparent;
            this.picCopyStockSet.Image = global::CyneVex.Properties.Resources.Copy_512;
            this.picCopyStockSet.Location = new System.Drawing.Point(280, 3);
            this.picCopyStockSet.Name = "picCopyStockSet";
            this.picCopyStockSet.Size = new System.Drawing.Size(24, 25);
            this.picCopyStockSet.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picCopyStockSet.TabIndex = 13;
            this.picCopyStockSet.TabStop = false;
            this.picCopyStockSet.Click += new System.EventHandler(this.picCopyStockSet_Click);
            // 
            // cbSystemsStockSetList
            // 
            this.cbSystemsStockSetList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSystemsStockSetList.FormattingEnabled = true;
            this.cbSystemsStockSetList.Location = new System.Drawing.Point(3, 5);
            this.cbSystemsStockSetList.Name = "cbSystemsStockSetList";
            this.cbSystemsStockSetList.Size = new System.Drawing.Size(241, 21);
            this.cbSystemsStockSetList.TabIndex = 6;
            this.cbSystemsStockSetList.SelectedIndexChanged += new System.EventHandler(this.cbSystemsStockSetList_SelectedIndexChanged);
            // 
            // btnAddStock
            // 
            this.btnAddStock.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnAddStock.AutoSize = true;
            this.btnAddStock.Location = new System.Drawing.Point(269, 4);
            this.btnAddStock.Margin = new System.Windows.Forms.Padding(2);
            this.btnAddStock.Name = "btnAddStock";
            this.btnAddStock.Size = new System.Drawing.Size(67, 23);
            this.btnAddStock.TabIndex = 5;
            this.btnAddStock.Text = "Add Stock";
            this.btnAddStock.UseVisualStyleBackColor = true;
            this.btnAddStock.Click += new System.EventHandler(this.btnAddStock_Click);
            // 
            // txtStockName
            // 
            this.txtStockName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStockName.Location = new System.Drawing.Point(2, 5);
            this.txtStockName.Margin = new System.Windows.Forms.Padding(2);
            this.txtStockName.Name = "txtStockName";
            this.txtStockName.Size = new System.Drawing.Size(263, 20);
            this.txtStockName.TabIndex = 4;
            this.txtStockName.TextChanged += new System.EventHandler(this.TxtStockName_TextChanged);
            // 
            // columnStocksInSet
            // 
            this.columnStocksInSet.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnStocksInSet.HeaderText = "Stock";
            this.columnStocksInSet.Name = "columnStocksInSet";
            // 
            // gbStockSetFilesConfig
            // 
            this.gbStockSetFilesConfig.Controls.Add(this.tableLayoutPanel4);
            this.gbStockSetFilesConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbStockSetFilesConfig.Location = new System.Drawing.Point(3, 3);
            this.gbStockSetFilesConfig.Name = "gbStockSetFilesConfig";
            this.gbStockSetFilesConfig.Size = new System.Drawing.Size(343, 50);
            this.gbStockSetFilesConfig.TabIndex = 1;
            this.gbStockSetFilesConfig.TabStop = false;
            this.gbStockSetFilesConfig.Text = "StockSet files configurator";
            // 
            // gbStockConfigurator
            // 
            this.gbStockConfigurator.Controls.Add(this.tableLayoutPanel2);
            this.gbStockConfigurator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbStockConfigurator.Location = new System.Drawing.Point(352, 3);
            this.gbStockConfigurator.Name = "gbStockConfigurator";
            this.gbStockConfigurator.Size = new System.Drawing.Size(344, 50);
            this.gbStockConfigurator.TabIndex = 2;
            this.gbStockConfigurator.TabStop = false;
            this.gbStockConfigurator.Text = "Stock configurator";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.btnAddStock, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.txtStockName, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(338, 31);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 1;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel5.Controls.Add(this.tableLayoutPanel6, 0, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 2;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(705, 457);
            this.tableLayoutPanel5.TabIndex = 3;
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 2;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel6.Controls.Add(this.gbStockSetFilesConfig, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.gbStockConfigurator, 1, 0);
            this.tableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel6.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 1;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel6.Size = new System.Drawing.Size(699, 56);
            this.tableLayoutPanel6.TabIndex = 1;
            // 
            // tableLayoutPanel7
            // 
            this.tableLayoutPanel7.ColumnCount = 2;
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.52237F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.47763F));
            this.tableLayoutPanel7.Controls.Add(this.listViewPhantomSystems, 1, 0);
            this.tableLayoutPanel7.Controls.Add(this.dgStocksSetList, 0, 0);
            this.tableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel7.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            this.tableLayoutPanel7.RowCount = 1;
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel7.Size = new System.Drawing.Size(693, 339);
            this.tableLayoutPanel7.TabIndex = 13;
            // 
            // DialogStockSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(705, 457);
            this.Controls.Add(this.tableLayoutPanel5);
            this.Name = "DialogStockSelector";
            this.ShowIcon = false;
            this.Text = "Stock Selector";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableDialogStockSelectorButtons.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgStocksSetList)).EndInit();
            this.contexMenuMultipleDeletion.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picDeleteStock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAddNewStockSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCopyStockSet)).EndInit();
            this.gbStockSetFilesConfig.ResumeLayout(false);
            this.gbStockConfigurator.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.DataGridView dgStocksSetList;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnStocksInSet;
        private System.Windows.Forms.ListView listViewPhantomSystems;
        private System.Windows.Forms.ColumnHeader phantomSystem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.TextBox txtStockName;
        private System.Windows.Forms.Button btnAddStock;
        private System.Windows.Forms.TableLayoutPanel tableDialogStockSelectorButtons;
        private System.Windows.Forms.Button btnCancelChanges;
        private System.Windows.Forms.Button btnSaveStockSet;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnStocks;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnAction;
        private System.Windows.Forms.ComboBox cbSystemsStockSetList;
        private System.Windows.Forms.PictureBox picAddNewStockSet;
        private System.Windows.Forms.PictureBox picCopyStockSet;
        private System.Windows.Forms.PictureBox picDeleteStock;
        private System.Windows.Forms.GroupBox gbStockSetFilesConfig;
        private System.Windows.Forms.GroupBox gbStockConfigurator;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private System.Windows.Forms.ContextMenuStrip contexMenuMultipleDeletion;
        private System.Windows.Forms.ToolStripMenuItem deleteStocksToolStripMenuItem;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
    }
}
