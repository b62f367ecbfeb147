/*
 * Value types for a database client. One is a record of six trigger names compared
 * case-insensitively. The other is a tagged value whose dataType letter ('C', 'M', 'G', 'N', 'D',
 * 'L') selects which field is meaningful. Constructors set the tag and width per .NET type, and
 * conversion methods switch on the tag to render display text, expression literals (quoted text,
 * STOD dates, .T./.F.), VBScript-style literals or a boxed object. Static helpers parse and format
 * dates in several layouts and render numbers as fixed-width ASCII through numericToBytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Alravia.Data
{
	public class AlraviaTriggersInfoDef
	{
		public string Update = "";
		public string Delete = "";
		public string Append = "";
		public string Rollback = "";
		public string Open = "";
		public string Close = "";

		/// <summary>
		/// Compares all six names ignoring case; every field on both objects must be non-null.
		/// </summary>
		virtual public bool isEqual(AlraviaTriggersInfoDef d)
		{
			if (! Update.ToUpper().Equals(d.Update.ToUpper()))
				return false;
			if (! Delete.ToUpper().Equals(d.Delete.ToUpper()))
				return false;
			if (! Append.ToUpper().Equals(d.Append.ToUpper()))
				return false;
			if (! Rollback.ToUpper().Equals(d.Rollback.ToUpper()))
				return false;
			if (! Open.ToUpper().Equals(d.Open.ToUpper()))
				return false;
			if (! Close.ToUpper().Equals(d.Close.ToUpper()))
				return false;

			return true;
		}
	}
	public partial class AlraviaVariable
	{
		/// <summary>
		/// Type tag read by every conversion method; a letter none of them handles makes them
		/// return an empty string, null or a placeholder.
		/// </summary>
		public char dataType;
		public bool logicalValue;
		public System.DateTime dateValue;
		public double numericValue;
		public string characterValue;
		public object objectValue;
		public int width;
		public int decimals;
		public string name;
		public object fieldptr;
		public string expression;
		/// <summary>
		/// Raw zero-terminated byte form of the value, copied by the copy constructor.
		/// </summary>
		public byte[] value_Renamed;

		public AlraviaVariable()
		{
			init();
		}

		/// <summary>
		/// Defaults to a false logical of width 0.
		/// </summary>
		virtual public void init()
		{
			dataType = 'L';
			logicalValue = false;
			numericValue = 0;
			dateValue = DateTime.Now;
			characterValue = "";
			objectValue = null;
			expression = "";
			width = 0;
			decimals = 0;
			fieldptr = null;
			value_Renamed = null;
			name = "";
		}

		public AlraviaVariable(string val) : this("", val)
		{
		}

		public AlraviaVariable(string varname, string val)
		{
			dataType = 'C';
			logicalValue = false;
			numericValue = 0;
			dateValue = DateTime.Now;
			characterValue = val;
			expression = null;
			width = val.Length;
			decimals = 0;
			fieldptr = null;
			value_Renamed = null;
			name = varname;
		}

		/// <summary>
		/// Doubles given without a layout get width 10 with 2 decimals, the same layout
		/// toString(Object) uses for Double.
		/// </summary>
		public AlraviaVariable(double val) : this("", val, 10, 2)
		{
		}

		public AlraviaVariable(string varname, double val, int w, int d)
		{
			dataType = 'N';
			logicalValue = false;
			numericValue = val;
			dateValue = DateTime.Now;
			characterValue = "";
			expression = "";
			width = w;
			decimals = d;
			fieldptr = null;
			value_Renamed = null;
			name = varname;
		}

		public AlraviaVariable(DateTime val) : this("", val)
		{
		}

		public AlraviaVariable(bool val) : this("", val)
		{
		}

		public AlraviaVariable(string varname, DateTime val)
		{
			dataType = 'D';
			logicalValue = false;
			numericValue = 0;
			dateValue = val;
			characterValue = "";
			expression = "";
			width = 8;
			decimals = 0;
			fieldptr = null;
			value_Renamed = null;
			name = varname;
		}

		public AlraviaVariable(string varname, bool val)
		{
			dataType = 'L';
			logicalValue = val;
			numericValue = 0;
			dateValue = DateTime.Now;
			characterValue = "";
			expression = "";
			width = 1;
			decimals = 0;
			fieldptr = null;
			value_Renamed = null;
			name = varname;
		}

		/// <summary>
		/// Copy constructor; a null source yields the defaults from init, and null strings in the
		/// source become empty.
		/// </summary>
		public AlraviaVariable(AlraviaVariable rv)
		{
			if (rv == null)
			{
				init();
				return ;
			}

			name = rv.name;
			dataType = rv.dataType;
			logicalValue = rv.logicalValue;
			numericValue = rv.numericValue;
			dateValue = rv.dateValue;

			if (rv.characterValue == null)
			{
				characterValue = "";
			}
			else
			{
				characterValue = rv.characterValue;
			}

			if (rv.expression == null)
			{
				expression = "";
			}
			else
			{
				expression = rv.expression;
			}

			width = rv.width;
			decimals = rv.decimals;
			fieldptr = rv.fieldptr;

			if (rv.value_Renamed == null)
			{
				value_Renamed = null;
				return ;
			}

			// Width is reduced until width+1 bytes fit in the source array, e.g. width 10 with a
			// 6-byte array becomes 5. The copy then holds as many bytes as the converted string
			// has characters, plus a zero terminator.
			while (width + 1 > rv.value_Renamed.Length)
			{
				width--;
			}

			String stringvalue = AlraviaSupportClass.ConvertToString(rv.value_Renamed, 0, 0, width + 1);
			int i;
			int newlength = stringvalue.Length;
			value_Renamed = new byte[newlength + 1];

			for (i = 0; i < newlength; i++)
			{
				value_Renamed[i] = rv.value_Renamed[i];
			}

			value_Renamed[newlength] = 0;
		}

		/// <summary>
		/// Display text: numbers right-aligned in width columns with decimals digits, dates as
		/// dd-Mon-yyyy, logicals as True/False.
		/// </summary>
		public virtual string toString()
		{
			if (dataType == 'C' || dataType == 'M' || dataType == 'G')
			{
				return characterToString();
			}
			else if (dataType == 'N')
			{
				return numericToString(numericValue, width, decimals);
			}
			else if (dataType == 'D')
			{
				if (dateValue == null)
				{
					return "";
				}
				return dateToText(dateValue);
			}
			else if (dataType == 'L')
			{
				return logicalToString(logicalValue);
			}

			return "";
		}

		public virtual string toString(bool b)
		{
			if (dataType == 'C' || dataType == 'M')
			{
				return characterToString();
			}
			else if (dataType == 'N')
			{
				// With decimals of 0 or less the fraction is cut rather than rounded, e.g. 12.7
				// gives "12".
				String s = numericValue.ToString();
				if (decimals <= 0)
				{
					int i = s.IndexOf('.');
					if (i > 0)
					{
						s = s.Substring(0, i);
					}
				}
				return s;
			}
			else if (dataType == 'D')
			{
				if (dateValue == null)
				{
					return "";
				}
				// Passing NULLDATE makes dateToString use this instance's dateValue, giving
				// yyyy-MM-dd or a blank template.
				return dateToString(AlraviaMinLibrary.NULLDATE);
			}
			else if (dataType == 'L')
			{
				return logicalToString(logicalValue);
			}

			return "";
		}

		virtual public void list()
		{
			Console.Out.WriteLine("AlraviaVariable type=" + dataType + ", width=" + width + ", decimals=" + decimals + ", value=" + toString());
		}

		/// <summary>
		/// Formats a loose .NET value independent of this instance's fields, except that a DateTime
		/// equal to NULLDATE falls back to dateValue inside dateToString.
		/// </summary>
		virtual public string toString(Object obj)
		{
			if (obj is String)
			{
				return (string) obj;
			}
			else if (obj is Double)
			{
				return numericToString((double) obj, 10, 2);
			}
			else if (obj is System.Int32)
			{
				return numericToString((int) obj, 10, 0);
			}
			else if (obj is DateTime)
			{
				return dateToString((DateTime) obj);
			}
			else if (obj is bool)
			{
				return logicalToString((bool) obj);
			}

			return "";
		}

		virtual public string dateToAnsii()
		{
			return dateToAnsii(dateValue);
		}

		/// <summary>
		/// Produces yyyyMMdd, e.g. 5 March 2021 gives "20210305"; the year must have at least four
		/// digits.
		/// </summary>
		public static String dateToAnsii(DateTime date)
		{
			byte[] str = new byte[11];
			String day, month, year;

			if (date == null)
			{
				return "        ";
			}

			int mday = date.Day;
			int mmon = date.Month;
			int myear = date.Year;

			day = mday.ToString();
			while (day.Length < 2)
			{
				day = "0" + day;
			}
			month = mmon.ToString();
			while (month.Length < 2)
			{
				month = "0" + month;
			}
			year = myear.ToString();

			int i = 0;
			while (i < 4)
			{
				str[i] = (byte) year[i];
				i++;
			}

			i = 0;
			while (i < 2)
			{
				str[4 + i] = (byte) month[i];
				i++;
			}

			i = 0;
			while (i < 2)
			{
				str[6 + i] = (byte) day[i];
				i++;
			}

			str[9] = 0;

			return AlraviaSupportClass.ConvertToString(str, 0, 8);
		}

		/// <summary>
		/// Builds a literal for the server's expression syntax. Text is wrapped in the first
		/// delimiter it does not contain: single quotes, else double quotes, else brackets. For
		/// example, O'Neil becomes "O'Neil".
		/// </summary>
		virtual public string toParameter()
		{
			if (dataType == 'C' || dataType == 'M')
			{
				if (characterValue.IndexOf('\'') < 0)
				{
					return "'" + characterValue + "'";
				}
				else if (characterValue.IndexOf('"') < 0)
				{
					return "\"" + characterValue + "\"";
				}
				return "[" + characterValue + "]";
			}
			else if (dataType == 'N')
			{
				// Numbers use the fixed-width layout trimmed of padding, e.g. width 10, 2 decimals
				// and 1652.44 give "1652.44".
				byte[] b = numericToBytes(width, decimals, numericValue);
				return AlraviaSupportClass.ConvertToString(b, 0, 0, b.Length).Trim();
			}
			else if (dataType == 'D')
			{
				return "STOD('" + dateToAnsii() + "')";
			}
			else if (dataType == 'L')
			{
				return logicalValue ?".T.":".F.";
			}
			return null;
		}

		/// <summary>
		/// Literal for VBScript-style code: text in double quotes with embedded quotes doubled,
		/// dates through cDate as dd-Mon-yyyy, logicals as True/False.
		/// </summary>
		virtual public string toVBSParameter()
		{
			if (dataType == 'C')
			{
				return "\"" + characterValue.Replace("\"", "\"\"") + "\"";
			}
			else if (dataType == 'C' || dataType == 'M')
			{
				return "\"" + characterValue.Replace("\"", "\"\"") + "\"";
			}
			else if (dataType == 'N')
			{
				byte[] b = numericToBytes(width, decimals, numericValue);
				return AlraviaSupportClass.ConvertToString(b, 0, 0, b.Length).Trim();
			}
			else if (dataType == 'D')
			{
				return "cDate(\"" + dateToText(dateValue) + "\")";
			}
			else if (dataType == 'L')
			{
				return logicalValue ?"True":"False";
			}
			return null;
		}

		virtual public System.Object toObject()
		{
			if (dataType == 'C' || dataType == 'M')
			{
				return characterValue;
			}
			else if (dataType == 'N')
			{
				return numericValue;
			}
			else if (dataType == 'D')
			{
				// A NULLDATE is replaced by the current time and stored back into dateValue, so
				// this call changes the instance.
				if (dateValue == AlraviaMinLibrary.NULLDATE)
				{
					dateValue = System.DateTime.Now;
				}
				return dateValue;
			}
			else if (dataType == 'L')
			{
				return logicalValue;
			}

			return "<unknown type>";
		}

		/// <summary>
		/// Wraps a .NET value. An int becomes a numeric of width 10 and 2 decimals, an
		/// AlraviaVariable is returned as the same instance, and other types give null.
		/// </summary>
		public static AlraviaVariable toVariable(Object val)
		{
			if (val is String)
			{
				return new AlraviaVariable((string) val);
			}
			else if (val is Double)
			{
				return new AlraviaVariable((double) val);
			}
			else if (val is int)
			{
				return new AlraviaVariable((double) (int) val);
			}
			else if (val is bool)
			{
				return new AlraviaVariable((bool) val);
			}
			else if (val is DateTime)
			{
				return new AlraviaVariable((DateTime) val);
			}
			else if (val is AlraviaVariable)
			{
				return (AlraviaVariable) val;
			}

			return null;
		}

		/// <summary>
		/// Same as toParameter except that text is trimmed inside its delimiters; the delimiter is
		/// still chosen from the untrimmed text.
		/// </summary>
		virtual public string toParameter(bool trim)
		{
			if (dataType == 'C' || dataType == 'M')
			{
				if (characterValue.IndexOf('\'') < 0)
				{
					return "'" + characterValue.Trim() + "'";
				}
				else if (characterValue.IndexOf('"') < 0)
				{
					return "\"" + characterValue.Trim() + "\"";
				}
				return "[" + characterValue.Trim() + "]";
			}
			else if (dataType == 'N')
			{
				byte[] b = numericToBytes(width, decimals, numericValue);
				return AlraviaSupportClass.ConvertToString(b, 0, 0, b.Length).Trim();
			}
			else if (dataType == 'D')
			{
				return "STOD('" + dateToAnsii() + "')";
			}
			else if (dataType == 'L')
			{
				return logicalValue ?".T.":".F.";
			}
			return null;
		}

		/// <summary>
		/// Equality test, not an ordering. It is true only for equal values in these pairs: N with
		/// N, L with L, D with D, C with C, and C with M in either order. Every other combination
		/// gives false.
		/// </summary>
		virtual public bool compareTo(AlraviaVariable var)
		{
			if (dataType == 'N' && var.dataType == 'N' && numericValue == var.numericValue)
			{
				return true;
			}
			else if (dataType == 'L' && var.dataType == 'L' && logicalValue == var.logicalValue)
			{
				return true;
			}
			else if (dataType == 'C' && var.dataType == 'C' && characterValue.Equals(var.characterValue))
			{
				return true;
			}
			else if (dataType == 'M' && var.dataType == 'C' && characterValue.Equals(var.characterValue))
			{
				return true;
			}
			else if (dataType == 'C' && var.dataType == 'M' && characterValue.Equals(var.characterValue))
			{
				return true;
			}
			else if (dataType == 'D' && var.dataType == 'D' && dateValue.Equals(var.dateValue))
			{
				return true;
			}
			return false;
		}

		/// <summary> The C++ atof function converted to C#.
		/// </summary>
		/// <param name="s">INPUT character pointer.<p>
		/// </p>
		/// </param>
		/// <returns> double value.
		/// </returns>
		public static double atof(String s)
		{
			// Empty text gives 0; other text goes to Double.Parse and throws if it is not a
			// number.
			if (s.Length == 0)
			{
				return 0;
			}

			return System.Double.Parse(s);
		}

		/// <summary>
		/// Accepts several layouts. Blank text gives NULLDATE, text containing a comma goes to
		/// DateTime.Parse, and hh:mm:ss gives that time on 1 January of year 1. Other inputs are
		/// reshaped into yyyy-mm-dd for the fixed-position parse below.
		/// </summary>
		public static DateTime stringToDate(String buf)
		{
			String day, month, year;
			int mday, mmon, myear;
			int hr = 0;
			int min = 0;
			int sec = 0;
			if (buf.Trim().Length == 0)
			{
				return AlraviaMinLibrary.NULLDATE;
			}
			if (buf != null && (buf.IndexOf(",") > 0))
			{
				return DateTime.Parse(buf);
			}
			if (buf != null && buf.Length == 8 && (buf[2] == ':') && buf[5] == ':')
			{
				String inBuf = buf.Substring(0, 2);
				hr = parseInt(inBuf);
				inBuf = buf.Substring(3, 2);
				min = parseInt(inBuf);
				inBuf = buf.Substring(6, 2);
				sec = parseInt(inBuf);
				return new DateTime(1, 1, 1, hr, min,sec);
			}
		  
			// A 5-character month-day such as "03-15" gets the current year and "-" in front.
			if (buf != null && buf.Length == 5)
			{
				buf = DateTime.Now.Year + "-" + buf;
			}
			if (buf != null && buf.Length == 9)
			{
				buf = normalizeDate(buf);
			}
			// A one-digit day is padded and normalized, e.g. "5-Mar-2021" becomes "05-Mar-2021"
			// and then "2021-03-05".
			if (buf != null && buf.Length == 10)
			{
				if (buf[1] == '-' || buf[1] == ' ')
				{
					buf = normalizeDate("0" + buf);
				}
			}
			// An 8-character value gets the "19" prefix, e.g. "99-12-31" becomes "1999-12-31".
			if (buf != null && buf.Length == 8)
			{
				buf = "19" + buf;
			}
			if (buf != null && buf.Length > 10)
			{
				buf = normalizeDate(buf);
			}

			// Text still shorter than 10 characters yields midnight on 1 January of year 1, since
			// hr, min and sec are still 0 here.
			if (buf == null || buf.Length < 10)
			{
				return new DateTime(1, 1, 1, hr, min,sec);
			}
			// Fixed positions: year 0-3, month 5-6, day 8-9; the separators at 4 and 7 are not
			// checked.
			year = "";
			for (int i = 0; i < 4; i++)
			{
				year = year + buf[i];
			}
			month = "";
			for (int i = 0; i < 2; i++)
			{
				month = month + buf[i + 5];
			}
			day = "";
			for (int i = 0; i < 2; i++)
			{
				day = day + buf[i + 8];
			}

			mday = int.Parse(day.Trim());
			mmon = int.Parse(month.Trim());
			myear = int.Parse(year.Trim());

			return new DateTime(myear, mmon, mday, hr, min,sec);
		}

		/// <summary>
		/// Turns day-sep-month-sep-year, with '-' or ' ' as separator, into yyyy-mm-dd, translating
		/// the month via month(). For "05-Mar-2021", i=2 and j=6, dd becomes "05-03-2021", and the
		/// last step reorders it to "2021-03-05". Text with one separator returns "01".
		/// </summary>
		private static String normalizeDate(String buf)
		{
			int i = buf.IndexOf('-');
			int j;
			String dd;

			if (i > 0)
			{
				dd = buf.Substring(0, i + 1);
				if (dd.Length < 2)
				{
					dd = "0" + dd;
				}
				j = buf.LastIndexOf('-');
				if (i == j)
				{
					return "01";
				}
				dd += month(buf.Substring(i + 1, j - (i + 1)));
				dd += buf.Substring(j);
				buf = dd;
			}
			else if ((i = buf.IndexOf(' ')) > 0)
			{
				dd = buf.Substring(0, i + 1);
				if (dd.Length < 2)
				{
					dd = "0" + dd;
				}
				j = buf.LastIndexOf(' ');
				if (i == j)
				{
					return "01";
				}
				dd += month(buf.Substring(i + 1, j - (i + 1)));
				dd += buf.Substring(j);
				buf = dd;
			}

			// By now the text is dd-mm-yyyy, so the year starts at index 6.
			buf = buf.Substring(6) + "-" + buf.Substring(3, 2) + "-" + buf.Substring(0, 2);

			return buf;
		}

		/// <summary>
		/// Maps a full month name or three-letter abbreviation, ignoring case, or a one- or
		/// two-digit number to a two-digit month. For example, "mar" gives "03" and "7" gives "07";
		/// anything else gives "01".
		/// </summary>
		public static String month(String val)
		{
			String[] months = new String[]{"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
			String[] months2 = new String[]{"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};

			if (val.Length < 2)
			{
				val = "0" + val;
			}

			for (int i = 0; i < months.Length; i++)
			{
				if (val.ToUpper().Equals(months[i].ToUpper()))
				{
					String m = (i + 1) + "";
					if (m.Length < 2)
					{
						m = "0" + m;
					}
					return m;
				}
			}

			for (int i = 0; i < months.Length; i++)
			{
				if (val.ToUpper().Equals(months2[i].ToUpper()))
				{
					String m = (i + 1) + "";
					if (m.Length < 2)
					{
						m = "0" + m;
					}
					return m;
				}
			}

			for (int i = 1; i <= 12; i++)
			{
				String m;
				m = i + "";
				if (m.Length < 2)
				{
					m = "0" + m;
				}
				if (val.Equals(m))
				{
					return m;
				}
			}

			return "01";
		}

		private String characterToString()
		{
			return characterValue;
		}

		public static String logicalToString(bool val)
		{
			if (!val)
			{
				return "False";
			}
			return "True";
		}

		virtual public string numericToString(double val, int w, int d)
		{
			byte[] b = numericToBytes(w, d, val);
			return AlraviaSupportClass.ConvertToString(b, 0, 0, b.Length);
		}

		/// <summary>
		/// Formats as dd-Mon-yyyy with English abbreviations, e.g. 5 March 2021 gives
		/// "05-Mar-2021".
		/// </summary>
		public static String dateToText(DateTime dCurrent)
		{
			if (dCurrent == null)
			{
				return "";
			}

			int mday = dCurrent.Day;
			int mmon = dCurrent.Month;
			int myear = dCurrent.Year;

			String[] months = new String[]{"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (mday < 10)
			{
				sb.Append("0");
			}
			sb.Append(mday.ToString());
			sb.Append("-");
			sb.Append(months[mmon - 1]);
			sb.Append("-");
			sb.Append(myear.ToString());
			return sb.ToString();
		}

		/// <summary>
		/// NULLDATE as argument means use dateValue; if that is also NULLDATE the blank template is
		/// returned.
		/// </summary>
		virtual public string dateToString(DateTime val)
		{
			DateTime v;
			if (val == AlraviaMinLibrary.NULLDATE)
			{
				v = dateValue;
			}
			else
			{
				v = val;
			}
			if (v == AlraviaMinLibrary.NULLDATE)
			{
				return "    -  -  ";
			}
			return dateToString(v, true);
		}

		/// <summary>
		/// Formats as yyyy-MM-dd. The year is rebuilt as century plus the two-digit remainder, e.g.
		/// 2021 gives 20 and "21", so "2021".
		/// </summary>
		public static String dateToString(DateTime val, bool b)
		{
			byte[] str = new byte[11];
			if (val == AlraviaMinLibrary.NULLDATE)
			{
				return "    -  -  ";
			}

			String day, month, year;
			int mday = val.Day;
			int mmon = val.Month;
			int myear = val.Year;

			day = mday.ToString();
			while (day.Length < 2)
			{
				day = "0" + day;
			}
			month = mmon.ToString();
			while (month.Length < 2)
			{
				month = "0" + month;
			}
			int century = myear / 100;
			year = (myear % 100).ToString();
			while (year.Length < 2)
			{
				year = "0" + year;
			}
			if (year.Length < 4)
			{
				year = century + year;
			}

			int i = 0;
			while (i < 4)
			{
				str[i] = (byte) year[i];
				i++;
			}
			str[4] = (byte) '-';

			i = 0;
			while (i < 2)
			{
				str[5 + i] = (byte) month[i];
				i++;
			}
			str[7] = (byte) '-';

			i = 0;
			while (i < 2)
			{
				str[8 + i] = (byte) day[i];
				i++;
			}
			str[10] = 0;
			return AlraviaSupportClass.ConvertToString(str, 0, 0, 10);
		}

		/// <summary>Returns a byte array of the given length filled with the ASCII
		/// characters of the input number, right aligned and padded with blanks.
		/// The byte array returned is not null terminated.
		/// 
		/// Parameters passed to this function are 
		/// 1) length - length of the byte array to be returned.
		/// 
		/// 2) scale - number of digits after the decimal point. 
		/// 
		/// 3) n - the number to be converted.
		/// 
		/// For example if you call with the parameters (10, 2, 1652.44), the 
		/// function returns
		/// 
		/// {' ', ' ', ' ', '1', '6', '5', '2', '.', '4', '4'}
		/// </summary>
		/// <param name="length"></param>
		/// <param name="scale"></param>
		/// <param name="n"></param>
		/// <returns> byte[]
		/// </returns>
		public static byte[] numericToBytes(int length, int scale, double n)
		{
			// numbuf holds 25 digit positions filled from the right, least significant digit at
			// index 24; digits above the 25th are not kept.
			byte[] numbuf = new byte[81];
			int counter;
			double tempn;
			int tempi;
			bool anyDigit;
			bool isNegative = (n < 0);
			byte[] tempbuf;
			byte[] retstr;

			// A non-positive length is treated as 1.
			if (length <= 0)
			{
				length = 1;
			}

			tempbuf = new byte[length + 1];

			if (isNegative)
			{
				tempn = -n;
			}
			else
			{
				tempn = n;
			}

			// Integer path: the 25 digits are written, then the last length of them are copied.
			// Leading zeros become blanks, and a negative value gets '-' just before its first
			// nonzero digit. A value wider than length keeps only its rightmost digits.
			if (scale == 0)
			{
				for (int i = 0; i < 25; i++)
				{
					tempi = (int)(tempn % 10);
					tempn /= 10;
					numbuf[24 - i] = (byte) (tempi + '0');
				}

				counter = 0;
				anyDigit = true;

				for (int i = 25 - length; i < 25; i++)
				{
					tempbuf[counter] = numbuf[i];
					if (!anyDigit)
					{
						counter++;
					}
					else
					{
						if (tempbuf[counter] == '0')
						{
							tempbuf[counter] = (byte) ' ';
						}
						else if (tempbuf[counter] != '0')
						{
							anyDigit = false;
							if (isNegative && counter > 0)
							{
								tempbuf[counter - 1] = (byte) '-';
							}
						}
						counter++;
					}
				}
				// Zero leaves every position blank, so the last one is set to '0'.
				if (tempbuf[length - 1] == ' ')
				{
					tempbuf[length - 1] = (byte) '0';
				}
				tempbuf[length] = 0;
			}
			else
			{
				// Scaled path: the value is multiplied by 10 once per decimal and rounded half
				// away from zero, and a '.' is placed scale positions from the right.
				for (int i = 0; i < scale; i++)
				{
					tempn *= 10;
				}
				tempn = Math.Round(tempn, MidpointRounding.AwayFromZero);
				for (int i = 0; i < 25; i++)
				{
					if (i == scale)
					{
						numbuf[24 - i] = (byte) '.';
						continue;
					}
					tempi = (int)(tempn % 10);
					tempn /= 10;
					numbuf[24 - i] = (byte) (tempi + '0');
				}
				counter = 0;
				anyDigit = true;
				for (int i = 25 - length; i < 25; i++)
				{
					tempbuf[counter] = numbuf[i];
					if (!anyDigit)
					{
						counter++;
						continue;
					}
					// Reaching the point while still blank forces a '0' before it and the sign
					// before that. Example for length 6, scale 2, -0.5: tempn 50 gives digits
					// ending "000.50", the copy becomes "  0.50", and the sign gives " -0.50".
					if (tempbuf[counter] == '.')
					{
						if (counter > 0 && tempbuf[counter - 1] == ' ')
						{
							tempbuf[counter - 1] = (byte) '0';
						}
						if (isNegative && counter > 1)
						{
							tempbuf[counter - 2] = (byte) '-';
						}
						anyDigit = false;
						counter++;
						isNegative = false;
						continue;
					}
					if (tempbuf[counter] == '0')
					{
						tempbuf[counter] = (byte) ' ';
					}
					else if (tempbuf[counter] != '0')
					{
						anyDigit = false;
						if (isNegative && counter > 0)
						{
							tempbuf[counter - 1] = (byte) '-';
						}
					}
					counter++;
				}
				tempbuf[length] = 0;
			}

			retstr = new byte[length];

			for (int i = 0; i < length; i++)
			{
				retstr[i] = tempbuf[i];
			}
			return retstr;
		}

		/// <summary>
		/// Parses through Double and truncates toward zero, e.g. "-12.9" gives -12; text that fails
		/// to parse gives 0.
		/// </summary>
		public static int parseInt(String s)
		{
			int ret;
			if (s.Length > 0 && (s[0] == '-'))
			{
				try
				{
					ret = -((int) System.Double.Parse(s.Substring(1)));
				}
				catch (System.Exception)
				{
					ret = 0;
				}
			}
			else
			{
				try
				{
					ret = (int) System.Double.Parse(s);
				}
				catch (System.Exception)
				{
					ret = 0;
				}
			}
			return ret;
		}
	}
}
