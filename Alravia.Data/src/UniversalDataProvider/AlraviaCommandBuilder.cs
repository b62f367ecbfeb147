using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Data.Common;
using System.Text;

namespace Alravia.Data.UniversalDataProvider
{
public class AlraviaCommandBuilder : System.ComponentModel.Component
{
   private AlraviaDataAdapter m_DataAdapter;
   private System.Data.DataTable m_DataTable;
   private char[] m_FieldTypes;
   #region Attributes
    /// <summary>AlraviaCommandBuilder.DataAdapter </summary>
   public AlraviaDataAdapter DataAdapter
   {
      get { return m_DataAdapter; }
	  set 
      { 
          m_DataAdapter = value; 
          RefreshSchema();
          // The adapter is linked back to this builder after the schema has been read for the new
          // adapter.
          m_DataAdapter.CommandBuilder = this; 
          m_Gateway = m_DataAdapter.Gateway;
      }
   }
    /// <summary>AlraviaCommandBuilder.Gateway if any </summary>
    public string Gateway 
    { 
        get 
        { 
            // When no gateway has been set, it is taken from the adapter on first read.
            if (m_Gateway == null && m_DataAdapter != null)
            {
                m_Gateway = m_DataAdapter.Gateway;
            }
            return m_Gateway; 
        } 
        set 
        { 
            m_Gateway = value; 
        } 
    }
    /// <summary>AlraviaCommandBuilder.QuotePrefix currently not supported </summary>
    public string QuotePrefix
    {
        get { return m_QuotePrefix; }
        set { m_QuotePrefix = value; }
    }

    /// <summary>AlraviaCommandBuilder.QuoteSuffix currently not supported </summary>
    public string QuoteSuffix   
    {
        get { return m_QuoteSuffix; }
        set { m_QuoteSuffix = value; }
    }
    #endregion

    /// <summary>Store the generated SelectCommand</summary>
    private AlraviaCommand m_SelectCommand = null;
    private string m_Rowid = "";
    private string m_RowidType = "";
    private int m_RowidOrdinal = -1;
    private System.Data.DataRow m_CurrentDataRow = null;
    private string m_BaseTableName = "";
    private string m_QuotePrefix = "\"";
    private string m_QuoteSuffix = "\"";
    private string m_Gateway = null;

    /// <summary>Create a AlraviaCommandBuilder</summary>
    public AlraviaCommandBuilder(){}

    /// <summary>Create a AlraviaCommandBuilder for a specified AlraviaDataAdapter</summary>
    /// <param name="DataAdapter">The data adapter being updated</param>
    public AlraviaCommandBuilder (AlraviaDataAdapter DataAdapter)
    {
        // The current SelectCommand is stored before RefreshSchema runs, so the schema is loaded
        // only when none has been cached yet.
        m_DataAdapter = DataAdapter;
        m_SelectCommand = DataAdapter.SelectCommand;
        m_DataAdapter.CommandBuilder = this;
        m_Gateway = m_DataAdapter.Gateway;
        RefreshSchema();
    }

    /// <summary>Generate all required parameters of a AlraviaCommand needed by the 
    /// AlraviaDataAdapter</summary>
    /// <param name="command">The AlraviaCommand we want to generate the 
    /// Parameters for</param>
    public static void DeriveParameters (AlraviaCommand command)
    {
    }

    /// <summary>
    /// Diagnostic output target. println does nothing until SetOutput has been given a text box.
    /// </summary>
    private static System.Windows.Forms.TextBox output = null;
	public static void SetOutput(TextBox outp)
	{
		output = outp;
	}
    /// <summary>Write a message to the current output stream</summary>
    /// <param name="s">Message to write</param>
    public static void println(string s)
    {
        if (output == null) return;
		output.AppendText(s + "\r\n");
    }

    /// <summary>Display the whole DataTable</summary>
    /// <param name="dt">DataTable to display</param>
    public static void DisplayDataTable(System.Data.DataTable dt)
    {
        int nrows = dt.Rows.Count;
        // Row numbers in the output start at 1, while the index into Rows starts at 0.
        for (int i = 1; i <= nrows; i++)
        {
            AlraviaCommandBuilder.println("*** Row #" + i);
            System.Data.DataRow dr = dt.Rows[i - 1];
            int ncols = dr.ItemArray.Length;
            for (int j = 0; j < ncols; j++)
            {
                object o = dr.ItemArray.GetValue(j);
                string colName = dt.Columns[j].ColumnName;
                AlraviaCommandBuilder.println("ColumnName=" + colName + ", value=" + o.ToString());
            }
        }
    }
    /// <summary>Builds all AlraviaCommand objects of a AlraviaDataAdapter.UpdateCommand, 
    /// AlraviaDataAdapter.InsertCommand, and AlraviaDataAdapter.DeleteCommand</summary>
    public void BuildCommands()
    {
        // Each statement type is built independently, so a failure while building one does not
        // prevent the others. Errors are discarded.
        try
        {
            this.BuildCommand(StatementType.Update); 
        }
        catch
        {
        }
        try
        {
            this.BuildCommand(StatementType.Delete); 
        }
        catch
        {
        }
        try
        {
            this.BuildCommand(StatementType.Insert); 
        }
        catch
        {
        }
    }

    /// <summary>Builds a AlraviaCommand for a specified StatementType</summary>
    /// <param name="st">StatementType to generate for</param>
    public void BuildCommand(System.Data.StatementType st)
    {
        // A deleted row cannot be read, so no command is built for it and the adapter keeps its
        // previous command. With no row, the placeholders are built.
        if (m_CurrentDataRow != null && RowIsDeleted())
        {
            return;
        }
        if (st == System.Data.StatementType.Update)
        {
            m_DataAdapter.UpdateCommand = GetUpdateCommand();
            if (m_DataAdapter.UpdateCommand != null)
            {
                m_DataAdapter.UpdateCommand.DataAdapter = m_DataAdapter;
            }
        }
        if (st == System.Data.StatementType.Delete)
        {
            m_DataAdapter.DeleteCommand = GetDeleteCommand();
            if (m_DataAdapter.DeleteCommand != null)
            {
                m_DataAdapter.DeleteCommand.DataAdapter = m_DataAdapter;
            }
        }
        if (st == System.Data.StatementType.Insert)
        {
            m_DataAdapter.InsertCommand = GetInsertCommand();
            if (m_DataAdapter.InsertCommand != null)
            {
                m_DataAdapter.InsertCommand.DataAdapter = m_DataAdapter;
            }
        }
    }

    /// <summary>Position AlraviaCommandBuilder at a specified row in the DataTable with a
    /// specified StatementType</summary>
    /// <param name="r">Position DataRow</param>
    /// <param name="st">StatementType to generate for</param>
    public void SetPosition(System.Data.DataRow r, System.Data.StatementType st)
    {
        m_CurrentDataRow = r;
        this.BuildCommand(st);
    }

    /// <summary>Get the UpdateCommand generated by AlraviaCommandBuilder</summary>
    /// <returns>Generated AlraviaCommand</returns>
	public AlraviaCommand GetUpdateCommand()
    {
        StringBuilder cmd = new StringBuilder();
        if (m_CurrentDataRow == null)
        {
            // A placeholder with no connection. AlraviaCommand.IsSpecialCommand recognises this
            // exact text and swaps in the adapter's real UpdateCommand text, so the two strings
            // must stay identical.
            return new AlraviaCommand("UPDATE TABLE SET XXX=XXX WHERE XXX");
        }
        cmd.Append("UPDATE ");
        cmd.Append(m_BaseTableName);
        cmd.Append(" SET ");
        cmd.Append(GetUpdateList());
        cmd.Append(" WHERE ");
        object o;
        bool ischar;
        // If the schema found no unique column, the row is identified by comparing the original
        // values of all searchable columns. Otherwise only the unique column is compared, and its
        // value is quoted when its type name is "char".
        if (m_RowidOrdinal < 0)
        {
            o = 0;
            ischar = false;
            cmd.Append(GetWhereExpression());
        }
        else
        {
            o = m_CurrentDataRow[m_RowidOrdinal];
            ischar = m_RowidType.ToLower() == "char";
            if (ischar)
            {
                o = "'" + ((string) o).Replace("'", "''") + "'";
            }
            cmd.Append(m_Rowid + "=" + o);
        }
        return new AlraviaCommand(cmd.ToString(), m_DataAdapter.Connection);
    }

    /// <summary>Returns the UPDATE <column> = <value> expression for specified 
    /// AlraviaCommand </summary>
    /// <returns>The generated expression</returns>
    private string GetUpdateList()
    {
        StringBuilder sql = new StringBuilder();
        object oldv, newv;
        int i, j = 0;
        for (i = 0; i < m_CurrentDataRow.ItemArray.Length; i++)
        {
            oldv = m_CurrentDataRow[i, System.Data.DataRowVersion.Original];
            newv = m_CurrentDataRow[i, System.Data.DataRowVersion.Current];
            // Only columns that are found to differ are placed in the SET list, separated by
            // commas, for example "NAME='Smith',QTY=3".
            if (!Equals(oldv, newv))
            {
                if (j > 0)
                {
                    sql.Append(",");
                }
                sql.Append(m_CurrentDataRow.Table.Columns[i].ColumnName);
                sql.Append("=");
                sql.Append(GetColumnValue(newv));
                j++;
            }
        }
        return sql.ToString();
    }

    /// <summary>Returns the correct string representation of a column in a Alravia database
    /// table </summary>
    /// <param name="obj">The object within the string needs to be 'cooked'</param>
    /// <returns>The cooked string</returns>
    private string GetColumnValue(object obj)
    {
        // Strings have trailing spaces removed and quotes doubled, then are quoted. Dates go
        // through DateToString. A database null is NULL. All other values use ToString, so
        // booleans become True or False. A null obj throws because GetType is called on it.
        if (obj == DBNull.Value)
        {
            return "NULL";
        }
        if (obj.GetType() == typeof(string))
        {
            string s = obj.ToString().TrimEnd();
            s = s.Replace("'", "''");
            return "'" + s + "'";
        }
        if (obj.GetType() == typeof(DateTime))
        {
            return DateToString((DateTime) obj);
        }
        if (obj.GetType() == typeof(bool))
        {
            return obj.ToString();
        }
        return obj.ToString();
    }

    /// <summary>Rows are marked for deletion are not updatable. This function checks whether 
    /// the specified is so marked</summary>
    /// <returns>True if the row is marked for deletion</returns>
    private bool RowIsDeleted()
    {
        // Reading ItemArray on a row in the Deleted state throws, and this method relies on that
        // exception to detect deletion.
        int n = 0;
        try
        {
            n = m_CurrentDataRow.ItemArray.Length;
            return false;
        }
        catch
        {
            return true;
        }
    }

    /// <summary>Get the where expression for generated AlraviaCommand</summary>
    /// <returns>Generated expression</returns>
    private string GetWhereExpression()
    {
        StringBuilder sql = new StringBuilder();
        object oldv;
        int j = 0;
        for (int i = 0; i < m_CurrentDataRow.ItemArray.Length; i++)
        {
            // Fields of type 'M' and 'G' are not compared in the WHERE clause. Each remaining
            // column becomes a bracketed term joined with "and", for example "(A='x') and (B IS NULL)".
            // m_FieldTypes must match the row's columns in length and order.
            if (m_FieldTypes[i] != 'M' && m_FieldTypes[i] != 'G')
            {
                oldv = m_CurrentDataRow[i, System.Data.DataRowVersion.Original];
                if (j > 0)
                {
                    sql.Append(") and (");
                }
                else
                {
                    sql.Append("(");
                }
                sql.Append(m_CurrentDataRow.Table.Columns[i].ColumnName);
                sql.Append(oldv == DBNull.Value ? " IS NULL" : "=" + GetColumnValue(oldv));
                j++;
            }
        }
        sql.Append(")");
        return sql.ToString();
    }

    /// <summary>Converts the DateTime type into a string</summary>
    /// <param name="date">Date to convert</param>
    /// <returns>The converted string</returns>
    public string DateToString(DateTime date)
    {
        // When a gateway is set, the date is sent as quoted text. Otherwise it is wrapped in
        // stod() so the server converts it.
        if (Gateway != null && Gateway.Length > 0)
        {
            return "'" + AlraviaVariable.dateToText(date) + "'";
        }
        return "stod('" + AlraviaVariable.dateToAnsii(date) + "')";
    }

    /// <summary>Get the InsertCommand generated by AlraviaCommandBuilder</summary>
    /// <returns>Generated AlraviaCommand</returns>
	public AlraviaCommand GetInsertCommand()
    {
        StringBuilder cmd = new StringBuilder();
        if (m_CurrentDataRow == null)
        {
            // This placeholder must match the text tested in AlraviaCommand.IsSpecialCommand
            // exactly.
            return new AlraviaCommand("INSERT INTO XXX VALUES ('')");
        }
        cmd.Append("INSERT INTO ");
        cmd.Append(m_BaseTableName);
        // No column list is written, so values are matched to table columns by position. The
        // DataRow's column order must therefore be the same as the table's.
        cmd.Append(" VALUES (");
        cmd.Append(GetInsertList());
        cmd.Append(")");
        return new AlraviaCommand(cmd.ToString(), m_DataAdapter.Connection);
    }

    /// <summary>Returns the list of values to insert a new row</summary>
    /// <returns>The generated expression</returns>
    private string GetInsertList()
    {
        StringBuilder sql = new StringBuilder();
        object oldv;
        int j = 0;
        for (int i = 0; i < m_CurrentDataRow.ItemArray.Length; i++)
        {
            oldv = m_CurrentDataRow[i, System.Data.DataRowVersion.Current];
            if (j > 0)
            {
                sql.Append(",");
            }
            sql.Append(GetColumnValue(oldv));
            j++;
        }
        return sql.ToString();
    }

    /// <summary>Get the DeleteCommand generated by AlraviaCommandBuilder</summary>
    /// <returns>Generated AlraviaCommand</returns>
    public AlraviaCommand GetDeleteCommand()
    {
        StringBuilder cmd = new StringBuilder();
        if (m_CurrentDataRow == null)
        {
            // This placeholder must match the text tested in AlraviaCommand.IsSpecialCommand
            // exactly.
            return new AlraviaCommand("DELETE FROM XXX WHERE XXX");
        }
        cmd.Append("DELETE FROM ");
        cmd.Append(m_BaseTableName);
        cmd.Append(" WHERE ");
        object o;
        bool ischar;
        if (m_RowidOrdinal < 0)
        {
            o = 0;
            ischar = false;
            cmd.Append(GetWhereExpression());
        }
        else
        {
            o = m_CurrentDataRow[m_RowidOrdinal];
            ischar = m_RowidType.ToLower() == "char";
            if (ischar)
            {
                o = "'" + ((string) o).Replace("'", "''") + "'";
            }
            cmd.Append(m_Rowid + "=" + o);
        }
        return new AlraviaCommand(cmd.ToString(), m_DataAdapter.Connection);
    }

    /// <summary>Update the database schema information associated with the AlraviaCommandBuilder.
    /// If SelectCommand is new, then the schema information is refreshed.</summary>
    public void RefreshSchema ()
    {
            if (m_DataAdapter == null) return;
            // The schema is read again only when the adapter's SelectCommand has changed or
            // nothing has been cached yet.
            if (m_SelectCommand == m_DataAdapter.SelectCommand && m_DataTable != null) return;
            if (m_DataAdapter.SelectCommand == null) return;
            m_DataAdapter.openConnection();
            m_DataTable = GetSchemaTable(m_DataAdapter.Connection.server, m_DataAdapter.SelectCommand.CommandText);
            m_DataAdapter.closeConnection();
    }

    /// <summary>Get the schema table for a specified AlraviaDatabase connection</summary>
    /// <param name="server">The AlraviaCommand Server into which to 'reach in'. Basically,
    /// we get the underlying AlraviaRecordset from a open AlraviaRecordset and check 
    /// dictionary information.</param>
    /// <param name="selectCommand">A valid select query to be checked for</param>
    /// <returns>A generated table containing the database schema information, or null
    /// if the query failed</returns>
    public System.Data.DataTable GetSchemaTable(AlraviaDatabase server, string selectCommand)
    {
        // Everything from the first "WHERE", or else the first "ORDER BY", onwards is cut off, and
        // a condition that is always false is appended, so the server returns column information
        // without any rows. For example, "SELECT * FROM cust WHERE id=1" becomes "SELECT * FROM
        // cust  where 0!=0". A "WHERE" found at position 0 is not cut.
        int n = selectCommand.ToUpper().IndexOf("WHERE");
        if (n < 0) n = selectCommand.ToUpper().IndexOf("ORDER BY");
        string x = (n > 0) ? selectCommand.Substring(0, n) : selectCommand;
        AlraviaRecordset rs = server.openRecordSet(x + " where 0!=0");
        // Returns null when the server rejects the query.
        if (rs == null)
        {
            return null;
        }
        System.Data.DataTable dt = GetSchemaTable(rs);
        rs.close();
        return dt;
    }

    /// <summary>Get the schema table for a specified open AlraviaRecordset</summary>
    /// <param name="rs">The AlraviaRecordset into which to 'reach in'. Basically,
    /// we get the underlying AlraviaRecordset from a open AlraviaRecordset and check 
    /// dictionary information.</param>
    /// <returns>A generated table containing the database schema information, or null
    /// if the query failed</returns>
	public System.Data.DataTable GetSchemaTable (AlraviaRecordset rs)
    {
        if (rs == null)
        {
            return null;
        }
        System.Data.DataTable dt = new System.Data.DataTable();
        System.Data.DataColumnCollection cols = dt.Columns;
        System.Data.DataRow row;      // row is read/write
        System.Data.DataColumn col;
        // Builds the schema columns in the layout of a standard schema table. Each row added later
        // describes one field of the recordset.
        col = new System.Data.DataColumn();
        col.ColumnName = "ColumnName";
        col.DataType = typeof(string);
        col.MaxLength = 30;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "ColumnOrdinal";
        col.DataType = typeof(int);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "ColumnSize";
        col.DataType = typeof(int);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "NumericPrecision";
        col.DataType = typeof(int);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "NumericScale";
        col.DataType = typeof(int);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "DataType";
        col.DataType = typeof(string);
        col.MaxLength = 10;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "ProviderType";
        col.DataType = typeof(string);
        col.MaxLength = 20;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "IsLong";
        col.DataType = typeof(bool);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "AllowDBNull";
        col.DataType = typeof(bool);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "IsReadOnly";
        col.DataType = typeof(bool);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "IsRowVersion";
        col.DataType = typeof(bool);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "IsUnique";
        col.DataType = typeof(bool);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "IsKeyColumn";
        col.DataType = typeof(bool);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "IsAutoIncrement";
        col.DataType = typeof(bool);
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "BaseSchemaName";
        col.DataType = typeof(string);
        col.MaxLength = 30;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "BaseCatalogName";
        col.DataType = typeof(string);
        col.MaxLength = 30;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "BaseTableName";
        col.DataType = typeof(string);
        col.MaxLength = 30;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "BaseColumnName";
        col.DataType = typeof(string);
        col.MaxLength = 30;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "Default";
        col.DataType = typeof(string);
        col.MaxLength = 80;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        col = new System.Data.DataColumn();
        col.ColumnName = "Caption";
        col.DataType = typeof(string);
        col.MaxLength = 30;
        col.Unique = false;
        col.ReadOnly = false;
        col.AutoIncrement = false;
        cols.Add(col);
        
        AlraviaFieldInfoDef dd = rs.getTableInformation();

        // The row identifier is reset so that a previous schema's key is never reused.
        m_Rowid = "";
        m_RowidOrdinal = -1;
        // One type code is stored per field, in field order. GetWhereExpression indexes this array
        // using the row's column positions.
        m_FieldTypes = new char[rs.FieldCount];
        for (int i = 0; i < rs.FieldCount; i++)
        {
            row = dt.NewRow();
            row["ColumnName"] = rs.fieldName(i);
            row["ColumnOrdinal"] = i;
            row["ColumnSize"] = rs.fieldWidth(i);
            row["NumericPrecision"] = rs.fieldWidth(i);
            row["NumericScale"] = rs.fieldScale(i);
            row["DataType"] = rs.fieldTypeName(i);
            m_FieldTypes[i] = rs.fieldType(i);
            row["ProviderType"] = rs.fieldTypeName(i);
            row["IsLong"] = rs.fieldType(i) == 'G' || rs.fieldType(i) == 'M';
            row["IsReadOnly"] = ! rs.getUpdatable();
            // A column allows nulls only when the dictionary's MustEnter value reads "false".
            row["AllowDBNull"] = dd.dictionary[i].MustEnter.ToUpper() == "FALSE";
            row["IsRowVersion"] = rs.fieldName(i).ToUpper() == "ROWID" || rs.fieldName(i).ToUpper() == "RECNO";
            // A column is unique if the dictionary marks it as unique or if it is named ROWID or
            // RECNO. When several columns qualify, the last one becomes the row identifier used in
            // UPDATE and DELETE statements.
            bool unique = dd.dictionary[i].Unique.ToUpper() == "TRUE" || 
                rs.fieldName(i).ToUpper() == "ROWID" || rs.fieldName(i).ToUpper() == "RECNO";
            row["IsUnique"] = unique;
            if (unique)
            {
                m_Rowid = rs.fieldName(i);
                m_RowidOrdinal = i;
                m_RowidType = rs.fieldTypeName(i);
            }
            row["IsKeyColumn"] = dd.index[i];
            row["IsAutoIncrement"] = false;
            row["BaseSchemaName"] = "";
            row["BaseCatalogName"] = "";
            // Every field stores the same recordset alias, which also becomes the table name used
            // in the generated statements.
            row["BaseTableName"] = m_BaseTableName = AlraviaRecordset.getAlias(rs.getDataSource());
            row["Caption"] = rs.fieldDescription(i);
            row["Default"] = dd.dictionary[i].Default;
            dt.Rows.Add(row);
        }
        return dt;
    }
}
}
