using System;

namespace Alravia.Data
{
	/// <summary>
	/// C-style helpers over zero-terminated byte buffers, as the packet layer and the field
	/// buffers use them.
	/// </summary>
	public class AlraviaMinLibrary
	{
		/// <summary>
		/// The empty date.
		/// </summary>
		public static readonly DateTime NULLDATE = DateTime.MinValue;

		public AlraviaMinLibrary()
		{
		}

		/// <summary>
		/// Length up to the first zero byte, or to the end of the buffer when it has none.
		/// </summary>
		public static int strlen(byte[] buf)
		{
			return strlen(buf, 0);
		}

		public static int strlen(byte[] buf, int offset)
		{
			if (buf == null)
				return 0;
			int i = offset;
			while (i < buf.Length && buf[i] != 0)
				i++;
			return i - offset;
		}

		public static void strcpy(byte[] to, byte[] from)
		{
			int len = Math.Min(strlen(from), to.Length - 1);
			Array.Copy(from, 0, to, 0, len);
			to[len] = 0;
		}

		public static void strcpy(byte[] to, string from)
		{
			int len = Math.Min(from.Length, to.Length - 1);
			for (int i = 0; i < len; i++)
				to[i] = (byte) from[i];
			to[len] = 0;
		}

		public static void strcat(byte[] to, byte[] from)
		{
			int pos = strlen(to);
			int len = Math.Min(strlen(from), to.Length - 1 - pos);
			Array.Copy(from, 0, to, pos, len);
			to[pos + len] = 0;
		}

		public static void strcat(byte[] to, string from)
		{
			int pos = strlen(to);
			int len = Math.Min(from.Length, to.Length - 1 - pos);
			for (int i = 0; i < len; i++)
				to[pos + i] = (byte) from[i];
			to[pos + len] = 0;
		}

		public static void memcpy(byte[] to, int toPos, byte[] from, int fromPos, int n)
		{
			Array.Copy(from, fromPos, to, toPos, n);
		}

		public static void memcpy(byte[] to, byte[] from, int n)
		{
			Array.Copy(from, 0, to, 0, n);
		}

		public static void memcpy(byte[] to, int toPos, string from, int fromPos, int n)
		{
			for (int i = 0; i < n; i++)
				to[toPos + i] = (byte) from[fromPos + i];
		}

		public static void memcpy(byte[] to, string from, int n)
		{
			memcpy(to, 0, from, 0, n);
		}

		public static void memset(byte[] buf, char c, int n)
		{
			memset(buf, 0, (byte) c, n);
		}

		public static void memset(byte[] buf, int pos, byte c, int n)
		{
			for (int i = 0; i < n; i++)
				buf[pos + i] = c;
		}

		/// <summary>
		/// Position of the first c before the terminating zero, or -1.
		/// </summary>
		public static int memchr(byte[] buf, char c)
		{
			int len = strlen(buf);
			for (int i = 0; i < len; i++)
			{
				if (buf[i] == (byte) c)
					return i;
			}
			return -1;
		}

		public static int memcmp(byte[] a, byte[] b, int n)
		{
			for (int i = 0; i < n; i++)
			{
				if (a[i] != b[i])
					return a[i] - b[i];
			}
			return 0;
		}

		/// <summary>
		/// Leading blanks, a sign and the digits that follow, as C's atoi reads them.
		/// </summary>
		public static int atoi(byte[] buf)
		{
			return (int) atof(AlraviaSupportClass.ConvertToString(buf, 0, 0, strlen(buf)), false);
		}

		public static int atoi(string s)
		{
			return (int) atof(s, false);
		}

		public static double atof(byte[] buf)
		{
			return atof(AlraviaSupportClass.ConvertToString(buf, 0, 0, strlen(buf)), true);
		}

		public static double atof(string s)
		{
			return atof(s, true);
		}

		private static double atof(string s, bool fraction)
		{
			s = s.Trim();
			int end = 0;
			if (end < s.Length && (s[end] == '-' || s[end] == '+'))
				end++;
			while (end < s.Length && (Char.IsDigit(s[end]) || (fraction && s[end] == '.')))
				end++;
			double d;
			if (!Double.TryParse(s.Substring(0, end), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
				return 0;
			return d;
		}

		/// <summary>
		/// Reads hexadecimal text; eight digits wrap as a 32-bit two's complement value, so
		/// "FFFFFFFE" is -2.
		/// </summary>
		public static int htoi(byte[] buf)
		{
			uint n = 0;
			int len = strlen(buf);
			for (int i = 0; i < len; i++)
			{
				int d = Uri.IsHexDigit((char) buf[i]) ? Convert.ToInt32(((char) buf[i]).ToString(), 16) : -1;
				if (d < 0)
					break;
				n = (n << 4) | (uint) d;
			}
			return (int) n;
		}

		/// <summary>
		/// Writes n as width hexadecimal digits and a terminating zero.
		/// </summary>
		public static void itoh(int n, int width, byte[] buf)
		{
			string s = ((uint) n).ToString("X8");
			s = s.Substring(Math.Max(0, s.Length - width)).PadLeft(width, '0');
			strcpy(buf, s);
		}

		/// <summary>
		/// Writes n as at least width decimal digits and a terminating zero.
		/// </summary>
		public static void itoc(byte[] buf, int width, int n)
		{
			strcpy(buf, AlraviaMinLibrary2.itoc(n, width));
		}

		/// <summary>
		/// Copies from and pads it on the right with pad up to width bytes.
		/// </summary>
		public static void strcpyRpad(byte[] to, byte[] from, int width, int pad)
		{
			int len = Math.Min(strlen(from), width);
			Array.Copy(from, 0, to, 0, len);
			memset(to, len, (byte) pad, width - len);
			to[width] = 0;
		}

		/// <summary>
		/// Copies from and pads it on the left with pad up to width bytes.
		/// </summary>
		public static void strcpyLpad(byte[] to, byte[] from, int width, int pad)
		{
			int len = Math.Min(strlen(from), width);
			memset(to, 0, (byte) pad, width - len);
			Array.Copy(from, 0, to, width - len, len);
			to[width] = 0;
		}

		public static int getYearBytes(byte[] buf)
		{
			return part(buf, 0, 4);
		}

		public static int getMonthBytes(byte[] buf)
		{
			return part(buf, 4, 2);
		}

		public static int getDayBytes(byte[] buf)
		{
			return part(buf, 6, 2);
		}

		private static int part(byte[] buf, int pos, int n)
		{
			byte[] digits = new byte[n + 1];
			memcpy(digits, 0, buf, pos, n);
			return atoi(digits);
		}
	}
}
