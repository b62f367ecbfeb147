// Stand-in for the Alravia database server: one open table or query result of a connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Alravia.Stubs
{
	internal class Column
	{
		public string Name;
		public char Type;
		public int Length;
		public int Decimals;
		public bool NotNull;
		public bool PrimaryKey;
		public string Default;

		/// <summary>
		/// The column's type from its declared SQLite type, or from the values when it has none.
		/// </summary>
		public static Column FromDeclared(string name, string declared, IEnumerable<object> values)
		{
			Column c = new Column();
			c.Name = name;
			string d = (declared ?? "").Trim().ToUpper();
			Match m = Regex.Match(d, @"\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\)");
			int p = m.Success ? int.Parse(m.Groups[1].Value) : 0;
			int s = m.Success && m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
			if (d.StartsWith("CHAR") || d.StartsWith("VARCHAR") || d.StartsWith("NCHAR") || d.StartsWith("CHARACTER"))
				c.Set('C', p > 0 ? p : 254, 0);
			else if (d.StartsWith("NUMERIC") || d.StartsWith("DECIMAL"))
				c.Set('N', p > 0 ? p : 15, p > 0 ? s : 2);
			else if (d.StartsWith("INT"))
				c.Set('N', 10, 0);
			else if (d.StartsWith("REAL") || d.StartsWith("FLOAT") || d.StartsWith("DOUBLE"))
				c.Set('N', 15, 2);
			else if (d.StartsWith("DATE"))
				c.Set('D', 8, 0);
			else if (d.StartsWith("LOGICAL") || d.StartsWith("BOOL"))
				c.Set('L', 1, 0);
			else if (d.StartsWith("MEMO") || d.StartsWith("TEXT") || d.StartsWith("CLOB"))
				c.Set('M', 4, 0);
			else
				c.Infer(values);
			return c;
		}

		private void Set(char type, int length, int decimals)
		{
			Type = type;
			Length = length;
			Decimals = decimals;
		}

		private void Infer(IEnumerable<object> values)
		{
			bool numeric = true, any = false;
			int width = 1, decimals = 0;
			foreach (object v in values)
			{
				if (v == null || v is DBNull)
					continue;
				any = true;
				if (v is long || v is int)
					continue;
				if (Session.IsNumber(v))
				{
					string t = Convert.ToDouble(v, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
					int point = t.IndexOf('.');
					decimals = Math.Max(decimals, point < 0 ? 0 : Math.Min(4, t.Length - point - 1));
					continue;
				}
				numeric = false;
				width = Math.Max(width, Convert.ToString(v, CultureInfo.InvariantCulture).Length);
			}
			if (any && numeric)
				Set('N', 15, decimals);
			else
				Set('C', Math.Min(width, 254), 0);
		}

		/// <summary>A stored value as the client reads it.</summary>
		public string ToWire(object v)
		{
			if (v == null || v is DBNull)
				return Type == 'L' ? "F" : "";
			switch (Type)
			{
				case 'N':
					double n = Convert.ToDouble(v, CultureInfo.InvariantCulture);
					return n.ToString("F" + Decimals, CultureInfo.InvariantCulture);
				case 'D':
					// Mono.Data.Sqlite reads a column declared DATE as a DateTime.
					string d = v is DateTime ? ((DateTime) v).ToString("yyyyMMdd") : Convert.ToString(v, CultureInfo.InvariantCulture).Replace("-", "");
					return d.Length >= 8 ? d.Substring(0, 8) : "";
				case 'L':
					return Session.IsTrue(v) ? "T" : "F";
				case 'C':
					string c = Convert.ToString(v, CultureInfo.InvariantCulture);
					return c.Length > Length ? c.Substring(0, Length) : c;
				default:
					// A memo that holds an object's bytes is read through the field routines.
					return v is byte[] ? "" : Convert.ToString(v, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>A value the client sent, as it is stored.</summary>
		public object FromWire(string s)
		{
			switch (Type)
			{
				case 'N':
					if (s.Trim().Length == 0)
						return null;
					double n = double.Parse(s.Trim(), CultureInfo.InvariantCulture);
					return Decimals == 0 && n == Math.Floor(n) ? (object) (long) n : n;
				case 'D':
					s = s.Trim();
					return s.Length == 8 ? s.Substring(0, 4) + "-" + s.Substring(4, 2) + "-" + s.Substring(6, 2) : null;
				case 'L':
					return s.Length > 0 && "TtYy".IndexOf(s[0]) >= 0 ? 1L : 0L;
				case 'C':
					return s.TrimEnd();
				default:
					return s;
			}
		}
	}

	internal class WorkArea
	{
		/// <summary>The table of a table area, or the base table of a query.</summary>
		public string Table;
		/// <summary>The SELECT of a dynaset or snapshot; null for a table.</summary>
		public string Sql;
		public List<Column> Columns = new List<Column>();
		/// <summary>The rows of a query; a query's record number is its 1-based row.</summary>
		public List<object[]> Rows;
		public string Order = "";
		public string Filter = "";
		public string Rule = "";
		/// <summary>The current record: a table's rowid or a query's row; 0 when there is none.</summary>
		public long Recno;
		public bool Eof;

		public bool IsQuery
		{
			get { return Sql != null; }
		}
	}
}
