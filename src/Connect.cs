/*
 * Connects the add-in to Outlook. OnConnection stores the application, MAPI namespace and
 * Outlook's major version in static fields that the other classes read. It then builds the menu,
 * ensures the disposition folders exist and hooks the mail, send and reminder events.
 * OnStartupComplete then checks that WSOffice loads, optionally logs in, loads the activity codes
 * and flags new messages. Both shutdown callbacks share OnShutdown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// The add-in as Outlook loads it: keeps the objects the other classes share, builds the menu
	/// and toolbar, hooks Outlook's events and runs the start-up login and new-message check.
	/// </summary>
	public class Connect : IDTExtensibility2
	{
		public static Outlook.Application applicationObject;
		public static Outlook.NameSpace nsMAPINameSpace;
		public static Redemption.MAPIUtils MAPIFuncs;
		public static int OutlookVersion;
		/// <summary>
		/// Null until LoadAAKActCodes runs, which start-up does only after a successful login.
		/// </summary>
		public static string AAKActCodeEmailRcvd = null;
		public static string AAKActCodeEmailSent = null;
		public static string PrineVioVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

		/// <summary>
		/// Kept in a static field only on Outlook before 11, so the Inbox Items object carrying the
		/// ItemAdd hook stays referenced.
		/// </summary>
		private static Outlook.Items inboxItems;
		private EventListener eventListener;

		public Connect()
		{
		}

		/// <summary>True once the WSOffice library has loaded.</summary>
		public static bool LibrariesLoaded
		{
			get
			{
				try
				{
					return LoadWSOfficeLibrary();
				}
				catch (FileNotFoundException)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// WSOffice is touched only inside this non-inlined method, so a missing assembly fails
		/// when this method is compiled at its first call. That throws FileNotFoundException into
		/// the getter's catch rather than failing the getter itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool LoadWSOfficeLibrary()
		{
			return typeof(WSOffice.WSLoginInfo).Assembly != null;
		}

		public static void ShowVersionWarningMsg()
		{
			MessageBox.Show("This version of Outlook (" + OutlookVersion.ToString() + ") is older than Outlook 2003.\n\n" +
				"Some WinSearch functions are not available with it.", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void LoadWSOutlookLibrariesFailureMsg()
		{
			MessageBox.Show("The WinSearch libraries (WSOffice) could not be loaded.\n\n" +
				"Please reinstall the WinSearch Outlook Add-In.", "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			try
			{
				applicationObject = (Outlook.Application)application;
				nsMAPINameSpace = applicationObject.GetNamespace("MAPI");
				MAPIFuncs = new Redemption.MAPIUtils();
				OutlookVersion = Convert.ToInt32(applicationObject.Version.Split('.')[0]);
				// Registry data is read before the menu and before RegisterMonitoredFolderEvents,
				// which takes its folders from RegData.
				RegData.InitRegistryData();
				OfficeUI.CreateToolbarAndMenu();
				OfficeUI.CheckCreateDispositionFolders();

				// NewMailEx exists from Outlook 2003 (11) on; older versions watch the Inbox.
				if (OutlookVersion >= 11)
					applicationObject.NewMailEx += new Outlook.ApplicationEvents_11_NewMailExEventHandler(Actions.OnNewMailExEvent);
				else
				{
					inboxItems = nsMAPINameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items;
					inboxItems.ItemAdd += new Outlook.ItemsEvents_ItemAddEventHandler(Actions.OnInboxItemAdd);
				}
				applicationObject.ItemSend += new Outlook.ApplicationEvents_11_ItemSendEventHandler(Actions.OnItemSendEvent);
				applicationObject.Reminders.BeforeReminderShow += new Outlook.ReminderCollectionEvents_BeforeReminderShowEventHandler(Actions.OnBeforeReminderShowEvent);
				OfficeUI.RegisterMonitoredFolderEvents();
				eventListener = new EventListener(applicationObject, new EventListener.Shutdown(OnShutdown));
			}
			catch (Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}

		public void OnStartupComplete(ref Array custom)
		{
			try
			{
				// If WSOffice does not load, the login, the activity codes and the new-message
				// check are all skipped.
				if (!LibrariesLoaded)
				{
					LoadWSOutlookLibrariesFailureMsg();
					return;
				}
				if (RegData.OnStartUpDoLogin)
				{
					// A login already held by the WSSec library is tried first; the user is asked
					// only when that fails and the registry allows it.
					bool bLoggedIn = SqlData.WSParseLoginInfo.InitializeFromWSSecDLL();
					if (!bLoggedIn && RegData.OnStartUpAskForLogin)
						bLoggedIn = SqlData.WSParseLoginInfo.GetOrPerformWSLogin(true);
					if (bLoggedIn)
						LoadAAKActCodes();
					if (bLoggedIn && RegData.OnLoginRunWSMain)
						Actions.RunWSMainFromLastLocation(false);
				}
				// Runs whether or not a login was attempted or succeeded.
				Actions.CheckFlagNewMsgsOnStartUpUsingMAPITable();
			}
			catch (Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}

		/// <summary>The received- and sent-mail activity codes of the logged-in database ("" when off).</summary>
		public static void LoadAAKActCodes()
		{
			AAKActCodeEmailRcvd = WSActFuncs.GetEnabledAAKActivityCode((int)WSActTypes.CodeIndices.RECVDEMAIL, SqlData.WSParseLoginInfo.ToString());
			AAKActCodeEmailSent = WSActFuncs.GetEnabledAAKActivityCode((int)WSActTypes.CodeIndices.SENTEMAIL, SqlData.WSParseLoginInfo.ToString());
		}

		public void OnAddInsUpdate(ref Array custom)
		{
		}

		public void OnBeginShutdown(ref Array custom)
		{
			OnShutdown();
		}

		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
			OnShutdown();
		}

		/// <summary>
		/// Saves the settings and lets go of Outlook. The first shutdown also stores the cutoff of
		/// the next start-up's new-message check.
		/// </summary>
		private void OnShutdown()
		{
			try
			{
				if (applicationObject == null)
					return;
				// MinValue means no cutoff has been stored; only then is the current UTC time
				// written, so later shutdowns keep the stored value.
				if (RegData.LastInboxStartupProcessingUTC == DateTime.MinValue)
					RegData.LastInboxStartupProcessingUTC = DateTime.Now.ToUniversalTime();
				RegData.SaveRegistryData();
				// Clearing the references lets Outlook's objects be collected and makes a second
				// OnShutdown return at the null check.
				inboxItems = null;
				nsMAPINameSpace = null;
				applicationObject = null;
				eventListener = null;
			}
			catch (Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}
	}
}
