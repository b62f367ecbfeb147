/*
 * Declares the contract for a data agent. It reports the host and database, and reads and writes
 * text files line by line through integer descriptors. Fields are created and opened against a
 * work area number and then handled as bytes through integer handles. Commands run with an error
 * flag alongside, and on-event hooks each take one Object and return bool.
 */
using System;

namespace Alravia.Data
{
	public interface AlraviaDataAgentInterface
	{
		string getHost();
		String readLine(int fd);
		void closeTextFile(int fd);
		int writeLine(int fd, String line);
		int openTextFile(String filename, String mode);
		int createTextFile(String filename);
		String getDatabase();
		/// <summary>
		/// The error flag is read separately from the bool that execute returns.
		/// </summary>
		bool getErr();
		bool execute(String cmd);
		Object getKaleidoscope();
		int createField(string fieldname, int wka);
		int openField(String fieldname, int wka);
		void closeField(int id);
		/// <summary>
		/// The buffer and the length are passed separately, and each call returns an int.
		/// </summary>
		int readField(int handle, byte[] buffer, int len);
		int writeField(int handle, byte[] buffer, int len);
		bool onTransmit(Object arg);
		bool onReceive(Object arg);
		bool onIdle(Object arg);
		bool onReposition(Object arg);
		bool onLockwait(Object arg);
		bool onValidate(Object arg);
		bool onDelete(Object arg);
		bool onError(Object arg);
		bool onStatusChanged(Object arg);
		bool onAddNew(Object arg);
		bool onConnecting(Object arg);
		bool onConnected(Object arg);
		bool onDeleteError(Object arg);
		bool onUpdateError(Object arg);
		bool onConnectError(Object arg);
		bool onValidationError(Object arg);
		bool onAddNewError(Object arg);
		bool onTimer(Object arg);
		bool onDisconnecting(Object arg);
		bool onDisconnected(Object arg);
		bool onUpdate(Object arg);
	}
}
