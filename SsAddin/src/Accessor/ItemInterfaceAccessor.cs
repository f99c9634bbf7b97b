/*
 * Gives the add-in a concrete accessor type: it adds nothing and passes the item and every flag
 * straight to ItemEventAccessor's constructor.
 */
using RennoVel;

namespace SsAddin.Accessor
{
    /// <summary>The add-in's managing accessor for every item it tracks.</summary>
    public class ItemInterfaceAccessor : ItemEventAccessor
    {
        public ItemInterfaceAccessor(BizLogic logic, object item, bool is_inline, bool release_on_close, bool inspector_child, bool manage_reply, bool manage_attachments) :
            base(logic, item, is_inline, release_on_close, inspector_child, manage_reply, manage_attachments)
        {
        }
    }
}
