/*
 * ADO.NET transaction object that forwards Commit, Rollback and Dispose to the server object of
 * its AlraviaConnection; the isolation level is only stored and reported.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
namespace Alravia.Data.UniversalDataProvider
{
	public class AlraviaTransaction : System.ComponentModel.Component, System.Data.IDbTransaction, System.IDisposable
	{
		private AlraviaConnection m_Connection = null;

		private System.Data.IsolationLevel m_isolationLevel = System.Data.IsolationLevel.ReadUncommitted;

		public System.Data.IDbConnection Connection
		{
			get
			{
				return m_Connection;
			}
			// Any connection that is not an AlraviaConnection makes the cast throw
			// InvalidCastException.
			set
			{
				m_Connection = (AlraviaConnection)value;
			}

		}

		public System.Data.IsolationLevel IsolationLevel
		{
			get
			{
				return this.m_isolationLevel;
			}
			
		}

		/// <summary>
		/// Leaves the connection null, so Connection must be set before Commit, Rollback or Dispose
		/// are called.
		/// </summary>
		public AlraviaTransaction() : base()
		{
			m_Connection = null;
		}

		public AlraviaTransaction(AlraviaConnection connection) : base()
		{
			m_Connection = connection;
		}

		public AlraviaTransaction(System.Data.IsolationLevel level, AlraviaConnection connection) : base()
		{
			m_Connection = connection;
			m_isolationLevel = level;
		}

		/// <summary> Commits all changes associated with the open transaction.
		///	
		/// </summary>
		public void Commit()
		{
			m_Connection.server.commitTrans();
		}

		/// <summary> Rolls back a transaction from a pending transaction.
		/// 
		/// </summary>
		public void  Rollback()
		{
			m_Connection.server.rollbackTrans();
		}

		/// <summary>
		/// Ends the transaction on the server through endTrans.
		/// </summary>
		public void Dispose()
		{
			m_Connection.server.endTrans();
		}
	}
}
