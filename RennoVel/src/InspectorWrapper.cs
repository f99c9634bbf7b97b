/*
 * Wraps one Outlook inspector window. The constructor hooks its nine events, and each event goes
 * to a protected virtual method with an empty body, so a subclass reacts by overriding only the
 * hooks it needs. Each instance gets a new Guid as Id, which the inspectors manager uses as its
 * dictionary key. When the inspector closes, the wrapper runs AtClose, unhooks the events and
 * removes itself from the manager.
 */
using Microsoft.Office.Interop.Outlook;
using System;

namespace RennoVel
{
  public class InspectorWrapper
  {
    protected AddinLogic Logic;

    /// <summary>
    /// Set once per wrapper from Guid.NewGuid, so each wrapper has its own key even if two wrap the
    /// same inspector.
    /// </summary>
    public Guid Id { get; private set; }

    public Inspector Inspector { get; private set; }

    public InspectorWrapper(AddinLogic logic, Inspector inspector)
    {
      this.Logic = logic;
      this.Id = Guid.NewGuid();
      this.Inspector = inspector;
      this.SetEvents(true);
    }

    /// <summary>
    /// Adds or removes the same nine handlers; removal works because delegates built from the same
    /// method on the same instance compare equal, so each -= line detaches what the matching +=
    /// line attached.
    /// </summary>
    private void SetEvents(bool hook)
    {
      InspectorEvents_10_Event events = (InspectorEvents_10_Event) this.Inspector;
      if (hook)
      {
        events.Activate += new InspectorEvents_10_ActivateEventHandler(this.Inspector_Activate);
        events.Deactivate += new InspectorEvents_10_DeactivateEventHandler(this.Inspector_Deactivate);
        events.PageChange += new InspectorEvents_10_PageChangeEventHandler(this.Inspector_PageChange);
        events.BeforeSize += new InspectorEvents_10_BeforeSizeEventHandler(this.Inspector_BeforeSize);
        events.BeforeMove += new InspectorEvents_10_BeforeMoveEventHandler(this.Inspector_BeforeMove);
        events.BeforeMinimize += new InspectorEvents_10_BeforeMinimizeEventHandler(this.Inspector_BeforeMinimize);
        events.BeforeMaximize += new InspectorEvents_10_BeforeMaximizeEventHandler(this.Inspector_BeforeMaximize);
        events.AttachmentSelectionChange += new InspectorEvents_10_AttachmentSelectionChangeEventHandler(this.Inspector_AttachmentSelectionChange);
        events.Close += new InspectorEvents_10_CloseEventHandler(this.Inspector_Close);
      }
      else
      {
        events.Activate -= new InspectorEvents_10_ActivateEventHandler(this.Inspector_Activate);
        events.Deactivate -= new InspectorEvents_10_DeactivateEventHandler(this.Inspector_Deactivate);
        events.PageChange -= new InspectorEvents_10_PageChangeEventHandler(this.Inspector_PageChange);
        events.BeforeSize -= new InspectorEvents_10_BeforeSizeEventHandler(this.Inspector_BeforeSize);
        events.BeforeMove -= new InspectorEvents_10_BeforeMoveEventHandler(this.Inspector_BeforeMove);
        events.BeforeMinimize -= new InspectorEvents_10_BeforeMinimizeEventHandler(this.Inspector_BeforeMinimize);
        events.BeforeMaximize -= new InspectorEvents_10_BeforeMaximizeEventHandler(this.Inspector_BeforeMaximize);
        events.AttachmentSelectionChange -= new InspectorEvents_10_AttachmentSelectionChangeEventHandler(this.Inspector_AttachmentSelectionChange);
        events.Close -= new InspectorEvents_10_CloseEventHandler(this.Inspector_Close);
      }
    }

    /// <summary>
    /// The inspector is closing: the wrapper closes and leaves the manager.
    /// </summary>
    private void Inspector_Close()
    {
      this.Close();
      // The manager is reached through the logic object with a null check, so a missing manager
      // does not stop the close; the events are already unhooked at this point.
      this.Logic.InspectorsManager?.Remove(this);
    }

    /// <summary>
    /// Runs AtClose and unhooks the inspector events. The manager's Destroy calls it for every
    /// wrapper.
    /// </summary>
    internal void Close()
    {
      this.AtClose();
      // AtClose runs while the events are still attached; unhooking afterwards stops further
      // callbacks into this wrapper.
      this.SetEvents(false);
    }

    protected virtual void AtClose()
    {
    }

    private void Inspector_Activate() => this.OnActivate();

    protected virtual void OnActivate()
    {
    }

    /// <summary>
    /// The page name goes by ref to OnPageChange, so an override reads and can assign the same
    /// variable the event passed in.
    /// </summary>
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
    /// A cancel value set to true in the override travels back through the ref parameter to the
    /// event source; the move, minimize and maximize hooks work the same way.
    /// </summary>
    private void Inspector_BeforeSize(ref bool cancel) => this.OnBeforeSize(ref cancel);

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
