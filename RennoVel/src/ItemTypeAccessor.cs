/*
 * Records, for one Outlook item, which of three item kinds it is and whether it is an inline
 * response, along with the logic object and that object's logger.
 */
using Microsoft.Office.Interop.Outlook;
using Seal.Slogger;

namespace RennoVel
{
  public class ItemTypeAccessor
  {
    public AddinLogic Logic { get; protected set; }

    public SscLogger Logger { get; protected set; }

    public EItemType ItemType { get; set; }

    public bool IsInlineResponse { get; set; }

    public ItemTypeAccessor(AddinLogic logic, object outlook_item, bool is_inline)
    {
      this.Logic = logic;
      this.Logger = logic.Logger;
      this.IsInlineResponse = is_inline;
      this.ItemType = this.getItemType(outlook_item);
    }

    public EItemType getItemType(object outlook_item)
    {
      // Checks run in the order mail, meeting, appointment; anything else, including null, stays
      // NONE.
      EItemType itemType = EItemType.NONE;
      if (outlook_item is MailItem)
        itemType = EItemType.MAILITEM;
      else if (outlook_item is MeetingItem)
        itemType = EItemType.MEETINGITEM;
      else if (outlook_item is AppointmentItem)
        itemType = EItemType.APPOINTMENTITEM;
      return itemType;
    }
  }
}
