using System;
using System.Data.SqlClient;
using System.Text;

namespace WSOffice
{
	/// <summary>A person's or contact's email addresses (table EMAILADDRESSES).</summary>
	public partial class EmailAddresses
	{
		public struct DBTableStruct
		{
			public int ID;
			public string WSRID;
			public string EntityType;
			public string EmailAddress;
			public int EmailType;
			public string Description;
			public int ReplicID;
		}

		private const string Columns = "REPLICID, ID, ENTITYTYPE, EMAILADDRESS, EMAILTYPE, DESCRIPTION, CONVERT(BIGINT,WSROWID) WSRID";

		/// <summary>A cleared address is of type 1, not primary (type 0).</summary>
		public static void ClearEmailDBTableStruct(ref DBTableStruct dbts)
		{
			dbts = new DBTableStruct();
			dbts.EmailType = 1;
		}

		/// <summary>A reader over the entity's addresses, the primary one first; false when there are none.</summary>
		public static bool InitSqlDataReader(ref SqlDataReader rdr, int id, string entityType, string connectionString)
		{
			rdr = SqlHelper.ExecuteReader(connectionString, "SELECT " + Columns +
				" FROM EMAILADDRESSES WHERE ID = @P0 AND ENTITYTYPE = @P1 ORDER BY EMAILTYPE, REPLICID", id, entityType);
			return rdr.HasRows;
		}

		public static void GetCurrentDataReaderValues(ref SqlDataReader rdr, ref DBTableStruct dbts)
		{
			dbts.ReplicID = Convert.ToInt32(rdr["REPLICID"]);
			dbts.ID = Convert.ToInt32(rdr["ID"]);
			dbts.EntityType = rdr["ENTITYTYPE"] as string;
			dbts.EmailAddress = rdr["EMAILADDRESS"] as string;
			dbts.EmailType = rdr["EMAILTYPE"] is DBNull ? 1 : Convert.ToInt32(rdr["EMAILTYPE"]);
			dbts.Description = rdr["DESCRIPTION"] as string;
			dbts.WSRID = rdr["WSRID"].ToString();
		}

		/// <summary>Inserts the address under its ReplicID and reads back its WSRID; 0, or the SQL error number.</summary>
		public static int InsertIntoDatabase(ref DBTableStruct dbts, string connectionString)
		{
			return RowVersion.Insert("EMAILADDRESSES", dbts.ReplicID, ref dbts.WSRID, connectionString,
				"INSERT INTO EMAILADDRESSES (REPLICID, ID, ENTITYTYPE, EMAILADDRESS, EMAILTYPE, DESCRIPTION) VALUES (@P0, @P1, @P2, @P3, @P4, @P5)",
				dbts.ReplicID, dbts.ID, dbts.EntityType, dbts.EmailAddress, dbts.EmailType, dbts.Description);
		}

		/// <summary>Updates the address (its description stays) unless it changed in the database since WSRID was read; 0 when updated.</summary>
		public static int UpdateInDatabase(ref DBTableStruct dbts, string connectionString)
		{
			return RowVersion.Update("EMAILADDRESSES", dbts.ReplicID, ref dbts.WSRID, connectionString,
				"UPDATE EMAILADDRESSES SET EMAILADDRESS = @P0 WHERE REPLICID = @P1", dbts.EmailAddress, dbts.ReplicID);
		}

		/// <summary>Deletes the address unless it changed in the database since wsrid was read; 0 when it is gone.</summary>
		public static int DeleteFromDatabase(string replicID, string wsrid, string connectionString)
		{
			return RowVersion.Delete("EMAILADDRESSES", replicID, wsrid, connectionString);
		}
	}

	/// <summary>The row version (WSROWID) checks of the phone and email tables.</summary>
	internal class RowVersion
	{
		internal static string Read(string table, int replicID, string connectionString)
		{
			return SqlHelper.ExecuteScalar(connectionString, "SELECT CONVERT(BIGINT,WSROWID) FROM " + table + " WHERE REPLICID = @P0", replicID).ToString();
		}

		/// <summary>Runs the INSERT and reads back the new row's WSRID; 0, or the SQL error number.</summary>
		internal static int Insert(string table, int replicID, ref string wsrid, string connectionString, string sql, params object[] args)
		{
			try
			{
				SqlHelper.ExecuteNonQuery(connectionString, sql, args);
				wsrid = Read(table, replicID, connectionString);
				return 0;
			}
			catch (SqlException ex)
			{
				WSErrLog.ExceptionHandler(ex);
				return ex.Number;
			}
		}

		/// <summary>
		/// Runs the UPDATE (its WHERE names the row) only if the row still has the version wsrid
		/// (when one is known), then reads back the new WSRID; 0 when the row was updated.
		/// </summary>
		internal static int Update(string table, int replicID, ref string wsrid, string connectionString, string sql, params object[] args)
		{
			object[] all = new object[args.Length + 1];
			args.CopyTo(all, 0);
			all[args.Length] = Value(wsrid);
			if (SqlHelper.ExecuteNonQuery(connectionString, sql + Condition(wsrid, args.Length), all) != 1)
				return 1;
			wsrid = Read(table, replicID, connectionString);
			return 0;
		}

		/// <summary>" AND the row version is @Pn", none when wsrid is empty.</summary>
		private static string Condition(string wsrid, int parameter)
		{
			return wsrid == null || wsrid.Length == 0 ? "" : " AND CONVERT(BIGINT,WSROWID) = @P" + parameter.ToString();
		}

		private static object Value(string wsrid)
		{
			return wsrid == null || wsrid.Length == 0 ? (object)null : Convert.ToInt64(wsrid);
		}

		internal static int Delete(string table, string replicID, string wsrid, string connectionString)
		{
			int id = Convert.ToInt32(replicID);
			SqlHelper.ExecuteNonQuery(connectionString, "DELETE FROM " + table + " WHERE REPLICID = @P0" + Condition(wsrid, 1), id, Value(wsrid));
			return WSSqlFuncs.SelectCountFromTable(table, "REPLICID = " + id.ToString(), connectionString) == 0 ? 0 : 1;
		}
	}

	/// <summary>A person's or contact's phone numbers (table PHONENUMBERS).</summary>
	public partial class PhoneNumbers
	{
		public struct DBTableStruct
		{
			public int ID;
			public string WSRID;
			public string EntityType;
			public int NumberType;
			public string PhoneNumber;
			public string AreaCode;
			public string LocalNumber;
			public string Description;
			public int ReplicID;
			public int CIFieldIndex;
		}

		public const string SUFFIX_PERSON = "$PER$";
		public const string SUFFIX_CONTACT = "$CNT$";
		private const string Columns = "REPLICID, ID, ENTITYTYPE, NUMBERTYPE, PHONENUMBER, AREACODE, LOCALNUMBER, DESCRIPTION, CONVERT(BIGINT,WSROWID) WSRID";

		public static void ClearPhoneDBTableStruct(ref DBTableStruct dbts)
		{
			dbts = new DBTableStruct();
		}

		/// <summary>A reader over the entity's numbers of that type (-1: all); false when there are none.</summary>
		public static bool InitSqlDataReader(ref SqlDataReader rdr, int id, string entityType, int numberType, string connectionString)
		{
			rdr = SqlHelper.ExecuteReader(connectionString, "SELECT " + Columns + " FROM PHONENUMBERS WHERE ID = @P0 AND ENTITYTYPE = @P1" +
				(numberType < 0 ? "" : " AND NUMBERTYPE = @P2") + " ORDER BY REPLICID", id, entityType, numberType);
			return rdr.HasRows;
		}

		public static void GetCurrentDataReaderValues(ref SqlDataReader rdr, ref DBTableStruct dbts)
		{
			dbts.ReplicID = Convert.ToInt32(rdr["REPLICID"]);
			dbts.ID = Convert.ToInt32(rdr["ID"]);
			dbts.EntityType = rdr["ENTITYTYPE"] as string;
			dbts.NumberType = rdr["NUMBERTYPE"] is DBNull ? 0 : Convert.ToInt32(rdr["NUMBERTYPE"]);
			dbts.PhoneNumber = rdr["PHONENUMBER"] as string;
			dbts.AreaCode = rdr["AREACODE"] as string;
			dbts.LocalNumber = rdr["LOCALNUMBER"] as string;
			dbts.Description = rdr["DESCRIPTION"] as string;
			dbts.WSRID = rdr["WSRID"].ToString();
			dbts.CIFieldIndex = -1;
		}

		/// <summary>
		/// Splits PhoneNumber into its digits: ten or more (after a leading 1 of eleven) are a
		/// three-digit area code and the local number; fewer are a local number only.
		/// </summary>
		public static void Parse(ref DBTableStruct dbts)
		{
			StringBuilder digits = new StringBuilder();
			foreach (char c in dbts.PhoneNumber ?? "")
				if (Char.IsDigit(c))
					digits.Append(c);
			string d = digits.ToString();
			if (d.Length == 11 && d[0] == '1')
				d = d.Substring(1);
			dbts.AreaCode = d.Length >= 10 ? d.Substring(0, 3) : "";
			dbts.LocalNumber = d.Substring(dbts.AreaCode.Length);
		}

		/// <summary>Inserts the number under its ReplicID and reads back its WSRID; 0, or the SQL error number.</summary>
		public static int InsertIntoDatabase(ref DBTableStruct dbts, string connectionString)
		{
			return RowVersion.Insert("PHONENUMBERS", dbts.ReplicID, ref dbts.WSRID, connectionString,
				"INSERT INTO PHONENUMBERS (REPLICID, ID, ENTITYTYPE, NUMBERTYPE, PHONENUMBER, AREACODE, LOCALNUMBER, DESCRIPTION) VALUES (@P0, @P1, @P2, @P3, @P4, @P5, @P6, @P7)",
				dbts.ReplicID, dbts.ID, dbts.EntityType, dbts.NumberType, dbts.PhoneNumber, dbts.AreaCode, dbts.LocalNumber, dbts.Description);
		}

		/// <summary>Updates the number unless it changed in the database since WSRID was read; 0 when updated.</summary>
		public static int UpdateInDatabase(ref DBTableStruct dbts, string connectionString)
		{
			return RowVersion.Update("PHONENUMBERS", dbts.ReplicID, ref dbts.WSRID, connectionString,
				"UPDATE PHONENUMBERS SET PHONENUMBER = @P0, AREACODE = @P1, LOCALNUMBER = @P2 WHERE REPLICID = @P3", dbts.PhoneNumber, dbts.AreaCode, dbts.LocalNumber, dbts.ReplicID);
		}

		public static int DeleteFromDatabase(string replicID, string wsrid, string connectionString)
		{
			return RowVersion.Delete("PHONENUMBERS", replicID, wsrid, connectionString);
		}

		/// <summary>Lists the number (its digits) for the caller-id lookup as the entity's.</summary>
		public static void InsertIntoCallerID(int id, string entityType, string number, string name, string connectionString)
		{
			SqlHelper.ExecuteNonQuery(connectionString, "DELETE FROM CALLERID WHERE PHONE = @P0", number);
			SqlHelper.ExecuteNonQuery(connectionString, "INSERT INTO CALLERID (PHONE, ID, ENTITYTYPE, NAME) VALUES (@P0, @P1, @P2, @P3)",
				number, id, entityType, name);
		}
	}
}
