/*
 * Tracks the imported-documents directory read from the database, as a numeric status with a
 * matching display label. The status starts Uninitialized. ImpDocsDirOk and ImpDocsDir load the
 * directory on first use through InitImpDocsDirFromCurrentDB, which settles on Ok, Null,
 * InvalidPath or ErrorRetrieving. DisplayImpDocsDirStatusMsg shows whatever state is current,
 * without loading it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace PrineVio
{
	public class ImpDocs
	{
		/// <summary>
		/// Each code is paired with the same-named string in DirectoryStatusLabel, and every
		/// assignment sets both fields together.
		/// </summary>
		public class DirectoryStatus
		{
			public const int Uninitialized		= -1;
			public const int Ok								= 0;
			public const int Null							= 1;
			public const int InvalidPath			= 2;
			public const int ErrorRetrieving	= 3;
		}

		public class DirectoryStatusLabel
		{
			public const string Uninitialized		= "Status Unknown";
			public const string Ok							= "Found/Valid";
			public const string Null						= "Not Setup";
			public const string InvalidPath			= "Path Not Valid";
			public const string ErrorRetrieving	= "Status Error";
		}

		private string		_ImpDocsDir;
		private string		_ImpDocsDirStatusLabel;
		private int				_ImpDocsDirStatus;

		public ImpDocs()
		{
			ResetImpDocsDir();
		}

		public void ResetImpDocsDir()
		{
			// Returning to Uninitialized makes the next ImpDocsDirOk or ImpDocsDir call reload
			// from the database.
			_ImpDocsDirStatus	= DirectoryStatus.Uninitialized;
			_ImpDocsDirStatusLabel	= DirectoryStatusLabel.Uninitialized;
			_ImpDocsDir				= null;
		}
		
		public int ImpDocsDirStatus
		{
			get
			{
				return _ImpDocsDirStatus;
			}
		}

		public string ImpDocsDirStatusLabel
		{
			get
			{
				return _ImpDocsDirStatusLabel;
			}
		}

		public Boolean ImpDocsDirOk()
		{
			// Loading happens only while Uninitialized, so a failed status sticks. There is no
			// retry until ResetImpDocsDir or InitImpDocsDirFromCurrentDB is called again.
			if( DirectoryStatus.Uninitialized == _ImpDocsDirStatus )
			{
				InitImpDocsDirFromCurrentDB();
			}
			if( DirectoryStatus.Ok != _ImpDocsDirStatus )
			{
				return false;
			}
			return true;
		}

		public int InitImpDocsDirFromCurrentDB()
		{
			ResetImpDocsDir();
			// A nonzero return counts as a read failure. The checks then run as error, then
			// missing value, then existence, and the first one that fails decides the code.
			if( 0 != SqlData.GetImpDocDir( ref _ImpDocsDir ))
			{
				_ImpDocsDirStatus			= DirectoryStatus.ErrorRetrieving;
				_ImpDocsDirStatusLabel	= DirectoryStatusLabel.ErrorRetrieving;
				return _ImpDocsDirStatus;
			}

			if( null == _ImpDocsDir )
			{
				_ImpDocsDirStatus			= DirectoryStatus.Null;
				_ImpDocsDirStatusLabel	= DirectoryStatusLabel.Null;
				return _ImpDocsDirStatus;
			}

			// Directory.Exists also returns false when the path cannot be accessed, so both
			// missing and unreachable paths become InvalidPath.
			if( Directory.Exists( _ImpDocsDir ))
			{
				_ImpDocsDirStatus			= DirectoryStatus.Ok;
				_ImpDocsDirStatusLabel	= DirectoryStatusLabel.Ok;
			}else{
				_ImpDocsDirStatus			= DirectoryStatus.InvalidPath;
				_ImpDocsDirStatusLabel	= DirectoryStatusLabel.InvalidPath;
			}

			return _ImpDocsDirStatus;
		}

		public string ImpDocsDir
		{
			get
			{
				if( DirectoryStatus.Uninitialized == _ImpDocsDirStatus )
				{
					InitImpDocsDirFromCurrentDB();
				}
				// Every non-Ok status yields null here; callers read ImpDocsDirStatus to learn the
				// reason.
				if( DirectoryStatus.Ok != _ImpDocsDirStatus )
				{
					return null;
				}
				return _ImpDocsDir;
			}
		}

		/// <summary>
		/// This never loads anything, so calling it first reports Uninitialized with "Not
		/// Available". It returns the status code shown.
		/// </summary>
		public int DisplayImpDocsDirStatusMsg()
		{
			StringBuilder		sbMsgStr = new StringBuilder( 512 );
			Boolean					ShowStartupWarning = true;

			sbMsgStr.Append( "Imported Documents Directory Status for Database: " + SqlData.WSParseLoginInfo.DatabaseName + "\n\n\n" );
			// The path can be set even when the status is InvalidPath, so it is printed for
			// diagnosis.
			if( null == _ImpDocsDir )
			{
				sbMsgStr.Append( "Directory:\tNot Available\n" );
			}else{
				sbMsgStr.AppendFormat( "Directory:\t{0}\n", _ImpDocsDir );
			}
			switch( _ImpDocsDirStatus )
			{
				case DirectoryStatus.Uninitialized:
					sbMsgStr.Append( "Status:\t\tInternal Data Not Initialized\n" );
					break;
				case DirectoryStatus.Ok:
					sbMsgStr.Append( "Status:\t\tOk\n" );
					// Only Ok suppresses the restart warning; every other code, including unknown
					// ones, appends it.
					ShowStartupWarning = false;
					break;
				case DirectoryStatus.Null:
					sbMsgStr.Append( "Status:\t\tImported File Directory Not Setup\n" );
					break;
				case DirectoryStatus.InvalidPath:
					sbMsgStr.Append( "Status:\t\tImported File Directory Invalid or Inaccessable\n" );
					break;
				case DirectoryStatus.ErrorRetrieving:
					sbMsgStr.Append( "Status:\t\tError reading Imported File Directory from database\n" );
					break;
				default:
					sbMsgStr.AppendFormat( "Status:\tUnknown Status Code: {0}\n", _ImpDocsDirStatus.ToString() );
					break;
			}
			if( ShowStartupWarning )
			{
				sbMsgStr.Append( "\n\nWARNING:  You MUST CORRECT this WinSearch Installation/Setup\nproblem, AND RESTART OUTLOOK, before any of the WinSearch WSOutlook\nAdd-in functionality will be available!" );
			}

			// The box is modal and blocks until OK is clicked.
			MessageBox.Show( sbMsgStr.ToString(),
											"WinSearch Installation/Setup Problem",
											MessageBoxButtons.OK,
											MessageBoxIcon.Warning );

			return _ImpDocsDirStatus;
		}
	}
}
