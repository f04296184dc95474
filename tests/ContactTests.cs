/*
 * Tests moving contacts between Outlook and the persons table. It covers export of selected
 * contacts, import through the record-selection dialog by name or by saved list, two-way
 * synchronization with conflicts and deletions, and purging imported contacts. SelectNewContact
 * saves a contact and selects it in the active explorer. PickByName and PickSavedList return
 * answer functions that fill in the selection dialog when it opens. Answers are queued in the
 * order the dialogs appear, and each test asserts that the queue ends up empty, proving every
 * expected prompt was shown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace PrineVio.Tests
{
	public class ContactTests
	{
		/// <summary>
		/// Person 50 has one primary email of type 0, two more of type 1 whose descriptions match
		/// Outlook's second and third slots, and a business phone. List 70 holds that person and
		/// list 71 has no members, which the saved-list test uses for its refusal case.
		/// </summary>
		private const string Rows =
			"INSERT INTO PERSONS (ID, FIRSTNAME, LASTNAME, CATEGORY, CITY, STAFF_REP) VALUES (50, 'Ann', 'Lee', 2, 'Oslo', 'WSUSER');" +
			"INSERT INTO EMAILADDRESSES (REPLICID, ID, ENTITYTYPE, EMAILADDRESS, EMAILTYPE, DESCRIPTION) VALUES (60, 50, '$PER$', 'ann@example.com', 0, 'Primary');" +
			"INSERT INTO EMAILADDRESSES (REPLICID, ID, ENTITYTYPE, EMAILADDRESS, EMAILTYPE, DESCRIPTION) VALUES (62, 50, '$PER$', 'ann@work.example', 1, 'Email 2');" +
			"INSERT INTO EMAILADDRESSES (REPLICID, ID, ENTITYTYPE, EMAILADDRESS, EMAILTYPE, DESCRIPTION) VALUES (63, 50, '$PER$', 'ann@home.example', 1, 'Email 3');" +
			"INSERT INTO PHONENUMBERS (REPLICID, ID, ENTITYTYPE, NUMBERTYPE, PHONENUMBER, AREACODE, LOCALNUMBER, DESCRIPTION) VALUES (61, 50, '$PER$', 1, '(555) 222-3333', '555', '2223333', 'Business');" +
			"INSERT INTO SAVEDLISTMASTER (LISTID, LISTNAME, LISTDESC, LISTCREATEDBY, LISTENTTYPE) VALUES (70, 'Leads', 'Spring leads', 'WSUSER', '$PER$');" +
			"INSERT INTO SAVEDLISTLINKS (LINKLISTID, LINKENTID) VALUES (70, 50);" +
			"INSERT INTO SAVEDLISTMASTER (LISTID, LISTNAME, LISTDESC, LISTCREATEDBY, LISTENTTYPE) VALUES (71, 'Leads lost', 'No one yet', 'WSUSER', '$PER$');";

		/// <summary>
		/// Creates, saves and selects a new contact and returns it, so tests can read back the ID
		/// written onto it. The email is built from the lower-cased first name. The folder switch
		/// happens only when the explorer shows another folder, because AddToSelection needs the
		/// item in the current folder.
		/// </summary>
		private static Outlook.ContactItem SelectNewContact(Harness h, string first, string last)
		{
			Outlook.ContactItem c = null;
			h.Run(() =>
			{
				Outlook.MAPIFolder contacts = h.Folder(Outlook.OlDefaultFolders.olFolderContacts);
				c = (Outlook.ContactItem)contacts.Items.Add();
				c.FirstName = first;
				c.LastName = last;
				c.Email1Address = first.ToLower() + "@example.com";
				c.BusinessTelephoneNumber = "1 (555) 123-4567";
				c.Save();
				if (h.App.ActiveExplorer().CurrentFolder != contacts)
					h.App.ActiveExplorer().CurrentFolder = contacts;
				h.App.ActiveExplorer().AddToSelection(c);
			});
			return c;
		}

		/// <summary>Imports the record of that last name through the by-name tab of the selection dialog.</summary>
		private static Func<Form, bool> PickByName(string last)
		{
			return f =>
			{
				// Any other form gets false, which leaves this answer unused for that dialog.
				if (!(f is FormSelectDBMainEnt))
					return false;
				TextBox criteria = Harness.ControlsOf<TextBox>(f).Single(t => t.Name == "dfCriteria");
				criteria.Text = last;
				Harness.Buttons(f).Single(b => b.Name == "pbLookup").PerformClick();
				ListView results = Harness.ControlsOf<ListView>(f).Single(l => l.Name == "lvResults");
				// Takes the first result; in the seed, only one person has that last name.
				results.Items[0].Selected = true;
				Harness.Push(f, "OK");
				return true;
			};
		}

		[Fact]
		public void ExportedContactBecomesALinkedPersonWithPhonesAndEmails()
		{
			using (Harness h = new Harness(Rows))
			{
				Outlook.ContactItem c = SelectNewContact(h, "Carl", "Park");
				h.Answers.Enqueue(Harness.Press("Export selected contact record", "OK"));
				h.Answers.Enqueue(Harness.Press("Open it now?", "No"));
				h.Click(OfficeUI.sExportContactsCaption);
				Assert.Empty(h.Answers);
				// The exported contact becomes person 1001, above the seeded ID 50.
				Assert.Equal(new[] { "1001|Carl|Park" }, h.Rows("SELECT ID, FIRSTNAME, LASTNAME FROM PERSONS WHERE ID > 50"));
				Assert.Equal(new[] { "carl@example.com|0" }, h.Rows("SELECT EMAILADDRESS, EMAILTYPE FROM EMAILADDRESSES WHERE ID = 1001"));
				// The phone is stored as typed, country prefix included, and is also split into
				// area code 555 and local number 1234567.
				Assert.Equal(new[] { "1 (555) 123-4567|555|1234567" }, h.Rows("SELECT PHONENUMBER, AREACODE, LOCALNUMBER FROM PHONENUMBERS WHERE ID = 1001"));
				// The new person's ID is written back onto the Outlook contact, which links the
				// two.
				Assert.Equal("1001", WSParse.GetStringFromObjectsMAPIProperties(c, WSItemProps.WSID));

				// Clearing the selection leaves only the contact without a last name selected. The
				// export refuses it, so the person count stays at 2.
				h.Run(() => h.App.ActiveExplorer().ClearSelection());
				SelectNewContact(h, "Nobody", "");
				h.Answers.Enqueue(Harness.Press("All selected contacts have missing last names!", "OK"));
				h.Click(OfficeUI.sExportContactsCaption);
				Assert.Empty(h.Answers);
				Assert.Equal(2, h.Rows("SELECT ID FROM PERSONS").Count);
			}
		}

		[Fact]
		public void ImportedRecordBecomesAContactAndUpdatesItWhenChosen()
		{
			using (Harness h = new Harness(Rows))
			{
				h.Answers.Enqueue(PickByName("Lee"));
				h.Answers.Enqueue(Harness.Press("1 Outlook contact(s) imported/updated", "OK"));
				h.Click(OfficeUI.sImportContactsCaption);
				Assert.Empty(h.Answers);
				Outlook.ContactItem c = h.Folder(Outlook.OlDefaultFolders.olFolderContacts).Items.Cast<Outlook.ContactItem>().Single();
				// All three email slots fill in REPLICID order, and the number type-1 phone lands
				// in the business phone field.
				Assert.Equal("Ann|Lee|ann@example.com|ann@work.example|ann@home.example|(555) 222-3333",
					string.Join("|", c.FirstName, c.LastName, c.Email1Address, c.Email2Address, c.Email3Address, c.BusinessTelephoneNumber));
				Assert.Equal("50", WSParse.GetStringFromObjectsMAPIProperties(c, WSItemProps.WSID));

				// Both sides now differ: a local title edit and a database city change.
				h.Run(() => { c.JobTitle = "Local edit"; c.Save(); });
				h.Rows("UPDATE PERSONS SET CITY = 'Bergen' WHERE ID = 50");
				h.Answers.Enqueue(PickByName("Lee"));
				// Re-importing the same record opens the duplicates dialog, and choosing Replace
				// takes the database version.
				h.Answers.Enqueue(f =>
				{
					if (!(f is FormDupsDetected))
						return false;
					Harness.ControlsOf<RadioButton>(f).Single(r => r.Text.StartsWith("Replace")).Checked = true;
					Harness.Push(f, "Yes");
					return true;
				});
				h.Answers.Enqueue(Harness.Press("1 Outlook contact(s) imported/updated", "OK"));
				h.Click(OfficeUI.sImportContactsCaption);
				Assert.Empty(h.Answers);
				Assert.Equal("Bergen", h.Folder(Outlook.OlDefaultFolders.olFolderContacts).Items.Cast<Outlook.ContactItem>().Single().HomeAddressCity);
				// The database city wins in Outlook, and one contact goes to the conflicts folder.
				Assert.Equal(1, OfficeUI.WSConflictsContactsFolder.Items.Count);
			}
		}

		/// <summary>Edits the contact as if well after its last sync, whose stamp is set back a minute.</summary>
		private static void EditLater(Harness h, Outlook.ContactItem c, string title)
		{
			h.Run(() =>
			{
				string stamp = WSParse.GetStringFromObjectsMAPIProperties(c, WSItemProps.WSLastSyncUTC);
				// Backdating makes the save below newer than the last sync. The email is built
				// from the title, so a title of Chief gives a primary address that starts with
				// chief.
				WSParse.SetStringInObjectsMAPIProperties(c, Convert.ToDateTime(stamp).AddMinutes(-1).ToString(), WSItemProps.WSLastSyncUTC);
				c.JobTitle = title;
				c.Email1Address = title.ToLower() + "@example.com";
				c.Save();
			});
		}

		[Fact]
		public void SynchronizeBringsEditsAcrossHandlesConflictsAndDeletions()
		{
			using (Harness h = new Harness(Rows))
			{
				h.Answers.Enqueue(PickByName("Lee"));
				h.Answers.Enqueue(Harness.Press("1 Outlook contact(s) imported/updated", "OK"));
				h.Click(OfficeUI.sImportContactsCaption);
				Outlook.ContactItem c = h.Folder(Outlook.OlDefaultFolders.olFolderContacts).Items.Cast<Outlook.ContactItem>().Single();

				h.Rows("UPDATE PERSONS SET CITY = 'Bergen' WHERE ID = 50");
				// Only the database changed, so the city arrives in Outlook and the second email
				// slot keeps its value.
				h.Synchronize("No Concurrency/Sync (Multiple Update) Conflicts Found.");
				Assert.Equal("Bergen|ann@work.example", c.HomeAddressCity + "|" + c.Email2Address);

				EditLater(h, c, "Chief");
				h.Synchronize("No Concurrency/Sync (Multiple Update) Conflicts Found.");
				Assert.Equal(new[] { "Chief" }, h.Rows("SELECT TITLE FROM PERSONS WHERE ID = 50"));
				// The Outlook change rewrites the primary address in row 60 and leaves rows 62 and
				// 63 alone. Ordering by REPLICID lines the rows up with slots 1 to 3.
				Assert.Equal(new[] { "chief@example.com|Primary", "ann@work.example|Email 2", "ann@home.example|Email 3" },
					h.Rows("SELECT EMAILADDRESS, DESCRIPTION FROM EMAILADDRESSES WHERE ID = 50 ORDER BY REPLICID"));

				// Both sides: the default conflict action overwrites the database.
				EditLater(h, c, "Boss");
				h.Rows("UPDATE PERSONS SET CITY = 'Rome' WHERE ID = 50");
				h.Synchronize("1\tContact Conflicts");
				// With the default action, Outlook's values overwrite the database: the title
				// becomes Boss and the city goes back to Bergen, which Outlook still held,
				// dropping Rome.
				Assert.Equal(new[] { "Boss|Bergen" }, h.Rows("SELECT TITLE, CITY FROM PERSONS WHERE ID = 50"));

				h.Rows("DELETE FROM PERSONS WHERE ID = 50");
				h.Synchronize("Processing Completed Successfully");
				// Deleting the person on the database side removes the synced contact from
				// Outlook.
				Assert.Equal(0, h.Folder(Outlook.OlDefaultFolders.olFolderContacts).Items.Count);
			}
		}

		/// <summary>
		/// Uses the saved-list tab at index 1. The search text Lead matches both seeded lists, and
		/// the row whose text equals the given list ID is selected; Single throws if that ID is
		/// missing.
		/// </summary>
		private static Func<Form, bool> PickSavedList(string id)
		{
			return f =>
			{
				if (!(f is FormSelectDBMainEnt))
					return false;
				Harness.ControlsOf<TabControl>(f).Single().SelectedIndex = 1;
				Harness.ControlsOf<TextBox>(f).Single(t => t.Name == "dfCriteriaSL").Text = "Lead";
				Harness.Buttons(f).Single(b => b.Name == "pbLookupSL").PerformClick();
				Harness.ControlsOf<ListView>(f).Single(l => l.Name == "lvLists").Items.Cast<ListViewItem>().Single(i => i.Text == id).Selected = true;
				Harness.Push(f, "OK");
				return true;
			};
		}

		[Fact]
		public void ImportBySavedListImportsTheListsRecords()
		{
			using (Harness h = new Harness(Rows))
			{
				// An empty list is refused and the dialog stays open for another choice.
				h.Answers.Enqueue(PickSavedList("71"));
				h.Answers.Enqueue(Harness.Press("'Leads lost' is empty!", "OK"));
				h.Answers.Enqueue(PickSavedList("70"));
				// After the non-empty list is chosen, the user confirms a summary naming the list
				// and then the import count.
				h.Answers.Enqueue(Harness.Press("In the Saved List: 'Leads'", "OK"));
				h.Answers.Enqueue(Harness.Press("1 Outlook contact(s) imported/updated", "OK"));
				h.Click(OfficeUI.sImportContactsCaption);
				Assert.Empty(h.Answers);
				Assert.Equal("Lee", h.Folder(Outlook.OlDefaultFolders.olFolderContacts).Items.Cast<Outlook.ContactItem>().Single().LastName);
			}
		}

		[Fact]
		public void PurgeImportedContactsRemovesImportedContactsAndClearsTheLinks()
		{
			using (Harness h = new Harness(Rows))
			{
				h.Answers.Enqueue(PickByName("Lee"));
				h.Answers.Enqueue(Harness.Press("1 Outlook contact(s) imported/updated", "OK"));
				h.Click(OfficeUI.sImportContactsCaption);
				Outlook.ContactItem exported = SelectNewContact(h, "Carl", "Park");
				h.Answers.Enqueue(Harness.Press("Export selected contact record", "OK"));
				h.Answers.Enqueue(Harness.Press("Open it now?", "No"));
				h.Click(OfficeUI.sExportContactsCaption);
				// At this point both the imported and the exported contact carry a database ID.
				Assert.NotNull(WSParse.GetStringFromObjectsMAPIProperties(exported, WSItemProps.WSID));

				h.Answers.Enqueue(Harness.Press("PERMANENTLY", "Yes"));
				h.Answers.Enqueue(Harness.Press("This function DELETES", "OK"));
				h.Click(OfficeUI.sPurgeContactsCaption);
				Assert.Empty(h.Answers);
				Outlook.ContactItem left = h.Folder(Outlook.OlDefaultFolders.olFolderContacts).Items.Cast<Outlook.ContactItem>().Single();
				Assert.Equal("Park", left.LastName);
				// Only the exported contact remains, with its ID cleared. The imported one is
				// deleted.
				Assert.Null(WSParse.GetStringFromObjectsMAPIProperties(left, WSItemProps.WSID));
			}
		}
	}
}
