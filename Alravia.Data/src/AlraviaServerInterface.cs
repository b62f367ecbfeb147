/*
 * Client of a packet protocol to a database server. Each request fills the shared pkt_argv slots,
 * setup_pkt lays them out in the pkt buffer, and sendpkt run-length compresses the packet, writes
 * it through the port's AlraviaTcpipDriver and usually reads the reply back into pkt, where the
 * getpkt_* readers pick out its type, info number and arguments; one request must be finished
 * before the next is built. connect must come first: it claims a slot in static port tables shared
 * by all instances and returns the port later calls pass in. Tables list their columns into a
 * caller's AlraviaField array ending in an empty-named entry.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
namespace Alravia.Data
{
	public partial class AlraviaServerInterface
	{
		public const bool TRUE_Renamed = true; // synonymous with 'true'
		public const bool FALSE_Renamed = false; // synonymous with 'false'
		public const int MAX_WORKAREAS = 100; // Max number of workareas
		public const int MAX_FIELDS = 128;
		/// <summary>
		/// Set from the absolute value of the info number in the first reply of
		/// extended_fetch_record, and from argument 0 of the append_record reply; find keeps its
		/// own local record number and leaves this field alone.
		/// </summary>
		public int recno; // Actual record number of current cursor position
		/// <summary>
		/// Filled from the second reply argument of open_table and of append_record; open_snapshot
		/// and open_dynaset do not set it.
		/// </summary>
		public int reccount; // Number of records in the _table
		/// <summary>
		/// These five flags are written by getsecurity, which first sets permissive defaults and
		/// then overwrites them from a bit mask returned by the server.
		/// </summary>
		public bool priv_readonly;
		public bool priv_update;
		public bool priv_delete;
		public bool priv_admin;
		public bool priv_append;

		/// <summary>
		/// Field count stored by open_table, open_snapshot and open_dynaset after checkFieldCount
		/// has looked at the last entry.
		/// </summary>
		public int fcount; // Number of fields in record layout

		/// <summary>
		/// Record length taken from fieldlist as one plus the sum of the field lengths;
		/// open_snapshot and open_dynaset first store the server's own figure and then replace it
		/// with that sum.
		/// </summary>
		public int recsize; // Record length

		/// <summary>
		/// Name returned as the third reply argument of open_snapshot or open_dynaset.
		/// </summary>
		public string basetablename;

		/// <summary>
		/// Size of one packet in bytes; every packet buffer here is allocated one larger so a NUL
		/// terminator still fits after a full packet. MAX_RSI_ARGS likewise sizes pkt_argv with one
		/// spare slot.
		/// </summary>
		public const int MAX_RSI_PKTSIZE = 16384;
		public const int MAX_RSI_ARGS = 128;

		/// <summary>
		/// Packet layout, numbers written as hex digits by itoh: bytes 0-7 hold the length, byte 8
		/// the type character, bytes 9-16 the info number, bytes 17-20 the argument count, and from
		/// byte 21 one 4-digit offset per argument. Each offset points at a 4-digit argument length
		/// followed by the argument bytes.
		/// </summary>
		public const int PKT_TYPE_LEN = 0;

		public const int PKT_TYPE = 8; // Packet Type Field
		public const int PKT_INFO = 9; // Packet Info Field 
		public const int PKT_ARGC = 17; // Number of Packet Arguments 
		public const int PKT_ARGV = 21; // Packet Argument Vector Offset

		/// <summary>
		/// Type codes are single characters stored raw in byte 8; sendpkt and getpkt return the
		/// reply's type, so callers compare their results against these, chiefly PKT_TYPE_OK,
		/// PKT_TYPE_DATA and PKT_TYPE_EOF.
		/// </summary>
		public const char PKT_TYPE_START = 'A';

		public const char PKT_TYPE_STOP = 'B';

		public const char PKT_TYPE_CONNECT = 'C';

		public const char PKT_TYPE_DISCONNECT = 'D';

		public const char PKT_TYPE_ODBC_OPENTABLE = 'E';

		public const char PKT_TYPE_ODBC_CLOSETABLE = 'F';

		public const char PKT_TYPE_ODBC_EXECUTE = 'G';

		public const char PKT_TYPE_DELETEDDATA = 'J';

		public const char PKT_TYPE_ODBC_FETCH = 'P';

		public const char PKT_TYPE_ODBC_COMMAND = 'Q';

		public const char PKT_TYPE_EOF = 'R';

		public const char PKT_TYPE_ABORT = 'S';

		/// <summary>
		/// execute accepts a reply of this type as success, the same as PKT_TYPE_OK.
		/// </summary>
		public const char PKT_TYPE_MIRAGE = 'q';

		public const char PKT_TYPE_DATA = 'T';

		public const char PKT_TYPE_ODBC_ORDERBY = 'U';

		public const char PKT_TYPE_LOGGING = '4';

		public const char PKT_TYPE_ODBC_FIELDLIST = '6';

		public const char PKT_TYPE_ODBC_TABLELIST = '7';

		public const char PKT_TYPE_OK = 'Y';

		public const char PKT_TYPE_NOK = 'N';
		/// <summary>
		/// Marker byte for run-length compression: compresspkt writes it followed by a count and
		/// the repeated byte, and uncompresspkt expands that triple; a single literal byte with
		/// this value is written as a run of one.
		/// </summary>
		public const char REPEATBYTE = '\x0001';
		/// <summary>
		/// One buffer holds both the outgoing request and, after sendpkt with info true, the reply
		/// that overwrites it, so a reply must be read before the next request is built.
		/// </summary>
		protected internal byte[] pkt;
		/// <summary>
		/// Argument strings for the next setup_pkt call; each method overwrites the leading slots
		/// and only some clear the tail afterwards, so only the first argc entries of a call carry
		/// meaning.
		/// </summary>
		protected internal string[] pkt_argv;
		/// <summary>
		/// Scratch space where fetch and find pad each incoming column before put_field_in_recbuf
		/// copies it into the field.
		/// </summary>
		protected internal byte[] columnbuffer;
        /// <summary>
        /// These statics are shared by every instance: the constructor allocates them once, connect
        /// fills the slot of the port it claims, and portmap marks which of the MAX_PORTS slots are
        /// taken.
        /// </summary>
        protected internal static bool port_init = false;
        protected internal static string[] g_servername;
		protected internal static string[] g_nodename;
		protected internal static string[] g_username;
		protected internal static string[] g_password;
		protected internal static string[] g_database;
		protected internal static bool[] portmap = null;
		/// <summary>
		/// Driver per port; getpkt and sendpkt look the driver up here by port number, not through
		/// the tcpip field.
		/// </summary>
		protected internal static AlraviaTcpipDriver[] tcpipTab;
		public const int MAX_PORTS = 100;
        /*
         * Handle to object being used
         */
		private AlraviaTcpipDriver tcpip;
		/// <summary>
		/// Written by connect when it fails and returned by getErrMessage; other methods report
		/// failure only by their return value.
		/// </summary>
		private string errmsg = "";
		public AlraviaMinLibrary lib;
		/// <summary>
		/// Working totals of fieldlist: reset there to 0, 1 and 1, advanced by fieldlist_func for
		/// each described column, and read by open_table and the snapshot and dynaset openers
		/// afterwards.
		/// </summary>
		private int field_argc;
		private int field_pos;
		private int field_reclen;
        public static string productID = "ID";
        /// <summary>
        /// Destination of client logging; may be Console.Out, which logclose and logopen flush but
        /// never close.
        /// </summary>
        private TextWriter logfp = null;
		private bool logging = false;
		private bool encryption = false;
		/// <summary>
		/// Port claimed by the last successful connect on this instance and returned by getPort;
		/// stays -1 until then.
		/// </summary>
		private int port = -1;

		/// <summary>
		/// Create a new AlraviaServerInterface
		/// </summary>
		public AlraviaServerInterface()
		{
			// Per-instance buffers are allocated every time, but the static port tables only on
			// the first construction, so every later instance shares the same slots, drivers and
			// saved credentials.
			lib = new AlraviaMinLibrary();
			pkt = new byte[MAX_RSI_PKTSIZE + 1];
			pkt_argv = new string[MAX_RSI_ARGS + 1];
			columnbuffer = new byte[MAX_RSI_PKTSIZE + 1];

			if (!port_init && portmap == null)
			{
				port_init = true;
				g_servername = new string[MAX_PORTS];
				g_nodename = new string[MAX_PORTS];
				g_username = new string[MAX_PORTS];
				g_password = new string[MAX_PORTS];
				g_database = new string[MAX_PORTS];
				tcpipTab = new AlraviaTcpipDriver[MAX_PORTS];
				portmap = new bool[MAX_PORTS];
				for (int i = 0; i < MAX_PORTS; i++)
				{
					portmap[i] = false;
				}
			}
		}

		/// <summary>
		/// Flushes and closes the client log when the instance is collected; the connection is not
		/// closed here, disconnect does that.
		/// </summary>
		~AlraviaServerInterface()
		{
            logclose();
		}

		/// <summary>
		/// Affects the username and password that connect and connect_server pass through encrypt,
		/// so it must be set before connect to apply to the login.
		/// </summary>
		public virtual void setEncryption(bool b)
		{
			encryption = b;
		}

		// ------------------------ Overall Server Interface ------------------------

		/// <summary>
		/// Connect to a server
		/// 
		/// Returns the port that has been allocated to the connection.
		/// or a negative value to indicate a problem connecting.
		/// 
		/// Actual internal connection will occur when the first packet is sent.
		/// </summary>
		public int connect(string nodename, string username, string password, string database)
		{
			int port, retval, i;
			string servername = "db_net";

			//Ok, find a port for the new connection.
			port = -1;
			// The first free slot in portmap is chosen, but it is marked busy only at the end,
			// after both login packets succeed.
			for (i = 0; i < MAX_PORTS; i++)
			{
				if (portmap[i] == false)
				{
					port = i;
					break;
				}
			}
			if (port < 0)
			{
				errmsg = "Couldn't connect to the server - No ports available";
				return (-1);
			}
			// Empty credentials are rejected before any network work; a null argument throws here
			// instead.
			if (nodename.Length == 0)
			{
				errmsg = "Couldn't connect to the server - No nodename specified";
				return (-1);
			}
			if (username.Length == 0)
			{
				errmsg = "Couldn't connect to the server - No username specified";
				return (-1);
			}
			if (password.Length == 0)
			{
				errmsg = "Couldn't connect to the server - No password specified";
				return (-1);
			}

			//This sets up the driver. However the actual connection is not made
			//until the first send.
			tcpip = new AlraviaTcpipDriver(this);
			// A negative result from open ends the attempt with the driver's own message; no slot
			// has been stored yet.
			retval = tcpip.open(servername, nodename, username, password);

			//Test the connection status
			if (retval < 0)
			{
				errmsg = tcpip.errmsg;
				return (-1);
			}
			// Driver and credentials are stored per port before logging in because sendpkt finds
			// the driver through tcpipTab and connect_server rereads the credentials from these
			// tables.
			tcpipTab[port] = tcpip;
			g_servername[port] = servername;
			g_nodename[port] = nodename;
			g_username[port] = username;
			g_password[port] = password;
			g_database[port] = database;

			//Login as an RDBMS client
			pkt_argv[0] = nodename;
			// START carries six arguments: node, user and password (encrypted when setEncryption
			// turned it on), a literal FALSE, a log file name and productID; logpkt masks argument
			// 2 when dumping this packet type.
			pkt_argv[1] = encrypt(username);
			pkt_argv[2] = encrypt(password);
			pkt_argv[3] = "FALSE";
			pkt_argv[4] = "net.log";
            pkt_argv[5] = productID;

			setup_pkt(pkt, PKT_TYPE_START, 0, 6, pkt_argv);
			retval = sendpkt(port, pkt, true);

			// On refusal the reply's info number is turned into text by getErrCode; for example -2
			// becomes the invalid username or password message.
			if (retval != PKT_TYPE_OK)
			{
				errmsg = "Couldn't connect to the server - " + getErrCode(getpkt_info(pkt));
				tcpipTab[port].close();
				portmap[port] = false;
				port = -1;
				return (-1);
			}

			// After START succeeds, CONNECT opens the named database; if that fails disconnect
			// tears the session down, which also frees the slot.
			retval = connect_server(port);
			if (retval < 0)
			{
				disconnect(port);
				return (-1);
			}
			portmap[port] = true;
			this.port = port;
			return (port);
		}

		public int getPort()
		{
			return port;
		}

		/// <summary>
		/// Maps the negative info codes of a refused START to messages; codes not listed, such as
		/// -14 or any positive value, come back as the plain number.
		/// </summary>
		public string getErrCode(int code)
		{
			if (code == -1) return "Server connection request refused";
			else if (code == -2) return "Invalid username or password specified for the server";
			else if (code == -3) return "Invalid license authorization code on the server";
			else if (code == -4) return "License has expired on the server";
			else if (code == -5) return "Host name and license server names do not match";
			else if (code == -6) return "Remote connection request not licensed on the server";
			else if (code == -7) return "Cannot find the license file on the server";
			else if (code == -8) return "Cannot open the license file on the server";
			else if (code == -9) return "Server connection refused as access was denied";
			else if (code == -10) return "Invalid option string in the license file on the server";
			else if (code == -11) return "The server is not licenced";
			else if (code == -12) return "The server has more CPUs than are licenced";
			else if (code == -13) return "Incorrect product code on the server";
			else if (code == -15) return "The server license user limit is exceeded";
			else if (code == -16) return "The server has a configuration error";
			else if (code == -17) return "The application specified is unknown to the server";
            else return code.ToString();
		}

		/// <summary>
		/// Return the last reported error message.
		/// 
		/// Returns the last error message or a null string.
		/// </summary>
		public string getErrMessage()
		{
			return errmsg;
		}

		/// <summary>
		/// Fills f from two kinds of server command: one TABLECONSTRAINTS request for the table,
		/// then one FIELDCONSTRAINTS request per field numbered 0 to f.nfields - 1. The first
		/// failed reply returns -1 and leaves whatever was already stored in f.
		/// </summary>
		public int getDictionaryInformation(int port, AlraviaFieldInfoDef f, int table_id)
		{
			int i, j, argc, len;
			byte[] buffer = new byte[4096];
			//Get table constraints 
			pkt_argv[0] = "TABLECONSTRAINTS";
			pkt_argv[1] = table_id.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			int retval = sendpkt(port, pkt, true);
			if (retval != PKT_TYPE_OK)
			{
				return (-1);
			}
			argc = getpkt_argc(pkt);
			for (j = 0; j < argc; j++)
			{
				getpkt_arg(pkt, j, buffer);
				// Each argument has the form Name:value and is split at its first colon, so a
				// value may itself contain colons; an argument without a colon keeps its whole
				// text as the name and an empty value.
				string str1 = AlraviaSupportClass.ConvertToString(buffer, 0, 0, (len = AlraviaMinLibrary.strlen(buffer)));
				string str2 = "";
				for (int k = 0; k < len; k++)
				{
					if (str1[k] == ':')
					{
						str2 = str1.Substring(k + 1);
						str1 = str1.Substring(0, k);
						break;
					}
				}
				// Names compare case-insensitively and unknown ones are ignored; for example
				// UPDATETRIGGER:audit() stores audit() in f.triggers.Update, and a repeated name
				// overwrites the earlier value.
				if (str1.ToUpper().Equals("UpdateTrigger".ToUpper()))
				{
					f.triggers.Update = str2;
				}
				else if (str1.ToUpper().Equals("DeleteTrigger".ToUpper()))
				{
					f.triggers.Delete = str2;
				}
				else if (str1.ToUpper().Equals("InsertTrigger".ToUpper()))
				{
					f.triggers.Append = str2;
				}
				else if (str1.ToUpper().Equals("RollbackTrigger".ToUpper()))
				{
					f.triggers.Rollback = str2;
				}
				else if (str1.ToUpper().Equals("OpenTrigger".ToUpper()))
				{
					f.triggers.Open = str2;
				}
				else if (str1.ToUpper().Equals("CloseTrigger".ToUpper()))
				{
					f.triggers.Close = str2;
				}
				else if (str1.ToUpper().Equals("Security.ReadConstraint".ToUpper()))
				{
					f.security.ReadOnly = str2;
				}
				else if (str1.ToUpper().Equals("Security.UpdateConstraint".ToUpper()))
				{
					f.security.Update = str2;
				}
				else if (str1.ToUpper().Equals("Security.InsertConstraint".ToUpper()))
				{
					f.security.Append = str2;
				}
				else if (str1.ToUpper().Equals("Security.DeleteConstraint".ToUpper()))
				{
					f.security.Delete = str2;
				}
				else if (str1.ToUpper().Equals("Security.SelectConstraint".ToUpper()))
				{
					f.security.Copy = str2;
				}
				else if (str1.ToUpper().Equals("Security.AlterConstraint".ToUpper()))
				{
					f.security.Admin = str2;
				}
			}
			// The field number goes to the server as decimal text and indexes f.index, f.indexKey,
			// f.dictionary and f.protection directly, so those arrays must hold at least f.nfields
			// entries.
			for (i = 0; i < f.nfields; i++)
			{
				//Get field constraints 
				pkt_argv[0] = "FIELDCONSTRAINTS";
				pkt_argv[1] = table_id.ToString();
				pkt_argv[2] = i.ToString();
				setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
				retval = sendpkt(port, pkt, true);
				if (retval != PKT_TYPE_OK)
				{
					return (-1);
				}
				argc = getpkt_argc(pkt);
				for (j = 0; j < argc; j++)
				{
					getpkt_arg(pkt, j, buffer);
					string str2 = "";
					string str1 = AlraviaSupportClass.ConvertToString(buffer, 0, 0, (len = AlraviaMinLibrary.strlen(buffer)));
					for (int k = 0; k < len; k++)
					{
						if (str1[k] == ':')
						{
							str2 = str1.Substring(k + 1);
							str1 = str1.Substring(0, k);
							break;
						}
					}
					// Index is the only name that sets two members: the flag marks the field as
					// indexed and the value goes to indexKey.
					if (str1.ToUpper().Equals("Index".ToUpper()))
					{
						f.index[i] = true;
						f.indexKey[i] = str2;
					}
					else if (str1.ToUpper().Equals("Unique".ToUpper()))
					{
						f.dictionary[i].Unique = str2;
					}
					else if (str1.ToUpper().Equals("Picture".ToUpper()))
					{
						f.dictionary[i].Picture = str2;
					}
					else if (str1.ToUpper().Equals("Validation".ToUpper()))
					{
						f.dictionary[i].Validation = str2;
					}
					else if (str1.ToUpper().Equals("Error".ToUpper()))
					{
						f.dictionary[i].Error = str2;
					}
					else if (str1.ToUpper().Equals("Choices".ToUpper()))
					{
						f.dictionary[i].Choices = str2;
					}
					else if (str1.ToUpper().Equals("Range".ToUpper()))
					{
						f.dictionary[i].Range = str2;
					}
					else if (str1.ToUpper().Equals("Help".ToUpper()))
					{
						f.dictionary[i].Help = str2;
					}
					else if (str1.ToUpper().Equals("Calculated".ToUpper()))
					{
						f.dictionary[i].Calculated = str2;
					}
					else if (str1.ToUpper().Equals("Default".ToUpper()))
					{
						f.dictionary[i].Default = str2;
					}
					else if (str1.ToUpper().Equals("Recalculate".ToUpper()))
					{
						f.dictionary[i].Recalculate = str2;
					}
					else if (str1.ToUpper().Equals("MustEnter".ToUpper()))
					{
						f.dictionary[i].MustEnter = str2;
					}
					else if (str1.ToUpper().Equals("When".ToUpper()))
					{
						f.dictionary[i].When = str2;
					}
					else if (str1.ToUpper().Equals("Control".ToUpper()))
					{
						f.dictionary[i].Control = str2;
					}
					else if (str1.ToUpper().Equals("Protection.ReadConstraint".ToUpper()))
					{
						f.protection[i].ReadOnly = str2;
					}
					else if (str1.ToUpper().Equals("Protection.UpdateConstraint".ToUpper()))
					{
						f.protection[i].Update = str2;
					}
					else if (str1.ToUpper().Equals("Protection.HiddenConstraint".ToUpper()))
					{
						f.protection[i].Hidden = str2;
					}
				}
			}
			return (0);
		}

		/// <summary>
		/// Disconnect from a server.
		/// 
		/// Returns 0 when disconnected.
		/// </summary>
		public int disconnect(int port)
		{
			// DISCONNECT waits for a reply whose type is ignored; STOP is then sent without
			// waiting, the driver closed and the slot freed, so the result is 0 even when the
			// server did not answer.
			disconnect_server(port);
			setup_pkt(pkt, PKT_TYPE_STOP, 0, 0, pkt_argv);
			sendpkt(port, pkt, false);
			/* Just close the connection explicitly */
			tcpipTab[port].close();
			portmap[port] = false;
			return (0);
		}

		// ------------------------ Client-Side Logging ------------------------


		/// <summary>
		/// Sets whether or not the client side messages should be logged.
		/// </summary>
		public void setClientLogging(bool newLogging, string newLogfile)
		{
			// A file is opened only when logging is turned on and no stream is open yet; an open
			// stream is kept even if newLogfile names another file, and turning logging off leaves
			// the stream open.
			logging = newLogging;
			if (logging && logfp == null)
			{
				logopen(newLogfile);
			}
		}

		/// <summary>
		/// Sets whether or not the client side messages should be logged
		/// and sets the logfile to the specified stream..
		/// </summary>
		public void setClientLogging(bool newLogging, StreamWriter ps)
		{
			// A different stream causes the old one to be flushed and closed first, which also
			// clears logging; the flag and the given stream are then set as passed.
			if (logfp != ps)
			{
				logclose();
			}
			logging = newLogging;
			logfp = ps;
		}


		/// <summary>
		/// Closes any existing logfile and opens a new logfile.
		/// Silently fails to open the logfile.
		/// </summary>
		public void logopen(string logfile)
		{
			// The previous stream is flushed and closed with errors ignored, except Console.Out,
			// which is only flushed.
			if (logfp != null)
			{
                try
                {
                    logfp.Flush(); 
                }
                catch
                {  
                    //Ignored
                } 
                try { 
                   if (logfp != System.Console.Out)
                   {
				      logfp.Close(); 
                   }
                }
                catch
                { 
                    //Ignored
                } 
			}
			// The name system.out, in any letter case, selects the console instead of a file.
			if (logfile.ToUpper().Equals("system.out".ToUpper()))
			{
				logfp = System.Console.Out;
				logging = true;
				return ;
			}
			try
			{
				// FileMode.Create truncates an existing file of that name.
				logfp = new StreamWriter(new FileStream(logfile, FileMode.Create));
				logging = true;
			}
			catch (Exception e)
			{
				// If the file cannot be created the stack trace goes to the console and the
				// console becomes the log, without changing the logging flag.
				System.Console.Out.WriteLine(e.StackTrace);
				logfp = System.Console.Out;
			}
		}


		/// <summary>
		/// Closes the logfile removing resources.
		/// </summary>
		public void logclose()
		{
			// Also clears logging, so logmsg and the packet dumps in getpkt and sendpkt stop until
			// logging is set again.
			if (logfp != null)
			{
                try { 
				logfp.Flush(); 
                } catch {
					/* Ignore */ 
				} 
                try { 
                   if (logfp != System.Console.Out)
                   {
				      logfp.Close(); 
                   }
				} catch {
					/* Ignore */ 
				} 
			}
			logfp = null;
			logging = false;
		}


		/// <summary>
		/// Writes only the three header lines, because logpkt stops after them when given no
		/// packet.
		/// </summary>
		public void logmsg(string msgident, string msg)
		{ 
			if (!logging)
			{ 
				return ; 
			} 
			logpkt(null, msgident, msg);
		}

		/// <summary>
		/// Expands a compressed wire packet of len bytes into a fresh buffer before dumping it,
		/// since logpkt reads the uncompressed layout.
		/// </summary>
		private void ulogpkt(byte[] cpkt, string msgident, string msg, int len)
		{
			byte[] upkt = new byte[MAX_RSI_PKTSIZE + 1];

			uncompresspkt(cpkt, upkt, len);
			logpkt(upkt, msgident, msg);
		}


		/// <summary>
		/// Does not test the logging flag itself; callers check it, and only a missing stream stops
		/// the dump here.
		/// </summary>
		private void logpkt(byte[] pkt, string msgident, string msg)
		{
			if (logfp == null)
			{
				return ;
			}

			byte[] buffer = new byte[MAX_RSI_PKTSIZE + 1];
			string pkt_type_str;
			int i;
			int j;
			int pkt_type;
			int pkt_argc;
			bool unknownPacket;

			System.DateTime time = System.DateTime.Now;

			string logline = "RSI: **** " + msg + " ****";
			logfp.WriteLine(logline);

			logline = "     ident        = " + msgident;
			logfp.WriteLine(logline);

			// The "r" pattern writes the time in RFC 1123 form.
			logline = "     time         = " + time.ToString("r");
			logfp.WriteLine(logline);

			if (pkt == null)
			{
                try
                {
                    logfp.Flush();
                }
                catch
                {
                }
				return ;
			}

			pkt_type = getpkt_type(pkt);
			unknownPacket = false;

			switch (pkt_type)
			{

				case PKT_TYPE_START:  
					pkt_type_str = "PKT_TYPE_START";
					break;

				case PKT_TYPE_STOP:  
					pkt_type_str = "PKT_TYPE_STOP";
					break;

				case PKT_TYPE_CONNECT:  
					pkt_type_str = "PKT_TYPE_CONNECT";
					break;

				case PKT_TYPE_DISCONNECT:  
					pkt_type_str = "PKT_TYPE_DISCONNECT";
					break;

				case PKT_TYPE_ODBC_EXECUTE:  
					pkt_type_str = "PKT_TYPE_ODBC_EXECUTE";
					break;

				case PKT_TYPE_ODBC_ORDERBY:  
					pkt_type_str = "PKT_TYPE_ODBC_ORDERBY";
					break;

				case PKT_TYPE_ODBC_OPENTABLE:  
					pkt_type_str = "PKT_TYPE_ODBC_OPENTABLE";
					break;

				case PKT_TYPE_ODBC_CLOSETABLE:  
					pkt_type_str = "PKT_TYPE_ODBC_CLOSETABLE";
					break;

				case PKT_TYPE_DELETEDDATA:  
					pkt_type_str = "PKT_TYPE_DELETEDDATA";
					break;

				case PKT_TYPE_ODBC_FETCH:  
					pkt_type_str = "PKT_TYPE_ODBC_FETCH";
					break;

				case PKT_TYPE_ODBC_COMMAND:  
					pkt_type_str = "PKT_TYPE_ODBC_COMMAND";
					break;

				case PKT_TYPE_OK:  
					pkt_type_str = "PKT_TYPE_OK";
					break;

				case PKT_TYPE_NOK:  
					pkt_type_str = "PKT_TYPE_NOK";
					break;

				case PKT_TYPE_EOF:  
					pkt_type_str = "PKT_TYPE_EOF";
					break;

				case PKT_TYPE_DATA:  
					pkt_type_str = "PKT_TYPE_DATA";
					break;

				case PKT_TYPE_ODBC_FIELDLIST:  
					pkt_type_str = "PKT_TYPE_ODBC_FIELDLIST";
					break;

				case PKT_TYPE_ODBC_TABLELIST:  
					pkt_type_str = "PKT_TYPE_ODBC_TABLELIST";
					break;

				case PKT_TYPE_LOGGING:  
					pkt_type_str = "PKT_TYPE_LOGGING";
					break;

				case PKT_TYPE_ABORT:  
					pkt_type_str = "PKT_TYPE_ABORT";
					break;

				case PKT_TYPE_MIRAGE:  
					pkt_type_str = "PKT_TYPE_MIRAGE";
					break;

				default:  
					pkt_type_str = "<unknown packet type " + pkt_type.ToString() + ">";
					unknownPacket = true;
					break;

			}
			logline = "     pkt_type     = " + pkt_type_str;
			logfp.WriteLine(logline);

			logline = "     pkt_info     = " + getpkt_info(pkt);
			logfp.WriteLine(logline);

			logline = "     pkt_len      = " + getpkt_len(pkt);
			logfp.WriteLine(logline);

			// pkt_size is the strlen of the packet, which for a packet built by setup_pkt is the
			// figure sendpkt writes into the length field.
			logline = "     pkt_size     = " + AlraviaMinLibrary.strlen(pkt);
			logfp.WriteLine(logline);

			pkt_argc = getpkt_argc(pkt);

			logline = "     pkt_argc     = " + pkt_argc;
			logfp.WriteLine(logline);

			// For unknown and ABORT packets the dump ends after the header fields, without reading
			// any arguments.
			if (unknownPacket || pkt_type == PKT_TYPE_ABORT)
			{
                try
                {
                    logfp.Flush();
                }
                catch
                {
                }
				return ;

			}

			for (j = 0; j < pkt_argc; j++)
			{
				i = getpkt_arg(pkt, j, buffer);
				if (i < 0)
				{
					break;
				}

				// Argument 2 of START and CONNECT holds the password in both connect and
				// connect_server, so it is replaced with asterisks before being written.
				if (pkt_type == PKT_TYPE_START || pkt_type == PKT_TYPE_CONNECT)
				{
					if (j == 2)
					{
						AlraviaMinLibrary.strcpy(buffer, "******");
					}
				}

				logline = "     pkt_argv[" + j + "]  = " + AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
				logfp.WriteLine(logline);
			}

            try
            {
                logfp.Flush();
            }
            catch
            {
            }
		}
		// ------------------------ RDBMS Server Interface ------------------------

		/// <summary>
		/// Return the last reported error message from the Connection to the server
		/// 
		/// Returns the last error message or a null string.
		/// </summary>
		public string connectErrorMessage()
		{
			// Reads the driver created by this instance's last connect, so before any connect
			// tcpip is still null.
			return tcpip.errmsg;
		}

		/// <summary>
		/// Find files matching a server-side fileglob pattern.
		/// 
		/// Returns a the number of filenames in the list.
		/// </summary>
		public int findFiles(int port, string pattern, string[] filelist)
		{
			// Sends a TABLELIST request without waiting for OK, then reads packets one after
			// another, adding each argument of each DATA packet as a filename, until a packet of
			// another type arrives. filelist needs one slot beyond the last name, because an empty
			// string is stored there as an end marker; the count returned excludes it.
			int status, file_no;
			byte[] filename = new byte[1024];

			/* Send the FINDFILES request */
			pkt_argv[0] = pattern;
			setup_pkt(pkt, PKT_TYPE_ODBC_TABLELIST, 0, 1, pkt_argv);
			status = sendpkt(port, pkt, false);
			file_no = 0;

			/* Read back the file names returned. This could be
			spread over many packets. */
			while (true)
			{
				status = getpkt(port, pkt);
				if (status != PKT_TYPE_DATA)
				{
					break;
				}

				if (status == PKT_TYPE_DATA)
				{
					int args = getpkt_argc(pkt);
					int i;
					for (i = 0; i < args; i++)
					{
						getpkt_arg(pkt, i, filename);
						filelist[file_no++] = AlraviaSupportClass.ConvertToString(filename, 0, 0, AlraviaMinLibrary.strlen(filename));
					}
				}
			}

			filelist[file_no] = "";
			return file_no;
		}

		/// <summary>
		/// Evaluate a string expression on the server.
		/// 
		/// Returns the string, or a null if evaluation failed
		/// </summary>
		public string evaluateCharacter(int port, string expression)
		{
			// Returns null both when the request fails and when the result has another type, such
			// as a number.
			AlraviaVariable v = new AlraviaVariable();

			int status = evaluate(port, expression, v);
			if (status != 0 || v.dataType != 'C')
			{
				return null;
			}

			return v.characterValue;
		}

		/// <summary>
		/// Evaluate a double expression on the server.
		/// 
		/// Returns the double, or a -1 if evaluation failed or the expression did not evaluate to
		/// a number.
		/// </summary>
		public double evaluateNumeric(int port, string expression)
		{
			// A genuine result of -1 looks the same as failure here; evaluate returns the status
			// separately.
			AlraviaVariable v = new AlraviaVariable();
			int status = evaluate(port, expression, v);
			if (status != 0 || v.dataType != 'N')
			{
				return -1;
			}

			return v.numericValue;
		}

		/// <summary>
		/// Evaluate a logical expression on the server.
		/// 
		/// Returns the logical, or false if evaluation failed or the expression did not evaluate to
		/// a logical
		/// </summary>
		public bool evaluateLogical(int port, string expression)
		{
			AlraviaVariable v = new AlraviaVariable();
			int status = evaluate(port, expression, v);
			if (status != 0 || v.dataType != 'L')
			{

				return false;
			}

			return v.logicalValue;
		}

		/// <summary>
		/// Evaluate a date expression on the server.
		/// 
		/// Returns the date, or the nulldate if evaluation failed or the expression did not 
		/// evaluate to a date
		/// </summary>
		public System.DateTime evaluateDate(int port, string expression)
		{
			// NULLDATE covers both failure and a blank date reply, since getVariable maps an empty
			// date value to it too.
			AlraviaVariable v = new AlraviaVariable();
			int status = evaluate(port, expression, v);
			if (status != 0 || v.dataType != 'D')
			{
				return AlraviaMinLibrary.NULLDATE;
			}

			return v.dateValue;
		}

		/// <summary>
		/// Execute a statement on the server.
		/// 
		/// Returns -1 if the execute failed.
		/// </summary>
		public int execute(int port, string command)
		{
			// Any reply type other than OK or MIRAGE, or a failed write, returns -1.
			pkt_argv[0] = command;
			setup_pkt(pkt, PKT_TYPE_ODBC_EXECUTE, 0, 1, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status == PKT_TYPE_OK || status == PKT_TYPE_MIRAGE)
			{
				return 0;
			}

			return -1;
		}

		/// <summary>
		/// Sets the specified Memory variable to the passed in value
		/// </summary>
		public int setMemoryVariable(int port, string memvarname, AlraviaVariable rv)
		{
			// The value travels as a type letter, a colon and the text, for example N:12.5, L:True
			// or C:abc; dates use the RFC 1123 "r" pattern. Types other than N, L, C and D return
			// -1 before anything is sent.
			string varAndValue;
			if (rv.dataType == 'N')
			{
				varAndValue = "N:" + rv.numericValue;
			}
			else if (rv.dataType == 'L')
			{
				varAndValue = "L:" + rv.logicalValue;
			}
			else if (rv.dataType == 'C')
			{
				varAndValue = "C:" + rv.characterValue;
			}
			else if (rv.dataType == 'D')
			{
				varAndValue = "D:" + rv.dateValue.ToString("r");
			}
			else
			{
				return -1;
			}
			//Setup the command packet
			pkt_argv[0] = "SETMEMORYVARIABLE";
			pkt_argv[1] = memvarname;
			pkt_argv[2] = varAndValue;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			//send it
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Creates an instance of the specified class on the server and returns a corresponding
		/// object instance id on the server.
		/// </summary>
		/// 
		public int createObject(int port, string classname)
		{
			// The server replies with the new object's id as decimal text in argument 0; every
			// failure returns 0, so a zero id is never a success.
			byte[] objectId;
			objectId = new byte[80];
            //Setup the command packet
            pkt_argv[0] = "CREATEOBJECT";
			pkt_argv[1] = classname;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			//send it
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return 0;
			}
			status = getpkt_arg(pkt, 0, objectId);
			if (status == -1)
			{
				return 0;
			}
			return AlraviaMinLibrary.atoi(objectId);
		}
		/// <summary>
		/// Releases the specified object instance on the server
		/// </summary>
		public int releaseObject(int port, int objectId)
		{
			//Setup the command packet
			pkt_argv[0] = "RELEASEOBJECT";
			pkt_argv[1] = objectId.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			//send it
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			return 0;
		}


		/// <summary>
		/// Set a property value in an object in the server.
		/// </summary>
		public int setProperty(int port, int objectId, string propname, AlraviaVariable rv)
		{
			// Uses the same type-letter encoding as setMemoryVariable and the same -1 for an
			// unsupported type, sent together with the object id and property name.
			string varAndValue;
			if (rv.dataType == 'N')
			{
				varAndValue = "N:" + rv.numericValue;
			}
			else if (rv.dataType == 'L')
			{
				varAndValue = "L:" + rv.logicalValue;
			}
			else if (rv.dataType == 'C')
			{
				varAndValue = "C:" + rv.characterValue;
			}
			else if (rv.dataType == 'D')
			{
				varAndValue = "D:" + rv.dateValue.ToString("r");
			}
			else
			{
				return -1;
			}

			//Setup the packet
			pkt_argv[0] = "SETPROPERTY";
			pkt_argv[1] = objectId.ToString();
			pkt_argv[2] = propname;
			pkt_argv[3] = varAndValue;
			//send packet
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 4, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Evaluates an expression on the server into rv.
		/// </summary>
		public int evaluate(int port, string expression, AlraviaVariable rv)
		{
			// Only builds the EVALUATE packet; getVariable sends it and decodes the reply into rv.
			pkt_argv[0] = "EVALUATE";
			pkt_argv[1] = expression;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			return getVariable(port, rv);
		}

		/// <summary>
		/// Gets a property value of an object in the server into rv.
		/// </summary>
		public int getProperty(int port, int objectId, string propname, AlraviaVariable rv)
		{
			pkt_argv[0] = "GETPROPERTY";
			pkt_argv[1] = objectId.ToString();
			pkt_argv[2] = propname;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			return getVariable(port, rv);
		}

		/// <summary>
		/// Calls a method of an object in the server; its result goes into rv.
		/// </summary>
		public int callMethod(int port, int objectId, string methodname, int argc, string[] args, AlraviaVariable rv)
		{
			// Method arguments follow the four fixed slots, so with pkt_argv sized MAX_RSI_ARGS +
			// 1 = 129, argc can be at most 125; args must hold at least argc strings.
			pkt_argv[0] = "CALLMETHOD";
			pkt_argv[1] = objectId.ToString();
			pkt_argv[2] = methodname;
			pkt_argv[3] = argc.ToString();
			for (int i = 0; i < argc; i++)
			{
				pkt_argv[4 + i] = args[i];
			}
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 4 + argc, pkt_argv);
			return getVariable(port, rv);
		}

		/// <summary>
		/// Sends the command packet and reads the value of its OK reply, in the form
		/// that setMemoryVariable sends ("N:12.5", "L:True", "C:text", "D:" and an RFC 1123 date).
		/// </summary>
		private int getVariable(int port, AlraviaVariable rv)
		{
			// Argument 0 is read even after a failed send, but the status check below rejects it
			// then; a reply without argument 0 gives null and also returns -1, as does a value
			// lacking a type letter and colon.
			int status = sendpkt(port, pkt, true);
			string value = getpkt_argument(pkt, 0);
			if (status != PKT_TYPE_OK || value == null || value.Length < 2 || value[1] != ':')
			{
				return -1;
			}
			char type = value[0];
			value = value.Substring(2);
			System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
			try
			{
				if (type == 'N')
				{
					// Parsing uses the invariant culture, so a dot is the decimal separator.
					// Example: N:12.50 gives 12.5, decimals 5 - 2 - 1 = 2 from the point at index
					// 2, and width 10, since width never drops below 10.
					rv.numericValue = Double.Parse(value, invariant);
					int point = value.IndexOf('.');
					rv.decimals = point < 0 ? 0 : value.Length - point - 1;
					rv.width = Math.Max(value.Length, 10);
				}
				else if (type == 'L')
				{
					// Any letter case of TRUE gives true; any other text gives false rather than
					// an error.
					rv.logicalValue = value.ToUpper().Equals("TRUE");
				}
				else if (type == 'C')
				{
					rv.characterValue = value;
					rv.width = value.Length;
				}
				else if (type == 'D')
				{
					// A blank date becomes NULLDATE; other text must match the "r" pattern
					// exactly, or the FormatException handler returns -1.
					rv.dateValue = value.Trim().Length == 0 ? AlraviaMinLibrary.NULLDATE : DateTime.ParseExact(value, "r", invariant);
				}
				else
				{
					return -1;
				}
			}
			catch (FormatException)
			{
				return -1;
			}
			// dataType is set only after a successful decode, so callers such as evaluateNumeric
			// can test it; on failure rv keeps its previous type.
			rv.dataType = type;
			return 0;
		}



		/// <summary>
		/// Opens a text file on the server.
		/// </summary>
		/// 
		public int openTextFile(int port, string filename, string filemode)
		{
			// The handle comes back as decimal text in argument 0 and is parsed with atoi; -1
			// means the request or the reply failed.
			byte[] file_handle;
			file_handle = new byte[80];
			pkt_argv[0] = "OPENTEXTFILE";
			pkt_argv[1] = filename;
			pkt_argv[2] = filemode;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			status = getpkt_arg(pkt, 0, file_handle);
			if (status < 0)
			{
				return - 1;
			}
			int handle = AlraviaMinLibrary.atoi(file_handle);

			return handle;
		}

		/// <summary>
		/// Reads a text line from a text file on the server.
		/// </summary>
		/// 
		public string readTextFile(int port, int handle, int maxlen)
		{
			int status;


			string linebuf = "";
			// The buffer leaves 512 bytes beyond maxlen plus the terminator, and a reply argument
			// that does not fit makes getpkt_arg fail and the method return null. Example: maxlen
			// 100 gives a 613-byte buffer, so replies up to 612 bytes are accepted.
			byte[] buffer = new byte[(maxlen + 1) + 512];
			//
			pkt_argv[0] = "READTEXTFILE";
			pkt_argv[1] = handle.ToString();
			pkt_argv[2] = maxlen.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return null;
			}

			status = getpkt_arg(pkt, 0, buffer);
			if (status < 0)
			{
				return null;
			}
			/* Convert byte encoded buffer back to character buffer */
			/* for viewing and length calculation. */
			linebuf = AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));

			// null means failure, while an empty line comes back as an empty string.
			return linebuf;
		}

		/// <summary>
		/// Reads a text line from a text file on the server.
		/// </summary>
		/// 
		public string readTextFile(int port, int handle)
		{
			int status;


			string linebuf = "";
			// Without maxlen the server chooses the length; a reply of 4096 bytes or more fails
			// and gives null.
			byte[] buffer = new byte[4096];
			//
			pkt_argv[0] = "READTEXTFILE";
			pkt_argv[1] = handle.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return null;
			}

			status = getpkt_arg(pkt, 0, buffer);
			if (status < 0)
			{
				return null;
			}
			/* Convert byte encoded buffer back to character buffer */
			/* for viewing and length calculation. */
			linebuf = AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));

			return linebuf;
		}


		/// <summary>
		/// Write a line to a text file on the server.
		/// </summary>
		/// 
		public int writeTextFile(int port, int handle, string textline)
		{
			// The line goes as one argument, and setup_pkt keeps only the low byte of each
			// character.
			pkt_argv[0] = "WRITETEXTFILE";
			pkt_argv[1] = handle.ToString();
			pkt_argv[2] = textline;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Close a text file on the server.
		/// </summary>
		/// 
		public int closeTextFile(int port, int handle)
		{
			pkt_argv[0] = "CLOSETEXTFILE";
			pkt_argv[1] = handle.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}


			return 0;
		}



		/// <summary>
		/// Opens a binary file on the server.
		/// </summary>
		/// 
		public int openBinaryFile(int port, string filename, string filemode)
		{
			byte[] file_handle;
			file_handle = new byte[80];

			// Mode WRITE in any letter case sends CREATEBINARYFILE and every other mode
			// OPENBINARYFILE; the mode text is passed along in both cases.
			if (filemode.ToUpper().Equals("WRITE".ToUpper()) == true)
			{
				pkt_argv[0] = "CREATEBINARYFILE";
			}
			else
			{
				pkt_argv[0] = "OPENBINARYFILE";
			}

			pkt_argv[1] = filename;
			pkt_argv[2] = filemode;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			status = getpkt_arg(pkt, 0, file_handle);
			if (status < 0)
			{
				return -1;
			}
			int handle = AlraviaMinLibrary.atoi(file_handle);

			return handle;
		}

		/// <summary>
		/// Reads a binary buffer from a binary file on the server.
		/// </summary>
		/// 
		public int readBinaryFile(int port, int handle, byte[] binbuffer, int len)
		{
			int status;
			// The server returns the bytes as hex text, two digits per byte, so the buffer holds 2
			// * len digits plus a terminator, and a longer reply fails in getpkt_arg.
			byte[] buffer = new byte[len * 2 + 1];
			byte[] wrkbuf = new byte[3];

			pkt_argv[0] = "READBINARYFILE";
			pkt_argv[1] = handle.ToString();
			pkt_argv[2] = len.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}

			status = getpkt_arg(pkt, 0, buffer);
			if (status < 0)
			{
				return -1;
			}
			// The byte count comes from the number of digits received, so it can be below the
			// requested len, and an odd last digit is dropped. Example: reply 0AFF gives len 2 and
			// the bytes 0x0A and 0xFF.
			len = AlraviaMinLibrary.strlen(buffer, 0) / 2;
			if (len > binbuffer.Length)
			{
				return -1;
			}
			int outpos = 0;
			int pos;
			int x;

			// Each digit pair is copied to a three-byte work buffer with a terminator so htoi
			// reads only those two digits.
			for (pos = 0; pos < len * 2; pos += 2)
			{
				wrkbuf[0] = buffer[pos];
				wrkbuf[1] = buffer[pos + 1];
				wrkbuf[2] = 0;
				x = AlraviaMinLibrary.htoi(wrkbuf);
				binbuffer[outpos++] = (byte) (x & 255);
			}
			return len;
		}

		//lseek

		public int lseekBinaryFile(int port, int handle, long pos)
		{

			//Setup the command packet
			pkt_argv[0] = "LSEEKBINARYFILE";
			// The position goes as decimal text; the reply is checked only for OK.
			pkt_argv[1] = handle.ToString();
			pkt_argv[2] = pos.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			//send it
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}


		/// <summary>
		/// Writes a binary buffer onto a binary file on the server.
		/// </summary>
		/// 
		public int writeBinaryFile(int port, int handle, byte[] binbuffer, int len)
		{
			int status;
			int i;
			byte[] buf;
			// A packet holds the hex of a quarter of its size at most, so a longer buffer goes
			// in parts.
			if (len > MAX_RSI_PKTSIZE / 4)
			{
				// Worked example: len 10000 is sent as recursive calls of 4096, 4096 and 1808
				// bytes, each then taking the single-packet path below. The first failing part
				// returns -1, with the earlier parts already written.
				byte[] part = new byte[MAX_RSI_PKTSIZE / 4];
				for (int pos = 0; pos < len; pos += part.Length)
				{
					int n = Math.Min(part.Length, len - pos);
					Array.Copy(binbuffer, pos, part, 0, n);
					if (writeBinaryFile(port, handle, part, n) < 0)
					{
						return -1;
					}
				}
				return 0;
			}
			// Each byte is masked to 0-255 and written as two hex digits, so hexbuf is exactly
			// twice len.
			byte[] hexbuf = new byte[len * 2];
			int byte_val;
			int hexbuf_pos = 0;

			buf = new byte[80];

			for (i = 0; i < len; i++)
			{
				byte_val = binbuffer[i];
				AlraviaMinLibrary.itoh(byte_val & 255, 2, buf);
				AlraviaMinLibrary.memcpy(hexbuf, hexbuf_pos, buf, 0, 2);
				hexbuf_pos += 2;
			}

			pkt_argv[0] = "WRITEBINARYFILE";
			pkt_argv[1] = handle.ToString();
			// The byte count is sent beside the hex text, which is twice as long.
			pkt_argv[2] = len.ToString();
			pkt_argv[3] = AlraviaSupportClass.ConvertToString(hexbuf, 0, 0, len * 2);
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 4, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			return 0;
		}



		/// <summary>
		/// Close a binary file on the server.
		/// </summary>
		/// 
		public int closeBinaryFile(int port, int handle)
		{
			pkt_argv[0] = "CLOSEBINARYFILE";
			pkt_argv[1] = handle.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			return 0;
		}


		/// <summary>
		/// Opens a binary memo field.
		/// </summary>
		/// 
		public int openField(int port, string fieldname, string filemode)
		{
			byte[] file_handle;
			file_handle = new byte[80];

			// Same command choice as openBinaryFile, using the field commands.
			if (filemode.ToUpper().Equals("WRITE".ToUpper()) == true)
			{
				pkt_argv[0] = "CREATEBINARYFIELD";
			}
			else
			{
				pkt_argv[0] = "OPENBINARYFIELD";
			}

			pkt_argv[1] = fieldname;
			pkt_argv[2] = filemode;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			status = getpkt_arg(pkt, 0, file_handle);
			if (status < 0)
			{
				return -1;
			}
			int handle = AlraviaMinLibrary.atoi(file_handle);

			return handle;
		}

		/// <summary>
		/// Reads a binary buffer from a memo field on the server.
		/// </summary>
		/// 
		public int readField(int port, int handle, byte[] binbuffer, int len)
		{
			int status;
			byte[] buffer = new byte[len * 2 + 1];
			byte[] wrkbuf = new byte[3];

			pkt_argv[0] = "READBINARYFIELD";
			pkt_argv[1] = handle.ToString();
			pkt_argv[2] = len.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			// Unlike readBinaryFile, this reply states the byte count in argument 1; it is read
			// first and checked against both the hex buffer and binbuffer before argument 0, the
			// hex data, is read into the same buffer.
			status = getpkt_arg(pkt, 1, buffer);
			if (status < 0)
			{
				return -1;
			}
			len = AlraviaMinLibrary.atoi(buffer);
			// Example: a request for len 50 gives a 101-byte buffer, so a count above 50, above
			// binbuffer.Length or below zero returns -1.
			if (len < 0 || len > (buffer.Length - 1) / 2 || len > binbuffer.Length)
			{
				return -1;
			}

			status = getpkt_arg(pkt, 0, buffer);
			if (status < 0)
			{
				return -1;
			}
			int outpos = 0;
			int pos;
			int x;

			for (pos = 0; pos < len * 2; pos += 2)
			{
				wrkbuf[0] = buffer[pos];
				wrkbuf[1] = buffer[pos + 1];
				wrkbuf[2] = 0;
				x = AlraviaMinLibrary.htoi(wrkbuf);
				binbuffer[outpos++] = (byte) (x & 255);
			}

			return len;
		}
		//lseek

		public int lseekField(int port, int handle, long pos)
		{

			//Setup the command packet
			pkt_argv[0] = "LSEEKBINARYFIELD";
			pkt_argv[1] = handle.ToString();
			pkt_argv[2] = pos.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			//send it
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}


		/// <summary>
		/// Writes a binary buffer onto a binary memo field .
		/// </summary>
		/// 
		public int writeField(int port, int handle, byte[] binbuffer, int len)
		{
			int status;
			int i;
			byte[] buf;
			// A packet holds the hex of a quarter of its size at most, so a longer buffer goes
			// in parts.
			if (len > MAX_RSI_PKTSIZE / 4)
			{
				// Split the same way as writeBinaryFile: parts of 4096 bytes, stopping at the
				// first failure.
				byte[] part = new byte[MAX_RSI_PKTSIZE / 4];
				for (int pos = 0; pos < len; pos += part.Length)
				{
					int n = Math.Min(part.Length, len - pos);
					Array.Copy(binbuffer, pos, part, 0, n);
					if (writeField(port, handle, part, n) < 0)
					{
						return -1;
					}
				}
				return 0;
			}
			byte[] hexbuf = new byte[len * 2];
			int byte_val;
			int hexbuf_pos = 0;

			buf = new byte[80];
			for (i = 0; i < len; i++)
			{
				byte_val = binbuffer[i];
				AlraviaMinLibrary.itoh(byte_val & 255, 2, buf);
				AlraviaMinLibrary.memcpy(hexbuf, hexbuf_pos, buf, 0, 2);
				hexbuf_pos += 2;
			}

			pkt_argv[0] = "WRITEBINARYFIELD";
			pkt_argv[1] = handle.ToString();
			pkt_argv[2] = len.ToString();
			pkt_argv[3] = AlraviaSupportClass.ConvertToString(hexbuf, 0, 0, len * 2);
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 4, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}


		/// <summary>
		/// Close a memo field
		/// </summary>
		/// 
		public int closeField(int port, int handle)
		{
			pkt_argv[0] = "CLOSEBINARYFIELD";
			pkt_argv[1] = handle.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}


		// ------------------------ PRIVATE ROUTINES ------------------------

		// Internal Routines

		private int connect_server(int port)
		{
			/* Setup the CONNECT packet */
			pkt_argv[0] = g_nodename[port];
			// CONNECT reuses the node and credentials stored for this port by connect, encrypting
			// user and password again, and adds the database name.
			pkt_argv[1] = encrypt(g_username[port]);
			pkt_argv[2] = encrypt(g_password[port]);
			pkt_argv[3] = g_database[port];

			setup_pkt(pkt, PKT_TYPE_CONNECT, 0, 4, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status == PKT_TYPE_OK)
			{
				return 0;
			}

			return -1;
		}

		private int disconnect_server(int port)
		{
			/* Setup the DISCONNECT packet */
			setup_pkt(pkt, PKT_TYPE_DISCONNECT, 0, 0, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status == PKT_TYPE_OK)
			{
				return 0;
			}

			return (-1);
		}
		/// <summary>
		/// Sends LOGGING with flag 1 or 0 and the file name without reading a reply, and returns 0
		/// in both cases.
		/// </summary>
		public int setServerLogging(int port, bool logging, string logfile)
		{

			/* Setup the LOGGING packet */

			//Do not branch on the return value. The old server doesn't send an PKT_TYPE_OK packet 

			if (logging)
			{
				pkt_argv[0] = "1";
				pkt_argv[1] = logfile;
				setup_pkt(pkt, PKT_TYPE_LOGGING, 0, 2, pkt_argv);
				sendpkt(port, pkt, false);
			}
			else
			{
				pkt_argv[0] = "0";
				pkt_argv[1] = logfile;
				setup_pkt(pkt, PKT_TYPE_LOGGING, 0, 2, pkt_argv);
				sendpkt(port, pkt, false);
			}
			return 0;
		}

		public int setfilter(int port, int table_id, string filter)
		{

			/* Setup the SETFILTER packet */
			pkt_argv[0] = "SETFILTER";
			pkt_argv[1] = table_id.ToString();
			pkt_argv[2] = filter;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status == PKT_TYPE_OK)
			{
				return 0;
			}

			return (-1);
		}

		/// <summary>
		/// Argument 0 is read before the status check and the first two pkt_argv slots are cleared;
		/// on failure null is returned and the text read is discarded.
		/// </summary>
		public string lastmodified(int port, int table_id)
		{
			//Get work station name who most recenlty changed this table
			int status;
			byte[] buffer = new byte[81];
			/* Setup the LASTMODIFIED packet */
			pkt_argv[0] = "LASTMODIFIED";
			pkt_argv[1] = table_id.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			status = sendpkt(port, pkt, true);
			getpkt_arg(pkt, 0, buffer);
			for (int i = 0; i < 2; i++)
			{
				pkt_argv[i] = null;
			}
			if (status != PKT_TYPE_OK)
			{
				return null;
			}

			return AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
		}

		//get row count
		public int getrowcount(int port, int table_id)
		{
			// Returns -1 on failure, otherwise the count parsed with atoi from argument 0.
			int status;
			byte[] buffer = new byte[81];
			/* Setup the GETROWCOUNT packet */
			pkt_argv[0] = "GETROWCOUNT";
			pkt_argv[1] = table_id.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			getpkt_arg(pkt, 0, buffer);
			return AlraviaMinLibrary.atoi(buffer);
		}

		public string datecreated(int port, int table_id)
		{
			int status;
			byte[] buffer = new byte[81];
			/* Setup the DATECREATED packet */
			pkt_argv[0] = "DATECREATED";
			pkt_argv[1] = table_id.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return null;
			}
			getpkt_arg(pkt, 0, buffer);
			return AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
		}

		public int delete_record(int port, int table_id, int recno)
		{
			int status;
			byte[] buffer = new byte[81];
			/* Setup the DELETE packet */
			pkt_argv[0] = "DELETE";
			// Table and record travel as one argument table_id:recno, for example 3:42.
			AlraviaMinLibrary.strcpy(buffer, table_id.ToString());
			AlraviaMinLibrary.strcat(buffer, ":");
			AlraviaMinLibrary.strcat(buffer, recno.ToString());
			pkt_argv[1] = AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}

		public int recall_record(int port, int table_id, int recno)
		{
			int status;
			byte[] buffer = new byte[81];
			/* Setup the RECALL packet */
			pkt_argv[0] = "RECALL";
			// Uses the same table_id:recno argument as delete_record.
			AlraviaMinLibrary.strcpy(buffer, table_id.ToString());
			AlraviaMinLibrary.strcat(buffer, ":");
			AlraviaMinLibrary.strcat(buffer, recno.ToString());
			pkt_argv[1] = AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}

		public int requery(int port, int table_id)
		{
			int status;
			byte[] buffer = new byte[81];
			/* Setup the REQUERY packet */
			pkt_argv[0] = "REQUERY";
			AlraviaMinLibrary.strcpy(buffer, table_id.ToString());
			pkt_argv[1] = AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}

		public int update_record(int port, int table_id, AlraviaField[] fields, int recno)
		{
			int i, argc, status;
			byte[] buffer = new byte[81];
			string memocontent;
            StringBuilder str;

			// Any memo field switches the command to UPDATEMEMO, and the server may then ask for
			// memo text after the field values.
			bool hasmemo = hasMemoField(fields);
			/* Setup the UPDATE packet */
			if (hasmemo == true)
			{
				pkt_argv[0] = "UPDATEMEMO";
			}
			else
			{
				pkt_argv[0] = "UPDATE";
			}
			AlraviaMinLibrary.strcpy(buffer, table_id.ToString());
			AlraviaMinLibrary.strcat(buffer, ":");
			AlraviaMinLibrary.strcat(buffer, recno.ToString());
			pkt_argv[1] = AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
			// Field values start at slot 3 and their count goes in slot 2. Example: three fields
			// give argc 3, stored as the text 3, and then 6 arguments in all.
			argc = put_recbuf_into_pkt(fields, pkt_argv, 3);
			pkt_argv[2] = argc.ToString();
			argc += 3;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, argc, pkt_argv);
			status = sendpkt(port, pkt, true);
			// Slots from 3 on are cleared once the packet is sent; the built packet in pkt is not
			// affected.
			for (i = 3; i < argc; i++)
			{
				pkt_argv[i] = null;
			}
			// While the server replies DATA, its info number names the field whose memo text it
			// wants. The text is streamed in chunks of up to 8192 characters without waiting, then
			// EOF is sent and its reply read, which may request another field. A request naming a
			// non-memo field gets only the EOF.
			while (status == PKT_TYPE_DATA)
			{
				int _fno = getpkt_info(pkt);
				if (fields[_fno].type == 'M')
				{
					memocontent = AlraviaSupportClass.ConvertToString(fields[_fno].value_Renamed, 0, 0, AlraviaMinLibrary.strlen(fields[_fno].value_Renamed));
				}
				else
				{
					memocontent = "";
				}
				int begin = 0;
				int _memoLen = memocontent.Length;
				// Example: 20000 characters go as chunks of 8192, 8192 and 3616.
				while (begin < _memoLen)
				{
					str = new StringBuilder();
					for (i = 0; i < 8192; i++)
					{
						str.Append(memocontent[begin]);
						begin++;
						if (begin >= _memoLen)
						{
							break;
						}
					}
					pkt_argv[0] = str.ToString();
					setup_pkt(pkt, PKT_TYPE_DATA, 0, 1, pkt_argv);
					status = sendpkt(port, pkt, false);
				}
				setup_pkt(pkt, PKT_TYPE_EOF, 0, 0, pkt_argv);
				status = sendpkt(port, pkt, true);
			}
			// The loop ends at the first reply that is not DATA; only OK counts as success.
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}


		/// <summary>
		/// Fields are counted up to the first entry with an empty name, the end marker fieldlist
		/// writes, so fields must contain one. Memo fields contribute only their length as decimal
		/// text, their text going later in DATA packets; other values are copied through a
		/// 1024-byte buffer and sent up to their NUL.
		/// </summary>
		private int put_recbuf_into_pkt(AlraviaField[] fields, string[] pkt_argv, int offset)
		{
			int fcount;
			int _fno = 0;
			for(;fields[_fno].name.Length != 0; _fno++);
			fcount = _fno;
			byte[] columnvalue = new byte[1024];
			for (_fno = 0; _fno < fcount; _fno++)
			{
				string buf;
				if (fields[_fno].type == 'M')
				{
					buf = (AlraviaMinLibrary.strlen(fields[_fno].value_Renamed)).ToString();
				}
				else
				{
					AlraviaMinLibrary.strcpy(columnvalue, fields[_fno].value_Renamed);
					buf = AlraviaSupportClass.ConvertToString(columnvalue, 0, 0, AlraviaMinLibrary.strlen(columnvalue));
				}
				pkt_argv[_fno + offset] = buf;
			}
			return fcount;
		}

		/// <summary>
		/// Relies on the same empty-name end marker as put_recbuf_into_pkt.
		/// </summary>
		private bool hasMemoField(AlraviaField[] fields)
		{
			int fcount;

			int _fno = 0;
			for(;fields[_fno].name.Length != 0; _fno++);
			fcount = _fno;
			for (_fno = 0; _fno < fcount; _fno++)
			{
				if (fields[_fno].type == 'M')
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fetches one row into fields: the reply to FETCH carries the record number in its info
		/// and the column values as arguments in field order. A negative info marks a packet
		/// followed by a continuation, on which only memo columns are applied. The record number is
		/// stored in recno and returned; -1 means a failed send, an EOF with nothing pending, or
		/// another reply type.
		/// </summary>
		public int extended_fetch_record(int port, int table_id, AlraviaField[] fields, string setpos_cmd, int setpos_irow, int setpos_rowsetsize)
		{
			int i, argc;
			bool continuation;
			byte[] tmp;
			int status;
			int status2;
			byte[] recbuf = new byte[AlraviaServerInterface.MAX_RSI_PKTSIZE + 1];
			/* Blank the longchar memo fields to avoid appending to old content */
			for (i = 0; fields[i].name.Length != 0; i++)
			{
				// Memo values are blanked first because put_field_in_recbuf appends to a memo
				// instead of replacing it.
				if (fields[i].type == 'M')
				{
					AlraviaMinLibrary.strcpy(fields[i].value_Renamed, "");
				}
			}
			/* Setup the FETCH packet */
			pkt_argv[0] = "FETCH";
			// FETCH arguments are table id, row number, positioning command and rowset size, the
			// numbers as decimal text.
			pkt_argv[1] = table_id.ToString();
			pkt_argv[2] = setpos_irow.ToString();
			pkt_argv[3] = setpos_cmd;
			pkt_argv[4] = setpos_rowsetsize.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 5, pkt_argv);
			status = sendpkt(port, pkt, true);
			// The record number is read from the first reply before its type is checked; a
			// negative info here also flags a continuation, so the absolute value is kept.
			recno = getpkt_info(pkt);
			if (recno < 0)
			{
				recno = -recno;
			}
			if (status < 0)
			{
				return (-1);
			}
			//
			continuation = false;
			tmp = columnbuffer;
			while (true)
			{
				if (status == PKT_TYPE_DATA || status == PKT_TYPE_DELETEDDATA)
				{
					//Copy the delete flag from this packet to the rec buffer
					if (status == PKT_TYPE_DELETEDDATA)
					{
						// Only fields[0] carries the deleted flag, and it stands for the whole
						// row.
						fields[0].deleted = true;
					}
					else
					{
						fields[0].deleted = false;
					}

					argc = getpkt_argc(pkt);

					for (i = 0; i < argc; i++)
					{
						/* Copy the packet contents into the columnbuffer and parse into */
						/* the fields. */

						status = getpkt_arg(pkt, i, recbuf);
						if (status < 0)
						{
							return (-1);
						}
						if (i >= argc)
						{
							break;
						}
						// On a continuation packet the non-memo columns were already filled by the
						// first packet and are skipped; memo columns keep accumulating.
						if (continuation == false || fields[i].type == 'M')
						{
							/* Initialize tmp to be blanks */
							if (fields[i].type == 'C')
							{
								// Character columns are padded with spaces (32) on the right to
								// the field length and numeric ones on the left, so numbers are
								// right-aligned; other types are copied unchanged.
								AlraviaMinLibrary.strcpyRpad(tmp, recbuf, fields[i].length, 32);
							}
							else if (fields[i].type == 'N')
							{
								AlraviaMinLibrary.strcpyLpad(tmp, recbuf, fields[i].length, 32);
							}
							else
							{
								AlraviaMinLibrary.strcpy(tmp, recbuf);
							}
							put_field_in_recbuf(fields, i, tmp);
						}
					}
					/* Check if continuation packet or should we just return */
					status2 = getpkt_info(pkt);
					if (status2 < 0)
					{
						continuation = true;
					}
					else
					{
						continuation = false;
					}
					if (continuation == true)
					{
						status = getpkt(port, pkt);
					}
					else
					{
                        return recno;
					}
				}
				else if (status == PKT_TYPE_EOF)
				{
					// An EOF ending a run of continuation packets completes the row; an EOF as the
					// first reply means no row.
					if (continuation == true)
					{
                        
						return recno;
					}
					return (-1);
				}
				else
				{
					return (-1);
				}
			}
		}


		/// <summary>
		/// Sets Validation Rule for the table
		/// </summary>
		/// 
		public int setvalidationrule(int port, int table_id, string rule)
		{

			/* Setup the SETVALIDATIONRULE packet */

			pkt_argv[0] = "SETVALIDATIONRULE";
			pkt_argv[1] = table_id.ToString();
			pkt_argv[2] = rule;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 3, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}


		/// <summary>
		/// Sort records from a table.
		/// 
		/// Returns 0 on success or -1 on failure.
		/// </summary>
		public int orderby(int port, int table_id, string fieldname)
		{

			/* Setup the SORT packet */	
			pkt_argv[0] = table_id.ToString();
			// ORDERBY has its own packet type carrying the table id, the field name and an empty
			// third argument.
			pkt_argv[1] = fieldname;
			pkt_argv[2] = "";
			setup_pkt(pkt, PKT_TYPE_ODBC_ORDERBY, 0, 3, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}


		/// <summary>
		/// put_field_in_recbuf puts a field into a recbuf
		/// use this function when fetching a packet into a field
		/// 
		/// Package: odbc_pkt
		/// </summary>
		/// 
		private void put_field_in_recbuf(AlraviaField[] fields, int fieldno, byte[] columnvalue)
		{
			// Copies one column value into the field's own value buffer by type letter; types E
			// and F, and any unlisted type, are left unchanged.
			byte[] recbuf;
			int reclen;
			//
			recbuf = fields[fieldno].value_Renamed;
			reclen = fields[fieldno].length;
			switch (fields[fieldno].type)
			{

				case 'D':  
					// A date is eight characters; an empty value or one starting with a space
					// blanks all eight, and the value buffer needs at least nine bytes for the
					// terminator.
					if (AlraviaMinLibrary.strlen(columnvalue) == 0 || columnvalue[0] == 32)
					{
						AlraviaMinLibrary.memset(recbuf, ' ', 8);
					}
					else
					{
						AlraviaMinLibrary.memcpy(recbuf, columnvalue, 8);
					}
					recbuf[8] = 0;
					break;

				case 'N':  
					// Numbers are right-aligned by left padding to the field length.
					AlraviaMinLibrary.strcpyLpad(recbuf, columnvalue, reclen, 32);
					break;

				case 'G':  
					// G and C values are left-aligned with space padding and ended by a NUL at the
					// field length, so the buffer needs length + 1 bytes.
					AlraviaMinLibrary.strcpyRpad(recbuf, columnvalue, reclen, 32);
					recbuf[reclen] = 0;
					break;

				case 'C':  
					AlraviaMinLibrary.strcpyRpad(recbuf, columnvalue, reclen, 32);
					recbuf[reclen] = 0;
					break;

				case 'L':  
					AlraviaMinLibrary.memcpy(recbuf, columnvalue, 1);
					recbuf[1] = 0;
					break;

				case 'M':  
					//put_memo_in_recbuf()
					reclen = AlraviaMinLibrary.strlen(columnvalue) + AlraviaMinLibrary.strlen(recbuf);
					// Memo text is appended, growing the buffer when the combined length plus
					// terminator no longer fits. Example: a 5-byte buffer holding abc and an
					// incoming defgh need 9 bytes, so a 10-byte array replaces it in the field and
					// then holds abcdefgh.
					if (recbuf.Length < reclen + 1)
					{
						byte[] __recbuf = new byte[(reclen + 1) + 1];
						AlraviaMinLibrary.memcpy(__recbuf, recbuf, recbuf.Length);
						__recbuf[recbuf.Length] = 0;
						fields[fieldno].value_Renamed = __recbuf;
						recbuf = __recbuf;
					}
					AlraviaMinLibrary.strcat(recbuf, columnvalue);
					break;

				case 'E':  
					break;

				case 'F':  
					break;

			}
		}

		/// <summary>
		/// find
		/// </summary>
		/// 
		private int find(int port, int table_id, AlraviaField[] fields, string operation, string filter)
		{
			// Same receive loop as extended_fetch_record, sending FIND with table id, operation
			// and filter; the record number stays in a local variable, so the recno field is not
			// updated.
			byte[] tablebuf = new byte[81];
			int i, argc;
			bool continuation;
			byte[] tmp;
			int status;
			int status2;
			int recno;
			byte[] recbuf = new byte[AlraviaServerInterface.MAX_RSI_PKTSIZE + 1];

            /* Blank the longchar memo fields to avoid appending to old content */
            for (i = 0; fields[i].name.Length != 0; i++)
            {
                if (fields[i].type == 'M')
                {
                    AlraviaMinLibrary.strcpy(fields[i].value_Renamed, "");
                }
            }
			AlraviaMinLibrary.strcpy(tablebuf, table_id.ToString() );
			/* Setup the FIND packet */
			pkt_argv[0] = "FIND";
			pkt_argv[1] = AlraviaSupportClass.ConvertToString(tablebuf, 0, 0, AlraviaMinLibrary.strlen(tablebuf));
			pkt_argv[2] = operation;
			pkt_argv[3] = filter;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 4, pkt_argv);
			//
			status = sendpkt(port, pkt, true);

			recno = getpkt_info(pkt);
			if (recno < 0)
			{
				recno = -recno;
			}

			if (status < 0)
			{
				return (-1);
			}
			continuation = false;
			tmp = columnbuffer;
			while (true)
			{
				if (status == PKT_TYPE_DATA || status == PKT_TYPE_DELETEDDATA)
				{
					//Copy the delete flag from this packet to the rec buffer
					if (status == PKT_TYPE_DELETEDDATA)
					{
						fields[0].deleted = true;
					}
					else
					{
						fields[0].deleted = false;
					}
					argc = getpkt_argc(pkt);
					for (i = 0; i < argc; i++)
					{
						/* Copy the packet contents into the columnbuffer and parse into */
						/* the fields. */
						status = getpkt_arg(pkt, i, recbuf);
						if (status < 0)
						{
							return -1;
						}
						if (i >= argc)
						{
							break;
						}
						if (continuation == false || fields[i].type == 'M')
						{
							/* Initialize tmp to be blanks */
							if (fields[i].type == 'C')
							{
								AlraviaMinLibrary.strcpyRpad(tmp, recbuf, fields[i].length, 32);
							}
							else if (fields[i].type == 'N')
							{
								AlraviaMinLibrary.strcpyLpad(tmp, recbuf, fields[i].length, 32);
							}
							else
							{
								AlraviaMinLibrary.strcpy(tmp, recbuf);
							}
							put_field_in_recbuf(fields, i, tmp);
						}
					}
					/* Check if continuation packet or should we just return */
					status2 = getpkt_info(pkt);
					if (status2 < 0)
					{
						continuation = true;
					}
					else
					{
						continuation = false;
					}
					if (continuation == true)
					{
						status = getpkt(port, pkt);
					}
					else
					{
                        return recno;
					}
				}
				else
				{
					if (status == PKT_TYPE_EOF)
					{
						if (continuation == true)
						{
							return recno;
						}
						return (-1);
					}
					else
					{
						return (-1);
					}
				}
			}
		}

		public int find_first(int port, int table_id, AlraviaField[] fields, string filter)
		{
			return find(port, table_id, fields, "FIRST", filter);
		}

		public int find_next(int port, int table_id, AlraviaField[] fields, string filter)
		{
			return find(port, table_id, fields, "NEXT", filter);
		}

		public int find_previous(int port, int table_id, AlraviaField[] fields, string filter)
		{
			return find(port, table_id, fields, "PREVIOUS", filter);
		}

		public int find_last(int port, int table_id, AlraviaField[] fields, string filter)
		{
			return find(port, table_id, fields, "LAST", filter);
		}

		public int find_key(int port, int table_id, AlraviaField[] fields, string operatorbuf, string keybuf)
		{
			// Operator and key are joined into one filter, for example >= and 100 become >=:100.
			string filter = operatorbuf + ":" + keybuf;
			return find(port, table_id, fields, "KEY", filter);
		}

		public int append_record(int port, int table_id, AlraviaField[] fields)
		{
			int i, argc;
			byte[] buffer;
			string memocontent;
            StringBuilder str;
            int status;
			//
			bool hasmemo = hasMemoField(fields);
			if (hasmemo == true)
			{
				pkt_argv[0] = "APPENDMEMO";
			}
			else
			{
				pkt_argv[0] = "APPEND";
			}
			//
			/* Setup the APPEND packet */
			pkt_argv[1] = table_id.ToString();
			argc = put_recbuf_into_pkt(fields, pkt_argv, 3);
			pkt_argv[2] = argc.ToString();
			argc += 3;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, argc, pkt_argv);
			status = sendpkt(port, pkt, true);
			for (i = 3; i < argc; i++)
			{
				pkt_argv[i] = null;
			}
			while (status == PKT_TYPE_DATA)
			{
				int _fno = getpkt_info(pkt);
				if (fields[_fno].type == 'M')
				{
					memocontent = AlraviaSupportClass.ConvertToString(fields[_fno].value_Renamed, 0, 0, AlraviaMinLibrary.strlen(fields[_fno].value_Renamed));
				}
				else
				{
					memocontent = "";
				}
				int begin = 0;
				int _memoLen = memocontent.Length;
				while (begin < _memoLen)
				{
					str = new StringBuilder();
					for (i = 0; i < 8192; i++)
					{
						str.Append(memocontent[begin]);
						begin++;
						if (begin >= _memoLen)
						{
							break;
						}
					}
					pkt_argv[0] = str.ToString();
					setup_pkt(pkt, PKT_TYPE_DATA, 0, 1, pkt_argv);
					status = sendpkt(port, pkt, false);
				}
				setup_pkt(pkt, PKT_TYPE_EOF, 0, 0, pkt_argv);
				status = sendpkt(port, pkt, true);
			}
			for (i = 3; i < argc; i++)
			{
				pkt_argv[i] = null;
			}
			if (status != PKT_TYPE_OK)
			{
                return (-1);
			}
			// A fresh buffer receives the two numbers, both read as decimal text.
			buffer = new byte[81];
			getpkt_arg(pkt, 0, buffer);
			recno = AlraviaMinLibrary.atoi(buffer);
			getpkt_arg(pkt, 1, buffer);
			reccount = AlraviaMinLibrary.atoi(buffer);
			return 0;
		}


		/// <summary>
		/// CLOSETABLE has its own packet type; close_dynaset and close_snapshot use named commands
		/// instead.
		/// </summary>
		public int close_table(int port, int table_id)
		{
			/* Setup the CLOSETABLE packet */
			pkt_argv[0] = table_id.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_CLOSETABLE, 0, 1, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status == PKT_TYPE_OK)
			{
				return 0;
			}

			return (-1);
		}

        public int close_dynaset(int port, int table_id)
        {
            //Setup the CLOSEDYNASET packet.
            pkt_argv[0] = "CLOSEDYNASET";
            pkt_argv[1] = table_id.ToString();
            setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
            int status = sendpkt(port, pkt, true);
            if (status == PKT_TYPE_OK)
            {
                return 0;
            }

            return (-1);
        }

        public int close_snapshot(int port, int table_id)
        {
            //Setup the CLOSESNAPSHOT packet
            pkt_argv[0] = "CLOSESNAPSHOT";
            pkt_argv[1] = table_id.ToString();
            setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
            int status = sendpkt(port, pkt, true);
            if (status == PKT_TYPE_OK)
            {
                return 0;
            }

            return (-1);
        }

        /// <summary>
        /// Opens a table on the server.
        /// </summary>
        /// <param name="options">
        /// Bit 0: Opentable
        /// Bit 1: CreateTable
        /// Bit 2: Append
        /// Bit 3: Exclusive
        /// Bit 4: Shared
        /// Bit 5: Read only
        /// </param>
        /// <returns>The table id, or -1 if it failed.</returns>
        public int open_table(int port, string name, int options, AlraviaField[] fields, string alias)
		{
			int status;

			byte[] buffer = new byte[81];

			/* Setup the OPENTABLE packet */
			pkt_argv[0] = name;
			pkt_argv[1] = alias;

            // The option bits travel in the packet's info field, not as an argument; name and
            // alias are the two arguments.
            setup_pkt(pkt, PKT_TYPE_ODBC_OPENTABLE, options, 2, pkt_argv);

            status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
                return -1;
			}
			//
			/* Retrieve the Table-Id and record-count */
			//
			getpkt_arg(pkt, 0, buffer);
			// The reply holds the new table id and the record count as decimal text.
			int table_id = AlraviaMinLibrary.atoi(buffer);

			getpkt_arg(pkt, 1, buffer);
			reccount = AlraviaMinLibrary.atoi(buffer);
			/* Get the fieldlist */

			status = fieldlist(port, table_id, fields);

			// A table whose field list cannot be read is closed again before -1 is returned.
			if (status < 0)
			{
				close_table(port, table_id);
                return (-1);
			}

			// fieldlist left field_reclen and field_argc as totals for this table.
			recsize = field_reclen;

			/* Check how many of the available fields are used */

			fcount = field_argc;
			fcount = checkFieldCount(fcount, fields);
            return table_id;
		}
        /* This checks the last element of the passed in array and drops it when it is unused.
         */
		private int checkFieldCount(int fcount, AlraviaField[] fields)
		{
			// Example: fcount 5 with fields[4] named gives 5; with fields[4] empty or null it
			// gives 4. Only that last entry is examined, and fcount 0 gives 0.
			int i = fcount - 1;
			while (i >= 0)
			{
				if (fields[i].name != null)
				{
                    if ( fields[i].name.Length != 0)
                       break;
				}
				i--;
				break;
			}
            return i + 1;
		}


		/* Get the field information for a table. A $fields array is passed-by-reference
		from the RDBMS routine */

		public int fieldlist(int port, int table_id, AlraviaField[] fields)
		{
			// Starts the running position and record length at 1, then rebuilds them from the
			// server's description of each column.
			field_argc = 0;
			field_pos = 1;
			field_reclen = 1;

			pkt_argv[0] = table_id.ToString();

			setup_pkt(pkt, PKT_TYPE_ODBC_FIELDLIST, 0, 1, pkt_argv);

			int status = sendpkt(port, pkt, true);

			if (status != PKT_TYPE_OK)
			{
				return -1;
			}
			int i, j;
			byte[] argvbuf = new byte[80];
			byte[] colnamebuf;
			int colprecision;
			char colscale;
			int colscalebuf = 0;
			int colattributes;
			byte[] coldescbuf;
			byte[] tmpbuf = new byte[80];
			//
			colnamebuf = new byte[80];
			coldescbuf = new byte[80];
			//
			colscale = ' ';
			colprecision = 0;
			colscalebuf = 0;
			colattributes = 0;
			//
			int argc = getpkt_argc(pkt);
			for (i = 0; i < argc; i++)
			{
				// Each argument describes one column as colon-terminated parts: name, length, type
				// letter, decimals, attributes and description, for example NAME:30:C:0:0:Customer
				// name: for a 30-character field. A part is stored only when its closing colon
				// arrives, a missing part keeps the previous column's value, and an argument of 80
				// bytes or more fails the whole list.
				status = getpkt_arg(pkt, i, argvbuf);
				if (status < 0)
				{
					return -1;
				}
				int arg_labelpos = 0;
				int arg_fieldno = 0;
				/* Decode for each field */
				for (j = 0; argvbuf[j] != 0; j++)
				{
					if (argvbuf[j] == ':')
					{
						tmpbuf[arg_labelpos] = 0;
						if (arg_fieldno == 0)
						{
							//> colname
							AlraviaMinLibrary.strcpy(colnamebuf, tmpbuf);
						}
						else if (arg_fieldno == 1)
						{
							//> colprecision
							colprecision = AlraviaMinLibrary.atoi(tmpbuf);
						}
						else if (arg_fieldno == 2)
						{
							//> colscale
							colscale = (char) tmpbuf[0];
						}
						else if (arg_fieldno == 3)
						{
							//> colscalebuf
							colscalebuf = AlraviaMinLibrary.atoi(tmpbuf);
						}
						else if (arg_fieldno == 4)
						{
							//> colattributes
							colattributes = AlraviaMinLibrary.atoi(tmpbuf);
						}
						else if (arg_fieldno == 5)
						{
							//> coldesc
							AlraviaMinLibrary.strcpy(coldescbuf, tmpbuf);
						}
						arg_labelpos = 0;
						arg_fieldno++;
					}
					else
					{
						tmpbuf[arg_labelpos++] = argvbuf[j];
					}
				}
				// The variable named colscale holds the type letter and colscalebuf the decimals,
				// matching fieldlist_func's coltype and colscale parameters.
				fieldlist_func(i, fields, colscale, colprecision, colnamebuf, colscalebuf, colattributes, coldescbuf);
			}
			// An empty name after the last column is the end marker other methods scan for, so
			// fields needs one more entry than there are columns.
			fields[field_argc].name = "";
			return field_argc;
		}
		private int fieldlist_func(int argc, AlraviaField[] argv, char coltype, int collength, byte[] colname, int colscale, int colattr, byte[] coldesc)
		{
			// Memo fields take 4 bytes and dates 8 whatever length was sent. Example: C 30, N 10,
			// D and M columns give field_reclen 1 + 30 + 10 + 8 + 4 = 53.
			if (coltype == 'M')
			{
				collength = 4;
			}
			if (coltype == 'D')
			{
				collength = 8;
			}
			argv[argc].name = AlraviaSupportClass.ConvertToString(colname, 0, 0, AlraviaMinLibrary.strlen(colname));
			argv[argc].type = coltype;
			argv[argc].length = collength;
			argv[argc].decimals = colscale;
			argv[argc].description = AlraviaSupportClass.ConvertToString(coldesc, 0, 0, AlraviaMinLibrary.strlen(coldesc));
			// field_argc follows the last index written, so it ends as the column count when
			// arguments arrive in order.
			field_argc = argc + 1;
			field_pos += collength;
			field_reclen += collength;
			return 0;
		}


		public int getsecurity(int port, int table_id)
		{
			// Defaults grant everything but read-only and stay in place when the request fails.
			priv_readonly = false;

			priv_append = true;
			priv_delete = true;
			priv_update = true;
			priv_admin = true;

			byte[] buffer = new byte[80];

			pkt_argv[0] = "GETSECURITY";
			pkt_argv[1] = table_id.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			int rv;
			getpkt_arg(pkt, 0, buffer);
			rv = AlraviaMinLibrary.atoi(buffer);
			// Each privilege is one bit of the returned number: 1 read-only, 2 append, 4 delete, 8
			// update, 16 admin. Example: 10 grants append and update and clears the others.
			priv_readonly = (rv & 1) == 1;
			priv_append = (rv & 2) == 2;
			priv_delete = (rv & 4) == 4;
			priv_update = (rv & 8) == 8;
			priv_admin = (rv & 16) == 16;
			return 0;
		}
		/// <summary>
		/// Creates a view of the database with the given sql. 
		/// 
		/// Returns -1, or the new workarea id for the view.
		/// </summary>
		public int open_snapshot(int port, string sqlselectstatement, int options, AlraviaField[] fields, string alias)
		{
			byte[] buffer = new byte[80];
			pkt_argv[0] = "OPENSNAPSHOT";
			pkt_argv[1] = sqlselectstatement;
			pkt_argv[2] = options.ToString();
			pkt_argv[3] = alias;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 4, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			//
			getpkt_arg(pkt, 0, buffer);
			// Reply arguments are the new id, a record size and the base table name; the size is
			// later replaced by the total fieldlist computes.
			int table_id = AlraviaMinLibrary.atoi(buffer);
			getpkt_arg(pkt, 1, buffer);
			recsize = AlraviaMinLibrary.atoi(buffer);
			getpkt_arg(pkt, 2, buffer);
			/* base table name */
			basetablename = AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));

			/* Get the fieldlist */
			//
			status = fieldlist(port, table_id, fields);
			if (status < 0)
			{
				close_snapshot(port, table_id);
				return (-1);
			}
			//
			recsize = field_reclen;
			fcount = field_argc;
			fcount = checkFieldCount(fcount, fields);
			return table_id;
		}


		/// <summary>
		/// Creates a dynaset of the database with the given sql. 
		/// 
		/// Returns -1, or the new workarea id for the dynaset.
		/// </summary>
		public int open_dynaset(int port, string sqlselectstatement, int options, AlraviaField[] fields, string alias)
		{
			byte[] buffer = new byte[80];
			pkt_argv[0] = "OPENDYNASET";
			pkt_argv[1] = sqlselectstatement;
			pkt_argv[2] = options.ToString();
			pkt_argv[3] = alias;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 4, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			getpkt_arg(pkt, 0, buffer);
			// Same reply handling as open_snapshot, closing the dynaset instead when its field
			// list fails.
			int table_id = AlraviaMinLibrary.atoi(buffer);
			getpkt_arg(pkt, 1, buffer);
			recsize = AlraviaMinLibrary.atoi(buffer);
			getpkt_arg(pkt, 2, buffer);
			/* base table name */
			basetablename = AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
			/* Get the fieldlist */
			status = fieldlist(port, table_id, fields);
			if (status < 0)
			{
				close_dynaset(port, table_id);
				return (-1);
			}
			recsize = field_reclen;
			fcount = field_argc;
			fcount = checkFieldCount(fcount, fields);
			return table_id;
		}


		public int setCursorName(int port, string name)
		{
			/* Setup the SETCURSORNAME packet */
			pkt_argv[0] = "SETCURSORNAME";
			pkt_argv[1] = name;
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}


		public int beginTrans(int port, int workarea)
		{
			//Setup the BEGINTRANSACTION packet.
			pkt_argv[0] = "BEGINTRANS";
			// The four transaction commands send the work area as decimal text and report only OK
			// as 0.
			pkt_argv[1] = workarea.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			//send it.
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}

		public int endTrans(int port, int workarea)
		{
			//Setup the ENDTRANSACTION packet.
			pkt_argv[0] = "ENDTRANS";
			pkt_argv[1] = workarea.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			//send it.
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}


		public int commitTrans(int port, int workarea)
		{
			//Setup the COMMITTRANSACTION packet.
			pkt_argv[0] = "COMMITTRANS";
			pkt_argv[1] = workarea.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			//send it.
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}


		public int rollbackTrans(int port, int workarea)
		{
			//Setup the ROLLBACKTRANSACTION packet.
			pkt_argv[0] = "ROLLBACK";
			pkt_argv[1] = workarea.ToString();
			setup_pkt(pkt, PKT_TYPE_ODBC_COMMAND, 0, 2, pkt_argv);
			//send it.
			int status = sendpkt(port, pkt, true);
			if (status != PKT_TYPE_OK)
			{
				return (-1);
			}
			return 0;
		}


		/* ------------------------ Low Level Packet Handling ------------------------ */

		/// <summary>
		/// Returns len of passed packet pkt[]
		/// 
		/// Package: odbc_pkt
		/// </summary>
		/// 
		public int getpkt_len(byte[] upkt)
		{
			// Reads the eight hex digits of the length field; in a packet sent from here upkt
			// keeps the uncompressed length while the wire copy carries the compressed one.
			byte[] rstring = new byte[9];
			AlraviaMinLibrary.memcpy(rstring, 0, upkt, 0, 8);
			rstring[8] = 0;
			//
			return AlraviaMinLibrary.htoi(rstring);
		}

		/// <summary>
		/// Returns type of packet pkt[].
		/// 
		/// Package: odbc_pkt
		/// </summary>
		/// 
		public int getpkt_type(byte[] upkt)
		{
			// The type is a raw character, not hex, so it compares directly with the PKT_TYPE
			// constants.
			return upkt[PKT_TYPE];
		}

		/// <summary>
		/// Returns info from packet pkt[].
		/// 
		/// Package: odbc_pkt
		/// </summary>
		/// 
		public int getpkt_info(byte[] upkt)
		{
			// Eight hex digits; fetch and find read a negative value as a continuation marker, and
			// open_table sends its option bits here.
			byte[] rstring = new byte[9];
			AlraviaMinLibrary.memcpy(rstring, 0, upkt, PKT_INFO, 8);
			rstring[8] = 0;
			return AlraviaMinLibrary.htoi(rstring);
		}


		/// <summary>
		/// Returns argc from packet upkt[].
		/// 
		/// Package: odbc_pkt
		/// </summary>
		/// 
		public int getpkt_argc(byte[] upkt)
		{
			byte[] rstring = new byte[5];
			AlraviaMinLibrary.memcpy(rstring, 0, upkt, PKT_ARGC, 4);
			rstring[4] = 0;
			return AlraviaMinLibrary.htoi(rstring);
		}


		/// <summary>
		/// Returns argument length from pkt[] as an integer
		/// 
		/// Package: odbc_pkt
		/// </summary>
		/// 
		public int getpkt_arglen(byte[] upkt, int arg)
		{
			// Follows the offset table to the argument's 4-digit length without copying data; -1
			// for an index out of range or an offset outside the buffer.
			int poffset;
			byte[] rstring = new byte[5];
			//Check packet argc first.

			AlraviaMinLibrary.memcpy(rstring, 0, upkt, PKT_ARGC, 4);
			rstring[4] = 0;
			int numargs = AlraviaMinLibrary.htoi(rstring);
			if (arg >= numargs || arg < 0)
			{
				return -1;
			}
			//Get argument offset.
			poffset = PKT_ARGV + arg * 4;
			if (poffset + 4 > upkt.Length)
			{
				return -1;
			}
			//
			AlraviaMinLibrary.memcpy(rstring, 0, upkt, poffset, 4);
			rstring[4] = 0;
			int moffset = AlraviaMinLibrary.htoi(rstring);
			if (moffset < 0 || moffset + 4 > upkt.Length)
			{
				return -1;
			}
			//
			//Get argument length.
			AlraviaMinLibrary.memcpy(rstring, 0, upkt, moffset, 4);
			rstring[4] = 0;
			return AlraviaMinLibrary.htoi(rstring);
		}


		/// <summary>
		/// Returns argument from pkt.
		/// 
		/// Package: odbc_pkt
		/// </summary>
		/// 
		public int getpkt_arg(byte[] upkt, int arg, byte[] buffer)
		{
			int poffset;
			byte[] rstring;
			rstring = new byte[5];
			//Check packet argc first.

			AlraviaMinLibrary.memcpy(rstring, 0, upkt, PKT_ARGC, 4);
			rstring[4] = 0;
			// Three checks guard the copy: the index must be below the argument count, the offset
			// entry and length header must lie inside upkt, and the data must fit both upkt and
			// buffer with room for the terminator. Example: a 50-byte argument needs a buffer of
			// at least 51 bytes.
			int numargs = AlraviaMinLibrary.htoi(rstring);
			if (arg >= numargs || arg < 0)
			{
				return -1;
			}
			//Get argument offset.
			poffset = PKT_ARGV + arg * 4;
			if (poffset + 4 > upkt.Length)
			{
				return -1;
			}

			AlraviaMinLibrary.memcpy(rstring, 0, upkt, poffset, 4);
			rstring[4] = 0;
			int moffset = AlraviaMinLibrary.htoi(rstring);
			if (moffset < 0 || moffset + 4 > upkt.Length)
			{
				return -1;
			}

			//Get argument length.
			AlraviaMinLibrary.memcpy(rstring, 0, upkt, moffset, 4);
			rstring[4] = 0;
			int rlen = AlraviaMinLibrary.htoi(rstring);
			if (rlen < 0 || rlen > upkt.Length - moffset - 4 || rlen >= buffer.Length)
			{
				return -1;
			}
			//Copy out the data into the given buffer

			AlraviaMinLibrary.memcpy(buffer, 0, upkt, moffset + 4, rlen);
			// The terminator lets callers measure the result with strlen.
			buffer[rlen] = 0;

			return 0;
		}

		public string getpkt_argument(byte[] upkt, int arg)
		{
			// Arguments of 4096 bytes or more give null, like missing ones.
			byte[] buffer = new byte[4096];
			int status = getpkt_arg(upkt, arg, buffer);
			if (status < 0)
			{
				return null;
			}

			return AlraviaSupportClass.ConvertToString(buffer, 0, 0, AlraviaMinLibrary.strlen(buffer));
		}

		/// <summary>
		/// Builds a packet onto pkt[]
		/// 
		/// Package: odbc_pkt
		/// </summary>
		/// 
		public void setup_pkt(byte[] upkt, int pkt_type, int pkt_info, int pkt_argc, string[] pkt_argv)
		{
			// Worked example with FIND and 12: the offset table takes bytes 21-28, FIND's length
			// starts at 29 and its text at 33, 12 starts at 37 with its text at 41, and the
			// closing NUL lands at 43, the length strlen later reports.
			int i, arg_loc, arg_offset, arg_len;
			byte[] buffer;
			buffer = new byte[10];
			//
			AlraviaMinLibrary.itoh(0, 8, buffer);
			AlraviaMinLibrary.memcpy(upkt, 0, buffer, 0, 8);
			//
			upkt[PKT_TYPE] = (byte) pkt_type;
			//
			AlraviaMinLibrary.itoh(pkt_info, 8, buffer);
			AlraviaMinLibrary.memcpy(upkt, PKT_INFO, buffer, 0, 8);
			//
			AlraviaMinLibrary.itoh(pkt_argc, 4, buffer);
			AlraviaMinLibrary.memcpy(upkt, PKT_ARGC, buffer, 0, 4);
			//
			arg_offset = PKT_ARGV;
			arg_loc = PKT_ARGV + pkt_argc * 4;
			//
			for (i = 0; i < pkt_argc; i++)
			{
				string argi = pkt_argv[i];
				arg_len = argi.Length;
				// Each character is stored as its low byte, and arguments must hold no NUL
				// characters, since sendpkt measures the packet with strlen.
				AlraviaMinLibrary.itoh(arg_len, 4, buffer);
				AlraviaMinLibrary.memcpy(upkt, arg_loc, buffer, 0, 4);
				int j = 0;
				int __arg_loc = arg_loc + 4;
				while (j < arg_len)
				{
					upkt[__arg_loc] = (byte) (argi[j]);
					j++;
					__arg_loc++;
				}
				// The NUL after each argument is overwritten by the next argument's length header;
				// only the one after the last argument remains as the packet end.
				upkt[arg_loc + 4 + arg_len] = 0;
				AlraviaMinLibrary.itoh(arg_loc, 4, buffer);
				AlraviaMinLibrary.memcpy(upkt, arg_offset, buffer, 0, 4);

				// advance string loc
				arg_loc = arg_loc + arg_len + 4;
				// advance to next arg
				arg_offset = arg_offset + 4;
			}
			upkt[arg_loc] = 0;
		}

		public int getpkt(int port, byte[] upkt)
		{
			int len, rlen;
			// Reads at most MAX_RSI_PKTSIZE bytes from the port's driver as one compressed packet;
			// a read of zero or fewer bytes is reported as an ABORT type with upkt left as it was.
			byte[] cpkt = new byte[AlraviaServerInterface.MAX_RSI_PKTSIZE + 1];
			//
			rlen = tcpipTab[port].read(cpkt, AlraviaServerInterface.MAX_RSI_PKTSIZE);
			if (rlen <= 0)
			{
				return PKT_TYPE_ABORT;
			}
			//
			cpkt[rlen] = 0;
			len = uncompresspkt(cpkt, upkt, rlen);
			// bytesReceived counts uncompressed lengths, while sendpkt adds compressed ones to
			// bytesSent.
			bytesReceived += len;
			if (logging)
			{
				string msg = "packet received - compressed=" + rlen + ", uncompressed=" + len;
				logpkt(upkt, "[getpkt]", msg);
			}
			return getpkt_type(upkt);
		}


		public int sendpkt(int port, byte[] upkt, bool info)
		{
			// A negative port, as left by a failed connect, is answered with NOK without touching
			// the network.
			if (port < 0)
			{
				return PKT_TYPE_NOK;
			}

			int rlen, wlen;
			byte[] wstr = new byte[9];
			int ulen;
			byte[] cpkt = new byte[MAX_RSI_PKTSIZE + 1];
			// The length put in the header is the strlen of the built packet, header included; the
			// compressed copy then gets its own length in the same field.
			ulen = AlraviaMinLibrary.strlen(upkt);


			AlraviaMinLibrary.itoh(ulen, 8, wstr);
			AlraviaMinLibrary.memcpy(upkt, 0, wstr, 0, 8);

			wlen = compresspkt(upkt, cpkt, ulen);

			AlraviaMinLibrary.itoh(wlen, 8, wstr);
			AlraviaMinLibrary.memcpy(cpkt, 0, wstr, 0, 8);

			if (logging)
			{
				string msg = "packet sent - compressed=" + wlen + ", uncompressed=" + ulen;
				logpkt(upkt, "[sendpkt]", msg);
			}
			bytesSent += wlen;
			rlen = tcpipTab[port].write(cpkt, wlen);
			// A short write returns -1, which callers comparing with PKT_TYPE_OK treat as failure.
			if (rlen != wlen)
			{
				return -1;
			}
			// With info false no reply is read and OK is returned once the write completes; with
			// info true the reply replaces upkt and its type is returned.
			if (info == false)
			{
				return PKT_TYPE_OK;
			}

			rlen = getpkt(port, upkt);
			return rlen;
		}


		//
		// Run-length compresses a packet. The 8 byte length header is copied
		// unchanged; runs of more than two equal bytes are written as
		// REPEATBYTE, count, byte. A literal REPEATBYTE is escaped as a run of one.
		//
        public int compresspkt(byte[] from, byte[] to, int from_len)
		{
			// Worked example: after the header, AAAAB becomes REPEATBYTE, 4, A, B. The byte in bc
			// waits to see whether the next one repeats it, and bc 0 means nothing is waiting,
			// which holds because input measured with strlen has no zero bytes. A run of two is
			// written as two plain bytes.
			AlraviaMinLibrary.memcpy(to, 0, from, 0, 8);


			byte ch, bc;
			int to_len;
			int to_pos = 8;
			int pos = 8;
			from_len = from_len - 8;
			bc = 0;
			bool in_cn;
			byte cc = 0;
			int cn = -1;
			in_cn = false;
			for (to_len = 0; to_len < from_len; to_len++)
			{
				ch = from[pos++];
				if (in_cn == false)
				{
					if (ch == bc)
					{
						in_cn = true;
						cn = 2;
						cc = ch;
						bc = 0;
					}
					else
					{
						if (bc != 0)
						{
							if (bc == REPEATBYTE)
							{
								to[to_pos++] = (byte) REPEATBYTE;
								to[to_pos++] = 1;
								to[to_pos++] = bc;
							}
							else
							{
								to[to_pos++] = bc;
							}
						}
						bc = ch;
					}
				}
				else
				{
					if (ch == cc)
					{
						cn++;
						// At 128 the count steps back to 127 and the run is written out; the
						// current byte then starts fresh in bc.
						if (cn < 128)
						{
							continue;
						}
						cn--;
					}
					if (cn > 2)
					{
						to[to_pos++] = (byte) REPEATBYTE;
						to[to_pos++] = (byte) cn;
						to[to_pos++] = cc;
					}
					else
					{
						to[to_pos++] = cc;
						to[to_pos++] = cc;
					}
					cn = 0;
					in_cn = false;
					bc = ch;
				}
			}
			if (in_cn == true)
			{
				if (cn > 2)
				{
					to[to_pos++] = (byte) REPEATBYTE;
					to[to_pos++] = (byte) cn;
					to[to_pos++] = cc;
				}
				else
				{
					to[to_pos++] = cc;
					to[to_pos++] = cc;
				}
			}
			if (bc > 0)
			{
				if (bc == REPEATBYTE)
				{
					to[to_pos++] = (byte) REPEATBYTE;
					to[to_pos++] = 1;
					to[to_pos++] = bc;
				}
				else
				{
					to[to_pos++] = bc;
				}
			}
			//
			to[to_pos] = 0;
			// The returned length includes the 8-byte header.
			return to_pos;
		}


        public int uncompresspkt(byte[] from, byte[] to, int from_len)
        {
            // Copies the header, then expands each REPEATBYTE, count, byte triple and copies other
            // bytes as they are. Output is clamped to leave one byte for the terminator, so an
            // oversized input is cut short instead of running past to.
            AlraviaMinLibrary.memcpy(to, 0, from, 0, 8);
            int pos = 8, to_pos = 8;
            from_len = from_len - 8;
            byte ch;
            int cn;
            byte cc;
            int x = 0;
            while (x < from_len)
            {
                ch = from[pos++];
                if (ch == REPEATBYTE)
                {
                    // Two bytes must follow the marker; otherwise decoding stops and the rest is
                    // dropped.
                    if (x + 2 >= from_len)
                        break;
                    ++x;
                    cn = from[pos++];
                    if (cn < 0)
                        cn = cn + 256;
                    ++x;
                    cc = from[pos++];
                    ++x;
                    if (cn > to.Length - 1 - to_pos)
                        cn = to.Length - 1 - to_pos;
                    AlraviaMinLibrary.memset(to, to_pos, cc, cn);
                    to_pos = to_pos + cn;
                }
                else
                {
                    if (to_pos >= to.Length - 1)
                        break;
                    to[to_pos] = ch;
                    to_pos++;
                    ++x;
                }
            }
            to[to_pos] = 0;
            // The returned length includes the 8-byte header.
            return to_pos;
        }

		/// <summary>
		/// Totals are static, summed over every instance and port.
		/// </summary>
		public long getBytesSent()
		{
			return bytesSent;
		}

		public long getBytesReceived()
		{
			return bytesReceived;
		}


		/// <summary>
		/// Two hex digits per byte, so eight bytes become sixteen characters.
		/// </summary>
		private string toHexBuffer(byte[] binbuffer)
		{
			int i;
			byte[] buffer;
			byte[] hexbuffer;
			int databyte;
			int poffset;

			int binsize = binbuffer.Length;


			hexbuffer = new byte[binsize * 2];
			poffset = 0;

			buffer = new byte[80];

			for (i = 0; i < binsize; i++)
			{
				databyte = binbuffer[i];
				AlraviaMinLibrary.itoh(databyte & 255, 2, buffer);
				AlraviaMinLibrary.memcpy(hexbuffer, poffset, buffer, 0, 2);
				poffset += 2;
			}

			return AlraviaSupportClass.ConvertToString(hexbuffer, 0, 0, binsize * 2);
		}

		/// <summary>
		/// With encryption off the text goes unchanged; otherwise its bytes pass through
		/// DesCipher.encrypt and the result is sent as hex text from toHexBuffer.
		/// </summary>
		private string encrypt(string s)
		{
			if (encryption == false)
			{
				return s;
			}
			byte[] bytes = AlraviaSupportClass.ToByteArray(s);
			DesCipher cipher = new DesCipher("KEY_HERE");
			byte[] cipherText = cipher.encrypt(bytes);
			return toHexBuffer(cipherText);
		}

		private string decrypt(string s)
		{
			byte[] bytes = AlraviaSupportClass.ToByteArray(s);
			DesCipher cipher = new DesCipher("KEY_HERE");
			byte[] plainText = cipher.decrypt(bytes);
			return AlraviaSupportClass.ConvertToString(plainText, 0, 0, s.Length);
		}


		/// <summary>
		/// Shared by all instances and never reset here; getBytesSent and getBytesReceived read
		/// them.
		/// </summary>
		private static long bytesSent = 0;
		private static long bytesReceived = 0;
	}
}
