using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.Office.Interop.Outlook;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// The calendar half of Synchronize: appointments and the database's activities (ACTIVITY),
	/// matched through the appointments' item properties WSID and WSDB, with WSRIDAppt (the
	/// activity's row version at the last sync), WSLastSyncUTC (the appointment's save stamp) and
	/// WSPIDLinks (the persons linked at the last sync).
	/// </summary>
	public class ApptsSync
	{
		private const string ActivityColumns = "ID, TITLE, NOTES, STARTDATE, ENDDATE, LOCATION, CONVERT(BIGINT,WSROWID) WSRID";

		private ApptsSync()
		{}

		/// <summary>
		/// Appointments from since on: a new one becomes an activity of the OLDFLTAPPTACTCODE code;
		/// a linked one takes the activity's changes, or gives it its own, as SyncActionAppts
		/// allows; a change on both sides is a conflict handled per ConflictActionAppts; one whose
		/// activity is gone is deleted. The linked persons are kept in step (SyncLinks).
		/// </summary>
		public static int SyncCalendarToDatabase(WSLoginInfo LoginData, DateTime since, ref int count, ref int updated,
			ref int downloaded, ref int conflicts)
		{
			string cs = LoginData.ToString();
			bool toOutlook = RegData.SyncActionAppts != WSSyncActions.SyncToDatabase;
			bool toDB = RegData.SyncActionAppts != WSSyncActions.SyncToOutlook;
			List<AppointmentItem> appts = new List<AppointmentItem>();
			foreach (object o in Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar).Items)
				if (o is AppointmentItem && ((AppointmentItem)o).Start >= since)
					appts.Add((AppointmentItem)o);
			WSProcWrapper.SetProgressTotalBar2(appts.Count, "Synchronizing Calendar");
			foreach (AppointmentItem ai in appts)
			{
				if (WSProcWrapper.StepProgressBar2("Appointment " + (++count).ToString() + " of " + appts.Count.ToString()) < 0)
					throw new System.Exception(WSLiterals.ProcessingCancelled);
				string id = WSParse.GetStringFromObjectsMAPIProperties(ai, WSItemProps.WSID);
				if (id == null || id.Length == 0)
				{
					if (!toDB)
						continue;
					int newid = WSSqlFuncs.GetNewDBEntityID(cs, "ID");
					SqlHelper.ExecuteNonQuery(cs, "INSERT INTO ACTIVITY (ID, ACTCODE, TITLE, NOTES, STAFF_REP, STARTDATE, ENDDATE, LOCATION) " +
						"VALUES (@P0, @P1, @P2, @P3, @P4, @P5, @P6, @P7)", newid, WSSettings.GetStringValue("OLDFLTAPPTACTCODE"),
						ai.Subject, ai.Body, LoginData.UserName, ai.Start, ai.End, ai.Location);
					MarkLinked(ai, newid.ToString(), LoginData.DatabaseName);
					SyncLinks(cs, ai, newid, true, true);
					StampAppointment(ai, cs, newid);
					updated++;
					continue;
				}
				if (WSParse.GetStringFromObjectsMAPIProperties(ai, WSItemProps.WSDB) != LoginData.DatabaseName)
					continue;
				int actid = Convert.ToInt32(id);
				bool found = false;
				bool pending = false;
				string wsrid = null;
				using (SqlDataReader rdr = SqlHelper.ExecuteReader(cs, "SELECT " + ActivityColumns + " FROM ACTIVITY WHERE ID = @P0", actid))
				{
					if (rdr.Read())
					{
						found = true;
						wsrid = rdr["WSRID"].ToString();
						bool bDBIsNewer = wsrid != WSParse.GetStringFromObjectsMAPIProperties(ai, WSItemProps.WSRIDAppt);
						bool bApptIsNewer = IsAppointmentDirty(ai);
						int action = 0;
						if (bDBIsNewer && bApptIsNewer)
						{
							conflicts++;
							action = RegData.ConflictActionAppts;
						}
						else if (bDBIsNewer && toOutlook)
							action = WSSyncConflicts.OverwriteOutlook;
						else if (bApptIsNewer && toDB)
							action = WSSyncConflicts.OverwriteDatabase;
						// A change left alone (Do Nothing, or a direction not synchronized) keeps
						// its stamps, so it comes up again at the next sync.
						pending = action == WSSyncConflicts.DoNothing && (bDBIsNewer || bApptIsNewer);
						if (action == WSSyncConflicts.MoveConflictsNoUpdate)
						{
							ai.Move(OfficeUI.WSConflictsContactsFolder);
							continue;
						}
						if (action == WSSyncConflicts.CopyConflictsWithUpdate)
						{
							((AppointmentItem)ai.Copy()).Move(OfficeUI.WSConflictsContactsFolder);
							action = WSSyncConflicts.OverwriteOutlook;
						}
						if (action == WSSyncConflicts.OverwriteOutlook)
						{
							ai.Subject = rdr["TITLE"] as string;
							ai.Body = rdr["NOTES"] as string;
							ai.Start = rdr["STARTDATE"] is DBNull ? ai.Start : Convert.ToDateTime(rdr["STARTDATE"]);
							ai.End = rdr["ENDDATE"] is DBNull ? ai.Start.AddMinutes(30) : Convert.ToDateTime(rdr["ENDDATE"]);
							ai.Location = rdr["LOCATION"] as string;
							downloaded++;
						}
						else if (action == WSSyncConflicts.OverwriteDatabase)
						{
							if (SqlHelper.ExecuteNonQuery(cs, "UPDATE ACTIVITY SET TITLE = @P0, NOTES = @P1, STARTDATE = @P2, ENDDATE = @P3, LOCATION = @P4 " +
								"WHERE ID = @P5 AND CONVERT(BIGINT,WSROWID) = @P6", ai.Subject, ai.Body, ai.Start, ai.End, ai.Location, actid, Convert.ToInt64(wsrid)) == 1)
								updated++;
							else
								conflicts++;
						}
					}
				}
				if (!found)
				{
					ai.Delete();
					continue;
				}
				if (pending)
					continue;
				SyncLinks(cs, ai, actid, toOutlook, toDB);
				StampAppointment(ai, cs, actid);
			}
			return 0;
		}

		/// <summary>
		/// This user's activities from since on that are not in the calendar (or moved to WS
		/// Conflicts) yet, except the automatic ones (the AAK*ACTCODE codes), become appointments
		/// marked with OriginalDB, unless SyncActionAppts writes to the database only.
		/// </summary>
		public static int ImportNewCalendarItemsFromDB(WSLoginInfo LoginData, DateTime since, ref int imported, ref int errors)
		{
			if (RegData.SyncActionAppts == WSSyncActions.SyncToDatabase)
				return 0;
			string cs = LoginData.ToString();
			MAPIFolder calendar = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
			List<string> known = new List<string>();
			foreach (MAPIFolder f in new MAPIFolder[] { calendar, OfficeUI.WSConflictsContactsFolder })
				foreach (object o in f.Items)
					if (o is AppointmentItem && WSParse.GetStringFromObjectsMAPIProperties(o, WSItemProps.WSDB) == LoginData.DatabaseName)
						known.Add(WSParse.GetStringFromObjectsMAPIProperties(o, WSItemProps.WSID));
			List<object[]> rows = new List<object[]>();
			using (SqlDataReader rdr = SqlHelper.ExecuteReader(cs, "SELECT " + ActivityColumns + " FROM ACTIVITY WHERE STAFF_REP = @P0 AND STARTDATE >= @P1 " +
				"AND ACTCODE NOT IN (SELECT SETTINGVALUE FROM SETTINGS WHERE SETTINGNAME LIKE 'AAK%ACTCODE') ORDER BY STARTDATE", LoginData.UserName, since))
			{
				while (rdr.Read())
				{
					object[] row = new object[rdr.FieldCount];
					rdr.GetValues(row);
					if (!known.Contains(row[0].ToString()))
						rows.Add(row);
				}
			}
			WSProcWrapper.SetProgressTotalBar2(rows.Count, "Importing Appointments");
			foreach (object[] row in rows)
			{
				if (WSProcWrapper.StepProgressBar2("Activity " + row[0].ToString()) < 0)
					throw new System.Exception(WSLiterals.ProcessingCancelled);
				try
				{
					AppointmentItem ai = (AppointmentItem)calendar.Items.Add(OlItemType.olAppointmentItem);
					ai.Subject = row[1] as string;
					ai.Body = row[2] as string;
					ai.Start = Convert.ToDateTime(row[3]);
					ai.End = row[4] is DBNull ? ai.Start.AddMinutes(30) : Convert.ToDateTime(row[4]);
					ai.Location = row[5] as string;
					MarkLinked(ai, row[0].ToString(), LoginData.DatabaseName);
					WSParse.SetStringInObjectsMAPIProperties(ai, LoginData.DatabaseName, WSItemProps.OriginalDB);
					SyncLinks(cs, ai, Convert.ToInt32(row[0]), true, false);
					StampAppointment(ai, cs, Convert.ToInt32(row[0]));
					imported++;
				}
				catch (System.Exception e)
				{
					WSErrLog.ExceptionHandler(e);
					errors++;
				}
			}
			return 0;
		}

		private static void MarkLinked(AppointmentItem ai, string id, string db)
		{
			WSParse.SetStringInObjectsMAPIProperties(ai, id, WSItemProps.WSID);
			WSParse.SetStringInObjectsMAPIProperties(ai, "$ACT$", WSItemProps.WSEntType);
			WSParse.SetStringInObjectsMAPIProperties(ai, db, WSItemProps.WSDB);
			WSParse.SetMemoOnlyDBIDUserProperty(ai, id);
		}

		/// <summary>Saves the appointment with the activity's row version and its own save time as the sync stamps.</summary>
		private static void StampAppointment(AppointmentItem ai, string cs, int actid)
		{
			WSParse.SetStringInObjectsMAPIProperties(ai, SqlHelper.ExecuteScalar(cs, "SELECT CONVERT(BIGINT,WSROWID) FROM ACTIVITY WHERE ID = @P0", actid).ToString(),
				WSItemProps.WSRIDAppt);
			ai.Save();
			WSParse.SetStringInObjectsMAPIProperties(ai, ai.LastModificationTime.ToUniversalTime().ToString(), WSItemProps.WSLastSyncUTC);
			ai.Save();
		}

		/// <summary>Changed since its last sync: saved more than 10 seconds after the stamp.</summary>
		private static bool IsAppointmentDirty(AppointmentItem ai)
		{
			string stamp = WSParse.GetStringFromObjectsMAPIProperties(ai, WSItemProps.WSLastSyncUTC);
			if (stamp == null || stamp.Length == 0)
				return false;
			return !WSDateTime.DateTimesRoughlyEqual(Convert.ToDateTime(stamp), ai.LastModificationTime.ToUniversalTime(), 10);
		}

		/// <summary>
		/// Keeps the persons linked to the activity (ACTLINKS) and the linked contacts of the
		/// appointment in step; the persons linked at the last sync (WSPIDLinks) tell which side
		/// added or removed a link. A side that may not be written keeps its links, and the
		/// change is tried again at the next sync.
		/// </summary>
		private static void SyncLinks(string cs, AppointmentItem ai, int actid, bool toOutlook, bool toDB)
		{
			Dictionary<string, ApptLinkSyncStruct> links = new Dictionary<string, ApptLinkSyncStruct>();
			ApptLinkSyncStruct l;
			using (SqlDataReader rdr = SqlHelper.ExecuteReader(cs, "SELECT ENTID, ENTNAME, ISPRIMARY FROM ACTLINKS WHERE ACTID = @P0 AND ENTITYTYPE = '$PER$'", actid))
			{
				while (rdr.Read())
				{
					links.TryGetValue(rdr.GetString(0), out l);
					l.EntityName = rdr["ENTNAME"] as string;
					l.IsPrimary = rdr["ISPRIMARY"] is DBNull ? 0 : Convert.ToInt32(rdr["ISPRIMARY"]);
					l.InActEntDBTable = true;
					links[rdr.GetString(0)] = l;
				}
			}
			foreach (string id in (WSParse.GetStringFromObjectsMAPIProperties(ai, WSItemProps.WSPIDLinks) ?? "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				links.TryGetValue(id, out l);
				l.InWSPIDList = true;
				links[id] = l;
			}
			foreach (Link link in ai.Links)
			{
				ContactItem ci = link.Item as ContactItem;
				string id = ci == null ? null : WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSID);
				if (id == null || id.Length == 0)
					continue;
				links.TryGetValue(id, out l);
				l.InLinksCollection = true;
				l.OutlookCIEntryID = ci.EntryID;
				l.EntityName = ci.FullName;
				links[id] = l;
			}
			List<string> pids = new List<string>();
			foreach (string id in new List<string>(links.Keys))
			{
				l = links[id];
				l.EntID = id;
				l.EntityType = "$PER$";
				if (l.InActEntDBTable && l.InLinksCollection)
					l.LinkSyncAction = l.InWSPIDList ? LinkSyncActions.DoNothing_InPIDListYes : LinkSyncActions.AddToPIDList;
				else if (l.InActEntDBTable)
					l.LinkSyncAction = l.InWSPIDList ? LinkSyncActions.DeletePIDListAndDBLink : LinkSyncActions.LinkToExistingCI_OrCreateCIAndLink;
				else if (l.InLinksCollection)
					l.LinkSyncAction = l.InWSPIDList ? LinkSyncActions.DeletePIDListAILinkEntry : LinkSyncActions.LinkToExistingDB_OrCreateDBAndLink;
				else
					l.LinkSyncAction = l.InWSPIDList ? LinkSyncActions.DeletePIDList : LinkSyncActions.DoNothing_InPIDListNo;
				l.ShouldBeLinked = l.InWSPIDList;
				switch (l.LinkSyncAction)
				{
					case LinkSyncActions.DoNothing_InPIDListYes:
					case LinkSyncActions.AddToPIDList:
						l.ShouldBeLinked = true;
						break;
					case LinkSyncActions.DeletePIDList:
						l.ShouldBeLinked = false;
						break;
					case LinkSyncActions.DeletePIDListAndDBLink:
						if (toDB)
						{
							SqlHelper.ExecuteNonQuery(cs, "DELETE FROM ACTLINKS WHERE ACTID = @P0 AND ENTID = @P1 AND ENTITYTYPE = '$PER$'", actid, id);
							l.ShouldBeLinked = false;
						}
						break;
					case LinkSyncActions.DeletePIDListAILinkEntry:
						if (toOutlook)
						{
							for (int i = ai.Links.Count; i >= 1; i--)
							{
								ContactItem linked = ai.Links[i].Item as ContactItem;
								if (linked != null && linked.EntryID == l.OutlookCIEntryID)
									ai.Links.Remove(i);
							}
							l.ShouldBeLinked = false;
						}
						break;
					case LinkSyncActions.LinkToExistingCI_OrCreateCIAndLink:
						if (toOutlook)
						{
							// A person without a contact is not linked in Outlook yet.
							ContactItem ci = FindLinkedContact(id);
							if (ci != null)
								ai.Links.Add(ci);
							l.ShouldBeLinked = ci != null;
						}
						break;
					case LinkSyncActions.LinkToExistingDB_OrCreateDBAndLink:
						if (toDB)
						{
							SqlHelper.ExecuteNonQuery(cs, "INSERT INTO ACTLINKS (ACTID, ENTID, ENTITYTYPE, ENTNAME, ISPRIMARY) VALUES (@P0, @P1, '$PER$', @P2, @P3)",
								actid, id, l.EntityName, pids.Count == 0 ? 1 : 0);
							l.ShouldBeLinked = true;
						}
						break;
				}
				if (l.ShouldBeLinked)
					pids.Add(id);
				links[id] = l;
			}
			WSParse.SetStringInObjectsMAPIProperties(ai, pids.Count > 0 ? String.Join(" ", pids.ToArray()) : null, WSItemProps.WSPIDLinks);
		}

		/// <summary>The contact linked to the person, in the Contacts folder; null when there is none.</summary>
		private static ContactItem FindLinkedContact(string id)
		{
			foreach (object o in Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items)
				if (o is ContactItem && WSParse.GetStringFromObjectsMAPIProperties(o, WSItemProps.WSID) == id)
					return (ContactItem)o;
			return null;
		}
	}
}
