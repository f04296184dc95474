/*
 * Keeps Outlook contacts in step with rows of a Persons table and with the phone-number and
 * email-address rows of each person, in both directions. A contact is linked through MAPI
 * properties that hold the person's ID and database name, and through tag strings that record, for
 * each Outlook field slot, the row version (WSRID) and ReplicID last synchronized.
 * SyncContactsWithDatabase compares those stored versions and the contact's modification stamp
 * with the database to choose a direction for each contact. CopyWSPersonToContacts and
 * CreateDBPersonFromContact import or export a single person. Phones and emails follow one
 * pattern: load rows into slot arrays, classify each slot's SyncState, then write the changes and
 * rebuild the tag string.
 */
using System;
using System.Text;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using WSOffice;
using Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;

namespace PrineVio
{
    /// <summary>
    /// Holds only static members, and the private constructor prevents instances. The only shared
    /// state is the two column lists, which the Persons query and the UPDATE builder both read.
    /// </summary>
    public class ContactsSync
    {
        private ContactsSync() {}

		/// <summary>
		/// Key columns read with every Persons query. WSROWID is converted to BIGINT and aliased
		/// WSRID so that SqlData.GetValue can read it as the row's version stamp.
		/// IsDBPersonRecDirty compares that stamp with the one stored on the contact, and
		/// MergeDBPersonsRecordIntoContact hands it back for storage.
		/// </summary>
		public static string StaticColumnsPersons = "ID," +
													"CONVERT(BIGINT,WSROWID)WSRID";

		/// <summary>
		/// Column list used by the SELECT in InitSqlDataReaderPersonsMaster and, after
		/// WSSqlFuncs.SplitSqlColumnNames splits it, by the UPDATE in
		/// MergeContactItemIntoDBPersons. ADDRESS_1 comes before ADDRESS_2, and COMADDRESS_1 before
		/// COMADDRESS_2, so the copy into Outlook sets the street before appending the second line.
		/// A column added here reaches the UPDATE's default case, which writes whatever
		/// GetContactFieldValue returns for it; that is null when the column has no case there.
		/// </summary>
		public static string SyncColumnsPersons = "HONORIFIC" +
												  ",FIRSTNAME" +
												  ",MIDDLE" +
												  ",LASTNAME" +
												  ",NICKNAME" +
										  		  ",SPOUSE" +
												  ",CATEGORY" +
												  ",TITLE" +
												  ",COMID" +
												  ",COMNAME" +
										  		  ",ASSISTNAME" +
												  ",REPNAME" +
												  ",HOMEPRIMARY" +
												  ",ADDRESS_1" +
												  ",ADDRESS_2" +
												  ",CITY" +
												  ",STATE" +
												  ",ZIP" +
												  ",COUNTRY" +
												  ",COMADDRESS_1" +
												  ",COMADDRESS_2" +
                                                  ",COMCITY" +
                                                  ",COMSTATE" +
                                                  ",COMZIP" +
                                                  ",COMCOUNTRY" +
                                                  ",STAFF_REP" +
     											  ",NOTES";

        //  Method to sync clients, represented in the IxroDor database by a
        //    Persons table record with the IxroDor ID value saved as a MS
        //    Outlook ContactItem property, with corresponding MS Outlook Contact items.
        //
        //  Phone numbers and email addresses are synchronized as well, between
        //    the MS Outlook contact item fields and the IxroDor "PhoneNumbers"
        //    and "EmailAddresses" table records, whose record IDs are buffered
        //    in custom properties on the Outlook ContactItem.
		public static bool SyncContactsWithDatabase(WSLoginInfo LoginData,
                                                    ref int nContactsSyncdDB,
                                                    ref int nContactsSyncdFolder,
                                                    ref int nConcurrencyConflicts)
        {
   			Outlook.ContactItem ci = null;

            SqlConnection cn = null;
            SqlCommand cmd = null;
            // rdr reads the Persons row, rdrpern is opened by PhoneNumbers.InitSqlDataReader and
            // rdrcnt by EmailAddresses.InitSqlDataReader. All three readers and cn are released at
            // the start of each linked contact and again in finally.
            SqlDataReader rdr = null;
            SqlDataReader rdrcnt = null;
            SqlDataReader rdrpern = null;

            // Stays null on success. The catch sets it to the cancel message or to the full
            // exception text, and finally turns it into the heading of the summary logged for the
            // pass.
            string strErr = null;

            // strWSSyncDBID and strWSSyncDBName link a contact to a person and a database. The
            // three RID strings hold the stored person row version and the phone and email tag
            // strings.
            string strWSSyncDBID = null;
            string strWSSyncDBName = null;
            string strWSSyncDBRID = null;
            string strWSSyncPhoneRIDs = null;
            string strWSSyncEmailRIDs = null;

            //  SyncActionContacts determines what Action to perform:
            //
            //  If the IxroDor ContactItem is "dirty", the ContactItem
            //  is the most up to date information and it is POSTED to
            //  the database and merged at the WSRID level for existing
            //  records or at the record ID level for numbers and email addresses.
            //  ContactItem LastModificationTime is UPATED,
            //
            //  If the IxroDor ContactItem is "clean", and a corresponding
            //  DB Person record exists and the ContactItem disagrees with the
            //  DB record, the DB information is posted to the ContactItem and
            //  merged at the WSRID level for existing records or at the record
            //  ID level for numbers and email addresses.
            //  ContactItem LastModificationTime is UPATED,
            //
            //  If the SyncAction setting is DoNothing, then no action is taken.

            int aiAction = 0;

            // Status text for one contact, passed to CheckAndPerformLogging. It is emptied through
            // Length = 0 before each contact's decision.
            StringBuilder sbStatLine = new StringBuilder(1024);
            // Counters reported in the summary written in finally. nUpdatedInDB, nUpdatedInFldr
            // and nConflicts are also copied to the ref parameters there, even when the pass ends
            // with an exception.
            int nFolderItems = 0;
            int nSkipped = 0;
            int nSkippedDiffDB = 0;
            int nWSCItems = 0;
            int nUpdatedInDB = 0;
            int nUpdatedInFldr = 0;
            int nAlreadySyncd = 0;
            int nNotFoundInDB = 0;
            int nConflicts = 0;
		    int garbageCounter = 0;

		    try
		    {
            // DoNothing returns true before any Outlook or database work. The return is inside the
            // try, so finally still runs and logs a summary with every counter at zero.
            int nAction = RegData.SyncActionContacts;
            if (nAction == WSSyncActions.DoNothing)
                return true;

            // The slot arrays are sized from the phone and email field tables once. The load calls
            // reuse them for every contact instead of allocating new ones.
            int MSPHONES = PhoneFields.Count;
            int MSEMAIL =  EmailFields.Count;
            PhoneSyncStruct[] CIPNA = new PhoneSyncStruct[MSPHONES];
            EmailSyncStruct[] CIEMA = new EmailSyncStruct[MSEMAIL];

            bool bMergePhoneNumbers = true;
            bool bMergeEmailAddresses = true;

            Connect.nsMAPINameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems);
			Outlook.MAPIFolder fldCntcts = Connect.nsMAPINameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
            Outlook.Items iContacts = fldCntcts.Items;
			string DBName = LoginData.DatabaseName;

			// The progress total is the full folder count, including items that are not contacts
			// and contacts that are not linked, because the bar is stepped once per item before
			// any filter applies.
			int nFolderItemsCount = iContacts.Count;
			nFolderItems = nFolderItemsCount;
			WSProcWrapper.SetProgressTotalBar2(nFolderItemsCount, "");

            // The items are listed first: deleting or moving a contact while Outlook enumerates
            // the folder would skip the contact after it.
            foreach (object contactItemObj in iContacts.Cast<object>().ToArray())
            {
                // perform garbage collection to minimize memory requirements
                if (++ garbageCounter > Constants.GarbageCollectionInterval)
                {
                    // Outlook items are COM objects whose runtime wrappers are released when they
                    // are finalized. Collecting and waiting for finalizers every
                    // GarbageCollectionInterval items stops a long pass from holding on to every
                    // item it has touched. The counter then starts again from zero.
                    GC.Collect(); GC.WaitForPendingFinalizers();
                    garbageCounter = 0;
                }

                // A negative return from the progress step means the user cancelled. The exception
                // carries WSLiterals.ProcessingCancelled, so the catch logs a cancel rather than a
                // failure, and finally still writes the counters.
                if (WSProcWrapper.StepProgressBar2("Synchronizing Contacts") < 0)
                    throw new Exception(WSLiterals.ProcessingCancelled);

			    // Items that are not ContactItem are skipped without being counted. They show up
			    // only in the folder total.
			    if (!(contactItemObj is Outlook.ContactItem))
                    continue;

                Application.DoEvents();     //Make sure contact items are visible.

                ci = (Outlook.ContactItem) contactItemObj;

                // Each string is reset so that nothing from the previous contact survives when a
                // property read below returns null.
                strWSSyncDBID = null; strWSSyncDBName = null; strWSSyncDBRID = null;
                strWSSyncPhoneRIDs = null; strWSSyncEmailRIDs = null;

                strWSSyncDBID = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSID);
                strWSSyncDBName = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSDB);
                // WSID holds the Persons ID and WSDB holds the database name. A contact is linked
                // only when both are present.
                if (strWSSyncDBID == null || strWSSyncDBID == String.Empty
                    || strWSSyncDBName == null || strWSSyncDBName == String.Empty)
                {
                    nSkipped ++;
                    continue;   //Contact not linked yet ?
                }

                // The comparison is exact and case-sensitive. For example, a contact linked to
                // database Sales is skipped while logged in to Archive and is counted in
                // nSkippedDiffDB.
                if (strWSSyncDBName != DBName)
                {
                    nSkippedDiffDB ++;
                    continue;   //Contact linked to another database
                }

                // Only contacts that pass both the link check and the database check count as
                // examined.
                nWSCItems ++;

                //Get a handle to a new database connection and open it.
			    WSSqlFuncs.CancelNamedSqlCommand(ref cmd);
                // Each linked contact starts with released readers and a newly opened connection.
                // Without this step, the previous contact's Persons reader would still be open
                // when the next query runs.
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdr);
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdrcnt);
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdrpern);
                WSSqlFuncs.CloseNamedSqlServerConnection(ref cn);

                WSSqlFuncs.OpenNamedSqlServerConnection(ref cn, LoginData.ToString());

                // Convert.ToInt32 throws FormatException when WSID is not a whole number. That
                // exception leaves the loop and ends the whole pass through the catch below.
                int lPersonsID = Convert.ToInt32(strWSSyncDBID);

                //Query Persons via SqlConnection
                InitSqlDataReaderPersonsMaster(ref cn, ref cmd, ref rdr,
                                               lPersonsID,
                                               bMergePhoneNumbers, bMergeEmailAddresses);
                // InitSqlDataReaderPersonsMaster closes the reader through CloseNamedSqlDataReader
                // when no row matches. A null reader here is taken to mean that the Persons row no
                // longer exists.
                if (rdr == null)
                {
                    // The contact is deleted from Outlook and counted in nNotFoundInDB.
                    // CheckAndPerformLogging is not called for it.
                    ci.Delete();
                    nNotFoundInDB ++;
                    continue;
                }

                //Initialize datareaders over Phones and Emails as well.
				PhoneNumbers.InitSqlDataReader(ref rdrpern, lPersonsID,
                                               PhoneNumbers.SUFFIX_PERSON, -1, LoginData.ToString());
				EmailAddresses.InitSqlDataReader(ref rdrcnt, lPersonsID,
                                                 PhoneNumbers.SUFFIX_PERSON, LoginData.ToString());

                // Versions stored at the last sync: the person's WSRID and the phone and email tag
                // strings. Each tag entry has the form slot:WSRID:ReplicID.
                strWSSyncDBRID = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSRIDPerson);
                strWSSyncPhoneRIDs = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSRIDPhone);
                strWSSyncEmailRIDs = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSRIDEmail);

                bool bSyncIsNeeded = false;
                bool bCItemIsNewer = false;
                bool bDBRecIsNewer = false;
                bool bPhoneAreOutOfSync = false;
                bool bEmailAreOutOfSync = false;

				// Four independent checks run here: the contact's modification time against its
				// stored stamp, the Persons WSRID against the stored one, and the phone and email
				// slot comparisons. The two load calls also fill CIPNA and CIEMA, which the
				// OverwriteDatabase branch passes on to the merge, so they always run.
				bCItemIsNewer = IsContactItemDirty(ref ci);
				bDBRecIsNewer = IsDBPersonRecDirty(ref rdr,
                                                   strWSSyncDBID, strWSSyncDBRID);
                bPhoneAreOutOfSync = LoadPhoneNumArrayAndSyncCheck(ref rdrpern, ref ci,
                                                                   ref CIPNA,
                                                                   strWSSyncDBID,
                                                                   strWSSyncPhoneRIDs);
                bEmailAreOutOfSync = LoadEmailArrayAndSyncCheck(ref rdrcnt, ref ci,
                                                                ref CIEMA,
                                                                strWSSyncDBID,
                                                                strWSSyncEmailRIDs);
                // bSyncIsNeeded means that the person row, or a phone or email slot, differs from
                // what the contact last stored. The contact's own edits are tracked separately in
                // bCItemIsNewer.
                bSyncIsNeeded = (bDBRecIsNewer
                                 || bPhoneAreOutOfSync
                                 || bEmailAreOutOfSync) ? true : false;

                sbStatLine.Length = 0;
                // A conflict is a database-side change plus a local edit. The configured conflict
                // action then chooses the outcome: a move or copy to the conflicts folder is
                // handled by the first switch below, and any other value goes straight to the
                // second switch.
                if (bSyncIsNeeded && bCItemIsNewer != false)
                {
                    nConflicts ++;
					sbStatLine.Append("Sync Concurrency Conflict; ");
					// ConflictActionContacts may itself be OverwriteDatabase or OverwriteOutlook,
					// and the posting switch then handles it like a one-sided change. A value with
					// no case in either switch leaves both sides unchanged, but the conflict is
					// still counted.
					aiAction = RegData.ConflictActionContacts;
                }
                else if (bSyncIsNeeded && RegData.SyncActionContacts != WSSyncActions.SyncToDatabase)
                    aiAction = WSSyncConflicts.OverwriteOutlook;
                else if (bCItemIsNewer && RegData.SyncActionContacts != WSSyncActions.SyncToOutlook)
                    aiAction = WSSyncConflicts.OverwriteDatabase;
                else
                {
                    // Reached when neither side changed, and also when the mode blocks a one-sided
                    // change. With SyncToDatabase, a change made only in the database lands here.
                    // With SyncToOutlook, an edit made only in the contact does. Such contacts are
                    // still counted as already synchronized.
                    aiAction = WSSyncConflicts.DoNothing;
                    sbStatLine.Append("Previously Sync'd - No Action Required");
                    nAlreadySyncd ++;
                }

                // This switch runs before the posting switch because it may rewrite aiAction. The
                // copy action saves a copy in the conflicts folder and then becomes
                // OverwriteOutlook, so the database wins. The move action only moves the contact,
                // and the second switch has no case for it, so nothing is merged.
                switch(aiAction)
                {
                    case WSSyncConflicts.MoveConflictsNoUpdate:
                        // The contact leaves the Contacts folder, so later passes over that folder
                        // will not find it there. No merge runs for it in this pass.
                        ci.Move(OfficeUI.WSConflictsContactsFolder);
                        sbStatLine.Append("Contact Moved; ");
                        break;

                    case WSSyncConflicts.CopyConflictsWithUpdate:
                        // The copy is made first, so the version kept in the conflicts folder
                        // holds the contact's local edits before the database values overwrite ci.
                        Outlook.ContactItem ciwsq =
                                   (Outlook.ContactItem) ci.Copy();
                        ciwsq.Move(OfficeUI.WSConflictsContactsFolder);
                        aiAction = WSSyncConflicts.OverwriteOutlook;
                        sbStatLine.Append("Contact Copied; ");
                        break;
                }

                switch (aiAction)
                {
                    //  Post ContactItem to the database records.
                    case WSSyncConflicts.OverwriteDatabase:
                        // The WSRID just read from the reader, not the one stored on the contact,
                        // becomes the UPDATE key. The update therefore succeeds unless the row
                        // changes between this read and the write.
                        string strDBWSRID = SqlData.GetValue(ref rdr, "WSRID");
                        // linking is false here, so COMNAME is not written, and the number types
                        // for new phones are taken from the slots loaded above.
                        MergeContactItemIntoAllDBTables(LoginData, ref ci,
                                                        strWSSyncDBID, strDBWSRID,
                                                        ref CIPNA, ref CIEMA,
                                                        false);
                        nUpdatedInDB ++;
                        sbStatLine.Append("Database Record Updated; ");
                        break;

                    case WSSyncConflicts.OverwriteOutlook:
                        //Merge database records into ContactItem via direct assignment of
                        //corresponding IxroDor and Outlook properties/fields, then save it.
                        if (bDBRecIsNewer)
                        {
                            // Addresses are cleared first because the copy skips null columns and
                            // builds the street by appending ADDRESS_2. Without clearing, old
                            // lines would remain or be doubled.
                            NullOutHomeAndWorkAddresses(ref ci);
                            // strWSSyncDBRID receives the row's WSRID and is stored on the
                            // contact, so the next pass sees the person row as clean.
                            MergeDBPersonsRecordIntoContact(ref rdr, ref ci, ref strWSSyncDBRID);
                            WSParse.SetStringInObjectsMAPIProperties(ci, strWSSyncDBRID, WSItemProps.WSRIDPerson);
                        }

                        if (bPhoneAreOutOfSync)
				        {
							// The tag string is cleared because
							// ImportDBPhoneRecordsIntoContactItem rebuilds every phone slot from
							// the database, and the rebuilt string replaces the stored one. The
							// contact-form display selectors are then reset to match the numbers
							// just written.
							strWSSyncPhoneRIDs = null;
                            ImportDBPhoneRecordsIntoContactItem(LoginData, ref ci,
                                                                ref strWSSyncPhoneRIDs,
            										            lPersonsID,
                                                                PhoneNumbers.SUFFIX_PERSON);
                            WSParse.SetStringInObjectsMAPIProperties(ci, strWSSyncPhoneRIDs, WSItemProps.WSRIDPhone);
                            SetDisplayFieldsForContactForm(ref ci);
                        }

                        if (bEmailAreOutOfSync)
				        {
                            strWSSyncEmailRIDs = null;
                            ImportDBEmailRecordsIntoContactItem(LoginData, ref ci,
                                                                ref strWSSyncEmailRIDs,
                                                                lPersonsID,
                                                                PhoneNumbers.SUFFIX_PERSON);
                            WSParse.SetStringInObjectsMAPIProperties(ci, strWSSyncEmailRIDs, WSItemProps.WSRIDEmail);
                        }

                        // FinalizeWSContactFields may switch the selected mailing address to
                        // business. SaveAndTimeStampContact then saves the contact and stores its
                        // new modification time, so it reads as clean on the next pass.
                        FinalizeWSContactFields(ref ci);
                        SaveAndTimeStampContact(ref ci);
                        nUpdatedInFldr ++;
                        sbStatLine.Append("Outlook Contact Updated; ");
                        break;
                }

                // Every examined contact that reaches this point is logged, including those
                // needing no action. rdr is still positioned on the Persons row, which the logging
                // reads for STAFF_REP and CATEGORY.
                CheckAndPerformLogging(cmd, rdr, ci,
                                        lPersonsID, sbStatLine.ToString(),
                                        Actions.AAKCurrentSync);
                ci = null;
            }

			return true;
			}
			catch(Exception e)
			{
                // A cancellation is logged by its message only, while any other failure is logged
                // with its full exception text. The exception is rethrown after finally has
                // written the summary.
                strErr = e.Message == WSLiterals.ProcessingCancelled ? e.Message : e.ToString();
                throw e;
			}
			finally
			{
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdr);
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdrcnt);
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdrpern);
                WSSqlFuncs.CloseNamedSqlServerConnection(ref cn);
                ci = null;
                // A final collection releases the Outlook item wrappers touched during the pass.
                GC.Collect(); GC.WaitForPendingFinalizers();

                // For example, a cancelled run logs "Synchronizing Existing Contacts" followed by
                // the cancel literal and the counters. An error instead produces the "Processing
                // Halted with Errors" text followed by the exception.
                if (strErr == null)
                    strErr = WSLiterals.ProcessingSuccessful;
                else if (strErr != WSLiterals.ProcessingCancelled)
                    strErr = "Processing Halted with Errors - Error reported:\r\n\r\n" + strErr;

                strErr = "\r\nSynchronizing Existing Contacts "
                    + strErr
                    + ":" + "\r\n\r\n   "
                    + nFolderItems.ToString() + "\tContacts Items in Folder\r\n   "
                    + nSkipped.ToString() + "\tContacts Skipped - Non-IxroDor\r\n   "
                    + nSkippedDiffDB.ToString() + "\tContacts Skipped - Different DB\r\n   "
                    + nWSCItems.ToString() + "\tWS Contact Items Examined\r\n   "
                    + nUpdatedInDB.ToString() + "\tWS Contacts Updated in DB\r\n   "
                    + nUpdatedInFldr.ToString() + "\tWS Contacts Updated in Folder\r\n   "
                    + nAlreadySyncd.ToString() + "\tWS Contacts No Update Needed\r\n   "
                    + nNotFoundInDB.ToString() + "\tWS Contacts Not Found in DB\r\n   "
                    + nConflicts.ToString() + "\tConcurrency Conflicts\r\n\r\n";

                WSErrLog.WriteMsgToLogFile(strErr);

                // The ref outputs are assigned in finally, so callers get the counts even when the
                // exception propagates.
                nContactsSyncdDB = nUpdatedInDB;
                nContactsSyncdFolder = nUpdatedInFldr;
                nConcurrencyConflicts = nConflicts;
			}
		}//End Sync Contacts


        //  Method to copy a IxroDor Persons record, with its phone numbers
        //  and email addresses, into a new or an existing Outlook ContactItem.
        public static DialogResult CopyWSPersonToContacts(WSLoginInfo LoginData,
                                                          ref Outlook.MAPIFolder fldContacts,
                                                          ref Outlook.MAPIFolder fldDeleted,
                                                          ref Outlook.Items iContacts,
                                                          int nPerID, int nTotIDCount,
                                                          ref bool bYesToAll, ref bool bUpdate)
		{
            // Returns Yes when a contact was created or updated, and No when the person row is
            // missing or the user declined. Returns Cancel when the user cancelled, and None when
            // the person has no last name to build a duplicate filter from. bYesToAll and bUpdate
            // carry the user's dialog choice from one call to the next across a batch of
            // nTotIDCount IDs.
            SqlDataReader rdr = null;
            SqlCommand cmd = null;
            SqlConnection cn = null;
            Outlook.ContactItem ci = null;
            Outlook.Items i = null;
            FormDupsDetected fmDups = null;

		    try
		    {
                WSSqlFuncs.OpenNamedSqlServerConnection(ref cn, LoginData.ToString());
				InitSqlDataReaderPersonsMaster(ref cn, ref cmd, ref rdr, nPerID,
											   false, false);
    		    // A null reader after the query is taken to mean that the person does not exist,
    		    // so nothing is created.
    		    if (rdr == null)
                    return DialogResult.No;

                //If user opted to update/merge into existing/duplicate contact item
                //build filter to find possible candidates.
                if (!bYesToAll || bUpdate)
                {
                    // With no Items collection to search, no duplicate can be found and a new
                    // contact is created below.
                    if (iContacts != null)
                    {
                        //  Build a filter string for the Items.Restrict command
                        //  to return a list of possible duplicates.
                        string strFltr = null;
                        // A person without a last name gives no filter, so the call ends with
                        // DialogResult.None and creates nothing.
                        if (!BuildDupCheckFilterString(ref rdr, ref strFltr))
                            return DialogResult.None;

                        // Items.Restrict returns the contacts whose names match exactly. The
                        // Outlook collection it returns is indexed from 1.
                        i = iContacts.Restrict(strFltr);

                        if (i.Count > 0)
                        {
                            // Under yes-to-all this block is reached only with update on, so the
                            // first match is reused without asking the user.
                            if (bYesToAll)
                            {
                                if (bUpdate)
                                {
                                    ci = (Outlook.ContactItem) i[1];
                                }
                            }
                            else
                            {
                                DialogResult enResult;
                                object oDups = i;
                                // The dialog receives the match list and may change
                                // UpdateSelected, which is copied back to bUpdate so that later
                                // calls keep the choice. Ignore turns on yes-to-all for the rest
                                // of the batch. Yes and any other result continue with this
                                // person.
                                fmDups = new FormDupsDetected(ref oDups);
                                fmDups.TotalIDsToBeProcessed = nTotIDCount;
                                fmDups.UpdateSelected = bUpdate;
                                enResult = fmDups.ShowDialog();
                                bUpdate = fmDups.UpdateSelected;
                                switch (enResult)
                                {
                                    case DialogResult.Cancel:
                                        return DialogResult.Cancel;
                                    case DialogResult.No:
                                        return DialogResult.No;
                                    case DialogResult.Ignore:
                                        bYesToAll = true;
                                        break;
                                }

                                if (bUpdate)
                                {
                                    // SelectedCIIndex counts from 0, while Outlook collections
                                    // count from 1. For example, index 2 gives j = 3. A selection
                                    // of -1 gives 0, which is out of range, so the first match is
                                    // used.
                                    int j = fmDups.SelectedCIIndex + 1;
                                    if (j < 1 || j > i.Count)
                                        j = 1;

                                    ci = (Outlook.ContactItem) i[j];
                                }

                            }
                        }
                    }
                }

				//Update ci or Create a new contact from database info.
                string action = null;
                bool bNewCI = false;
                if (ci == null)
                {
                    action = "New contact created";
                    // A contact is created only when no existing one was chosen. bNewCI lets the
                    // merge record the originating database on it.
                    ci = (Outlook.ContactItem) Connect.applicationObject.CreateItem(Outlook.OlItemType.olContactItem);
                    bNewCI = true;
                }
                else if (bUpdate)
                {
                    // Before an existing contact is overwritten, a copy is kept in the conflicts
                    // folder. Its addresses are then cleared so that the database address lines
                    // replace the old ones rather than join them.
                    Outlook.ContactItem ciwsq =
                               (Outlook.ContactItem) ci.Copy();
                    ciwsq.Move(OfficeUI.WSConflictsContactsFolder);

                    NullOutHomeAndWorkAddresses(ref ci);
                    action = "Existing contact updated";
                }

                //Merge in other fields.
				int id = MergeAllDBContactTablesIntoContact(LoginData, ref rdr, ref ci, bNewCI);

                // The merge returns the person ID read from the row, and it is logged against the
                // import activity with the action text chosen above.
                CheckAndPerformLogging(cmd, rdr, ci,
                                        id, action,
                                        Actions.AAKCurrentImport);
                return DialogResult.Yes;
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
                throw e;
		    }
			finally
			{
                // fmDups is disposed here so the dialog is released on every exit path, including
                // the early returns after ShowDialog.
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdr);
                WSSqlFuncs.CloseNamedSqlServerConnection(ref cn);
                if (fmDups != null)
                    fmDups.Dispose();
                rdr = null;
                cmd = null;
                cn = null;
                ci = null;
			}
        }//End CopyWSPersonToContacts


        //  Method to create a Persons database record from an Outlook ContactItem.
        public static int CreateDBPersonFromContact(WSLoginInfo LoginData,
                                                    ref Outlook.ContactItem ci,
                                                    ref AddPersonsOptions apo,
                                                    string actnote)
		{
		    try
		    {
				// Returns -1 when contact export is off. Returns 0 when the duplicate check
				// neither found a person nor allowed an insert. Otherwise returns the ID of the
				// person the contact now links to, which may be an existing duplicate. A failed
				// insert throws.
				if (WSSettings.GetBooleanValue("OLCONTACTEXPORTENABLED") == false)
				    return -1;

				NameAddr na = new NameAddr();
                na.First = ci.FirstName;
                na.Last = ci.LastName;
                na.Middle = ci.MiddleName;
                // The contact's Title fills the honorific, matching the HONORIFIC to Title mapping
                // in SetContactFieldValue. JobTitle is mapped to TITLE separately.
                na.Honorific = ci.Title;

                int nNewPerID = 0;
                int nDupID = -1;
                ImpDoc impdoc = new ImpDoc();
                // impdoc receives the run defaults and then, from the duplicate check, the type
                // and ID of any matching entity.
                WSProcWrapper.GetWinRunDefaults(ref impdoc);

                // AP_AUTO_INSERT skips the duplicate check and always creates a new person.
                if (apo.DupAction == (int)UtlDefine.AP_DUP_ACTION.AP_AUTO_INSERT)
                {
                    nDupID = 0;
                }
                else
                {
                    try
                    {
                        WSProcWrapper.CheckForDuplicatesSimple(ref na,
                                apo.DupAction, ref nDupID, ref impdoc);
                    }
                    catch (Exception e)
                    {
                        WSErrLog.WriteMsgToLogFile("Catch from (WSParse).CheckForDuplicatesSimple()");
                        WSErrLog.ExceptionHandler(e);
                        throw e;
				    }
                }

                // When nDupID is 1, the contact is linked to the entity found by the check, but
                // only if it is a person ($PER$) with a positive ID; otherwise 0 is returned and
                // nothing is written. When nDupID is 0, a new person is inserted. Any other value
                // returns 0.
                if (nDupID == 1)
                {
                    if (impdoc.nEntID <= 0 || impdoc.EntType != "$PER$")
                        return 0;
                    nNewPerID = impdoc.nEntID;
                }
                else if (nDupID == 0)
                {
                    // A missing last name is replaced by WSLiterals.UnknownNullLastName, the same
                    // substitute the UPDATE uses for LASTNAME.
                    if (na.Last == null || na.Last == String.Empty)
                        na.Last = WSLiterals.UnknownNullLastName;

                    nNewPerID = WSProcWrapper.AddNewPersonToDBSimple(ref na, ref apo,
                                                actnote);

                    // A new ID of 0 or less aborts with an exception that names the contact. The
                    // outer catch logs it and rethrows.
                    if (nNewPerID <= 0)
                    {
                        const string strMsg = "Error Creating DB Persons Record (";
                        throw new Exception(strMsg + nNewPerID.ToString() + ") for " + ci.LastName + ", " + ci.FirstName);
                    }
                }
                else
                    return 0;

    			if (nNewPerID <= 0)
                    return nNewPerID;

                SqlDataReader rdr = null;
                string IDVal = nNewPerID.ToString();
                string strWSDBRID = null;
                string strEmailBuf = null;
                string strPhoneBuf = null;

                // The current WSRID of the new or matched row becomes the UPDATE key for the merge
                // below.
                SqlData.GetSingleInstDBWSRID(LoginData.ToString(), WSTables.TableName(WSTableID.Person),
                                     "ID = " + IDVal, ref strWSDBRID);

                PhoneSyncStruct[] CIPNA = new PhoneSyncStruct[PhoneFields.Count];
                EmailSyncStruct[] CIEMA = new EmailSyncStruct[EmailFields.Count];

                strPhoneBuf = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSRIDPhone);
                strEmailBuf = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSRIDEmail);
                // rdr is null here, so no database phone or email rows are loaded. Each contact
                // number without a stored ReplicID therefore classifies as NewRecordInOutlook and
                // is inserted by the merge, linked to this person.
                LoadPhoneNumArrayAndSyncCheck(ref rdr, ref ci, ref CIPNA,
                                              IDVal, strPhoneBuf);
                LoadEmailArrayAndSyncCheck(ref rdr, ref ci, ref CIEMA,
                                           IDVal, strEmailBuf);

                // linking is true, so COMNAME is written. The first home, business and
                // primary-email types are decided from counts of the rows the person already has.
                MergeContactItemIntoAllDBTables(LoginData,
                                                ref ci, IDVal, strWSDBRID,
                                                ref CIPNA, ref CIEMA, true);

                // Attachments are imported after the data merge. That method logs its own failures
                // and returns -1 instead of throwing, so an attachment error still lets the person
                // ID be returned.
                ImportAllContactAttachmentsToDataBase(ci, nNewPerID);

                return nNewPerID;
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
                throw e;
		    }
        }


        //  Method to sync merge an existing Persons entry/entries
        //  into an Outlook ContactItem.
		public static int MergeAllDBContactTablesIntoContact(WSLoginInfo LoginData,
                                                             ref SqlDataReader rdr,
                                                             ref Outlook.ContactItem ci,
                                                             bool isnewci)
		{
		    try
		    {
                // Expects rdr to be positioned on a Persons row, as InitSqlDataReaderPersonsMaster
                // leaves it. The ID column supplies the person ID used for the phone and email
                // queries and for the link properties.
                string strVal = SqlData.GetValue(ref rdr, "ID");
                int id = Convert.ToInt32(strVal);

                //Merge in database fields.
                string CWSDBRID = null;
                // CWSDBRID receives the row's WSRID and is stored as the person version, so the
                // first sync after an import sees the row as clean.
                MergeDBPersonsRecordIntoContact(ref rdr, ref ci, ref CWSDBRID);
                WSParse.SetStringInObjectsMAPIProperties(ci, CWSDBRID, WSItemProps.WSRIDPerson);

                //Import and merge phone number fields into appropriate slots
                string TAGFld = null;
                // Phones are imported before the display selectors are set, because
                // SetDisplayFieldsForContactForm picks selectors from the phone fields that are
                // now filled.
                ImportDBPhoneRecordsIntoContactItem(LoginData, ref ci, ref TAGFld, id,
                                                    PhoneNumbers.SUFFIX_PERSON);

                WSParse.SetStringInObjectsMAPIProperties(ci, TAGFld, WSItemProps.WSRIDPhone);
                SetDisplayFieldsForContactForm(ref ci);

                TAGFld = null;
                // TAGFld is reset first. The email import leaves it unchanged when no address is
                // tagged, so null is stored in that case.
                ImportDBEmailRecordsIntoContactItem(LoginData, ref ci, ref TAGFld, id,
                                                    PhoneNumbers.SUFFIX_PERSON);

                WSParse.SetStringInObjectsMAPIProperties(ci, TAGFld, WSItemProps.WSRIDEmail);

                string strDBRowID = id.ToString();
                // These properties let the contact pass the linked and same-database checks in
                // SyncContactsWithDatabase.
                WSParse.SetStringInObjectsMAPIProperties(ci, strDBRowID, WSItemProps.WSID);
                WSParse.SetStringInObjectsMAPIProperties(ci, "$PER$", WSItemProps.WSEntType);
                WSParse.SetStringInObjectsMAPIProperties(ci, LoginData.DatabaseName, WSItemProps.WSDB);
                WSParse.SetStringInObjectsMAPIProperties(ci, LoginData.UserName, WSItemProps.WSSyncdAsUser);
                // The OriginalDB property is written only for contacts created by the import.
                if (isnewci)
                    WSParse.SetStringInObjectsMAPIProperties(ci, LoginData.DatabaseName, WSItemProps.OriginalDB);

                WSParse.SetMemoOnlyDBIDUserProperty(ci, strDBRowID);
                FinalizeWSContactFields(ref ci);
                // The final save and stamp make IsContactItemDirty report the contact as clean
                // until the user edits it.
                SaveAndTimeStampContact(ref ci);

                return id;
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
                throw e;
		    }
		}


        //  Utility function to determine if contact item primary keys
        //  are properly set, to avoid useless operations/tests.
		public static bool IsContactItemLinkedToAnyDB(ref Outlook.ContactItem ci)
		{
		    try
		    {
				// Applies the same test the sync loop uses inline: both the ID property and the
				// database-name property must be non-empty. Any exception is logged and reported
				// as not linked.
				if (ci == null) return false;
                string wsid = null;
                string wsdb = null;

				wsid = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSID); // "_WindowSearchKey");
                if (wsid == null || wsid == string.Empty) return false;

                wsdb = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSDB);//"_SourceDb");
                if (wsdb == null || wsdb == string.Empty) return false;

				return true;
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
				return false;
		    }
		}//End IsContactItemLinkedToAnyDB



        //  Open a data reader over the Persons record with the given ID
        //  and position it on that record.
		public static bool InitSqlDataReaderPersonsMaster(ref SqlConnection cn,
                                                          ref SqlCommand cmd,
                                                          ref SqlDataReader rdr,
                                                          int nPerID,
                                                          bool bUsePrepare,
                                                          bool b1stCall)
        {
		    try
		    {
                // The ID is passed as a typed parameter. Only the table name and the fixed column
                // lists are concatenated into the SQL text.
                SqlParameter nIDParam = new SqlParameter();
                nIDParam.ParameterName = "@ID";
                nIDParam.Direction = ParameterDirection.Input;
                nIDParam.SqlDbType = SqlDbType.Int;
                nIDParam.Value = nPerID;

                cmd = new SqlCommand("SELECT " + StaticColumnsPersons
                                              + ","
                                              + SyncColumnsPersons
                +    " FROM " + WSTables.TableName(WSTableID.Person)
                +   " WHERE ID = @ID", cn);
				cmd.Parameters.Add(nIDParam);

                // The reader is left open on cn for the caller, which owns it and closes it
                // through CloseNamedSqlDataReader.
                rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);

                // When no row matches, the reader is closed here and false is returned. On success
                // the reader is already positioned on the row, so callers read columns without
                // calling Read.
                if (!rdr.Read())
                {
                    WSSqlFuncs.CloseNamedSqlDataReader(ref rdr);
                    return false;
                }

                return true;
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
                // On any failure the reader is closed before the exception is rethrown.
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdr);
                throw e;
		    }
		}//End InitSqlDataReaderPersonsMaster


        //
		private static void CheckAndPerformLogging(SqlCommand cmd,
                                                   SqlDataReader rdr,
                                                   Outlook.ContactItem ci,
                                                   int nciwsid,
                                                   string actiondesc,
                                                   WSActivity wsact)
        {
		    // Writes to the log and then records the action against the person through wsact. Any
		    // exception is logged and not rethrown, so logging cannot stop a sync or an import.
		    try
		    {
                // AAKOUTLOOKLOGFILE adds one line per contact: the person ID, the contact's name
                // and the action text.
                if (WSSettings.GetBooleanValue("AAKOUTLOOKLOGFILE"))
                {
                    WSErrLog.WriteMsgToLogFile(
                        nciwsid.ToString()
                        + " " + ci.LastNameAndFirstName
                        + " - " + actiondesc);
                }

                if (wsact != null)
                {
                    string strSuffix = PhoneNumbers.SUFFIX_PERSON;
                    // STAFF_REP and CATEGORY are read from the row the reader is still positioned
                    // on. Both callers pass a reader that has not moved past the Persons row.
                    if (cmd != null && rdr != null)
                    {
                        int i = rdr.GetOrdinal("STAFF_REP");
                        if (rdr.IsDBNull(i) == false)
                            wsact.CheckAddStaffRepUserLink(rdr.GetString(i));

                        i = rdr.GetOrdinal("CATEGORY");
                        if (rdr.IsDBNull(i) == false)
                        {
                            // A CATEGORY of 1 switches the entity suffix for the link from
                            // SUFFIX_PERSON to SUFFIX_CONTACT. The cast requires the column value
                            // to be an int.
                            int nVal = (int) rdr.GetValue(i);
                            if (nVal == 1)
                                strSuffix = PhoneNumbers.SUFFIX_CONTACT;
                        }
                    }

                    // A link and notes entry is added when either setting is on, using the person
                    // ID and the status text built by the caller.
                    if (WSSettings.GetBooleanValue("AAKOUTLOOKLOGLINKS")
                        || WSSettings.GetBooleanValue("AAKOUTLOOKLOGNOTES"))
                    {
                        wsact.InsertEntityLinkAndAppendNotes(nciwsid,
                            ci.LastNameAndFirstName,
                            strSuffix, 0, actiondesc);
                    }
                }
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
		    }
		}//End CheckAndPerformLogging


        //  Method to sync merge an Outlook ContactItem into
        //  an existing Persons row/record via a SQL UPDATE.
        //  In this case, the UPDATE will occur on the database
        //  vs the Contactitem.
		private static void MergeContactItemIntoAllDBTables(WSLoginInfo LoginData,
                                                            ref Outlook.ContactItem ci,
                                                            string ciwsid,
                                                            string ciwsridperson,
                                                            ref PhoneSyncStruct[] cipna,
                                                            ref EmailSyncStruct[] ciema,
                                                            bool linking)
        {
		    try
		    {
		        // Each result starts at -1 and becomes 0 when its merge succeeds.
		        int errperson = -1;
				int errphone = -1;
				int erremail = -1;
                string ciwsridphone = null;
                string ciwsridemail = null;

			    errperson = MergeContactItemIntoDBPersons(LoginData, ref ci,
                                                          ciwsid, ciwsridperson,
                                                          linking);

                errphone = MergeContactPhonesIntoDB(LoginData, ref ci, ref cipna,
                                                    ciwsid,
                                                    ref ciwsridphone, linking);
                erremail = MergeContactEmailsIntoDB(LoginData, ref ci, ref ciema,
                                                    ciwsid,
                                                    ref ciwsridemail, linking);

				// The phone and email merges return 0 whenever they finish. This block therefore
				// runs for any contact with a non-empty ciwsid, even when the Persons UPDATE
				// matched no row.
				if (errperson == 0 || errphone == 0 || erremail == 0)
				{
                    string CWSDBRID = ciwsridperson;
                    // A successful UPDATE gives the Persons row a new WSROWID, so it is read back
                    // and stored on the contact. If the contact kept the old value,
                    // IsDBPersonRecDirty would report the record as changed on the next sync and
                    // pull the contact's own edit back over it. A failed UPDATE keeps the row
                    // version the merge started from.
                    if (errperson == 0)
                        SqlData.GetSingleInstDBWSRID(LoginData.ToString(), WSTables.TableName(WSTableID.Person),
                                                     "ID = " + ciwsid, ref CWSDBRID);

                    // The link properties are rewritten in full. This also links a contact
                    // exported for the first time by CreateDBPersonFromContact.
                    WSParse.SetStringInObjectsMAPIProperties(ci, ciwsid, WSItemProps.WSID);
                    WSParse.SetStringInObjectsMAPIProperties(ci, "$PER$", WSItemProps.WSEntType);
                    WSParse.SetStringInObjectsMAPIProperties(ci, LoginData.DatabaseName, WSItemProps.WSDB);
                    WSParse.SetStringInObjectsMAPIProperties(ci, LoginData.UserName, WSItemProps.WSSyncdAsUser);
                    WSParse.SetStringInObjectsMAPIProperties(ci, CWSDBRID, WSItemProps.WSRIDPerson);
                    WSParse.SetStringInObjectsMAPIProperties(ci, ciwsridphone, WSItemProps.WSRIDPhone);
                    WSParse.SetStringInObjectsMAPIProperties(ci, ciwsridemail, WSItemProps.WSRIDEmail);

                    WSParse.SetMemoOnlyDBIDUserProperty(ci, ciwsid);

                    // Without the person's UPDATE the contact keeps its old sync stamp, so it stays
                    // newer than the database and the next sync posts it again.
                    if (errperson == 0)
                        SaveAndTimeStampContact(ref ci);
                    else
                        ci.Save();

                    // The change notice for the person is sent only after the contact has been
                    // saved.
                    WSParse.SendDBRecordChanged(WSTableID.Person,
                                                2,
                                                ciwsid);
				}
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
                throw e;
		    }
        }//End MergeContactItemIntoAllDBTables


        //  Method to sync merge a Persons row/record into an
        //  existing Outlook ContactItem.  The WSRID of the record
        //  is returned for storage on the ContactItem.
		private static bool MergeDBPersonsRecordIntoContact(ref SqlDataReader rdr,
                                                            ref Outlook.ContactItem ci,
                                                            ref string wsrowid)
		{
		    try
		    {
				string colName = null;
				string strVal = null;

                // Walks every column the reader returned, so ID and any column without a case in
                // SetContactFieldValue pass through and are ignored there. Null columns are
                // skipped and keep the contact's current value. For example, ADDRESS_1 "12 Main
                // St" and ADDRESS_2 "Suite 4" produce a home street of "12 Main St", a newline,
                // then "Suite 4".
                for (int i = 0; i < rdr.FieldCount; i++)
                {
                    SqlData.GetDBReaderColumnAsString(ref rdr, i,
                                                 ref colName, ref strVal);

                    if (strVal == null)
                        continue;

                    // WSRID is never copied into a contact field. It is handed back through
                    // wsrowid for the caller to store.
                    if (colName == "WSRID")
                        wsrowid = strVal;
                    else
                        SetContactFieldValue(ref ci, colName, strVal);
                }

                return true;
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
                throw e;
		    }
		}//End MergeDBPersonsRecordIntoContact


        //
		private static bool BuildDupCheckFilterString(ref SqlDataReader rdr, ref string filter)
		{
            // Builds an Outlook Restrict filter on exact last and first name, or on last name
            // alone. For example, LASTNAME O'Brien and FIRSTNAME Ann give [LastName] = 'O''Brien'
            // And [FirstName] = 'Ann'. A row with only a first name, or with neither, returns
            // false and leaves filter untouched.
            string last = null;
            string first = null;

		    try
		    {
				for (int i = 0; i < rdr.FieldCount; i++)
				{
                    // Null columns are skipped before GetString, which throws on a database null.
                    if (rdr.IsDBNull(i)) continue;
					switch(rdr.GetName(i).ToUpper())
					{
						case "LASTNAME":
                            last = rdr.GetString(i);
						    break;
						case "FIRSTNAME":
                            first = rdr.GetString(i);
						    break;
					}
				}

                StringBuilder sb = new StringBuilder(512);
                if (first != null && last != null)
                {
                    WSString.DoubleUpAllSingleQuotes(ref last);
                    WSString.DoubleUpAllSingleQuotes(ref first);
                    sb.AppendFormat("[LastName] = '{0}' And [FirstName] = '{1}'",
                                    last, first);
                }
                else if (last != null)
                {
                    WSString.DoubleUpAllSingleQuotes(ref last);
                    sb.AppendFormat("[LastName] = '{0}'", last);
                }
                else
                    return false;

       		    filter = sb.ToString();
            }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
                return false;
		    }

            return true;
		}

        //  Method to change various Outlook ContactItem fields by string name.
        //  Returns 1 if the column was matched, 0 if no match found.
        private static int SetContactFieldValue(ref Outlook.ContactItem ci,
                                                string sDBColumnName,
                                                string sDBValue)
        {
			// Maps one Persons column name to the Outlook property it fills. A name without a case
			// returns 0 and changes nothing, which is how ID, COMID, CATEGORY and STAFF_REP pass
			// through MergeDBPersonsRecordIntoContact.
			switch(sDBColumnName)
			{
				case "HONORIFIC":
				    ci.Title = sDBValue;
				    break;
				case "FIRSTNAME":
                    ci.FirstName = sDBValue;
				    break;
				case "MIDDLE":
                    ci.MiddleName = sDBValue;
				    break;
				case "LASTNAME":
                    ci.LastName = sDBValue;
				    break;
				case "NICKNAME":
                    ci.NickName = sDBValue;
				    break;
				case "SPOUSE":
                    ci.Spouse = sDBValue;
				    break;
				case "TITLE":
                    ci.JobTitle = sDBValue;
				    break;
				case "COMNAME":
                    ci.CompanyName = sDBValue;
				    break;

				case "ADDRESS_1":
                    ci.HomeAddressStreet = sDBValue;
				    break;
				case "ADDRESS_2":
                    // Appends to whatever street is already set. With the addresses cleared and
                    // ADDRESS_1 null, the street becomes a newline followed by the second line.
                    // SplitCIStreetAddrTo2Lines skips the empty first token when the street is
                    // read back.
                    ci.HomeAddressStreet += "\n" + sDBValue;
				    break;
				case "CITY":
                    ci.HomeAddressCity = sDBValue;
				    break;
				case "STATE":
                    ci.HomeAddressState = sDBValue;
				    break;
				case "ZIP":
                    ci.HomeAddressPostalCode = sDBValue;
				    break;
				case "COUNTRY":
                    ci.HomeAddressCountry = sDBValue;
				    break;

				case "COMADDRESS_1":
                    ci.BusinessAddressStreet = sDBValue;
				    break;
				case "COMADDRESS_2":
                    ci.BusinessAddressStreet += "\n" + sDBValue;
				    break;
				case "COMCITY":
                    ci.BusinessAddressCity = sDBValue;
				    break;
				case "COMSTATE":
                    ci.BusinessAddressState = sDBValue;
				    break;
				case "COMZIP":
                    ci.BusinessAddressPostalCode = sDBValue;
				    break;
				case "COMCOUNTRY":
                    ci.BusinessAddressCountry = sDBValue;
				    break;

				case "ASSISTNAME":
                    ci.AssistantName = sDBValue;
				    break;
				case "REPNAME":
                    ci.ManagerName = sDBValue;
				    break;

				case "NOTES":
                    ci.Body = sDBValue;
				    break;

				case "HOMEPRIMARY":
                    // A HOMEPRIMARY of 1 selects home and 0 selects business, matching the
                    // nHomePrimary values that MergeContactItemIntoDBPersons writes. Any other
                    // text selects no mailing address.
                    if (sDBValue == null || sDBValue == string.Empty)
                        ci.SelectedMailingAddress = Outlook.OlMailingAddress.olNone;
                    else if (sDBValue == "0")
                        ci.SelectedMailingAddress = Outlook.OlMailingAddress.olBusiness;
                    else if (sDBValue == "1")
                        ci.SelectedMailingAddress = Outlook.OlMailingAddress.olHome;
                    else
                        ci.SelectedMailingAddress = Outlook.OlMailingAddress.olNone;
				    break;

				default:
                    return 0;
			}

            return 1;
        }//End SetContactFieldValue


        //  Method to read various Outlook ContactItem fields by string name.
        //  Returns 1 if the column was matched, 0 if no match found.
        private static int GetContactFieldValue(ref Outlook.ContactItem ci,
                                                string sDBColumnName,
                                                ref string sCIValue)
        {
            // Starts from null, so an unmatched name returns 0 with sCIValue null. ADDRESS_1 and
            // COMADDRESS_1 have no case. The whole street is returned for ADDRESS_2 and
            // COMADDRESS_2, and the UPDATE splits it into both lines.
            sCIValue = null;

			switch(sDBColumnName)
			{
				case "HONORIFIC":
				    sCIValue = ci.Title;
				    break;
				case "FIRSTNAME":
                    sCIValue = ci.FirstName;
				    break;
				case "MIDDLE":
                    sCIValue = ci.MiddleName;
				    break;
				case "LASTNAME":
                    sCIValue = ci.LastName;
				    break;
				case "NICKNAME":
                    sCIValue = ci.NickName;
				    break;
				case "SPOUSE":
                    sCIValue = ci.Spouse;
				    break;
				case "TITLE":
                    sCIValue = ci.JobTitle;
				    break;
				case "COMNAME":
                    sCIValue = ci.CompanyName;
				    break;

				case "HOMEPRIMARY":
                    // Returns the enum name, such as olHome or olBusiness, which
                    // MergeContactItemIntoDBPersons compares with ToString of the enum values.
                    sCIValue = ci.SelectedMailingAddress.ToString();
				    break;
				case "ADDRESS_2":
                    sCIValue = ci.HomeAddressStreet;
				    break;
				case "CITY":
                    sCIValue = ci.HomeAddressCity;
				    break;
				case "STATE":
                    sCIValue = ci.HomeAddressState;
				    break;
				case "ZIP":
                    sCIValue = ci.HomeAddressPostalCode;
				    break;
				case "COUNTRY":
                    sCIValue = ci.HomeAddressCountry;
				    break;

				case "COMADDRESS_2":
                    sCIValue = ci.BusinessAddressStreet;
				    break;
				case "COMCITY":
                    sCIValue = ci.BusinessAddressCity;
				    break;
				case "COMSTATE":
                    sCIValue = ci.BusinessAddressState;
				    break;
				case "COMZIP":
                    sCIValue = ci.BusinessAddressPostalCode;
				    break;
				case "COMCOUNTRY":
                    sCIValue = ci.BusinessAddressCountry;
				    break;

				case "ASSISTNAME":
                    sCIValue = ci.AssistantName;
				    break;
				case "REPNAME":
                    sCIValue = ci.ManagerName;
				    break;

				case "NOTES":
                    sCIValue = ci.Body;
				    break;

				case "EMAILADDR":
                    // EMAILADDR reads the first email address through a Redemption SafeContactItem
                    // wrapping ci, then reduces it to an SMTP address.
                    Redemption.SafeContactItem sci = new Redemption.SafeContactItem();
                    sci.Item = ci;
                    sCIValue = WSParse.GetSMTPEmailAddrOfResolvableString(sci.Email1Address);
				    break;

				default:
                    return 0;
			}

            return 1;
		}//End GetContactFieldValue


        //  Method to save Outlook ContactItem and make sure LastModificationTime
        //  is in sync.
        private static void SaveAndTimeStampContact(ref Outlook.ContactItem ci)
        {
            try
            {
                if (ci == null) return;

                // The current stamp, or an empty string when there is none, is written back before
                // the first Save, so that save already includes the property. The value stored
                // next is that save's LastModificationTime converted to UTC.
                string strData = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSLastSyncUTC);
                if (strData == null)
                    strData = String.Empty;

                WSParse.SetStringInObjectsMAPIProperties(ci, strData, WSItemProps.WSLastSyncUTC);

				ci.Save();
                DateTime tlm = ci.LastModificationTime;
                DateTime tlmu = tlm.ToUniversalTime();
                // ToString uses the current culture. IsContactItemDirty parses the value back with
                // Convert.ToDateTime, which also uses the current culture.
                string strTimeLast = tlmu.ToString();
                WSParse.SetStringInObjectsMAPIProperties(ci, strTimeLast,
                                                    WSItemProps.WSLastSyncUTC);

				// The second Save stores the stamp taken from the first save's time.
				// IsContactItemDirty compares with a tolerance, which absorbs the gap between the
				// two saves.
				ci.Save();
            }
            catch (Exception e)
            {
				// Failures are logged and not rethrown, and the caller continues as if the save
				// had succeeded.
				WSErrLog.ExceptionHandler(e);
            }
        }//End SaveAndTimeStampContact


        //
		private static void FinalizeWSContactFields(ref Outlook.ContactItem ci)
		{
		  // An explicit home selection is kept. Any other selection becomes business once
		  // BusinessAddressState is non-null.
		  if (ci.SelectedMailingAddress != Outlook.OlMailingAddress.olHome
              && ci.BusinessAddressState != null)
          {
			  ci.SelectedMailingAddress = Outlook.OlMailingAddress.olBusiness;
          }
        }//End FinalizeWSContactFields


        //
        private static bool IsContactItemDirty(ref Outlook.ContactItem ci)
        {
            try
            {
				// Reports whether the contact changed after its last sync stamp. A contact with no
				// stamp is reported clean, so a contact never saved through
				// SaveAndTimeStampContact is not posted as a local edit.
				if (ci == null)
				    return false;

				DateTime ciLastModUTC = ci.LastModificationTime;

				string strStampUTC = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSLastSyncUTC);
				if (strStampUTC == null || strStampUTC == String.Empty)
                    return false;

				DateTime lastdbstamputc = Convert.ToDateTime(strStampUTC);
                DateTime ciUTC = ciLastModUTC.ToUniversalTime();

                // Times within the tolerance of 10 passed to WSDateTime.DateTimesRoughlyEqual
                // count as equal. A stamp that fails to parse throws, is logged by the catch, and
                // is also reported clean.
                if (WSDateTime.DateTimesRoughlyEqual(lastdbstamputc, ciUTC, 10))
                    return false;

                return true;
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
				return false;
            }
        }//End IsContactItemDirty

        //
        private static bool IsDBPersonRecDirty(ref SqlDataReader rdr,
                                               string ciid,
                                               string cirid)
        {
            try
            {
                // Compares the WSRID in the current Persons row with the one stored on the
                // contact. Missing inputs report clean. A row whose ID differs from the contact's,
                // or that lacks an ID or a WSRID, throws and ends the sync pass. For example,
                // stored 104233 against row 104250 reports dirty.
                if (rdr == null) return false;

                if (ciid == null || ciid.Length == 0) return false;
                if (cirid == null || cirid.Length == 0) return false;

                string fldid = SqlData.GetValue(ref rdr, "ID");
                if (fldid == null || fldid == String.Empty)
                    throw new Exception("Null DB ID in IsDBPersonRecDirty() for CIID: " + ciid);
                if (fldid != ciid)
                    throw new Exception("Non-matching ID passed to IsDBPersonRecDirty() CIID: " + ciid + " DBID: " + fldid);
                string fldvalid = SqlData.GetValue(ref rdr, "WSRID");
                if (fldvalid == null || fldvalid == String.Empty)
                    throw new Exception("Null WSRID in IsDBPersonRecDirty() for CIID: " + ciid);

                if (fldvalid == cirid) return false;

                return true;
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
                throw e;
            }
        }//  End IsDBPersonRecDirty


        //
		private static void NullOutHomeAndWorkAddresses(ref Outlook.ContactItem ci)
		{
		  // Clears every home and business address property, combined ones included, so the
		  // database copy that follows starts from empty addresses. Both callers use it just
		  // before copying a Persons row into an existing contact.
		  ci.BusinessAddress = null;
		  ci.BusinessAddressCity = null;
		  ci.BusinessAddressCountry = null;
		  ci.BusinessAddressPostalCode = null;
		  ci.BusinessAddressPostOfficeBox = null;
		  ci.BusinessAddressState = null;
		  ci.BusinessAddressStreet = null;
		  ci.HomeAddress = null;
		  ci.HomeAddressCity = null;
		  ci.HomeAddressCountry = null;
		  ci.HomeAddressPostalCode = null;
		  ci.HomeAddressPostOfficeBox = null;
		  ci.HomeAddressState = null;
		  ci.HomeAddressStreet = null;

        }//End NullOutHomeAndWorkAddresses


        //
        private static int SplitCIStreetAddrTo2Lines(string AddrIn,
                                                     ref string Addr1Out,
                                                     ref string Addr2Out)
		{
			const string tokenstr = "\r\n";
		    try
		    {
				// An empty or null street sets both lines to null and returns 0.
				if (AddrIn == null || AddrIn == String.Empty)
				{
				    Addr1Out = null;
				    Addr2Out = null;
				    return 0;
				}

				// CR and LF are separate separators, so a CRLF pair splits into an extra empty
				// token, which the loop below skips.
				char[] sep = new char[]{tokenstr.ToCharArray()[0], tokenstr.ToCharArray()[1]};
				string[] toklist = AddrIn.Split(sep);

                if (toklist.Length == 1)
                {
                    // A street with no line break returns 1 and sets only Addr1Out. Addr2Out keeps
                    // whatever the caller passed in, which is why callers reset both lines first.
                    Addr1Out = toklist[0];
                    return 1;
                }
				else if (toklist.Length >= 2)
				{
				    string s1 = null;
				    string s2 = null;
				    int i, j = 0;
				    for (i = 0; i < toklist.Length; i ++)
				    {
				        if (toklist[i] == null || toklist[i].Length == 0)
				            continue;
				        j ++;
				        if (s1 == null || s1.Length == 0)
				            s1 = toklist[i];
				        else if (s2 == null || s2.Length == 0)
				            s2 = toklist[i];
				        else
				            s2 = s2 + " " + toklist[i];
				    }
				    Addr1Out = s1;
				    Addr2Out = s2;
				    // The count is capped at 2 because any third or later line has been folded
				    // into the second.
				    if (j > 2)
				        j = 2;
				    return j;
				}
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
            }
            return 0;
		}//End SplitCIStreetAddrTo2Lines


        //
		private static int MergeContactItemIntoDBPersons(WSLoginInfo LoginData,
                                                         ref Outlook.ContactItem ci,
                                                         string ciid,
                                                         string ciwsridperson,
                                                         bool linking)
		{
            // Builds one parameterised UPDATE from the contact's fields across the sync columns
            // and runs it on its own connection. Returns 0 when exactly one row was updated and -1
            // otherwise. Any exception is logged and also returns -1 rather than being rethrown.
            SqlCommand cnDBMatchCmd = new SqlCommand();
            SqlConnection cn = null;
		    try
		    {
				WSSqlFuncs.OpenNamedSqlServerConnection(ref cn, LoginData.ToString());
                StringBuilder sb = new StringBuilder(2048);
                string[] colnames = null;
                // colnames comes from SyncColumnsPersons alone, so the key columns in
                // StaticColumnsPersons never reach the SET list.
                WSSqlFuncs.SplitSqlColumnNames(SyncColumnsPersons, ref colnames);

                Outlook.OlMailingAddress chosenaddr = Outlook.OlMailingAddress.olNone;
                int nHomePrimary;
                int addrlncntbus = 0;
                int addrlncnthome = 0;
                string strMain = null;
                string strLine1 = null;
                string strLine2 = null;

                foreach(string colname in colnames)
                {
                    //Loop through all the non-key column names
                    strMain = null;
                    switch(colname)
                    {
					    //Non-updatable constant columns - exclude these columns
                        case "ID":
                        // Of these excluded names, only CATEGORY, STAFF_REP and COMID appear in
                        // SyncColumnsPersons. They are never written from Outlook.
                        case "WSRID":
                        case "WSROWID":
                        case "REPLICID":
                        case "CATEGORY":
                        case "STAFF_REP":
                        case "COMID":
                            break;

                        case "HOMEPRIMARY":
					        // HOMEPRIMARY appends nothing here. It only records the chosen
					        // address, and the column is written once after the loop. olOther
					        // counts as no choice, so the address line counts decide.
					        GetContactFieldValue(ref ci, colname, ref strMain);
                            if (strMain == null
                                || strMain == String.Empty
                                || strMain == Outlook.OlMailingAddress.olNone.ToString())
                                break;
							if (strMain == Outlook.OlMailingAddress.olOther.ToString())
                                chosenaddr = Outlook.OlMailingAddress.olNone;
							else if (strMain == Outlook.OlMailingAddress.olBusiness.ToString())
                                chosenaddr = Outlook.OlMailingAddress.olBusiness;
							else
                                chosenaddr = Outlook.OlMailingAddress.olHome;
                            break;

                        case "ADDRESS_1":
                        case "CITY":
                        case "STATE":
                        case "ZIP":
                        case "COUNTRY":
					        // ADDRESS_1 and COMADDRESS_1 have no case in GetContactFieldValue, so
					        // for them strMain stays null and nothing is appended; their values
					        // come from the street split in the ADDRESS_2 and COMADDRESS_2 cases.
					        // Each non-empty home or business field adds one to its line count.
					        GetContactFieldValue(ref ci, colname, ref strMain);
                            if (strMain == null || strMain == String.Empty)
                                break;
                            addrlncnthome ++;
                            // The full country name is shortened to the stored abbreviation before
                            // it is written.
                            if (strMain == WSLiterals.UnitedStatesofAmerica) strMain = WSLiterals.USAAbbreviation;
							WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, colname, strMain);
                            break;

                        case "COMADDRESS_1":
                        case "COMCITY":
                        case "COMSTATE":
                        case "COMZIP":
                        case "COMCOUNTRY":
					        GetContactFieldValue(ref ci, colname, ref strMain);
                            if (strMain == null || strMain == String.Empty)
                                break;
                            addrlncntbus ++;
                            if (strMain == WSLiterals.UnitedStatesofAmerica) strMain = WSLiterals.USAAbbreviation;
							WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, colname, strMain);
                            break;

					    //The Outlook street address holds both address lines
					    case "ADDRESS_2":
                            strLine1 = null;
                            strLine2 = null;
					        GetContactFieldValue(ref ci, colname, ref strMain);
					        // The street is split, and both address columns are appended even when
					        // the street is empty. Only a non-empty street adds to the home line
					        // count.
					        SplitCIStreetAddrTo2Lines(strMain, ref strLine1, ref strLine2);
                            WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, "ADDRESS_1", strLine1);
                            WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, "ADDRESS_2", strLine2);
                            if (strMain == null || strMain == String.Empty)
                                break;
                            addrlncnthome ++;
                            break;

					    case "COMADDRESS_2":
                            strLine1 = null;
                            strLine2 = null;
					        GetContactFieldValue(ref ci, colname, ref strMain);
					        SplitCIStreetAddrTo2Lines(strMain, ref strLine1, ref strLine2);
                            WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, "COMADDRESS_1", strLine1);
                            WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, "COMADDRESS_2", strLine2);
                            if (strMain == null || strMain == String.Empty)
                                break;
                            addrlncntbus ++;
                            break;

                        case "LASTNAME":
					        GetContactFieldValue(ref ci, colname, ref strMain);
                            // LASTNAME is always sent, with the same unknown-name substitute used
                            // when creating a person, so an empty Outlook last name does not blank
                            // the column.
                            if (strMain == null || strMain == String.Empty)
                                strMain = WSLiterals.UnknownNullLastName;
							WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, colname, strMain);
                            break;

                        case "COMNAME":
                            // Outside linking, this UPDATE leaves COMNAME unchanged.
                            if (!linking)
                                break;
					        GetContactFieldValue(ref ci, colname, ref strMain);
							WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, colname, strMain);
                            break;

                        default:
					        GetContactFieldValue(ref ci, colname, ref strMain);
                            WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, colname, strMain);
                            break;
                    }
                }

                //Special Handling for contact address selection updates:
                //IF Contact is marked for Business Address, or has more
                //business address fields than home address fields, the
                //business address is primary.
                nHomePrimary = 1;
                // For example, home CITY and ZIP filled (2) against business street, COMCITY and
                // COMSTATE filled (3), with no business selection, gives 2 < 3 and so HOMEPRIMARY
                // 0. Equal counts keep 1.
                if (chosenaddr == Outlook.OlMailingAddress.olBusiness)
                {
                    nHomePrimary = 0;
                }
                else if (addrlncnthome < addrlncntbus)
                {
                        nHomePrimary = 0;
                }
                WSSqlFuncs.AppendParamToSqlUpdateCommand(ref cnDBMatchCmd, ref sb, "HOMEPRIMARY", nHomePrimary);

                // The WHERE clause uses WSROWID rather than ID, so the row is updated only while
                // it still carries the version the caller passed. A changed or missing version
                // matches no row, and a non-numeric value makes Convert.ToInt64 throw; both return
                // -1.
                cnDBMatchCmd.CommandText = "UPDATE " + WSTables.TableName(WSTableID.Person)
                    +  " SET " + sb.ToString()
                    +  " WHERE WSROWID=@WSROWIDKEY";
                cnDBMatchCmd.Parameters.Add("@WSROWIDKEY", SqlDbType.BigInt).Value = Convert.ToInt64(ciwsridperson);

                cnDBMatchCmd.Connection = cn;
                int nNumRowsAffected = cnDBMatchCmd.ExecuteNonQuery();
                if (nNumRowsAffected == 1)
                    return 0;

                return -1;
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
                return -1;
		    }
			finally
			{
			    cnDBMatchCmd = null;
				WSSqlFuncs.CloseNamedSqlServerConnection(ref cn);
			}
		}//End MergeContactItemIntoDBPersons


        //
		private static int ImportDBPhoneRecordsIntoContactItem(WSLoginInfo LoginData,
                                                               ref Outlook.ContactItem ci,
                                                               ref string ciwsridphone,
                                                               int nID,
                                                               string enttype)
		{
            // Rebuilds the phone tag string from scratch and returns how many database numbers
            // were written into the contact. Errors are logged, and the count reached so far is
            // returned without rethrowing.
            int numfields = 0;

			SqlDataReader rdr = null;
		    try
		    {
                StringBuilder sb = new StringBuilder(MAPIConstants.MaxWSRIDLength);
                PhoneSyncStruct[] cipna = new PhoneSyncStruct[PhoneFields.Count];
                string ciid = nID.ToString();
                int rtnwspid = -1;
                // The contact's phone fields are cleared and the tag string is set to empty before
                // loading. Every database record is then seen as new to the contact
                // (NewRecordInDatabase) and imported fresh.
                PhoneFields.NullOutCIPhoneFields(ref ci);
                ciwsridphone = String.Empty;
				PhoneNumbers.InitSqlDataReader(ref rdr, nID, enttype, -1, LoginData.ToString());

                // A false result means no slot needs action, as when the person has no phone rows.
                // The contact then keeps its cleared phone fields.
                if (LoadPhoneNumArrayAndSyncCheck(ref rdr,
                                                  ref ci, ref cipna,
                                                  ciid, ciwsridphone) == false)
                {
                    return numfields;
                }

                //Merge in phone numbers.
                for (int i = 0; i < cipna.Length; i ++)
                {
					//Import only the database numbers to be merged into the CI
                    int nCheckState = cipna[i].SyncState;
                    // Only slots classified NewRecordInDatabase are written. After the clearing
                    // above, every database row placed in a slot is in that state.
                    if (nCheckState != SyncStates.NewRecordInDatabase)
                        continue;

                    // For example, slot 3 with WSRID 5012 and ReplicID 77 produces the entry
                    // "3:5012:77".
                    string strWSPID = i.ToString() + ":"
                                    + cipna[i].DBValues.WSRID + ":"
                                    + cipna[i].DBValues.ReplicID.ToString();
                    // An entry is skipped and logged when it, plus a separating space, would
                    // exceed MaxWSRIDLength. The number is then not written into the contact at
                    // all.
                    if (strWSPID.Length + sb.Length + 1 > MAPIConstants.MaxWSRIDLength)
                    {
                        WSErrLog.WriteMsgToLogFile("  Unable to map phone number for import max capacity exceeded: ID: "
                                                   + ciid + " ReplicID: "
                                                   + cipna[i].DBValues.ReplicID.ToString()
                                                   + " Phone: " + cipna[i].DBValues.PhoneNumber
                                                   + " Slot: " + i.ToString() + " Count: " + numfields.ToString());
                        continue;
                    }

                    // SetCIPhoneField returns the slot it wrote. Any other value means the number
                    // could not go into slot i, so the slot is blanked and the number is logged as
                    // a duplicate instead of being tagged.
                    rtnwspid = PhoneFields.SetCIPhoneField(ref ci, i, cipna[i].DBValues.PhoneNumber);

                    if (rtnwspid == i)
                    {
                        if (sb.Length > 0)
                            sb.Append(" ");
                        sb.Append(strWSPID);
                        numfields ++;
                    }
                    else
                    {
                        PhoneFields.SetCIPhoneField(ref ci, i, String.Empty);
                        WSErrLog.WriteMsgToLogFile("  Unable to map duplicate phone number for import: ID: "
                                                   + ciid + " ReplicID: "
                                                   + cipna[i].DBValues.ReplicID.ToString()
                                                   + " Phone: " + cipna[i].DBValues.PhoneNumber
                                                   + " Slot: " + i.ToString());
                    }
                }

                // When nothing is tagged, ciwsridphone stays the empty string set at the start.
                if (sb.Length > 0)
                    ciwsridphone = sb.ToString();

                return numfields;
		    }
		    catch (Exception e)
		    {
				WSErrLog.ExceptionHandler(e);
				return numfields;
		    }
			finally
			{
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdr);
			}
		}//End ImportDBPhoneRecordsIntoContactItem

        //  Method to sync database phone number table row info into CI
        //  and check for stale/new info on both the CI and database.
        private static bool LoadPhoneNumArrayAndSyncCheck(ref SqlDataReader rdr,
                                                          ref Outlook.ContactItem ci,
                                                          ref PhoneSyncStruct[] cipna,
                                                          string ciid,
                                                          string ciwsridphone)
        {
			bool bRetVal = false;

			try
			{
                // Both steps always run. The first places database rows into slots, and the second
                // classifies every slot and may throw on an inconsistent one. true means a
                // database-side change, or a contact holding numbers while the database has none.
                // An exception from either step is logged and returns false.
                bool retval1 = LoadPhoneNumArrayAndSyncCheckByPDAPriority(ref rdr, ref ci, ref cipna, ciid, ciwsridphone);
                bool retval2 = SetSyncStateForFutureAction(ref cipna);
                bRetVal = (retval1 || retval2) ? true : false;
                return bRetVal;
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
                return bRetVal;
            }
        }//End LoadPhoneNumArrayAndSyncCheck


        //
        private static bool LoadPhoneNumArrayAndSyncCheckByPDAPriority(ref SqlDataReader rdr,
                                                                       ref Outlook.ContactItem ci,
                                                                       ref PhoneSyncStruct[] cipna,
                                                                       string ciid,
                                                                       string ciwsridphone)
        {
            try
            {
                // Matches each database phone row to one contact slot, most specific rule first,
                // and logs rows left unplaced. A slot counts as taken once its DBValues.ReplicID
                // is positive. Returns true only when no phone reader is open and the contact has
                // numbers. Otherwise classification is left to SetSyncStateForFutureAction.
                if (ciid == null || ciid == String.Empty)
                    return false;

                int cipnumindex = 0;
                int i = 0;
                int nNumberOfRecsToSync = 0;
                bool bDBHasNoPhoneRecs = false;
                PhoneNumbers.DBTableStruct scratchpdbts = new PhoneNumbers.DBTableStruct();
                ArrayList dbpdbtsarr = new ArrayList(19);

                //  Place necessary sync info into Outlook Contact field
		        //  array - type PhoneSyncStruct
                int numoutlookrecs = PhoneFields.InitCIPhoneNumberArray(ref ci,
                                                                        ref cipna,
                                                                        ciwsridphone);

                // A null or closed reader means there are no phone rows to compare. If the contact
                // has no numbers either, there is nothing to do.
                if (rdr == null || rdr.IsClosed)
                {
					//There are no phone number records in the database that
					//match this contact item
					if (numoutlookrecs <= 0)
						return false;

                    bDBHasNoPhoneRecs = true;
                }
                else
                {
					while (rdr.Read())
					{
						//Get one line
						PhoneNumbers.ClearPhoneDBTableStruct(ref scratchpdbts);
						PhoneNumbers.GetCurrentDataReaderValues(ref rdr, ref scratchpdbts);
                        // Descriptions are trimmed so that the label and synonym lookups below are
                        // not thrown off by surrounding spaces.
                        if (scratchpdbts.Description != null && scratchpdbts.Description != String.Empty)
                            scratchpdbts.Description = scratchpdbts.Description.Trim();
						dbpdbtsarr.Add(scratchpdbts);
					}
					// nNumberOfRecsToSync counts rows not yet placed, and each later pass runs
					// only while some remain.
					nNumberOfRecsToSync = dbpdbtsarr.Count;
                }

                if (!bDBHasNoPhoneRecs)
                {
					//First Pass - WHERE Identical ReplicID already stored on the CI

					if (nNumberOfRecsToSync > 0)
					{
                        cipnumindex = 0;
						for (; cipnumindex < dbpdbtsarr.Count; cipnumindex ++)
						{
							// First pass: a row whose ReplicID equals the one the contact stored
							// for a slot goes back to that slot, so a number keeps its field even
							// when its description changed.
							scratchpdbts = (PhoneNumbers.DBTableStruct) dbpdbtsarr[cipnumindex];
                            for (i = 0; i < cipna.Length; i ++)
                            {
							    if (cipna[i].CIReplicID == scratchpdbts.ReplicID.ToString())
							    {
							        scratchpdbts.CIFieldIndex = i;
							        cipna[i].DBValues = scratchpdbts;
							        dbpdbtsarr[cipnumindex] = scratchpdbts;
							        nNumberOfRecsToSync --;
							        break;
							    }
                            }
						}
					}

					//Second Pass - WHERE Identical Outlook Field Label
					if (nNumberOfRecsToSync > 0)
					{
                        cipnumindex = 0;
						for (; cipnumindex < dbpdbtsarr.Count; cipnumindex ++)
						{
							scratchpdbts = (PhoneNumbers.DBTableStruct) dbpdbtsarr[cipnumindex];
							if (scratchpdbts.CIFieldIndex >= 0)
							    continue;

                            // Second pass: a row whose description equals a field's label takes
                            // that field if it is still free and accepted by IsValidPDASyncIndex.
                            // The slot's stored ReplicID, WSRID and number are cleared, so it
                            // classifies as NewRecordInDatabase and the database number replaces
                            // the contact's.
                            i = PhoneFields.GetCIPhoneFieldIndexByLabelMatch(scratchpdbts.Description);
                            if (i >= 0
                                && cipna[i].DBValues.ReplicID <= 0
                                && PhoneFields.IsValidPDASyncIndex(i))
                            {
                                scratchpdbts.CIFieldIndex = i;
                                dbpdbtsarr[cipnumindex] = scratchpdbts;
                                cipna[i].DBValues = scratchpdbts;
                                cipna[i].CIReplicID = null;
                                cipna[i].CIWSRID = null;
                                cipna[i].CIPhoneString = null;
                                nNumberOfRecsToSync --;
                            }
						}
					}

					//Third Pass - WHERE Synonym Outlook Field Label,
					//restricted to PDA sync fields
					if (nNumberOfRecsToSync > 0)
					{
                        cipnumindex = 0;
						for (; cipnumindex < dbpdbtsarr.Count; cipnumindex ++)
						{
							scratchpdbts = (PhoneNumbers.DBTableStruct)dbpdbtsarr[cipnumindex];
							if (scratchpdbts.CIFieldIndex >= 0)
							    continue;

                            // Third pass: same as the second, but matching synonyms of the field
                            // labels instead of the labels themselves.
                            i = PhoneFields.GetCIPhoneFieldIndexBySynonymMatch(scratchpdbts.Description);
                            if (i >= 0
                                && cipna[i].DBValues.ReplicID <= 0
                                && PhoneFields.IsValidPDASyncIndex(i))
                            {
                                scratchpdbts.CIFieldIndex = i;
                                dbpdbtsarr[cipnumindex] = scratchpdbts;
                                cipna[i].DBValues = scratchpdbts;
                                cipna[i].CIReplicID = null;
                                cipna[i].CIWSRID = null;
                                cipna[i].CIPhoneString = null;
                                nNumberOfRecsToSync --;
                            }
						}
					}

					//Fourth Pass - WHERE Unfilled PDA sync field
					if (nNumberOfRecsToSync > 0)
					{
                        cipnumindex = 0;
						for (; cipnumindex < dbpdbtsarr.Count; cipnumindex ++)
						{
							scratchpdbts = (PhoneNumbers.DBTableStruct)dbpdbtsarr[cipnumindex];
							if (scratchpdbts.CIFieldIndex >= 0)
							    continue;

                            // Fourth pass: the lowest-numbered free slot that IsValidPDASyncIndex
                            // accepts.
                            for (i = 0; i < cipna.Length; i ++)
                            {
							    if (cipna[i].DBValues.ReplicID <= 0 &&
							        PhoneFields.IsValidPDASyncIndex(i))
							    {
							        break;
							    }
                            }
                            if (i < cipna.Length)
                            {
                                scratchpdbts.CIFieldIndex = i;
                                dbpdbtsarr[cipnumindex] = scratchpdbts;
                                cipna[i].DBValues = scratchpdbts;
                                cipna[i].CIReplicID = null;
                                cipna[i].CIWSRID = null;
                                cipna[i].CIPhoneString = null;
                                nNumberOfRecsToSync --;
                            }
						}
					}
					//Fifth Pass - WHERE Synonym Outlook Field Label, any field
					if (nNumberOfRecsToSync > 0)
					{
                        cipnumindex = 0;
						for (; cipnumindex < dbpdbtsarr.Count; cipnumindex ++)
						{
							scratchpdbts = (PhoneNumbers.DBTableStruct)dbpdbtsarr[cipnumindex];
							if (scratchpdbts.CIFieldIndex >= 0)
							    continue;

                            // Fifth pass: synonym match without the IsValidPDASyncIndex
                            // restriction.
                            i = PhoneFields.GetCIPhoneFieldIndexBySynonymMatch(scratchpdbts.Description);
                            if (i >= 0 && cipna[i].DBValues.ReplicID <= 0)
                            {
                                scratchpdbts.CIFieldIndex = i;
                                dbpdbtsarr[cipnumindex] = scratchpdbts;
                                cipna[i].DBValues = scratchpdbts;
                                cipna[i].CIReplicID = null;
                                cipna[i].CIWSRID = null;
                                cipna[i].CIPhoneString = null;
                                nNumberOfRecsToSync --;
                            }
						}
					}

					//Sixth Pass - WHERE Unfilled field, any field
					if (nNumberOfRecsToSync > 0)
					{
                        cipnumindex = 0;
						for (; cipnumindex < dbpdbtsarr.Count; cipnumindex ++)
						{
							scratchpdbts = (PhoneNumbers.DBTableStruct)dbpdbtsarr[cipnumindex];
							if (scratchpdbts.CIFieldIndex >= 0)
							    continue;

                            // Sixth pass: the lowest free slot of any kind. For example, with
                            // slots 0 and 1 taken, a leftover row lands in slot 2.
                            for (i = 0; i < cipna.Length; i ++)
                            {
							    if (cipna[i].DBValues.ReplicID <= 0)
							    {
							        scratchpdbts.CIFieldIndex = i;
							        dbpdbtsarr[cipnumindex] = scratchpdbts;
							        cipna[i].DBValues = scratchpdbts;
							        cipna[i].CIReplicID = null;
                                    cipna[i].CIWSRID = null;
							        cipna[i].CIPhoneString = null;
							        nNumberOfRecsToSync --;
							        break;
							    }
                            }
						}
					}

					//Outlook contact fields are all full and some records left
					//to sync.  Ignore these extra records.
                    for (cipnumindex = 0; cipnumindex < dbpdbtsarr.Count; cipnumindex ++)
                    {
                        // Rows still without a slot are only logged. They are neither imported nor
                        // deleted.
                        scratchpdbts = (PhoneNumbers.DBTableStruct) dbpdbtsarr[cipnumindex];
                        if (scratchpdbts.CIFieldIndex < 0)
                        {
							WSErrLog.WriteMsgToLogFile("  Unable to map phone number for Sync: ID: " + scratchpdbts.ID.ToString()
														+ " ReplicID: " + scratchpdbts.ReplicID.ToString()
														+ " Phone: " + scratchpdbts.PhoneNumber);
 						}
                    }
                }

                // Returns false whenever a reader was read, even if rows were placed. The caller
                // learns of database-side changes from the slot states instead.
                return bDBHasNoPhoneRecs;
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
                throw e;
            }
        }//End LoadPhoneNumArrayAndSyncCheckByPDAPriority


        //
		private static bool SetSyncStateForFutureAction(ref PhoneSyncStruct[] cipna)
		{
			int cipnumindex;
			bool bActionNeeded = false;

	        try
            {
                // Meaning of SyncState: NullState nothing to do, NewRecordInOutlook add the
                // contact's number to the database, NewRecordInDatabase copy the database number
                // into the contact, SyncdDBRecordClean unchanged, SyncdDBRecordDirty database row
                // changed, SyncdDeletedInDataBase the contact holds a ReplicID no longer in the
                // database, SyncdDeletedInOutlook the contact's number was cleared so the row is
                // deleted, SyncdDeletedBothPlaces only a stale ID is left. NewRecordInDatabase,
                // SyncdDBRecordDirty, SyncdDeletedInDataBase and SyncdDeletedBothPlaces report
                // that action is needed.
                for (cipnumindex = 0; cipnumindex < cipna.Length; cipnumindex ++)
                {
                    //IF No DB Value
                    if (cipna[cipnumindex].DBValues.ReplicID == 0)
                    {
						//IF Both Value Fields are Null - Nothing to do.
                        if ((cipna[cipnumindex].CIReplicID == null
                            || cipna[cipnumindex].CIReplicID == String.Empty)
                            && (cipna[cipnumindex].CIPhoneString == null
                            || cipna[cipnumindex].CIPhoneString == String.Empty))
                        {
                            cipna[cipnumindex].SyncState = SyncStates.NullState;
                        }

						//ELSE-IF CIPhoneString == null - number deleted from DB
                        else if (cipna[cipnumindex].CIPhoneString == null
                            || cipna[cipnumindex].CIPhoneString == String.Empty)
                        {
                            cipna[cipnumindex].SyncState = SyncStates.SyncdDeletedBothPlaces;
                            bActionNeeded = true;
                        }

						//ELSE-IF CIReplicID == null - Sync CI Add to DB
                        else if (cipna[cipnumindex].CIReplicID == null
                            || cipna[cipnumindex].CIReplicID == String.Empty)
                        {
                            // NewRecordInOutlook and SyncdDeletedInOutlook leave bActionNeeded
                            // false. They describe contact-side changes, which reach the database
                            // through the OverwriteDatabase path when the contact is dirty.
                            cipna[cipnumindex].SyncState = SyncStates.NewRecordInOutlook;
                        }

						//ELSE - CI number with a ReplicID no longer in the DB
                        else
                        {
                            cipna[cipnumindex].SyncState = SyncStates.SyncdDeletedInDataBase;
                            bActionNeeded = true;
                        }
                    }

                    //ELSE - DB Value present
                    else
                    {
						//IF Both CI Fields are Null - Merge DB Value to CI
                        if ((cipna[cipnumindex].CIReplicID == null
                             || cipna[cipnumindex].CIReplicID == String.Empty)
                            && (cipna[cipnumindex].CIPhoneString == null
                            || cipna[cipnumindex].CIPhoneString == String.Empty))
                        {
                            cipna[cipnumindex].SyncState = SyncStates.NewRecordInDatabase;
                            bActionNeeded = true;
                        }

						//ELSE-IF CIPhoneString == null - Sync CI Delete to DB
                        else if (cipna[cipnumindex].CIPhoneString == null
                            || cipna[cipnumindex].CIPhoneString == String.Empty)
                        {
                            cipna[cipnumindex].SyncState = SyncStates.SyncdDeletedInOutlook;
                        }

						//ELSE - Compare the CI and DB WSRIDs
                        else
                        {
                            // Clean or dirty needs a WSRID on both sides to compare. A ReplicID with
                            // a number but no stored WSRID cannot be told apart as changed or
                            // unchanged, so it stops the sync with an exception.
                            if (cipna[cipnumindex].CIWSRID == null || cipna[cipnumindex].CIWSRID == String.Empty)
                                throw new Exception("Invalid state: (cipna[cipnumindex].CIWSRID == null || cipna[cipnumindex].CIWSRID == String.Empty)" +
                                        "\r\n&& cipna[cipnumindex].DBValues.ReplicID != 0" +
                                        "\r\n&& (cipna[cipnumindex].CIPhoneString == null || cipna[cipnumindex].CIPhoneString == String.Empty)");

                            if (cipna[cipnumindex].DBValues.WSRID == null || cipna[cipnumindex].DBValues.WSRID == String.Empty)
                                throw new Exception("Invalid state: (cipna[cipnumindex].DBValues.WSRID == null || cipna[cipnumindex].DBValues.WSRID == String.Empty)" +
                                        "\r\n&& cipna[cipnumindex].DBValues.ReplicID != 0");

                            // For example, a stored CIWSRID of 5012 against a database WSRID of
                            // 5012 is clean. A database WSRID of 5030 means the row was rewritten
                            // since the last sync, so the slot is dirty.
                            if (cipna[cipnumindex].CIWSRID == cipna[cipnumindex].DBValues.WSRID)
                            {
                                cipna[cipnumindex].SyncState = SyncStates.SyncdDBRecordClean;
                            }
                            else
                            {
                                cipna[cipnumindex].SyncState = SyncStates.SyncdDBRecordDirty;
                                bActionNeeded = true;
                            }
                        }
                    }
                }

                return bActionNeeded;
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
                throw e;
            }
        }//End SetSyncStateForFutureAction


        //
		private static int MergeContactPhonesIntoDB(WSLoginInfo LoginData,
                                                    ref Outlook.ContactItem ci,
                                                    ref PhoneSyncStruct[] cipna,
                                                    string ciid,
                                                    ref string ciwsridphone,
                                                    bool linking)
		{
			//Validation
			if (ci == null) return -1;
			if (ciid == null) return -1;
			if (ciid.Length == 0) return -1;

			// Writes each slot's change to the phone table according to its SyncState, then
			// rebuilds the phone tag string from the slots that stay linked. Returns 0 when it
			// finishes and -1 only for a null contact or an empty person ID. Other failures are
			// logged and rethrown.
			int errphone = -1;
            int i;
            int oldfirsthome, oldfirstbus;
            oldfirsthome = oldfirstbus = -1;

            bool firstbusisempty = true;
            bool firsthomeisempty = true;

		    try
            {
				// When linking, existing rows of number type 2 (tracked as home) and type 1
				// (tracked as business) are counted, and a type already present is not given to a
				// new number. Otherwise the last slot whose loaded row has each type is
				// remembered.
				if (linking)
				{
                    string scratchstr1 = "ID = " + ciid.ToString()
                                        + " AND ENTITYTYPE = '" + PhoneNumbers.SUFFIX_PERSON + "'"
                                        + " AND ";
			        if (WSSqlFuncs.SelectCountFromTable("PHONENUMBERS",
			            scratchstr1 + "NUMBERTYPE = 2",
                        LoginData.ToString()) > 0)
			        {
			            firsthomeisempty = false;
			        }

			        if (WSSqlFuncs.SelectCountFromTable("PHONENUMBERS",
			            scratchstr1 + "NUMBERTYPE = 1",
                        LoginData.ToString()) > 0)
			        {
			            firstbusisempty = false;
			        }
				}
				else
				{
				    for (i = 0; i < cipna.Length; i ++)
				    {
				        if (cipna[i].DBValues.NumberType == 2)
				        {
				            oldfirsthome = i;
				        }
				        else if (cipna[i].DBValues.NumberType == 1)
				        {
				            oldfirstbus = i;
				        }
				    }
                }

                // When no home-type number is known from the database, the first filled slot in
                // this order becomes the home number on insert: Primary, Business, Company, Mobile,
                // Home, Car.
                if (firsthomeisempty == true && oldfirsthome == -1)
                {
                    if (cipna[PhoneFields.PrimaryPhoneIndex].CIPhoneString != null)
                        oldfirsthome = PhoneFields.PrimaryPhoneIndex;
                    else if (cipna[PhoneFields.BusinessPhoneIndex].CIPhoneString != null)
                        oldfirsthome = PhoneFields.BusinessPhoneIndex;
                    else if (cipna[PhoneFields.CompanyMainPhoneIndex].CIPhoneString != null)
                        oldfirsthome = PhoneFields.CompanyMainPhoneIndex;
                    else if (cipna[PhoneFields.MobilePhoneIndex].CIPhoneString != null)
                        oldfirsthome = PhoneFields.MobilePhoneIndex;
                    else if (cipna[PhoneFields.HomePhoneIndex].CIPhoneString != null)
                        oldfirsthome = PhoneFields.HomePhoneIndex;
                    else if (cipna[PhoneFields.CarPhoneIndex].CIPhoneString != null)
                        oldfirsthome = PhoneFields.CarPhoneIndex;
                }

                // The business fallback works the same way, using the Business Fax, Home Fax and
                // Other Fax slots in that order.
                if (firstbusisempty == true && oldfirstbus == -1)
                {
                    if (cipna[PhoneFields.BusinessFaxPhoneIndex].CIPhoneString != null)
                        oldfirstbus = PhoneFields.BusinessFaxPhoneIndex;
                    else if (cipna[PhoneFields.HomeFaxPhoneIndex].CIPhoneString != null)
                        oldfirstbus = PhoneFields.HomeFaxPhoneIndex;
                    else if (cipna[PhoneFields.OtherFaxPhoneIndex].CIPhoneString != null)
                        oldfirstbus = PhoneFields.OtherFaxPhoneIndex;
                }

	            StringBuilder sbTAGFld = new StringBuilder(MAPIConstants.MaxWSRIDLength);
                for (i = 0; i < cipna.Length; i ++)
                {
                    switch (cipna[i].SyncState)
                    {
                        //  No Action
                        case SyncStates.NullState:
                        case SyncStates.SyncdDeletedBothPlaces:
                            continue;

                        //  ADD Type
                        case SyncStates.NewRecordInOutlook:
                            // A new row gets a fresh ReplicID from GetNewDBEntityID, and the
                            // slot's label as its description when parsing supplies none. The slot
                            // chosen as first home or first business is given type 2 or type 1
                            // here.
                            PhoneNumbers.ClearPhoneDBTableStruct(ref cipna[i].DBValues);
                            if (oldfirsthome == i)
                            {
                                cipna[i].DBValues.NumberType = 2;
                            }
                            else if (oldfirstbus == i)
                            {
                                cipna[i].DBValues.NumberType = 1;
                            }
                            cipna[i].DBValues.ID = Convert.ToInt32(ciid);
                            cipna[i].DBValues.ReplicID = WSSqlFuncs.GetNewDBEntityID(LoginData.ToString(), "REPLIC_ID");
                            cipna[i].DBValues.EntityType = PhoneNumbers.SUFFIX_PERSON;
                            cipna[i].DBValues.PhoneNumber = cipna[i].CIPhoneString;
                            PhoneNumbers.Parse(ref cipna[i].DBValues);
                            if (cipna[i].DBValues.Description == null
                                || cipna[i].DBValues.Description == String.Empty)
                                cipna[i].DBValues.Description = PhoneFields.AllLabels[i];
                            errphone = PhoneNumbers.InsertIntoDatabase(ref cipna[i].DBValues,
                                                                       LoginData.ToString());
                            // On success the slot takes the inserted row's ReplicID, WSRID and
                            // number and becomes clean. The number is also added to the caller-ID
                            // list under the contact's name.
                            if (errphone == 0)
                            {
                                cipna[i].CIReplicID = cipna[i].DBValues.ReplicID.ToString();
                                cipna[i].CIWSRID = cipna[i].DBValues.WSRID;
                                cipna[i].CIPhoneString = cipna[i].DBValues.PhoneNumber;
                                cipna[i].SyncState = SyncStates.SyncdDBRecordClean;     //No Change to CI Array.
                                PhoneNumbers.InsertIntoCallerID(cipna[i].DBValues.ID,
                                                                cipna[i].DBValues.EntityType,
                                                                cipna[i].DBValues.AreaCode
                                                                    + cipna[i].DBValues.LocalNumber,
                                                                ci.LastNameAndFirstName,
                                                                LoginData.ToString());
                            }
                            else if (errphone == 2601)
                            {
                                // On result 2601 the slot is cleared and left out of the tag
                                // string. Any other non-zero result keeps the slot's fields for
                                // the tag check below.
                                PhoneFields.ClearPhoneSyncStruct(ref cipna[i]);
                                continue;
                            }
                            break;

                        //  UPDATE Type
                        case SyncStates.SyncdDBRecordClean:
                            // Clean slots are rewritten from the contact's current numbers, using
                            // their stored ReplicID and WSRID. On success the slot takes the
                            // values UpdateInDatabase returns, including its WSRID.
                            PhoneNumbers.ClearPhoneDBTableStruct(ref cipna[i].DBValues);
                            cipna[i].DBValues.ID = Convert.ToInt32(ciid);
                            cipna[i].DBValues.ReplicID = Convert.ToInt32(cipna[i].CIReplicID);
                            cipna[i].DBValues.EntityType = PhoneNumbers.SUFFIX_PERSON;
                            cipna[i].DBValues.PhoneNumber = cipna[i].CIPhoneString;
                            cipna[i].DBValues.WSRID = cipna[i].CIWSRID;
                            PhoneNumbers.Parse(ref cipna[i].DBValues);
                            errphone = PhoneNumbers.UpdateInDatabase(ref cipna[i].DBValues,
                                                                     LoginData.ToString());
                            if (errphone == 0)
                            {
                                cipna[i].CIReplicID = cipna[i].DBValues.ReplicID.ToString();
                                cipna[i].CIWSRID = cipna[i].DBValues.WSRID;
                                cipna[i].CIPhoneString = cipna[i].DBValues.PhoneNumber;
                            }
                            break;

                        //  CLEAR Contents
                        case SyncStates.SyncdDeletedInOutlook:
                            // A failed delete keeps the slot's data but skips the tag step, so the
                            // slot does not appear in the new tag string.
                            errphone = PhoneNumbers.DeleteFromDatabase(cipna[i].CIReplicID,
                                                                       cipna[i].CIWSRID,
                                                                       LoginData.ToString());
                            if (errphone != 0) continue;       //keep and sync again.
                            PhoneFields.ClearPhoneSyncStruct(ref cipna[i]);
                            continue;

                        // Dirty and deleted-in-database states make no database write here. They
                        // only pass through the tag check below, so the existing slot link is kept
                        // if its fields are complete.
                        case SyncStates.SyncdDBRecordDirty:
                        case SyncStates.SyncdDeletedInDataBase:
                            break;

                        // NewRecordInDatabase and any other unlisted state are skipped and left
                        // out of the new tag string.
                        default:
                            continue;
                    }

                    // A slot reaching the tag step must have its number, ReplicID and WSRID all
                    // set. Otherwise it is logged, cleared and left out.
                    if (cipna[i].CIPhoneString == null || cipna[i].CIPhoneString.Length == 0
                        || cipna[i].CIReplicID == null || cipna[i].CIReplicID.Length == 0
                        || cipna[i].CIWSRID == null || cipna[i].CIWSRID.Length == 0)
                    {
                        WSErrLog.ExceptionHandler(
                            new Exception("MergeContactPhonesIntoDB(): Invalid "
                                + " CIPhoneString/CIReplicID/CIWSRID in CI PhoneSyncStruct at index: "
                                + i.ToString()));
                        PhoneFields.ClearPhoneSyncStruct(ref cipna[i]);
                        continue;
                    }

                    // For example, slot 3 with WSRID 5012 and ReplicID 77 adds "3:5012:77",
                    // separated from earlier entries by a space.
                    string strWSPID = i.ToString() + ":"
                            + cipna[i].CIWSRID + ":"
                            + cipna[i].CIReplicID;

                    // An entry is refused when it and its separator would reach MaxWSRIDLength.
                    // The slot is then cleared and logged, and later, shorter entries may still
                    // fit.
                    if (strWSPID.Length + sbTAGFld.Length + 1 >= MAPIConstants.MaxWSRIDLength)
                    {
                        WSErrLog.ExceptionHandler(new Exception("MergeContactPhonesIntoDB(): Maximum CIWSRIDPhone Capacity (" + sbTAGFld.Capacity.ToString() + ") exceeded!"
                            + "\r\n   For: " + cipna[i].CIPhoneString + " " + cipna[i].DBValues.Description
                            + "\r\n   Index: " + i.ToString() + ", CIWSRID Buffer Length: " + sbTAGFld.Length.ToString()
                            + ", Entry Length: " + strWSPID.Length
                            + "\r\n   Attempt to maintain/merge fewer phone numbers."));
                        PhoneFields.ClearPhoneSyncStruct(ref cipna[i]);
                        continue;
                    }

                    if (sbTAGFld.Length > 0)
                        sbTAGFld.Append(" ");
                    sbTAGFld.Append(strWSPID);
                }
                // Replaces the caller's phone tag string, which MergeContactItemIntoAllDBTables
                // stores on the contact.
                ciwsridphone = sbTAGFld.ToString();
                errphone = 0;
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
                throw e;
            }
            return errphone;
        }//End MergeContactPhonesIntoDB

        /// <summary>
        /// Maintains the contact's display-selector MAPI property, a multi-valued long array whose
        /// elements 2 to 5 name the phone fields chosen for display. Existing valid choices are
        /// kept, empty ones are dropped, and gaps are filled from
        /// MAPIConstants.PNumSelectorPriority.
        /// </summary>
        private static void SetDisplayFieldsForContactForm(ref Outlook.ContactItem ci)
        {
            SafeContactItem sc = null;

            try
            {
                //  Get the phone number selector property from the CI.
                int[] nNewPhoneSelectors = new int[4];
                Array mappedphonearr = null;

                sc = new SafeContactItem();
                sc.Item = ci;

                // GetIDsFromNames gives the property's ID. ORing in PT_MV_LONG supplies the type
                // bits, so HrGetOneProp reads the property as a multi-valued long.
                int propexist = sc.GetIDsFromNames(MAPIConstants.GUID_DisplaySelectors,
                                                MAPIConstants.MNID_ID_DisplaySelectors);
                propexist = propexist | MAPIConstants.PT_MV_LONG;
                object mvstrarrobj = Connect.MAPIFuncs.HrGetOneProp(ci.MAPIOBJECT, propexist);
                if (mvstrarrobj == null)
                {
                    //Initial selector array, based on the selected mailing address.
                    int iMailSelect = 0;
                    if (ci.SelectedMailingAddress == Outlook.OlMailingAddress.olHome)
                        iMailSelect = 1;
                    else if (ci.SelectedMailingAddress == Outlook.OlMailingAddress.olBusiness)
                        iMailSelect = 2;

                    // A new array has six elements. Element 0 takes the mailing-address selector
                    // (1 home, 2 business, 0 otherwise), element 1 a fixed value, and elements 2
                    // to 5 are filled below.
                    int[] nInitPhoneSelectors = new int[6];
                    nInitPhoneSelectors[0] = iMailSelect;
                    nInitPhoneSelectors[1] = 32896;

                    SetDisplayFieldsForNewCI(ref ci, ref nNewPhoneSelectors);
                    mappedphonearr = nInitPhoneSelectors;
                }
                else
                {
                    // The contact's own selectors, elements 2 to 5, are checked and kept.
                    for (int i = 0; i < nNewPhoneSelectors.Length; i ++)
                        nNewPhoneSelectors[i] = Convert.ToInt32(((Array) mvstrarrobj).GetValue(i + 2));
                    SetPhoneDisplayFieldsForExistingCI(ref ci, ref nNewPhoneSelectors);
                    mappedphonearr = (Array) mvstrarrobj;
                }

                int nPriority = 0;
                // Fills zero entries from the priority list, skipping selectors already used at
                // earlier positions. For example, with priorities A, B, C, D and entries
                // [A,0,0,0], A is rejected at position 1, then B, C and D fill positions 1 to 3.
                // Each turn either advances i or uses up a priority, so the loop ends.
                for (int i = 0; i < nNewPhoneSelectors.Length && nPriority < MAPIConstants.PNumSelectorPriority.Length;)
                {
                    if (nNewPhoneSelectors[i] > 0)
                    {
                        i ++;
                        continue;
                    }
                    int tempselect = MAPIConstants.PNumSelectorPriority[nPriority ++];
                    for (int j = 0; j < i; j ++)
                    {
                        if (nNewPhoneSelectors[j] == tempselect)
                        {
                            tempselect = 0;
                            break;
                        }
                    }
                    if (tempselect > 0)
                    {
                        nNewPhoneSelectors[i] = tempselect;
                        i ++;
                    }
                }

                // Only elements 2 to 5 are replaced. An existing array keeps its other elements as
                // read.
                mappedphonearr.SetValue(nNewPhoneSelectors[0], 2);
                mappedphonearr.SetValue(nNewPhoneSelectors[1], 3);
                mappedphonearr.SetValue(nNewPhoneSelectors[2], 4);
                mappedphonearr.SetValue(nNewPhoneSelectors[3], 5);

                Connect.MAPIFuncs.HrSetOneProp(ci.MAPIOBJECT, propexist,
                                               mappedphonearr, false);

                //  This line is needed, or the CI form doesn't display the values.
                Connect.MAPIFuncs.HrGetOneProp(ci.MAPIOBJECT, propexist);
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
                throw e;
            }
		    finally
		    {
                sc = null;
            }
        }//End SetDisplayFieldsForContactForm


        //
        private static void SetPhoneDisplayFieldsForExistingCI(ref Outlook.ContactItem ci,
                                                               ref int[] nNewPhoneSelectors)
        {
            try
            {
                //Reject selectors of empty native phone fields.
                int ipphoneindx = 0;
                int itempselect = 0;
                string ciphonestr = null;

                // Each selector pointing at an empty phone field is set to 0.
                for (int i = 0; i < nNewPhoneSelectors.Length; i ++)
                {
                    //Try to match each phone number selector pri key with a field.
                    itempselect = nNewPhoneSelectors[i];
                    if (itempselect <= 0)
                        continue;

                    ipphoneindx = PhoneFields.MAPIFieldSelectorToIndex(itempselect);
                    ciphonestr = PhoneFields.GetCIPhoneFieldValueByIndex(ref ci, ipphoneindx);

                    if (ciphonestr == null || ciphonestr == String.Empty)
                    {
                        nNewPhoneSelectors[i] = 0;
                    }
                }

                // A single left shift by one position. For example, [0,X,0,Y] becomes [X,0,Y,0],
                // so gaps can remain, and the caller's fill loop handles them.
                for (int i = 1; i < nNewPhoneSelectors.Length; i ++)
                {
                    if (nNewPhoneSelectors[i - 1] <= 0)
                    {
                        nNewPhoneSelectors[i - 1] = nNewPhoneSelectors[i];
                        nNewPhoneSelectors[i] = 0;
                    }
                }
            }
            catch (Exception e)
            {
                WSErrLog.ExceptionHandler(e);
                throw e;
            }
        }//End SetPhoneDisplayFieldsForExistingCI


        //
        private static void SetDisplayFieldsForNewCI(ref Outlook.ContactItem ci,
                                                     ref int[] nNewPhoneSelectors)
        {
            try
            {
                //Select the non-empty native phone fields by priority.
                int ipphoneindx = 0;
                int itempselect = 0;
                string ciphonestr = null;

                int nSelectors = 0;
                // Walks the priority list and takes the first non-empty fields, up to the array's
                // four entries. For example, if only the third and fifth priority fields hold
                // numbers, the array becomes those two selectors followed by zeros.
                for (int i = 0;
                    i < MAPIConstants.PNumSelectorPriority.Length;
                    i ++)
                {
                    itempselect = MAPIConstants.PNumSelectorPriority[i];

                    ipphoneindx = PhoneFields.MAPIFieldSelectorToIndex(itempselect);

                    ciphonestr = PhoneFields.GetCIPhoneFieldValueByIndex(ref ci, ipphoneindx);

                    if (ciphonestr == null || ciphonestr == String.Empty)
                        continue;

                    nNewPhoneSelectors[nSelectors ++] = itempselect;

                    if (nSelectors >= nNewPhoneSelectors.Length)
                        break;
                }
            }
            catch (Exception e)
            {
                WSErrLog.ExceptionHandler(e);
                throw e;
            }
        }//End SetDisplayFieldsForNewCI


        //
		private static int ImportDBEmailRecordsIntoContactItem(WSLoginInfo LoginData,
                                                               ref Outlook.ContactItem ci,
                                                               ref string WSRowIDs,
                                                               int id,
                                                               string enttype)
		{
			// Clears the contact's three email fields and refills them from the person's email
			// rows, returning how many rows were read, whether placed or not. Only the first three
			// rows can be placed. The tag string is replaced only when at least one entry was
			// added. Errors are logged and not rethrown.
			int numrows = 0;
		    SqlDataReader rdr = null;
            const string PR_EMAIL_ADDRESS_TYPE = "SMTP";

            StringBuilder sb = new StringBuilder(MAPIConstants.MaxWSRIDLength);

		    try
		    {
                EmailFields.NullOutCIEmailFields(ref ci);

			    if (EmailAddresses.InitSqlDataReader(ref rdr, id, enttype,
                                                     LoginData.ToString()))
                {
                while (rdr.Read())
                {
                    int nRetVal = -1;
			        EmailAddresses.DBTableStruct scratchpcimdbts = new EmailAddresses.DBTableStruct();
                    EmailAddresses.GetCurrentDataReaderValues(ref rdr, ref scratchpcimdbts);

                    // Only the very first row is forced into Email1, and only if its EmailType is
                    // 0. For example, rows Work (type 1) then Home (type 0) both go through the
                    // label match, because Home is not first.
                    if (scratchpcimdbts.EmailType == 0 && numrows == 0)
                    {
						ci.Email1Address = scratchpcimdbts.EmailAddress;
						ci.Email1AddressType = PR_EMAIL_ADDRESS_TYPE;
                        nRetVal = 0;
                    }
                    else if (numrows < 3)
                    {
                        //Find display field on ContactItem by its label
				        nRetVal = EmailFields.GetCIEmailFieldIndexByBestMatch(scratchpcimdbts.Description);
                        if (nRetVal < 0)
                            nRetVal = 0;
				        int nIndex = nRetVal;
				        switch (nIndex)	//Put Unmatched in next available field
				        {
						    case EmailFields.Email1Index:
						        // A field counts as free only when it reads null. An earlier row
						        // in this call may already have taken it.
						        if (ci.Email1Address == null)
						        {
							        ci.Email1Address = scratchpcimdbts.EmailAddress;
							        ci.Email1AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 0;
						        }
						        else if (ci.Email2Address == null)
						        {
							        ci.Email2Address = scratchpcimdbts.EmailAddress;
							        ci.Email2AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 1;
						        }
						        else if (ci.Email3Address == null)
						        {
							        ci.Email3Address = scratchpcimdbts.EmailAddress;
							        ci.Email3AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 2;
						        }
						        else
						            nRetVal = -1;

						        break;

						    case EmailFields.Email2Index:
						        if (ci.Email2Address == null)
						        {
							        ci.Email2Address = scratchpcimdbts.EmailAddress;
							        ci.Email2AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 1;
						        }
						        else if (ci.Email1Address == null)
						        {
							        ci.Email1Address = scratchpcimdbts.EmailAddress;
							        ci.Email1AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 0;
						        }
						        else if (ci.Email3Address == null)
						        {
							        ci.Email3Address = scratchpcimdbts.EmailAddress;
							        ci.Email3AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 2;
						        }
						        else
						            nRetVal = -1;
						    break;

						    case EmailFields.Email3Index:
						        if (ci.Email3Address == null)
						        {
							        ci.Email3Address = scratchpcimdbts.EmailAddress;
							        ci.Email3AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 2;
						        }
						        else if (ci.Email1Address == null)
						        {
							        ci.Email1Address = scratchpcimdbts.EmailAddress;
							        ci.Email1AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 0;
						        }
						        else if (ci.Email2Address == null)
						        {
							        ci.Email2Address = scratchpcimdbts.EmailAddress;
							        ci.Email2AddressType = PR_EMAIL_ADDRESS_TYPE;
							        nRetVal = 1;
						        }
						        else
						            nRetVal = -1;
						    break;

						    default:
						        nRetVal = -1;
						    break;
				        }
                    }

                    // Each placed row adds slot:WSRID:ReplicID to the tag. An entry that would not
                    // fit under MaxWSRIDLength is dropped without a log line, while unplaced rows
                    // are logged.
                    if (nRetVal >= 0 && nRetVal <= 2)
                    {
                        string strOut = nRetVal.ToString() + ":" + scratchpcimdbts.WSRID
                                        + ":" + scratchpcimdbts.ReplicID.ToString();
                        if (strOut.Length + sb.Length + 1 < MAPIConstants.MaxWSRIDLength)
                        {
                            if (sb.Length > 0)
                                sb.Append(" ");
                            sb.Append(strOut);
                        }
                    }
                    else
                    {
                        WSErrLog.WriteMsgToLogFile("  Unable to map email for import: ID: "
                                                   + scratchpcimdbts.ID.ToString() + " ReplicID: "
                                                   + scratchpcimdbts.ReplicID.ToString() + " Email: "
                                                   + scratchpcimdbts.EmailAddress);
                    }

					// numrows counts every row read, so the fourth and later rows fail the numrows
					// < 3 test and are logged as unmapped.
					numrows ++;
               }
               }

               if (sb.Length > 0)
				    WSRowIDs = sb.ToString();
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
            }
			finally
			{
                WSSqlFuncs.CloseNamedSqlDataReader(ref rdr);
			}

            return numrows;
		}//End ImportDBEmailRecordsIntoContactItem




        //  Method to sync database email address table row info into CI
        //  and check for stale/new info on both the CI and database.
        private static bool LoadEmailArrayAndSyncCheck(ref SqlDataReader rdr,
                                                           ref Outlook.ContactItem ci,
                                                           ref EmailSyncStruct[] ciema,
                                                           string ciid,
                                                           string ciwsridemail)
		{

			try
			{
				// Places each email row into a slot and classifies every slot the way
				// SetSyncStateForFutureAction does for phones, returning true when the database
				// side differs. Placement is a single step: stored ReplicID first, then label
				// match, then the contact's first available field.
				if (ciid == null) return false;
				if (ciid.Length == 0) return false;

                bool iSyncNeeded = false;

                //  Place necessary sync info into Outlook Contact field
                //  array - type EmailSyncStruct
                int numoutlookrecs = EmailFields.InitCIEmailArray(ref ci, ref ciema,
                                                                  ciwsridemail);

                if (rdr != null && !rdr.IsClosed)
                {
					//For each record in Email table
					while (rdr.Read())
					{
						//Get one line
						EmailAddresses.DBTableStruct dbt = new EmailAddresses.DBTableStruct();
						EmailAddresses.GetCurrentDataReaderValues(ref rdr, ref dbt);

						int j;
                        for (j = 0; j < ciema.Length; j ++)
                        {
						    // A row whose ReplicID the contact stored for a slot goes back to that
						    // slot.
						    if (ciema[j].CIReplicID == dbt.ReplicID.ToString())
						    {
						        ciema[j].DBValues = dbt;
						        break;
						    }
						}

						if (j == ciema.Length)
						{
                            // A label that matches none of the three fields falls back to the
                            // contact's first available field. If there is none, the row is logged
                            // as unmapped.
                            int nCIArrayIndex = EmailFields.GetCIEmailFieldIndexByBestMatch(dbt.Description);

							//Outlook label doesn't match any of the 3 fields - take the first available
							if (nCIArrayIndex < 0)
								nCIArrayIndex = EmailFields.GetCIEmailFieldIndexBy1stAvailable(ci);

							if (nCIArrayIndex >= 0)
							{
							    // The slot is taken only when no row already occupies it.
							    // Otherwise the row is logged as a duplicate mapping and ignored
							    // for this pass.
							    if (ciema[nCIArrayIndex].DBValues.ReplicID == 0)
							    {
							        ciema[nCIArrayIndex].CIReplicID = null;
									ciema[nCIArrayIndex].CIWSRID = null;
									ciema[nCIArrayIndex].CIEmailString = null;
							        ciema[nCIArrayIndex].DBValues = dbt;
							    }
							    else
							    {
                                    WSErrLog.WriteMsgToLogFile("  Duplicate Email Mapping for Sync: ID: "
                                                               + dbt.ID.ToString() + " ReplicID: "
                                                               + dbt.ReplicID.ToString() + " Email: "
                                                               + dbt.EmailAddress);
							    }
							}
							else
							{
                                WSErrLog.WriteMsgToLogFile("  Unable to map email for Sync: ID: " + dbt.ID.ToString()
															+ " ReplicID: " + dbt.ReplicID.ToString()
															+ " Email: " + dbt.EmailAddress);
                            }
						}
					}
                }
                else if (numoutlookrecs > 0)
                {
                    // With no email reader open, a contact holding addresses reports a sync as
                    // needed before slot classification even starts.
                    iSyncNeeded = true;
                }

				for (int i = 0; i < ciema.Length; i  ++)
				{
				    //IF No DB Value
                    if (ciema[i].DBValues.ReplicID == 0)
                    {
                        //IF Both Value Fields are Null - Nothing to do.
                        if ((ciema[i].CIReplicID == null
                            || ciema[i].CIReplicID.Length == 0)
                            && (ciema[i].CIEmailString == null
                            || ciema[i].CIEmailString.Length == 0))
                        {
                            ciema[i].SyncState = SyncStates.NullState;
                        }
                        //ELSE-IF CIEmailString == null - address deleted from DB
                        else if (ciema[i].CIEmailString == null
                            || ciema[i].CIEmailString.Length == 0)
                        {
                            ciema[i].SyncState = SyncStates.SyncdDeletedBothPlaces;
                            iSyncNeeded = true;
                        }
                        //ELSE-IF CIReplicID == null - Sync CI Add to DB
                        else if (ciema[i].CIReplicID == null
                            || ciema[i].CIReplicID.Length == 0)
                        {
                            ciema[i].SyncState = SyncStates.NewRecordInOutlook;
                        }
                        //ELSE - CI address with a ReplicID no longer in the DB
                        else
                        {
                            ciema[i].SyncState = SyncStates.SyncdDeletedInDataBase;
                            iSyncNeeded = true;
                        }
                    }
                    else
                    {
                        //IF Both CI Fields are Null - Merge DB Value to CI
                        if ((ciema[i].CIReplicID == null
                             || ciema[i].CIReplicID.Length == 0)
                            && (ciema[i].CIEmailString == null
                            || ciema[i].CIEmailString.Length == 0))
                        {
                            ciema[i].SyncState = SyncStates.NewRecordInDatabase;
                            iSyncNeeded = true;
                        }
                        //ELSE-IF CIEmailString == null - Sync CI Delete to DB
                        else if (ciema[i].CIEmailString == null
                            || ciema[i].CIEmailString.Length == 0)
                        {
                            ciema[i].SyncState = SyncStates.SyncdDeletedInOutlook;
                            continue;
                        }
                        //ELSE - Compare the CI and DB WSRIDs
                        else
                        {
                            // Deciding clean or dirty needs both a stored WSRID and a database
                            // WSRID. Missing either throws, and the exception propagates through
                            // the callers and ends a sync pass.
                            if (ciema[i].CIWSRID == null
                                || ciema[i].CIWSRID.Length == 0)
                            {
                                throw new Exception("Invalid state: (ciema[n].CIWSRID == null"
                                    + " || ciema[n].CIWSRID.Length == 0)"
                                    + "\r\n&& ciema[n].DBValues.ReplicID != 0"
                                    + "\r\n&& (ciema[n].CIEmailString == null"
                                    + " || ciema[n].CIEmailString.Length == 0)");
                            }

                            if (ciema[i].DBValues.WSRID == null
                                || ciema[i].DBValues.WSRID.Length == 0)
                            {
                                throw new Exception("Invalid state: (ciema[n].DBValues.WSRID == null"
                                                    + " || ciema[n].DBValues.WSRID.Length == 0)"
                                                    + "\r\n&& ciema[n].DBValues.ReplicID != 0");
                            }

                            if (ciema[i].CIWSRID == ciema[i].DBValues.WSRID)
                            {
                                ciema[i].SyncState = SyncStates.SyncdDBRecordClean;
                            }
                            else
                            {
                                ciema[i].SyncState = SyncStates.SyncdDBRecordDirty;
                                iSyncNeeded = true;
                            }
                        }
                    }
                }

                return iSyncNeeded;
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
                throw e;
            }
        }//End LoadEmailArrayAndSyncCheck


        //
		private static int MergeContactEmailsIntoDB(WSLoginInfo LoginData,
                                                    ref Outlook.ContactItem ci,
                                                    ref EmailSyncStruct[] ciema,
                                                    string ciid,
                                                    ref string ciwsridemail,
                                                    bool linking)
		{
            //Validation
            if (ci == null) return -1;
            if (ciid == null) return -1;
            if (ciid.Length == 0) return -1;

			// Writes each email slot's change to the address table according to its SyncState,
			// then rebuilds the email tag string. Returns -1 only for a null contact or an empty
			// person ID. Failures are logged with the contact's name and rethrown.
			int errpmail = -1;
			int i;
            int oldfirstmail = -1;
            bool firstmailisempty = true;
	        StringBuilder sbTAGFld = new StringBuilder(MAPIConstants.MaxWSRIDLength);

		    try
            {
                string scratchstr1;

				// When linking, a person who already has a type-0 address gives no new address the
				// primary type.
				if (linking)
				{
                    scratchstr1 = ("ID = " + ciid.ToString()
                                                        + " AND ENTITYTYPE = '" + PhoneNumbers.SUFFIX_PERSON + "'"
                                                        + " AND ");
			        if (WSSqlFuncs.SelectCountFromTable("EMAILADDRESSES",
			                scratchstr1 + "EMAILTYPE = 0",
                            LoginData.ToString())
                        > 0)
			        {
			            firstmailisempty = false;
			        }
				}

				if (firstmailisempty)
				{
				    // With no known primary, the last slot whose loaded row has type 0 is chosen.
				    // Failing that, the first slot holding an address is chosen.
				    for (i = 0; i < ciema.Length; i ++)
				    {
				        if (ciema[i].DBValues.EmailType == 0)
				        {
				            oldfirstmail = i;
				        }
				    }
                }

                if (firstmailisempty && oldfirstmail == -1)
                {
                    for (i = 0; i < ciema.Length; i ++)
                    {
                        if (ciema[i].CIEmailString == null) continue;
                        oldfirstmail = i;
                        break;
                    }
                }

                for (i = 0; i < ciema.Length; i ++)
                {
                    switch (ciema[i].SyncState)
                    {
                        //  No Action
                        case SyncStates.NullState:
                        case SyncStates.SyncdDeletedBothPlaces:
                            continue;

                        //  ADD Type
                        case SyncStates.NewRecordInOutlook:
                            EmailAddresses.ClearEmailDBTableStruct(ref ciema[i].DBValues);
                            // For example, new addresses in slots 0 and 2, with slot 2 chosen as
                            // primary, get descriptions "Email" and "Primary". If slot 0 were
                            // chosen instead, slot 2 would get "Email 2".
                            if (oldfirstmail == i)
                            {
                                ciema[i].DBValues.EmailType = 0;
                                ciema[i].DBValues.Description = "Primary";
                            }
                            else if (i > 0)
                            {
                                ciema[i].DBValues.Description = "Email " + i.ToString();
                            }
                            else
                            {
                                ciema[i].DBValues.Description = "Email";
                            }

                            ciema[i].DBValues.ID = Convert.ToInt32(ciid);
                            // Each new address gets its own ReplicID from GetNewDBEntityID before
                            // the insert. On success the slot takes the inserted row's values and
                            // becomes clean.
                            ciema[i].DBValues.ReplicID = WSSqlFuncs.GetNewDBEntityID(LoginData.ToString(), "REPLIC_ID");
                            ciema[i].DBValues.EntityType = PhoneNumbers.SUFFIX_PERSON;
                            ciema[i].DBValues.EmailAddress = ciema[i].CIEmailString;
                            errpmail = EmailAddresses.InsertIntoDatabase(ref ciema[i].DBValues,
                                                                         LoginData.ToString());
                            if (errpmail == 0)
                            {
								ciema[i].CIReplicID = ciema[i].DBValues.ReplicID.ToString();
								ciema[i].CIWSRID = ciema[i].DBValues.WSRID;
								ciema[i].CIEmailString = ciema[i].DBValues.EmailAddress;
								ciema[i].SyncState = SyncStates.SyncdDBRecordClean;	//No Change to CI Array.
                            }
                            else if (errpmail == 2601)
                            {
								EmailFields.ClearEmailSyncStruct(ref ciema[i]);
								continue;
                            }
                            break;

                        //  UPDATE Type
                        case SyncStates.SyncdDBRecordClean:
                            EmailAddresses.ClearEmailDBTableStruct(ref ciema[i].DBValues);
                            ciema[i].DBValues.ID = Convert.ToInt32(ciid);
                            ciema[i].DBValues.ReplicID = Convert.ToInt32(ciema[i].CIReplicID);
                            ciema[i].DBValues.EntityType = PhoneNumbers.SUFFIX_PERSON;
                            ciema[i].DBValues.EmailAddress = ciema[i].CIEmailString;
                            ciema[i].DBValues.WSRID = ciema[i].CIWSRID;
                            errpmail = EmailAddresses.UpdateInDatabase(ref ciema[i].DBValues,
                                                                       LoginData.ToString());
                            if (errpmail == 0)
                            {
								ciema[i].CIReplicID = ciema[i].DBValues.ReplicID.ToString();
								ciema[i].CIWSRID = ciema[i].DBValues.WSRID;
								ciema[i].CIEmailString = ciema[i].DBValues.EmailAddress;
                            }
                            break;

                        //  CLEAR Contents
                        case SyncStates.SyncdDeletedInOutlook:
                            errpmail =
                                EmailAddresses.DeleteFromDatabase(ciema[i].CIReplicID,
                                                                  ciema[i].CIWSRID,
                                                                  LoginData.ToString());
                            // A failed delete keeps the slot data, but the slot is not written
                            // into the new tag string.
                            if (errpmail != 0) continue;               //keep and sync again.
                            EmailFields.ClearEmailSyncStruct(ref ciema[i]);
                            continue;

                        case SyncStates.SyncdDBRecordDirty:
                        case SyncStates.SyncdDeletedInDataBase:
                            break;

                        default:
                            continue;
                    }

                    // A slot whose entry does not fit is handled like an invalid one: it is logged
                    // and cleared.
                    if (ciema[i].CIEmailString != null && ciema[i].CIEmailString.Length > 0
                        && ciema[i].CIReplicID != null && ciema[i].CIReplicID.Length > 0
                        && ciema[i].CIWSRID != null && ciema[i].CIWSRID.Length > 0)
                    {
                        string strEmailChk = i.ToString() + ":" +
                            ciema[i].CIWSRID + ":" +
                            ciema[i].CIReplicID;
                        if (strEmailChk.Length + sbTAGFld.Length + 1 < MAPIConstants.MaxWSRIDLength)
                        {
                            if (sbTAGFld.Length > 0)
                                sbTAGFld.Append(" ");
                            sbTAGFld.Append(strEmailChk);
                            continue;
                        }
                    }

                    WSErrLog.ExceptionHandler(
                        new Exception("Invalid CIArray EmailSyncStruct in MergeContactEmailsIntoDB()"));
                    EmailFields.ClearEmailSyncStruct(ref ciema[i]);
                }
                // Returns 0 whenever the loop finishes, whatever individual inserts or updates
                // returned.
                ciwsridemail = sbTAGFld.ToString();
                return 0;
            }
            catch (Exception e)
            {
				WSErrLog.ExceptionHandler(e);
				// The contact's full name is logged after the exception to identify which contact
				// failed.
				if (ci != null)
					WSErrLog.WriteMsgToLogFile("Previous exception on Contact: " + ci.FullName);
				throw e;
			}
        }//End MergeContactEmailsIntoDB

        //
		private static int ImportAllContactAttachmentsToDataBase(Outlook.ContactItem ci, int id)
		{
			// Returns 0 without doing any work when the contact has no attachments. Returns 1
			// after handing them all to WSParse.ImportAllAttachmentsToDataBase, and -1 after a
			// logged exception.
			if (ci.Attachments.Count <= 0)
			    return 0;

			try
			{
			    ImpDoc impdoc = new ImpDoc();
                WSProcWrapper.GetWinRunDefaults(ref impdoc);
                // The import document is aimed at this person: nEntID is the person ID and EntType
                // is $PER$, with nProcessKW and nIsPrimary set to 1 and nReplicID set to 0.
                impdoc.nEntID = id;
                impdoc.EntType = "$PER$";
                impdoc.nProcessKW = 1;
                impdoc.nIsPrimary = 1;
                impdoc.nReplicID = 0;
                WSParse.ImportAllAttachmentsToDataBase(ci.Attachments,impdoc);
				return 1;
			}
			catch (Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				return -1;
			}
		}



    } //End class ContactsSync()
} //End NameSpace PrineVio
