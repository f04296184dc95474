// SQL Server stand-in: runs T-SQL on SQLite, rewriting only the T-SQL forms the add-in sends
// (CONVERT, string +, 'alias' = expr, dbo., TOP n, [names], GETDATE(), ISNULL, N'' literals), and
// gives each result column a SQL Server type from its declared type or its values.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>dbo.ssFullName(HONORIFIC,FIRSTNAME,MIDDLE,LASTNAME,withHonorific,withFirst,withMiddle).</summary>
	[SqliteFunction(Name = "ssFullName", Arguments = 7, FuncType = FunctionType.Scalar)]
	public class SsFullName : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			List<string> parts = new List<string>();
			for (int i = 0; i < 4; i++)
			{
				bool wanted = i == 3 || Convert.ToInt32(args[4 + i]) != 0;
				string s = args[i] == null || args[i] is DBNull ? "" : args[i].ToString().Trim();
				if (wanted && s.Length > 0)
					parts.Add(s);
			}
			return string.Join(" ", parts.ToArray());
		}
	}

	/// <summary>A result column: its name and SQL Server type (int, bigint, decimal, varchar, text, datetime, float, bit, varbinary).</summary>
	public class Column
	{
		public string Name;
		public string Type;
		public int Length, Precision, Scale;
	}

	public class Result
	{
		public List<Column> Columns;   // null for a statement that returns no rows
		public List<object[]> Rows = new List<object[]>();
		public int RecordsAffected = -1;
	}

	public class SqlError : Exception
	{
		public int Number;
		public SqlError(int number, string message) : base(message) { Number = number; }
	}

	public class Database
	{
		private SqliteConnection cn;
		private readonly object gate = new object();

		public Database(string path, string schemaPath)
		{
			bool isNew = !System.IO.File.Exists(path);
			SqliteFunction.RegisterFunction(typeof(SsFullName));
			cn = new SqliteConnection("Data Source=" + path + ";DateTimeFormat=ISO8601");
			cn.Open();
			if (isNew)
			{
				Run("CREATE TABLE __dbts (v INTEGER)", null);
				Run("INSERT INTO __dbts VALUES (0)", null);
				ExecuteFile(schemaPath);
			}
		}

		public void ExecuteFile(string path)
		{
			foreach (string stmt in Split(System.IO.File.ReadAllText(path)))
				Execute(stmt, null);
		}

		/// <summary>Runs a batch: each statement gives one result.</summary>
		public List<Result> Execute(string batch, Dictionary<string, object> parameters)
		{
			lock (gate)
			{
				List<Result> results = new List<Result>();
				foreach (string stmt in Split(batch))
				{
					Match create = Regex.Match(stmt, @"^\s*CREATE\s+TABLE\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s*\(", RegexOptions.IgnoreCase);
					if (create.Success)
						results.Add(CreateTable(create.Groups[1].Value, stmt));
					else
						results.Add(Run(stmt, parameters));
				}
				return results;
			}
		}

		/// <summary>
		/// Text columns compare without regard to case; a TIMESTAMP or ROWVERSION column takes the
		/// next value of the database-wide counter on every insert and update of its row.
		/// </summary>
		private Result CreateTable(string table, string stmt)
		{
			string sql = Rewrite(stmt, null);
			sql = Regex.Replace(sql, @"\b((?:N?VAR)?CHAR\s*\(\s*(?:\d+|MAX)\s*\)|N?TEXT)(?=\s*(?:,|\)|NOT\b|NULL\b|DEFAULT\b|PRIMARY\b|UNIQUE\b))",
				"$1 COLLATE NOCASE", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bTIMESTAMP\b", "ROWVERSION", RegexOptions.IgnoreCase);
			List<string> versioned = new List<string>();
			foreach (Match m in Regex.Matches(sql, @"(?<=[(,]\s*)""?(\w+)""?\s+ROWVERSION\b", RegexOptions.IgnoreCase))
				versioned.Add(m.Groups[1].Value);
			Result r = Run(sql, null, true);
			foreach (string col in versioned)
			{
				// The row version is a number from the single-row __dbts counter, and the update
				// trigger sets it only when the statement left the column unchanged, so an UPDATE
				// that sets the column keeps its own value, while SQL Server refuses explicit
				// updates of a rowversion column.
				foreach (string when in new string[] { "INSERT", "UPDATE" })
					Run(string.Format("CREATE TRIGGER __{0}_{1}_{2} AFTER {2} ON \"{0}\" {3} BEGIN " +
						"UPDATE __dbts SET v = v + 1; UPDATE \"{0}\" SET \"{1}\" = (SELECT v FROM __dbts) WHERE rowid = NEW.rowid; END",
						table, col, when, when == "UPDATE" ? "WHEN NEW.\"" + col + "\" IS OLD.\"" + col + "\"" : ""), null, true);
			}
			return r;
		}

		private Result Run(string stmt, Dictionary<string, object> parameters, bool raw = false)
		{
			Dictionary<string, string> declared = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string sql = raw ? stmt : Rewrite(stmt, parameters, declared);
			using (SqliteCommand cmd = cn.CreateCommand())
			{
				cmd.CommandText = sql;
				if (parameters != null)
					foreach (KeyValuePair<string, object> p in parameters)
						if (sql.IndexOf(p.Key, StringComparison.OrdinalIgnoreCase) >= 0)
							cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
				try
				{
					using (SqliteDataReader rdr = cmd.ExecuteReader())
					{
						Result r = new Result();
						if (rdr.FieldCount > 0)
						{
							r.Columns = new List<Column>();
							for (int i = 0; i < rdr.FieldCount; i++)
							{
								string name = rdr.GetName(i);
								string decl;
								bool named = declared.TryGetValue(name, out decl) && !name.StartsWith("CAST(");
								Column c = new Column { Name = !named && Regex.IsMatch(name, @"[()|+'\s*]") ? "" : name };
								if (decl == null)
									decl = rdr.GetDataTypeName(i);
								SetType(c, decl);
								r.Columns.Add(c);
							}
							while (rdr.Read())
							{
								object[] row = new object[rdr.FieldCount];
								for (int i = 0; i < row.Length; i++)
									row[i] = rdr.IsDBNull(i) ? null : rdr.GetValue(i);
								r.Rows.Add(row);
							}
							for (int i = 0; i < r.Columns.Count; i++)
								if (r.Columns[i].Type == null)
									InferType(r.Columns[i], r.Rows, i);
						}
						r.RecordsAffected = rdr.RecordsAffected;
						return r;
					}
				}
				catch (SqliteException e)
				{
					string msg = e.Message.Replace("\r\n", " ").Replace("\n", " ");
					// Only four kinds of SQLite message map to SQL Server numbers, and the text
					// stays SQLite's. Any constraint failure reports 2627, including NOT NULL,
					// CHECK and foreign key failures, though SQL Server keeps 2627 for PRIMARY KEY
					// and UNIQUE violations.
					int number = msg.Contains("no such table") ? 208 : msg.Contains("no such column") ? 207
						: msg.Contains("syntax error") ? 102 : msg.Contains("constraint") ? 2627 : 50000;
					throw new SqlError(number, msg);
				}
			}
		}

		private static void SetType(Column c, string decl)
		{
			Match m = Regex.Match(decl ?? "", @"^\s*(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?", RegexOptions.IgnoreCase);
			string t = m.Groups[1].Value.ToLowerInvariant();
			switch (t)
			{
				// Server types collapse here: smallint and tinyint report int, and date,
				// smalldatetime and datetime2 report datetime, unlike the column types SQL Server
				// would send.
				case "int": case "integer": case "smallint": case "tinyint": c.Type = "int"; break;
				case "bigint": c.Type = "bigint"; break;
				case "decimal": case "numeric": case "money":
					c.Type = "decimal";
					c.Precision = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 18;
					c.Scale = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
					break;
				case "varchar": case "nvarchar": case "char": case "nchar":
					c.Type = "varchar";
					c.Length = m.Groups[2].Success && !m.Groups[2].Value.Equals("max", StringComparison.OrdinalIgnoreCase) ? int.Parse(m.Groups[2].Value) : 8000;
					break;
				case "text": case "ntext": c.Type = "text"; break;
				case "datetime": case "date": case "smalldatetime": case "datetime2": c.Type = "datetime"; break;
				case "float": case "real": case "double": c.Type = "float"; break;
				case "bit": c.Type = "bit"; break;
				case "timestamp": case "rowversion": c.Type = "timestamp"; break;
				case "varbinary": case "binary": case "image": case "blob": c.Type = "varbinary"; break;
			}
		}

		/// <summary>An expression without a declared type takes its values' type.</summary>
		private static void InferType(Column c, List<object[]> rows, int i)
		{
			object v = rows.Find(r => r[i] != null)?[i];
			if (v is long || v is int)
			{
				bool fits = rows.TrueForAll(r => r[i] == null || (Convert.ToInt64(r[i]) >= int.MinValue && Convert.ToInt64(r[i]) <= int.MaxValue));
				c.Type = fits ? "int" : "bigint";
			}
			else if (v is double || v is float) c.Type = "float";
			else if (v is decimal) { c.Type = "decimal"; c.Precision = 38; c.Scale = 4; }
			else if (v is DateTime || v is string && rows.TrueForAll(r => r[i] == null || Regex.IsMatch(r[i].ToString(), @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d")))
				c.Type = "datetime";
			else if (v is byte[]) c.Type = "varbinary";
			else if (v is bool) c.Type = "bit";
			else { c.Type = "varchar"; c.Length = 8000; }
		}

		/// <summary>Splits a batch at top-level semicolons and GO lines, outside quotes.</summary>
		public static List<string> Split(string batch)
		{
			// GO is a separator for client tools, not T-SQL; here the server accepts it and splits
			// on it like a semicolon.
			batch = Regex.Replace(batch, @"^\s*GO\s*$", ";", RegexOptions.Multiline | RegexOptions.IgnoreCase);
			List<string> list = new List<string>();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < batch.Length; i++)
			{
				char ch = batch[i];
				if (ch == '\'')
				{
					int end = batch.IndexOf('\'', i + 1);
					while (end >= 0 && end + 1 < batch.Length && batch[end + 1] == '\'')
						end = batch.IndexOf('\'', end + 2);
					if (end < 0) end = batch.Length - 1;
					sb.Append(batch, i, end - i + 1);
					i = end;
				}
				else if (ch == '-' && i + 1 < batch.Length && batch[i + 1] == '-')
				{
					int end = batch.IndexOf('\n', i);
					i = end < 0 ? batch.Length : end;
					sb.Append('\n');
				}
				else if (ch == ';')
				{
					if (sb.ToString().Trim().Length > 0) list.Add(sb.ToString());
					sb.Length = 0;
				}
				else
					sb.Append(ch);
			}
			if (sb.ToString().Trim().Length > 0) list.Add(sb.ToString());
			return list;
		}

		public static string Rewrite(string sql, Dictionary<string, object> parameters)
		{
			return Rewrite(sql, parameters, new Dictionary<string, string>());
		}

		/// <summary>
		/// Rewrites the T-SQL forms the add-in uses into SQLite's. String literals are left as they
		/// are; declared collects the types that CONVERT gives to named select items.
		/// </summary>
		public static string Rewrite(string sql, Dictionary<string, object> parameters, Dictionary<string, string> declared)
		{
			// Hide the string literals so the rewrites below can't touch them.
			List<string> lits = new List<string>();
			string s = Regex.Replace(sql, @"N?'(?:[^']|'')*'", m =>
			{
				lits.Add(m.Value.StartsWith("N") ? m.Value.Substring(1) : m.Value);
				return "\u0001" + (lits.Count - 1) + "\u0002";
			});
			s = Regex.Replace(s, @"\[([^\]]+)\]", "\"$1\"");
			s = Regex.Replace(s, @"\bdbo\s*\.\s*", "", RegexOptions.IgnoreCase);
			// SQLite's datetime gives a text value to the whole second, whereas GETDATE returns a
			// datetime with milliseconds.
			s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
			// IFNULL keeps the replacement's own type, while ISNULL converts it to the type of the
			// first argument.
			s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
			// string + : next to a string literal or a string parameter
			string str = "(?:\u0001\\d+\u0002";
			if (parameters != null)
				foreach (KeyValuePair<string, object> p in parameters)
					if (p.Value is string)
						str += "|" + Regex.Escape(p.Key) + @"\b";
			str += ")";
			// Only a + next to a literal or a string parameter becomes ||; two string columns
			// joined by + stay a numeric addition in SQLite, unlike SQL Server's concatenation.
			s = Regex.Replace(s, @"(?<=" + str + @"\s*)\+|\+(?=\s*" + str + ")", "||");
			// TOP n -> LIMIT n
			Match top = Regex.Match(s, @"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
			if (top.Success)
				s = "SELECT " + s.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
			s = SelectList(s, declared, lits);
			s = ConvertToCast(s);
			s = Regex.Replace(s, "\u0003(\\d+)\u0004", m => { string l = lits[int.Parse(m.Groups[1].Value)]; return l.Substring(1, l.Length - 2).Replace("''", "'"); });
			return Regex.Replace(s, "\u0001(\\d+)\u0002", m => lits[int.Parse(m.Groups[1].Value)]);
		}

		/// <summary>CONVERT(type, expr) becomes CAST(expr AS type).</summary>
		private static string ConvertToCast(string s)
		{
			Match m;
			while ((m = Regex.Match(s, @"\bCONVERT\s*\(\s*(\w+(?:\s*\(\s*\d+(?:\s*,\s*\d+)?\s*\))?)\s*,", RegexOptions.IgnoreCase)).Success)
			{
				int depth = 1, i = m.Index + m.Length, start = i, comma = -1;
				for (; i < s.Length && depth > 0; i++)
				{
					if (s[i] == '(') depth++;
					else if (s[i] == ')') depth--;
					else if (s[i] == ',' && depth == 1 && comma < 0) comma = i;
				}
				string expr = s.Substring(start, (comma >= 0 ? comma : i - 1) - start);
				s = s.Substring(0, m.Index) + "CAST(" + expr + " AS " + m.Groups[1].Value + ")" + s.Substring(i);
			}
			return s;
		}

		/// <summary>'alias' = expr in a select list becomes expr AS "alias"; records CONVERT's types by item name.</summary>
		private static string SelectList(string s, Dictionary<string, string> declared, List<string> lits)
		{
			Match sel = Regex.Match(s, @"^\s*SELECT\s+(?:DISTINCT\s+)?", RegexOptions.IgnoreCase);
			if (!sel.Success)
				return s;
			int depth = 0, i = sel.Length, itemStart = i;
			List<string> items = new List<string>();
			int end = s.Length;
			for (; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '(') depth++;
				else if (c == ')') depth--;
				else if (depth == 0 && c == ',') { items.Add(s.Substring(itemStart, i - itemStart)); itemStart = i + 1; }
				else if (depth == 0 && Regex.IsMatch(s.Substring(i), @"^\bFROM\b", RegexOptions.IgnoreCase) && (i == 0 || !char.IsLetterOrDigit(s[i - 1]) && s[i - 1] != '_'))
				{ end = i; break; }
			}
			items.Add(s.Substring(itemStart, end - itemStart));
			for (int n = 0; n < items.Count; n++)
			{
				string item = items[n];
				Match alias = Regex.Match(item, "^\\s*\u0001(\\d+)\u0002\\s*=\\s*(.*)$", RegexOptions.Singleline);
				if (alias.Success)
				{
					string l = lits[int.Parse(alias.Groups[1].Value)];
					declared[l.Substring(1, l.Length - 2).Replace("''", "'")] = null;
					item = " " + alias.Groups[2].Value.Trim() + " AS \"\u0003" + alias.Groups[1].Value + "\u0004\" ";
				}
				Match conv = Regex.Match(item, @"^\s*CONVERT\s*\(\s*(\w+)[^)]*\)\s*(?:AS\s+)?""?(\w+)""?\s*$", RegexOptions.IgnoreCase);
				if (conv.Success)
					declared[conv.Groups[2].Value] = conv.Groups[1].Value;
				else if ((conv = Regex.Match(item, @"^\s*CONVERT\s*\(\s*(\w+)", RegexOptions.IgnoreCase)).Success)
					declared["CAST(" + Regex.Match(item, @",\s*(.*)\)\s*$", RegexOptions.Singleline).Groups[1].Value.Trim() + " AS " + conv.Groups[1].Value + ")"] = conv.Groups[1].Value;
				items[n] = item;
			}
			return s.Substring(0, sel.Length) + string.Join(",", items.ToArray()) + s.Substring(end);
		}
	}
}
