// SQL Server stand-in: SqlServerStandIn.exe --port N --db FILE [--schema FILE] [--exec FILE] [--logins FILE]
// listens on 127.0.0.1 only; a missing database file is created from db/schema.sql.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 1433;
			string dbPath = null, exec = null;
			string here = AppDomain.CurrentDomain.BaseDirectory;
			string schema = FindUp(here, Path.Combine("db", "schema.sql"));
			string loginsPath = Path.Combine(here, "logins.txt");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--db": dbPath = args[i + 1]; break;
					case "--schema": schema = args[i + 1]; break;
					case "--exec": exec = args[i + 1]; break;
					case "--logins": loginsPath = args[i + 1]; break;
				}
			}
			if (dbPath == null)
			{
				Console.Error.WriteLine("usage: SqlServerStandIn.exe --port N --db FILE [--schema FILE] [--exec FILE] [--logins FILE]");
				return 2;
			}
			Database db = new Database(dbPath, schema);
			if (exec != null)
			{
				db.ExecuteFile(exec);
				Console.WriteLine("Ran " + exec);
				return 0;
			}
			Dictionary<string, string> logins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string line in File.ReadAllLines(loginsPath))
			{
				string[] w = line.Trim().Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 2 && !w[0].StartsWith("#"))
					logins[w[0]] = w[1].Trim();
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				// Every client gets its own thread, but Database.Execute holds one lock, so
				// batches from all connections run one at a time on a single SQLite connection,
				// whereas SQL Server runs sessions concurrently.
				new Thread(() =>
				{
					try
					{
						using (client)
							new TdsConnection(client.GetStream(), db, logins).Run();
					}
					catch (Exception e)
					{
						Console.Error.WriteLine(e.Message);
					}
				}) { IsBackground = true }.Start();
			}
		}

		private static string FindUp(string dir, string relative)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, relative)))
					return Path.Combine(d.FullName, relative);
			return relative;
		}
	}
}
