/*
 * Runs the add-in's mail handling against a harness seeded with two persons and their addresses.
 * It covers incoming mail, link checks of a picked folder, the start-up pass and selected mails,
 * activities for sent mail, and breaking links from the properties window. Each test builds a
 * Harness from SQL rows and drives Outlook through h.Run, h.Click and the dialog answers queued in
 * h.Answers. It then reads the results from MAPI properties, flag icons, database rows returned by
 * h.Rows, or the store file in h.Dir. Dialog answers are queued in the order the dialogs appear,
 * before the click that raises them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace PrineVio.Tests
{
	public class MailTests
	{
		/// <summary>
		/// Two persons, Ann (1001, category 1) and Bob (1002, category 2), each with one address;
		/// the tests expect category 1 to give a red flag, category 2 a blue flag, and any other
		/// address no flag.
		/// </summary>
		private const string Rows = "INSERT INTO PERSONS (ID, FIRSTNAME, LASTNAME, CATEGORY) VALUES (1001, 'Ann', 'Lee', 1);" +
			"INSERT INTO PERSONS (ID, FIRSTNAME, LASTNAME, CATEGORY) VALUES (1002, 'Bob', 'Ray', 2);" +
			"INSERT INTO EMAILADDRESSES (REPLICID, ID, ENTITYTYPE, EMAILADDRESS) VALUES (3001, 1001, '$PER$', 'ann@example.com');" +
			"INSERT INTO EMAILADDRESSES (REPLICID, ID, ENTITYTYPE, EMAILADDRESS) VALUES (3002, 1002, '$PER$', 'bob@example.com');";

		/// <summary>
		/// Writes a one-line message from the given sender into the harness's incoming directory,
		/// runs a send and receive, and returns the last inbox item, which the tests take to be the
		/// mail just received.
		/// </summary>
		private static Outlook.MailItem Receive(Harness h, string from)
		{
			string incoming = Path.Combine(h.Dir, "incoming");
			Directory.CreateDirectory(incoming);
			File.WriteAllText(Path.Combine(incoming, "a.msg.txt"), "From: " + from + "\nSubject: Hello\n\nBody\n");
			h.Run(() => h.App.Session.SendAndReceive(false));
			return (Outlook.MailItem)h.Folder(Outlook.OlDefaultFolders.olFolderInbox).Items.Cast<object>().Last();
		}

		[Fact]
		public void NewMailIsTaggedWithTheSendersRecordAndFlaggedByCategory()
		{
			using (Harness h = new Harness(Rows))
			{
				Outlook.MailItem ann = Receive(h, "Ann Lee <ann@example.com>");
				// The sender is matched by the address inside the angle brackets; the record id
				// and the match status are read back as MAPI properties of the mail.
				Assert.Equal("1001", WSParse.GetStringFromObjectsMAPIProperties(ann, WSItemProps.SenderID));
				Assert.Equal(DBStatus.FoundPerson.ToString(), WSParse.GetStringFromObjectsMAPIProperties(ann, WSItemProps.SenderStatus));
				Assert.Equal(Outlook.OlFlagIcon.olRedFlagIcon, ann.FlagIcon);

				// The new-mail event for this entry id logs one incoming activity linked to Ann as
				// its primary record; h.Rows joins each row's columns with a bar.
				h.Run(() => Actions.OnNewMailExEvent(ann.EntryID));
				Assert.Equal(new[] { "EMAILIN|1001|1" }, h.Rows("SELECT A.ACTCODE, L.ENTID, L.ISPRIMARY FROM ACTIVITY A, ACTLINKS L WHERE L.ACTID = A.ID"));

				// A bare address without a display name is matched too.
				Outlook.MailItem bob = Receive(h, "bob@example.com");
				Assert.Equal(Outlook.OlFlagIcon.olBlueFlagIcon, bob.FlagIcon);

				Outlook.MailItem stranger = Receive(h, "who@nowhere.example");
				// An unknown sender still gets a status, but no record id and no flag.
				Assert.Equal(DBStatus.FoundNothing.ToString(), WSParse.GetStringFromObjectsMAPIProperties(stranger, WSItemProps.SenderStatus));
				Assert.Null(WSParse.GetStringFromObjectsMAPIProperties(stranger, WSItemProps.SenderID));
				Assert.Equal(Outlook.OlFlagIcon.olNoFlagIcon, stranger.FlagIcon);
			}
		}

		/// <summary>
		/// Depth-first search of a tree for the first node whose text equals the name, checking
		/// each parent before its children; returns null when nothing matches, including for an
		/// empty collection.
		/// </summary>
		private static TreeNode Node(TreeNodeCollection nodes, string name)
		{
			foreach (TreeNode n in nodes)
			{
				TreeNode found = n.Text == name ? n : Node(n.Nodes, name);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void LinkCheckOfAPickedFolderTagsItsMails()
		{
			using (Harness h = new Harness(Rows))
			{
				// The confirmation queued below expects the picked folder to hold just this one
				// item.
				Outlook.MailItem m = h.SelectNewMail("ann@example.com", "Hi");
				// Answers only the folder picker, returning false for any other window; Inbox may
				// sit at any depth of the tree, and OK is pushed once it is selected.
				h.Answers.Enqueue(f =>
				{
					if (f.Text != "Select Folder")
						return false;
					TreeView tree = Harness.ControlsOf<TreeView>(f).Single();
					tree.SelectedNode = Node(tree.Nodes, "Inbox");
					Harness.Push(f, "OK");
					return true;
				});
				h.Answers.Enqueue(Harness.Press("CONFIRM:   Process all  1  items", "OK"));
				h.Answers.Enqueue(Harness.Press("Processing Completed Successfully", "OK"));
				// The empty queue after the click shows that all three dialogs came up and took
				// their answers.
				h.Click(OfficeUI.sCheckFlagFolderCaption);
				Assert.Empty(h.Answers);
				Assert.Equal("1001", WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.SenderID));
			}
		}

		[Fact]
		public void StartUpCheckTagsTheMailsThatArrivedSinceTheLastCheck()
		{
			using (Harness h = new Harness(Rows))
			{
				// Moving the last check an hour back puts every mail of this test after it.
				RegData.LastInboxStartupProcessingUTC = DateTime.UtcNow.AddHours(-1);
				Receive(h, "ann@example.com");
				Outlook.MailItem m = h.SelectNewMail("bob@example.com", "While away");
				Outlook.MailItem newer = h.SelectNewMail("who@nowhere.example", "Later");
				// A received time a minute ahead makes this unknown sender's mail the newest.
				h.Run(() => { newer.ReceivedTime = DateTime.Now.AddMinutes(1); newer.Save(); });

				// Cancel as the progress window opens stops the pass after the newest mail: the others are checked the next time.
				h.Run(() =>
				{
					Harness.CancelProgress("WinSearch New Message Check");
					// A cancelled pass returns a negative number.
					Assert.True(Actions.CheckFlagNewMsgsOnStartUpUsingMAPITable() < 0);
				});
				// The cancelled pass also leaves the last-check time an hour back, so Bob's mail
				// is still untagged.
				Assert.True(RegData.LastInboxStartupProcessingUTC < DateTime.UtcNow.AddMinutes(-30));
				Assert.Null(WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.SenderID));

				// An uncancelled pass tags Bob's mail and moves the last-check time up to now.
				h.Run(() => Actions.CheckFlagNewMsgsOnStartUpUsingMAPITable());
				Assert.Equal("1002", WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.SenderID));
				Assert.True(RegData.LastInboxStartupProcessingUTC > DateTime.UtcNow.AddMinutes(-5));

				// Past one chunk of 200: each waiting mail is checked, though those tagged leave the filter.
				h.Run(() =>
				{
					// 201 untagged mails from an unknown sender, one more than a chunk of 200.
					for (int i = 0; i < 201; i++)
					{
						Outlook.MailItem b = (Outlook.MailItem)h.Folder(Outlook.OlDefaultFolders.olFolderInbox).Items.Add();
						b.SenderEmailAddress = "who@nowhere.example";
						b.ReceivedTime = DateTime.Now;
						b.Save();
					}
				});
				// The pass first warns about the count; answering Yes lets it go on.
				h.Answers.Enqueue(Harness.Press("WARNING: 201 out of", "Yes"));
				h.Run(() => Actions.CheckFlagNewMsgsOnStartUpUsingMAPITable());
				Assert.Empty(h.Answers);
				// The cast to MailItem holds because the inbox holds only mails here; every one of
				// them, the 201 new ones included, must end with a status.
				Assert.All(h.Folder(Outlook.OlDefaultFolders.olFolderInbox).Items.Cast<Outlook.MailItem>(),
					x => Assert.NotNull(WSParse.GetStringFromObjectsMAPIProperties(x, WSItemProps.SenderStatus)));
			}
		}

		[Fact]
		public void SentMailBecomesAnActivityOfItsRecipientsRecords()
		{
			using (Harness h = new Harness(Rows))
			{
				h.Run(() =>
				{
					Outlook.MailItem m = (Outlook.MailItem)h.App.CreateItem(Outlook.OlItemType.olMailItem);
					// Bob is named first, so his record becomes the primary link, and ordering by
					// ISPRIMARY descending puts him before Ann.
					m.To = "Bob Ray <bob@example.com>; ann@example.com";
					m.Subject = "Offer";
					m.Body = "Dear Bob";
					m.Send();
				});
				Assert.Equal(new[] { "EMAILOUT|1002", "EMAILOUT|1001" },
					h.Rows("SELECT A.ACTCODE, L.ENTID FROM ACTIVITY A, ACTLINKS L WHERE L.ACTID = A.ID ORDER BY L.ISPRIMARY DESC"));
				// Dated when it was sent: a mail being sent has no received time.
				string activity = h.Rows("SELECT TITLE, NOTES FROM ACTIVITY").Single();
				Assert.Contains("Subject:\tOffer", activity);
				// The date is written as the full month name, a two-digit day and the year of the
				// current date.
				Assert.Contains(DateTime.Now.ToString("MMMM dd, yyyy"), activity);
				Assert.DoesNotContain("4501", activity);
			}
		}

		[Fact]
		public void DisplayEmailPropertiesBreaksTheLinksAndSavesTheMail()
		{
			using (Harness h = new Harness(Rows))
			{
				Outlook.MailItem m = Receive(h, "ann@example.com");
				// The command that Options' Ctrl+Shift+W puts on the menu, with the buttons that its key sequence shows.
				h.Run(() => { OfficeUI.DebugOnlyPlaceMsgPropsOptionOnMenu(); h.App.ActiveExplorer().AddToSelection(m); });
				// The break-links buttons appear only while this setting is on, so it is switched
				// on just around the click that opens the window.
				RegData.ShowBreakLinksPBs = true;
				h.Click(OfficeUI.sDisplayEmailPropertiesCaption);
				RegData.ShowBreakLinksPBs = false;
				h.Run(() =>
				{
					// Exactly one properties window must be open.
					Form f = Application.OpenForms.OfType<MsgProps>().Single();
					Harness.Buttons(f).Single(b => b.Text == "Break All Links").PerformClick();
					f.Close();
				});
				Assert.Null(WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.SenderID));
				// The id is searched for in the store file as base64 of its UTF-8 bytes, which
				// checks that the mail was saved without it.
				Assert.DoesNotContain(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("1001")), File.ReadAllText(Path.Combine(h.Dir, "store.xml")));
			}
		}

		[Fact]
		public void LinkCheckOfSelectedEmailsTagsAndFlagsThem()
		{
			using (Harness h = new Harness(Rows))
			{
				Outlook.MailItem m = h.SelectNewMail("bob@example.com", "Re: offer");
				h.SelectNewMail("who@nowhere.example", "Hello");
				// Of the two selected mails, only the known sender's is expected to be tagged and
				// flagged.
				h.Answers.Enqueue(Harness.Press("CONFIRM", "OK"));
				h.Answers.Enqueue(Harness.Press("Processing Completed Successfully", "OK"));
				h.Click(OfficeUI.sCheckFlagSelectedEmailsCaption);
				Assert.Empty(h.Answers);
				Assert.Equal("1002", WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.SenderID));
				Assert.Equal(Outlook.OlFlagIcon.olBlueFlagIcon, m.FlagIcon);
				// The flag reaches the saved store as 5, the value of olBlueFlagIcon.
				Assert.Contains("<f name=\"FlagIcon\" t=\"i\">5</f>", File.ReadAllText(Path.Combine(h.Dir, "store.xml")));
				// The activity code is known from the login on; the unknown sender gets no activity.
				Assert.Equal(new[] { "EMAILIN|1002" }, h.Rows("SELECT A.ACTCODE, L.ENTID FROM ACTIVITY A LEFT JOIN ACTLINKS L ON L.ACTID = A.ID"));
			}
		}
	}
}
