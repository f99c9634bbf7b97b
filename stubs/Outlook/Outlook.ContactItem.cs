// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook) for running the add-in off Windows:
// the contact item with the properties the framework reads (the in-memory mailbox holds no contacts).
namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Every property is get-only in this stub, unlike Outlook's ContactItem, where many of them,
	/// such as FirstName, Email1Address or BusinessTelephoneNumber, can also be set and then kept
	/// by saving the item.
	/// </summary>
	public interface ContactItem
	{
		dynamic Parent { get; }
		PropertyAccessor PropertyAccessor { get; }
		string Account { get; } string AssistantName { get; } string AssistantTelephoneNumber { get; }
		string BillingInformation { get; } string Body { get; } string Business2TelephoneNumber { get; }
		string BusinessAddress { get; } string BusinessAddressCity { get; } string BusinessAddressCountry { get; }
		string BusinessAddressPostalCode { get; } string BusinessAddressPostOfficeBox { get; } string BusinessAddressState { get; }
		string BusinessAddressStreet { get; } string BusinessFaxNumber { get; } string BusinessHomePage { get; }
		string BusinessTelephoneNumber { get; } string CallbackTelephoneNumber { get; } string CarTelephoneNumber { get; }
		string Categories { get; } string Children { get; } string Companies { get; }
		string CompanyAndFullName { get; } string CompanyLastFirstNoSpace { get; } string CompanyLastFirstSpaceOnly { get; }
		string CompanyMainTelephoneNumber { get; } string CompanyName { get; } string ComputerNetworkName { get; }
		string ConversationID { get; } string ConversationIndex { get; } string ConversationTopic { get; }
		string CustomerID { get; } string Department { get; } string Email1Address { get; }
		string Email1AddressType { get; } string Email1DisplayName { get; } string Email2Address { get; }
		string Email2AddressType { get; } string Email2DisplayName { get; } string Email3Address { get; }
		string Email3AddressType { get; } string Email3DisplayName { get; } string EntryID { get; }
		string FileAs { get; } string FirstName { get; } string FTPSite { get; }
		string FullName { get; } string FullNameAndCompany { get; } string GovernmentIDNumber { get; }
		string Hobby { get; } string Home2TelephoneNumber { get; } string HomeAddress { get; }
		string HomeAddressCity { get; } string HomeAddressCountry { get; } string HomeAddressPostalCode { get; }
		string HomeAddressPostOfficeBox { get; } string HomeAddressState { get; } string HomeAddressStreet { get; }
		string HomeFaxNumber { get; } string HomeTelephoneNumber { get; } string IMAddress { get; }
		string Initials { get; } string InternetFreeBusyAddress { get; } string ISDNNumber { get; }
		string JobTitle { get; } string Language { get; } string LastFirstAndSuffix { get; }
		string LastFirstNoSpace { get; } string LastFirstNoSpaceAndSuffix { get; } string LastFirstNoSpaceCompany { get; }
		string LastFirstSpaceOnly { get; } string LastFirstSpaceOnlyCompany { get; } string LastName { get; }
		string LastNameAndFirstName { get; } string MailingAddress { get; } string MailingAddressCity { get; }
		string MailingAddressCountry { get; } string MailingAddressPostalCode { get; } string MailingAddressPostOfficeBox { get; }
		string MailingAddressState { get; } string MailingAddressStreet { get; } string ManagerName { get; }
		string MessageClass { get; } string MiddleName { get; } string Mileage { get; }
		string MobileTelephoneNumber { get; } string NetMeetingAlias { get; } string NetMeetingServer { get; }
		string NickName { get; } string OfficeLocation { get; } string OrganizationalIDNumber { get; }
		string OtherAddress { get; } string OtherAddressCity { get; } string OtherAddressCountry { get; }
		string OtherAddressPostalCode { get; } string OtherAddressPostOfficeBox { get; } string OtherAddressState { get; }
		string OtherAddressStreet { get; } string OtherFaxNumber { get; } string OtherTelephoneNumber { get; }
		string OutlookVersion { get; } string PagerNumber { get; } string PersonalHomePage { get; }
		string PrimaryTelephoneNumber { get; } string Profession { get; } string RadioTelephoneNumber { get; }
		string ReferredBy { get; } string ReminderSoundFile { get; } string Spouse { get; }
		string Subject { get; } string Suffix { get; } string TaskSubject { get; }
		string TelexNumber { get; } string Title { get; } string TTYTDDTelephoneNumber { get; }
		string User1 { get; } string User2 { get; } string User3 { get; }
		string User4 { get; } string UserCertificate { get; } string WebPage { get; }
		string YomiCompanyName { get; } string YomiFirstName { get; } string YomiLastName { get; }
	}
}
