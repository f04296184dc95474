/*
 * Covers start-up and the informational commands: login at start, building the menu, the processed
 * folder, settings saved at shutdown, login info, About, the unsupported-version message and the
 * Options dialogs. Each test starts a Harness, queues answers for the dialogs a menu click will
 * show, and checks h.Messages or the registry. Settings written at shutdown are read back after
 * the harness is disposed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace PrineVio.Tests
{
	public class StartupTests
	{
		[Fact]
		public void StartLogsInBuildsTheMenuAndShutdownSavesTheSettings()
		{
			using (Harness h = new Harness())
			{
				Assert.Equal("wsuser", SqlData.WSParseLoginInfo.UserName);
				// Finding the purge command shows that the menu was built on the explorer's menu
				// bar.
				Assert.NotNull(Harness.Find(h.App.ActiveExplorer().CommandBars.ActiveMenuBar.Controls.Cast<CommandBarControl>(), OfficeUI.sPurgeContactsCaption));
				Outlook.MAPIFolder mailbox = (Outlook.MAPIFolder)h.Folder(Outlook.OlDefaultFolders.olFolderInbox).Parent;
				// The processed folder is created beside the Inbox, under its parent mailbox.
				Assert.NotNull(mailbox.Folders[OfficeUI.sProcessedFolderName]);
			}
			// Read after the harness is disposed, so the value must have been written at shutdown.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Fabrikam Labs\WinSearch\PrineVio");
			Assert.NotNull(key.GetValue("DisposeProcessed"));
		}

		[Fact]
		public void StartWithoutAnsweringTheLoginLeavesTheAddInLoggedOut()
		{
			// With login turned off, the login info command reports not being logged in.
			using (Harness h = new Harness(login: false))
			{
				h.Answers.Enqueue(Harness.Press("Not logged in.", "OK"));
				h.Click(OfficeUI.sLoginInfoCaption);
				Assert.Contains("Not logged in.", h.Messages);
			}
		}

		[Fact]
		public void LoginInfoShowsTheSessionLogin()
		{
			using (Harness h = new Harness())
			{
				h.Answers.Enqueue(Harness.Press("wsuser", "OK"));
				h.Click(OfficeUI.sLoginInfoCaption);
				// The server is shown as the address, a comma and the port, the SQL Server form
				// for a non-default port.
				Assert.Contains(h.Messages, m => m.Contains("127.0.0.1," + h.Port) && m.Contains("WinSearch") && m.Contains("wsuser"));
			}
		}

		[Fact]
		public void AboutShowsTheProductAndVersion()
		{
			using (Harness h = new Harness())
			{
				h.Answers.Enqueue(Harness.Press("Version " + Connect.PrineVioVersion, "OK"));
				h.Click(OfficeUI.sAboutCaption);
				Assert.Empty(h.Answers);
				// Only one message is shown, and its first line ends in CRLF.
				Assert.StartsWith("WinSearch & WSOutlook Add-In\r\n", h.Messages.Single());
			}
		}

		[Fact]
		public void OlderOutlookSaysTheNewerCommandsAreNotSupported()
		{
			// The harness reports Outlook version 10, which is older than the export command
			// needs.
			using (Harness h = new Harness(version: 10))
			{
				h.Answers.Enqueue(Harness.Press("not supported", "OK"));
				h.Click(OfficeUI.sExportContactsCaption);
				Assert.Contains(h.Messages, m => m.Contains("not supported by your current version"));
			}
		}

		[Fact]
		public void OptionsSavesAMonitoredFolderAndItsDefaults()
		{
			// A stored flag colour that the list does not offer is kept.
			using (Harness h = new Harness(settings: key => key.CreateSubKey("PrineVio").SetValue("MultipleFlagColor", "None")))
			{
				// Cancel drops an edit of the standard defaults.
				h.Answers.Enqueue(Harness.Press("Processing Options", "Inbox  Contact Defaults"));
				// The Inbox defaults button opens FolderDefaults, where the second combo box is
				// set and accepted; Cancel on the options window afterwards drops that edit, so
				// the standard type stays <None>.
				h.Answers.Enqueue(f =>
				{
					if (!(f is FolderDefaults))
						return false;
					Harness.ControlsOf<ComboBox>(f).ElementAt(1).Text = "Temp";
					Harness.Push(f, "OK");
					return true;
				});
				h.Answers.Enqueue(Harness.Press("Processing Options", "Cancel"));
				h.Click(OfficeUI.sOptionsCaption);
				Assert.Empty(h.Answers);
				Assert.Equal("<None>", RegData.StandardDataDefaults.Type);

				h.Answers.Enqueue(Harness.Press("Processing Options", "Select/Add Folder"));
				// The picked Inbox is added as a monitored folder; its options then set the type
				// to Temp and tick the first check box, which is read back as AutoProcess.
				h.Answers.Enqueue(f =>
				{
					if (f.Text != "Select Folder")
						return false;
					TreeView tree = Harness.ControlsOf<TreeView>(f).First();
					tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Inbox");
					Harness.Push(f, "OK");
					return true;
				});
				h.Answers.Enqueue(Harness.Press("Processing Options", "Folder Options"));
				h.Answers.Enqueue(f =>
				{
					if (!(f is FolderDefaults))
						return false;
					Harness.ControlsOf<ComboBox>(f).ElementAt(1).Text = "Temp";
					Harness.ControlsOf<CheckBox>(f).First().Checked = true;
					Harness.Push(f, "OK");
					return true;
				});
				h.Answers.Enqueue(Harness.Press("Processing Options", "OK"));
				h.Click(OfficeUI.sOptionsCaption);
				Assert.Empty(h.Answers);
			}
			// The in-memory list is replaced by an empty one of the same length and reloaded from
			// the registry, so the asserts see only what was saved.
			RegData.WSFolderDataDefaults = new FolderDataDefaults[RegData.WSFolderDataDefaults.Length];
			RegData.InitRegistryData();
			// The colour read back is kept before the setting is overwritten, and it must still be
			// None.
			string multipleFlagColor = RegData.MultipleFlagColor;
			RegData.MultipleFlagColor = "Yellow";
			FolderDataDefaults inbox = RegData.WSFolderDataDefaults.First(d => d != null && d.FolderPath == @"\\Personal Folders\Inbox");
			Assert.Equal("Temp", inbox.Type);
			Assert.True(inbox.AutoProcess);
			Assert.Equal("None", multipleFlagColor);
		}
	}
}
