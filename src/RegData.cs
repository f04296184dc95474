/*
 * Keeps the add-in's settings in static fields and moves them to and from values under one
 * current-user registry key, which also holds a MonitoredFolders subkey with one child key per
 * folder-defaults record. InitRegistryData reads each value into its field and keeps the field's
 * current value when the registry lacks that name. It then rebuilds the folder array from the
 * child keys. SaveRegistryData writes the fields, deletes the MonitoredFolders subtree and
 * rewrites it from StandardDataDefaults and the array. FolderDataDefaults holds one folder's
 * values, turns its path into a subkey name and fills an AddPersonsOptions struct from them.
 * Registry errors go to WSOffice.WSErrLog.ExceptionHandler and are not rethrown, except in the
 * LastInboxStartupProcessingUTC getter.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace PrineVio
{
    /// <summary>
    /// Every member is static and the constructor is private, so these fields are process-wide
    /// settings shared by every caller rather than per-instance state.
    /// </summary>
    public class RegData
    {
        #region PrineVio Registry Keys

        /// <summary>
        /// Relative to HKEY_CURRENT_USER, so each Windows user gets separate settings; every
        /// top-level value is read from and written to this key.
        /// </summary>
        private static string _sPrineVioBaseSubKeyPath = @"Software\Fabrikam Labs\WinSearch\PrineVio";
        /// <summary>
        /// Joined to the base path with a backslash to form the full MonitoredFolders path used by
        /// both the save and the load of folder records.
        /// </summary>
        private static string _sMonitoredFoldersSubKey = "MonitoredFolders";

        /// <summary>
        /// These strings, not the field names, are the registry value names. Save and init must use
        /// the same string for a field, or init finds no value and keeps the field's default.
        /// </summary>
        private static string _sDisposeProcessed = "DisposeProcessed";
        private static string _sDisposeSkippedDup = "DisposeSkippedDup";
        private static string _sDisposeSkippedNoResume = "DisposeSkippedNoResume";
        private static string _sDisposeSkippedProblem = "DisposeSkippedProblem";
        private static string _sDisposeAddExisting = "DisposeAddExisting";
        private static string _sFlagEmailFoundInDB = "FlagEmailFoundInDB";
        private static string _SyncOnlyLinkedContacts = "SyncOnlyLinkedContacts";
        
        private static string _sContactFlagColor = "ContactFlagColor";
        private static string _sApplicantFlagColor = "ApplicantFlagColor";
        private static string _sMultipleFlagColor = "MultipleFlagColor";
        private static string _sAfterProcessingFlagColor = "AfterProcessingFlagColor";
        private static string _sDisplayPersonsForm = "DisplayPersonsForm";
        private static string _sDuplicateActionAuto = "DuplicateActionAuto";
        private static string _sDuplicateActionManual = "DuplicateActionManual";

        private static string _ImportLookupCategory = "ImportLookupCategory";
        private static string _ImportLookupStatus = "ImportLookupStatus";
        private static string _ImportLookupStaffRep = "ImportLookupStaffRep";
        private static string _ImportSavedListsAllLists = "ImportSavedListsAllLists";
        private static string _ImportSavedListsAllPublic = "ImportSavedListsAllPublic";

        private static string _SyncActionAppts = "SyncActionAppts";
        private static string _SyncActionContacts = "SyncActionContacts";

        private static string _ConflictActionAppts = "ConflcitActionAppts";
        private static string _ConflictActionContacts = "ConflictActionContacts";

        private static string _OnLoginRunWSMain = "OnLoginRunWSMain";
        private static string _OnStartUpAskForLogin = "OnStartUpAskForLogin";
        private static string _OnStartUpDoLogin = "OnStartUpDoLogin";
        /// <summary>
        /// Written only through the LastInboxStartupProcessingUTC setter, which saves at once;
        /// SaveRegistryData does not include it.
        /// </summary>
        private static string _LastInboxStartupProcessingUTC = "LastInboxStartupProcessingUTC";

        private static string _PrimaryDatabase = "PrimaryDatabase";
        private static string _PrimaryDatabaseEnforce = "PrimaryDatabaseEnforce";
        
        #endregion PrineVio Registry Keys      

        #region MonitoredFolders DataDefaults

        // MonitoredFolders Key Folder Data Defaults
        public const int MFMax = 32;
        /// <summary>
        /// Holds up to MFMax folder records. GetMonitoredFoldersRegistryEntries clears it and fills
        /// it from index 0 in subkey order, and the save skips null slots, so gaps are allowed.
        /// </summary>
        public static FolderDataDefaults[] WSFolderDataDefaults = new FolderDataDefaults[MFMax];
        public static string StandardDataDefaultsLabel = "StandardDataDefaults";
        /// <summary>
        /// This record's FolderPath is the label itself. Loading uses that to tell it apart from
        /// real folders, whose paths never equal the label.
        /// </summary>
        public static FolderDataDefaults StandardDataDefaults = new FolderDataDefaults(StandardDataDefaultsLabel);

        #endregion MonitoredFolders DataDefaults
        
        #region Public Data

        // Current Folder Radio Button Data
        public static bool CheckPreviousEmailAction  = false;

        /// <summary>
        /// These initial values are the defaults: InitRegistryData passes each field's current
        /// value as the fallback, so they stand whenever the registry has no value of that name.
        /// </summary>
        public static int DisposeProcessed           = 0;
        public static int DisposeSkippedDup          = 0;
        public static int DisposeSkippedNoResume     = 0;
        public static int DisposeSkippedProblem      = 0;
        public static int DisposeAddExisting         = 0;

        public static bool FlagEmailFoundInDB        = true;
        public static bool SyncOnlyLinkedContacts    = false;
        
        public static string ContactFlagColor        = "Blue";
        public static string ApplicantFlagColor      = "Red";
        public static string MultipleFlagColor       = "Yellow";
        public static string AfterProcessingFlagColor = "Green";
        public static string DisplayPersonsForm      = "Prompt";
        /// <summary>
        /// Passed as dupaction, "Never" and "Always" are the only two strings InitPersonsOptions
        /// maps to fixed duplicate actions; any other string uses the dialog code.
        /// </summary>
        public static string DuplicateActionAuto     = "Never";
        public static string DuplicateActionManual   = "Prompt";
        
        public static string ImportLookupCategory    = WSLabels.AnyCategory;
        public static string ImportLookupStatus      = WSLabels.AnyStatus;
        public static string ImportLookupStaffRep    = WSLabels.AnyStaffRep;
		public static bool ImportSavedListsAllLists  = false;
		public static bool ImportSavedListsAllPublic = true;

        /// <summary>
        /// Stored as a registry DWORD because SetValue receives a boxed int; GetValue then returns
        /// an int, which Convert.ToInt32 accepts unchanged.
        /// </summary>
        public static int SyncActionAppts            = WSSyncActions.Synchronize;
        public static int SyncActionContacts         = WSSyncActions.Synchronize;

        public static int ConflictActionAppts        = WSSyncConflicts.OverwriteDatabase;
        public static int ConflictActionContacts     = WSSyncConflicts.OverwriteDatabase;

        // OnStateChange Options
        public static bool OnLoginRunWSMain          = true;
        public static bool OnStartUpAskForLogin      = true;
        public static bool OnStartUpDoLogin          = true;

        // Show Break Links Progress Bars
        public static bool ShowBreakLinksPBs         = false;

        // PrineVioOptions Form remembering the last tab used.
        public static int FormOptionsLastTab         = 0;

        /// <summary>
        /// Empty until loaded. Saved as a string value like the other text settings.
        /// </summary>
        public static string PrimaryDatabase         = String.Empty;
       	public static bool   PrimaryDatabaseEnforce  = true;
        #endregion Public Data

        /// <summary>
        /// Stays DateTime.MinValue until InitRegistryData finds a stored value or the property
        /// setter assigns one.
        /// </summary>
        private static DateTime lastinboxstartupprocessingutc = DateTime.MinValue;

        private RegData() {}

        // Save all registry entries
        public static void SaveRegistryData()
        {
            // Only nulled in finally; the key is closed inside the if once all values are written.
            RegistryKey regkey = null;
            try
            {
                regkey = OpenOrCreateSubKey(_sPrineVioBaseSubKeyPath);
                if (regkey != null)
                {
                    // SaveRegistryEntry handles its own exceptions, so one value that fails to
                    // write does not stop the ones after it.
                    SaveRegistryEntry(regkey, _sDisposeProcessed, DisposeProcessed);
                    SaveRegistryEntry(regkey, _sDisposeSkippedDup, DisposeSkippedDup);
                    SaveRegistryEntry(regkey, _sDisposeSkippedNoResume, DisposeSkippedNoResume);
                    SaveRegistryEntry(regkey, _sDisposeSkippedProblem, DisposeSkippedProblem);
                    SaveRegistryEntry(regkey, _sDisposeAddExisting, DisposeAddExisting);

                    // A bool is not an int, so SetValue stores its ToString text, "True" or
                    // "False", as a string value; InitRegistryData parses that text back with
                    // Convert.ToBoolean.
                    SaveRegistryEntry(regkey, _sFlagEmailFoundInDB, FlagEmailFoundInDB);
                    SaveRegistryEntry(regkey, _SyncOnlyLinkedContacts, SyncOnlyLinkedContacts);

                    SaveRegistryEntry(regkey, _sContactFlagColor, ContactFlagColor);
                    SaveRegistryEntry(regkey, _sApplicantFlagColor, ApplicantFlagColor);
                    SaveRegistryEntry(regkey, _sMultipleFlagColor, MultipleFlagColor);
                    SaveRegistryEntry(regkey, _sAfterProcessingFlagColor, AfterProcessingFlagColor);
                    
                    SaveRegistryEntry(regkey, _sDisplayPersonsForm, DisplayPersonsForm);
                    SaveRegistryEntry(regkey, _sDuplicateActionAuto, DuplicateActionAuto);
                    SaveRegistryEntry(regkey, _sDuplicateActionManual, DuplicateActionManual);
                    SaveRegistryEntry(regkey, _ImportLookupCategory, ImportLookupCategory);
                    SaveRegistryEntry(regkey, _ImportLookupStatus, ImportLookupStatus);
                    SaveRegistryEntry(regkey, _ImportLookupStaffRep, ImportLookupStaffRep);

                    SaveRegistryEntry(regkey, _ImportSavedListsAllLists, ImportSavedListsAllLists);
                    SaveRegistryEntry(regkey, _ImportSavedListsAllPublic, ImportSavedListsAllPublic);

                    SaveRegistryEntry(regkey, _SyncActionAppts, SyncActionAppts);
                    SaveRegistryEntry(regkey, _SyncActionContacts, SyncActionContacts);

                    SaveRegistryEntry(regkey, _ConflictActionAppts, ConflictActionAppts);
                    SaveRegistryEntry(regkey, _ConflictActionContacts, ConflictActionContacts);
                    
                    SaveRegistryEntry(regkey, _OnLoginRunWSMain, OnLoginRunWSMain);
                    SaveRegistryEntry(regkey, _OnStartUpAskForLogin, OnStartUpAskForLogin);
                    SaveRegistryEntry(regkey, _OnStartUpDoLogin, OnStartUpDoLogin);

                    SaveRegistryEntry(regkey, _PrimaryDatabase, PrimaryDatabase);

                    // Closed before the folder save, which opens its own keys by path and deletes
                    // a subtree under this key.
                    regkey.Close();
                }
                // Called even when the base key could not be opened; that method reopens the base
                // key itself and returns at once if the key is absent.
                SaveMonitoredFoldersRegistryEntries(_sPrineVioBaseSubKeyPath, _sMonitoredFoldersSubKey);
            }
            catch(Exception ex) 
            { 
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
            finally { regkey = null; }
        }


        public static void InitRegistryData()
        {
            RegistryKey regkey = null;

            try
            {
                regkey = OpenOrCreateSubKey(_sPrineVioBaseSubKeyPath);
                if (regkey != null)
                {
                    // GetRegistryEntry returns either the stored object or the passed fallback, so
                    // Convert.ToInt32 sees an int either way. For example, with no
                    // DisposeProcessed value present the fallback 0 comes back and the field stays
                    // 0.
                    DisposeProcessed      = Convert.ToInt32(GetRegistryEntry(regkey, _sDisposeProcessed, DisposeProcessed));
                    DisposeSkippedDup     = Convert.ToInt32(GetRegistryEntry(regkey, _sDisposeSkippedDup, DisposeSkippedDup));
                    DisposeSkippedNoResume = Convert.ToInt32(GetRegistryEntry(regkey, _sDisposeSkippedNoResume, DisposeSkippedNoResume));
                    DisposeSkippedProblem = Convert.ToInt32(GetRegistryEntry(regkey, _sDisposeSkippedProblem, DisposeSkippedProblem));
                    DisposeAddExisting    = Convert.ToInt32(GetRegistryEntry(regkey, _sDisposeAddExisting, DisposeAddExisting));

                    // Parses the "True"/"False" text written by the save. Any other text throws
                    // FormatException, which jumps to the catch. The later fields then keep their
                    // prior values and the folder load is skipped.
                    FlagEmailFoundInDB        = Convert.ToBoolean(GetRegistryEntry(regkey, _sFlagEmailFoundInDB, FlagEmailFoundInDB));
                    SyncOnlyLinkedContacts    = Convert.ToBoolean(GetRegistryEntry(regkey, _SyncOnlyLinkedContacts, SyncOnlyLinkedContacts));
                    ContactFlagColor      = Convert.ToString(GetRegistryEntry(regkey, _sContactFlagColor, ContactFlagColor));
                    ApplicantFlagColor    = Convert.ToString(GetRegistryEntry(regkey, _sApplicantFlagColor, ApplicantFlagColor));
                    MultipleFlagColor     = Convert.ToString(GetRegistryEntry(regkey, _sMultipleFlagColor, MultipleFlagColor));
                    AfterProcessingFlagColor = Convert.ToString(GetRegistryEntry(regkey, _sAfterProcessingFlagColor, AfterProcessingFlagColor));
                    DisplayPersonsForm    = Convert.ToString(GetRegistryEntry(regkey, _sDisplayPersonsForm, DisplayPersonsForm));
                    DuplicateActionAuto   = Convert.ToString(GetRegistryEntry(regkey, _sDuplicateActionAuto, DuplicateActionAuto));
                    DuplicateActionManual = Convert.ToString(GetRegistryEntry(regkey, _sDuplicateActionManual, DuplicateActionManual));
                    ImportLookupCategory  = Convert.ToString(GetRegistryEntry(regkey, _ImportLookupCategory, ImportLookupCategory));
                    ImportLookupStatus    = Convert.ToString(GetRegistryEntry(regkey, _ImportLookupStatus, ImportLookupStatus));
                    ImportLookupStaffRep  = Convert.ToString(GetRegistryEntry(regkey, _ImportLookupStaffRep, ImportLookupStaffRep));
                    ImportSavedListsAllLists = Convert.ToBoolean(GetRegistryEntry(regkey, _ImportSavedListsAllLists, ImportSavedListsAllLists));
                    ImportSavedListsAllPublic = Convert.ToBoolean(GetRegistryEntry(regkey, _ImportSavedListsAllPublic, ImportSavedListsAllPublic));

                    SyncActionAppts    = Convert.ToInt32(GetRegistryEntry(regkey, _SyncActionAppts, SyncActionAppts));
                    SyncActionContacts = Convert.ToInt32(GetRegistryEntry(regkey, _SyncActionContacts, SyncActionContacts));

                    ConflictActionAppts    = Convert.ToInt32(GetRegistryEntry(regkey, _ConflictActionAppts, ConflictActionAppts));
                    ConflictActionContacts = Convert.ToInt32(GetRegistryEntry(regkey, _ConflictActionContacts, ConflictActionContacts));

                    ImportSavedListsAllPublic = Convert.ToBoolean(GetRegistryEntry(regkey, _ImportSavedListsAllPublic, ImportSavedListsAllPublic));

                    OnLoginRunWSMain      = Convert.ToBoolean(GetRegistryEntry(regkey, _OnLoginRunWSMain, OnLoginRunWSMain));
                    OnStartUpAskForLogin  = Convert.ToBoolean(GetRegistryEntry(regkey, _OnStartUpAskForLogin, OnStartUpAskForLogin));
                    OnStartUpDoLogin      = Convert.ToBoolean(GetRegistryEntry(regkey, _OnStartUpDoLogin, OnStartUpDoLogin));

                    // The save stores the DateTime as text from its ToString, and
                    // Convert.ToDateTime parses that text with the current culture. With no stored
                    // value, MinValue is passed through and kept.
                    lastinboxstartupprocessingutc = Convert.ToDateTime(GetRegistryEntry(regkey, _LastInboxStartupProcessingUTC, lastinboxstartupprocessingutc));

                    PrimaryDatabase        = Convert.ToString(GetRegistryEntry(regkey, _PrimaryDatabase, PrimaryDatabase));

                    PrimaryDatabaseEnforce = Convert.ToBoolean(GetRegistryEntry(regkey, _PrimaryDatabaseEnforce, PrimaryDatabaseEnforce));

                    regkey.Close();
                }
                // Runs after the base key is closed; folder records are read through their own
                // read-only keys by full path.
                GetMonitoredFoldersRegistryEntries(_sPrineVioBaseSubKeyPath, _sMonitoredFoldersSubKey);
            }
            catch(Exception ex) 
            { 
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
        }


        // Save the 3 On*Startup options in the PrineVioBaseSubKey.
        public static void SaveStartupRegistryData()
        {
            // Writes only the three startup options, so every other value keeps whatever was last
            // saved.
            RegistryKey regkey = null;
            try
            {
                regkey = OpenOrCreateSubKey(_sPrineVioBaseSubKeyPath);
                if (regkey != null)
                {
                    SaveRegistryEntry(regkey, _OnLoginRunWSMain, OnLoginRunWSMain);
                    SaveRegistryEntry(regkey, _OnStartUpAskForLogin, OnStartUpAskForLogin);
                    SaveRegistryEntry(regkey, _OnStartUpDoLogin, OnStartUpDoLogin);
                    regkey.Close();
                }
            }
            catch(Exception ex) 
            { 
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
            finally { regkey = null; }
        }


        // Get the subkey container, creating it if it doesn't yet exist.
        private static RegistryKey OpenOrCreateSubKey(string path)
        {
            RegistryKey regkey = null;
            try
            {
                // Opened writable because every caller either sets values or deletes subkeys
                // through the returned key.
                regkey = Registry.CurrentUser.OpenSubKey(path, true);
                if(regkey == null)
                {
                    // CreateSubKey creates any missing parent keys along the path, so a first run
                    // with no base key still succeeds.
                    regkey = Registry.CurrentUser.CreateSubKey(path);
                    if(regkey == null)
                        return null;

                    // The new key is closed and the path reopened with OpenSubKey(path, true), so
                    // both branches return a key opened the same way.
                    regkey.Close();
                    regkey = Registry.CurrentUser.OpenSubKey(path, true);
                }
            }
            catch(Exception ex) 
            { 
                // On an exception the method still returns whatever regkey holds, which may be
                // null or an open key; every caller checks for null.
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
            // The caller owns the returned key and must Close it.
            return regkey;
        }


        /// <summary>
        /// Looks up one value by name and returns it, or returns val unchanged when the key is
        /// null, the name is absent or the read throws.
        /// </summary>
        private static object GetRegistryEntry(RegistryKey regkey, string key, object val)
        {
            if (regkey == null)
                return val;

            try
            {
                // Scans the value names before reading; the comparison below is ordinal and
                // case-sensitive, so only a name spelled exactly like key counts as present.
                string[] names = regkey.GetValueNames();
                bool found = false;
                foreach (string s in names)
                {
                    if (s == key)
                    {
                        found = true;
                        break;
                    }
                }
                if (found == true)
                    val = regkey.GetValue(key, val);
            }
            catch(Exception ex) 
            { 
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
            return val;
        }


        /// <summary>
        /// Does nothing when the key is null. Ints become DWORDs, and other types such as bool and
        /// DateTime are stored as their ToString text.
        /// </summary>
        private static void SaveRegistryEntry(RegistryKey regkey, string key, object val)
        {
            try
            {
                if (regkey != null)
                    regkey.SetValue(key, val);
            }
            catch(Exception ex) 
            { 
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
        }


        /// <summary>
        /// Strips leading backslashes and turns each remaining backslash into a dot. For example,
        /// "\\Top\\Sub" becomes "Top.Sub". An empty string is returned as is, and null throws on
        /// Length.
        /// </summary>
        private static string FolderPathToSubKeyString(string folderpath)
        {
            if (folderpath.Length <= 0)
                 return folderpath;

            char[] trimchars = { '\\' };
            string tmp = folderpath.TrimStart( trimchars );
            tmp = tmp.Replace("\\", ".");
            return tmp;
        }


        private static void SaveMonitoredFoldersRegistryEntries(string wsoutpath, string mfsubkeybasename)
        {
            RegistryKey regkeybase = null;
            RegistryKey regkeymf   = null;

            try
            {
                // If the base key does not exist, nothing is written and the old MonitoredFolders
                // data, if any, is left alone.
                regkeybase = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(wsoutpath, true);
                if (regkeybase == null)
                    return;

                // Delete the entire Monitored Folders subkey and start over.  Need to 
                // delete subkeys first (don't I know it) so close it first and reopen
                // it after deleting it.
                string fullmfpath = wsoutpath + "\\" + mfsubkeybasename;
                // Opened only to test whether the subkey exists. It is closed before
                // DeleteSubKeyTree, which removes the subkey and every child key, so records
                // removed from the array also disappear from the registry.
                regkeymf = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(fullmfpath, true);
                if (regkeymf != null)
                {
                    regkeymf.Close();
                    regkeybase.DeleteSubKeyTree(mfsubkeybasename);
                }
                // Closed before the subkey is recreated by path; the finally block closes these
                // handles again if they are still set.
                regkeybase.Close();

                // Recreates an empty MonitoredFolders key. This handle stays open until finally,
                // while each record's child key is opened separately by path.
                regkeymf = OpenOrCreateSubKey(fullmfpath);
                if (regkeymf == null)
                    return;

                // Save the Standard Init Values
                SetMFSubKeyDataValues( fullmfpath, StandardDataDefaults );

                // Save the Rest
                for (int i=0; i<WSFolderDataDefaults.Length; ++i)
                {
                    // Each record is written to the child key named by its SubKeyName. Two records
                    // with the same SubKeyName share one child key, and the later slot's values
                    // overwrite the earlier ones.
                    if (WSFolderDataDefaults[i] != null)
                        SetMFSubKeyDataValues( fullmfpath, WSFolderDataDefaults[i] );
                }
            }
            catch (Exception ex)
            {
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
            finally
            {
                if (regkeybase != null)
                    regkeybase.Close();

                if (regkeymf != null) 
                    regkeymf.Close();
            }
        }


        private static void SetMFSubKeyDataValues(string mfbasepath, FolderDataDefaults fdd)
        {
            RegistryKey regkeymfcurrent = null;
            try
            {
                // Records that are null or have no FolderPath are not written at all.
                if (fdd == null)
                    return;

                if (fdd.FolderPath == null)
                    return;

                // For example, FolderPath "\\Top\\Sub" gives the child
                // "MonitoredFolders\\Top.Sub", and the standard record writes to
                // "MonitoredFolders\\StandardDataDefaults".
                string mfcurrentsubpath = mfbasepath + "\\" + fdd.SubKeyName;
                regkeymfcurrent = OpenOrCreateSubKey( mfcurrentsubpath );
                if(regkeymfcurrent == null)
                    return;

                // FolderPath is stored as a value because the subkey name has its backslashes
                // turned into dots. Loading rebuilds the record from this value, not from the key
                // name.
                regkeymfcurrent.SetValue("FolderPath",      fdd.FolderPath);
                // SetValue throws on a null value, so a null property stops this record's writes
                // at that value and the exception goes to the catch.
                regkeymfcurrent.SetValue("Status",          fdd.Status);
                regkeymfcurrent.SetValue("Type",            fdd.Type);
                regkeymfcurrent.SetValue("Class",           fdd.Class);
                regkeymfcurrent.SetValue("Staff_Rep",       fdd.Staff_Rep);
                regkeymfcurrent.SetValue("Source",          fdd.Source);
                regkeymfcurrent.SetValue("Category",        fdd.CategoryString);
                // The bool is stored as "True"/"False" text, which LoadMFSubKeyDataValues parses
                // back with Convert.ToBoolean.
                regkeymfcurrent.SetValue("AutoProcess",     fdd.AutoProcess);
                regkeymfcurrent.Close();
            }
            catch(Exception ex) 
            { 
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
            finally
            {
                if (regkeymfcurrent != null)
                    regkeymfcurrent.Close();
            }
        }


        private static void GetMonitoredFoldersRegistryEntries(string wsoutpath, string mfsubkeybasename)
        {
            RegistryKey regkeybase      = null;
            RegistryKey regkeymfcurrent = null;

            // Cleared first so that records from an earlier load cannot survive. If the
            // MonitoredFolders key is missing, the array is left all null.
            System.Array.Clear( WSFolderDataDefaults, 0, WSFolderDataDefaults.Length );

            try
            {
                string fullmfpath = wsoutpath + "\\" + mfsubkeybasename;
                // Opened read-only because the load only reads values.
                regkeybase = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(fullmfpath);
                if (regkeybase == null)
                    return;

                // Counts only non-standard records, so the array is packed from slot 0 wherever
                // the standard record falls among the subkeys.
                int i=0;
                // Slot order follows the order GetSubKeyNames returns, not the order in which
                // records were saved.
                string[] names = regkeybase.GetSubKeyNames();
                foreach (string s in names)
                {
                    // The previous subkey is closed before the next one is opened; finally closes the last.
                    if (regkeymfcurrent != null)
                        regkeymfcurrent.Close();
                    // The previous child key is closed before the next one opens, and finally
                    // closes the last one.
                    regkeymfcurrent = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(fullmfpath + "\\" + s);
                    if (regkeymfcurrent == null) 
                        continue;
                    // A missing FolderPath gives null, which Convert.ToString turns into an empty
                    // string, so such subkeys are skipped.
                    string fp = Convert.ToString( regkeymfcurrent.GetValue("FolderPath") );
                    if (fp.Length <= 0)
                        continue;

                    if (fp == StandardDataDefaultsLabel)
                    {
                        // StandardDataDefaults is normally already set by its field initializer,
                        // so the existing object is updated in place.
                        if (StandardDataDefaults == null)
                            StandardDataDefaults = new FolderDataDefaults( fp );
                        LoadMFSubKeyDataValues( regkeymfcurrent, StandardDataDefaults );
                    }
                    else
                    {
                        // Always null after the clear, so each record starts from constructor
                        // defaults and then takes the stored values. A 33rd non-standard subkey
                        // makes i reach MFMax and throws IndexOutOfRangeException. The catch then
                        // keeps the first 32 records.
                        if (WSFolderDataDefaults[i] == null)
                            WSFolderDataDefaults[i] = new FolderDataDefaults( fp );
                        LoadMFSubKeyDataValues( regkeymfcurrent, WSFolderDataDefaults[i] );
                        i++;
                    }
                }
            }
            catch(Exception ex) 
            { 
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
            finally
            {
                if (regkeybase != null)
                    regkeybase.Close();
                if (regkeymfcurrent != null)
                    regkeymfcurrent.Close();
            }
        }


        /// <summary>
        /// Copies known values from an open child key into fdd. Unknown names, including
        /// FolderPath, are ignored, and missing names leave fdd's current values.
        /// </summary>
        public static void LoadMFSubKeyDataValues(RegistryKey regkeyMFcurrent, FolderDataDefaults fdd)
        {
            if(fdd == null)
                return;

            if(regkeyMFcurrent == null)
                return;
    
            try
            {
                string[] regnames = regkeyMFcurrent.GetValueNames();
                foreach(string s in regnames)
                {
                    // The name came from GetValueNames on this key, so GetValue normally finds it
                    // and o holds the stored string.
                    object o = regkeyMFcurrent.GetValue(s, null);
                    if(s == "Status")
                        fdd.Status = o.ToString();
                    else if(s == "Type")
                        fdd.Type = o.ToString();
                    else if(s == "Class")
                        fdd.Class = o.ToString();
                    else if(s == "Staff_Rep")
                        fdd.Staff_Rep = o.ToString();
                    else if(s == "Source")
                        fdd.Source = o.ToString();
                    else if(s == "Category")
                        fdd.CategoryString = o.ToString();
                    else if(s == "AutoProcess")
                        fdd.AutoProcess = Convert.ToBoolean(o);
                }
            }
            catch(Exception ex) 
            { 
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
        }


        /// <summary>
        /// The getter returns the cached field. The setter writes straight to the registry, because
        /// SaveRegistryData does not include this value.
        /// </summary>
        public static DateTime LastInboxStartupProcessingUTC
        { 
            get
            { 
                try { return lastinboxstartupprocessingutc; }
                catch(Exception ex) { WSOffice.WSErrLog.ExceptionHandler(ex); throw(ex); }
            }
            set
            { 
                RegistryKey regkey = null;
                try
                {
                    regkey = OpenOrCreateSubKey(_sPrineVioBaseSubKeyPath);
                    if (regkey != null)
                    {
                        // Assigned only after the base key opens, so when the key cannot be opened
                        // the in-memory value also stays unchanged.
                        lastinboxstartupprocessingutc = value;
                        SaveRegistryEntry(regkey, _LastInboxStartupProcessingUTC, lastinboxstartupprocessingutc);
                    }
                }
                catch(Exception ex) 
                { 
                    WSOffice.WSErrLog.ExceptionHandler(ex);
                }
                finally
                {
                    if (regkey != null)
                        regkey.Close();
                }
            }
        }




    } // public class RegData


    /// <summary>
    /// One folder's default values for adding persons. The record is saved as a child of
    /// MonitoredFolders and turned into an AddPersonsOptions by InitPersonsOptions.
    /// </summary>
    public class FolderDataDefaults
    {
        public FolderDataDefaults(string path)
        {
            // The "%2F" replacement is repeated by the FolderPath setter, so the path ends up the
            // same either way.
            FolderPath = path.Replace( "%2F", "/" );
                            
            Status   = WSLabels.UseWSDefault;
            Type     = WSLabels.UseNone;
            Class    = WSLabels.UseNone;
            Staff_Rep = WSLabels.UseCurrentLogin;
            Source   = WSLabels.UseUserNameEmailFolder;
            // Set through the property, so the value is checked by
            // WSOffice.WSCategories.ToConstant and CategoryConstant is set with it.
            CategoryString = WSLabels.UseWSDefault;
            AutoProcess = false;
        }

        /// <summary>
        /// Strips leading backslashes, turns backslashes into dots and turns "%2F" into "/". For
        /// example, "\\Top\\A%2FB" becomes "Top.A/B". An empty string is returned unchanged, and
        /// null throws on Length.
        /// </summary>
        private string BuildSubKeyName(string name)
        {    
            if (name.Length <= 0)
                 return name;

            // Remove the leading slash.
            char[] trimchars = { '\\' };
            string tmp = name.TrimStart( trimchars );

            tmp = tmp.Replace("\\", ".");
            tmp = tmp.Replace( "%2F", "/" );
            return tmp;
        }

        #region FolderDataDefaults Properties

        private string _folderpath;
        private string _foldername;
        public string FolderPath
        {
            get { return _folderpath; } 
            set
            {
                // Passing null throws on Replace.
                string fp = value;
                string[] flds;
                
                // Change the "/" substitution back to "/"
                fp = fp.Replace( "%2F", "/" );

                // Determine the _foldername
                char[] sep = { '\\' };
                flds = null;
                flds = fp.Split(sep);
                if (flds.Length <= 0)
                {
                    _folderpath = null;
                    _foldername = null;
                }
                else
                {
                    _folderpath = fp;
                    // FolderName is the text after the last backslash. For example, "\\Top\\Sub"
                    // gives "Sub", and a path with no backslash gives the whole string.
                    _foldername = flds[flds.Length-1];
                }
            }
        }
        

        /// <summary>
        /// Read-only; it changes only when FolderPath is set.
        /// </summary>
        public string FolderName
        {
            get { return _foldername; }
        }
    

        private string _status; 
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }


        private string _class; 
        public string Class
        {
            get { return _class; }
            set { _class = value; }
        }


        private string _type; 
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }


        private string _staff_rep; 
        public string Staff_Rep
        {
            get { return _staff_rep; }
            set { _staff_rep = value; }
        }


        private string _source; 
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }


        private string _categorystring;
        public string CategoryString
        {
            get { return _categorystring; }
            set 
            {  
                // Validated _categoryconstant
                _categoryconstant = WSOffice.WSCategories.ToConstant( value );
                // Keeps the string and the constant in step. When ToConstant gives a negative
                // code, the string becomes null while the constant keeps that negative code.
                if (_categoryconstant >= 0)
                     _categorystring = value;
                else _categorystring = null;
            }
        }


        private int _categoryconstant; 
        public int CategoryConstant
        {
            get { return _categoryconstant; }
            set 
            { 
                // Validate _categorystring
                _categorystring = WSOffice.WSCategories.ToString( value );
                // The reverse check: a code with no string form leaves the string null and sets
                // the constant to -1.
                if (_categorystring != null)
                     _categoryconstant = value;
                else _categoryconstant = -1;
            }
        }

        
        private bool _autoprocess;
        public bool AutoProcess
        {
            get { return _autoprocess; }
            set { _autoprocess = value; }
        }


       // Readonly Data
        public string SubKeyName
        {
            // Rebuilt on each read from the current path, so it always matches FolderPath. It
            // throws if the path is null, which SetMFSubKeyDataValues checks before use.
            get { return BuildSubKeyName(_folderpath); }
        }
        #endregion

        // Function to initialize the AddPersonsOptions struct
        public void InitPersonsOptions(Outlook.MAPIFolder fld, 
            ref WSOffice.AddPersonsOptions apo, string dupaction, int dcodlg)
        {
            // apo is passed by ref, so these assignments fill the caller's struct. "Never" gives
            // auto-reject, "Always" gives auto-insert, and any other text passes dcodlg through
            // unchanged.
            if (dupaction == "Never")
                apo.DupAction = (int) WSOffice.UtlDefine.AP_DUP_ACTION.AP_AUTO_REJECT;
            else if (dupaction == "Always")
                apo.DupAction = (int) WSOffice.UtlDefine.AP_DUP_ACTION.AP_AUTO_INSERT;
            else
                apo.DupAction = dcodlg;
            apo.SourceCode = (int) WSOffice.UtlDefine.SourceCodeConstants.WS_SOURCE_FOLDERPATH;


            // The backing fields are compared with the WSLabels sentinel strings. A sentinel
            // becomes an empty string or the login name, and any other text is copied as is.
            if (_status == WSLabels.UseWSDefault)
                apo.Status = "";
            else
                apo.Status = Status;

            if (_class == WSLabels.UseNone)
                apo.Class = "";
            else
                apo.Class = Class;

            if (_type == WSLabels.UseNone)
                apo.Type = "";
            else
                apo.Type = Type;

            if (_staff_rep == WSLabels.UseCurrentLogin)
                apo.StaffRep = SqlData.WSParseLoginInfo.UserName;
            else
                apo.StaffRep = Staff_Rep;

            // The folder-path forms use the Outlook folder passed in, not this record's
            // FolderPath. For example, UserName "U" with folder "\\Top\\Sub" and the combined
            // option gives "U.Top.Sub".
            if (_source == WSLabels.UseNone)
                apo.Source = "";
            else if (_source == WSLabels.UseUserName)
                apo.Source = SqlData.WSParseLoginInfo.UserName;
            else if (_source == WSLabels.UseEmailFolder)
                apo.Source = BuildSubKeyName(fld.FolderPath);
            else if (_source == WSLabels.UseUserNameEmailFolder)
                apo.Source = SqlData.WSParseLoginInfo.UserName + "." + BuildSubKeyName(fld.FolderPath);
            else
                apo.Source = Source;

            // A category string rejected by the setter is null, which does not match the sentinel,
            // so CategoryConstant, possibly negative, is passed on.
            if (_categorystring == WSLabels.UseWSDefault)
                apo.Category = (int) WSOffice.UtlDefine.CategoryConstants.WS_CATEG_EMAILALL;
            else
                apo.Category = CategoryConstant;
        }

        /// <summary>
        /// A copy to edit, so that the original keeps its values until the copy replaces it.
        /// </summary>
        public FolderDataDefaults Copy()
        {
            // MemberwiseClone is shallow, but every field is a string, int or bool, so setting
            // properties on the copy never changes the original.
            return (FolderDataDefaults) MemberwiseClone();
        }
    
    
    } // public class FolderDataDefaults
} // namespace PrineVio
