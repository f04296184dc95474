namespace WSOffice
{
	/// <summary>A person's or contact's email addresses (table EMAILADDRESSES).</summary>
	public partial class EmailAddresses
	{
		public struct DBTableStruct
		{
			public int ID;
			public string WSRID;
			public string EntityType;
			public string EmailAddress;
			public int EmailType;
			public string Description;
			public int ReplicID;
		}

		public static void ClearEmailDBTableStruct(ref DBTableStruct dbts)
		{
			dbts = new DBTableStruct();
		}
	}

	/// <summary>A person's or contact's phone numbers (table PHONENUMBERS).</summary>
	public partial class PhoneNumbers
	{
		public struct DBTableStruct
		{
			public int ID;
			public string WSRID;
			public string EntityType;
			public int NumberType;
			public string PhoneNumber;
			public string AreaCode;
			public string LocalNumber;
			public string Description;
			public int ReplicID;
			public int CIFieldIndex;
		}

		public static void ClearPhoneDBTableStruct(ref DBTableStruct dbts)
		{
			dbts = new DBTableStruct();
		}
	}
}
