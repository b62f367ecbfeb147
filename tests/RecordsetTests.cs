/*
 * Runs the customer recordset through an Alravia server connection, checking cursor movement,
 * typed reads, edits, appends, deletes, scatter/gather, find/seek/sort/filter, SQL-backed
 * recordsets, schema details and bound components. Each test gets a fresh database from
 * Seed.NewDatabase and the three seeded customers (custno 1 Ann, 2 Bob, 3 Cy), so tests never see
 * each other's edits. The "server" collection shares one ServerFixture and runs these tests one at
 * a time, and Dispose disconnects after each test.
 */
using System;
using System.Collections.Generic;
using Alravia.Data;
using Xunit;

namespace Alravia.Tests
{
	[Collection("server")]
	public class RecordsetTests : IDisposable
	{
		private readonly AlraviaDatabase db;

		public RecordsetTests(ServerFixture fx)
		{
			// A new database name per test instance keeps edits made by one test out of the next.
			db = fx.Connect(Seed.NewDatabase());
			Seed.Customers(db);
		}

		public void Dispose()
		{
			db.disconnect();
		}

		[Fact]
		public void MovesThroughATableAndStopsAtItsEnds()
		{
			AlraviaRecordset rs = db.openRecordSet("customer");
			Assert.NotNull(rs);
			Assert.Equal(3, rs.RecordCount);
			Assert.Equal(6, rs.FieldCount);
			// Field indices below are zero-based against this list, so 2 is Balance and 3 is
			// Joined.
			Assert.Equal(new string[] { "Custno", "Name", "Balance", "Joined", "Active", "Notes" }, rs.getFieldList());
			// 'N', width 10 and scale 2 come from the NUMERIC(10,2) column in Seed.Customers.
			Assert.Equal('N', rs.fieldType(2));
			Assert.Equal(10, rs.fieldWidth(2));
			Assert.Equal(2, rs.fieldScale(2));
			Assert.Equal("Date", rs.fieldTypeName(3));

			rs.moveFirst();
			Assert.Equal("Ann", rs.getString("name").Trim());
			rs.moveNext();
			Assert.Equal(2, rs.getInt("custno"));
			// The bookmark taken on custno 2 is what move(0, bookmark) returns to later.
			string bookmark = rs.Bookmark;
			rs.moveLast();
			Assert.Equal(3, rs.getInt("custno"));
			// Moving past the last record sets Eof, and movePrevious from there lands back on
			// custno 3.
			rs.moveNext();
			Assert.True(rs.Eof);
			rs.movePrevious();
			Assert.Equal(3, rs.getInt("custno"));
			rs.move(0, bookmark);
			Assert.Equal(2, rs.getInt("custno"));
			// With a null bookmark the offset counts from the current record: from custno 2, -1
			// reaches custno 1.
			rs.move(-1, null);
			Assert.Equal(1, rs.getInt("custno"));
			rs.movePrevious();
			Assert.True(rs.Bof);
			// Absolute positions are one-based here: position 3 is the third record, Cy.
			rs.setAbsolutePosition(3);
			Assert.Equal(3, rs.AbsolutePosition);
			Assert.Equal("Cy", rs.getString(1).Trim());
		}

		[Fact]
		public void ReadsValuesOfEveryType()
		{
			AlraviaRecordset rs = db.openRecordSet("customer");
			rs.moveFirst();
			Assert.Equal(1L, rs.getLong("custno"));
			Assert.Equal(150.5, rs.getDouble("balance"));
			Assert.Equal(150.5m, rs.getDecimal("balance"));
			Assert.Equal(new DateTime(2020, 1, 15), rs.getDate("joined"));
			Assert.True(rs.getBoolean("active"));
			Assert.Equal("first", rs.getString("notes"));
			Assert.Equal("Ann", ((string) rs["name"]).Trim());
			Assert.Equal(150.5, rs[2]);
			// Asking for 5 rows from the first record yields only the 3 that exist, and row 2
			// column 2 is Cy's balance.
			Object[][] rows = rs.getRows(5);
			Assert.Equal(3, rows.Length);
			Assert.Equal(300.25, rows[2][2]);
			// Returns to the first record so the cache is expected to hold the same three rows
			// that getRows gave.
			rs.moveFirst();
			rs.fillCache(5, null);
			// The cache is not public, so it is read by reflection; renaming that private field
			// breaks this test.
			Object[][] cache = (Object[][]) typeof(AlraviaRecordset).GetField("cache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(rs);
			Assert.Equal(3, cache.Length);
			Assert.Equal(300.25, cache[2][2]);
		}

		[Fact]
		public void EditsAppendsAndDeletesRecords()
		{
			AlraviaRecordset rs = db.openRecordSet("customer");
			rs.moveFirst();
			rs.edit();
			rs.setString("name", "Annie");
			rs.setDouble("balance", 99.75);
			rs.setDate("joined", new DateTime(2022, 2, 3));
			rs.setBoolean("active", false);
			// A 9003-character memo checks that long text survives an update and a reopen.
			string memo = new string('m', 9000) + "end";
			rs.setString("notes", memo);
			rs.update();
			Assert.False(rs.getErr(), rs.getErrMessage());

			rs.moveLast();
			rs.edit();
			// A date field set from "12/25/2023" reads back as 25 December 2023, so the string is
			// taken month first.
			rs.setString("joined", "12/25/2023");
			rs.setDouble("balance", 0.57);
			rs.update();

			rs.addNew();
			rs.setInt("custno", 4);
			rs.setString("name", "Dee");
			rs.setDouble("balance", 5);
			((AlraviaKaleidoscope) db.getKaleidoscope()).setColumnValue(4, new AlraviaVariable(new DateTime(2024, 5, 6)));
			rs.update();
			Assert.False(rs.getErr(), rs.getErrMessage());

			// moveFirst then moveNext lands on custno 2, which is deleted, after which moveNext
			// reaches custno 3.
			rs.moveFirst();
			rs.moveNext();
			rs.edit();
			rs.delete();
			Assert.False(rs.getErr(), rs.getErrMessage());
			rs.moveNext();
			Assert.Equal(3, rs.getInt("custno"));

			rs.moveFirst();
			rs.edit();
			rs.setString("name", "Never");
			// cancelUpdate drops the "Never" change, so the reopened recordset still reads
			// "Annie".
			rs.cancelUpdate();
			// The recordset is closed before reopening so the checks below read stored values.
			rs.close();

			// The reopened table must hold custno 1, 3 and 4 in that order and then Eof, proving
			// the delete and the append.
			AlraviaRecordset fresh = db.openRecordSet("customer");
			fresh.moveFirst();
			Assert.Equal("Annie", fresh.getString("name").Trim());
			Assert.Equal(99.75, fresh.getDouble("balance"));
			Assert.Equal(new DateTime(2022, 2, 3), fresh.getDate("joined"));
			Assert.False(fresh.getBoolean("active"));
			Assert.Equal(memo, fresh.getString("notes"));
			fresh.moveNext();
			Assert.Equal(3, fresh.getInt("custno"));
			Assert.Equal(new DateTime(2023, 12, 25), fresh.getDate("joined"));
			Assert.Equal(0.57, fresh.getDouble("balance"));
			fresh.moveNext();
			Assert.Equal("Dee", fresh.getString("name").Trim());
			Assert.Equal(new DateTime(2024, 5, 6), fresh.getDate("joined"));
			fresh.moveNext();
			Assert.True(fresh.Eof);
		}

		[Fact]
		public void GatherWritesWhatScatterRead()
		{
			AlraviaRecordset rs = db.openRecordSet("customer");
			rs.moveLast();
			Object[] last = rs.scatter();
			rs.moveFirst();
			rs.edit();
			// Scattered numbers come back as doubles; setting element 0 to 1.0 keeps the first
			// record's key while Cy's other values overwrite it.
			last[0] = 1.0;
			rs.gather(last);
			rs.update();
			rs.close();
			AlraviaRecordset fresh = db.openRecordSet("customer");
			fresh.moveFirst();
			Assert.Equal("Cy", fresh.getString("name").Trim());
			Assert.Equal(300.25, fresh.getDouble("balance"));
		}

		[Fact]
		public void RecordsetWithNoDatabaseGivesDefaults()
		{
			AlraviaRecordset none = new AlraviaRecordset();
			// With no database behind it the recordset reports -1 fields.
			Assert.Equal(-1, none.FieldCount);
		}

		[Fact]
		public void ReadOnlyRecordsetRefusesEdit()
		{
			AlraviaRecordset rs = db.openRecordSet("customer", "dbOpenTable", "dbReadOnly");
			rs.moveFirst();
			// On a read-only recordset edit does not throw; it sets the error flag and this exact
			// message.
			rs.edit();
			Assert.True(rs.getErr());
			Assert.Equal("Cannot perform this operation as Table is read-only", rs.getErrMessage());
		}

		[Fact]
		public void FindsSeeksSortsAndFilters()
		{
			AlraviaRecordset rs = db.openRecordSet("customer");
			// Balances over 100 are custno 1 (150.5) and 3 (300.25), so findNext steps from 1 to 3
			// and findPrevious back to 1.
			rs.findFirst("balance > 100");
			Assert.True(rs.Found);
			Assert.Equal(1, rs.getInt("custno"));
			rs.findNext("balance > 100");
			Assert.Equal(3, rs.getInt("custno"));
			rs.findPrevious("balance > 100");
			Assert.Equal(1, rs.getInt("custno"));
			// Only Bob has active false, so findLast stops on custno 2.
			rs.findLast("active = .F.");
			Assert.Equal(2, rs.getInt("custno"));
			rs.findFirst("name = 'Nobody'");
			Assert.True(rs.NoMatch);

			// custname is the index on name created by Seed.Customers, which seek and keyCount
			// search.
			rs.setIndex("custname");
			rs.seek("=", "Cy");
			Assert.True(rs.Found);
			Assert.Equal(3, rs.getInt("custno"));
			Assert.Equal(1, rs.keyCount("Bob"));

			// Sorting by balance descending puts Cy (300.25) first.
			rs.setSort("balance DESC");
			rs.moveFirst();
			Assert.Equal(3, rs.getInt("custno"));

			db.openRecordSet("customer");
			// Only Bob's balance (20) is under 100, so one record passes the filter before Eof.
			rs.setFilter("balance < 100");
			rs.moveFirst();
			Assert.Equal(2, rs.getInt("custno"));
			rs.moveNext();
			Assert.True(rs.Eof);

			// Zed's balance takes the column default 0, so the new row passes the balance < 100
			// filter and requery shows it last.
			db.SQLexecute("INSERT INTO customer (custno, name) VALUES (9, 'Zed')");
			rs.requery();
			rs.moveLast();
			Assert.Equal(9, rs.getInt("custno"));
		}

		[Fact]
		public void SqlRecordsetsHoldOnlyTheMatchingRows()
		{
			AlraviaRecordset dyn = db.openRecordSet("select name, balance from customer where balance > 100");
			// Only Ann and Cy have balances over 100, and the select list gives two fields.
			Assert.Equal(2, dyn.RecordCount);
			Assert.Equal(2, dyn.FieldCount);
			dyn.moveLast();
			Assert.Equal("Cy", dyn.getString("name").Trim());
			AlraviaRecordset snap = db.openRecordSet("select custno from customer where active = .T.", "dbOpenSnapShot", "");
			Assert.False(snap.Updatable);
			snap.moveFirst();
			Object[][] rows = snap.getRows(10);
			Assert.Equal(2, rows.Length);
			// Active customers are custno 1 and 3; the second row's key comes back as the double
			// 3.0.
			Assert.Equal(3.0, rows[1][0]);
		}

		[Fact]
		public void TableInformationComesFromTheSchema()
		{
			AlraviaRecordset rs = db.openRecordSet("customer");
			AlraviaFieldInfoDef info = rs.getTableInformation();
			Assert.Equal(6, info.nfields);
			Assert.Equal("name", info.fdef[1].name);
			Assert.Equal("C", info.fdef[1].datatype);
			Assert.Equal(20, info.fdef[1].length);
			// Unique comes from the PRIMARY KEY on custno, MustEnter from NOT NULL on name,
			// index[1] from the custname index and Default "0" from DEFAULT 0 on balance.
			Assert.Equal("TRUE", info.dictionary[0].Unique);
			Assert.Equal("TRUE", info.dictionary[1].MustEnter);
			Assert.True(info.index[1]);
			Assert.Equal("0", info.dictionary[2].Default);
			// The upper bound is today's midnight, so the dates are expected without a time of
			// day; the lower bound lets a run cross midnight.
			Assert.InRange(rs.DateCreated, DateTime.Today.AddDays(-1), DateTime.Today);
			Assert.InRange(rs.LastModified, DateTime.Today.AddDays(-1), DateTime.Today);
			Assert.True(rs.Updatable);
		}

		[Fact]
		public void BoundComponentsFollowTheRecord()
		{
			AlraviaRecordset rs = db.openRecordSet("customer");
			AlraviaKaleidoscope k = (AlraviaKaleidoscope) db.getKaleidoscope();
			BoundComponent field = new BoundComponent();
			BoundComponent table = new BoundComponent();
			rs.moveFirst();
			// The bind calls return 0 on success; binds are made after moveFirst, so the moveNext
			// below drives the updates.
			Assert.Equal(0, k.bindField(field, "customer", "name"));
			Assert.Equal(0, k.bindTable(table, "customer"));
			BoundComponent variable = new BoundComponent();
			Assert.Equal(0, k.bindVariable(variable, "customer.custno"));
			rs.moveNext();
			// After moveNext the last update each component got holds custno 2 and name Bob.
			Assert.Equal(2.0, ((AlraviaVariable) variable.Updates[variable.Updates.Count - 1]).numericValue);
			Assert.Equal("Bob", ((AlraviaVariable) field.Updates[field.Updates.Count - 1]).characterValue.Trim());
			Assert.True(field.Notifications > 0);
			Assert.True(table.Notifications > 0);
			Assert.Equal("Bob", k.getBoundVariableString("customer.name").Trim());
			Assert.Equal(20, k.getBoundVariableNumeric("customer.balance"));
			// Once unbound, the variable's update count must stay the same when the record moves
			// again.
			k.unBind(variable);
			int seen = variable.Updates.Count;
			rs.moveNext();
			Assert.Equal(seen, variable.Updates.Count);
			field.Typed = "";
			Assert.NotNull(k.query(false));
		}
	}
}
