/*
 * Wraps a settings file named by filename around a LocalSetting payload that has no fields, so its
 * copy and validation do nothing. Write defers to the base class and then raises OnAfterWrite,
 * passing the base ErrorMessage only when writing failed.
 */
using Sealed;
using SsSettings;
using System;

namespace SsAddin.Settings
{
    [Serializable]
    public class LocalSetting
    {

        public LocalSetting()
        {
        }

        public LocalSetting(LocalSetting src)
        {
        }

        public bool Check()
        {
            return true;
        }
    }

    [Serializable]
    public class LocalSettings : SsSettings<LocalSetting>
    {
        public event SettingEventHandler OnAfterWrite;

        public LocalSettings(string filename) : base(filename)
        {
        }

        public override bool Check()
        {
            // The non-short-circuit & runs data.Check even when the base check fails.
            return base.Check() & data.Check();
        }

        protected override void BeforeWrite()
        {
            base.BeforeWrite();
        }

        public override bool Write()
        {
            var ret = base.Write();
            OnAfterWrite?.Invoke(this, new SettingEventArgs(!ret ? ErrorMessage : null));
            return ret;
        }

        public bool UpdateLicenseSettings(LicenseInfo info)
        {
            var ret = true;
            return ret;
        }
    }
}
