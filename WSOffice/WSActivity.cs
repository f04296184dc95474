using System;
using System.Text;

namespace WSOffice
{
	/// <summary>
	/// An activity record of the main program's database (table ACTIVITY) with its notes, and its
	/// links to persons and users (table ACTLINKS).
	/// </summary>
	public class WSActivity
	{
		private string actCode;
		private string title;
		private StringBuilder notes;
		private string connectionString;
		private string userName;
		private int id;
		private string wsrid;

		public WSActivity(string actCode, int codeIndex, string title, string notes, ref WSLoginInfo login)
		{
			this.actCode = actCode;
			this.title = title;
			this.notes = new StringBuilder(notes ?? "");
			connectionString = login.ToString();
			userName = login.UserName;
		}

		/// <summary>The record's ID, 0 before InsertDBRecord.</summary>
		public int ID
		{
			get { return id; }
		}

		/// <summary>The record's row version after InsertDBRecord; null when the insert failed.</summary>
		public string WSRID
		{
			get { return wsrid; }
		}

		/// <summary>Inserts the record with its code, title and notes, started now, for the login's user.</summary>
		public void InsertDBRecord()
		{
			try
			{
				id = WSSqlFuncs.GetNewDBEntityID(connectionString, "ID");
				SqlHelper.ExecuteNonQuery(connectionString,
					"INSERT INTO ACTIVITY (ID, ACTCODE, TITLE, NOTES, STAFF_REP, STARTDATE) VALUES (@P0, @P1, @P2, @P3, @P4, @P5)",
					id, actCode, title, notes.ToString(), userName, DateTime.Now);
				object v = SqlHelper.ExecuteScalar(connectionString, "SELECT CONVERT(BIGINT,WSROWID) FROM ACTIVITY WHERE ID = @P0", id);
				wsrid = v == null || v is DBNull ? null : v.ToString();
			}
			catch (Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
				wsrid = null;
			}
		}

		public void AAKNotesAddStringToFrontOfBuffer(string text)
		{
			notes.Insert(0, text);
		}

		public void AAKNotesAppendStringToBuffer(string text)
		{
			notes.Append(text);
		}

		/// <summary>Writes the final title (after the code) and the notes, and stamps the end time.</summary>
		public void AAKFinalizeActivityAndTimeStamp(string title)
		{
			this.title = actCode + ": " + title;
			SqlHelper.ExecuteNonQuery(connectionString, "UPDATE ACTIVITY SET TITLE = @P0, NOTES = @P1, ENDDATE = @P2 WHERE ID = @P3",
				this.title, notes.ToString(), DateTime.Now, id);
		}

		/// <summary>Links the record's staff rep, a user of the database, to the activity.</summary>
		public void CheckAddStaffRepUserLink(string staffRep)
		{
			if (staffRep != null && staffRep.Trim().Length > 0)
				InsertLink(staffRep.Trim(), staffRep.Trim(), "$USR$", 0);
		}

		/// <summary>Links the entity to the activity, once, and adds "name - notes" to the notes.</summary>
		public void InsertEntityLinkAndAppendNotes(int entID, string name, string entType, int isPrimary, string notes)
		{
			InsertLink(entID.ToString(), name, entType, isPrimary);
			if (notes != null && notes.Length > 0)
				this.notes.Append(name + " - " + notes + "\r\n");
		}

		private void InsertLink(string entID, string name, string entType, int isPrimary)
		{
			if (Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString,
				"SELECT COUNT(*) FROM ACTLINKS WHERE ACTID = @P0 AND ENTID = @P1 AND ENTITYTYPE = @P2", id, entID, entType)) > 0)
				return;
			SqlHelper.ExecuteNonQuery(connectionString,
				"INSERT INTO ACTLINKS (ACTID, ENTID, ENTITYTYPE, ENTNAME, ISPRIMARY) VALUES (@P0, @P1, @P2, @P3, @P4)",
				id, entID, entType, name, isPrimary);
		}
	}

	public class WSActFuncs
	{
		/// <summary>The SETTINGS entries that name the activity code of each WSActTypes.CodeIndices kind.</summary>
		private static readonly string[] settings = { "AAKIMPORTACTCODE", "AAKSYNCACTCODE", "AAKSENTEMAILACTCODE", "AAKRECVDEMAILACTCODE" };

		/// <summary>The activity code set for that kind of automatic activity; empty when none is set or the code is not in ACTCODES.</summary>
		public static string GetEnabledAAKActivityCode(int codeIndex, string connectionString)
		{
			object code = SqlHelper.ExecuteScalar(connectionString,
				"SELECT A.VAL FROM SETTINGS S, ACTCODES A WHERE S.SETTINGNAME = @P0 AND A.VAL = S.SETTINGVALUE", settings[codeIndex]);
			return code == null || code is DBNull ? String.Empty : code.ToString();
		}
	}
}
