// Replaces the Redemption MAPI library (namespace Redemption), which can't be had here: safe items,
// MAPI tables with restrictions, and MAPIUtils, all reading and writing the property bags
// (MAPIOBJECT) of the Outlook stand-in's items.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
	/// <summary>Property access on a stand-in item: standard tags are the item's fields, others its bag.</summary>
	internal static class Props
	{
		internal const int PR_ENTRYID = 0x0FFF0102, PR_MESSAGE_CLASS = 0x001A001E, PR_SUBJECT = 0x0037001E,
			PR_MESSAGE_DELIVERY_TIME = 0x0E060040, PR_SENDER_EMAIL_ADDRESS = 0x0C1F001E, PR_SENDER_ADDRTYPE = 0x0C1E001E,
			PR_EMAIL = 0x39FE001E, PR_DISPLAY_TO = 0x0E04001E, PR_DISPLAY_CC = 0x0E03001E, PR_DISPLAY_BCC = 0x0E02001E;
		private static readonly DateTime NoDate = new DateTime(4501, 1, 1);

		internal static OutlookItem ItemOf(object mapiObject)
		{
			PropertyBag bag = mapiObject as PropertyBag;
			if (bag != null)
				return bag.Item;
			OutlookItem item = mapiObject as OutlookItem;
			if (item == null)
				throw new ArgumentException("Not a MAPI object of the Outlook stand-in");
			return item;
		}

		internal static object Get(OutlookItem item, int tag)
		{
			MailItem m = item as MailItem;
			switch (tag)
			{
				case PR_ENTRYID: return ToBytes(item.EntryID);
				case PR_MESSAGE_CLASS: return item.MessageClass;
				case PR_SUBJECT: return item.Subject;
				case PR_MESSAGE_DELIVERY_TIME:
					return m == null || m.ReceivedTime == NoDate ? null : (object)m.ReceivedTime.ToUniversalTime();
				case PR_SENDER_EMAIL_ADDRESS: return m == null ? null : m.SenderEmailAddress;
				case PR_SENDER_ADDRTYPE: return m == null ? null : m.SenderEmailType;
				case PR_EMAIL:
					ContactItem c = item as ContactItem;
					return c != null ? c.Email1Address : m != null ? m.SenderEmailAddress : null;
				case PR_DISPLAY_TO: return m == null ? null : m.To;
				case PR_DISPLAY_CC: return m == null ? null : m.CC;
				case PR_DISPLAY_BCC: return m == null ? null : m.BCC;
			}
			object v;
			return item.Props.TryGetValue(tag, out v) ? v : null;
		}

		internal static void Set(OutlookItem item, int tag, object value)
		{
			MailItem m = item as MailItem;
			switch (tag)
			{
				case PR_MESSAGE_CLASS: item.MessageClass = (string)value; return;
				case PR_SUBJECT: item.Subject = (string)value; return;
				case PR_SENDER_EMAIL_ADDRESS: if (m != null) { m.SenderEmailAddress = (string)value; return; } break;
				case PR_SENDER_ADDRTYPE: if (m != null) { m.SenderEmailType = (string)value; return; } break;
				case PR_MESSAGE_DELIVERY_TIME: if (m != null) { m.ReceivedTime = ((DateTime)value).ToLocalTime(); return; } break;
			}
			if (value == null)
				item.Props.Remove(tag);
			else
				item.Props[tag] = value;
		}

		internal static byte[] ToBytes(string hex)
		{
			byte[] b = new byte[hex.Length / 2];
			for (int i = 0; i < b.Length; i++)
				b[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return b;
		}

		/// <summary>The named property's tag with type bits 0; 0 when it doesn't exist and create is false.</summary>
		internal static int NamedTag(string guid, int id, bool create)
		{
			Store store = Application.Current.Store;
			string key = guid.ToUpperInvariant() + ":" + id;
			int propId;
			if (!store.NamedProps.TryGetValue(key, out propId))
			{
				if (!create)
					return 0;
				propId = 0x8000 + store.NamedProps.Count;
				store.NamedProps[key] = propId;
				store.Save();
			}
			return propId << 16;
		}
	}

	public class MAPIUtils
	{
		public int GetIDsFromNames(object MAPIProp, string GUID, int ID, bool bCreate)
		{
			Props.ItemOf(MAPIProp);
			return Props.NamedTag(GUID, ID, bCreate);
		}

		/// <summary>The property's value, or null when the item doesn't have it.</summary>
		public object HrGetOneProp(object MAPIProp, int PropTag)
		{
			return Props.Get(Props.ItemOf(MAPIProp), PropTag);
		}

		public void HrSetOneProp(object MAPIProp, int PropTag, object Value, bool bSave)
		{
			OutlookItem item = Props.ItemOf(MAPIProp);
			Props.Set(item, PropTag, Value);
			if (bSave)
				item.Save();
		}

		/// <summary>A binary entry ID as the hex string that GetItemFromID takes.</summary>
		public string HrArrayToString(object InputArray)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in (byte[])InputArray)
				sb.Append(b.ToString("X2"));
			return sb.ToString();
		}
	}

	public class SafeMailItem
	{
		public object Item { get; set; }
		/// <summary>
		/// This gives the Outlook MailItem's own Recipients collection, unlike Redemption, whose
		/// SafeMailItem.Recipients returns its own SafeRecipients wrapper.
		/// </summary>
		public Recipients Recipients { get { return ((MailItem)Item).Recipients; } }
	}

	public class SafeContactItem
	{
		public object Item { get; set; }
		private ContactItem Contact { get { return (ContactItem)Item; } }
		public string Email1Address { get { return Contact.Email1Address; } }
		public string Email2Address { get { return Contact.Email2Address; } }
		public string Email3Address { get { return Contact.Email3Address; } }
		/// <summary>The named property's tag with type bits 0 (created when new).</summary>
		public int GetIDsFromNames(string GUID, int ID)
		{
			return Props.NamedTag(GUID, ID, true);
		}
	}

	public class SafeContactItemClass : SafeContactItem {}

	public enum RestrictionKind { RES_AND = 0, RES_OR = 1, RES_NOT = 2, RES_CONTENT = 3, RES_PROPERTY = 4, RES_EXIST = 8 }
	public enum PropsRelop { RELOP_LT = 0, RELOP_LE = 1, RELOP_GT = 2, RELOP_GE = 3, RELOP_EQ = 4, RELOP_NE = 5 }

	public abstract class Restriction
	{
		public RestrictionKind Kind { get; private set; }
		internal abstract bool Match(OutlookItem item);

		internal static Restriction Create(RestrictionKind kind)
		{
			Restriction r;
			switch (kind)
			{
				case RestrictionKind.RES_AND: r = new RestrictionAnd(); break;
				case RestrictionKind.RES_NOT: r = new RestrictionNot(); break;
				case RestrictionKind.RES_PROPERTY: r = new RestrictionProperty(); break;
				case RestrictionKind.RES_EXIST: r = new RestrictionExist(); break;
				// RES_OR and RES_CONTENT reach this throw in this stub, so a filter built with
				// either fails here, unlike Redemption, which supports both kinds of restriction.
				default: throw new NotSupportedException("Restriction kind " + kind);
			}
			r.Kind = kind;
			return r;
		}
	}

	public class RestrictionAnd : Restriction
	{
		private List<Restriction> parts = new List<Restriction>();
		public Restriction Add(RestrictionKind Kind)
		{
			Restriction r = Create(Kind);
			parts.Add(r);
			return r;
		}
		internal override bool Match(OutlookItem item) { return parts.TrueForAll(p => p.Match(item)); }
	}

	public class RestrictionNot : Restriction
	{
		private Restriction inner;
		public Restriction SetKind(RestrictionKind Kind) { return inner = Create(Kind); }
		internal override bool Match(OutlookItem item) { return inner == null || !inner.Match(item); }
	}

	/// <summary>Compares a property with lpProp; an item without the property doesn't match.</summary>
	public class RestrictionProperty : Restriction
	{
		public PropsRelop relop;
		public int ulPropTag;
		public object lpProp;
		internal override bool Match(OutlookItem item)
		{
			object v = Props.Get(item, ulPropTag);
			if (v == null)
				return false;
			int c;
			if (v is DateTime)
			{
				DateTime want = Convert.ToDateTime(lpProp);
				c = ((DateTime)v).CompareTo(want.Kind == DateTimeKind.Local ? want.ToUniversalTime() : want);
			}
			else if (v is string)
				c = string.Compare((string)v, Convert.ToString(lpProp), StringComparison.OrdinalIgnoreCase);
			else
				c = Convert.ToDouble(v).CompareTo(Convert.ToDouble(lpProp));
			switch (relop)
			{
				case PropsRelop.RELOP_LT: return c < 0;
				case PropsRelop.RELOP_LE: return c <= 0;
				case PropsRelop.RELOP_GT: return c > 0;
				case PropsRelop.RELOP_GE: return c >= 0;
				case PropsRelop.RELOP_EQ: return c == 0;
				default: return c != 0;
			}
		}
	}

	public class RestrictionExist : Restriction
	{
		public int ulPropTag;
		internal override bool Match(OutlookItem item) { return Props.Get(item, ulPropTag) != null; }
	}

	public class TableFilter
	{
		private Restriction root;
		internal Restriction active;
		public void Clear() { root = null; active = null; }
		public Restriction SetKind(RestrictionKind Kind) { return root = Restriction.Create(Kind); }
		/// <summary>Applies the restriction built so far to the table's rows.</summary>
		public void Restrict() { active = root; }
	}

	/// <summary>The rows of an Items collection: restricted by Filter, sorted, read in chunks by GetRows.</summary>
	public class MAPITable
	{
		private Items items;
		private TableFilter filter = new TableFilter();
		private int sortTag;
		private bool sortDescending;
		private int cursor;
		private List<OutlookItem> positioned; // the rows as GoToFirst found them; rows that leave later keep their place
		public object Columns { get; set; }

		public object Item { get { return items; } set { items = (Items)value; cursor = 0; positioned = null; } }
		public TableFilter Filter { get { return filter; } }
		public int RowCount { get { return Rows().Count; } }
		public void Sort(object Property, bool Descending) { sortTag = Convert.ToInt32(Property); sortDescending = Descending; }
		public void GoToFirst() { cursor = 0; positioned = Rows(); }

		/// <summary>Up to Count rows from the cursor on, each an array of the Columns' values.</summary>
		public object GetRows(int Count)
		{
			List<OutlookItem> rows = positioned ?? Rows();
			int[] cols = (int[])Columns;
			int n = Math.Max(0, Math.Min(Count, rows.Count - cursor));
			object[] result = new object[n];
			for (int i = 0; i < n; i++)
			{
				object[] row = new object[cols.Length];
				for (int c = 0; c < cols.Length; c++)
					row[c] = Props.Get(rows[cursor + i], cols[c]);
				result[i] = row;
			}
			cursor += n;
			return result;
		}

		private List<OutlookItem> Rows()
		{
			List<OutlookItem> rows = new List<OutlookItem>();
			foreach (object o in items)
				if (filter.active == null || filter.active.Match((OutlookItem)o))
					rows.Add((OutlookItem)o);
			if (sortTag != 0)
			{
				List<OutlookItem> keyed = new List<OutlookItem>(rows);
				rows.Sort((a, b) =>
				{
					object x = Props.Get(a, sortTag), y = Props.Get(b, sortTag);
					int c = x == null ? (y == null ? 0 : -1) : y == null ? 1 : ((IComparable)x).CompareTo(y);
					if (c == 0)
						c = keyed.IndexOf(a).CompareTo(keyed.IndexOf(b));
					return sortDescending ? -c : c;
				});
			}
			return rows;
		}
	}

	public class MAPITableClass : MAPITable {}
}
