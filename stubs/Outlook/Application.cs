// Stand-in for Outlook: the Application with its events, the MAPI NameSpace, explorers, inspectors,
// the selection and reminders, over one store file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
	public class Application
	{
		/// <summary>The running stand-in; items reach their store through it.</summary>
		public static Application Current { get; private set; }
		public Store Store { get; private set; }
		public string Version { get; private set; }
		public NameSpace Session { get; private set; }
		public Explorers Explorers { get; private set; }
		public Inspectors Inspectors { get; private set; }
		public Reminders Reminders { get; private set; }
		public event ApplicationEvents_11_NewMailExEventHandler NewMailEx;
		public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

		/// <summary>Opens the store file (created with the default folders when missing); version is Outlook's major number.</summary>
		public Application(string storePath, int version = 11)
		{
			Current = this;
			Version = version + ".0.0.0";
			Store = Store.Open(storePath);
			Session = new NameSpace(this);
			Explorers = new Explorers(this);
			Inspectors = new Inspectors();
			Reminders = new Reminders(this);
			Explorers.Add(Store.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
		}

		public string Name { get { return "Outlook"; } }
		/// <summary>
		/// The argument is ignored here and every call returns the one session; Outlook supports
		/// only "MAPI".
		/// </summary>
		public NameSpace GetNamespace(string Type) { return Session; }
		/// <summary>
		/// The explorer added last stands for the active one here; Outlook returns the topmost
		/// explorer window, which need not be the newest.
		/// </summary>
		public Explorer ActiveExplorer() { return Explorers.Count > 0 ? Explorers[Explorers.Count] : null; }
		public Inspector ActiveInspector() { return Inspectors.Count > 0 ? Inspectors[Inspectors.Count] : null; }

		/// <summary>A new unsaved item; it goes to its default folder when saved.</summary>
		public object CreateItem(OlItemType ItemType)
		{
			return Store.CreateItem(ItemType == OlItemType.olContactItem ? "contact" : ItemType == OlItemType.olAppointmentItem ? "appointment" : "mail");
		}

		public void Quit()
		{
			foreach (Explorer e in Explorers.list.ToArray())
				e.Close();
			Store.Save();
		}

		internal bool RaiseItemSend(MailItem item)
		{
			bool cancel = false;
			if (ItemSend != null)
				ItemSend(item, ref cancel);
			return !cancel;
		}

		internal void RaiseNewMailEx(string ids)
		{
			if (NewMailEx != null)
				NewMailEx(ids);
		}
	}

	public class NameSpace
	{
		private Application app;
		private Folders stores;
		internal NameSpace(Application app)
		{
			this.app = app;
			stores = new Folders(null);
			stores.list.Add(app.Store.Root);
		}
		public string Type { get { return "MAPI"; } }
		public Application Application { get { return app; } }
		/// <summary>The top of each store: here the one store's "Personal Folders".</summary>
		public Folders Folders { get { return stores; } }
		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return app.Store.GetDefaultFolder(FolderType); }
		/// <summary>
		/// Logon does nothing in this stub; Outlook logs on to a mail profile.
		/// </summary>
		public void Logon(object Profile = null, object Password = null, object ShowDialog = null, object NewSession = null) {}

		/// <summary>The item with that entry ID; a folder ID gives the folder.</summary>
		public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
		{
			// EntryIDStore is ignored here, as there is only one store; Outlook uses it to choose
			// the store.
			object o = app.Store.FindItem(EntryIDItem);
			if (o == null)
				foreach (MAPIFolder f in app.Store.AllFolders(app.Store.Root))
					if (f.EntryID == EntryIDItem)
						o = f;
			if (o == null)
				throw new System.Runtime.InteropServices.COMException("The item could not be found.", MAPINotFound);
			return o;
		}
		internal const int MAPINotFound = -2147221233;

		/// <summary>Shows the folder dialog; null when it is cancelled.</summary>
		public MAPIFolder PickFolder()
		{
			return FolderPicker.Pick(app.Store);
		}

		/// <summary>
		/// Delivers each message file in the folder "incoming" beside the store into the Inbox, raising
		/// the Inbox's ItemAdd for each and then NewMailEx with their entry IDs, comma-separated.
		/// The file format is in the README.
		/// </summary>
		public int SendAndReceive(bool showProgressDialog = false)
		{
			// Outlook's SendAndReceive returns nothing and starts a send and receive for the
			// accounts. This one ignores its argument, delivers only local files and returns how
			// many it delivered.
			string dir = Path.Combine(Path.GetDirectoryName(app.Store.FilePath), "incoming");
			if (!Directory.Exists(dir))
				return 0;
			MAPIFolder inbox = GetDefaultFolder(OlDefaultFolders.olFolderInbox);
			List<string> ids = new List<string>();
			string[] files = Directory.GetFiles(dir, "*.msg.txt");
			Array.Sort(files);
			foreach (string file in files)
			{
				MailItem m = ReadMessageFile(file);
				File.Delete(file);
				m.LastModificationTime = DateTime.Now;
				inbox.Add(m, true);
				app.Store.Save();
				ids.Add(m.EntryID);
			}
			if (ids.Count > 0)
				app.RaiseNewMailEx(string.Join(",", ids.ToArray()));
			return ids.Count;
		}

		private static MailItem ReadMessageFile(string file)
		{
			MailItem m = new MailItem();
			m.ReceivedTime = DateTime.Now;
			m.UnRead = true;
			string[] lines = File.ReadAllLines(file);
			int n = 0;
			for (; n < lines.Length && lines[n].Trim().Length > 0; n++)
			{
				int colon = lines[n].IndexOf(':');
				if (colon < 0)
					continue;
				string value = lines[n].Substring(colon + 1).Trim();
				switch (lines[n].Substring(0, colon).Trim().ToLowerInvariant())
				{
					case "from":
						Recipient from = new Recipients().Add(value);
						m.SenderName = from.Name;
						m.SenderEmailAddress = from.Address;
						m.SenderEmailType = "SMTP";
						break;
					case "to": m.To = value; break;
					case "cc": m.CC = value; break;
					case "subject": m.Subject = value; break;
					case "received": m.ReceivedTime = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
					case "attach":
						m.Attachments.Add(Path.Combine(Path.GetDirectoryName(file), value));
						break;
				}
			}
			m.SentOn = m.ReceivedTime;
			m.Body = string.Join("\r\n", lines, Math.Min(n + 1, lines.Length), Math.Max(0, lines.Length - n - 1));
			return m;
		}
	}

	public class Explorers : IEnumerable
	{
		private Application app;
		internal List<Explorer> list = new List<Explorer>();
		internal Explorers(Application app) { this.app = app; }
		public int Count { get { return list.Count; } }
		public Explorer this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }
		public Explorer Add(object Folder, object DisplayMode = null)
		{
			Explorer e = new Explorer(app, (MAPIFolder)Folder);
			list.Add(e);
			return e;
		}
		public IEnumerator GetEnumerator() { return list.ToArray().GetEnumerator(); }
	}

	public interface ExplorerEvents_10_Event { event ExplorerEvents_10_CloseEventHandler Close; }
	public interface InspectorEvents_10_Event { event InspectorEvents_10_CloseEventHandler Close; }

	public class Explorer : ExplorerEvents_10_Event
	{
		private Application app;
		private MAPIFolder current;
		internal List<object> selection = new List<object>();
		internal ExplorerWindow window;
		private ExplorerEvents_10_CloseEventHandler closeHandlers;
		event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close { add { closeHandlers += value; } remove { closeHandlers -= value; } }
		public CommandBars CommandBars { get; private set; }

		internal Explorer(Application app, MAPIFolder folder)
		{
			this.app = app;
			current = folder;
			CommandBars = new CommandBars();
		}

		public string Caption { get { return current.Name + " - Outlook"; } }
		public MAPIFolder CurrentFolder
		{
			get { return current; }
			set { current = value; selection.Clear(); if (window != null) window.ShowFolder(); }
		}
		public Selection Selection { get { return new Selection(selection); } }
		public void AddToSelection(object Item) { if (!selection.Contains(Item)) selection.Add(Item); }
		public void ClearSelection() { selection.Clear(); }

		/// <summary>Shows the explorer window and runs it until it is closed.</summary>
		public void Display()
		{
			window = new ExplorerWindow(app, this);
			System.Windows.Forms.Application.Run(window);
		}

		/// <summary>Raises Close, then closes the window and drops the explorer.</summary>
		public void Close()
		{
			if (!app.Explorers.list.Contains(this))
				return;
			if (closeHandlers != null)
				closeHandlers();
			app.Explorers.list.Remove(this);
			if (window != null && !window.IsDisposed)
				window.Close();
			app.Store.Save();
		}
	}

	public class Selection : IEnumerable
	{
		private List<object> list;
		internal Selection(List<object> list) { this.list = new List<object>(list); }
		public int Count { get { return list.Count; } }
		public object this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class Inspectors : IEnumerable
	{
		internal List<Inspector> list = new List<Inspector>();
		public int Count { get { return list.Count; } }
		public Inspector this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }
		public IEnumerator GetEnumerator() { return list.ToArray().GetEnumerator(); }

		internal Inspector For(OutlookItem item, bool create)
		{
			Inspector ins = list.Find(i => i.CurrentItem == item);
			if (ins == null && create)
			{
				ins = new Inspector(this, item);
				list.Add(ins);
			}
			return ins;
		}
	}

	public class Inspector : InspectorEvents_10_Event
	{
		private Inspectors owner;
		internal InspectorWindow window;
		private InspectorEvents_10_CloseEventHandler closeHandlers;
		event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { closeHandlers += value; } remove { closeHandlers -= value; } }
		internal Inspector(Inspectors owner, OutlookItem item) { this.owner = owner; CurrentItem = item; }
		public object CurrentItem { get; private set; }
		public string Caption { get { return ((OutlookItem)CurrentItem).Caption; } }

		/// <summary>Shows the item's window; a true Modal waits until it is closed.</summary>
		public void Display(object Modal = null)
		{
			if (window == null || window.IsDisposed)
				window = new InspectorWindow(this, (OutlookItem)CurrentItem);
			if (Modal is bool && (bool)Modal)
				window.ShowDialog();
			else
				window.Show();
		}

		public void Close(OlInspectorClose SaveMode)
		{
			if (!owner.list.Contains(this))
				return;
			if (SaveMode == OlInspectorClose.olSave)
				((OutlookItem)CurrentItem).Save();
			if (closeHandlers != null)
				closeHandlers();
			owner.list.Remove(this);
			if (window != null && !window.IsDisposed)
				window.Close();
		}

		/// <summary>The body's HTML document, whose selection is the text selected in the window ("" when none).</summary>
		public object HTMLEditor { get { return new mshtml.HTMLDocument(window != null ? window.SelectedBodyText : ""); } }
	}

	public class Reminders
	{
		private Application app;
		public event ReminderCollectionEvents_BeforeReminderShowEventHandler BeforeReminderShow;
		internal Reminders(Application app) { this.app = app; }

		/// <summary>
		/// Raises BeforeReminderShow for the appointments whose reminder has come due; unless it is
		/// cancelled the reminder is shown. Each reminder fires once.
		/// </summary>
		public int CheckDue()
		{
			// Outlook raises BeforeReminderShow on its own as reminders fall due. Here nothing
			// fires until CheckDue is called, and it then turns the appointment's reminder off and
			// saves it.
			int n = 0;
			foreach (OutlookItem i in app.Store.GetDefaultFolder(OlDefaultFolders.olFolderCalendar).Items)
			{
				AppointmentItem a = (AppointmentItem)i;
				if (!a.ReminderSet || a.Start.AddMinutes(-a.ReminderMinutesBeforeStart) > DateTime.Now)
					continue;
				a.ReminderSet = false;
				a.Save();
				n++;
				bool cancel = false;
				if (BeforeReminderShow != null)
					BeforeReminderShow(ref cancel);
				if (!cancel)
					System.Windows.Forms.MessageBox.Show(a.Subject + "\n" + a.Start, "Reminder");
			}
			return n;
		}
	}
}
