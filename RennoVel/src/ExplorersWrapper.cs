/*
 * Keeps one wrapper for each open Outlook explorer window in a dictionary keyed by each wrapper's
 * Id. The constructor subscribes to NewExplorer and then wraps the explorers already open. Each
 * later NewExplorer event creates a wrapper through the logic object, stores it, and then calls
 * the overridable ExplorersNewExplorer hook. Instance shares one object until Destroy, which
 * unsubscribes, closes the stored wrappers, empties the dictionary and releases the COM
 * collection.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;

namespace RennoVel
{
  public class ExplorersWrapper
  {
    protected AddinLogic Logic;
    /// <summary>
    /// Keyed by ExplorerWrapper.Id; Add throws ArgumentException if that Id is already present.
    /// </summary>
    protected Dictionary<Guid, ExplorerWrapper> Wrappers;
    private static ExplorersWrapper instance;

    public Explorers Explorers { get; private set; }

    /// <summary>
    /// NewExplorer does not fire for the explorers already open, so they are wrapped here.
    /// </summary>
    public ExplorersWrapper(AddinLogic logic, Explorers explorers)
    {
      this.Logic = logic;
      this.Explorers = explorers;
      this.Wrappers = new Dictionary<Guid, ExplorerWrapper>();
      ((ExplorersEvents_Event) explorers).NewExplorer += new ExplorersEvents_NewExplorerEventHandler(this.Explorers_NewExplorer);
      foreach (Explorer explorer in explorers)
        this.Add(this.Logic.CreateExplorerWrapper(explorer));
    }

    /// <summary>
    /// Closes every wrapper and releases the collection.
    /// </summary>
    public void Destroy()
    {
      ((ExplorersEvents_Event) this.Explorers).NewExplorer -= new ExplorersEvents_NewExplorerEventHandler(this.Explorers_NewExplorer);
      // Iterates over a copy of the values, so the dictionary can change during Close without
      // breaking the enumeration.
      foreach (ExplorerWrapper wrapper in new List<ExplorerWrapper>(this.Wrappers.Values))
        wrapper.Close();
      this.Wrappers.Clear();
      this.Logic.ReleaseComObject(this.Explorers);
      this.Explorers = null;
      // Clearing the static field lets the next Instance call build a fresh object from its
      // arguments.
      ExplorersWrapper.instance = null;
    }

    /// <summary>
    /// The first call fixes the single instance. Later calls ignore both arguments and return that
    /// same instance until Destroy.
    /// </summary>
    public static ExplorersWrapper Instance(AddinLogic logic, Explorers explorers)
    {
      if (ExplorersWrapper.instance == null)
        ExplorersWrapper.instance = logic.CreateExplorersWrapper(explorers);
      return ExplorersWrapper.instance;
    }

    private void Explorers_NewExplorer(Explorer explorer)
    {
      ExplorerWrapper explorer_wrapper = this.Logic.CreateExplorerWrapper(explorer);
      this.Add(explorer_wrapper);
      // The hook runs only after the wrapper is in the dictionary, so an override can already Find
      // it.
      this.ExplorersNewExplorer(explorer_wrapper);
    }

    public ExplorerWrapper Add(ExplorerWrapper explorer)
    {
      this.Wrappers.Add(explorer.Id, explorer);
      return explorer;
    }

    protected virtual void ExplorersNewExplorer(ExplorerWrapper wexplorer)
    {
    }

    public void Remove(Guid id) => this.Wrappers.Remove(id);

    public void Remove(ExplorerWrapper explorer) => this.Wrappers.Remove(explorer.Id);

    /// <summary>
    /// Scans every entry and compares by reference, so it returns null unless a wrapper holds this
    /// exact Explorer object.
    /// </summary>
    public ExplorerWrapper Find(Explorer explorer)
    {
      foreach (KeyValuePair<Guid, ExplorerWrapper> wrapper in this.Wrappers)
      {
        ExplorerWrapper explorerWrapper = wrapper.Value;
        if (explorerWrapper != null && explorerWrapper.Explorer == explorer)
          return explorerWrapper;
      }
      return null;
    }

    /// <summary>
    /// Uses the indexer, so an unknown id throws KeyNotFoundException instead of returning null.
    /// </summary>
    public ExplorerWrapper Find(Guid id) => this.Wrappers[id];
  }
}
