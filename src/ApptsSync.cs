using System;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// The calendar half of Synchronize: appointments and the database's activities.
	/// </summary>
	public class ApptsSync
	{
		private const string CalendarIssue = "Calendar half of Synchronize and Purge Imported Appointments: ApptsSync";

		private ApptsSync()
		{}

		public static int SyncCalendarToDatabase(WSLoginInfo LoginData, DateTime since, ref int count, ref int updated,
			ref int downloaded, ref int conflicts)
		{
			throw new NotImplementedException(CalendarIssue);
		}

		public static int ImportNewCalendarItemsFromDB(WSLoginInfo LoginData, DateTime since, ref int imported, ref int errors)
		{
			throw new NotImplementedException(CalendarIssue);
		}
	}
}
