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
			this.panel1 = new System.Windows.Forms.Panel();
			this.info = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.btnLast = new System.Windows.Forms.Button();
			this.btnPgDn = new System.Windows.Forms.Button();
			this.btnPgup = new System.Windows.Forms.Button();
			this.btnFirst = new System.Windows.Forms.Button();
			this.btnRequery = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.alraviaDataGrid1 = new Alravia.Forms.AlraviaDataGrid();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.info);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.btnLast);
			this.panel1.Controls.Add(this.btnPgDn);
			this.panel1.Controls.Add(this.btnPgup);
			this.panel1.Controls.Add(this.btnFirst);
			this.panel1.Controls.Add(this.btnRequery);
			this.panel1.Controls.Add(this.btnDelete);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnOk);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Height = 40;
			this.panel1.Name = "panel1";
			this.panel1.Visible = false;
			// 
			// buttons, left to right
			// 
			InitializeButton(this.btnOk, "btnOk", "OK", 0, new System.EventHandler(this.btnOk_Click));
			InitializeButton(this.btnCancel, "btnCancel", "Cancel", 1, new System.EventHandler(this.btnCancel_Click));
			InitializeButton(this.btnDelete, "btnDelete", "Delete", 2, new System.EventHandler(this.btnDelete_Click));
			InitializeButton(this.btnRequery, "btnRequery", "Requery", 3, new System.EventHandler(this.btnRequery_Click));
			InitializeButton(this.btnFirst, "btnFirst", "First", 4, new System.EventHandler(this.btnFirst_Click));
			InitializeButton(this.btnPgup, "btnPgup", "PgUp", 5, new System.EventHandler(this.btnPgup_Click));
			InitializeButton(this.btnPgDn, "btnPgDn", "PgDn", 6, new System.EventHandler(this.btnPgDn_Click));
			InitializeButton(this.btnLast, "btnLast", "Last", 7, new System.EventHandler(this.btnLast_Click));
			InitializeButton(this.button1, "button1", "Add", 8, new System.EventHandler(this.button1_Click));
			// 
			// info
			// 
			this.info.AutoSize = true;
			this.info.Location = new System.Drawing.Point(4 + 9 * 64, 12);
			this.info.Name = "info";
			this.info.Text = "";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.alraviaDataGrid1);
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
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
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Size = new System.Drawing.Size(640, 400);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.AlraviaTableWindow_Layout);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void InitializeButton(System.Windows.Forms.Button button, string name, string text, int index, System.EventHandler click)
		{
			button.Location = new System.Drawing.Point(4 + index * 64, 8);
			button.Name = name;
			button.Size = new System.Drawing.Size(60, 24);
			button.Text = text;
			button.Click += click;
		}
		#endregion
	}
}
