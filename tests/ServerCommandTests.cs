/*
 * Drives server-side commands through one connection: SQL with row counts, failure flags,
 * expression evaluation, memory variables, server objects, text and binary files, folders, memo
 * fields written in pieces, and transactions. Every test gets its own seeded database; the name is
 * kept in a field so the transaction test can open a second connection to it and see what the
 * first has committed. Methods signal results by return codes and the getErr flag rather than by
 * exceptions, except evaluateInt on text, which throws.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Alravia.Data;
using Xunit;

namespace Alravia.Tests
{
	[Collection("server")]
	public class ServerCommandTests : IDisposable
	{
		private readonly ServerFixture fx;
		/// <summary>
		/// Kept so a second connection can open this same database.
		/// </summary>
		private readonly string database = Seed.NewDatabase();
		private readonly AlraviaDatabase db;

		public ServerCommandTests(ServerFixture fx)
		{
			this.fx = fx;
			db = fx.Connect(database);
			Seed.Customers(db);
		}

		public void Dispose()
		{
			db.disconnect();
		}

		[Fact]
		public void RunsCommandsAndSqlAndCountsTheRowsTouched()
		{
			Assert.True(db.execute("SET DELETED ON"));
			// SQLexecute returns 0 on success and sqlcnt gives the rows touched: custno 1 and 3
			// have balances over 100.
			Assert.Equal(0, db.SQLexecute("UPDATE customer SET balance = balance + 1 WHERE balance > 100"));
			Assert.Equal(2, db.sqlcnt());
			Assert.Equal(0, db.SQLexecute("INSERT INTO customer (custno, name) VALUES (7, 'Gus')"));
			Assert.Equal(1, db.sqlcnt());
			// Ann's 150.5 plus the 1 added above gives 151.5.
			Assert.Equal(151.5, db.evaluateDouble("(SELECT balance FROM customer WHERE custno = 1)"));
		}

		[Fact]
		public void RefusedCommandSetsTheError()
		{
			Assert.False(db.execute("FROBNICATE everything"));
			Assert.True(db.getErr());
			// A failed statement returns -1 and the error message names the missing table.
			Assert.Equal(-1, db.SQLexecute("INSERT INTO nosuchtable VALUES (1)"));
			Assert.True(db.getErr());
			Assert.Contains("nosuchtable", db.getErrMessage());
		}

		[Fact]
		public void EvaluatesExpressionsOfEachType()
		{
			Assert.Equal("ALRAVIA", db.evaluateString("upper('alravia')"));
			Assert.Equal(7.5, db.evaluateDouble("3 * 2.5"));
			Assert.Equal(42, db.evaluateInt("40 + 2"));
			// 2024 is a leap year, so two days after 28 February is 1 March.
			Assert.Equal(new DateTime(2024, 3, 1), db.evaluateDate("date('2024-02-28', '+2 days')"));
			Assert.True(db.evaluateBoolean(".T."));
			Assert.Equal("ab", db.evaluateObject("'a' || 'b'"));
			// Assert.Throws needs exactly Exception, not a subclass.
			Assert.Throws<Exception>(() => db.evaluateInt("'text'"));
		}

		[Fact]
		public void MemoryVariablesKeepTheirTypeUntilReleased()
		{
			db.createMemoryVariable("total");
			// A newly created variable holds false, and each set below changes its type.
			Assert.Equal(false, db.getMemoryVariable("total"));
			Assert.Equal(0, db.setMemoryVariable("total", "abc"));
			Assert.Equal("abc", db.getMemoryVariable("total"));
			Assert.False(db.getErr());
			Assert.Equal("abc", ((AlraviaKaleidoscope) db.getKaleidoscope()).getMemoryVariableString("total"));
			Assert.False(db.getErr());
			Assert.Equal(0, db.setMemoryVariable("total", 12.5));
			Assert.Equal(12.5, db.getMemoryVariable("total"));
			Assert.Equal(0, db.setMemoryVariable("total", new DateTime(2023, 4, 5)));
			Assert.Equal(new DateTime(2023, 4, 5), db.getMemoryVariable("total"));
			Assert.Equal(0, db.setMemoryVariable("total", true));
			Assert.Equal(true, db.getMemoryVariable("total"));
			db.releaseMemoryVariable("total");
			// After release the variable reads back as null.
			Assert.Null(db.getMemoryVariable("total"));
		}

		[Fact]
		public void ServerObjectsHoldPropertiesAndRunMethods()
		{
			AlraviaKaleidoscope k = (AlraviaKaleidoscope) db.getKaleidoscope();
			int id = k.createObject("Counter");
			Assert.True(id > 0);
			Assert.Equal(0, k.setProperty(id, "name", "box"));
			// This overload takes a width of 10 and a scale of 2 for the numeric property.
			Assert.Equal(0, k.setProperty(id, "size", 3.5, 10, 2));
			Assert.Equal(0, k.setProperty(id, "made", new DateTime(2020, 5, 6)));
			Assert.Equal(0, k.setProperty(id, "open", true));
			Assert.Equal("box", k.getPropertyString(id, "name"));
			Assert.Equal(3.5, k.getPropertyNumeric(id, "size"));
			Assert.Equal(new DateTime(2020, 5, 6), k.getPropertyDate(id, "made"));
			Assert.True(k.getPropertyLogical(id, "open"));
			// callMethod takes its arguments as expression text, hence the quoted 'abc'.
			Assert.Equal("ABC", k.callMethod(id, "upper", "'abc'").characterValue);
			ArrayList args = new ArrayList();
			args.Add(new AlraviaVariable(-4.0));
			Assert.Equal(4, k.invokeMethod(id, "abs", args).numericValue);
			Assert.Equal(0, k.releaseObject(id));
			Assert.Null(k.getProperty(id, "name"));
		}

		[Fact]
		public void TextAndBinaryFilesComeBackAsWritten()
		{
			int fd = db.createTextFile("notes.txt");
			Assert.True(fd > 0);
			db.writeLine(fd, "first line");
			string longLine = new string('z', 2500) + "\n";
			db.writeTextFile(fd, "second\n" + longLine);
			db.closeTextFile(fd);
			fd = db.openTextFile("notes.txt");
			// writeLine ends the line with a newline, and readLine returns it including the
			// newline.
			Assert.Equal("first line\n", db.readLine(fd));
			// Given a handle, readTextFile returns what is left after the line already read.
			Assert.Equal("second\n" + longLine, db.readTextFile(fd));
			db.closeTextFile(fd);
			// A missing file gives -1 and sets the error flag instead of throwing.
			Assert.Equal(-1, db.openTextFile("missing.txt"));
			Assert.True(db.getErr());
			Assert.Equal("first line\nsecond\n" + longLine, db.readTextFile("notes.txt"));

			byte[] data = new byte[10000];
			for (int i = 0; i < data.Length; i++)
				data[i] = (byte) (i * 7);
			fd = db.createBinaryFile("data.bin");
			Assert.Equal(0, db.writeBinaryFile(fd, data, data.Length));
			db.closeBinaryFile(fd);
			fd = db.openBinaryFile("data.bin");
			Assert.Equal(0, db.lseekBinaryFile(fd, 9900));
			byte[] back = new byte[200];
			// From offset 9900 only 100 of the 10000 bytes remain, so 100 are read and back[50]
			// matches data[9950].
			Assert.Equal(100, db.readBinaryFile(fd, back, 200));
			Assert.Equal(data[9950], back[50]);
			db.closeBinaryFile(fd);
		}

		[Fact]
		public void FoldersAndFileListsOnTheServer()
		{
			// createFolder and removeFolder return false when they succeed, as the Directory
			// checks show.
			Assert.False(db.createFolder("archive"));
			Assert.True(Directory.Exists(Path.Combine(fx.DataFolder, "archive")));
			Assert.False(db.removeFolder("archive"));
			Assert.False(Directory.Exists(Path.Combine(fx.DataFolder, "archive")));
			int fd = db.createTextFile("gone.txt");
			db.closeTextFile(fd);
			Assert.Contains("gone.txt", db.findFiles("*.txt"));
			Assert.True(db.deleteFile("gone.txt"));
			// findFiles gives null, not an empty list, when nothing matches.
			Assert.Null(db.findFiles("gone*"));
			AlraviaRecordset rs = db.openRecordSet("customer");
			Assert.Contains("customer", rs.getTableList());
		}

		[Fact]
		public void MemoFieldsAndObjectsStoreMoreThanOnePacket()
		{
			string text = new string('x', 20000) + "end";
			AlraviaRecordset rs = db.openRecordSet("customer");
			rs.moveFirst();
			int fd = db.createField("notes", -1);
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			// 20003 bytes go out in 21 writes of 1000 bytes, the last one 3 bytes long.
			for (int pos = 0; pos < bytes.Length; pos += 1000)
			{
				byte[] part = new byte[Math.Min(1000, bytes.Length - pos)];
				Array.Copy(bytes, pos, part, 0, part.Length);
				Assert.Equal(0, db.writeField(fd, part, part.Length));
			}
			db.closeField(fd);
			// moveCurrent rereads the record so getString sees the memo written through the field
			// handle.
			rs.moveCurrent();
			Assert.Equal(text, rs.getString("notes"));

			fd = db.openField("notes", -1);
			StringBuilder read = new StringBuilder();
			byte[] buffer = new byte[1024];
			int n;
			// readField returns 0 at the end, which ends the loop.
			while ((n = db.readField(fd, buffer, buffer.Length)) > 0)
				read.Append(Encoding.ASCII.GetString(buffer, 0, n));
			db.closeField(fd);
			Assert.Equal(text, read.ToString());

			string large = new string('o', 14000);
			rs.setObject("notes", large);
			Assert.Equal(large, rs.getObject("notes"));

			byte[] blob = new byte[3000];
			for (int i = 0; i < blob.Length; i++)
				blob[i] = (byte) (i / 7);
			// This setObject returns the number of bytes stored, 3000.
			Assert.Equal(blob.Length, ((AlraviaKaleidoscope) db.getKaleidoscope()).setObject("notes", blob));
			Assert.Equal(blob, rs.getBytes("notes"));
		}

		[Fact]
		public void TransactionsCommitOrRollBack()
		{
			AlraviaDatabase other = new AlraviaDatabase();
			// A second connection shows what other sessions see while the first holds a
			// transaction open.
			other.connect("127.0.0.1", ServerFixture.User, ServerFixture.Password, database, true);
			string count = "(SELECT count(*) FROM customer)";
			AlraviaKaleidoscope k = (AlraviaKaleidoscope) db.getKaleidoscope();
			k.beginTrans();
			db.SQLexecute("DELETE FROM customer");
			k.rollbackTrans();
			// The rolled-back delete leaves all three rows.
			Assert.Equal(3, other.evaluateInt(count));
			AlraviaRecordset rs = db.openRecordSet("customer");
			rs.beginTrans();
			db.SQLexecute("DELETE FROM customer WHERE custno = 2");
			// Until commitTrans the other connection still counts three rows, and afterwards two.
			Assert.Equal(3, other.evaluateInt(count));
			rs.commitTrans();
			Assert.Equal(2, other.evaluateInt(count));
			other.disconnect();
		}
	}
}
