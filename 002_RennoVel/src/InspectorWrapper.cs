using Microsoft.Office.Interop.Outlook;
using System;

#nullable disable
namespace RennoVel
{
  /// <summary>
  /// The private handlers forward inspector window events to virtual hooks. Every default hook does
  /// nothing, so a subclass overrides only the ones it needs.
  /// </summary>
  public class InspectorWrapper
  {
    protected AddinLogic Logic;

    public Guid Id { get; private set; }

    public Inspector Inspector { get; private set; }

    protected virtual void AtClose()
    {
    }

    private void Inspector_Activate() => this.OnActivate();

    protected virtual void OnActivate()
    {
    }

    private void Inspector_PageChange(ref string active_page_name)
    {
      this.OnPageChange(ref active_page_name);
    }

    protected virtual void OnPageChange(ref string active_page_name)
    {
    }

    private void Inspector_Deactivate() => this.OnDeactivate();

    protected virtual void OnDeactivate()
    {
    }

    /// <summary>
    /// cancel is passed by ref so that an override can set it to true and veto the resize.
    /// </summary>
    private void Inspector_BeforeSize(ref bool cancel) => this.OnBeforeSize(ref cancel);

    /// <summary>
    /// Each Before* hook follows the same rule: leaving cancel false lets the action proceed.
    /// </summary>
    protected virtual void OnBeforeSize(ref bool cancel)
    {
    }

    private void Inspector_BeforeMove(ref bool cancel) => this.OnBeforeMove(ref cancel);

    protected virtual void OnBeforeMove(ref bool cancel)
    {
    }

    private void Inspector_BeforeMinimize(ref bool cancel) => this.OnBeforeMinimize(ref cancel);

    protected virtual void OnBeforeMinimize(ref bool cancel)
    {
    }

    private void Inspector_BeforeMaximize(ref bool cancel) => this.OnBeforeMaximize(ref cancel);

    protected virtual void OnBeforeMaximize(ref bool cancel)
    {
    }

    private void Inspector_AttachmentSelectionChange() => this.OnAttachmentSelectionChange();

    protected virtual void OnAttachmentSelectionChange()
    {
    }
  }
}
