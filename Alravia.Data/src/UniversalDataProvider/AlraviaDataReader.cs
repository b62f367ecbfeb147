/*
 * Reads rows in one of two modes, chosen by the constructor: a fixed array of rows, or a live
 * recordset. Every member tests m_rows first and touches the recordset only when m_rows is null.
 * Read advances a counter. In recordset mode the first Read calls moveFirst and later calls
 * moveNext, until getEof. Values come back as DBNull instead of null, and the typed getters
 * convert them with Convert. Close runs once and may close the connection as well.
 */
using System;
using System.Data;

namespace Alravia.Data.UniversalDataProvider
{
	/// <summary>
	/// Forward-only reader over the rows of an AlraviaRecordset, or over rows already in hand
	/// (such as the affected-row count of a statement).
	/// </summary>
	public class AlraviaDataReader : IDataReader
	{
		private AlraviaRecordset m_recordset;
		private AlraviaConnection m_connection;
		/// <summary>
		/// Each inner array is one row. FieldCount and the column types are taken from the first
		/// row only.
		/// </summary>
		private object[][] m_rows;
		/// <summary>
		/// Starts at -1, so the first Read moves it to row 0. In recordset mode it only tells the
		/// first Read apart from the later ones.
		/// </summary>
		private int m_row = -1;
		private bool m_closed = false;

		/// <summary>When true, closing the reader closes its connection too.</summary>
		public bool DisconnectOnClose = false;

		public AlraviaDataReader(object[][] rows)
		{
			m_rows = rows;
		}

		public AlraviaDataReader(AlraviaRecordset recordset, AlraviaConnection connection)
		{
			m_recordset = recordset;
			m_connection = connection;
		}

		/// <summary>
		/// In array mode with 2 rows, three Reads move m_row to 0, 1 and 2 and return true, true
		/// and false. A closed reader returns false without advancing.
		/// </summary>
		public bool Read()
		{
			if (m_closed)
				return false;
			m_row++;
			if (m_rows != null)
				return m_row < m_rows.Length;
			// Starting with moveFirst makes reading begin at the top, wherever the recordset was
			// positioned before.
			if (m_row == 0)
				m_recordset.moveFirst();
			else
				m_recordset.moveNext();
			return !m_recordset.getEof();
		}

		public bool NextResult()
		{
			return false;
		}

		/// <summary>
		/// m_closed is set first, so a second Close, for example from Dispose, returns at once.
		/// </summary>
		public void Close()
		{
			if (m_closed)
				return;
			m_closed = true;
			if (m_recordset != null)
				m_recordset.close();
			// Only a reader built with a connection and with DisconnectOnClose set closes that
			// connection.
			if (DisconnectOnClose && m_connection != null)
				m_connection.Close();
		}

		public void Dispose()
		{
			Close();
		}

		public bool IsClosed
		{
			get { return m_closed; }
		}

		public int Depth
		{
			get { return 0; }
		}

		public int RecordsAffected
		{
			get { return -1; }
		}

		public DataTable GetSchemaTable()
		{
			return null;
		}

		public int FieldCount
		{
			// An empty row array gives 0 columns.
			get { return m_rows != null ? (m_rows.Length > 0 ? m_rows[0].Length : 0) : m_recordset.getFieldCount(); }
		}

		public string GetName(int i)
		{
			// In array mode names are positional, for example i = 0 gives "Column1".
			return m_rows != null ? "Column" + (i + 1) : m_recordset.fieldName(i);
		}

		public int GetOrdinal(string name)
		{
			// Linear, case-insensitive search that returns the first match. A name that is not
			// found throws IndexOutOfRangeException.
			for (int i = 0; i < FieldCount; i++)
			{
				if (String.Compare(GetName(i), name, true) == 0)
					return i;
			}
			throw new IndexOutOfRangeException(name);
		}

		public Type GetFieldType(int i)
		{
			if (m_rows != null)
				return m_rows.Length > 0 ? m_rows[0][i].GetType() : typeof(object);
			// Maps 'N' to double, 'D' to DateTime and 'L' to bool; any other type letter, such as
			// 'C', gives string.
			switch (m_recordset.fieldType(i))
			{
				case 'N':
					return typeof(double);
				case 'D':
					return typeof(DateTime);
				case 'L':
					return typeof(bool);
				default:
					return typeof(string);
			}
		}

		public string GetDataTypeName(int i)
		{
			return GetFieldType(i).Name;
		}

		public object GetValue(int i)
		{
			// In recordset mode the value comes from the recordset's current row, looked up by the
			// name of column i, whatever m_row holds.
			object o = m_rows != null ? m_rows[m_row][i] : m_recordset.getFields(m_recordset.fieldName(i));
			return o == null ? DBNull.Value : o;
		}

		public int GetValues(object[] values)
		{
			// Fills as many slots as both the array and FieldCount allow, and returns that number.
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++)
				values[i] = GetValue(i);
			return n;
		}

		public object this[int i]
		{
			get { return GetValue(i); }
		}

		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public bool IsDBNull(int i)
		{
			return GetValue(i) == DBNull.Value;
		}

		public string GetString(int i)
		{
			// A DBNull value gives an empty string here, while the numeric, boolean and date
			// getters below throw InvalidCastException for it.
			return Convert.ToString(GetValue(i));
		}

		public bool GetBoolean(int i)
		{
			return Convert.ToBoolean(GetValue(i));
		}

		public byte GetByte(int i)
		{
			return Convert.ToByte(GetValue(i));
		}

		public char GetChar(int i)
		{
			return Convert.ToChar(GetValue(i));
		}

		public short GetInt16(int i)
		{
			return Convert.ToInt16(GetValue(i));
		}

		public int GetInt32(int i)
		{
			return Convert.ToInt32(GetValue(i));
		}

		public long GetInt64(int i)
		{
			return Convert.ToInt64(GetValue(i));
		}

		public float GetFloat(int i)
		{
			return Convert.ToSingle(GetValue(i));
		}

		public double GetDouble(int i)
		{
			return Convert.ToDouble(GetValue(i));
		}

		public decimal GetDecimal(int i)
		{
			return Convert.ToDecimal(GetValue(i));
		}

		public DateTime GetDateTime(int i)
		{
			return Convert.ToDateTime(GetValue(i));
		}

		public Guid GetGuid(int i)
		{
			// Parses the string form, so a DBNull value, which reads as "", raises
			// FormatException.
			return new Guid(GetString(i));
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			throw new NotSupportedException();
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			throw new NotSupportedException();
		}

		public IDataReader GetData(int i)
		{
			throw new NotSupportedException();
		}
	}
}
