// Does Outlook's part for the add-in: OutlookHost.exe --store FILE [--version N]
using System;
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
			app.ActiveExplorer().Display();
			app.Quit();
			return 0;
		}
	}
}
