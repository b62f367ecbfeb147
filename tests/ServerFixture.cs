using System;
using System.IO;
using Alravia.Data;
using Alravia.Stubs;
using Xunit;

namespace Alravia.Tests
{
	/// <summary>
	/// Runs the server stand-in on 127.0.0.1:8001 over a fresh data folder, shared by the tests
	/// of the "server" collection, which run one at a time.
	/// </summary>
	public class ServerFixture : IDisposable
	{
		public const string User = "tester";
		public const string Password = "secret";
		public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "alravia-tests-" + Guid.NewGuid().ToString("N"));
		public AlraviaServer Server;

		/// <summary>Starts the stand-in unless it is running.</summary>
		public void Start()
		{
			if (Server == null || Server.IsStopped)
			{
				Server = new AlraviaServer(DataFolder, User, Password);
				Server.Start();
			}
		}

		public void Dispose()
		{
			if (Server != null)
				Server.Stop();
			try
			{
				Directory.Delete(DataFolder, true);
			}
			catch (IOException)
			{
			}
		}

		/// <summary>A database connected to the stand-in.</summary>
		public AlraviaDatabase Connect(string database)
		{
			Start();
			AlraviaDatabase db = new AlraviaDatabase();
			db.connect("127.0.0.1", User, Password, database);
			Assert.True(db.getConnected(), db.getConnectErrorMessage());
			return db;
		}
	}

	public static class Seed
	{
		private static int count = 0;

		/// <summary>A database name that no other test uses.</summary>
		public static string NewDatabase()
		{
			return "db" + System.Threading.Interlocked.Increment(ref count);
		}

		/// <summary>Creates the customer table with three rows through the library's SQL command.</summary>
		public static void Customers(AlraviaDatabase db)
		{
			Assert.Equal(0, db.SQLexecute("CREATE TABLE customer (custno INTEGER PRIMARY KEY, name CHAR(20) NOT NULL, balance NUMERIC(10,2) DEFAULT 0, joined DATE, active LOGICAL, notes MEMO)"));
			Assert.Equal(0, db.SQLexecute("CREATE INDEX custname ON customer (name)"));
			Assert.Equal(0, db.SQLexecute("INSERT INTO customer VALUES (1, 'Ann', 150.5, '2020-01-15', 1, 'first'), (2, 'Bob', 20, '2021-06-30', 0, ''), (3, 'Cy', 300.25, '2019-11-02', 1, 'third')"));
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}
}
