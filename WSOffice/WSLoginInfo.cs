using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WSOffice
{
	/// <summary>
	/// A login to the main program's database: server, database, user name and password. The
	/// session's login is held once made, so later callers reuse it. The server (address,port) and
	/// database are settings under HKCU\Software\Fabrikam Labs\WinSearch\Login, shown in the login dialog.
	/// </summary>
	public class WSLoginInfo : ICloneable
	{
		public const string RegistryKey = @"Software\Fabrikam Labs\WinSearch\Login";
		private static WSLoginInfo session;

		public string Server;
		public string DatabaseName;
		public string UserName;
		private string password;
		/// <summary>The main program's port on 127.0.0.1: WSMainPort under HKCU\Software\Fabrikam Labs\WinSearch, 5077 when not set.</summary>
		public static int WSMainPort
		{
			get
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Fabrikam Labs\WinSearch");
				return key == null ? 5077 : Convert.ToInt32(key.GetValue("WSMainPort", 5077));
			}
		}

		/// <summary>
		/// Non-zero while the main program runs: it answers on 127.0.0.1 at the port of the
		/// registry value WSMainPort under HKCU\Software\Fabrikam Labs\WinSearch (5077 when not set).
		/// </summary>
		public int hWndWSMain
		{
			get
			{
				try
				{
					using (System.Net.Sockets.TcpClient c = new System.Net.Sockets.TcpClient())
					{
						c.Connect(System.Net.IPAddress.Loopback, WSMainPort);
						return 1;
					}
				}
				catch (System.Net.Sockets.SocketException)
				{
					return 0;
				}
			}
		}

		/// <summary>The connection string of the session's login ("" when there is none).</summary>
		public static string SessionConnectionString { get { return session == null ? "" : session.ToString(); } }

		/// <summary>Takes the login already held for this session; false when there is none.</summary>
		public bool InitializeFromWSSecDLL()
		{
			if (session == null)
				return false;
			CopyFrom(session);
			return true;
		}

		/// <summary>
		/// Reuses the session's login, or when bAsk shows the login dialog and tries the login by
		/// opening a connection until it succeeds or the user cancels.
		/// </summary>
		public bool GetOrPerformWSLogin(bool bAsk)
		{
			if (InitializeFromWSSecDLL())
				return true;
			if (!bAsk)
				return false;
			RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey);
			Server = Convert.ToString(key.GetValue("Server", "127.0.0.1,1433"));
			DatabaseName = Convert.ToString(key.GetValue("Database", "WinSearch"));
			UserName = Convert.ToString(key.GetValue("UserName", ""));
			while (true)
			{
				using (LoginForm f = new LoginForm(this))
				{
					if (f.ShowDialog() != DialogResult.OK)
					{
						UserName = null;
						return false;
					}
				}
				try
				{
					using (SqlConnection cn = new SqlConnection(ToString()))
						cn.Open();
					key.SetValue("Server", Server);
					key.SetValue("Database", DatabaseName);
					key.SetValue("UserName", UserName);
					session = (WSLoginInfo)Clone();
					return true;
				}
				catch (SqlException ex)
				{
					WSErrLog.WriteMsgToLogFile("Login failed: " + ex.Message);
					if (MessageBox.Show("Unable to log in to " + DatabaseName + " on " + Server + ":\n\n" + ex.Message,
						"WinSearch", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) != DialogResult.Retry)
					{
						UserName = null;
						return false;
					}
				}
			}
		}

		/// <summary>Forgets the session's login.</summary>
		public static void Logout() { session = null; }

		public void DisplayLoginDataMsgBox()
		{
			string text = UserName == null ? "Not logged in." :
				"Server:\t\t" + Server + "\nDatabase:\t" + DatabaseName + "\nUser:\t\t" + UserName;
			MessageBox.Show(text, "WinSearch Login Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public object Clone() { return MemberwiseClone(); }

		private void CopyFrom(WSLoginInfo other)
		{
			Server = other.Server;
			DatabaseName = other.DatabaseName;
			UserName = other.UserName;
			password = other.password;
		}

		/// <summary>The SqlClient connection string; empty while not logged in.</summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(UserName))
				return "";
			SqlConnectionStringBuilder b = new SqlConnectionStringBuilder();
			b.DataSource = Server;
			b.InitialCatalog = DatabaseName;
			b.UserID = UserName;
			b.Password = password ?? "";
			b.ConnectTimeout = 10;
			return b.ConnectionString;
		}

		private class LoginForm : Form
		{
			private WSLoginInfo info;
			private TextBox server = new TextBox(), database = new TextBox(), user = new TextBox(), pass = new TextBox();

			internal LoginForm(WSLoginInfo info)
			{
				this.info = info;
				Text = "WinSearch Login";
				ClientSize = new Size(340, 175);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				StartPosition = FormStartPosition.CenterScreen;
				MaximizeBox = MinimizeBox = false;
				string[] labels = { "Server:", "Database:", "User name:", "Password:" };
				TextBox[] boxes = { server, database, user, pass };
				for (int i = 0; i < boxes.Length; i++)
				{
					Controls.Add(new Label { Text = labels[i], Left = 10, Top = 14 + i * 30, Width = 90 });
					boxes[i].SetBounds(105, 10 + i * 30, 220, 22);
					Controls.Add(boxes[i]);
				}
				pass.UseSystemPasswordChar = true;
				server.Text = info.Server;
				database.Text = info.DatabaseName;
				user.Text = info.UserName;
				Button ok = new Button { Text = "OK", Left = 165, Top = 135, Width = 75, DialogResult = DialogResult.OK };
				Button cancel = new Button { Text = "Cancel", Left = 250, Top = 135, Width = 75, DialogResult = DialogResult.Cancel };
				Controls.Add(ok);
				Controls.Add(cancel);
				AcceptButton = ok;
				CancelButton = cancel;
				Shown += delegate { (user.Text.Length == 0 ? user : pass).Focus(); };
				FormClosing += delegate
				{
					if (DialogResult != DialogResult.OK)
						return;
					info.Server = server.Text.Trim();
					info.DatabaseName = database.Text.Trim();
					info.UserName = user.Text.Trim();
					info.password = pass.Text;
				};
			}
		}
	}
}
