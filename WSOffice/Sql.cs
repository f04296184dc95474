using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace WSOffice
{
	/// <summary>Runs one command on a connection of its own.</summary>
	public class SqlHelper
	{
		/// <summary>The reader closes its connection when it is closed.</summary>
		public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText)
		{
			SqlConnection cn = new SqlConnection(connectionString);
			try
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand(commandText, cn) { CommandType = commandType };
				return cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				cn.Close();
				throw;
			}
		}

		public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText)
		{
			using (SqlConnection cn = new SqlConnection(connectionString))
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand(commandText, cn) { CommandType = commandType };
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>Runs sql with the parameters @P0, @P1, ... taken in order from args; the number of rows it changed.</summary>
		public static int ExecuteNonQuery(string connectionString, string sql, params object[] args)
		{
			using (SqlConnection cn = new SqlConnection(connectionString))
			{
				cn.Open();
				return Command(cn, sql, args).ExecuteNonQuery();
			}
		}

		public static object ExecuteScalar(string connectionString, string sql, params object[] args)
		{
			using (SqlConnection cn = new SqlConnection(connectionString))
			{
				cn.Open();
				return Command(cn, sql, args).ExecuteScalar();
			}
		}

		/// <summary>The reader closes its connection when it is closed.</summary>
		public static SqlDataReader ExecuteReader(string connectionString, string sql, params object[] args)
		{
			SqlConnection cn = new SqlConnection(connectionString);
			try
			{
				cn.Open();
				return Command(cn, sql, args).ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				cn.Close();
				throw;
			}
		}

		private static SqlCommand Command(SqlConnection cn, string sql, object[] args)
		{
			SqlCommand cmd = new SqlCommand(sql, cn);
			for (int i = 0; i < args.Length; i++)
				cmd.Parameters.AddWithValue("@P" + i.ToString(), args[i] ?? DBNull.Value);
			return cmd;
		}
	}

	public class WSSqlFuncs
	{
		public static void OpenNamedSqlServerConnection(ref SqlConnection cn, string connectionString)
		{
			cn = new SqlConnection(connectionString);
			cn.Open();
		}

		public static void CloseNamedSqlServerConnection(ref SqlConnection cn)
		{
			if (cn != null)
				cn.Close();
			cn = null;
		}

		public static void CloseNamedSqlDataReader(ref SqlDataReader rdr)
		{
			if (rdr != null && !rdr.IsClosed)
				rdr.Close();
			rdr = null;
		}

		public static void CancelNamedSqlCommand(ref SqlCommand cmd)
		{
			if (cmd != null)
				cmd.Cancel();
			cmd = null;
		}

		/// <summary>The number of rows of table that meet where (a condition without the word WHERE).</summary>
		public static int SelectCountFromTable(string table, string where, string connectionString)
		{
			string sql = "SELECT COUNT(*) FROM " + table + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where);
			return Convert.ToInt32(SqlHelper.ExecuteScalar(connectionString, CommandType.Text, sql));
		}

		/// <summary>The next id from the database's counter of that name ("ID", "REPLIC_ID").</summary>
		public static int GetNewDBEntityID(string connectionString, string counter)
		{
			using (SqlConnection cn = new SqlConnection(connectionString))
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand("UPDATE IDCOUNTER SET LASTID = LASTID + 1 WHERE NAME = @Name", cn);
				cmd.Parameters.AddWithValue("@Name", counter);
				cmd.ExecuteNonQuery();
				cmd.CommandText = "SELECT LASTID FROM IDCOUNTER WHERE NAME = @Name";
				return Convert.ToInt32(cmd.ExecuteScalar());
			}
		}

		/// <summary>Splits "A,B, C" into its column names.</summary>
		public static void SplitSqlColumnNames(string columns, ref string[] names)
		{
			names = columns.Split(',');
			for (int i = 0; i < names.Length; i++)
				names[i] = names[i].Trim();
		}

		/// <summary>Adds "column=@column" to the SET list in sb and the value as the command's parameter @column.</summary>
		public static void AppendParamToSqlUpdateCommand(ref SqlCommand cmd, ref StringBuilder sb, string column, object value)
		{
			if (sb.Length > 0)
				sb.Append(",");
			sb.Append(column).Append("=@").Append(column);
			cmd.Parameters.AddWithValue("@" + column, value ?? DBNull.Value);
		}
	}

	/// <summary>The main program's settings, read and saved in its SETTINGS table for the session's login.</summary>
	public class WSSettings
	{
		public static string GetStringValue(string name)
		{
			using (SqlConnection cn = new SqlConnection(WSLoginInfo.SessionConnectionString))
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand("SELECT SETTINGVALUE FROM SETTINGS WHERE SETTINGNAME = @Name", cn);
				cmd.Parameters.AddWithValue("@Name", name);
				object v = cmd.ExecuteScalar();
				return v == null || v is DBNull ? "" : v.ToString();
			}
		}

		/// <summary>Y, Yes, True or a number other than 0 is true.</summary>
		public static bool GetBooleanValue(string name)
		{
			string v = GetStringValue(name).Trim().ToUpperInvariant();
			int n;
			return v == "Y" || v == "YES" || v == "TRUE" || (int.TryParse(v, out n) && n != 0);
		}

		public static int GetIntegerValue(string name)
		{
			int n;
			return int.TryParse(GetStringValue(name).Trim(), out n) ? n : 0;
		}

		public static void SaveValue(string name, string value)
		{
			using (SqlConnection cn = new SqlConnection(WSLoginInfo.SessionConnectionString))
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand("UPDATE SETTINGS SET SETTINGVALUE = @Value WHERE SETTINGNAME = @Name", cn);
				cmd.Parameters.AddWithValue("@Name", name);
				cmd.Parameters.AddWithValue("@Value", value ?? "");
				if (cmd.ExecuteNonQuery() == 0)
				{
					cmd.CommandText = "INSERT INTO SETTINGS (SETTINGNAME, SETTINGVALUE) VALUES (@Name, @Value)";
					cmd.ExecuteNonQuery();
				}
			}
		}
	}

	/// <summary>Lists of values of the main program's database.</summary>
	public class lov
	{
		public static LovList ActCodes = new LovList("ACTCODES", "VAL");
	}

	public class LovList
	{
		private string table, column;
		internal LovList(string table, string column) { this.table = table; this.column = column; }

		/// <summary>The value's position in the list, -1 when it isn't there.</summary>
		public int this[string value]
		{
			get
			{
				using (SqlDataReader rdr = SqlHelper.ExecuteReader(WSLoginInfo.SessionConnectionString, CommandType.Text,
					"SELECT " + column + " FROM " + table + " ORDER BY " + column))
				{
					for (int i = 0; rdr.Read(); i++)
						if (!rdr.IsDBNull(0) && string.Equals(rdr.GetString(0), value, StringComparison.OrdinalIgnoreCase))
							return i;
				}
				return -1;
			}
		}
	}
}
