/*
 * Holds three protection settings as strings, compares two sets case-insensitively, and copies all
 * three into another instance.
 */
using System;

namespace Alravia.Data
{
	public class AlraviaProtectionInfoDef
	{
		public string ReadOnly = "";
		public string Update = "";
		public string Hidden = "";

		/// <summary>
		/// Compares via ToUpper, so a null field or a null d throws.
		/// </summary>
		public virtual bool isEqual(AlraviaProtectionInfoDef d)
		{
			if (!this.ReadOnly.ToUpper().Equals(d.ReadOnly.ToUpper()))
				return false;
			if (!this.Update.ToUpper().Equals(d.Update.ToUpper()))
				return false;
			if (!this.Hidden.ToUpper().Equals(d.Hidden.ToUpper()))
				return false;

			return true;
		}		
		
		public virtual void copyTo(AlraviaProtectionInfoDef to)
		{
			to.ReadOnly = this.ReadOnly;
			to.Update = this.Update;
			to.Hidden = this.Hidden;
		}
	}
}
