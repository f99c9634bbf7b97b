#nullable disable
namespace RennoVel
{
  public partial class Globals
  {
    public struct OutlookPropertyTag
    {
      public uint Code;
      public string Name;

      /// <summary>
      /// Read by native code, so the field order and sizes must not change.
      /// </summary>
      public OutlookPropertyTag(uint code, string name)
      {
        this.Code = code;
        this.Name = name;
      }
    }

    private struct SPropValue
    {
      public uint ulPropTag;
      /// <summary>
      /// Pads the 4-byte tag so that Value starts at offset 8.
      /// </summary>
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
