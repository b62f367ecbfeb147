using System;

namespace Alravia.Data
{
	/// <summary>
	/// One field of a record: its layout and its value as zero-terminated bytes.
	/// </summary>
	public class AlraviaField
	{
		public string name = "";
		public char type = 'C';
		public string datatype = "";
		public int length;
		public int decimals;
		public string description = "";
		public bool deleted;
		public byte[] value_Renamed = new byte[1];

		/// <summary>
		/// Blanks the value: memo and general fields become empty, the others blanks of their width.
		/// </summary>
		public virtual void clear()
		{
			if (type == 'M' || type == 'G')
			{
				AlraviaMinLibrary.strcpy(value_Renamed, "");
				return;
			}
			int width = Math.Min(length, value_Renamed.Length - 1);
			AlraviaMinLibrary.memset(value_Renamed, ' ', width);
			value_Renamed[width] = 0;
		}
	}
}
