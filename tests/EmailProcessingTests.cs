/*
 * Tests the mail commands that turn selected or incoming mails into person records, file resume
 * attachments as documents, and then dispose of each mail by its outcome. Each test instance makes
 * its own documents root under the temp folder and points the file store at it through Rows. It
 * also writes a resume file beside that root. Dispose resets the static disposal and duplicate
 * settings the tests change and deletes the resume. In these asserts, LastAction 0 means a record
 * was created, 1 added to an existing record, 2 skipped as a duplicate, and 3 skipped for lacking
 * a resume.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace PrineVio.Tests
{
	public class EmailProcessingTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance per test, and the GUID name gives each one its own documents
		/// folder.
		/// </summary>
		private readonly string docs = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "prinevio-docs-" + Guid.NewGuid().ToString("N"))).FullName;
		private readonly string resume;

		public EmailProcessingTests()
		{
			// The resume lies beside the docs folder, not inside it, so any file read back from
			// docs must be a copy made by processing.
			resume = Path.Combine(docs, "..", Path.GetFileName(docs) + "-resume.txt");
			File.WriteAllText(resume, "Carl Park, engineer");
		}

		public void Dispose()
		{
			// These settings are static. Setting them back here keeps one test's choices from
			// leaking into the next.
			RegData.DisposeProcessed = RegData.DisposeSkippedDup = RegData.DisposeSkippedNoResume = RegData.DisposeSkippedProblem = RegData.DisposeAddExisting = 0;
			RegData.DuplicateActionAuto = "Never";
			RegData.DuplicateActionManual = "Prompt";
			File.Delete(resume);
		}

		private string Rows
		{
			get
			{
				// The documents path is spliced into the SQL text inside quotes. Person 50 gives
				// the seed a known sender address for the duplicate and attachment cases.
				return "UPDATE DFLTWRNFILESTORE SET WRNFILESAVEROOT = '" + docs + "';" +
					"INSERT INTO PERSONS (ID, FIRSTNAME, LASTNAME, CATEGORY) VALUES (50, 'Ann', 'Lee', 1);" +
					"INSERT INTO EMAILADDRESSES (REPLICID, ID, ENTITYTYPE, EMAILADDRESS) VALUES (60, 50, '$PER$', 'ann@example.com');";
			}
		}

		[Fact]
		public void ProcessEmailCreatesThePersonWithTheResumeFilesTheMailAndOffersTheRecord()
		{
			using (Harness h = new Harness(Rows))
			{
				// The main program is started so that answering Yes to the open offer shows up as
				// an OPEN request in MainRequests.
				h.StartMainProgram();
				RegData.DisposeProcessed = DisposeEmail.Move;
				Outlook.MailItem m = h.SelectNewMail("Carl Park <carl@example.com>", "Resume", resume);
				h.Answers.Enqueue(Harness.Press("Open it now?", "Yes"));
				h.Click(OfficeUI.sProcessEmailCaption);

				Assert.Empty(h.Answers);
				Assert.Equal(new[] { "1001|Carl|Park|wsuser" }, h.Rows("SELECT ID, FIRSTNAME, LASTNAME, STAFF_REP FROM PERSONS WHERE ID > 50"));
				Assert.Equal(new[] { "1001|carl@example.com|0" }, h.Rows("SELECT ID, EMAILADDRESS, EMAILTYPE FROM EMAILADDRESSES WHERE ID = 1001"));
				// The document row holds a file name relative to the docs root. Reading that file
				// proves the attachment content was copied.
				string file = h.Rows("SELECT FILENAME FROM DOCUMENTS WHERE ID = 1001").Single();
				Assert.Equal("Carl Park, engineer", File.ReadAllText(Path.Combine(docs, file)));
				Assert.Equal("0", WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.LastAction));
				Assert.Equal("1001", WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.WSID));
				Assert.Equal(Outlook.OlFlagIcon.olGreenFlagIcon, m.FlagIcon);
				// DisposeProcessed is Move, so the processed mail leaves the inbox for the
				// processed folder and carries a green flag.
				Assert.Same(OfficeUI.WSProcessedFolder, m.Parent);
				Assert.Contains("OPEN PERSONS 1001", h.MainRequests);
			}
		}

		[Fact]
		public void SeveralEmailsAreHandledAutomaticallyEachPerItsOutcome()
		{
			using (Harness h = new Harness(Rows))
			{
				RegData.DisposeSkippedDup = DisposeEmail.Move;
				RegData.DisposeSkippedNoResume = DisposeEmail.Delete;
				Outlook.MailItem dup = h.SelectNewMail("Ann Lee <ann2@example.com>", "Again", resume);
				Outlook.MailItem bare = h.SelectNewMail("Dan Fox <dan@example.com>", "Hello");
				Outlook.MailItem carl = h.SelectNewMail("Carl Park <carl@example.com>", "Resume", resume);
				Outlook.MailItem nameless = h.SelectNewMail("info@company.example", "Resume", resume);
				// No answers are queued, so the click must finish without any dialog.
				h.Click(OfficeUI.sProcessEmailCaption);

				// The outcomes in one run: a known name at a new address is a duplicate and is
				// moved, a mail without an attachment is deleted, and a new sender with a resume
				// creates a person but stays in the inbox because its disposal is the reset
				// default. A bare address with no display name gets no LastAction at all.
				Assert.Empty(h.Messages);
				Assert.Equal("2", WSParse.GetStringFromObjectsMAPIProperties(dup, WSItemProps.LastAction));
				Assert.Same(OfficeUI.WSDuplicatesFolder, dup.Parent);
				Assert.Equal("3", WSParse.GetStringFromObjectsMAPIProperties(bare, WSItemProps.LastAction));
				Assert.Same(h.Folder(Outlook.OlDefaultFolders.olFolderDeletedItems), bare.Parent);
				Assert.Equal("0", WSParse.GetStringFromObjectsMAPIProperties(carl, WSItemProps.LastAction));
				Assert.Same(h.Folder(Outlook.OlDefaultFolders.olFolderInbox), carl.Parent);
				Assert.Null(WSParse.GetStringFromObjectsMAPIProperties(nameless, WSItemProps.LastAction));
				Assert.Equal(new[] { "Ann|Lee", "Carl|Park" }, h.Rows("SELECT FIRSTNAME, LASTNAME FROM PERSONS ORDER BY ID"));
			}
		}

		[Fact]
		public void DuplicatesFollowTheDuplicateAction()
		{
			using (Harness h = new Harness(Rows))
			{
				// Prompt, answered No: the existing record gets the resume.
				Outlook.MailItem m = h.SelectNewMail("Ann Lee <ann@example.com>", "Resume", resume);
				h.Answers.Enqueue(Harness.Press("Possible duplicate records were found for Ann Lee", "No"));
				h.Click(OfficeUI.sProcessEmailCaption);
				Assert.Empty(h.Answers);
				Assert.Equal("1", WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.LastAction));
				// The resume is filed under the existing person 50 rather than a new record.
				Assert.Equal(new[] { "50|0" }, h.Rows("SELECT ID, ISPRIMARY FROM DOCUMENTS"));

				// Always: a second Ann Lee without asking.
				RegData.DuplicateActionManual = "Always";
				RegData.DisplayPersonsForm = "Never";
				h.Run(() => h.App.ActiveExplorer().ClearSelection());
				Outlook.MailItem again = h.SelectNewMail("Ann Lee <ann@example.com>", "Resume", resume);
				// The second record with the same name gets ID 1001.
				h.Answers.Enqueue(Harness.Press("A new WinSearch Persons record was created (ID 1001)", "OK"));
				h.Click(OfficeUI.sProcessEmailCaption);
				Assert.Empty(h.Answers);
				Assert.Equal(2, h.Rows("SELECT ID FROM PERSONS WHERE LASTNAME = 'Lee'").Count);
				RegData.DisplayPersonsForm = "Prompt";
			}
		}

		[Fact]
		public void ProcessSelectedTextTakesTheSelectedNameAndAddressOneMailAtATime()
		{
			using (Harness h = new Harness(Rows))
			{
				// Name and address on two lines, then on one line.
				foreach (string selected in new[] { "Eve Stone\neve@example.com", "Mary Jane Watson <mj.watson@example.org>" })
				{
					h.Run(() => h.App.ActiveExplorer().ClearSelection());
					Outlook.MailItem m = h.SelectNewMail("Recruiter <jobs@agency.example>", "Candidate", resume);
					h.Run(() =>
					{
						m.Body = "Please meet\n" + selected + "\nThanks";
						m.Display();
						// Display opens the mail, and the body text box is found among open forms
						// by its content, so the selection covers exactly the chosen lines.
						TextBox body = Application.OpenForms.Cast<Form>()
							.SelectMany(f => Harness.ControlsOf<TextBox>(f)).Single(t => t.Text.Contains(selected));
						body.Select(body.Text.IndexOf(selected), selected.Length);
					});
					h.Answers.Enqueue(Harness.Press("Open it now?", "No"));
					h.Click(OfficeUI.sProcessSelectedTextCaption);
					Assert.Empty(h.Answers);
					// Closes the mail without saving, so the next iteration finds only one open
					// body.
					h.Run(() => h.App.ActiveInspector().Close(Outlook.OlInspectorClose.olDiscard));
				}
				// The three-word name on one line keeps its first and last words as first and last
				// name and drops the middle one. The address comes from inside the angle brackets.
				Assert.Equal(new[] { "Eve|Stone|eve@example.com", "Mary|Watson|mj.watson@example.org" },
					h.Rows("SELECT P.FIRSTNAME, P.LASTNAME, E.EMAILADDRESS FROM PERSONS P, EMAILADDRESSES E WHERE E.ID = P.ID AND P.ID > 50 ORDER BY P.ID"));

				// The last loop mail is still selected, so two mails are now selected and the
				// command refuses. The count stays at 3: the seed person plus the two created.
				h.SelectNewMail("x@example.com", "Other");
				h.Answers.Enqueue(Harness.Press("one email can be processed at a time", "OK"));
				h.Click(OfficeUI.sProcessSelectedTextCaption);
				Assert.Empty(h.Answers);
				Assert.Equal(3, h.Rows("SELECT ID FROM PERSONS").Count);
			}
		}

		[Fact]
		public void ProcessFolderProcessesTheFoldersMails()
		{
			using (Harness h = new Harness(Rows))
			{
				h.SelectNewMail("Carl Park <carl@example.com>", "Resume", resume);
				// The confirmation counts 1 item, because the folder holds just the created mail.
				h.Answers.Enqueue(Harness.Press("CONFIRM:  Process any of the  1  items", "OK"));
				h.Answers.Enqueue(Harness.Press("Open it now?", "No"));
				h.Click(OfficeUI.sProcessFolderCaption);
				Assert.Empty(h.Answers);
				Assert.Equal(new[] { "Carl|Park" }, h.Rows("SELECT FIRSTNAME, LASTNAME FROM PERSONS WHERE ID > 50"));
			}
		}

		[Fact]
		public void MailAddedToAMonitoredFolderIsProcessed()
		{
			using (Harness h = new Harness(Rows))
			{
				Outlook.MAPIFolder inbox = h.Folder(Outlook.OlDefaultFolders.olFolderInbox);
				h.Run(() =>
				{
					// Slot 0 of the monitored-folder defaults is pointed at the inbox with
					// auto-processing and a status, then the folder events are registered. The
					// finally clears the slot for later tests.
					RegData.WSFolderDataDefaults[0] = new FolderDataDefaults(inbox.FolderPath) { AutoProcess = true, Status = "New" };
					OfficeUI.RegisterMonitoredFolderEvents();
				});
				try
				{
					string incoming = Directory.CreateDirectory(Path.Combine(h.Dir, "incoming")).FullName;
					File.Copy(resume, Path.Combine(incoming, "resume.txt"));
					// The text file gives the sender, subject and attachment lines of the mail
					// that SendAndReceive delivers.
					File.WriteAllText(Path.Combine(incoming, "a.msg.txt"), "From: Carl Park <carl@example.com>\nSubject: Resume\nAttach: resume.txt\n\nHello\n");
					h.Run(() => h.App.Session.SendAndReceive(false));
					// STATUS New comes from the folder defaults set above, not from the mail.
					Assert.Equal(new[] { "Carl|Park|New|1" }, h.Rows("SELECT FIRSTNAME, LASTNAME, STATUS, CATEGORY FROM PERSONS WHERE ID > 50"));
					// The new-mail check that follows leaves the flag that processing gave.
					Assert.Equal(Outlook.OlFlagIcon.olGreenFlagIcon, inbox.Items.Cast<Outlook.MailItem>().Single().FlagIcon);
				}
				finally
				{
					RegData.WSFolderDataDefaults[0] = null;
				}
			}
		}

		[Fact]
		public void AddAttachmentsToRecordFilesThemWithTheSendersRecord()
		{
			using (Harness h = new Harness(Rows))
			{
				// The bare sender address matches person 50's email, so the attachment is filed
				// under that person and LastAction becomes 1.
				Outlook.MailItem m = h.SelectNewMail("ann@example.com", "Updated resume", resume);
				h.Answers.Enqueue(Harness.Press("1 attachment(s) added to the WinSearch record of", "OK"));
				h.Click(OfficeUI.sAddAttachmentsCaption);
				Assert.Empty(h.Answers);
				Assert.Equal(new[] { "50|$PER$" }, h.Rows("SELECT ID, ENTITYTYPE FROM DOCUMENTS"));
				Assert.Equal("1", WSParse.GetStringFromObjectsMAPIProperties(m, WSItemProps.LastAction));

				h.Run(() => h.App.ActiveExplorer().ClearSelection());
				h.SelectNewMail("who@nowhere.example", "Hi", resume);
				h.Answers.Enqueue(Harness.Press("No WinSearch record was found for the sender who@nowhere.example", "OK"));
				h.Click(OfficeUI.sAddAttachmentsCaption);
				Assert.Empty(h.Answers);
				// An unknown sender gets a notice and no new document row, so only the first row
				// remains.
				Assert.Single(h.Rows("SELECT ID FROM DOCUMENTS"));
			}
		}
	}
}
