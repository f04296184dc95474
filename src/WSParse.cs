using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// The add-in's work on Outlook items against the database: the login check around each job,
	/// and the WinSearch item properties (binary named properties of GUID WSItemProps.XMapiGuid,
	/// the WSItemProps index as the id).
	/// </summary>
	public class WSParse
	{
		public const string MemoDBInfoProperty = "WS Sync DB Info";
		public const string MemoUserInfoProperty = "WS Sync User";

		private WSParse()
		{}

		public static bool Open()
		{
			return Open(true);
		}

		/// <summary>
		/// Makes sure there is a login: bAsk lets the login dialog appear, false only takes the
		/// session's login. False when the database can't be used, also when the options name a
		/// primary database and the login is to another one.
		/// </summary>
		public static bool Open(bool bAsk)
		{
			if (!Connect.LibrariesLoaded)
			{
				Connect.LoadWSOutlookLibrariesFailureMsg();
				return false;
			}
			bool bLoggedIn = SqlData.WSParseLoginInfo.InitializeFromWSSecDLL();
			if (!bLoggedIn && bAsk)
				bLoggedIn = SqlData.WSParseLoginInfo.GetOrPerformWSLogin(true);
			if (!bLoggedIn)
				return false;
			if (Connect.AAKActCodeEmailRcvd == null)
				Connect.LoadAAKActCodes();
			if (RegData.PrimaryDatabaseEnforce && RegData.PrimaryDatabase != null && RegData.PrimaryDatabase.Length > 0
				&& String.Compare(RegData.PrimaryDatabase, SqlData.WSParseLoginInfo.DatabaseName, true) != 0)
			{
				if (bAsk)
					MessageBox.Show("You are logged in to the database \"" + SqlData.WSParseLoginInfo.DatabaseName +
						"\", but the Outlook Add-In works with the primary database \"" + RegData.PrimaryDatabase + "\" only.\n\n" +
						"Log in to the primary database, or change it in Options.", "WinSearch",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		/// <summary>Ends a job begun with Open; every database call has its own connection, so nothing stays open.</summary>
		public static void Close()
		{
		}

		private static object MAPIObjectOf(object item)
		{
			if (item is MailItem) return ((MailItem)item).MAPIOBJECT;
			if (item is ContactItem) return ((ContactItem)item).MAPIOBJECT;
			if (item is AppointmentItem) return ((AppointmentItem)item).MAPIOBJECT;
			return null;
		}

		private static UserProperties UserPropertiesOf(object item)
		{
			if (item is MailItem) return ((MailItem)item).UserProperties;
			if (item is ContactItem) return ((ContactItem)item).UserProperties;
			if (item is AppointmentItem) return ((AppointmentItem)item).UserProperties;
			return null;
		}

		/// <summary>The item property's tag on this store; 0 when the property was never created and create is false.</summary>
		private static int ItemPropertyTag(object mapiobject, int index, bool create)
		{
			int tag = Connect.MAPIFuncs.GetIDsFromNames(mapiobject, WSItemProps.XMapiGuid, index, create);
			return tag == 0 ? 0 : tag | MAPIConstants.PT_BINARY;
		}

		/// <summary>The item property's text, null when the item doesn't have it.</summary>
		public static string GetStringFromObjectsMAPIProperties(object item, int index)
		{
			object mapiobject = MAPIObjectOf(item);
			if (mapiobject == null)
				return null;
			int tag = ItemPropertyTag(mapiobject, index, false);
			if (tag == 0)
				return null;
			byte[] value = Connect.MAPIFuncs.HrGetOneProp(mapiobject, tag) as byte[];
			return value == null ? null : Encoding.UTF8.GetString(value);
		}

		/// <summary>Sets the item property (a null value removes it); the caller saves the item.</summary>
		public static void SetStringInObjectsMAPIProperties(object item, string value, int index)
		{
			object mapiobject = MAPIObjectOf(item);
			if (mapiobject == null)
				return;
			int tag = ItemPropertyTag(mapiobject, index, value != null);
			if (tag == 0)
				return;
			Connect.MAPIFuncs.HrSetOneProp(mapiobject, tag, value == null ? null : Encoding.UTF8.GetBytes(value), false);
		}

		/// <summary>Removes every WinSearch item property and the memo user properties from the item, and saves it.</summary>
		public static void NullOutAllUserPropertiesForObject(object item)
		{
			for (int i = 0; i < WSItemProps.WSItemPropsCount; i++)
				SetStringInObjectsMAPIProperties(item, null, i);
			UserProperties ups = UserPropertiesOf(item);
			if (ups == null)
				return;
			foreach (string name in new string[] { MemoDBInfoProperty, MemoUserInfoProperty })
			{
				UserProperty up = ups.Find(name, true);
				if (up != null)
					up.Delete();
			}
			((dynamic)item).Save();
		}

		/// <summary>The tag of item property index when an item of the folder carries it, else 0.</summary>
		public static int GetMAPIPropertyTagForFirstKnownObjectInFolder(MAPIFolder folder, int index)
		{
			foreach (object item in folder.Items)
			{
				object mapiobject = MAPIObjectOf(item);
				if (mapiobject == null)
					continue;
				int tag = ItemPropertyTag(mapiobject, index, false);
				if (tag == 0)
					return 0;
				if (Connect.MAPIFuncs.HrGetOneProp(mapiobject, tag) != null)
					return tag;
			}
			return 0;
		}

		/// <summary>The database and record an item is linked to, and who linked it, as its memo user properties show them ("" when not linked).</summary>
		public static void GetMemoOnlyProperties(object item, out string syncDBInfo, out string syncUserInfo)
		{
			syncDBInfo = string.Empty;
			syncUserInfo = string.Empty;
			UserProperties ups = UserPropertiesOf(item);
			if (ups == null)
				return;
			UserProperty up = ups.Find(MemoDBInfoProperty, true);
			if (up != null && up.Value != null)
				syncDBInfo = up.Value.ToString();
			up = ups.Find(MemoUserInfoProperty, true);
			if (up != null && up.Value != null)
				syncUserInfo = up.Value.ToString();
		}

		/// <summary>Shows the item's link in its memo user properties: "database:id" and the user; the caller saves the item.</summary>
		public static void SetMemoOnlyDBIDUserProperty(object item, string id)
		{
			UserProperties ups = UserPropertiesOf(item);
			if (ups == null)
				return;
			ups.Add(MemoDBInfoProperty, OlUserPropertyType.olText, false, null).Value = SqlData.WSParseLoginInfo.DatabaseName + ":" + id;
			ups.Add(MemoUserInfoProperty, OlUserPropertyType.olText, false, null).Value = SqlData.WSParseLoginInfo.UserName;
		}

		/// <summary>The SMTP address in "Name &lt;address&gt;" or a bare address; empty when there is none.</summary>
		public static string GetSMTPEmailAddrOfResolvableString(string address)
		{
			if (address == null)
				return string.Empty;
			string s = address.Trim();
			int lt = s.LastIndexOf('<');
			if (lt >= 0 && s.EndsWith(">"))
				s = s.Substring(lt + 1, s.Length - lt - 2).Trim();
			return s.IndexOf('@') > 0 ? s : string.Empty;
		}

		public static string GetSenderstSMTPEmailAddr(MailItem msg)
		{
			return GetSMTPEmailAddrOfResolvableString(msg.SenderEmailAddress);
		}

		/// <summary>
		/// Looks the sender up in the database and writes the sender properties (ID, entity type,
		/// database, status, category); with FlagEmailFoundInDB set, a known sender's mail is
		/// flagged in the multiple, applicant or contact colour, and the mail is saved. Returns the
		/// number of hits (negative when the lookup failed).
		/// </summary>
		public static long FlagAndTagMsgWithDBLookup(MailItem msg)
		{
			int id = 0, cat = 0;
			string fullname = null;
			int hits = SqlData.GetIDFromEmailAddress(GetSenderstSMTPEmailAddr(msg), ref id, ref cat, ref fullname);
			int status = hits < 0 ? DBStatus.FailureOnLookup : hits == 0 ? DBStatus.FoundNothing
				: hits > 1 ? DBStatus.FoundMultiple : DBStatus.FoundPerson;
			SetStringInObjectsMAPIProperties(msg, status.ToString(), WSItemProps.SenderStatus);
			SetStringInObjectsMAPIProperties(msg, hits == 1 ? id.ToString() : null, WSItemProps.SenderID);
			SetStringInObjectsMAPIProperties(msg, hits == 1 ? "$PER$" : null, WSItemProps.SenderEntType);
			SetStringInObjectsMAPIProperties(msg, hits > 0 ? SqlData.WSParseLoginInfo.DatabaseName : null, WSItemProps.SenderDB);
			SetStringInObjectsMAPIProperties(msg, hits == 1 ? cat.ToString() : null, WSItemProps.SenderCategory);
			// A processed mail keeps the flag that processing gave it.
			if (RegData.FlagEmailFoundInDB && hits > 0 && GetStringFromObjectsMAPIProperties(msg, WSItemProps.LastAction) == null)
			{
				string color = hits > 1 ? RegData.MultipleFlagColor
					: cat == WSCategories.ToConstant("Applicant") ? RegData.ApplicantFlagColor : RegData.ContactFlagColor;
				SetFlagColor(msg, color);
			}
			msg.Save();
			return hits;
		}

		/// <summary>Sets the mail's flag to one of the Flags labels; "No Change" leaves it.</summary>
		private static void SetFlagColor(MailItem msg, string color)
		{
			switch (color)
			{
				case "No Change": return;
				case "Red": msg.FlagIcon = OlFlagIcon.olRedFlagIcon; break;
				case "Blue": msg.FlagIcon = OlFlagIcon.olBlueFlagIcon; break;
				case "Yellow": msg.FlagIcon = OlFlagIcon.olYellowFlagIcon; break;
				case "Green": msg.FlagIcon = OlFlagIcon.olGreenFlagIcon; break;
				case "Orange": msg.FlagIcon = OlFlagIcon.olOrangeFlagIcon; break;
				case "Purple": msg.FlagIcon = OlFlagIcon.olPurpleFlagIcon; break;
				default: msg.FlagIcon = OlFlagIcon.olNoFlagIcon; break;
			}
		}

		/// <summary>The SMTP addresses of the mail's recipients, ";"-separated.</summary>
		public static string GetSMTPEmailAddressesOfAllRecipients(MailItem msg)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Recipient r in msg.Recipients)
			{
				string address = GetSMTPEmailAddrOfResolvableString(r.Address);
				if (address.Length > 0)
					sb.Append(sb.Length > 0 ? ";" : "").Append(address);
			}
			return sb.ToString();
		}

		public static string BuildEmailAutoActivityHeader(MailItem msg, bool sendevent)
		{
			return (sendevent ? "Email Sent" : "Email Received") + "\r\nFrom:\t" + msg.SenderName + " <" + GetSenderstSMTPEmailAddr(msg) +
				">\r\nTo:\t" + msg.To + (String.IsNullOrEmpty(msg.CC) ? "" : "\r\nCC:\t" + msg.CC) +
				"\r\nSubject:\t" + msg.Subject + "\r\nDate:\t" + (sendevent ? DateTime.Now : msg.ReceivedTime).ToString() + "\r\n\r\n";
		}

		/// <summary>The names of the mail's attachments, after the body; empty when it has none.</summary>
		public static string BuildEmailAutoActivityFooter(MailItem msg)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Attachment a in msg.Attachments)
				sb.Append(sb.Length > 0 ? "\r\n\t" : "\r\n\r\nAttachments:\r\n\t").Append(a.FileName);
			return sb.ToString();
		}

		/// <summary>
		/// Files the sender as a Persons record, with the mail's attachments (the resume) as its
		/// documents; a mail without attachments is skipped as having no resume. See ProcessPerson.
		/// </summary>
		public static long ProcessEmail(IntPtr hWnd, MailItem msg, AddPersonsOptions options, int itemcount)
		{
			// A sender name that is only the address is no name.
			string address = GetSenderstSMTPEmailAddr(msg);
			return ProcessPerson(msg, String.Compare(msg.SenderName, address, true) == 0 ? "" : msg.SenderName, address, true, options, itemcount);
		}

		/// <summary>
		/// Files the person whose name (the first line without an address) and email address the
		/// user selected in the mail's open window, with the mail's attachments as documents.
		/// </summary>
		public static long ProcessSelectedText(IntPtr hWnd, string storeID, MailItem msg, AddPersonsOptions options, int itemcount)
		{
			string text = "";
			foreach (Inspector i in Connect.applicationObject.Inspectors)
				if (i.CurrentItem is MailItem && ((MailItem)i.CurrentItem).EntryID == msg.EntryID)
				{
					// The open window's HTML document (MSHTML, late-bound) holds the selection.
					dynamic doc = i.HTMLEditor;
					text = doc.selection.createRange().text;
				}
			string addressPattern = @"[\w.+-]+@[\w-]+(\.[\w-]+)+";
			string name = null;
			// The name is the selected text less the address and the <> or quotes around it.
			foreach (string line in Regex.Replace(text, "[<\"']*" + addressPattern + "[>\"']*", "").Split('\n'))
				if (name == null && line.Trim().Length > 0 && line.IndexOf('@') < 0)
					name = line.Trim();
			if (name == null)
			{
				MessageBox.Show("Please open the email and select the text with the person's name and email address first.",
					"WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return 1;
			}
			Match address = Regex.Match(text, addressPattern);
			return ProcessPerson(msg, name, address.Value, false, options, itemcount);
		}

		/// <summary>
		/// Checks for duplicates per options.DupAction and creates the Persons record with its email
		/// address, or takes the existing one, and imports the attachments. The outcome (LastAction
		/// 0 created, 1 attachments added, 2 skipped as duplicate, 3 skipped without resume) goes
		/// into the item properties; processed mails are flagged, and every mail is disposed of per
		/// its outcome's setting. A single mail that created a record shows it. 0 unless there was a
		/// problem.
		/// </summary>
		private static long ProcessPerson(MailItem msg, string name, string address, bool bNeedsResume, AddPersonsOptions options, int itemcount)
		{
			int action = -1;
			int id = 0;
			try
			{
				PersonsFullName pfn = new PersonsFullName(name);
				if (bNeedsResume && msg.Attachments.Count == 0)
					action = 3;
				else if (pfn.Last == null)
					WSErrLog.WriteMsgToLogFile("Process Email: no name found in \"" + name + "\"");
				else if (msg.Attachments.Count > 0 && !SqlData.ImpDocsInfo.ImpDocsDirOk())
					SqlData.ImpDocsInfo.DisplayImpDocsDirStatusMsg();
				else
				{
					NameAddr na = new NameAddr();
					na.Honorific = pfn.Honorific;
					na.First = pfn.First;
					na.Middle = pfn.Middle;
					na.Last = pfn.Last;
					int nDupID = 0;
					ImpDoc impdoc = new ImpDoc();
					WSProcWrapper.GetWinRunDefaults(ref impdoc);
					WSProcWrapper.CheckForDuplicatesSimple(ref na, options.DupAction, ref nDupID, ref impdoc);
					if (nDupID < 0)
						action = 2;
					else if (nDupID == 1)
					{
						id = impdoc.nEntID;
						action = 1;
					}
					else
					{
						id = WSProcWrapper.AddNewPersonToDBSimple(ref na, ref options, "Added from WSOutlook Email");
						if (id <= 0)
							throw new Exception("Error Creating DB Persons Record (" + id.ToString() + ") for " + name);
						if (address.Length > 0)
						{
							EmailAddresses.DBTableStruct dbts = new EmailAddresses.DBTableStruct();
							dbts.ID = id;
							dbts.ReplicID = WSSqlFuncs.GetNewDBEntityID(SqlData.WSParseLoginInfo.ToString(), "REPLIC_ID");
							dbts.EntityType = "$PER$";
							dbts.EmailAddress = address;
							dbts.Description = "Primary";
							EmailAddresses.InsertIntoDatabase(ref dbts, SqlData.WSParseLoginInfo.ToString());
						}
						action = 0;
					}
					if (id > 0 && msg.Attachments.Count > 0)
					{
						impdoc.nEntID = id;
						impdoc.EntType = "$PER$";
						impdoc.nIsPrimary = action == 0 ? 1 : 0;
						ImportAllAttachmentsToDataBase(msg.Attachments, impdoc);
					}
				}
			}
			catch (System.Exception e)
			{
				WSErrLog.ExceptionHandler(e);
				action = -1;
			}
			RecordAndDisposeOfEmail(msg, action, id);
			if (action == 0 && itemcount == 1)
				OnPersonCreatedMsgBoxAndPersonsFormHandling(id, RegData.DisplayPersonsForm);
			return action < 0 ? 1 : 0;
		}

		/// <summary>
		/// Writes the outcome into the item properties (none for a problem, -1), flags a processed
		/// mail, and leaves, moves or deletes it per the outcome's Dispose setting.
		/// </summary>
		private static void RecordAndDisposeOfEmail(MailItem msg, int action, int id)
		{
			if (action >= 0)
			{
				DateTime now = DateTime.Now;
				SetStringInObjectsMAPIProperties(msg, action.ToString(), WSItemProps.LastAction);
				SetStringInObjectsMAPIProperties(msg, id > 0 ? id.ToString() : null, WSItemProps.WSID);
				SetStringInObjectsMAPIProperties(msg, id > 0 ? "$PER$" : null, WSItemProps.WSEntType);
				SetStringInObjectsMAPIProperties(msg, id > 0 ? SqlData.WSParseLoginInfo.DatabaseName : null, WSItemProps.WSDB);
				SetStringInObjectsMAPIProperties(msg, now.ToShortDateString(), WSItemProps.LastDate);
				SetStringInObjectsMAPIProperties(msg, now.ToShortTimeString(), WSItemProps.LastTime);
				SetStringInObjectsMAPIProperties(msg, ((MAPIFolder)msg.Parent).FolderPath, WSItemProps.LastFolder);
			}
			if (action == 0 || action == 1)
				SetFlagColor(msg, RegData.AfterProcessingFlagColor);
			msg.Save();
			int[] dispose = { RegData.DisposeProcessed, RegData.DisposeAddExisting, RegData.DisposeSkippedDup, RegData.DisposeSkippedNoResume };
			MAPIFolder[] folders = { OfficeUI.WSProcessedFolder, OfficeUI.WSProcessedFolder, OfficeUI.WSDuplicatesFolder, OfficeUI.WSSkippedFolder };
			int how = action >= 0 ? dispose[action] : RegData.DisposeSkippedProblem;
			if (how == DisposeEmail.Move)
				msg.Move(action >= 0 ? folders[action] : OfficeUI.WSProblemFolder);
			else if (how == DisposeEmail.Delete)
				msg.Delete();
		}

		/// <summary>The sender's existing record gets the mail's attachments as its documents (LastAction 1).</summary>
		public static void ProcessAddEmailAttachmentsToRecord(MailItem msg, int itemcount)
		{
			string address = GetSenderstSMTPEmailAddr(msg);
			int id = 0, cat = 0;
			string fullname = null;
			int hits = SqlData.GetIDFromEmailAddress(address, ref id, ref cat, ref fullname);
			string problem = msg.Attachments.Count == 0 ? "This email has no attachments to add." :
				hits == 0 ? "No WinSearch record was found for the sender " + address + "." :
				hits > 1 ? "Several WinSearch records have the sender's address " + address + ".\n\nPlease add the attachments in WinSearch." :
				hits < 0 ? "The sender could not be looked up in WinSearch." : null;
			if (problem != null)
			{
				MessageBox.Show(problem, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			ImpDoc impdoc = new ImpDoc();
			WSProcWrapper.GetWinRunDefaults(ref impdoc);
			impdoc.nEntID = id;
			impdoc.EntType = "$PER$";
			if (ImportAllAttachmentsToDataBase(msg.Attachments, impdoc) < 0)
				return;
			RecordAndDisposeOfEmail(msg, 1, id);
			MessageBox.Show(msg.Attachments.Count.ToString() + " attachment(s) added to the WinSearch record of " + fullname + ".",
				"WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Saves each attachment into the import-documents directory as a document of impdoc's
		/// record (table DOCUMENTS); the number imported, -1 after saying so when the directory
		/// can't be used.
		/// </summary>
		public static int ImportAllAttachmentsToDataBase(Attachments attachments, ImpDoc impdoc)
		{
			if (!SqlData.ImpDocsInfo.ImpDocsDirOk())
			{
				SqlData.ImpDocsInfo.DisplayImpDocsDirStatusMsg();
				return -1;
			}
			string cs = SqlData.WSParseLoginInfo.ToString();
			int n = 0;
			foreach (Attachment a in attachments)
			{
				int replicID = WSSqlFuncs.GetNewDBEntityID(cs, "REPLIC_ID");
				string file = replicID.ToString() + "_" + Path.GetFileName(a.FileName);
				a.SaveAsFile(Path.Combine(SqlData.ImpDocsInfo.ImpDocsDir, file));
				SqlHelper.ExecuteNonQuery(cs, "INSERT INTO DOCUMENTS (REPLICID, ID, ENTITYTYPE, FILENAME, ISPRIMARY, PROCESSKW, ADDED) VALUES (@P0, @P1, @P2, @P3, @P4, @P5, @P6)",
					replicID, impdoc.nEntID, impdoc.EntType, file, n == 0 ? impdoc.nIsPrimary : 0, impdoc.nProcessKW, DateTime.Now);
				n++;
			}
			return n;
		}

		/// <summary>Says that the record was created and, per displayPersonsForm (Never, Always, Prompt), has the main program open it.</summary>
		public static void OnPersonCreatedMsgBoxAndPersonsFormHandling(int id, string displayPersonsForm)
		{
			string created = "A new WinSearch Persons record was created (ID " + id.ToString() + ").";
			if (displayPersonsForm == "Prompt")
			{
				if (MessageBox.Show(created + "\n\nOpen it now?", "WinSearch", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					OpenPersonsForm(id, "Always");
			}
			else if (displayPersonsForm == "Never")
				MessageBox.Show(created, "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				OpenPersonsForm(id, displayPersonsForm);
		}

		/// <summary>
		/// Sends one request line to the main program (on 127.0.0.1, port WSMainPort of the
		/// WinSearch registry key); false, after saying so when bWhine, when it isn't running.
		/// </summary>
		private static bool SendToWSMain(string request, bool bWhine)
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect(IPAddress.Loopback, WSLoginInfo.WSMainPort);
					StreamWriter writer = new StreamWriter(client.GetStream());
					writer.WriteLine(request.Replace("\r", " ").Replace("\n", " "));
					writer.Flush();
					new StreamReader(client.GetStream()).ReadLine();
				}
				return true;
			}
			catch (SocketException)
			{
				if (bWhine)
					MessageBox.Show("The main WinSearch program is not running.\n\nPlease start WinSearch and try again.",
						"WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
		}

		/// <summary>The database record of a mail's sender, a contact or an appointment, opened in the main program.</summary>
		public static void LookupDBRecordForObject(object item)
		{
			string linked = GetStringFromObjectsMAPIProperties(item, WSItemProps.WSID);
			string address = null;
			if (item is MailItem)
				address = GetSenderstSMTPEmailAddr((MailItem)item);
			else if (item is ContactItem)
				address = GetSMTPEmailAddrOfResolvableString(((ContactItem)item).Email1Address);
			if (!(item is MailItem) && linked != null && linked.Length > 0)
			{
				OpenPersonsForm(Convert.ToInt32(linked), "Always");
				return;
			}
			if (address == null || address.Length == 0)
			{
				MessageBox.Show("This item has no email address or database link to look up.", "WinSearch",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			int id = 0, cat = 0;
			string fullname = null;
			int count = SqlData.GetIDFromEmailAddress(address, ref id, ref cat, ref fullname);
			if (count == 1 && id > 0)
				OpenPersonsForm(id, "Always");
			else if (count > 1)
				LookupSearchWhere("ID IN (SELECT ID FROM EMAILADDRESSES WHERE EMAILADDRESS = '" + address.Replace("'", "''") + "')");
			else
				MessageBox.Show("No WinSearch record was found for " + address + ".", "WinSearch",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>The records whose email addresses are in the address's domain, as a search in the main program.</summary>
		public static void LookupDBRecordForEmailDomain(string address, string source)
		{
			int at = address == null ? -1 : address.LastIndexOf('@');
			if (at < 0 || at == address.Length - 1)
			{
				MessageBox.Show("The " + source + " has no email address with a domain to look up.", "WinSearch",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			string match = "'%" + address.Substring(at).Replace("'", "''") + "'";
			if (WSSqlFuncs.SelectCountFromTable("EMAILADDRESSES", "EMAILADDRESS LIKE " + match, SqlData.WSParseLoginInfo.ToString()) <= 0)
			{
				MessageBox.Show("No WinSearch records were found for the domain " + address.Substring(at + 1) + ".", "WinSearch",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			LookupSearchWhere("ID IN (SELECT ID FROM EMAILADDRESSES WHERE EMAILADDRESS LIKE " + match + ")");
		}

		public static void LookupSearchWhere(string where)
		{
			SendToWSMain("SEARCH PERSONS WHERE " + where, true);
		}

		/// <summary>Has the main program open the Persons record: mode Always, Never, or Prompt (asks first).</summary>
		public static void OpenPersonsForm(int id, string mode)
		{
			if (mode == "Never")
				return;
			if (mode == "Prompt" && MessageBox.Show("Open the WinSearch record " + id.ToString() + " now?", "WinSearch",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			SendToWSMain("OPEN PERSONS " + id.ToString(), true);
		}

		/// <summary>A new activity in the main program for the selected mails, contacts and appointments, with their persons.</summary>
		public static void OpenActivityWindowForSelectedItems()
		{
			StringBuilder persons = new StringBuilder();
			string subject = null;
			foreach (object item in Connect.applicationObject.ActiveExplorer().Selection)
			{
				string id = GetStringFromObjectsMAPIProperties(item, WSItemProps.WSID);
				string address = null;
				if (item is MailItem)
				{
					address = GetSenderstSMTPEmailAddr((MailItem)item);
					subject = subject ?? ((MailItem)item).Subject;
				}
				else if (item is ContactItem && (id == null || id.Length == 0))
					// A contact without a link: its person by the address, as the lookup finds it.
					address = GetSMTPEmailAddrOfResolvableString(((ContactItem)item).Email1Address);
				else if (item is AppointmentItem)
					subject = subject ?? ((AppointmentItem)item).Subject;
				int nid = 0, cat = 0;
				string fullname = null;
				if (address != null && SqlData.GetIDFromEmailAddress(address, ref nid, ref cat, ref fullname) == 1)
					id = nid.ToString();
				if (id != null && id.Length > 0)
					persons.Append(persons.Length > 0 ? "," : "").Append(id);
			}
			if (persons.Length == 0 && subject == null)
			{
				MessageBox.Show("Please select the emails, contacts or appointments for the new activity.", "WinSearch",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			SendToWSMain("NEW ACTIVITY PERSONS " + persons.ToString() + " SUBJECT " + (subject ?? ""), true);
		}

		/// <summary>Tells a running main program that a record changed (change 2: updated).</summary>
		public static void SendDBRecordChanged(WSTableID table, int change, string id)
		{
			SendToWSMain("CHANGED " + WSTables.TableName(table) + " " + id + " " + change.ToString(), false);
		}
	}
}
