/*
 * Client-side agent that drives a remote data server through an AlraviaServerInterface, over a
 * connection held in port. It covers connecting, running commands and SQL, evaluating expressions,
 * transactions, memory variables, remote objects and server-side files, and record-set navigation
 * and editing. Each open record set lives in a workarea slot, and index current is the slot most
 * calls act on; callers see that index plus one as the record-set number. Field values reach
 * callers through a table of bound variables named alias.field: setField selects one, setValue
 * writes it into the workarea's field buffers, and update sends those buffers to the server.
 * Nearly every call sets err on entry, clears it only on success, reports failures through
 * onError, and wraps server traffic in the abstract onTransmit or onReceive and onIdle hooks.
 */
using System;
using System.Collections;
using System.Text;
using Alravia.Data;
namespace Alravia.Data
{
	public abstract partial class AlraviaDataAgent
	{
		/// <summary>
		/// Marker written into binding lists to flag entries for removal; compactVector then
		/// deletes every element equal to it, which matches because ArrayList.Contains compares
		/// boxed false values with Equals.
		/// </summary>
		static bool REMOVED = false;
		/// <summary>
		/// Texts stored in errMessage before reportError; the ones ending in a space get a file
		/// name, alias, class, property or method name appended where the failure happens.
		/// </summary>
		private const string ERR_INCOMPATIBLE_VERSION = "Incompatible remote server version ";
		private const string ERR_NOT_CONNECTED = "Not connected to a server";
		private const string ERR_SERVER_DOWN = "Server not responding";
		private const string ERR_ILLEGAL_ARG = "Argument out of bounds";
		private const string ERR_EXECUTE_FAILED = "Remote 4GL command execution failed";
		private const string ERR_SQLEXEC_FAILED = "Remote SQL command execution failed";
		private const string ERR_EVALUATE_FAILED = "Remote expression evaluation failed";
		private const string ERR_NO_RECORDSET = "No RecordSet selected";
		private const string ERR_OPEN_TEXTFILE = "Couldn't open the file: ";
		private const string ERR_WRITE_TEXTFILE = "Failed to write to the file";
		private const string ERR_READ_TEXTFILE = "Failed to read from the file";
		private const string ERR_ALIAS_NOT_FOUND = "Table alias not found: ";
		private const string ERR_ONLY_TABLES = "Only valid with 'dbOpenTable' RecordSets";
		private const string ERR_LOCK_FAILED = "Couldn't lock() record";
		private const string ERR_LOCK_CANCELLED = "lock() cancelled";
		private const string ERR_LOCKED_BY_ANOTHER_USER = "Record is locked by another user";
		private const string ERR_FETCH_FAILED = "Couldn't fetch current record";
		private const string ERR_BOUNDVARIABLE_NOT_FOUND = "Bound variable not found: ";
		private const string ERR_CREATEOBJECT_FAILED = "Couldn't create remote object for class: ";
		private const string ERR_RELEASEOBJECT_FAILED = "Couldn't release remote object";
		private const string ERR_SETPROPERTY_FAILED = "Couldn't set property on remote object: ";
		private const string ERR_GETPROPERTY_FAILED = "Couldn't get property on remote object: ";
		private const string ERR_CALLMETHOD_FAILED = "Couldn't invoke method on remote object: ";
		private const string ERR_NOT_AUTHORIZED = "You do not have Authorization to perform this operation";
		private const string ERR_READONLY = "Cannot perform this operation as Table is read-only";
		private const string ERR_NOT_LOCKED = "Cannot perform this operation as Record is not locked";
		private const string ERR_NO_CURRENT_RECORD = "Cannot perform this operation as there is no current record";
		private const string ERR_MODIFIED = "Record has been modified by another user";
		private const string ERR_BOF_OR_EOF = "Cannot perform this operation at EOF or BOF";
		private const string ERR_FORWARD_ONLY = "You can only move fowards in this recordSet";
		private const string ERR_INVALID_DATATYPE = "Invalid data type";
		private const string ERR_OPEN_FIELD = "Couldn't open the field: ";
		private const string ERR_READ_FIELD = "Couldn't read the field: ";
		private const string ERR_WRITE_FIELD = "Couldn't write the field: ";
		/// <summary>
		/// Client version that getVersion formats as major.minor.
		/// </summary>
		private const int VERMAJOR = 1;
		private const int VERMINOR = 0;
		/// <summary>
		/// Scratch buffer in which setField builds the alias.field lookup name; being static it is
		/// shared by every agent instance, and the alias, dot and field name together must fit its
		/// 80 bytes.
		/// </summary>
		static byte[] tmp_byte_buffer = new byte[80];
		/// <summary>
		/// Capacity of the bound-variable table; the same value also sizes the chunk buffers used
		/// by writeTextFile, setObject and getObject, so those move data in 1024-byte pieces.
		/// </summary>
		private const int MAX_BOUND_VARIABLES = 1024;
		private const int LOCKMODE_NO_CHANGE = 1;
		private const int LOCKMODE_LOCK = 2;
		private const int LOCKMODE_UNLOCK = 3;
		/// <summary>
		/// Record-set kinds stored in workarea.recordset by the open methods; close picks the
		/// matching server close call from it and seek only works on RECORDSET_TABLE.
		/// </summary>
		private const int RECORDSET_TABLE = 0;
		private const int RECORDSET_DYNASET = 1;
		private const int RECORDSET_SNAPSHOT = 2;
		/// <summary>
		/// Live entries occupy indexes 0 to numBoundVariables-1 in insertion order;
		/// releaseBoundVariable shifts later entries down so the range stays dense and lookups can
		/// scan it linearly.
		/// </summary>
		private AlraviaVariable[] boundVariables;
		/// <summary>
		/// One slot per server workarea; a slot with an empty alias is treated as unused by the
		/// scans in closeAll, selectAlias and the bind methods.
		/// </summary>
		private AlraviaWorkarea[] workarea;
		/// <summary>
		/// Transport to the server; every remote call passes port so the transport knows which
		/// connection to use.
		/// </summary>
		public AlraviaServerInterface rsi;
		/// <summary>
		/// Connection handle from rsi.connect; any negative value means not connected, which nearly
		/// every method checks before touching the server.
		/// </summary>
		private int port;
		private int numBoundVariables;
		/// <summary>
		/// Index into boundVariables chosen by the last setField, or -1 after a failed lookup; all
		/// setValue overloads write through the field that this entry points to.
		/// </summary>
		private int boundfieldpos;
		private bool _reportError;
		/// <summary>
		/// Error flag; methods set it true on entry and clear it only once they succeed, so any
		/// early return leaves it set for getErr.
		/// </summary>
		protected internal bool err;
		/// <summary>
		/// Optional list given to bindComponents; when non-null, refresh only pushes values to
		/// components that appear in it.
		/// </summary>
		private AlraviaDataBoundInterface[] boundComponents;
		/// <summary>
		/// Last error text; getErrMessage falls back to the server's MESSAGE() when it is empty or
		/// one of the generic remote-failure texts.
		/// </summary>
		private string errMessage;
		/// <summary>
		/// Alias of the selected workarea; setField prefixes field names with it, and methods that
		/// run component callbacks restore it afterwards because a callback may select another
		/// record set.
		/// </summary>
		private string table;
		private string field;
		/// <summary>
		/// Bound variable chosen by setField, or the result stored by setBoundVariable or the
		/// one-argument setMemoryVariable; getValue returns it.
		/// </summary>
		private AlraviaVariable value;
		private int current;
		private bool logging;
		private string logfile;
		/// <summary>
		/// Agent-wide defaults copied into each workarea when a record set is opened; most setters
		/// also change the selected workarea's copy so the new value takes effect at once.
		/// </summary>
		private bool autorefresh;
		private bool autobind;
		private bool lockwait;
		private bool autolock;
		private bool lockedits;
		/// <summary>
		/// Veto flag: the agent resets it before callbacks such as onUpdate, onValidate, onDelete,
		/// onAddNew, onLockwait and component onDataUpdate, and a handler aborts the operation by
		/// calling setCancel(true).
		/// </summary>
		private bool cancel;
		private int cachesize;
		private int cachestart;
		/// <summary>
		/// Row and column counts of the last getRows result.
		/// </summary>
		private int rowcount;
		private int columncount;
		private string servername = "";
		private string directory = "";
		private string username = "";
		private string password = "";
		private bool timerenabled = false;
		private int timerinterval = 0;
		private string connecterrmsg;
		/// <summary>
		/// Set while getRows walks records so fetchrow does not raise onStatusChanged for every
		/// step.
		/// </summary>
		private bool disablestatus;
		/// <summary>
		/// Hooks a subclass implements: onTransmit or onReceive run before a server request and
		/// onIdle after it, and the remaining hooks signal the matching event or failure of an
		/// operation.
		/// </summary>
		public abstract void onReposition ();
		public abstract void onLockwait (bool islocked);
		public abstract void onValidate ();
		public abstract void onDelete ();
		public abstract void onError ();
		public abstract void onStatusChanged ();
		public abstract void onAddNew ();
		public abstract void onConnecting (string nodename);
		public abstract void onConnected (string nodename);
		public abstract void onDeleteError ();
		public abstract void onUpdateError ();
		public abstract void onConnectError ();
		public abstract void onValidationError ();
		public abstract void onAddNewError ();
		public abstract void onTimer ();
		public abstract void onDisconnecting (string nodename);
		public abstract void onDisconnected (string nodename);
		public abstract void onUpdate ();
		public abstract void onTransmit ();
		public abstract void onReceive ();
		public abstract void onIdle ();
		/// <summary>
		/// Agent-wide bindings of components to bound variables and to memory variables; each name
		/// list runs parallel to its target list, so index i of one belongs to index i of the
		/// other.
		/// </summary>
		private ArrayList dataBoundVariable = new ArrayList ();
		private ArrayList dataBoundVariableTarget = new ArrayList ();
		private ArrayList dataMemoryVariable = new ArrayList ();
		private ArrayList dataMemoryVariableTarget = new ArrayList ();
		/// <summary>
		/// Sets the defaults shown, including pessimistic editing and autorefresh, and pre-fills
		/// both fixed tables; port starts at -1, so every server call reports not connected until
		/// connect or setPort succeeds.
		/// </summary>
		public AlraviaDataAgent ()
		{
			rsi = new AlraviaServerInterface ();
			cachesize = 0;
			cachestart = 0;
			port = - 1;
			boundComponents = null;
			numBoundVariables = 0;
			table = "";
			field = "";
			value = null;
			logging = false;
			setErr (false);
			autolock = false;
			lockwait = true;
			autorefresh = true;
			autobind = true;
			current = 0;
			logfile = "c:\\client_rsi.log";
			_reportError = true;
			servername = "";
			directory = "";
			username = "";
			password = "";
			timerenabled = false;
			timerinterval = 0;
			disablestatus = false;
			errMessage = "";
			lockedits = true;
			// Pre-creating every slot lets createBoundVariable and createBoundField reuse entries
			// by index instead of allocating.
			init_boundvariables ();
			init_workarea ();
		}
		/// <summary>
		/// Passes the flag straight to the transport; it can be called before connecting.
		/// </summary>
		public void setEncryption (bool b)
		{
			this.rsi.setEncryption (b);
		}
		/// <summary>
		/// Fills indexes 0 to MAX_BOUND_VARIABLES-1 with empty variables; the one extra slot the
		/// array holds is left null.
		/// </summary>
		private void init_boundvariables ()
		{
			boundVariables = new AlraviaVariable[MAX_BOUND_VARIABLES + 1];
			for (int i = 0; i < MAX_BOUND_VARIABLES; i ++)
			{
				boundVariables[i] = new AlraviaVariable ();
			}
		}
		/// <summary>
		/// Fills one empty workarea per server slot below MAX_WORKAREAS; the extra array slot is
		/// left null.
		/// </summary>
		private void init_workarea ()
		{
			workarea = new AlraviaWorkarea[AlraviaServerInterface.MAX_WORKAREAS + 1];
			for (int i = 0; i < AlraviaServerInterface.MAX_WORKAREAS; i ++)
			{
				AlraviaWorkarea wa = new AlraviaWorkarea ();
				workarea[i] = wa;
			}
		}
		/// <summary>
		/// Cache for getLocalHost; an empty value means the address has not been resolved yet.
		/// </summary>
		static string localHost = "";
		/// <summary>
		/// Connects and stores the handle the transport returns in port, then sends two session
		/// settings. A node name of ? means the local host. On failure the transport's message goes
		/// to both connecterrmsg and errMessage and onConnectError fires, leaving port as it was.
		/// </summary>
		public virtual void connect (string nodename, string username, string password, string database)
		{
			int rt;
			string msg = "";
			setErr (true);
			msg = "";
			// A node of "?" is replaced by the local address from getLocalHost before the events
			// and the connect call see it.
			if (nodename.ToUpper ().Equals("?".ToUpper ()))
			{
				nodename = getLocalHost ();
			}
			nodeName = nodename;
			onConnecting (nodename);
			onTransmit ();
			// The code treats a negative result as failure and any other value as the connection
			// handle.
			rt = rsi.connect (nodename, username, password, database);
			onIdle ();
			if (rt < 0)
			{
				msg = rsi.getErrMessage ();
				setErr (true);
				connecterrmsg = msg;
				errMessage = msg;
				onConnectError ();
				return ;
			}
			onConnected (nodename);
			setErr (false);
			connecterrmsg = "";
			port = rt;
			// A new session starts with no client-side transaction open, so the next beginTrans
			// reaches the server.
			transactionInProgress = false;
			onTransmit ();
			// Session settings sent on every new connection; their results are not checked, so
			// connect still counts as successful if they fail.
			rsi.execute (port, "&SET DELETED ON");
			rsi.execute (port, "&SET MEMOFORMAT OFF");
			onIdle ();
		}
		/// <summary>
		/// Attaches an existing handle without contacting the server, so getConnected turns true as
		/// soon as port is non-negative.
		/// </summary>
		public virtual void setPort (int port)
		{
			this.port = port;
		}
		/// <summary>
		/// Node name of the last connect, passed to the disconnect events.
		/// </summary>
		private string nodeName = "";
		/// <summary>
		/// Returns false when the server version is acceptable. It evaluates VERSION(2) and accepts
		/// when the text contains ver, or when the first token, cut to ver's length, sorts at or
		/// after ver. Otherwise it sets err and an incompatibility message and returns true. A
		/// failed evaluation also returns true. Example: server text "5.2 build 7" and ver "5.1"
		/// give tmp "5.2", which sorts after "5.1", so the result is false.
		/// </summary>
		public virtual bool checkMinimumVersion (string ver)
		{
			AlraviaVariable rv = evaluate ("VERSION(2)");
			if (rv == null)
				return true;
			if (rv.toString ().IndexOf (ver) >= 0)
				return false;
			string tmp = rv.toString ().Trim ();
			int pos = tmp.IndexOf (' ');
			if (pos > 0)
				tmp = tmp.Substring (0, pos).Trim ();
			// Cutting to ver's length compares only as many characters as the required version
			// has; the token must be at least that long for Substring to succeed.
			tmp = tmp.Substring (0, ver.Length);
			// A string comparison rather than a numeric one, applied character by character.
			if (tmp.CompareTo (ver) >= 0)
				return false;
			setErr (true);
			errMessage = ERR_INCOMPATIBLE_VERSION + tmp + " - requires " + ver;
			return true;
		}
		/// <summary>
		/// Resolves "localhost" once and caches the text after the slash of HostName/firstAddress,
		/// which is the first address in string form. On any lookup exception it prints the stack
		/// trace and returns empty without caching, so the next call tries again.
		/// </summary>
		public static string getLocalHost ()
		{
			if (localHost.Length > 0)
				return localHost;
			string hostName;
			try
			{
				System.Net.IPHostEntry ipHostInfo = System.Net.Dns.GetHostEntry ("localhost");
				hostName = ipHostInfo.HostName + "/" + ipHostInfo.AddressList[0];
			}
			catch (System.Exception e)
			{
				System.Console.WriteLine (e.StackTrace);
				return "";
			}
			int position;
			position = hostName.IndexOf ("/");
			if (position < 0)
				return "";
			localHost = hostName.Substring (position + 1);
			return localHost;
		}
		/// <summary>
		/// Closes every open record set and then drops the connection. port becomes -1 whatever the
		/// server answers, and err afterwards reflects a non-zero disconnect result. Calling it
		/// when not connected only reports ERR_NOT_CONNECTED.
		/// </summary>
		public virtual void disconnect ()
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onDisconnecting (nodeName);
			// Record sets are closed while port is still valid, because close needs it to reach
			// the server.
			closeAll ();
			onTransmit ();
			rt = rsi.disconnect (port);
			onIdle ();
			onDisconnected (nodeName);
			// Marked disconnected before err is set, so later calls fail fast even if the server
			// reported an error.
			port = - 1;
			setErr (rt != 0);
			transactionInProgress = false;
			return ;
		}
		/// <summary>
		/// Message kept from the last failed connect; a successful connect sets it to empty.
		/// </summary>
		public string getConnectErrorMessage ()
		{
			return connecterrmsg;
		}
		/// <summary>
		/// Points the server at a gateway and returns err, so true means failure. A servertype
		/// starting with odbc: is used unchanged; otherwise the text is type@node:user/password,
		/// with -database added when database is non-empty. Example: type t, node n, user u,
		/// password p and database d give t@n:u/p-d. A node of ? is replaced by the local address.
		/// </summary>
		public bool connectGateway (string servertype, string nodename, string username, string password, string database)
		{
			setErr (true);
			if (nodename.ToUpper ().Equals("?".ToUpper ()))
			{
				nodename = getLocalHost ();
			}
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return true;
			}
			onTransmit ();
			int rt;
			string gwstring;
			if (servertype.StartsWith ("odbc:"))
				gwstring = servertype;
			else
			{
				gwstring = servertype;
				gwstring = gwstring + "@";
				gwstring = gwstring + nodename;
				gwstring = gwstring + ":";
				gwstring = gwstring + username;
				gwstring = gwstring + "/";
				gwstring = gwstring + password;
				if (database.Length != 0)
				{
					gwstring = gwstring + "-";
					gwstring = gwstring + database;
				}
			}
			// SELECT 0 is sent before SET GATEWAY and its result is not checked; only the SET
			// GATEWAY result decides err.
			rsi.execute (port, "&SELECT 0");
			rt = rsi.execute (port, "&SET GATEWAY TO \"" + gwstring + "\"");
			onIdle ();
			setErr (rt != 0);
			if (err)
			{
				// The error text comes from the server's MESSAGE() rather than a fixed constant.
				errMessage = message ();
				reportError ();
			}
			return err;
		}
		/// <summary>
		/// Takes a ready-made gateway string, wraps it in single quotes and sends it after SELECT
		/// 0; a failure sets ERR_EXECUTE_FAILED and reports.
		/// </summary>
		public void connectGateway (string gateway)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			rsi.execute (port, "&SELECT 0");
			int rt = rsi.execute (port, "&SET GATEWAY TO '" + gateway + "'");
			onIdle ();
			setErr (rt != 0);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			return ;
		}
		/// <summary>
		/// Sends SET GATEWAY TO with an empty target; close calls this for record sets opened with
		/// dbGateway.
		/// </summary>
		public void disconnectGateway ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.execute (port, "&SET GATEWAY TO ");
			onIdle ();
			setErr (rt != 0);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			return ;
		}
		/// <summary>
		/// Uses &amp; as the command prefix; the two-argument overload lets callers choose another.
		/// </summary>
		public void execute (string command)
		{
			execute (command, "&");
		}
		/// <summary>
		/// Sends prefix + command. On success with autorefresh set, bound components are refreshed
		/// before err is written, so a refresh never runs after a failed command, and anything
		/// refresh leaves in err is overwritten by the command result.
		/// </summary>
		public void execute (string command, string prefix)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.execute (port, prefix + command);
			onIdle ();
			if (rt == 0 && autorefresh)
				refresh ();
			setErr (rt != 0);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			return ;
		}
		/// <summary>
		/// Evaluates an expression on the server into a new variable. It returns null on failure or
		/// when not connected, with err left true.
		/// </summary>
		public AlraviaVariable evaluate (string expression)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, expression, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return null;
			}
			setErr (false);
			return rv;
		}
		/// <summary>
		/// Evaluates as in evaluate, then coerces with convertVariableToLogical: non-zero numbers
		/// and the texts true or yes in any case give true, while dates and other types give false.
		/// Failures also return false, so err is the only way to tell them apart.
		/// </summary>
		public bool evaluateLogical (string expression)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, expression, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return false;
			}
			setErr (false);
			return convertVariableToLogical (rv);
		}
		/// <summary>
		/// Coerced with convertVariableToCharacter. Failures return an empty string, so check err
		/// to tell a failure from an empty result.
		/// </summary>
		public string evaluateCharacter (string expression)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return "";
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, expression, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return "";
			}
			setErr (false);
			return convertVariableToCharacter (rv);
		}
		/// <summary>
		/// Character results are read with atof; logical and date results become 0, and failures
		/// return 0.
		/// </summary>
		public double evaluateNumeric (string expression)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return 0;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, expression, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return 0;
			}
			setErr (false);
			return convertVariableToNumeric (rv);
		}
		/// <summary>
		/// Failures return the current time, so err is the only failure signal. Character results
		/// go through AlraviaVariable.stringToDate, and non-date, non-character types give
		/// NULLDATE.
		/// </summary>
		public DateTime evaluateDate (string expression)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return DateTime.Now;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, expression, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return DateTime.Now;
			}
			setErr (false);
			return convertVariableToDate (rv);
		}
		/// <summary>
		/// Client-side guard that makes beginTrans a no-op while a transaction is open and the
		/// other three calls no-ops when none is; the server is never asked.
		/// </summary>
		private bool transactionInProgress = false;
		/// <summary>
		/// Starts a server transaction on the selected workarea. The flag is set even when the call
		/// fails, so a following commitTrans or rollbackTrans still reaches the server.
		/// </summary>
		public void beginTrans ()
		{
			if (transactionInProgress)
				return ;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.beginTrans (port, current);
			onIdle ();
			setErr (rt != 0);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			transactionInProgress = true;
			return ;
		}
		/// <summary>
		/// Ends the transaction through rsi.endTrans; the flag is cleared whether or not the call
		/// succeeded.
		/// </summary>
		public void endTrans ()
		{
			if (!transactionInProgress)
				return ;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.endTrans (port, current);
			onIdle ();
			setErr (rt != 0);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			transactionInProgress = false;
			return ;
		}
		/// <summary>
		/// Commits on the selected workarea. The flag is cleared before err is examined, so a
		/// failed commit still leaves no transaction open on the client side.
		/// </summary>
		public void commitTrans ()
		{
			if (!transactionInProgress)
				return ;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.commitTrans (port, current);
			onIdle ();
			transactionInProgress = false;
			setErr (rt != 0);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			return ;
		}
		/// <summary>
		/// Rolls back on the selected workarea, clearing the flag before the result is checked, as
		/// commitTrans does.
		/// </summary>
		public void rollbackTrans ()
		{
			if (!transactionInProgress)
				return ;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.rollbackTrans (port, current);
			onIdle ();
			transactionInProgress = false;
			setErr (rt != 0);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			return ;
		}
		/// <summary>
		/// Uses &amp; as the prefix; the command is sent after the word SQL, e.g. "&amp;SQL "
		/// followed by the statement.
		/// </summary>
		public void SQLexecute (string command)
		{
			SQLexecute (command, "&");
		}
		/// <summary>
		/// Sends prefix + "SQL " + command; unlike execute, it does not refresh bound components on
		/// success.
		/// </summary>
		public void SQLexecute (string command, string prefix)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.execute (port, prefix + "SQL " + command);
			onIdle ();
			setErr (rt != 0);
			if (err)
			{
				errMessage = ERR_SQLEXEC_FAILED;
				reportError ();
			}
			return ;
		}
		/// <summary>
		/// Reads the eof flag cached in the selected workarea without a server round trip; the move
		/// and find methods maintain it.
		/// </summary>
		public bool eof ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			setErr (false);
			return workarea[current].eof;
		}
		/// <summary>
		/// Cached bof flag of the selected workarea; no server round trip.
		/// </summary>
		public bool bof ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			setErr (false);
			return workarea[current].bof;
		}
		/// <summary>
		/// True when the last find or seek located a record; those methods set nomatch true before
		/// searching and clear it on a hit.
		/// </summary>
		public bool found ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			setErr (false);
			return !workarea[current].nomatch;
		}
		/// <summary>
		/// Reads the deleted mark cached in the first field slot of the current record; an unopened
		/// workarea, with no fields, gives false.
		/// </summary>
		public bool deleted ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			setErr (false);
			if (workarea[current].fields == null)
				return false;
			return workarea[current].fields[0].deleted;
		}
		/// <summary>
		/// Returns the server's ERROR() value truncated to int, or -1 when not connected or when
		/// the evaluation fails.
		/// </summary>
		public int error ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "ERROR()", rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return (int) (rv.numericValue);
		}
		/// <summary>
		/// Fetches MESSAGE() from the server. Unlike most methods it never clears err, so it can be
		/// called while building an error report without hiding the earlier failure. A failed
		/// evaluation is reported as ERR_SERVER_DOWN.
		/// </summary>
		public string message ()
		{
			if (port < 0)
			{
				setErr (true);
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return "";
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "MESSAGE()", rv);
			onIdle ();
			if (rt != 0)
			{
				setErr (true);
				errMessage = ERR_SERVER_DOWN;
				reportError ();
				return "";
			}
			return rv.characterValue;
		}
		/// <summary>
		/// Registers a named server expression that updateBoundVariables re-evaluates before each
		/// refresh. Names match case-insensitively, so an existing name only gets its expression
		/// replaced. When the table is full, err stays set and onError fires with errMessage
		/// unchanged.
		/// </summary>
		public void createBoundVariable (string name, string expression)
		{
			setErr (true);
			if (numBoundVariables == MAX_BOUND_VARIABLES)
			{
				reportError ();
				return ;
			}
			setErr (false);
			int i;
			int matchpos = (- 1);
			for (i = 0; i < numBoundVariables; i ++)
			{
				if ((boundVariables[i].name.ToUpper ()).Equals(name.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			if (matchpos >= 0)
			{
				boundVariables[matchpos].expression = expression;
				return ;
			}
			// Takes the pre-created slot just past the dense range; null value_Renamed and
			// fieldptr mark it as an expression variable rather than a field binding.
			AlraviaVariable rv = boundVariables[numBoundVariables];
			rv.name = name;
			rv.expression = expression;
			rv.value_Renamed = null;
			rv.fieldptr = null;
			numBoundVariables ++;
		}
		/// <summary>
		/// Removes the first entry with the name (case-insensitive) by copying each later entry's
		/// members one slot down and re-initialising the last slot. Objects keep their array
		/// positions and only their contents move, so a reference already held in value shows the
		/// shifted entry afterwards. An unknown name is ignored; an empty table sets err and
		/// reports.
		/// </summary>
		public void releaseBoundVariable (string name)
		{
			setErr (true);
			if (numBoundVariables == 0)
			{
				reportError ();
				return ;
			}
			setErr (false);
			int i;
			int matchpos = (- 1);
			for (i = 0; i < numBoundVariables; i ++)
			{
				if ((boundVariables[i].name.ToUpper ()).Equals(name.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			if (matchpos >= 0)
			{
				i = matchpos;
				for (; i < numBoundVariables - 1; i ++)
				{
					boundVariables[i].dataType = boundVariables[i + 1].dataType;
					boundVariables[i].logicalValue = boundVariables[i + 1].logicalValue;
					boundVariables[i].numericValue = boundVariables[i + 1].numericValue;
					boundVariables[i].dateValue = boundVariables[i + 1].dateValue;
					boundVariables[i].characterValue = boundVariables[i + 1].characterValue;
					boundVariables[i].name = boundVariables[i + 1].name;
					boundVariables[i].expression = boundVariables[i + 1].expression;
					boundVariables[i].width = boundVariables[i + 1].width;
					boundVariables[i].decimals = boundVariables[i + 1].decimals;
					boundVariables[i].value_Renamed = boundVariables[i + 1].value_Renamed;
					boundVariables[i].fieldptr = boundVariables[i + 1].fieldptr;
				}
				// Clears the vacated last slot so the next create starts from an empty entry.
				boundVariables[numBoundVariables - 1].init ();
				numBoundVariables --;
			}
		}
		/// <summary>
		/// Stores the named bound variable, or null when the name is unknown, in value for
		/// getValue.
		/// </summary>
		public void setBoundVariable (string name)
		{
			value = getBoundVariable (name);
		}
		/// <summary>
		/// Case-insensitive linear lookup that returns a new AlraviaVariable built from the
		/// matching entry, or null with ERR_BOUNDVARIABLE_NOT_FOUND plus the name.
		/// </summary>
		public AlraviaVariable getBoundVariable (string name)
		{
			setErr (true);
			int i;
			int matchpos = (- 1);
			for (i = 0; i < numBoundVariables; i ++)
			{
				if ((boundVariables[i].name.ToUpper ()).Equals(name.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			if (matchpos < 0)
			{
				errMessage = ERR_BOUNDVARIABLE_NOT_FOUND + name;
				reportError ();
				return null;
			}
			setErr (false);
			return new AlraviaVariable (boundVariables[matchpos]);
		}
		/// <summary>
		/// Converts a non-character value to text on the returned variable; returns null for an
		/// unknown name.
		/// </summary>
		public string getBoundVariableString (string name)
		{
			setErr (true);
			AlraviaVariable rbv = getBoundVariable (name);
			if (rbv == null)
			{
				reportError ();
				return null;
			}
			if (rbv.dataType != 'C')
				convertVariableToCharacter (rbv);
			setErr (false);
			return rbv.characterValue;
		}
		/// <summary>
		/// Returns NULLDATE for an unknown name. Character values are read with stringToDate, and
		/// other non-date types give NULLDATE.
		/// </summary>
		public DateTime getBoundVariableDate (string name)
		{
			setErr (false);
			AlraviaVariable rbv = getBoundVariable (name);
			if (rbv == null)
			{
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			if (rbv.dataType != 'D')
				convertVariableToDate (rbv);
			setErr (false);
			return rbv.dateValue;
		}
		/// <summary>
		/// Returns 0 for an unknown name. Character values are read with atof, and logicals and
		/// dates give 0.
		/// </summary>
		public double getBoundVariableNumeric (string name)
		{
			setErr (true);
			AlraviaVariable rbv = getBoundVariable (name);
			if (rbv == null)
			{
				reportError ();
				return 0;
			}
			if (rbv.dataType != 'N')
				convertVariableToNumeric (rbv);
			setErr (false);
			return rbv.numericValue;
		}
		/// <summary>
		/// Returns false for an unknown name; numbers are true when non-zero, and texts are true
		/// for true or yes.
		/// </summary>
		public bool getBoundVariableLogical (string name)
		{
			setErr (true);
			AlraviaVariable rbv = getBoundVariable (name);
			if (rbv == null)
			{
				reportError ();
				return false;
			}
			if (rbv.dataType != 'L')
				convertVariableToLogical (rbv);
			return rbv.logicalValue;
		}
		/// <summary>
		/// Declares a server memory variable by storing .F. into it. Here any non-negative result
		/// counts as success, unlike the value setters, which require exactly 0.
		/// </summary>
		public void createMemoryVariable (string name)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.execute (port, "&STORE .F. to " + name);
			onIdle ();
			if (rt >= 0)
				setErr (false);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			return ;
		}
		/// <summary>
		/// Releases the variable with RELEASE; any non-negative result counts as success.
		/// </summary>
		public void releaseMemoryVariable (string name)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int rt = rsi.execute (port, "&RELEASE " + name);
			onIdle ();
			if (rt >= 0)
				setErr (false);
			if (err)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
			}
			return ;
		}
		/// <summary>
		/// Fetches the named memory variable into value; value becomes null on failure.
		/// </summary>
		public void setMemoryVariable (string memvarname)
		{
			value = getMemoryVariable (memvarname);
		}
		/// <summary>
		/// Core overload that the typed overloads build their variable for. It returns 0 on success
		/// and -1 on any failure.
		/// </summary>
		public int setMemoryVariable (string memvarname, AlraviaVariable newValue)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.setMemoryVariable (port, memvarname, newValue);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Dispatches on the runtime type: string, double, bool and DateTime go to the matching
		/// AlraviaVariable constructor, and int and short are widened to double first. Any other
		/// type, long included, fails with ERR_INVALID_DATATYPE.
		/// </summary>
		public int setMemoryVariable (string memvarname, object newValue)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (newValue is string)
				return setMemoryVariable (memvarname, new AlraviaVariable ((string) newValue));
			if (newValue is double)
				return setMemoryVariable (memvarname, new AlraviaVariable ((double) newValue));
			if (newValue is int)
				return setMemoryVariable (memvarname, new AlraviaVariable ((double) (int) newValue));
			if (newValue is short)
				return setMemoryVariable (memvarname, new AlraviaVariable ((double) (short) newValue));
			if (newValue is bool)
				return setMemoryVariable (memvarname, new AlraviaVariable ((bool) newValue));
			if (newValue is DateTime)
				return setMemoryVariable (memvarname, new AlraviaVariable ((DateTime) newValue));
			errMessage = ERR_INVALID_DATATYPE;
			reportError ();
			return - 1;
		}
		/// <summary>
		/// Builds a character variable by setting dataType 'C' and characterValue directly, then
		/// sends it like the core overload.
		/// </summary>
		public int setMemoryVariable (string memvarname, string newValue)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable rv = new AlraviaVariable ();
			rv.dataType = 'C';
			rv.characterValue = newValue;
			onTransmit ();
			rt = rsi.setMemoryVariable (port, memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Numeric value with explicit width and decimals, wrapped in an unnamed AlraviaVariable.
		/// </summary>
		public int setMemoryVariable (string memvarname, double newValue, int width, int decimals)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable rv = new AlraviaVariable ("", newValue, width, decimals);
			onTransmit ();
			rt = rsi.setMemoryVariable (port, memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Date value sent as a variable of type 'D'.
		/// </summary>
		public int setMemoryVariable (string memvarname, DateTime newValue)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable rv = new AlraviaVariable ();
			rv.dataType = 'D';
			rv.dateValue = newValue;
			onTransmit ();
			rt = rsi.setMemoryVariable (port, memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Logical value sent as a variable of type 'L'.
		/// </summary>
		public int setMemoryVariable (string memvarname, bool newValue)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable rv = new AlraviaVariable ();
			rv.dataType = 'L';
			rv.logicalValue = newValue;
			onTransmit ();
			rt = rsi.setMemoryVariable (port, memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Reads the variable by evaluating M-&gt;name on the server. A failure reports
		/// ERR_EXECUTE_FAILED and returns null.
		/// </summary>
		public AlraviaVariable getMemoryVariable (string memvarname)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "M->" + memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return null;
			}
			setErr (false);
			return rv;
		}
		/// <summary>
		/// Text form of the memory variable, converted when its type is not 'C'; failures return an
		/// empty string.
		/// </summary>
		public string getMemoryVariableString (string memvarname)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return "";
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "M->" + memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return "";
			}
			setErr (false);
			if (rv.dataType != 'C')
				convertVariableToCharacter (rv);
			return rv.characterValue;
		}
		/// <summary>
		/// Numeric form of the memory variable; failures and non-numeric logicals or dates give 0.
		/// </summary>
		public double getMemoryVariableNumeric (string memvarname)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return 0;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "M->" + memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return 0;
			}
			setErr (false);
			if (rv.dataType != 'N')
				convertVariableToNumeric (rv);
			return rv.numericValue;
		}
		/// <summary>
		/// Date form of the memory variable; failures return NULLDATE.
		/// </summary>
		public DateTime getMemoryVariableDate (string memvarname)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "M->" + memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			setErr (false);
			if (rv.dataType != 'D')
				convertVariableToDate (rv);
			return rv.dateValue;
		}
		/// <summary>
		/// Logical form of the memory variable; failures return false.
		/// </summary>
		public bool getMemoryVariableLogical (string memvarname)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			int rt;
			AlraviaVariable rv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "M->" + memvarname, rv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return false;
			}
			setErr (false);
			if (rv.dataType != 'L')
				convertVariableToLogical (rv);
			return rv.logicalValue;
		}
		/// <summary>
		/// Creates a server-side object of the named class and returns its id. The code treats an
		/// id of 0 as failure and returns -1 in its place.
		/// </summary>
		public int createObject (string classname)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.createObject (port, classname);
			onIdle ();
			if (rt == 0)
			{
				errMessage = ERR_CREATEOBJECT_FAILED + classname;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Releases the server object with that id; returns 0 on success and -1 on failure.
		/// </summary>
		public int releaseObject (int objid)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.releaseObject (port, objid);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_RELEASEOBJECT_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Sends a prepared variable as the property value; returns 0 or -1.
		/// </summary>
		public int setProperty (int objid, string propname, AlraviaVariable propvalue)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.setProperty (port, objid, propname, propvalue);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_SETPROPERTY_FAILED + propname;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// The string, numeric, date and bool overloads wrap the value in an unnamed
		/// AlraviaVariable and send it like the core overload.
		/// </summary>
		public int setProperty (int objid, string propname, string value)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable propvalue = new AlraviaVariable ("", value);
			onTransmit ();
			rt = rsi.setProperty (port, objid, propname, propvalue);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_SETPROPERTY_FAILED + propname;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		public int setProperty (int objid, string propname, double value, int width, int decimals)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable propvalue = new AlraviaVariable ("", value, width, decimals);
			onTransmit ();
			rt = rsi.setProperty (port, objid, propname, propvalue);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_SETPROPERTY_FAILED + propname;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		public int setProperty (int objid, string propname, DateTime value)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable propvalue = new AlraviaVariable ("", value);
			onTransmit ();
			rt = rsi.setProperty (port, objid, propname, propvalue);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_SETPROPERTY_FAILED + propname;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		public int setProperty (int objid, string propname, bool value)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable propvalue = new AlraviaVariable ("", value);
			onTransmit ();
			rt = rsi.setProperty (port, objid, propname, propvalue);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_SETPROPERTY_FAILED + propname;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Reads a property into a new variable; returns null on failure.
		/// </summary>
		public AlraviaVariable getProperty (int objid, string propname)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			AlraviaVariable rrv = new AlraviaVariable ();
			onTransmit ();
			rt = rsi.getProperty (port, objid, propname, rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_GETPROPERTY_FAILED + propname;
				reportError ();
				return null;
			}
			setErr (false);
			return rrv;
		}
		/// <summary>
		/// Text form of a property. Not being connected returns an empty string, while a failed
		/// read returns null.
		/// </summary>
		public string getPropertyString (int objid, string propname)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return "";
			}
			AlraviaVariable rrv = new AlraviaVariable ();
			onTransmit ();
			rt = rsi.getProperty (port, objid, propname, rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_GETPROPERTY_FAILED + propname;
				reportError ();
				return null;
			}
			setErr (false);
			if (rrv.dataType != 'C')
				convertVariableToCharacter (rrv);
			return rrv.characterValue;
		}
		/// <summary>
		/// Numeric form of a property; failures return 0.
		/// </summary>
		public double getPropertyNumeric (int objid, string propname)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return 0;
			}
			AlraviaVariable rrv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.getProperty (port, objid, propname, rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_GETPROPERTY_FAILED + propname;
				reportError ();
				return 0;
			}
			setErr (false);
			if (rrv.dataType != 'N')
				convertVariableToNumeric (rrv);
			setErr (false);
			return rrv.numericValue;
		}
		/// <summary>
		/// Date form of a property; failures return NULLDATE.
		/// </summary>
		public DateTime getPropertyDate (int objid, string propname)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			AlraviaVariable rrv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.getProperty (port, objid, propname, rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_GETPROPERTY_FAILED + propname;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			setErr (false);
			if (rrv.dataType != 'D')
				convertVariableToDate (rrv);
			setErr (false);
			return rrv.dateValue;
		}
		/// <summary>
		/// Logical form of a property; failures return false.
		/// </summary>
		public bool getPropertyLogical (int objid, string propname)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			AlraviaVariable rrv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.getProperty (port, objid, propname, rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_GETPROPERTY_FAILED + propname;
				reportError ();
				return false;
			}
			if (rrv.dataType != 'L')
				convertVariableToLogical (rrv);
			setErr (false);
			return rrv.logicalValue;
		}
		/// <summary>
		/// Splits args with the support tokenizer on commas, trims each piece and sends the pieces
		/// as method arguments. The array holds 64 entries, which caps the argument count. Returns
		/// the method's result variable, or null on failure.
		/// </summary>
		public AlraviaVariable callMethod (int objid, string methodname, string args)
		{
			int rt, n;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			AlraviaVariable rrv = new AlraviaVariable ();
			string[] strarr = new string[64];
			AlraviaSupportClass.Tokenizer tokenizer = new AlraviaSupportClass.Tokenizer (args, ",");
			int argc = tokenizer.Count;
			for (n = 0; n < argc; n ++)
			{
				strarr [n] = tokenizer.NextToken().Trim ();
			}
			onTransmit ();
			rt = rsi.callMethod (port, objid, methodname, argc, strarr, rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_CALLMETHOD_FAILED + methodname;
				reportError ();
				return null;
			}
			setErr (false);
			return rrv;
		}
		/// <summary>
		/// Converts each AlraviaVariable argument with toParameter before sending. If any
		/// conversion returns null, the call is abandoned and null returned, with err still set and
		/// no onError raised.
		/// </summary>
		public AlraviaVariable invokeMethod (int objid, string methodname, ArrayList args)
		{
			int rt, n;
			string[] strarr;
			AlraviaVariable rrv;
			int argc = args.Count;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			strarr = new string[argc + 1];
			rrv = new AlraviaVariable ();
			for (n = 0; n < argc; n ++)
			{
				strarr[n] = ((AlraviaVariable) args[n]).toParameter ();
				if (strarr[n] == null)
					return null;
			}
			onTransmit ();
			rt = rsi.callMethod (port, objid, methodname, argc, strarr, rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_CALLMETHOD_FAILED + methodname;
				reportError ();
				return null;
			}
			setErr (false);
			return rrv;
		}
		/// <summary>
		/// Copies the first argc entries into a list and defers to invokeMethod; args must hold at
		/// least argc items.
		/// </summary>
		public AlraviaVariable callMethod (int objid, string methodname, int argc, AlraviaVariable[] args)
		{
			int n;
			ArrayList alist = new ArrayList ();
			for (n = 0; n < argc; n ++)
			{
				alist.Add (args [n]);
			}
			return invokeMethod (objid, methodname, alist);
		}
		/// <summary>
		/// Fills f.fdef with metadata for the selected record set's fields, names lower-cased and
		/// types upper-cased, then asks the server to add dictionary information. Field numbers are
		/// 1-based on the agent side and 0-based in fdef. A server failure returns false with err
		/// set but no onError.
		/// </summary>
		public bool getTableInformation (AlraviaFieldInfoDef f)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			f.nfields = fieldCount ();
			int i;
			for (i = 1; i <= f.nfields; i ++)
			{
				f.fdef[i - 1].name = (fieldName (i)).ToLower ();
				f.fdef[i - 1].datatype = (fieldType (i)).ToString ().ToUpper ();
				f.fdef[i - 1].length = fieldWidth (i);
				f.fdef[i - 1].decimals = fieldScale (i);
				f.fdef[i - 1].description = fieldDescription (i);
			}
			rt = rsi.getDictionaryInformation (port, f, current);
			if (rt != 0)
			{
				return false;
			}
			setErr (false);
			return true;
		}
		/// <summary>
		/// Same client-side fill as getTableInformation, without the server dictionary call.
		/// </summary>
		public bool getFieldInformation (AlraviaFieldInfoDef f)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			f.nfields = fieldCount ();
			for (int i = 1; i <= f.nfields; i ++)
			{
				f.fdef[i - 1].name = (fieldName (i)).ToLower ();
				f.fdef[i - 1].datatype = (fieldType (i)).ToString ().ToUpper ();
				f.fdef[i - 1].length = fieldWidth (i);
				f.fdef[i - 1].decimals = fieldScale (i);
				f.fdef[i - 1].description = fieldDescription (i);
			}
			setErr (false);
			return true;
		}
		/// <summary>
		/// Builds the version text from VERMAJOR and VERMINOR with the C-style byte-string helpers,
		/// joined by a dot.
		/// </summary>
		public string getVersion ()
		{
			byte[] fullver = new byte[80];
			byte[] ver = new byte[80];
			AlraviaMinLibrary.itoc (ver, 1, VERMAJOR);
			AlraviaMinLibrary.strcpy (fullver, ver);
			AlraviaMinLibrary.itoc (ver, 1, VERMINOR);
			AlraviaMinLibrary.strcat (fullver, ".");
			AlraviaMinLibrary.strcat (fullver, ver);
			return AlraviaSupportClass.ConvertToString (fullver, 0, AlraviaMinLibrary.strlen (fullver));
		}
		/// <summary>
		/// Opens a file on the server in the given mode and returns its handle. Handles of 0 or
		/// below count as failure and are returned as -1.
		/// </summary>
		public int openTextFile (string filename, string filemode)
		{
			int handle;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			handle = rsi.openTextFile (port, filename, filemode);
			onIdle ();
			if (handle <= 0)
			{
				errMessage = ERR_OPEN_TEXTFILE + filename;
				reportError ();
				return - 1;
			}
			setErr (false);
			return handle;
		}
		/// <summary>
		/// Opens the file in WRITE mode.
		/// </summary>
		public int createTextFile (string filename)
		{
			return openTextFile (filename, "WRITE");
		}
		/// <summary>
		/// Closes a server file handle; returns 0 or -1.
		/// </summary>
		public int closeTextFile (int handle)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			int ret = rsi.closeTextFile (port, handle);
			onIdle ();
			if (ret != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return ret;
		}
		/// <summary>
		/// Returns one chunk from rsi.readTextFile. null signals end or failure and sets err,
		/// without raising onError.
		/// </summary>
		public string readLine (int handle)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			onReceive ();
			string buffer = rsi.readTextFile (port, handle);
			onIdle ();
			setErr (buffer == null);
			return buffer;
		}
		/// <summary>
		/// Reads chunks until the transport returns null and concatenates them. An empty result
		/// sets err, so err alone cannot tell an empty file from a failed read.
		/// </summary>
		public string readTextFile (int handle)
		{
			StringBuilder buffer = new StringBuilder ();
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			onReceive ();
			for (; ; )
			{
				string s = rsi.readTextFile (port, handle);
				if (s == null)
					break;
				buffer.Append (s);
			}
			onIdle ();
			setErr (buffer.Length == 0);
			return buffer.ToString ();
		}
		/// <summary>
		/// Single read of at most maxlen characters; null sets err.
		/// </summary>
		public string readTextFile (int handle, int maxlen)
		{
			string buffer = null;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			onReceive ();
			string s = rsi.readTextFile (port, handle, maxlen);
			buffer = s;
			onIdle ();
			setErr (buffer == null);
			return buffer;
		}
		/// <summary>
		/// Appends "\n" to the line before sending.
		/// </summary>
		public int writeLine (int handle, string textline)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			int ret = rsi.writeTextFile (port, handle, textline + "\n");
			onIdle ();
			if (ret != 0)
			{
				errMessage = ERR_WRITE_TEXTFILE;
				reportError ();
				return - 1;
			}
			setErr (false);
			return ret;
		}
		/// <summary>
		/// Sends text in chunks. Each chunk ends after a newline or once 1023 characters are
		/// collected, which leaves one byte of the 1024-byte buffer for the terminator. Example:
		/// "ab\ncd" goes out as "ab\n" and then "cd". Sending stops at the first non-zero result.
		/// </summary>
		public int writeTextFile (int handle, string text)
		{
			byte[] tbuffer = new byte[MAX_BOUND_VARIABLES];
			string chunk;
			int ret;
			int textlen = text.Length;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			char c;
			int i = 0;
			do
			{
				int n = 0;
				for (; i < textlen; i ++)
				{
					c = text [i];
					// Each char is cast to byte, keeping only its low eight bits.
					tbuffer[n ++] = (byte) c;
					if (n == tbuffer.Length - 1 || c == '\n')
					{
						// Advances past the character that ended the chunk so the next chunk
						// starts after it.
						i ++;
						break;
					}
				}
				// The terminator goes at n, and the conversion uses the explicit length n.
				tbuffer [n] = 0;
				chunk = AlraviaSupportClass.ConvertToString (tbuffer, 0, n);
				ret = rsi.writeTextFile (port, handle, chunk);
			}
			while (ret == 0 && i < textlen);
			onIdle ();
			if (ret != 0)
			{
				errMessage = ERR_WRITE_TEXTFILE;
				reportError ();
				return - 1;
			}
			setErr (false);
			return ret;
		}
		/// <summary>
		/// Binary counterpart of openTextFile, with the same handle rules.
		/// </summary>
		public int openBinaryFile (string filename, string filemode)
		{
			int handle;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			handle = rsi.openBinaryFile (port, filename, filemode);
			onIdle ();
			if (handle <= 0)
			{
				errMessage = ERR_OPEN_TEXTFILE + filename;
				reportError ();
				return - 1;
			}
			setErr (false);
			return handle;
		}
		public int createBinaryFile (string filename)
		{
			return openBinaryFile (filename, "WRITE");
		}
		/// <summary>
		/// Moves the file position; a failure reports ERR_READ_TEXTFILE.
		/// </summary>
		public int lseekBinaryFile (int handle, long pos)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			int rt = rsi.lseekBinaryFile (port, handle, pos);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_READ_TEXTFILE;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Writes len bytes from binbuffer; only a zero result counts as success.
		/// </summary>
		public int writeBinaryFile (int handle, byte[] binbuffer, int len)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			int ret = rsi.writeBinaryFile (port, handle, binbuffer, len);
			onIdle ();
			if (ret != 0)
			{
				errMessage = ERR_WRITE_TEXTFILE;
				reportError ();
				return - 1;
			}
			setErr (false);
			return ret;
		}
		/// <summary>
		/// Returns the transport's byte count; only negative values are failures, so 0 is a valid
		/// result.
		/// </summary>
		public int readBinaryFile (int handle, byte[] binbuffer, int len)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			int ret = rsi.readBinaryFile (port, handle, binbuffer, len);
			onIdle ();
			if (ret < 0)
			{
				errMessage = ERR_READ_TEXTFILE;
				reportError ();
				return - 1;
			}
			setErr (false);
			return ret;
		}
		public int closeBinaryFile (int handle)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			int ret = rsi.closeBinaryFile (port, handle);
			onIdle ();
			if (ret != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return ret;
		}
		/// <summary>
		/// Fills filelist from the server and returns the row count; it checks neither port nor
		/// err.
		/// </summary>
		public int findFiles(string pattern, string[] filelist)
		{
			int rows;
			onReceive ();
			rows = rsi.findFiles(port, pattern, filelist);
			onIdle ();
			return rows;
		}
		/// <summary>
		/// Collects names matching "*" into a 4096-entry buffer and returns a right-sized copy of
		/// the first rows entries; returns null when nothing matches.
		/// </summary>
		public string[] getTableList ()
		{
			string[] par = new string[4096];
			string[] result = null;
			int rows;
			onTransmit ();
			rows = findFiles("*", par);
			if (rows > 0)
				result = new string [rows];
			for (int i = 0; i < rows; i ++)
				result [i] = par [i];
			onIdle ();
			return result;
		}
		/// <summary>
		/// Same as getTableList for a caller-supplied pattern; returns null when nothing matches.
		/// </summary>
		public string[] getFileList (string pattern)
		{
			string[] par = new string[4096];
			string[] result = null;
			int rows;
			onTransmit ();
			rows = findFiles (pattern, par);
			if (rows > 0)
				result = new string [rows];
			for (int i = 0; i < rows; i ++)
				result [i] = par [i];
			onIdle ();
			return result;
		}
		/// <summary>
		/// Chooses the command from the argument's form. A name with a space after its first
		/// character is quoted in SET DEFAULT TO, and one containing \, / or [ is used unquoted as
		/// a SET DEFAULT TO path. Anything else is opened with OPEN DATABASE. Example: "sales"
		/// gives "&amp;OPEN DATABASE sales".
		/// </summary>
		public int openDatabase (string directory)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			string cmd;
			if (directory.IndexOf (' ') > 0)
			{
				cmd = "&SET DEFAULT TO \"" + directory + "\"";
			}
			else
			{
				if (directory.IndexOfAny (new char[] { '\\', '/', '[' }) >= 0)
				{
					cmd = "&SET DEFAULT TO " + directory;
				}
				else
				{
					cmd = "&OPEN DATABASE " + directory;
				}
			}
			onTransmit ();
			rt = rsi.execute (port, cmd);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Switches the gateway first and returns -1 if that fails, then opens with dbGateway
		/// appended to options, so the workarea is marked as a gateway one and close disconnects
		/// the gateway.
		/// </summary>
		public int openRecordSetGateway (string source, string type, string options, string gateway, string alias)
		{
			this.connectGateway (gateway.Trim ());
			if (getErr ())
				return - 1;
			return openRecordSet (source, type, options + ",dbGateway", alias);
		}
		/// <summary>
		/// Opens without an explicit alias.
		/// </summary>
		public int openRecordSet (string source, string type, string options)
		{
			return openRecordSet (source, type, options, "");
		}
		/// <summary>
		/// Dispatches on type, matched case-insensitively against dbOpenTable, dbDynaset and
		/// dbOpenSnapShot, and returns the 1-based record-set number or a negative value. An
		/// unknown type reports with err set and errMessage unchanged.
		/// </summary>
		public int openRecordSet (string source, string type, string options, string alias)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			string openType = type;
			if (openType.ToUpper ().Equals("dbOpenTable".ToUpper ()))
				rt = this.openTable (source, options, alias);
			else if (openType.ToUpper ().Equals("dbDynaset".ToUpper ()))
				rt = this.openDynaset (source, options, alias);
			else if (openType.ToUpper ().Equals("dbOpenSnapShot".ToUpper ()))
				rt = this.openSnapshot (source, options, alias);
			else
			{
				this.reportError ();
				return - 1;
			}
			// A record set that ends up with an empty alias gets the decimal text of 64 + rt, so
			// record set 1 gets "65".
			if (rt > 0 && workarea [rt - 1].alias.Length == 0)
				workarea [rt - 1].alias = (65 + (rt - 1)).ToString ();
			// err is set again after onStatusChanged, so a handler that touches err cannot change
			// what the caller sees.
			setErr (rt < 0);
			if (err)
				this.reportError ();
			onStatusChanged ();
			setErr (rt < 0);
			return rt;
		}
		/// <summary>
		/// Selects a record set by 1-based number on the server and then locally. 0 just returns
		/// the current number. The not-connected and out-of-range failures set errMessage without
		/// raising onError.
		/// </summary>
		public int select (int recordSet)
		{
			int rt;
			int number = recordSet;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				return - 1;
			}
			if (number == 0)
				return current + 1;
			if (number < 1 || number > AlraviaServerInterface.MAX_WORKAREAS)
			{
				errMessage = ERR_ILLEGAL_ARG;
				return - 1;
			}
			onTransmit ();
			rt = rsi.execute (port, "&SELECT " + number);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			current = number - 1;
			table = workarea[current].alias;
			onStatusChanged ();
			return current + 1;
		}
		/// <summary>
		/// Client-only counterpart of select: it changes current and table without telling the
		/// server or raising onStatusChanged.
		/// </summary>
		public int selectRecordSet (int recordSet)
		{
			int number = recordSet;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				return - 1;
			}
			if (number == 0)
				return current + 1;
			if (number < 1 || number > AlraviaServerInterface.MAX_WORKAREAS)
			{
				errMessage = ERR_ILLEGAL_ARG;
				return - 1;
			}
			setErr (false);
			current = number - 1;
			table = workarea[current].alias;
			return current + 1;
		}
		/// <summary>
		/// recordSet is used directly as the workarea index here, i.e. zero-based, unlike select's
		/// 1-based number; an empty alias is ignored.
		/// </summary>
		public void setAlias (int recordSet, string alias)
		{
			if (alias.Length == 0)
				return ;
			workarea[recordSet].alias = alias;
		}
		/// <summary>
		/// Finds the first workarea whose alias matches case-insensitively. It sends SELECT only
		/// when that workarea differs from current, then returns the 1-based number.
		/// </summary>
		public int selectAlias (string alias)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			int matchpos = (- 1);
			for (int i = 0; i < AlraviaServerInterface.MAX_WORKAREAS; i ++)
			{
				if ((workarea[i].alias.ToUpper ()).Equals(alias.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			if (matchpos < 0)
			{
				errMessage = ERR_ALIAS_NOT_FOUND + alias;
				reportError ();
				return - 1;
			}
			if (matchpos != current)
			{
				onTransmit ();
				rt = rsi.execute (port, "&SELECT " + (matchpos + 1));
				onIdle ();
				if (rt != 0)
				{
					errMessage = ERR_EXECUTE_FAILED;
					reportError ();
					return - 1;
				}
				current = matchpos;
				table = workarea[current].alias;
				onStatusChanged ();
			}
			setErr (false);
			return current + 1;
		}
		/// <summary>
		/// Returns the cached record number, or 0 when recno reports not connected with -1.
		/// </summary>
		public int getRecordNumber ()
		{
			if (this.recno () >= 0)
				return this.recno ();
			return 0;
		}
		/// <summary>
		/// Cached record number of the selected workarea, truncated to int; fetchrow and the find
		/// methods keep it current.
		/// </summary>
		private int recno ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return (int) (workarea[current].recno);
		}
		/// <summary>
		/// Obtains a record lock for editing and sets workarea.edit to the outcome. Exclusive
		/// workareas need no lock. Otherwise RLOCK() is evaluated; on success with autorefresh the
		/// record is re-read and components refreshed. On refusal with lockwait set,
		/// onLockwait(false) runs, and unless the handler cancels, LOCKR is sent and its result
		/// decides. A failed evaluation or non-logical result returns false with err still set.
		/// </summary>
		public bool lock_record ()
		{
			if (workarea[current].exclusive)
			{
				workarea[current].edit = true;
				setErr (false);
				return true;
			}
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return false;
			}
			int rt;
			AlraviaVariable rrv = new AlraviaVariable ();
			onTransmit ();
			rt = rsi.evaluate (port, "RLOCK()", rrv);
			onIdle ();
			if (rt != 0)
			{
				return false;
			}
			if (rrv.dataType != 'L')
				return false;
			if (rrv.logicalValue)
			{
				if (workarea[current].autorefresh)
				{
					// autolock is held off during the re-read so the fetch inside
					// readCurrentRecord does not try to lock the record again.
					bool autolockflag = workarea[current].autolock;
					workarea[current].autolock = false;
					readCurrentRecord ( false, false);
					workarea[current].autolock = autolockflag;
					// edit is set before refresh so bound components already see the record in
					// edit mode.
					workarea[current].edit = true;
					refresh ();
				}
				setErr (false);
			}
			else
			{
				if (workarea[current].lockwait)
				{
					// Cleared so that only the handler's own setCancel call can abort the wait.
					this.cancel = false;
					onLockwait (false);
					if (!this.cancel)
					{
						// LOCKR is sent through execute, and a zero result counts as locked.
						rt = rsi.execute (port, "LOCKR");
						rrv.logicalValue = rt == 0;
						if (workarea[current].autorefresh && rt == 0)
						{
							bool autolockflag = workarea[current].autolock;
							workarea[current].autolock = false;
							readCurrentRecord ( false, false);
							workarea[current].autolock = autolockflag;
							workarea[current].edit = true;
							refresh ();
						}
					}
					else
					{
						rrv.logicalValue = false;
						errMessage = ERR_LOCK_CANCELLED;
					}
				}
				else if (workarea[current].autorefresh && rt == 0)
				{
					// Reached when RLOCK() returned false without lockwait; rt is still the
					// successful evaluate result 0 here, so with autorefresh the record is re-read
					// and refreshed while edit stays false.
					bool autolockflag = workarea[current].autolock;
					workarea[current].autolock = false;
					readCurrentRecord ( false, false);
					workarea[current].autolock = autolockflag;
					workarea[current].edit = false;
					refresh ();
				}
			}
			// The final edit state follows the lock outcome, overriding the flags set in the
			// branches above.
			workarea[current].edit = rrv.logicalValue;
			if (!workarea[current].edit)
			{
				// Set whenever the lock was not obtained.
				errMessage = ERR_LOCKED_BY_ANOTHER_USER;
			}
			return rrv.logicalValue;
		}
		/// <summary>
		/// Releases the record lock with UNLOCK and clears edit; for exclusive workareas only edit
		/// is cleared. Returns 0 or -1.
		/// </summary>
		public int unlock_record ()
		{
			if (workarea[current].exclusive)
			{
				workarea[current].edit = false;
				setErr (false);
				return 0;
			}
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			int rt = rsi.execute (port, "UNLOCK");
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			workarea[current].edit = false;
			setErr (false);
			if (rt != 0)
				return - 1;
			return 0;
		}
		/// <summary>
		/// Asks the server for RECCOUNT() instead of using the count cached when the record set was
		/// opened.
		/// </summary>
		public int reccount ()
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable rrv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "RECCOUNT()", rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return (int) rrv.numericValue;
		}
		/// <summary>
		/// The server's RECNO(), as opposed to recno(), which reads the cached value.
		/// </summary>
		public int getRecno ()
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			AlraviaVariable rrv = new AlraviaVariable ();
			onReceive ();
			rt = rsi.evaluate (port, "RECNO()", rrv);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return (int) rrv.numericValue;
		}
		/// <summary>
		/// Same as fieldCount.
		/// </summary>
		public int getFieldCount ()
		{
			return fieldCount ();
		}
		/// <summary>
		/// Field count cached for the selected workarea when it was opened; -1 when not connected.
		/// </summary>
		public int fieldCount ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return (int) (workarea[current].fcount);
		}
		/// <summary>
		/// Field numbers are 1-based and are range-checked against MAX_FIELDS. A number out of
		/// range reports with errMessage unchanged, and a workarea with no alias gives
		/// ERR_NO_RECORDSET.
		/// </summary>
		public string fieldName (int fld)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			if (fld < 1 || fld > AlraviaServerInterface.MAX_FIELDS)
			{
				reportError ();
				return null;
			}
			fld --;
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return null;
			}
			setErr (false);
			return workarea[current].fields[fld].name;
		}
		/// <summary>
		/// Type code of a 1-based field number; failures return a space.
		/// </summary>
		public char fieldType (int fld)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ' ';
			}
			if (fld < 1 || fld > AlraviaServerInterface.MAX_FIELDS)
			{
				reportError ();
				return ' ';
			}
			fld --;
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ' ';
			}
			setErr (false);
			return workarea[current].fields[fld].type;
		}
		/// <summary>
		/// Declared width of a 1-based field number; failures return -1.
		/// </summary>
		public int fieldWidth (int fld)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (fld < 1 || fld > AlraviaServerInterface.MAX_FIELDS)
			{
				reportError ();
				return - 1;
			}
			fld --;
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return - 1;
			}
			setErr (false);
			return workarea[current].fields[fld].length;
		}
		/// <summary>
		/// Decimal places of a 1-based field number; failures return -1.
		/// </summary>
		public int fieldScale (int fld)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (fld < 1 || fld > AlraviaServerInterface.MAX_FIELDS)
			{
				reportError ();
				return - 1;
			}
			fld --;
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return - 1;
			}
			setErr (false);
			return workarea[current].fields[fld].decimals;
		}
		/// <summary>
		/// Description of a 1-based field number; failures return an empty string.
		/// </summary>
		public string fieldDescription (int fld)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return "";
			}
			if (fld < 1 || fld > AlraviaServerInterface.MAX_FIELDS)
			{
				reportError ();
				return "";
			}
			fld --;
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return "";
			}
			setErr (false);
			return workarea[current].fields[fld].description;
		}
		/// <summary>
		/// Pulls values from components bound to memory variables. Each component gets onDataUpdate
		/// first and may cancel the whole pass through setCancel. Its update() text, trimmed, is
		/// then stored with setMemoryVariable. current and table are restored after each callback
		/// because a handler may select another record set.
		/// </summary>
		public void updateVariables ()
		{
			string buffer;
			int i;
			int savedcurrent = current;
			string savedtable = table;
			for (i = 0; i < this.dataMemoryVariable.Count; i ++)
			{
				string name = (string) dataMemoryVariable[i];
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) dataMemoryVariableTarget[i];
				cancel = false;
				component.getComponentObjectInterface().onDataUpdate (component.getComponentObjectInterface());
				if (this.cancel)
				{
					current = savedcurrent;
					table = savedtable;
					return ;
				}
				current = savedcurrent;
				table = savedtable;
				buffer = (string) component.getComponentObjectInterface().update ();
				if (buffer != null)
				{
					this.setMemoryVariable (name, buffer.Trim ());
				}
			}
			return ;
		}
		/// <summary>
		/// Non-ADO update, which requires the record to be locked or in edit mode.
		/// </summary>
		public void update ()
		{
			update (false);
		}
		/// <summary>
		/// Collects edits from bound components and writes the current record. Field, SQL-column
		/// and table bindings each get onDataUpdate, and any of them can cancel; non-null text is
		/// stored through setFieldValue or setColumnValue and marks the record dirty. A clean
		/// record that is not new just leaves edit mode. Otherwise permission, lock and position
		/// checks run, onUpdate and onValidate may cancel, and the record goes out with
		/// update_record or append_record.
		/// </summary>
		public void update (bool ado)
		{
			int rt;
			bool addnew;
			string buffer;
			int i;
			int savedcurrent = current;
			string savedtable = table;
			// Cleared up front so getWasUpdated reads false after any early exit.
			workarea[current].wasupdated = false;
			AlraviaWorkarea wa = workarea[current];
			for (i = 0; i < wa.dataBoundField.Count; i ++)
			{
				string name = (string) wa.dataBoundField[i];
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) wa.dataBoundFieldTarget[i];
				AlraviaComponentObjectInterface o = component.getComponentObjectInterface ();
				cancel = false;
				o.onDataUpdate (o);
				if (this.cancel)
				{
					current = savedcurrent;
					table = savedtable;
					return ;
				}
				current = savedcurrent;
				table = savedtable;
				buffer = (string) o.update ();
				if (buffer != null)
				{
					setFieldValue (name, buffer.Trim ());
					workarea[current].dirty = true;
				}
			}
			for (i = 0; i < wa.dataBoundSQLcolumn.Count; i ++)
			{
				string column = (string) wa.dataBoundSQLcolumn[i];
				// Column bindings store the column number as text; bindSQLColumn writes it with
				// ToString.
				int colnumber = System.Int32.Parse (column);
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) wa.dataBoundSQLcolumnTarget[i];
				AlraviaComponentObjectInterface o = component.getComponentObjectInterface ();
				cancel = false;
				o.onDataUpdate (o);
				if (this.cancel)
				{
					current = savedcurrent;
					table = savedtable;
					return ;
				}
				current = savedcurrent;
				table = savedtable;
				buffer = (string) o.update ();
				if (buffer != null)
				{
					this.setColumnValue (colnumber, buffer.Trim ());
					workarea[current].dirty = true;
				}
			}
			// Table bindings only get the callback and supply no value.
			for (i = 0; i < wa.dataBoundTableTarget.Count; i ++)
			{
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) wa.dataBoundTableTarget[i];
				AlraviaComponentObjectInterface o = component.getComponentObjectInterface ();
				cancel = false;
				o.onDataUpdate (o);
				if (this.cancel)
				{
					current = savedcurrent;
					table = savedtable;
					return ;
				}
				current = savedcurrent;
				table = savedtable;
			}
			// Nothing changed and nothing new: outside ADO mode in pessimistic mode the lock is
			// released, and the record leaves edit mode with err cleared.
			if (!workarea[current].dirty && ! workarea[current].addnew)
			{
				if (!ado && workarea[current].lockedits && ! workarea[current].addnew)
					unlock_record ();
				workarea[current].addnew = false;
				workarea[current].edit = false;
				setErr (false);
				return ;
			}
			addnew = workarea[current].addnew;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			if (!workarea[current].canupdate)
			{
				errMessage = ERR_NOT_AUTHORIZED;
				reportError ();
				return ;
			}
			if (workarea[current].readOnly)
			{
				errMessage = ERR_READONLY;
				reportError ();
				return ;
			}
			// Outside ADO mode an existing record must be in edit mode, which edit and lock_record
			// set.
			if (!ado && ! workarea[current].addnew && ! workarea[current].edit)
			{
				errMessage = ERR_NOT_LOCKED;
				reportError ();
				return ;
			}
			// A record number of 0 or below means no record is positioned.
			if (! workarea[current].addnew && workarea[current].recno <= 0)
			{
				errMessage = ERR_NO_CURRENT_RECORD;
				reportError ();
				return ;
			}
			if (! workarea[current].addnew)
			{
				if (workarea[current].bof || workarea[current].eof)
				{
					errMessage = ERR_BOF_OR_EOF;
					reportError ();
					return ;
				}
			}
			// In optimistic mode (lockedits off), lockOptimistic re-reads the record under a lock
			// and fails when it no longer matches the snapshot that edit took.
			if (!ado && ! workarea[current].lockedits && ! workarea[current].addnew && lockOptimistic () < 0)
			{
				errMessage = ERR_MODIFIED;
				reportError ();
				return ;
			}
			// onUpdate can veto the write; current and table are restored afterwards in case the
			// handler moved the selection.
			cancel = false;
			onUpdate ();
			current = savedcurrent;
			table = savedtable;
			if (cancel)
				return ;
			// onValidate is the last veto before the record is sent.
			cancel = false;
			onValidate ();
			current = savedcurrent;
			table = savedtable;
			workarea[current].wasupdated = false;
			if (cancel)
				return ;
			if (!workarea[current].addnew)
			{
				onTransmit ();
				rt = rsi.update_record (port, current, workarea[current].fields, (int) (workarea[current].recno));
				onIdle ();
				if (rt < 0)
					workarea[current].wasupdated = false;
				else
					workarea[current].wasupdated = true;
			}
			else
			{
				// addnew is cleared before the append, so a failed append no longer leaves the
				// record in add mode, and the unlock step below treats the appended record like an
				// edited one.
				workarea[current].addnew = false;
				onTransmit ();
				rt = rsi.append_record (port, current, workarea[current].fields);
				onIdle ();
				if (rt < 0)
					workarea[current].wasupdated = false;
				else
					workarea[current].wasupdated = true;
			}
			// After a successful write, the lock is released in the way it was taken: with UNLOCKR
			// in optimistic mode, otherwise with UNLOCK.
			if (workarea[current].wasupdated)
			{
				if (! workarea[current].lockedits && ! workarea[current].addnew)
					unlockOptimistic ();
				else if (! workarea[current].addnew)
					unlock_record ();
				workarea[current].edit = false;
			}
			if (rt >= 0)
				setErr (false);
			else
				setErr (true);
			// A failure raises one error hook: a validation rule on the workarea selects
			// onValidationError; otherwise the addnew value saved at entry decides between
			// onAddNewError and onUpdateError.
			if (err)
			{
				if (workarea[current].validationrule.Length != 0)
					onValidationError ();
				else if (addnew)
					onAddNewError ();
				else
					onUpdateError ();
			}
			// dirty is cleared only after a successful write, so a failed update can be retried
			// with the same values.
			if (workarea[current].wasupdated)
				workarea[current].dirty = false;
			onStatusChanged ();
			if (rt >= 0)
				setErr (false);
			else
				setErr (true);
			// On failure errMessage is emptied, so getErrMessage falls back to the server's
			// MESSAGE() for the detail.
			if (err)
				errMessage = "";
			return ;
		}
		/// <summary>
		/// Non-ADO delete, which requires the record to be in edit mode.
		/// </summary>
		public void delete ()
		{
			delete (false);
		}
		/// <summary>
		/// Toggles the deleted mark of the current record: a record already marked is recalled and
		/// an unmarked one is deleted; in ADO mode it is always deleted and no edit mode is needed.
		/// The same position and permission checks as update apply, and onDelete may cancel.
		/// </summary>
		public void delete (bool ado)
		{
			setErr (true);
			int rt;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			if (!workarea[current].candelete)
			{
				errMessage = ERR_NOT_AUTHORIZED;
				reportError ();
				return ;
			}
			if (!(workarea[current].edit) && !(ado))
			{
				errMessage = ERR_NOT_LOCKED;
				reportError ();
				return ;
			}
			if (workarea[current].recno <= 0)
			{
				errMessage = ERR_NO_CURRENT_RECORD;
				reportError ();
				return ;
			}
			if (workarea[current].bof || workarea[current].eof)
			{
				errMessage = ERR_BOF_OR_EOF;
				reportError ();
				return ;
			}
			if (!workarea[current].lockedits && !ado && lockOptimistic () < 0)
			{
				errMessage = ERR_MODIFIED;
				reportError ();
				return ;
			}
			cancel = false;
			onDelete ();
			if (cancel)
				return ;
			onTransmit ();
			// deleted() reads the mark cached in the first field slot to choose between delete and
			// recall.
			if (ado)
				rt = rsi.delete_record (port, current, (int) (workarea[current].recno));
			else if (deleted ())
				rt = rsi.recall_record (port, current, (int) (workarea[current].recno));
			else
				rt = rsi.delete_record (port, current, (int) (workarea[current].recno));
			onIdle ();
			// Outside ADO mode the lock is released with UNLOCKR in optimistic mode and with
			// UNLOCK otherwise.
			if (! workarea[current].lockedits && !ado)
				unlockOptimistic ();
			else if (!ado)
				unlock_record ();
			workarea[current].edit = false;
			if (rt >= 0)
				setErr (false);
			else
				setErr (true);
			if (err)
			{
				onDeleteError ();
			}
			onStatusChanged ();
		}
		/// <summary>
		/// Starts a new record. After the update, read-only and append checks it clears every field
		/// buffer, lets onAddNew cancel, then sets addnew and clears bof and eof so update will
		/// append. Nothing is sent to the server until update.
		/// </summary>
		public void addNew ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			if (!workarea[current].canupdate)
			{
				errMessage = ERR_NOT_AUTHORIZED;
				reportError ();
				return ;
			}
			if (workarea[current].readOnly)
			{
				errMessage = ERR_READONLY;
				reportError ();
				return ;
			}
			if (!workarea[current].canappend)
			{
				errMessage = ERR_NOT_AUTHORIZED;
				reportError ();
				return ;
			}
			// Buffers are cleared before onAddNew, so values a handler sets survive into the new
			// record.
			for (int i = 0; i < workarea[current].fcount; i ++)
			{
				workarea[current].fields[i].clear ();
			}
			cancel = false;
			onAddNew ();
			if (this.cancel)
				return ;
			workarea[current].addnew = true;
			workarea[current].bof = false;
			workarea[current].eof = false;
			if (workarea[current].autorefresh)
			{
				refresh ();
			}
			setErr (false);
			onStatusChanged ();
			return ;
		}
		/// <summary>
		/// Blanks the field buffers locally, refreshes components when autorefresh is on, and then
		/// marks both bof and eof; nothing reaches the server.
		/// </summary>
		public void clear ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			for (int i = 0; i < workarea[current].fcount; i ++)
			{
				workarea[current].fields[i].clear ();
			}
			if (workarea[current].autorefresh)
			{
				refresh ();
			}
			workarea[current].bof = true;
			workarea[current].eof = true;
			setErr (false);
			return ;
		}
		/// <summary>
		/// Builds a filter from text typed into bound components. Each text may start with an
		/// operator from getQueryOperator (= by default) and may join alternatives with " or " or
		/// conditions with " and ". Each value goes through setFieldValue or setColumnValue to be
		/// formatted for its field, then getQueryTerm makes the term. Terms are joined with " and
		/// ", or " .and. " when advanced. Returns null when no component supplied text.
		/// </summary>
		public string query (bool advanced)
		{
			int i;
			string buffer;
			ArrayList queryparams = new ArrayList ();
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return null;
			}
			AlraviaVariable fv;
			string op;
			string buffer2;
			AlraviaWorkarea wa = workarea[current];
			for (i = 0; i < wa.dataBoundField.Count; i ++)
			{
				string name = (string) wa.dataBoundField[i];
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) wa.dataBoundFieldTarget[i];
				buffer = (string) component.getComponentObjectInterface().update ();
				if (buffer != null)
				{
					buffer = buffer.Trim ();
					buffer2 = "";
					// Example: ">5 or <2" on field qty produces the qty>5 and qty<2 terms joined
					// by " or ", or " .or. " when advanced, as one queryparams entry.
					if (buffer.ToLower ().IndexOf (" or ") > 0)
					{
						foreach (string c in AlraviaMinLibrary2.splitString (buffer, " or "))
						{
							buffer = c.Trim ();
							op = getQueryOperator (buffer);
							if (op == null)
								op = "=";
							else 
								buffer = buffer.Substring (op.Length);
							// setFieldValue stores the value in the record buffer and returns the
							// formatted variable; a null result drops this term.
							fv = setFieldValue (name, buffer.Trim ());
							if (fv != null)
							{
								if (buffer2.Length == 0)
									buffer2 = getQueryTerm (name, op, fv, advanced);
								else
								{
									if (advanced)
										buffer2 = buffer2 + " .or. " + getQueryTerm (name, op, fv, advanced);
									else
										buffer2 = buffer2 + " or " + getQueryTerm (name, op, fv, advanced);
								}
							}
						}
						queryparams.Add (buffer2);
					}
					else if (buffer.ToLower ().IndexOf (" and ") > 0)
					{
						// Each " and " part becomes its own queryparams entry, joined to the rest
						// by the final loop.
						foreach (string c in AlraviaMinLibrary2.splitString (buffer, " and "))
						{
							buffer = c.Trim ();
							op = getQueryOperator (buffer);
							if (op == null)
								op = "=";
							else 
							{
								buffer = buffer.Substring (op.Length);
							}
							fv = setFieldValue (name, buffer.Trim ());
							if (fv != null)
							{
								queryparams.Add (getQueryTerm (name, op, fv, advanced));
							}
						}
					}
					else
					{
						op = getQueryOperator (buffer);
						if (op == null)
							op = "=";
						else 
						{
							buffer = buffer.Substring (op.Length);
						}
						fv = setFieldValue (name, buffer.Trim ());
						if (fv == null)
							continue;
						queryparams.Add (getQueryTerm (name, op, fv, advanced));
					}
					// Records that some component supplied text; the flag decides below between
					// returning null and returning the built string.
					workarea[current].dirty = true;
				}
			}
			wa = workarea[current];
			for (i = 0; i < wa.dataBoundSQLcolumn.Count; i ++)
			{
				string column = (string) wa.dataBoundSQLcolumn[i];
				int colnumber = System.Int32.Parse (column);
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) wa.dataBoundSQLcolumnTarget[i];
				buffer = (string) component.getComponentObjectInterface().update ();
				if (buffer != null)
				{
					buffer = buffer.Trim ();
					buffer2 = "";
					if (buffer.ToLower ().IndexOf (" or ") > 0)
					{
						foreach (string c in AlraviaMinLibrary2.splitString (buffer, " or "))
						{
							buffer = c.Trim ();
							op = getQueryOperator (buffer);
							if (op == null)
								op = "=";
							else 
								buffer = buffer.Substring (op.Length);
							fv = setColumnValue (colnumber, buffer.Trim ());
							if (fv != null)
							{
								if (buffer2.Length == 0)
									buffer2 = getQueryTerm (this.fieldName (colnumber), op, fv, advanced);
								else
								{
									if (advanced)
										buffer2 = buffer2 + " .or. " + getQueryTerm (this.fieldName (colnumber), op, fv, advanced);
									else
										buffer2 = buffer2 + " or " + getQueryTerm (this.fieldName (colnumber), op, fv, advanced);
								}
							}
						}
						queryparams.Add (buffer2);
					}
					else if (buffer.ToLower ().IndexOf (" and ") > 0)
					{
						foreach (string c in AlraviaMinLibrary2.splitString (buffer, " and "))
						{
							buffer = c.Trim ();
							op = getQueryOperator (buffer);
							if (op == null)
								op = "=";
							else 
								buffer = buffer.Substring (op.Length);
							fv = setColumnValue (colnumber, buffer.Trim ());
							if (fv != null)
							{
								queryparams.Add (getQueryTerm (this.fieldName (colnumber), op, fv, advanced));
							}
						}
					}
					else
					{
						op = getQueryOperator (buffer);
						if (op == null)
							op = "=";
						else 
							buffer = buffer.Substring (op.Length);
						fv = setColumnValue (colnumber, buffer.Trim ());
						if (fv == null)
							continue;
						queryparams.Add (getQueryTerm (this.fieldName (colnumber), op, fv, advanced));
					}
					workarea[current].dirty = true;
				}
			}
			// No input at all gives null, which callers can tell apart from an empty condition.
			if (!workarea[current].dirty)
				return null;
			// dirty served as a scratch flag during the query build and is cleared before
			// returning.
			workarea[current].dirty = false;
			buffer = "";
			for (i = 0; i < queryparams.Count; i ++)
			{
				if (i != 0)
					buffer = buffer + (advanced ? " .and. " : " and ");
				buffer = buffer + (string) queryparams[i];
			}
			setErr (false);
			return buffer;
		}
		/// <summary>
		/// Returns the exact text of a leading operator, trying longer forms first: == before =,
		/// &lt;= and &lt;&gt; before &lt;, &gt;= before &gt;, != before !. The word operators like,
		/// sounds like, contains and in are returned with their trailing space. null means none
		/// leads, and the caller then assumes =. Example: "&lt;=10" gives "&lt;=", which the caller
		/// strips off to leave "10".
		/// </summary>
		private string getQueryOperator (string s)
		{
			// A terminator past the end lets an empty or one-character value be read.
			s = s + "\0";
			switch (s [0])
			{
				case '=': 
					if (s [1] == '=')
						return "==";
					return "=";

				case '!': 
					if (s [1] == '=')
						return "!=";
					return "!";

				case '<': 
					if (s [1] == '=')
						return "<=";
					if (s [1] == '>')
						return "<>";
					return "<";

				case '>': 
					if (s [1] == '=')
						return ">=";
					return ">";

				case '?': 
					return "?";

				case '|': 
					return "|";

				case '#': 
					return "#";

				default: 
					// Word operators match case-insensitively and need a following space, so
					// "index" is not taken as "in ".
					s = s.ToLower ();
					if (s.StartsWith ("like "))
						return "like ";
					if (s.StartsWith ("sounds like "))
						return "sounds like ";
					if (s.StartsWith ("contains "))
						return "contains ";
					if (s.StartsWith ("in "))
						return "in ";
					return null;

			}
		}
		/// <summary>
		/// Formats one comparison as (field op value), with the field lower-cased and the value
		/// from toParameter(true). In advanced mode like, sounds like, contains and in become ==,
		/// ?, | and $, and character fields are compared as UPPER(RTRIM(LTRIM(field))) against the
		/// upper-cased value, which ignores case and surrounding blanks. An unknown field gives
		/// type ' ' and is formatted like a non-character field.
		/// </summary>
		private string getQueryTerm (string field, string op, AlraviaVariable var, bool advanced)
		{
			char dt;
			dt = this.fieldType (findColumn (field));
			if (advanced)
			{
				if (op.ToUpper ().Equals("like ".ToUpper ()))
					op = "==";
				if (op.ToUpper ().Equals("sounds like ".ToUpper ()))
					op = "?";
				if (op.ToUpper ().Equals("contains ".ToUpper ()))
					op = "|";
				if (op.ToUpper ().Equals("in ".ToUpper ()))
					op = "$";
			}
			if (dt != 'C')
			{
				return "(" + field.ToLower () + op + var.toParameter (true) + ")";
			}
			if (advanced)
			{
				return "(UPPER(RTRIM(LTRIM(" + field.ToLower () + ")))" + op + var.toParameter (true).ToUpper () + ")";
			}
			return "(" + field.ToLower () + op + var.toParameter (true) + ")";
		}
		/// <summary>
		/// Puts the current record into edit mode. With lockedits it takes a record lock and fails
		/// when lock_record does; without it, the current fields are copied into editfields for the
		/// later optimistic check. A record already in edit mode only re-raises onStatusChanged.
		/// </summary>
		public void edit ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			if (!workarea[current].canupdate)
			{
				errMessage = ERR_NOT_AUTHORIZED;
				reportError ();
				return ;
			}
			if (workarea[current].readOnly)
			{
				errMessage = ERR_READONLY;
				reportError ();
				return ;
			}
			if (! workarea[current].edit)
			{
				if (workarea[current].lockedits)
				{
					if (!lock_record ())
					{
						setErr (true);
						reportError ();
						return ;
					}
				}
				else
				{
					// This snapshot is what lockOptimistic compares the re-read record against to
					// detect changes made by other users.
					copyfields (workarea[current].editfields, workarea[current].fields, (int) (workarea[current].fcount));
					if (workarea[current].autorefresh)
					{
						workarea[current].edit = true;
						this.refresh ();
					}
				}
			}
			workarea[current].edit = true;
			setErr (false);
			onStatusChanged ();
			return ;
		}
		/// <summary>
		/// Abandons any edit through cancelUpdate, marks both bof and eof, then fetches the first
		/// row. Only a successful fetch clears both flags, so an empty record set reads as bof and
		/// eof at once.
		/// </summary>
		public void moveFirst ()
		{
			if (workarea[current].edit)
				cancelUpdate ();
			setErr (true);
			workarea[current].bof = true;
			workarea[current].eof = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			// Clearing firstrecord stops moveNext from redirecting to moveFirst again.
			workarea[current].firstrecord = false;
			workarea[current].direction = 0;
			setErr (false);
			int ret = fetchrow ("SQL_FETCH_FIRST", 0);
			if (ret < 0)
				return ;
			setErr (false);
			workarea[current].bof = false;
			workarea[current].eof = false;
			return ;
		}
		/// <summary>
		/// While firstrecord is set, as after setFilter, moveNext fetches the first row instead of
		/// the next. eof is set before the fetch and cleared only on success, so moving past the
		/// last row leaves eof true.
		/// </summary>
		public void moveNext ()
		{
			if (workarea[current].edit)
				cancelUpdate ();
			setErr (true);
			workarea[current].eof = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			if (workarea[current].firstrecord)
			{
				moveFirst ();
				return ;
			}
			setErr (false);
			int ret = fetchrow ("SQL_FETCH_NEXT", 0);
			if (ret < 0)
				return ;
			setErr (false);
			workarea[current].eof = false;
			return ;
		}
		/// <summary>
		/// Refused for forward-only record sets; bof is set before the fetch and cleared only when
		/// it succeeds.
		/// </summary>
		public void movePrevious ()
		{
			if (workarea[current].edit)
				cancelUpdate ();
			setErr (true);
			workarea[current].bof = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			if (workarea[current].forwardonly)
			{
				errMessage = ERR_FORWARD_ONLY;
				reportError ();
				return ;
			}
			setErr (false);
			int ret = fetchrow ("SQL_FETCH_PRIOR", 0);
			if (ret < 0)
				return ;
			setErr (false);
			workarea[current].bof = false;
			return ;
		}
		/// <summary>
		/// Fetches the last row; bof and eof stay set unless the fetch succeeds.
		/// </summary>
		public void moveLast ()
		{
			if (workarea[current].edit)
				cancelUpdate ();
			setErr (true);
			workarea[current].bof = true;
			workarea[current].eof = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			setErr (false);
			int ret = fetchrow ("SQL_FETCH_LAST", 0);
			if (ret < 0)
				return ;
			setErr (false);
			workarea[current].bof = false;
			workarea[current].eof = false;
			return ;
		}
		/// <summary>
		/// Optionally jumps to a bookmark, whose text is read with atoi, then moves rows relative
		/// to that point; rows of 0 keeps the current record number. autorefresh is suspended
		/// during the moves so components are refreshed once at the end, and it is restored on
		/// every exit after it was changed.
		/// </summary>
		public void move (int rows, string bookmark)
		{
			if (workarea[current].edit)
				cancelUpdate ();
			bool autorefreshFlag = workarea[current].autorefresh;
			setErr (true);
			workarea[current].bof = true;
			workarea[current].eof = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			workarea[current].firstrecord = false;
			workarea[current].direction = 0;
			workarea[current].autorefresh = false;
			int ret;
			if (bookmark != null && (bookmark.Length != 0))
			{
				// A non-empty bookmark is a record position as decimal text, as getBookmark
				// produces.
				ret = moveBookmark (AlraviaMinLibrary.atoi (bookmark));
				if (ret < 0)
				{
					workarea[current].autorefresh = autorefreshFlag;
					reportError ();
					return ;
				}
			}
			if (rows != 0)
			{
				ret = moveRelative (rows);
				if (ret < 0)
				{
					workarea[current].autorefresh = autorefreshFlag;
					reportError ();
					return ;
				}
			}
			else
			{
				ret = (int) (workarea[current].recno);
			}
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].recno = ret;
			workarea[current].autorefresh = autorefreshFlag;
			if (workarea[current].autorefresh)
			{
				refresh ();
			}
			setErr (false);
			return ;
		}
		/// <summary>
		/// Searches from the top with a server-side selection expression. nomatch, bof and eof are
		/// set before the call and cleared with the new record number on a hit. onStatusChanged
		/// fires only when bof or eof end up different from before the call.
		/// </summary>
		public void findFirst (string selection)
		{
			if (workarea[current].edit)
				cancelUpdate ();
			int rt;
			bool wasbof = workarea[current].bof;
			bool waseof = workarea[current].eof;
			setErr (true);
			workarea[current].bof = true;
			workarea[current].eof = true;
			workarea[current].nomatch = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			onReceive ();
			rt = rsi.find_first (port, current, workarea[current].fields, selection);
			onIdle ();
			if (rt < 0)
			{
				if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
					onStatusChanged ();
				reportError ();
				return ;
			}
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].nomatch = false;
			workarea[current].recno = rt;
			if (workarea[current].autorefresh)
			{
				refresh ();
			}
			setErr (false);
			if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
				onStatusChanged ();
			return ;
		}
		/// <summary>
		/// Continues the search from the current record; eof and nomatch are set first and bof is
		/// left alone until a hit clears it.
		/// </summary>
		public void findNext (string selection)
		{
			if (workarea[current].edit)
				cancelUpdate ();
			int rt;
			bool wasbof = workarea[current].bof;
			bool waseof = workarea[current].eof;
			setErr (true);
			workarea[current].eof = true;
			workarea[current].nomatch = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			onReceive ();
			rt = rsi.find_next (port, current, workarea[current].fields, selection);
			onIdle ();
			if (rt < 0)
			{
				if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
					onStatusChanged ();
				reportError ();
				return ;
			}
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].nomatch = false;
			workarea[current].recno = rt;
			if (workarea[current].autorefresh)
				refresh ();
			setErr (false);
			if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
				onStatusChanged ();
			return ;
		}
		/// <summary>
		/// Searches backwards from the current record with the same flag handling as findNext.
		/// </summary>
		public void findPrevious (string selection)
		{
			if (workarea[current].edit)
				cancelUpdate ();
			int rt;
			bool wasbof = workarea[current].bof;
			bool waseof = workarea[current].eof;
			setErr (true);
			workarea[current].eof = true;
			workarea[current].nomatch = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			onReceive ();
			rt = rsi.find_previous (port, current, workarea[current].fields, selection);
			onIdle ();
			if (rt < 0)
			{
				if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
					onStatusChanged ();
				reportError ();
				return ;
			}
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].nomatch = false;
			workarea[current].recno = rt;
			if (workarea[current].autorefresh)
				refresh ();
			setErr (false);
			if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
				onStatusChanged ();
			return ;
		}
		/// <summary>
		/// Searches from the bottom; all three flags are set first and cleared on a hit.
		/// </summary>
		public void findLast (string selection)
		{
			if (workarea[current].edit)
				cancelUpdate ();
			int rt;
			bool wasbof = workarea[current].bof;
			bool waseof = workarea[current].eof;
			setErr (true);
			workarea[current].eof = true;
			workarea[current].bof = true;
			workarea[current].nomatch = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			onReceive ();
			rt = rsi.find_last (port, current, workarea[current].fields, selection);
			onIdle ();
			if (rt < 0)
			{
				if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
					onStatusChanged ();
				reportError ();
				return ;
			}
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].nomatch = false;
			workarea[current].recno = rt;
			if (workarea[current].autorefresh)
				refresh ();
			setErr (false);
			if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
				onStatusChanged ();
			return ;
		}
		/// <summary>
		/// Index lookup with a comparison operator and key, only on table record sets; any other
		/// kind reports with errMessage unchanged. A hit re-reads the record through fetchCurrent,
		/// which applies the autolock and autorefresh policy.
		/// </summary>
		public void seek (string op, string key)
		{
			if (workarea[current].edit)
				cancelUpdate ();
			int rt;
			bool wasbof = workarea[current].bof;
			bool waseof = workarea[current].eof;
			setErr (true);
			workarea[current].bof = true;
			workarea[current].eof = true;
			workarea[current].nomatch = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			if (workarea[current].recordset != RECORDSET_TABLE)
			{
				reportError ();
				return ;
			}
			onReceive ();
			rt = rsi.find_key (port, current, workarea[current].fields, op, key);
			onIdle ();
			if (rt < 0)
			{
				if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
					onStatusChanged ();
				reportError ();
				return ;
			}
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].nomatch = false;
			workarea[current].recno = rt;
			this.fetchCurrent ();
			setErr (false);
			if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
				onStatusChanged ();
			return ;
		}
		/// <summary>
		/// Leaves edit or add mode without writing; an existing record in edit mode has its lock
		/// released. Field buffers are not restored, so typed values remain until the next fetch
		/// replaces them.
		/// </summary>
		public void cancelUpdate ()
		{
			if (workarea[current].edit && ! workarea[current].addnew)
			{
				this.unlock_record ();
			}
			workarea[current].edit = false;
			workarea[current].addnew = false;
			workarea[current].cancel = true;
			return ;
		}
		/// <summary>
		/// Only clears err; cachesize and cachestart are just stored by their setters.
		/// </summary>
		public void fillCache (int rows, string start)
		{
			setErr (false);
		}
		/// <summary>
		/// Reads up to numrows records from the current position into a column-major array
		/// rows[column][row], calling moveNext after each row. When err is found set before a row,
		/// the arrays are trimmed to the rows already read and rowcount is set to that number; err
		/// set before the first row returns null. disablestatus suppresses onStatusChanged during
		/// the walk.
		/// </summary>
		public AlraviaVariable[][] getRows (int numrows)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return null;
			}
			int i;
			int j;
			int k;
			int numcols = (int) (workarea[current].fcount);
			int maxrows = numrows;
			// Column-major: the first index is the field and the second the row.
			AlraviaVariable[][] rows = new AlraviaVariable[numcols][];
			AlraviaVariable[][] newrows;
			for (i = 0; i < numcols; i ++)
				rows[i] = new AlraviaVariable[maxrows];
			if (rows == null)
			{
				reportError ();
				return null;
			}
			rowcount = maxrows;
			columncount = numcols;
			disablestatus = true;
			for (i = 0; i < maxrows; i ++)
			{
				if (err)
				{
					if (i == 0)
					{
						return null;
					}
					// Trim step: copy the i rows read so far into arrays of exactly that length.
					newrows = new AlraviaVariable[numcols][];
					for (int c = 0; c < numcols; c ++)
						newrows[c] = new AlraviaVariable[i];
					for (k = 0; k < i; k ++)
					{
						for (j = 0; j < numcols; j ++)
						{
							newrows[j][k] = rows[j][k];
							rows[j][k] = null;
						}
					}
					rows = newrows;
					rowcount = i;
					break;
				}
				for (j = 0; j < numcols; j ++)
				{
					// Values are read by field name through getFieldValue, which depends on the
					// alias.field bindings that autobindFields creates.
					rows[j][i] = new AlraviaVariable (this.getFieldValue (workarea[current].fields[j].name));
				}
				this.moveNext ();
			}
			disablestatus = false;
			return rows;
		}
		/// <summary>
		/// Counts from the last getRows call.
		/// </summary>
		public int getRowCount ()
		{
			return rowcount;
		}
		public int getColumnCount ()
		{
			return columncount;
		}
		/// <summary>
		/// Asks the server to rerun the selected record set's query; the result is not checked, so
		/// once connected err is always cleared.
		/// </summary>
		public void requery ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			rsi.requery (port, current);
			setErr (false);
			return ;
		}
		/// <summary>
		/// Closes the selected record set: removes its auto-created bound variables and component
		/// bindings, drops the field buffers, calls the server close for its kind, disconnects the
		/// gateway if it was opened through one, and re-initialises the workarea. A workarea
		/// without fields counts as already closed.
		/// </summary>
		public void close ()
		{
			if (current < 0)
			{
				setErr (false);
				return ;
			}
			if (workarea[current].fields == null)
			{
				setErr (false);
				return ;
			}
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			int rt;
			int nr = current;
			if (workarea[nr].autobind)
			{
				// Bindings are removed while the fields still exist, because autounbindFields
				// builds the names from them.
				this.autounbindFields (nr);
				this.unBind (nr);
			}
			workarea[nr].fields = null;
			workarea[nr].editfields = null;
			if (workarea[nr].recordset == RECORDSET_TABLE)
			{
				onTransmit ();
				rt = rsi.close_table (port, nr);
				onIdle ();
			}
			else if (workarea[nr].recordset == RECORDSET_DYNASET)
			{
				onTransmit ();
				rt = rsi.close_dynaset (port, nr);
				onIdle ();
			}
			else if (workarea[nr].recordset == RECORDSET_SNAPSHOT)
			{
				onTransmit ();
				rt = rsi.close_snapshot (port, nr);
				onIdle ();
			}
			else
				rt = - 1;
			if (workarea[nr].gateway)
				disconnectGateway ();
			// Re-initialisation happens after the server call, so the kind stored in recordset was
			// still available for choosing it.
			workarea[nr].init ();
			if (rt >= 0)
				setErr (false);
			if (err)
				reportError ();
			return ;
		}
		/// <summary>
		/// Closes each workarea that has an alias by selecting it and calling close, then selects
		/// workarea 0. err is cleared at the end whatever the individual closes reported.
		/// </summary>
		public void closeAll ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			for (int i = 0; i < AlraviaServerInterface.MAX_WORKAREAS; i ++)
			{
				if (workarea[i].alias.Length != 0)
				{
					errMessage = ERR_NO_RECORDSET;
					current = i;
					close ();
				}
			}
			setErr (false);
			current = 0;
			return ;
		}
		/// <summary>
		/// Pushes current memory-variable values to components that ask for notification through
		/// getDataNotify, re-reading each variable from the server, and restores the selection
		/// after each callback.
		/// </summary>
		public void refreshVariables ()
		{
			int i;
			object buffer;
			int savedcurrent = current;
			string savedtable = table;
			for (i = 0; i < this.dataMemoryVariable.Count; i ++)
			{
				string memvarname = (string) dataMemoryVariable[i];
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) dataMemoryVariableTarget[i];
				if (component.getDataNotify ())
				{
					buffer = this.getMemoryVariable (memvarname);
					if (buffer != null)
					{
						component.getComponentObjectInterface().update (buffer);
						component.getComponentObjectInterface().onDataNotify(this);
						current = savedcurrent;
						table = savedtable;
					}
				}
			}
			return ;
		}
		/// <summary>
		/// Pushes current values to bound components that want notification. It first re-evaluates
		/// bound variables, then updates agent-wide variable bindings, the selected workarea's
		/// field and SQL-column bindings, and its table bindings (notify only), and finally raises
		/// onReposition. With a bindComponents list set, components not in it are skipped. A null
		/// name or component ends that list's pass early.
		/// </summary>
		public void refresh ()
		{
			AlraviaWorkarea wa = workarea[current];
			int i;
			object buffer;
			int savedcurrent = current;
			string savedtable = table;
			this.updateBoundVariables ();
			for (i = 0; i < this.dataBoundVariable.Count; i ++)
			{
				string name = (string) dataBoundVariable[i];
				if (name == null)
					break;
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) dataBoundVariableTarget[i];
				if (component.getDataNotify ())
				{
					buffer = this.getBoundVariable (name);
					if (buffer != null)
					{
						if (boundComponents != null && checkCallbackList(component))
							continue;
						component.getComponentObjectInterface().update (buffer);
						component.getComponentObjectInterface().onDataNotify(this);
						current = savedcurrent;
						table = savedtable;
					}
				}
			}
			for (i = 0; i < wa.dataBoundField.Count; i ++)
			{
				string name = (string) wa.dataBoundField[i];
				if (name == null)
					break;
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) wa.dataBoundFieldTarget[i];
				if (component.getDataNotify ())
				{
					buffer = this.getFieldValue (name);
					if (buffer != null)
					{
						if (boundComponents != null && checkCallbackList(component)) 
							continue;
						component.getComponentObjectInterface().update (buffer);
						component.getComponentObjectInterface().onDataNotify(this);
						current = savedcurrent;
						table = savedtable;
					}
				}
			}
			for (i = 0; i < wa.dataBoundSQLcolumn.Count; i ++)
			{
				string column = (string) wa.dataBoundSQLcolumn[i];
				if (column == null)
					break;
				int colnumber = System.Int32.Parse (column);
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) wa.dataBoundSQLcolumnTarget[i];
				if (component.getDataNotify ())
				{
					buffer = this.getColumnValue (colnumber);
					if (buffer != null)
					{
						if (boundComponents != null && checkCallbackList(component))
							continue;
						component.getComponentObjectInterface().update (buffer);
						component.getComponentObjectInterface().onDataNotify(this);
						current = savedcurrent;
						table = savedtable;
					}
				}
			}
			for (i = 0; i < wa.dataBoundTableTarget.Count; i ++)
			{
				AlraviaDataBoundInterface component = (AlraviaDataBoundInterface) wa.dataBoundTableTarget[i];
				if (component == null)
					break;
				if (component.getDataNotify ())
				{
					if (boundComponents != null && checkCallbackList(component))
						continue;
					component.getComponentObjectInterface ().onDataNotify (this);
					current = savedcurrent;
					table = savedtable;
				}
			}
			this.onReposition ();
			current = savedcurrent;
			table = savedtable;
		}
		/// <summary>
		/// Returns true when the component is absent from boundComponents, which tells refresh to
		/// skip it; components are compared by reference.
		/// </summary>
		private bool checkCallbackList (AlraviaDataBoundInterface component)
		{
			for (int i = 0; i < boundComponents.Length; i ++)
			{
				if ((object) boundComponents[i] == (object) component)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Stored connection settings; connect takes its own arguments and does not read these
		/// fields.
		/// </summary>
		public string getServerName ()
		{
			return servername;
		}
		public void setServerName (string newValue)
		{
			servername = newValue;
		}
		public string getUserName ()
		{
			return username;
		}
		public void setUserName (string newValue)
		{
			username = newValue;
		}
		public string getPassword ()
		{
			return password;
		}
		public void setPassword (string newValue)
		{
			password = newValue;
		}
		public string getDirectory ()
		{
			return directory;
		}
		public void setDirectory (string newValue)
		{
			directory = newValue;
		}
		/// <summary>
		/// Brings every bound variable up to date before components are notified. Expression
		/// variables (no fieldptr) are re-evaluated on the server and rendered into their byte
		/// value, and a failed evaluation becomes logical false. Field-bound variables take the
		/// field's current bytes and parse them into their typed member.
		/// </summary>
		private void updateBoundVariables ()
		{
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (numBoundVariables == 0)
				return ;
			onReceive ();
			for (int i = 0; i < numBoundVariables; i ++)
			{
				int rt;
				AlraviaVariable rv = boundVariables[i];
				if (rv.fieldptr == null)
				{
					rt = rsi.evaluate (port, rv.expression, rv);
					if (rt != 0)
					{
						rv.dataType = 'L';
						rv.logicalValue = false;
					}
					convertVariableToValue (rv);
				}
				else
				{
					// Re-read from the field each time because copyfield and setValue can replace
					// the field's byte array.
					rv.value_Renamed = ((AlraviaField) rv.fieldptr).value_Renamed;
					convertValueToVariable (rv);
				}
			}
			onIdle ();
		}
		/// <summary>
		/// Debug dump of each bound variable's raw bytes and text form to the console.
		/// </summary>
		private void printBoundVariables ()
		{
			System.Console.Out.WriteLine ("**** printValueToVariable() start");
			for (int i = 0; i < numBoundVariables; i ++)
			{
				AlraviaVariable rv = boundVariables[i];
				System.Console.Out.WriteLine ("value=" + AlraviaSupportClass.ConvertToString (rv.value_Renamed, 0, AlraviaMinLibrary.strlen (rv.value_Renamed)));
				System.Console.Out.WriteLine ("var=" + rv.toString ());
			}
			System.Console.Out.WriteLine ("**** printValueToVariable() end");
			return ;
		}
		/// <summary>
		/// Renders the typed value into value_Renamed as a zero-terminated byte string: numbers
		/// with ToString, logicals as True or False, dates through dateToAnsii, and other types as
		/// empty. A buffer is allocated only when none exists; an existing one is reused.
		/// </summary>
		private void convertVariableToValue (AlraviaVariable rv)
		{
			if (rv.dataType == 'N')
			{
				if (rv.value_Renamed == null)
					rv.value_Renamed = new byte[(rv.numericValue.ToString ()).Length + 1];
				AlraviaMinLibrary.strcpy (rv.value_Renamed, rv.numericValue.ToString ());
				return ;
			}
			if (rv.dataType == 'L')
			{
				if (rv.value_Renamed == null)
					rv.value_Renamed = new byte[6];
				AlraviaMinLibrary.strcpy (rv.value_Renamed, rv.logicalValue ? "True" : "False");
				return ;
			}
			if (rv.dataType == 'C')
			{
				if (rv.value_Renamed == null)
					rv.value_Renamed = new byte[(rv.characterValue).Length + 1];
				AlraviaMinLibrary.strcpy (rv.value_Renamed, rv.characterValue);
				return ;
			}
			if (rv.dataType == 'D')
			{
				if (rv.value_Renamed == null)
					rv.value_Renamed = new byte[(rv.dateToAnsii ()).Length + 1];
				AlraviaMinLibrary.strcpy (rv.value_Renamed, rv.dateToAnsii ());
				return ;
			}
			if (rv.value_Renamed == null)
				rv.value_Renamed = new byte[1];
			AlraviaMinLibrary.strcpy (rv.value_Renamed, "");
			return ;
		}
		/// <summary>
		/// Sets and returns characterValue: numbers written by ntoc with the variable's width and
		/// decimals and then trimmed, logicals as True or False, dates through toString, and
		/// unknown types as empty.
		/// </summary>
		private string convertVariableToCharacter (AlraviaVariable rv)
		{
			if (rv.dataType == 'N')
			{
				byte[] buffer1 = new byte[80];
				AlraviaMinLibrary2.ntoc (buffer1, rv.width, rv.decimals, rv.numericValue);
				rv.characterValue = (AlraviaSupportClass.ConvertToString (buffer1, 0, 0, AlraviaMinLibrary.strlen (buffer1))).Trim ();
				return rv.characterValue;
			}
			if (rv.dataType == 'L')
			{
				if (rv.logicalValue)
					rv.characterValue = "True";
				else
					rv.characterValue = "False";
				return rv.characterValue;
			}
			if (rv.dataType == 'C')
			{
				return rv.characterValue;
			}
			if (rv.dataType == 'D')
			{
				rv.characterValue = rv.toString ();
				return rv.characterValue;
			}
			rv.characterValue = "";
			return rv.characterValue;
		}
		/// <summary>
		/// Character text is copied byte by byte into a zero-terminated buffer and read with atof;
		/// logicals, dates and unknown types all give 0, including logical true.
		/// </summary>
		private double convertVariableToNumeric (AlraviaVariable rv)
		{
			if (rv.dataType == 'N')
			{
				return rv.numericValue;
			}
			if (rv.dataType == 'L')
			{
				rv.numericValue = 0;
				return rv.numericValue;
			}
			if (rv.dataType == 'C')
			{
				int len = rv.characterValue.Length;
				byte[] localbuf = new byte[len + 1];
				int i = 0;
				while (i < len)
				{
					localbuf[i] = (byte) rv.characterValue[i];
					i ++;
				}
				localbuf[len] = 0;
				rv.numericValue = AlraviaMinLibrary.atof (localbuf);
				return rv.numericValue;
			}
			if (rv.dataType == 'D')
			{
				rv.numericValue = 0;
				return rv.numericValue;
			}
			rv.numericValue = 0;
			return rv.numericValue;
		}
		/// <summary>
		/// Character text is read with stringToDate; every other non-date type gives NULLDATE.
		/// </summary>
		private DateTime convertVariableToDate (AlraviaVariable rv)
		{
			if (rv.dataType == 'D')
			{
				return rv.dateValue;
			}
			if (rv.dataType == 'C')
			{
				rv.dateValue = AlraviaVariable.stringToDate (rv.characterValue);
				return rv.dateValue;
			}
			rv.dateValue = AlraviaMinLibrary.NULLDATE;
			return rv.dateValue;
		}
		/// <summary>
		/// Parses the zero-terminated bytes into the member chosen by dataType: N with atof; L as
		/// true when the first character is T, t, Y or y; D through stod, with blank text giving
		/// NULLDATE; anything else as text. Example: bytes "Y" give logical true and "F" give
		/// false.
		/// </summary>
		private void convertValueToVariable (AlraviaVariable rv)
		{
			string s = AlraviaSupportClass.ConvertToString (rv.value_Renamed, 0, 0, AlraviaMinLibrary.strlen (rv.value_Renamed));
			if (rv.dataType == 'N')
			{
				rv.numericValue = AlraviaMinLibrary.atof (rv.value_Renamed);
				return ;
			}
			if (rv.dataType == 'L')
			{
				rv.logicalValue = s.Length > 0 && "TtYy".IndexOf (s[0]) >= 0;
				return ;
			}
			if (rv.dataType == 'D')
			{
				rv.dateValue = s.Trim ().Length == 0 ? AlraviaMinLibrary.NULLDATE : stod (rv.value_Renamed);
				return ;
			}
			rv.characterValue = s;
		}
		/// <summary>
		/// Builds a DateTime from the day, month and year the library extracts from the buffer;
		/// parts outside DateTime's range make its constructor throw ArgumentOutOfRangeException.
		/// </summary>
		private DateTime stod (byte[] buffer)
		{
			int day = AlraviaMinLibrary.getDayBytes (buffer);
			int month = AlraviaMinLibrary.getMonthBytes (buffer);
			int year = AlraviaMinLibrary.getYearBytes (buffer);
			return new DateTime (year, month, day);
		}
		/// <summary>
		/// Numbers are true when non-zero, texts when they equal true or yes in any case, and dates
		/// and unknown types are false.
		/// </summary>
		private bool convertVariableToLogical (AlraviaVariable rv)
		{
			if (rv.dataType == 'N')
			{
				rv.logicalValue = rv.numericValue != 0;
				return rv.logicalValue;
			}
			if (rv.dataType == 'L')
			{
				return rv.logicalValue;
			}
			if (rv.dataType == 'C')
			{
				rv.logicalValue = (rv.characterValue.ToUpper ()).Equals("true".ToUpper ()) || (rv.characterValue.ToUpper ()).Equals("YES".ToUpper ());
				return rv.logicalValue;
			}
			if (rv.dataType == 'D')
			{
				rv.logicalValue = false;
				return rv.logicalValue;
			}
			rv.logicalValue = false;
			return rv.logicalValue;
		}
		/// <summary>
		/// Creates a bound variable named alias.field for every field of the workarea, tied to the
		/// field buffer, so setField and getFieldValue can find it; the variable's data type is
		/// copied from the field.
		/// </summary>
		private void autobindFields (int wka)
		{
			string vname;
			byte[] buffer = new byte[81];
			for (int i = 0; i < workarea[wka].fcount; i ++)
			{
				vname = workarea[wka].alias + "." + workarea[wka].fields[i].name;
				// The name passes through an 81-byte buffer and is read back up to its terminator.
				AlraviaMinLibrary.strcpy (buffer, vname);
				int varpos = this.createBoundField (AlraviaSupportClass.ConvertToString (buffer, 0, 0, AlraviaMinLibrary.strlen (buffer)), null, workarea[wka].fields[i]);
				boundVariables[varpos].dataType = workarea[wka].fields[i].type;
			}
		}
		/// <summary>
		/// Releases the alias.field variables that autobindFields created, one name per field.
		/// </summary>
		private void autounbindFields (int wka)
		{
			for (int i = 0; i < workarea[wka].fcount; i ++)
			{
				string vname;
				vname = workarea[wka].alias + "." + workarea[wka].fields[i].name;
				this.releaseBoundField (vname);
			}
		}
		/// <summary>
		/// Adds or updates a bound variable tied to a field. A null expression defaults to the
		/// name, and an existing entry with the same name only gets its expression updated and
		/// keeps its old field pointer. Returns the slot index, or -1 when the table is full.
		/// </summary>
		private int createBoundField (string name, string expression, AlraviaField fieldptr)
		{
			setErr (true);
			if (numBoundVariables == MAX_BOUND_VARIABLES)
			{
				return - 1;
			}
			setErr (false);
			int i;
			int rt;
			int matchpos = (- 1);
			for (i = 0; i < numBoundVariables; i ++)
			{
				if ((boundVariables[i].name.ToUpper ()).Equals(name.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			if (matchpos >= 0)
			{
				if (expression == null)
					boundVariables[matchpos].expression = boundVariables[matchpos].name;
				else
					boundVariables[matchpos].expression = expression;
				return matchpos;
			}
			boundVariables[numBoundVariables].name = name;
			if (expression == null)
				boundVariables[numBoundVariables].expression = boundVariables[numBoundVariables].name;
			else
				boundVariables[numBoundVariables].expression = expression;
			// Shares the field's byte array and copies its width and decimals, which setValue and
			// convertVariableToCharacter use for formatting.
			boundVariables[numBoundVariables].value_Renamed = fieldptr.value_Renamed;
			boundVariables[numBoundVariables].fieldptr = fieldptr;
			boundVariables[numBoundVariables].width = fieldptr.length;
			boundVariables[numBoundVariables].decimals = fieldptr.decimals;
			rt = numBoundVariables;
			numBoundVariables ++;
			return rt;
		}
		/// <summary>
		/// Field variables are released like any other bound variable.
		/// </summary>
		private void releaseBoundField (string name)
		{
			releaseBoundVariable (name);
		}
		/// <summary>
		/// Core cursor move. It asks the server for one row with the fetch command and offset,
		/// records the returned record number, and resets column, firstrecord, bof, eof and dirty.
		/// Then it applies the workarea's policy: autolock with lockedits locks the record,
		/// autolock without lockedits enters optimistic edit, and otherwise autorefresh refreshes
		/// components. Returns the record number, or the negative failure value with workarea state
		/// untouched.
		/// </summary>
		private int fetchrow (string cmd, int irow)
		{
			int rt;
			bool wasbof = workarea[current].bof;
			bool waseof = workarea[current].eof;
			rt = - 1;
			onReceive ();
			rt = rsi.extended_fetch_record (port, current, workarea[current].fields, cmd, irow, 1);
			onIdle ();
			if (rt < 0)
			{
				return rt;
			}
			workarea[current].recno = rt;
			workarea[current].column = 1;
			workarea[current].firstrecord = false;
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].dirty = false;
			setErr (false);
			if (workarea[current].autolock && workarea[current].lockedits)
			{
				if (!lock_record ())
				{
					errMessage = "Couldn't lock() record, Reason - " + this.message ();
					setErr (true);
					reportError ();
				}
			}
			else if (!(workarea[current].lockedits) && workarea[current].autolock)
			{
				this.edit ();
			}
			else if (workarea[current].autorefresh)
			{
				this.refresh ();
			}
			// Status change is signalled only when bof or eof differ from their values before the
			// fetch and getRows is not suppressing it.
			if (wasbof != workarea[current].bof || waseof != workarea[current].eof)
				if (! disablestatus)
					onStatusChanged ();
			return rt;
		}
		/// <summary>
		/// Re-fetches the current row with autorefresh off and autolock masked by applylock, then
		/// restores both. If applylock and autolock hold it locks the record; otherwise it
		/// refreshes only when applyrefresh and the saved autorefresh both hold. moveCurrent passes
		/// (false, true) and fetchCurrent (true, true).
		/// </summary>
		private int readCurrentRecord ( bool applylock, bool applyrefresh)
		{
			int rt;
			bool locked;
			bool autorefreshFlag = workarea[current].autorefresh;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return - 1;
			}
			bool autolockflag = workarea[current].autolock;
			workarea[current].autorefresh = false;
			workarea[current].autolock = workarea[current].autolock && applylock;
			rt = fetchrow ("SQL_FETCH_CURRENT", 0);
			workarea[current].autolock = autolockflag;
			if (rt < 0)
			{
				errMessage = "Couldn't fetch current record, Reason - " + this.message ();
				reportError ();
				return rt;
			}
			workarea[current].recno = rt;
			setErr (false);
			workarea[current].autorefresh = autorefreshFlag;
			if (workarea[current].autolock && applylock != false)
			{
				locked = this.lock_record ();
				setErr (! locked);
				if (err)
				{
					errMessage = "Couldn't lock() record, Reason - " + this.message ();
					reportError ();
				}
			}
			else if (autorefreshFlag)
			{
				if (applyrefresh)
				{
					this.refresh ();
					setErr (false);
				}
			}
			return rt;
		}
		/// <summary>
		/// Detects changes by other users before an optimistic write. It saves the pending field
		/// values, sends LOCKR, re-reads the record and compares it with the editfields snapshot
		/// that edit took. The pending values are then put back so the user's edits survive the
		/// re-read. A difference releases the lock and returns -1; otherwise the lock stays and the
		/// read result is returned. Exclusive workareas skip the check.
		/// </summary>
		private int lockOptimistic ()
		{
			if (workarea[current].exclusive)
				return 0;
			int rt;
			int i;
			bool datachanged;
			AlraviaField[] fields = new AlraviaField[(int) workarea[current].fcount + 1];
			for (i = 0; i < workarea[current].fcount + 1; i ++)
				fields[i] = new AlraviaField ();
			// Copy of the pending values, since the re-read below overwrites the field buffers.
			copyfields (fields, workarea[current].fields, (int) (workarea[current].fcount));
			byte[][] mbuffer = new byte[AlraviaServerInterface.MAX_FIELDS + 1][];
			for (i = 0; i < workarea[current].fcount; i ++)
			{
				if (workarea[current].fields[i].type == 'M')
				{
					mbuffer[i] = new byte[AlraviaMinLibrary.strlen (workarea[current].fields[i].value_Renamed)];
					AlraviaMinLibrary.memcpy (mbuffer[i], workarea[current].fields[i].value_Renamed, AlraviaMinLibrary.strlen (workarea[current].fields[i].value_Renamed));
				}
				else
					mbuffer[i] = null;
			}
			onTransmit ();
			rt = rsi.execute (port, "LOCKR");
			onIdle ();
			if (rt >= 0)
			{
				rt = this.readCurrentRecord ( false, false);
			}
			datachanged = comparefields (workarea[current].fields, workarea[current].editfields, (int) (workarea[current].fcount)) != 0;
			// Puts the pending values back into the field buffers that update will send.
			copyfields (workarea[current].fields, fields, (int) (workarea[current].fcount));
			if (datachanged)
				this.unlockOptimistic ();
			if (datachanged)
				return - 1;
			return rt;
		}
		/// <summary>
		/// Releases the lock taken by lockOptimistic with UNLOCKR; true for a non-negative result,
		/// and exclusive workareas always succeed.
		/// </summary>
		private bool unlockOptimistic ()
		{
			if (workarea[current].exclusive)
				return true;
			onTransmit ();
			int rt = rsi.execute (port, "UNLOCKR");
			onIdle ();
			return rt >= 0;
		}
		/// <summary>
		/// Fetches by bookmark, i.e. an absolute record position. getBookmark and
		/// getPercentposition call it with 0 and use the returned record number as the current
		/// position; as with any fetch, the autolock and autorefresh policy of fetchrow applies.
		/// </summary>
		private int moveBookmark (int pos)
		{
			setErr (true);
			workarea[current].bof = true;
			workarea[current].eof = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return - 1;
			}
			setErr (false);
			int ret = fetchrow ("SQL_FETCH_BOOKMARK", pos);
			if (ret < 0)
				return ret;
			setErr (false);
			workarea[current].bof = false;
			workarea[current].eof = false;
			return ret;
		}
		/// <summary>
		/// Same bookmark fetch as moveBookmark, but any failure is returned as -1.
		/// </summary>
		private int moveAbsolute (int pos)
		{
			setErr (true);
			workarea[current].bof = true;
			workarea[current].eof = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return - 1;
			}
			setErr (false);
			int ret = fetchrow ("SQL_FETCH_BOOKMARK", pos);
			if (ret < 0)
				return - 1;
			setErr (false);
			workarea[current].bof = false;
			workarea[current].eof = false;
			return ret;
		}
		/// <summary>
		/// Moves pos rows from the current one, forward for positive pos.
		/// </summary>
		private int moveRelative (int pos)
		{
			setErr (true);
			workarea[current].bof = true;
			workarea[current].eof = true;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return - 1;
			}
			setErr (false);
			int ret = fetchrow ("SQL_FETCH_RELATIVE", pos);
			if (ret < 0)
				return ret;
			setErr (false);
			workarea[current].bof = false;
			workarea[current].eof = false;
			return ret;
		}
		/// <summary>
		/// Re-reads the current record and refreshes components, without locking.
		/// </summary>
		public void moveCurrent ()
		{
			this.readCurrentRecord ( false, true);
			return ;
		}
		/// <summary>
		/// Re-reads the current record, applying autolock and refresh.
		/// </summary>
		private int fetchCurrent ()
		{
			return readCurrentRecord ( true, true);
		}
		/// <summary>
		/// Opens a table into the workarea slot the server returns and configures it. Option words
		/// match case-insensitively anywhere in options: dbReadOnly sets bit 1, dbDenyRead or
		/// dbExclusive bit 2, dbGateway bit 4, and dbForwardOnly is kept client-side; e.g.
		/// "dbReadOnly,dbGateway" gives flags 5. Field descriptions are then copied into
		/// right-sized arrays, privileges fetched, agent defaults copied and value buffers sized
		/// per field type. Returns the slot plus one.
		/// </summary>
		private int openTable (string tablealias, string options, string alias)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				return - 1;
			}
			int rpos;
			string lop = options.ToLower ();
			int openFlags;
			bool readOnly = lop.IndexOf ("dbreadonly") >= 0;
			bool exclusive = lop.IndexOf ("dbdenyread") >= 0 || lop.IndexOf ("dbexclusive") >= 0;
			bool forwardOnly = lop.IndexOf ("dbforwardonly") >= 0;
			bool gateway = lop.IndexOf ("dbgateway") >= 0;
			openFlags = 0;
			if (readOnly)
				openFlags = 1;
			if (exclusive)
				openFlags = openFlags | 2;
			if (gateway)
				openFlags = openFlags | 4;
			// Scratch array with room for the maximum field count, because the real count is known
			// only after the open.
			AlraviaField[] fields = new AlraviaField[AlraviaServerInterface.MAX_FIELDS + 1];
			for (rpos = 0; rpos < AlraviaServerInterface.MAX_FIELDS; rpos ++)
			{
				fields[rpos] = new AlraviaField ();
			}
			onTransmit ();
			rt = rsi.open_table (port, tablealias, openFlags, fields, alias);
			onIdle ();
			// The server's message is captured, but onError is not raised here; openRecordSet
			// reports the failure.
			if (rt < 0)
			{
				errMessage = this.message ();
				return rt;
			}
			bool isReadonly, append, delete, update, admin;
			// The transport leaves the count and sizes of the opened record set in public members,
			// read straight after the open.
			int nfields = rsi.fcount;
			int reccount, recsize;
			recsize = rsi.recsize;
			reccount = rsi.reccount;
			AlraviaField[] lfields;
			lfields = new AlraviaField[nfields + 1];
			for (rpos = 0; rpos < nfields + 1; rpos ++)
			{
				lfields[rpos] = new AlraviaField ();
			}
			AlraviaField[] lefields;
			lefields = new AlraviaField[nfields + 1];
			for (rpos = 0; rpos < nfields + 1; rpos ++)
			{
				lefields[rpos] = new AlraviaField ();
			}
			copyfields (lfields, fields, nfields);
			fields = null;
			onReceive ();
			// Privileges for the new slot come back in the transport's priv_ members.
			rsi.getsecurity (port, rt);
			onIdle ();
			isReadonly = rsi.priv_readonly;
			append = rsi.priv_append;
			delete = rsi.priv_delete;
			update = rsi.priv_update;
			admin = rsi.priv_admin;
			workarea[rt].init ();
			workarea[rt].gateway = gateway;
			workarea[rt].recordset = RECORDSET_TABLE;
			workarea[rt].reccount = reccount;
			workarea[rt].recsize = recsize;
			workarea[rt].fcount = nfields;
			// Read-only when requested by the caller or imposed by the user's privileges.
			workarea[rt].readOnly = readOnly || isReadonly;
			workarea[rt].exclusive = exclusive;
			workarea[rt].forwardonly = forwardOnly;
			workarea[rt].candelete = delete;
			workarea[rt].canupdate = update;
			workarea[rt].canappend = append;
			workarea[rt].canadmin = admin;
			// With no alias given the table name is used, and everything from the first dot on is
			// dropped, so "orders.dbf" becomes "orders".
			if (alias.Length == 0)
				workarea[rt].alias = tablealias;
			else
				workarea[rt].alias = alias;
			rpos = workarea[rt].alias.IndexOf ('.');
			if (rpos >= 0)
				workarea[rt].alias = workarea[rt].alias.Substring (0, rpos);
			workarea[rt].autobind = autobind;
			workarea[rt].autolock = autolock;
			workarea[rt].lockwait = lockwait;
			workarea[rt].autorefresh = autorefresh;
			workarea[rt].fields = lfields;
			workarea[rt].editfields = lefields;
			workarea[rt].lockedits = lockedits;
			// Memo fields get 80-byte and general fields 10-byte value buffers; other types get
			// their declared width plus a terminator, so a 12-wide field gets 13 bytes.
			for (rpos = 0; rpos < nfields; rpos ++)
			{
				if (workarea[rt].fields[rpos].type == 'M')
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[80];
					workarea[rt].editfields[rpos].value_Renamed = new byte[80];
				}
				else if (workarea[rt].fields[rpos].type == 'G')
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[10];
					workarea[rt].editfields[rpos].value_Renamed = new byte[10];
				}
				else
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[workarea[rt].fields[rpos].length + 1];
					workarea[rt].editfields[rpos].value_Renamed = new byte[workarea[rt].fields[rpos].length + 1];
				}
			}
			// The autobind flag is read from the workarea selected before this open, while the
			// bindings are made for the new slot rt.
			if (workarea[current].autobind)
			{
				this.autobindFields (rt);
			}
			// The new record set becomes the selected one.
			current = rt;
			table = workarea[rt].alias;
			setErr (false);
			return rt + 1;
		}
		/// <summary>
		/// Same procedure as openTable for an SQL statement: exclusivity comes only from
		/// dbDenyRead, and a missing alias defaults to the base table name the transport reports.
		/// </summary>
		private int openDynaset (string sqlstatement, string options, string alias)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				return - 1;
			}
			int rpos;
			string lop = options.ToLower ();
			int openFlags;
			bool readOnly = lop.IndexOf ("dbreadonly") >= 0;
			bool exclusive = lop.IndexOf ("dbdenyread") >= 0;
			bool forwardOnly = lop.IndexOf ("dbforwardonly") >= 0;
			bool gateway = lop.IndexOf ("dbgateway") >= 0;
			openFlags = 0;
			if (readOnly)
				openFlags = 1;
			if (exclusive)
				openFlags = openFlags | 2;
			if (gateway)
				openFlags = openFlags | 4;
			AlraviaField[] fields = new AlraviaField[AlraviaServerInterface.MAX_FIELDS + 1];
			for (rpos = 0; rpos < AlraviaServerInterface.MAX_FIELDS; rpos ++)
			{
				fields[rpos] = new AlraviaField ();
			}
			onTransmit ();
			rt = rsi.open_dynaset (port, sqlstatement, openFlags, fields, alias);
			onIdle ();
			if (rt < 0)
			{
				errMessage = this.message ();
				return rt;
			}
			bool isReadonly, append, delete, update, admin;
			int nfields = rsi.fcount;
			int reccount, recsize;
			recsize = rsi.recsize;
			reccount = rsi.reccount;
			AlraviaField[] lfields;
			lfields = new AlraviaField[nfields + 1];
			for (rpos = 0; rpos < nfields + 1; rpos ++)
			{
				lfields[rpos] = new AlraviaField ();
			}
			AlraviaField[] lefields;
			lefields = new AlraviaField[nfields + 1];
			for (rpos = 0; rpos < nfields + 1; rpos ++)
			{
				lefields[rpos] = new AlraviaField ();
			}
			copyfields (lfields, fields, nfields);
			fields = null;
			onReceive ();
			rsi.getsecurity (port, rt);
			onIdle ();
			isReadonly = rsi.priv_readonly;
			append = rsi.priv_append;
			delete = rsi.priv_delete;
			update = rsi.priv_update;
			admin = rsi.priv_admin;
			workarea[rt].init ();
			workarea[rt].gateway = gateway;
			workarea[rt].recordset = RECORDSET_DYNASET;
			workarea[rt].reccount = reccount;
			workarea[rt].recsize = recsize;
			workarea[rt].fcount = nfields;
			workarea[rt].readOnly = readOnly || isReadonly;
			workarea[rt].exclusive = exclusive;
			workarea[rt].forwardonly = forwardOnly;
			workarea[rt].candelete = delete;
			workarea[rt].canupdate = update;
			workarea[rt].canappend = append;
			workarea[rt].canadmin = admin;
			if (alias.Length == 0)
				workarea[rt].alias = rsi.basetablename;
			else
				workarea[rt].alias = alias;
			rpos = workarea[rt].alias.IndexOf ('.');
			if (rpos >= 0)
				workarea[rt].alias = workarea[rt].alias.Substring (0, rpos);
			workarea[rt].autobind = autobind;
			workarea[rt].autolock = autolock;
			workarea[rt].lockwait = lockwait;
			workarea[rt].autorefresh = autorefresh;
			workarea[rt].fields = lfields;
			workarea[rt].editfields = lefields;
			workarea[rt].lockedits = lockedits;
			for (rpos = 0; rpos < nfields; rpos ++)
			{
				if (workarea[rt].fields[rpos].type == 'M')
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[80];
					workarea[rt].editfields[rpos].value_Renamed = new byte[80];
				}
				else if (workarea[rt].fields[rpos].type == 'G')
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[10];
					workarea[rt].editfields[rpos].value_Renamed = new byte[10];
				}
				else
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[workarea[rt].fields[rpos].length + 1];
					workarea[rt].editfields[rpos].value_Renamed = new byte[workarea[rt].fields[rpos].length + 1];
				}
			}
			if (workarea[current].autobind)
			{
				this.autobindFields (rt);
			}
			current = rt;
			table = workarea[rt].alias;
			setErr (false);
			return rt + 1;
		}
		/// <summary>
		/// Same as openDynaset, except that the workarea is always marked exclusive, so
		/// lock_record, unlock_record and the optimistic checks skip server locking for it.
		/// </summary>
		private int openSnapshot (string sqlstatement, string options, string alias)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				return - 1;
			}
			int rpos;
			string lop = options.ToLower ();
			int openFlags;
			bool readOnly = 0 <= lop.IndexOf ("dbreadonly");
			bool exclusive = 0 <= lop.IndexOf ("dbdenyread");
			bool forwardOnly = 0 <= lop.IndexOf ("dbforwardonly");
			bool gateway = 0 <= lop.IndexOf ("dbgateway");
			openFlags = 0;
			if (readOnly)
				openFlags = 1;
			if (exclusive)
				openFlags = openFlags | 2;
			if (gateway)
				openFlags = openFlags | 4;
			AlraviaField[] fields = new AlraviaField[AlraviaServerInterface.MAX_FIELDS + 1];
			for (rpos = 0; rpos < AlraviaServerInterface.MAX_FIELDS; rpos ++)
			{
				fields[rpos] = new AlraviaField ();
			}
			onTransmit ();
			rt = rsi.open_snapshot (port, sqlstatement, openFlags, fields, alias);
			onIdle ();
			if (rt < 0)
			{
				errMessage = this.message ();
				return rt;
			}
			bool isReadonly, append, delete, update, admin;
			int nfields = rsi.fcount;
			int reccount, recsize;
			recsize = rsi.recsize;
			reccount = rsi.reccount;
			AlraviaField[] lfields;
			lfields = new AlraviaField[nfields + 1];
			for (rpos = 0; rpos < nfields + 1; rpos ++)
			{
				lfields[rpos] = new AlraviaField ();
			}
			AlraviaField[] lefields;
			lefields = new AlraviaField[nfields + 1];
			for (rpos = 0; rpos < nfields + 1; rpos ++)
			{
				lefields[rpos] = new AlraviaField ();
			}
			copyfields (lfields, fields, nfields);
			fields = null;
			onReceive ();
			rsi.getsecurity (port, rt);
			onIdle ();
			isReadonly = rsi.priv_readonly;
			append = rsi.priv_append;
			delete = rsi.priv_delete;
			update = rsi.priv_update;
			admin = rsi.priv_admin;
			workarea[rt].init ();
			workarea[rt].gateway = gateway;
			workarea[rt].recordset = RECORDSET_SNAPSHOT;
			workarea[rt].reccount = reccount;
			workarea[rt].recsize = recsize;
			workarea[rt].fcount = nfields;
			workarea[rt].readOnly = readOnly || isReadonly;
			// Forced on regardless of options, so edits on a snapshot never take server locks.
			workarea[rt].exclusive = true;
			workarea[rt].forwardonly = forwardOnly;
			workarea[rt].candelete = delete;
			workarea[rt].canupdate = update;
			workarea[rt].canappend = append;
			workarea[rt].canadmin = admin;
			if (alias.Length == 0)
				workarea[rt].alias = rsi.basetablename;
			else
				workarea[rt].alias = alias;
			rpos = workarea[rt].alias.IndexOf ('.');
			if (rpos >= 0)
				workarea[rt].alias = workarea[rt].alias.Substring (0, rpos);
			workarea[rt].autobind = autobind;
			workarea[rt].autolock = autolock;
			workarea[rt].lockwait = lockwait;
			workarea[rt].autorefresh = autorefresh;
			workarea[rt].fields = lfields;
			workarea[rt].editfields = lefields;
			workarea[rt].lockedits = lockedits;
			for (rpos = 0; rpos < nfields; rpos ++)
			{
				if (workarea[rt].fields[rpos].type == 'M')
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[80];
					workarea[rt].editfields[rpos].value_Renamed = new byte[80];
				}
				else if (workarea[rt].fields[rpos].type == 'G')
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[10];
					workarea[rt].editfields[rpos].value_Renamed = new byte[10];
				}
				else
				{
					workarea[rt].fields[rpos].value_Renamed = new byte[workarea[rt].fields[rpos].length + 1];
					workarea[rt].editfields[rpos].value_Renamed = new byte[workarea[rt].fields[rpos].length + 1];
				}
			}
			if (workarea[current].autobind)
			{
				this.autobindFields (rt);
			}
			current = rt;
			table = workarea[rt].alias;
			setErr (false);
			return rt + 1;
		}
		/// <summary>
		/// Compares two field arrays entry by entry and returns 0 when all match, or a code for the
		/// first difference: -1 name (case-insensitive), -2 value length, -3 value bytes, -4 type,
		/// -5 length, -6 decimals, -7 deleted mark. lockOptimistic only tests for a non-zero
		/// result.
		/// </summary>
		public int comparefields (AlraviaField[] to, AlraviaField[] from, int nfields)
		{
			for (int i = 0; i < nfields; i ++)
			{
				if (!to[i].name.ToUpper ().Equals(from[i].name.ToUpper ()))
					return - 1;
				// The length check is skipped when from has no value buffer.
				if (from[i].value_Renamed != null && AlraviaMinLibrary.strlen (to[i].value_Renamed) != AlraviaMinLibrary.strlen (from[i].value_Renamed))
					return - 2;
				if (AlraviaMinLibrary.memcmp (to[i].value_Renamed, from[i].value_Renamed, AlraviaMinLibrary.strlen (to[i].value_Renamed)) != 0)
					return - 3;
				if (to[i].type != from[i].type)
					return - 4;
				if (to[i].length != from[i].length)
					return - 5;
				if (to[i].decimals != from[i].decimals)
					return - 6;
				if (to[i].deleted != from[i].deleted)
					return - 7;
			}
			return 0;
		} /* comparefields() */
		/// <summary>
		/// Copies the first nfields entries with copyfield; both arrays must have at least that
		/// many entries.
		/// </summary>
		public static void copyfields (AlraviaField[] to, AlraviaField[] from, int nfields)
		{
			for (int i = 0; i < nfields; i ++)
			{
				copyfield (to[i], from[i]);
			}
		} /* copyfields() */
		/// <summary>
		/// Copies the metadata and gives to a new byte array sized to the source's string length
		/// plus one, so the copy fits the content rather than the field width. A null source buffer
		/// leaves to's buffer untouched.
		/// </summary>
		public static void copyfield (AlraviaField to, AlraviaField from)
		{
			to.name = from.name;
			if (from.value_Renamed != null)
			{
				to.value_Renamed = new byte[AlraviaMinLibrary.strlen (from.value_Renamed) + 1];
				AlraviaMinLibrary.strcpy (to.value_Renamed, from.value_Renamed);
			}
			to.type = from.type;
			to.datatype = from.datatype;
			to.length = from.length;
			to.decimals = from.decimals;
			to.deleted = from.deleted;
			to.description = from.description;
		} /* copyfield() */
		/// <summary>
		/// Single funnel for failures: raises onError with errMessage as set at that point.
		/// </summary>
		private void reportError ()
		{
			onError ();
		}
		/// <summary>
		/// Timer settings are stored only; the setters also clear err.
		/// </summary>
		public bool getTimerEnabled ()
		{
			return timerenabled;
		}
		public void setTimerEnabled (bool newValue)
		{
			timerenabled = newValue;
			setErr (false);
		}
		public int getTimerInterval ()
		{
			return timerinterval;
		}
		public void setTimerInterval (int newValue)
		{
			timerinterval = newValue;
			setErr (false);
		}
		public bool getLogging ()
		{
			return logging;
		}
		/// <summary>
		/// Switches server-side logging to logfile; the logging flag changes even when not
		/// connected.
		/// </summary>
		public void setServerLogging (bool newValue, string logfile)
		{
			setErr (true);
			logging = newValue;
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			rsi.setServerLogging (port, logging, logfile);
			onIdle ();
			setErr (false);
		}
		/// <summary>
		/// Client logging needs no connection; the transport writes to the named file.
		/// </summary>
		public void setClientLogging (bool newValue, string logfile)
		{
			setErr (true);
			logging = newValue;
			onTransmit ();
			rsi.setClientLogging (logging, logfile);
			onIdle ();
			setErr (false);
		}
		/// <summary>
		/// Same as the file-name overload but logs to an already-open writer.
		/// </summary>
		public void setClientLogging (bool newValue, System.IO.StreamWriter logfile)
		{
			setErr (true);
			logging = newValue;
			onTransmit ();
			rsi.setClientLogging (logging, logfile);
			onIdle ();
			setErr (false);
		}
		public string getLogfile ()
		{
			return logfile;
		}
		public void setLogfile (string newValue)
		{
			logfile = newValue;
			setErr (false);
		}
		/// <summary>
		/// Writes a message through the transport's logger.
		/// </summary>
		public void logMessage (string msgident, string msgtext)
		{
			rsi.logmsg (msgident, msgtext);
			setErr (false);
		}
		/// <summary>
		/// Variable chosen by the last setField, setBoundVariable or one-argument
		/// setMemoryVariable.
		/// </summary>
		public AlraviaVariable getValue ()
		{
			return value;
		}
		/// <summary>
		/// Writes text into the field behind the variable chosen by setField, formatted for the
		/// field type, and marks the record dirty. C is padded or cut to the width; N maps true and
		/// false to 1 and 0; D accepts dd-Mon-yyyy, m/d/yy(yy), yyyy-mm-dd or yyyymmdd and stores
		/// yyyymmdd, with empty text giving NULLDATE; L stores T or F; M is stored whole. G and
		/// unknown types fail. Returns the variable or null.
		/// </summary>
		public AlraviaVariable setValue (string newValue)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return null;
			}
			if (boundfieldpos < 0)
			{
				reportError ();
				return null;
			}
			AlraviaField fieldptr = (AlraviaField) boundVariables[boundfieldpos].fieldptr;
			int buflen, lastpos;
			// Character fields keep only the first field-width characters.
			int minlen = System.Math.Min (newValue.Length, fieldptr.length);
			byte[] buffer;
			switch (fieldptr.type)
			{
				case 'C': 
					buffer = new byte[fieldptr.length + 1];
					// Example: "ab" written into a 5-wide character field becomes "ab   ".
					AlraviaMinLibrary.memset (buffer, ' ', fieldptr.length);
					AlraviaMinLibrary.memcpy (buffer, newValue, minlen);
					buflen = fieldptr.length;
					boundVariables[boundfieldpos].characterValue = AlraviaSupportClass.ConvertToString (buffer, 0, 0, buflen);
					break;

				case 'N': 
					buffer = new byte[80];
					// Example: "true" written into a numeric field is stored as 1.
					if ((newValue.Trim ().ToUpper ()).Equals("true".ToUpper ()))
						newValue = "1";
					else if ((newValue.Trim ().ToUpper ()).Equals("false".ToUpper ()))
						newValue = "0";
					AlraviaMinLibrary2.ntoc (buffer, fieldptr.length, fieldptr.decimals, AlraviaMinLibrary.atof (newValue.Trim ()));
					buflen = fieldptr.length;
					boundVariables[boundfieldpos].numericValue = AlraviaMinLibrary.atof (newValue);
					break;

				case 'D': 
					buffer = new byte[80];
					if (newValue.Trim ().Length == 0)
					{
						boundVariables[boundfieldpos].dateValue = AlraviaMinLibrary.NULLDATE;
						buflen = 0;
						break;
					}
					// dd-Mon-yyyy (length 11, dashes at 2 and 6) is rewritten to yyyymmdd by
					// normalizeDate; a one-digit day (length 10, dashes at 1 and 5) gets a leading
					// 0 first.
					if (newValue.Length == 11 && newValue[2] == '-' && newValue[6] == '-')
					{
						newValue = normalizeDate (newValue);
					}
					else if (newValue.Length == 10 && newValue[1] == '-' && newValue[5] == '-')
					{
						newValue = normalizeDate ("0" + newValue);
					}
					byte[] datebuf = new byte[80];
					AlraviaMinLibrary.memcpy (datebuf, newValue, newValue.Length);
					datebuf[newValue.Length] = 0;
					// Target layout in buffer: year in bytes 0-3, month in 4-5, day in 6-7.
					buflen = 8;
					// Slash form: lastpos is the first slash, at 1 or 2 for a one- or two-digit
					// month, which is zero-padded into bytes 4-5; any other position rejects the
					// text with null.
					if ((lastpos = AlraviaMinLibrary.memchr (datebuf, '/')) >= 0)
					{
						if (lastpos == 1)
						{
							buffer[4] = (byte) '0';
							AlraviaMinLibrary.memcpy (buffer, 5, datebuf, 0, 1);
						}
						else if (lastpos == 2)
							AlraviaMinLibrary.memcpy (buffer, 4, datebuf, 0, 2);
						else
							return null;
						lastpos ++;
						// A second slash one or two characters after the first decides a one- or
						// two-digit day, zero-padded into bytes 6-7.
						if (datebuf[lastpos + 1] == '/')
						{
							buffer[6] = (byte) '0';
							AlraviaMinLibrary.memcpy (buffer, 7, datebuf, lastpos, 1);
							lastpos ++;
						}
						else if (datebuf[lastpos + 2] == '/')
						{
							AlraviaMinLibrary.memcpy (buffer, 6, datebuf, lastpos, 2);
							lastpos += 2;
						}
						else
							return null;
						lastpos ++;
						// A year part shorter than four characters is read as "19" plus its first
						// two characters; otherwise four characters are copied.
						if (AlraviaMinLibrary.strlen (datebuf, lastpos) < 4)
						{
							AlraviaMinLibrary.memcpy (buffer, 0, "19", 0, 2);
							AlraviaMinLibrary.memcpy (buffer, 2, datebuf, lastpos, 2);
						}
						else
						{
							AlraviaMinLibrary.memcpy (buffer, 0, datebuf, lastpos, 4);
						}
						buffer[8] = 0;
					}
					else if ((lastpos = AlraviaMinLibrary.memchr (datebuf, '-')) >= 0)
					{
						// Dash form must be exactly yyyy-mm-dd, 10 characters with dashes at 4 and
						// 7; its digits are reordered into yyyymmdd.
						if (AlraviaMinLibrary.strlen (datebuf) != 10)
							return null;
						if (datebuf[4] != '-')
							return null;
						if (datebuf[7] != '-')
							return null;
						AlraviaMinLibrary.memcpy (buffer, 6, datebuf, 8, 2);
						AlraviaMinLibrary.memcpy (buffer, 4, datebuf, 5, 2);
						AlraviaMinLibrary.memcpy (buffer, 0, datebuf, 0, 4);
						buffer[8] = 0;
					}
					else
					{
						// Any other text is taken to be yyyymmdd already and copied.
						AlraviaMinLibrary.memcpy (buffer, 0, datebuf, 0, AlraviaMinLibrary.strlen (datebuf));
						buffer[8] = 0;
					}
					boundVariables[boundfieldpos].dateValue = stod (buffer);
					break;

				case 'L': 
					buffer = new byte[2];
					// After 1 and 0 are mapped, only the first character counts: "true" gives T,
					// while "yes" gives F.
					if ((newValue.Trim ().ToUpper ()).Equals("1".ToUpper ()))
						newValue = "T";
					else if ((newValue.Trim ().ToUpper ()).Equals("0".ToUpper ()))
						newValue = "F";
					AlraviaMinLibrary.memcpy (buffer, 0, newValue, 0, 1);
					if (buffer[0] == 'T' || buffer[0] == 't')
						buffer[0] = (byte) 'T';
					else
						buffer[0] = (byte) 'F';
					buflen = 1;
					boundVariables[boundfieldpos].logicalValue = buffer[0] == 'T';
					break;

				case 'M': 
					// Memo text is copied whole, and buflen is increased to count the terminator.
					buffer = new byte[newValue.Length + 1];
					buflen = newValue.Length;
					AlraviaMinLibrary.memcpy (buffer, newValue, buflen);
					buffer[buflen] = 0;
					buflen ++;
					boundVariables[boundfieldpos].characterValue = AlraviaSupportClass.ConvertToString (buffer, 0, 0, buflen);
					break;

				case 'G': 
				default : 
					reportError ();
					return null;

			}
			if (buflen > 0)
			{
				// Field arrays can be shorter than the new content because copyfield sizes them to
				// the previous content, so a larger one is allocated when needed.
				if (fieldptr.value_Renamed.Length < buflen + 1)
					fieldptr.value_Renamed = new byte[buflen + 1];
				AlraviaMinLibrary.memcpy (fieldptr.value_Renamed, buffer, buflen);
			}
			// Terminator after the written bytes; for an empty date buflen is 0, which leaves an
			// empty string.
			fieldptr.value_Renamed[buflen] = 0;
			// The bound variable and the field share one array from here on.
			boundVariables[boundfieldpos].value_Renamed = fieldptr.value_Renamed;
			workarea[current].dirty = true;
			setErr (false);
			return boundVariables[boundfieldpos];
		}
		/// <summary>
		/// Date fields only; for other types it returns with err still set and no report. dtos
		/// writes into a buffer, which is copied into the field and parsed back into the variable
		/// through convertValueToVariable.
		/// </summary>
		public void setValue (DateTime newValue)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (boundfieldpos < 0)
			{
				reportError ();
				return ;
			}
			AlraviaField fieldptr = (AlraviaField) boundVariables[boundfieldpos].fieldptr;
			if (fieldptr.type != 'D')
				return ;
			byte[] buffer = new byte[80];
			AlraviaMinLibrary2.dtos (buffer, newValue);
			AlraviaMinLibrary.memcpy (fieldptr.value_Renamed, buffer, AlraviaMinLibrary.strlen (buffer));
			fieldptr.value_Renamed[AlraviaMinLibrary.strlen (buffer)] = 0;
			boundVariables[boundfieldpos].value_Renamed = fieldptr.value_Renamed;
			this.convertValueToVariable (boundVariables[boundfieldpos]);
			workarea[current].dirty = true;
			setErr (false);
		}
		/// <summary>
		/// Widened to double and handled by the double overload.
		/// </summary>
		public void setValue (long newValue)
		{
			this.setValue ((double) (newValue));
		}
		public void setValue (short newValue)
		{
			this.setValue ((double) (newValue));
		}
		public void setValue (int newValue)
		{
			this.setValue ((double) (newValue));
		}
		/// <summary>
		/// Numeric fields only. ntoc writes the value at the field's width and decimals, width
		/// bytes go into the field, and numericValue is read back from them, so the variable holds
		/// the value as the field will store it.
		/// </summary>
		public void setValue (double newValue)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (boundfieldpos < 0)
			{
				reportError ();
				return ;
			}
			AlraviaField fieldptr = (AlraviaField) boundVariables[boundfieldpos].fieldptr;
			if (fieldptr.type != 'N')
				return ;
			int buflen;
			byte[] buffer = new byte[80];
			AlraviaMinLibrary2.ntoc (buffer, fieldptr.length, fieldptr.decimals, newValue);
			buflen = fieldptr.length;
			AlraviaMinLibrary.memcpy (fieldptr.value_Renamed, buffer, buflen);
			fieldptr.value_Renamed[buflen] = 0;
			boundVariables[boundfieldpos].value_Renamed = fieldptr.value_Renamed;
			this.convertValueToVariable (boundVariables[boundfieldpos]);
			workarea[current].dirty = true;
			setErr (false);
		}
		/// <summary>
		/// Logical fields only; stores T or F and parses it back into logicalValue.
		/// </summary>
		public void setValue (bool newValue)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (boundfieldpos < 0)
			{
				reportError ();
				return ;
			}
			AlraviaField fieldptr = (AlraviaField) boundVariables[boundfieldpos].fieldptr;
			if (fieldptr.type != 'L')
				return ;
			int buflen;
			byte[] buffer = new byte[2];
			if (newValue)
				buffer[0] = (byte) 'T';
			else
				buffer[0] = (byte) 'F';
			buflen = 1;
			AlraviaMinLibrary.memcpy (fieldptr.value_Renamed, buffer, buflen);
			fieldptr.value_Renamed[buflen] = 0;
			boundVariables[boundfieldpos].value_Renamed = fieldptr.value_Renamed;
			this.convertValueToVariable (boundVariables[boundfieldpos]);
			workarea[current].dirty = true;
			setErr (false);
		}
		public string getTable ()
		{
			return table;
		}
		/// <summary>
		/// Selects the record set by alias rather than just storing the name.
		/// </summary>
		public void setTable (string newValue)
		{
			selectAlias (newValue);
		}
		public string getField ()
		{
			return field;
		}
		/// <summary>
		/// Looks up the bound variable named table.field, or alias.field of the selected workarea
		/// when table is empty, case-insensitively, and makes it the target of setValue by setting
		/// value, field and boundfieldpos. A miss clears value, sets boundfieldpos and the workarea
		/// column to -1, and reports. Example: table orders and field qty look up orders.qty.
		/// </summary>
		public void setField (string newValue)
		{
			string newval;
			byte[] workbuf = tmp_byte_buffer;

			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				boundfieldpos = (- 1);
				reportError ();
				return ;
			}
			newval = newValue;
			if (table.Length == 0)
			{
				AlraviaMinLibrary.strcpy (workbuf, workarea[current].alias);
				AlraviaMinLibrary.strcat (workbuf, ".");
			}
			else
			{
				AlraviaMinLibrary.strcpy (workbuf, table);
				AlraviaMinLibrary.strcat (workbuf, ".");
			}
			AlraviaMinLibrary.strcat (workbuf, newval);
			int i, matchpos;
			string str = AlraviaSupportClass.ConvertToString (workbuf, 0, 0, AlraviaMinLibrary.strlen (workbuf));
			matchpos = (- 1);
			for (i = 0; i < numBoundVariables; i ++)
			{
				if ((boundVariables[i].name.ToUpper ()).Equals(str.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			// After the loop i equals matchpos on a hit and numBoundVariables otherwise, so this
			// branch means no match.
			if (i < 0 || i >= numBoundVariables)
			{
				errMessage = ERR_BOUNDVARIABLE_NOT_FOUND + str;
				value = null;
				boundfieldpos = (- 1);
				workarea[current].column = (- 1);
				reportError ();
				return ;
			}
			value = boundVariables[matchpos];
			field = newval;
			boundfieldpos = matchpos;
			setErr (false);
		}
		/// <summary>
		/// 1-based position of the named field (case-insensitive), or -1 when it is absent or no
		/// fields are loaded.
		/// </summary>
		public int findColumn (string name)
		{
			int i;
			if (workarea[current].fields == null)
				return - 1;
			int fcount = (int) (workarea[current].fcount);
			for (i = 0; i < fcount; i ++)
			{
				if ((workarea[current].fields[i].name.ToUpper ()).Equals(name.ToUpper ()))
					return i + 1;
			}
			return - 1;
		}
		/// <summary>
		/// Stored column plus one; with no table selected it reports and returns 0.
		/// </summary>
		public int getColumn ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (table.Length == 0)
			{
				reportError ();
				return 0;
			}
			setErr (false);
			return (int) (workarea[current].column) + 1;
		}
		/// <summary>
		/// Selects a field by 1-based number within the record set's field count, then binds it
		/// through setField by name, so the field must have an alias.field binding.
		/// </summary>
		public void setColumn (int newValue)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (table.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			if (newValue < 1 || newValue > workarea[current].fcount)
			{
				errMessage = ERR_ILLEGAL_ARG;
				reportError ();
				return ;
			}
			workarea[current].column = newValue - 1;
			setField (workarea[current].fields[newValue - 1].name);
			setErr (false);
		}
		public bool getAutoLock ()
		{
			return autolock;
		}
		/// <summary>
		/// Changes the default for later record sets and the selected workarea's own setting.
		/// </summary>
		public void setAutoLock (bool newValue)
		{
			autolock = newValue;
			if (current >= 0)
				workarea[current].autolock = newValue;
		}
		/// <summary>
		/// getEditMode reports 3 while this is on and the record is neither in edit nor add mode.
		/// </summary>
		public void setQueryMode (bool newValue)
		{
			if (current >= 0)
				workarea[current].query = newValue;
		}
		public string getCursorName ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return "";
			}
			if (table.Length == 0)
			{
				reportError ();
				return "";
			}
			setErr (false);
			return workarea[current].cursorname;
		}
		/// <summary>
		/// Stores the cursor name and passes it to the transport without checking the result.
		/// </summary>
		public void setCursorName (string name)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			workarea[current].cursorname = name;
			rsi.setCursorName (port, name);
			setErr (false);
		}
		public bool getAutoRefresh ()
		{
			return autorefresh;
		}
		/// <summary>
		/// Changes the default for later record sets and the selected workarea's setting.
		/// </summary>
		public void setAutoRefresh (bool newValue)
		{
			autorefresh = newValue;
			workarea[current].autorefresh = newValue;
		}
		public bool getLockwait ()
		{
			return workarea[current].lockwait;
		}
		public void setLockwait (bool newValue)
		{
			lockwait = newValue;
			workarea[current].lockwait = newValue;
		}
		public string getFilter ()
		{
			return workarea[current].filter;
		}
		/// <summary>
		/// Sends a filter for the selected record set. On success firstrecord is set so the next
		/// moveNext starts at the top, and with autorefresh the cursor moves there immediately. A
		/// failure leaves err set without a report.
		/// </summary>
		public void setFilter (string newValue)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return ;
			}
			workarea[current].filter = newValue;
			onTransmit ();
			int ret = rsi.setfilter (port, current, newValue);
			onIdle ();
			if (ret >= 0)
			{
				setErr (false);
				workarea[current].firstrecord = true;
				if (autorefresh)
					moveFirst ();
			}
		}
		public bool getAutoBind ()
		{
			return autobind;
		}
		public void setAutoBind (bool newValue)
		{
			autobind = newValue;
		}
		public bool getLockedits ()
		{
			return workarea[current].lockedits;
		}
		/// <summary>
		/// true selects pessimistic editing, where edit locks the record; false selects optimistic
		/// editing, where edit snapshots the fields and update checks them.
		/// </summary>
		public void setLockedits (bool newValue)
		{
			workarea[current].lockedits = newValue;
			lockedits = newValue;
		}
		public string getIndex ()
		{
			return workarea[current].index;
		}
		/// <summary>
		/// Sets the controlling index tag, or order 0 for an empty name, on table record sets only.
		/// The no-record-set and non-table failures set errMessage without raising onError. The
		/// command passes through an 80-byte buffer, so the tag name must be short enough to fit
		/// with it.
		/// </summary>
		public void setIndex (string newValue)
		{
			int ret;
			byte[] command = new byte[80];
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				return ;
			}
			if (workarea[current].recordset != RECORDSET_TABLE)
			{
				errMessage = ERR_ONLY_TABLES;
				return ;
			}
			workarea[current].index = newValue;
			if (newValue.Length != 0)
			{
				AlraviaMinLibrary.strcpy (command, "&SET ORDER TO TAG " + newValue);
			}
			else
			{
				AlraviaMinLibrary.strcpy (command, "&SET ORDER TO 0");
			}
			onTransmit ();
			ret = rsi.execute (port, AlraviaSupportClass.ConvertToString (command, 0, 0, AlraviaMinLibrary.strlen (command)));
			onIdle ();
			if (ret >= 0)
				setErr (false);
		}
		public bool getCancel ()
		{
			return cancel;
		}
		/// <summary>
		/// Handlers call setCancel(true) to veto the operation that raised them; the agent resets
		/// the flag before each such callback.
		/// </summary>
		public void setCancel (bool newValue)
		{
			cancel = newValue;
		}
		/// <summary>
		/// Fraction of the way through the record set: the position from moveBookmark(0) divided by
		/// the server row count. Example: position 50 of 200 rows gives 50 / 2 / 100 = 0.25, since
		/// dividing by rc/100 and then by 100 cancels out to a plain ratio.
		/// </summary>
		public double getPercentposition ()
		{
			double rc = this.getRecordCount ();
			double abspos = this.moveBookmark (0);
			double per = abspos / (rc / 100) / 100;
			return per;
		}
		/// <summary>
		/// Inverse of getPercentposition: 0.25 of 200 rows moves to position 50 through
		/// setAbsolutePosition, truncating any fractional part.
		/// </summary>
		public void setPercentposition (double newValue)
		{
			double sz = this.getRecordCount ();
			double absp = sz * newValue;
			long absolutepos = (long) absp;
			setAbsolutePosition ((int) absolutepos);
		}
		/// <summary>
		/// Returns the position from moveBookmark(0) as decimal text. Not being connected gives an
		/// empty string, while no record set or no current record gives null.
		/// </summary>
		public string getBookmark ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return "";
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return null;
			}
			if (workarea[current].recno <= 0)
			{
				reportError ();
				return null;
			}
			int ret = this.moveBookmark (0);
			setErr (false);
			return ret.ToString ();
		}
		/// <summary>
		/// Moves to the position parsed from the text with atoi and updates the flags and recno;
		/// empty text returns with err set and no report.
		/// </summary>
		public void setBookmark (string newValue)
		{
			setErr (true);
			int pos;
			if (newValue.Length == 0)
				return ;
			pos = moveBookmark (AlraviaMinLibrary.atoi (newValue));
			if (pos < 0)
				return ;
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].recno = pos;
			if (workarea[current].autorefresh)
				refresh ();
			setErr (false);
		}
		public string getSort ()
		{
			return workarea[current].sort;
		}
		/// <summary>
		/// Sends an ordering to the server; on success the sort is remembered and, with
		/// autorefresh, the cursor moves to the first row.
		/// </summary>
		public void setSort (string newValue)
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return ;
			}
			onTransmit ();
			int ret = rsi.orderby (port, current, newValue);
			onIdle ();
			if (ret >= 0)
			{
				setErr (false);
				workarea[current].sort = newValue;
				if (autorefresh)
					moveFirst ();
			}
			if (err)
				reportError ();
		}
		public int getCacheSize ()
		{
			return cachesize;
		}
		/// <summary>
		/// Cache settings are stored only; fillCache does not use them.
		/// </summary>
		public void setCacheSize (int newValue)
		{
			cachesize = newValue;
		}
		public int getCacheStart ()
		{
			return cachestart;
		}
		public void setCacheStart (int newValue)
		{
			cachestart = newValue;
		}
		/// <summary>
		/// Reads the position through moveAbsolute(0) with autorefresh suspended so the fetch does
		/// not refresh components; -1 on failure.
		/// </summary>
		public int getAbsolutePosition ()
		{
			int ret;
			bool autorefreshFlag = workarea[current].autorefresh;
			setErr (true);
			workarea[current].autorefresh = false;
			ret = moveAbsolute (0);
			workarea[current].autorefresh = autorefreshFlag;
			if (ret < 0)
				return - 1;
			setErr (false);
			return ret;
		}
		/// <summary>
		/// Moves to the absolute position and updates the cached flags and recno.
		/// </summary>
		public void setAbsolutePosition (int newValue)
		{
			setErr (true);
			int ret = moveAbsolute (newValue);
			if (ret < 0)
				return ;
			workarea[current].bof = false;
			workarea[current].eof = false;
			workarea[current].recno = ret;
			setErr (false);
		}
		public bool getreportError ()
		{
			return _reportError;
		}
		public void setreportError (bool newValue)
		{
			_reportError = newValue;
		}
		public string getValidationRule ()
		{
			return workarea[current].validationrule;
		}
		/// <summary>
		/// The rule is stored on the workarea even if the server rejects it; a non-empty rule makes
		/// a failed update raise onValidationError.
		/// </summary>
		public void setValidationRule (string newValue)
		{
			setErr (true);
			workarea[current].validationrule = newValue;
			onTransmit ();
			int ret = rsi.setvalidationrule (port, current, newValue);
			onIdle ();
			if (ret < 0)
				return ;
			setErr (false);
		}
		public string getValidationText ()
		{
			return workarea[current].validationtext;
		}
		public void setValidationText (string newValue)
		{
			workarea[current].validationtext = newValue;
		}
		/// <summary>
		/// Resolves the name upper-cased through setField and returns the table entry itself, or
		/// null for an unknown field.
		/// </summary>
		public AlraviaVariable getFieldValue (string name)
		{
			setField (name.ToUpper ());
			setErr (boundfieldpos < 0);
			if (! err)
				return value;
			return null;
		}
		public string getString (string name)
		{
			return this.getFieldValueString (name);
		}
		/// <summary>
		/// Converts the bound entry in place, so its characterValue is also updated for later
		/// readers; an unknown field gives an empty string.
		/// </summary>
		public string getFieldValueString (string name)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.convertVariableToCharacter (boundVariables[boundfieldpos]);
			return "";
		}
		public double getNumeric (string name)
		{
			return this.getFieldValueNumeric (name);
		}
		public double getFieldValueNumeric (string name)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.convertVariableToNumeric (boundVariables[boundfieldpos]);
			return 0;
		}
		public DateTime getDate (string name)
		{
			return this.getFieldValueDate (name);
		}
		/// <summary>
		/// An unknown field returns the current time, so err is the failure signal.
		/// </summary>
		public DateTime getFieldValueDate (string name)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.convertVariableToDate (boundVariables[boundfieldpos]);
			return DateTime.Now;
		}
		public bool getLogical (string name)
		{
			return this.getFieldValueLogical (name);
		}
		public bool getFieldValueLogical (string name)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.convertVariableToLogical (boundVariables[boundfieldpos]);
			return false;
		}
		/// <summary>
		/// Renders the variable as text and writes it with setValue(string): dates through
		/// dateSerial, with NULLDATE becoming empty text; numbers through ToString; logicals as T
		/// or F; text as is. Other types report.
		/// </summary>
		public void setFieldValue (string name, AlraviaVariable newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				string buffer;
				if (newValue.dataType == 'D')
				{
					if (newValue.dateValue == AlraviaMinLibrary.NULLDATE)
					{
						buffer = "";
					}
					else
					{
						int tyear = newValue.dateValue.Year;
						int tmonth = newValue.dateValue.Month;
						int tday = newValue.dateValue.Day;
						buffer = AlraviaMinLibrary2.dateSerial (tyear, tmonth, tday);
					}
				}
				else if (newValue.dataType == 'N')
				{
					buffer = newValue.numericValue.ToString ();
				}
				else if (newValue.dataType == 'L')
				{
					if (newValue.logicalValue)
						buffer = "T";
					else
						buffer = "F";
				}
				else if (newValue.dataType == 'C')
				{
					buffer = newValue.characterValue;
				}
				else
				{
					reportError ();
					return ;
				}
				this.setValue (buffer);
				return ;
			}
			reportError ();
		}
		/// <summary>
		/// Returns the variable setValue produced, or null for an unknown field or rejected text.
		/// </summary>
		public AlraviaVariable setFieldValue (string name, string newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.setValue (newValue);
			reportError ();
			return null;
		}
		/// <summary>
		/// Dispatches on the runtime type to the typed setValue overloads; types not listed, short
		/// included, report and return null.
		/// </summary>
		public AlraviaVariable setFieldValue (string name, System.Object newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				if (newValue is string)
				{
					this.setValue ((string) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is double)
				{
					this.setValue ((double) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is int)
				{
					this.setValue ((int) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is long)
				{
					this.setValue ((long) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is bool)
				{
					this.setValue ((bool) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is DateTime)
				{
					this.setValue ((DateTime) newValue);
					return boundVariables[boundfieldpos];
				}
			}
			reportError ();
			return null;
		}
		/// <summary>
		/// Selects the alias first; a failed selection stops before the field is looked up.
		/// </summary>
		public void setFieldValue (string table, string name, string newValue)
		{
			setTable (table);
			if (err)
			{
				reportError ();
				return ;
			}
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		/// <summary>
		/// The numeric, date, integer and logical overloads bind the field and pass the value to
		/// the matching setValue, which ignores it when the field type differs.
		/// </summary>
		public void setFieldValue (string name, double newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setFieldValue (string name, DateTime newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setFieldValue (string name, long newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setFieldValue (string name, int newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setFieldValue (string name, short newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setFieldValue (string name, bool newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void XXXsetFieldValue (string name, bool newValue)
		{
			setField (name);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		/// <summary>
		/// Binds by column number through setColumn and returns the table entry, or null.
		/// </summary>
		public AlraviaVariable getColumnValue (int fldno)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
				return boundVariables[boundfieldpos];
			return null;
		}
		/// <summary>
		/// Resolves the field number to its name and reads the content.
		/// </summary>
		public object getObject (int fldno)
		{
			return getObject (this.fieldName (fldno));
		}
		public int setObject (int fldno, byte[] obj)
		{
			return setObject (this.fieldName (fldno), obj);
		}
		/// <summary>
		/// Streams a byte array into a field through a server field handle in 1024-byte chunks,
		/// e.g. 2500 bytes go as 1024, 1024 and 452. It stops with -1 at the first failed write,
		/// and otherwise closes the handle and returns the total length.
		/// </summary>
		public int setObject (string fieldname, byte[] buf)
		{
			int fd = this.createField (fieldname);
			int buflen;
			if (fd < 0)
				return - 1;
			byte[] sbuf = new byte[MAX_BOUND_VARIABLES];
			int pos = 0;
			for (; pos < buf.Length;)
			{
				buflen = MAX_BOUND_VARIABLES;
				if (pos + buflen > buf.Length)
					buflen = buf.Length - pos;
				AlraviaMinLibrary.memcpy (sbuf, 0, buf, pos, buflen);
				int ret = this.writeField (fd, sbuf, buflen);
				if (ret < 0)
					return - 1;
				pos += buflen;
			}
			this.closeField (fd);
			return buf.Length;
		}
		/// <summary>
		/// Reads a field's content through a server handle in 1024-byte blocks. A first block
		/// shorter than 1024 is returned on its own; otherwise blocks are collected until one comes
		/// back shorter, then joined into one array. Returns null when the first read yields
		/// nothing.
		/// </summary>
		public object getObject (string fieldname)
		{
			ArrayList vtbuffer = new ArrayList ();
			int fd = this.openField (fieldname);
			byte[] sbuf = new byte[MAX_BOUND_VARIABLES];
			byte[] buf;
			int pos;
			int totlen = 0;
			int buflen = this.readField (fd, sbuf, MAX_BOUND_VARIABLES);
			if (buflen <= 0)
			{
				this.closeField (fd);
				return null;
			}
			if (buflen < MAX_BOUND_VARIABLES)
			{
				buf = new byte[buflen];
				AlraviaMinLibrary.memcpy (buf, sbuf, buflen);
				this.closeField (fd);
				return buf;
			}
			// The first block is cloned because sbuf is reused by the reads that follow.
			vtbuffer.Add (sbuf.Clone ());
			totlen += sbuf.Length;
			while (buflen == MAX_BOUND_VARIABLES)
			{
				buflen = this.readField (fd, sbuf, MAX_BOUND_VARIABLES);
				if (buflen <= 0)
					break;
				buf = new byte[buflen];
				AlraviaMinLibrary.memcpy (buf, sbuf, buflen);
				vtbuffer.Add (buf);
				totlen += buflen;
			}
			sbuf = new byte[totlen];
			pos = 0;
			for (int i = 0; i < vtbuffer.Count; i ++)
			{
				buf = (byte[]) vtbuffer[i];
				AlraviaMinLibrary.memcpy (sbuf, pos, buf, 0, buf.Length);
				pos += buf.Length;
			}
			this.closeField (fd);
			return sbuf;
		}
		/// <summary>
		/// Opens a field for writing and returns its handle; a handle of 0 or below is failure.
		/// </summary>
		public int createField (string fieldname)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.openField (port, fieldname, "WRITE");
			onIdle ();
			if (rt <= 0)
			{
				errMessage = ERR_OPEN_FIELD + fieldname;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Opens a field for reading; the same handle rules apply.
		/// </summary>
		public int openField (string fieldname)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.openField (port, fieldname, "READ");
			onIdle ();
			if (rt <= 0)
			{
				errMessage = ERR_OPEN_FIELD + fieldname;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		public int createField (int fldno)
		{
			return createField (fieldName (fldno));
		}
		public int openField (int fldno)
		{
			return openField (fieldName (fldno));
		}
		/// <summary>
		/// Returns the number of bytes read; 0 is valid and only negative values fail.
		/// </summary>
		public int readField (int fd, byte[] buffer, int len)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.readField (port, fd, buffer, len);
			onIdle ();
			if (rt < 0)
			{
				errMessage = ERR_READ_FIELD;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Writes len bytes; only a zero result counts as success.
		/// </summary>
		public int writeField (int fd, byte[] buffer, int len)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.writeField (port, fd, buffer, len);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_WRITE_FIELD;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Closes a field handle; returns 0 or -1.
		/// </summary>
		public int closeField (int fd)
		{
			int rt;
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			onTransmit ();
			rt = rsi.closeField (port, fd);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EXECUTE_FAILED;
				reportError ();
				return - 1;
			}
			setErr (false);
			return rt;
		}
		/// <summary>
		/// Text form of a column's value; failures give an empty string.
		/// </summary>
		public string getColumnValueString (int fldno)
		{
			AlraviaVariable rv = getColumnValue (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.convertVariableToCharacter (rv);
			return "";
		}
		public double getColumnValueNumeric (int fldno)
		{
			AlraviaVariable rv = getColumnValue (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.convertVariableToNumeric (rv);
			return 0;
		}
		public DateTime getColumnValueDate (int fldno)
		{
			AlraviaVariable rv = getColumnValue (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.convertVariableToDate (rv);
			return DateTime.Now;
		}
		public bool getColumnValueLogical (int fldno)
		{
			AlraviaVariable rv = getColumnValue (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
				return this.convertVariableToLogical (rv);
			return false;
		}
		/// <summary>
		/// Same as setFieldValue with a variable, except that NULLDATE is passed to dateSerial as
		/// zeros rather than becoming empty text.
		/// </summary>
		public void setColumnValue (int fldno, AlraviaVariable newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				string buffer;
				if (newValue.dataType == 'D')
				{
					int tyear, tmonth, tday;
					if (newValue.dateValue == AlraviaMinLibrary.NULLDATE)
					{
						tyear = 0;
						tmonth = 0;
						tday = 0;
					}
					else
					{
						tyear = newValue.dateValue.Year;
						tmonth = newValue.dateValue.Month;
						tday = newValue.dateValue.Day;
					}
					buffer = AlraviaMinLibrary2.dateSerial (tyear, tmonth, tday);
				}
				else if (newValue.dataType == 'N')
				{
					buffer = newValue.numericValue.ToString ();
				}
				else if (newValue.dataType == 'L')
				{
					if (newValue.logicalValue)
						buffer = "T";
					else
						buffer = "F";
				}
				else if (newValue.dataType == 'C')
				{
					buffer = newValue.characterValue;
				}
				else
				{
					reportError ();
					return ;
				}
				this.setValue (buffer);
				return ;
			}
			reportError ();
		}
		/// <summary>
		/// Column-number counterpart of setFieldValue with an object.
		/// </summary>
		public AlraviaVariable setColumnValue (int fldno, System.Object newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				if (newValue is string)
				{
					this.setValue ((string) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is double)
				{
					this.setValue ((double) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is int)
				{
					this.setValue ((int) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is long)
				{
					this.setValue ((long) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is bool)
				{
					this.setValue ((bool) newValue);
					return boundVariables[boundfieldpos];
				}
				else if (newValue is DateTime)
				{
					this.setValue ((DateTime) newValue);
					return boundVariables[boundfieldpos];
				}
			}
			reportError ();
			return null;
		}
		/// <summary>
		/// Writes text through setValue and returns the table entry.
		/// </summary>
		public AlraviaVariable setColumnValue (int fldno, string newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return boundVariables[boundfieldpos];
			}
			reportError ();
			return null;
		}
		/// <summary>
		/// The typed column overloads bind the column and pass the value to the matching setValue.
		/// </summary>
		public void setColumnValue (int fldno, double newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void XXXsetColumnValue (int fldno, double newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setColumnValue (int fldno, DateTime newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setColumnValue (int fldno, long newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void XXXsetColumnValue (int fldno, long newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setColumnValue (int fldno, int newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void XXXsetColumnValue (int fldno, int newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setColumnValue (int fldno, short newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void setColumnValue (int fldno, bool newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		public void XXXsetColumnValue (int fldno, bool newValue)
		{
			setColumn (fldno);
			setErr (boundfieldpos < 0);
			if (! err)
			{
				this.setValue (newValue);
				return ;
			}
			reportError ();
		}
		/// <summary>
		/// Connected whenever port is non-negative.
		/// </summary>
		public bool getConnected ()
		{
			return port >= 0;
		}
		public bool getErr ()
		{
			return err;
		}
		public void setErr (bool val)
		{
			err = val;
		}
		/// <summary>
		/// Prefers the server's MESSAGE() when errMessage is empty or is one of the three generic
		/// remote-failure texts, which name no cause; control characters are then turned into
		/// spaces.
		/// </summary>
		public string getErrMessage ()
		{
			if (errMessage.Length == 0)
				return translateNonPrintable (this.message ());
			if ((errMessage.ToUpper ()).Equals(ERR_EXECUTE_FAILED.ToUpper ()) || (errMessage.ToUpper ()).Equals(ERR_SQLEXEC_FAILED.ToUpper ()) || (errMessage.ToUpper ()).Equals(ERR_EVALUATE_FAILED.ToUpper ()))
				return translateNonPrintable (this.message ());
			return translateNonPrintable (errMessage);
		}

		/// <summary>
		/// Replaces every character below 32 with a space, e.g. "a\tb" becomes "a b".
		/// </summary>
		private string translateNonPrintable (string s)
		{
			System.Text.StringBuilder sb = new StringBuilder ();
			int l = s.Length;
			for (int i = 0; i < l; i ++)
			{
				char c = s[i];
				if (c < 32)
					c = ' ';
				sb.Append (c);
			}
			return sb.ToString();
			
		}
		public bool getReadonly ()
		{
			return workarea[current].readOnly;
		}
		public bool getNomatch ()
		{
			return workarea[current].nomatch;
		}
		public bool getBof ()
		{
			return workarea[current].bof;
		}
		public bool getEof ()
		{
			return workarea[current].eof;
		}
		public bool getAddNew ()
		{
			return workarea[current].addnew;
		}
		/// <summary>
		/// Fixed capability answers.
		/// </summary>
		public bool getBookMarkable ()
		{
			return true;
		}
		public bool getTransactions ()
		{
			return true;
		}
		public bool getRestartable ()
		{
			return true;
		}
		/// <summary>
		/// 0 none, 1 editing, 2 adding, 3 query mode; editing wins when several flags are set.
		/// </summary>
		public int getEditMode ()
		{
			if (workarea[current].edit)
				return 1;
			if (workarea[current].addnew)
				return 2;
			if (workarea[current].query)
				return 3;
			return 0;
		}
		public bool getWasUpdated ()
		{
			return workarea[current].wasupdated;
		}
		/// <summary>
		/// Server row count for the selected record set, or -1 on failure.
		/// </summary>
		public int getRecordCount ()
		{
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return - 1;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return - 1;
			}
			onReceive ();
			int ret = rsi.getrowcount (port, current);
			onIdle ();
			if (ret >= 0)
			{
				setErr (false);
				return ret;
			}
			reportError ();
			return - 1;
		}
		/// <summary>
		/// Updatable when neither read-only nor lacking the update privilege.
		/// </summary>
		public bool getUpdatable ()
		{
			return !(workarea[current].readOnly) && workarea[current].canupdate;
		}
		/// <summary>
		/// Parses the server's date text as yyyymmdd, taking characters 0-3, 4-5 and 6-7 through
		/// atoi, then builds a DateTime, which throws if the parts are out of range.
		/// </summary>
		public DateTime getDateCreated ()
		{
			byte[] buffer1 = new byte[81];
			byte[] buffer2 = new byte[81];
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			onReceive ();
			int year, month, day;
			string result = rsi.datecreated (port, current);
			onIdle ();
			if (result == null)
			{
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			AlraviaMinLibrary.strcpy (buffer1, result);
			AlraviaMinLibrary.memcpy (buffer2, buffer1, 4);
			buffer2[4] = 0;
			year = AlraviaMinLibrary.atoi (buffer2);
			AlraviaMinLibrary.memcpy (buffer2, 0, buffer1, 4, 2);
			buffer2[2] = 0;
			month = AlraviaMinLibrary.atoi (buffer2);
			AlraviaMinLibrary.memcpy (buffer2, 0, buffer1, 6, 2);
			buffer2[2] = 0;
			day = AlraviaMinLibrary.atoi (buffer2);
			setErr (false);
			return new DateTime (year, month, day);
		}
		/// <summary>
		/// Same yyyymmdd parsing for the last-modified text.
		/// </summary>
		public DateTime getLastModified ()
		{
			byte[] buffer1 = new byte[81];
			byte[] buffer2 = new byte[80];
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			onReceive ();
			int year, month, day;
			string result = rsi.lastmodified (port, current);
			onIdle ();
			if (result == null)
			{
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			AlraviaMinLibrary.strcpy (buffer1, result);
			AlraviaMinLibrary.memcpy (buffer2, buffer1, 4);
			buffer2[4] = 0;
			year = AlraviaMinLibrary.atoi (buffer2);
			AlraviaMinLibrary.memcpy (buffer2, 0, buffer1, 4, 2);
			buffer2[2] = 0;
			month = AlraviaMinLibrary.atoi (buffer2);
			AlraviaMinLibrary.memcpy (buffer2, 0, buffer1, 6, 2);
			buffer2[2] = 0;
			day = AlraviaMinLibrary.atoi (buffer2);
			setErr (false);
			return new DateTime (year, month, day);
		}
		/// <summary>
		/// Evaluates DTOS(Lupdate()) on the server and parses the yyyymmdd result the same way.
		/// </summary>
		public DateTime getLastUpdated ()
		{
			int rt;
			byte[] buffer1 = new byte[81];
			byte[] buffer2 = new byte[81];
			int year, month, day;
			AlraviaVariable result = new AlraviaVariable ();
			setErr (true);
			if (port < 0)
			{
				errMessage = ERR_NOT_CONNECTED;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			if (workarea[current].alias.Length == 0)
			{
				errMessage = ERR_NO_RECORDSET;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			onReceive ();
			rt = rsi.evaluate (port, "DTOS(Lupdate())", result);
			onIdle ();
			if (rt != 0)
			{
				errMessage = ERR_EVALUATE_FAILED;
				reportError ();
				return AlraviaMinLibrary.NULLDATE;
			}
			AlraviaMinLibrary.strcpy (buffer1, result.characterValue);
			AlraviaMinLibrary.memcpy (buffer2, buffer1, 4);
			buffer2[4] = 0;
			year = AlraviaMinLibrary.atoi (buffer2);
			AlraviaMinLibrary.memcpy (buffer2, 0, buffer1, 4, 2);
			buffer2[2] = 0;
			month = AlraviaMinLibrary.atoi (buffer2);
			AlraviaMinLibrary.memcpy (buffer2, 0, buffer1, 6, 2);
			buffer2[2] = 0;
			day = AlraviaMinLibrary.atoi (buffer2);
			setErr (false);
			return new DateTime (year, month, day);
		}
		/// <summary>
		/// Removes every binding to a component from the agent-wide variable lists and from the
		/// field and SQL-column lists of each workarea with an alias. Matching pairs are replaced
		/// with REMOVED during the scan and compacted afterwards, so indexes stay valid while
		/// scanning. Table and memory-variable bindings are left in place.
		/// </summary>
		public void unBind (AlraviaDataBoundInterface component)
		{
			int i, u;
			bool compacted = false;
			for (i = 0; i < this.dataBoundVariable.Count; i ++)
			{
				System.Object target = this.dataBoundVariableTarget[i];
				if (target == (object) component)
				{
					// Name and target are marked at the same index, so the parallel lists stay
					// aligned after compaction.
					this.dataBoundVariable[i] = REMOVED;
					this.dataBoundVariableTarget[i] = REMOVED;
					compacted = true;
				}
			}
			if (compacted)
			{
				this.compactVector (this.dataBoundVariable, "dataBoundVariable");
				this.compactVector (this.dataBoundVariableTarget, "dataBoundVariableTarget");
			}
			for (u = 0; u < AlraviaServerInterface.MAX_WORKAREAS; u ++)
			{
				if (workarea[u].alias.Length != 0)
				{
					compacted = false;
					AlraviaWorkarea wa = workarea[u];
					for (i = 0; i < wa.dataBoundFieldTarget.Count; i ++)
					{
						System.Object target = wa.dataBoundFieldTarget[i];
						if (target == (object) component)
						{
							wa.dataBoundField[i] = REMOVED;
							wa.dataBoundFieldTarget[i] = REMOVED;
							compacted = true;
						}
					}
					if (compacted)
					{
						this.compactVector (wa.dataBoundField, "u.dataBoundField");
						this.compactVector (wa.dataBoundFieldTarget, "u.dataBoundFieldTarget");
					}
				}
			}
			for (u = 0; u < AlraviaServerInterface.MAX_WORKAREAS; u ++)
			{
				if (workarea[u].alias.Length != 0)
				{
					compacted = false;
					AlraviaWorkarea wa = workarea[u];
					for (i = 0; i < wa.dataBoundSQLcolumnTarget.Count; i ++)
					{
						System.Object target = wa.dataBoundSQLcolumnTarget[i];
						if (target == (object) component)
						{
							wa.dataBoundSQLcolumn[i] = REMOVED;
							wa.dataBoundSQLcolumnTarget[i] = REMOVED;
							compacted = true;
						}
					}
					if (compacted)
					{
						this.compactVector (wa.dataBoundSQLcolumn, "u.dataBoundSQLcolumn");
						this.compactVector (wa.dataBoundSQLcolumnTarget, "u.dataBoundSQLcolumnTarget");
					}
				}
			}
			return ;
		}
		/// <summary>
		/// Drops every component binding of a workarea by replacing its lists: the field and column
		/// lists only when it has an alias, the table targets always.
		/// </summary>
		public void unBind (int wka)
		{
			AlraviaWorkarea wa = workarea[wka];
			if (workarea[wka].alias.Length > 0)
			{
				wa.dataBoundField = new System.Collections.ArrayList ();
				wa.dataBoundFieldTarget = new System.Collections.ArrayList ();
			}
			if (workarea[wka].alias.Length > 0)
			{
				wa.dataBoundSQLcolumn = new System.Collections.ArrayList ();
				wa.dataBoundSQLcolumnTarget = new System.Collections.ArrayList ();
			}
			wa.dataBoundTableTarget = new System.Collections.ArrayList ();
			return ;
		}
		/// <summary>
		/// Removes each REMOVED marker, one Remove call per occurrence.
		/// </summary>
		private void compactVector (System.Collections.ArrayList v, string s)
		{
			while (v.Contains (REMOVED))
				v.Remove (REMOVED);
			return ;
		}
		/// <summary>
		/// Exports a bound field's object content to a file through the server's objectWrite
		/// function, but only when component is bound to that table and field. The workarea is
		/// selected for the evaluation and the previous one reselected after. For a file name not
		/// starting with $, the result is prefixed with the server's default() text; names starting
		/// with $ return the server result alone. Returns null otherwise.
		/// </summary>
		public string loadObject (AlraviaDataBoundInterface component, string table, string field, string type, string filename)
		{
			int j;
			int tw = (- 1);
			setErr (true);
			for (j = 0; j < AlraviaServerInterface.MAX_WORKAREAS; j ++)
			{
				if ((workarea[j].alias.ToUpper ()).Equals(table.ToUpper ()))
				{
					tw = j;
					break;
				}
			}
			if (tw < 0)
			{
				errMessage = ERR_ALIAS_NOT_FOUND + table;
				reportError ();
				return null;
			}
			setErr (false);
			AlraviaWorkarea wa = workarea[tw];
			for (j = 0; j < wa.dataBoundField.Count; j ++)
			{
				string tf = (string) wa.dataBoundField[j];
				if ((tf.ToUpper ()).Equals(field.ToUpper ()))
				{
					AlraviaDataBoundInterface to = (AlraviaDataBoundInterface) wa.dataBoundFieldTarget[j];
					if ((object) to == (object) component)
					{
						int savedworkarea;
						savedworkarea = current;
						select (tw + 1);
						AlraviaVariable defaultVar = null;
						if (!filename.StartsWith("$"))
							defaultVar = this.evaluate ("default()");
						AlraviaVariable retval;
						// The file name goes inside single quotes and the field name is inserted
						// as an expression.
						retval = this.evaluate ("objectWrite('" + filename + "', " + field + ", .t.)");
						select (savedworkarea + 1);
						if (retval == null)
							return null;
						if (retval.dataType == 'C')
						{
							if (filename.StartsWith ("$"))
								return retval.characterValue;
							return defaultVar.characterValue + retval.characterValue;
						}
						return null;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Registers a component for a field of the workarea with that alias; with autorefresh it
		/// immediately receives the current value, read with that workarea temporarily selected.
		/// The same pair can be added more than once.
		/// </summary>
		public int bindField (AlraviaDataBoundInterface component, string table, string field)
		{
			int i;
			int matchpos = (- 1);
			setErr (true);
			for (i = 0; i < AlraviaServerInterface.MAX_WORKAREAS; i ++)
			{
				if ((workarea[i].alias.ToUpper ()).Equals(table.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			if (matchpos < 0)
			{
				errMessage = ERR_ALIAS_NOT_FOUND + table;
				reportError ();
				return - 1;
			}
			setErr (false);
			AlraviaWorkarea wa = workarea[matchpos];
			wa.dataBoundField.Add (field);
			wa.dataBoundFieldTarget.Add (component);
			int savedcurrent = current;
			string savedtable = this.table;
			current = matchpos;
			this.table = workarea[current].alias;
			if (workarea[current].autorefresh)
				component.getComponentObjectInterface().update (this.getFieldValue (field));
			current = savedcurrent;
			this.table = savedtable;
			return 0;
		}
		/// <summary>
		/// Binds to a field of the selected workarea and pushes the current value when autorefresh
		/// is on.
		/// </summary>
		public void bindField (AlraviaDataBoundInterface component, string field)
		{
			if (current < 0)
				return ;
			AlraviaWorkarea wa = workarea[current];
			wa.dataBoundField.Add (field);
			wa.dataBoundFieldTarget.Add (component);
			if (workarea[current].autorefresh)
				component.getComponentObjectInterface().update (this.getFieldValue (field));
			return ;
		}
		/// <summary>
		/// Adds the binding to workarea wka, while the initial value and the autorefresh check come
		/// from the selected workarea.
		/// </summary>
		public void bindField (AlraviaDataBoundInterface component, int wka, string field)
		{
			if (wka < 0)
				return ;
			AlraviaWorkarea wa = workarea[wka];
			wa.dataBoundField.Add (field);
			wa.dataBoundFieldTarget.Add (component);
			if (workarea[current].autorefresh)
				component.getComponentObjectInterface().update (this.getFieldValue (field));
			return ;
		}
		/// <summary>
		/// Binds by 1-based column number in the aliased workarea. If the component's first
		/// existing binding there is already this column, nothing is added; otherwise the column is
		/// stored as text, and with autorefresh the component gets the current value.
		/// </summary>
		public int bindSQLColumn (AlraviaDataBoundInterface component, string recordSetName, int column)
		{
			int i;
			int matchpos = (- 1);
			setErr (true);
			for (i = 0; i < AlraviaServerInterface.MAX_WORKAREAS; i ++)
			{
				if ((workarea[i].alias.ToUpper ()).Equals(recordSetName.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			if (matchpos < 0)
			{
				errMessage = ERR_ALIAS_NOT_FOUND + recordSetName;
				reportError ();
				return - 1;
			}
			setErr (false);
			AlraviaWorkarea wa = workarea[matchpos];
			if ((i = wa.dataBoundSQLcolumnTarget.IndexOf(component)) >= 0)
			{
				string newColumnName = (string) wa.dataBoundSQLcolumn[i];
				if ((newColumnName.ToUpper ()).Equals(column.ToString().ToUpper ()))
					return 0;
			}
			wa.dataBoundSQLcolumn.Add (column.ToString ());
			wa.dataBoundSQLcolumnTarget.Add (component);
			int savedcurrent = current;
			string savedtable = table;
			current = matchpos;
			table = workarea[current].alias;
			if (workarea[current].autorefresh)
				component.getComponentObjectInterface().update (this.getColumnValue (column));
			current = savedcurrent;
			table = savedtable;
			return 0;
		}
		/// <summary>
		/// Column binding on the selected workarea, with the same duplicate check.
		/// </summary>
		public int bindSQLColumn (AlraviaDataBoundInterface component, int column)
		{
			int i;
			AlraviaWorkarea wa = workarea[current];
			if ((i = wa.dataBoundSQLcolumnTarget.IndexOf(component)) >= 0)
			{
				string newColumnName = (string) wa.dataBoundSQLcolumn[i];
				if ((newColumnName.ToUpper ()).Equals(column.ToString().ToUpper ()))
					return 0;
			}
			wa.dataBoundSQLcolumn.Add (column.ToString ());
			wa.dataBoundSQLcolumnTarget.Add (component);
			if (workarea[current].autorefresh)
				component.getComponentObjectInterface().update (this.getColumnValue (column));
			return 0;
		}
		/// <summary>
		/// Column binding on workarea wka; the initial value comes from the selected workarea.
		/// </summary>
		public int bindSQLColumn (AlraviaDataBoundInterface component, int wka, int column)
		{
			int i;
			AlraviaWorkarea wa = workarea[wka];
			if ((i = wa.dataBoundSQLcolumnTarget.IndexOf(component)) >= 0)
			{
				string newColumnName = (string) wa.dataBoundSQLcolumn[i];
				if ((newColumnName.ToUpper ()).Equals(column.ToString().ToUpper ()))
					return 0;
			}
			wa.dataBoundSQLcolumn.Add (column.ToString ());
			wa.dataBoundSQLcolumnTarget.Add (component);
			if (workarea[current].autorefresh)
				component.getComponentObjectInterface().update (this.getColumnValue (column));
			return 0;
		}
		/// <summary>
		/// Binds a component to a named bound variable agent-wide; refresh pushes that variable to
		/// it.
		/// </summary>
		public int bindVariable (AlraviaDataBoundInterface component, string variable)
		{
			dataBoundVariable.Add (variable);
			dataBoundVariableTarget.Add (component);
			if (workarea[current].autorefresh)
				component.getComponentObjectInterface().update (this.getBoundVariable (variable));
			return 0;
		}
		/// <summary>
		/// Binds a component to a memory variable; refreshVariables pushes it and updateVariables
		/// reads it back. The initial value is pushed only when the variable could be read.
		/// </summary>
		public int bindMemoryVariable (AlraviaDataBoundInterface component, string variable)
		{
			AlraviaVariable rv = this.getMemoryVariable (variable);
			dataMemoryVariable.Add (variable);
			dataMemoryVariableTarget.Add (component);
			if (workarea[current].autorefresh && rv != null)
				component.getComponentObjectInterface().update (rv);
			return 0;
		}
		/// <summary>
		/// Limits refresh to these components; null removes the limit.
		/// </summary>
		public void bindComponents (AlraviaDataBoundInterface[] objects)
		{
			boundComponents = objects;
		}
		/// <summary>
		/// Adds the component once to the table notification list of the aliased workarea; table
		/// bindings get onDataNotify and onDataUpdate but no values.
		/// </summary>
		public int bindTable (AlraviaDataBoundInterface component, string table)
		{
			int j;
			int matchpos = (- 1);
			table = table.Trim ();
			setErr (true);
			for (j = 0; j < AlraviaServerInterface.MAX_WORKAREAS; j ++)
			{
				if ((workarea[j].alias.ToUpper ()).Equals(table.ToUpper ()))
				{
					matchpos = j;
					break;
				}
			}
			if (matchpos < 0)
			{
				errMessage = ERR_ALIAS_NOT_FOUND + table;
				reportError ();
				return - 1;
			}
			setErr (false);
			AlraviaWorkarea wa = workarea[matchpos];
			if (wa.dataBoundTableTarget.IndexOf(component) < 0)
			{
				wa.dataBoundTableTarget.Add (component);
			}
			int savedcurrent = current;
			string savedtable = table;
			current = matchpos;
			table = workarea[current].alias;
			current = savedcurrent;
			table = savedtable;
			return 0;
		}
		/// <summary>
		/// Adds the component once to workarea wka's table notification list.
		/// </summary>
		public int bind (AlraviaDataBoundInterface component, int wka)
		{
			setErr (false);
			AlraviaWorkarea wa = workarea[wka];
			if (wa.dataBoundTableTarget.IndexOf(component) < 0)
			{
				wa.dataBoundTableTarget.Add (component);
			}
			int savedcurrent = current;
			string savedtable = table;
			current = wka;
			table = workarea[current].alias;
			current = savedcurrent;
			table = savedtable;
			return 0;
		}
		/// <summary>
		/// Removes the component from the aliased workarea's table notification list.
		/// </summary>
		public int unbindTable (AlraviaDataBoundInterface component, string table)
		{
			int i;
			int matchpos = (- 1);
			table = table.Trim ();
			setErr (true);
			for (i = 0; i < AlraviaServerInterface.MAX_WORKAREAS; i ++)
			{
				if ((workarea[i].alias.ToUpper ()).Equals(table.ToUpper ()))
				{
					matchpos = i;
					break;
				}
			}
			if (matchpos < 0)
			{
				errMessage = ERR_ALIAS_NOT_FOUND + table;
				reportError ();
				return - 1;
			}
			setErr (false);
			AlraviaWorkarea wa = workarea[matchpos];
			wa.dataBoundTableTarget.Remove (component);
			return 0;
		}
		/// <summary>
		/// Traffic counters kept by the transport.
		/// </summary>
		public long getBytesSent ()
		{
			return rsi.getBytesSent ();
		}
		public long getBytesReceived ()
		{
			return rsi.getBytesReceived ();
		}
		public virtual int getPort ()
		{
			return port;
		}
		/**
		 * @return the rsi
		 */
		public virtual AlraviaServerInterface getRSI()
		{
			return rsi;
		}
		/**
		 * @param rsi the rsi to set
		 */
		public virtual void setRSI(AlraviaServerInterface rsi)
		{
			// Replaces the transport while keeping port, so the existing handle is used with the
			// new interface.
			this.rsi = rsi;
		}
		/// <summary>
		/// Rewrites dd-Mon-yyyy to yyyymmdd, matching the month abbreviation case-insensitively:
		/// day from characters 0-1, month from 3-5, year from 7 on. Example: "07-Mar-yyyy" gives
		/// yyyy followed by "03" and "07". An unknown month keeps its three letters.
		/// </summary>
		private string normalizeDate (string sDate)
		{
			string[] b = new string[] { "Jan","Feb","Mar","Apr","May","Jun","Jul","Aug","Sep","Oct","Nov","Dec" };
 
		    string day = sDate.Substring(0,2); 			
		    String myMonth = sDate.Substring(3,3);
		    string year = sDate.Substring(7);
 
			for (int n = 0; n < b.Length; n ++)
			{
				if ((b[n].ToUpper()).Equals(myMonth.ToUpper()))
				{
					myMonth = (n + 1)+"";
					if (myMonth.Length >= 2)
						break;
					myMonth = "0" + myMonth;
					break;
				}
			}
			return year + myMonth + day;
		}
	}
}
