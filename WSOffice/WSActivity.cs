using System;

namespace WSOffice
{
	/// <summary>An activity record of the main program's database, with its notes and linked entities.</summary>
	public class WSActivity
	{
		private const string Issue = "Email processing: Process Email(s), Selected Text, Folder, Attachments, monitored folders, flag and tag, mail activities";

		public WSActivity(string actCode, int codeIndex, string title, string notes, ref WSLoginInfo login)
		{
			throw new NotImplementedException(Issue);
		}

		public string WSRID { get { throw new NotImplementedException(Issue); } }
		public void InsertDBRecord() { throw new NotImplementedException(Issue); }
		public void AAKNotesAddStringToFrontOfBuffer(string text) { throw new NotImplementedException(Issue); }
		public void AAKNotesAppendStringToBuffer(string text) { throw new NotImplementedException(Issue); }
		public void AAKFinalizeActivityAndTimeStamp(string title) { throw new NotImplementedException(Issue); }
		public void CheckAddStaffRepUserLink(string staffRep) { throw new NotImplementedException(Issue); }
		public void InsertEntityLinkAndAppendNotes(int entID, string name, string entType, int isPrimary, string notes) { throw new NotImplementedException(Issue); }
	}
}
