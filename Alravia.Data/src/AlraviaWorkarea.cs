/*
 * Holds the state of one open data source as public fields that other code reads and writes
 * directly. That state covers the alias, permission and mode flags, filter and sort text, field
 * arrays, record position and counts, locking options, data-binding lists and the cursor name. The
 * constructor first builds the five binding lists and then calls init, which resets each flag,
 * counter and string to its start value.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Windows.Forms;

namespace Alravia.Data
{
	internal class AlraviaWorkarea {
			/// <summary>
			/// These lists are created only here, so a later call to init leaves existing bindings
			/// in place.
			/// </summary>
			private void  InitBlock() {
				dataBoundField = new System.Collections.ArrayList();
				dataBoundFieldTarget = new System.Collections.ArrayList();
				dataBoundSQLcolumn = new System.Collections.ArrayList();
				dataBoundSQLcolumnTarget = new System.Collections.ArrayList();
				dataBoundTableTarget = new System.Collections.ArrayList();
			}
		private const int MAX_FIELDS = 128;
		public bool query;
		public System.String alias;
		public bool wasupdated;
		public bool gateway;
		public bool readOnly;
		public bool exclusive;
		public bool canappend;
		public bool candelete;
		public bool canupdate;
		public bool canadmin;
		public System.String filter;
		/// <summary>
		/// Neither the constructor nor init assigns these arrays, so they stay null until something
		/// sets them.
		/// </summary>
		public AlraviaField[] fields;
		public AlraviaField[] editfields;
		public long recno;
		public long reccount;
		public long fcount;
		public long recsize;
		public bool autobind;
		public bool firstrecord;
		public long column;
		public bool autolock;
		public bool autorefresh;
		public bool lockwait;
		public long lockmode;
		public bool cancel;
		public bool lockedits;
		public System.Collections.ArrayList dataBoundField;
		public System.Collections.ArrayList dataBoundFieldTarget;
		public System.Collections.ArrayList dataBoundSQLcolumn;
		public System.Collections.ArrayList dataBoundSQLcolumnTarget;
		public System.Collections.ArrayList dataBoundTableTarget;
		public bool bof;
		public bool eof;
		public bool nomatch;
		public bool addnew;
		public bool edit;
		public System.String index;
		public int recordset;
		public System.String sort;
		public int direction;
		public bool forwardonly;
		public bool dirty;
		public string validationrule;
		public string validationtext;
		public string cursorname;
		
		public AlraviaWorkarea()
		{
			// The lists must exist before init runs, so that an override of init can use them.
			InitBlock();
			init();
		}
		
		/// <summary>
		/// Because the constructor calls this virtual method, an override runs before the derived
		/// class's own constructor body.
		/// </summary>
		public virtual void  init()
		{
			query = false;
			wasupdated = false;
			gateway = false;
			validationrule = "";
			validationtext = "";
			sort = "";
			edit = false;
			addnew = false;
			// A fresh work area has bof, eof and nomatch all true with recno and reccount at zero,
			// so it starts with no current record.
			bof = true;
			eof = true;
			dirty = false;
			nomatch = true;
			lockedits = true;
			cancel = false;
			recno = 0;
			alias = "";
			readOnly = false;
			filter = "";
			reccount = 0;
			fcount = 0;
			recsize = 0;
			autobind = true;
			firstrecord = true;
			column = 0;
			autolock = false;
			autorefresh = true;
			lockwait = true;
			lockmode = 1;
			index = "";
			recordset = 0;
			direction = 0;
			canappend = true;
			candelete = true;
			canupdate = true;
			exclusive = false;
			canadmin = true;
			forwardonly = false;
			cursorname = "";
		}
	}
}
