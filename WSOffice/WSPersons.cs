using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

namespace WSOffice
{
	/// <summary>New Persons records and mail activities, for the session's login.</summary>
	public partial class WSProcWrapper
	{
		/// <summary>
		/// Looks for Persons records of the same first and last name. nDupID comes back 0 when
		/// there is none or dupAction is AP_AUTO_INSERT, -1 when the new person is to be skipped
		/// (AP_AUTO_REJECT, or Cancel in the prompt that lists the candidates), and 1 with impdoc
		/// naming the first candidate when the prompt is answered No (use the existing record).
		/// </summary>
		public static void CheckForDuplicatesSimple(ref NameAddr na, int dupAction, ref int nDupID, ref ImpDoc impdoc)
		{
			nDupID = 0;
			if (dupAction == (int)UtlDefine.AP_DUP_ACTION.AP_AUTO_INSERT)
				return;
			List<int> ids = new List<int>();
			StringBuilder list = new StringBuilder();
			using (SqlDataReader rdr = SqlHelper.ExecuteReader(WSLoginInfo.SessionConnectionString,
				"SELECT ID, FIRSTNAME, LASTNAME, CITY FROM PERSONS WHERE LASTNAME = @P0 AND ISNULL(FIRSTNAME,'') = @P1 ORDER BY ID",
				na.Last ?? "", na.First ?? ""))
			{
				while (rdr.Read())
				{
					ids.Add(Convert.ToInt32(rdr.GetValue(0)));
					list.AppendFormat("    {0}\t{1} {2}  {3}\n", rdr.GetValue(0), rdr["FIRSTNAME"], rdr["LASTNAME"], rdr["CITY"]);
				}
			}
			if (ids.Count == 0)
				return;
			nDupID = -1;
			if (dupAction == (int)UtlDefine.AP_DUP_ACTION.AP_AUTO_REJECT)
				return;
			DialogResult answer = MessageBox.Show("Possible duplicate records were found for " + na.First + " " + na.Last + ":\n\n" + list +
				"\nYes:\tCreate a new record anyway\nNo:\tUse the existing record " + ids[0].ToString() + "\nCancel:\tSkip",
				"WinSearch", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (answer == DialogResult.Yes)
				nDupID = 0;
			else if (answer == DialogResult.No)
			{
				nDupID = 1;
				impdoc.nEntID = ids[0];
				impdoc.EntType = "$PER$";
			}
		}

		/// <summary>
		/// Inserts the Persons record with the options' values (empty ones stay NULL) and, when an
		/// import activity code is set, an activity with actnote linked to it. Returns the new ID.
		/// </summary>
		public static int AddNewPersonToDBSimple(ref NameAddr na, ref AddPersonsOptions apo, string actnote)
		{
			WSLoginInfo login = new WSLoginInfo();
			if (!login.InitializeFromWSSecDLL())
				return -1;
			string cs = login.ToString();
			int id = WSSqlFuncs.GetNewDBEntityID(cs, "ID");
			SqlHelper.ExecuteNonQuery(cs, "INSERT INTO PERSONS (ID, HONORIFIC, FIRSTNAME, MIDDLE, LASTNAME, CATEGORY, STATUS, CLASS, TYPE, STAFF_REP, SOURCE) " +
				"VALUES (@P0, @P1, @P2, @P3, @P4, @P5, @P6, @P7, @P8, @P9, @P10)", id, na.Honorific, na.First, na.Middle, na.Last, apo.Category,
				NullIfEmpty(apo.Status), NullIfEmpty(apo.Class), NullIfEmpty(apo.Type), NullIfEmpty(apo.StaffRep), NullIfEmpty(apo.Source));
			string code = WSActFuncs.GetEnabledAAKActivityCode((int)WSActTypes.CodeIndices.IMPORT, cs);
			if (code.Length > 0)
			{
				WSActivity act = new WSActivity(code, (int)WSActTypes.CodeIndices.IMPORT, code + ": " + actnote, null, ref login);
				act.InsertDBRecord();
				if (act.WSRID != null)
					act.InsertEntityLinkAndAppendNotes(id, na.First + " " + na.Last, "$PER$", 1, null);
			}
			return id;
		}

		/// <summary>
		/// The sent or received mail as an activity of the enabled code, titled with its time and
		/// subject, with the header and body as notes, linked to the persons whose addresses are in
		/// fromto (";"-separated, the first one primary). 0 when it was recorded.
		/// </summary>
		public static int AutoLogEmailEvent(bool sendevent, string header, string acttime, string fromto, string subject, string body)
		{
			WSLoginInfo login = new WSLoginInfo();
			if (!login.InitializeFromWSSecDLL())
				return -1;
			string cs = login.ToString();
			int index = (int)(sendevent ? WSActTypes.CodeIndices.SENTEMAIL : WSActTypes.CodeIndices.RECVDEMAIL);
			string code = WSActFuncs.GetEnabledAAKActivityCode(index, cs);
			if (code.Length == 0)
				return -1;
			List<KeyValuePair<int, string>> persons = new List<KeyValuePair<int, string>>();
			foreach (string address in (fromto ?? "").Split(';'))
			{
				if (address.Trim().Length == 0)
					continue;
				using (SqlDataReader rdr = SqlHelper.ExecuteReader(cs, "SELECT P.ID, P.FIRSTNAME, P.LASTNAME FROM EMAILADDRESSES E, PERSONS P " +
					"WHERE E.EMAILADDRESS = @P0 AND E.ENTITYTYPE = '$PER$' AND P.ID = E.ID", address.Trim()))
				{
					while (rdr.Read())
						persons.Add(new KeyValuePair<int, string>(Convert.ToInt32(rdr.GetValue(0)), (rdr["FIRSTNAME"] + " " + rdr["LASTNAME"]).Trim()));
				}
			}
			// No activity for a mail of which no sender or recipient has a record.
			if (persons.Count == 0)
				return -1;
			WSActivity act = new WSActivity(code, index, code + ": " + acttime + " " + subject, header + body, ref login);
			act.InsertDBRecord();
			if (act.WSRID == null)
				return -1;
			int primary = 1;
			foreach (KeyValuePair<int, string> p in persons)
			{
				act.InsertEntityLinkAndAppendNotes(p.Key, p.Value, "$PER$", primary, null);
				primary = 0;
			}
			return 0;
		}

		private static object NullIfEmpty(string s)
		{
			return s == null || s.Length == 0 ? null : s;
		}
	}
}
