namespace RennoVel
{
	public enum EItemType
	{
		/// <summary>
		/// NONE is the default value, so an unset item type reads as NONE rather than a real item
		/// kind.
		/// </summary>
		NONE,

		MAILITEM,
		APPOINTMENTITEM,
		MEETINGITEM,
	}

	// Mirrors Outlook's OlMeetingRecipientType
	public enum EMeetingRecipientType
	{
		olOrganizer = 0,
		olRequired = 1,
		olOptional = 2,
		olResource = 3,
	}

	public enum EResponseType
	{
		NONE,

		REPLY,
		REPLYALL,
		FORWARD,
	}
}
