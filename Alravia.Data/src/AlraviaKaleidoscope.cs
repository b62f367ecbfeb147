/*
 * Forwards every data-agent callback to the matching handler of the owner passed to the
 * constructor. Callbacks that carry nothing pass null to the owner, and onLockwait and the connect
 * and disconnect callbacks pass their own argument through. A static list, shared by all instances
 * and locked on itself, holds the instances whose last connect succeeded. connect adds the
 * instance and disconnect removes it, so connectServer can search the list for an existing
 * connection with the same credentials.
 */
using System;
using System.Collections;

namespace Alravia.Data
{
	/// <summary>
	/// The data agent of an AlraviaDatabase: it forwards each of the agent's callbacks to the
	/// owner's on... handlers, so that the owner's events fire, and keeps the connected agents
	/// so that a second owner can share a connection.
	/// </summary>
	public class AlraviaKaleidoscope : AlraviaDataAgent
	{
		/// <summary>
		/// Holds only instances whose base connect reported connected; every read or write of the
		/// list locks on the list itself.
		/// </summary>
		private static ArrayList connections = new ArrayList();
		private AlraviaDataAgentInterface owner;
		/// <summary>
		/// Key of the last successful connect, null before it and after disconnect; connectServer
		/// compares it against the key it wants.
		/// </summary>
		private string connectedTo = null;

		public AlraviaKaleidoscope(AlraviaDataAgentInterface owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// The base connect runs first, and the instance is registered only if getConnected is true
		/// afterwards, so a failed connect leaves both the key and the list unchanged.
		/// </summary>
		public override void connect(string nodename, string username, string password, string database)
		{
			base.connect(nodename, username, password, database);
			if (getConnected())
			{
				connectedTo = key(nodename, username, password, database);
				lock (connections)
				{
					connections.Add(this);
				}
			}
		}

		public override void disconnect()
		{
			// The instance leaves the list before the base disconnect runs, so connectServer
			// cannot find it while it is disconnecting.
			lock (connections)
			{
				connections.Remove(this);
			}
			connectedTo = null;
			base.disconnect();
		}

		/// <summary>
		/// A connected kaleidoscope for the same node, user, password and database, or null.
		/// </summary>
		public AlraviaKaleidoscope connectServer(string nodename, string username, string password, string database)
		{
			// Searches the shared list, so the result may be this instance or any other. The first
			// entry that still reports connected and has an identical key wins.
			string wanted = key(nodename, username, password, database);
			lock (connections)
			{
				foreach (AlraviaKaleidoscope k in connections)
				{
					if (k.getConnected() && wanted.Equals(k.connectedTo))
					{
						return k;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Asks the server to stop.
		/// </summary>
		public void shutdown()
		{
			execute("SHUTDOWN");
		}

		private static string key(string nodename, string username, string password, string database)
		{
			// Node, user and database compare without regard to case, but the password compares
			// exactly. The newlines keep ("AB","C",…) apart from ("A","BC",…). For example,
			// ("srv","user1","pw","Sales") gives "SRV\nUSER1\npw\nSALES".
			return nodename.ToUpper() + "\n" + username.ToUpper() + "\n" + password + "\n" + database.ToUpper();
		}

		public override void onReposition()
		{
			owner.onReposition(null);
		}

		public override void onLockwait(bool islocked)
		{
			owner.onLockwait(islocked);
		}

		public override void onValidate()
		{
			owner.onValidate(null);
		}

		public override void onDelete()
		{
			owner.onDelete(null);
		}

		public override void onError()
		{
			owner.onError(null);
		}

		public override void onStatusChanged()
		{
			owner.onStatusChanged(null);
		}

		public override void onAddNew()
		{
			owner.onAddNew(null);
		}

		/// <summary>
		/// The node name reaches the owner unchanged, unlike most callbacks here, which pass null.
		/// </summary>
		public override void onConnecting(string nodename)
		{
			owner.onConnecting(nodename);
		}

		public override void onConnected(string nodename)
		{
			owner.onConnected(nodename);
		}

		public override void onDeleteError()
		{
			owner.onDeleteError(null);
		}

		public override void onUpdateError()
		{
			owner.onUpdateError(null);
		}

		public override void onConnectError()
		{
			owner.onConnectError(null);
		}

		public override void onValidationError()
		{
			owner.onValidationError(null);
		}

		public override void onAddNewError()
		{
			owner.onAddNewError(null);
		}

		public override void onTimer()
		{
			owner.onTimer(null);
		}

		public override void onDisconnecting(string nodename)
		{
			owner.onDisconnecting(nodename);
		}

		public override void onDisconnected(string nodename)
		{
			owner.onDisconnected(nodename);
		}

		public override void onUpdate()
		{
			owner.onUpdate(null);
		}

		public override void onTransmit()
		{
			owner.onTransmit(null);
		}

		public override void onReceive()
		{
			owner.onReceive(null);
		}

		public override void onIdle()
		{
			owner.onIdle(null);
		}
	}
}
