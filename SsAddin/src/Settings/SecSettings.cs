/*
 * Defines the lock state for a synchronized global settings file and keeps it in step with license
 * information. UpdateLicenseSettings derives Lockable from the license, clears Locked whenever
 * locking is no longer allowed, and writes the file only if something changed. Write then raises
 * OnAfterWrite, with the base error message on failure. Locked is true only for a non-master
 * install whose settings are both lockable and locked.
 */
using Sealed;
using SsSettings;
using System;

namespace SsAddin.Settings
{
    [Serializable]
    public class SecSettingLock
    {
        public bool Lockable { get; set; }
        public bool Locked { get; set; }
        public DateTime LastUpdate { get; set; } = DateTime.MinValue;

        public SecSettingLock()
        {
        }

        public SecSettingLock(SecSettingLock src)
        {
            if (src != null)
            {
                Lockable = src.Lockable;
                Locked = src.Locked;
                LastUpdate = src.LastUpdate;
            }
        }
    }

    [Serializable]
    public class GlobalSetting
    {
        public SecSettingLock SettingLock { get; set; }

        public GlobalSetting()
        {
            SettingLock = new SecSettingLock();
        }

        public GlobalSetting(GlobalSetting src)
        {
            if (src != null)
            {
                SettingLock = new SecSettingLock(src.SettingLock);
            }
        }

        /// <summary>
        /// Replaces a missing lock object with a default one instead of failing, so settings loaded
        /// without a SettingLock still pass.
        /// </summary>
        public bool Check()
        {
            bool ret = true;
            try
            {
                if (SettingLock == null)
                {
                    SettingLock = new SecSettingLock();
                }
                ret &= SettingLock != null;
            } catch (Exception)
            {
                ret = false;
            }
            return ret;
        }
    }

    [Serializable]
    public class GlobalSettings : SyncSettings<GlobalSetting>
    {
        public event SettingEventHandler OnAfterWrite;
        /// <summary>
        /// Marked NonSerialized so it is not stored with the settings; it starts false and is set
        /// only in update_lockmode.
        /// </summary>
        [NonSerialized]
        bool IsMaster;
        public bool Locked => (data != null) && (data.SettingLock != null) && (!IsMaster && data.SettingLock.Lockable && data.SettingLock.Locked);

        public GlobalSettings(string filename) : base(filename)
        {
        }

        public override bool Check()
        {
            // The short-circuit && means data.Check, and its repair, run only after the base check
            // passes.
            return base.Check() && data.Check();
        }

        public override bool Write()
        {
            var ret = base.Write();
            OnAfterWrite?.Invoke(this, new SettingEventArgs(!ret ? ErrorMessage:null));
            return ret;
        }

        

        public bool UpdateLicenseSettings(LicenseInfo info) 
        {
            var ret = true;
            // The non-short-circuit | runs both updates even when the first reports a change;
            // Write runs only if either one changed.
            if (update_lockmode(info) | update_setting_data(info))
            {
                ret = Write();
            }
            return ret;
        }

        /// <summary>
        /// Returns whether it changed the stored lock state. Example: a disabled license turns
        /// Lockable from true to false and reports true. An enabled license with SettingLock false,
        /// on data with Lockable and Locked both true, clears Lockable and then the final check
        /// clears Locked. Exceptions are swallowed and the change flag reached so far is returned.
        /// </summary>
        private bool update_lockmode(LicenseInfo info)
        {
            var ret = false;
            try
            {
                IsMaster = info.Master;
                if (!info.Enabled)
                {
                    if ((data != null) && (data.SettingLock != null))
                    {
                        ret = data.SettingLock.Lockable;
                        data.SettingLock.Lockable = false;
                    }
                } else
                {
                    if ((data != null) && (data.SettingLock != null))
                    {
                        ret = data.SettingLock.Lockable != info.SettingLock;
                        data.SettingLock.Lockable = info.SettingLock;
                    }
                }
                if ((data != null) && (data.SettingLock != null) && !data.SettingLock.Lockable && data.SettingLock.Locked)
                {
                    ret = true;
                    data.SettingLock.Locked = false;
                }

            }
            catch (Exception)
            {
            }
            return ret;
        }

        private bool update_setting_data(LicenseInfo info)
        {
            return false;
        }

    }
}
