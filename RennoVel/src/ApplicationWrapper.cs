using System;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace RennoVel
{
    /// <summary>
    /// Wraps the Outlook Application object and forwards its events to the virtual hooks.
    /// Application is set by the constructor only.
    /// </summary>
    public class ApplicationWrapper
    {
        #region Delegates
        /// <summary>
        /// Event Handler Delegate for application quit
        /// </summary>
        public delegate void ApplicationQuitEventHandler();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logic">Addin logic object</param>
        /// <param name="application">Outlook Application object</param>
        public ApplicationWrapper(AddinLogic logic, Outlook.Application application)
        {
            Logic = logic;
            Application = application;
            Outlook.ApplicationEvents_11_Event events = (Outlook.ApplicationEvents_11_Event)application;
            events.ItemLoad += OnItemLoad;
            events.ItemSend += OnItemSend;
            events.NewMail += OnNewMail;
            // The delegate is read when Quit fires, so handlers added after construction run too.
            events.Quit += () => OnApplicationQuit?.Invoke();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Outlook Application Object
        /// </summary>
        public Outlook.Application Application { get; private set; }

        /// <summary>
        /// Outlook Language Setting Object
        /// </summary>
        public Microsoft.Office.Core.LanguageSettings LanguageSettings { get { return getLanguageSettings(); } }
        /// <summary>
        /// Outlook application version
        /// </summary>
        public string Version { get { return getVersion(); } }
        #endregion

        #region Private Members
        /// <summary>
        /// Get application version
        /// </summary>
        /// <returns>version string</returns>
        private string getVersion()
        {
            // Any failure reading the version, including a null Application, gives null instead of
            // an exception.
            string ret = null;
            try
            {
                ret = Application.Version;
            }
            catch 
            {
                ret = null;
            }
            return ret;
        }
        /// <summary>
        /// Get Language setting object
        /// </summary>
        /// <returns>LanguageSetting object</returns>
        private Microsoft.Office.Core.LanguageSettings getLanguageSettings()
        {
            // Unlike the Active* helpers, this getter has no null guard and throws if Application
            // is unset.
            return Application.LanguageSettings;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Get active explorer
        /// </summary>
        /// <returns>Active Explorer</returns>
        public Outlook.Explorer ActiveExplorer()
        {
            return Application?.ActiveExplorer();
        }
        /// <summary>
        /// Get active inspector
        /// </summary>
        /// <returns>Active inspector</returns>
        public Outlook.Inspector ActiveInspector()
        {
            return Application?.ActiveInspector();
        }
        /// <summary>
        /// Get active window
        /// </summary>
        /// <returns>Active Window</returns>

        public object ActiveWindow()
        {
            // Outlook returns either an Explorer or an Inspector here, so the result is typed as
            // object. It is null when Application is unset.
            return Application?.ActiveWindow();
        }
        /// <summary>
        /// Create a new item
        /// </summary>
        /// <param name="olType">Outlook item type</param>
        /// <returns>Outlook item</returns>
        public object CreateItem(Outlook.OlItemType olType)
        {
            object ret = null;

            try
            {
                // Any failure, including a null Application, returns null, so callers must check
                // the result before casting it.
                ret = Application.CreateItem(olType);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }
        #endregion

        #region Protected Members
        /// <summary>
        /// Handler at item load
        /// </summary>
        /// <param name="Item">Outlook item</param>
        protected virtual void OnItemLoad(object Item)
        {
        }
        /// <summary>
        /// Handle item at the item send
        /// </summary>
        /// <param name="Item">Outlook item</param>
        /// <param name="Cancel">Flag to cancel the send action</param>
        protected virtual void OnItemSend(object Item, ref bool Cancel)
        {
        }
        /// <summary>
        /// Handler on new mail arrive
        /// </summary>
        protected virtual void OnNewMail()
        {
        }
        #endregion

        #region Public Delegates
        /// <summary>
        /// Delegate for application quit event handler
        /// </summary>
        public ApplicationQuitEventHandler OnApplicationQuit = null;
        #endregion

        #region Internal/Protect Properties
        /// <summary>
        /// Addin logic object
        /// </summary>
        protected AddinLogic Logic;
        #endregion
    }
}
