/*
 * Implements a named database parameter whose name is upper-cased whenever it is set and whose
 * DbType follows the last non-null value assigned. Precision and Scale read and write the width
 * and decimals fields, and Size is kept as given. Nullability can only be set through the full
 * constructor. The constructors that take a value route it through the Value setter, so that
 * value's inferred type replaces any DbType passed alongside it.
 */
using System;
using System.Data;

namespace Alravia.Data.UniversalDataProvider
{
	public class AlraviaParameter : IDbDataParameter
	{
		public byte Precision
		{
			get
			{
				return m_width;
			}
			set
			{
				m_width = value;
			}
		}

		public byte Scale
		{
			get
			{
				return m_decimals;
			}
			set
			{
				m_decimals = value;
			}
		}

		public int Size
		{
			get
			{
				return m_size;
			}
			set
			{
				m_size = value;
			}
		}

		public AlraviaParameter()
		{}

		/// <summary>
		/// A null parameterName throws on ToUpper here and in the other naming constructors.
		/// </summary>
		public AlraviaParameter(string parameterName, object Value)
		{
			m_sParamName = parameterName.ToUpper();
			this.Value = Value;
		}

		public AlraviaParameter(string parameterName)
		{
			m_sParamName = parameterName.ToUpper();
		}

		public AlraviaParameter(string parameterName, DbType type)
		{
			m_sParamName = parameterName.ToUpper();
			m_dbType = type;
		}

		public AlraviaParameter(string parameterName, DbType type, int size)
		{
			m_sParamName = parameterName.ToUpper();
			m_dbType = type;
			m_size = size;
		}

		public AlraviaParameter(string parameterName, DbType dbType, string sourceColumn)
		{
			m_sParamName = parameterName.ToUpper();
			m_dbType = dbType;
			m_sSourceColumn = sourceColumn;
		}		

		public AlraviaParameter(string parameterName, DbType dbType, int size, string sourceColumn)
		{
			m_sParamName = parameterName.ToUpper();
			m_dbType = dbType;
			m_size = size;
			m_sSourceColumn = sourceColumn;
		}

		public AlraviaParameter(string parameterName, DbType dbType, int size, ParameterDirection direction, bool isNullable, byte width, byte decimals, string sourceColumn, DataRowVersion sourceVersion, object Value)
		{
			m_sParamName = parameterName.ToUpper();
			m_dbType = dbType;
			m_size = size;
			m_direction = direction;
			m_fNullable = isNullable;
			m_width = width;
			m_decimals = decimals;
			m_sSourceColumn = sourceColumn;
			m_sourceVersion = sourceVersion;
			this.Value = Value;
		}

		int m_size = 0;
		string m_sParamName;
		string m_sSourceColumn;
		object m_value;
		/// <summary>
		/// Stays Object until a type is given or a non-null value is assigned.
		/// </summary>
		DbType m_dbType = DbType.Object;
		ParameterDirection m_direction = ParameterDirection.Input;
		bool m_fNullable = false;
		byte m_width;
		byte m_decimals;
		DataRowVersion m_sourceVersion = DataRowVersion.Current;
		
		public DbType DbType
		{
			get
			{
				return m_dbType;
			}
			set
			{
				m_dbType = value;
			}
		}
        
		public ParameterDirection Direction
		{
			get
			{
				return m_direction;
			}
			set
			{
				m_direction = value;
			}
		}
        
		public bool IsNullable
		{
			get
			{
				return m_fNullable;
			}
		}
        
		public string ParameterName
		{
			get
			{
				return m_sParamName;
			}
			set
			{
				m_sParamName = value;
				m_sParamName = m_sParamName.ToUpper();
			}
		}
        
		public string SourceColumn
		{
			get
			{
				return m_sSourceColumn;
			}
			set
			{
				m_sSourceColumn = value;
			}
		}
        
		public DataRowVersion SourceVersion
		{
			get
			{
				return m_sourceVersion;
			}
			set
			{
				m_sourceVersion = value;
			}
		}
        
		public object Value
		{
			get
			{
				return m_value;
			}
			set
			{
				// Null is stored without changing the current DbType. Any other value resets
				// DbType from its runtime type, overriding an explicit setting.
				m_value = value;
				
				if (null == value)
					return;
				
				m_dbType = _inferType(value);
			}
		}
        
		private DbType _inferType(object value)
		{
			// Maps by TypeCode. An enum value maps through its underlying integer type, and types
			// reporting Object, such as byte arrays, become DbType.Object.
			switch ( Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Empty :
					throw new System.SystemException("Invalid data type");				

				case TypeCode.Object :					
					return DbType.Object;

				// DBNull.Value, char, sbyte and the unsigned integer types are rejected, so
				// assigning DBNull.Value to Value throws rather than being stored.
				case TypeCode.DBNull :
				case TypeCode.Char :
				case TypeCode.SByte :								
				case TypeCode.UInt16 :				
				case TypeCode.UInt32 :				
				case TypeCode.UInt64 :
					throw new System.SystemException("Unsupported data type");					

				case TypeCode.Boolean :    
					return DbType.Boolean;
			        
				case TypeCode.Byte :    
					return DbType.Byte;                

				case TypeCode.Decimal :
					return DbType.Decimal;
			        
				case TypeCode.Double :
					return DbType.Double;
			        			        
				case TypeCode.Int16 :
					return DbType.Int16;

				case TypeCode.Int32 :    
					return DbType.Int32;
			        
				case TypeCode.Int64 :
					return DbType.Int64;
			        
				case TypeCode.Single :    
					return DbType.Single;
			        
				case TypeCode.String :
					return DbType.String;			        
			        
				case TypeCode.DateTime :
					return DbType.DateTime;
			        			        
				default :
					throw new System.SystemException("Value is of unknown data type");
			}
		}
	}
}
