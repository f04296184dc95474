// Stand-in for Outlook: mail, contact and appointment items with their attachments, recipients,
// user properties and MAPI property bag, kept in the stand-in's store file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// The MAPI property bag of an item (its MAPIOBJECT): values keyed by property tag. Standard
	/// tags are read from the item's fields by the Redemption replacement.
	/// </summary>
	public class PropertyBag : Dictionary<int, object>
	{
		/// <summary>
		/// Imitates Outlook items by keeping every field in the Fields dictionary by name, and
		/// properties are thin readers and writers over it. A missing date reads as NoDate and a
		/// missing number as 0. Save, Move, Delete and Send rewrite the whole store file through
		/// Application.Current.Store. Recipients, Attachments, UserProperties and Links hold the
		/// item's parts.
		/// </summary>
		public OutlookItem Item { get; private set; }
		internal PropertyBag(OutlookItem item) { Item = item; }
	}

	/// <summary>What every stand-in item shares: fields by name, saved in the store.</summary>
	public abstract class OutlookItem
	{
		internal static readonly DateTime NoDate = new DateTime(4501, 1, 1);
		internal MAPIFolder folder;
		public Dictionary<string, object> Fields = new Dictionary<string, object>();
		public PropertyBag Props;
		public Attachments Attachments { get; private set; }
		public UserProperties UserProperties { get; private set; }

		protected OutlookItem()
		{
			Props = new PropertyBag(this);
			Attachments = new Attachments();
			UserProperties = new UserProperties();
			// Outlook leaves EntryID empty until a new item is first saved, but here every new
			// item gets one at once, so code that reads it before Save gets a value here and none
			// in Outlook.
			EntryID = Guid.NewGuid().ToString("N").ToUpper();
			CreationTime = DateTime.Now;
		}

		internal abstract string Kind { get; }
		internal abstract OlItemType ItemType { get; }

		/// <summary>A field never set reads as ""; one set to null gives back null, as Outlook does. Members that join fields take null as empty.</summary>
		protected string S(string name) { object v; return !Fields.TryGetValue(name, out v) ? "" : v == null ? null : v.ToString(); }
		protected DateTime D(string name) { object v; return Fields.TryGetValue(name, out v) && v is DateTime ? (DateTime)v : NoDate; }
		protected int I(string name) { object v; return Fields.TryGetValue(name, out v) && v is int ? (int)v : 0; }
		protected void Set(string name, object value) { Fields[name] = value; }

		public string EntryID { get { return S("EntryID"); } internal set { Set("EntryID", value); } }
		public string Subject { get { return S("Subject"); } set { Set("Subject", value); } }
		public string Body { get { return S("Body"); } set { Set("Body", value); } }
		public string MessageClass { get { return S("MessageClass"); } set { Set("MessageClass", value); } }
		public string Categories { get { return S("Categories"); } set { Set("Categories", value); } }
		public DateTime CreationTime { get { return D("CreationTime"); } internal set { Set("CreationTime", value); } }
		public DateTime LastModificationTime { get { return D("LastModificationTime"); } internal set { Set("LastModificationTime", value); } }
		public object Parent { get { return folder; } }
		/// <summary>
		/// Outlook returns the item's MAPI message object here; this stub returns its PropertyBag,
		/// a plain dictionary keyed by property tag.
		/// </summary>
		public object MAPIOBJECT { get { return Props; } }
		public Application Application { get { return Application.Current; } }
		public NameSpace Session { get { return Application.Current.Session; } }
		public ItemProperties ItemProperties { get { return new ItemProperties(this); } }
		/// <summary>
		/// Nothing here sets Saved back to false when a field changes, unlike Outlook, where any
		/// change marks the item as not saved.
		/// </summary>
		public bool Saved { get; internal set; }

		public void Save()
		{
			LastModificationTime = DateTime.Now;
			Store store = Application.Current.Store;
			if (folder == null)
				store.DefaultFolderFor(ItemType).Add(this, false);
			Saved = true;
			store.Save();
		}

		public void Delete()
		{
			Store store = Application.Current.Store;
			MAPIFolder deleted = store.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
			if (folder == deleted || folder == null)
			{
				if (folder != null)
					folder.list.Remove(this);
				folder = null;
				store.Save();
			}
			else
				Move(deleted);
		}

		public object Move(MAPIFolder DestFldr)
		{
			if (folder != null)
				folder.list.Remove(this);
			folder = null;
			DestFldr.Add(this, true);
			Application.Current.Store.Save();
			return this;
		}

		public object Copy()
		{
			OutlookItem copy = Store.CreateItem(Kind);
			foreach (KeyValuePair<string, object> f in Fields)
				if (f.Key != "EntryID")
					copy.Fields[f.Key] = f.Value;
			foreach (KeyValuePair<int, object> p in Props)
				copy.Props[p.Key] = p.Value;
			foreach (Attachment a in Attachments)
				copy.Attachments.Add(a.FileName, a.Data);
			foreach (UserProperty u in UserProperties)
				copy.UserProperties.Add(u.Name, u.Type, false, null).Value = u.Value;
			if (folder != null)
				folder.Add(copy, false);
			copy.Save();
			return copy;
		}

		public void Close(OlInspectorClose SaveMode)
		{
			if (SaveMode == OlInspectorClose.olSave)
				Save();
			Inspector ins = Application.Current.Inspectors.For(this, false);
			if (ins != null)
				ins.Close(SaveMode);
		}

		public Inspector GetInspector { get { return Application.Current.Inspectors.For(this, true); } }

		public void Display(object Modal = null)
		{
			GetInspector.Display(Modal);
		}

		/// <summary>The subject, or for a contact its name, as the explorer lists it.</summary>
		public virtual string Caption { get { return Subject ?? ""; } }
		public virtual DateTime ListDate { get { return LastModificationTime; } }
	}

	public class MailItem : OutlookItem
	{
		public MailItem()
		{
			Recipients = new Recipients();
			MessageClass = "IPM.Note";
		}
		internal override string Kind { get { return "mail"; } }
		internal override OlItemType ItemType { get { return OlItemType.olMailItem; } }

		public Recipients Recipients { get; private set; }
		public string SenderName { get { return S("SenderName"); } set { Set("SenderName", value); } }
		public string SenderEmailAddress { get { return S("SenderEmailAddress"); } set { Set("SenderEmailAddress", value); } }
		public string SenderEmailType { get { return S("SenderEmailType"); } set { Set("SenderEmailType", value); } }
		public string HTMLBody { get { return S("HTMLBody"); } set { Set("HTMLBody", value); } }
		public DateTime ReceivedTime { get { return D("ReceivedTime"); } set { Set("ReceivedTime", value); } }
		public DateTime SentOn { get { return D("SentOn"); } set { Set("SentOn", value); } }
		public bool UnRead { get { return Fields.ContainsKey("UnRead") && (bool)Fields["UnRead"]; } set { Set("UnRead", value); } }
		public OlFlagIcon FlagIcon { get { return (OlFlagIcon)I("FlagIcon"); } set { Set("FlagIcon", (int)value); } }
		public OlFlagStatus FlagStatus { get { return (OlFlagStatus)I("FlagStatus"); } set { Set("FlagStatus", (int)value); } }
		public string FlagRequest { get { return S("FlagRequest"); } set { Set("FlagRequest", value); } }
		public string To { get { return Recipients.Join(OlMailRecipientType.olTo); } set { Recipients.Replace(OlMailRecipientType.olTo, value); } }
		public string CC { get { return Recipients.Join(OlMailRecipientType.olCC); } set { Recipients.Replace(OlMailRecipientType.olCC, value); } }
		public string BCC { get { return Recipients.Join(OlMailRecipientType.olBCC); } set { Recipients.Replace(OlMailRecipientType.olBCC, value); } }
		public override DateTime ListDate { get { return ReceivedTime != NoDate ? ReceivedTime : LastModificationTime; } }

		/// <summary>Raises ItemSend; unless cancelled the mail is stamped as sent and moved to Sent Items.</summary>
		public void Send()
		{
			Application app = Application.Current;
			if (!app.RaiseItemSend(this))
				return;
			// Nothing is delivered: unlike Outlook, which queues a sent mail in the Outbox before
			// it reaches Sent Items, a mail that ItemSend does not cancel moves straight to Sent
			// Items.
			SentOn = DateTime.Now;
			Move(app.Store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
			Save();
		}
	}

	public class ContactItem : OutlookItem
	{
		public ContactItem() { MessageClass = "IPM.Contact"; }
		internal override string Kind { get { return "contact"; } }
		internal override OlItemType ItemType { get { return OlItemType.olContactItem; } }
		public override string Caption { get { return FullName; } }

		public string Title { get { return S("Title"); } set { Set("Title", value); } }
		public string FirstName { get { return S("FirstName"); } set { Set("FirstName", value); } }
		public string MiddleName { get { return S("MiddleName"); } set { Set("MiddleName", value); } }
		public string LastName { get { return S("LastName"); } set { Set("LastName", value); } }
		public string Suffix { get { return S("Suffix"); } set { Set("Suffix", value); } }
		public string NickName { get { return S("NickName"); } set { Set("NickName", value); } }
		public string Spouse { get { return S("Spouse"); } set { Set("Spouse", value); } }
		public string JobTitle { get { return S("JobTitle"); } set { Set("JobTitle", value); } }
		public string CompanyName { get { return S("CompanyName"); } set { Set("CompanyName", value); } }
		public string Department { get { return S("Department"); } set { Set("Department", value); } }
		public string ManagerName { get { return S("ManagerName"); } set { Set("ManagerName", value); } }
		public string AssistantName { get { return S("AssistantName"); } set { Set("AssistantName", value); } }
		public string WebPage { get { return S("WebPage"); } set { Set("WebPage", value); } }

		/// <summary>First, middle and last name; setting it splits the words into those three.</summary>
		public string FullName
		{
			get { return string.Join(" ", Array.FindAll(new string[] { FirstName, MiddleName, LastName }, s => !string.IsNullOrEmpty(s))); }
			set
			{
				// Unlike Outlook's name parser, this does not recognise titles and suffixes: "Dr.
				// Ann Lee" gives FirstName "Dr.", MiddleName "Ann" and LastName "Lee".
				string[] w = (value ?? "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				FirstName = w.Length > 1 ? w[0] : "";
				MiddleName = w.Length > 2 ? string.Join(" ", w, 1, w.Length - 2) : "";
				LastName = w.Length > 0 ? w[w.Length - 1] : "";
			}
		}
		public string LastNameAndFirstName
		{
			get { string first = FirstName ?? "", last = LastName ?? ""; return first.Length == 0 ? last : last.Length == 0 ? first : last + ", " + first; }
		}

		public string Email1Address { get { return S("Email1Address"); } set { Set("Email1Address", value); } }
		public string Email1AddressType { get { return S("Email1AddressType"); } set { Set("Email1AddressType", value); } }
		public string Email1DisplayName { get { return S("Email1DisplayName"); } set { Set("Email1DisplayName", value); } }
		public string Email2Address { get { return S("Email2Address"); } set { Set("Email2Address", value); } }
		public string Email2AddressType { get { return S("Email2AddressType"); } set { Set("Email2AddressType", value); } }
		public string Email2DisplayName { get { return S("Email2DisplayName"); } set { Set("Email2DisplayName", value); } }
		public string Email3Address { get { return S("Email3Address"); } set { Set("Email3Address", value); } }
		public string Email3AddressType { get { return S("Email3AddressType"); } set { Set("Email3AddressType", value); } }
		public string Email3DisplayName { get { return S("Email3DisplayName"); } set { Set("Email3DisplayName", value); } }

		public string AssistantTelephoneNumber { get { return S("AssistantTelephoneNumber"); } set { Set("AssistantTelephoneNumber", value); } }
		public string BusinessTelephoneNumber { get { return S("BusinessTelephoneNumber"); } set { Set("BusinessTelephoneNumber", value); } }
		public string Business2TelephoneNumber { get { return S("Business2TelephoneNumber"); } set { Set("Business2TelephoneNumber", value); } }
		public string BusinessFaxNumber { get { return S("BusinessFaxNumber"); } set { Set("BusinessFaxNumber", value); } }
		public string CallbackTelephoneNumber { get { return S("CallbackTelephoneNumber"); } set { Set("CallbackTelephoneNumber", value); } }
		public string CarTelephoneNumber { get { return S("CarTelephoneNumber"); } set { Set("CarTelephoneNumber", value); } }
		public string CompanyMainTelephoneNumber { get { return S("CompanyMainTelephoneNumber"); } set { Set("CompanyMainTelephoneNumber", value); } }
		public string HomeTelephoneNumber { get { return S("HomeTelephoneNumber"); } set { Set("HomeTelephoneNumber", value); } }
		public string Home2TelephoneNumber { get { return S("Home2TelephoneNumber"); } set { Set("Home2TelephoneNumber", value); } }
		public string HomeFaxNumber { get { return S("HomeFaxNumber"); } set { Set("HomeFaxNumber", value); } }
		public string ISDNNumber { get { return S("ISDNNumber"); } set { Set("ISDNNumber", value); } }
		public string MobileTelephoneNumber { get { return S("MobileTelephoneNumber"); } set { Set("MobileTelephoneNumber", value); } }
		public string OtherTelephoneNumber { get { return S("OtherTelephoneNumber"); } set { Set("OtherTelephoneNumber", value); } }
		public string OtherFaxNumber { get { return S("OtherFaxNumber"); } set { Set("OtherFaxNumber", value); } }
		public string PagerNumber { get { return S("PagerNumber"); } set { Set("PagerNumber", value); } }
		public string PrimaryTelephoneNumber { get { return S("PrimaryTelephoneNumber"); } set { Set("PrimaryTelephoneNumber", value); } }
		public string RadioTelephoneNumber { get { return S("RadioTelephoneNumber"); } set { Set("RadioTelephoneNumber", value); } }
		public string TelexNumber { get { return S("TelexNumber"); } set { Set("TelexNumber", value); } }
		public string TTYTDDTelephoneNumber { get { return S("TTYTDDTelephoneNumber"); } set { Set("TTYTDDTelephoneNumber", value); } }

		public string BusinessAddressStreet { get { return S("BusinessAddressStreet"); } set { Set("BusinessAddressStreet", value); } }
		public string BusinessAddressCity { get { return S("BusinessAddressCity"); } set { Set("BusinessAddressCity", value); } }
		public string BusinessAddressState { get { return S("BusinessAddressState"); } set { Set("BusinessAddressState", value); } }
		public string BusinessAddressPostalCode { get { return S("BusinessAddressPostalCode"); } set { Set("BusinessAddressPostalCode", value); } }
		public string BusinessAddressCountry { get { return S("BusinessAddressCountry"); } set { Set("BusinessAddressCountry", value); } }
		public string BusinessAddressPostOfficeBox { get { return S("BusinessAddressPostOfficeBox"); } set { Set("BusinessAddressPostOfficeBox", value); } }
		public string HomeAddressStreet { get { return S("HomeAddressStreet"); } set { Set("HomeAddressStreet", value); } }
		public string HomeAddressCity { get { return S("HomeAddressCity"); } set { Set("HomeAddressCity", value); } }
		public string HomeAddressState { get { return S("HomeAddressState"); } set { Set("HomeAddressState", value); } }
		public string HomeAddressPostalCode { get { return S("HomeAddressPostalCode"); } set { Set("HomeAddressPostalCode", value); } }
		public string HomeAddressCountry { get { return S("HomeAddressCountry"); } set { Set("HomeAddressCountry", value); } }
		public string HomeAddressPostOfficeBox { get { return S("HomeAddressPostOfficeBox"); } set { Set("HomeAddressPostOfficeBox", value); } }
		public string OtherAddressStreet { get { return S("OtherAddressStreet"); } set { Set("OtherAddressStreet", value); } }
		public string OtherAddressCity { get { return S("OtherAddressCity"); } set { Set("OtherAddressCity", value); } }
		public string OtherAddressState { get { return S("OtherAddressState"); } set { Set("OtherAddressState", value); } }
		public string OtherAddressPostalCode { get { return S("OtherAddressPostalCode"); } set { Set("OtherAddressPostalCode", value); } }
		public string OtherAddressCountry { get { return S("OtherAddressCountry"); } set { Set("OtherAddressCountry", value); } }
		public OlMailingAddress SelectedMailingAddress { get { return (OlMailingAddress)I("SelectedMailingAddress"); } set { Set("SelectedMailingAddress", (int)value); } }

		/// <summary>
		/// The address block: street, then city, state and postal code, then country. Setting it
		/// replaces the parts: the first line is the street, the second the city, a third the country.
		/// </summary>
		public string BusinessAddress
		{
			get { return Block(BusinessAddressPostOfficeBox, BusinessAddressStreet, BusinessAddressCity, BusinessAddressState, BusinessAddressPostalCode, BusinessAddressCountry); }
			set { SetBlock("Business", value); }
		}
		public string HomeAddress
		{
			get { return Block(HomeAddressPostOfficeBox, HomeAddressStreet, HomeAddressCity, HomeAddressState, HomeAddressPostalCode, HomeAddressCountry); }
			set { SetBlock("Home", value); }
		}

		private void SetBlock(string kind, string value)
		{
			foreach (string part in new string[] { "PostOfficeBox", "Street", "City", "State", "PostalCode", "Country" })
				Fields.Remove(kind + "Address" + part);
			// Outlook parses state and postal code out of the block, but here the whole second
			// line becomes the city, and any lines between the second and the last are dropped.
			string[] lines = (value ?? "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length > 0) Set(kind + "AddressStreet", lines[0]);
			if (lines.Length > 1) Set(kind + "AddressCity", lines[1]);
			if (lines.Length > 2) Set(kind + "AddressCountry", lines[lines.Length - 1]);
		}

		private static string Block(string box, string street, string city, string state, string zip, string country)
		{
			List<string> lines = new List<string>();
			if (!string.IsNullOrEmpty(box)) lines.Add(box);
			if (!string.IsNullOrEmpty(street)) lines.Add(street);
			string place = (city + " " + state + " " + zip).Trim();
			if (place.Length > 0) lines.Add(place);
			if (!string.IsNullOrEmpty(country)) lines.Add(country);
			return string.Join("\r\n", lines.ToArray());
		}
	}

	public class AppointmentItem : OutlookItem
	{
		public AppointmentItem()
		{
			MessageClass = "IPM.Appointment";
			Start = DateTime.Now.Date.AddHours(DateTime.Now.Hour + 1);
			End = Start.AddMinutes(30);
		}
		internal override string Kind { get { return "appointment"; } }
		internal override OlItemType ItemType { get { return OlItemType.olAppointmentItem; } }
		public override DateTime ListDate { get { return Start; } }

		public DateTime Start { get { return D("Start"); } set { Set("Start", value); } }
		public DateTime End { get { return D("End"); } set { Set("End", value); } }
		public int Duration { get { return (int)(End - Start).TotalMinutes; } set { End = Start.AddMinutes(value); } }
		public string Location { get { return S("Location"); } set { Set("Location", value); } }
		public bool AllDayEvent { get { return Fields.ContainsKey("AllDayEvent") && (bool)Fields["AllDayEvent"]; } set { Set("AllDayEvent", value); } }
		public bool ReminderSet { get { return Fields.ContainsKey("ReminderSet") && (bool)Fields["ReminderSet"]; } set { Set("ReminderSet", value); } }
		public int ReminderMinutesBeforeStart { get { return I("ReminderMinutesBeforeStart"); } set { Set("ReminderMinutesBeforeStart", value); } }
		/// <summary>The contacts linked to the appointment, kept in its field Links as ";"-separated entry ids.</summary>
		public Links Links { get { return new Links(this); } }
	}

	public class Links : IEnumerable
	{
		private OutlookItem item;
		internal Links(OutlookItem item) { this.item = item; }
		private List<string> Ids
		{
			get { object v; return new List<string>((item.Fields.TryGetValue("Links", out v) ? (string)v : "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)); }
		}
		public int Count { get { return Ids.Count; } }
		public Link this[object Index] { get { return new Link(Ids[Convert.ToInt32(Index) - 1]); } }
		public Link Add(object Item)
		{
			List<string> ids = Ids;
			string id = ((OutlookItem)Item).EntryID;
			if (!ids.Contains(id))
				ids.Add(id);
			item.Fields["Links"] = string.Join(";", ids.ToArray());
			return new Link(id);
		}
		public void Remove(object Index)
		{
			List<string> ids = Ids;
			ids.RemoveAt(Convert.ToInt32(Index) - 1);
			item.Fields["Links"] = string.Join(";", ids.ToArray());
		}
		public IEnumerator GetEnumerator() { return Ids.ConvertAll(id => new Link(id)).GetEnumerator(); }
	}

	/// <summary>A linked contact; Item is null once the contact is gone.</summary>
	public class Link
	{
		private string id;
		internal Link(string id) { this.id = id; }
		public object Item { get { return Application.Current.Store.FindItem(id); } }
		public string Name { get { ContactItem c = Item as ContactItem; return c == null ? "" : c.FullName; } }
	}

	public class Attachment
	{
		internal Attachments owner;
		public string FileName { get; internal set; }
		public string DisplayName { get; set; }
		public byte[] Data { get; internal set; }
		/// <summary>
		/// Always olByValue here; Outlook also reports by-reference, embedded-item and OLE
		/// attachments.
		/// </summary>
		public OlAttachmentType Type { get { return OlAttachmentType.olByValue; } }
		public int Index { get { return owner.list.IndexOf(this) + 1; } }
		public int Size { get { return Data.Length; } }
		public void SaveAsFile(string Path) { File.WriteAllBytes(Path, Data); }
		public void Delete() { owner.list.Remove(this); }
	}

	public class Attachments : IEnumerable
	{
		internal List<Attachment> list = new List<Attachment>();
		public int Count { get { return list.Count; } }
		public Attachment this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }
		/// <summary>Attaches a copy of the file Source; DisplayName, when given, is the name shown.</summary>
		public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
		{
			// Type and Position are ignored, and Source is always read as a file path, whereas
			// Outlook also accepts an Outlook item as Source and attaches it embedded.
			string path = Source.ToString();
			Attachment a = Add(System.IO.Path.GetFileName(path), File.ReadAllBytes(path));
			if (DisplayName is string)
				a.DisplayName = (string)DisplayName;
			return a;
		}
		public Attachment Add(string fileName, byte[] data)
		{
			Attachment a = new Attachment { owner = this, FileName = fileName, DisplayName = fileName, Data = data };
			list.Add(a);
			return a;
		}
		public void Remove(int Index) { list.RemoveAt(Index - 1); }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class Recipient
	{
		public string Name { get; set; }
		public string Address { get; set; }
		public OlMailRecipientType Type { get; set; }
		/// <summary>
		/// Resolved only tests for an "@" in Address, and Resolve looks nothing up, unlike Outlook,
		/// which resolves names against the address book.
		/// </summary>
		public bool Resolved { get { return Address != null && Address.Contains("@"); } }
		public bool Resolve() { return Resolved; }
	}

	public class Recipients : IEnumerable
	{
		internal List<Recipient> list = new List<Recipient>();
		public int Count { get { return list.Count; } }
		public Recipient this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }
		/// <summary>Adds a recipient; "Name &lt;address&gt;" is split, a bare address is both.</summary>
		public Recipient Add(string Name)
		{
			// Outlook keeps the added text as the name and finds the address only on resolving;
			// here the address is taken from the text at once.
			string name = Name.Trim(), addr = name;
			int lt = name.IndexOf('<');
			if (lt >= 0 && name.EndsWith(">"))
			{
				addr = name.Substring(lt + 1, name.Length - lt - 2).Trim();
				name = name.Substring(0, lt).Trim().Trim('"');
			}
			Recipient r = new Recipient { Name = name, Address = addr, Type = OlMailRecipientType.olTo };
			list.Add(r);
			return r;
		}
		public bool ResolveAll() { return list.TrueForAll(r => r.Resolved); }
		public void Remove(int Index) { list.RemoveAt(Index - 1); }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }

		internal string Join(OlMailRecipientType type)
		{
			return string.Join("; ", list.FindAll(r => r.Type == type).ConvertAll(r => r.Name).ToArray());
		}
		internal void Replace(OlMailRecipientType type, string value)
		{
			list.RemoveAll(r => r.Type == type);
			foreach (string part in (value ?? "").Split(';'))
				if (part.Trim().Length > 0)
					Add(part).Type = type;
		}
	}

	public class UserProperty
	{
		internal UserProperties owner;
		public string Name { get; internal set; }
		public OlUserPropertyType Type { get; internal set; }
		public object Value { get; set; }
		public void Delete() { owner.list.Remove(this); }
	}

	public class UserProperties : IEnumerable
	{
		internal List<UserProperty> list = new List<UserProperty>();
		public int Count { get { return list.Count; } }
		public UserProperty this[object Index] { get { return Index is string ? Find((string)Index) : list[Convert.ToInt32(Index) - 1]; } }
		public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
		{
			UserProperty u = Find(Name);
			if (u == null)
			{
				u = new UserProperty { owner = this, Name = Name, Type = Type, Value = Type == OlUserPropertyType.olText ? "" : null };
				list.Add(u);
			}
			return u;
		}
		public UserProperty Find(string Name, object Custom = null) { return list.Find(u => u.Name == Name); }
		public void Remove(int Index) { list.RemoveAt(Index - 1); }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class ItemProperty
	{
		public string Name { get; internal set; }
		public object Value { get; internal set; }
	}

	/// <summary>The item's public fields by name, then its user properties.</summary>
	public class ItemProperties : IEnumerable
	{
		private List<ItemProperty> list = new List<ItemProperty>();
		internal ItemProperties(OutlookItem item)
		{
			foreach (PropertyInfo p in item.GetType().GetProperties())
				if (p.GetIndexParameters().Length == 0 && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum
					|| p.PropertyType == typeof(string) || p.PropertyType == typeof(DateTime)))
					list.Add(new ItemProperty { Name = p.Name, Value = p.GetValue(item, null) });
			foreach (UserProperty u in item.UserProperties)
				list.Add(new ItemProperty { Name = u.Name, Value = u.Value });
		}
		public int Count { get { return list.Count; } }
		public ItemProperty this[object Index] { get { return Index is string ? list.Find(p => p.Name == (string)Index) : list[Convert.ToInt32(Index) - 1]; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}
}
