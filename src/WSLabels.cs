/*
 * Label tables and integer codes for sync options, item properties, statuses and email disposal,
 * plus EmailFields helpers for the three Outlook contact email slots. In the label classes that
 * have LabelToValue and ValueToLabel, a label's position in Labels is its integer code, so the
 * constants and arrays must stay in the same order. EmailFields reads slots through a Redemption
 * SafeContactItem and resolves them to SMTP form via WSParse. It writes only into empty slots
 * through the Outlook ContactItem, and parses the contact's WSRIDEmail text into an
 * EmailSyncStruct array after clearing that array.
 */
using System;
using WSOffice;
using ContactItem = Microsoft.Office.Interop.Outlook.ContactItem;

namespace PrineVio
{
	public class WSLabels
	{
		public const string		UseWSDefault = "<Use WS Default>";
		public const string		UseCurrentLogin = "<Use Current Login>";
		public const string		UseNone = "<None>";
		public const string		UseUserName = "<Use User Name>";
		public const string		UseEmailFolder = "<Use Folder Path>";
		public const string		UseUserNameEmailFolder = "<Use User Name/Folder Path>";
		public const string		AnyStaffRep = "<Any Staff Rep>";
		public const string		AnyCategory = "<Any Category>";
		public const string		AnyStatus = "<Any Status>";

		public WSLabels()
		{}
	}
	public class WSSyncActions
	{
		/// <summary>
		/// The index order matches DoNothing through SyncToDatabase; reordering the labels changes
		/// which code each label maps to.
		/// </summary>
		public static string[] Labels = new string[] {
														 "Do Not Synchronize (Do Nothing)", 
														 "Synchronize in Both Directions", 
														 "Sync to/Overwrite Outlook Only", 
														 "Sync to/Overwrite Database Only"
													 };

		public const int			DoNothing = 0;
		public const int			Synchronize = 1;
		public const int			SyncToOutlook = 2;
		public const int			SyncToDatabase = 3;

		/// <summary>
		/// Exact, case-sensitive match; null, empty or unknown labels return -1.
		/// </summary>
		public static int LabelToValue( string label )
		{
			if( label == null || label == string.Empty )
			{
				return -1;
			}
			for( int i = 0; i < Labels.Length; ++i )
			{
				if( Labels[i] == label )
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Codes outside 0 to Labels.Length-1 give an empty string rather than throwing.
		/// </summary>
		public static string ValueToLabel( int n )
		{
			if( n < 0 || n >= Labels.Length )
			{
				return string.Empty;
			}
			return Labels[n];
		}

	}
	public class WSSyncConflicts
	{
		/// <summary>
		/// Positions 0 to 4 match the constants below in the same way.
		/// </summary>
		public static string[] Labels = new string[] {
														 "Do Nothing", 
														 "Always/Only Overwrite Outlook",
														 "Always/Only Overwrite Database",
														 "Move to WS Conflicts Folder (No Update)", 
														 "Copy to WS Conflicts Folder then Update"
													 };

		public const int			DoNothing = 0;
		public const int			OverwriteOutlook = 1;
		public const int			OverwriteDatabase = 2;
		public const int			MoveConflictsNoUpdate = 3;
		public const int			CopyConflictsWithUpdate = 4;

		public static int LabelToValue( string label )
		{
			if( label == null || label == string.Empty )
			{
				return -1;
			}
			for( int i = 0; i < Labels.Length; ++i )
			{
				if( Labels[i] == label )
				{
					return i;
				}
			}
			return -1;
		}

		public static string ValueToLabel( int n )
		{
			if( n < 0 || n >= Labels.Length )
			{
				return string.Empty;
			}
			return Labels[n];
		}
	}

	public class Flags
	{
		/// <summary>
		/// Flag labels have no code constants, only their array positions.
		/// </summary>
		public static string[] Labels = new string[] {"No Flag", "Red", "Blue", "Yellow", "Green", "Orange", "Purple", "No Change" };
	}

	public class WSItemProps
	{
		/// <summary>
		/// Each constant is a position in Labels below; the 26 constants and 26 labels line up one
		/// to one.
		/// </summary>
		public const int		LastAction = 0;
		public const int		WSID = 1;
		public const int		WSEntType = 2;
		public const int		WSDB = 3;
		public const int		LastDate = 4;
		public const int		LastTime = 5;
		public const int		LastFolder = 6;
		public const int		SenderID = 7;
		public const int		SenderEntType = 8;
		public const int		SenderDB = 9;
		public const int		SenderStatus = 10;
		public const int		WSCategory = 11;	// Skipped and Unknown are saved in the DB, so they have negative values.
		public const int		WSComID = 12;
		public const int		WSLastSyncUTC = 13; // String in FileTimeFormat
		public const int		WSRIDPerson = 14;
		public const int		WSRIDPhone = 15;
		public const int		WSRIDEmail = 16;
		public const int		WSRIDAppt = 17;
		public const int		WSRIDUsers = 18;
		public const int		WSPIDLinks = 19;
		public const int		SenderCategory = 20;
		public const int		WSSyncdAsUser = 21;
		public const int		WSSyncdInfo = 22;
		public const int		OriginalDB = 23;
		public const int		AutoLogSent = 24;
		public const int		AutoLogReceived = 25;

		public static string	XMapiGuid = "{F327A97F-E0C7-412a-BA47-225B4DC63AF8}";
		public static string[]	Labels = new string[] {"Action", "ID", "Entity", "Database", "Date", "Time", "Source Folder",
													      "Sender ID", "Sender Type", "Sender DB", "Sender Status", "Category", 
													      "Company ID", "Last DB Sync UTC", "WS RID Person", "WS RID Phone", "WS RID Email",
													      "WS RID Appt", "WS RID Users", "WS PID Links", "Sender Category", 
													      "WS Syncd As User", "WS Sync Info",
													      "Original DB",
														  "AutoLog Sent", "AutoLog Received"
													   };
		/// <summary>
		/// Static initializers run in text order, so this must stay after Labels; placed above it,
		/// Labels would still be null and type initialization would fail. It evaluates to 26.
		/// </summary>
		public static int		WSItemPropsCount = Labels.Length;
	}

	public class DBStatus
	{
		public const int FoundNothing						= 0;
		public const int FoundContact						= 1;
		public const int FoundPerson						= 2;
		public const int FoundMultiple						= 3;
		public const int WSNotLoggedIn						= 4;
		public const int FailureOnConnect					= 5;
		public const int FailureOnLookup					= 6;
	}

	public class WSOutlookCategories
	{
		public const string			WSContact = "WS Contact";
		public const string			WSPerson = "WS Person";
	}

	public class DisposeEmail
	{													// Corresponds to Index in Combo Box
		public const int			DoNothing = 0;		// 0
		public const int			Move = 1;			// 1-4
		public const int			Delete = 2;			// 5

		public const string			DoNothingLabel				= "Do Nothing (Leave Email Alone)";
		public const string			MoveSkippedDupLabel			= "Move to IxroDor Duplicates Folder";
		public const string			MoveSkippedNoResumeLabel	= "Move to IxroDor Skipped Folder";
		public const string			MoveSkippedProblemLabel		= "Move to IxroDor Problem Folder";
		public const string			MoveProcessedLabel			= "Move to IxroDor Processed Folder";
		public const string			DeleteLabel					= "Delete (Move to Deleted Folder)";
	}

	public class LinkSyncActions
	{
		public const int			DoNothing_InPIDListYes = 0;
		public const int			DoNothing_InPIDListNo = 1;
		public const int			DeletePIDList = 2;
		public const int			DeletePIDListAndDBLink = 3;
		public const int			DeletePIDListAILinkEntry = 4;
		public const int			LinkToExistingCI_OrCreateCIAndLink = 5;
		public const int			AddToPIDList = 6;
		public const int			LinkToExistingDB_OrCreateDBAndLink = 7;
	}

	/// <summary>
	/// NullState (0) is the state ClearEmailSyncStruct assigns.
	/// </summary>
	public class SyncStates
	{
		public const int NullState = 0;
		public const int NewRecordInOutlook = 1;
		public const int NewRecordInDatabase = 2;
		public const int SyncdDBRecordClean = 3;
		public const int SyncdDBRecordDirty = 4;
		public const int SyncdDeletedInDataBase = 5;
		public const int SyncdDeletedInOutlook = 6;
		public const int SyncdDeletedBothPlaces = 7;
	}

	public class EmailFields
	{
		public static string[] Labels = new string[] { "Email 1", "Email 2", "Email 3"};
		/// <summary>
		/// Upper-case substrings, in spaced and unspaced form, tried against the upper-cased
		/// description after an exact label match fails; row order gives the slot index.
		/// </summary>
		public static string[][] LabelSyns = new string[3][] { 
														   new string[] { "EMAIL 1", "EMAIL1" },
														   new string[] { "EMAIL 2", "EMAIL2" },
														   new string[] { "EMAIL 3", "EMAIL3" } };

		/// <summary>
		/// Outlook contacts carry exactly three email slots, so valid indexes are 0 to 2.
		/// </summary>
		private const int	TotalCIEmailFields = 3;	// contact item email fields

		public const int		Email1Index = 0;		// Corresponds to Outlook fields Email1, Email2, Email3
		public const int		Email2Index = 1;
		public const int		Email3Index = 2;

		public static int Count
		{
			get
			{
				return TotalCIEmailFields;
			}
		}

		/// <summary>
		/// Sets the value of outlook contact items email string using the best match to dbdesc
		/// Otherwise sets using first available email field
		/// </summary>
		/// <param name="ci"></param>
		/// <param name="dbdesc"></param>
		/// <param name="email"></param>
		/// <returns>the index into the CI Email array of string, or -1 on error</returns>
		public static int SetCIEmailField(ContactItem ci, string dbdesc, string email)
		{
			try
			{		// Returns the OL CI email1/2/3 index or -1 if no empty slot
				// The best match may name a slot that is already filled; the index-based overload
				// then refuses to overwrite and returns -1 rather than trying another slot. For
				// example, dbdesc "Work Email2" matches the synonym EMAIL2 and targets slot 1.
				int index = GetCIEmailFieldIndexByBestMatch(dbdesc);
				if( index < 0 )
				{
					index = GetCIEmailFieldIndexBy1stAvailable(ci);
				}
				if( index >= TotalCIEmailFields || index < 0 )
				{
					return -1;	// no email slot available
				}
				return SetCIEmailField(ci, index, email);
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				return -1;
			}
		}

		/// <summary>
		/// Sets the value of outlook contact item's email string access by index
		/// </summary>
		/// <param name="ci"></param>
		/// <param name="index"></param>
		/// <param name="email"></param>
		/// <returns>the index into the CI Email array of string, or -1 on error</returns>
		public static int SetCIEmailField(ContactItem ci, int index, string email)
		{
			try
			{
				// A slot counts as filled only when its resolved value is non-empty; read errors
				// come back as null and so look empty.
				string existingvalue = GetCIEmailFieldValueByIndex(ci, index);
				if( existingvalue != null && existingvalue.Length != 0 )
				{
					return -1;	// Do not overwrite.
				}
				switch( index )
				{
					case Email1Index : // 0
						// Writes go through the Outlook ContactItem itself, while reads go through
						// Redemption.
						ci.Email1Address = email;
						break;
					case Email2Index : // 1
						ci.Email2Address = email;
						break;
					case Email3Index : // 2
						ci.Email3Address = email;
						break;
					default :
						return -1;
				}
				return index;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				return -1;
			}
		}

		/// <summary>
		/// Gets the index of the first empty email field of an outlook contact item
		/// </summary>
		/// <param name="ci"></param>
		/// <returns>the index of the first empty of Email 1 and Email 2, otherwise the index of Email 3</returns>
		public static int GetCIEmailFieldIndexBy1stAvailable(ContactItem ci)
		{
			// Slot 2 is returned even when Email3 is filled, leaving SetCIEmailField to reject it;
			// a read error also counts as an empty slot.
			if( GetCIEmailFieldValueByIndex(ci, 0) == null )
			{
				return 0;
			}
			else if( GetCIEmailFieldValueByIndex(ci, 1) == null )
			{
				return 1;
			}
			return 2;
		}

		/// <summary>
		/// Gets the index of the best match of database category for an outlook contact item's email field
		/// </summary>
		/// <param name="dbdesc"></param>
		/// <returns>the index into the CI Email array of string, or -1 on error</returns>
		public static int	GetCIEmailFieldIndexByBestMatch(string dbdesc)
		{
			try
			{
			
				if( dbdesc == null || dbdesc.Length == 0 )
				{
					return -1;
				}
				// The first pass is a case-insensitive exact comparison with Labels, e.g. "email
				// 2" gives 1.
				string upperdbdesc = dbdesc.ToUpper();
				string upperemaildesc;
	
				int i = 0;
				for(; i < Labels.Length; ++i )
				{
					upperemaildesc = Labels[i].ToUpper();
					if( upperemaildesc == upperdbdesc )
					{
						return i;
					}
				}
				// i is reset to count rows of LabelSyns, so the first row with a hit decides the
				// slot; "EMAIL 10" therefore matches row 0 through "EMAIL 1".
				i = 0;
				foreach( string[] ss in LabelSyns )
				{
					foreach( string s in ss )
					{
						// An empty synonym ends that row's list.
						if( s == string.Empty )
						{
							break;
						}
						int result = upperdbdesc.IndexOf( s );
						if( result >= 0 )
						{
							return i;
						}
					}
					++i;
				}
				return -1;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				return -1;
			}
		}

		/// <summary>
		/// Gets the value of outlook contact item's email string access by index
		/// </summary>
		/// <param name="ci"></param>
		/// <param name="index"></param>
		/// <returns>the email address of the field, or null if it is empty or on error</returns>
		public static string GetCIEmailFieldValueByIndex(ContactItem ci, int index)
		{
			// Reads through a Redemption SafeContactItem wrapping ci; empty slots, indexes outside
			// 0 to 2 and any error all return null.
			Redemption.SafeContactItem		safeitem = null;

			try
			{
				safeitem = new Redemption.SafeContactItemClass();
				safeitem.Item = ci;

				string		email;

				email = null;
				switch( index )
				{
					case Email1Index : // 0
						email = safeitem.Email1Address;
						break;
					case Email2Index : // 1
						email = safeitem.Email2Address;
						break;
					case Email3Index : // 2
						email = safeitem.Email3Address;
						break;
				}

				if( email == null || email == string.Empty )
				{
					return null;
				}

				string			tempemail;

				// When the stored value does not resolve to an SMTP address, the raw stored string
				// is returned instead.
				tempemail = WSParse.GetSMTPEmailAddrOfResolvableString(email);
				if( tempemail == null || tempemail == string.Empty )
				{
					return email;
				}
				return tempemail;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				return null;
			}
		}

		/// <summary>
		/// NullOut all of the possible Contact Entries (WSRIDEmail), so that its internal state will allow
		/// Items to be added..
		/// </summary>
		/// <param name="ci"></param>
		public static void NullOutCIEmailFields(ref ContactItem ci)
		{
			// Errors are logged and rethrown.
			try
			{
				ci.Email1Address = null;
				ci.Email2Address = null;
				ci.Email3Address = null;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				throw ex;
			}
		}

	
		/// <summary>
		/// Fills CIEmailString for every element from the contact's slots (elements past index 2
		/// get null), then parses ciwsridemail as space-separated index:wsrid:replicid entries. For
		/// example, "0:1234:5 2:987:6" sets ciema[0] to WSRID 1234 with ReplicID 5 and ciema[2] to
		/// 987 with 6, and returns 2. A null contact or an empty string returns 0.
		/// </summary>
		public static int InitCIEmailArray(ref ContactItem ci, ref EmailSyncStruct[]  ciema, string ciwsridemail)
		{
			if( ci == null )
			{
				return 0;
			}
			// Built before the try so the log can show which contact and value failed; an
			// exception raised while reading the name here escapes without being logged by this
			// method.
			string dbgcomment = "\r\nCI Name: " + ci.LastNameAndFirstName + "\r\nValue: " + ciwsridemail;
			try
			{
				int		count = 0;
				// Initialize all of the contact item fields:
				ClearCIEmailArray( ref ciema );
				for( int i = 0;  i < ciema.Length; ++i )
				{
					ciema[i].CIEmailString = GetCIEmailFieldValueByIndex(ci, i);
				}

				// Do the "WSRIDEmail[.]" property of the Contact Item:
				if( ciwsridemail != null && ciwsridemail.Length != 0 )
				{
					string[] emailarr;
				
					emailarr = ciwsridemail.Split(' ');
					count = emailarr.Length;
					for( int i = 0; i < count; ++i )
					{
						string[] valarr;
						int iarrindex;

						valarr = emailarr[i].Split(':');
						// Any entry without exactly three parts throws, including empty entries
						// from doubled or trailing spaces; an index beyond ciema also throws. Both
						// are logged with dbgcomment and rethrown.
						if( valarr.Length != 3 )
						{
							throw new Exception("Invalid Value at Contact WS RIDEmail at Index: " + i.ToString());
						}
						iarrindex = Convert.ToInt32(valarr[0]);
						ciema[iarrindex].CIWSRID = valarr[1];
						ciema[iarrindex].CIReplicID = valarr[2];
					}
				}
				return count;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				WSErrLog.WriteMsgToLogFile(dbgcomment);
				throw ex;
			}
		}
		
		/// <summary>
		/// Clears each element in place through ClearEmailSyncStruct; a null array throws, is
		/// logged and rethrown.
		/// </summary>
		public static void ClearCIEmailArray(ref EmailSyncStruct[]  ciema)
		{
			try
			{
				for( int i = 0;  i < ciema.Length; ++i )
				{
					ClearEmailSyncStruct(ref ciema[i]);
				}
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				throw ex;
			}
		}
	
		/// <summary>
		/// Resets the IDs, the email text and SyncState to NullState, and passes DBValues to
		/// EmailAddresses.ClearEmailDBTableStruct.
		/// </summary>
		public static void ClearEmailSyncStruct(ref EmailSyncStruct ciema)
		{
			try
			{
				ciema.CIReplicID = null;
				ciema.CIWSRID = null;
				ciema.CIEmailString = null;
				ciema.SyncState = SyncStates.NullState;

				EmailAddresses.ClearEmailDBTableStruct(ref ciema.DBValues);
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				throw ex;
			}
		}
	}
}
