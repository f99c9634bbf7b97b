/*
 * Keeps one mail account's filter rules, mapping each trigger folder to its _FolderRule and
 * storing each rule in its own XML file under a directory for that account. The constructor builds
 * that directory from the Base64Url form of the address, and RuleFileName names one file per
 * folder EntryID. Load, LazyLoad and Save pass each registered folder to _FolderRule's own Load
 * and Save. Folders must be registered with AddFolder before Load, because only keys already in
 * FilterRules are read from disk.
 */
using Seal.Collections;
using Seal.General;
using Seal.Slogger;
using Seal.Win32;
using System;
using System.IO;

namespace RennoVel.BizFilter
{
    public class _AccountRule : ICloneable
    {
        public string MailAddress { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Load sets this whether or not every file loaded, so LazyLoad reads from disk at most
        /// once per instance; the copy constructor leaves it false, while Clone keeps the source's
        /// value.
        /// </summary>
        private bool Loaded { get; set; }
        public CloneableDictionary<_FolderInfo, _FolderRule> FilterRules { get; set; }

        public _AccountRule(string base_path, string mail_address)
        {
            if (Directory.Exists(base_path) == false)
            {
                Directory.CreateDirectory(base_path);
            }

            if (string.IsNullOrEmpty(mail_address))
            {
                // An empty or null address still gets a directory, named from the encoding of
                // "unknown".
                mail_address = "unknown";
            }

            Base64UrlEncoder encoder = new Base64UrlEncoder();
            this.MailAddress = mail_address;
            // The encoded form keeps characters such as '@' out of the directory name and gives
            // each distinct address its own subdirectory.
            string encoded_mailaddress = encoder.Encode(mail_address);
            this.FilePath = base_path + Path.DirectorySeparatorChar + encoded_mailaddress;
            if (Directory.Exists(FilePath) == false)
            {
                Directory.CreateDirectory(FilePath);
            }

            FilterRules = new CloneableDictionary<_FolderInfo, _FolderRule>();
        }

        public _AccountRule(_AccountRule src)
        {
            this.MailAddress = string.Copy(src.MailAddress);
            this.FilePath = string.Copy(src.FilePath);

            // Keys are shared with the source, and each value is replaced by its own
            // _FolderRule.Clone(), so the two dictionaries can gain or lose entries independently.
            this.FilterRules = new CloneableDictionary<_FolderInfo, _FolderRule>();
            foreach (_FolderInfo key in src.FilterRules.Keys)
            {
                FilterRules.Add(key, (_FolderRule)src.FilterRules[key].Clone());
            }
        }

        public object Clone()
        {
            _AccountRule dst = (_AccountRule)this.MemberwiseClone();

            dst.MailAddress = string.Copy(MailAddress);
            dst.FilePath = string.Copy(FilePath);

            dst.FilterRules = new CloneableDictionary<_FolderInfo, _FolderRule>();
            foreach (_FolderInfo key in this.FilterRules.Keys)
            {
                dst.FilterRules.Add(key, (_FolderRule)FilterRules[key].Clone());
            }

            return dst;
        }

        public bool Changed
        {
            get
            {
                bool result = false;

                foreach (_FolderInfo key in FilterRules.Keys)
                {
                    // An OR over every folder rule: one changed folder makes the account changed,
                    // and with no folders the result is false.
                    result |= FilterRules[key].Changed;
                }

                return result;
            }
        }

        public string RuleFileName(string folder_id)
        {
            // For example, EntryID "00AB" gives <FilePath>/00AB.xml, joined with the platform's
            // separator.
            return FilePath + Path.DirectorySeparatorChar + folder_id + ".xml";
        }

        public bool AddFolder(_FolderInfo folder_info)
        {
            _FolderRule folder_rule = new _FolderRule();
            FilterRules.Add(folder_info, folder_rule);

            return true;
        }

        /// <summary>
        /// Both lookups compare EntryID strings rather than using the dictionary key. Returns null
        /// when the trigger folder is not registered or holds no target with that EntryID, and the
        /// first match wins.
        /// </summary>
        public _TargetFolder FindFolderTarget(_FolderInfo trigger_folder, _FolderInfo target_folder)
        {
            _FolderRule rule = null;
            foreach (var entry in FilterRules)
            {
                if (entry.Key.EntryID == trigger_folder.EntryID)
                {
                    rule = entry.Value;
                    break;
                }
            }

            if (rule != null)
            {
                foreach (_TargetFolder target in rule.TargetFolders)
                {
                    if (target.EntryID == target_folder.EntryID)
                    {
                        return target;
                    }
                }
            }

            return null;
        }

        public void LazyLoad(SscLogger logger)
        {
            if (Loaded == false)
            {
                Load(logger);
            }
        }

        public bool Load(SscLogger logger)
        {
            bool result = true;

            // A missing file is skipped and leaves the result true. A file that fails to load is
            // logged and makes the overall result false, but the loop goes on to the remaining
            // folders.
            foreach (_FolderInfo key in FilterRules.Keys)
            {
                string filename = RuleFileName(key.EntryID);
                _FolderRule filter_rule = FilterRules[key];
                if (File.Exists(filename))
                {
                    bool load_result = filter_rule.Load(key, filename, logger);
                    if (load_result == false)
                    {
                        logger?.put("Faled to load rule file", ELogLevel.ELOG_CRITICAL);
                    }
                    result &= load_result;
                }
            }

            this.Loaded = true;
            return result;
        }

        public bool Save(SscLogger logger)
        {
            bool result = true;

            // Every registered folder is written whether changed or not, and one failure does not
            // stop the others being saved.
            foreach (_FolderInfo key in FilterRules.Keys)
            {
                string filename = RuleFileName(key.EntryID);
                bool save_result = FilterRules[key].Save(key, filename, logger);
                if (save_result == false)
                {
                    logger?.put("Faled to save rule file", ELogLevel.ELOG_CRITICAL);
                }
                result &= save_result;
            }

            return result;
        }
    }
}
