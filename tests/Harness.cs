using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

// The add-in keeps its state in statics, as in Outlook where one copy runs: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PrineVio.Tests
{
	/// <summary>
	/// Runs the add-in as the host does: a SQL Server stand-in on a free port with a fresh
	/// database, the Outlook stand-in over a temporary store, Connect loaded as an add-in, and
	/// the dialogs answered from a timer on the one UI thread all tests share.
	/// </summary>
	public class Harness : IDisposable
	{
		private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		private static readonly Thread ui;

		static Harness()
		{
			ui = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); }) { IsBackground = true };
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
		}

		public string Dir = Path.Combine(Path.GetTempPath(), "prinevio-test-" + Guid.NewGuid().ToString("N"));
		public int Port;
		public Outlook.Application App;
		public IDTExtensibility2 AddIn;
		/// <summary>Answers the next dialogs: each gets the open form and returns true once it handled it.</summary>
		public Queue<Func<Form, bool>> Answers = new Queue<Func<Form, bool>>();
		/// <summary>The text of every message box shown.</summary>
		public List<string> Messages = new List<string>();

		/// <summary>The requests the main program's stand-in received.</summary>
		public List<string> MainRequests = new List<string>();

		public Harness(string rowsSql = null, int version = 11, bool login = true, Action<RegistryKey> settings = null)
		{
			Directory.CreateDirectory(Dir);
			string db = Path.Combine(Dir, "winsearch.db");
			if (rowsSql != null)
			{
				File.WriteAllText(Path.Combine(Dir, "rows.sql"), rowsSql);
				SqlServerStandIn.Program.Main(new[] { "--db", db, "--exec", Path.Combine(Dir, "rows.sql") });
			}
			Port = FreePort();
			new Thread(() => SqlServerStandIn.Program.Main(new[] { "--port", Port.ToString(), "--db", db })) { IsBackground = true }.Start();
			for (int i = 0; i < 50 && !Listening(); i++)
				Thread.Sleep(100);

			Clear(Registry.CurrentUser.CreateSubKey(@"Software\Fabrikam Labs"));
			Registry.CurrentUser.CreateSubKey(WSOffice.WSLoginInfo.RegistryKey).SetValue("Server", "127.0.0.1," + Port);
			WSOffice.WSLoginInfo.Logout();
			// A new Outlook process: the add-in has not looked up its activity codes yet.
			Connect.AAKActCodeEmailRcvd = Connect.AAKActCodeEmailSent = null;
			if (settings != null)
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Fabrikam Labs\WinSearch"))
				{
					settings(key);
					key.Flush();
				}
			Answers.Enqueue(login ? Login("wsuser", "wspass") : Press("WinSearch Login", "Cancel"));
			Run(() =>
			{
				App = new Outlook.Application(Path.Combine(Dir, "store.xml"), version);
				AddIn = (IDTExtensibility2)Activator.CreateInstance(Type.GetType("PrineVio.Connect, PrineVio", true));
				Array custom = new object[0];
				AddIn.OnConnection(App, ext_ConnectMode.ext_cm_Startup, AddIn, ref custom);
				AddIn.OnStartupComplete(ref custom);
				SqlData.ImpDocsInfo.ResetImpDocsDir();
			});
		}

		/// <summary>The rows of the query on the session's database, each as its values joined by "|".</summary>
		public List<string> Rows(string sql)
		{
			List<string> rows = new List<string>();
			using (SqlDataReader r = WSOffice.SqlHelper.ExecuteReader(WSOffice.WSLoginInfo.SessionConnectionString, sql))
				while (r.Read())
					rows.Add(string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i => Convert.ToString(r.GetValue(i)))));
			return rows;
		}

		/// <summary>Removes every value below the key (Mono's registry keeps deleted keys in use, so the keys stay).</summary>
		private static void Clear(RegistryKey key)
		{
			foreach (string name in key.GetValueNames())
				key.DeleteValue(name);
			foreach (string sub in key.GetSubKeyNames())
				using (RegistryKey child = key.OpenSubKey(sub, true))
					Clear(child);
			key.Flush();
		}

		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>Runs the main program's stand-in in this process on a free port, recording its requests.</summary>
		public void StartMainProgram()
		{
			int port = FreePort();
			Registry.CurrentUser.CreateSubKey(@"Software\Fabrikam Labs\WinSearch").SetValue("WSMainPort", port);
			WSMainStandIn.Program.Serve(port, line => { lock (MainRequests) MainRequests.Add(line); });
		}

		/// <summary>A mail from that sender in the Inbox, selected in the explorer.</summary>
		public Outlook.MailItem SelectNewMail(string from, string subject, string attachment = null)
		{
			Outlook.MailItem m = null;
			Run(() =>
			{
				m = (Outlook.MailItem)Folder(Outlook.OlDefaultFolders.olFolderInbox).Items.Add();
				m.SenderEmailAddress = from;
				m.SenderName = from.Contains("<") ? from.Substring(0, from.IndexOf('<')).Trim() : from;
				m.SenderEmailType = "SMTP";
				m.Subject = subject;
				m.ReceivedTime = DateTime.Now;
				if (attachment != null)
					m.Attachments.Add(attachment);
				m.Save();
				if (App.ActiveExplorer().CurrentFolder != Folder(Outlook.OlDefaultFolders.olFolderInbox))
					App.ActiveExplorer().CurrentFolder = Folder(Outlook.OlDefaultFolders.olFolderInbox);
				App.ActiveExplorer().AddToSelection(m);
			});
			return m;
		}

		private bool Listening()
		{
			try
			{
				using (TcpClient c = new TcpClient())
				{
					c.Connect(IPAddress.Loopback, Port);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}

		/// <summary>Runs the action on the UI thread with the dialog timer going; rethrows what it throws.</summary>
		public void Run(Action action)
		{
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				queue.Add(() =>
				{
					System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
					timer.Tick += delegate { Answer(); };
					timer.Start();
					try { action(); }
					catch (Exception e) { error = e; }
					finally { timer.Stop(); timer.Dispose(); done.Set(); }
				});
				if (!done.WaitOne(TimeSpan.FromSeconds(40)))
				{
					// Close what is left open, so that the next test finds the UI thread free.
					abandon = true;
					done.WaitOne(TimeSpan.FromSeconds(10));
					abandon = false;
					throw new TimeoutException("The UI action did not finish; open forms: " +
						string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Text)) + "; answers left: " + Answers.Count +
						"; messages: " + string.Join(" | ", Messages));
				}
			}
			if (error != null)
				throw new Exception("UI action failed", error);
		}

		private bool answering;
		private volatile bool abandon;

		private void Answer()
		{
			if (abandon)
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
					f.Close();
			if (answering)
				return;
			answering = true;
			try
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (!f.Visible)
						continue;
					string text = MessageText(f);
					if (text != null && !"seen".Equals(f.Tag))
					{
						f.Tag = "seen";
						Messages.Add(text);
					}
					if (Answers.Count > 0 && Answers.Peek()(f))
					{
						Answers.Dequeue();
						return;
					}
				}
			}
			finally
			{
				answering = false;
			}
		}

		/// <summary>The text of a message box, null for any other form.</summary>
		public static string MessageText(Form f)
		{
			FieldInfo field = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return field == null ? null : (string)field.GetValue(f);
		}

		/// <summary>Presses the button of that text in a message box or dialog whose text or title contains what.</summary>
		public static Func<Form, bool> Press(string what, string button)
		{
			return f =>
			{
				string text = MessageText(f) ?? "";
				if (!text.Contains(what) && !f.Text.Contains(what))
					return false;
				Button b = Buttons(f).FirstOrDefault(x => x.Text.Replace("&", "") == button);
				if (b == null)
					return false;
				Push(b);
				return true;
			};
		}

		/// <summary>Clicks the button once the timer's tick is over, so a dialog it opens gets its own answers.</summary>
		public static void Push(Button b)
		{
			b.BeginInvoke((Action)(() => b.PerformClick()));
		}

		public static void Push(Control parent, string button)
		{
			Push(Buttons(parent).First(b => b.Text.Replace("&", "") == button));
		}

		public static Func<Form, bool> Login(string user, string password)
		{
			return f =>
			{
				if (f.Text != "WinSearch Login")
					return false;
				TextBox[] boxes = f.Controls.OfType<TextBox>().ToArray();
				boxes[2].Text = user;
				boxes[3].Text = password;
				Push((Button)f.AcceptButton);
				return true;
			};
		}

		public static IEnumerable<Button> Buttons(Control c)
		{
			foreach (Control child in c.Controls)
			{
				if (child is Button)
					yield return (Button)child;
				foreach (Button b in Buttons(child))
					yield return b;
			}
		}

		public static IEnumerable<T> ControlsOf<T>(Control c) where T : Control
		{
			foreach (Control child in c.Controls)
			{
				if (child is T)
					yield return (T)child;
				foreach (T t in ControlsOf<T>(child))
					yield return t;
			}
		}

		/// <summary>Presses Cancel in the progress window of that title at the first message after it opens.</summary>
		public static void CancelProgress(string title)
		{
			Application.AddMessageFilter(new ProgressCanceller { Title = title });
		}

		private class ProgressCanceller : IMessageFilter
		{
			public string Title;

			public bool PreFilterMessage(ref Message m)
			{
				Form progress = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "ProgressForm" && f.Text == Title);
				if (progress != null)
				{
					Application.RemoveMessageFilter(this);
					Buttons(progress).Single().PerformClick();
				}
				return false;
			}
		}

		/// <summary>Executes the add-in's button with that caption, as a click in the explorer does.</summary>
		public void Click(string caption)
		{
			CommandBarButton button = Find(App.ActiveExplorer().CommandBars.Cast<CommandBar>().SelectMany(b => b.Controls.Cast<CommandBarControl>()), caption);
			if (button == null)
				throw new ArgumentException("No button " + caption);
			Run(() => button.Execute());
		}

		public static CommandBarButton Find(IEnumerable<CommandBarControl> controls, string caption)
		{
			foreach (CommandBarControl c in controls)
			{
				if (c is CommandBarButton && c.Caption == caption)
					return (CommandBarButton)c;
				if (c is CommandBarPopup)
				{
					CommandBarButton b = Find(((CommandBarPopup)c).Controls.Cast<CommandBarControl>(), caption);
					if (b != null)
						return b;
				}
			}
			return null;
		}

		/// <summary>Runs Synchronize, confirms it and closes its summary, which must contain that text.</summary>
		public void Synchronize(string summary = "Processing Completed Successfully")
		{
			Answers.Enqueue(Press("Confirm:  Synchronize Calendar", "OK"));
			Answers.Enqueue(Press(summary, "OK"));
			Click(OfficeUI.sSynchronizeCaption);
			Xunit.Assert.Empty(Answers);
		}

		public Outlook.MAPIFolder Folder(Outlook.OlDefaultFolders which)
		{
			return App.Session.GetDefaultFolder(which);
		}

		/// <summary>Closes the explorer as the user does, which shuts the add-in down.</summary>
		public void Dispose()
		{
			Run(() =>
			{
				App.ActiveExplorer()?.Close();
				Array custom = new object[0];
				AddIn.OnBeginShutdown(ref custom);
				AddIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
				App.Quit();
			});
		}
	}
}
