/*
 * Wraps the item open in an Outlook inspector in an ItemAccessor and releases the related COM
 * objects when disposed. The constructor takes the active inspector when none is passed. It leaves
 * CurrentItem null if there is no inspector or the lookup throws. Dispose or the finalizer then
 * frees what this instance holds.
 */
using Seal.Slogger;
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using MessageBox = System.Windows.Forms.MessageBox;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace RennoVel
{
    public class InspectorCurrentItem : IDisposable
    {
        protected AddinLogic Logic;
        protected SscLogger Logger;
        public ItemAccessor CurrentItem { get; private set; }

        /// <summary>
        /// Set only when the inspector came from ActiveInspector, so an inspector passed in by the
        /// caller is never released here.
        /// </summary>
        private Outlook.Inspector Inspector;

        public InspectorCurrentItem(AddinLogic logic, Outlook.Inspector inspector = null)
        {
            this.Logic = logic;
            this.Logger = logic.Logger;
            CurrentItem = null;
            try
            {
                if (inspector == null)
                {
                    //get the active inspector
                    inspector = Logic.OutlookApplication.ActiveInspector();
                    Inspector = inspector;  //We need to keep the inspector alive in case of Dispose
                }
                if (inspector != null) CurrentItem = new ItemAccessor(Logic, inspector.CurrentItem, false);
            }
            catch (System.Exception ex) { Logger?.errorLog("Cannot find inspector current item : " + ex.Message); }
        }

        // Finalizer (destructor) - in case Dispose is not called
        ~InspectorCurrentItem()
        {
            Dispose(disposing: false);
        }

        // Public implementation of Dispose pattern
        public void Dispose()
        {
            Dispose(disposing: true);
        }

        /// <summary>
        /// Only an explicit Dispose releases CurrentItem, while the finalizer path releases just
        /// Inspector. Nulling both fields makes a repeated call release nothing again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (CurrentItem != null)
                {
                    Logic.ReleaseComObject(CurrentItem);
                }
                CurrentItem = null;
            }

            // Release unmanaged resources (COM objects)
            if (Inspector != null)
            {
                Logic.ReleaseComObject(Inspector);
                Inspector = null;
            }
        }
    }
}
