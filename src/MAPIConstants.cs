/*
 * MAPI property tags, property type codes, an error code and contact field selectors, all kept as
 * public constants, plus a fixed ordering over the phone field selectors.
 */
namespace PrineVio
{
	/// <summary>
	/// Summary description for MAPIConstants.
	/// </summary>
	public class MAPIConstants
	{
		public const string		GUID_DisplaySelectors		= "{00062004-0000-0000-C000-000000000046}";
		public const int		MNID_ID_DisplaySelectors	= 0x8007;
		/// <summary>
		/// Property type codes; PT_MV_LONG is PT_LONG with the multi-valued flag 0x1000 added
		/// (0x1000 + 0x0003 = 0x1003).
		/// </summary>
		public const int		PT_MV_LONG					= 0x1003;
		public const int		PT_LONG						= 0x0003;
		public const int		PT_STRING8					= 0x001E;
		public const int		PT_BINARY					= 0x0102;
		/// <summary>
		/// Each tag packs a property ID in the high 16 bits and a type code in the low 16 bits,
		/// e.g. PR_SUBJECT 0x0037001E is ID 0x0037 with type PT_STRING8 (0x001E), and PR_ENTRYID
		/// ends in PT_BINARY (0x0102).
		/// </summary>
		public const int		PR_SENDER_ADDRTYPE			= 0x0C1E001E;
		public const int		PR_EMAIL					= 0x39FE001E;
		public const int		PR_ENTRYID					= 0x0FFF0102;
		public const int		PR_SUBJECT					= 0x0037001E;
		public const int		PR_DISPLAY_TO				= 0x0E04001E;
		public const int		PR_DISPLAY_CC				= 0x0E03001E;
		public const int		PR_DISPLAY_BCC				= 0x0E02001E;
		public const int		PR_MESSAGE_CLASS			= 0x001A001E;
		public const int		PR_MESSAGE_DELIVERY_TIME	= 0x0E060040;
		public const int		PR_SENDER_EMAIL_ADDRESS		= 0x0C1F001E;
		public const int		MAPI_E_NOT_FOUND			= -2147221233;

		/// <summary>
		/// Phone field selectors; each one appears exactly once in PNumSelectorPriority below.
		/// </summary>
		public const int Assistant_FieldSelector  = 0x3A2E;
		public const int Business_FieldSelector   = 0x3A08;
		public const int Business2_FieldSelector  = 0x3A1B;
		public const int BusinessFax_FieldSelector = 0x3A24;
		public const int Callback_FieldSelector   = 0x3A02;
		public const int Car_FieldSelector        = 0x3A1E;
		public const int Company_FieldSelector    = 0x3A57;
		public const int Home_FieldSelector       = 0x3A09;
		public const int Home2_FieldSelector      = 0x3A2F;
		public const int HomeFax_FieldSelector    = 0x3A25;
		public const int ISDN_FieldSelector       = 0x3A2D;
		public const int Mobile_FieldSelector     = 0x3A1C;
		public const int Other_FieldSelector      = 0x3A1F;
		public const int OtherFax_FieldSelector   = 0x3A23;
		public const int Pager_FieldSelector      = 0x3A21;
		public const int Primary_FieldSelector    = 0x3A1A;
		public const int Radio_FieldSelector      = 0x3A1D;
		public const int Telex_FieldSelector      = 0x3A2C;
		public const int TTYTDD_FieldSelector     = 0x3A4B;

		/// <summary>
		/// Email selectors step by 0x10 per slot and are not part of the phone ordering.
		/// </summary>
		public const int Email1_FieldSelector     = 0x8080;
		public const int Email2_FieldSelector     = 0x8090;
		public const int Email3_FieldSelector     = 0x80A0;

		/// <summary>
		/// Address selectors are plain ordinals 1 to 3, unlike the property-style values above.
		/// </summary>
		public const int HomeAddr_FieldSelector = 1;
		public const int BusinessAddr_FieldSelector = 2;
		public const int OtherAddr_FieldSelector = 3;

		public const int MaxWSRIDLength			  = 240;  	// For CDO: there appears to be a max of 255, so we are reducing it to insure breaking on character boundaries

/// <summary>
/// Fixed order over all nineteen phone selectors, starting with Business, BusinessFax, Home and
/// Mobile; the email and address selectors are not included.
/// </summary>
public static int[] PNumSelectorPriority = new int[] {MAPIConstants.Business_FieldSelector, MAPIConstants.BusinessFax_FieldSelector,
														 MAPIConstants.Home_FieldSelector, MAPIConstants.Mobile_FieldSelector, 
														 MAPIConstants.Business2_FieldSelector, MAPIConstants.Company_FieldSelector, 
														 MAPIConstants.Home2_FieldSelector, MAPIConstants.HomeFax_FieldSelector, 
														 MAPIConstants.Primary_FieldSelector, MAPIConstants.Pager_FieldSelector,
														 MAPIConstants.Car_FieldSelector, MAPIConstants.Assistant_FieldSelector,
														 MAPIConstants.Other_FieldSelector, MAPIConstants.OtherFax_FieldSelector, 
														 MAPIConstants.Callback_FieldSelector, MAPIConstants.ISDN_FieldSelector, 
														 MAPIConstants.Radio_FieldSelector, MAPIConstants.Telex_FieldSelector, 
														 MAPIConstants.TTYTDD_FieldSelector } ;
	}
}
