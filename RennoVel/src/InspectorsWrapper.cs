/*
 * Tracks a wrapper for each Outlook inspector opened after construction, keyed by wrapper Id.
 * Unlike the explorers manager, the constructor only subscribes to NewInspector and does not wrap
 * inspectors already open. Each new inspector is wrapped through the logic object, stored, and
 * then passed to the overridable InspectorsNewInspector hook; the wrapper's own Close handler
 * removes it again. Instance shares one object until Destroy.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;

namespace RennoVel
{
  public class InspectorsWrapper
  {
    protected AddinLogic Logic;
    protected Dictionary<Guid, InspectorWrapper> Wrappers;
    private static InspectorsWrapper instance;

    public Inspectors Inspectors { get; private set; }

    public InspectorsWrapper(AddinLogic logic, Inspectors inspectors)
    {
      this.Logic = logic;
      this.Inspectors = inspectors;
      this.Wrappers = new Dictionary<Guid, InspectorWrapper>();
      ((InspectorsEvents_Event) inspectors).NewInspector += new InspectorsEvents_NewInspectorEventHandler(this.Inspectors_NewInspector);
    }

    /// <summary>
    /// Closes every wrapper and releases the collection.
    /// </summary>
    public void Destroy()
    {
      ((InspectorsEvents_Event) this.Inspectors).NewInspector -= new InspectorsEvents_NewInspectorEventHandler(this.Inspectors_NewInspector);
      // A copy is enumerated so that closing a wrapper cannot disturb the live dictionary during
      // the loop.
      foreach (InspectorWrapper wrapper in new List<InspectorWrapper>(this.Wrappers.Values))
        wrapper.Close();
      this.Wrappers.Clear();
      this.Logic.ReleaseComObject(this.Inspectors);
      this.Inspectors = null;
      // Resets the singleton so a later Instance call creates a new manager.
      InspectorsWrapper.instance = null;
    }

    /// <summary>
    /// The first call fixes the single instance. Later calls ignore both arguments and return that
    /// same instance until Destroy.
    /// </summary>
    public static InspectorsWrapper Instance(AddinLogic logic, Inspectors inspectors)
    {
      if (InspectorsWrapper.instance == null)
        InspectorsWrapper.instance = logic.CreateInspectorsWrapper(inspectors);
      return InspectorsWrapper.instance;
    }

    private void Inspectors_NewInspector(Inspector inspector)
    {
      InspectorWrapper inspector_wrapper = this.Logic.CreateInspectorWrapper(inspector);
      this.Add(inspector_wrapper);
      this.InspectorsNewInspector(inspector_wrapper);
    }

    protected virtual void InspectorsNewInspector(InspectorWrapper inspector_wrapper)
    {
    }

    public InspectorWrapper Add(InspectorWrapper inspector)
    {
      // Throws ArgumentException if a wrapper with the same Id is already stored.
      this.Wrappers.Add(inspector.Id, inspector);
      return inspector;
    }

    public void Remove(Guid id) => this.Wrappers.Remove(id);

    public void Remove(InspectorWrapper inspector) => this.Wrappers.Remove(inspector.Id);

    /// <summary>
    /// Compares by reference over every entry and returns null if none matches.
    /// </summary>
    public InspectorWrapper Find(Inspector inspector)
    {
      foreach (KeyValuePair<Guid, InspectorWrapper> wrapper in this.Wrappers)
      {
        InspectorWrapper inspectorWrapper = wrapper.Value;
        if (inspectorWrapper != null && inspectorWrapper.Inspector == inspector)
          return inspectorWrapper;
      }
      return null;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that is not stored.
    /// </summary>
    public InspectorWrapper Find(Guid id) => this.Wrappers[id];
  }
}
