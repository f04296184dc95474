using WSOffice;

namespace PrineVio
{
    public struct EmailSyncStruct
    {

        // An integer indicating the state of the data between a Contact Item and the database
        // IN_CI IN_DB result
        //  T     F    add as new email
        //  F     T    ignore
        //  T     T    either Update db with CI value or Update CI with db depending upon LastModDateTime
        //  F     F    error
        public int SyncState;

        // The WindowsSideRowID from a CI UserProperty
        public string CIWSRID;

        // The Replication ID UserProperty value in a CI
        public string CIReplicID;

        public string CIEmailString;

        /// <summary>
        /// A nested struct, so it is copied whole with this struct; changing a copy's DBValues
        /// never reaches the original.
        /// </summary>
        public EmailAddresses.DBTableStruct DBValues;
    }
}
