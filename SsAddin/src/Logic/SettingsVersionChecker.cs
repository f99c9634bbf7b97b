/*
 * Builds the full paths of the old and new global and local settings files. Each path joins the
 * add-in data folder with the add-in file node plus a suffix: .global and .local for the old
 * files, .external and .internal for the new ones. Each path is computed when first read and then
 * cached.
 */
using System.IO;

namespace SsAddin.Logic
{
    public partial class SettingsVersionChecker
    {
        RennoVel.AddinLogic Logic;
        string _OldGlobalSettingsFile;
        string _OldLocalSettingsFile;

        string _NewGlobalSettingsFile;
        string _NewLocalSettingsFile;

        public string OldGlobalSettingsFile
        {
            get { return getOldGlobalSettingsFile(); }
        }

        public string OldLocalSettingsFile
        {
            get { return getOldLocalSettingsFile(); }
        }

        public string NewGlobalSettingsFile
        {
            get { return getNewGlobalSettingsFile(); }
        }

        public string NewLocalSettingsFile
        {
            get { return getNewLocalSettingsFile(); }
        }

        /// <summary>
        /// Nothing is computed here. Each path is built when its property is first read.
        /// </summary>
        public SettingsVersionChecker(RennoVel.AddinLogic logic)
        {
            this.Logic = logic;
        }

        /// <summary>
        /// The old paths read the folder and the file node through these two helpers, which return
        /// the same values the new paths use.
        /// </summary>
        private string getOldDataPath()
        {
            return Logic.AppDataPath;
        }

        private string getOldFileNode()
        {
            return Logic.AddinFileNode;
        }

        private string getOldGlobalSettingsFile()
        {
            // The path is cached after the first call, so later changes to AppDataPath or
            // AddinFileNode do not change it. Example: folder P and node N give P\N.global on
            // Windows.
            if (_OldGlobalSettingsFile == null)
            {
                string settingsFileNode = getOldFileNode() + ".global";
                _OldGlobalSettingsFile = Path.Combine(getOldDataPath(), settingsFileNode);
            }
            return _OldGlobalSettingsFile;
        }

        private string getOldLocalSettingsFile()
        {
            if (_OldLocalSettingsFile == null)
            {
                string settingsFileNode = getOldFileNode() + ".local";
                _OldLocalSettingsFile = Path.Combine(getOldDataPath(), settingsFileNode);
            }
            return _OldLocalSettingsFile;
        }

        private string getNewGlobalSettingsFile()
        {
            if (_NewGlobalSettingsFile == null)
            {
                var settingsFileNode = Logic.AddinFileNode + ".external";
                _NewGlobalSettingsFile = Path.Combine(Logic.AppDataPath, settingsFileNode);
            }
            return _NewGlobalSettingsFile;
        }

        private string getNewLocalSettingsFile()
        {
            if (_NewLocalSettingsFile == null)
            {
                var settingsFileNode = Logic.AddinFileNode + ".internal";
                _NewLocalSettingsFile = Path.Combine(Logic.AppDataPath, settingsFileNode);
            }
            return _NewLocalSettingsFile;
        }

    }
}
