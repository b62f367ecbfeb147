namespace Alravia.Data
{
	/// <summary>
	/// The data dictionary entries of one field, as the server's field constraints give them.
	/// </summary>
	public class AlraviaDictionaryInfoDef
	{
		public string Unique = "";
		public string Picture = "";
		public string Validation = "";
		public string Error = "";
		public string Choices = "";
		public string Range = "";
		public string Help = "";
		public string Calculated = "";
		public string Default = "";
		public string Recalculate = "";
		public string MustEnter = "";
		public string When = "";
		public string Control = "";
	}
}
