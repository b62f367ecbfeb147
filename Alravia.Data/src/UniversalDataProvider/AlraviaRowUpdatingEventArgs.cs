using System.Data;
using System.Data.Common;

namespace Alravia.Data.UniversalDataProvider
{
	/// <summary>
	/// Row-updating arguments whose Command is typed as AlraviaCommand.
	/// </summary>
	public class AlraviaRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public AlraviaRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) 
			: base(row, command, statementType, tableMapping)
		{
		}

		public new AlraviaCommand Command
		{
			get
			{
				// This cast throws if the base command is not a AlraviaCommand.
				return (AlraviaCommand)base.Command;
			}
			set
			{
				base.Command = value;
			}
		}
	}
}
