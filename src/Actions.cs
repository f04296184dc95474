/*
 * Connects Outlook item events and command-bar buttons to a database layer that flags mail, logs
 * activity records, and imports, exports and synchronizes contacts and appointments. Most button
 * handlers open the connection with WSParse.Open at the start, return early when it fails, and
 * close it in a finally block. The static InLongProcess flag lets the mail events share a
 * connection that a long import, export or sync already holds, instead of opening and closing
 * their own. Batch work reports through the WSProcWrapper progress control (Init, SetTotal, Step,
 * Close), and a negative result from a Step call means the user cancelled. Folder scans read
 * Redemption MAPI tables in 200-row chunks, and a message is marked through its MAPI properties
 * once it has been handled. The start-up check uses a stored UTC cutoff so that only messages
 * delivered after the last completed run are offered.
 */
using System;
using System.Collections;
using System.Text;
using System.Data.SqlClient;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using Extensibility;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Redemption;
using _Outlook = Microsoft.Office.Interop.Outlook;
using Application = System.Windows.Forms.Application;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;
using Items = Microsoft.Office.Interop.Outlook.Items;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using DataGrid = System.Windows.Forms.DataGrid;
using Label = System.Windows.Forms.Label;
using ListBox = System.Windows.Forms.ListBox;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox = System.Windows.Forms.TextBox;
using MessageBox = System.Windows.Forms.MessageBox;
using ToolTip = System.Windows.Forms.ToolTip;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// A stateless static class apart from the three fields below; every method is a static entry
	/// point called by Outlook events, command-bar buttons or other methods of this class.
	/// </summary>
	public class Actions
	{
		/// <summary>
		/// Holds the activity record for the synchronization that is running, or null when no
		/// enabled sync activity code exists or its insert produced no WSRID.
		/// WinSearchSynchronizeClicked resets it to null at the start of each run and finalizes it
		/// in its finally block.
		/// </summary>
		public static WSActivity AAKCurrentSync = null;
		/// <summary>
		/// Same role as AAKCurrentSync for a contact import. WinSearchImportContactsClicked sets it
		/// to null before creating it, and sets it back to null after it is finalized.
		/// </summary>
		public static WSActivity AAKCurrentImport = null;
		/// <summary>
		/// Set to true for the whole of the contact export, the contact import and the synchronize
		/// handlers, and set back to false in their finally blocks. While it is true,
		/// OnNewMailExEvent and OnItemSendEvent assume the connection is already open, and they
		/// skip both Open and Close so they don't close the connection under the running process.
		/// </summary>
		public static bool InLongProcess = false;

        /// <summary>
        /// Forwards only the entry ID, so a mail item added to the Inbox goes through the same path
        /// as Outlook's NewMailEx notification.
        /// </summary>
        public static void OnInboxItemAdd(Object Item)
		{
            // A meeting request, report or other non-mail item is not checked.
            if (!(Item is MailItem))
                return;
            MailItem msg = (MailItem)Item;
			string id = msg.EntryID;
			OnNewMailExEvent(id);
		}// End of OnInboxItemAdd routine

        /// <summary>
        /// Looks up each entry ID in the comma-separated list and either flags the message right
        /// away or marks it for later checking. Which of the two happens depends on whether a
        /// database connection is available.
        /// </summary>
        public static void OnNewMailExEvent(string sIDString)
		{
			// Don't process New Mail Events if we using a version prior to Outlook 2003 (11.0)
            if (Connect.OutlookVersion < 11)
				return;

            MailItem msg = null;
			string tempstr = null;
			try
			{
				if (sIDString == null || sIDString == String.Empty)
				{
					WSErrLog.WriteMsgToLogFile("Null or Empty Entry ID passed by Outlook to OnNewMailExEvent(). NewMail event ignored.");
					return;
				}
				// PersistentOpen is true when a long process already holds the connection, or when
				// Open(false) succeeds here. When it stays false, no database lookup is attempted
				// and each message is only tagged.
				bool PersistentOpen = false;
				// If we are performing a long process (such as new message check on startup)
				// DO NOT open the db or try to log in:  It may interfere with background checking.
				if (InLongProcess)
					PersistentOpen = true;
				else
					if (WSParse.Open(false))
					PersistentOpen = true;
				// Entry IDs may be passed as a comma separated list
				string[] MsgIDs = null;
                string s = sIDString;
				char[] charsToComma = new char[] { ',' };
				// Split returns one element per comma-separated segment, so a single ID gives a
				// one-element array and "id1,id2" gives two. Each element is resolved separately.
				MsgIDs = s.Split(charsToComma);
				foreach (string EntryID in MsgIDs)
				{
					// Clean up before getting next email
					System.GC.Collect();
					// A full collection and finalizer pass runs before each message, which lets
					// the runtime wrappers left by the previous message's COM objects be released
					// first.
					System.GC.WaitForPendingFinalizers();
					try 
					{ 
						// Passing null as the store ID lets the session search its stores. The
						// cast throws when the item is not a MailItem, and the empty catch below
						// then moves on to the next ID.
						msg = (MailItem)Connect.applicationObject.Session.GetItemFromID(EntryID, null); 
				
						// Verify we were able to get a MailItem back
						if (msg == null)
						{
							WSErrLog.WriteMsgToLogFile("Unable to retrieve email message from Entry ID in OnNewMailExEvent().  Message not processed.");
							continue;
						}
					}
					catch {continue;}
					if (PersistentOpen)
					{
						// The return value from the lookup decides the next step. A positive value
						// starts CheckCreateAAKActivityForMessage in received mode, while zero or
						// a negative value leaves the message flagged only as the lookup chose.
						long r = WSParse.FlagAndTagMsgWithDBLookup(msg);
						if (r > 0)
							CheckCreateAAKActivityForMessage(msg, false);
					}
					else
					{
						// Mark the message as unprocessed so it is checked later
						WSParse.SetStringInObjectsMAPIProperties(msg, ((int)WSSenderStatus.UnProcessed).ToString(), WSItemProps.SenderStatus);
					}
				} // Next EntryID

			}
			catch(System.Exception e)
			{
				// Log the exception and process it so the event ends normally, but abnormal behavior is logged
				WSErrLog.ExceptionHandler(e);
				WSErrLog.WriteMsgToLogFile(tempstr);
			}
			finally
			{
				// Close is called only when this handler did its own opening, which mirrors the
				// InLongProcess test above. The msg variable still refers only to the last message
				// the loop retrieved, and that message is closed with its changes saved.
				if (!InLongProcess)
					WSParse.Close();
				if (msg != null)
					msg.Close(OlInspectorClose.olSave);
				msg = null;
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			} //* End Try *//
		}//*** End OnNewMailExEvent call ***//

		/// <summary>
		/// Runs as mail is sent. It never sets cancel, so the send always goes ahead. When the
		/// database can't be opened, or the item is not mail, it returns before any activity is
		/// logged, and the finally block still does its Close.
		/// </summary>
		public static void OnItemSendEvent(object obj, ref bool cancel)
		{
			SafeMailItem safemsg = new SafeMailItem();
            MailItem item;
			try 
			{
				if (!InLongProcess)
				{
					if (!WSParse.Open(false))
					{
						return;
					}
				}
                if (!(obj is MailItem))
					return; 
                item = (MailItem)obj;
				// lets give Outlook a call so we can determine if the MAPI property is available
				safemsg.Item = item;
				object recips = safemsg.Recipients;
				//  force outlook to update the item.  A restricted, grouped item whose MAPI properties have not
				//	been explicitly initialized prior to the save will not show the new properties without this save!
				item.Save();
				// Create AAK Activity Record - do even if msg not in DB
				CheckCreateAAKActivityForMessage(item, true);
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				if (!InLongProcess)
					WSParse.Close();
				item = null; 
				safemsg = null;
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Processes an item that lands in a monitored folder, using that folder's own defaults and
		/// automatic duplicate handling so that no dialog appears. The cast throws for non-mail
		/// items, and the exception is logged by the catch below.
		/// </summary>
		public static void OnItemAddForMonitoredFolders(object Item)
		{
			// This fires when any item is added to a monitored folder and processes it
			try
			{
				if (!WSParse.Open())
				{
					return;
				}
				MailItem item = (MailItem)Item;
				MAPIFolder parent = (MAPIFolder)item.Parent;
				// Use the defaults/options for this folder, or we get wrong duplicate choices
				FolderDataDefaults dataDefaults = GetDataDefaultsForFolder(parent);
                AddPersonsOptions options = new AddPersonsOptions();
				// DuplicateActionAuto keeps event-driven processing free of prompts. The final
				// argument is 1 on every mail path in this class and 3 on the contact export path.
				dataDefaults.InitPersonsOptions(parent, ref options, RegData.DuplicateActionAuto, 1);
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				// An item count of 0 is passed here, while the button handlers pass the size of
				// the selection.
				WSParse.ProcessEmail(hWnd, item, options, 0);
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally
			{
				WSParse.Close();
			}
		}
	
		/// <summary>
		/// Only forces a collection and finalizer pass; cancel is left unchanged, so the reminder
		/// still shows.
		/// </summary>
		public static void OnBeforeReminderShowEvent(ref bool cancel)
		{
			// Force a garbage collection and finalizer run
			// to aide in clearing out memory-encapsulated .NET objects
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// The result of Open(false) is not checked, so the login dialog is shown whether or not
		/// the open succeeded. Close still runs in the finally block.
		/// </summary>
		public static void GetLoginInfo(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try
			{
				WSParse.Open(false);   // default connection info needed for this routine
				SqlData.WSParseLoginInfo.DisplayLoginDataMsgBox();
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				WSParse.Close();
			}
		}

		/// <summary>
		/// Returns the first entry of RegData.WSFolderDataDefaults whose FolderPath equals the
		/// folder's path exactly, skipping null entries. A null folder, a folder with no match, or
		/// an exception while searching all give RegData.StandardDataDefaults. If two entries share
		/// a path, only the earlier one can ever be returned.
		/// </summary>
		public static FolderDataDefaults GetDataDefaultsForFolder(MAPIFolder fld)
		{
			try
			{
				// No folder passed, use standard
				if (fld == null)
					return RegData.StandardDataDefaults;
				// Lookup the folder defaults for this folder
				for (int ii=0; ii < RegData.WSFolderDataDefaults.Length; ii++)
				{
					// Search by folder path
					if (RegData.WSFolderDataDefaults[ii] != null && RegData.WSFolderDataDefaults[ii].FolderPath == fld.FolderPath)
						return RegData.WSFolderDataDefaults[ii];
				}
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			return RegData.StandardDataDefaults;
		}

		/// <summary>
		/// Runs either ProcessEmail or ProcessSelectedText on each selected mail item, depending on
		/// which button's caption invoked it. A single selection allows duplicate prompts, while a
		/// multiple selection runs automatically with a progress bar.
		/// </summary>
		public static void ProcessEmailClicked(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			int itemcount = 0;
			int numItemsSinceLastCollect = 0;
			int ret = 0;
			string progmsg = null;
			MailItem msg = null;

			try 
			{
				if (!WSParse.Open())
				{
					return;
				}
				Explorer myexplorer = Connect.applicationObject.ActiveExplorer();
				Selection mailselection = myexplorer.Selection;
				long psret;
				long processed = 0;
				long peepcountsuccess = 0;
				long peepcountfailure = 0;
				MAPIFolder fld = myexplorer.CurrentFolder;
				itemcount = mailselection.Count;
				if (itemcount > 0) 
				{
					IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
					FolderDataDefaults dataDefaults = GetDataDefaultsForFolder(fld);
					AddPersonsOptions options = new AddPersonsOptions();
					// One selected item uses DuplicateActionManual, so the user can resolve
					// duplicates. Several items use DuplicateActionAuto and show the progress
					// control instead.
					if (itemcount == 1)
					{
						dataDefaults.InitPersonsOptions(fld, ref options, RegData.DuplicateActionManual, 1);
					}
					else
					{
						// don't run multiple selection through the selected text command
						if (cmb.Caption == OfficeUI.sProcessSelectedTextCaption)
						{
							string iotext = "Sorry, one email can be processed at a time with this command!\n\nPlease be sure only one email message is selected before choosing this option.";
							MessageBox.Show(iotext, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}

						progmsg = "Processing Selected Emails";
						// no duplicates dialog for multiple selections
						dataDefaults.InitPersonsOptions(fld, ref options, RegData.DuplicateActionAuto, 1);
						WSProcWrapper.InitProgressCtrl(hWnd, 1, progmsg);
						WSProcWrapper.SetProgressTotalBar1(itemcount, "Initializing...");
					}
					// Iterate selected emails
					foreach (Object obj in mailselection)
					{
						// The counter is pre-incremented and reset to 0 after each collection, so
						// a collection happens once every interval-plus-one items. For example,
						// with an interval of 50, collections happen at items 51, 102, 153 and so
						// on.
						if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
						{
							System.GC.Collect();
							System.GC.WaitForPendingFinalizers();
							numItemsSinceLastCollect = 0;
						}
						// Selected items that are not mail are skipped without being counted as
						// processed.
						if (obj is MailItem)
						{
							msg = (MailItem)obj;
							// SelectedText button triggers a different method
							if (cmb.Caption == OfficeUI.sProcessSelectedTextCaption)
							{
							psret = WSParse.ProcessSelectedText(hWnd, fld.StoreID, msg, options, itemcount);
							}
							else
							{
								psret = WSParse.ProcessEmail(hWnd, msg, options, itemcount);
							}
							// A return of 0 from either processing call counts as success, and any
							// other value counts as failure.
							if (psret == 0)
							{
								peepcountsuccess++;
							}
							else
							{
								peepcountfailure++;
							}
							processed++;
							// The progress bar is stepped only for multi-item runs, which are the
							// only runs that initialized it. A negative step result means the user
							// cancelled, and the loop stops at that item.
							if (itemcount > 1)
							{
								ret = WSProcWrapper.StepProgressBar1("Processing Item " + processed.ToString() + " of " + itemcount.ToString());
								if (ret < 0)
									break;
							}
						}
					}
				}
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				msg = null;
				// The progress control is closed under the same condition, more than one selected
				// item, under which it may have been opened.
				if (itemcount > 1)
					WSProcWrapper.CloseProgressCtrl();
				WSParse.Close();
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Processes every mail item in the current folder, and optionally its subfolders, after a
		/// confirmation dialog. The wording of the dialog depends on where the items are, and each
		/// folder is processed with its own data defaults.
		/// </summary>
		public static void ProcessFolderClicked(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 
			{
				if (!WSParse.Open())
				{
					return;
				}
				Explorer explorer = Connect.applicationObject.ActiveExplorer();
				MAPIFolder fld = explorer.CurrentFolder;
				bool bIncludeSubFolders = false;
				int subfolders = 0;
				int totalItems = 0;
				string extratext = "\n\n**Note: Built-in Outlook folders (Inbox, Deleted Items,\nJunk Email, etc.), and the WinSearch disposition folders,\nare never included in these counts, or in the processing,\nunless you explicitly select them and/or their sub-folders.";
				string confirm, confirm2, message;
				DialogResult result;
				// Check to see if we have subfolders and how many items they hold
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				// Mode 0 shows an analysis-only progress window while the recursive count runs. It
				// is closed before any dialog so the dialog isn't hidden behind it.
				WSProcWrapper.InitProgressCtrl(hWnd, 0, "Analyzing Selected Folders/Items...");
				// On return, subfolders holds the number of counted descendant folders and
				// totalItems holds the item count of the selected folder plus those folders.
				CountItemsInFolderRecursive(fld, ref subfolders, ref totalItems);
				WSProcWrapper.CloseProgressCtrl();
				// If there are subfolders containing items, ask the user if they want it all
				if (subfolders > 0 && (totalItems - fld.Items.Count) > 0)
				{
					if (fld.Items.Count <= 0)
					{   // Folder empty, only offer subfolders
						confirm = "CONFIRM:  Process ALL " + subfolders.ToString() + " sub-folders containing " + totalItems.ToString() + " items\nbelow the selected folder, \"" + fld.Name + "?\"" + extratext;
						if (DialogResult.OK != MessageBox.Show(confirm, "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
							return;
						bIncludeSubFolders = true;
					}
					else
					{
						confirm2 = "CONFIRM:  The selected folder, \"" + fld.Name + ",\" contains " + fld.Items.Count.ToString() + " items.\n\nIt also contains " + subfolders.ToString() + " sub-folders with an additional " + (totalItems - fld.Items.Count).ToString() + " items.\n\nINCLUDE ALL sub-folders and items in the processing?" + extratext;
						// Button3 makes Cancel the default. Yes includes the subfolders, No
						// processes only the selected folder, and Cancel stops.
						result = MessageBox.Show(confirm2, "WinSearch", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
						if (result == DialogResult.Cancel)
							return;
						if (result == DialogResult.Yes)
							bIncludeSubFolders = true;
					}
					// All cases, add the originally selelcted folder to the count
					subfolders++;
				}
				else
				{
					// This branch runs when no subfolder holds items. It stops if everything is
					// empty, and otherwise processes just this folder.
					if (subfolders > 0 && totalItems <= 0)
					{   // We have subfolders but they are all empty
						message = "The selected folder \"" + fld.Name + "\" and all " + subfolders.ToString() + " of it's sub-folders are empty!";
						MessageBox.Show(message, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					else
					{
						if (fld.Items.Count <= 0)
						{   // Empty selected folder
							MessageBox.Show("The selected folder \"" + fld.Name + "\" is empty!", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
					}
					// return dataDefaults for this folder, we'll show those to the user
					FolderDataDefaults dataDefaults = GetDataDefaultsForFolder(fld);
					AddPersonsOptions options = new AddPersonsOptions();
					dataDefaults.InitPersonsOptions(fld, ref options, RegData.DuplicateActionAuto, 1);
					// Nothing special, just this folder...warn and be sure, showing the settings we're going to use
					string mydefaults;
					// The standard defaults carry RegData.StandardDataDefaultsLabel in their
					// FolderPath field. Comparing against it tells whether the folder found its
					// own entry in GetDataDefaultsForFolder.
					if (dataDefaults.FolderPath == RegData.StandardDataDefaultsLabel)
						mydefaults = "standard data defaults";
					else
						mydefaults = "custom data defaults for the folder";
					string crlf = "\n";
					confirm = crlf + "Status:\t\t" + dataDefaults.Status + crlf + "Type:\t\t" + dataDefaults.Type +
						crlf + "Class:\t\t" + dataDefaults.Class + crlf + "Category:\t" +
						dataDefaults.CategoryString + crlf + "Staff Rep:\t" + options.StaffRep +
						crlf + "Source:\t\t" + dataDefaults.Source;

					if (DialogResult.OK != MessageBox.Show("CONFIRM:  Process any of the  " +
						fld.Items.Count.ToString() + "  items that are email messages in the  \n\"" + 
						fld.Name + "\"  folder with the following " + mydefaults + ":\n" + confirm,
						"WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2))
						return;
					// For Progress Control among other things
					subfolders = 1;
				}
				WSProcWrapper.InitProgressCtrl(hWnd, 2, "Processing Selected Folders");
				WSProcWrapper.SetProgressTotalBar1(subfolders, "");
				// Clean up before Processing the items
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				// Mode 2 shows two bars: bar 1 advances once per folder and bar 2 once per item
				// inside the current folder. The return value is not examined, so a cancel just
				// ends the run.
				ProcessItemsInFolderRecursive(hWnd, fld, bIncludeSubFolders, totalItems);
				WSProcWrapper.CloseProgressCtrl();
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				WSParse.Close();
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Works depth first: each qualifying child folder is handled completely, recursively,
		/// before the start folder's own items. Built-in default folders and disposition folders
		/// are skipped only among children; the start folder is always processed. A negative result
		/// from any progress step is returned at once through every level, which stops the whole
		/// run.
		/// </summary>
		public static int ProcessItemsInFolderRecursive(IntPtr hWndApp, MAPIFolder startfolder, bool bIncludeSubFolders, int itemcount)
		{
			int ret = 0;
			int numItemsSinceLastCollect = 0;
			try 
			{
				if (bIncludeSubFolders)
				{
					foreach (Object mproc in startfolder.Folders)
					{
						if (mproc is MAPIFolder)
						{
							MAPIFolder Folder = (MAPIFolder)mproc;
							// no built-in or Winsearch disposition folders
							if (OfficeUI.IsFolderOutlookBuiltinDefault(Folder) == 0 && !OfficeUI.IsWinSearchEmailDispositionFolder(Folder))
							{
								ret = ProcessItemsInFolderRecursive(hWndApp, Folder, true, itemcount);
								if (ret < 0)
									return ret;
							}
						}
					}
				}
				// Bar 1 advances once per folder, and bar 2 is given a new total for each folder,
				// so it restarts for every folder.
				ret = WSProcWrapper.StepProgressBar1("Folder: " + startfolder.Name);
				if (ret < 0)
					return ret;

				// return dataDefaults for this folder, we'll pass those during processing
				FolderDataDefaults dataDefaults = GetDataDefaultsForFolder(startfolder);
				AddPersonsOptions options = new AddPersonsOptions();
				dataDefaults.InitPersonsOptions(startfolder, ref options, RegData.DuplicateActionAuto, 1);
				int processed = 0; int success = 0, fail = 0;
				int itemsTotal = startfolder.Items.Count;
				string numTotal = itemsTotal.ToString();
				WSProcWrapper.SetProgressTotalBar2(itemsTotal, "Initializing...");
				foreach (Object obj in startfolder.Items)
				{
					if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
					{
						System.GC.Collect();
						System.GC.WaitForPendingFinalizers();
						numItemsSinceLastCollect = 0;
					}
					long psret = 0;
					// Can't always rely on itemType to tell us what this is, as an item like a task
					// could have been dropped in the folder.  So, we'll check the obj type and proceed
					if (obj is MailItem)
					{
						MailItem mail = (MailItem)obj;
						psret = WSParse.ProcessEmail(hWndApp, mail, options, itemcount);
					}
					// Items that are not mail leave psret at 0, so they are counted as successes
					// and still advance bar 2.
					if (psret == 0)
					{
						success++;
					}
					else
					{
						fail++;
					}
					processed++;
					ret = WSProcWrapper.StepProgressBar2("Item " + processed.ToString() + " of " + numTotal);
					if (ret < 0)
						return ret;
				} // foreach item
				return 0;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				// An exception is logged and reported as 0, not as a negative value, so callers
				// continue as if the folder had completed normally.
				return 0;
			}
			finally
			{
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Adds this folder's item count and the number of its direct children to the running
		/// totals. It then removes each excluded child from the folder count and recurses into the
		/// others. For example, 5 children of which 2 are built-in add 3 to nFolders. The items
		/// inside excluded children are never added to nItems.
		/// </summary>
		public static bool CountItemsInFolderRecursive(MAPIFolder startfolder, 
			ref int nFolders, ref int nItems)
		{
			try
			{
				int numItemsSinceLastCollect = 0;
				// Items.Count includes every item in the folder, not only mail, so the totals
				// shown in the confirmation dialogs can be higher than the number of mail items
				// actually processed.
				nItems += startfolder.Items.Count;
				nFolders += startfolder.Folders.Count;
				// Skip builtin and/or disposition folders
				foreach (Object mproc in startfolder.Folders)
				{
					if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
					{
						System.GC.Collect();
						System.GC.WaitForPendingFinalizers();
						numItemsSinceLastCollect = 0;
					}
					// The direct cast assumes every entry in Folders is a MAPIFolder. If the cast
					// or any call below throws, the catch of the current level logs it and returns
					// false.
					MAPIFolder fld = (MAPIFolder)mproc;
					// Ignore built-ins/disposition folders, decrement the counter
					if (OfficeUI.IsFolderOutlookBuiltinDefault(fld) != 0)
					{
						nFolders--;
					}
					else if (OfficeUI.IsWinSearchEmailDispositionFolder(fld))
					{
						nFolders--;
					}
					else
						// Normal folders, continue counting with recursion
						CountItemsInFolderRecursive(fld, ref nFolders, ref nItems);
				}
				return true;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				return false;
			}
			finally
			{
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Passes the attachments of exactly one selected mail item to
		/// ProcessAddEmailAttachmentsToRecord. An empty selection returns silently, and a multiple
		/// selection is refused with a warning.
		/// </summary>
		public static void ProcessAddAttachmentsToRecordClicked(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 
			{
				if (!WSParse.Open())
				{
					return;
				}
				int numItemsSinceLastCollect = 0;
				Explorer myexplorer = Connect.applicationObject.ActiveExplorer();
				Selection mailselection = myexplorer.Selection;
				int itemcount = mailselection.Count;
				if (itemcount <= 0)
				{
					return;
				}
				if (itemcount > 1)
				{
					string iotext = "Sorry, you can only add email attachments to database records one email at a time!\n\nPlease be sure only one email is selected before choosing this option.";
					MessageBox.Show(iotext, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// Iterate selected emails
				foreach (Object obj in mailselection)
				{
					if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
					{
						System.GC.Collect();
						System.GC.WaitForPendingFinalizers();
						numItemsSinceLastCollect = 0;
					}
					if (obj is MailItem)
					{
						WSParse.ProcessAddEmailAttachmentsToRecord((MailItem)(obj), itemcount);
					}
				}
			}

			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				WSParse.Close();
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}
	
		/// <summary>
		/// Shows the options dialog on the tab that was last used. No Open is made here, but Close
		/// is still called in the finally block.
		/// </summary>
		public static void WinSearchOptionsClicked(CommandBarButton cmb, ref bool action)
		{
			try 
			{
				FormOptions f = new FormOptions(RegData.FormOptionsLastTab);
				f.ShowDialog();
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				WSParse.Close();
			}
		}

		/// <summary>
		/// Exports selected Outlook contacts as new database person records in two passes over the
		/// selection. The first pass counts linked contacts, contacts without a last name, and
		/// exportable contacts so the right confirmation can be shown. The second pass creates a
		/// record for each contact that is still unlinked and has a last name. InLongProcess is
		/// held for the whole run.
		/// </summary>
		public static void WinSearchExportContactsClicked(CommandBarButton cmb, ref bool action)
		{
			InLongProcess = true;
			ContactItem ct = null;
			int numItemsSinceLastCollect = 0;
			int selectedItemsSeen = 0;
			int ExistContactsUpdtd = 0;   // Pre-existing linked records
			int exportableContacts = 0;   // Individual contacts that can be exported as new db records (last names present)
			int rejectedByLastName = 0;	  // records rejected from selection due to missing last names
			int stepResult = 0;
			int contactCount = 0;
			
			try 
			{
				// Versions below 11 and a disabled export setting both stop the export before any
				// database connection is opened.
				if (Connect.OutlookVersion < 11)
				{
					DisplayFunctionNotAvailableMsgBox();
					return;
				}
				if (!WSSettings.GetBooleanValue("OLCONTACTEXPORTENABLED"))
				{
					MessageBox.Show(WSLiterals.FunctionNotEnabled, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				if (!WSParse.Open())
				{
					return;
				}
                // The cloned login is passed to every CreateDBPersonFromContact call in the second
                // pass.
                WSLoginInfo tempLogin = (WSLoginInfo)SqlData.WSParseLoginInfo.Clone();
				StringBuilder messageAlreadyDone = new StringBuilder(128);
				StringBuilder messageMissingLastNames = new StringBuilder(128);
				string pleaseSelectText = "Please select one or more new contact records before choosing this option.";
				string progressLabel = "Exporting Selected Contacts";
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				// Iterate through the selection once to see what options are available to the user,
				// then iterate again to export, hence the count variables
				Explorer myexplorer = Connect.applicationObject.ActiveExplorer();
				Selection mailselection = myexplorer.Selection;
				if (mailselection.Count <= 0)
				{
					MessageBox.Show(pleaseSelectText, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// Above 10 selected items, the first pass shows its own progress bar; smaller
				// selections are counted without one.
				if (mailselection.Count  > 10)
				{
					WSProcWrapper.InitProgressCtrl(hWnd, 1, progressLabel);
					WSProcWrapper.SetProgressTotalBar1(mailselection.Count, "Checking Selection(s)...");
				}
				// Iterate selected contacts
				foreach (Object obj in mailselection)
				{
					if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
					{
						System.GC.Collect();
						System.GC.WaitForPendingFinalizers();
						numItemsSinceLastCollect = 0;
					}
					// Initial iteration to see what we have to work with in the selection
					if (obj is ContactItem)
					{
						selectedItemsSeen++;
						if (mailselection.Count > 10)
						{
							stepResult = WSProcWrapper.StepProgressBar1("Checking Item " + selectedItemsSeen.ToString() + " of " + mailselection.Count.ToString());
						}
						ct = (ContactItem)obj;
						// A contact already linked to any database counts as existing. Among
						// unlinked contacts, a null or empty LastName makes the contact
						// ineligible.
						if (ContactsSync.IsContactItemLinkedToAnyDB(ref ct))
						{
							ExistContactsUpdtd++;
						}
						else // Count it if not already linked
						{
							if (ct.LastName == null || ct.LastName == String.Empty)
								rejectedByLastName++;
							else
								exportableContacts++;
						}
					}
					// A negative step result ends the counting pass early, and stepResult stays
					// negative for the decision that follows.
					if (stepResult < 0)
						break;
				} // Next iteration
				// Cleanup and initialize for processing
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				if (mailselection.Count  > 10)
				{
					WSProcWrapper.CloseProgressCtrl();
				}
				if (stepResult < 0)
				{
					if (DialogResult.No == MessageBox.Show("You cancelled the initial item check!\r\n\r\nWould you like to export any valid items that may be found anyway?", "WinSearch", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
						return;
					// When the user cancels the count but chooses to go on, exportableContacts is
					// set to the whole selection size and the summary dialogs are skipped. The
					// second pass still applies the last-name and link checks to each item.
					exportableContacts = mailselection.Count;
				}
				if (stepResult >= 0)
				{
					StringBuilder sbmsgbox = new StringBuilder(1024);
					sbmsgbox.Append("The selected items contain:\r\n\r\n");
					sbmsgbox.AppendFormat("     {0}\tNew Contacts not yet in a database\r\n", exportableContacts);
					if (rejectedByLastName > 0)
						sbmsgbox.AppendFormat("     {0}\tIneligible Contacts with missing last names\r\n", rejectedByLastName);
					sbmsgbox.AppendFormat("     {0}\tExisting Contacts already in a database\r\n", ExistContactsUpdtd);
					// No ContactItem was found in the selection, so the summary is shown with the
					// selection hint and nothing is exported.
					if (selectedItemsSeen == 0)
					{
						MessageBox.Show(sbmsgbox + "\r\nNo contact records selected.\n\n" + pleaseSelectText, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					if (exportableContacts == 0 && rejectedByLastName == 0)
					{
						MessageBox.Show(sbmsgbox + "\r\nAll contact records selected have already been linked to databases.\n\n" + pleaseSelectText, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					// The short single-record confirmation is used only when the selection holds
					// exactly one item and that item is exportable. Any other mix goes to the
					// summary confirmation.
					if (exportableContacts == 1 && exportableContacts == mailselection.Count)
					{
						StringBuilder sbmsg = new StringBuilder();
						sbmsg.AppendFormat("Confirm:  Export selected contact record to the {0} database?", SqlData.WSParseLoginInfo.DatabaseName);
						// Logging in under this particular account name adds an extra warning line
						// to the confirmation.
						if (SqlData.WSParseLoginInfo.UserName == "SYSADM")
						{
							sbmsg.AppendFormat("\n\nWARNING:  You are logged in as SYSADM!");
						}
						if (DialogResult.OK != MessageBox.Show(sbmsg.ToString(), "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
						return;
					}
					else
					{
						if (rejectedByLastName > 0 && rejectedByLastName == mailselection.Count)
						{
							MessageBox.Show("All selected contacts have missing last names!", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
						// Every selected item is either ineligible or already linked. For example,
						// with 5 selected, 2 without last names and 3 linked, nothing is exported
						// and the summary explains why.
						if (rejectedByLastName + ExistContactsUpdtd == mailselection.Count)
						{
							MessageBox.Show(sbmsgbox + "\r\nNone of the selected contacts are valid for export to WinSearch!", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
						if (DialogResult.OK != MessageBox.Show(sbmsgbox + 
							"\r\nConfirm:  Export new contact record(s) to the " + SqlData.WSParseLoginInfo.DatabaseName + 
							" database?", "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
							return;
					}
				}
				// Get some field default info handy
				MAPIFolder currentFolder = myexplorer.CurrentFolder;
				FolderDataDefaults dataDefaults = GetDataDefaultsForFolder(currentFolder);
				AddPersonsOptions options = new AddPersonsOptions();
				// A single export allows manual duplicate handling and shows no progress bar. More
				// than one uses automatic duplicates and a progress bar whose total is
				// exportableContacts.
				if (exportableContacts == 1)
				{
					dataDefaults.InitPersonsOptions(currentFolder, ref options, RegData.DuplicateActionManual, 3);
				}
				else
				{
					WSProcWrapper.InitProgressCtrl(hWnd, 1, progressLabel);
					WSProcWrapper.SetProgressTotalBar1(exportableContacts, "Initializing...");
					dataDefaults.InitPersonsOptions(currentFolder, ref options, RegData.DuplicateActionAuto, 3);
				}

				// ok, second iteration...
				int createResult = 0;
				// stepResult is reset so that a cancel carried over from the counting pass doesn't
				// end the export loop.
				stepResult = 0;
				foreach (Object obj in mailselection)
				{
					if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
					{
						System.GC.Collect();
						System.GC.WaitForPendingFinalizers();
						numItemsSinceLastCollect = 0;
					}
					if (obj is ContactItem)
					{
						contactCount++;
						ct = (ContactItem)obj;
						// The last-name and link tests are repeated here because this pass can run
						// without a reliable count. This happens after a cancelled first pass, or
						// when links changed between the two passes.
						if ((ct.LastName != null && ct.LastName != String.Empty))
						{
							if (!ContactsSync.IsContactItemLinkedToAnyDB(ref ct))
							{
								// createResult keeps only the most recent result. After the loop,
								// a positive value is treated as the new record's identifier for
								// the single-export follow-up.
								createResult = ContactsSync.CreateDBPersonFromContact(tempLogin, ref ct, ref options, "Added from WSOutlook Contact Manually");
								if (exportableContacts > 1)
								{
									stepResult = WSProcWrapper.StepProgressBar1("Processing Item " + contactCount.ToString() + " of " + exportableContacts.ToString());
									// DoEvents lets the progress window repaint and register a
									// cancel click between records.
									Application.DoEvents();
									if (stepResult < 0)
										break;
								}
							}
						}
					}
				} // Next Selected item
				// Special handling for single successful export
				if (exportableContacts == 1 && createResult > 0)
					WSParse.OnPersonCreatedMsgBoxAndPersonsFormHandling(createResult, RegData.DisplayPersonsForm);
			} 
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				ct = null;
				// The progress control is closed only when exportableContacts is greater than 1,
				// which is the case in which the second pass opened it.
				if (exportableContacts > 1)
				{
					WSProcWrapper.CloseProgressCtrl();
				}
				WSParse.Close();
				// InLongProcess is cleared only after Close, so a mail event that arrives in
				// between doesn't open a connection of its own while this one is still being
				// closed.
				InLongProcess = false;
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Imports database person records, chosen in a selection dialog, into the default Contacts
		/// folder. The number of records is capped by an administrator setting. An optional
		/// activity record and a log section cover the session. eReturn tracks the last dialog or
		/// record result, and the finally block uses it to decide whether to show a summary.
		/// </summary>
		public static void WinSearchImportContactsClicked(CommandBarButton cmb, ref bool action)
		{
			InLongProcess = true;
			bool ProgressCtlInit = false;
			Int32 numImported = 0; // Total Number of items imported for purposes of displaying to user & logging
			string SubjectLinePostErr = null;	// Summary text, or operational error text
			string HeaderStr = String.Empty; // Error details, if any
			string ProcessingStartMsg = null; // Process-starting message to be logged for this import session

			System.Windows.Forms.DialogResult eReturn = 0;
			int numItemsSinceLastCollect = 0;
			try 
			{
				if (Connect.OutlookVersion < 11)
				{
					DisplayFunctionNotAvailableMsgBox();
					// Setting eReturn to Cancel on each early exit keeps the finally block from
					// reporting a summary for an import that never started.
					eReturn = DialogResult.Cancel;
					return;
				}
				if (!WSParse.Open())
				{
					eReturn = DialogResult.Cancel;
					return;
				}
				WSLoginInfo tempLogin = (WSLoginInfo)SqlData.WSParseLoginInfo.Clone();
				if (!WSSettings.GetBooleanValue("OLCONTACTSYNCHENABLED"))
				{
					MessageBox.Show(WSLiterals.FunctionNotEnabled, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					eReturn = DialogResult.Cancel;
					return;
				}
				if (SqlData.WSParseLoginInfo.UserName == "SYSADM")
				{
					StringBuilder sbmsg = new StringBuilder();
					sbmsg.AppendFormat("WARNING:  You are logged in as SYSADM!\n\nContinue?");
					eReturn = MessageBox.Show(sbmsg.ToString(), "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
					if (eReturn == DialogResult.Cancel)
					{
						return;
					}
				}
				// A maximum of zero or less is treated as a configuration error and stops the
				// import.
				int importSessionMaximum = WSSettings.GetIntegerValue("OLCONTACTSMAXIMPORTEACH");
				if (importSessionMaximum <= 0)
				{
					MessageBox.Show("Your System Administrator has enabled Importing for you,\nbut the maximum number of import records is set to zero or less.\n\nPlease contact your System Administrator.", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					eReturn = DialogResult.Cancel;
					return;
				}
				ArrayList recordArray = new ArrayList();

				// Let the user select the records to import
				FormSelectDBMainEnt syncf = new FormSelectDBMainEnt(ref recordArray);
				eReturn = syncf.ShowDialog();
				if (DialogResult.OK != eReturn)
				{
					return;
				}
				if (recordArray.Count < 0)
				{
					return;
				}
				int RecordsToProcess = 0;
				StringBuilder sbmsg2 = new StringBuilder();
				// If more records are selected than the maximum allows, confirming limits the run
				// to the first importSessionMaximum entries. For example, with a maximum of 100
				// and 130 selected, records 0 through 99 are imported and the remaining 30 are
				// ignored.
				if (recordArray.Count > importSessionMaximum)
				{
					sbmsg2.AppendFormat("WARNING:  You have selected more records than the maximum allowed!\n\n    The maximum is:\t{0}\n    You've selected:\t{1}\n\nContinue and import only the first {0} selected records?", importSessionMaximum, recordArray.Count);
					eReturn = MessageBox.Show(sbmsg2.ToString(), "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
					if (DialogResult.OK != eReturn)
					{
						return;
					}
					RecordsToProcess = importSessionMaximum;
				}
				else
					RecordsToProcess = recordArray.Count;
				if (RecordsToProcess < 0)
				{
					return;
				}
				bool syncfDataUpdatedFlag = false;
				bool syncfExportedUTCUpdatedFlag = false;
				// The progress control is shown only for more than one record, and ProgressCtlInit
				// tells the finally block whether to close it.
				if (RecordsToProcess > 1)
				{
					ProgressCtlInit = true;
				}

				if (ProgressCtlInit)
				{
					IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
					WSProcWrapper.InitProgressCtrl(hWnd, 1, "Importing WinSearch Records to Contact Folder");
					WSProcWrapper.SetProgressTotalBar1(RecordsToProcess, "");
				}
				ProcessingStartMsg = "Outlook importing contacts from database " + SqlData.WSParseLoginInfo.DatabaseName + " for user " + SqlData.WSParseLoginInfo.UserName;
				WSErrLog.WriteMsgToLogFile("Begin " + ProcessingStartMsg + "\r\n\r\n", true, true);
				// Activity creation
				AAKCurrentImport = null;
				// An empty or null code means no import activity is logged. When the insert fails
				// to produce a WSRID, the activity is dropped, so the finalization in the finally
				// block is skipped.
				string actimportcode = WSActFuncs.GetEnabledAAKActivityCode((int)WSActTypes.CodeIndices.IMPORT, SqlData.WSParseLoginInfo.ToString());
				if (actimportcode != null && actimportcode != String.Empty)
				{
					string t = actimportcode + ": " + ProcessingStartMsg;
					AAKCurrentImport = new WSActivity(actimportcode, (int)WSActTypes.CodeIndices.IMPORT, t, null, ref SqlData.WSParseLoginInfo);
					AAKCurrentImport.InsertDBRecord();
					if (AAKCurrentImport.WSRID == null || AAKCurrentImport.WSRID == String.Empty)
						AAKCurrentImport = null;
				}
				MAPIFolder DeletedItemsFolder = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
				MAPIFolder ContactFolder = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
				Items ContactItemsCollection = ContactFolder.Items;
				// SetColumns limits the properties that Outlook caches for the contact collection
				// to last name, first name and primary email address. The same collection is
				// passed by reference to every CopyWSPersonToContacts call.
				ContactItemsCollection.SetColumns("LastName, FirstName, Email1Address");
				int ret = 0;

				for (int i=0; i < RecordsToProcess; i++)
				{
					if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
					{
						System.GC.Collect();
						System.GC.WaitForPendingFinalizers();
						numItemsSinceLastCollect = 0;
					}
					// The step happens before each record, and a negative result (cancel) sets
					// eReturn to Cancel before the loop ends.
					ret = WSProcWrapper.StepProgressBar1("Importing Record " + (i+1).ToString() + " of " + RecordsToProcess.ToString());
					Application.DoEvents();
					if (ret < 0)
					{
						eReturn = DialogResult.Cancel;
						break;
					}
					int PeepKeyFrmSel = Convert.ToInt32(recordArray[i]);
					// The DialogResult returned controls the loop: Cancel stops the import, Yes
					// counts as one imported or updated record, and any other value moves on to
					// the next record without counting it.
					eReturn = ContactsSync.CopyWSPersonToContacts(
							tempLogin, ref ContactFolder, ref DeletedItemsFolder, ref ContactItemsCollection, PeepKeyFrmSel, 
							RecordsToProcess, ref syncfDataUpdatedFlag, ref syncfExportedUTCUpdatedFlag);
					if (DialogResult.Cancel == eReturn) 
					{
						break;
					}
					if (DialogResult.Yes == eReturn)
					{
						numImported++;
					}
				}  //Next Record
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				// HeaderStr stays empty unless this catch runs, so it is the signal for adding
				// error details to the log and activity notes.
				HeaderStr = e.ToString();
				SubjectLinePostErr = "Synchronization Interrupted.  Please try again.\r\n\r\n" + numImported.ToString() + " Total Records Imported";
			}
			finally 
			{
				try 
				{
					if (ProgressCtlInit)
						 WSProcWrapper.CloseProgressCtrl();

					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
					// A summary is written and shown unless the run ended with Cancel and nothing
					// was imported. For example, a cancel after 3 of 10 records still reports 3,
					// while a cancel at the first record reports nothing.
					if (eReturn != DialogResult.Cancel || numImported > 0)
					{
						if (SubjectLinePostErr == null)
						{
							SubjectLinePostErr = numImported.ToString() + " Outlook contact(s) imported/updated from database " + 
								SqlData.WSParseLoginInfo.DatabaseName + " for user " + SqlData.WSParseLoginInfo.UserName;
						}
						if (HeaderStr != String.Empty)
							HeaderStr = "High Level Error Reported for Synch:\r\n" + HeaderStr + "\r\n\r\n";
						if (AAKCurrentImport != null)
						{
							// The summary line goes to the front of the activity notes, and the
							// error text, if any, goes to the end, before the activity is
							// finalized with the summary as its closing text.
							AAKCurrentImport.AAKNotesAddStringToFrontOfBuffer(SubjectLinePostErr + "\r\nProcessing Completed Successfully\r\n");
							if (HeaderStr != String.Empty)
							{
								AAKCurrentImport.AAKNotesAppendStringToBuffer("\r\n\r\n" + HeaderStr);
							}
							AAKCurrentImport.AAKFinalizeActivityAndTimeStamp(SubjectLinePostErr);
							AAKCurrentImport = null;
						}
						WSErrLog.WriteMsgToLogFile("\r\n" + SubjectLinePostErr + "\r\n");
						if (HeaderStr != String.Empty)
							WSErrLog.WriteMsgToLogFile(HeaderStr);
						WSErrLog.WriteMsgToLogFile("End " + ProcessingStartMsg, false, true);
						MessageBox.Show(SubjectLinePostErr + "\r\n\r\nProcessing Completed Successfully", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				catch (System.Exception e)
				{
					WSErrLog.ExceptionHandler(e);
				}
				// Close and clearing InLongProcess sit outside the inner try, so they run even if
				// the summary code throws.
				WSParse.Close();
				InLongProcess = false;
			} 
		}//WinSearchImportContactsClicked

		/// <summary>
		/// Synchronizes contacts and calendar appointments with the database after several settings
		/// checks and a confirmation. It runs the contact sync, then the calendar-to-database sync,
		/// then the import of new appointments. Each stage is skipped according to its own enable
		/// flag and action setting. Once the user has confirmed, the finally block always writes a
		/// result summary to the log, to the sync activity and to a message box.
		/// </summary>
		public static void WinSearchSynchronizeClicked(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			InLongProcess = true;
			bool DBActSynchInProgress = false;
			string ret = null;
			string errstr = string.Empty;
			int NContactsUpd = 0;
			int NContactsUpdWithTask = 0;
			int calcount = 0;
			int calupdcount2 = 0;
			int caldwncount1 = 0;
			int NRcvEmails = 0;
			int NRcvEmlErrs = 0;
			int ContactErrsConcurrencyCalendar = 0;
			int ContactErrsConcurrencyContact = 0;
			string sSynchroSelectionStart = "Begin Synchronizing Existing Contacts";
			string sSynchroCalSelectionStart = "Begin Synchronizing Calendar Appointments";
			string sImportCalSelectionStart = "Begin Importing New Appointments from WinSearch";
			string sContactsSyncActionOption = "Sync Action Option for Contacts: " + WSSyncActions.ValueToLabel(RegData.SyncActionContacts);
			string sCalendarSyncActionOption = "Sync Action Option for Calendar: " + WSSyncActions.ValueToLabel(RegData.SyncActionAppts);
			string sProcessingCompleteOrAborted = null;
			try 
			{
				if (Connect.OutlookVersion < 11)
				{
					DisplayFunctionNotAvailableMsgBox();
					return;
				}
				if (!WSParse.Open())
				{
					return;
				}
				WSLoginInfo tempLogin = (WSLoginInfo)SqlData.WSParseLoginInfo.Clone();
				// The sync stops only when both contact and calendar sync are disabled; either one
				// on its own is enough to continue.
				if (!WSSettings.GetBooleanValue("OLCONTACTSYNCHENABLED") && !WSSettings.GetBooleanValue("OLCALENDARSYNCHENABLED"))
				{
					MessageBox.Show(WSLiterals.FunctionNotEnabled, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// A valid activity code for new activities created from appointments is required
				if (lov.ActCodes[WSSettings.GetStringValue("OLDFLTAPPTACTCODE")] < 0)
				{
					DialogResult rrr = MessageBox.Show("Warning:  To synchronize your calendar you must select a valid \r\n" + 
						"WinSearch Activity Code for new WinSearch Activity Records \r\nthat may be created from your Outlook Appointments!" +  
						"\r\n\r\nThis has not been done yet (or the current selection is no longer valid)." +
						"\r\n\r\nYou do this on the Sync Settings tab of the WinSearch Options window." + 
						"\r\n\r\nWould you like to do this now?", "WinSearch", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if (DialogResult.Yes == rrr)
					{
						FormOptions f = new FormOptions(4);
						f.ShowDialog();
					}
					return;
				}
				// The sync stops when both areas are enabled and both are set to DoNothing. If
				// only one area is enabled, that area's DoNothing setting doesn't stop the sync
				// here; the later stage checks simply skip it.
				if ((RegData.SyncActionContacts == WSSyncActions.DoNothing && WSSettings.GetBooleanValue("OLCONTACTSYNCHENABLED")) && 
					(RegData.SyncActionAppts == WSSyncActions.DoNothing && WSSettings.GetBooleanValue("OLCALENDARSYNCHENABLED")))
				{
					string strr = "The \"Actions for Database Synchronization\" settings are set" +
						"\r\nto \"Do Not Synchronize\" for both contacts and appointments.\r\n" +
						"\r\nYou must change at least one of these before synchronizing!" +
						"\r\n\r\nYou do this on the Sync Setup tab of the WinSearch Options window." + 
						"\r\n\r\nWould you like to do this now?";
					if (DialogResult.Yes == MessageBox.Show(strr, "WinSearch", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
					{
						// display most relevent tab by default to navigate user
						FormOptions f = new FormOptions(4); 
						f.ShowDialog();
					}
					return;
				}
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Confirm:  Synchronize Calendar and/or Contacts with WinSearch:\n\n" +
					"\t  Database:\t{0}\n\t  Username:\t{1}", SqlData.WSParseLoginInfo.DatabaseName, SqlData.WSParseLoginInfo.UserName);
				if (SqlData.WSParseLoginInfo.UserName == "SYSADM")
				{
					sb.AppendFormat("\n\nWARNING:  You are logged in as SYSADM!");
				}
				if (DialogResult.OK != MessageBox.Show(sb.ToString(), "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
				return;
				// From this point on, the finally block treats the run as started and produces the
				// summary and log entries.
				DBActSynchInProgress = true;

				DateTime dtNow = System.DateTime.Today;
				int months2subtract = -1;
				// AddMonths(-1) on today's date gives midnight of the same day number one month
				// earlier. When that day doesn't exist in the earlier month, the last day of that
				// month is used. Both calendar stages use this date as their lower bound.
				DateTime dtCal = dtNow.AddMonths(months2subtract); // synchronize appointments from one month back
				// Initialize progress bar
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				WSProcWrapper.InitProgressCtrl(hWnd, 2, "WinSearch");
				// The first bar total of 4 matches the step calls on every path: the start step,
				// two calendar-stage steps that are always taken whichever branch runs, and the
				// final "Processing Complete". The contact stage adds no first-bar steps.
				WSProcWrapper.SetProgressTotalBar1(4, "Synchronizing with Database " +
					SqlData.WSParseLoginInfo.DatabaseName);
				sProcessingCompleteOrAborted = "Outlook Synchronizing with WinSearch Database " + 
					SqlData.WSParseLoginInfo.DatabaseName + " as user " + SqlData.WSParseLoginInfo.UserName;
				WSErrLog.WriteMsgToLogFile("Begin " + sProcessingCompleteOrAborted + "\r\n", true, true);
				WSErrLog.WriteMsgToLogFile(sContactsSyncActionOption);
				WSErrLog.WriteMsgToLogFile(sCalendarSyncActionOption + "\r\n");
				// Open Activity Record 
				AAKCurrentSync = null;
				string actcode = WSActFuncs.GetEnabledAAKActivityCode((int)WSActTypes.CodeIndices.SYNCHRONIZE, SqlData.WSParseLoginInfo.ToString());
				if (actcode != null && actcode != String.Empty)
				{
					string t = actcode + ": " + sProcessingCompleteOrAborted;
					// The sync activity is created before any data moves, so that its record
					// exists even if a stage later throws.
					AAKCurrentSync = new WSActivity(actcode, (int)WSActTypes.CodeIndices.SYNCHRONIZE, t, null, ref SqlData.WSParseLoginInfo);
					AAKCurrentSync.InsertDBRecord();
					if (AAKCurrentSync.WSRID == null || AAKCurrentSync.WSRID == String.Empty)
						AAKCurrentSync = null;
				}
				// Startbar- not a progress report
				WSProcWrapper.StepProgressBar1(null);
				// Synchronize Contacts Section
				if (RegData.SyncActionContacts != WSSyncActions.DoNothing && WSSettings.GetBooleanValue("OLCONTACTSYNCHENABLED"))
				{
					WSErrLog.WriteMsgToLogFile(sSynchroSelectionStart + "\r\n");
					ContactsSync.SyncContactsWithDatabase(tempLogin, ref NContactsUpd, ref NContactsUpdWithTask, ref ContactErrsConcurrencyContact);
				}
				if (WSSettings.GetBooleanValue("OLCALENDARSYNCHENABLED"))
				{
					if (RegData.SyncActionAppts == WSSyncActions.DoNothing)
					{
						//Null(End for first calsyncbar)
						WSProcWrapper.StepProgressBar1(null);
						//Null(End for second calsyncbar)
						WSProcWrapper.StepProgressBar1(null);
					}
					else
					{
						//Null(End for first calsyncbar)
						WSProcWrapper.StepProgressBar1(null);
						WSErrLog.WriteMsgToLogFile(sSynchroCalSelectionStart + "\r\n");
						ApptsSync.SyncCalendarToDatabase(tempLogin, dtCal, ref calcount, ref calupdcount2, 
							ref caldwncount1, ref ContactErrsConcurrencyCalendar);
						//Null(End for second calsyncbar)
						WSProcWrapper.StepProgressBar1(null);
						WSErrLog.WriteMsgToLogFile(sImportCalSelectionStart + "\r\n");
						ApptsSync.ImportNewCalendarItemsFromDB(tempLogin, dtCal, ref NRcvEmails, ref NRcvEmlErrs);
					}
				}
				else
				{
					//Null(End for first calsyncbar)
					WSProcWrapper.StepProgressBar1(null);
					//Null(End for second calsyncbar)
					WSProcWrapper.StepProgressBar1(null);
				}
				WSProcWrapper.StepProgressBar1("Processing Complete");
			} 
			catch(System.Exception e)
			{
				// Cancellation arrives as an exception whose message equals
				// WSLiterals.ProcessingCancelled. That case is neither logged as an error nor
				// recorded in errstr, so the summary reports a cancel instead of an interruption.
				if (e.Message == WSLiterals.ProcessingCancelled)
				{
					ret = e.Message;
				}
				else
				{
					WSErrLog.ExceptionHandler(e);
					ret = e.ToString();
					errstr = ret;
				}
			}
			finally 
			{ 
				WSProcWrapper.CloseProgressCtrl();

				try 
				{
					if (DBActSynchInProgress)
					{
						// ret is null after a clean run, holds the cancel literal after a cancel,
						// and holds exception text otherwise. Those three cases become the success
						// text, the cancel text, or an "interrupted" line.
						if (ret == null)
							ret = WSLiterals.ProcessingSuccessful;
						else if (ret != WSLiterals.ProcessingCancelled)
							ret = "Synchronization Interrupted.  Please try again.\r\n";
						
						ret = ret + "\r\n\r\nContacts - " + WSSyncActions.ValueToLabel(RegData.SyncActionContacts) + "\r\n";
						ret = ret + "Appointments - " + WSSyncActions.ValueToLabel(RegData.SyncActionAppts) + "\r\n";
						// Conflict counts from the contact and calendar stages are reported
						// together, and the explanatory text appears only when at least one
						// conflict was found.
						if (ContactErrsConcurrencyContact + ContactErrsConcurrencyCalendar > 0)
						{
							ret = ret + "\r\nConcurrency/Sync (Multiple Update) Conflicts Found:*\r\n   " +
								ContactErrsConcurrencyContact.ToString() + "\tContact Conflicts\r\n   " +
								ContactErrsConcurrencyCalendar.ToString()+ "\tCalendar Conflicts\r\n\r\n" + 
								"*Concurrency (multiple update) conflicts occur when the same record \r\n" +
								"is updated in both Outlook and WinSearch between synchronizations. \r\n" +
								"These must be resolved manually.";
						}
						else
						{
							ret = ret + "\r\nNo Concurrency/Sync (Multiple Update) Conflicts Found.";
						}
						WSErrLog.WriteMsgToLogFile(ret + "\r\n\r\n");
						
						if (errstr != String.Empty)
						{
							errstr = "High Level Error Reported for Synch:\r\n" + errstr + "\r\n\r\n";
							WSErrLog.WriteMsgToLogFile(errstr);
						}
						WSErrLog.WriteMsgToLogFile("End " + sProcessingCompleteOrAborted, false, true);
						
						if (AAKCurrentSync != null)
						{
							AAKCurrentSync.AAKNotesAddStringToFrontOfBuffer(sProcessingCompleteOrAborted + "\r\n" + ret + "\r\n");
							// errstr is added to the activity notes even when it is empty, in
							// which case only the two line breaks are added.
							AAKCurrentSync.AAKNotesAppendStringToBuffer("\r\n\r\n" + errstr);
							AAKCurrentSync.AAKFinalizeActivityAndTimeStamp(sProcessingCompleteOrAborted);
						}
						MessageBox.Show(ret, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				catch (System.Exception e)
				{
					WSErrLog.ExceptionHandler(e);
				}
				WSParse.Close();
				InLongProcess = false;
			}
		}

		/// <summary>
		/// Returns true at once when the main program's window handle is already known. Otherwise
		/// it reads the install directory from the registry and starts the executable from there,
		/// with that directory as the working directory. With bWhineOnError false, a missing
		/// directory or file falls through to return true without starting anything. With it true,
		/// the user is told, RegData.OnStartUpAskForLogin is set, and the method returns false.
		/// </summary>
		public static bool RunWSMainFromLastLocation(bool bWhineOnError)
		{
			try 
			{
				if (SqlData.WSParseLoginInfo.hWndWSMain > 0)
					return true;
				// find the WinSearch directory
				StringBuilder path = new StringBuilder(264);
				// The buffer is created with capacity 264 and that capacity is passed along, so
				// the registry value is written into the StringBuilder. A length of 0 afterwards
				// means no directory was found.
				WSProcWrapper.GetWnsrchDirFromRegistry(path, path.Capacity);
				// Found the WinSearch directory - use it
				if (path.Length > 0)
				{
					string strcmd = Path.Combine(path.ToString(), "wsmain.exe");
				
					// Check to see if the file exists and run it if it does
					FileInfo fi = new FileInfo(strcmd);
					if (fi.Exists)
					{
						ProcessStartInfo info = new ProcessStartInfo(strcmd);
						info.WorkingDirectory = path.ToString();
						Process.Start(info);
					}
					else if (bWhineOnError)
					{
						MessageBox.Show("The main WinSearch program does not exist in the expected " +
							"location:\n\n" + strcmd + "\n\nYou may not have adequate rights to this directory, "+
							"or\nthe directory may have been either moved or deleted!", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Information);
						RegData.OnStartUpAskForLogin = true;
						return false;
					}
				}
				else if (bWhineOnError)
				{
					MessageBox.Show("Unable to determine the path/location of the main WinSearch program " +
						"(wsmain.exe)!\n\nPlease run WinSearch from your Desktop or the Start Menu.", 
						"WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Information);
					RegData.OnStartUpAskForLogin = true;
					return false;
				}
				return true;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				return false;
			}
		}

		/// <summary>
		/// A version warning is shown for versions below 11 but doesn't stop the dialog. Only a
		/// failure to load the libraries stops it.
		/// </summary>
		public static void AboutClicked(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 
			{
				if (Connect.OutlookVersion < 11)
					Connect.ShowVersionWarningMsg();

				if (!Connect.LibrariesLoaded)
				{
					Connect.LoadWSOutlookLibrariesFailureMsg();
					return;
				}
				
				WSProcWrapper.WSAboutBox(IntPtr.Zero, "WinSearch & WSOutlook Add-In Information",
					"WinSearch && WSOutlook Add-In\r\n" + "Version " + Connect.PrineVioVersion);
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
		}

		/// <summary>
		/// Lists every item property of the first selected item except the two body properties, one
		/// "name tab value" pair per line. The break after the inner loop limits the output to the
		/// first item. The loop variable is typed MailItem, so a first item of another type throws,
		/// and the catch below logs it.
		/// </summary>
		public static void ListMsgItemPropertiesMsgBox()
		{
			try 
			{
				Explorer myexplorer = Connect.applicationObject.ActiveExplorer();
				Selection mailselection = myexplorer.Selection;
				StringBuilder sb = new StringBuilder(5000);

				foreach (MailItem mi in mailselection)
				{
					foreach(ItemProperty ip in mi.ItemProperties)
					{
						if (ip.Name != "Body" && ip.Name != "HTMLBody")
						{
						sb.AppendFormat("{0}\t{1}\n", ip.Name, ip.Value);
						}
					}
					break;
				}
				MessageBox.Show(sb.ToString(), "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
		}


        /// <summary>
        /// Looks up the database record for the first selected mail, contact or appointment. Each
        /// branch ends with break, so only one item is looked up per click; items of other types
        /// before it are passed over.
        /// </summary>
        public static void LookupSenderClicked(CommandBarButton cmb, ref bool action)
		{
			try
			{
				if (!WSParse.Open())
				{
					return;
				}
				Explorer explorer = Connect.applicationObject.ActiveExplorer();
				Selection selection = explorer.Selection;
				foreach (Object o in selection)
				{
					MailItem mailitem = null;
					SafeContactItem cti = null;
					string to_email_addr = null;
					if (o is MailItem)
					{
                        // The email-domain button uses the sender's SMTP address for mail and the
                        // first email address of a contact. Appointments always use the plain
                        // object lookup, whichever button was pressed.
                        if (cmb.Caption == OfficeUI.sLookupByEmailDomainCaption)
						{	// lookup by the sender's email domain
							mailitem = (MailItem)o;
							to_email_addr = WSParse.GetSenderstSMTPEmailAddr(mailitem);
							WSParse.LookupDBRecordForEmailDomain(to_email_addr, "email");
							mailitem = null;
							break;
						}
						WSParse.LookupDBRecordForObject(o);
						break;
					}
					else
						if (o is ContactItem)
					{
						if (cmb.Caption == OfficeUI.sLookupByEmailDomainCaption)
						{	// lookup by the contact's email domain
							// The contact is wrapped in a Redemption SafeContactItem before its
							// address is read.
							cti = new SafeContactItemClass();
							cti.Item = (ContactItem)o;
							to_email_addr = WSParse.GetSMTPEmailAddrOfResolvableString(cti.Email1Address);
							WSParse.LookupDBRecordForEmailDomain(to_email_addr, "contact");
							cti = null;
							break;
						}
						WSParse.LookupDBRecordForObject(o);
						break;
					}
					else
						if (o is AppointmentItem)
					{
						if (cmb.Caption == OfficeUI.sLookupByEmailDomainCaption)
						{
							// no email domain lookup for appointments
							WSParse.LookupDBRecordForObject(o);
							break;
						}
						WSParse.LookupDBRecordForObject(o);
						break;
					}
				}
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				WSParse.Close();
			}
		}
	
		/// <summary>
		/// Opens the activity window for whatever is currently selected, inside the usual
		/// Open/Close pair.
		/// </summary>
		public static void CreateActivityClicked(CommandBarButton cmb, ref bool action)
		{
			try
			{
				if (!WSParse.Open())
				{
					return;
				}
				WSParse.OpenActivityWindowForSelectedItems();
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				WSParse.Close();
			}
		}

		public static void DisplayEmailPropertiesClicked(CommandBarButton cmb, ref bool action)
		{
			try 	
			{
				// The result of Open is not checked, and Close runs in the finally block right
				// after Show returns.
				WSParse.Open();
				MsgProps mp = new MsgProps();
				mp.Show();
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				WSParse.Close();
			}				
		}

		public static void DisplayFunctionNotAvailableMsgBox()
		{
			MessageBox.Show("This function is not supported by your current version " +
				"of Microsoft Outlook.\n\n", "WinSearch", 
				MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return;
		}

		/// <summary>
		/// Builds and sends a new mail to the support address, attaching the add-in log and the
		/// search log. The search log is assumed to sit in the same directory as the add-in log.
		/// Each file that exists is attached and listed, and each missing file is listed as not
		/// found. The mail is sent only after a warning about personal data, with Cancel as the
		/// default button.
		/// </summary>
		public static void EmailErrorLogToRSIHelp(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 	
			{
				const string sendLogsToEmailAddr = "help@vendor-support.example";
				DialogResult messageQuestion = MessageBox.Show(
					"WARNING:  Do NOT perform this action unless directed to do so by" +
					"\nWinSearch Technical Support!\n\n" +
					"You are about to email one or more log files to " + sendLogsToEmailAddr + 
					".\n\nThese log files may contain information from your database, including:" +
					"\n\n   Persons Names" +
					"\n   Email Addresses" +
					"\n   Phone Numbers" +
					"\n\nClick Ok to email these log files now.\n\n", 
					"WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button2);
				if (messageQuestion != DialogResult.OK)
					return;

				string wsolflp = WSErrLog.MyAppsLogFilePathAndName;
				string wsolfln = "wsoutlook.log";
				string wsdir = System.IO.Path.GetDirectoryName(wsolflp);
				string wssearchlfln = "wswordsc.log";
				string wssearchlflp = System.IO.Path.Combine(wsdir, wssearchlfln);
				// Creates the mailitem object
				MailItem mi = (MailItem)Connect.applicationObject.CreateItem(OlItemType.olMailItem);
				StringBuilder body = new StringBuilder(1024);
				body.AppendFormat("\n");
				StringBuilder subject = new StringBuilder(512);
				subject.AppendFormat("Log Files: ");
				// posinbody starts at 1 and goes up only when an attachment is added, so the
				// second file takes position 1 or 2 depending on whether the first one was found.
				int posinbody = 1;
				FileInfo lf = new FileInfo(wsolflp);
				if (lf.Exists)
				{
					mi.Attachments.Add(wsolflp, OlAttachmentType.olByValue, posinbody, wsolfln);
					body.AppendFormat("Attached: {0}\n\n", wsolflp);
					// The subject collects the names of the files that were attached. For example,
					// with both files present it reads "Log Files: " followed by both names,
					// separated by "; ".
					subject.AppendFormat("{0}; ", wsolfln);
					posinbody++;
				}
				else
				{
					body.AppendFormat("Not Found: {0}\n\n", wsolflp);
				}
				lf = new FileInfo(wssearchlflp);
				if (lf.Exists)
				{
					mi.Attachments.Add(wssearchlflp, OlAttachmentType.olByValue, posinbody, wssearchlfln);
					body.AppendFormat("Attached: {0}\n\n", wssearchlflp);
					subject.AppendFormat("{0}", wssearchlfln);
					posinbody++;
				}
				else
				{
					body.AppendFormat("Not Found: {0}\n\n", wssearchlflp);
				}
				mi.Subject = subject.ToString();
				mi.Body = body.ToString();
				mi.To = sendLogsToEmailAddr;
				mi.Send();
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
		}

		/// <summary>
		/// Gets or creates a test folder beside the Inbox, then builds the same unprocessed-message
		/// restriction that FilterMapiTableForUnprocessedMsgs uses. The restriction is applied five
		/// times with earlier and earlier cutoffs, each time on a new MAPI table over the folder's
		/// items.
		/// </summary>
		public static int TestCreateRestrictions()
		{
			MailItem msg = null;
			try 
			{
                MAPIFolder inbox = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
				MAPIFolder parentinbox = (MAPIFolder)inbox.Parent;
				MAPIFolder RestrictionTestFolder = OfficeUI.CheckCreateFolders(parentinbox, "Restricttest", "Restriction Test Folder", 
					OlDefaultFolders.olFolderInbox);

				int highorder = 0;
				foreach (Object msgproc in RestrictionTestFolder.Items)
				{
					if (msgproc is MailItem)
					{
						msg = (MailItem)msgproc;
						try
						{
							// The named-property tag for SenderStatus is taken from the first mail
							// item in the folder. A result of 0, or an exception, ends the method
							// with 0.
							int rvh = Connect.MAPIFuncs.GetIDsFromNames(msg.MAPIOBJECT, WSItemProps.XMapiGuid, 
								WSItemProps.SenderStatus, false);
							if (rvh == 0)
							{
								return 0;
							}
							// OR-ing with PT_BINARY fills in the type part of the MAPI property
							// tag, so that the existence test matches the binary-typed
							// SenderStatus property. This assumes rvh comes back with zero type
							// bits.
							highorder = rvh | MAPIConstants.PT_BINARY;
							break;
						}
						catch(System.Exception)
						{
							WSErrLog.WriteStartupMsgToLogFile("Get IDs From Names in Filter Mapi Table\n");
							return 0; // avoid crash
						}
					}
				}
				if (highorder == 0)
				{
					return 0;
				}
				int j = 0;
				for (int i = 0; i < 5; i++)
				{
					Redemption.MAPITable x = new Redemption.MAPITableClass();
					x.Item = RestrictionTestFolder.Items;
					TableFilter f = x.Filter;
					f.Clear();
					RestrictionAnd and = (RestrictionAnd)f.SetKind(RestrictionKind.RES_AND);
					RestrictionProperty df = (RestrictionProperty)and.Add(RestrictionKind.RES_PROPERTY);
					df.relop = PropsRelop.RELOP_GE;
					df.ulPropTag = MAPIConstants.PR_MESSAGE_DELIVERY_TIME;
					// For i = 0 to 4, the lower bound on delivery time steps back 0, 2, 4, 6 and 8
					// days from RegData.LastInboxStartupProcessingUTC.
					df.lpProp = RegData.LastInboxStartupProcessingUTC.AddDays(-(i * 2));
					RestrictionNot not = (RestrictionNot)and.Add(RestrictionKind.RES_NOT);
					RestrictionExist e = (RestrictionExist)not.SetKind(RestrictionKind.RES_EXIST);
					e.ulPropTag = highorder;
					f.Restrict();
					int rowcount = x.RowCount;

				}
				return j;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				throw e;
			}
			finally
			{
				msg = null;
			}
		}

		/// <summary>
		/// Flags one item from a database lookup and/or creates its received-mail activity, and
		/// logs a short line about it before and after. Items that are not mail are only logged. r
		/// and L start at -99, so a log line shows -99 for any step that was switched off or never
		/// reached.
		/// </summary>
		public static void CheckFlagThisObject(Object objItem)
		{
			string sRecvTime = string.Empty;
			string sSenderInfo = string.Empty;
			string sSubjecct = string.Empty;
			long r = -99;
			int L = -99;
			try 
			{
				if (objItem is MailItem)
				{
					// Use a shortened Subject for logging	
					int hilenlimit = 22;
					// Subjects longer than 22 characters are cut to their first 22 characters plus
					// "...". For example, a 30-character subject is logged as 25 characters.
					if (((MailItem)objItem).Subject.Length <= hilenlimit)
					{
						sSubjecct = ((MailItem)objItem).Subject;
					}
					else
					{
						sSubjecct = ((MailItem)objItem).Subject.Substring(0, hilenlimit) + "...";
					}
					DateTime recvtimeugn = ((MailItem)objItem).ReceivedTime;
					sRecvTime = recvtimeugn.ToString();
					sSenderInfo = WSParse.GetSenderstSMTPEmailAddr((MailItem)objItem);
					WSErrLog.WriteStartupMsgToLogFile("CheckFlagThisObject: " + sSenderInfo + ": " + sRecvTime + " - " + sSubjecct);
					// Each action runs only when it is enabled: flagging depends on
					// RegData.FlagEmailFoundInDB, and activity creation depends on a cached
					// received-mail activity code.
					if (RegData.FlagEmailFoundInDB)
						r = WSParse.FlagAndTagMsgWithDBLookup((MailItem)objItem);
					if (Connect.AAKActCodeEmailRcvd != null && Connect.AAKActCodeEmailRcvd != String.Empty)
						L = CheckCreateAAKActivityForMessage((MailItem)objItem, false);
					
					WSErrLog.WriteStartupMsgToLogFile("Email checked (hits=" + r.ToString() + ",rcAAK=" + L.ToString() + "): " + sSenderInfo + "; " + sRecvTime + " - " + sSubjecct);
				}
				else
				{
					WSErrLog.WriteMsgToLogFile("CheckFlagThisObject: Object Not Msg - Skipped", false, true);
				}
			}
			catch (System.Exception e)
			{
				WSErrLog.WriteMsgToLogFile("CheckFlagThisObject() exception thrown - msg data if available follows:");
				WSErrLog.WriteMsgToLogFile("Email for exception (hits=" + r.ToString() + ", rcAAK=" + L.ToString() + "; " + sSenderInfo + ": " + sRecvTime + " - " + sSubjecct, false, true);
				WSErrLog.ExceptionHandler(e);
			}
		}

		/// <summary>
		/// Restricts the given table to rows delivered at or after the stored cutoff that lack the
		/// SenderStatus property, and returns the filtered row count. Zero is returned when the
		/// folder has no mail item from which to read the property tag.
		/// </summary>
		public static int FilterMapiTableForUnprocessedMsgs(MAPIFolder InputFolder, Redemption.MAPITable mapiDataTable)
		{
			MailItem msg = null;
			try 
			{
				WSErrLog.WriteMsgToLogFile("FilterMapiTable: Total MapiDT.RowCount = " + mapiDataTable.RowCount.ToString(), false, true);
				int highorder = 0;
				foreach (Object msgproc in InputFolder.Items)
				{
					if (msgproc is MailItem)
					{
						msg = (MailItem)msgproc;
						// Get the property ID of the sender status field from the first message
						try
						{
							int rvh = Connect.MAPIFuncs.GetIDsFromNames(msg.MAPIOBJECT, WSItemProps.XMapiGuid, 
								WSItemProps.SenderStatus, false);
							if (rvh == 0)
							{
								WSErrLog.WriteStartupMsgToLogFile("Unable to Get SenderStatus field ID (highorder==0)");
								WSErrLog.WriteStartupMsgToLogFile("Returning(0)");
								return 0;
							}
							highorder = rvh | MAPIConstants.PT_BINARY;
							break;
						}
						catch(System.Exception)
						{
							WSErrLog.WriteStartupMsgToLogFile("Exception: Get IDs From Names in Filter Mapi Table\n");
							return 0; // avoid crash
						}
					}
				}
				if (highorder == 0)
				{
					WSErrLog.WriteMsgToLogFile("FilterMapiTable: No Msg items found in table", false, true);
					return 0;
				}

				TableFilter f = mapiDataTable.Filter;
				f.Clear();
				RestrictionAnd and = (RestrictionAnd)f.SetKind(RestrictionKind.RES_AND);
				RestrictionProperty df = (RestrictionProperty)and.Add(RestrictionKind.RES_PROPERTY);
				df.relop = PropsRelop.RELOP_GE;
				df.ulPropTag = MAPIConstants.PR_MESSAGE_DELIVERY_TIME;
				// Each call moves the stored cutoff back one hour before using it, and the new
				// value is kept. For example, a cutoff of 10:00 filters from 09:00. The start-up
				// check calls this once directly and once through
				// CheckFlagMsgsInThisFolderUsingMAPITable, so the second filter starts from 08:00.
				RegData.LastInboxStartupProcessingUTC = RegData.LastInboxStartupProcessingUTC.AddHours(-1);
				df.lpProp = RegData.LastInboxStartupProcessingUTC;
				RestrictionNot not = (RestrictionNot)and.Add(RestrictionKind.RES_NOT);
				// RES_NOT over RES_EXIST keeps only rows where the SenderStatus property is
				// absent, which combined with the date clause means messages that have never been
				// tagged.
				RestrictionExist e = (RestrictionExist)not.SetKind(RestrictionKind.RES_EXIST);
				e.ulPropTag = highorder;
				WSErrLog.WriteMsgToLogFile("FilterMapiTable: Last Processing UTC " + 
					RegData.LastInboxStartupProcessingUTC.ToShortDateString() + " " + 
					RegData.LastInboxStartupProcessingUTC.ToShortTimeString(), false, true);
				f.Restrict();
				int rowcount = mapiDataTable.RowCount;
				WSErrLog.WriteMsgToLogFile("FilterMapiTable: Filtered MapiDT.RowCount = " + rowcount.ToString(), false, true);
				return rowcount;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				throw e;
			}
			finally
			{
				msg = null;
			}
		}

		/// <summary>
		/// Walks a folder's mail through a Redemption MAPI table and passes each message to
		/// CheckFlagThisObject. It returns the number of mail items checked, or the negative
		/// progress result when the user cancels. When RestrictToNewOnly is true, the table is
		/// first limited to untagged messages after the cutoff; otherwise every row is visited.
		/// </summary>
		public static int CheckFlagMsgsInThisFolderUsingMAPITable(MAPIFolder InputFolder, bool RestrictToNewOnly)
		{
			int numItemsSinceLastCollect = 0;
			int checkedgood = 0;
			int processed = 0;
			Redemption.MAPITable ots1 = null;
			Array a5 = null, a = null;
			object o5 = null;
			int procCurrPos = 0;  // Where are we now, corresponds more or less to itemsprocessed
			int overdone = 0;
			int _procBufferSize = 200; // size of chunk we'll read at a time
			try 
			{
				if (InputFolder == null)
					return 0;
				// do nothing if no items
				if (InputFolder.Items.Count <= 0)
				{
					return 0;
				}
				// Do nothing if flagging and received email activities are both disabled
				if (RegData.FlagEmailFoundInDB == false)
				{
					if (Connect.AAKActCodeEmailRcvd == null || Connect.AAKActCodeEmailRcvd == String.Empty)
					{
						WSErrLog.WriteMsgToLogFile("CheckFlagMsgs: Exiting Flag False & ActCodeCheck", false, true);
						return 0;
					}
				}
				int[] hrg = {MAPIConstants.PR_ENTRYID, MAPIConstants.PR_MESSAGE_CLASS};
				ots1 = new Redemption.MAPITableClass();
				ots1.Item = InputFolder.Items;
				if (RestrictToNewOnly == true)
				{
					FilterMapiTableForUnprocessedMsgs(InputFolder, ots1);
				}
				// Only the entry ID and message class columns are requested. The sort on delivery
				// time and the GoToFirst call set the order and starting point for the GetRows
				// calls below.
				ots1.Columns = hrg;
				ots1.Sort(MAPIConstants.PR_MESSAGE_DELIVERY_TIME, true);
				ots1.GoToFirst();

				string numTotal;
				int totalrows = ots1.RowCount;
				numTotal = totalrows.ToString();
				WSProcWrapper.SetProgressTotalBar2(totalrows, "Initializing...");
				WSErrLog.WriteMsgToLogFile("CheckFlagMsgs: starting proc loop, curpos=" + procCurrPos.ToString() + ", totalrows=" + totalrows.ToString(), false, true);
				while (procCurrPos < totalrows)
				{
					WSErrLog.WriteMsgToLogFile("CheckFlagMsgs: proc loop iteration, curpos=" + procCurrPos.ToString() + ", totalrows=" + totalrows.ToString(), false, true);
					int readcount;		// TotalReadCount for this chunk iteration
					// Determine size of chunk to read this iteration
					if ((totalrows - procCurrPos) > _procBufferSize)
						readcount = _procBufferSize;
					else
						readcount = totalrows - procCurrPos;

					a5 = (Array)ots1.GetRows(readcount);
					for (int n = 0; n < readcount; n++)
					{
						WSErrLog.WriteMsgToLogFile("CheckFlagMsgs: fetch loop iteration, n=" + n.ToString() + ", ThisFetchCount=" + readcount.ToString(), false, true);
						if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
						{
							System.GC.Collect();
							System.GC.WaitForPendingFinalizers();
							numItemsSinceLastCollect = 0;
						}
						// Each row is an array of column values in the order of hrg. Index 0 holds
						// the binary entry ID, which is converted to a string to open the item
						// from the folder's own store.
						a = (Array)a5.GetValue(n);
						o5 = Connect.nsMAPINameSpace.GetItemFromID(Connect.MAPIFuncs.HrArrayToString(a.GetValue(0)), 
							InputFolder.StoreID);
						if (o5 is MailItem)
						{
							MailItem ownededitem = (MailItem)o5;	
							string sSubjecct = ownededitem.Subject;
							string sRecvTime = ownededitem.ReceivedTime.ToString();
							WSErrLog.WriteMsgToLogFile("CheckFlagMsgs: Msg to Process: " + sRecvTime + " " + sSubjecct, false, true);

							CheckFlagThisObject(o5);
							checkedgood++;
						}
						else
						{
							WSErrLog.WriteMsgToLogFile("CheckFlagMsgs: Object Not Msg - Skipped", false, true);
							if ((string)a.GetValue(1) != "IPM.Note")
							{
								overdone++;
							}
						}
						int rc = WSProcWrapper.StepProgressBar2("Item " + (processed++).ToString() + " of " +
										 numTotal);
						if (rc < 0)
						{
							// A cancel returns straight away with the negative value; the finally
							// block still clears the references and runs a collection.
							return rc;
						}
					}
					procCurrPos += readcount;
				}
				return checkedgood;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				// After an exception, the count reached so far is returned, so the caller can't
				// tell a failed pass from a short one.
				return checkedgood;
			}
			finally
			{
				ots1 = null;
				InputFolder = null;
				a = null;
				a5 = null;
				o5 = null;
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Restricts the folder's items to those whose message class is not IPM.Note, reads the
		/// SenderStatus property of each mail item among them, and returns how many mail items were
		/// read. The property tag is computed once from the first mail item and reused for the
		/// rest.
		/// </summary>
		public static int CheckFlagNewNonIMPNoteMsgs(MAPIFolder InputFolder)
		{
			MailItem msg = null;
			int count2 = 0;
			try
			{
				string filter = "[Message Class] <> 'IPM.Note'";
				Items oitems = InputFolder.Items.Restrict(filter); // restrict for messageclass
				int hiorder = 0;
				foreach (Object msgproc in oitems)
				{
					if (msgproc is MailItem)
					{
						msg = (MailItem)msgproc;
						if (hiorder <= 0)
						{
							int rvh2 = Connect.MAPIFuncs.GetIDsFromNames(msg.MAPIOBJECT, WSItemProps.XMapiGuid, 
								WSItemProps.SenderStatus, false);
							hiorder = rvh2 | MAPIConstants.PT_BINARY;
						}
						Connect.MAPIFuncs.HrGetOneProp(msg.MAPIOBJECT, hiorder);
						count2++;
					}
				}
				return count2;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				return count2;
			}
			finally
			{
				msg = null;
			}

		}

		/// <summary>
		/// Runs the new-message check at start-up on the default Inbox. It returns early when both
		/// flagging and received-mail activities are off, when no cutoff has ever been stored, or
		/// when the Inbox is empty. Otherwise it counts the untagged messages since the cutoff, and
		/// a large count or a missing login leads to a prompt before processing. The return value
		/// is the count from the folder pass, or 0 when nothing ran.
		/// </summary>
		public static int CheckFlagNewMsgsOnStartUpUsingMAPITable()
		{
			int ret = 0;
			Redemption.MAPITable ots1 = null;
			DateTime startTime = DateTime.Now.ToUniversalTime();
			try
			{
				if (RegData.FlagEmailFoundInDB == false)
				{
					if (Connect.AAKActCodeEmailRcvd == null || Connect.AAKActCodeEmailRcvd == String.Empty)
					{
						string AAKActCodeStatus;
						if (Connect.AAKActCodeEmailRcvd == null || Connect.AAKActCodeEmailRcvd == String.Empty)
							AAKActCodeStatus = "Not Available";
						else
							AAKActCodeStatus = Connect.AAKActCodeEmailRcvd;
						WSErrLog.WriteMsgToLogFile("New Message Check: FlagEmailFoundInDB=" + RegData.FlagEmailFoundInDB.ToString() + 
							"AAKActCodeEmailRcvd=" + AAKActCodeStatus, false, true);
						return 0;
					}
				}
				// DateTime.MinValue means no cutoff has been stored yet, and the check is skipped
				// entirely rather than sweeping the whole Inbox.
				if (RegData.LastInboxStartupProcessingUTC == System.DateTime.MinValue)
					return 0;
				MAPIFolder inbox = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
				if (inbox == null)
				{
					WSErrLog.WriteMsgToLogFile("New Message Check: Default Inbox not found", false, true);
					return 0;
				}
				WSErrLog.WriteMsgToLogFile("New Message Check: Inbox items count=" + inbox.Items.Count.ToString(), false, true);
				if (inbox.Items.Count <= 0)
				{
					return 0;
				}
				ots1 = new Redemption.MAPITableClass();
				ots1.Item = inbox.Items;
				int tot = FilterMapiTableForUnprocessedMsgs(inbox, ots1);
				// This table serves only to count; the folder pass below builds and filters its
				// own table.
				ots1 = null;
				// Bail out before the login prompt if we've already processed everything
				bool bLWSOK = SqlData.WSParseLoginInfo.InitializeFromWSSecDLL();
				if (tot <= 0)
				{
					WSErrLog.WriteMsgToLogFile("New Message Check: Filtered Count/TotalRows= " +
						tot.ToString(), false, true);
					return 0;
				}
				// Up to 199 unprocessed messages with an existing login are checked without
				// asking. At 200 or more, or without a login, the user is asked first, and a login
				// is requested only if there isn't one already.
				if (tot >= 200 || !bLWSOK)
				{
					WSErrLog.WriteMsgToLogFile("New Message Check: TotalRows = " + tot.ToString() + 
						".  Prompting for login...", false, true);
					StringBuilder sb = new StringBuilder(256);
					sb.AppendFormat("WARNING: {0} out of {1} emails in your Outlook inbox have not been\n" +
						"checked against your WinSearch database!\n\n" +
						"This may take a few minutes.  Do this now by clicking the \"Yes\" button below.\n" +
						"If you are not already logged in to WinSearch, you will be asked to do so.\n\n" +
						"If you choose not to, or you click Cancel during processing, you can do so\n" +
						"the next time you start Outlook.\n\nContinue and check your messages?", tot.ToString(),
						inbox.Items.Count.ToString());
					DialogResult eResult = MessageBox.Show(sb.ToString(), "WinSearch/Outlook Email Database Check", 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (DialogResult.No == eResult)
					{
						return 0;
					}
					if (!bLWSOK && !SqlData.WSParseLoginInfo.GetOrPerformWSLogin(true))
					{
						WSErrLog.WriteMsgToLogFile("New Message Check: Not logged in.  Returning 0", false, true);
						return 0;
					}
				}
				// From here, the Open and the progress control are paired with the Close calls in
				// the finally block, which run even on the early returns above.
				WSParse.Open();
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				// Initialize the progress control window
				WSProcWrapper.InitProgressCtrl(hWnd, 2, "WinSearch New Message Check");
				WSProcWrapper.SetProgressTotalBar1(1, "");
				WSProcWrapper.StepProgressBar1("Folder: " + inbox.Name);
				ret = CheckFlagMsgsInThisFolderUsingMAPITable(inbox, true);
				// The cutoff is advanced only after the folder pass completes; if it throws or is
				// cancelled, the old cutoff stays and the same messages are offered again next
				// start-up. startTime is taken before any work, so mail arriving during the pass
				// falls inside the next window.
				if (ret >= 0)
					RegData.LastInboxStartupProcessingUTC = startTime;
				return ret;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				throw e;
			}
			finally
			{
				WSParse.Close();
				WSProcWrapper.CloseProgressCtrl();
				ots1 = null;
			}
		}

		/// <summary>
		/// Logs one automatic activity for a sent or received message and then writes the activity
		/// time into a marker property, so the same message is never logged twice in the same
		/// direction. It returns 0 when the message is null, when no enabled code exists, or when
		/// the marker is already set. Otherwise it returns AutoLogEmailEvent's result, or -1 after
		/// an exception. The activity codes are looked up once and cached in Connect's static
		/// fields for later calls.
		/// </summary>
		public static int CheckCreateAAKActivityForMessage(MailItem msg, bool sendevent)
		{
			try 	
			{
				if (msg == null)
					return 0;

				// time as subject text for winsearch activity records: a mail being sent has no received time
				string s_acttime = (sendevent ? DateTime.Now : msg.ReceivedTime).ToString("MMMM dd, yyyy HH:mm:ss");
				// Make sure that the msg only gets 1 auto activity
				string tmpstr;
				if (sendevent) // Send Event
				{
					if (Connect.AAKActCodeEmailSent == null || Connect.AAKActCodeEmailSent == String.Empty)
					{
						Connect.AAKActCodeEmailSent = WSActFuncs.GetEnabledAAKActivityCode((int)WSActTypes.CodeIndices.SENTEMAIL, SqlData.WSParseLoginInfo.ToString());
						if (Connect.AAKActCodeEmailSent == null || Connect.AAKActCodeEmailSent == String.Empty)
						{
							WSErrLog.WriteStartupMsgToLogFile("AAK Check: No AAKActCodeEmailSent(1)");
							return 0;
						}
					}
					// Check for AutoAct has already been done on this email
					tmpstr = WSParse.GetStringFromObjectsMAPIProperties(msg, WSItemProps.AutoLogSent);
					if (tmpstr != null && tmpstr != String.Empty)
					{
						WSErrLog.WriteStartupMsgToLogFile("AAK Check: WSItemProps.AutoLogSent Not Null(1)");
						return 0;
					}
				}
				else // Received event
				{
					if (Connect.AAKActCodeEmailRcvd == null || Connect.AAKActCodeEmailRcvd == String.Empty)
					{
						Connect.AAKActCodeEmailRcvd = WSActFuncs.GetEnabledAAKActivityCode((int)WSActTypes.CodeIndices.RECVDEMAIL, SqlData.WSParseLoginInfo.ToString());
						if (Connect.AAKActCodeEmailRcvd == null || Connect.AAKActCodeEmailRcvd == String.Empty)
						{
							WSErrLog.WriteMsgToLogFile("AAK Check: No AAKActCodeEmailSent(2)", false, true);
							return 0;
						}
					}
					// Check for AutoAct has already been done on this email
					tmpstr = WSParse.GetStringFromObjectsMAPIProperties(msg, WSItemProps.AutoLogReceived);
					if (tmpstr != null && tmpstr != String.Empty)
					{
						WSErrLog.WriteMsgToLogFile("AAK Check: WSItemProps.AutoLogSent Not Null(2)", false, true);
						return 0;
					}
				}
				// Build email info into comments and description
				// Header Info
				string cargo = WSParse.BuildEmailAutoActivityHeader(msg, sendevent);
				
				// Footer Stuff
				string bodystr = WSParse.BuildEmailAutoActivityFooter(msg);
				string bodystr2 = string.Empty;
				try
				{
					// A failure to read the body is logged together with the header text, and
					// processing goes on with an empty body instead of dropping the activity.
					bodystr2 = msg.Body;
				}
				catch (System.Exception z)
				{
					WSErrLog.ExceptionHandler(z);
					WSErrLog.WriteMsgToLogFile("Get msg.body:\r\n" + cargo);
				}

				string tosender = WSParse.GetSMTPEmailAddressesOfAllRecipients(msg);
				string fromsender  = WSParse.GetSenderstSMTPEmailAddr(msg);
				string from_to_all;
				// The sender comes first when both are present. For example, sender S with
				// recipients "R1;R2" gives "S;R1;R2". With no recipients, the sender alone is
				// used, which may be null or empty.
				if (tosender != null && tosender != String.Empty && fromsender != null && fromsender != String.Empty)
				{
					from_to_all = fromsender + ";" + tosender;
				}
				else if (tosender != null && tosender != String.Empty)
				{
					from_to_all = tosender;
				}
				else
					from_to_all = fromsender;
				// The message body comes first and the built footer is appended after it.
				string BodyPart = bodystr2 + bodystr;
				int rr = WSOffice.WSProcWrapper.AutoLogEmailEvent(sendevent, cargo, s_acttime, from_to_all, msg.Subject, BodyPart);
				// Mark the message so it is not logged again
				if (rr == 0)
				{
					if (sendevent)
						WSParse.SetStringInObjectsMAPIProperties(msg, s_acttime, WSItemProps.AutoLogSent);
					else
						WSParse.SetStringInObjectsMAPIProperties(msg, s_acttime, WSItemProps.AutoLogReceived);
				}
				return rr;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				return -1;
			}
		}

		/// <summary>
		/// The first of two confirmations before destructive cleanup. Button2 makes No the default,
		/// so pressing Enter cancels.
		/// </summary>
		public static bool CleanupWarningMessageBox1()
		{
			string warningText = 
				"WARNING:  This function will PERMANENTLY and IRREVOCABLY DELETE DATA!\r\n\r\nThis function is normally used to cleanup the Outlook folders " +
				"\r\nafter a data conversion and/or installation.\r\n\r\nDo not run this function unless directed to do so by Technical Support" +
				"\r\nor your System Administrator!\r\n\r\nAre you sure you wish to continue?\r\n";

			DialogResult confirm1 = MessageBox.Show(warningText, "WinSearch", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (DialogResult.Yes == confirm1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// The second cleanup confirmation. folderdesc is inserted at both {0} places, and Cancel
		/// is the default button.
		/// </summary>
		public static bool CleanupWarningMessageBox2(string folderdesc)
		{
			StringBuilder strb = new StringBuilder(512);
			strb.AppendFormat("1) This function DELETES all {0} items that were\r\noriginally imported from ANY WinSearch database.\r\n\r\n" +
				"2) This function REMOVES all WinSearch links to the {0}, " +
				"\r\nas if they never synchronized to a WinSearch Database." +
				"\r\n\r\nProcessing will start immediately after you click the OK button.\r\n\r\n" +
				"Are you sure you wish to continue?\r\n", folderdesc);
			DialogResult confirm2 = MessageBox.Show(strb.ToString(), "WinSearch", 
				MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
			if (DialogResult.OK == confirm2)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Link-checks every message in a folder and, optionally, all of its descendants, depth
		/// first, with RestrictToNewOnly false so every row is visited. Unlike
		/// ProcessItemsInFolderRecursive, it skips no built-in or disposition folders here. A
		/// negative result from a step or a folder pass is returned at once, and exceptions are
		/// logged and rethrown.
		/// </summary>
		public static int LinkCheckItemsInFolderRecursive(IntPtr hWndApp, MAPIFolder startfolder, bool bIncludeSubFolders, int itemcount)
		{
			int ret = 0;
			try 
			{
				if (bIncludeSubFolders)
				{
					foreach (Object mproc in startfolder.Folders)
					{
						if (mproc is MAPIFolder)
						{
							MAPIFolder Folder = (MAPIFolder)mproc;
							ret = LinkCheckItemsInFolderRecursive(hWndApp, Folder, true, itemcount);
							if (ret < 0)
								return ret;
						}
					}
				}
				ret = WSProcWrapper.StepProgressBar1("Folder: " + startfolder.Name);
				if (ret < 0)
					return ret;
				ret = CheckFlagMsgsInThisFolderUsingMAPITable(startfolder, false);
				if (ret < 0)
					return ret;
				return 0;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				throw e;
			}
		}

		/// <summary>
		/// Link-checks a folder that the user picks from Outlook's folder dialog, with the same
		/// counting and confirmation flow as ProcessFolderClicked. Only mail folders other than
		/// Sent Items are accepted. A success or cancel message is shown at the end.
		/// </summary>
		public static void CheckFlagSelectedFolders(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 
			{
				if (!WSParse.Open())
				{
					return;
				}
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				// Prompts for one folder to process...this is entire folder search
				MAPIFolder folder = Connect.nsMAPINameSpace.PickFolder();
				if (folder == null)
					return;
				// Don't allow processing of non-email folders
				if (folder.DefaultItemType != OlItemType.olMailItem)
				{
					MessageBox.Show("Sorry, you can only process Email folders with this option!\r\n\r\n" +
						"The  \"" + folder.Name + "\" folder is for " + WSLiterals.OutlookItemTypeLabels(folder.DefaultItemType) + " Items"
						, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				if (folder == Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderSentMail))
				{
					MessageBox.Show("Sorry, you cannot process the Sent Mail folder " + 
						"with this option!", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				int subfolders = 0;
				int totalItems = 0;
				bool bIncludeSubFolders = false;
				// Check to see if we have subfolders and how many items they hold
				WSProcWrapper.InitProgressCtrl(hWnd, 0, "Analyzing Selected Folders/Items...");
				CountItemsInFolderRecursive(folder, ref subfolders, ref totalItems);
				WSProcWrapper.CloseProgressCtrl();
				// If there are subfolders containing items, ask the user if they want it all
				if (subfolders > 0 && (totalItems - folder.Items.Count) > 0)
				{
					if (folder.Items.Count <= 0)
					{   // Folder empty, only offer subfolders
						string confirm = "CONFIRM:  Process ALL " + subfolders.ToString() + " sub-folders containing " +
							totalItems.ToString() + " items\nbelow the selected folder, \"" + folder.Name + "?\"";
						if (DialogResult.OK != MessageBox.Show
							(confirm, "WinSearch", MessageBoxButtons.OKCancel, 
							MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
							return;
						bIncludeSubFolders = true;
					}
					else
					{   // Ask
						string confirm2 = "CONFIRM:  The selected folder, \"" + folder.Name + ",\" contains " +
							folder.Items.Count.ToString() + " items.\n\nIt also contains " + subfolders.ToString() + 
							" sub-folders with an additional " + (totalItems - folder.Items.Count).ToString() + 
							" items.\n\nInclude the sub-folders and items in the processing?\r\n";
						DialogResult result = MessageBox.Show(confirm2, "WinSearch", 
							MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
						if (result == DialogResult.Cancel)
							return;
						if (result == DialogResult.Yes)
							bIncludeSubFolders = true;
					}
					// All cases, add the originally selelcted folder to the count
					subfolders++;
				}
				else
				{
					if (subfolders > 0 && totalItems <= 0)
					{   // We have subfolders but they are all empty
						string message = "The selected folder \"" + folder.Name + "\" and all " + 
							subfolders.ToString() + " of it's sub-folders are empty!";
						MessageBox.Show(message, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					else
					{
						if (folder.Items.Count <= 0)
						{   // Empty selected folder
							MessageBox.Show("The selected folder \"" + folder.Name + "\" is empty!", 
								"WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
					}
					// Nothing special, just this folder...warn and be sure
					if (DialogResult.OK != MessageBox.Show("CONFIRM:   Process all  " +
						folder.Items.Count.ToString() + "  items in the  \"" + 
						folder.Name + "\"  folder?", "WinSearch", 
						MessageBoxButtons.OKCancel, MessageBoxIcon.Question, 
						MessageBoxDefaultButton.Button2))
						return;
					// For Progress Control among other things
					subfolders = 1;
				}
				// The first bar counts folders, including the selected one, and
				// CheckFlagMsgsInThisFolderUsingMAPITable resets the second bar for each folder.
				WSProcWrapper.InitProgressCtrl(hWnd, 2, "Processing Selected Folders");
				WSProcWrapper.SetProgressTotalBar1(subfolders, "");
				int ret = LinkCheckItemsInFolderRecursive(hWnd, folder, bIncludeSubFolders, totalItems);
				if (ret < 0)
				{
					// The progress control is closed before the message box, and DoEvents lets the
					// window go away first. The finally block calls CloseProgressCtrl again on
					// every exit path.
					WSProcWrapper.CloseProgressCtrl();
					Application.DoEvents();
					MessageBox.Show(WSLiterals.ProcessingCancelled, "WinSearch", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				WSProcWrapper.CloseProgressCtrl();
				Application.DoEvents();
				MessageBox.Show(WSLiterals.ProcessingSuccessful, "WinSearch", 
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
			}
			finally 
			{
				WSProcWrapper.CloseProgressCtrl();
				WSParse.Close();
			}
		}

		/// <summary>
		/// Runs CheckFlagThisObject on each selected item in the current folder after a
		/// confirmation, refusing Sent Items. Non-mail items go through it too and are only logged.
		/// A cancel from the progress bar stops the run with a message, and exceptions are logged
		/// and then rethrown to the caller.
		/// </summary>
		public static void CheckFlagSelectedEmails(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 
			{
				if (!WSParse.Open())
				{
					return;
				}
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				Explorer explorer = Connect.applicationObject.ActiveExplorer();
				MAPIFolder folder = explorer.CurrentFolder;
				if (folder == Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderSentMail))
				{
					MessageBox.Show("Sorry, you cannot process emails in the Sent Mail " + 
						"folder with this option!", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				Selection mailselection = explorer.Selection;
				int ret = 0;
				int numItemsSinceLastCollect = 0;
				int processed = 0;
				int itemcount = mailselection.Count;
			
				string itemsinselection = itemcount.ToString();
				if (itemcount <= 0)
				{
					MessageBox.Show("No email messages selected!\r\n\r\nPlease select " + 
						"the emails you would like to process.", "WinSearch", MessageBoxButtons.OK,
						MessageBoxIcon.Information);
					return;
				}
				if (DialogResult.OK != MessageBox.Show("CONFIRM:   Link check and flag  " +
					itemsinselection + "  item(s) in the  \"" + folder.Name + "\"  folder?", 
					"WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, 
					MessageBoxDefaultButton.Button2))
					return;
				WSProcWrapper.InitProgressCtrl(hWnd, 1, "Processing Selected Items");
				WSProcWrapper.SetProgressTotalBar1(itemcount, "");
				foreach (Object itemtoproc in mailselection)
				{
					CheckFlagThisObject(itemtoproc);
					processed++;
					ret = WSProcWrapper.StepProgressBar1("Completed: " + processed.ToString() + "  of  " + itemsinselection + " Items");
					if (ret < 0)
					{
						WSProcWrapper.CloseProgressCtrl();
						Application.DoEvents();
						MessageBox.Show(WSLiterals.ProcessingCancelled, "WinSearch", 
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					if (++numItemsSinceLastCollect > Constants.GarbageCollectionInterval)
					{
						System.GC.Collect();
						System.GC.WaitForPendingFinalizers();
						numItemsSinceLastCollect = 0;
					}
				}
				WSProcWrapper.CloseProgressCtrl();
				Application.DoEvents();
				MessageBox.Show(WSLiterals.ProcessingSuccessful, "WinSearch", 
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				throw e;
			}
			finally 
			{
				WSProcWrapper.CloseProgressCtrl();
				WSParse.Close();
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Limits the table to rows where the given property tag exists and returns the remaining
		/// row count; any exception is logged and rethrown.
		/// </summary>
		public static int FilterMapiTableForWSOriginatingObjects(MAPIFolder InputFolder, Redemption.MAPITable mapiDataTable, 
			int wsitemprop)
		{
			try 
			{
				TableFilter f = mapiDataTable.Filter;
				f.Clear();
				RestrictionExist e = (RestrictionExist)f.SetKind(RestrictionKind.RES_EXIST);
				e.ulPropTag = wsitemprop;
				f.Restrict();
				int rowcount = mapiDataTable.RowCount;
				return rowcount;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				throw e;
			}

		}

		/// <summary>
		/// wsitemprop selects the action: OriginalDB deletes items imported from the database, WSID
		/// clears database links from items and keeps them. Any other value does nothing. Returns 0 when
		/// done or when nothing matches, -1 on user cancel, 1 on error.
		/// </summary>
		public static int PurgeWSObjectsAndLinksFromMAPITable(MAPIFolder InputFolder, 
			string folderdesc, int wsitemprop)
		{
			// Items are read in chunks of at most 200, the same way as in
			// CheckFlagMsgsInThisFolderUsingMAPITable, and each row is opened by entry ID from the
			// folder's store.
			Redemption.MAPITable mapiDataTable = null;
			ContactItem ci = null;
			AppointmentItem ai = null;
			Array a5 = null, a3 = null;
			object item = null;
			int itemsProcessed = 0;
			int procCurrPos = 0;  // Where are we now, corresponds more or less to itemsprocessed
			int _procBufferSize = 200; // size of chunk we'll read at a time
			int ret = 0;
			try 
			{
				if (InputFolder == null)
					return 0;
				// do nothing if no items
				if (InputFolder.Items.Count <= 0)
				{
					return 0;
				}
				if (wsitemprop != WSItemProps.OriginalDB && wsitemprop != WSItemProps.WSID)
					return 0;

				// The tag for wsitemprop is taken from the first item in the folder that already
				// carries it. A result of 0 means no item has the property, so the method returns
				// 0 without changes.
				int theprop = WSParse.GetMAPIPropertyTagForFirstKnownObjectInFolder(InputFolder, wsitemprop);
				if (theprop != 0)
				{
					int[] hrg = {MAPIConstants.PR_ENTRYID};
					mapiDataTable = new Redemption.MAPITableClass();
					mapiDataTable.Item = InputFolder.Items;
					FilterMapiTableForWSOriginatingObjects(InputFolder, mapiDataTable, theprop);
					mapiDataTable.Columns = hrg;
					mapiDataTable.GoToFirst();
					int totalrows = 0;
					totalrows = mapiDataTable.RowCount;
					string numTotal = totalrows.ToString();
					WSProcWrapper.SetProgressTotalBar2(totalrows, "");
					while (procCurrPos < totalrows)
					{
						int readcount;		// TotalReadCount for this chunk iteration
						// Determine size of chunk to read this iteration
						if ((totalrows - procCurrPos) > _procBufferSize)
							readcount = _procBufferSize;
						else
							readcount = totalrows - procCurrPos;
						a3 = (Array)mapiDataTable.GetRows(readcount);
						for (int n = 0; n < readcount; n++)
						{
							// itemsProcessed is pre-incremented, so the label starts at
							// "Processing Item 1" and ends at the filtered total.
							int num = ++itemsProcessed;
							ret = WSProcWrapper.StepProgressBar2("Processing Item " + num.ToString() + " of " + 
								numTotal); // designed for a second bar below the first
							Application.DoEvents();
							if (ret < 0)
							{
								return -1;
							}
							a5 = (Array)a3.GetValue(n);
							string sCinst = Connect.MAPIFuncs.HrArrayToString(a5.GetValue(0));
							item = Connect.nsMAPINameSpace.GetItemFromID(sCinst, InputFolder.StoreID);
							// The action depends only on the selector: OriginalDB deletes the
							// item, and WSID clears the item's user properties and saves it. Items
							// that are neither contacts nor appointments are left alone.
							if (item is ContactItem)
							{
								ci = (ContactItem)item;
								if (wsitemprop == WSItemProps.OriginalDB)
								{
									ci.Delete();
								}
								else if (wsitemprop == WSItemProps.WSID)
								{
									WSParse.NullOutAllUserPropertiesForObject(item);
									ci.Save();
								}
							}
							else 
								if (item is AppointmentItem)
							{
								ai = (AppointmentItem)item;
								if (wsitemprop == WSItemProps.OriginalDB)
								{
									ai.Delete();
								}
								else if (wsitemprop == WSItemProps.WSID)
								{
									WSParse.NullOutAllUserPropertiesForObject(item);
									ai.Save();
								}
							}
						} // Done processing every item in chunk
						procCurrPos += readcount;
					}
				}
				return 0;
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				return 1;
			}
			finally
			{
				mapiDataTable = null;
				ci = null;
				ai = null;
				InputFolder = null;
				a5 = null;
				a3 = null;
				item = null;
			}
		}

		/// <summary>
		/// Runs four purge passes over the default Contacts and Calendar folders after two
		/// confirmations. For each folder it first deletes imported items and then clears links.
		/// The first bar total of 5 covers the four stage labels plus "Processing Complete". A
		/// non-zero result from any of the first three passes ends the sequence, and the finally
		/// block closes the progress control.
		/// </summary>
		public static void PurgeAllImportedAndRemoveAllLinks(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 
			{
				// Return if they changed their mind
				if (!CleanupWarningMessageBox1())
					return;
				
				if (!CleanupWarningMessageBox2("Outlook Contact & Calendar"))
					return;
				MAPIFolder SourceFolderContacts = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
				MAPIFolder SourceFolderAppts = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);

				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				WSProcWrapper.InitProgressCtrl(hWnd, 2, "Removing WinSearch Contact and Calendar Items");
				WSProcWrapper.SetProgressTotalBar1(5, "");

				WSProcWrapper.StepProgressBar1("Imported Database Contact Records");
				int r = 0;
				r = PurgeWSObjectsAndLinksFromMAPITable(SourceFolderContacts, "Contacts", 
					WSItemProps.OriginalDB);
				Application.DoEvents();
				if (r != 0)
					return;
				WSProcWrapper.StepProgressBar1("Exported Outlook Contact Links");
				r = PurgeWSObjectsAndLinksFromMAPITable(SourceFolderContacts, "Contacts", 
					WSItemProps.WSID);
				Application.DoEvents();
				if (r != 0)
					return;
				WSProcWrapper.StepProgressBar1("Imported Database Calendar Records");
				r = PurgeWSObjectsAndLinksFromMAPITable(SourceFolderAppts, "Appointments", 
					WSItemProps.OriginalDB);
				Application.DoEvents();
				if (r != 0)
					return;
				WSProcWrapper.StepProgressBar1("Synchronized Outlook Appointment Links");
				r = PurgeWSObjectsAndLinksFromMAPITable(SourceFolderAppts, "Appointments", 
					WSItemProps.WSID);
				WSProcWrapper.StepProgressBar1("Processing Complete");
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);

				return;
			}
			finally 
			{
				WSProcWrapper.CloseProgressCtrl();
			}
		}

		/// <summary>
		/// The contacts-only version of the purge: it deletes imported contacts and then clears
		/// contact links, with a first bar total of 3 for two stages plus completion.
		/// </summary>
		public static void PurgeImportedContactsAndRemoveAllLinks(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 
			{
				// Return if they changed their mind
				string desc = "Outlook Contact";
				if (!CleanupWarningMessageBox1())
					return;
				if (!CleanupWarningMessageBox2(desc))
					return;
				MAPIFolder SourceFolderContacts = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				WSProcWrapper.InitProgressCtrl(hWnd, 2, "Removing WinSearch Contact Items");
				WSProcWrapper.SetProgressTotalBar1(3, "");

				WSProcWrapper.StepProgressBar1("Imported Database Contact Records");
				int r = PurgeWSObjectsAndLinksFromMAPITable(SourceFolderContacts, desc, WSItemProps.OriginalDB);
				Application.DoEvents();
				if (r != 0)
					return;
				WSProcWrapper.StepProgressBar1("Exported Outlook Contact Links");
				r = PurgeWSObjectsAndLinksFromMAPITable(SourceFolderContacts, desc, WSItemProps.WSID);
				WSProcWrapper.StepProgressBar1("Processing Complete");
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				return;
			}
			finally 
			{
				WSProcWrapper.CloseProgressCtrl();
			}
		}

		/// <summary>
		/// The calendar-only version of the purge: it deletes imported appointments and then clears
		/// appointment links, with a first bar total of 3 for two stages plus completion.
		/// </summary>
		public static void PurgeImportedApptsAndRemoveAllLinks(Microsoft.Office.Core.CommandBarButton cmb, ref bool action)
		{
			try 
			{
				// Return if they changed their mind
				string desc = "Outlook Calendar";
				if (!CleanupWarningMessageBox1())
					return;
				if (!CleanupWarningMessageBox2(desc))
					return;
				MAPIFolder SourceFolderAppts = Connect.nsMAPINameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
				IntPtr hWnd = WSProcWrapper.GetApplicationWindowHandle();
				WSProcWrapper.InitProgressCtrl(hWnd, 2, "Removing WinSearch Calendar Items");
				WSProcWrapper.SetProgressTotalBar1(3, "");
				WSProcWrapper.StepProgressBar1("Imported Database Calendar Records");
				int r = PurgeWSObjectsAndLinksFromMAPITable(SourceFolderAppts, desc, WSItemProps.OriginalDB);
				Application.DoEvents();
				if (r != 0)
					return;
				WSProcWrapper.StepProgressBar1("Synchronized Outlook Appointment Links");
				r = PurgeWSObjectsAndLinksFromMAPITable(SourceFolderAppts, desc, WSItemProps.WSID);
				WSProcWrapper.StepProgressBar1("Processing Complete");
			}
			catch(System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				return;
			}
			finally 
			{
				WSProcWrapper.CloseProgressCtrl();
			}
		}
	}
}
