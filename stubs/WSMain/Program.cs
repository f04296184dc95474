// Stand-in for the main program wsmain.exe: a small window that lists each request the add-in
// sends (open a Persons record, a search, a new activity, a record changed). Requests are lines
// of text on a TCP port of 127.0.0.1: the registry value WSMainPort under
// HKCU\Software\Fabrikam Labs\WinSearch, 5077 when it is not set.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WSMainStandIn
{
	public static class Program
	{
		public const string RegistryKey = @"Software\Fabrikam Labs\WinSearch";

		public static int Port
		{
			get
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKey);
				return key == null ? 5077 : Convert.ToInt32(key.GetValue("WSMainPort", 5077));
			}
		}

		[STAThread]
		public static void Main()
		{
			Form window = new Form { Text = "WinSearch (stand-in)", Size = new Size(640, 360) };
			ListBox requests = new ListBox { Dock = DockStyle.Fill };
			window.Controls.Add(requests);
			window.Controls.Add(new Label { Dock = DockStyle.Top, Text = "Requests from the Outlook Add-In:" });
			Serve(Port, line => window.BeginInvoke((Action)(() => requests.Items.Add(DateTime.Now.ToString("T") + "  " + line))));
			Application.Run(window);
		}

		/// <summary>Listens on 127.0.0.1:port and hands each request line to onRequest; answers "OK".</summary>
		public static TcpListener Serve(int port, Action<string> onRequest)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient client;
					try { client = listener.AcceptTcpClient(); }
					catch (SocketException) { return; }
					using (client)
					using (StreamReader reader = new StreamReader(client.GetStream()))
					using (StreamWriter writer = new StreamWriter(client.GetStream()))
					{
						string line = reader.ReadLine();
						if (line != null && line.Length > 0)
							onRequest(line);
						writer.WriteLine("OK");
					}
				}
			}) { IsBackground = true }.Start();
			return listener;
		}
	}
}
