// Stand-in for Outlook: the enumerations and event delegates of its object model that the add-in uses.
namespace Microsoft.Office.Interop.Outlook
{
	public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5, olPostItem = 6, olDistributionListItem = 7 }
	/// <summary>
	/// OlDefaultFolders holds only seven folders in this stub; Outlook's enumeration also has
	/// others, such as olFolderTasks and olFolderJournal.
	/// </summary>
	public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10, olFolderDrafts = 16 }
	public enum OlMailingAddress { olNone = 0, olHome = 1, olBusiness = 2, olOther = 3 }
	public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
	public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
	public enum OlUserPropertyType { olOutlookInternal = 0, olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6, olInteger = 20 }
	public enum OlFlagIcon { olNoFlagIcon = 0, olPurpleFlagIcon = 1, olOrangeFlagIcon = 2, olGreenFlagIcon = 3, olYellowFlagIcon = 4, olBlueFlagIcon = 5, olRedFlagIcon = 6 }
	public enum OlFlagStatus { olNoFlag = 0, olFlagComplete = 1, olFlagMarked = 2 }
	public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }

	public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);
	public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
	public delegate void ItemsEvents_ItemAddEventHandler(object Item);
	public delegate void ReminderCollectionEvents_BeforeReminderShowEventHandler(ref bool Cancel);
	public delegate void ExplorerEvents_10_CloseEventHandler();
	public delegate void InspectorEvents_10_CloseEventHandler();
}
