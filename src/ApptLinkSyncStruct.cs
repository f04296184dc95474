/*
 * Value type holding one entity's link state for syncing: its ID, type, name and primary flag, an
 * Outlook entry ID, flags for where it was found and whether it should be linked, and an action
 * code.
 */
using System.Data.SqlClient;
using System.Data.Odbc;
using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;
using WSOffice;
using System.Windows.Forms;

namespace PrineVio
{
    public struct ApptLinkSyncStruct
    {
        public string EntID;
        public string EntityType;
        public string EntityName;
        public int IsPrimary;
        public string OutlookCIEntryID;
        public bool InActEntDBTable;
        public bool InWSPIDList;
        public bool InLinksCollection;
        public bool ShouldBeLinked;
        public int LinkSyncAction;
    }

    
}
