namespace Alravia.Data
{
	/// <summary>
	/// The field layout of a table: nfields entries of fdef are in use.
	/// </summary>
	public class AlraviaFieldDef
	{
		public int nfields;
		public AlraviaField[] fdef;

		public virtual void init()
		{
			nfields = 0;
			fdef = new AlraviaField[AlraviaServerInterface.MAX_FIELDS];
			for (int i = 0; i < fdef.Length; i++)
			{
				fdef[i] = new AlraviaField();
			}
		}
	}
}
