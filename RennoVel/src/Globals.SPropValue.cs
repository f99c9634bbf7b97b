/*
 * Private struct holding a 32-bit tag, a 32-bit pad that places the 64-bit Value at offset 8, and
 * that value.
 */
namespace RennoVel
{
  public partial class Globals
  {
    private struct SPropValue
    {
      public uint ulPropTag;
      public uint dwAlignPad;
      public long Value;

      private SPropValue(uint tag)
      {
        this.ulPropTag = tag;
        this.dwAlignPad = 0U;
        this.Value = 0L;
      }
    }
  }
}
