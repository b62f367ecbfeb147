/*
 * Tests the ADO.NET-style provider classes: connection, command, data reader, parameters,
 * transactions, data adapter and command builder. Each test instance gets a fresh database seeded
 * with three customers through the older database object, plus a connection built from
 * ConnectionString, so tests can change or delete rows without affecting each other. Dispose
 * closes that connection. Several tests run commands on a closed connection and check that it is
 * still closed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Alravia.Data;
using Alravia.Data.UniversalDataProvider;
using Xunit;

namespace Alravia.Tests
{
	[Collection("server")]
	public class ProviderTests : IDisposable
	{
		private readonly ServerFixture fx;
		private readonly string database = Seed.NewDatabase();
		private readonly AlraviaConnection connection;

		public ProviderTests(ServerFixture fx)
		{
			this.fx = fx;
			AlraviaDatabase db = fx.Connect(database);
			Seed.Customers(db);
			db.disconnect();
			connection = new AlraviaConnection(ConnectionString(ServerFixture.Password));
		}

		public void Dispose()
		{
			connection.Close();
		}

		private string ConnectionString(string password)
		{
			// The password is a parameter so that one test can build the same string with a wrong
			// password.
			return "Server=localhost;User Id=" + ServerFixture.User + ";Password=" + password + ";Database=" + database;
		}

		[Fact]
		public void OpensAndClosesTheConnection()
		{
			connection.Open();
			Assert.Equal(ConnectionState.Open, connection.State);
			Assert.Equal(3, connection.EvaluateInt("(SELECT count(*) FROM customer)"));
			// ChangeDatabase switches to a newly named database that has no customer table, so the
			// same count must now throw.
			connection.ChangeDatabase(Seed.NewDatabase());
			Assert.Throws<Exception>(() => connection.EvaluateInt("(SELECT count(*) FROM customer)"));
			connection.Close();
			Assert.Equal(ConnectionState.Closed, connection.State);
		}

		[Fact]
		public void ConnectionStringKeysTakeEffect()
		{
			string log = Path.Combine(fx.DataFolder, "provider.log");
			Directory.CreateDirectory(Path.Combine(fx.DataFolder, "files"));
			File.WriteAllText(Path.Combine(fx.DataFolder, "files", "setup.prg"), "STORE 5 TO answer\nSET DELETED ON\n");
			// path points at the folder the test just wrote setup.prg into, config runs that file
			// on open (so M->answer is 5), logging and logfile write the log, and encryption must
			// keep the user name out of it.
			AlraviaConnection c = new AlraviaConnection(ConnectionString(ServerFixture.Password) + ";path=files;config=setup.prg;logging=true;logfile=" + log + ";encryption=true");
			c.Open();
			Assert.Equal(ConnectionState.Open, c.State);
			Assert.Equal(5, c.EvaluateInt("M->answer"));
			// The asserted log line holds the message between four asterisks, after an RSI prefix.
			c.logMessage("[stocktake]", "counted 42 crates");
			c.Close();
			string text = File.ReadAllText(log);
			Assert.Contains("RSI: **** counted 42 crates ****", text);
			Assert.Contains("PKT_TYPE_CONNECT", text);
			Assert.DoesNotContain(ServerFixture.User, text);
		}

		[Fact]
		public void ConnectionStringErrorsAreTheLibrarysOwn()
		{
			// Missing keys raise SystemException with the library's own wording when Open is
			// called, not when the connection is constructed.
			Exception e = Assert.Throws<SystemException>(() => new AlraviaConnection("User Id=a;Password=b").Open());
			Assert.Equal("You must specify a 'Servername' in the connection string", e.Message);
			e = Assert.Throws<SystemException>(() => new AlraviaConnection("Server=localhost;Password=b").Open());
			Assert.Equal("You must specify a 'Username' in the connection string", e.Message);
			e = Assert.Throws<SystemException>(() => new AlraviaConnection("Server=localhost;User Id=a").Open());
			Assert.Equal("You must specify a 'Password' in the connection string", e.Message);

			// A wrong password does not throw on Open; the connection just stays closed.
			AlraviaConnection wrong = new AlraviaConnection(ConnectionString("wrong"));
			wrong.Open();
			Assert.Equal(ConnectionState.Closed, wrong.State);
		}

		[Fact]
		public void ReaderGivesRowsColumnsAndTypes()
		{
			connection.Open();
			AlraviaCommand cmd = new AlraviaCommand("SELECT custno, name, balance, joined, active FROM customer WHERE custno < 3", connection);
			// CloseConnection makes closing the reader close the connection as well, which the
			// last assertion checks.
			IDataReader r = cmd.ExecuteReader(CommandBehavior.CloseConnection);
			Assert.Equal(5, r.FieldCount);
			Assert.Equal("name", r.GetName(1));
			// joined is reported as DateTime and active is read as a boolean, while name comes
			// back padded, hence the Trim.
			Assert.Equal(typeof(DateTime), r.GetFieldType(3));
			Assert.True(r.Read());
			Assert.Equal(1, r.GetInt32(0));
			Assert.Equal("Ann", r.GetString(1).Trim());
			Assert.Equal(150.5, r.GetDouble(2));
			Assert.Equal(new DateTime(2020, 1, 15), r.GetDateTime(3));
			Assert.True(r.GetBoolean(4));
			Assert.True(r.Read());
			Assert.False(r.Read());
			r.Close();
			Assert.Equal(ConnectionState.Closed, connection.State);
		}

		[Fact]
		public void NonQueriesScalarsAndParameters()
		{
			// A query that matches no row gives null from ExecuteScalar.
			Assert.Null(new AlraviaCommand("SELECT name FROM customer WHERE custno = 99", connection).ExecuteScalar());
			Assert.Equal(ConnectionState.Closed, connection.State);
			// On a closed connection, both ExecuteNonQuery and ExecuteReader must report the
			// server's syntax error as an InvalidOperationException and leave the connection
			// closed.
			Exception failed = Assert.Throws<InvalidOperationException>(() => new AlraviaCommand("INSERT INTO customer VALUES (,,)", connection).ExecuteNonQuery());
			Assert.Contains("syntax error", failed.Message);
			failed = Assert.Throws<InvalidOperationException>(() => new AlraviaCommand("INSERT INTO customer VALUES (,,)", connection).ExecuteReader());
			Assert.Contains("syntax error", failed.Message);
			Assert.Equal(ConnectionState.Closed, connection.State);
			connection.Open();
			// The name O'Neil holds a quote that must survive the insert, @bal1 is given only a
			// DbType and no value, and the timestamp carries a time of day.
			AlraviaCommand insert = new AlraviaCommand("INSERT INTO customer (custno, name, balance, joined, active) VALUES (@cust_no, @name, @bal1, @joined, @active)", connection);
			insert.Parameters.Add(new AlraviaParameter("@cust_no", 10));
			insert.Parameters.Add(new AlraviaParameter("@name", "O'Neil"));
			insert.Parameters.Add(new AlraviaParameter("@bal1", DbType.Double));
			insert.Parameters.Add(new AlraviaParameter("@joined", new DateTime(2024, 7, 8, 9, 30, 0)));
			insert.Parameters.Add(new AlraviaParameter("@active", true));
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// The de-DE culture uses a decimal comma and day-first dates, so the insert only
			// passes if the parameter values are formatted independently of culture; finally
			// restores the caller's culture even if the insert fails.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				Assert.Equal(1, insert.ExecuteNonQuery());
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
			// ExecuteNonQuery returns the affected row count, and 0 for CREATE TABLE.
			Assert.Equal(2, new AlraviaCommand("UPDATE customer SET balance = 0 WHERE balance > 100", connection).ExecuteNonQuery());
			Assert.Equal(1, new AlraviaCommand("DELETE FROM customer WHERE custno = 2", connection).ExecuteNonQuery());
			Assert.Equal(0, new AlraviaCommand("CREATE TABLE extra (id INTEGER)", connection).ExecuteNonQuery());
			// The {7/8/2024} literal is read month first and .T. as true, so the row inserted
			// above under de-DE must match July 8, 2024.
			object name = new AlraviaCommand("SELECT name FROM customer WHERE joined = {7/8/2024} AND active = .T.", connection).ExecuteScalar();
			Assert.Equal("O'Neil", ((string) name).Trim());
			// count(*) comes back as the double 3.0: three seeded rows, plus O'Neil, minus custno
			// 2.
			Assert.Equal(3.0, new AlraviaCommand("SELECT count(*) FROM customer", connection).ExecuteScalar());
			// A failing UPDATE surfaces as an InvalidOperationException whose message contains
			// Update Failed.
			Exception e = Assert.Throws<InvalidOperationException>(() => new AlraviaCommand("UPDATE nosuch SET x = 1", connection).ExecuteNonQuery());
			Assert.Contains("Update Failed", e.Message);

			AlraviaDataAdapter adapter = new AlraviaDataAdapter("SELECT * FROM customer", connection);
			adapter.UpdateCommand = new AlraviaCommand("UPDATE customer SET balance = 1", connection);
			AlraviaCommand placeholder = new AlraviaCommand("INSERT INTO XXX VALUES ('')", connection);
			placeholder.DataAdapter = adapter;
			// Even when tied to an adapter that holds an UpdateCommand, this INSERT INTO XXX
			// command must throw when run directly.
			Assert.Throws<InvalidOperationException>(() => placeholder.ExecuteNonQuery());
		}

		[Fact]
		public void TransactionsCommitOrRollBack()
		{
			connection.Open();
			// The second connection adds pool=true and counts rows from outside the transaction:
			// all three rows remain after the rollback, and the delete inside the open transaction
			// stays unseen until Commit.
			AlraviaConnection other = new AlraviaConnection(ConnectionString(ServerFixture.Password) + ";pool=true");
			other.Open();
			IDbTransaction t = connection.BeginTransaction();
			new AlraviaCommand("DELETE FROM customer", connection).ExecuteNonQuery();
			t.Rollback();
			Assert.Equal(3, other.EvaluateInt("(SELECT count(*) FROM customer)"));
			t = connection.BeginTransaction();
			new AlraviaCommand("DELETE FROM customer WHERE custno = 1", connection).ExecuteNonQuery();
			Assert.Equal(3, other.EvaluateInt("(SELECT count(*) FROM customer)"));
			t.Commit();
			Assert.Equal(2, other.EvaluateInt("(SELECT count(*) FROM customer)"));
			other.Close();
		}

		[Fact]
		public void AdapterAndBuilderWriteChangesBack()
		{
			// ORDER BY custno fixes the row order, so Rows[0] and Rows[1] are custno 1 and 2, and
			// the refilled rows line up as the later asserts expect.
			AlraviaDataAdapter adapter = new AlraviaDataAdapter("SELECT * FROM customer ORDER BY custno", connection);
			AlraviaCommandBuilder builder = new AlraviaCommandBuilder(adapter);
			List<StatementType> updating = new List<StatementType>();
			int updated = 0;
			// As a caller hooks the builder in: the command for each row is built from that row.
			adapter.RowUpdating += delegate(object s, AlraviaRowUpdatingEventArgs e)
			{
				updating.Add(e.StatementType);
				// SetPosition runs before the command is chosen, since the generated command text
				// must reflect the row being written, as the final UpdateCommand assertion shows.
				builder.SetPosition(e.Row, e.StatementType);
				e.Command = e.StatementType == StatementType.Update ? adapter.UpdateCommand : e.StatementType == StatementType.Insert ? adapter.InsertCommand : adapter.DeleteCommand;
			};
			adapter.RowUpdated += delegate(object s, AlraviaRowUpdatedEventArgs e) { updated++; };
			DataSet ds = new DataSet();
			Assert.Equal(3, adapter.Fill(ds));
			DataTable table = ds.Tables[0];
			Assert.Equal(typeof(double), table.Columns["balance"].DataType);
			table.Rows[0]["name"] = "Anna";
			builder.SetPosition(table.Rows[1], StatementType.Delete);
			table.Rows[1].Delete();
			table.Rows.Add(new object[] { 8, "Hal", 1.5, new DateTime(2025, 1, 2), true, DBNull.Value });
			// Update reports three rows, handled in row order: the update of row 0, the delete of
			// row 1 and the insert of Hal.
			Assert.Equal(3, adapter.Update(ds));
			Assert.Equal(new StatementType[] { StatementType.Update, StatementType.Delete, StatementType.Insert }, updating.ToArray());
			Assert.Equal(3, updated);
			// The last generated update keys on custno and sets only the changed name.
			Assert.StartsWith("UPDATE customer SET name='Anna' WHERE (custno=1)", adapter.UpdateCommand.CommandText);

			DataTable fresh = new DataTable();
			adapter.Fill(fresh);
			Assert.Equal(3, fresh.Rows.Count);
			Assert.Equal("Anna", ((string) fresh.Rows[0]["name"]).Trim());
			// custno reads back as the double 3.0, because the refilled rows are Anna (1), custno
			// 3 and Hal (8), and Hal's joined date is kept.
			Assert.Equal(3.0, fresh.Rows[1]["custno"]);
			Assert.Equal(new DateTime(2025, 1, 2), fresh.Rows[2]["joined"]);
		}
	}
}
