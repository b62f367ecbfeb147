using System;
using System.IO;
using System.Collections;
using System.Net;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Alravia.Data.UniversalDataProvider;
using Alravia;

namespace Alravia.Data
{
	/// <summary> The AlraviaDatabase class allows a program to connect to a relational database management
	/// system, query, edit, insert, and delete data in 32-bit OLE, or 64-bit ODBC
	/// databases and in DBF and XML files.
	/// </summary>
    public class AlraviaDatabase : System.ComponentModel.Component, AlraviaDataAgentInterface
    {
        private String m_ConnectionString;

        /// <param name="connectionString">in the following format
        ///      DataSource -- the name of a database file, the name of a table in an OLE database, and SQL command, or XML,
        ///      Database -- the DSN (Data Source Name) of an ODBC database or the directory that contains the DBF files or the XML document
        ///      server -- the name, or IP address, of the computer that the Alravia database server is running on
        ///      user_id -- Alravia super
        ///      password -- password for Alravia super
        ///	</param>
        public String ConnectionString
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
        /// <summary>Gets or sets the time, in seconds, to wait while trying to establish a connection before terminating the attempt and generating an error. (default = 0 for infinite wait time)</summary>
        public int ConnectionTimeout
        {
            get { return m_ConnectionTimeout; }
            set { m_ConnectionTimeout = value; }
        }
        private String nodeName = "";
        private String userName = "";
        private String password = "";
        private String database = "";
        private String dataSource = "";
        private String dataSourceType = "dbOpenTable";
        private String dataSourceOptions = "dbShared";
        private String connected_nodename = "";
        private String connected_username = "";
        private String connected_password = "";
        private String connected_database = "";
        private ArrayList recordSets = new ArrayList();
        private String _path = "";
        private AlraviaKaleidoscope kaleidoscope;
        private bool encryption = false;
        private int m_ConnectionTimeout = 0;
        private String gatewayType = "";
        private String gatewayNode = "";
        private String gatewayUser = "";
        private String gatewayPassword = "";
        private static String localHost = "";

        /// <summary> Constructs a default database that is not connected to a server.</summary>
        public AlraviaDatabase()
        {
            // Each database object owns its own kaleidoscope. The null checks in the methods below
            // guard against it being missing.
            kaleidoscope = new AlraviaKaleidoscope(this);
            // productID is static, so every instance in the process sets the same value.
            Alravia.Data.AlraviaServerInterface.productID = "DAO"; // Static
            nodeName = "";
        }

        /// <summary>Same as AlraviaDatabase() with the option to create the database object and connect to the server</summary>
        /// <param name="connectionString">in the following format
        ///      DataSource -- the name of a database file, the name of a table in an OLE database, and SQL command, or XML,
        ///      Database -- the DSN (Data Source Name) of an ODBC database or the directory that contains the DBF files or the XML document
        ///      server -- the name, or IP address, of the computer that the Alravia database server is running on
        ///      user_id -- Alravia super
        ///      password -- password for Alravia super
        ///	</param>
        public AlraviaDatabase(String connectionString)
        {
            kaleidoscope = new AlraviaKaleidoscope(this);
            Alravia.Data.AlraviaServerInterface.productID = "DAO"; // Static
            nodeName = "";
            // The object is connected during construction, so failures surface here rather than on
            // a later Open call.
            this.Open(connectionString);
        }

        /// <summary>Opens a connection to a database.</summary>
        /// <remarks>Once the connection is open, it can be used to get and set data.</remarks>
        public void Open()
        {
            this.Open(m_ConnectionString);
        }

        /// <summary>Opens a connection to a database.</summary>
        /// <remarks>Once the connection is open, it can be used to get and set data.</remarks>
        public void Open(String connectionString)
        {
            m_ConnectionString = connectionString;

            // The connection is given this object so that it can connect it using the connection
            // string. The local variable is not kept after this call.
            Alravia.Data.UniversalDataProvider.AlraviaConnection connection = new Alravia.Data.UniversalDataProvider.AlraviaConnection(this);
            connection.Open(m_ConnectionString);
        }

        /// <summary>Closes a connection to a Alravia Database.</summary>
        public void Close()
        {
            // Disconnects only when the server still reports a live connection, so Close on an
            // unconnected object does nothing.
            if (getConnected())
            {
                disconnect();
            }
        }

        /// <summary> Connects to a database server.
        /// 
        /// Establishes direct network lines between the nodes.
        /// Performs a remote login using the userid and password.
        /// Returns true if the connection was successful.
        /// Returns false if the connection failed.
        /// 
        /// This message should appear at the top of every
        /// program that needs access to the database. It only
        /// needs to be executed once. At the end of the program the
        /// disconnect method should be executed.
        /// </summary>
        public virtual bool connect()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return false;
            }
            // The stored node, user, password and database are passed through, so their setters
            // must be called before this overload.
            connect(nodeName, userName, password, database);
            // Returns true on success, which is the opposite of disconnect, shutdown, createFolder
            // and removeFolder. Those return the error flag.
            return !(kaleidoscope.getErr());
        }

        /// <summary> Connects to a database server.
        /// 
        /// Establishes direct network lines between the nodes.
        /// Performs a remote login using the username and password.
        /// 
        /// This message should appear at the top of every
        /// program that needs access to the database. It only
        /// needs to be executed once. At the end of the program the
        /// disconnect method should be executed.
        /// </summary>
        public virtual void connect(String nodename, String username, String password, String database)
        {
            connect(nodename, username, password, database, false);
        }

        /// <summary> Connects to a database server.
        /// 
        /// Establishes direct network lines between the nodes.
        /// Performs a remote login using the username and password.
        /// 
        /// This message should appear at the top of every
        /// program that needs access to the database. It only
        /// needs to be executed once. At the end of the program the
        /// disconnect method should be executed.
        /// </summary>
        public virtual void connect(String nodename, String username, String password, String database, bool pool)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            String node = nodename;
            // "?" or a blank node name means the server runs on the local host. The comparison
            // trims the node name first.
            if (nodename.Trim().ToUpper().Equals("?".ToUpper()) || nodename.Trim().Length == 0)
            {
                node = getHost();
            }
            // A blank database argument falls back to the database set on this object.
            if (database.Trim().Length == 0)
            {
                database = getDatabase();
            }
            // The raw node name is recorded, not the resolved host. isConnectedTo therefore
            // matches on "?" or an empty name as passed. These values are recorded before the
            // connection attempt, so they are set even when it fails.
            connected_nodename = nodename;
            connected_username = username;
            connected_password = password;
            connected_database = database;
            this.nodeName = nodename;
            this.userName = username;
            this.password = password;
            AlraviaKaleidoscope connection = null;

            // Set options on kaleidoscope
            kaleidoscope.setEncryption(encryption);

            // Reusing an existing server connection is attempted only when pool is false. With
            // pool true, a new connection is always opened.
            if (!pool)
            {
                // Returns null if there is no connection available
                connection = kaleidoscope.connectServer(node, username, password, database);
            }
            if (connection == null)
            {
                // Connect to a new server
                kaleidoscope.connect(node, username, password, database);
                if (kaleidoscope.getErr())
                {
                    // On failure the path is not sent. The caller reads the result through getErr
                    // or getConnectErrorMessage.
                    return;
                }
                // The stored data path is reissued as "set path to" so that the newly opened
                // session uses it.
                setPath();
            }
            else
            {
                // Use an existing connection
                kaleidoscope = connection;
                setPath();
            }
        }

        /// <summary> Disconnects from the database server.
        /// 
        /// This message should appear at the end of all programs that
        /// have database access and were opened with the connect method.
        /// It should be the last thing that the program does before it quits.
        /// It frees up valuable memory at both the server and the client.
        /// </summary>
        public virtual bool disconnect()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return false;
            }
            kaleidoscope.disconnect();
            // Returns the error flag, so true here means the disconnect failed.
            return kaleidoscope.getErr();
        }

        /// <summary> Returns the error message, generated by a failed connect, from the server, or an
        /// empty string if the connection was successful.
        /// </summary>
        public String getConnectErrorMessage()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return "";
            }
            return kaleidoscope.getConnectErrorMessage();
        }

        /// <summary> Populates the recordset class based on the source and type.
        /// 
        /// source: name of file(table) that contains the records to be used. This is
        /// just like the source parameter of the Open item in the
        /// File menu in the ALRAVIA database development system.
        /// type:  type of table.  one of:
        /// dbOpenDynamic
        /// dbOpenDynaSet
        /// dbOpenTable
        /// options:
        /// dbReadOnly
        /// dbAppend
        /// dbExclusive
        /// dbShared
        /// 
        /// returns a recordset object that must be defined first. There is one for every open
        /// file (table) that is opened and accessed by the corresponding database
        /// object.
        /// 
        /// 
        /// example usage -  Recordset rsClients = database1.OpenRecordSet("CLIENTS","dbOpenTable","");
        /// 
        /// </summary>
        public virtual AlraviaRecordset openRecordSet(String source)
        {
            // A source that contains a space is treated as a query and opened as "dbDynaset".
            // Anything else is opened as a table. The sharing option defaults to "dbShared" in
            // both cases.
            String dataSource = source;

            // Define defaults
            String type = source.IndexOf(" ") < 0 ? "dbOpenTable" : "dbDynaset";
            String option = "dbShared";

            // Open
            return openRecordSet(dataSource, type, option);
        }

        /// <summary> Populates the recordset class based on the source and type.
        /// 
        /// source: name of file(table) that contains the records to be used. This is
        /// just like the source parameter of the Open item in the
        /// File menu in the ALRAVIA database development system.
        /// type:  type of table.  one of:
        /// dbOpenDynamic
        /// dbOpenDynaSet
        /// dbOpenTable
        /// options:
        /// dbReadOnly
        /// dbAppend
        /// dbExclusive
        /// dbShared
        /// 
        /// returns a recordset object that must be defined first. There is one for every open
        /// file (table) that is opened and accessed by the corresponding database
        /// object.
        /// 
        /// 
        /// example usage -  Recordset rsClients = database1.OpenRecordSet("CLIENTS","dbOpenTable","");
        /// 
        /// </summary>
        [Obsolete()]
        public virtual AlraviaRecordset openRecordSet(String source, String type, String options)
        {

            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return null;
            }
            int recID;
            // A colon after the first character sends the source down the gateway path. A colon at
            // index 0 does not, and that source goes to the local database path.
            if (source.IndexOf(":") > 0)
            {
                recID = openRecordSetGateway(source, type, options);
            }
            else
            {
                // Use database if not using SQL expressions
                if (getDatabase().Length != 0 && kaleidoscope.openDatabase(getDatabase()) < 0)
                {
                    // Open set database has failed
                    return null;
                }
                recID = kaleidoscope.openRecordSet(source, type, options);
            }

            // Negative record IDs are failures. Every failure path returns null, and the cause is
            // left in getErr and message.
            if (recID >= 0)
            {
                // The recordset keeps the source, type, options and server record ID that it was
                // opened with.
                return new AlraviaRecordset(this, source, type, options, recID);
            }
            else if (kaleidoscope.getErr())
            {
                return null;
            }
            return null;
        }
        /// <summary> Executes a Alravia database server statement
        /// 
        /// statement: valid Alravia database server language command as specified in Alravia Language
        /// Reference Manual
        /// 
        /// example usage -  dbConnect.execute("USE CLIENTS");
        /// 
        /// </summary>

        public virtual bool execute(String command)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return false;
            }
            kaleidoscope.execute(command, "");
            // Returns success, taken from the error flag after the command has run.
            return !(getErr());
        }

        /// <summary>Evaluates a Alravia database server string expression</summary>
        public virtual String evaluateString(String expression)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                // The evaluate methods throw when there is no connection object. The file and
                // variable methods instead return -1, null or false.
                throw new System.Exception("Not connected to a server.");
            }

            return kaleidoscope.evaluateCharacter(expression);
        }

        /// <summary>Evaluates a Alravia database server expression</summary>
        public virtual System.Object evaluateObject(String expression)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                throw new System.Exception("Not connected to a server.");
            }

            return kaleidoscope.evaluate(expression).toObject();
        }

        /// <summary>Evaluates a Alravia database server numeric expression</summary>
        public virtual double evaluateDouble(String expression)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                throw new System.Exception("Not connected to a server.");
            }
            AlraviaVariable var = kaleidoscope.evaluate(expression);
            // 'N' is the numeric type code. A null result or any other type throws instead of
            // converting.
            if (var == null || var.dataType != 'N')
            {
                throw new System.Exception("Invalid data type.");
            }
            return var.numericValue;
        }

        /// <summary>Evaluates a Alravia Database server numeric expression</summary>
        public virtual int evaluateInt(String expression)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                throw new System.Exception("Not connected to a server.");
            }
            AlraviaVariable var = kaleidoscope.evaluate(expression);
            if (var == null || var.dataType != 'N')
            {
                throw new System.Exception("Invalid data type.");
            }
            // The cast truncates toward zero, so 3.9 gives 3 and -3.9 gives -3.
            return (int)var.numericValue;
        }

        /// <summary>Evaluates a SQLCNT from Alravia Database server</summary>
        public int sqlcnt()
        {
            // After a failed operation the count is reported as 0 instead of being read from the
            // server.
            if (getErr()) return 0;
            return evaluateInt("SQLCNT");
        }

        /// <summary>Evaluates a Alravia database server date expression</summary>
        public virtual System.DateTime evaluateDate(String expression)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                throw new System.Exception("Not connected to a server.");
            }
            AlraviaVariable var = kaleidoscope.evaluate(expression);
            // 'D' is the date type code, and any other type throws.
            if (var == null || var.dataType != 'D')
            {
                throw new System.Exception("Invalid data type.");
            }
            return var.dateValue;
        }

        /// <summary>Evaluates a Alravia database server logical expression</summary>
        public virtual bool evaluateBoolean(String expression)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                throw new System.Exception("Not connected to a server.");
            }
            AlraviaVariable var = kaleidoscope.evaluate(expression);
            // 'L' is the logical type code, and any other type throws.
            if (var == null || var.dataType != 'L')
            {
                throw new System.Exception("Invalid data type.");
            }
            return var.logicalValue;
        }

        /// <summary>Returns the host name of the host entry for the nodename.</summary>
        public virtual String getInetAddress()
        {
            IPHostEntry hostInfo = null;
            String address;
            try
            {
                // Resolution failures of any kind are swallowed and returned as an empty string.
                hostInfo = Dns.GetHostByName(nodeName);
            }
            catch
            {
                return "";
            }
            address = hostInfo.HostName;
            return address;
        }

        /// <summary>Returns false if the server is not running on local host.</summary>
        public virtual bool isLocalHost()
        {
            // The local host is recognised by "?", the IPv4 loopback literal, or a host entry
            // whose host name starts with "localhost", compared case-insensitively.
            return nodeName.Equals("?")
                || nodeName.Equals("127.0.0.1")
                || getInetAddress().ToLower().StartsWith("localhost");
        }

        /// <summary>Returns the name or address for the local host.</summary>
        public static String getLocalHost()
        {
            // The local host name is cached in a static field that is shared by all instances. The
            // first non-empty result is kept for the life of the process.
            if (localHost.Length > 0) return localHost;
            localHost = new System.Net.IPHostEntry().HostName;
            try
            {
                localHost = new System.Net.IPHostEntry().HostName;

                if (localHost == null)
                    localHost = "127.0.0.1";

                return localHost;
            }
            catch
            {
                // Any exception also caches the loopback address, so the lookup is never retried.
                return localHost = "127.0.0.1";
            }
        }

        /// <summary>Gets the Host Name for the Alravia database server.
        /// (the local host if the Node Name is empty,
        /// else the Node Name).</summary>
        public virtual String getNodeName()
        {
            // A blank node name reports the local host, which matches the choice connect makes for
            // a blank node.
            if (nodeName.Trim().Length == 0)
            {
                return getHost();
            }
            return nodeName;
        }

        /// <summary> Returns the name of the local host.</summary>
        public virtual String getHost()
        {
            return getLocalHost();
        }

        /// <summary>Gets the user name passed to the connect method.</summary>
        public virtual String getUserName()
        {
            return userName;
        }

        /// <summary>Gets the password passed to the connect method.</summary>
        public virtual String getPassword()
        {
            return password;
        }

        /// <summary> Returns true if the database is connected to a database server, false if
        /// the connection has been lost.
        /// </summary>
        public virtual bool getConnected()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return false;
            }
            return kaleidoscope.getConnected();
        }

        // File methods

        /// <summary>Opens the database directory for file operations like deleteFile method.</summary>
        /// <returns>-1 if the directory does not exist</returns>
        public virtual int openDatabase(String directory)
        {
            return kaleidoscope.openDatabase(directory);
        }

        /// <summary>Opens an existing binary file for file handling.</summary>
        /// <returns> handle.
        /// <para>-1 if failure</para>
        /// </returns>
        public virtual int openBinaryFile(String filename, String filemode)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.openBinaryFile(filename, filemode);
        }

        /// <summary>Opens an existing binary file for file handling in read mode.</summary>
        /// <returns> handle.
        /// <para>-1 if failure</para>
        /// </returns>
        public virtual int openBinaryFile(String filename)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.openBinaryFile(filename, "read");
        }

        /// <summary>Creates a file for file handling.</summary>
        /// <returns> handle.
        /// <para>-1 if failure</para>
        /// </returns>
        public virtual int createBinaryFile(String filename)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.openBinaryFile(filename, "write");
        }

        /// <summary>Write a series of bytes to a binary file handle.</summary>
        /// <returns> number of bytes written.
        /// <para>-1 if failure.</para>
        /// </returns>
        public virtual int writeBinaryFile(int handle, byte[] buffer, int len)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.writeBinaryFile(handle, buffer, len);
        }

        /// <summary>Read a series of bytes to a binary file handle.</summary>
        /// <returns> number of bytes read.
        /// <para>-1 if failure.</para>
        /// </returns>
        public virtual int readBinaryFile(int handle, byte[] buffer, int len)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.readBinaryFile(handle, buffer, len);
        }

        /// <summary>Move to a position in a file.</summary>
        /// <returns> Offset from beginning of file.
        /// <para>-1 if failure</para>
        /// </returns>
        public virtual int lseekBinaryFile(int handle, long pos)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.lseekBinaryFile(handle, pos);
        }

        /// <summary>Opens an existing file for file handling.</summary>
        /// <returns> handle.
        /// <para>-1 if failure</para>
        /// </returns>
        public virtual int openTextFile(String filename, String mode)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.openTextFile(filename, mode);
        }

        /// <summary>Opens an existing file for file handling.</summary>
        /// <returns> handle.
        /// <para>-1 if failure</para>
        /// </returns>
        public virtual int openTextFile(String filename)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.openTextFile(filename, "read");
        }

        /// <summary>Creates a file for file handling.</summary>
        /// <returns> handle.
        /// <para>-1 if failure</para>
        /// </returns>
        public virtual int createTextFile(String filename)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.openTextFile(filename, "write");
        }

        /// <summary> Reads position through the end of file, normally used for memo fields.
        /// This will fail if you are not writing ASCII data to the file.  (Usually this
        /// will not happen.)
        /// </summary>
        public virtual String readTextFile(int handle)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return null;
            }
            return kaleidoscope.readTextFile(handle);
        }

        /// <summary>Reads entire file.  This will fail if you are not writing ASCII data to the file.
        /// (Usually this will not happen.)
        /// </summary>
        public virtual String readTextFile(String filename)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return null;
            }
            // The handle is opened and closed inside this call. A failed open returns null, so
            // callers cannot tell an unopened file from a missing connection.
            int handle = openTextFile(filename);
            if (handle < 0)
            {
                return null;
            }
            String contents = readTextFile(handle);
            // The file is closed even when the read returned null, so no handle is left open on
            // the server.
            closeTextFile(handle);
            return contents;
        }

        /// <summary>Reads maxlen bytes through the end of file, normally used for memo fields.
        /// This will fail if you are not writing ASCII data to the file.  (Usually this
        /// will not happen.)
        /// </summary>
        public virtual String readTextFile(int handle, int maxlen)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return null;
            }
            return kaleidoscope.readTextFile(handle, maxlen);
        }

        /// <summary>Reads the next line of a text file.</summary>
        public virtual String readLine(int handle)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return null;
            }
            return kaleidoscope.readLine(handle);
        }

        /// <summary>Write a string of bytes to a text file handle.
        /// The methods getErr and message can be used to determine court/reason for failure
        /// </summary>
        /// <returns> number of bytes written, or -1 on error</returns>
        public virtual int writeTextFile(int handle, String text)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.writeTextFile(handle, text);
        }

        /// <summary>Write a string of bytes and a newline at the end to a text file handle.
        /// The methods getErr and message can be used to determine court/reason for failure
        /// </summary>
        /// <returns> number of bytes written, or -1 on error</returns>
        public virtual int writeLine(int handle, String line)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.writeLine(handle, line);
        }

        /// <summary>Closes a file</summary>
        public virtual void closeTextFile(int handle)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.closeTextFile(handle);
        }

        /// <summary>Closes a file</summary>
        public virtual void closeBinaryFile(int handle)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.closeBinaryFile(handle);
        }

        /// <summary> Creates a new folder.</summary>
        public virtual bool createFolder(String folder)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return false;
            }
            // execute programming language "mkdir" command
            kaleidoscope.execute("mkdir " + folder);
            // Returns the error flag, so true means the mkdir failed. The folder name is appended
            // to the command as given.
            return kaleidoscope.getErr();
        }

        /// <summary> Removes the specified folder.</summary>
        public virtual bool removeFolder(String folder)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return false;
            }
            // execute programming language "rmdir" command
            kaleidoscope.execute("rmdir " + folder);
            // Returns the error flag, so true means the rmdir failed.
            return kaleidoscope.getErr();
        }

        /// <summary>Creates a new memory variable.</summary>
        /// <remarks>The data type depends on how the variable is used</remarks>
        public virtual void createMemoryVariable(String name)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.createMemoryVariable(name);
        }

        /// <summary>Releases a memory variable.</summary>
        public virtual void releaseMemoryVariable(String name)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.releaseMemoryVariable(name);
        }

        /// <summary>Retrieve a memory variable.</summary>
        /// <returns> null if variable is not found.</returns>
        public virtual System.Object getMemoryVariable(String name)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return null;
            }
            AlraviaVariable var = kaleidoscope.getMemoryVariable(name);
            if (var == null)
            {
                return null;
            }
            return var.toObject();
        }

        /// <summary>Set the content of a memory variable.</summary>
        /// <returns> 0 if successful, -1 of failure;</returns>
        public virtual int setMemoryVariable(String name, System.Object value)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.setMemoryVariable(name, value);
        }

        /// <summary>Gets the DataSource passed to the connect method.</summary>
        public virtual String getDataSource()
        {
            return dataSource;
        }

        /// <summary>Gets the Database passed to the connect method.</summary>
        public virtual String getDatabase()
        {
            return database;
        }

        /// <summary>Gets the dataSourceType passed to the connect method</summary>
        public virtual String getDataSourceType()
        {
            return dataSourceType;
        }

        /// <summary>Gets the dataSourceOptions passed to the connect method.</summary>
        public virtual String getDataSourceOptions()
        {
            return dataSourceOptions;
        }

        /// <summary>Sets the Node Name for the AlraviaDatabase object.</summary>
        public virtual void setNodeName(String nodeName)
        {
            this.nodeName = nodeName;
        }

        /// <summary>Sets the User Name for the AlraviaDatabase object so that
        /// no userName needs to be passed to the connect method.</summary>
        public virtual void setUserName(String userName)
        {
            this.userName = userName;
        }

        /// <summary>Sets the User Password for the AlraviaDatabase object so that
        /// no password needs to be passed to the connect method.</summary>
        public virtual void setPassword(String password)
        {
            this.password = password;
        }

        /// <summary>Sets the Data Source for the AlraviaDatabase object so
        /// that no database needs to be passed to the connect method.</summary>
        public virtual void setDataSource(String dataSource)
        {
            this.dataSource = dataSource;
        }

        /// <summary>Sets the database for the AlraviaDatabase object so
        /// that no database needs to be passed to the connect method.</summary>
        public virtual void setDatabase(String database)
        {
            this.database = database;
        }

        /// <summary>Sets the dataSourceType for the AlraviaDatabase object so that
        /// no dataSourceType needs to be passed to the connect method.</summary>
        public virtual void setDataSourceType(String dataSourceType)
        {
            this.dataSourceType = dataSourceType;
        }

        /// <summary>Sets the data SourceOptions for the AlraviaDatabase object so
        /// that no dataSourceOptions needs to be passed to the connect method.</summary>
        public virtual void setDataSourceOptions(String dataSourceOptions)
        {
            this.dataSourceOptions = dataSourceOptions;
        }

        /// <summary>Sets the DataPath for the AlraviaDatabase object so that
        /// the most recently used data path is available to all database
        /// operations.</summary>
        public virtual void setPath(String _path)
        {
            // The path is normalised and stored even without a connection. connect reissues it
            // when it next succeeds.
            this._path = path(_path);
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            // An empty path is stored but never sent, so it does not clear a path already set on
            // the server.
            if (this._path.Length > 0)
            {
                kaleidoscope.execute("set path to " + this._path);
            }
        }

        /// <summary>Gets the DataPath for the AlraviaDatabase object.</summary>
        public virtual String getPath()
        {
            return _path;
        }

        /// <summary> Deletes a file on the Alravia database server.
        /// The methods getErr and message can be used to determine cause of failure.
        /// </summary>
        public virtual bool deleteFile(String filename)
        {
            // Use ALRAVIA
            execute("DELETE FILE " + filename);
            // Returns success, the inverse of getErr. With no connection, getErr is true, so this
            // returns false.
            return !getErr();
        }

        /// <summary> Executes an SQL statement on the Alravia database server.
        /// The methods getErr and message can be used to determine cause of failure.
        /// </summary>
        public virtual int SQLexecute(String command)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            // Use ALRAVIA
            kaleidoscope.SQLexecute(command);
            // 0 means success and -1 means failure. The detail is left in getErr and message.
            if (!getErr()) return 0;
            return -1;
        }

        /// <summary>
        /// Gracefully shut down the Alravia database server
        /// </summary>
        public virtual bool shutdown()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return false;
            }
            kaleidoscope.shutdown();
            // Returns the error flag, so true means the shutdown request failed.
            return kaleidoscope.getErr();
        }

        /// <summary> Returns the Alravia database server error message, or empty string if no error.</summary>
        public virtual String getErrMessage()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return "Not connected to a server";
            }
            return kaleidoscope.getErrMessage();
        }

        /// <summary>Returns the Alravia database server error message, or empty string if no error.</summary>
        [Obsolete("Use message()", false)]
        public virtual String getMessage()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return "Not connected to a server";
            }
            return kaleidoscope.message();
        }

        /// <summary>Returns the Alravia database server error message, or empty string if no error.</summary>
        public virtual String message()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return "Not connected to a server";
            }
            return kaleidoscope.message();
        }

        /// <summary>Returns true if the Alravia database server generated an error in the last operation, if no error occurred, it returns false.</summary>
        public virtual bool getErr()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                // A missing connection counts as an error, while error() reports 0 for the same
                // state.
                return true;
            }
            return kaleidoscope.getErr();
        }

        /// <summary>Returns a number corresponding to the Alravia database server error message, or 0 if no error.</summary>
        public virtual int error()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return 0;
            }
            return kaleidoscope.error();
        }

        /// <summary>Logs all Open, Close, and Disconnect actions between the client application and Alravia Database server to logfile.</summary>
        public virtual void setLogging(bool logging, String logfile)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.setClientLogging(logging, logfile);
        }

        /// <summary>Logs all Open, Close, and Disconnect actions between the client application and Alravia Database server to logfile.</summary>
        public virtual void setLogging(bool logging, StreamWriter logfile)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.setClientLogging(logging, logfile);
        }

        /// <summary>Returns true if the AlraviaDatabase is connected to the host node with the same userid and password.</summary>
        public virtual bool isConnectedTo(String nodename, String username, String password)
        {
            // All three values are compared case-insensitively, the password included. A null
            // argument throws before any comparison is made.
            return nodename.ToUpper().Equals(this.connected_nodename.ToUpper())
                && username.ToUpper().Equals(this.connected_username.ToUpper())
                && password.ToUpper().Equals(this.connected_password.ToUpper());
        }

        /// <summary>Used for query: find all the files that start with <i>pattern</i> on the database server</summary>
        /// <param name="pattern">simple pattern with * and ? to match database files on the database server</param>
        /// <returns>null if the client cannot communicate with the database server or there are no files that match</returns>
        public virtual String[] findFiles(String pattern)
        {
            // The field is checked before getConnected so that a missing connection returns null
            // without a server call.
            if (kaleidoscope == null) return null;
            if (!getConnected()) return null;
            return kaleidoscope.getFileList(pattern);
        }

        #region Event Management

        //----------------------------------------------------------------------
        // C# event model for Alravia DataAgent callbacks.
        [field: NonSerialized]
        public event AlraviaEventHandler OnTransmit;

        /// <summary>Notifies the data consuming application, right before the rows of data are moved from the "wire" to the user application.</summary>
        public virtual bool onTransmit(Object arg)
        {
            // Raising the event with no subscribers would throw, hence the null check. The
            // callback always returns false, whatever the handlers do, and the same holds for
            // every callback below.
            if (OnTransmit != null)
            {
                OnTransmit(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Waits for the data provider to send a message to the data consumer that data is available on the "wire".</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnReceive;

        /// <summary>Waits for the data provider to send a message to the data consumer that data is available on the "wire".</summary>
        public virtual bool onReceive(Object arg)
        {
            if (OnReceive != null)
            {
                OnReceive(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Interrupt the wait for data, so that the data consumer application has a chance to process events, while waiting for data.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnIdle;

        /// <summary>Interrupt the wait for data, so that the data consuming application can process events, while waiting for data.</summary>
        public virtual bool onIdle(Object arg)
        {
            if (OnIdle != null)
            {
                OnIdle(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>This event happens right before the recordset cursor moves the users away from the current record.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnReposition;

        /// <summary>This event happens right before the recordset cursor moves the user away from the current record.</summary>
        public virtual bool onReposition(Object arg)
        {
            if (OnReposition != null)
            {
                OnReposition(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Lockwait gives the windows application a chance to process events while it is waiting for a recordset lock.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnLockwait;

        /// <summary>
        /// Raised while a recordset lock is awaited. It always returns false, so a handler cannot
        /// change the wait through the return value.
        /// </summary>
        public virtual bool onLockwait(Object arg)
        {
            if (OnLockwait != null)
            {
                OnLockwait(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>This event happens right before a record becomes part of the Recordset based on the When clause.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnValidate;

        /// <summary>This event happens right before a record becomes part of the Recordset based on the When clause.</summary>
        public virtual bool onValidate(Object arg)
        {
            if (OnValidate != null)
            {
                OnValidate(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>This event occurs to give the program a chance to veto a record delete.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnDelete;

        /// <summary>This event occurs to give the program a chance to veto a record delete.</summary>
        public virtual bool onDelete(Object arg)
        {
            if (OnDelete != null)
            {
                // Handlers receive only the argument. The return value is always false, so a veto
                // cannot be passed back through it.
                OnDelete(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>StatusChanged is a notification to the user program that the agent has changed the status of a datasource.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnStatusChanged;

        /// <summary>StatusChanged is a notification to the user program that the agent has changed the status of a datasource.</summary>
        public virtual bool onStatusChanged(Object arg)
        {
            if (OnStatusChanged != null)
            {
                OnStatusChanged(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>This event happens right before a record is saved to the database, just before the record pointer moves away from the current record.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnAddNew;
        /// <summary>This event happens right before a record is saved to the database.
        /// Just before the record pointer moves away from the current record.</summary>
        public virtual bool onAddNew(Object arg)
        {
            if (OnAddNew != null)
            {
                OnAddNew(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Notification that the database object is trying to connect.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnConnecting;

        /// <summary>Notification that the database object is trying to connect.</summary>
        public virtual bool onConnecting(Object arg)
        {
            if (OnConnecting != null)
            {
                OnConnecting(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Notification that the database object connected.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnConnected;

        /// <summary>Notification that the database object connected.</summary>
        public virtual bool onConnected(Object arg)
        {
            if (OnConnected != null)
            {
                OnConnected(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Error notification if the deletion of a record or its blob data fails.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnDeleteError;

        /// <summary>Error notification if the deletion of a record or its blob data fails.</summary>
        public virtual bool onDeleteError(Object arg)
        {
            if (OnDeleteError != null)
            {
                OnDeleteError(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Error notification if the database object fails to connect.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnConnectError;

        /// <summary>Error notification if the database object fails to connect.</summary>
        public virtual bool onConnectError(Object arg)
        {
            if (OnConnectError != null)
            {
                OnConnectError(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Error notification if the update of a record or its blob data fails.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnUpdateError;

        /// <summary>Error notification if the update of a record or its blob data fails.</summary>
        public virtual bool onUpdateError(Object arg)
        {
            if (OnUpdateError != null)
            {
                OnUpdateError(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Error notification if validation of the WHEN clause fails.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnValidationError;

        /// <summary>Error notification if validation of the WHEN clause fails.</summary>
        public virtual bool onValidationError(Object arg)
        {
            if (OnValidationError != null)
            {
                OnValidationError(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Error notification if the update occurs or the blob data is not saved.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnAddNewError;

        /// <summary>Error notification if the update occurs or the blob data is not saved.</summary>
        public virtual bool onAddNewError(Object arg)
        {
            if (OnAddNewError != null)
            {
                OnAddNewError(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Notification that the datasource is disconnecting.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnDisconnecting;

        /// <summary>Notification that the datasource is disconnecting.</summary>
        public virtual bool onDisconnecting(Object arg)
        {
            if (OnDisconnecting != null)
            {
                OnDisconnecting(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Notification that the database object disconnected.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnDisconnected;

        /// <summary>Notification that the database object disconnected.</summary>
        public virtual bool onDisconnected(Object arg)
        {
            if (OnDisconnected != null)
            {
                OnDisconnected(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        /// <summary>Update notification.</summary>
        [field: NonSerialized]
        public event AlraviaEventHandler OnUpdate;
        /// <summary>Raises the update notification.</summary>
        public virtual bool onUpdate(Object arg)
        {
            if (OnUpdate != null)
            {
                OnUpdate(this, new AlraviaEventArgs(arg));
            }
            return false;
        }

        #endregion

        /// <summary> Returns a live connection to the database kaleidoscope if the connect method was
        /// successful, null if it was not.
        /// </summary>
        public virtual System.Object getKaleidoscope()
        {
            // Callers throughout the class discard this result and test the field directly. This
            // method only exposes the current instance, which may be a pooled one.
            return kaleidoscope;
        }

        /// <summary>When chained to a Form object, applications can respond when a timer fires.</summary>
        public virtual bool onTimer(System.Object arg)
        {
            // Always returns false, and no event is raised.
            return false;
        }

        /// <summary>Error callback; returns false.</summary>
        public virtual bool onError(Object arg)
        {
            return false;
        }

        // File methods

        /// <summary> Creates a new Memo File on the Alravia database server.
        /// The methods getErr and message can be used to determine cause of failure.
        /// </summary>
        /// <returns> number of the field descriptor, or -1 on error</returns>
        public virtual int createField(String fieldname, int workarea)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            // A negative work area leaves the currently selected recordset in place. Otherwise
            // that work area is selected first, and it stays selected after the call.
            if (workarea >= 0) kaleidoscope.selectRecordSet(workarea);
            return kaleidoscope.createField(fieldname);
        }

        /// <summary> Write bytes to a text field</summary>
        /// <returns> number of bytes written, or -1 on error
        /// The methods getErr and message can be used to determine court/reason for failure
        /// </returns>
        public virtual int writeField(int handle, byte[] buffer, int len)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.writeField(handle, buffer, len);
        }

        /// <summary> Read bytes in a Alravia text field</summary>
        /// <returns> number of bytes read, or -1 on error
        /// The methods getErr and message can be used to determine court/reason for failure
        /// </returns>
        public virtual int readField(int handle, byte[] buffer, int len)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            return kaleidoscope.readField(handle, buffer, len);
        }

        /// <summary> Closes a field descriptor
        /// The methods getErr and message can be used to determine court/reason for failure
        /// </summary>
        public virtual void closeField(int handle)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.closeField(handle);
        }

        /// <summary> Opens a Memo field of a Alravia database server.
        /// The methods getErr and message can be used to determine cause of failure.
        /// </summary>
        /// <returns> field descriptor number or -1 on error</returns>
        public virtual int openField(String fieldname, int workarea)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            // Same rule as createField: a negative work area keeps the current selection, and a
            // non-negative one changes it for later calls too.
            if (workarea >= 0) kaleidoscope.selectRecordSet(workarea);
            return kaleidoscope.openField(fieldname);
        }

        private int openRecordSetGateway(String source, String type, String options)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return -1;
            }
            parseDataSource(source);
            if (dataSource == null || dataSource.Trim().Length == 0)
            {
                return -1;
            }
            int recID = kaleidoscope.openRecordSetGateway(dataSource, type, options, 
                getGatewayString(), getAlias(dataSource));
            return recID;
        }
        private void parseDataSource(String source)
        {
            // Splits on colons, trimming each piece, then unpacks by token count.
            // "odbc:SQLServer@svrName:DatabaseName" gives three tokens, so gatewayType becomes
            // "odbc:SQLServer@svrName" and the data source becomes "DatabaseName". Node, user and
            // password are set only when there are more than 3, 4 and 5 tokens. Otherwise they
            // keep whatever an earlier call on this object left in them.
            String[] token = split(source, ":");
            // Error if we don't have at least three tokens
            // e.g.  odbc:SQLServer@svrName:DatabaseName
            if (token.Length < 3)
            {
                // With fewer than three tokens the data source is cleared. openRecordSetGateway
                // treats an empty data source as a failure and returns -1 without contacting the
                // server.
                dataSource = "";
                return;
            }
            else
            {
                // Reconstruct ODBC gateway string, e.g.  odbc:SQLServer
                gatewayType = token[0] + ":" + token[1];
                // For a six-token source "t0:t1:host:usr:pw:tbl", token[2] is the node, token[3]
                // the user and token[4] the password. The last token is always the data source,
                // whatever the count.
                if (token.Length > 3) gatewayNode = token[2];
                if (token.Length > 4) gatewayUser = token[3];
                if (token.Length > 5) gatewayPassword = token[4];
                // Last token is the dataSource name
                dataSource = token[token.Length - 1];
            }
        }
        private String getGatewayString()
        {
            // If ODBC gateway string already exists, don't change it
            if (gatewayType.Length > 5 && gatewayType.StartsWith("odbc:")) return gatewayType;
            // Set nodeName if default
            if (gatewayNode.ToUpper().Equals("?".ToUpper()) || gatewayNode.Length == 0)
            {
                gatewayNode = getHost();
            }
            // Put odbc type, node, user, password into string
            String gatewayString = gatewayType;
            gatewayString += '@';
            gatewayString += gatewayNode;
            gatewayString += ':';
            gatewayString += gatewayUser;
            gatewayString += '/';
            gatewayString += gatewayPassword;
            return gatewayString;
        }

        private String getAlias(String qry)
        {
            // A source with no space is taken to be a plain table name and is used as its own
            // alias. "CLIENTS" gives "CLIENTS", with case kept.
            if (qry.IndexOf(' ') < 0) return qry;
            // Lowercasing here makes the " from " search case-insensitive. It also means any alias
            // taken from a query comes back in lower case.
            qry = qry.ToLower();

            int fromStart = qry.IndexOf(" from ");
            // A query without " from " (spaces on both sides) gets an empty alias.
            if (fromStart < 0) return "";
            // 6 is the length of " from ". After trimming, the alias is the text up to the first
            // comma, space or tab. "SELECT * FROM Clients, Orders" gives "clients".
            qry = qry.Substring(fromStart + 6).Trim();  // Delete "FROM " from search string
            var buffer = new System.Text.StringBuilder();
            for (int i = 0; i < qry.Length; ++i)
            {
                char c = qry[i];
                if (c == ',' || c == ' ' || c == '\t')
                    break;
                else
                    buffer.Append(c);
            }
            return buffer.ToString();
        }

        private void setPath()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            // Uses the stored path. An empty value sends nothing.
            String currentPath = getPath();
            if (currentPath.Length > 0)
            {
                kaleidoscope.execute("set path to " + currentPath);
            }
        }
        private String path(String s)
        {
            // Appends a trailing separator of the kind already in use. "c:\data" gives "c:\data\"
            // and "/usr/data" gives "/usr/data/". A path containing no separator, including "", is
            // returned unchanged.
            if (s.IndexOf('/') >= 0)
            {
                if (!s.EndsWith("/"))
                {
                    s += "/";
                }
            }
            else if (s.IndexOf('\\') >= 0)
            {
                if (!s.EndsWith("\\"))
                {
                    s += "\\";
                }
            }
            return s;
        }
        private bool connectGateway(String servertype)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                // With no connection object this returns true, the same value that a successful
                // gateway connect gives.
                return true;
            }
            connectGateway(servertype, nodeName, userName, password, database);
            return !(kaleidoscope.getErr());
        }
        private bool connectGateway(String servertype, String nodename, String username, String password, String database)
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return true;
            }
            kaleidoscope.connectGateway(servertype, nodename, username, password, database);
            return !(kaleidoscope.getErr());
        }
        private void disconnectGateway()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.disconnectGateway();
        }
        private static int atoi(String buf)
        {
            int i, length, digit, answer;
            char c;
            String temp = buf.Trim();
            length = temp.Length;
            // Reads leading decimal digits only, after trimming. "12ab" gives 12, "-5" gives 0 and
            // "" gives 0. Values too large for an int wrap, because arithmetic is unchecked by
            // default.
            for (i = 0, answer = 0; i < length; i++) {
                c = temp[i];
                if (c < '0' || c > '9') break;
                digit = c - '0';
                answer = answer * 10 + digit;
            }
            return answer;
        }

        private static bool isNumeric(String s)
        {
            // An empty string has no non-digit, so it counts as numeric.
            for (int i = 0; i < s.Length; i++)
            {
                if (!Char.IsDigit(s[i])) return false;
            }
            return true;
        }
        private static String[] split(String s, String sep)
        {
            ArrayList stringList = new ArrayList();
            AlraviaSupportClass.Tokenizer tokenizer = new AlraviaSupportClass.Tokenizer(s, sep);
            String token = null;
            int count = 0;
            while (tokenizer.HasMoreTokens())
            {
                // Tokens are trimmed, so "odbc : SQLServer" gives "odbc" and "SQLServer".
                token = tokenizer.NextToken().Trim();
                stringList.Add(token);
                count++;
            }
            String[] stringArray = new String[stringList.Count];
            for (count = 0; count < stringList.Count; count++)
            {
                stringArray[count] = (String)stringList[count];
            }
            return stringArray;
        }

        /// <summary> Turns on the encryption of all TCP/IP sockets opened through Kaleidoscope odbc calls
        /// (data and record set streams).  By default, encryption is off.  This call must be made
        /// before openning recordsets.  It affects subsequent odbc calls.
        /// </summary>
        public virtual void setEncryption(bool b)
        {
            // Only stored here. It takes effect when connect next runs.
            encryption = b;
        }

        /// <summary>Returns true if encryption is turned on and false otherwise.  See setEncryption for more details.</summary>
        public virtual bool getEncryption()
        {
            return encryption;
        }

        /// <summary>When used with SQL databases, the server will buffer all SQL execute calls until a commit or rollback occurs.</summary>
        public void beginTrans()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.beginTrans();
        }

        /// <summary>When used with SQL databases, the server will commit the SQL execute calls placed in the transaction buffer.</summary>
        public void endTrans()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            kaleidoscope.endTrans();
        }

        /// <summary>When used with SQL databases, the server will commit the SQL execute calls placed in the transaction buffer.  This method is identical to endTrans.  It is provided for consistency with other Alravia database methods beginning with the concepts "begin", "end", "commit", and "rollback".</summary>
        public void commitTrans()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            // Calls the server's commit directly, which is separate from endTrans.
            kaleidoscope.commitTrans();
        }

        /// <summary>When used with SQL databases, the server will rollback the SQL execute calls placed in the transaction buffer.</summary>
        public void rollbackTrans()
        {
            getKaleidoscope();
            if (kaleidoscope == null)
            {
                return;
            }
            // Discards the buffered SQL. With no connection this is silently skipped, as are the
            // other transaction calls.
            kaleidoscope.rollbackTrans();
        }
    }
}
