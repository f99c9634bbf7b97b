/*
 * Gives a Win32 handle for an Office window object, so that window can serve as the owner of
 * Windows Forms dialogs.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoVel
{
  public class OfficeWin32Window : System.Windows.Forms.IWin32Window
  {
    private IntPtr _windowHandle = IntPtr.Zero;

    public IntPtr Handle => this._windowHandle;

    public OfficeWin32Window(object windowObject)
    {
      // Reads Caption through late-bound reflection, then looks for a window with that exact title
      // and the fixed class name; FindWindow returns zero when none matches.
      string caption = windowObject.GetType().InvokeMember("Caption", System.Reflection.BindingFlags.GetProperty, null, windowObject, null).ToString();
      this._windowHandle = OfficeWin32Window.FindWindow("rctrl_renwnd32\0", caption);
    }

    [DllImport("user32", EntryPoint = "FindWindow")]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
  }
}
