/*
 * Exercises the client database object against the test server: connecting by connection string,
 * by setters and by the four- and five-argument connect calls, refusal of bad credentials, the
 * order of connection events, client logging with the password masked, encrypted login, record
 * locking across two connections and remote shutdown. The constructor calls fx.Start for each test
 * instance, and ShutdownStopsTheServer calls it again after stopping the server, so the server is
 * running for whichever test comes next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alravia.Data;
using Alravia.Data.UniversalDataProvider;
using Xunit;

namespace Alravia.Tests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel with each other, which these tests need
	/// because they share one server process and one of them stops it.
	/// </summary>
	[Collection("server")]
	public class DatabaseTests
	{
		private readonly ServerFixture fx;

		public DatabaseTests(ServerFixture fx)
		{
			this.fx = fx;
			fx.Start();
		}

		[Fact]
		public void ConnectsWithConnectionStringAndDisconnects()
		{
			// This constructor connects at once from the server, uid, pwd and database keys, so
			// getConnected is checked straight away, with the connect error as the failure
			// message.
			AlraviaDatabase db = new AlraviaDatabase("server=127.0.0.1;uid=" + ServerFixture.User + ";pwd=" + ServerFixture.Password + ";database=shop");
			Assert.True(db.getConnected(), db.getConnectErrorMessage());
			Assert.True(db.isConnectedTo("127.0.0.1", ServerFixture.User, ServerFixture.Password));
			Assert.Equal("127.0.0.1", db.getNodeName());
			Assert.Equal(ServerFixture.User, db.getUserName());
			db.Close();
			Assert.False(db.getConnected());

			// Only the node name is set here, which is enough for isLocalHost; the kaleidoscope is
			// then connected with "?" as its node, and the test only asserts that this raises no
			// error.
			AlraviaDatabase local = new AlraviaDatabase();
			local.setNodeName("localhost");
			Assert.True(local.isLocalHost());
			AlraviaKaleidoscope k = (AlraviaKaleidoscope) local.getKaleidoscope();
			k.connect("?", ServerFixture.User, ServerFixture.Password, "shop");
			Assert.False(k.getErr(), k.getErrMessage());
			k.disconnect();
		}

		[Fact]
		public void ConnectsWithSettersAndSharesTheConnectionWhenPoolIsOff()
		{
			AlraviaDatabase first = new AlraviaDatabase();
			first.setNodeName("127.0.0.1");
			first.setUserName(ServerFixture.User);
			first.setPassword(ServerFixture.Password);
			first.setDatabase("shop");
			Assert.True(first.connect());

			// Assert.Same shows that both database objects hand out one kaleidoscope instance, so
			// disconnecting first also leaves second disconnected.
			AlraviaDatabase second = new AlraviaDatabase();
			second.connect("127.0.0.1", ServerFixture.User, ServerFixture.Password, "shop");
			Assert.Same(first.getKaleidoscope(), second.getKaleidoscope());
			first.disconnect();
			Assert.False(second.getConnected());
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			AlraviaDatabase db = new AlraviaDatabase();
			db.connect("127.0.0.1", ServerFixture.User, "wrong", "shop");
			Assert.False(db.getConnected());
			Assert.True(db.getErr());
			Assert.Equal("Couldn't connect to the server - Invalid username or password specified for the server", db.getConnectErrorMessage());
			// After a refused login, the same object must still connect on a retry and reset its
			// connect error message to empty.
			db.connect("127.0.0.1", ServerFixture.User, ServerFixture.Password, "shop", true);
			Assert.True(db.getConnected());
			Assert.Equal("", db.getConnectErrorMessage());
			db.disconnect();
		}

		[Fact]
		public void EmptyUserIsRefusedBeforeTheNetwork()
		{
			AlraviaDatabase db = new AlraviaDatabase();
			// The .invalid domain is reserved and never resolves, so any network attempt would
			// fail with a different message; the expected no-username text shows that the empty
			// user is rejected before that.
			db.connect("no.such.host.invalid", "", ServerFixture.Password, "shop");
			Assert.False(db.getConnected());
			Assert.Equal("Couldn't connect to the server - No username specified", db.getConnectErrorMessage());
		}

		[Fact]
		public void EventsFireThroughTheKaleidoscope()
		{
			List<string> seen = new List<string>();
			object node = null;
			AlraviaDatabase db = new AlraviaDatabase();
			db.OnConnecting += delegate(object s, AlraviaEventArgs e) { seen.Add("connecting"); node = e.Argument; };
			db.OnConnected += delegate(object s, AlraviaEventArgs e) { seen.Add("connected"); };
			db.OnTransmit += delegate(object s, AlraviaEventArgs e) { seen.Add("transmit"); };
			db.OnIdle += delegate(object s, AlraviaEventArgs e) { seen.Add("idle"); };
			db.OnDisconnecting += delegate(object s, AlraviaEventArgs e) { seen.Add("disconnecting"); };
			db.OnDisconnected += delegate(object s, AlraviaEventArgs e) { seen.Add("disconnected"); };
			db.OnConnectError += delegate(object s, AlraviaEventArgs e) { seen.Add("connecterror"); };
			db.OnReceive += delegate(object s, AlraviaEventArgs e) { seen.Add("receive"); };
			db.OnReposition += delegate(object s, AlraviaEventArgs e) { seen.Add("reposition"); };
			db.OnStatusChanged += delegate(object s, AlraviaEventArgs e) { seen.Add("status"); };
			// A fresh database is seeded, and the customer recordset is opened and moved once, so
			// the receive, reposition and status events have traffic to fire on.
			db.connect("127.0.0.1", ServerFixture.User, ServerFixture.Password, Seed.NewDatabase(), true);
			Seed.Customers(db);
			db.openRecordSet("customer").moveNext();
			db.disconnect();
			Assert.Equal("127.0.0.1", node);
			// Only the first four events are pinned in order, with connecting carrying the node
			// name as its Argument; the later events are checked only for presence, except that
			// disconnected must come last and no connect error may occur.
			Assert.Equal(new string[] { "connecting", "transmit", "idle", "connected" }, seen.GetRange(0, 4).ToArray());
			Assert.Contains("disconnecting", seen);
			Assert.Equal("disconnected", seen[seen.Count - 1]);
			Assert.DoesNotContain("connecterror", seen);
			Assert.Contains("receive", seen);
			Assert.Contains("reposition", seen);
			Assert.Contains("status", seen);
		}

		[Fact]
		public void ClientLogShowsPacketsWithThePasswordMasked()
		{
			string log = Path.Combine(fx.DataFolder, "client.log");
			AlraviaDatabase db = new AlraviaDatabase();
			// Logging is switched off before disconnect, so the disconnect packet must be missing
			// from the file, while the start and OK packets of the login are there with the
			// password shown as asterisks.
			db.setLogging(true, log);
			db.connect("127.0.0.1", ServerFixture.User, ServerFixture.Password, "shop", true);
			db.setLogging(false, log);
			db.disconnect();
			string text = File.ReadAllText(log);
			Assert.Contains("PKT_TYPE_START", text);
			Assert.Contains("PKT_TYPE_OK", text);
			Assert.Contains("******", text);
			Assert.DoesNotContain(ServerFixture.Password, text);
			Assert.DoesNotContain("PKT_TYPE_DISCONNECT", text);
		}

		[Fact]
		public void EncryptedCredentialsConnect()
		{
			string log = Path.Combine(fx.DataFolder, "encrypted.log");
			AlraviaDatabase db = new AlraviaDatabase();
			// With encryption set before connect, the user name must not appear anywhere in the
			// log.
			db.setEncryption(true);
			db.setLogging(true, log);
			db.connect("127.0.0.1", ServerFixture.User, ServerFixture.Password, "shop", true);
			db.setLogging(false, log);
			Assert.True(db.getConnected(), db.getConnectErrorMessage());
			db.disconnect();
			Assert.DoesNotContain(ServerFixture.User, File.ReadAllText(log));
		}

		[Fact]
		public void RecordLockedByOneConnectionIsRefusedToAnother()
		{
			// Both connections open the same fresh database and sit on its first customer, so
			// their locks target one record.
			string name = Seed.NewDatabase();
			AlraviaDatabase a = new AlraviaDatabase();
			a.connect("127.0.0.1", ServerFixture.User, ServerFixture.Password, name, true);
			Seed.Customers(a);
			AlraviaDatabase b = new AlraviaDatabase();
			b.connect("127.0.0.1", ServerFixture.User, ServerFixture.Password, name, true);
			AlraviaRecordset ra = a.openRecordSet("customer");
			AlraviaRecordset rb = b.openRecordSet("customer");
			ra.moveFirst();
			rb.moveFirst();
			AlraviaKaleidoscope ka = (AlraviaKaleidoscope) a.getKaleidoscope();
			AlraviaKaleidoscope kb = (AlraviaKaleidoscope) b.getKaleidoscope();

			// a's lock blocks b's until unlock_record returns 0, and after that b can lock the
			// same record.
			Assert.True(ka.lock_record());
			Assert.False(kb.lock_record());
			Assert.Equal("Record is locked by another user", kb.getErrMessage());
			Assert.Equal(0, ka.unlock_record());
			Assert.True(kb.lock_record());
			a.disconnect();
			b.disconnect();
		}

		[Fact]
		public void ShutdownStopsTheServer()
		{
			// shutdown returns false, yet the server must report stopped within five seconds, and
			// fx.Start brings it back.
			AlraviaDatabase db = fx.Connect("shop");
			Assert.False(db.shutdown());
			Assert.True(System.Threading.SpinWait.SpinUntil(() => fx.Server.IsStopped, 5000));
			fx.Start();
		}
	}
}
