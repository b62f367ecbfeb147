/*
 * Lets Fill and Update run against an AlraviaConnection without the caller opening it first. Each
 * Fill or Update checks for a SelectCommand, calls openConnection, runs the base DbDataAdapter
 * operation, then calls closeConnection. openConnection records in m_tempConnection only a
 * connection it opened itself, and closeConnection closes only that one. The typed command setters
 * and the Connection setter call setupConnections, so the assigned commands share the adapter
 * connection. Row update events are built as Alravia argument types and sent to handlers kept in
 * the component's event list.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Alravia.Data.UniversalDataProvider
{
	/// <summary>
	/// Adapter that opens its connection around each Fill or Update only when the connection was
	/// closed, then closes it again, leaving a connection the caller opened still open.
	/// </summary>
	public class AlraviaDataAdapter : DbDataAdapter, IDbDataAdapter
	{
		public AlraviaDataAdapter()
		{
			m_connection = null;
		}

		public AlraviaDataAdapter(string selectCommand)
		{
			// The typed setter runs setupConnections while m_connection is still null, so the new
			// command starts with no connection.
			SelectCommand = new AlraviaCommand(selectCommand);
			m_connection = null;
		}

		public AlraviaDataAdapter(string selectCommand, AlraviaConnection connection)
		{
			SelectCommand = new AlraviaCommand(selectCommand);
			// setupConnections has already cleared the command's connection by this point; the
			// call on the next lines sets it again from m_connection.
			SelectCommand.Connection=connection;
			m_connection = connection;
			setupConnections();
		}

		public AlraviaDataAdapter(string selectCommand, string connectionString)
		{
			SelectCommand = new AlraviaCommand(selectCommand);
			// The connection is only built here, not opened; openConnection opens it on the first
			// Fill or Update and closes it afterwards.
			m_connection = new AlraviaConnection(connectionString);
			setupConnections();
		}

		// Properties

		public AlraviaConnection Connection
		{
			get
			{
				return m_connection;
			}
			set
			{
				m_connection = value;
				setupConnections();
			}
		}

		public AlraviaDatabase Server
		{
			get
			{
				// This needs a connection to be set; with the default or string-only constructor,
				// m_connection is null until Connection is assigned.
				return m_connection.server;
			}
		}
			  
		public AlraviaCommand SelectCommand
		{
			get
			{
				return m_selectCommand;
			}
			set
			{
				m_selectCommand = value;
				setupConnections();
			}
		}

		IDbCommand IDbDataAdapter.SelectCommand
		{
			get
			{
				return m_selectCommand;
			}
			set
			{
				// Unlike the typed setters, the interface setters do not call setupConnections, so
				// the new command keeps its own connection.
				m_selectCommand = (AlraviaCommand)value;
			}
		}

		public AlraviaCommand InsertCommand
		{
			get
			{
				return m_insertCommand;
			}
			set
			{
				m_insertCommand = value;
				setupConnections();
			}
		}

		IDbCommand IDbDataAdapter.InsertCommand
		{
			get
			{
				return m_insertCommand;
			}
			set
			{
				m_insertCommand = (AlraviaCommand)value;
			}
		}

		public AlraviaCommand UpdateCommand
		{
			get
			{
				return m_updateCommand;
			}
			set
			{
				m_updateCommand = value;
				setupConnections();
			}
		}

		IDbCommand IDbDataAdapter.UpdateCommand
		{
			get
			{
				return UpdateCommand;
			}
			// This one goes through the typed UpdateCommand property, so setupConnections does run
			// and the command gets the adapter connection.
			set
			{
				UpdateCommand = (AlraviaCommand)value;
			}
		}

		public AlraviaCommand DeleteCommand
		{
			get
			{
				return m_deleteCommand;
			}
			set
			{
				m_deleteCommand = value;
				setupConnections();
			}
		}

		IDbCommand IDbDataAdapter.DeleteCommand
		{
			get
			{
				return m_deleteCommand;
			}
			set
			{
				m_deleteCommand = (AlraviaCommand)value;
			}
		}

		private AlraviaCommand m_selectCommand = null;
		private AlraviaCommand m_insertCommand = null;
		private AlraviaCommand m_updateCommand = null;
		private AlraviaCommand m_deleteCommand = null;
		private AlraviaConnection m_connection = null;
		/// <summary>
		/// Holds at most one connection, so calls must be paired, open then close, and not nested;
		/// a second openConnection resets this slot before the first connection is closed.
		/// </summary>
		private IDbConnection m_tempConnection = null;
		private AlraviaCommandBuilder m_commandBuilder;

		public AlraviaCommandBuilder CommandBuilder
		{
			get
			{
				return m_commandBuilder;
			}
			set
			{
				m_commandBuilder = value;
			}
		}

		public string Gateway
		{
			get 
			{
				int idx;
				StringBuilder sb = new StringBuilder();

				// The key is found by a case-insensitive substring search on the raw string, and
				// the value runs to the next ';' or the end. For example,
				// "Server=x;Gateway=gw1;Uid=u" gives "gw1". Unlike parseConnectionString, the
				// value is not trimmed, "?" is not mapped to empty, and "Gateway = gw" with spaces
				// is not found.
				if (m_connection == null) {	return "";	}

				if ((idx = m_connection.ConnectionString.ToUpper().IndexOf("GATEWAY=")) >= 0)
				{
					string cs = m_connection.ConnectionString;
					char c;
					int len = cs.Length;

					// advance past "Gateway=" portion
					idx += 8;
					while (idx < len)
					{
						c = cs[idx];
						if (c == ';') {	break;	}
						sb.Append(c);
						idx++;
					}
					return sb.ToString();
				}

				return ("");
			}
		}

		/// <summary>
		/// Points every assigned command at the adapter connection; a null m_connection clears
		/// their connections too.
		/// </summary>
		private void setupConnections()
		{
			// Each typed setter calls this, so assigning one command also rewires every other
			// command already assigned.
			if (SelectCommand != null)
			{
				SelectCommand.Connection=m_connection;
			}
			if (InsertCommand != null)
			{
				InsertCommand.Connection=m_connection;
			}
			if (DeleteCommand != null)
			{
				DeleteCommand.Connection=m_connection;
			}
			if (UpdateCommand != null)
			{
				UpdateCommand.Connection=m_connection;
			}
		}

		public void Requery()
		{
		}

		//=======================================
		//
		//
		// Implement the public methods
		//
		//=======================================

		public override int Fill(System.Data.DataSet ds)
		{
			// Returns the row count from base.Fill. A SelectCommand set through a typed setter has
			// the adapter connection, or no connection when the adapter has none.
			int result;

			if (SelectCommand == null)
			{
				throw(new System.InvalidOperationException("No SelectCommand command has been specified"));
			}

			// closeConnection is not in a finally block, so if base.Fill throws, a connection
			// opened here stays open.
			openConnection(SelectCommand);
			result = base.Fill(ds);
			closeConnection();

			return(result);
		}
		
		public int Fill(System.Data.DataTable dt)
		{
			int result;

			if (SelectCommand == null)
			{
				throw(new System.InvalidOperationException("No SelectCommand command has been specified"));
			}

			openConnection(SelectCommand);
			result = base.Fill(dt);
			closeConnection();

			return(result);
		}

		public int Fill(System.Data.DataSet ds, string dataTableName)
		{
			int result;

			if (SelectCommand == null)
			{
				throw(new System.InvalidOperationException("No SelectCommand command has been specified"));
			}

			openConnection(SelectCommand);
			result = base.Fill(ds, dataTableName);
			closeConnection();

			return(result);
		}

		public int Fill(DataTable dt, IDataReader dataReader)
		{
			int result;

			// Uses the overload without a command, so the adapter itself must have a connection
			// even though the rows come from the given reader.
			openConnection();
			result = base.Fill(dt, dataReader);
			closeConnection();

			return(result);
		}

		public int Fill(DataTable dt, AlraviaCommand selectCommand, CommandBehavior cb)
		{
			int result;
			
			// Replaces the adapter's SelectCommand, which also rewires that command to the adapter
			// connection.
			SelectCommand = selectCommand;
			// When the adapter has no connection, the assignment above has just cleared this
			// command's connection, so openConnection throws "No connection".
			openConnection(selectCommand);
			result = base.Fill(dt, selectCommand, cb);
			closeConnection();

			return(result);
		}


		/// <summary>
		/// new hides the base member rather than overriding it, so a call made through a
		/// DbDataAdapter reference skips the open and close done here.
		/// </summary>
		public new int Fill(DataSet ds,
								 string srcTable,
								 IDataReader dataReader,
								 int startRecord,
								 int maxRecords)
		{
			int result;
			openConnection();
			result = base.Fill(ds, srcTable, dataReader, startRecord, maxRecords);
			closeConnection();

			return(result);
		}

		public int Fill(DataSet ds,
								 int startRecord,
								 int maxRecords,
								 string srcTable,
								 AlraviaCommand selectCommand,
								 CommandBehavior cb)
		{
			int result;
			
			SelectCommand = selectCommand;
			openConnection(selectCommand);
			result = base.Fill(ds, startRecord, maxRecords, srcTable, selectCommand, cb);
			closeConnection();

			return(result);
		}

		public int Update(DataRow[] d)
		{
			if (SelectCommand == null)
			{
				throw(new System.InvalidOperationException("No SelectCommand command has been specified"));
			}
			// The commands are rebuilt before each update so that they match the current schema.
			if (CommandBuilder != null)
			{
				// The schema is refreshed before BuildCommands so that the rebuilt commands
				// reflect the table as it is now.
				CommandBuilder.RefreshSchema();
				CommandBuilder.BuildCommands();
			}
			// Only SelectCommand's connection is opened, and only when the adapter has no
			// connection of its own. The insert, update and delete commands are expected to share
			// that connection, which setupConnections does for the typed setters.
			openConnection(SelectCommand);
			int result = base.Update(d);
			closeConnection();
			
			return result;
		}

		public int Update(DataRow[] d, DataTableMapping m)
		{
			if (SelectCommand == null)
			{
				throw(new System.InvalidOperationException("No SelectCommand command has been specified"));
			}
			if (CommandBuilder != null)
			{
				CommandBuilder.RefreshSchema();
				CommandBuilder.BuildCommands();
			}
			openConnection(SelectCommand);
			int result = base.Update(d, m);
			closeConnection();
			
			return result;
		}

		/// <summary>
		/// This is hidden with new, not overridden, so base-typed callers get the base behaviour
		/// and exceptions instead of -1.
		/// </summary>
		public new int Update(DataSet d)
		{
			int result = 0;
			if (SelectCommand == null)
			{
				throw(new System.InvalidOperationException("No SelectCommand command has been specified"));
			}
			if (CommandBuilder != null)
			{
				CommandBuilder.RefreshSchema();
				CommandBuilder.BuildCommands();
			}
			openConnection(SelectCommand);
			try
			{
				result = base.Update(d);
			}
			catch
			{
				// Any failure returns -1 after closing a connection opened above; other overloads
				// let the exception propagate.
				closeConnection();
				return (-1);
			}
			closeConnection();
			
			return result;
		}

		public new int Update(DataSet d, string srcTable)
		{
			if (SelectCommand == null)
			{
				throw(new System.InvalidOperationException("No SelectCommand command has been specified"));
			}
			if (CommandBuilder != null)
			{
				CommandBuilder.RefreshSchema();
				CommandBuilder.BuildCommands();
			}
			openConnection(SelectCommand);
			int result = base.Update(d, srcTable);
			closeConnection();

			return result;
		}

		public int Update(DataTable dt)
		{
			if (SelectCommand == null)
			{
				throw(new System.InvalidOperationException("No SelectCommand command has been specified"));
			}
			if (CommandBuilder != null)
			{
				CommandBuilder.RefreshSchema();
				CommandBuilder.BuildCommands();
			}
			openConnection(SelectCommand);
			int result = base.Update(dt);
			closeConnection();

			return result;
		}
		
		//-----------------------------------------
		// Helper methods
		//-----------------------------------------
		
		public void openConnection(AlraviaCommand command)
		{
			// This records a connection only when this call opened it, so closeConnection leaves
			// caller-opened connections alone.
			m_tempConnection = null;

			if (m_connection != null)
			{
				// Only a Closed connection is opened and recorded. A connection in any other state
				// is used as it is and later left alone.
				if (m_connection.State == ConnectionState.Closed)
				{
					m_connection.Open();
					// AlraviaConnection.Open does not throw on a failed connect; it leaves State
					// as Closed, so this check turns that case into an exception.
					if (m_connection.State != ConnectionState.Open)
					{
						throw(new System.InvalidOperationException("Failed to open a connection to the server"));
					}
					m_tempConnection = m_connection;
				}
			}
			else
			{
				// With no adapter connection, the command's own connection is used, and it must be
				// set.
				if (command.Connection != null)
				{
					if (command.Connection.State == ConnectionState.Closed)
					{
						command.Connection.Open();
						if (command.Connection.State != ConnectionState.Open)
						{
							throw(new System.InvalidOperationException("Failed to open a connection to the server"));
						}
						m_tempConnection = command.Connection;
					}

				}
				else
				{
					throw(new System.InvalidOperationException("No connection to the server has been specified"));
				}
			}
		}
		
		public void openConnection()
		{
			m_tempConnection = null;

			if (m_connection != null)
			{
				if (m_connection.State == ConnectionState.Closed)
				{
					m_connection.Open();
					if (m_connection.State != ConnectionState.Open)
					{
						throw(new System.InvalidOperationException("Failed to open a connection to the server"));
					}
					m_tempConnection = m_connection;
				}
			}
			else
			{
				throw(new System.InvalidOperationException("No connection to the server has been specified"));
			}
		}
		
		/// <summary>
		/// Closes only a connection that openConnection opened, then forgets it so a second call
		/// does nothing.
		/// </summary>
		public void closeConnection()
		{
			if (m_tempConnection != null)
			{
				// For an AlraviaConnection, Close disconnects the server session and sets State to
				// Closed.
				m_tempConnection.Close();
			}
			m_tempConnection = null;
		}

		//-----------------------------------------
		//
		// Implement the event notifiers
		//
		//-----------------------------------------

		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(
			DataRow dataRow,
			IDbCommand command,
			StatementType statementType,
			DataTableMapping tableMapping)
		{
			// Returning the Alravia subtype is what lets the type check in OnRowUpdated pass, so
			// handlers are called.
			return new AlraviaRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(
			DataRow dataRow,
			IDbCommand command,
			StatementType statementType,
			DataTableMapping tableMapping)
		{
			return new AlraviaRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}
		
		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			// Handlers are stored under the static keys below; arguments of any other type are
			// silently skipped.
			AlraviaRowUpdatingEventHandler handler = (AlraviaRowUpdatingEventHandler) Events[EventRowUpdating];
			// The base implementation is not called, so only handlers added through the
			// RowUpdating event below receive the notification.
			if ((handler != null) && (value is AlraviaRowUpdatingEventArgs))
			{
				handler(this, (AlraviaRowUpdatingEventArgs)value);
			}
		}

		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
			AlraviaRowUpdatedEventHandler handler = (AlraviaRowUpdatedEventHandler) Events[EventRowUpdated];
			if ((handler != null) && (value is AlraviaRowUpdatedEventArgs))
			{
				handler(this, (AlraviaRowUpdatedEventArgs)value);
			}
		}


		public event AlraviaRowUpdatingEventHandler RowUpdating
		{
			add
			{
				// Handlers go into the Component event list under a shared key, so adding the same
				// delegate twice calls it twice.
				Events.AddHandler(EventRowUpdating, value);
			}
			remove
			{
				Events.RemoveHandler(EventRowUpdating, value);
			}
		}

		public event AlraviaRowUpdatedEventHandler RowUpdated
		{
			add
			{
				Events.AddHandler(EventRowUpdated, value);
			}
			remove
			{
				Events.RemoveHandler(EventRowUpdated, value);
			}
		}


		/// <summary>
		/// These are static, but they serve only as lookup keys; each adapter keeps its own
		/// handlers in its own Events list.
		/// </summary>
		private static readonly object EventRowUpdated = new object();
		private static readonly object EventRowUpdating = new object();
	}
}
