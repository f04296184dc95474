using System;
using System.Data.SqlClient;

namespace WSOffice
{
	public partial class EmailAddresses
	{
		private const string ContactsIssue = "Contacts: Export, Import (by name, by saved list, duplicates), contact Synchronize, Purge Imported Contacts";

		public static bool InitSqlDataReader(ref SqlDataReader rdr, int id, string entityType, string connectionString) { throw new NotImplementedException(ContactsIssue); }
		public static void GetCurrentDataReaderValues(ref SqlDataReader rdr, ref DBTableStruct dbts) { throw new NotImplementedException(ContactsIssue); }
		public static int InsertIntoDatabase(ref DBTableStruct dbts, string connectionString) { throw new NotImplementedException(ContactsIssue); }
		public static int UpdateInDatabase(ref DBTableStruct dbts, string connectionString) { throw new NotImplementedException(ContactsIssue); }
		public static int DeleteFromDatabase(string replicID, string wsrid, string connectionString) { throw new NotImplementedException(ContactsIssue); }
	}

	public partial class PhoneNumbers
	{
		private const string ContactsIssue = "Contacts: Export, Import (by name, by saved list, duplicates), contact Synchronize, Purge Imported Contacts";
		public const string SUFFIX_PERSON = "$PER$";
		public const string SUFFIX_CONTACT = "$CNT$";

		public static bool InitSqlDataReader(ref SqlDataReader rdr, int id, string entityType, int numberType, string connectionString) { throw new NotImplementedException(ContactsIssue); }
		public static void GetCurrentDataReaderValues(ref SqlDataReader rdr, ref DBTableStruct dbts) { throw new NotImplementedException(ContactsIssue); }
		public static void Parse(ref DBTableStruct dbts) { throw new NotImplementedException(ContactsIssue); }
		public static int InsertIntoDatabase(ref DBTableStruct dbts, string connectionString) { throw new NotImplementedException(ContactsIssue); }
		public static int UpdateInDatabase(ref DBTableStruct dbts, string connectionString) { throw new NotImplementedException(ContactsIssue); }
		public static int DeleteFromDatabase(string replicID, string wsrid, string connectionString) { throw new NotImplementedException(ContactsIssue); }
		public static void InsertIntoCallerID(int id, string entityType, string number, string name, string connectionString) { throw new NotImplementedException(ContactsIssue); }
	}

	public class WSActFuncs
	{
		private const string EmailIssue = "Email processing: Process Email(s), Selected Text, Folder, Attachments, monitored folders, flag and tag, mail activities";

		public static string GetEnabledAAKActivityCode(int codeIndex, string connectionString) { throw new NotImplementedException(EmailIssue); }
	}

	public partial class WSProcWrapper
	{
		private const string EmailIssue = "Email processing: Process Email(s), Selected Text, Folder, Attachments, monitored folders, flag and tag, mail activities";

		public static void CheckForDuplicatesSimple(ref NameAddr na, int dupAction, ref int nDupID, ref ImpDoc impdoc) { throw new NotImplementedException(EmailIssue); }
		public static int AddNewPersonToDBSimple(ref NameAddr na, ref AddPersonsOptions apo, string actnote) { throw new NotImplementedException(EmailIssue); }
		public static int AutoLogEmailEvent(bool sendevent, string header, string acttime, string fromto, string subject, string body) { throw new NotImplementedException(EmailIssue); }
	}
}
