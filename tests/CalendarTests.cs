/*
 * Tests two-way synchronization between the activity table and the Outlook calendar, with each
 * test building a Harness from seed SQL and doing its Outlook edits inside Run. The seed holds one
 * appointment-type activity for tomorrow with a primary person link, and one mail-type activity,
 * so the asserts can show which activities reach the calendar. EditLater backdates an item's
 * last-sync stamp before editing, so the next sync sees an Outlook-side change. Tests that switch
 * static RegData settings restore them in finally blocks, so later tests start from the defaults.
 */
using System;
using System.Linq;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace PrineVio.Tests
{
	public class CalendarTests
	{
		/// <summary>
		/// Date-only text for tomorrow, computed once when the class loads and spliced into the
		/// seed, so the interview runs from 09:00 to 10:00 one day after DateTime.Today.
		/// </summary>
		private static readonly string Tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

		/// <summary>
		/// Activity 80 is an appointment owned by the staff rep and linked as primary to person 50.
		/// Activity 81 carries a mail code and stays out of the calendar, which is why the first
		/// test counts exactly two calendar items.
		/// </summary>
		private static readonly string Rows =
			"INSERT INTO PERSONS (ID, FIRSTNAME, LASTNAME) VALUES (50, 'Ann', 'Lee');" +
			"INSERT INTO ACTIVITY (ID, ACTCODE, TITLE, STAFF_REP, STARTDATE, ENDDATE) VALUES (80, 'APPT', 'Interview', 'wsuser', '" + Tomorrow + " 09:00', '" + Tomorrow + " 10:00');" +
			"INSERT INTO ACTLINKS (ACTID, ENTID, ENTITYTYPE, ENTNAME, ISPRIMARY) VALUES (80, '50', '$PER$', 'Ann Lee', 1);" +
			"INSERT INTO ACTIVITY (ID, ACTCODE, TITLE, STAFF_REP, STARTDATE) VALUES (81, 'EMAILIN', 'A mail', 'wsuser', '" + Tomorrow + " 08:00');";

		/// <summary>
		/// Finds the one calendar item with that subject. Single throws when none or several match,
		/// so each call also asserts that the subject is unique.
		/// </summary>
		private static Outlook.AppointmentItem Appointment(Harness h, string subject)
		{
			return h.Folder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Cast<Outlook.AppointmentItem>().Single(a => a.Subject == subject);
		}

		/// <summary>Makes the appointment look edited since its last sync, whose stamp is set back a minute.</summary>
		private static void EditLater(Harness h, Outlook.AppointmentItem a, string location)
		{
			h.Run(() =>
			{
				string stamp = WSParse.GetStringFromObjectsMAPIProperties(a, WSItemProps.WSLastSyncUTC);
				// Moving the stamp one minute back makes the save below later than the last sync,
				// so an edit made seconds after a sync still counts as newer in Outlook.
				WSParse.SetStringInObjectsMAPIProperties(a, Convert.ToDateTime(stamp).AddMinutes(-1).ToString(), WSItemProps.WSLastSyncUTC);
				a.Location = location;
				a.Save();
			});
		}

		[Fact]
		public void SynchronizeImportsActivitiesAndTurnsNewAppointmentsIntoActivities()
		{
			using (Harness h = new Harness(Rows))
			{
				h.Run(() =>
				{
					// A calendar item with no stored database ID. The sync is expected to create
					// an activity for it.
					Outlook.AppointmentItem a = (Outlook.AppointmentItem)h.Folder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Add();
					a.Subject = "Lunch";
					a.Start = DateTime.Today.AddDays(2).AddHours(12);
					a.End = a.Start.AddHours(1);
					a.Save();
				});
				h.Synchronize();

				// The ID filter leaves out seeded activities 80 and 81, so the single row shows
				// that the Outlook-only lunch became an APPT activity for the current staff rep.
				Assert.Equal(new[] { "APPT|Lunch|wsuser" }, h.Rows("SELECT ACTCODE, TITLE, STAFF_REP FROM ACTIVITY WHERE ID > 100 AND ACTCODE = 'APPT'"));
				Outlook.AppointmentItem interview = Appointment(h, "Interview");
				Assert.Equal(DateTime.Today.AddDays(1).AddHours(9), interview.Start);
				Assert.Equal("WinSearch", WSParse.GetStringFromObjectsMAPIProperties(interview, WSItemProps.OriginalDB));
				// Two items, the imported interview and the lunch. Activity 81 has a
				// non-appointment code and is not copied into the calendar.
				Assert.Equal(2, h.Folder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Count);
				// One sync run leaves exactly one activity with the SYNC code.
				Assert.Equal(new[] { "SYNC" }, h.Rows("SELECT ACTCODE FROM ACTIVITY WHERE ACTCODE = 'SYNC'"));

				// The linked person has no contact: it is not taken as unlinked in Outlook.
				h.Synchronize();
				Assert.Equal(new[] { "50" }, h.Rows("SELECT ENTID FROM ACTLINKS WHERE ACTID = 80"));
			}
		}

		[Fact]
		public void ChangesCrossOverAndAChangeOnBothSidesIsAConflict()
		{
			using (Harness h = new Harness(Rows))
			{
				h.Synchronize();
				Outlook.AppointmentItem a = Appointment(h, "Interview");

				// An activity that lost its start date leaves the appointment's start; its other changes come over.
				h.Rows("UPDATE ACTIVITY SET LOCATION = 'Room 1', STARTDATE = NULL WHERE ID = 80");
				h.Synchronize();
				Assert.Equal("Room 1", a.Location);
				Assert.Equal(DateTime.Today.AddDays(1).AddHours(9), a.Start);

				EditLater(h, a, "Room 2");
				h.Synchronize();
				// Only the Outlook side changed since the last sync, so the new location travels
				// into the database.
				Assert.Equal(new[] { "Room 2" }, h.Rows("SELECT LOCATION FROM ACTIVITY WHERE ID = 80"));

				// Both sides: the default conflict action overwrites the database.
				EditLater(h, a, "Room 3");
				h.Rows("UPDATE ACTIVITY SET LOCATION = 'Room 4' WHERE ID = 80");
				// The text names one calendar conflict, which matches the single appointment that
				// was edited on both sides.
				h.Synchronize("1\tCalendar Conflicts");
				Assert.Equal(new[] { "Room 3" }, h.Rows("SELECT LOCATION FROM ACTIVITY WHERE ID = 80"));

				// Move to WS Conflicts: neither side is updated, nor is the activity imported again.
				EditLater(h, a, "Room 5");
				h.Rows("UPDATE ACTIVITY SET LOCATION = 'Room 6' WHERE ID = 80");
				// This is a static setting shared by every test. The finally puts the default
				// back, so a failing sync cannot leave later tests moving conflicts.
				RegData.ConflictActionAppts = WSSyncConflicts.MoveConflictsNoUpdate;
				try
				{
					h.Synchronize("1\tCalendar Conflicts");
				}
				finally
				{
					RegData.ConflictActionAppts = WSSyncConflicts.OverwriteDatabase;
				}
				// The interview leaves the calendar, the conflicts folder holds the copy with the
				// Outlook edit, and the database keeps its own value.
				Assert.Empty(h.Folder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Cast<Outlook.AppointmentItem>().Where(x => x.Subject == "Interview"));
				Assert.Equal("Room 5", OfficeUI.WSConflictsContactsFolder.Items.Cast<Outlook.AppointmentItem>().Single().Location);
				Assert.Equal(new[] { "Room 6" }, h.Rows("SELECT LOCATION FROM ACTIVITY WHERE ID = 80"));
			}
		}

		[Fact]
		public void SyncToDatabaseOnlyWritesNothingIntoOutlook()
		{
			using (Harness h = new Harness(Rows))
			{
				// The sync direction is set to database-only. The finally restores two-way sync
				// even if Synchronize throws.
				RegData.SyncActionAppts = WSSyncActions.SyncToDatabase;
				try
				{
					h.Synchronize();
				}
				finally
				{
					RegData.SyncActionAppts = WSSyncActions.Synchronize;
				}
				// An empty calendar shows that the seeded interview was not written into Outlook.
				Assert.Equal(0, h.Folder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Count);
			}
		}

		[Fact]
		public void LinkedPersonsFollowTheSideThatChangedThem()
		{
			using (Harness h = new Harness(Rows))
			{
				h.Run(() =>
				{
					Outlook.ContactItem c = (Outlook.ContactItem)h.Folder(Outlook.OlDefaultFolders.olFolderContacts).Items.Add();
					c.FirstName = "Ann";
					c.LastName = "Lee";
					// The contact carries database ID 50 in its MAPI property, so the sync can
					// attach it as the interview's linked person.
					WSParse.SetStringInObjectsMAPIProperties(c, "50", WSItemProps.WSID);
					c.Save();
				});
				h.Synchronize();
				Outlook.AppointmentItem a = Appointment(h, "Interview");
				// Outlook link collections are 1-based, so index 1 is the first linked contact.
				Assert.Equal("Lee", ((Outlook.ContactItem)a.Links[1].Item).LastName);

				// Removing the link and saving counts as an Outlook-side change. The next sync
				// then deletes the ACTLINKS row.
				h.Run(() => { a.Links.Remove(1); a.Save(); });
				h.Synchronize();
				Assert.Empty(h.Rows("SELECT ENTID FROM ACTLINKS WHERE ACTID = 80"));

				// Re-adding the row on the database side brings the link back into Outlook and
				// stores the person ID in the appointment's link property.
				h.Rows("INSERT INTO ACTLINKS (ACTID, ENTID, ENTITYTYPE, ENTNAME, ISPRIMARY) VALUES (80, '50', '$PER$', 'Ann Lee', 1)");
				h.Synchronize();
				Assert.Equal(1, a.Links.Count);
				Assert.Equal("50", WSParse.GetStringFromObjectsMAPIProperties(a, WSItemProps.WSPIDLinks));
			}
		}

		[Fact]
		public void SynchronizeAsksForAValidAppointmentActivityCode()
		{
			// The extra UPDATE sets the configured appointment activity code to a value the
			// command rejects, so clicking Synchronize prompts before doing anything.
			using (Harness h = new Harness(Rows + "UPDATE SETTINGS SET SETTINGVALUE = 'NOPE' WHERE SETTINGNAME = 'OLDFLTAPPTACTCODE';"))
			{
				// Queued answers are used by the dialogs in order, and an empty queue afterwards
				// proves the prompt appeared. Answering No ends the command, so nothing reaches
				// the calendar.
				h.Answers.Enqueue(Harness.Press("you must select a valid", "No"));
				h.Click(OfficeUI.sSynchronizeCaption);
				Assert.Empty(h.Answers);
				Assert.Equal(0, h.Folder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Count);
			}
		}

		[Fact]
		public void PurgeImportedAppointmentsRemovesThemAndClearsTheOthersLinks()
		{
			using (Harness h = new Harness(Rows))
			{
				h.Run(() =>
				{
					// A lunch that exists only in Outlook. After the sync it has an activity, but
					// it was not imported from the database.
					Outlook.AppointmentItem a = (Outlook.AppointmentItem)h.Folder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Add();
					a.Subject = "Lunch";
					a.Start = DateTime.Today.AddDays(2).AddHours(12);
					a.Save();
				});
				h.Synchronize();
				// Two confirmations in order: Yes to the permanent-delete warning, then OK on the
				// notice that follows.
				h.Answers.Enqueue(Harness.Press("PERMANENTLY", "Yes"));
				h.Answers.Enqueue(Harness.Press("This function DELETES", "OK"));
				h.Click(OfficeUI.sPurgeApptsCaption);
				Assert.Empty(h.Answers);
				// Only the lunch remains. The imported interview is deleted, and the survivor's
				// database ID is cleared, so it no longer points at an activity.
				Outlook.AppointmentItem left = h.Folder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Cast<Outlook.AppointmentItem>().Single();
				Assert.Equal("Lunch", left.Subject);
				Assert.Null(WSParse.GetStringFromObjectsMAPIProperties(left, WSItemProps.WSID));
			}
		}
	}
}
