/*
 * Client-side TCP transport for a database server. open connects to a fixed base port and sends
 * the server name. The reply may name another port, and if so open reconnects there. read and
 * write then move packets whose length is decoded by the server-interface object given to the
 * constructor. The skt, input and output fields are shared by open, read, write and close, so open
 * must succeed before the others are used. Private members speak plain FTP on port 21 to check a
 * user name and password, and static atoi/strlen helpers parse zero-terminated ASCII numbers.
 */
using System;
using System.Net.Sockets;
namespace Alravia.Data
{

	public class AlraviaTcpipDriver
	{
		/// <summary>
		/// Port for the first contact in open; the server's reply either repeats it or names
		/// another port to reconnect to.
		/// </summary>
		internal const int DB_RSIBASE = 8001;
		internal const int DB_RETRIES = 30;
		internal const int DB_TIMEOUT = 1;
		internal const int IPPORT_FTP = 21;

		private TcpClient skt;
		private NetworkStream input;
		private NetworkStream output;
		private TcpClient ftpskt;
		private System.IO.Stream ftpin;
		private System.IO.Stream ftpout;
		/// <summary>
		/// Text of the last failure, set on several failure paths; only the constructor resets it
		/// to empty.
		/// </summary>
		public string errmsg;
		private AlraviaServerInterface rsi;
		private int port;

		internal AlraviaTcpipDriver(AlraviaServerInterface thisrsi)
		{
			this.skt = null;
			this.errmsg = "";
			this.rsi = thisrsi;
		}

		/// <summary>
		/// Probes reachability by opening a TCP connection and closing it at once; any exception
		/// while connecting gives false, while errors on close are ignored.
		/// </summary>
		public static bool checkConnect(string nodename, int port)
		{
			TcpClient c;

			try
			{
				c = new TcpClient(nodename, port);
			}
			catch (Exception)
			{
				return false;
			}

			try
			{
				c.Close();
			}
			catch (Exception)
			{
			}

			return true;
		}

		/// <summary>
		/// Returns 1 once connected and -1 on failure. Handshake: connect to DB_RSIBASE, send the
		/// ASCII bytes of servername, then read up to 10 bytes of reply and parse them as a port
		/// number.
		/// </summary>
		public int open(string servername, string nodename, string username, string password)
		{
			byte[] buf = new byte[513];
			int rc;
			TcpClient skt1;

			try
			{
				skt1 = new TcpClient();
				skt1.Connect(nodename, DB_RSIBASE);
				skt = skt1;
			}
			catch (System.Exception e)
			{
				errmsg = e.ToString();
				return (-1);
			}

			try
			{
				output = skt.GetStream();
				input = skt.GetStream();
			}
			catch (Exception)
			{
				try
				{
					skt.Close();
				}
				catch (Exception)
				{
					errmsg = "The server dropped the connection";
				}
				return -1;
			}

			// Each char is cast to a byte, so only characters below 256 keep their value, and
			// servername must be shorter than 513 characters to fit buf.
			int i = 0;
			while (i < servername.Length)
			{
				buf[i] = (byte) servername[i];
				i++;
			}
			buf[servername.Length] = 0;
			try
			{
				output.Write(buf, 0, servername.Length);
				output.Flush();
			}
			catch (Exception)
			{
				try
				{
					skt.Close();
				}
				catch (Exception)
				{
					errmsg = "The server dropped the connection";
				}
				return -1;
			}

			try
			{
				// The reply is a decimal port number; buf[rc] = 0 below terminates it so atoi
				// stops there, e.g. a reply "8003" gives port 8003.
				rc = input.Read(buf, 0, 10);
			}
			catch (Exception)
			{
				try
				{
					skt.Close();
				}
				catch (Exception)
				{
					errmsg = "The server dropped the connection";
				}
				return -1;
			}

			if (rc <= 0)
			{
				errmsg = "The server dropped the connection";
				return -1;
			}

			buf[rc] = 0;
			port = atoi(buf);

			// A different port means the session continues elsewhere: the first socket is closed
			// and a new one opened to nodename on that port, replacing skt and both streams.
			if (port != DB_RSIBASE)
			{
				try
				{
					skt.Close();
				}
				catch (Exception)
				{
					errmsg = "The server dropped the connection";
					return -1;
				}

				TcpClient skt2;
				try
				{
					skt2 = new TcpClient();
					skt2.Connect(nodename, port);
					skt = skt2;
					skt.NoDelay = true;
				}
				catch (Exception)
				{
					errmsg = "The server dropped the connection";
					return -1;
				}

				try
				{
					output = skt.GetStream();
					input = skt.GetStream();
				}
				catch (Exception)
				{
					try
					{
						skt.Close();
					}
					catch (Exception)
					{
						errmsg = "The server dropped the connection";
					}

					return -1;
				}
			}

			try
			{
				skt.NoDelay = true;
			}
			catch (Exception)
			{
			}

			return 1;
		}

		public void close()
		{
			if (skt == null)
			{
				return;
			}
			try
			{
				skt.Close();
			}
			catch (Exception)
			{
			}

			skt = null;
		}

		/// <summary>
		/// Reads one packet into pkt: first exactly 8 header bytes, looping over partial reads,
		/// then rsi.getpkt_len gives the total length and the rest is read. Returns the byte count
		/// read, the value from a closed header read, or -1 on an exception or a length larger than
		/// maxsize or pkt.
		/// </summary>
		public int read(byte[] pkt, int maxsize)
		{
			int rc, msglen;
			rc = -1;
			int i = 8;
			int j = 0;
			while (j < 8)
			{
				try
				{
					rc = input.Read(pkt, j, i - j);
				}
				catch (System.IO.IOException)
				{
					errmsg = "Network read failure";
					return -1;
				}
				catch (System.Exception)
				{
					errmsg = "Network read failure";
					return -1;
				}

				if (rc <= 0)
				{
					return rc;
				}

				j += rc;
			}

			i = 8;
			msglen = rsi.getpkt_len(pkt);
			if (msglen > maxsize || msglen > pkt.Length)
			{
				errmsg = "Network read failure";
				return -1;
			}
			// Example: a header giving length 20 leaves 12 body bytes for offsets 8 to 19; if the
			// stream ends early the partial count is returned.
			while (i < msglen)
			{
				try
				{
					rc = input.Read(pkt, i, msglen - i);
				}
				catch (System.IO.IOException)
				{
					errmsg = "Network read failure";
					return -1;
				}
				catch (System.Exception)
				{
					errmsg = "Network read failure";
					return -1;
				}
				if (rc <= 0)
				{
					return i;
				}
				i += rc;
			}
			return i;
		}

		/// <summary>
		/// The number of bytes sent comes from the packet's own length field via rsi.getpkt_len,
		/// not from size; returns that length or -1 on a write error.
		/// </summary>
		public int write(byte[] pkt, int size)
		{
			int length = rsi.getpkt_len(pkt);
			try
			{
				output.Write(pkt, 0, length);
				output.Flush();
			}
			catch (Exception)
			{
				errmsg = "Network write failure";
				return -1;
			}

			return length;
		}

		/// <summary>
		/// Returns 0 only if an FTP server on nodename accepts the user name and password; the FTP
		/// session is closed on both outcomes.
		/// </summary>
		private int validate(string nodename, string username, string password)
		{
			if (ConnectFtpServerSocket(nodename) < 0)
			{
				return (-1);
			}

			if (!LoginFtpServer(username, password))
			{
				LogoutFtpServer();
				DisconnectFtpServerSocket();
				return (-1);
			}

			LogoutFtpServer();
			DisconnectFtpServerSocket();
			return (0);
		}

		private int ConnectFtpServerSocket(string hostname)
		{
			try
			{
				ftpskt = new TcpClient(hostname, IPPORT_FTP);
			}
			catch (Exception)
			{
				return -1;
			}

			try
			{
				ftpout = ftpskt.GetStream();
				ftpin = ftpskt.GetStream();
			}
			catch (Exception)
			{
				return -1;
			}

			return 0;
		}

		private void DisconnectFtpServerSocket()
		{
			try
			{
				ftpskt.Close();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sends USER then PASS, stopping at the first reply code of 400 or more; 999 from
		/// SendFtpServerCommand stands for a local send or read failure and also counts as
		/// rejection.
		/// </summary>
		private bool LoginFtpServer(string username, string password)
		{
			int code, j;
			string[] Commands = new string [2];

			Commands[0] = "USER " + username + "\r\n";
			Commands[1] = "PASS " + password + "\r\n";

			j = 0;
			do
			{
				code = SendFtpServerCommand(Commands[j++]);
			} while (j < 2 && code < 400);

			return code < 400;
		}

		/// <summary>
		/// Logout from FTP server
		/// </summary>
		private bool LogoutFtpServer()
		{
			int code;
			int j;
			string[] Commands = new string [1];

			Commands[0] = "QUIT\r\n";

			j = 0;
			do
			{
				code = SendFtpServerCommand(Commands[j++]);
			} while (j < 1 && code < 400);

			return code < 400;
		}

		/// <summary>
		/// Reads the reply in 1024-byte chunks and returns its three-digit code. A fourth byte of
		/// '-' marks a multi-line reply, so further chunks are read over the buffer until one
		/// arrives whose fourth byte is not '-'. A failed or empty read gives 999.
		/// </summary>
		private int ReadFtpServerReply()
		{
			byte[] ReadBuff = new byte [1024];
			int rc;
			int i, j, k;
			bool continuationLine = true;
			while (continuationLine)
			{
				try
				{
					rc = ftpin.Read(ReadBuff, 0, 1024);
				}
				catch (Exception)
				{
					return 999;
				}

				if (rc <= 0)
				{
					return 999;
				}

				ReadBuff[rc] = 0;

				bool isReadPending = true;
				while (isReadPending)
				{
					continuationLine = false;
					isReadPending = false;
					if (ReadBuff[3] == '-')
					{
						for (i = 0; i < (rc + 1); i++)
						{
							if (i == rc)
							{
								isReadPending = false;
								continuationLine = true;
								break;
							}
							if (ReadBuff[i] == '\r')
							{
								k = 0;
								for (j = i; j <= rc; j++)
								{
									ReadBuff[k++] = ReadBuff[j];
								}
							}
						}
					}
				}
			}

			return GetReplyCode(ReadBuff);
		}

		private int SendFtpServerCommand(string Command)
		{
			try
			{
				// Command.Length is the byte count written, so commands are expected to convert to
				// one byte per character.
				ftpout.Write(AlraviaSupportClass.ToByteArray(Command), 0, Command.Length);
				ftpout.Flush();
			}
			catch (Exception)
			{
				return 999;
			}

			return ReadFtpServerReply();
		}

		/// <summary>
		/// Writes a zero at index 3 so atoi parses only the first three digits, e.g. "230 Login"
		/// gives 230, then restores the byte.
		/// </summary>
		private int GetReplyCode(byte[] lpszServerReply)
		{
			int ret;

			byte saved = lpszServerReply[3];
			lpszServerReply[3] = 0;
			ret = atoi(lpszServerReply);
			lpszServerReply[3] = saved;

			return ret;

		}

		/// <summary>
		/// Int32.Parse throws on text that is not an integer, so callers get an exception rather
		/// than 0.
		/// </summary>
		public static int atoi(string buf)
		{
			return System.Int32.Parse(buf);
		}

		public static int atoi(sbyte[] buf)
		{
			return atoi(AlraviaSupportClass.ConvertToString(buf, 0, 0, strlen(buf)));
		}

		public static int atoi(byte[] buf)
		{
			return atoi(AlraviaSupportClass.ConvertToString(buf, 0, 0, strlen(buf)));
		}

		/// <summary>
		/// Counts bytes up to the first zero; the array must contain a zero, otherwise indexing
		/// runs past the end and throws.
		/// </summary>
		private static int strlen(sbyte[] buf)
		{
			int i = 0;
			while (buf[i] != 0)
			{
				i++;
			}
			return i;
		}
		private static int strlen(byte[] buf)
		{
			int i = 0;
			while (buf[i] != 0)
			{
				i++;
			}
			return i;
		}
	}
}
