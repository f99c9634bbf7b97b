// Stand-in for the Office Core types (Microsoft.Office.Core) and the VSTO types (Microsoft.Office.Tools.Ribbon,
// Microsoft.Office.Tools.Outlook) for running the add-in off Windows: the members the add-in calls, and the
// VSTO add-in start class that the host stand-in drives.
using System.Collections;

namespace Microsoft.Office.Core
{
	public enum MsoAppLanguageID { msoLanguageIDUI = 2 }
	public interface LanguageSettings { int this[MsoAppLanguageID id] { get; } }
	public interface COMAddIn
	{
		bool Connect { get; set; }
		string Guid { get; }
		string ProgId { get; }
	}
	public interface COMAddIns : IEnumerable { dynamic Application { get; } }
	public interface IRibbonControl
	{
		string Id { get; }
		string Tag { get; }
	}
	public interface IRibbonExtensibility { string GetCustomUI(string RibbonID); }
	public interface IRibbonUI { void Invalidate(); }
}

namespace Microsoft.Office.Tools.Ribbon
{
	public interface RibbonComponent { string Label { get; set; } }
	public interface RibbonTab : RibbonComponent { }
	public interface RibbonGroup : RibbonComponent { }
	public interface RibbonControl : RibbonComponent
	{
		string ScreenTip { get; set; }
		string SuperTip { get; set; }
	}
	public interface RibbonButton : RibbonControl { }
	public interface RibbonSplitButton : RibbonControl { }
}

namespace Microsoft.Office.Tools.Outlook
{
	// The add-in's base class. The host calls Initialize, RequestRibbon, RaiseStartup and, at the end, RaiseShutdown.
	public abstract class OutlookAddInBase
	{
		public Microsoft.Office.Interop.Outlook.Application Application { get; protected set; }
		public event System.EventHandler Startup;
		public event System.EventHandler Shutdown;
		protected virtual void InternalStartup() { }
		protected virtual Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

		public void Initialize(Microsoft.Office.Interop.Outlook.Application application)
		{
			Application = application;
			InternalStartup();
		}
		public Microsoft.Office.Core.IRibbonExtensibility RequestRibbon() => CreateRibbonExtensibilityObject();
		public void RaiseStartup() => Startup?.Invoke(this, System.EventArgs.Empty);
		public void RaiseShutdown() => Shutdown?.Invoke(this, System.EventArgs.Empty);
	}
}
