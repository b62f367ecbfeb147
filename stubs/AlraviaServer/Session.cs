// Stand-in for the Alravia database server: one client connection, its packets and its tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Alravia.Data;
using Mono.Data.Sqlite;

namespace Alravia.Stubs
{
	internal partial class Session
	{
		private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
		private const int MAX = AlraviaServerInterface.MAX_RSI_PKTSIZE;
		private const int BUDGET = 12000;

		private readonly AlraviaServer server;
		private readonly TcpClient client;
		private NetworkStream stream;
		private readonly AlraviaServerInterface rsi = new AlraviaServerInterface();
		private readonly byte[] pkt = new byte[MAX + 1];
		private string[] args = new string[0];

		private SqliteConnection db;
		private string dbFile = "";
		private readonly WorkArea[] areas = new WorkArea[AlraviaServerInterface.MAX_WORKAREAS];
		private int selected = 0;
		private bool setDeleted = false;
		private int sqlcnt = 0;
		private int lastError = 0;
		private string lastMessage = "";
		private string defaultDir = "";

		public Session(AlraviaServer server, TcpClient client)
		{
			this.server = server;
			this.client = client;
		}

		public void Close()
		{
			try
			{
				client.Close();
			}
			catch (Exception)
			{
			}
		}

		public void Run()
		{
			try
			{
				stream = client.GetStream();
				byte[] hello = new byte[64];
				if (stream.Read(hello, 0, hello.Length) <= 0)
					return;
				byte[] port = Encoding.ASCII.GetBytes(AlraviaServer.PORT.ToString());
				stream.Write(port, 0, port.Length);
				while (ReadPacket())
				{
					int type = rsi.getpkt_type(pkt);
					if (type == AlraviaServerInterface.PKT_TYPE_STOP)
						break;
					try
					{
						Dispatch(type, rsi.getpkt_info(pkt));
					}
					catch (Exception e)
					{
						// A failed file or folder is answered NOK; a failed connection fails this
						// answer too, and that ends the session.
						Fail(e.Message);
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				EndFiles();
				if (db != null)
					db.Dispose();
				Close();
				server.Ended(this);
			}
		}

		// ------------------------------------------------------------------ packets

		private bool ReadPacket()
		{
			byte[] cpkt = new byte[MAX + 1];
			if (!ReadFully(cpkt, 0, 8))
				return false;
			int len = rsi.getpkt_len(cpkt);
			if (len < 8 || len > MAX || !ReadFully(cpkt, 8, len - 8))
				return false;
			rsi.uncompresspkt(cpkt, pkt, len);
			int argc = rsi.getpkt_argc(pkt);
			args = new string[argc];
			for (int i = 0; i < argc; i++)
			{
				// Each argument is read at the length that the packet gives for it.
				int arglen = Math.Max(0, rsi.getpkt_arglen(pkt, i));
				byte[] buffer = new byte[arglen + 1];
				args[i] = rsi.getpkt_arg(pkt, i, buffer) < 0 ? "" : Encoding.GetEncoding(28591).GetString(buffer, 0, arglen);
			}
			return true;
		}

		private bool ReadFully(byte[] buf, int pos, int n)
		{
			while (n > 0)
			{
				int rc = stream.Read(buf, pos, n);
				if (rc <= 0)
					return false;
				pos += rc;
				n -= rc;
			}
			return true;
		}

		private void Send(char type, int info, params string[] argv)
		{
			byte[] upkt = new byte[MAX + 1];
			rsi.setup_pkt(upkt, type, info, argv.Length, argv);
			int ulen = AlraviaMinLibrary.strlen(upkt);
			byte[] header = new byte[9];
			AlraviaMinLibrary.itoh(ulen, 8, header);
			AlraviaMinLibrary.memcpy(upkt, 0, header, 0, 8);
			byte[] cpkt = new byte[MAX + 2];
			int clen = rsi.compresspkt(upkt, cpkt, ulen);
			AlraviaMinLibrary.itoh(clen, 8, header);
			AlraviaMinLibrary.memcpy(cpkt, 0, header, 0, 8);
			stream.Write(cpkt, 0, clen);
			stream.Flush();
		}

		private void Ok(params string[] argv)
		{
			lastError = 0;
			Send(AlraviaServerInterface.PKT_TYPE_OK, 0, argv);
		}

		private void Fail(string message)
		{
			lastError = 1;
			lastMessage = message ?? "";
			Send(AlraviaServerInterface.PKT_TYPE_NOK, -1);
		}

		private void Eof()
		{
			Send(AlraviaServerInterface.PKT_TYPE_EOF, 0);
		}

		private string Arg(int i)
		{
			return i < args.Length ? args[i] : "";
		}

		private int IntArg(int i)
		{
			return (int) AlraviaMinLibrary.atoi(Arg(i));
		}

		// ------------------------------------------------------------------ dispatch

		private void Dispatch(int type, int info)
		{
			switch ((char) type)
			{
				case AlraviaServerInterface.PKT_TYPE_START:
					if (CheckLogin(Arg(1), Arg(2)))
						Ok();
					else
						Send(AlraviaServerInterface.PKT_TYPE_NOK, -2);
					return;
				case AlraviaServerInterface.PKT_TYPE_CONNECT:
					if (!CheckLogin(Arg(1), Arg(2)))
					{
						Send(AlraviaServerInterface.PKT_TYPE_NOK, -2);
						return;
					}
					OpenDatabase(Arg(3));
					Ok();
					return;
				case AlraviaServerInterface.PKT_TYPE_DISCONNECT:
					for (int i = 0; i < areas.Length; i++)
						areas[i] = null;
					server.ReleaseLocks(this, null);
					Ok();
					return;
				case AlraviaServerInterface.PKT_TYPE_LOGGING:
					return;
				case AlraviaServerInterface.PKT_TYPE_ODBC_OPENTABLE:
					OpenTable(Arg(0));
					return;
				case AlraviaServerInterface.PKT_TYPE_ODBC_FIELDLIST:
					FieldList(Area(IntArg(0)));
					return;
				case AlraviaServerInterface.PKT_TYPE_ODBC_CLOSETABLE:
					CloseArea(IntArg(0));
					return;
				case AlraviaServerInterface.PKT_TYPE_ODBC_ORDERBY:
					Area(IntArg(0)).Order = Arg(1).Trim().Length == 0 ? "" : Translate(Arg(1));
					Ok();
					return;
				case AlraviaServerInterface.PKT_TYPE_ODBC_EXECUTE:
					Execute(Arg(0));
					return;
				case AlraviaServerInterface.PKT_TYPE_ODBC_TABLELIST:
					TableList(Arg(0));
					return;
				case AlraviaServerInterface.PKT_TYPE_ODBC_COMMAND:
					Command(Arg(0).ToUpper());
					return;
			}
			Fail("Unknown packet type " + (char) type);
		}

		private void Command(string name)
		{
			switch (name)
			{
				case "FETCH":
					Fetch(Area(IntArg(1)), Arg(3), IntArg(2));
					return;
				case "FIND":
					Find(Area(IntArg(1)), Arg(2).ToUpper(), Arg(3));
					return;
				case "SETFILTER":
					Area(IntArg(1)).Filter = Arg(2).Trim().Length == 0 ? "" : Translate(Arg(2));
					Area(IntArg(1)).Recno = 0;
					Ok();
					return;
				case "SETVALIDATIONRULE":
					Area(IntArg(1)).Rule = Arg(2).Trim().Length == 0 ? "" : Translate(Arg(2));
					Ok();
					return;
				case "REQUERY":
					Requery(Area(IntArg(1)));
					return;
				case "GETROWCOUNT":
					Ok(Visible(Area(IntArg(1))).Count.ToString());
					return;
				case "LASTMODIFIED":
					Area(IntArg(1));
					Ok(System.IO.File.GetLastWriteTime(dbFile).ToString("yyyyMMdd"));
					return;
				case "DATECREATED":
					Area(IntArg(1));
					Ok(System.IO.File.GetCreationTime(dbFile).ToString("yyyyMMdd"));
					return;
				case "GETSECURITY":
					// A query result is read-only (1); a table may be appended, deleted and updated (30).
					Ok(Area(IntArg(1)).IsQuery ? "1" : "30");
					return;
				case "TABLECONSTRAINTS":
					Area(IntArg(1));
					Ok();
					return;
				case "FIELDCONSTRAINTS":
					FieldConstraints(Area(IntArg(1)), IntArg(2));
					return;
				case "UPDATE":
				case "UPDATEMEMO":
				case "APPEND":
				case "APPENDMEMO":
					Store(name.StartsWith("APPEND"));
					return;
				case "DELETE":
				case "RECALL":
					Mark(name == "DELETE");
					return;
				case "OPENDYNASET":
				case "OPENSNAPSHOT":
					OpenQuery(Arg(1));
					return;
				case "CLOSEDYNASET":
				case "CLOSESNAPSHOT":
					CloseArea(IntArg(1));
					return;
				case "SETCURSORNAME":
					Ok();
					return;
				case "BEGINTRANS":
					Sql("BEGIN");
					Ok();
					return;
				case "ENDTRANS":
				case "COMMITTRANS":
					if (InTransaction())
						Sql("COMMIT");
					Ok();
					return;
				case "ROLLBACK":
					if (InTransaction())
						Sql("ROLLBACK");
					Ok();
					return;
			}
			if (!Other(name))
				Fail("Unknown command " + name);
		}

		// ------------------------------------------------------------------ login and database

		private bool CheckLogin(string user, string password)
		{
			if (user == server.User && password == server.Password)
				return true;
			return Decrypt(user) == server.User && Decrypt(password) == server.Password;
		}

		/// <summary>The clear text of a credential that the client sent DES-encrypted as hex.</summary>
		private static string Decrypt(string hex)
		{
			if (hex.Length % 16 != 0 || !System.Text.RegularExpressions.Regex.IsMatch(hex, "^[0-9A-Fa-f]+$"))
				return null;
			byte[] plain = new DesCipher("KEY_HERE").decrypt(FromHex(hex));
			return Encoding.ASCII.GetString(plain).TrimEnd('\0');
		}

		private void OpenDatabase(string name)
		{
			name = name.Trim().Trim('"', '\'');
			if (name.Length == 0)
				name = "default";
			if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains(".."))
				throw new ArgumentException("Invalid database name " + name);
			string file = Path.Combine(server.DataFolder, name + ".db");
			if (db != null && file == dbFile)
				return;
			if (db != null)
				db.Dispose();
			dbFile = file;
			db = new SqliteConnection("Data Source=" + file + ";Default Timeout=10");
			db.Open();
			Sql("CREATE TABLE IF NOT EXISTS alravia_deleted (tablename TEXT, recno INTEGER, PRIMARY KEY (tablename, recno))");
		}

		private int Sql(string sql, params object[] values)
		{
			using (SqliteCommand cmd = SqlCommand(sql, values))
			{
				return cmd.ExecuteNonQuery();
			}
		}

		private SqliteCommand SqlCommand(string sql, params object[] values)
		{
			if (db == null)
				throw new InvalidOperationException("No database is open");
			SqliteCommand cmd = db.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < values.Length; i++)
				cmd.Parameters.Add(new SqliteParameter("@p" + i, values[i] ?? DBNull.Value));
			return cmd;
		}

		private object Scalar(string sql, params object[] values)
		{
			using (SqliteCommand cmd = SqlCommand(sql, values))
			{
				return cmd.ExecuteScalar();
			}
		}

		private List<object[]> Query(string sql, out List<string> names, out List<string> declared, params object[] values)
		{
			List<object[]> rows = new List<object[]>();
			names = new List<string>();
			declared = new List<string>();
			using (SqliteCommand cmd = SqlCommand(sql, values))
			using (SqliteDataReader r = cmd.ExecuteReader())
			{
				for (int i = 0; i < r.FieldCount; i++)
				{
					names.Add(r.GetName(i));
					declared.Add(r.GetDataTypeName(i));
				}
				while (r.Read())
				{
					object[] row = new object[r.FieldCount];
					r.GetValues(row);
					rows.Add(row);
				}
			}
			return rows;
		}

		private bool InTransaction()
		{
			// BEGIN fails inside an open transaction.
			try
			{
				Sql("BEGIN");
				Sql("ROLLBACK");
				return false;
			}
			catch (SqliteException)
			{
				return true;
			}
		}

		public static string Quote(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		public static bool IsNumber(object v)
		{
			TypeCode t = Convert.GetTypeCode(v);
			return t >= TypeCode.SByte && t <= TypeCode.Decimal;
		}

		public static bool IsTrue(object v)
		{
			if (v == null || v is DBNull)
				return false;
			if (v is string)
			{
				string s = ((string) v).Trim().ToUpper();
				return s == "T" || s == "Y" || s == "TRUE" || s == ".T." || s == "1";
			}
			return Convert.ToDouble(v, Invariant) != 0;
		}

		// ------------------------------------------------------------------ work areas

		private WorkArea Area(int id)
		{
			if (id < 0 || id >= areas.Length || areas[id] == null)
				throw new ArgumentException("Work area " + id + " is not in use");
			selected = id;
			return areas[id];
		}

		private int FreeArea()
		{
			for (int i = 0; i < areas.Length; i++)
			{
				if (areas[i] == null)
					return i;
			}
			throw new InvalidOperationException("No free work area");
		}

		private void OpenTable(string name)
		{
			string table = name.Trim();
			int dot = table.LastIndexOf('.');
			if (dot > 0)
				table = table.Substring(0, dot);
			WorkArea wa = new WorkArea();
			wa.Table = table;
			List<string> names, declared;
			List<object[]> info = Query("PRAGMA table_info(" + Quote(table) + ")", out names, out declared);
			if (info.Count == 0)
			{
				Fail("Table " + table + " does not exist");
				return;
			}
			foreach (object[] col in info)
			{
				Column c = Column.FromDeclared((string) col[1], col[2] as string, new object[0]);
				c.NotNull = Convert.ToInt64(col[3]) != 0;
				c.Default = col[4] is DBNull ? null : Convert.ToString(col[4], Invariant);
				c.PrimaryKey = Convert.ToInt64(col[5]) != 0;
				wa.Columns.Add(c);
			}
			int id = FreeArea();
			areas[id] = wa;
			selected = id;
			Ok(id.ToString(), Visible(wa).Count.ToString());
		}

		private void OpenQuery(string sql)
		{
			WorkArea wa = new WorkArea();
			wa.Sql = Translate(sql);
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(sql, @"\bFROM\s+([A-Za-z_][A-Za-z0-9_]*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			wa.Table = m.Success ? m.Groups[1].Value : "";
			List<string> names, declared;
			wa.Rows = Query(wa.Sql, out names, out declared);
			for (int i = 0; i < names.Count; i++)
			{
				List<object> values = new List<object>();
				foreach (object[] row in wa.Rows)
					values.Add(row[i]);
				wa.Columns.Add(Column.FromDeclared(names[i], declared[i], values));
			}
			int id = FreeArea();
			areas[id] = wa;
			selected = id;
			int recsize = 1;
			foreach (Column c in wa.Columns)
				recsize += c.Length;
			Ok(id.ToString(), recsize.ToString(), wa.Table);
		}

		private void Requery(WorkArea wa)
		{
			if (wa.IsQuery)
			{
				List<string> names, declared;
				wa.Rows = Query(wa.Sql, out names, out declared);
			}
			wa.Recno = 0;
			wa.Eof = false;
			Ok();
		}

		private void CloseArea(int id)
		{
			Area(id);
			server.ReleaseLocks(this, LockPrefix(areas[id]));
			areas[id] = null;
			Ok();
		}

		private void FieldList(WorkArea wa)
		{
			string[] list = new string[wa.Columns.Count];
			for (int i = 0; i < list.Length; i++)
			{
				Column c = wa.Columns[i];
				list[i] = c.Name + ":" + c.Length + ":" + c.Type + ":" + c.Decimals + ":0::";
			}
			Ok(list);
		}

		private void FieldConstraints(WorkArea wa, int field)
		{
			Column c = wa.Columns[field];
			List<string> result = new List<string>();
			bool unique = c.PrimaryKey && !wa.IsQuery;
			string index = null;
			if (!wa.IsQuery)
			{
				List<string> names, declared;
				foreach (object[] ix in Query("PRAGMA index_list(" + Quote(wa.Table) + ")", out names, out declared))
				{
					string ixname = (string) ix[1];
					List<object[]> cols = Query("PRAGMA index_info(" + Quote(ixname) + ")", out names, out declared);
					if (cols.Count > 0 && c.Name.Equals((string) cols[0][2], StringComparison.OrdinalIgnoreCase))
					{
						index = ixname;
						if (cols.Count == 1 && Convert.ToInt64(ix[2]) != 0)
							unique = true;
					}
				}
			}
			if (index != null || c.PrimaryKey)
				result.Add("Index:" + (index ?? c.Name));
			result.Add("Unique:" + (unique ? "TRUE" : "FALSE"));
			result.Add("MustEnter:" + (c.NotNull ? "TRUE" : "FALSE"));
			if (c.Default != null)
				result.Add("Default:" + c.Default);
			Ok(result.ToArray());
		}

		/// <summary>The record numbers that moves reach, in the area's order.</summary>
		private List<long> Visible(WorkArea wa)
		{
			return Visible(wa, 0);
		}

		/// <summary>The same, with the record keep among them though it is deleted.</summary>
		private List<long> Visible(WorkArea wa, long keep)
		{
			List<long> result = new List<long>();
			if (wa.IsQuery)
			{
				for (int i = 1; i <= wa.Rows.Count; i++)
					result.Add(i);
				return result;
			}
			StringBuilder sql = new StringBuilder("SELECT rowid FROM " + Quote(wa.Table) + " WHERE 1");
			if (setDeleted)
				sql.Append(" AND (rowid = @p1 OR rowid NOT IN (SELECT recno FROM alravia_deleted WHERE tablename = @p0))");
			if (wa.Filter.Length > 0)
				sql.Append(" AND (" + wa.Filter + ")");
			sql.Append(" ORDER BY " + (wa.Order.Length > 0 ? wa.Order + ", " : "") + "rowid");
			List<string> names, declared;
			foreach (object[] row in Query(sql.ToString(), out names, out declared, wa.Table.ToUpper(), keep))
				result.Add(Convert.ToInt64(row[0]));
			return result;
		}

		private object[] Record(WorkArea wa, long recno)
		{
			if (wa.IsQuery)
				return recno >= 1 && recno <= wa.Rows.Count ? wa.Rows[(int) recno - 1] : null;
			List<string> names, declared;
			List<object[]> rows = Query("SELECT * FROM " + Quote(wa.Table) + " WHERE rowid = @p0", out names, out declared, recno);
			return rows.Count > 0 ? rows[0] : null;
		}

		private bool IsDeleted(WorkArea wa, long recno)
		{
			return !wa.IsQuery && Scalar("SELECT 1 FROM alravia_deleted WHERE tablename = @p0 AND recno = @p1", wa.Table.ToUpper(), recno) != null;
		}

		// ------------------------------------------------------------------ moving and reading

		private void Fetch(WorkArea wa, string cmd, int irow)
		{
			cmd = cmd.ToUpper();
			// Moves from a record just deleted go on from where it stood.
			bool fromCurrent = cmd != "SQL_FETCH_FIRST" && cmd != "SQL_FETCH_LAST";
			List<long> rows = Visible(wa, fromCurrent ? wa.Recno : 0);
			int pos = rows.IndexOf(wa.Recno);
			int target;
			switch (cmd)
			{
				case "SQL_FETCH_FIRST":
					target = 0;
					break;
				case "SQL_FETCH_LAST":
					target = rows.Count - 1;
					break;
				case "SQL_FETCH_NEXT":
					target = wa.Eof ? rows.Count : pos + 1;
					break;
				case "SQL_FETCH_PRIOR":
					target = wa.Eof ? rows.Count - 1 : (pos < 0 ? -1 : pos - 1);
					break;
				case "SQL_FETCH_RELATIVE":
					target = (wa.Eof ? rows.Count : pos) + irow;
					break;
				case "SQL_FETCH_CURRENT":
					SendRecord(wa, wa.Recno);
					return;
				case "SQL_FETCH_BOOKMARK":
					SendRecord(wa, irow == 0 ? wa.Recno : irow);
					return;
				default:
					Fail("Unknown fetch " + cmd);
					return;
			}
			if (target < 0 || target >= rows.Count)
			{
				wa.Recno = 0;
				wa.Eof = target >= 0;
				Eof();
				return;
			}
			SendRecord(wa, rows[target]);
		}

		private void Find(WorkArea wa, string operation, string condition)
		{
			List<long> rows = Visible(wa);
			List<long> matches;
			int pos = rows.IndexOf(wa.Recno);
			if (operation == "KEY")
			{
				int colon = condition.IndexOf(':');
				string op = condition.Substring(0, colon).Trim();
				string key = condition.Substring(colon + 1);
				matches = KeyMatches(wa, rows, op, key);
				operation = "FIRST";
			}
			else
			{
				matches = Matching(wa, rows, Translate(condition), null);
			}
			long found = 0;
			if (operation == "FIRST" && matches.Count > 0)
				found = matches[0];
			else if (operation == "LAST" && matches.Count > 0)
				found = matches[matches.Count - 1];
			else if (operation == "NEXT")
				found = matches.Find(r => rows.IndexOf(r) > pos);
			else if (operation == "PREVIOUS")
				found = matches.FindLast(r => pos < 0 || rows.IndexOf(r) < pos);
			if (found == 0)
			{
				Eof();
				return;
			}
			SendRecord(wa, found);
		}

		/// <summary>The visible records whose key in the area's order stands in relation op to key.</summary>
		private List<long> KeyMatches(WorkArea wa, List<long> rows, string op, string key)
		{
			string order = wa.Order.Length > 0 ? wa.Order : "rowid";
			return Matching(wa, rows, "(" + order + ") " + (op.Length == 0 || op == "==" ? "=" : op) + " @p1", KeyValue(key));
		}

		private static object KeyValue(string key)
		{
			double d;
			if (double.TryParse(key.Trim(), NumberStyles.Float, Invariant, out d))
				return d;
			return key.TrimEnd();
		}

		/// <summary>The visible records, in order, for which the condition holds.</summary>
		private List<long> Matching(WorkArea wa, List<long> rows, string condition, object key)
		{
			HashSet<long> hits = new HashSet<long>();
			List<string> names, declared;
			if (wa.IsQuery)
			{
				for (int i = 0; i < wa.Rows.Count; i++)
				{
					List<object> values = new List<object>();
					StringBuilder select = new StringBuilder("SELECT (" + condition + ") FROM (SELECT ");
					for (int c = 0; c < wa.Columns.Count; c++)
					{
						select.Append((c > 0 ? ", " : "") + "@p" + (c + 2) + " AS " + Quote(wa.Columns[c].Name));
						values.Add(wa.Rows[i][c]);
					}
					select.Append(")");
					values.Insert(0, key);
					values.Insert(0, null);
					if (IsTrue(Scalar(select.ToString(), values.ToArray())))
						hits.Add(i + 1);
				}
			}
			else
			{
				foreach (object[] row in Query("SELECT rowid FROM " + Quote(wa.Table) + " WHERE " + condition, out names, out declared, null, key))
					hits.Add(Convert.ToInt64(row[0]));
			}
			return rows.FindAll(r => hits.Contains(r));
		}

		private void SendRecord(WorkArea wa, long recno)
		{
			object[] row = Record(wa, recno);
			if (row == null)
			{
				Eof();
				return;
			}
			wa.Recno = recno;
			wa.Eof = false;
			char type = IsDeleted(wa, recno) ? AlraviaServerInterface.PKT_TYPE_DELETEDDATA : AlraviaServerInterface.PKT_TYPE_DATA;
			string[] values = new string[wa.Columns.Count];
			int size = 0;
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = wa.Columns[i].ToWire(row[i]);
				size += values[i].Length + 4;
			}
			// A record larger than one packet goes out in several; all but the last carry the
			// negative record number, and the later ones carry only more of the memo fields.
			bool first = true;
			while (true)
			{
				string[] part = new string[values.Length];
				int room = BUDGET;
				bool more = false;
				for (int i = 0; i < values.Length; i++)
				{
					bool memo = wa.Columns[i].Type == 'M';
					if (!memo)
					{
						part[i] = first ? values[i] : "";
						room -= part[i].Length;
					}
				}
				for (int i = 0; i < values.Length; i++)
				{
					if (wa.Columns[i].Type != 'M')
						continue;
					int n = Math.Max(0, Math.Min(values[i].Length, room));
					part[i] = values[i].Substring(0, n);
					values[i] = values[i].Substring(n);
					room -= n;
					more |= values[i].Length > 0;
				}
				Send(type, (int) (more ? -recno : recno), part);
				if (!more)
					return;
				first = false;
			}
		}

		// ------------------------------------------------------------------ changing

		private string LockPrefix(WorkArea wa)
		{
			return dbFile + "|" + wa.Table.ToUpper() + "|";
		}

		private void Store(bool append)
		{
			string[] target = Arg(1).Split(':');
			WorkArea wa = Area(int.Parse(target[0]));
			if (wa.IsQuery)
			{
				Fail("A query result cannot be changed");
				return;
			}
			long recno = append ? 0 : long.Parse(target[1]);
			int argc = IntArg(2);
			object[] values = new object[wa.Columns.Count];
			List<int> memos = new List<int>();
			for (int i = 0; i < argc && i < values.Length; i++)
			{
				if (wa.Columns[i].Type == 'M')
					memos.Add(i);
				else
					values[i] = wa.Columns[i].FromWire(Arg(3 + i));
			}
			// The client sends each memo field in DATA packets, closed by EOF, when asked for it.
			foreach (int i in memos)
			{
				Send(AlraviaServerInterface.PKT_TYPE_DATA, i);
				StringBuilder memo = new StringBuilder();
				while (ReadPacket() && rsi.getpkt_type(pkt) == AlraviaServerInterface.PKT_TYPE_DATA)
					memo.Append(Arg(0));
				values[i] = memo.ToString();
			}
			StringBuilder sql = new StringBuilder();
			object[] parameters;
			if (append)
			{
				StringBuilder cols = new StringBuilder(), marks = new StringBuilder();
				for (int i = 0; i < values.Length; i++)
				{
					cols.Append((i > 0 ? ", " : "") + Quote(wa.Columns[i].Name));
					marks.Append((i > 0 ? ", " : "") + "@p" + i);
				}
				sql.Append("INSERT INTO " + Quote(wa.Table) + " (" + cols + ") VALUES (" + marks + ")");
				parameters = values;
			}
			else
			{
				sql.Append("UPDATE " + Quote(wa.Table) + " SET ");
				for (int i = 0; i < values.Length; i++)
					sql.Append((i > 0 ? ", " : "") + Quote(wa.Columns[i].Name) + " = @p" + i);
				sql.Append(" WHERE rowid = @p" + values.Length);
				parameters = new object[values.Length + 1];
				values.CopyTo(parameters, 0);
				parameters[values.Length] = recno;
			}
			Sql("SAVEPOINT alravia_store");
			try
			{
				Sql(sql.ToString(), parameters);
				if (append)
					recno = (long) Scalar("SELECT last_insert_rowid()");
				if (wa.Rule.Length > 0 && !IsTrue(Scalar("SELECT (" + wa.Rule + ") FROM " + Quote(wa.Table) + " WHERE rowid = @p0", recno)))
					throw new InvalidOperationException("Validation rule is violated");
				Sql("RELEASE alravia_store");
			}
			catch (Exception)
			{
				Sql("ROLLBACK TO alravia_store");
				Sql("RELEASE alravia_store");
				throw;
			}
			wa.Recno = recno;
			wa.Eof = false;
			if (append)
				Ok(recno.ToString(), Visible(wa).Count.ToString());
			else
				Ok();
		}

		private void Mark(bool delete)
		{
			string[] target = Arg(1).Split(':');
			WorkArea wa = Area(int.Parse(target[0]));
			if (delete)
				Sql("INSERT OR IGNORE INTO alravia_deleted (tablename, recno) VALUES (@p0, @p1)", wa.Table.ToUpper(), long.Parse(target[1]));
			else
				Sql("DELETE FROM alravia_deleted WHERE tablename = @p0 AND recno = @p1", wa.Table.ToUpper(), long.Parse(target[1]));
			Ok();
		}

		/// <summary>Locks the current record of the selected area.</summary>
		private bool LockCurrent()
		{
			WorkArea wa = areas[selected];
			if (wa == null || wa.Recno <= 0)
				return false;
			return server.Lock(LockPrefix(wa) + wa.Recno, this);
		}
	}
}
