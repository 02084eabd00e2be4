namespace ExportModule
{
    partial class ExportReport
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.sysDataGridViewReport = new System.Windows.Forms.DataGridView();
            this.colSourcePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSuccessCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFailCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sysDataGridViewSuccessPath = new System.Windows.Forms.DataGridView();
            this.colSuccessSourcePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSuccessDestinationPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sysDataGridViewFailedPath = new System.Windows.Forms.DataGridView();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnExportCSV = new System.Windows.Forms.Button();
            this.pnlTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sysDataGridViewReport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sysDataGridViewSuccessPath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sysDataGridViewFailedPath)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackgroundImage = global::ExportModule.Properties.Resources.TitleBack;
            this.pnlTitle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Controls.Add(this.picLogo);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Size = new System.Drawing.Size(700, 48);
            // 
            // picLogo
            // 
            this.picLogo.Image = global::ExportModule.Properties.Resources.prinovex;
            this.picLogo.Location = new System.Drawing.Point(8, 8);
            this.picLogo.Size = new System.Drawing.Size(32, 32);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(48, 14);
            this.lblTitle.Text = "Export Report";
            // 
            // sysDataGridViewReport
            // 
            this.sysDataGridViewReport.AllowUserToAddRows = false;
            this.sysDataGridViewReport.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.sysDataGridViewReport.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.colSourcePath, this.colSuccessCount, this.colFailCount });
            this.sysDataGridViewReport.Location = new System.Drawing.Point(12, 60);
            this.sysDataGridViewReport.ReadOnly = true;
            this.sysDataGridViewReport.RowHeadersVisible = false;
            this.sysDataGridViewReport.Size = new System.Drawing.Size(676, 300);
            this.sysDataGridViewReport.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.sysDataGridViewReport_CellContentClick);
            // 
            // colSourcePath, colSuccessCount, colFailCount
            // 
            this.colSourcePath.HeaderText = "Source Path";
            this.colSourcePath.FillWeight = 300F;
            this.colSuccessCount.HeaderText = "Success Count";
            this.colFailCount.HeaderText = "Fail Count";
            // 
            // sysDataGridViewSuccessPath
            // 
            this.sysDataGridViewSuccessPath.AllowUserToAddRows = false;
            this.sysDataGridViewSuccessPath.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.sysDataGridViewSuccessPath.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.colSuccessSourcePath, this.colSuccessDestinationPath });
            this.sysDataGridViewSuccessPath.Location = new System.Drawing.Point(12, 60);
            this.sysDataGridViewSuccessPath.ReadOnly = true;
            this.sysDataGridViewSuccessPath.RowHeadersVisible = false;
            this.sysDataGridViewSuccessPath.Size = new System.Drawing.Size(676, 300);
            // 
            // colSuccessSourcePath, colSuccessDestinationPath
            // 
            this.colSuccessSourcePath.HeaderText = "Source Path";
            this.colSuccessDestinationPath.HeaderText = "Destination Path";
            // 
            // sysDataGridViewFailedPath
            // 
            this.sysDataGridViewFailedPath.AllowUserToAddRows = false;
            this.sysDataGridViewFailedPath.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.sysDataGridViewFailedPath.Location = new System.Drawing.Point(12, 60);
            this.sysDataGridViewFailedPath.ReadOnly = true;
            this.sysDataGridViewFailedPath.RowHeadersVisible = false;
            this.sysDataGridViewFailedPath.Size = new System.Drawing.Size(676, 300);
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(12, 370);
            this.btnBack.Size = new System.Drawing.Size(120, 28);
            this.btnBack.Text = "Back to report";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnExportCSV
            // 
            this.btnExportCSV.Location = new System.Drawing.Point(568, 370);
            this.btnExportCSV.Size = new System.Drawing.Size(120, 28);
            this.btnExportCSV.Text = "Export in CSV";
            this.btnExportCSV.Click += new System.EventHandler(this.btnExportCSV_Click);
            // 
            // ExportReport
            // 
            this.BackgroundImage = global::ExportModule.Properties.Resources.back3;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(700, 410);
            this.Controls.Add(this.sysDataGridViewReport);
            this.Controls.Add(this.sysDataGridViewSuccessPath);
            this.Controls.Add(this.sysDataGridViewFailedPath);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnExportCSV);
            this.Controls.Add(this.pnlTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Export Report";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExportReport_FormClosing);
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sysDataGridViewReport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sysDataGridViewSuccessPath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sysDataGridViewFailedPath)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Label lblTitle;
        public System.Windows.Forms.DataGridView sysDataGridViewReport;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSourcePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSuccessCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFailCount;
        public System.Windows.Forms.DataGridView sysDataGridViewSuccessPath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSuccessSourcePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSuccessDestinationPath;
        public System.Windows.Forms.DataGridView sysDataGridViewFailedPath;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnExportCSV;
    }
}
