/*
 * Wraps an AlraviaDataGrid in a Panel that has a row of buttons for adding, deleting, saving,
 * cancelling, requerying and paging. Most of its public properties and methods pass straight
 * through to the grid, so every data call needs Activate to have loaded the grid first. The button
 * handlers turn clicks into grid calls. Grid clicks and double clicks are passed to optional
 * callbacks as the current row position. Messages go to an optional status bar panel, and a label
 * shows the row count after each Activate.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Data;
using Alravia.Data.UniversalDataProvider;



namespace Alravia.Forms
{
	public partial class AlraviaTableWindow : System.Windows.Forms.Panel
	{
		#region Declarations

		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnRequery;
		private System.Windows.Forms.StatusBarPanel m_statusBarPanel;
		private System.Windows.Forms.Button btnFirst;
		private System.Windows.Forms.Button btnPgup;
		private System.Windows.Forms.Button btnPgDn;
		private System.Windows.Forms.Button btnLast;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Label info;
		private System.Windows.Forms.Panel gridPanel;
		private AlraviaDataGrid alraviaDataGrid1;

		/// <summary>
		/// Called with the grid's current row position.
		/// </summary>
		public delegate void CallbackDelegate(int i);

		/// <summary>
		/// Stays null until ClickCallback is set; both callback properties can only be set, not
		/// read.
		/// </summary>
		private CallbackDelegate ClickCallbackHandler = null;

		private CallbackDelegate DblClickCallbackHandler = null;

		/// <summary>
		/// May be left null; SetMessage and GetMessage then do nothing and return "" instead of
		/// failing.
		/// </summary>
		public System.Windows.Forms.StatusBarPanel StatusBarPanel
		{
			get{ return m_statusBarPanel; }
			set{ m_statusBarPanel = value;}
		}



		public CallbackDelegate ClickCallback
		{
			set{ ClickCallbackHandler = value;}
		}

		public CallbackDelegate DblClickCallback
		{
			set{ DblClickCallbackHandler = value;}
		}


		/// <summary>
		/// Returns "" instead of throwing when the grid cannot read a row, for instance before
		/// Activate.
		/// </summary>
		public string SelectedItem
		{
			get{ return GetSelectedItem();}
		}

		public string Message
		{
			get{ return GetMessage(); }
			set{ SetMessage(value); }
		}

		public int Position
		{
			get { return alraviaDataGrid1.Position; }
			set { alraviaDataGrid1.Position =  value ; }
		}

		public int Count
		{
			get { return alraviaDataGrid1.Count; }
		}


		public AlraviaConnection Connection        
		{
			get { return alraviaDataGrid1.Connection ; }
			set { alraviaDataGrid1.Connection = value; }
		}

		public string SelectCommand
		{
			get { return alraviaDataGrid1.SelectCommand; }
			set { alraviaDataGrid1.SelectCommand = value; }
		}
	
	
		public string CaptionText
		{
			set { alraviaDataGrid1.CaptionText = value ; }
			get { return alraviaDataGrid1.CaptionText ; }
		}

		public Color AlternatingBackColor
		{
			get { return alraviaDataGrid1.AlternatingBackColor ; }
			set { alraviaDataGrid1.AlternatingBackColor = value ; }
		}

		public Color HeaderForeColor
		{
			get { return alraviaDataGrid1.HeaderForeColor ; }
			set { alraviaDataGrid1.HeaderForeColor = value ; }
		}

		public Color HeaderBackColor
		{
			get { return alraviaDataGrid1.HeaderBackColor ; }
			set { alraviaDataGrid1.HeaderBackColor = value ; }
		}
	

		public bool AllowSorting
		{
			get { return alraviaDataGrid1.AllowSorting ; }
			set { alraviaDataGrid1.AllowSorting = value ; }
		}

	
		public bool ReadOnly
		{
			get { return alraviaDataGrid1.ReadOnly ; }
			set { alraviaDataGrid1.ReadOnly = value ; }
		}


		/// <summary>
		/// Gives callers the inner grid for anything these pass-through members do not cover.
		/// </summary>
		public AlraviaDataGrid Grid
		{
			get { return alraviaDataGrid1; }
		}
		#endregion




		#region Constructor/Destructor

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// InitializeGrid has an empty body, so the child controls are made by InitializeComponent.
		/// </summary>
		public AlraviaTableWindow()
		{

			InitializeGrid();
			InitializeComponent();
			
		}


		/// <summary>
		/// Disposes the designer container only on an explicit Dispose, then lets Panel dispose its
		/// child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region event handlers




		private void InitializeGrid ()
		{
						

		}

		public void SetMessage( string s )
		{
			if ( this.StatusBarPanel != null )
			{
				this.StatusBarPanel.Text = s ;
			}
		}

		public string GetMessage()
		{
			if ( this.StatusBarPanel != null )
			{
				return this.StatusBarPanel.Text  ;
			}
			else 
			{
				return "";
			}
		}


		public string GetSelectedItem()
		{
                   try
		   {  
                         return alraviaDataGrid1.SelectedItem;
		   }
                   catch
		   {
                        return "";

		   }
		}


		/// <summary>
		/// Shows the buttons and writes the row count to the label: 25 rows give " 25 record(s)
		/// selected.".
		/// </summary>
		public void Activate()
		{
			alraviaDataGrid1.Activate();
			buttonPanel.Visible = true ;

			info.Text = " " + this.Count + " record(s) selected.";
		}

		/// <summary>
		/// Unlike Activate(), this leaves the button panel's visibility unchanged.
		/// </summary>
		public void Activate(string selectCommand)
		{
			alraviaDataGrid1.Activate(selectCommand);
			info.Text = " " + this.Count + " record(s) selected.";
		}
		/// <summary>
		/// Unbinds and disables the grid and clears the count label.
		/// </summary>
		public void Deactivate()
		{
			 alraviaDataGrid1.Deactivate();
				info.Text = "";
		}

		public DataRow GetRow()
		{
			return alraviaDataGrid1.GetRow();
		}
	
	
		public void Commit()
		{
			alraviaDataGrid1.Commit();

		}
	
		public void Rollback()
		{
			alraviaDataGrid1.Rollback();
		}
		
		/// <summary>
		/// Removes the current row from the database at once rather than at the next Commit.
		/// </summary>
		public void Delete()
		{
			alraviaDataGrid1.Delete();
		}

		public void Add()
		{
			alraviaDataGrid1.Add();
		}

		public void Add( object[] values )
		{
			alraviaDataGrid1.Add( values );
		}	
	

		public void Requery(string selectCommand)
		{
			alraviaDataGrid1.Requery(selectCommand);
		}


		/// <summary>
		/// The grid and gridPanel fill the height buttonPanel leaves free; a 400-pixel panel with a
		/// 40-pixel buttonPanel gives 360.
		/// </summary>
		private void AlraviaTableWindow_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			gridPanel.Size = new Size( this.Width , this.Height - buttonPanel.Height );
			alraviaDataGrid1.Size = new Size( this.Width , this.Height - buttonPanel.Height );
		
		}

		/// <summary>
		/// Count is read before the row is added, so the new row sits at that old count and
		/// Position is set to one more: 5 rows give a new row at 5 and Position 6.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			int index = this.Count ;

			this.Add();

			this.Position =  index + 1 ;
		}
	
		/// <summary>
		/// Reloads with the stored SelectCommand into a new DataSet, so edits not yet saved are not
		/// kept.
		/// </summary>
		private void btnRequery_Click(object sender, System.EventArgs e)
		{
			this.Requery();
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			this.Delete();
		}

		/// <summary>
		/// Throws away unsaved edits, reloads the rows and keeps the same position.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Rollback();
		}
	

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			Commit();
		}

		/// <summary>
		/// Sets Position to Count.
		/// </summary>
		private void btnLast_Click(object sender, System.EventArgs e)
		{

			alraviaDataGrid1.MoveLast();
	
		}

		/// <summary>
		/// The paging buttons move by the number of rows the grid shows, within 0 and Count.
		/// </summary>
		private void btnPgDn_Click(object sender, System.EventArgs e)
		{
			alraviaDataGrid1.MoveNext();

		}

		private void btnPgup_Click(object sender, System.EventArgs e)
		{
			alraviaDataGrid1.MovePrevious();
		}

		private void btnFirst_Click(object sender, System.EventArgs e)
		{
		 alraviaDataGrid1.MoveFirst();
		}

		public void Requery()
		{
			alraviaDataGrid1.Requery();
		}

		/// <summary>
		/// The double-click callback runs only when one has been set, and gets the grid's position
		/// at the moment of the click.
		/// </summary>
		private void alraviaDataGrid1_DoubleClick(object sender, System.EventArgs e)
		{
			if (DblClickCallbackHandler != null)
			{
				DblClickCallbackHandler(this.alraviaDataGrid1.Position);
			}	
		}

		private void alraviaDataGrid1_Click(object sender, System.EventArgs e)
		{
			if (ClickCallbackHandler != null)
			{
				ClickCallbackHandler(this.alraviaDataGrid1.Position);
			}	
		}





		#endregion
	}
}
