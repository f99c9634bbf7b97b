namespace RennoVel
{
	public partial class Globals
	{
		// MAPI property names read through PropertyAccessor
		// PR_TRANSPORT_MESSAGE_HEADERS: the internet headers of a received message
		public const string SchemaMailItemHeaders = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";
		// the same headers, read with GetProperties
		public const string SchemaNames = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";
		// PS_INTERNET_HEADERS named properties: the header name follows
		public const string SchemaAppendixHeader = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";
		// PR_SMTP_ADDRESS
		public const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
		// PR_SMTP_ADDRESS of an Exchange user
		public const string SchemaExuserEmailAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
		// PR_EMAIL_ADDRESS of an address entry
		public const string SchemaAddrEntryEmailAddress = "http://schemas.microsoft.com/mapi/proptag/0x3003001E";
		// PR_TRANSMITABLE_DISPLAY_NAME
		public const string SchemaAddrEntryTransmittableDisplayName = "http://schemas.microsoft.com/mapi/proptag/0x3A20001E";
		// PR_ORIGINAL_DISPLAY_NAME
		public const string SchemaAddrEntryOriginalDisplayName = "http://schemas.microsoft.com/mapi/proptag/0x3A13001E";
		// PR_SMTP_ADDRESS of a recipient
		public const string SchemaRecipientSmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

		// Estimated sizes (bytes) added to a mail's size
		// the internet header block
		public const int ALMOST_HEADER_SIZE = 1024;
		// the HTML part's header and frame
		public const int ALMOST_HTML_HEADER_SIZE = 512;
		// each attachment's MIME part header
		public const int ALMOST_ATTACHMENT_HEADER_SIZE = 256;
	}
}
