/*
 * Formats numbers, dates and integers as fixed-width or zero-padded text, and splits or parses
 * strings. numericToBytes builds a right-aligned ASCII field of digits, an optional point and a
 * minus sign, with leading blanks. ntoc copies that field into a caller's buffer and reports any
 * failure on the console instead of throwing. dtos writes a year-month-day field into a byte
 * buffer and reads it back as a string. dateSerial builds the same layout from itoc's zero-padded
 * parts, while splitString and parseInt work on plain strings.
 */
using System;

namespace Alravia.Data
{
	public class AlraviaMinLibrary2
	{
		/// <summary>
		/// Width is clamped to 1..24 for formatting. Only the rightmost characters of a
		/// 25-character work buffer are kept, so digits that do not fit are cut off at the left.
		/// Example: length 5, scale 0, n = -42 gives "  -42".
		/// </summary>
		public static byte[] numericToBytes(int length, int scale, double n)
		{
			int i, k;
			byte[] work = new byte[81];
			byte[] temp, ret;
			double val;
			int digit;
			bool modeStart;
			bool isNeg = n < 0;
			int initialLength = length;

			if (length <= 0)
				length = 1;

			if (length > 24)
				length = 24;

			if (scale < 0)
				scale = 0;

			temp = new byte[length + 1];

			if (isNeg == true)
				val = -n;
			else
				val = n;

			if (scale == 0)
			{
				// Fills work from the right with the 25 lowest digits. The cast truncates any
				// fraction, so 42.7 prints as 42.
				for (i = 0; i < 25; i++)
				{
					digit = (int) (val % 10);
					val /= 10;
					work[24 - i] = (byte) (digit + '0');
				}
								
				k = 0;
				modeStart = true;
				for (i = (25 - length); i < 25; i++)
				{
					temp[k] = work[i];
					
					if (modeStart == false)
					{
						k++;
						continue;
					}

					// Leading zeros become blanks, and the minus sign goes into the blank just
					// before the first nonzero digit, where the field has one.
					if (temp[k] == '0')
						temp[k] = (byte) ' ';
					else if (temp[k] != '0')
					{
						modeStart = false;
						if (isNeg == true && k > 0)
							temp[k - 1] = (byte) '-';
					}
					k++;				
				}
				
				// An all-zero value has blanked every position, so the last one is turned back
				// into "0".
				if (temp[length - 1] == ' ')
					temp[length - 1] = (byte)'0';

				temp[length] = 0;
			}
			else
			{
				// Scales and rounds the value so that its fraction becomes whole digits, then places the
				// point scale positions from the right.
				for (i = 0; i < scale; i++)
				{
					val *= 10;
				}
				val = Math.Round(val, MidpointRounding.AwayFromZero);

				// Example: length 6, scale 2, n = -0.5 scales to 50 and fills the tail as "0.50".
				// After blanking it gives " -0.50", with the "0" restored before the point and the
				// sign one place left of it.
				for (i = 0; i < 25; i++)
				{
					if (i == scale)
					{
						work[24 - i] = (byte) '.';
					}
					else
					{
						digit = (int) (val % 10);
						val /= 10;
						work[24 - i] = (byte) (digit + '0');
					}
				}

				k = 0;
				modeStart = true;
				for (i = (25 - length); i < 25; i++)
				{
					temp[k] = work[i];

					if (modeStart == false)
					{
						k++;
						continue;
					}

					// Reaching the point while still blanking means there is no integer part, so a
					// "0" goes before it and any sign one place further left, where the field has room.
					if (temp[k] == '.')
					{
						if (k > 0 && temp[k - 1] == ' ')
							temp[k - 1] = (byte) '0';

						if (isNeg == true && k > 1)
							temp[k - 2] = (byte) '-';

						modeStart = false;
						isNeg = false;
					}
					else if (temp[k] == '0')
						temp[k] = (byte) ' ';
					else if (temp[k] != '0')
					{						
						modeStart = false;
						if (isNeg == true && k > 0)
							temp[k - 1] = (byte) '-';
					}
					k++;				
				}
				
				temp[length] = 0;				
			}

			// Copies the field right-aligned into the requested width. For a request over 24 the
			// extra positions on the left are blanks, and a request of zero gives an empty array.
			// The NUL at temp[length] is not copied.
			ret = new byte[initialLength];

			for (k = 0; k < (initialLength - length); k++)
				ret[k] = (byte) ' ';

			for (i = k; i < initialLength; i++)
				ret[i] = temp[i - k];

			return ret;
		}

		/// <summary>
		/// Failures, such as a buf shorter than the field, are caught and logged, which leaves buf
		/// partly written.
		/// </summary>
		public static void ntoc(byte[] buf, int length, int scale, double n)
		{
			int i = 0;
			int retvalLength = 0;
			byte[] retval;

			if (length <= 0)
				length = 1;

			try
			{
				retval = numericToBytes(length, scale, n);
				retvalLength = retval.Length;
				
				for (i = 0; i < retvalLength; i++)
				{	
					buf[i] = retval[i];
				}			
			}
			catch
			{
				Console.Out.WriteLine("Exception in AlraviaMinLibrary2.ntoc() length="+length+", scale="+scale);						
			}
		}

		/// <summary>
		/// Writes yyyyMMdd into the first eight bytes of buf, using a new 10-byte buffer when buf
		/// is null, and returns those eight characters. A year below 100 is padded to two digits
		/// and prefixed with "19", so year 5 becomes "1905".
		/// </summary>
		public static string dtos(byte[] buf, DateTime date) 
		{
			if (buf == null)
				buf = new byte[10];

			string sDay, sMonth, sYear;

			int day = date.Day;
			int month = date.Month;
			int year = date.Year;

			sDay = day.ToString();
			while (sDay.Length < 2)
				sDay = "0" + sDay;
            
			sMonth = month.ToString();
			while (sMonth.Length < 2)
				sMonth = "0" + sMonth;
            
			sYear = year.ToString();
			while (sYear.Length < 2)
				sYear = "0" + sYear;
			
			if (sYear.Length < 4)
				sYear = "19" + sYear;
            
			for (int i = 0; i < 4; i++)
				buf[i] = (byte) sYear[i];
            
			for (int i = 0; i < 2; i++)
				buf[4+i] = (byte) sMonth[i];
            
			for (int i = 0; i < 2; i++)
				buf[6+i] = (byte) sDay[i];

			// Offset 8 ends the text.
			buf[8] = 0;
			return AlraviaSupportClass.ConvertToString(buf, 0, AlraviaMinLibrary.strlen(buf));
		}

		/// <summary>
		/// Returns yyyyMMdd text without validation. itoc pads but never truncates, so itoc(7, 2)
		/// is "07" and itoc(123, 2) stays "123".
		/// </summary>
		public static string dateSerial(int year, int month, int day)
		{
			return itoc(year, 4) + itoc(month, 2) + itoc(day, 2);
		}
		
		public static string itoc(int n, int length)
		{			
			string ret = Convert.ToString(n);
						
			while (ret.Length < length)
				ret = "0" + ret;

			return ret;
		}

		public static String[] splitString( String s, String sep)
		{
			return splitString( s, sep, false);
		}

		/// <summary>
		/// Splits on each literal occurrence of sep, so adjacent separators yield empty entries,
		/// and a string without sep comes back as a one-element array. With translate, a
		/// two-character prefix whose second character is ':' is removed: "a:b,c" split on ","
		/// gives "b" and "c". An entry that is only such a prefix becomes empty.
		/// </summary>
		public static String[] splitString( String s, String sep, bool translate)
		{
			System.Collections.ArrayList a = new System.Collections.ArrayList();
			String s1 = null;
			int i;
			int n = s.IndexOf(sep);
			if (n < 0)
			{
				String[] x = new String[1];
				x[0] = s;
				return x;
			}
			while (n >= 0) 
			{
				s1 = s.Substring(0, n);
				s = s.Substring( n+sep.Length );
				a.Add(s1);
				n = s.IndexOf(sep);
			}
			a.Add(s);
			String[] arr = new String[a.Count];
			for (i = 0; i < a.Count; i++) 
			{
				arr[i] = (String) a[i];
				if(translate) 
				{
					String strcurr = arr[i];
					if(strcurr.Length > 2 && strcurr[1] == ':') // strip off alias
						arr[i] = strcurr.Substring(2);
					else if(strcurr.Length == 2 && strcurr[1] == ':') // no action in an alias
						arr[i] = "";
				}
			}
			return arr;
		}		

		/// <summary>
		/// Parses through Double and casts, so the fraction is truncated toward zero: "12.9" gives
		/// 12 and "-3.7" gives -3. Any parse failure returns 0 rather than throwing, but a null
		/// string still throws on the Length check.
		/// </summary>
		public static int parseInt(String s)
		{
			int ret;

			if (s.Length > 0 && s[0] == '-')
			{
				try
				{
					ret = -(int)Double.Parse(s.Substring(1));
				}
				catch
				{					
					ret = 0;
				}
			}
			else
			{
				try
				{
					ret = (int)Double.Parse(s);
				}
				catch
				{					
					ret = 0;
				}
			}
			
			return ret;
		}
	}
}
