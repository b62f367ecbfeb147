/*
 * Wraps an AlraviaDatabase session behind the ADO.NET IDbConnection interface. Open first clears
 * every setting and parses the connection string into private fields. It then checks that server
 * name, user name and password are present, applies logging and encryption, and connects. Gateway,
 * path and config steps run only after a successful connect, and State moves from Closed to
 * Connecting to Open or back to Closed along that path. Commands made by CreateCommand are kept so
 * that Dispose can dispose them, while Execute and the Evaluate methods pass text straight to the
 * session.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Collections;

namespace Alravia.Data.UniversalDataProvider
{
	/// <summary>
	/// Connection wrapper around a AlraviaDatabase session; settings come from a
	/// semicolon-separated name=value string parsed on each Open.
	/// </summary>
	public class AlraviaConnection : Component, IDbConnection
	{
		public AlraviaConnection()
		{
			// Without a session argument, the connection creates and owns a new session.
			server = new AlraviaDatabase();
			m_ConnectionString = "";
		}

		public AlraviaConnection(string connectionString)
		{
			server = new AlraviaDatabase();
			m_ConnectionString = connectionString;
		}

		public AlraviaConnection(AlraviaDatabase server)
		{
			// The caller's session is used as given, so several connections built from one session
			// share its connected state.
			this.server = server;
			m_ConnectionString = "";
		}

		public AlraviaConnection(AlraviaDatabase server, string connectionString)
		{
			this.server = server;
			m_ConnectionString = connectionString;
		}

		public AlraviaDatabase Server
		{
			get
			{
				return server;
			}
		}
        
		public string ConnectionString
		{
			get 
			{
				return m_ConnectionString;
			}
			set 
			{
				m_ConnectionString = value;
			}
		}

		public string ConnectErrorMessage
		{
			get 
			{
				return server.getConnectErrorMessage();
			}
		}

		public string ErrMessage
		{
			get 
			{
				return server.getErrMessage();
			}
		}

		public bool Err
		{
			get 
			{
				return server.getErr();
			}
		}
		
		public int ConnectionTimeout
		{
			get 
			{
				return m_ConnectionTimeout;
			}
			set 
			{
				m_ConnectionTimeout = value;
			}
		}

		public string Database
		{
			get
			{
				return m_database;
			}
		}

		public ConnectionState State
		{
			get 
			{
				return m_state;
			}
			set 
			{
				m_state = value;
			}
		}
               
		public void Open()
		{
			Open(m_ConnectionString);
		}


		public void Open(string cs)
		{
			// An already connected session is disconnected before the new settings are applied.
			if (server.getConnected())
			{
				server.disconnect();
			}

			// Every field is reset because parseConnectionString only assigns keys that appear, so
			// values from an earlier string would otherwise survive.
			m_state = ConnectionState.Closed;
			m_servername = "";
			m_username = "";
			m_password = "";
			m_directory = "";
			m_database = "";
			m_path = "";
			m_config = "";
			m_gateway = "";
			m_encryption = false;
			m_pool = false;
			m_logging = false;
			m_logfile = "";

			parseConnectionString(cs);

			// A key given with an empty value, such as "pwd=", counts as missing; the exception
			// leaves State at Closed.
			if (m_servername == null || m_servername.Length == 0)
			{
				throw(new System.SystemException("You must specify a 'Servername' in the connection string"));
			}
			if (m_username == null || m_username.Length == 0)
			{
				throw(new System.SystemException("You must specify a 'Username' in the connection string"));
			}
			if (m_password == null || m_password.Length == 0)
			{
				throw(new System.SystemException("You must specify a 'Password' in the connection string"));
			}

			// Logging settings are only pushed to the session when the string sets logging=true.
			if (m_logging == true)
			{
				setLogging(m_logging,m_logfile);
			}
			
			server.setEncryption(m_encryption);
			
			m_state = ConnectionState.Connecting;
			// Directory and database are joined with no separator, so Directory=C:\data\ with
			// Database=sales gives C:\data\sales.
			server.connect(m_servername, m_username, m_password, m_directory + m_database, m_pool);
			// A failed connect does not throw; State simply ends as Closed.
			if (server.getConnected()) 
			{
				if (m_gateway.Length > 0)
				{
					connectGateway(m_gateway);
				}
				if (m_path.Length > 0)
				{
					// The path command is sent before the config command, and each is skipped when
					// its value is empty.
					server.execute("set path to "+m_path);
				}
				if (m_config.Length > 0)
				{
					server.execute("do " + m_config);
				}
				m_state = ConnectionState.Open;
			}
			else 
			{
				m_state = ConnectionState.Closed;
			}
		}

		public void connectGateway(string gateway)
		{
			((AlraviaKaleidoscope)server.getKaleidoscope()).connectGateway(gateway);
		}

		public void setLogging(bool newValue,string logfile)
		{
			m_logging = newValue;
			m_logfile = logfile;
			// The log file is only set when one is named, but client logging is switched on or off
			// in both cases.
			if (m_logfile != null && m_logfile.Length > 0)
			{
				((AlraviaKaleidoscope)server.getKaleidoscope()).setLogfile(m_logfile);
			}
			((AlraviaKaleidoscope)server.getKaleidoscope()).setClientLogging(m_logging,m_logfile);
		}

		public void logMessage(string msgident, string msgtext)
		{
			// Messages are dropped silently while logging is off, whether it was set here or by
			// the connection string.
			if (m_logging == false)
			{	return ;}

			((AlraviaKaleidoscope)server.getKaleidoscope()).logMessage(msgident, msgtext);
		}

		internal void parseConnectionString(string connectionString)
		{
			// Segments are split on ';' and then on '=', with only the text before the second '='
			// kept, so "pwd=a=b" yields "a". Empty segments and unknown keys are ignored, and a
			// repeated key overrides the earlier one.
			string [] parts = connectionString.Split(";".ToCharArray());
			int cnt = parts.Length;
			for (int i = 0 ; i < cnt ; ++i)
			{
				string [] nameValue = parts[i].Split("=".ToCharArray());
				// Keys are matched case-insensitively and with surrounding spaces removed.
				string name = nameValue[0].ToLower().Trim();
				string value;

				if (nameValue.Length == 1)
				{
					value = "";
				}
				else
				{
					value = nameValue[1].Trim();
				}
				
				if (name.Equals("data source") || name.Equals("nodename") || name.Equals("servername") || name.Equals("server"))
				{
					m_servername = value;
					if (m_servername.ToLower().Equals("(local)"))
					{
						m_servername = "127.0.0.1";
					}
					if (m_servername.ToLower().Equals("localhost"))
					{
						m_servername = "127.0.0.1";
					}
				}
				else if (name.Equals("initial catalog") || name.Equals("database"))
				{
					// A value of "?" is treated as empty.
					if (value == "?") {	value = "";	}
					m_database = value;
				}
				else if (name.Equals("directory"))
				{
					if (value == "?") {	value = "";	}
					m_directory = value;
				}
				else if (name.Equals("user id") || name.Equals("username") || name.Equals("uid"))
				{
					m_username = value;
				}
				else if (name.Equals("password") || name.Equals("pwd"))
				{
					m_password = value;
				}
				else if (name.Equals("logfile"))
				{
					if (value == "?") {	value = "";	}
					m_logfile = value;
				}
				else if (name.Equals("gateway"))
				{
					if (value == "?") {	value = "";	}
					m_gateway = value;
				}
				else if (name.Equals("path"))
				{
					if (value == "?") {	value = "";	}
					m_path = value;
				}
				else if (name.Equals("config"))
				{
					if (value == "?") {	value = "";	}
					m_config = value;
				}
				else if (name.Equals("logging"))
				{
					// Only the text "true", in any letter case, gives true; "yes" or "1" gives
					// false.
					m_logging = value.ToLower().Equals("true");
				}
				else if (name.Equals("encryption"))
				{
					m_encryption = value.ToLower().Equals("true");
				}
				else if (name.Equals("connection pooling") || name.Equals("pool"))
				{
					m_pool = value.ToLower().Equals("true");
				}
			}
		}
		
		public void Close()
		{
			if (server == null) {	return;	}
			if (server.getConnected())
			{
				server.disconnect();
			}
			// State becomes Closed even if the session was not connected.
			State = ConnectionState.Closed;
		}


		public void ChangeDatabase(string database)
		{
			// The stored name changes before the null check, so Database reports the new name even
			// without a session.
			m_database = database;
			if (server == null) {	return;	}
			server.setDatabase(database);
			server.openDatabase(database);
		}

		public IDbCommand CreateCommand()
		{
			AlraviaCommand cmd = new AlraviaCommand(this);
			// Every command created is added to the list that Dispose walks, and none is removed.
			commands.Add(cmd);
			return cmd;
		}
		
		public void Dispose()
		{
			foreach (object o in commands)
			{
				AlraviaCommand cmd = (AlraviaCommand)o;
				cmd.Dispose();
			}
		}

		public IDbTransaction BeginTransaction()
		{
			// The session's transaction begins before the transaction object exists, so a throw
			// from beginTrans returns nothing.
			server.beginTrans();
			return new AlraviaTransaction(this);
		}
		
		public IDbTransaction BeginTransaction(System.Data.IsolationLevel level)
		{
			server.beginTrans();
			return new AlraviaTransaction(level, this);
		}

		//====================================================================
		// ALRAVIA SPECIFIC methods
		//=====================================================================
	    
		public string ReadTextFile(string filename)
		{
			return(server.readTextFile(filename));
		}

		public bool Execute(string cmd)
		{
			server.execute(cmd);
            // The session's error flag is read right after the command runs, and Execute returns
            // its inverse.
            bool err = server.getErr();
			return ( ! err);
		}
        
		public object EvaluateObject(string cmd)
		{
			object obj = server.evaluateObject(cmd);
			return(obj);
		}

		public string EvaluateString(string cmd)
		{
			string value = server.evaluateString(cmd);
			return(value);
		}

		public double EvaluateDouble(string cmd)
		{
			double value = server.evaluateDouble(cmd);
			return(value);
		}

		public int EvaluateInt(string cmd)
		{
			int value = server.evaluateInt(cmd);
			return(value);
		}

		public bool EvaluateBoolean(string cmd)
		{
			bool value = server.evaluateBoolean(cmd);
			return(value);
		}

		public System.DateTime EvaluateDate(string cmd)
		{
			System.DateTime value = server.evaluateDate(cmd);
			return(value);
		}


		/// <summary>
		/// This field is internal so that other classes in the assembly can reach the session
		/// directly.
		/// </summary>
		internal AlraviaDatabase server = null;
		private string m_ConnectionString;
		private int m_ConnectionTimeout = 0;
		private ArrayList commands = new ArrayList();
		private string m_servername;
		private string m_username;
		private string m_password;
		private string m_directory;
		private string m_database;
		private string m_path;
		private string m_config;
		private bool m_pool;
		private bool m_logging;
		private bool m_encryption;
		private string m_logfile;
		private string m_gateway;
		private ConnectionState m_state=ConnectionState.Closed;

	}
}
