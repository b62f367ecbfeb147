/*
 * Runs text commands for an IDbCommand caller against the server object of an AlraviaConnection.
 * Each execute or evaluate call first goes through openConnection, which opens a closed connection
 * and records it in m_tempConnection; closeConnection later closes only a connection recorded
 * there, so a connection the caller opened stays open. The SQL actually sent is m_preparedcmdtext,
 * which IsSpecialCommand or Prepare must fill before any server call. Prepare writes @name
 * parameter values into the text as literals. ExecuteReader picks its path from the leading
 * keyword: data-change and schema statements run as non-queries and return their affected-row
 * count inside a one-cell reader, while anything else opens a recordset. Every reader it returns
 * is kept so Dispose can close it.
 */
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Text;
using System.Globalization;

namespace Alravia.Data.UniversalDataProvider
{
public class AlraviaCommand : System.ComponentModel.Component, System.Data.IDbCommand, System.IDisposable
{
	/// <summary>
	/// m_cmdtext is the text as the caller set it; m_preparedcmdtext is what is sent to the server
	/// and is stale until IsSpecialCommand or Prepare rewrites it.
	/// </summary>
	private string m_cmdtext = "";
	private string m_preparedcmdtext = "";

	private AlraviaParameterCollection m_Parameters = new AlraviaParameterCollection();

    #region Attributes
    /// <summary>AlraviaCommand.CommandText specified the command specified, it must be one
    /// of Alravia's database commands.</summary>
    public string CommandText
    {
        get { 
            return m_cmdtext; 
        }
        set { 
            this.m_cmdtext = value; 
        }
    }

	[Category("Appearance")]
	[Description("Parameters to be passed to the command")]
	public IDataParameterCollection Parameters
	{
		get 
        { 
            return m_Parameters; 
        }
	}

	/// <summary>AlraviaCommand.CommandType currently supports only Text</summary>
	public System.Data.CommandType CommandType
	{
		get 
        { 
            // Only Text is ever reported, and the setter rejects every other value.
            return System.Data.CommandType.Text;
        }
		set 
        { 
            if (value != System.Data.CommandType.Text)
            {
                throw new NotSupportedException();
            }
        }
	}

	/// <summary>AlraviaCommand.UpdatedRowSource gets/stores the update row source</summary>
	public UpdateRowSource UpdatedRowSource
	{
		get 
        { 
            return m_updatedRowSource; 
        }
		set 
        { 
            m_updatedRowSource = value; 
        }
	}

	/// <summary>*.DataAdapter -  get/store the data adapter</summary>
    [Browsable(false)]
	public AlraviaDataAdapter DataAdapter
	{
		get 
        { 
            return m_DataAdapter; 
        }
		set 
        { 
            m_DataAdapter = value; 
        }
	}

	/// <summary>AlraviaCommand.Transaction gets/stores the transaction</summary>
    [Browsable(false)] 
	public System.Data.IDbTransaction Transaction
	{
		get 
        { 
            return m_txn; 
        }
		set 
        { 
            // Any transaction that is not a AlraviaTransaction raises InvalidCastException.
            m_txn = (AlraviaTransaction) value; 
        }
	}
   
	/// <summary>AlraviaCommand.Err  returns true if the last Alravia command causes a error</summary>
	public bool Err
	{
		get 
        { 
            // Err, ErrMessage and Server all read through m_connection, so with no connection set
            // they throw NullReferenceException.
            return m_connection.server.getErr(); 
        }
	}
    
	/// <summary>AlraviaCommand.ErrMessage returns the Alravia error message text</summary>
	public string ErrMessage
	{
		get 
        { 
            return m_connection.server.getErrMessage(); 
        }
	}

	/// <summary>AlraviaCommand.Connection to a Alravia database</summary>
	[Browsable(false)]
	public System.Data.IDbConnection Connection
	{
		get 
        { 
            return m_connection; 
        }
		set 
        {
            // A different connection clears the transaction first, so a transaction is never
            // paired with a connection it was not set for.
            if (m_connection != value)
            {
                Transaction = null;
            }
			// A connection of any other IDbConnection type throws InvalidCastException here.
			m_connection = (AlraviaConnection) value; 
        }
	}

	/// <summary>*.Server is the database cursor associated with the connection  </summary>
    [Browsable(false)]
	public AlraviaDatabase Server
	{
		get 
        { 
            return m_connection.server; 
        }
	}

	/// <summary>AlraviaCommand.CommandTimeout is currently not supported </summary>
	public int CommandTimeout
	{
		get 
        { 
            return 0; 
        }
		set 
        {
            if (value != 0) 
            {
                throw new NotSupportedException();
            }
        }
	}
    #endregion

    private System.Data.UpdateRowSource m_updatedRowSource = System.Data.UpdateRowSource.None;
	private System.Data.IDbTransaction m_txn = null;
	private AlraviaConnection m_connection = null;
	/// <summary>
	/// Non-null only while this command itself opened the connection; closeConnection and
	/// ExecuteReader both reset it.
	/// </summary>
	private AlraviaConnection m_tempConnection = null;
	private AlraviaDataAdapter m_DataAdapter = null;
    /// <summary>
    /// Holds every reader ExecuteReader returned, for Dispose; entries are never removed.
    /// </summary>
    private System.Collections.ArrayList readers = new System.Collections.ArrayList();

	public AlraviaCommand ()
	{
        m_cmdtext = "";
 	}

	public AlraviaCommand (string cmdText)
	{
        m_cmdtext = cmdText;
	}

    public AlraviaCommand (string cmdText, AlraviaConnection connection)
	{
        m_cmdtext = cmdText;
        m_connection = connection;
	}

    public AlraviaCommand (AlraviaConnection connection)
    {
        m_cmdtext = "";
        m_connection = connection;
    }

    public AlraviaCommand (string cmdText, AlraviaConnection connection, AlraviaTransaction txn)
	{
        m_cmdtext = cmdText;
        m_connection = connection;
        m_txn = txn;
	}

	#region ExecuteReader
	public System.Data.IDataReader ExecuteReader()
	{
		return (ExecuteReader(CommandBehavior.Default));
	}

	public System.Data.IDataReader ExecuteReader(System.Data.CommandBehavior behavior)
	{
		openConnection();
        // Placeholder texts take the adapter's real command text as it is, with no parameter
        // substitution; all other text goes through Prepare.
        if (!IsSpecialCommand())
        {
            Prepare();
        }
        // The trimmed upper-case copy is used only to test the leading keyword, and the space
        // after each keyword is part of the match.
        string sql = m_preparedcmdtext.Trim().ToUpper();
        AlraviaDataReader reader;
        if (sql.StartsWith("UPDATE "))
        {
            // ExecuteNonQuery(behavior) neither opens nor closes on success, so the connection
            // opened above stays usable. An UPDATE that touches 3 rows yields a reader whose only
            // value is 3.
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else if (sql.StartsWith("DELETE "))
        {
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else if (sql.StartsWith("INSERT "))
        {
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else if (sql.StartsWith("CREATE "))
        {
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else if (sql.StartsWith("DROP "))
        {
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else if (sql.StartsWith("SET "))
        {
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else if (sql.StartsWith("GRANT "))
        {
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else if (sql.StartsWith("ALTER "))
        {
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else if (sql.StartsWith("REVOKE "))
        {
            int ans = ExecuteNonQuery(behavior);
            reader = new AlraviaDataReader(new object[][] { new object[] { ans } });
        }
        else
        {
            // A null recordset means the server rejected the query, and this is reported as
            // InvalidOperationException.
            AlraviaRecordset rs = m_connection.server.openRecordSet(m_preparedcmdtext); 
            if (rs == null)
            {
                closeConnection();
                throw new System.InvalidOperationException("[AlraviaCommand.ExecuteReader] Failed to open Recordset:\r\n" + m_preparedcmdtext + " [Server error - " + m_connection.server.getErrMessage() + "]");
            }
            reader = new AlraviaDataReader(rs, m_connection);
        }
        // The reader becomes responsible for closing when the caller asked for CloseConnection or
        // when this call opened the connection. m_tempConnection is then cleared so that no later
        // closeConnection in this command closes a connection the reader still uses.
        reader.DisconnectOnClose = ((behavior == CommandBehavior.CloseConnection) || (m_tempConnection != null));
		m_tempConnection = null;
        readers.Add(reader);
		return reader;
	}
	#endregion

    #region ExecuteNonQuery
	/// <summary>
	/// Used by ExecuteReader: a negative SQLexecute result counts as failure, which closes a
	/// connection opened by this call and throws. On success it returns the server's row count and
	/// leaves the connection as it is.
	/// </summary>
	public int ExecuteNonQuery(System.Data.CommandBehavior behavior)
	{
        int affected;
        if (!IsSpecialCommand())
        {
            Prepare();
        }
        int ans = m_connection.server.SQLexecute(m_preparedcmdtext);
		if (ans < 0)
		{
            string message = m_connection.server.getErrMessage();
            closeConnection();
            throw new System.InvalidOperationException("[AlraviaCommand.ExecuteNonQuery] Update Failed:\r\n" + m_preparedcmdtext + " [Server Error - " + message + "]");
        }
		affected = m_connection.server.sqlcnt();
        return affected;
    }

    /// <summary>
    /// Opens the connection if needed, runs the prepared text, and closes it again after reading
    /// the row count, so the count is taken while the connection is still open.
    /// </summary>
    public int ExecuteNonQuery()
    {
        int affected;
		openConnection();
        if (!IsSpecialCommand())
        {
            Prepare();
        }
        string sql = m_preparedcmdtext.Trim().ToUpper();
        // A "ALRAVIA " prefix (8 characters) or an "EXECUTE IMMEDIATE " prefix (18 characters) is
        // removed, and the rest runs as a native command rather than as SQL.
        if (sql.StartsWith("ALRAVIA "))
        {
            m_connection.server.execute(m_preparedcmdtext.Substring(8));
        }
        else if (sql.StartsWith("EXECUTE IMMEDIATE "))
        {
            m_connection.server.execute(m_preparedcmdtext.Substring(18));
        }
        else
        {
            m_connection.server.SQLexecute(m_preparedcmdtext);
        }
		// Failure is detected through getErr rather than a return value, so all three paths,
		// native or SQL, are checked the same way.
		if (m_connection.server.getErr())
		{
			string message = m_connection.server.getErrMessage();
			closeConnection();
			throw new System.InvalidOperationException("[AlraviaCommand.ExecuteNonQuery] Update Failed:\r\n" + m_preparedcmdtext + " [Server Error - " + message + "]");
		}
		affected = m_connection.server.sqlcnt();
		closeConnection();
		return affected;
	}

    /// <summary>
    /// Compares m_cmdtext, exactly and case-sensitively, with the three placeholder texts. On a
    /// match, where the adapter has the matching command, it copies that command's text into
    /// m_preparedcmdtext and returns true, so the caller skips Prepare. Otherwise it returns false
    /// and leaves m_preparedcmdtext untouched.
    /// </summary>
    private bool IsSpecialCommand()
    {
        if (m_cmdtext == "UPDATE TABLE SET XXX=XXX WHERE XXX" && DataAdapter != null && DataAdapter.UpdateCommand != null)
        {
            m_preparedcmdtext = DataAdapter.UpdateCommand.CommandText;
        }
        else if (m_cmdtext == "INSERT INTO XXX VALUES ('')" && DataAdapter != null && DataAdapter.InsertCommand != null)
        {
            m_preparedcmdtext = DataAdapter.InsertCommand.CommandText;
        }
        else if (m_cmdtext == "DELETE FROM XXX WHERE XXX" && DataAdapter != null && DataAdapter.DeleteCommand != null)
        {
            m_preparedcmdtext = DataAdapter.DeleteCommand.CommandText;
        }
        else
        {
            return false;
        }
        return true;
    }
	#endregion

	#region Execute
	// public utility methods ...

	public bool Execute()
	{
		// Execute, ExecuteImmediate and Execute(string) send the text to server.execute without
		// Prepare, so @ markers stay as written. The returned value is the server's error flag:
		// true means the command failed.
		return Execute(m_cmdtext);
	}

	public bool ExecuteImmediate()
	{
		return Execute(m_cmdtext);
	}

	public bool ExecuteImmediate(string cmdtext)
	{
		return Execute(cmdtext);
	}

	public bool Execute(string cmd)
	{
		openConnection();
		m_connection.server.execute(cmd);
		bool ans = m_connection.server.getErr();
		closeConnection();
		return ans;
	}
	#endregion

	#region evaluate
	/// <summary>
	/// Each Evaluate method passes the expression straight to the server, opening and closing
	/// around it, with no parameter substitution.
	/// </summary>
	public object EvaluateObject(string cmd)
	{
		openConnection();
		object ans = m_connection.server.evaluateObject(cmd);
		closeConnection();
		return ans;
	}

	public string EvaluateString(string cmd)
	{
		openConnection();
		string ans = m_connection.server.evaluateString(cmd);
		closeConnection();
		return ans;
	}

	public double EvaluateDouble(string cmd)
	{
		openConnection();
		double ans = m_connection.server.evaluateDouble(cmd);
		closeConnection();
		return ans;
	}

	public int EvaluateInt(string cmd)
	{
		openConnection();
		int ans = m_connection.server.evaluateInt(cmd);
		closeConnection();
		return ans;
	}

	public bool EvaluateBoolean(string cmd)
	{
		openConnection();
		bool ans = m_connection.server.evaluateBoolean(cmd);
		closeConnection();
		return ans;
	}

	public DateTime EvaluateDate(string cmd)
	{
		openConnection();
		DateTime ans = m_connection.server.evaluateDate(cmd);
		closeConnection();
		return ans;
	}
    #endregion

    public object ExecuteScalar()
	{
		// Goes through ExecuteReader, so for a data-change statement the value is the affected-row
		// count. With no row it returns null, not DBNull.
		System.Data.IDataReader r = this.ExecuteReader(CommandBehavior.SingleRow);
		if (!r.Read()) 
		{
			r.Close();
			return null;
		}
		object ans = r.GetValue(0);
		r.Close();
		closeConnection();
		return ans;
	}

	private void openConnection()
	{
        // Reset first, so a failure below cannot leave an earlier call's connection marked as one
        // to close.
        m_tempConnection = null;
		if (m_connection == null)
		{
			throw new System.InvalidOperationException("No connection to the server has been specified");
		}
		// Only a Closed connection is opened and recorded; a connection in any other state is used
		// as it is and left that way.
		if (m_connection.State == ConnectionState.Closed)
		{
			m_connection.Open();
			if (m_connection.State != ConnectionState.Open)
			{
				throw new System.InvalidOperationException("Failed to open a connection to the server");
			}
			m_tempConnection = m_connection;
		}
	}

	private void closeConnection()
	{
        if (m_tempConnection != null) 
        {
			m_tempConnection.Close();
        }
		m_tempConnection = null;
	}

	/// <summary>
	/// Closes and disposes every reader this command returned. It does not close the connection or
	/// empty the list.
	/// </summary>
	public void Dispose()
	{
        foreach (object o in readers)
        {
            AlraviaDataReader rdr = (AlraviaDataReader) o;
            rdr.Close();
            rdr.Dispose();
        }
    }

	public System.Data.IDbDataParameter CreateParameter()
	{
		return (new AlraviaParameter());
	}

	public void Cancel()
	{
	}

    public void Prepare()
    {
        int n;
        char ch;
        int i, j;
        int len = m_cmdtext.Length;
        StringBuilder sb = new StringBuilder();
        StringBuilder pn = new StringBuilder();
        // With no marker at all, the prepared text is the raw text.
        if ((j = m_cmdtext.IndexOf('@')) < 0)
        {
            m_preparedcmdtext = this.m_cmdtext;
            return;
        }
        // Copies everything before the first marker.
        for (i = 0; i < j; sb.Append(m_cmdtext[i++]))
        {
        }

        pn.Length = 0;
        pn.Append('@');
        // Skips the '@' itself, which is already in pn; j ends on the first character after the
        // name.
        j++;
        while (j < len)
        {
            ch = Char.ToUpper(m_cmdtext[j]);
            if (((ch < 'A') || (ch > 'Z')) && !Char.IsDigit(ch) && ch != '_')
            {
                break;
            }
            pn.Append(m_cmdtext[j++]);
        }
        n = Parameters.IndexOf(pn.ToString());
        // An unknown name, or a bare '@' with no name characters after it, is written back as it
        // stood.
        if (n < 0)
        {
            sb.Append(pn.ToString());
        }
        else
        {
            // The value is written as text in the invariant culture; a null value gives "".
            string v = Convert.ToString(((AlraviaParameter) Parameters[n]).Value, CultureInfo.InvariantCulture);
            System.Data.DbType dbType = ((AlraviaParameter) Parameters[n]).DbType;
            if (dbType == System.Data.DbType.String)
            {
                // A String parameter with a null value becomes an empty quoted literal '', not
                // NULL as the other types give.
                sb.Append("\'");
                sb.Append(v.Replace("'", "''"));
                sb.Append("\'");
            }
            else if (dbType == System.Data.DbType.Boolean)
            {
                sb.Append(".");
                // Only the text "TRUE" in any case gives .T.; anything else, including the empty
                // text from a null value, gives .F.
                sb.Append((v.ToUpper() == "TRUE") ? "T" : "F");
                sb.Append(".");
            }
            else if (dbType == System.Data.DbType.DateTime)
            {
                sb.Append("{");
                // Value must be a DateTime here or the cast throws; only the month, day and year
                // are written.
                sb.Append(((DateTime) ((AlraviaParameter) Parameters[n]).Value).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
                sb.Append("}");
            }
            else
            {
                // Every other DbType goes through AppendValue, which chooses between NULL, a bare
                // number and a quoted string.
                AppendValue(sb, v);
            }
        }
        // Output resumes after the name, and the next search for '@' starts there.
        i = j;
        j = m_cmdtext.IndexOf('@', j);
        // Each later marker gets the same substitution as the first.
        while (j >= 0)
        {
            for (; i < j; sb.Append(m_cmdtext[i++]))
            {
            }
            pn.Length = 0;
            pn.Append('@');
            j++;
            while (j < len)
            {
                ch = Char.ToUpper(m_cmdtext[j]);
                if (((ch < 'A') || (ch > 'Z')) && !Char.IsDigit(ch) && ch != '_')
                {
                    break;
                }
                pn.Append(m_cmdtext[j++]);
            }
            n = Parameters.IndexOf(pn.ToString());
            if (n < 0)
            {
                sb.Append(pn.ToString());
            }
            else
            {
                string v = Convert.ToString(((AlraviaParameter) Parameters[n]).Value, CultureInfo.InvariantCulture);
                System.Data.DbType dbType = ((AlraviaParameter) Parameters[n]).DbType;
                if (dbType == System.Data.DbType.String)
                {
                    sb.Append("\'");
                    sb.Append(v.Replace("'", "''"));
                    sb.Append("\'");
                }
                else if (dbType == System.Data.DbType.Boolean)
                {
                    sb.Append(".");
                    sb.Append((v.ToUpper() == "TRUE") ? "T" : "F");
                    sb.Append(".");
                }
                else if (dbType == System.Data.DbType.DateTime)
                {
                    sb.Append("{");
                    sb.Append(((DateTime) ((AlraviaParameter) Parameters[n]).Value).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
                    sb.Append("}");
                }
                else
                {
                    AppendValue(sb, v);
                }
            }
            i = j;
            j = m_cmdtext.IndexOf('@', j);
        }
        // Copies the text after the last marker.
        for (; i < len; sb.Append(m_cmdtext[i++]))
        {
        }
        m_preparedcmdtext = sb.ToString();
    }

    /// <summary>
    /// An empty string, as a database null gives, is written as NULL, and text that parses as a
    /// finite double is written raw. Anything else is quoted with quotes doubled. For example,
    /// "12.5" is written as 12.5, while "abc" and "NaN" are written as 'abc' and 'NaN'.
    /// </summary>
    private static void AppendValue(StringBuilder sb, string v)
    {
        double d;
        if (v.Length == 0)
        {
            sb.Append("NULL");
        }
        else if (Double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !Double.IsNaN(d) && !Double.IsInfinity(d))
        {
            sb.Append(v);
        }
        else
        {
            sb.Append("\'");
            sb.Append(v.Replace("'", "''"));
            sb.Append("\'");
        }
    }
}
}
