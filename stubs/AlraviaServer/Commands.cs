// Stand-in for the Alravia database server: commands, expressions, variables, objects and files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Alravia.Data;

namespace Alravia.Stubs
{
	internal partial class Session
	{
		private readonly Dictionary<string, AlraviaVariable> memvars = new Dictionary<string, AlraviaVariable>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<int, Dictionary<string, AlraviaVariable>> objects = new Dictionary<int, Dictionary<string, AlraviaVariable>>();
		private readonly Dictionary<int, FileHandle> files = new Dictionary<int, FileHandle>();
		private int nextHandle = 1;

		private class FileHandle
		{
			public FileStream Stream;
			/// <summary>For a memo field: its contents, the table, the record and the column.</summary>
			public MemoryStream Memo;
			public WorkArea Area;
			public long Recno;
			public string Column;
			public bool Write;
		}

		/// <summary>Commands of PKT_TYPE_ODBC_COMMAND beyond tables and records.</summary>
		private bool Other(string name)
		{
			switch (name)
			{
				case "EVALUATE":
					Ok(Wire(Evaluate(Arg(1))));
					return true;
				case "SETMEMORYVARIABLE":
					memvars[Arg(1)] = FromWire(Arg(2));
					Ok();
					return true;
				case "CREATEOBJECT":
					int id = nextHandle++;
					objects[id] = new Dictionary<string, AlraviaVariable>(StringComparer.OrdinalIgnoreCase);
					Ok(id.ToString());
					return true;
				case "RELEASEOBJECT":
					if (objects.Remove(IntArg(1)))
						Ok();
					else
						Fail("No such object");
					return true;
				case "SETPROPERTY":
					Object(IntArg(1))[Arg(2)] = FromWire(Arg(3));
					Ok();
					return true;
				case "GETPROPERTY":
					AlraviaVariable v;
					if (Object(IntArg(1)).TryGetValue(Arg(2), out v))
						Ok(Wire(v));
					else
						Fail("No such property " + Arg(2));
					return true;
				case "CALLMETHOD":
					Object(IntArg(1));
					string[] list = new string[IntArg(3)];
					Array.Copy(args, 4, list, 0, list.Length);
					Ok(Wire(Evaluate(Arg(2) + "(" + string.Join(", ", list) + ")")));
					return true;
				case "OPENTEXTFILE":
				case "CREATEBINARYFILE":
				case "OPENBINARYFILE":
					OpenFile(Arg(1), name == "CREATEBINARYFILE" ? "WRITE" : Arg(2).ToUpper());
					return true;
				case "READTEXTFILE":
					ReadText(File(IntArg(1)).Stream, args.Length > 2 ? IntArg(2) : -1);
					return true;
				case "WRITETEXTFILE":
					byte[] text = Encoding.GetEncoding(28591).GetBytes(Arg(2));
					File(IntArg(1)).Stream.Write(text, 0, text.Length);
					Ok();
					return true;
				case "READBINARYFILE":
				case "READBINARYFIELD":
					ReadBinary(File(IntArg(1)), IntArg(2), name == "READBINARYFIELD");
					return true;
				case "WRITEBINARYFILE":
				case "WRITEBINARYFIELD":
					byte[] data = FromHex(Arg(3));
					Stream(File(IntArg(1))).Write(data, 0, data.Length);
					Ok();
					return true;
				case "LSEEKBINARYFILE":
				case "LSEEKBINARYFIELD":
					Stream(File(IntArg(1))).Position = long.Parse(Arg(2));
					Ok();
					return true;
				case "CLOSETEXTFILE":
				case "CLOSEBINARYFILE":
				case "CLOSEBINARYFIELD":
					CloseFile(IntArg(1));
					Ok();
					return true;
				case "CREATEBINARYFIELD":
				case "OPENBINARYFIELD":
					OpenField(Arg(1), name == "CREATEBINARYFIELD");
					return true;
			}
			return false;
		}

		// ------------------------------------------------------------------ EXECUTE

		private void Execute(string command)
		{
			if (Run(command))
				Ok();
			else
				Fail("Command failed: " + command);
		}

		/// <summary>Runs one command of the server's language; false when it is refused.</summary>
		private bool Run(string command)
		{
			string c = command.Trim();
			if (c.StartsWith("&"))
				c = c.Substring(1).Trim();
			string u = c.ToUpper();
			Match m;
			if (u.StartsWith("SQL "))
			{
				string sql = Translate(c.Substring(4));
				if (Regex.IsMatch(sql, @"^\s*SELECT\b", RegexOptions.IgnoreCase))
				{
					List<string> names, declared;
					sqlcnt = Query(sql, out names, out declared).Count;
				}
				else
				{
					int n = Sql(sql);
					sqlcnt = Regex.IsMatch(sql, @"^\s*(INSERT|UPDATE|DELETE|REPLACE)\b", RegexOptions.IgnoreCase) ? Math.Max(0, n) : 0;
				}
				return true;
			}
			if ((m = Regex.Match(u, @"^SELECT\s+(\d+)$")).Success)
			{
				int n = int.Parse(m.Groups[1].Value);
				selected = n == 0 ? FreeArea() : n - 1;
				return n <= areas.Length;
			}
			if ((m = Regex.Match(u, @"^SET\s+DELETED\s+(ON|OFF)$")).Success)
			{
				setDeleted = m.Groups[1].Value == "ON";
				return true;
			}
			if ((m = Regex.Match(c, @"^SET\s+(PATH|DEFAULT)\s+TO\s*(.*)$", RegexOptions.IgnoreCase)).Success)
			{
				string dir = Unquote(m.Groups[2].Value);
				if (dir.Length > 0 && !Directory.Exists(Inside(dir)))
					return false;
				defaultDir = dir;
				return true;
			}
			if ((m = Regex.Match(c, @"^OPEN\s+DATABASE\s+(.+)$", RegexOptions.IgnoreCase)).Success)
			{
				OpenDatabase(Unquote(m.Groups[1].Value));
				return true;
			}
			if ((m = Regex.Match(c, @"^SET\s+ORDER\s+TO\s+(?:TAG\s+)?(.+)$", RegexOptions.IgnoreCase)).Success)
			{
				WorkArea wa = Area(selected);
				string tag = m.Groups[1].Value.Trim();
				wa.Order = tag == "0" ? "" : IndexOrder(wa, tag);
				return true;
			}
			if (Regex.IsMatch(u, @"^SET\s+(MEMOFORMAT|GATEWAY|TRANSACTION\s+ISOLATION\s+LEVEL)\b"))
				return true;
			if ((m = Regex.Match(c, @"^STORE\s+(.+)\s+TO\s+([A-Za-z_][A-Za-z0-9_]*)$", RegexOptions.IgnoreCase)).Success)
			{
				memvars[m.Groups[2].Value] = Evaluate(m.Groups[1].Value);
				return true;
			}
			if ((m = Regex.Match(c, @"^RELEASE\s+([A-Za-z_][A-Za-z0-9_]*)$", RegexOptions.IgnoreCase)).Success)
				return memvars.Remove(m.Groups[1].Value);
			if ((m = Regex.Match(c, @"^MKDIR\s+(.+)$", RegexOptions.IgnoreCase)).Success)
			{
				Directory.CreateDirectory(Inside(m.Groups[1].Value));
				return true;
			}
			if ((m = Regex.Match(c, @"^RMDIR\s+(.+)$", RegexOptions.IgnoreCase)).Success)
			{
				Directory.Delete(Inside(m.Groups[1].Value));
				return true;
			}
			if ((m = Regex.Match(c, @"^DELETE\s+FILE\s+(.+)$", RegexOptions.IgnoreCase)).Success)
			{
				string file = Inside(m.Groups[1].Value);
				if (!System.IO.File.Exists(file))
					return false;
				System.IO.File.Delete(file);
				return true;
			}
			if ((m = Regex.Match(c, @"^DO\s+(.+)$", RegexOptions.IgnoreCase)).Success)
			{
				foreach (string line in System.IO.File.ReadAllLines(Inside(m.Groups[1].Value)))
				{
					if (line.Trim().Length > 0 && !Run(line))
						return false;
				}
				return true;
			}
			if (u == "SHUTDOWN")
			{
				Ok();
				server.Stop();
				throw new IOException("shutdown");
			}
			if (u == "LOCKR")
				return LockCurrent();
			if (u == "UNLOCK" || u == "UNLOCKR")
			{
				WorkArea wa = areas[selected];
				if (wa != null)
					server.ReleaseLocks(this, LockPrefix(wa) + (u == "UNLOCKR" ? wa.Recno.ToString() : ""));
				return true;
			}
			return false;
		}

		private static string Unquote(string s)
		{
			return s.Trim().Trim('"', '\'').Trim();
		}

		/// <summary>The ORDER BY of an index tag: the columns of the SQLite index of that name, or the tag itself.</summary>
		private string IndexOrder(WorkArea wa, string tag)
		{
			List<string> names, declared;
			List<string> columns = new List<string>();
			foreach (object[] col in Query("PRAGMA index_info(" + Quote(tag) + ")", out names, out declared))
				columns.Add(Quote((string) col[2]));
			return columns.Count > 0 ? string.Join(", ", columns.ToArray()) : Translate(tag);
		}

		// ------------------------------------------------------------------ EVALUATE

		private AlraviaVariable Evaluate(string expression)
		{
			string e = expression.Trim();
			string u = e.ToUpper();
			AlraviaVariable v;
			Match m;
			if (u.StartsWith("M->"))
			{
				if (memvars.TryGetValue(e.Substring(3).Trim(), out v))
					return v;
				throw new ArgumentException("Variable " + e.Substring(3) + " not found");
			}
			WorkArea wa = areas[selected];
			switch (u)
			{
				case "SQLCNT":
					return new AlraviaVariable("", (double) sqlcnt, 10, 0);
				case "RLOCK()":
					return new AlraviaVariable("", LockCurrent());
				case "RECCOUNT()":
					return new AlraviaVariable("", wa == null ? 0 : (double) Visible(wa).Count, 10, 0);
				case "RECNO()":
					return new AlraviaVariable("", wa == null ? 0 : (double) wa.Recno, 10, 0);
				case "ERROR()":
					return new AlraviaVariable("", (double) lastError, 10, 0);
				case "MESSAGE()":
					return new AlraviaVariable("", lastMessage);
				case "DTOS(LUPDATE())":
					return new AlraviaVariable("", System.IO.File.GetLastWriteTime(dbFile).ToString("yyyyMMdd"));
			}
			if (wa != null && (m = Regex.Match(e, @"^CNTVALUE\s*\(\s*[^,]+,\s*[""'](.*)[""']\s*\)$", RegexOptions.IgnoreCase)).Success)
				return new AlraviaVariable("", (double) KeyMatches(wa, Visible(wa), "=", m.Groups[1].Value).Count, 10, 0);
			if (Regex.IsMatch(u, @"^VERSION\(\s*\d*\s*\)$"))
				return new AlraviaVariable("", "1.0 Alravia server stand-in");
			if (Regex.IsMatch(e, @"^[A-Za-z_][A-Za-z0-9_]*$"))
			{
				if (memvars.TryGetValue(e, out v))
					return v;
				int field = wa == null ? -1 : wa.Columns.FindIndex(c => c.Name.Equals(e, StringComparison.OrdinalIgnoreCase));
				if (field >= 0)
				{
					object[] row = Record(wa, wa.Recno);
					Column col = wa.Columns[field];
					return Typed(row == null ? null : (col.Type == 'D' ? col.FromWire(col.ToWire(row[field])) : row[field]), col.Type);
				}
			}
			object result = Scalar("SELECT " + Translate(e));
			if (IsLogical(e) && IsNumber(result) && (Convert.ToDouble(result) == 0 || Convert.ToDouble(result) == 1))
				return new AlraviaVariable("", IsTrue(result));
			return Typed(result, ' ');
		}

		/// <summary>
		/// A logical expression: .T. or .F., or a comparison or logical operator outside quotes and
		/// outside a subquery.
		/// </summary>
		private static bool IsLogical(string expression)
		{
			string bare = Regex.Replace(expression, @"'(?:[^']|'')*'|""[^""]*""", "''");
			if (Regex.IsMatch(bare, @"\bSELECT\b", RegexOptions.IgnoreCase))
				return false;
			return Regex.IsMatch(bare, @"\.[TF]\.|\.(AND|OR|NOT)\.|[=<>]|\b(AND|OR|NOT|LIKE|IN|BETWEEN|IS)\b", RegexOptions.IgnoreCase);
		}

		/// <summary>A value as a variable: by the field's type, or by the value itself.</summary>
		private static AlraviaVariable Typed(object value, char type)
		{
			if (value == null || value is DBNull)
				return new AlraviaVariable("", "");
			if (type == 'L')
				return new AlraviaVariable("", IsTrue(value));
			if (type == 'N' || IsNumber(value))
			{
				double d = Convert.ToDouble(value, Invariant);
				return new AlraviaVariable("", d, 15, d == Math.Floor(d) ? 0 : 4);
			}
			if (value is DateTime)
				return new AlraviaVariable("", ((DateTime) value).Date);
			string s = Convert.ToString(value, Invariant);
			if (Regex.IsMatch(s, @"^\d{4}-\d{2}-\d{2}$"))
				return new AlraviaVariable("", DateTime.ParseExact(s, "yyyy-MM-dd", Invariant));
			return new AlraviaVariable("", s);
		}

		/// <summary>A variable as the reply carries it, the form that setMemoryVariable sends.</summary>
		private static string Wire(AlraviaVariable v)
		{
			switch (v.dataType)
			{
				case 'N':
					return "N:" + v.numericValue.ToString(Invariant);
				case 'L':
					return "L:" + v.logicalValue;
				case 'D':
					return "D:" + v.dateValue.ToString("r", Invariant);
				default:
					return "C:" + v.characterValue;
			}
		}

		private static AlraviaVariable FromWire(string s)
		{
			string value = s.Length > 2 ? s.Substring(2) : "";
			switch (s.Length > 0 ? s[0] : 'C')
			{
				case 'N':
					double d;
					if (!double.TryParse(value, NumberStyles.Float, Invariant, out d))
						d = double.Parse(value);
					return new AlraviaVariable("", d, 15, d == Math.Floor(d) ? 0 : 4);
				case 'L':
					return new AlraviaVariable("", value.ToUpper() == "TRUE");
				case 'D':
					return new AlraviaVariable("", DateTime.ParseExact(value, "r", Invariant));
				default:
					return new AlraviaVariable("", value);
			}
		}

		/// <summary>
		/// Rewrites the literal forms of the client's language for SQLite: .T. and .F., .AND.,
		/// .OR. and .NOT., {date} and STOD('yyyymmdd'); quoted text is left as it is.
		/// </summary>
		internal static string Translate(string expression)
		{
			expression = Regex.Replace(expression, @"STOD\s*\(\s*'(\d{4})(\d{2})(\d{2})'\s*\)", "'$1-$2-$3'", RegexOptions.IgnoreCase);
			StringBuilder result = new StringBuilder();
			foreach (Match part in Regex.Matches(expression, @"'(?:[^']|'')*'|""[^""]*""|[^'""]+"))
			{
				string p = part.Value;
				if (p[0] != '\'' && p[0] != '"')
				{
					p = Regex.Replace(p, @"\.T\.", "1", RegexOptions.IgnoreCase);
					p = Regex.Replace(p, @"\.F\.", "0", RegexOptions.IgnoreCase);
					p = Regex.Replace(p, @"\.(AND|OR|NOT)\.", " $1 ", RegexOptions.IgnoreCase);
					p = p.Replace("==", "=");
					p = Regex.Replace(p, @"\{([^{}]*)\}", d => "'" + DateTime.Parse(d.Groups[1].Value, Invariant).ToString("yyyy-MM-dd") + "'");
				}
				result.Append(p);
			}
			return result.ToString();
		}

		// ------------------------------------------------------------------ objects and files

		private Dictionary<string, AlraviaVariable> Object(int id)
		{
			Dictionary<string, AlraviaVariable> o;
			if (!objects.TryGetValue(id, out o))
				throw new ArgumentException("No such object " + id);
			return o;
		}

		/// <summary>A path inside the data folder, relative to the folder that SET DEFAULT names.</summary>
		private string Inside(string name)
		{
			string path = Path.GetFullPath(Path.Combine(Path.Combine(server.DataFolder, defaultDir), Unquote(name).Replace('\\', '/')));
			if (!path.StartsWith(server.DataFolder))
				throw new UnauthorizedAccessException("Outside the data folder: " + name);
			return path;
		}

		private FileHandle File(int handle)
		{
			FileHandle f;
			if (!files.TryGetValue(handle, out f))
				throw new ArgumentException("No such file handle " + handle);
			return f;
		}

		private static Stream Stream(FileHandle f)
		{
			return f.Memo != null ? (Stream) f.Memo : f.Stream;
		}

		private void OpenFile(string name, string mode)
		{
			string path = Inside(name);
			FileHandle f = new FileHandle();
			if (mode == "WRITE")
				f.Stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
			else if (mode == "APPEND")
				f.Stream = new FileStream(path, FileMode.Append, FileAccess.Write);
			else if (!System.IO.File.Exists(path))
				throw new FileNotFoundException("File not found: " + name);
			else
				f.Stream = new FileStream(path, FileMode.Open, mode == "READ" ? FileAccess.Read : FileAccess.ReadWrite);
			files[nextHandle] = f;
			Ok((nextHandle++).ToString());
		}

		/// <summary>The next line, with its line end, or maxlen bytes; NOK at the end of the file.</summary>
		private void ReadText(Stream s, int maxlen)
		{
			StringBuilder sb = new StringBuilder();
			int b;
			while ((maxlen < 0 || sb.Length < maxlen) && sb.Length < 4000 && (b = s.ReadByte()) >= 0)
			{
				sb.Append((char) b);
				if (b == '\n' && maxlen < 0)
					break;
			}
			if (sb.Length == 0)
				Fail("End of file");
			else
				Ok(sb.ToString());
		}

		private void ReadBinary(FileHandle f, int len, bool field)
		{
			byte[] data = new byte[Math.Max(0, len)];
			int n = Stream(f).Read(data, 0, data.Length);
			StringBuilder hex = new StringBuilder();
			for (int i = 0; i < n; i++)
				hex.Append(data[i].ToString("X2"));
			if (field)
				Ok(hex.ToString(), n.ToString());
			else
				Ok(hex.ToString());
		}

		private static byte[] FromHex(string hex)
		{
			byte[] data = new byte[hex.Length / 2];
			for (int i = 0; i < data.Length; i++)
				data[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
			return data;
		}

		/// <summary>Opens a memo field of the current record of the selected area as a stream.</summary>
		private void OpenField(string column, bool write)
		{
			WorkArea wa = Area(selected);
			Column col = wa.Columns.Find(c => c.Name.Equals(column.Trim(), StringComparison.OrdinalIgnoreCase));
			object[] row = Record(wa, wa.Recno);
			if (col == null || row == null || wa.IsQuery)
			{
				Fail("Cannot open the field " + column);
				return;
			}
			FileHandle f = new FileHandle();
			f.Area = wa;
			f.Recno = wa.Recno;
			f.Column = col.Name;
			f.Write = write;
			// hex() gives the stored bytes, whether the memo holds text or an object's bytes.
			byte[] content = write ? new byte[0] : FromHex(Convert.ToString(Scalar("SELECT hex(" + Quote(col.Name) + ") FROM " + Quote(wa.Table) + " WHERE rowid = @p0", wa.Recno)));
			f.Memo = new MemoryStream();
			f.Memo.Write(content, 0, content.Length);
			f.Memo.Position = 0;
			files[nextHandle] = f;
			Ok((nextHandle++).ToString());
		}

		private void CloseFile(int handle)
		{
			FileHandle f = File(handle);
			files.Remove(handle);
			if (f.Stream != null)
				f.Stream.Dispose();
			if (f.Memo != null && f.Write)
			{
				byte[] data = f.Memo.ToArray();
				bool text = Array.TrueForAll(data, b => (b >= 32 && b < 127) || b == '\n' || b == '\r' || b == '\t');
				object value = text ? (object) Encoding.GetEncoding(28591).GetString(data) : data;
				Sql("UPDATE " + Quote(f.Area.Table) + " SET " + Quote(f.Column) + " = @p0 WHERE rowid = @p1", value, f.Recno);
			}
		}

		private void EndFiles()
		{
			foreach (FileHandle f in files.Values)
			{
				if (f.Stream != null)
					f.Stream.Dispose();
			}
			files.Clear();
		}

		/// <summary>Tables of the database and files of the folder that match the pattern.</summary>
		private void TableList(string pattern)
		{
			string p = pattern.Trim().Length == 0 ? "*" : pattern.Trim();
			Regex like = new Regex("^" + Regex.Escape(p).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
			List<string> found = new List<string>();
			if (db != null)
			{
				List<string> names, declared;
				foreach (object[] row in Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'alravia\\_%' ESCAPE '\\' ORDER BY name", out names, out declared))
				{
					if (like.IsMatch((string) row[0]))
						found.Add((string) row[0]);
				}
			}
			string dir = Inside("");
			foreach (string file in Directory.GetFiles(dir))
			{
				string n = Path.GetFileName(file);
				if (like.IsMatch(n) && !n.EndsWith(".db"))
					found.Add(n);
			}
			for (int i = 0; i < found.Count; i += 50)
				Send(AlraviaServerInterface.PKT_TYPE_DATA, 0, found.GetRange(i, Math.Min(50, found.Count - i)).ToArray());
			Eof();
		}
	}
}
