using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace PrineVio.Tests
{
	public class MainProgramTests
	{
		private const string Ann = "INSERT INTO PERSONS (ID, FIRSTNAME, LASTNAME, CATEGORY) VALUES (1001, 'Ann', 'Lee', 1);" +
			"INSERT INTO EMAILADDRESSES (REPLICID, ID, ENTITYTYPE, EMAILADDRESS) VALUES (3001, 1001, '$PER$', 'ann@example.com');";

		/// <summary>A new contact with that address in the Contacts folder, selected in the explorer.</summary>
		private static void SelectNewContact(Harness h, string last, string email)
		{
			h.Run(() =>
			{
				Outlook.ContactItem c = (Outlook.ContactItem)h.Folder(Outlook.OlDefaultFolders.olFolderContacts).Items.Add();
				c.LastName = last;
				c.Email1Address = email;
				c.Save();
				h.App.ActiveExplorer().CurrentFolder = h.Folder(Outlook.OlDefaultFolders.olFolderContacts);
				h.App.ActiveExplorer().AddToSelection(c);
			});
		}

		[Fact]
		public void LookupSenderOpensTheSendersRecord()
		{
			using (Harness h = new Harness(Ann))
			{
				h.StartMainProgram();
				// The address is given in capitals and Ann's record is still found, so address
				// matching ignores case.
				h.SelectNewMail("ANN@example.com", "Hello");
				h.Click(OfficeUI.sLookupSenderCaption);
				Assert.Equal(new[] { "OPEN PERSONS 1001" }, h.MainRequests);
			}
		}

		[Fact]
		public void LookupSenderWithoutARecordSaysSo()
		{
			using (Harness h = new Harness(Ann))
			{
				h.StartMainProgram();
				h.SelectNewMail("bob@nowhere.example", "Hi");
				h.Answers.Enqueue(Harness.Press("No WinSearch record", "OK"));
				h.Click(OfficeUI.sLookupSenderCaption);
				// Without a record, the user is told, with the address named, and nothing reaches
				// the main program.
				Assert.Contains("No WinSearch record was found for bob@nowhere.example.", h.Messages);
				Assert.Empty(h.MainRequests);
			}
		}

		[Fact]
		public void LookupByEmailDomainSearchesTheDomainForAMailAndAContact()
		{
			using (Harness h = new Harness(Ann))
			{
				h.StartMainProgram();
				h.SelectNewMail("someone@example.com", "Hi");
				// The mail's domain becomes a LIKE search on the part after the at sign; the
				// contact's domain has no records, so the second click only shows a message.
				h.Click(OfficeUI.sLookupByEmailDomainCaption);
				SelectNewContact(h, "Nobody", "x@other.example");
				h.Answers.Enqueue(Harness.Press("No WinSearch records", "OK"));
				h.Click(OfficeUI.sLookupByEmailDomainCaption);
				// Only the first click sent a request.
				Assert.Equal(new[] { "SEARCH PERSONS WHERE ID IN (SELECT ID FROM EMAILADDRESSES WHERE EMAILADDRESS LIKE '%@example.com')" }, h.MainRequests);
				Assert.Contains("No WinSearch records were found for the domain other.example.", h.Messages);
			}
		}

		[Fact]
		public void CreateActivityNamesTheSelectedSendersRecord()
		{
			using (Harness h = new Harness(Ann))
			{
				h.StartMainProgram();
				h.SelectNewMail("ann@example.com", "Interview");
				h.Click(OfficeUI.sCreateActivityCaption);
				Assert.Equal(new[] { "NEW ACTIVITY PERSONS 1001 SUBJECT Interview" }, h.MainRequests);

				// A contact never imported or exported: its person by the address.
				SelectNewContact(h, "Lee", "ann@example.com");
				h.Click(OfficeUI.sCreateActivityCaption);
				// A contact has no subject, so the request ends with SUBJECT and a space.
				Assert.Equal("NEW ACTIVITY PERSONS 1001 SUBJECT ", h.MainRequests.Last());
			}
		}

		[Fact]
		public void StartUpRunsTheMainProgramFromItsDirectory()
		{
			int port = Harness.FreePort();
			// The directory and port stored in the settings tell the add-in where to start the
			// main program and where to reach it.
			string dir = Path.GetDirectoryName(typeof(WSMainStandIn.Program).Assembly.Location);
			using (Harness h = new Harness(settings: key => { key.SetValue("WnsrchDir", dir); key.SetValue("WSMainPort", port); }))
			{
				for (int i = 0; i < 100 && SqlData.WSParseLoginInfo.hWndWSMain == 0; i++)
					Thread.Sleep(200);
				Assert.Equal(1, SqlData.WSParseLoginInfo.hWndWSMain);
			}
			// Ends the started program by matching its command line.
			Process.Start("pkill", "-f wsmain.exe").WaitForExit();
		}
	}
}
