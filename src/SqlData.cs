/*
 * Static SQL helpers that look up people, companies and email addresses, read a file-store
 * directory, fill combo boxes and format reader columns as strings, all through SqlHelper with the
 * connection string from WSParseLoginInfo.ToString(). The static constructor creates the shared
 * login info and ImpDocsInfo only when Connect.LibrariesLoaded is true; otherwise they stay null
 * and every query fails inside its try block. Most methods log errors through
 * WSErrLog.ExceptionHandler and return a sentinel, while a few log and rethrow.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// Summary description for SqlData.
	/// </summary>
	public class SqlData
	{
		public static WSOffice.WSLoginInfo		WSParseLoginInfo;

		public static ImpDocs					ImpDocsInfo;

		private SqlData()
		{}

		/// <summary>
		/// Runs once, before the class is first used, so Connect.LibrariesLoaded must already be
		/// true by then.
		/// </summary>
		static SqlData()
		{
			if( Connect.LibrariesLoaded )
			{
				WSParseLoginInfo = new WSOffice.WSLoginInfo();
				ImpDocsInfo = new ImpDocs();
			}
		}

		/// <summary>
		/// Returns how many EMAILADDRESSES rows match, and fills id, cat and fullname only when
		/// exactly one row matches a $PER$ or $CNT$ entity with a positive ID; other types or IDs
		/// give 0, errors give -1, and the outputs are not reset beforehand.
		/// </summary>
		public static int GetIDFromEmailAddress(string emailaddr, ref int id, ref int cat, ref string fullname )
		{
			int count = -1;
			SqlDataReader rdr = null;
			SqlDataReader rdr2 = null;

			try
			{
				// Doubles single quotes so the address can sit inside a SQL string literal, e.g.
				// o'neil becomes o''neil.
				string quotedaddr = emailaddr == null ? null : emailaddr.Replace("'", "''");

				count = WSSqlFuncs.SelectCountFromTable("EMAILADDRESSES", "EMAILADDRESS = '" + quotedaddr + "'", WSParseLoginInfo.ToString());
				
				// Zero or several matches return the count itself, e.g. three rows give 3 with no
				// outputs set.
				if( count <= 0 || count > 1 )
				{
					return count;
				}
				
				string		sql;

				sql = "SELECT ID, ENTITYTYPE FROM EMAILADDRESSES WHERE EMAILADDRESS = '" + quotedaddr + "'";
				// Get id from entityemailaddresses if count is 1 and then fetch
				rdr = SqlHelper.ExecuteReader(WSParseLoginInfo.ToString(), CommandType.Text, sql);
				if( rdr.Read() )
				{
					decimal		decindex;
					string		entitytype;

					id = 0;
					decindex = 0;
					entitytype = string.Empty;
	
					if( !rdr.IsDBNull(0) )
					{
						decindex = rdr.GetDecimal(0);
						// The ID comes back as a decimal; flooring before conversion turns 42.0
						// into 42.
						decindex = decimal.Floor(decindex);
						id = Convert.ToInt32(decindex);	
					}
					if( !rdr.IsDBNull(1) )
					{
						entitytype = rdr.GetString(1);
					}

					if( id <= 0 || (entitytype != "$PER$" && entitytype != "$CNT$") )
					{
						return 0;
					}
			
					string fname = string.Empty;
					string lname = string.Empty;
					sql = "SELECT CATEGORY,FIRSTNAME,LASTNAME FROM " + WSTables.TableName(WSTableID.Person) + " WHERE ID = " + id.ToString();
				
					rdr2 = SqlHelper.ExecuteReader(WSParseLoginInfo.ToString(), CommandType.Text, sql);
					if( rdr2.Read() )
					{
						if( !rdr2.IsDBNull(0) )
						{
							cat = rdr2.GetInt32(0);
						}
						if( !rdr2.IsDBNull(1) )
						{
							fname = rdr2.GetString(1);
						}
						if( !rdr2.IsDBNull(2) )
						{
							lname = rdr2.GetString(2);
							// Builds "Last, First" when both parts exist; a NULL LASTNAME falls
							// back to the first name, but an empty LASTNAME string yields an empty
							// fullname.
							if( lname.Length > 0 && fname.Length > 0 )
							{
								lname = lname + ", " + fname;
							}
							fullname = lname;
						}
						else if( fname.Length > 0 )
						{
							fullname = fname;
						}
					}
					
				}// if( rdr.Read() ) - from emailaddesses
				return count;
			}
			
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				return -1;
			}
			finally
			{
				// Runs on every return path, so both readers are closed even after the early
				// returns.
				if( rdr != null )
				{
					rdr.Close();
					rdr = null;
				}
				if( rdr2 != null )
				{
					rdr2.Close();
					rdr2 = null;
				}
			}
		}

		/// <summary>
		/// Only $PER$ (name built in SQL as LASTNAME, FIRSTNAME) and $COM$ (COMPANY.NAME) are
		/// handled; any other type, an empty name, or an error returns -1, and 0 means fullname was
		/// set.
		/// </summary>
		public static int GetDisplayNameFromID(int id, string enttype, ref string fullname )
		{
			try
			{
				StringBuilder	sql = new StringBuilder(128);

				if( enttype == "$PER$" )
				{
					sql.AppendFormat("SELECT LASTNAME + ', ' + FIRSTNAME FROM " + WSTables.TableName(WSTableID.Person) + " WHERE ID = {0}",id);
				}
				else if( enttype == "$COM$" )
				{
					sql.AppendFormat("SELECT NAME FROM COMPANY WHERE ID = {0}",id);
				}
				else
				{
					return -1;
				}
	
				string		dispname;
			
				dispname = (string)(SqlHelper.ExecuteScalar(WSParseLoginInfo.ToString(), CommandType.Text, sql.ToString() ));
				if( dispname == null || dispname == string.Empty )
				{
					fullname = string.Empty;
					return -1;
				}
				fullname = dispname;
				return 0;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
			}
			return -1;
		}

		/// <summary>
		/// All pbi fields are cleared first, so a missing row returns 0 with a blank pbi; 1 means
		/// the row was found, and errors are logged and rethrown.
		/// </summary>
		public static int GetPersonsBaseInfoFromID(int id, ref PersonsBaseInfo pbi)
		{
			try
			{
				pbi.ID = 0;
				pbi.FullName = null;
				pbi.ComID = 0;
				pbi.ComName = null;
				pbi.CategoryNumeric = 0;
				pbi.CategoryString = null;

				StringBuilder	sql = new StringBuilder(256);

				sql.AppendFormat("SELECT LASTNAME + ', ' + FIRSTNAME, COMID, COMNAME, CATEGORY FROM " + WSTables.TableName(WSTableID.Person) + " WHERE ID = {0}",id);

				using( SqlDataReader rdr = SqlHelper.ExecuteReader(WSParseLoginInfo.ToString(), CommandType.Text, sql.ToString() ) )
				{
					if( rdr.Read() )
					{
						pbi.ID = id;
						if( !rdr.IsDBNull(0) )
						{
							pbi.FullName = rdr.GetString(0);
						}
						if( !rdr.IsDBNull(1) )
						{
							pbi.ComID = Convert.ToInt32(decimal.Floor(rdr.GetDecimal(1)));
						}
						if( !rdr.IsDBNull(2) )
						{
							pbi.ComName = rdr.GetString(2);
						}
						if( !rdr.IsDBNull(3) )
						{
							pbi.CategoryNumeric = rdr.GetInt32(3);
							pbi.CategoryString = WSOffice.WSCategories.ToString(pbi.CategoryNumeric);
						}
					}
					else
					{
						return 0;
					}
				}
			
				return 1;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Returns 0 whether or not a directory is configured; callers tell the two cases apart by
		/// ImpDocDir being null, and -1 signals only an error.
		/// </summary>
		public static int GetImpDocDir(ref string ImpDocDir)
		{
			try
			{
				//Get Import Document Directory
				string		dir;
				string		sql = "SELECT WRNFILESAVEROOT FROM DFLTWRNFILESTORE";

				dir = (string)(SqlHelper.ExecuteScalar(WSParseLoginInfo.ToString(), CommandType.Text, sql));
				if( dir == null || dir == string.Empty )
				{
					ImpDocDir = null;
					return 0;
				}
				ImpDocDir = dir;
				return 0;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				return -1;
			}
		}

		/// <summary>
		/// Appends to whatever the combo already holds, so the returned count includes earlier
		/// items; table and column names go into the SQL unquoted, and the column must read as a
		/// string.
		/// </summary>
		public static int PopLOVComboBox(ComboBox cmb, string tablename, string column)
		{
			try
			{
				if( cmb == null )
				{
					return 0;
				}
				string sql = "SELECT " + column + " FROM " + tablename + " ORDER BY " + column;
				
				using( SqlDataReader rdr = SqlHelper.ExecuteReader( WSParseLoginInfo.ToString(),CommandType.Text, sql) )
				{
					while( rdr.Read() )
					{
						cmb.Items.Add( rdr.GetString(0) );
					}
				}
				return cmb.Items.Count;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				return -1;
			}
		}

		/// <summary>
		/// The where text is inserted as raw SQL and WSROWID is converted to BIGINT in SQL; a
		/// positive value comes back as its decimal string with true, while zero or a negative
		/// value gives null and false.
		/// </summary>
		public static bool GetSingleInstDBWSRID(string connString, string tablename, string where, ref string wsrid)
		{
			try
			{
				string		sql;

				sql = "SELECT CONVERT(BIGINT,WSROWID) FROM " + tablename + " WHERE " + where;
			
				long		decindex;

				decindex = 0;
				decindex = Convert.ToInt64(SqlHelper.ExecuteScalar(connString, CommandType.Text,sql ));
				if( decindex > 0 )
				{
					wsrid = decindex.ToString();
					return true;
				}
				wsrid = null;
				return false;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Both outputs start as null: an out-of-range index leaves both null, a NULL value sets
		/// only the name, and data types not listed below (such as bit or float) leave the value
		/// null. Errors are logged, not rethrown.
		/// </summary>
		public static void GetDBReaderColumnAsString(ref SqlDataReader rdr, int columnindex, ref string columnname, ref string columnvalue)
		{
			try
			{
				columnname = null; 
				columnvalue = null;
				if( columnindex < 0 || columnindex >= rdr.FieldCount )
				{
					return;
				}
				columnname = rdr.GetName(columnindex);
				if( rdr.IsDBNull(columnindex))
				{
					return;
				}
				
				string			datetypename;
				datetypename = rdr.GetDataTypeName(columnindex);
				switch( datetypename )
				{
					case "text" :  columnvalue = rdr.GetString(columnindex);
						break;
					case "nvarchar" :
					case "nchar" :
					case "varchar" :  columnvalue = rdr.GetString(columnindex);
						break;
					case "datetime" : DateTime	dt;
						dt = rdr.GetDateTime(columnindex);
						columnvalue = dt.ToShortDateString();
						break;
					case "decimal" : decimal	decval;
						decval = 0;
						decval = rdr.GetDecimal(columnindex);
						decval = decimal.Floor( decval );
						// Fractions are dropped, e.g. 12.9 becomes "12"; a value beyond Int32
						// range throws, is logged, and leaves the value null.
						columnvalue = Convert.ToInt32(decval).ToString();	
						break;
					case "int" :	columnvalue = rdr.GetInt32(columnindex).ToString();	
						break;
					case "bigint" :	columnvalue = rdr.GetInt64(columnindex).ToString();	
						break;
				}
			   
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}

		public static int BuildSqlUpdateColumnClause(string ColumnNames, ref string ColumnClause)
		{
			try
			{
				ColumnClause = null;
				StringBuilder sb = new StringBuilder(2048);
				string delim = ", ";
				char[]	delim2 = delim.ToCharArray();
				string[] inpnamearr = ColumnNames.Split(delim2, StringSplitOptions.RemoveEmptyEntries);

				// Compose a list of all valid column names:
				foreach (string s in inpnamearr)
				{
					switch( s )
					{
						// Do not update ID, WSID or any Ws fields other than real ones
						case "ID" :
						case "WSRID" :
						case "WSROWID" :
						case "REPLICID" :
							// The continue moves on to the next name in the foreach, not just out
							// of the switch.
							continue; 
					}
		
					if (sb.Length > 0)
						sb.AppendFormat( @"," );
					sb.AppendFormat( @"{0}=@{0}", s);
				}
				ColumnClause = sb.ToString();
				return ColumnClause.Length;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				return 0;
			}
		}

		/// <summary>
		/// Finds the first column whose name matches exactly (case-sensitive) and formats it with
		/// GetDBReaderColumnAsString; returns null if the column is absent, NULL or of an
		/// unsupported type.
		/// </summary>
		public static string GetValue(ref SqlDataReader rdr, string columnname )
		{
			try
			{
				for( int i = 0; i < rdr.FieldCount; ++i)
				{
					if( rdr.GetName(i) == columnname )
					{
						string value = null;
						string name = columnname;
						GetDBReaderColumnAsString(ref rdr, i, ref name, ref value );
						return value;
					}
				}
				return null;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				throw ex;
			}
		}
		public static int GetIndex(ref SqlDataReader rdr, string columnname )
		{
			try
			{
				for( int i = 0; i < rdr.FieldCount; ++i)
				{
					if( rdr.GetName(i) == columnname )
					{
						return i;
					}
				}
				return -1;
			}
			catch( Exception ex )
			{
				WSErrLog.ExceptionHandler(ex);
				throw ex;
			}
		}
	}
}
