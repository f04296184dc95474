using System;
using System.Collections.Generic;

namespace WSOffice
{
	public enum WSTableID { Person = 0 }

	/// <summary>The main program's tables by id.</summary>
	public class WSTables
	{
		private static readonly string[] names = { "PERSONS" };

		public static string TableName(WSTableID id) { return names[(int)id]; }
	}

	/// <summary>The Persons categories, numbered 1 to 6; 0 is the database's default category.</summary>
	public class WSCategories
	{
		private static readonly string[] labels = { "<Use WS Default>", "Applicant", "Contact", "Client", "Employee", "Vendor", "Other" };

		/// <summary>The category's label; null for an unknown number.</summary>
		public static string ToString(int category)
		{
			return category >= 0 && category < labels.Length ? labels[category] : null;
		}

		/// <summary>The label's number; -1 for an unknown label.</summary>
		public static int ToConstant(string label)
		{
			for (int i = 0; i < labels.Length; i++)
				if (string.Equals(labels[i], label, StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
		}
	}

	public class WSEntityTypes
	{
		private static readonly Dictionary<string, string> labels = new Dictionary<string, string>
		{
			{ "$PER$", "Person" }, { "$COM$", "Company" }, { "$CNT$", "Contact" }, { "$ACT$", "Activity" }, { "$USR$", "User" }
		};

		/// <summary>"$PER$" gives "Person"; an unknown type is returned as it is.</summary>
		public static string EntityTypeToLabel(string entityType)
		{
			string label;
			return entityType != null && labels.TryGetValue(entityType.ToUpperInvariant(), out label) ? label : entityType;
		}
	}

	public class WSDateTime
	{
		/// <summary>True when the two times are no more than seconds apart.</summary>
		public static bool DateTimesRoughlyEqual(DateTime a, DateTime b, int seconds)
		{
			return Math.Abs((a - b).TotalSeconds) <= seconds;
		}
	}

	public class WSString
	{
		public static void DoubleUpAllSingleQuotes(ref string s)
		{
			if (s != null)
				s = s.Replace("'", "''");
		}
	}

	public class UtlDefine
	{
		public enum AP_DUP_ACTION { AP_AUTO_REJECT = 0, AP_AUTO_INSERT = 2 }
		public enum SourceCodeConstants { WS_SOURCE_FOLDERPATH = 3 }
		public enum CategoryConstants { WS_CATEG_EMAILALL = 1 }
	}

	/// <summary>How a new Persons record is made: duplicate handling and the record's defaults.</summary>
	public class AddPersonsOptions
	{
		public int DupAction;
		public int SourceCode;
		public int Category;
		public string Status;
		public string Class;
		public string Type;
		public string StaffRep;
		public string Source;
	}

	public enum WSSenderStatus { UnProcessed = -1 }

	/// <summary>A person's name as found in a mail or contact.</summary>
	public class NameAddr
	{
		public string Honorific;
		public string First;
		public string Middle;
		public string Last;
	}

	/// <summary>A document to import for a database record.</summary>
	public class ImpDoc
	{
		public int nEntID;
		public string EntType;
		public int nProcessKW;
		public int nIsPrimary;
		public int nReplicID;
	}

	/// <summary>Splits a full name ("First Last", "Last, First", with honorific and middle name) into its parts.</summary>
	public class PersonsFullName
	{
		private static readonly string[] honorifics = { "MR", "MRS", "MS", "MISS", "DR", "PROF", "REV", "SIR" };
		public string Honorific, First, Middle, Last;

		public PersonsFullName(string fullName)
		{
			if (fullName != null)
				ParseFullName(fullName);
		}

		public void ParseFullName(string fullName)
		{
			Honorific = First = Middle = Last = null;
			string name = (fullName ?? "").Trim();
			List<string> words;
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				Last = NullIfEmpty(name.Substring(0, comma).Trim());
				words = Words(name.Substring(comma + 1));
			}
			else
			{
				words = Words(name);
				if (words.Count > 0)
				{
					Last = words[words.Count - 1];
					words.RemoveAt(words.Count - 1);
				}
			}
			if (words.Count > 0 && Array.IndexOf(honorifics, words[0].TrimEnd('.').ToUpperInvariant()) >= 0)
			{
				Honorific = words[0];
				words.RemoveAt(0);
			}
			if (words.Count > 0)
			{
				First = words[0];
				words.RemoveAt(0);
			}
			if (words.Count > 0)
				Middle = string.Join(" ", words.ToArray());
		}

		/// <summary>"Honorific First Middle Last" without the empty parts.</summary>
		public string FullName
		{
			get { return string.Join(" ", new List<string> { Honorific, First, Middle, Last }.FindAll(s => !string.IsNullOrEmpty(s)).ToArray()); }
		}

		private static List<string> Words(string s)
		{
			return new List<string>(s.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
		}

		private static string NullIfEmpty(string s) { return s.Length == 0 ? null : s; }
	}

	public class WSActTypes
	{
		public enum CodeIndices { IMPORT = 0, SYNCHRONIZE = 1, SENTEMAIL = 2, RECVDEMAIL = 3 }
	}
}
