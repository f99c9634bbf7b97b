/*
 * Adds to the type detection of its base a reference to the Outlook item the accessor was built
 * from.
 */
namespace RennoVel
{
  public class ItemAccessor : ItemTypeAccessor
  {
    public object OutlookItem { get; private set; }

    public ItemAccessor(AddinLogic logic, object outlook_item, bool is_inline)
      : base(logic, outlook_item, is_inline)
    {
      this.OutlookItem = outlook_item;
    }
  }
}
