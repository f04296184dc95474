/*
 * User-facing message strings, plus a conversion from Outlook item types to display words.
 */
using Microsoft.Office.Interop.Outlook;

namespace PrineVio
{
	public class WSLiterals
	{
		public const string ProcessingCancelled = "Processing Cancelled by User";
		public const string ProcessingSuccessful = "Processing Completed Successfully";
		public const string UnknownNullLastName = "(unknown)";
		public const string UnitedStatesofAmerica = "United States of America";
		public const string USAAbbreviation = "USA";
		/// <summary>
		/// Uses \n line breaks to lay the text out as two paragraphs.
		/// </summary>
		public const string FunctionNotEnabled = "Sorry, this function is not enabled.\n\nPlease contact your System Administrator.";

		/// <summary>
		/// Maps each OlItemType to a display word; the trailing comments give the enum's numeric
		/// values. Any unlisted value returns an empty string rather than throwing.
		/// </summary>
		public static string OutlookItemTypeLabels(OlItemType olItemType)
		{
			switch( olItemType )
			{
				case OlItemType.olAppointmentItem:	return "Appointment";		//1
				case OlItemType.olContactItem:	return "Contact";				//2
				case OlItemType.olDistributionListItem:	return "Distrubution List";	//7		
				case OlItemType.olJournalItem:	return "Journal";				//4
				case OlItemType.olMailItem:	return "Mail";						//0
				case OlItemType.olNoteItem:	return "Note";						//5
				case OlItemType.olPostItem:	return "Post";						//6
				case OlItemType.olTaskItem:	return "Task";						//3
				default:	return "";
			}
		}
	}
}
