using System;
using WSOffice;
using Microsoft.Office.Interop.Outlook;

namespace PrineVio
{
	/// <summary>
	/// Summary description for PhoneFields.
	/// </summary>
	public class PhoneFields
	{
		/// <summary>
		/// Builds the label table, the synonym table and the per-profile slot tables once, from
		/// settings, before any member is used. AllLabels order must match the index constants
		/// below, because every lookup goes by position.
		/// </summary>
		static PhoneFields()
		{
			// This is the master list of strings that are used to identify the phone field
			// types.  The indexes of this list match the indexes of the Phone Field Constants
			// and it is determined what the indexes will be by the actual indexes of the Outlook
			// Object

			// The Indexes were reordered to match the Win Mobile indexes in order to simplify the
			// existing code.

			AllLabels = new string[TotalCIPhoneFields]
			{
				"Business 2","Business Fax","Business","Company",
				"Home Fax","Home 2","Home","Other Fax","Mobile","Assistant",
				"Callback","Car","Pager","Radio","ISDN","Primary",
				"Other","Telex","TTYTTD" 
			}; 

			// This list will hold the unique synonym lists for every phone type

			AllLabelSyns = new string[TotalCIPhoneFields][]; 
 
			// This list takes the index of a good link field and translates it to a PhoneFields 
			// type.  This list is in the same order as the index of a PhoneFields type.  It has
			// exactly the same number of indexes.  An intial value of negative one indicates
			// that there is no match from that index to the WSDBFields Index.

			GoodLinkFieldIndexes = new int[TotalCIPhoneFields]
			{
				-1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
			}; 

			ActiveSyncFieldIndexes = new int[TotalCIPhoneFields]
			{
				-1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
			}; 

			PalmOSIndexes = new int[TotalCIPhoneFields]
			{
				-1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
			}; 			
			
			WindowsMobileIndexes = new int[TotalCIPhoneFields]
			{
				-1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
			}; 		

			OtherIndexes = new int[TotalCIPhoneFields]
			{
				-1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
			}; 			

			BlackBerryFieldIndexes = new int[TotalCIPhoneFields]
			{
				-1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
				-1, -1, -1, -1, -1, 
			}; 

			// Setup the PDA Mapping Tables

			string[] indexes = WSOffice.WSSettings.GetStringValue("OLGOODLINKINDEXES").Split(new char[] {'~'}, StringSplitOptions.RemoveEmptyEntries); 
			string[] syncindexes = WSOffice.WSSettings.GetStringValue("OLACTIVESYNCINDEXES").Split(new char[] {'~'}, StringSplitOptions.RemoveEmptyEntries); 
			string[] palmosindexes = WSOffice.WSSettings.GetStringValue("OLPALMOSINDEXES").Split(new char[] {'~'}, StringSplitOptions.RemoveEmptyEntries); 			
			string[] windowsmobileindexes = WSOffice.WSSettings.GetStringValue("OLWINDOWSMOBILEINDEXES").Split(new char[] {'~'}, StringSplitOptions.RemoveEmptyEntries); 		
			string[] otherindexes = WSOffice.WSSettings.GetStringValue("OLOTHERINDEXES").Split(new char[] {'~'}, StringSplitOptions.RemoveEmptyEntries); 
			string[] blackindexes = WSOffice.WSSettings.GetStringValue("OLBLACKBERRYINDEXES").Split(new char[] {'~'}, StringSplitOptions.RemoveEmptyEntries); 
			int ndx;
			// Each of these tables holds 19 slots. A setting with more than 19 entries, or an
			// entry that is not a whole number, throws inside the static constructor, and then the
			// whole class cannot be used. An empty setting leaves its table at -1.
			for (ndx=0; ndx<indexes.Length; ndx++)
			{
				// Only the leading slots are filled from the setting. The rest stay -1, which
				// CheckPDAFieldIndex treats as the end of the list.
				GoodLinkFieldIndexes[ndx] = Convert.ToInt32(indexes[ndx]);
			}			
			for (ndx=0; ndx<syncindexes.Length; ndx++)
			{
				ActiveSyncFieldIndexes[ndx] = Convert.ToInt32(syncindexes[ndx]);
			}
			for (ndx=0; ndx<palmosindexes.Length; ndx++)
			{
				PalmOSIndexes[ndx] = Convert.ToInt32(palmosindexes[ndx]);
			}
			for (ndx=0; ndx<windowsmobileindexes.Length; ndx++)
			{
				WindowsMobileIndexes[ndx] = Convert.ToInt32(windowsmobileindexes[ndx]);
			}
			for (ndx=0; ndx<otherindexes.Length; ndx++)
			{
				OtherIndexes[ndx] = Convert.ToInt32(otherindexes[ndx]);
			}			
			for (ndx=0; ndx<blackindexes.Length; ndx++)
			{
				BlackBerryFieldIndexes[ndx] = Convert.ToInt32(blackindexes[ndx]);
			}

			// Setup the Phone Number Synonym List

			for (ndx=0; ndx<TotalCIPhoneFields; ndx++)
			{
				string TypeString = AllLabels[ndx].ToUpper(); 
				// The settings key is the upper-cased label with spaces removed. For example,
				// "Home Fax" gives "OLSYN_HOMEFAX".
				string RecName = "OLSYN_" + TypeString.Replace(" ",string.Empty); 
				string SynList = WSOffice.WSSettings.GetStringValue(RecName); 
				if (SynList != null && SynList != string.Empty) 
				{
					// The label itself becomes the first synonym, so a row always matches its own
					// label. Rows with no setting stay null, and the synonym search skips them.
					SynList = TypeString + "~" + WSOffice.WSSettings.GetStringValue(RecName); 
					AllLabelSyns[ndx] = SynList.Split('~'); 
				}
			}

		} // end static constructor
		


		public static int Count
		{
			get {return TotalCIPhoneFields;}
		}


		// Make sure that this member can't be created
		private PhoneFields()
		{
		}





		/* #### STATIC MEMBER FUNCTIONS #### */
		

		public static bool IsValidPDASyncIndex(int index)
		{
			// This global function will return if the passed index is 
			// a valid syncing index depening on the PDA Mapping type
			// that was selected by the user.

			// No type selected means that all of the fields are good.

			if (WSOffice.WSSettings.GetIntegerValue("OLPNUMMAPPINGTYPE") == 0) 
			{
				return true; 
			}
			else if (WSOffice.WSSettings.GetIntegerValue("OLPNUMMAPPINGTYPE") == 1) 
			{
				return PhoneFields.CheckPDAFieldIndex(PhoneFields.GoodLinkFieldIndexes,index); 
			}
			else if (WSOffice.WSSettings.GetIntegerValue("OLPNUMMAPPINGTYPE") == 2) 
			{
				return PhoneFields.CheckPDAFieldIndex(PhoneFields.ActiveSyncFieldIndexes,index);
			}
			else if (WSOffice.WSSettings.GetIntegerValue("OLPNUMMAPPINGTYPE") == 4) 
			{
				return PhoneFields.CheckPDAFieldIndex(PhoneFields.PalmOSIndexes,index);
			}
			else if (WSOffice.WSSettings.GetIntegerValue("OLPNUMMAPPINGTYPE") == 5) 
			{
				return PhoneFields.CheckPDAFieldIndex(PhoneFields.WindowsMobileIndexes,index);
			}
			else if (WSOffice.WSSettings.GetIntegerValue("OLPNUMMAPPINGTYPE") == 6) 
			{
				return PhoneFields.CheckPDAFieldIndex(PhoneFields.OtherIndexes,index);
			}
			else if (WSOffice.WSSettings.GetIntegerValue("OLPNUMMAPPINGTYPE") == 3) 
			{
				return PhoneFields.CheckPDAFieldIndex(PhoneFields.BlackBerryFieldIndexes,index);
			}

			// An unrecognised mapping type is treated as unsupported.
			return false; 

		} // End IsValidPDASyncIndex


		/// <summary>
		/// Scans the table in order and stops at the first negative entry. A profile's supported
		/// slots must therefore sit together at the front of the table, because anything after a -1
		/// is never seen. The match test runs before the stop test, so searching for -1 returns
		/// true.
		/// </summary>
		private static bool CheckPDAFieldIndex(int[] fields, int index)
		{
			// This function will either return true if this index is valid for this search profile, or not.

			for (int ndx=0; ndx < fields.Length; ndx++)
			{
				if (fields[ndx] == index) return true;
				// Reaching -1 means the end of the configured list, so later padding is not
				// scanned.
				if (fields[ndx] < 0) return false;
			}
			return false;

		} // end CheckPDAFieldIndex
		

		public static int SetCIPhoneField(ref ContactItem ci, int index, string phone)
		{

			// This function sets the appropriate field of the contact item to the passed phone number.
			// It will return the Phone Field Index if sucessful and -1 if not sucessfull

			int rval = -1;

			try
			{

				// First make sure that the Phone Field is empty.

				string phoneval = GetCIPhoneFieldValueByIndex(ref ci, index);
				// The field is written only when it is currently empty. An existing number is
				// never overwritten, and that case returns -1.
				if (phoneval == null || phoneval.Length == 0)
				{
					switch (index)
					{
						case PhoneFields.Business2PhoneIndex: ci.Business2TelephoneNumber = phone; break;
						case PhoneFields.BusinessFaxPhoneIndex: ci.BusinessFaxNumber = phone; break;
						case PhoneFields.BusinessPhoneIndex: ci.BusinessTelephoneNumber = phone; break;
						case PhoneFields.CompanyMainPhoneIndex: ci.CompanyMainTelephoneNumber = phone; break;
						case PhoneFields.HomeFaxPhoneIndex: ci.HomeFaxNumber = phone; break;
						case PhoneFields.Home2PhoneIndex: ci.Home2TelephoneNumber = phone; break;
						case PhoneFields.HomePhoneIndex: ci.HomeTelephoneNumber = phone; break;
						case PhoneFields.OtherFaxPhoneIndex: ci.OtherFaxNumber = phone; break;
						case PhoneFields.MobilePhoneIndex: ci.MobileTelephoneNumber = phone; break;
						case PhoneFields.AssistantPhoneIndex: ci.AssistantTelephoneNumber = phone; break;
						case PhoneFields.CallbackPhoneIndex: ci.CallbackTelephoneNumber = phone; break;
						case PhoneFields.CarPhoneIndex: ci.CarTelephoneNumber = phone; break;
						case PhoneFields.PagerPhoneIndex: ci.PagerNumber = phone; break;
						case PhoneFields.RadioPhoneIndex: ci.RadioTelephoneNumber = phone; break;
						case PhoneFields.ISDNPhoneIndex: ci.ISDNNumber = phone; break;
						case PhoneFields.PrimaryPhoneIndex: ci.PrimaryTelephoneNumber = phone; break;
						case PhoneFields.OtherPhoneIndex: ci.OtherTelephoneNumber = phone; break;
						case PhoneFields.TelexPhoneIndex: ci.TelexNumber = phone; break;
						case PhoneFields.TTYTTDPhoneIndex: ci.TTYTDDTelephoneNumber = phone; break;
						// An index outside 0..18 writes nothing.
						default:
							return -1;
					}
					// The return value is the index that was filled, so callers can tell it apart
					// from the -1 failure.
					rval = index;
				}
				else
				{
					return -1; // Not sucessful
				}

			}
			catch(System.Exception e)
			{

				WSErrLog.ExceptionHandler(e);
				rval = -1;

			}

			return rval; 

		} // end func


		/// <summary>
		/// Exact, case-insensitive comparison against the fixed labels. A description with extra
		/// words does not match here, though it may match by synonym.
		/// </summary>
		public static int GetCIPhoneFieldIndexByLabelMatch(string dbdesc)
		{
			// This function takes the description of a database field
			// and uses it to determine if this contact item has any
			// fields that match the description.
			// This search is done one the label of the phone type

			try
			{
				
				// A null or empty description is no match, not an error.
				if (dbdesc == null || dbdesc.Length == 0) return -1;; 
				string tdbdesc = dbdesc.ToUpper(); 

				// Loop through the label list and check for null at each element 

				for (int ndx=0; ndx < AllLabels.Length; ndx++)
				{
					string testval = AllLabels[ndx].ToUpper(); 
					if (testval == tdbdesc) return ndx; 
				}

				// If we got to this point then there is no match in the outlook fields
				// for the db desc.

				return -1; 

			}
			catch(System.Exception e)
			{

				WSErrLog.ExceptionHandler(e);
				return -1;

			}

		} // end func


		/// <summary>
		/// Matches by containment rather than equality. The first row holding any synonym found
		/// anywhere in the upper-cased description wins, so row order decides ties. For example,
		/// "BUSINESS FAX" is in row 1 and is checked before "BUSINESS" in row 2.
		/// </summary>
		public static int GetCIPhoneFieldIndexBySynonymMatch(string dbdesc)
		{
			// This function takes the description of a database field
			// and uses it to determine if this contact item has any
			// fields that match the description.
			// This uses the synonym list to find the index position

			try
			{
				
				if (dbdesc == null || dbdesc.Length == 0) return -1; 
				string tdbdesc = dbdesc.ToUpper(); 

				// Loop through the synonym list and check to see if the synonym matches the description
				// matches.  Note that any of the sub elements of the row can be null.

				int indx =0; 
				foreach (string[] row in AllLabelSyns)
				{
					if (row != null && row.Length > 0)
					{
						foreach (string cell in row)
						{
							// An empty entry ends the row, so synonyms after it are ignored.
							if (cell == null || cell == string.Empty) break; 

							// The description is upper-cased but the synonyms are not, so a stored
							// synonym only matches if it is in upper case.
							if (tdbdesc.IndexOf(cell) >= 0) 
								return indx; 

						} // end foreach cell
					}
					// indx must advance for null rows too, so that it stays equal to the row's
					// phone-field index.
					indx ++;
				} // end foreach row 


				// If we got to this point then there is no match in the outlook fields
				// for the db desc.

				return -1; 

			}
			catch(System.Exception e)
			{

				WSErrLog.ExceptionHandler(e);
				return -1;

			}

		} // end func


		public static string GetCIPhoneFieldValueByIndex(ref ContactItem ci, int index)
		{
			// This function gets the Phone Number value from the Outlook item based on the index.
			// It also packages it for use.

			try
			{
				
				// Get the Phone Number

				string phone = null; 
				switch (index)
				{
					case PhoneFields.Business2PhoneIndex: phone = ci.Business2TelephoneNumber; break;
					case PhoneFields.BusinessFaxPhoneIndex: phone = ci.BusinessFaxNumber; break;
					case PhoneFields.BusinessPhoneIndex: phone = ci.BusinessTelephoneNumber; break;
					case PhoneFields.CompanyMainPhoneIndex: phone = ci.CompanyMainTelephoneNumber; break;
					case PhoneFields.HomeFaxPhoneIndex: phone = ci.HomeFaxNumber; break;
					case PhoneFields.Home2PhoneIndex: phone = ci.Home2TelephoneNumber; break;
					case PhoneFields.HomePhoneIndex: phone = ci.HomeTelephoneNumber; break;
					case PhoneFields.OtherFaxPhoneIndex: phone = ci.OtherFaxNumber; break;
					case PhoneFields.MobilePhoneIndex: phone = ci.MobileTelephoneNumber; break;
					case PhoneFields.AssistantPhoneIndex: phone = ci.AssistantTelephoneNumber; break;
					case PhoneFields.CallbackPhoneIndex: phone = ci.CallbackTelephoneNumber; break;
					case PhoneFields.CarPhoneIndex: phone = ci.CarTelephoneNumber; break;
					case PhoneFields.PagerPhoneIndex: phone = ci.PagerNumber; break;
					case PhoneFields.RadioPhoneIndex: phone = ci.RadioTelephoneNumber; break;
					case PhoneFields.ISDNPhoneIndex: phone = ci.ISDNNumber; break;
					case PhoneFields.PrimaryPhoneIndex: phone = ci.PrimaryTelephoneNumber; break;
					case PhoneFields.OtherPhoneIndex: phone = ci.OtherTelephoneNumber; break;
					case PhoneFields.TelexPhoneIndex: phone = ci.TelexNumber; break;
					case PhoneFields.TTYTTDPhoneIndex: phone = ci.TTYTDDTelephoneNumber; break;
				}

				// Empty strings are reported as null, so callers only need one check. An index
				// outside 0..18 also gives null.
				if (phone == null || phone.Length == 0) return null; 

				return phone; 

			}
			catch(System.Exception e)
			{

				WSErrLog.ExceptionHandler(e);
				return null;

			}

		} // end fun



		/// <summary>
		/// Translates a MAPI phone property selector into this class's slot index.
		/// </summary>
		public static int MAPIFieldSelectorToIndex(int MAPISelector)
		{
			// This function takes the passed MAPI selector value and converts it to an index.  
			// If there is no match then it returns zero.

			int rval; 

			try
			{
			
				switch (MAPISelector)
				{
					case MAPIConstants.Callback_FieldSelector: rval = CallbackPhoneIndex; break;
					case MAPIConstants.Business_FieldSelector: rval = BusinessPhoneIndex; break;
					case MAPIConstants.Home_FieldSelector: rval = HomePhoneIndex; break;
					case MAPIConstants.Primary_FieldSelector: rval = PrimaryPhoneIndex; break;
					case MAPIConstants.Business2_FieldSelector: rval = Business2PhoneIndex; break;
					case MAPIConstants.Mobile_FieldSelector: rval = MobilePhoneIndex; break;
					case MAPIConstants.Radio_FieldSelector: rval = RadioPhoneIndex; break;
					case MAPIConstants.Car_FieldSelector: rval = CarPhoneIndex; break;
					case MAPIConstants.Other_FieldSelector: rval = OtherPhoneIndex; break;
					case MAPIConstants.Pager_FieldSelector: rval = PagerPhoneIndex; break;
					case MAPIConstants.OtherFax_FieldSelector: rval = OtherFaxPhoneIndex; break;
					case MAPIConstants.BusinessFax_FieldSelector: rval = BusinessFaxPhoneIndex; break;
					case MAPIConstants.HomeFax_FieldSelector: rval = HomeFaxPhoneIndex; break;
					case MAPIConstants.Telex_FieldSelector: rval = TelexPhoneIndex; break;
					case MAPIConstants.ISDN_FieldSelector: rval = ISDNPhoneIndex; break;
					case MAPIConstants.Assistant_FieldSelector: rval = AssistantPhoneIndex; break;
					case MAPIConstants.Home2_FieldSelector: rval = Home2PhoneIndex; break;
					case MAPIConstants.TTYTDD_FieldSelector: rval = TTYTTDPhoneIndex; break;
					case MAPIConstants.Company_FieldSelector: rval = CompanyMainPhoneIndex; break;
					// 0 is also Business2PhoneIndex, so an unknown selector reads the same as
					// Business 2.
					default: rval = 0; break;
				}

			}
			catch(System.Exception e)
			{

				WSErrLog.ExceptionHandler(e);
				rval = 0;

			}

			return rval; 

		} // end fun



		/// <summary>
		/// Clears all 19 phone fields on the item. Failures are logged and then thrown on, so the
		/// caller sees a partial clear as an error.
		/// </summary>
		public static void NullOutCIPhoneFields(ref ContactItem ci)
		{
			// This function nulls all of the contact item phone fields.

			try
			{
			
				ci.Business2TelephoneNumber = null; 
				ci.BusinessFaxNumber = null; 
				ci.BusinessTelephoneNumber = null; 
				ci.CompanyMainTelephoneNumber = null; 
				ci.HomeFaxNumber = null; 
				ci.Home2TelephoneNumber = null; 
				ci.HomeTelephoneNumber = null; 
				ci.OtherFaxNumber = null; 
				ci.MobileTelephoneNumber = null; 
				ci.AssistantTelephoneNumber = null; 
				ci.CallbackTelephoneNumber = null; 
				ci.CarTelephoneNumber = null; 
				ci.PagerNumber = null; 
				ci.RadioTelephoneNumber = null; 
				ci.ISDNNumber = null; 
				ci.PrimaryTelephoneNumber = null; 
				ci.OtherTelephoneNumber = null; 
				ci.TelexNumber = null; 
				ci.TTYTDDTelephoneNumber = null; 

			}
			catch(System.Exception e)
			{

				WSErrLog.ExceptionHandler(e);
				throw e;

			}

		} // end fun


		/// <summary>
		/// Fills the phone strings from the contact, then applies the stored record IDs.
		/// ciwsridphone holds space-separated "index:WSRID:ReplicID" triples. For example, "8:12:A
		/// 6:40:B" sets slots 8 and 6 and returns 2.
		/// </summary>
		public static int InitCIPhoneNumberArray(ref ContactItem ci, ref PhoneSyncStruct[] cipna, string ciwsridphone)
		{
			// This function takes the passed cipna and ci and sets values up as appropriate
			// It returns the count of the number of WSRID situations it translated.

			// This function is void if there is no Contact Item


			if (ci == null) return 0; 

			// Built before the try block so that the catch can log which contact failed.
			string PrintContact = "\r\nCI Name: " + ci.LastNameAndFirstName + "\r\nValue: " + ciwsridphone;

			try
			{

				int WSRIDCount = 0; 				
	
				// Init the Phone Name Array
				// This loops through the set of phone name fields and fills in them out 
				// based upon the value returned.

				ClearCIPhoneNumberArray(ref cipna);
				for (int ndx = 0; ndx < cipna.Length; ndx ++)
				{
					// The array position is used as the phone-field index, so slot n holds field
					// n. Positions past 18 get null.
					cipna[ndx].CIPhoneString = GetCIPhoneFieldValueByIndex(ref ci, ndx); 
				}


				// This section builds the cipna for the WSRID.

				if (ciwsridphone != null && ciwsridphone.Length != 0)
				{

					string [] phones = ciwsridphone.Split(' '); 
					// The count is the number of triples, counted before they are validated.
					WSRIDCount = phones.Length; 

					for (int ndx=0; ndx<WSRIDCount; ndx ++)
					{
						string [] fields = phones[ndx].Split(':'); 

						// An entry without exactly three parts aborts the whole contact. After
						// logging, the exception is thrown on to the caller.
						if (fields.Length != 3)
							throw new System.Exception("Invalid Value at Contact WS RIDPhone at Index: " + ndx.ToString());

						// Take the appropriate field index and use it to create an index
						// in the phone name sync array

						int CIDNDX = Convert.ToInt32(fields[0]); 
						// The stored index must be below cipna.Length, or the lookup throws and
						// the contact is rejected. If an index repeats, the later triple
						// overwrites the earlier one.
						cipna[CIDNDX].CIWSRID = fields[1];
						cipna[CIDNDX].CIReplicID = fields[2];

					} // end for each CI WSRID Phone Field

				}  // end if have a CI WSRID Field to process

                return WSRIDCount;

			}
			catch(System.Exception e)
			{
				// Print the Offending Contact
				WSErrLog.ExceptionHandler(e);
				WSErrLog.WriteMsgToLogFile(PrintContact);
				throw e; 
			}

		} // end func InitCIPhoneNumberArray




		/// <summary>
		/// Resets every element in place through ref, leaving the array's length unchanged.
		/// </summary>
		public static void ClearCIPhoneNumberArray(ref PhoneSyncStruct[] cipna)
		{

			// This function takes the passed contact item phone name array and zeros out all of the values

			try
			{
				for (int ndx=0; ndx < cipna.Length; ndx ++)
				{
					PhoneFields.ClearPhoneSyncStruct(ref cipna[ndx]); 
				}

			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				throw e; 

			}

		} // end func


		/// <summary>
		/// Resets both IDs, the phone string, the sync state and the stored database values, so
		/// that the element starts from empty.
		/// </summary>
		public static void ClearPhoneSyncStruct(ref PhoneSyncStruct cipna)
		{
			/* This function clears the passed cipna element */

			try
			{
				cipna.CIReplicID = null; 
				cipna.CIWSRID = null; 
				cipna.CIPhoneString = null; 
				cipna.SyncState = SyncStates.NullState; 
				PhoneNumbers.ClearPhoneDBTableStruct(ref cipna.DBValues); 
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				throw e; 
			}


		} // end fun



		/* #### END STATIC MEMBER FUNCTIONS #### */



		/* #### PUBLIC VARIABLES  #### */
		

		/* Define the maximum number of possible CI phone fields */

		public const int TotalCIPhoneFields = 19;


		/* Define the index of each CI Phone Field as referenced
		in the synonym array string list and in the phone fields 
		io conversion map */ 

		public const int 
			Business2PhoneIndex = 0, 
			BusinessFaxPhoneIndex = 1, 
			BusinessPhoneIndex = 2, 
			CompanyMainPhoneIndex = 3, 
			HomeFaxPhoneIndex = 4, 
			Home2PhoneIndex = 5, 
			HomePhoneIndex = 6, 
			OtherFaxPhoneIndex = 7, 
			MobilePhoneIndex = 8,
			AssistantPhoneIndex = 9,
			CallbackPhoneIndex = 10,
			CarPhoneIndex = 11,
			PagerPhoneIndex = 12,
			RadioPhoneIndex = 13,
			ISDNPhoneIndex = 14, 
			PrimaryPhoneIndex = 15,
			OtherPhoneIndex = 16,
			TelexPhoneIndex = 17,
			TTYTTDPhoneIndex = 18;


		/* Define good values for inclusion in a phone fields
		io conversion map */ 

		public static string[] AllLabels = null; 
		
		public static string[][] AllLabelSyns = null; 

		private static int[] GoodLinkFieldIndexes = null; 
		private static int[] ActiveSyncFieldIndexes = null; 
		private static int[] PalmOSIndexes = null; 
		private static int[] WindowsMobileIndexes = null; 
		private static int[] OtherIndexes = null; 
		private static int[] BlackBerryFieldIndexes = null; 

	} // end PhoneFields
}
