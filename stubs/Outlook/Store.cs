// Stand-in for Outlook: the message store (folders and items) kept in one XML file, loaded at start
// and saved on every change. A new file gets Outlook's default folders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Keeps the whole message store as one XML file. Open loads that file, or else builds a root
	/// folder with seven default folders and writes it. Save rewrites the file after every change
	/// through a temporary file, and does nothing while loading is set. Each item is written as its
	/// kind plus typed field, property, user property, attachment and recipient elements, which
	/// ReadFolder turns back into items under their folders.
	/// </summary>
	public class Store
	{
		public string FilePath { get; private set; }
		public string StoreID { get; private set; }
		public MAPIFolder Root { get; private set; }
		/// <summary>Named properties ("{guid}:id" to property id, from 0x8000 up), kept with the store.</summary>
		public Dictionary<string, int> NamedProps = new Dictionary<string, int>();
		private Dictionary<OlDefaultFolders, MAPIFolder> defaults = new Dictionary<OlDefaultFolders, MAPIFolder>();
		internal bool loading;

		public static Store Open(string path)
		{
			Store s = new Store { FilePath = Path.GetFullPath(path) };
			if (File.Exists(s.FilePath))
				s.Load();
			else
			{
				s.StoreID = Guid.NewGuid().ToString("N").ToUpper();
				s.Root = new MAPIFolder(s, null, "Personal Folders", OlItemType.olMailItem);
				s.AddDefault(OlDefaultFolders.olFolderInbox, "Inbox", OlItemType.olMailItem);
				s.AddDefault(OlDefaultFolders.olFolderOutbox, "Outbox", OlItemType.olMailItem);
				s.AddDefault(OlDefaultFolders.olFolderSentMail, "Sent Items", OlItemType.olMailItem);
				s.AddDefault(OlDefaultFolders.olFolderDeletedItems, "Deleted Items", OlItemType.olMailItem);
				s.AddDefault(OlDefaultFolders.olFolderDrafts, "Drafts", OlItemType.olMailItem);
				s.AddDefault(OlDefaultFolders.olFolderContacts, "Contacts", OlItemType.olContactItem);
				s.AddDefault(OlDefaultFolders.olFolderCalendar, "Calendar", OlItemType.olAppointmentItem);
				s.Save();
			}
			return s;
		}

		private void AddDefault(OlDefaultFolders which, string name, OlItemType type)
		{
			MAPIFolder f = Root.Folders.Add(name, type);
			f.defaultId = (int)which;
			defaults[which] = f;
		}

		/// <summary>
		/// Only the default folders made in Open or read from the file exist, so asking for Tasks,
		/// Notes or Journal throws KeyNotFoundException here, whereas Outlook returns them.
		/// </summary>
		public MAPIFolder GetDefaultFolder(OlDefaultFolders which) { return defaults[which]; }

		internal MAPIFolder DefaultFolderFor(OlItemType type)
		{
			return GetDefaultFolder(type == OlItemType.olContactItem ? OlDefaultFolders.olFolderContacts
				: type == OlItemType.olAppointmentItem ? OlDefaultFolders.olFolderCalendar : OlDefaultFolders.olFolderDrafts);
		}

		internal static OutlookItem CreateItem(string kind)
		{
			switch (kind)
			{
				case "contact": return new ContactItem();
				case "appointment": return new AppointmentItem();
				default: return new MailItem();
			}
		}

		public OutlookItem FindItem(string entryID)
		{
			foreach (MAPIFolder f in AllFolders(Root))
				foreach (OutlookItem i in f.list)
					if (string.Equals(i.EntryID, entryID, StringComparison.OrdinalIgnoreCase))
						return i;
			return null;
		}

		public IEnumerable<MAPIFolder> AllFolders(MAPIFolder start)
		{
			yield return start;
			foreach (MAPIFolder c in start.Folders.list)
				foreach (MAPIFolder f in AllFolders(c))
					yield return f;
		}

		public void Save()
		{
			if (loading)
				return;
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("store");
			root.SetAttribute("id", StoreID);
			doc.AppendChild(root);
			foreach (KeyValuePair<string, int> n in NamedProps)
			{
				XmlElement e = doc.CreateElement("named");
				e.SetAttribute("name", n.Key);
				e.SetAttribute("id", n.Value.ToString());
				root.AppendChild(e);
			}
			root.AppendChild(WriteFolder(doc, Root));
			string tmp = FilePath + ".tmp";
			doc.Save(tmp);
			if (File.Exists(FilePath))
				File.Delete(FilePath);
			File.Move(tmp, FilePath);
		}

		private XmlElement WriteFolder(XmlDocument doc, MAPIFolder f)
		{
			XmlElement e = doc.CreateElement("folder");
			e.SetAttribute("name", f.Name);
			e.SetAttribute("id", f.EntryID);
			e.SetAttribute("type", ((int)f.DefaultItemType).ToString());
			if (f.defaultId != 0)
				e.SetAttribute("default", f.defaultId.ToString());
			foreach (OutlookItem i in f.list)
			{
				XmlElement ie = doc.CreateElement("item");
				ie.SetAttribute("kind", i.Kind);
				foreach (KeyValuePair<string, object> fld in i.Fields)
					if (fld.Value != null)
						ie.AppendChild(Value(doc, "f", "name", fld.Key, fld.Value));
				foreach (KeyValuePair<int, object> p in i.Props)
					if (p.Value != null)
						ie.AppendChild(Value(doc, "p", "tag", p.Key.ToString(), p.Value));
				foreach (UserProperty u in i.UserProperties)
				{
					XmlElement ue = Value(doc, "u", "name", u.Name, u.Value ?? "");
					ue.SetAttribute("type", ((int)u.Type).ToString());
					ie.AppendChild(ue);
				}
				foreach (Attachment a in i.Attachments)
				{
					XmlElement ae = Value(doc, "a", "name", a.FileName, a.Data);
					ae.SetAttribute("display", a.DisplayName);
					ie.AppendChild(ae);
				}
				MailItem m = i as MailItem;
				if (m != null)
					foreach (Recipient r in m.Recipients)
					{
						XmlElement re = doc.CreateElement("r");
						re.SetAttribute("name", r.Name);
						re.SetAttribute("address", r.Address);
						re.SetAttribute("type", ((int)r.Type).ToString());
						ie.AppendChild(re);
					}
				e.AppendChild(ie);
			}
			foreach (MAPIFolder c in f.Folders.list)
				e.AppendChild(WriteFolder(doc, c));
			return e;
		}

		/// <summary>A typed value: t is s(tring), i(nt), l(ong), r(eal), d(ate), b(ool), x (bytes, base64), ai/as (arrays).</summary>
		private static XmlElement Value(XmlDocument doc, string element, string keyAttr, string key, object v)
		{
			XmlElement e = doc.CreateElement(element);
			e.SetAttribute(keyAttr, key);
			string t, text;
			if (v is int) { t = "i"; text = v.ToString(); }
			else if (v is long) { t = "l"; text = v.ToString(); }
			else if (v is double) { t = "r"; text = ((double)v).ToString("R", CultureInfo.InvariantCulture); }
			else if (v is DateTime) { t = "d"; text = ((DateTime)v).Ticks.ToString(); }
			else if (v is bool) { t = "b"; text = v.ToString(); }
			else if (v is byte[]) { t = "x"; text = Convert.ToBase64String((byte[])v); }
			else if (v is int[]) { t = "ai"; text = string.Join(" ", Array.ConvertAll((int[])v, x => x.ToString())); }
			else if (v is string[]) { t = "as"; text = string.Join(" ", Array.ConvertAll((string[])v, x => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(x)))); }
			else { t = "s"; text = v.ToString(); }
			e.SetAttribute("t", t);
			e.InnerText = text;
			return e;
		}

		private static object ReadValue(XmlElement e)
		{
			string text = e.InnerText;
			switch (e.GetAttribute("t"))
			{
				case "i": return int.Parse(text);
				case "l": return long.Parse(text);
				case "r": return double.Parse(text, CultureInfo.InvariantCulture);
				case "d": return new DateTime(long.Parse(text));
				case "b": return bool.Parse(text);
				case "x": return Convert.FromBase64String(text);
				case "ai": return text.Length == 0 ? new int[0] : Array.ConvertAll(text.Split(' '), int.Parse);
				case "as": return text.Length == 0 ? new string[0] : Array.ConvertAll(text.Split(' '), x => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(x)));
				default: return text;
			}
		}

		private void Load()
		{
			loading = true;
			XmlDocument doc = new XmlDocument();
			doc.Load(FilePath);
			XmlElement root = doc.DocumentElement;
			StoreID = root.GetAttribute("id");
			foreach (XmlElement n in root.GetElementsByTagName("named"))
				NamedProps[n.GetAttribute("name")] = int.Parse(n.GetAttribute("id"));
			foreach (XmlNode n in root.ChildNodes)
				if (n.Name == "folder")
					Root = ReadFolder((XmlElement)n, null);
			loading = false;
		}

		private MAPIFolder ReadFolder(XmlElement e, MAPIFolder parent)
		{
			MAPIFolder f = new MAPIFolder(this, parent, e.GetAttribute("name"), (OlItemType)int.Parse(e.GetAttribute("type")));
			f.EntryID = e.GetAttribute("id");
			if (e.HasAttribute("default"))
			{
				f.defaultId = int.Parse(e.GetAttribute("default"));
				defaults[(OlDefaultFolders)f.defaultId] = f;
			}
			if (parent != null)
				parent.Folders.list.Add(f);
			foreach (XmlNode n in e.ChildNodes)
			{
				XmlElement c = (XmlElement)n;
				if (c.Name == "folder")
					ReadFolder(c, f);
				else if (c.Name == "item")
				{
					OutlookItem i = CreateItem(c.GetAttribute("kind"));
					i.Fields.Clear();
					foreach (XmlElement v in c.ChildNodes)
					{
						switch (v.Name)
						{
							case "f": i.Fields[v.GetAttribute("name")] = ReadValue(v); break;
							case "p": i.Props[int.Parse(v.GetAttribute("tag"))] = ReadValue(v); break;
							case "u": i.UserProperties.Add(v.GetAttribute("name"), (OlUserPropertyType)int.Parse(v.GetAttribute("type"))).Value = ReadValue(v); break;
							case "a": i.Attachments.Add(v.GetAttribute("name"), (byte[])ReadValue(v)).DisplayName = v.GetAttribute("display"); break;
							case "r":
								Recipient r = ((MailItem)i).Recipients.Add(v.GetAttribute("name"));
								r.Address = v.GetAttribute("address");
								r.Type = (OlMailRecipientType)int.Parse(v.GetAttribute("type"));
								break;
						}
					}
					i.Saved = true;
					i.folder = f;
					f.list.Add(i);
				}
			}
			return f;
		}
	}

	public class MAPIFolder
	{
		internal Store store;
		internal MAPIFolder parentFolder;
		internal int defaultId;
		internal List<OutlookItem> list = new List<OutlookItem>();
		private Items items;

		internal MAPIFolder(Store store, MAPIFolder parent, string name, OlItemType type)
		{
			this.store = store;
			parentFolder = parent;
			Name = name;
			DefaultItemType = type;
			EntryID = Guid.NewGuid().ToString("N").ToUpper();
			Folders = new Folders(this);
			items = new Items(this, list);
		}

		public string Name { get; set; }
		public string EntryID { get; internal set; }
		public string StoreID { get { return store.StoreID; } }
		public OlItemType DefaultItemType { get; private set; }
		public Folders Folders { get; private set; }
		public Items Items { get { return items; } }
		public int UnReadItemCount { get { return list.FindAll(i => i is MailItem && ((MailItem)i).UnRead).Count; } }
		/// <summary>The parent folder, or the NameSpace for the top of the store.</summary>
		public object Parent { get { return parentFolder != null ? (object)parentFolder : Application.Current.Session; } }
		/// <summary>"\\Personal Folders\Inbox"; a '/' inside a name is written "%2F".</summary>
		public string FolderPath
		{
			get { return (parentFolder == null ? "\\" : parentFolder.FolderPath) + "\\" + Name.Replace("/", "%2F"); }
		}

		public void Delete()
		{
			// Outlook moves a deleted folder into Deleted Items; here the folder and its items are
			// dropped at once.
			parentFolder.Folders.list.Remove(this);
			store.Save();
		}

		/// <summary>Puts an item into this folder and raises ItemAdd when asked.</summary>
		internal void Add(OutlookItem item, bool raise)
		{
			item.folder = this;
			list.Add(item);
			// Only Move passes raise as true, so saving or copying a new item into a folder raises
			// no ItemAdd here, while Outlook raises it for those too.
			if (raise)
				items.RaiseItemAdd(item);
		}

		public override string ToString() { return Name; }
	}

	public class Folders : IEnumerable
	{
		private MAPIFolder owner;
		internal List<MAPIFolder> list = new List<MAPIFolder>();
		internal Folders(MAPIFolder owner) { this.owner = owner; }
		public int Count { get { return list.Count; } }
		public MAPIFolder Parent { get { return owner; } }
		public MAPIFolder this[object Index]
		{
			get { return Index is string ? list.Find(f => f.Name == (string)Index) : list[Convert.ToInt32(Index) - 1]; }
		}
		public MAPIFolder Add(string Name, object Type = null)
		{
			if (list.Exists(x => x.Name == Name))
				throw new InvalidOperationException("A folder named \"" + Name + "\" already exists.");
			// An int or OlItemType Type is read as an item type here, while Outlook reads Type as
			// an OlDefaultFolders value. Only an OlDefaultFolders enum is mapped, and every kind
			// but contacts and calendar becomes a mail folder.
			OlItemType t = Type == null ? owner.DefaultItemType : (OlItemType)Convert.ToInt32(Type);
			if (Type is OlDefaultFolders)
				t = (OlDefaultFolders)Type == OlDefaultFolders.olFolderContacts ? OlItemType.olContactItem
					: (OlDefaultFolders)Type == OlDefaultFolders.olFolderCalendar ? OlItemType.olAppointmentItem : OlItemType.olMailItem;
			MAPIFolder f = new MAPIFolder(owner.store, owner, Name, t);
			list.Add(f);
			owner.store.Save();
			return f;
		}
		public void Remove(int Index) { list[Index - 1].Delete(); }
		public IEnumerator GetEnumerator() { return list.ToArray().GetEnumerator(); }
	}

	/// <summary>
	/// A folder's items (live), or a restricted copy of them. Indexes start at 1.
	/// </summary>
	public class Items : IEnumerable
	{
		private MAPIFolder folder;
		private List<OutlookItem> list;
		private int cursor;
		public event ItemsEvents_ItemAddEventHandler ItemAdd;

		internal Items(MAPIFolder folder, List<OutlookItem> list)
		{
			this.folder = folder;
			this.list = list;
		}

		public int Count { get { return list.Count; } }
		public object Parent { get { return folder; } }
		public object this[object Index]
		{
			get { return Index is string ? list.Find(i => i.Subject == (string)Index) : list[Convert.ToInt32(Index) - 1]; }
		}
		public object GetFirst() { cursor = 0; return GetNext(); }
		public object GetNext() { return cursor < list.Count ? list[cursor++] : null; }
		public object GetLast() { cursor = list.Count; return list.Count > 0 ? list[list.Count - 1] : null; }
		public void Remove(int Index) { list[Index - 1].Delete(); }
		/// <summary>
		/// Has no effect here, so every property stays readable, while Outlook loads only the
		/// columns named.
		/// </summary>
		public void SetColumns(string Columns) {}
		public IEnumerator GetEnumerator() { return list.ToArray().GetEnumerator(); }

		/// <summary>A new item of the folder's type, stored in this folder when saved.</summary>
		public object Add(object Type = null)
		{
			OlItemType t = Type == null ? folder.DefaultItemType : (OlItemType)Convert.ToInt32(Type);
			OutlookItem i = Store.CreateItem(t == OlItemType.olContactItem ? "contact" : t == OlItemType.olAppointmentItem ? "appointment" : "mail");
			// The new item joins the folder's list at once, so Count includes it before Save,
			// unlike Outlook.
			folder.Add(i, false);
			return i;
		}

		internal void RaiseItemAdd(OutlookItem item)
		{
			if (ItemAdd != null)
				ItemAdd(item);
		}

		/// <summary>Sorts by a field ("[LastName]" or "LastName"), ascending unless Descending is true.</summary>
		public void Sort(string Property, object Descending = null)
		{
			string name = Property.Trim('[', ']').Replace(" ", "");
			bool desc = Descending is bool && (bool)Descending;
			List<OutlookItem> sorted = new List<OutlookItem>(list);
			sorted.Sort((a, b) => Compare(FieldValue(a, name), FieldValue(b, name)) * (desc ? -1 : 1));
			list.Clear();
			list.AddRange(sorted);
		}

		/// <summary>
		/// The items that match a filter such as "[LastName] = 'x' And [FirstName] = 'y'": comparisons
		/// (=, &lt;&gt;, &lt;, &gt;, &lt;=, &gt;=) of a field with a quoted or plain value, joined by And and Or
		/// (And binds first). Text compares without regard to case.
		/// </summary>
		public Items Restrict(string Filter)
		{
			// Only bracketed comparisons joined by And or Or parse here; parentheses, Not and
			// "@SQL=" filters throw ArgumentException, though Outlook accepts them.
			MatchCollection terms = Regex.Matches(Filter,
				@"\s*(?:(?<join>And|Or)\s+)?\[(?<field>[^\]]+)\]\s*(?<op><>|<=|>=|=|<|>)\s*(?:'(?<val>(?:[^']|'')*)'|""(?<val>[^""]*)""|(?<val>[^\s]+))\s*",
				RegexOptions.IgnoreCase);
			int consumed = 0;
			foreach (Match m in terms)
				consumed += m.Length;
			if (terms.Count == 0 || consumed != Filter.Length)
				throw new ArgumentException("Cannot parse the filter: " + Filter);
			List<OutlookItem> result = list.FindAll(item =>
			{
				bool any = false, all = true;
				for (int n = 0; n < terms.Count; n++)
				{
					Match m = terms[n];
					if (n > 0 && m.Groups["join"].Value.Equals("Or", StringComparison.OrdinalIgnoreCase))
					{
						any |= all;
						all = true;
					}
					all &= Test(item, m.Groups["field"].Value.Replace(" ", ""), m.Groups["op"].Value, m.Groups["val"].Value.Replace("''", "'"));
				}
				return any || all;
			});
			return new Items(folder, result);
		}

		private static bool Test(OutlookItem item, string field, string op, string text)
		{
			object v = FieldValue(item, field);
			object want = text;
			if (v is DateTime)
				want = DateTime.Parse(text, CultureInfo.CurrentCulture);
			else if (v is int || v is double || v is long)
				want = double.Parse(text, CultureInfo.InvariantCulture);
			int c = Compare(v, want);
			switch (op)
			{
				case "=": return c == 0;
				case "<>": return c != 0;
				case "<": return c < 0;
				case ">": return c > 0;
				case "<=": return c <= 0;
				default: return c >= 0;
			}
		}

		private static int Compare(object a, object b)
		{
			if (a is DateTime && b is DateTime)
				return ((DateTime)a).CompareTo((DateTime)b);
			if ((a is int || a is double || a is long) && (b is int || b is double || b is long))
				return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			return string.Compare(a == null ? "" : a.ToString(), b == null ? "" : b.ToString(), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>A property of the item by name, else a user property of that name.</summary>
		internal static object FieldValue(OutlookItem item, string name)
		{
			PropertyInfo p = item.GetType().GetProperty(name);
			if (p != null && p.GetIndexParameters().Length == 0)
			{
				object v = p.GetValue(item, null);
				return v is Enum ? (object)Convert.ToInt32(v) : v;
			}
			UserProperty u = item.UserProperties.Find(name);
			return u == null ? null : u.Value;
		}
	}
}
