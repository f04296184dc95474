// Does Outlook's part for the add-in: OutlookHost.exe --store FILE [--version N]
// Opens the store, loads the add-in PrineVio.Connect as Outlook does, and runs the explorer.
using System;
using Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			string store = null;
			int version = 11;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--store")
					store = args[i + 1];
				else if (args[i] == "--version")
					version = int.Parse(args[i + 1]);
			}
			if (store == null)
			{
				Console.Error.WriteLine("usage: OutlookHost.exe --store FILE [--version N]");
				return 2;
			}
			System.Windows.Forms.Application.EnableVisualStyles();
			Outlook.Application app = new Outlook.Application(store, version);
			IDTExtensibility2 addin = (IDTExtensibility2)Activator.CreateInstance(Type.GetType("PrineVio.Connect, PrineVio", true));
			Array custom = new object[0];
			addin.OnConnection(app, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
			addin.OnStartupComplete(ref custom);
			app.ActiveExplorer().Display();
			addin.OnBeginShutdown(ref custom);
			addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			app.Quit();
			return 0;
		}
	}
}
