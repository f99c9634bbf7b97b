/*
 * Enums for item kinds and response kinds; NONE, listed first, is each enum's zero default value.
 */
namespace RennoVel
{
	public enum EItemType
	{
		NONE,

		MAILITEM,
		APPOINTMENTITEM,
		MEETINGITEM,
	}

	public enum EResponseType
	{
		NONE,

		REPLY,
		REPLYALL,
		FORWARD,
	}
}
