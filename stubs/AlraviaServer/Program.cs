// Stand-in for the Alravia database server: the command line that starts it.
using System;
using System.IO;

namespace Alravia.Stubs
{
	public static class Program
	{
		/// <summary>
		/// AlraviaServer.exe DATAFOLDER USER PASSWORD — listens on 127.0.0.1:8001 until the
		/// shutdown command or Ctrl-C.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.Error.WriteLine("usage: AlraviaServer.exe DATAFOLDER USER PASSWORD");
				return 2;
			}
			AlraviaServer server = new AlraviaServer(args[0], args[1], args[2]);
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
			{
				e.Cancel = true;
				server.Stop();
			};
			server.Start();
			Console.WriteLine("Alravia server stand-in listening on 127.0.0.1:" + AlraviaServer.PORT + ", data in " + Path.GetFullPath(args[0]));
			server.WaitForStop();
			return 0;
		}
	}
}
