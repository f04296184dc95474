using WSOffice;

namespace PrineVio
{
    public struct PhoneSyncStruct
    {

        // An integer indicating the state of the data between a Contact Item and the database
        // IN_CI IN_DB result
        //  T     F    add as new phone
        //  F     T    ignore
        //  T     T    either Update db with CI value or Update CI with db depending upon LastModDateTime
        //  F     F    error
        public int SyncState;

        // The WindowsSideRowID from a CI UserProperty
        public string CIWSRID;

        // The Replication ID UserProperty value in a CI
        public string CIReplicID;

        public string CIPhoneString;

        /// <summary>
        /// A nested struct copied with the enclosing struct, so updates made through a copy must be
        /// written back to the collection holding it.
        /// </summary>
        public PhoneNumbers.DBTableStruct DBValues;
    }
}
