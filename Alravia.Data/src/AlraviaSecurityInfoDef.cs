using System;
using System.Windows.Forms;
namespace Alravia.Data
{
    public class AlraviaSecurityInfoDef
    {

        /// <summary>
        /// Each field starts as an empty string, so isEqual can call ToUpper on a field that was
        /// never set.
        /// </summary>
        public string ReadOnly = "";
        public string Update = "";
        public string Append = "";
        public string Delete = "";
        public string Copy = "";
        public string Admin = "";

        public AlraviaSecurityInfoDef()
        {
        }

        /// <summary>
        /// Compares ReadOnly, Update, Append, Delete and Copy in that order, ignoring case, and
        /// returns false at the first mismatch. A null d, or a field set to null, throws.
        /// </summary>
        public virtual bool isEqual(AlraviaSecurityInfoDef d)
        {
            // Upper-casing both sides makes "yes" and "YES" equal.
            if ( !ReadOnly.ToUpper().Equals(d.ReadOnly.ToUpper()) )
            {
                return false;
            }
            if ( !Update.ToUpper().Equals(d.Update.ToUpper()) )
            {
                return false;
            }
            if ( !Append.ToUpper().Equals(d.Append.ToUpper()) )
            {
                return false;
            }
            if ( !Delete.ToUpper().Equals(d.Delete.ToUpper()) )
            {
                return false;
            }
            if ( !Copy.ToUpper().Equals(d.Copy.ToUpper()) )
            {
                return false;
            }
            return true;
        }
    }
}
