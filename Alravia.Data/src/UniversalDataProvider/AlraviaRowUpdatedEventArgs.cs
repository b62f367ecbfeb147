using System.Data;
using System.Data.Common;

namespace Alravia.Data.UniversalDataProvider
{
	/// <summary>
	/// Row-updated arguments exposing the command as AlraviaCommand; the property is read-only
	/// here.
	/// </summary>
	public class AlraviaRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public AlraviaRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping)
		{
		}
		
		public new AlraviaCommand Command
		{
			get
			{
				return (AlraviaCommand)base.Command;
			}
		}
	}
}
