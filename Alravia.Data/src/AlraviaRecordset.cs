using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using Alravia.Data;

namespace Alravia.Data
{
	/// <description>
	/// The <B>AlraviaRecordset</B> object provides methods to access and manipulate data contained in the 
	/// database. A recordset can be a client table, server view, network database structure or any other 
	/// data gateway. 	
	/// </description>
	public class AlraviaRecordset : Component
	{
		public AlraviaDatabase connection
		{
			get
			{
				return m_connection;
			}

			set
			{
				if(value != null)
				{
					m_connection = value;
					dai = value;
					// Setting a connection replaces the engine used by every call. Setting null
					// clears only the connection and leaves the current engine in place.
					kaleidoscope = (AlraviaKaleidoscope) m_connection.getKaleidoscope();
				}
				else
				{
					m_connection = null;
				}
			}
		}

		public Object this [ System.String index]
		{
			get
			{
				return getFields(index);
			}

			set
			{
				setFieldValue(index, value);	
			}
		}

		public Object this [ int index]
		{
			get
			{
				return getFields(fieldName(index));
			}

			set
			{
				setFieldValue(fieldName(index), value);
			}
		}

		public bool Eof
		{
			get
			{
				return getEof();
			}
		}

		public bool Bof
		{
			get
			{
				return getBof();
			}
		}

		public bool Deleted
		{
			get
			{
				return getDeleted();
			}
		}

		public int RecordCount
		{
			get
			{
				return getRecordCount();
			}
		}

		public int UpdateCount
		{
			get
			{
				return getUpdateCount();
			}
		}

		public bool IsLocked
		{
			get
			{
				return getIsLocked();
			}
		}

		public int AbsolutePosition
		{
			get
			{
				return getAbsolutePosition();
			}

			set
			{
				setAbsolutePosition(value);	
			}
		}

		public int FieldCount
		{
			get
			{
				return getFieldCount();
			}
		}

		public bool NoMatch
		{
			get
			{
				return getNomatch();
			}
		}

		public bool Found
		{
			get
			{
				return getFound();
			}
		}

		public bool LockEdits
		{
			get
			{
				return getLockEdits();
			}

			set
			{
				setLockEdits(value);
			}
		}

		public bool Cancel
		{
			get
			{
				return getCancel();
			}

			set
			{
				setCancel(value);
			}
		}

		public bool LockWait
		{
			get
			{
				return getLockwait();
			}

			set
			{
				setLockwait(value);
			}
		}

		public String Index
		{
			get
			{
				return getIndex();
			}

			set
			{
				setIndex(value);
			}
		}

		public String Sort
		{
			get
			{
				return getSort();
			}

			set
			{
				setSort(value);
			}
		}

		public String Bookmark
		{
			get
			{
				return getBookmark();
			}
		}

		public bool Updatable
		{
			get
			{
				return getUpdatable();
			}
		}

		public bool Restartable
		{
			get
			{
				return getRestartable();
			}
		}

		public int EditMode
		{
			get
			{
				return getEditMode();
			}
		}

		public String Message
		{
			get
			{
				return getMessage();
			}
		}


		public DateTime DateCreated
		{
			get
			{
				return getDateCreated();
			}
		}

		public DateTime LastModified
		{
			get
			{
				return getLastModified();
			}
		}

		public DateTime LastUpdated
		{
			get
			{
				return getLastUpdated();
			}
		}

		public String DataSource
		{
			get
			{
				return getDataSource();
			}

			set
			{
				setDataSource(value);
			}

		}

		public String DataSourceType
		{
			get
			{
				return getDataSourceType();
			}

			set
			{
				setDataSourceType(value);
			}
		}

		public String DataSourceOptions
		{
			get
			{
				return getDataSourceOptions();
			}

			set
			{
				setDataSourceOptions(value);
			}
		}

		public String Filter
		{
			get
			{
				return getFilter();
			}

			set
			{
				setFilter(value);
			}
		}

		public String ErrMessage
		{
			get
			{
				return getErrMessage();
			}
		}

		public bool Err
		{
			get
			{
				return getErr();
			}
		}

		public string TransactionLevel
		{
			get
			{
				return getTransactionLevel();
			}
			set
			{
				setTransactionLevel(value);
			}
		}

		public bool WasUpdated
		{
			get
			{
				return getWasUpdated();
			}
		}

		public bool AutoLock
		{
			get
			{
				return getAutoLock();
			}
			set
			{
				setAutoLock(value);
			}
		}

		private AlraviaDataAgentInterface dai;
		private String database;
		private String dataSource;
		private String dataSourceType;
		private String dataSourceOptions;
		private bool m_lockWait;

		private int recordSet;
		private AlraviaKaleidoscope kaleidoscope;
		private AlraviaDatabase m_connection;

		private bool m_lockEdits;
		// gateway properties
		private String gateway;
		private String gatewayType;
		private String gatewayNode;
		private String gatewayUser;
		private String gatewayPassword;
		private String gatewayDatabase;

		private String filter = "";
		private String index = "";
		private String _sort = "";
		private String validationRule = "";
		private String validationText = "";
		private string transactionLevel;
		private Object[][] cache;

		/// <summary>
		/// Create a new recordset object.
		/// </summary>
		public AlraviaRecordset()
		{
			init();
			kaleidoscope = null;
			dataSource = "";
			dataSourceType = "";
			dataSourceOptions = "";
			recordSet = -1;
			cache = null;
		}

		/// <summary>
		/// Create a recordset bound to an existing work area of the specified database.
		/// </summary>
		public AlraviaRecordset(AlraviaDatabase server, String source, string type, string options, int workarea)
		{
			init();
			dai = server;
			kaleidoscope = (AlraviaKaleidoscope) server.getKaleidoscope();
			dataSource = source;
			dataSourceType = type;
			dataSourceOptions = options;
			// This wraps a work area that is already open, so no open is needed before use.
			recordSet = workarea;
			cache = null;
		}

		/// <summary>
		/// Open a data source.
		/// </summary>
		public virtual bool open(String source)
		{
			dataSource = source;
			// A space anywhere after the first character marks the source as a query, so it is
			// opened as a dynaset. Otherwise the stored type is kept.
			if(source.IndexOf(' ') > 0)
			{
				dataSourceType = "dbDynaset";
			}
			return this.open(dataSource, dataSourceType, dataSourceOptions);
		}

		/// <summary>
		/// Open a data source using specific parameters.
		/// </summary>
		public virtual bool open(String source, String type, String opt)
		{
			dataSource = source;
			dataSourceType = type;
			dataSourceOptions = opt;
			return this.open();
		}

		/// <summary>
		/// Close the current recordset, not the data source.
		/// </summary>
		public virtual bool close()
		{
			// Closing is allowed again after the recordset is already closed. It returns true
			// without touching the engine.
			if(kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.close();
			this.recordSet = -1;
			// This returns the engine's error flag, so false means success, as with open.
			return kaleidoscope.getErr();
		}

		/// <summary>
		/// Get a list of field names found in the recordset
		/// </summary>
		public virtual String[] getFieldList()
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return null;
			}

			kaleidoscope.selectRecordSet(recordSet);
			int count = kaleidoscope.fieldCount();

			String[] array = new String[count];

			for(int i = 1; i <= count; ++i)
			{
				String name = kaleidoscope.fieldName(i).ToLower();
				// Names are returned with only the first letter capitalized: "CUSTNAME" gives
				// "Custname". An empty name throws here.
				array[i - 1] = name.Substring(0, 1).ToUpper() + name.Substring(1, name.Length - 1);
			}

			return array;
		}

		/// <summary>
		/// Get the string value of a specified field
		/// </summary>
		public virtual System.String getString(System.String name)
		{
			Object val = getFields(name);
			if(val == null)
			{
				return null;
			}
			return val.ToString();
		}

		/// <summary>
		/// Get the string value of a specified field.
		/// </summary>
		public virtual System.String getString(int n)
		{
			Object val = getFields(fieldName(n));
			if(val == null)
			{
				return null;
			}
			if(fieldType(n) == 'D')
			{
				// Date fields come back in the current culture's short date format.
				// getString(string) does not format dates.
				return ((DateTime)val).ToShortDateString();
			}
			return val.ToString();
		}
		public virtual double getDouble(String name)
		{
			Object val = getFields(name);
			if(val == null)
			{
				return 0;
			}
			// Numeric fields come back as Double. Any other type, such as a date or a string,
			// gives 0 and not an error.
			if(val is Double)
			{
				return ((System.Double) val);
			}
			else
			{
				return 0;
			}
		}

		public virtual float getFloat(String name)
		{
			Object val = getFields(name);
			if(val == null)
			{
				return 0;
			}
			// Values outside the float range become infinity rather than throwing.
			if(val is Double)
			{
				return (float) ((System.Double) val);
			}
			else
			{
				return 0;
			}
		}
		public virtual double getFloat(int n)
		{
			Object val = getFields(fieldName(n));
			if(val == null)
			{
				return 0.0f;
			}
			if(val is Double)
			{
				return (float) ((System.Double) val);
			}
			else
			{
				return 0.0f;
			}
		}

		public virtual decimal getDecimal(int n )
		{
			return new decimal( getDouble( n ));
		}
        
		public virtual decimal getDecimal(string s )
		{
			return new decimal( getDouble( s ));
		}

		public virtual double getDouble(int n)
		{
			Object val = getFields(fieldName(n));
			if(val == null)
			{
				return 0.0;
			}
			if(val is Double)
			{
				return ((Double) val);
			}
			else
			{
				return 0;
			}
		}

		public virtual int getInt(String name)
		{
			Object val = getFields(name);
			if(val == null)
			{
				return 0;
			}
			if(val is Double)
			{
				// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
				return (int) ((Double) val);
			}
			else
			{
				return 0;
			}
		}

		public virtual int getInt(int n)
		{
			Object val = getFields(fieldName(n));
			if(val == null)
			{
				return 0;
			}
			if(val is Double)
			{
				return (int) ((Double) val);
			}
			else
			{
				return 0;
			}
		}

		public virtual long getLong(String name)
		{
			Object val = getFields(name);
			if(val == null)
			{
				return 0;
			}
			if(val is Double)
			{
				return (long) ((Double) val);
			}
			else
			{
				return 0;
			}
		}

		public virtual long getLong(int n)
		{
			Object val = getFields(fieldName(n));
			if(val == null)
			{
				return 0;
			}
			if(val is Double)
			{
				return (long) ((Double) val);
			}
			else
			{
				return 0;
			}
		}

		public virtual short getShort(String name)
		{
			Object val = getFields(name);
			if(val == null)
			{
				return 0;
			}
			if(val is Double)
			{
				return (short) ((Double) val);
			}
			else
			{
				return 0;
			}
		}

		public virtual short getShort(int n)
		{
			Object val = getFields(fieldName(n));
			if(val == null)
			{
				return 0;
			}
			if(val is Double)
			{
				return (short) ((Double) val);
			}
			else
			{
				return 0;
			}
		}

		public virtual bool getBoolean(String name)
		{
			Object val = getFields(name);
			if(val == null)
			{
				return false;
			}

			return (val is Boolean && (bool)val);
		}


		public virtual bool getBoolean(int n)
		{
			Object val = getFields(fieldName(n));
			if(val == null)
			{
				return false;
			}

			return (val is Boolean && (bool)val);
		}

		public virtual DateTime getDate(String name)
		{
			Object val = getFields(name);
			if(val == null)
			{
				return AlraviaMinLibrary.NULLDATE;
			}
			if(val is DateTime)
			{
				return ((DateTime) val);
			}
			else
			{
				return AlraviaMinLibrary.NULLDATE;
			}
		}

		public virtual DateTime getDate(int n)
		{
			Object val = getFields(fieldName(n));
			if(val == null)
			{
				return AlraviaMinLibrary.NULLDATE;
			}
			if(val is DateTime)
			{
				return ((DateTime) val);
			}
			else
			{
				return AlraviaMinLibrary.NULLDATE;
			}
		}

		/// <summary>
		/// Get a character from a field
		/// </summary>
		public virtual System.Char getChar(int n)
		{
			return (char) this.getByte(fieldName(n));
		}

		/// <summary>
		/// Get a byte from a field
		/// </summary>
		public virtual byte getByte(int n)
		{
			return getByte(fieldName(n));
		}

		/// <summary>
		/// Get information on the specified field.
		/// </summary>
		public virtual String fieldInfo(int i)
		{
			// Width is shown for Char and Numeric fields, and the scale is added only for Numeric:
			// "Price      Numeric(10,2)".
			String par1 = (this.fieldType(i) == 'C' || this.fieldType(i) == 'N') ? "" + this.fieldWidth(i) : "";
			String par2 = (this.fieldType(i) == 'N') ? "," + this.fieldScale(i) : "";
			return this.rpad(this.fieldName(i), 11) + this.fieldTypeName(i) + (((par1 + par2).Length > 0) ? "(" : "") + par1 + par2 + (((par1 + par2).Length > 0) ? ")" : "");
		}

		private String rpad(System.String s, int width)
		{
			return s.PadRight(width);
		}

		/// <summary>
		/// Get a byte from a field
		/// </summary>
		public virtual byte getByte(System.String fieldname)
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null)
			{
				return 0;
			}

			this.kaleidoscope.selectRecordSet(this.recordSet);
			Byte[] buf = (Byte[]) kaleidoscope.getObject(fieldname);
			// An empty or null buffer makes this indexing throw; only a missing engine returns 0.
			byte val = buf[0];
			return val;
		}

		/// <summary>
		/// Get a byte from a field
		/// </summary>
		public virtual byte[] getBytes(System.String fieldname)
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null)
			{
				return null;
			}

			this.kaleidoscope.selectRecordSet(this.recordSet);
			return (byte[]) kaleidoscope.getObject(fieldname);
		}

		public virtual byte[] getBytes(int n)
		{
			return this.getBytes(fieldName(n));
		}

		/// <summary>
		/// Set a string value in the specified field
		/// </summary>
		public virtual bool setString(int n, String val)
		{
			return setString(fieldName(n), val);
		}

		/// <summary>
		/// Set a string value in the specified field name
		/// </summary>
		public virtual bool setString(String name, String val)
		{
			// With no open recordset, the setters return true, the same as success.
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set a double precision value in the specified field
		/// </summary>
		public virtual bool setDouble(int n, double val)
		{
			return setDouble(fieldName(n), val);
		}

		/// <summary>
		/// Set a double precision value in the specified field
		/// </summary>
		public virtual bool setDouble(String name, double val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set a integer value in the specified field
		/// </summary>
		public virtual bool setInt(int n, int val)
		{
			return setInt(fieldName(n), val);
		}

		/// <summary>
		/// Set a integer value in the specified field
		/// </summary>
		public virtual bool setInt(String name, int val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable((double) val));
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set a long value in the specified field
		/// </summary>
		public virtual bool setLong(int n, long val)
		{
			return setLong(fieldName(n), val);
		}

		/// <summary>
		/// Set a long value in the specified field
		/// </summary>
		public virtual bool setLong(String name, long val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable((double) val));
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set a short in the specified field
		/// </summary>
		public virtual bool setShort(int n, short val)
		{
			return setShort(fieldName(n), val);
		}

		/// <summary>
		/// Set a short value in the specified field
		/// </summary>
		public virtual bool setShort(String name, short val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable((double) val));
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set a boolean value in the specified field
		/// </summary>
		public virtual bool setBoolean(int n, bool val)
		{
			return setBoolean(fieldName(n), val);
		}

		/// <summary>
		/// Set a boolean value in the specified field
		/// </summary>
		public virtual bool setBoolean(System.String name, bool val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set a date value in the specified field
		/// </summary>
		public virtual bool setDate(int n, DateTime val)
		{
			return setDate(fieldName(n), val);
		}

		/// <summary>
		/// Set a date value in the specified field
		/// </summary>
		public virtual bool setDate(System.String name, DateTime val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}


		/// <summary>
		/// Return true if the current record is marked as deleted.
		/// </summary>
		public virtual bool getDeleted()
		{
			return this.deleted();
		}

		public virtual bool deleted()
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return false;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.deleted();
		}

		/// <summary>
		/// Determines if the record pointer is at the beginning of the recordset.
		/// </summary>
		public virtual bool getBof()
		{
			return this.bof();
		}

		public virtual bool bof()
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return false;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getBof();
		}

		/// <summary>
		/// Update the current record.
		/// </summary>
		public virtual void update()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.update();
		}

		public virtual void edit()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.edit();
		}

		/// <summary>
		/// mark the current record as deleted.
		/// </summary>
		public virtual void delete()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.delete();
		}

		/// <summary>
		/// Move to the next record in the recordset.
		/// </summary>
		public virtual void moveNext()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.moveNext();
		}

		/// <summary>
		/// Reposition the recordset on the current record.
		/// </summary>
		public virtual void moveCurrent()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.moveCurrent();
		}

		/// <summary>
		/// Retrieves a Boolean value indicating whether the current record is being edited.
		/// </summary>
		public virtual bool getIsLocked()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return false;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			// Edit mode 1 is what this class reports as locked.
			return this.getEditMode() == 1;
		}

		/// <summary>
		/// Move back one record.
		/// </summary>
		public virtual void movePrevious()
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.movePrevious();
		}

		/// <summary>
		/// Set the record pointer to the specified record number.
		/// </summary>
		public virtual void setAbsolutePosition(int pos)
		{
			this.getKaleidoscope();

			// Position 0 is accepted here, but moveAbsolute needs a position of at least 1.
			if(this.kaleidoscope == null || recordSet < 0 || pos < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(recordSet);
			this.kaleidoscope.setAbsolutePosition(pos);
		}

		/// <summary>
		/// Return the current record number.
		/// </summary>
		public virtual int getAbsolutePosition()
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return - 1;
			}

			kaleidoscope.selectRecordSet(recordSet);
			return this.kaleidoscope.getAbsolutePosition();
		}

		/// <summary>
		/// Set the record pointer to the specified record number.
		/// </summary>
		public virtual void moveAbsolute(int pos)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0 || pos <= 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(recordSet);
			this.kaleidoscope.setAbsolutePosition(pos);
		}

		/// <summary>
		/// Move to the first record in the recordset.
		/// </summary>
		public virtual void moveFirst()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.moveFirst();
		}

		/// <summary>
		/// Move to the last record in the recordset.
		/// </summary>
		public virtual void moveLast()
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.moveLast();
		}

		/// <summary>
		/// Seek a key value in the index using the specified operator.
		/// </summary>
		public virtual void seek(System.String op, System.String key)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.seek(op, key);
		}

		/// <summary>
		/// Create a new record in the the data source
		/// </summary>
		public virtual void addNew()
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.addNew();
		}

		public virtual void cancelUpdate()
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.cancelUpdate();
		}

		/// <summary>
		/// Finds the first record in the recordset that satisfies the filter
		/// </summary>
		public virtual void findFirst(System.String selection)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.findFirst(selection);
		}

		/// <summary>
		/// Finds the next record in the recordset that satisfies the filter
		/// </summary>
		public virtual void findNext(System.String selection)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.findNext(selection);
		}

		/// <summary>
		/// Finds the previous record in the recordset that satisfies the filter
		/// </summary>
		public virtual void findPrevious(System.String selection)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.findPrevious(selection);
		}

		/// <summary>
		/// Finds the last record in the recordset that satisfies the filter
		/// </summary>
		public virtual void findLast(System.String selection)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.findLast(selection);
		}

		/// <summary>
		/// Move the record pointer either forward or backward.
		/// </summary>
		public virtual void move(int rows, System.String bookmark)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.move(rows, bookmark);
		}

		/// <summary>
		/// Retrieves a new set of records from the data source.
		/// </summary>
		public virtual void requery()
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null)
			{
				return;
			}

			// The auto-refresh setting is saved and then switched off for the reopen. It is put
			// back on both paths so that a failed open does not leave it off.
			bool auto = kaleidoscope.getAutoRefresh();
			this.close();
			kaleidoscope.setAutoRefresh(false);
			// The reopen passes false so that it does not move to the first record itself;
			// moveFirst runs only after auto-refresh has been restored.
			this.open(false);

			if(this.recordSet < 0)
			{
				kaleidoscope.setAutoRefresh(auto);
				return;
			}

			kaleidoscope.setAutoRefresh(auto);
			this.moveFirst();
		}

		public virtual void fillCache(int rows, System.String bookmark)
		{
			if(bookmark != null)
				this.move(0, bookmark);
			// The position is saved and then restored because filling the cache walks forward with
			// moveNext.
			int current = this.getAbsolutePosition();
			this.cache = this.fillCache(rows);
			this.setAbsolutePosition(current);
		}

		/// <summary>
		/// Get the next specified number of rows from the current position in the 
		/// recordset. The field values, record number and deleted flag are returned for each row.
		/// </summary>
		private Object[][] fillCache(int count)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return null;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			// The row count caps the loop. A count of -1 (closed) gives no rows, and the trimmed
			// copy below then has zero length.
			int rows = this.getRecordCount();

			int fields = this.getFieldCount();
			Object[][] matrix = new Object[count][];
			for(int i = 0; i < count; i++)
			{
				// Each row has two extra slots: [fields] holds the record number and [fields+1]
				// holds the deleted flag.
				matrix[i] = new Object[fields + 2];
			}

			int r;
			int f;
			for(r = 0; r < rows && r < count; r++)
			{
				for(f = 0; f < fields; f++)
				{
					// The field index f is 0-based and fieldName adds 1 for the engine.
					matrix[r][f] = this.getFields(fieldName(f));
				}
				matrix[r][fields] = this.getRecordNumber();
				matrix[r][fields + 1] = this.getDeleted();
				this.moveNext();
				if(this.getEof())
				{
					// The row just read counts.
					r++;
					break;
				}
			}

			// Rows that were allocated but not filled are dropped, so the caller gets exactly r
			// rows.
			if(r < count)
			{
				Object[][] rvs = new Object[r][];
				for(int i = 0; i < r; i++)
				{
					rvs[i] = new Object[fields + 2];
				}
				for(int i = 0; i < r; i++)
				{
					for(f = 0; f < fields; f++)
					{
						rvs[i][f] = matrix[i][f];
					}
					rvs[i][fields] = matrix[i][fields];
					rvs[i][fields + 1] = matrix[i][fields + 1];
				}
				return rvs;
			}
			else
			{
				return matrix;
			}
		}

		/// <summary>
		/// Returns the specified number of rows going fowrard starting with 
		/// the current record in the recordset if the request counts is greater
		/// than the remaining number of records, then all records until eof are returned.
		/// </summary>
		public virtual System.Object[][] getRows(int count)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return null;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			int rows = this.getRecordCount();

			int fields = this.getFieldCount();
			// A negative count throws here, before any row is read.
			Object[][] matrix = new Object[count][];
			for(int i = 0; i < count; i++)
			{
				matrix[i] = new Object[fields];
			}

			int r;
			int f;
			for(r = 0; r < rows && r < count; r++)
			{
				for(f = 0; f < fields; f++)
				{
					matrix[r][f] = this.getFields(fieldName(f));
				}
				this.moveNext();
				if(this.getEof())
				{
					// The row just read counts.
					r++;
					break;
				}
			}

			if(r < count)
			{
				Object[][] rvs = new Object[r][];
				for(int i = 0; i < r; i++)
				{
					rvs[i] = new Object[fields];
				}
				for(int i = 0; i < r; i++)
				{
					for(f = 0; f < fields; f++)
					{
						rvs[i][f] = matrix[i][f];
					}
				}

				return rvs;
			}
			else
			{
				return matrix;
			}
		}

		/// <summary>
		/// Return the value of the specified field. A numeric name is taken as a field position.
		/// </summary>
		public virtual System.Object getFields(System.String name)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return null;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			// A name made only of digits, after trimming, is taken as a 0-based field position:
			// "2" reads the third field. An empty name is also taken as numeric and becomes
			// position 0.
			if(!isNumeric(name.Trim()))
			{
				AlraviaVariable val = kaleidoscope.getFieldValue(name);
				if(val == null)
				{
					return null;
				}
				return val.toObject();
			}
			else
			{
				return getFields(fieldName(atoi(name.Trim())));
			}
		}

		/// <summary>
		/// Return the eof value of the recordset. True if the record pointer is past the last record.
		/// </summary>
		public virtual bool getEof()
		{
			if(this.kaleidoscope==null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getEof();
		}

		/// <summary>
		/// Return the no match value. True if the last find or seek failed to locate a matching record.
		/// </summary>
		public virtual bool getNomatch()
		{
			if(this.kaleidoscope == null || recordSet<0)
			{
				return true;
			}
			
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getNomatch();
		}

		/// <summary>
		/// Return the found value of the recordset. 
		/// </summary>
		public virtual bool getFound()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				// When closed, Found is false, as NoMatch is true.
				return false;
			}
			
			kaleidoscope.selectRecordSet(this.recordSet);
			return !kaleidoscope.getNomatch();
		}

		/// <summary>
		/// Get the value of lock edits.
		/// </summary>
		public virtual bool getLockEdits()
		{
			return this.m_lockEdits;
		}

		/// <summary>
		/// Retrieves a Boolean value indicating whether the current edit operation was cancelled.
		/// </summary>
		public virtual bool getCancel()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return false;
			}
			
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getCancel();
		}

		/// <summary>
		/// Retrieves the name of the index in use.
		/// </summary>
		public virtual System.String getIndex()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return this.index;
			}			

			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getIndex();
		}

		/// <summary>
		/// Retrieves the current sort order.
		/// </summary>
		public virtual System.String getSort()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return this._sort;
			}	

			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.getSort();
		}	

		/// <summary>
		/// Returns a bookmark that is valid for seeking back to this record.
		/// </summary>
		public virtual System.String getBookmark()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return "";
			}			
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getBookmark();
		}

		/// <summary>
		/// Retrieves a Boolean value indicating whether the recordset can be updated.
		/// </summary>
		public virtual bool getUpdatable()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return false;
			}			
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getUpdatable();
		}	

		/// <summary>
		/// Retrieves a Boolean value indicating whether the recordset can be restarted.
		/// </summary>
		public virtual bool getRestartable()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return false;
			}			
			kaleidoscope.selectRecordSet(this.recordSet);
			return true;
		}

		public virtual bool getStillExecuting()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return false;
			}				
			kaleidoscope.selectRecordSet(recordSet);
			return false;
		}

		/// <summary>
		/// get the record count.
		/// </summary>
		public virtual int getRecordCount()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return -1;
			}
			
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getRecordCount();
		}

		/// <summary>
		/// Get the number of records impacted by a batch delete, update or insert query.
		/// </summary>
		public virtual int getUpdateCount()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return -1;
			}
			
			kaleidoscope.selectRecordSet(recordSet);
			return this.evaluateInt("SQLCNT");
		}

		/// <summary>
		/// Get the current editmode of the recordset.
		/// </summary>
		public virtual int getEditMode()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return -1;
			}
			
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getEditMode();
		}

		/// <summary>
		/// Retrieves a text value representing the last message returned by the Alravia engine.
		/// </summary>
		public virtual System.String getMessage()
		{
			if(this.kaleidoscope==null)
			{
				return "Not connected";
			}
			return kaleidoscope.message();
		}

		/// <summary>
		/// Retrieves a date value indicating when the current object was created.
		/// </summary>
		public virtual DateTime getDateCreated()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				// Without an open recordset, the current time is returned rather than a stored
				// date.
				return System.DateTime.Now;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getDateCreated();
		}

		/// <summary>
		/// Retrieves a date value representing the last time the data source associated with the object
		/// was modified.
		/// </summary>
		public virtual DateTime getLastModified()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return System.DateTime.Now;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getLastModified();
		}

		/// <summary>
		/// Retrieves a date value representing the last time the data source associated with the
		/// object was updated.
		/// </summary>
		public virtual System.DateTime getLastUpdated()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return System.DateTime.Now;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getLastUpdated();
		}

		/// <summary>
		/// Retrieves whether to wait until a lock held by another user is released.
		/// </summary>
		public virtual bool getLockwait()
		{
			if(this.kaleidoscope==null || recordSet<0)
			{
				return false;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getLockwait();
		}

		/// <summary>
		/// Retrieves the Alravia database engine error message.
		/// </summary>
		public virtual  System.String getErrMessage()
		{
			if(this.kaleidoscope==null)
			{
				return "Not connected";
			}
			return this.kaleidoscope.getErrMessage();
		}

		/// <summary>
		/// Get the current filter.
		/// </summary>
		public virtual System.String getFilter()
		{
			return this.filter;
		}

		/// <summary>
		/// Get the current data source.
		/// </summary>
		public virtual System.String getDataSource()
		{
			return this.dataSource;
		}

		/// <summary>
		/// Get the current data source type.
		/// </summary>
		public virtual System.String getDataSourceType()
		{
			return this.dataSourceType;
		}

		/// <summary>
		/// Get the current data source options.
		/// </summary>
		public virtual System.String getDataSourceOptions()
		{
			return this.dataSourceOptions;
		}

		/// <summary>
		/// Set the datasource.
		/// </summary>
		public virtual void setDataSource(String s)
		{
			this.dataSource = translateText(s);
		}

		/// <summary>
		/// Set the database.
		/// </summary>
		public virtual void setDatabase(String s)
		{
			// The database name is stored even when closed, and it is opened now only if a
			// recordset is already open.
			this.database = s;

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			if(this.database.Length > 0)
			{
				kaleidoscope.openDatabase(this.database);
			}
		}

		/// <summary>
		/// Get the current database.
		/// </summary>
		public virtual String getDatabase()
		{
			return this.database;
		}

		/// <summary>
		/// Set the datasource type.
		/// </summary>
		public virtual void setDataSourceType(String s)
		{
			dataSourceType = s;
		}

		/// <summary>
		/// Get the error status.
		/// </summary>
		public virtual bool getErr()
		{
			if(this.kaleidoscope == null)
			{
				return true;
			}
			return this.kaleidoscope.getErr();
		}

		/// <summary>
		/// Get the error status.
		/// </summary>
		public virtual bool err()
		{
			if(this.kaleidoscope == null)
			{
				return true;
			}
			return this.kaleidoscope.getErr();
		}

		/// <summary>
		/// Set the datasource options.
		/// </summary>
		public virtual void setDataSourceOptions(String s)
		{
			dataSourceOptions = s;
		}

		public virtual void setTransactionLevel(String level)
		{
			transactionLevel = level;
		}

		public virtual String getTransactionLevel()
		{
			return transactionLevel;
		}

		/// <summary>
		/// Returns the table names for an SQL connection
		/// </summary>
		public virtual String[] getTableList()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null)
			{
				return null;
			}
			return kaleidoscope.getTableList();
		}

		/// <summary>
		/// Create an array of objects representing the values of the current record in the result set. This can be used to 
		/// pass data between client record sets.
		/// </summary>
		public virtual Object[] scatter()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null)
			{
				return null;
			}

			int n = this.getFieldCount();
			Object[] array = new Object[n];
			for(int i = 0; i < n; ++i)
			{
				// getFieldValue(int) takes the 0-based position, as fieldName does, and gives the
				// bound variable itself, which the next move overwrites; the array keeps a copy.
				array[i] = new AlraviaVariable(this.getFieldValue(i));
			}
			return array;
		}

		/// <summary>
		/// Accept an array of objects representing values for the fields in the recordset and insert those into the current recordset.
		/// This can be used to pass data from another client recordset to this one.
		/// </summary>
		public virtual void gather(Object[] array)
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null)
			{
				return;
			}

			int n = array.Length;
			for(int i = 0; i < n; ++i)
			{
				// gather writes array[i] to position i, as scatter reads it.
				this.setFieldValue(i, array[i]);
			}
		}

		/// <summary>
		/// Count the number of records with a specified key (use with nonunique indexes).
		/// </summary>
		public virtual int keyCount(System.String key)
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || this.recordSet < 0)
			{
				return 0;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			// The engine's key count is tried first. A result of 0 or less falls back to counting
			// by repeated seeks.
			double count = this.evaluateNumeric("cntValue(.t., \"" + key + "\")");
			if(count > 0)
			{
				return(int) count;
			}

			bool more = true;
			int dupCount = 0;
			// Auto-lock is switched off so that the seeks do not lock the records they visit, and
			// it is restored on every exit.
			bool auto = AutoLock;
			AutoLock = false;
			this.seek("=", key);
			if(!this.getFound())
			{
				AutoLock = auto;
				return 0;
			}

			dupCount = 1;
			while(more)
			{
				// Each ">" seek is expected to advance past the previous match. The loop ends on
				// an error, eof or no match.
				this.seek(">", key);
				if(this.err() || this.getEof() || !this.getFound())
				{
					break;
				}
				++dupCount;
			}
			AutoLock = auto;
			return dupCount;
		}

		public virtual AlraviaFieldInfoDef getTableInformation()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || this.recordSet < 0)
			{
				return null;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			AlraviaFieldInfoDef info = new AlraviaFieldInfoDef();
			bool ok = kaleidoscope.getTableInformation(info);
			if(!ok)
			{
				return null;
			}
			return info;
		}

		/// <summary>
		/// Set lock edits.
		/// </summary>
		public virtual void setLockEdits(bool value)
		{
			m_lockEdits = value;

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setLockedits(value);
		}


		/// <summary>
		/// Set the cancel value.
		/// </summary>
		public virtual void setCancel(bool value)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setCancel(value);
		}


		/// <summary>
		/// Set the index.
		/// </summary>
		public virtual void setIndex(System.String tag)
		{
			index = tag;

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			// setIndex and setSort call select, not selectRecordSet.
			kaleidoscope.select(this.recordSet);
			kaleidoscope.setIndex(tag);
		}

		/// <summary>
		/// Set the sort order.
		/// </summary>
		public virtual void setSort(System.String tag)
		{

			_sort = tag;

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.select(this.recordSet);
			kaleidoscope.setSort(tag);
		}

		/// <summary>
		/// Set whether to wait until a lock held by another user is released.
		/// </summary>
		public virtual void setLockwait(bool value)
		{
			m_lockWait = value;

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setLockwait(value);
		}

		/// <summary>
		/// Set the filter.
		/// </summary>
		public virtual void setFilter(System.String filter)
		{
			this.filter = filter;

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFilter(filter);
		}

		/// <summary>
		/// Begin a transaction.
		/// </summary>
		public virtual void beginTrans()
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.beginTrans();
		}

		/// <summary>
		/// End a transaction.
		/// </summary>
		public virtual void endTrans()
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.endTrans();
		}

		/// <summary>
		/// Commit a transaction.
		/// </summary>
		public virtual void commitTrans()
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.commitTrans();
		}

		/// <summary>
		/// Rollback a transaction.
		/// </summary>
		public virtual void rollbackTrans()
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.rollbackTrans();
		}

		public virtual int getRecordNumber()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return 0;
			}

			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.getRecordNumber();
		}

		public virtual bool getAutoLock()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return false;
			}

			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.getAutoLock();
		}

		public virtual void setAutoLock(bool b)
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(recordSet);
			kaleidoscope.setAutoLock(b);
		}

		/// <summary>
		/// Boolean indicating whether a new record is being added.
		/// </summary>
		public virtual bool getAddNew()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return false;
			}

			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.getAddNew();
		}

		/// <summary>
		/// Retrieves whether the last update operation took place.
		/// </summary>
		public virtual bool getWasUpdated()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return false;
			}

			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.getWasUpdated();
		}

		/// <summary>
		/// Get the record status for the last operation
		/// </summary>
		public virtual int getRecordStatus()
		{
			return 0;
		}

		/// <summary>
		/// Get the record status for the last operation
		/// </summary>
		public virtual int recordStatus()
		{
			return 0;
		}

		/// <summary>
		/// Clear the internal buffer.
		/// </summary>
		public virtual void clear()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return;
			}

			kaleidoscope.selectRecordSet(recordSet);
			kaleidoscope.clear();
		}

		/// <summary>
		/// Get the number of fields in a recordset.
		/// </summary>
		public virtual int getFieldCount()
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return - 1;
			}

			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.fieldCount();
		}

		/// <summary>
		/// Get the field type for the field at position pos.
		/// </summary>
		public virtual char getFieldType(int pos)
		{
			return this.fieldType(pos);
		}

		/// <summary>
		/// Get the field type for the field at position pos.
		/// </summary>
		public virtual char fieldType(int pos)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return ' ';
			}

			kaleidoscope.selectRecordSet(recordSet);
			// Positions passed in are 0-based, and the engine numbers fields from 1.
			return kaleidoscope.fieldType(pos + 1);
		}

		/// <summary>
		/// return a string representing the data type.
		/// </summary>
		public virtual String fieldTypeName(int pos)
		{
			char type = fieldType(pos);
			if(type == 'C')
			{
				return "Char";
			}
			if(type == 'N')
			{
				return "Numeric";
			}
			if(type == 'D')
			{
				return "Date";
			}
			if(type == 'M')
			{
				return "Memo";
			}
			if(type == 'L')
			{
				return "Logical";
			}
			if(type == 'G')
			{
				return "Object";
			}
			return "Unknown";
		}

		/// <summary>
		/// Get the width of the field at position pos.
		/// </summary>
		public virtual int getFieldWidth(int pos)
		{
			return fieldWidth(pos);
		}

		/// <summary>
		/// Get the width of the field at position pos.
		/// </summary>
		public virtual int fieldWidth(int pos)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return - 1;
			}
			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.fieldWidth(pos + 1);
		}

		/// <summary>
		/// get field scale. This applies only to numeric fields.
		/// </summary>
		public virtual int getFieldScale(int pos)
		{
			return fieldScale(pos);
		}

		/// <summary>
		/// get field scale. This applies only to numeric fields.
		/// </summary>
		public virtual int fieldScale(int pos)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return - 1;
			}
			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.fieldScale(pos + 1);
		}

		/// <summary>
		/// Get the name of a field in the recordset.
		/// </summary>
		public virtual System.String getFieldName(int pos)
		{
			return this.fieldName(pos);
		}

		/// <summary>
		/// Get the name of a field in the recordset.
		/// </summary>
		public virtual System.String fieldName(int pos)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return "";
			}
			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.fieldName(pos + 1);
		}

		/// <summary>
		/// Get the description of a field in the recordset.
		/// </summary>
		public virtual System.String getFieldDescription(int pos)
		{
			return fieldDescription(pos);
		}

		/// <summary>
		/// Get the description of a field in the recordset.
		/// </summary>
		public virtual System.String fieldDescription(int pos)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null || recordSet < 0)
			{
				return "";
			}
			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.fieldDescription(pos + 1);
		}

		/// <summary>
		/// Open a field for reading and writing blocks of memory.
		/// </summary>
		public virtual int openField(System.String fieldname)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null)
			{
				return - 1;
			}
			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.openField(fieldname);
		}

		/// <summary>
		/// Create a field for reading and writing blocks of memory.
		/// </summary>
		public virtual int createField(System.String fieldname)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null)
			{
				return - 1;
			}
			kaleidoscope.selectRecordSet(recordSet);
			return kaleidoscope.createField(fieldname);
		}

		public class AlraviaBinaryWriter : BinaryWriter
		{
			public AlraviaRecordset rs = null;
			private MemoryStream ms = null;
			private int handle;
			public AlraviaBinaryWriter(MemoryStream ms, AlraviaRecordset rs, String name) : base(ms)
			{
				this.rs = rs;
				this.ms = ms;
				// The field is created when the writer is built. Its data is written only on
				// Close, from the stream's buffer up to its length, so an unclosed writer stores
				// nothing.
				handle = rs.createField(name);
			}

			public override void Close()
			{
				// The stream is written in blocks of 1024 bytes, as AlraviaBinaryReader reads
				// them, before base.Close closes it.
				byte[] buf = new byte[1024];
				ms.Position = 0;
				int l;
				while((l = ms.Read(buf, 0, 1024)) > 0)
				{
					rs.writeField(handle, buf, l);
				}
				rs.closeField(handle);
				base.Close();
			}
		}

		public void  setObject(int n, Object obj)
		{
			setObject(fieldName(n), obj);
		}

		public void  setObject(System.String name, Object obj)
		{
			// The serialized object reaches the field when the writer is closed.
			AlraviaBinaryWriter rbw = new AlraviaBinaryWriter(new MemoryStream(), this, name);
			AlraviaSupportClass.Serialize(rbw, obj);
			rbw.Close();
		}

		public class AlraviaBinaryReader : BinaryReader
		{
			public AlraviaRecordset rs = null;
			private MemoryStream ms = null;
			private int handle;
			public AlraviaBinaryReader(MemoryStream ms, AlraviaRecordset rs, String name) : base(ms)
			{
				this.rs = rs;
				this.ms = ms;
				// Reads come in blocks of 1024 bytes until the engine returns 0 or less. The whole
				// field is copied into the stream and the handle is closed before any
				// deserialization.
				byte[] buf = new byte[1025];
				handle = rs.openField(name);
				int b = 0;

				while(true)
				{
					int l = rs.readField(handle, buf, 1024);
					if(l <= 0)
					{
						break;
					}
					ms.Write(buf, 0, l);
					b += l;
				}
				rs.closeField(handle);
				// Deserialization reads the stream from its start.
				ms.Position = 0;
			}

			public override void Close()
			{
				base.Close();
			}
		}

		/// <summary>
		/// Get the object stored in a field.
		/// </summary>
		public Object getObject(int n)
		{
			return getObject(fieldName(n));
		}

		/// <summary>
		/// Get the object stored in a field.
		/// </summary>
		public Object getObject(String name)
		{
			AlraviaBinaryReader rbr = new AlraviaBinaryReader(new MemoryStream(), this, name);
			return AlraviaSupportClass.Deserialize(rbr);
		}

		/// <summary>
		/// Write a block of memory to an open field.
		/// </summary>
		private int writeField(int handle, byte[] buffer, int len)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null)
			{
				return - 1;
			}
			return kaleidoscope.writeField(handle, buffer, len);
		}

		private int readField(int handle, byte[] buffer, int len)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null)
			{
				return - 1;
			}
			return kaleidoscope.readField(handle, buffer, len);
		}

		private void closeField(int handle)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null)
			{
				return;
			}
			kaleidoscope.closeField(handle);
		}

		/// <summary>
		/// Set the gateway.
		/// </summary>
		private bool setGateway(String s)
		{
			gateway = s;

			// Known server prefixes become the gateway type. Any other text goes to loadGateway,
			// which also accepts "mysql:" and rejects blank text.
			if(gateway.StartsWith("odbc:"))
			{
				gatewayType = s;
				return true;
			}
			else if(gateway.StartsWith("jdbc:"))
			{
				gatewayType = s;
				return true;
			}
			else if(gateway.ToLower().StartsWith("netdataobject:"))
			{
				gatewayType = s;
				return true;
			}
			else if(gateway.StartsWith("oracle:"))
			{
				gatewayType = s;
				return true;
			}
			else if(gateway.StartsWith("informix:"))
			{
				gatewayType = s;
				return true;
			}
			else if(gateway.StartsWith("db2:"))
			{
				gatewayType = s;
				return true;
			}
			else if(gateway.StartsWith("sybase:"))
			{
				gatewayType = s;
				return true;
			}
			else if(gateway.StartsWith("ingres:"))
			{
				gatewayType = s;
				return true;
			}
			else
				return this.loadGateway(s);
		}

		private bool loadGateway(String f)
		{
			if(f.Trim().Length == 0)
			{
				return false;
			}

			if(f.StartsWith("odbc:"))
			{
				gatewayType = f;
				return true;
			}
			else if(f.StartsWith("jdbc:"))
			{
				gatewayType = f;
				return true;
			}
			else if(f.ToLower().StartsWith("netdataobject:"))
			{
				gatewayType = f;
				return true;
			}
			else if(f.StartsWith("oracle:"))
			{
				gatewayType = f;
				return true;
			}
			if(f.StartsWith("informix:"))
			{
				gatewayType = f;
				return true;
			}
			else if(f.StartsWith("sybase:"))
			{
				gatewayType = f;
				return true;
			}
			else if(f.StartsWith("ingres:"))
			{
				gatewayType = f;
				return true;
			}
			else if(f.StartsWith("db2:"))
			{
				gatewayType = f;
				return true;
			}
			else if(f.StartsWith("mysql:"))
			{
				gatewayType = f;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Get the specified field value from the recordset.
		/// </summary>
		private AlraviaVariable getFieldValue(int n)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return null;
			}

			kaleidoscope.selectRecordSet(this.recordSet);

			return kaleidoscope.getFieldValue(fieldName(n));
		}

		/// <summary>
		/// Get the specified field value from the recordset using the field name.
		/// </summary>
		private AlraviaVariable getFieldValue(System.String name)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return null;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			return kaleidoscope.getFieldValue(name);
		}

		/// <summary>
		/// Set the value of the field at the specified position to a string value.
		/// </summary>
		private bool setFieldValue(int n, System.String val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(fieldName(n), val);
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set the value of the field at the specified position to the value of the parameter.
		/// </summary>
		private bool setFieldValue(int n, AlraviaVariable val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(fieldName(n), val);
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set the value of the field at the specified position to the value of the parameter.
		/// </summary>
		private bool setFieldValue(int n, int val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(fieldName(n), new AlraviaVariable((double) val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(int n, bool val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(fieldName(n), new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(int n, double val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(fieldName(n), new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(int n, DateTime val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(fieldName(n), new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(int n, Object val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(fieldName(n), AlraviaVariable.toVariable(val));
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Set the value of a specified field to the value of the specified variable.
		/// </summary>
		private bool setFieldValue(System.String name, AlraviaVariable val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, val);
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(String name, String val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(String name, int val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable((double) val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(String name, bool val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(String name, DateTime val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(String name, double val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, new AlraviaVariable(val));
			return !kaleidoscope.getErr();
		}

		private bool setFieldValue(String name, Object val)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return true;
			}
			kaleidoscope.selectRecordSet(this.recordSet);
			kaleidoscope.setFieldValue(name, AlraviaVariable.toVariable(val));
			return !kaleidoscope.getErr();
		}

		/// <summary>
		/// Return the gateway type.
		/// </summary>
		private String getGatewayType()
		{
			return gatewayType;
		}

		/// <summary>
		/// Return the gateway node.
		/// </summary>
		private String getGatewayNode()
		{
			return gatewayNode;
		}

		/// <summary>
		/// Return the gateway user.
		/// </summary>
		private String getGatewayUser()
		{
			return gatewayUser;
		}

		/// <summary>
		/// Return the gateway password for connecting to an RDBMS server.
		/// </summary>
		private String getGatewayPassword()
		{
			return gatewayPassword;
		}

		/// <summary>
		/// Return the gateway database for connecting to an RDBMS server.
		/// </summary>
		private String getGatewayDatabase()
		{
			return gatewayDatabase;
		}

		/// <summary>
		/// Set the gateway type for connecting to a network database or RDBMS server.
		/// </summary>
		private void setGatewayType(String s)
		{
			gatewayType = s;
		}

		/// <summary>
		/// Set the gateway node for connecting to a network database or RDBMS server.
		/// </summary>
		private void setGatewayNode(String s)
		{
			gatewayNode = s;
		}

		/// <summary>
		/// Set the gateway user for connecting to a network database or RDBMS server.
		/// </summary>
		private void setGatewayUser(String s)
		{
			gatewayUser = s;
		}

		/// <summary>
		/// Set the gateway password for connecting to an RDBMS server.
		/// </summary>
		private void setGatewayPassword(String s)
		{
			gatewayPassword = s;
		}

		/// <summary>
		/// Set the gateway database for connecting to an RDBMS server.
		/// </summary>
		private void setGatewayDatabase(String s)
		{
			gatewayDatabase = s;
		}

		/// <summary>
		/// Translate semi-colons embedded in input strings to spaces.
		/// </summary>
		private static String translateText(String s)
		{
			int len = s.Length;
			byte[] buf = new byte[len];
			for(int i = 0; i < len; ++i)
			{
				char c = s[i];
				if(c == ';')
				{
					c = ' ';
				}
				buf[i] = (byte) c;
			}

			// Every char is cut to one byte before conversion, so characters above 255 lose their
			// high bits. Semicolons become spaces, so "a;b" gives "a b".
			return AlraviaSupportClass.ConvertToString(buf, 0, 0, len);
		}

		private void parseDataSource()
		{
			// The data source is split on ':' with each piece trimmed. Fewer than three pieces
			// means there is no gateway form and nothing is changed.
			String[] arr = split(dataSource, ":");

			if(arr.Length < 3)
			{
				return;
			}

			// The gateway type keeps its own colon: "odbc:x:node:user:pw:tbl" gives type "odbc:x",
			// node "node", user "user", password "pw" and source "tbl".
			gatewayType = arr[0] + ":" + arr[1];

			if(arr.Length > 3)
			{
				gatewayNode = arr[2];
			}

			if(arr.Length > 4)
			{
				gatewayUser = arr[3];
			}

			if(arr.Length > 5)
			{
				gatewayPassword = arr[4];
			}

			// The last piece is always the data source, whatever the count, so with four pieces
			// the node is also the piece just before the source.
			dataSource = arr[arr.Length - 1];
		}

		private String getGatewayString()
		{
			// odbc, jdbc and netdataobject types are passed through whole; the other types are
			// built as type@node:user/password with an optional "-database" suffix.
			if(gatewayType.StartsWith("odbc:"))
			{
				return gatewayType;
			}
			else if(gatewayType.StartsWith("jdbc:"))
			{
				return gatewayType;
			}
			else if(gatewayType.ToLower().StartsWith("netdataobject:"))
			{
				return gatewayType;
			}

			// An empty node or "?" is replaced by the host from dai, the database that the
			// constructor or the connection property hands in.
			if(gatewayNode.ToUpper().Equals("?".ToUpper()) || gatewayNode.Length == 0)
			{
				gatewayNode = dai.getHost();
			}

			System.String sb = gatewayType;
			sb += "@";
			sb += gatewayNode;
			sb += ":";
			sb += gatewayUser;
			sb += "/";
			sb += gatewayPassword;

			if(gatewayDatabase.Length != 0)
			{
				sb += "-";
				sb += gatewayDatabase;
			}
			return sb;
		}

		/// <summary>
		/// Initialize the object.
		/// </summary>
		private void init()
		{
			dai = null;
			transactionLevel = "";
			m_lockWait = false;
			this.database = "";
			this.dataSource = "";
			// The defaults are a shared table open with edit locking on.
			this.dataSourceType = "dbOpenTable";
			this.dataSourceOptions = "dbShared";
			this.recordSet = -1;
			kaleidoscope = null;

			m_lockEdits = true;

			// gateway properties
			this.gateway = "";
			this.gatewayType = "";
			this.gatewayNode = "";
			this.gatewayUser = "";
			this.gatewayPassword = "";
			this.gatewayDatabase = "";
			this.filter = "";
			this.index = "";
			this._sort = "";
			this.validationRule = "";
			this.validationText = "";
		}

		private int getRecordSetNumber()
		{
			return this.recordSet;
		}

		private bool connectGateway()
		{
			return connectGateway(this.gatewayType, this.gatewayNode, this.gatewayUser, this.gatewayPassword, this.gatewayDatabase);
		}

		private bool connectGateway(String servertype, String nodename, String username, String password, String database)
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null)
			{
				return true;
			}

			bool err = kaleidoscope.connectGateway(servertype, nodename, username, password, database);
			return err;
		}

		private void disconnectGateway()
		{
			this.getKaleidoscope();

			if(this.kaleidoscope == null)
			{
				return;
			}
			kaleidoscope.disconnectGateway();
		}

		/// <summary>
		/// Opens the recordset for the current data source. If the data source or gateway names a
		/// server gateway, the recordset is opened through the gateway.
		/// </summary>
		private bool open(bool move)
		{
			// A prefixed data source is split into gateway type, node, user and password first,
			// and dataSource is left as only its last segment, so the checks below see the parsed
			// gateway fields, not the prefix.
			if(dataSource.StartsWith("odbc:") || dataSource.StartsWith("jdbc:") || dataSource.ToLower().StartsWith("netdataobject:") || dataSource.StartsWith("oracle:") || dataSource.StartsWith("ingres:") || dataSource.StartsWith("informix:") || dataSource.StartsWith("db2:") || dataSource.StartsWith("sybase:"))
			{
				parseDataSource();
			}

			// A non-empty gateway type other than "none" routes the open through the gateway even
			// when the data source carries no prefix, so a stale gatewayType left by an earlier
			// parse sends later opens to openGateway.
			if(gateway.StartsWith("odbc:") || gateway.StartsWith("jdbc:") || gateway.ToLower().StartsWith("netdataobject:") || gateway.StartsWith("oracle:") || gateway.StartsWith("ingres:") || gateway.StartsWith("informix:") || gateway.StartsWith("db2:") || gateway.StartsWith("sybase:") || (gatewayType.Trim().Length > 0 && !gatewayType.ToUpper().Equals("none".ToUpper())))
			{
				return this.openGateway();
			}

			this.getKaleidoscope();
			if(this.kaleidoscope == null)
			{
				return true;
			}

			if(this.dataSource == null || this.dataSource.Trim().Length == 0)
			{
				return true;
			}

			if(dataSource.Length != 0)
			{
				// With no database set on this recordset, the database is taken from dai, the
				// database that the constructor or the connection property hands in.
				if(this.database.Length == 0)
				{
					String db = this.dai.getDatabase();
					if(db.Length != 0)
					{
						int res = this.kaleidoscope.openDatabase(db);
						if(res < 0)
						{
							return true;
						}
					}
				}
				else
				{
					int res = this.kaleidoscope.openDatabase(this.database);
					if(res < 0)
					{
						return true;
					}
				}

				// A plain table open cannot hold a query, so a source starting with "select " is
				// switched to a dynaset.
				if(this.dataSource.ToLower().StartsWith("select ") && this.dataSourceType.ToUpper().Equals("dbOpenTable".ToUpper()))
				{
					this.dataSourceType = "dbDynaset";
				}

				// The isolation level is sent as a statement before the open so that it applies to
				// the new recordset.
				if(getTransactionLevel().Trim().Length > 0)
				{
					kaleidoscope.execute("set transaction isolation level " + getTransactionLevel());
				}
				// A negative work area number marks the recordset as closed. Every member checks
				// recordSet < 0 for this.
				this.recordSet = kaleidoscope.openRecordSet(this.dataSource, this.dataSourceType, this.dataSourceOptions);

				if(this.recordSet < 0)
				{
					return true;
				}

				kaleidoscope.selectRecordSet(this.recordSet);

				// Settings made while the recordset was closed are only kept in fields, and they
				// are replayed here onto the new work area.
				kaleidoscope.setLockedits(m_lockEdits);
				kaleidoscope.setLockwait(m_lockWait);

				if(this.index.Length > 0)
				{
					kaleidoscope.setIndex(this.index);
				}

				if(this.filter.Length > 0)
				{
					kaleidoscope.setFilter(this.filter);
				}

				if(this._sort.Length > 0)
				{
					kaleidoscope.setSort(this._sort);
				}
				if(this.validationRule.Length > 0)
				{
					kaleidoscope.setValidationRule(this.validationRule.Trim());
				}

				if(this.validationText.Length > 0)
				{
					kaleidoscope.setValidationText(this.validationText.Trim());
				}

				if(move)
				{
					kaleidoscope.moveFirst();
				}
			}

			return false;
		}

		/// <summary>
		/// Opens the recordset for the current data source through the server gateway.
		/// </summary>
		private bool openGateway()
		{
			this.getKaleidoscope();
			if(this.kaleidoscope == null)
			{
				return true;
			}

			if(this.dataSource == null || this.dataSource.Trim().Length == 0)
			{
				return true;
			}

			if(dataSource.Length != 0)
			{
				// Only when gatewayType is longer than 5 characters and names a known server
				// prefix is a bare table name wrapped into a query, and a table open becomes a
				// dynaset. A name with a space is bracketed: "my table" gives "select * from [my
				// table]".
				if(this.gatewayType.Length > 5 && (this.gatewayType.StartsWith("odbc:") || this.gatewayType.StartsWith("jdbc:") || this.gatewayType.ToLower().StartsWith("netdataobject:") || this.gatewayType.StartsWith("oracle:") || this.gatewayType.StartsWith("ingres:") || this.gatewayType.StartsWith("sybase:") || this.gatewayType.StartsWith("db2:") || this.gatewayType.StartsWith("informix:")))
				{
					if(this.dataSourceType.ToUpper().Equals("dbOpenTable".ToUpper()))
					{
						this.dataSourceType = "dbDynaset";
					}

					if(!this.dataSource.Trim().ToLower().StartsWith("select "))
					{
						if(this.dataSource.Trim().IndexOf(' ') > 0)
						{
							this.dataSource = "select * from [" + this.dataSource.Trim() + "]";
						}
						else
						{
							this.dataSource = "select * from " + this.dataSource.Trim();
						}
					}
				}

				if(getTransactionLevel().Trim().Length > 0)
				{
					kaleidoscope.execute("set transaction isolation level " + getTransactionLevel());
				}

				// The alias is taken from the rewritten source, so for a wrapped name it is the
				// word after " from ", including any opening bracket.
				this.recordSet = kaleidoscope.openRecordSetGateway(this.dataSource, this.dataSourceType, this.dataSourceOptions, this.getGatewayString(), getAlias(dataSource));

				if(this.recordSet < 0)
				{
					return true;
				}

				// The work area must be selected before the stored lock, index, filter, sort and
				// validation settings are applied, because the engine applies them to the selected
				// work area.
				kaleidoscope.selectRecordSet(this.recordSet);

				kaleidoscope.setLockwait(m_lockWait);
				kaleidoscope.setLockedits(m_lockEdits);

				if(this.index.Length > 0)
				{
					kaleidoscope.setIndex(this.index);
				}

				if(this.filter.Length > 0)
				{
					kaleidoscope.setFilter(this.filter);
				}

				if(this._sort.Length > 0)
				{
					kaleidoscope.setSort(this._sort);
				}
				if(this.validationRule.Length > 0)
				{
					kaleidoscope.setValidationRule(this.validationRule.Trim());
				}

				if(this.validationText.Length > 0)
				{
					kaleidoscope.setValidationText(this.validationText.Trim());
				}

				// Unlike open(bool), the gateway path always moves to the first record.
				kaleidoscope.moveFirst();
			}

			return false;
		}

		/// <summary>
		/// extract alias from sql statement.
		/// </summary>
		public static System.String getAlias(String qry)
		{
			// A query with no space is taken as a bare table name and is its own alias. The alias
			// is the first token after " from ", lowercased, ending at a comma, space or tab.
			if(qry.IndexOf(' ') < 0)
			{
				return qry;
			}

			qry = qry.ToLower();

			int index1 = qry.IndexOf(" from ");
			if(index1 < 0)
			{
				return "";
			}

			qry = qry.Substring(index1 + 6).Trim();
			StringBuilder sb = new StringBuilder();

			for(int i = 0; i < qry.Length; ++i)
			{
				char c = qry[i];
				if(c == ',' || c == ' ' || c == '\t')
				{
					break;
				}
				sb.Append(c);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Return AlraviaKaleidoscope environment for this object.
		/// </summary>
		private AlraviaKaleidoscope getKaleidoscope()
		{
			// The engine is fetched lazily from dai, and stays null until a database is handed in.
			if(kaleidoscope == null && dai != null)
			{
				kaleidoscope = (AlraviaKaleidoscope) dai.getKaleidoscope();
			}
			return kaleidoscope;
		}

		/// <summary>
		/// Set AlraviaKaleidoscope environment for this object.
		/// </summary>
		private void setKaleidoscope(AlraviaKaleidoscope kal)
		{
			kaleidoscope = kal;
		}

		/// <summary>
		/// Open the recordset using the current settings.
		/// </summary>
		private bool open()
		{
			return open(true);
		}

		private static int atoi(System.String buf)
		{
			int ch;
			int slen;
			int i;
			System.String s = buf.Trim();
			slen = s.Length;
			i = 0;
			int n = 0;
			for(; i < slen; ++i)
			{
				ch = s[i];
				if(ch < '0' || ch > '9')
				{
					break;
				}
				n = n * 10 + ch - '0';
			}
			return n;
		}

		private static bool isNumeric(System.String s)
		{
			for(int i = 0; i < s.Length; ++i)
			{
				if(!Char.IsDigit(s[i]))
				{
					return false;
				}
			}

			return true;
		}

		private static System.String[] split(System.String s, System.String sep)
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();

			AlraviaSupportClass.Tokenizer st = new AlraviaSupportClass.Tokenizer(s, sep);
			System.String val = null;
			while(st.HasMoreTokens())
			{
				val = st.NextToken().Trim();
				list.Add(val);
			}

			System.String[] result = new System.String[list.Count];
			int j = 0;
			for(; j < list.Count; ++j)
			{
				result[j] = (System.String) list[j];
			}

			return result;
		}

		private int evaluateInt(System.String exp)
		{
			return(int) evaluateDouble(exp);
		}

		private long evaluateLong(System.String exp)
		{
			return(long) evaluateDouble(exp);
		}

		private short evaluateShort(System.String exp)
		{
			return(short) evaluateDouble(exp);
		}

		private double evaluateNumeric(System.String exp)
		{
			return evaluateDouble(exp);
		}

		private double evaluateDouble(System.String exp)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return 0.0;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			AlraviaVariable var = kaleidoscope.evaluate(exp);
			// Any result that is not numeric, or no result at all, counts as 0.
			if(var == null || var.dataType != 'N')
			{
				return 0.0;
			}
			return var.numericValue;
		}

		private bool evaluateBool(System.String exp)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return false;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			AlraviaVariable var = kaleidoscope.evaluate(exp);
			if(var == null || var.dataType != 'L')
			{
				return false;
			}
			return var.logicalValue;
		}

		private System.String evaluateString(System.String exp)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return "";
			}

			kaleidoscope.selectRecordSet(recordSet);
			AlraviaVariable var = kaleidoscope.evaluate(exp);
			if(var == null || var.dataType != 'C')
			{
				return "";
			}
			return var.characterValue;
		}

		private DateTime evaluateDate(System.String exp)
		{
			if(this.kaleidoscope == null || recordSet < 0)
			{
				return AlraviaMinLibrary.NULLDATE;
			}

			kaleidoscope.selectRecordSet(this.recordSet);
			AlraviaVariable var = kaleidoscope.evaluate(exp);
			if(var == null || var.dataType != 'D')
			{
				return AlraviaMinLibrary.NULLDATE;
			}
			return var.dateValue;
		}
	}
}
