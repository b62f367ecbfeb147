/*
 * Shows the rows of an SQL select in a Windows Forms grid and writes edits back through an
 * AlraviaDataAdapter. Activate builds a new adapter, command builder and DataSet, fills the
 * DataSet and binds the grid to its first table. The members that read ds, namely Position, Count,
 * GetRow and the Move, Add, Commit and Rollback methods, need Activate to have run first. Commit
 * sends changes through the adapter, whose RowUpdating event lets OnRowUpdating pick each row's
 * command from the command builder.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Alravia.Data.UniversalDataProvider;
namespace Alravia.Forms {
    public class AlraviaDataGrid  : DataGrid
    {
        private string m_selectCommand;
        private AlraviaConnection m_connection;




        /// <summary>
        /// Joins the current row's values, trailing spaces trimmed, with "|" between them, trying
        /// column indexes 0 to 127. An index that throws, such as one past the last column, is
        /// skipped. Every index above 0 that succeeds adds a separator before its value, so a row
        /// of "A  " and "B" gives "A|B".
        /// </summary>
        public string SelectedItem
        {
             get 
             { 
              string s = "";
              string t;
              for(int i = 0; i < 128; i++)
              {
               try
               {  
                  t = this[this.CurrentRowIndex,i].ToString();
                  if (i > 0)
                  {
                      s+= "|";
                  }
                  s+= t.TrimEnd();
               }
               catch
               {

               }
              }
               return s; 
             }

        }
        /// <summary>
        /// Reads and moves the binding manager of the first table in ds, which is the same manager
        /// the grid is bound to.
        /// </summary>
        public int Position
        {
             get { return this.BindingContext[ds,ds.Tables[0].TableName].Position ; }
             set { this.BindingContext[ds,ds.Tables[0].TableName].Position =  value ; }
        }
        public int Count
        {
             get { return this.BindingContext[ds,ds.Tables[0].TableName].Count; }
        }
        public AlraviaConnection Connection        
        {
             get { return m_connection ; }
             set { m_connection = value; }
        }

        public string SelectCommand
        {
             get { return m_selectCommand; }
             set { m_selectCommand = value; }
        }




        /// <summary>
        /// Replaced on every Activate call and read by every data method below; ds and da are set
        /// to null by Deactivate.
        /// </summary>
        AlraviaDataAdapter da = null;
        DataSet ds = null;
        AlraviaCommandBuilder cb = null;

       
   
        public AlraviaDataGrid()
        {
        }

        public AlraviaDataGrid( AlraviaConnection connection , string selectCommand )
        {


     
                  m_connection = connection;

                  m_selectCommand = selectCommand;
         
        }
        public void Activate()
        {
            Activate(m_selectCommand);
        }
        /// <summary>
        /// Each call replaces the adapter, builder and DataSet, so edits not yet committed are not
        /// carried into the new set. The handlers are attached to the new adapter so that each call
        /// wires them to it.
        /// </summary>
        public void Activate(string selectCommand)
        {

            da = new AlraviaDataAdapter( selectCommand , m_connection );

            da.AcceptChangesDuringFill = true;
            
            cb = new AlraviaCommandBuilder(da);

            ds = new DataSet();

            da.Fill(ds);

            this.SetDataBinding(ds, ds.Tables[0].TableName );

            
           
                 da.RowUpdating += new AlraviaRowUpdatingEventHandler( OnRowUpdating);
                 da.RowUpdated += new AlraviaRowUpdatedEventHandler( OnRowUpdated);


            this.Visible = true;

            this.Enabled = true;
         

        }

        /// <summary>
        /// Does nothing until Activate has run, and does nothing again after a first call, because
        /// ds is then null.
        /// </summary>
        public void Deactivate()
        {

            if ( ds != null )
            {

                
                 ds.Tables[0].Clear();
                 ds.Dispose();
                 ds = null;
                 da.Dispose();
                 da = null;
                 this.SetDataBinding(null, null);
                 this.Enabled = false;

            }
        }
     
        /// <summary>
        /// Returns the DataRow behind the binding manager's current item.
        /// </summary>
        public DataRow GetRow()
        {
               BindingManagerBase bmb = this.BindingContext[ds,ds.Tables[0].TableName ];

               DataRowView dv = (DataRowView) bmb.Current;

               return dv.Row;
        }
        public void MoveFirst()
        {
           
           this.Position = 0;
        
        }

    

        /// <summary>
        /// Moves forward by one screen of rows, capped at Count: Position 10, VisibleRowCount 20
        /// and Count 25 give 30, which is cut to 25.
        /// </summary>
        public void MoveNext()
        {
           
           int index = this.Position + this.VisibleRowCount;

           if ( index >= this.Count )
           {
              index = this.Count;
           }

           this.Position = index;

        }

        /// <summary>
        /// Moves back by one screen, stopping at 0: Position 5 with 20 visible rows gives 0.
        /// </summary>
        public void MovePrevious()
        {
 
           int index = this.Position - this.VisibleRowCount;

           if ( index < 0 )
           {
              index = 0;
           }

           this.Position = index;

        }
        public void MoveLast()
        {

               this.Position = this.Count ;

        }
        public void Commit()
        {
             da.Update(ds);
        }

        /// <summary>
        /// The position is read before Requery because Requery binds a new DataSet, and it is then
        /// set again on that new set. Requery reloads with m_selectCommand, not with a command
        /// passed to Activate(string).
        /// </summary>
        public void Rollback()
        {

            ds.RejectChanges();

            int currentPosition = this.BindingContext[ds,ds.Tables[0].TableName].Position;

            this.Requery();

            this.BindingContext[ds,ds.Tables[0].TableName].Position = currentPosition;
          


        }


        /// <summary>
        /// The builder is pointed at the row before it is marked deleted, and Commit writes the
        /// delete to the database at once.
        /// </summary>
        public void Delete()
        {
           DataRow row = this.GetRow();

     
              cb.SetPosition(row, StatementType.Delete);

              row.Delete();

              this.Commit();
 
        
        }

        public void Add()
        {
 
               DataRow row = ds.Tables[0].NewRow();

               ds.Tables[0].Rows.Add(row);
 
        }

        public void Add( object[] values )
        {
           
                ds.Tables[0].Rows.Add(values);
       
        }
        public void Requery(string selectCommand)
        {    
             this.Activate(selectCommand);
        }

        public void Requery()
        {
             Activate();
        }
        /// <summary>
        /// Runs once for each changed row during Commit. The builder is positioned on that row and
        /// rebuilds its commands, so the adapter's Update, Delete or Insert command is chosen by
        /// the row's statement type. Nothing happens before Activate has created cb.
        /// </summary>
        protected void OnRowUpdating(object sender, AlraviaRowUpdatingEventArgs e) 
        {

          if ( cb != null )
          {

             
             cb.SetPosition( e.Row,e.StatementType);
             cb.BuildCommands();


             if (e.StatementType == StatementType.Update)
             {
                 e.Command = da.UpdateCommand;
             }


             if (e.StatementType == StatementType.Delete)
             {
                 e.Command = da.DeleteCommand;
             }

             
             if (e.StatementType == StatementType.Insert)
             {
                   e.Command = da.InsertCommand;
                   // Inserts are executed here and the adapter is told to skip the row, so it does
                   // not run the insert a second time; the row is then saved, so its changes are
                   // accepted.
                   e.Command.ExecuteNonQuery();
                   e.Status = UpdateStatus.SkipCurrentRow;
                   e.Row.AcceptChanges();
  

             }
          }
            

        }
        protected void OnRowUpdated(object sender, AlraviaRowUpdatedEventArgs e) 
        {

        }
      

    
    }
}
