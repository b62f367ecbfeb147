namespace Alravia.Forms
{
	public partial class AlraviaTableWindow
	{
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.info = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnLast = new System.Windows.Forms.Button();
			this.btnPgDn = new System.Windows.Forms.Button();
			this.btnPgup = new System.Windows.Forms.Button();
			this.btnFirst = new System.Windows.Forms.Button();
			this.btnRequery = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.gridPanel = new System.Windows.Forms.Panel();
			this.alraviaDataGrid1 = new Alravia.Forms.AlraviaDataGrid();
			this.buttonPanel.SuspendLayout();
			this.gridPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.info);
			this.buttonPanel.Controls.Add(this.btnAdd);
			this.buttonPanel.Controls.Add(this.btnLast);
			this.buttonPanel.Controls.Add(this.btnPgDn);
			this.buttonPanel.Controls.Add(this.btnPgup);
			this.buttonPanel.Controls.Add(this.btnFirst);
			this.buttonPanel.Controls.Add(this.btnRequery);
			this.buttonPanel.Controls.Add(this.btnDelete);
			this.buttonPanel.Controls.Add(this.btnCancel);
			this.buttonPanel.Controls.Add(this.btnOk);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Height = 40;
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Visible = false;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(4, 8);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(60, 24);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(68, 8);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(60, 24);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(132, 8);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(60, 24);
			this.btnDelete.TabIndex = 2;
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnRequery
			// 
			this.btnRequery.Location = new System.Drawing.Point(196, 8);
			this.btnRequery.Name = "btnRequery";
			this.btnRequery.Size = new System.Drawing.Size(60, 24);
			this.btnRequery.TabIndex = 3;
			this.btnRequery.Text = "Requery";
			this.btnRequery.Click += new System.EventHandler(this.btnRequery_Click);
			// 
			// btnFirst
			// 
			this.btnFirst.Location = new System.Drawing.Point(260, 8);
			this.btnFirst.Name = "btnFirst";
			this.btnFirst.Size = new System.Drawing.Size(60, 24);
			this.btnFirst.TabIndex = 4;
			this.btnFirst.Text = "First";
			this.btnFirst.Click += new System.EventHandler(this.btnFirst_Click);
			// 
			// btnPgup
			// 
			this.btnPgup.Location = new System.Drawing.Point(324, 8);
			this.btnPgup.Name = "btnPgup";
			this.btnPgup.Size = new System.Drawing.Size(60, 24);
			this.btnPgup.TabIndex = 5;
			this.btnPgup.Text = "PgUp";
			this.btnPgup.Click += new System.EventHandler(this.btnPgup_Click);
			// 
			// btnPgDn
			// 
			this.btnPgDn.Location = new System.Drawing.Point(388, 8);
			this.btnPgDn.Name = "btnPgDn";
			this.btnPgDn.Size = new System.Drawing.Size(60, 24);
			this.btnPgDn.TabIndex = 6;
			this.btnPgDn.Text = "PgDn";
			this.btnPgDn.Click += new System.EventHandler(this.btnPgDn_Click);
			// 
			// btnLast
			// 
			this.btnLast.Location = new System.Drawing.Point(452, 8);
			this.btnLast.Name = "btnLast";
			this.btnLast.Size = new System.Drawing.Size(60, 24);
			this.btnLast.TabIndex = 7;
			this.btnLast.Text = "Last";
			this.btnLast.Click += new System.EventHandler(this.btnLast_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(516, 8);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(60, 24);
			this.btnAdd.TabIndex = 8;
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// info
			// 
			this.info.AutoSize = true;
			this.info.Location = new System.Drawing.Point(580, 12);
			this.info.Name = "info";
			this.info.Text = "";
			// 
			// gridPanel
			// 
			this.gridPanel.Controls.Add(this.alraviaDataGrid1);
			this.gridPanel.Location = new System.Drawing.Point(0, 0);
			this.gridPanel.Name = "gridPanel";
			// 
			// alraviaDataGrid1
			// 
			this.alraviaDataGrid1.Location = new System.Drawing.Point(0, 0);
			this.alraviaDataGrid1.Name = "alraviaDataGrid1";
			this.alraviaDataGrid1.Click += new System.EventHandler(this.alraviaDataGrid1_Click);
			this.alraviaDataGrid1.DoubleClick += new System.EventHandler(this.alraviaDataGrid1_DoubleClick);
			// 
			// AlraviaTableWindow
			// 
			this.Controls.Add(this.gridPanel);
			this.Controls.Add(this.buttonPanel);
			this.Size = new System.Drawing.Size(640, 400);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.AlraviaTableWindow_Layout);
			this.buttonPanel.ResumeLayout(false);
			this.buttonPanel.PerformLayout();
			this.gridPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
