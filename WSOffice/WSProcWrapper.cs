using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WSOffice
{
	/// <summary>The library's window helpers: the progress window, the About box, the main program's directory.</summary>
	public partial class WSProcWrapper
	{
		private static ProgressForm progress;
		private static int activations;

		/// <summary>The active window of this program, or zero.</summary>
		public static IntPtr GetApplicationWindowHandle()
		{
			Form f = Form.ActiveForm;
			return f != null ? f.Handle : IntPtr.Zero;
		}

		/// <summary>Opens the progress window with one bar, or two when bars is 2.</summary>
		public static void InitProgressCtrl(IntPtr hWnd, int bars, string title)
		{
			CloseProgressCtrl();
			progress = new ProgressForm(title, bars == 2);
			progress.Show();
			Application.DoEvents();
		}

		public static void SetProgressTotalBar1(int total, string text) { SetTotal(0, total, text); }
		public static void SetProgressTotalBar2(int total, string text) { SetTotal(1, total, text); }

		/// <summary>Steps the bar; negative once Cancel has been pressed.</summary>
		public static int StepProgressBar1(string text) { return Step(0, text); }
		public static int StepProgressBar2(string text) { return Step(1, text); }

		public static void CloseProgressCtrl()
		{
			if (progress != null && !progress.IsDisposed)
				progress.Close();
			progress = null;
		}

		private static void SetTotal(int bar, int total, string text)
		{
			if (progress == null)
				return;
			progress.Bars[bar].Maximum = Math.Max(1, total);
			progress.Bars[bar].Value = 0;
			progress.Labels[bar].Text = text;
			Application.DoEvents();
		}

		private static int Step(int bar, string text)
		{
			if (progress == null)
				return 0;
			ProgressBar b = progress.Bars[bar];
			b.Value = Math.Min(b.Maximum, b.Value + 1);
			progress.Labels[bar].Text = text;
			Application.DoEvents();
			return progress.Cancelled ? -1 : b.Value;
		}

		/// <summary>The about box; text is written as for a label, where a doubled ampersand stands for one.</summary>
		public static void WSAboutBox(IntPtr hWnd, string title, string text)
		{
			MessageBox.Show(text.Replace("&&", "&"), title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>The main program's directory from HKCU\Software\Fabrikam Labs\WinSearch (value WnsrchDir), at most capacity characters.</summary>
		public static int GetWnsrchDirFromRegistry(StringBuilder path, int capacity)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Fabrikam Labs\WinSearch");
			string dir = key == null ? null : key.GetValue("WnsrchDir") as string;
			path.Length = 0;
			if (dir != null && dir.Length < capacity)
				path.Append(dir);
			return path.Length;
		}

		/// <summary>The run defaults of a document import: keywords processed, not primary, no record yet.</summary>
		public static void GetWinRunDefaults(ref ImpDoc impdoc)
		{
			impdoc.nEntID = 0;
			impdoc.EntType = "$PER$";
			impdoc.nProcessKW = 1;
			impdoc.nIsPrimary = 0;
			impdoc.nReplicID = 0;
		}

		/// <summary>Themed dialogs: WinForms' visual styles stand for the activation context.</summary>
		public static void InitActivationContexts(ref int context)
		{
			if (context < 0)
			{
				Application.EnableVisualStyles();
				context = 1;
			}
		}

		public static void WSActivateActCtx(int context, ref int cookie)
		{
			cookie = context > 0 ? ++activations : 0;
		}

		public static void WSDeactivateActCtx(int context, int cookie)
		{
			if (cookie > 0 && cookie == activations)
				activations--;
		}

		private class ProgressForm : Form
		{
			internal ProgressBar[] Bars;
			internal Label[] Labels;
			internal bool Cancelled;

			internal ProgressForm(string title, bool two)
			{
				Text = title;
				FormBorderStyle = FormBorderStyle.FixedDialog;
				StartPosition = FormStartPosition.CenterScreen;
				ControlBox = false;
				int n = two ? 2 : 1;
				Bars = new ProgressBar[n];
				Labels = new Label[n];
				for (int i = 0; i < n; i++)
				{
					Labels[i] = new Label { Left = 10, Top = 10 + i * 55, Width = 380 };
					Bars[i] = new ProgressBar { Left = 10, Top = 30 + i * 55, Width = 380, Height = 18 };
					Controls.Add(Labels[i]);
					Controls.Add(Bars[i]);
				}
				Button cancel = new Button { Text = "Cancel", Left = 315, Top = 15 + n * 55, Width = 75 };
				cancel.Click += delegate { Cancelled = true; cancel.Enabled = false; };
				Controls.Add(cancel);
				ClientSize = new Size(400, 50 + n * 55);
			}
		}
	}
}
