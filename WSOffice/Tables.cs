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
			public string EmailType;
			public string Description;
			public string ReplicID;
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
			public string NumberType;
			public string PhoneNumber;
			public string AreaCode;
			public string LocalNumber;
			public string Description;
			public string ReplicID;
			public int CIFieldIndex;
		}

		public static void ClearPhoneDBTableStruct(ref DBTableStruct dbts)
		{
			dbts = new DBTableStruct();
		}
	}
}
