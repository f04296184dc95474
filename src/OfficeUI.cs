/*
 * Gives the add-in its place in Outlook; most methods read Connect's application and namespace, so
 * OnConnection must have set them first. CreateToolbarAndMenu uses AddButton to put a WinSearch
 * popup menu and toolbar on the active explorer, each button wired to a handler in Actions and
 * held in a static list. CheckCreateDispositionFolders finds or creates five folders beside the
 * Inbox and keeps them in static fields that IsWinSearchEmailDispositionFolder compares by entry
 * ID. RegisterMonitoredFolderEvents resolves each auto-processed folder path from RegData through
 * GetFolderItemFromFolderPath and hooks its ItemAdd. It may be called again, as it first unhooks
 * the earlier set.
 */
using System;
using System.Collections;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// The add-in's menu and toolbar in the explorer, the folders it keeps in the mailbox, and the
	/// monitored folders' events.
	/// </summary>
	public class OfficeUI
	{
		public const string sMenuCaption = "WinSearch";
		public const string sProcessEmailCaption = "Process Email(s)";
		public const string sProcessSelectedTextCaption = "Process Selected Text";
		public const string sProcessFolderCaption = "Process Folder...";
		public const string sAddAttachmentsCaption = "Add Attachments to Record";
		public const string sLookupSenderCaption = "Lookup Sender";
		public const string sLookupByEmailDomainCaption = "Lookup by Email Domain";
		public const string sCreateActivityCaption = "Create Activity";
		public const string sCheckFlagSelectedEmailsCaption = "Link Check Selected Emails";
		public const string sCheckFlagFolderCaption = "Link Check Folder...";
		public const string sImportContactsCaption = "Import Contacts...";
		public const string sExportContactsCaption = "Export Contacts";
		public const string sSynchronizeCaption = "Synchronize";
		public const string sOptionsCaption = "Options...";
		public const string sLoginInfoCaption = "Login Info";
		public const string sAboutCaption = "About...";
		public const string sEmailLogFilesCaption = "Email Log Files...";
		public const string sCleanupCaption = "Clean Up";
		public const string sPurgeAllCaption = "Purge All Imported Items and Links";
		public const string sPurgeContactsCaption = "Purge Imported Contacts and Links";
		public const string sPurgeApptsCaption = "Purge Imported Appointments and Links";
		public const string sDisplayEmailPropertiesCaption = "Display Email Properties";

		/// <summary>
		/// Matched by exact name among the folders beside the Inbox; a folder renamed by the user
		/// is created again under this name on the next start.
		/// </summary>
		public const string sProcessedFolderName = "IxroDor Processed";
		public const string sDuplicatesFolderName = "IxroDor Duplicates";
		public const string sSkippedFolderName = "IxroDor Skipped";
		public const string sProblemFolderName = "IxroDor Problem";
		public const string sConflictsFolderName = "WS Conflicts";

		/// <summary>
		/// Set by CheckCreateDispositionFolders; null before it runs.
		/// </summary>
		public static Outlook.MAPIFolder WSProcessedFolder;
		public static Outlook.MAPIFolder WSDuplicatesFolder;
		public static Outlook.MAPIFolder WSSkippedFolder;
		public static Outlook.MAPIFolder WSProblemFolder;
		public static Outlook.MAPIFolder WSConflictsContactsFolder;

		/// <summary>
		/// Null until CreateToolbarAndMenu runs; DebugOnlyPlaceMsgPropsOptionOnMenu adds to it
		/// later.
		/// </summary>
		private static CommandBarPopup menu;
		// The buttons and monitored Items are kept so their event hooks stay alive.
		private static ArrayList buttons = new ArrayList();
		private static ArrayList monitoredItems = new ArrayList();

		private OfficeUI()
		{}

		/// <summary>
		/// The WinSearch menu on the menu bar with every command, and the WinSearch toolbar with
		/// the ones used most.
		/// </summary>
		public static void CreateToolbarAndMenu()
		{
			// Clearing first drops the wrappers kept from an earlier call, so only the current
			// controls' handlers stay held.
			buttons.Clear();
			CommandBars bars = Connect.applicationObject.ActiveExplorer().CommandBars;
			// Temporary true makes Office delete the menu when Outlook closes, so it is built
			// again on every start rather than piling up.
			menu = (CommandBarPopup)bars.ActiveMenuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
			menu.Caption = sMenuCaption;
			CommandBarControls m = menu.Controls;
			// Process Email(s) and Process Selected Text share one handler, as do the two Lookup
			// entries.
			AddButton(m, sProcessEmailCaption, Actions.ProcessEmailClicked, false);
			AddButton(m, sProcessSelectedTextCaption, Actions.ProcessEmailClicked, false);
			AddButton(m, sProcessFolderCaption, Actions.ProcessFolderClicked, false);
			AddButton(m, sAddAttachmentsCaption, Actions.ProcessAddAttachmentsToRecordClicked, false);
			// A true beginGroup draws a separator above the entry, starting a new group on the
			// menu.
			AddButton(m, sLookupSenderCaption, Actions.LookupSenderClicked, true);
			AddButton(m, sLookupByEmailDomainCaption, Actions.LookupSenderClicked, false);
			AddButton(m, sCreateActivityCaption, Actions.CreateActivityClicked, false);
			AddButton(m, sCheckFlagSelectedEmailsCaption, Actions.CheckFlagSelectedEmails, true);
			AddButton(m, sCheckFlagFolderCaption, Actions.CheckFlagSelectedFolders, false);
			AddButton(m, sImportContactsCaption, Actions.WinSearchImportContactsClicked, true);
			AddButton(m, sExportContactsCaption, Actions.WinSearchExportContactsClicked, false);
			AddButton(m, sSynchronizeCaption, Actions.WinSearchSynchronizeClicked, false);
			CommandBarPopup cleanup = (CommandBarPopup)m.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
			cleanup.Caption = sCleanupCaption;
			AddButton(cleanup.Controls, sPurgeAllCaption, Actions.PurgeAllImportedAndRemoveAllLinks, false);
			AddButton(cleanup.Controls, sPurgeContactsCaption, Actions.PurgeImportedContactsAndRemoveAllLinks, false);
			AddButton(cleanup.Controls, sPurgeApptsCaption, Actions.PurgeImportedApptsAndRemoveAllLinks, false);
			AddButton(m, sOptionsCaption, Actions.WinSearchOptionsClicked, true);
			AddButton(m, sLoginInfoCaption, Actions.GetLoginInfo, false);
			AddButton(m, sEmailLogFilesCaption, Actions.EmailErrorLogToRSIHelp, false);
			AddButton(m, sAboutCaption, Actions.AboutClicked, false);

			// The arguments are the name, docked at the top, not a menu bar, and temporary. Office
			// creates a new bar hidden, so Visible is set once its four buttons are in.
			CommandBar toolbar = bars.Add(sMenuCaption, MsoBarPosition.msoBarTop, false, true);
			AddButton(toolbar.Controls, sProcessEmailCaption, Actions.ProcessEmailClicked, false);
			AddButton(toolbar.Controls, sLookupSenderCaption, Actions.LookupSenderClicked, false);
			AddButton(toolbar.Controls, sCreateActivityCaption, Actions.CreateActivityClicked, false);
			AddButton(toolbar.Controls, sSynchronizeCaption, Actions.WinSearchSynchronizeClicked, false);
			toolbar.Visible = true;
		}

		private static CommandBarButton AddButton(CommandBarControls controls, string caption,
			_CommandBarButtonEvents_ClickEventHandler handler, bool beginGroup)
		{
			CommandBarButton b = (CommandBarButton)controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
			b.Caption = caption;
			b.Style = MsoButtonStyle.msoButtonCaption;
			b.BeginGroup = beginGroup;
			b.Click += handler;
			buttons.Add(b);
			return b;
		}

		/// <summary>Puts Display Email Properties on the WinSearch menu (once).</summary>
		public static void DebugOnlyPlaceMsgPropsOptionOnMenu()
		{
			// Repeat calls add nothing once a button with this caption exists; menu must already
			// have been built by CreateToolbarAndMenu.
			foreach (CommandBarControl c in menu.Controls)
				if (c.Caption == sDisplayEmailPropertiesCaption)
					return;
			AddButton(menu.Controls, sDisplayEmailPropertiesCaption, Actions.DisplayEmailPropertiesClicked, true);
		}

		/// <summary>The folder name under parent, created with the given type when it isn't there.</summary>
		public static Outlook.MAPIFolder CheckCreateFolders(Outlook.MAPIFolder parent, string name, string description,
			Outlook.OlDefaultFolders type)
		{
			// Only direct children of parent are searched, by exact name; a match is returned
			// whatever its item type.
			foreach (Outlook.MAPIFolder f in parent.Folders)
				if (f.Name == name)
					return f;
			// The default-folder kind sets the new folder's item type: Inbox for mail folders,
			// Contacts for contact folders.
			Outlook.MAPIFolder created = parent.Folders.Add(name, type);
			WSErrLog.WriteMsgToLogFile("Created the " + description + " \"" + name + "\"");
			return created;
		}

		/// <summary>The processed, duplicates, skipped and problem mail folders and the conflicts contact folder, beside the Inbox.</summary>
		public static void CheckCreateDispositionFolders()
		{
			Outlook.MAPIFolder inbox = Connect.nsMAPINameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
			// The Inbox's parent is the top of its store, so the five folders sit beside the
			// Inbox, not inside it.
			Outlook.MAPIFolder mailbox = (Outlook.MAPIFolder)inbox.Parent;
			WSProcessedFolder = CheckCreateFolders(mailbox, sProcessedFolderName, "processed email folder", Outlook.OlDefaultFolders.olFolderInbox);
			WSDuplicatesFolder = CheckCreateFolders(mailbox, sDuplicatesFolderName, "duplicates email folder", Outlook.OlDefaultFolders.olFolderInbox);
			WSSkippedFolder = CheckCreateFolders(mailbox, sSkippedFolderName, "skipped email folder", Outlook.OlDefaultFolders.olFolderInbox);
			WSProblemFolder = CheckCreateFolders(mailbox, sProblemFolderName, "problem email folder", Outlook.OlDefaultFolders.olFolderInbox);
			WSConflictsContactsFolder = CheckCreateFolders(mailbox, sConflictsFolderName, "contact conflicts folder", Outlook.OlDefaultFolders.olFolderContacts);
		}

		/// <summary>The OlDefaultFolders value of a built-in folder, 0 for any other folder.</summary>
		public static int IsFolderOutlookBuiltinDefault(Outlook.MAPIFolder folder)
		{
			// Only these seven are recognised, so a built-in folder outside the list, such as
			// Tasks, also gives 0.
			Outlook.OlDefaultFolders[] builtins = { Outlook.OlDefaultFolders.olFolderInbox, Outlook.OlDefaultFolders.olFolderOutbox,
				Outlook.OlDefaultFolders.olFolderSentMail, Outlook.OlDefaultFolders.olFolderDeletedItems, Outlook.OlDefaultFolders.olFolderDrafts,
				Outlook.OlDefaultFolders.olFolderContacts, Outlook.OlDefaultFolders.olFolderCalendar };
			foreach (Outlook.OlDefaultFolders b in builtins)
				if (Connect.nsMAPINameSpace.GetDefaultFolder(b).EntryID == folder.EntryID)
					return (int)b;
			return 0;
		}

		/// <summary>True for the processed, duplicates, skipped and problem folders.</summary>
		public static bool IsWinSearchEmailDispositionFolder(Outlook.MAPIFolder folder)
		{
			// Entries still null are skipped; the conflicts contact folder is never counted.
			foreach (Outlook.MAPIFolder f in new Outlook.MAPIFolder[] { WSProcessedFolder, WSDuplicatesFolder, WSSkippedFolder, WSProblemFolder })
				if (f != null && f.EntryID == folder.EntryID)
					return true;
			return false;
		}

		/// <summary>The folder at a path such as "\\Personal Folders\Inbox\Jobs" ('/' in a name as is), or null.</summary>
		public static Outlook.MAPIFolder GetFolderItemFromFolderPath(string path)
		{
			// For "\\Personal Folders\Inbox\Jobs" the leading backslashes go and three names
			// remain. The first is matched among the stores' top folders, each later one among the
			// children of the folder just found.
			string[] names = path.TrimStart('\\').Split('\\');
			Outlook.Folders folders = Connect.nsMAPINameSpace.Folders;
			Outlook.MAPIFolder found = null;
			foreach (string name in names)
			{
				found = null;
				// The loop does not stop at a match, so of two sibling folders with the same name
				// the last one listed wins.
				foreach (Outlook.MAPIFolder f in folders)
					if (f.Name == name)
						found = f;
				// One missing step ends the walk with null.
				if (found == null)
					return null;
				folders = found.Folders;
			}
			return found;
		}

		/// <summary>Hooks ItemAdd of each monitored folder set to auto process, dropping the earlier hooks.</summary>
		public static void RegisterMonitoredFolderEvents()
		{
			// A new delegate to the same static method removes the earlier one, since delegates
			// compare equal by method and target.
			foreach (Outlook.Items items in monitoredItems)
				items.ItemAdd -= new Outlook.ItemsEvents_ItemAddEventHandler(Actions.OnItemAddForMonitoredFolders);
			monitoredItems.Clear();
			foreach (FolderDataDefaults fdd in RegData.WSFolderDataDefaults)
			{
				// Entries that are null, not set to auto process or without a path are skipped, as
				// are paths that no longer resolve, silently.
				if (fdd == null || !fdd.AutoProcess || fdd.FolderPath == null)
					continue;
				Outlook.MAPIFolder folder = GetFolderItemFromFolderPath(fdd.FolderPath);
				if (folder == null)
					continue;
				Outlook.Items items = folder.Items;
				items.ItemAdd += new Outlook.ItemsEvents_ItemAddEventHandler(Actions.OnItemAddForMonitoredFolders);
				monitoredItems.Add(items);
			}
		}
	}
}
