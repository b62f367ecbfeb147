/*
 * Keeps AlraviaParameter objects in an ArrayList and finds them by name, ignoring case, kana type
 * and width under the current culture. Reading the string indexer creates and appends a new
 * parameter when the name is missing, so a lookup can grow the collection. Names are not checked
 * for duplicates, and IndexOf returns the first match.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;

namespace Alravia.Data.UniversalDataProvider
{
	public class AlraviaParameterCollection : ArrayList, IDataParameterCollection
	{
		public object this[string index]
		{
			get
			{
				int i = this.IndexOf(index);
				if (i < 0)
				{	
					this.Add(new AlraviaParameter(index));					
				}

				i = this.IndexOf(index);
				return (AlraviaParameter) this[i];
			}
			// A name not in the collection gives index -1, which makes the list indexer throw.
			set
			{
				this[this.IndexOf(index)] = (AlraviaParameter) value;
			}
		}

		public bool Contains(string parameterName)
		{
			parameterName = parameterName.ToUpper();
			return(-1 != this.IndexOf(parameterName));
		}

		public int IndexOf(string parameterName)
		{
			parameterName = parameterName.ToUpper();
			int index = 0;
			foreach(AlraviaParameter p in this)
			{
				if (this._cultureAwareCompare(p.ParameterName, parameterName)==0)
				{
					return index;
				}
				index++;
			}				
			return -1;
		}
		
		/// <summary>
		/// A missing name likewise passes -1 to RemoveAt, which throws.
		/// </summary>
		public void RemoveAt(string parameterName)
		{
			parameterName = parameterName.ToUpper();

			this.RemoveAt(IndexOf(parameterName));			
		}
    
		/// <summary>
		/// A value that is not a AlraviaParameter makes the cast throw.
		/// </summary>
		public override int Add(object value)
		{								
			return this.Add((AlraviaParameter) value);
		}
    
		/// <summary>
		/// Rejects only a null name; a null value itself throws on the property access.
		/// </summary>
		public int Add(AlraviaParameter value)
		{
			if (value.ParameterName == null)
				throw new System.ArgumentException("parameter must be named");

			return base.Add (value);
		}
    
		public int Add(string parameterName, DbType type)
		{						
			return this.Add(new AlraviaParameter(parameterName, type));
		}
    
		public int Add(string parameterName, object value)
		{
			return this.Add(new AlraviaParameter(parameterName, value));
		}

		public int Add(string parameterName, DbType dbType, string sourceColumn)
		{
			return this.Add(new AlraviaParameter(parameterName, dbType, sourceColumn));
		}
				
		private int _cultureAwareCompare(string strA, string strB)
		{
			return CultureInfo.CurrentCulture.CompareInfo.Compare(strA, strB, CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth);    // stringA is case, kana & width-insensitive
		}
	}
}
