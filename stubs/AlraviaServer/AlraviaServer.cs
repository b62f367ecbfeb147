// Stand-in for the Alravia database server: accepts connections and serves each on its own thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Alravia.Stubs
{
	public class AlraviaServer
	{
		public const int PORT = 8001;

		public readonly string DataFolder;
		public readonly string User;
		public readonly string Password;

		private TcpListener listener;
		private Thread acceptThread;
		private readonly ManualResetEvent stopped = new ManualResetEvent(false);
		private readonly List<Session> sessions = new List<Session>();

		/// <summary>Record locks: "file|table|recno" to the session that holds it.</summary>
		private readonly Dictionary<string, Session> locks = new Dictionary<string, Session>();

		public AlraviaServer(string dataFolder, string user, string password)
		{
			DataFolder = Path.GetFullPath(dataFolder);
			User = user;
			Password = password;
			Directory.CreateDirectory(DataFolder);
		}

		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, PORT);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			acceptThread = new Thread(AcceptLoop);
			acceptThread.IsBackground = true;
			acceptThread.Start();
		}

		private void AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				Session session = new Session(this, client);
				lock (sessions)
				{
					sessions.Add(session);
				}
				Thread t = new Thread(session.Run);
				t.IsBackground = true;
				t.Start();
			}
		}

		internal void Ended(Session session)
		{
			lock (sessions)
			{
				sessions.Remove(session);
			}
			ReleaseLocks(session, null);
		}

		/// <summary>Stops listening and drops every connection.</summary>
		public void Stop()
		{
			try
			{
				listener.Stop();
			}
			catch (Exception)
			{
			}
			lock (sessions)
			{
				foreach (Session s in sessions.ToArray())
				{
					s.Close();
				}
			}
			stopped.Set();
		}

		public void WaitForStop()
		{
			stopped.WaitOne();
		}

		public bool IsStopped
		{
			get { return stopped.WaitOne(0); }
		}

		/// <summary>Locks a record for a session; false when another session holds it.</summary>
		internal bool Lock(string key, Session session)
		{
			lock (locks)
			{
				Session owner;
				if (locks.TryGetValue(key, out owner) && owner != session)
				{
					return false;
				}
				locks[key] = session;
				return true;
			}
		}

		/// <summary>Releases a session's locks whose key starts with prefix (all of them for null).</summary>
		internal void ReleaseLocks(Session session, string prefix)
		{
			lock (locks)
			{
				foreach (string key in new List<string>(locks.Keys))
				{
					if (locks[key] == session && (prefix == null || key.StartsWith(prefix)))
					{
						locks.Remove(key);
					}
				}
			}
		}
	}
}
