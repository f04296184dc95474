using System;
using System.IO;

namespace WSOffice
{
	/// <summary>
	/// The add-in's log file, wsoutlook.log in the user's application-data folder.
	/// </summary>
	public class WSErrLog
	{
		private static readonly object gate = new object();

		public static string MyAppsLogFilePathAndName
		{
			get
			{
				string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WinSearch");
				Directory.CreateDirectory(dir);
				return Path.Combine(dir, "wsoutlook.log");
			}
		}

		public static void ExceptionHandler(Exception ex)
		{
			WriteMsgToLogFile("Exception: " + ex.GetType().Name + ": " + ex.Message + "\r\n" + ex.StackTrace, true, true);
		}

		public static void WriteMsgToLogFile(string msg)
		{
			WriteMsgToLogFile(msg, true, true);
		}

		/// <summary>Appends msg to the log, after the date and time when bDateTime, and ends the line when bNewLine.</summary>
		public static void WriteMsgToLogFile(string msg, bool bDateTime, bool bNewLine)
		{
			try
			{
				lock (gate)
				{
					File.AppendAllText(MyAppsLogFilePathAndName, (bDateTime ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " : "")
						+ msg + (bNewLine ? Environment.NewLine : ""));
				}
			}
			catch (IOException)
			{
			}
		}

		public static void WriteStartupMsgToLogFile(string msg)
		{
			WriteMsgToLogFile("Startup: " + msg, true, true);
		}
	}
}
