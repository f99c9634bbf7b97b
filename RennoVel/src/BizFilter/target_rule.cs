/*
 * Defines the filter rule model and its XML persistence. A _FolderRule holds the _TargetFolder
 * entries for one trigger folder; each _TargetFolder carries its options and a tree of _Condition
 * values under an STreeElement root, and each _Condition names header keys and a text to match.
 * Save writes XML > Folder > TargetFolder > Rule > nested Condition elements, and Load reads them
 * back through load_folder and load_conditions, which follow the same nesting recursively. Names,
 * paths and condition text go through one shared Base64Url encoder, while EntryIDs and Key values
 * are written as they are.
 */
using Seal.Collections;
using Seal.General;
using Seal.Slogger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RennoVel.BizFilter
{
    public class _Condition : ICloneable
    {
        public List<string> Keys { get; set; }
        public string Text { get; set; }
        public EStrMatchType MatchType { get; set; }
        public EStrComparisonType ComparisonType { get; set; }
        public bool IgnoreCase { get; set; }
        public bool NotExist { get; set; }
        public bool RegExp { get; set; }

        /// <summary>
        /// Joins the keys and the text; for example, Keys ["From","Sender"] with Text "abc" give
        /// "From/Sender:abc". Save also writes this as an encoded Headers attribute, and
        /// load_conditions uses it as the label of the tree node.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string key_text = "";

                if (Keys != null)
                {
                    key_text = string.Join("/", Keys);
                }

                return string.Format("{0}:{1}", key_text, this.Text);
            }
        }

        /// <summary>
        /// These defaults are plain string, partial match, case-insensitive, not negated and not a
        /// regular expression; load_conditions starts from them and overrides only attributes that
        /// are present and parse.
        /// </summary>
        public _Condition()
        {
            Keys = new List<string>();
            Text = "";
            MatchType = EStrMatchType.STRING;
            ComparisonType = EStrComparisonType.PARTIAL_MATCH;
            IgnoreCase = true;
            NotExist = false;
            RegExp = false;
        }

        public _Condition(_Condition src)
        {
            Keys = new List<string>(src.Keys);
            // A null source Text becomes an empty string, while the Keys copy above needs a
            // non-null source list.
            Text = src.Text == null ? "" : string.Copy(src.Text);
            MatchType = src.MatchType;
            ComparisonType = src.ComparisonType;
            IgnoreCase = src.IgnoreCase;
            NotExist = src.NotExist;
            RegExp = src.RegExp;
        }

        public object Clone()
        {
            // MemberwiseClone shares the Keys list with the source, so the clone gets its own copy.
            _Condition dst = (_Condition)this.MemberwiseClone();
            dst.Keys = new List<string>(Keys);
            return dst;
        }

        public static EStrMatchType MatchTypeFromString(string text)
        {
            // Any text other than the three listed names, including null, falls back to STRING, so
            // an unrecognised MatchType attribute loads as a plain string match.
            EStrMatchType result = EStrMatchType.STRING;

            if (text == "MAILADDRESS")
            { 
                result = EStrMatchType.MAILADDRESS; 
            }
            else if (text == "DOMAIN")
            { 
                result = EStrMatchType.DOMAIN;
            }
            else if (text == "HOST")
            {
                result = EStrMatchType.HOST;
            }
            return result;
        }

        public static EStrComparisonType ComparisonTypeFromString(string text)
        {
            // Follows the same fallback rule: anything other than "PERFECT_MATCH" or "WORD" gives
            // PARTIAL_MATCH.
            EStrComparisonType result = EStrComparisonType.PARTIAL_MATCH;

            if (text == "PERFECT_MATCH")
            {
                result = EStrComparisonType.PERFECT_MATCH;
            }
            else if (text == "WORD")
            {
                result = EStrComparisonType.WORD;
            }

            return result;
        }
    }

    /// <summary>
    /// One target of a rule. Id, FolderPath and EntryID, set by load_folder, come from _FolderInfo;
    /// this class adds the rule name, flags, optional subfolder and the condition tree.
    /// TopCondition is a fixed root whose children are the top-level conditions, and the root
    /// itself is never saved.
    /// </summary>
    public class _TargetFolder : _FolderInfo, ICloneable
    {
        public string Name { get; set; }
        public bool Disabled { get; set; }
        public bool DoCopy { get; set; }
        public bool Opened { get; set; }
        public UInt64 Flags { get; set; }
        public string SubFolder { get; set; }
        public STreeElement TopCondition { get; set; }

        public _TargetFolder()
        {
            Name = null;
            Disabled = false;
            DoCopy = false;
            Opened = false;
            Flags = 0;
            SubFolder = null;
            this.TopCondition = new STreeElement("Filtering condition");
        }

        public _TargetFolder(_FolderInfo folder_info)
            : base(folder_info)
        {
            Name = null;
            Disabled = false;
            DoCopy = false;
            Opened = false;
            Flags = 0;
            SubFolder = null;
            this.TopCondition = new STreeElement("Filtering condition");
        }

        public _TargetFolder(Microsoft.Office.Interop.Outlook.MAPIFolder mapi_folder)
            : base(mapi_folder)
        {
            Name = null;
            Disabled = false;
            DoCopy = false;
            Opened = false;
            Flags = 0;
            SubFolder = null;
            this.TopCondition = new STreeElement("Filtering condition");
        }

        public _TargetFolder(_TargetFolder src)
            : base(src)
        {
            // Name stays null until set, and string.Copy throws on null, so a name must be
            // assigned before this constructor or Clone copies the target.
            Name = string.Copy(src.Name);
            Disabled = src.Disabled;
            DoCopy = src.DoCopy;
            Opened = src.Opened;
            Flags = src.Flags;
            SubFolder = (src.SubFolder == null) ? null : string.Copy(src.SubFolder);
            // A null source tree is replaced by a fresh root instead of being copied, so a copy
            // always has a root to add conditions to.
            TopCondition = (src.TopCondition == null) ? new STreeElement("Filtering condition") : (STreeElement)src.TopCondition.Clone();
        }

        public object Clone()
        {
            // MemberwiseClone brings over the base-class fields; only the condition tree is
            // deep-copied, and SubFolder keeps the same string reference.
            _TargetFolder dst = (_TargetFolder)this.MemberwiseClone();
            dst.Name = string.Copy(Name);
            dst.Disabled = Disabled;
            dst.DoCopy = DoCopy;
            dst.Opened = Opened;
            dst.Flags = Flags;
            dst.SubFolder = SubFolder;
            dst.TopCondition = (TopCondition == null) ? new STreeElement("Filtering condition") : (STreeElement)TopCondition.Clone();
            return dst;
        }

        public static string createDefaultRuleName(string path)
        {
            // Returns the last path segment: with '\' as separator, "\Mailbox\Inbox\Work" gives
            // "Work", and a trailing separator gives an empty name.
            string[] names = path.Split(System.IO.Path.DirectorySeparatorChar);
            if (names.Length == 0)
            {
                return "";
            }
            return names[names.Length - 1];
        }
    }

    public class _FolderRule : ICloneable
    {
        /// <summary>
        /// A static list of header part names, shared by every instance, that includes the combined
        /// "To/Cc/Bcc" and "AllHeaders" entries.
        /// </summary>
        public static string[] HeadersPartList = new string[]
            {
                "Subject"
                , "From"
                , "To"
                , "Cc"
                , "Bcc"
                , "To/Cc/Bcc"
                , "Body"
                , "AttachFileName"
                , "AllHeaders"
                , "Reply-To"
                , "In-Reply-To"
                , "Content-Type"
                , "Date"
                , "Message-Id"
                , "Sender"
                , "X-Sender"
                , "References"
            };

        /// <summary>
        /// Set together with Changed = false whenever Load reaches its end, even if no Folder
        /// element matched the trigger folder.
        /// </summary>
        public bool Loaded { get; private set; }
        public bool Changed { get; set; }
        public List<_TargetFolder> TargetFolders { get; set; }

        public _FolderRule()
        {
            TargetFolders = new List<_TargetFolder>();
        }

        public _FolderRule(_FolderRule src)
        {
            // A new list that holds the same _TargetFolder objects, so adding or removing targets
            // is independent, but editing a target changes it in both rules.
            TargetFolders = new List<_TargetFolder>(src.TargetFolders);
        }

        public object Clone()
        {
            _FolderRule dst = (_FolderRule)this.MemberwiseClone();
            // Shares targets in the same way as the copy constructor; MemberwiseClone also carries
            // Loaded and Changed over.
            dst.TargetFolders = new List<_TargetFolder>(this.TargetFolders);
            return dst;
        }

        /// <summary>
        /// One encoder shared by all instances for every Base64Url field this class writes and
        /// reads.
        /// </summary>
        private static Base64UrlEncoder encoder = new Base64UrlEncoder();

        public static string filterDataPath(string app_data_path)
        {
            string result;

            // Returns <app_data_path>/Filters and creates it when absent; a creation failure is
            // thrown on to the caller.
            result = app_data_path + Path.DirectorySeparatorChar + "Filters";
            try
            {
                if (Directory.Exists(result) == false)
                {
                    Directory.CreateDirectory(result);
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        public bool Load(_FolderInfo trigger_folder, string filename, SscLogger logger)
        {
            bool result = false;

            XDocument xml_document = null;
            try
            {
                // A missing file or unparsable XML returns false before TargetFolders is replaced,
                // so the previous targets stay in place.
                if (!File.Exists(filename))
                {
                    return false;
                }
                xml_document = XDocument.Load(filename);
            }
            catch (Exception e)
            {
                logger?.put(e.Message, ELogLevel.ELOG_CRITICAL);
                return false;
            }

            // From here the old targets are dropped; if loading then fails, the list holds only
            // the targets completed before the failure.
            TargetFolders = new List<_TargetFolder>();
            try
            {
                XElement xml_root = xml_document.Element("XML");
                if (xml_root != null)
                {
                    var folders = xml_root.Elements("Folder");
                    if (folders != null)
                    {
                        foreach (var folder in folders)
                        {
                            string folder_id = null;
                            var id_attr = folder.Attribute("EntryID");
                            if (id_attr != null)
                            {
                                folder_id = id_attr.Value;
                            }

                            // Only a Folder whose EntryID equals the trigger folder's is read, so
                            // result stays false when none matches. A failed match stops the scan,
                            // while after a successful one, later Folder elements with the same
                            // EntryID add further targets.
                            if (trigger_folder.EntryID == folder_id)
                            {
                                result = load_folder(trigger_folder, folder, logger);
                                if (result == false)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger?.put(e.Message, ELogLevel.ELOG_CRITICAL);
                return false;
            }

            Loaded = true;
            Changed = false;
            return result;
        }

        private bool load_folder(_FolderInfo trigger_folder, XElement folder, SscLogger logger)
        {
            bool result = true;

            try
            {
                var display_name_attr = folder.Attribute("DisplayName");
                if (display_name_attr != null)
                {
                    encoder.Decode(display_name_attr.Value);
                }

                var path_attr = folder.Attribute("FolderPath");
                if (path_attr != null)
                {
                    encoder.Decode(path_attr.Value);
                }

                var rule_folders = folder.Elements("TargetFolder");
                if (rule_folders != null)
                {
                    foreach (var rule_folder in rule_folders)
                    {
                        // Id, FolderPath and EntryID are required here: a missing attribute
                        // throws, and the catch below logs it and returns false, keeping targets
                        // added earlier.
                        _TargetFolder filter_folder = new _TargetFolder();

                        // Id
                        string id_string = rule_folder.Attribute("Id").Value;
                        filter_folder.Id = new Guid(id_string);

                        // TargetFolderPath
                        var target_path_attr = rule_folder.Attribute("FolderPath");
                        filter_folder.FolderPath = encoder.Decode(target_path_attr.Value);

                        // TargetFolderID
                        var target_id_attr = rule_folder.Attribute("EntryID");
                        filter_folder.EntryID = target_id_attr.Value;

                        // Each Rule element overwrites the name and flags, and its conditions go
                        // under the same TopCondition, so several Rule elements merge into one
                        // target.
                        foreach (var rule in rule_folder.Elements("Rule"))
                        {
                            var name_attr = rule.Attribute("Name");
                            filter_folder.Name = encoder.Decode(name_attr.Value);

                            var copy_attr = rule.Attribute("Copy");
                            // Boolean attributes are integers: any nonzero value means true, and a
                            // missing or non-numeric value keeps the constructor default.
                            if (copy_attr != null && int.TryParse(copy_attr.Value, out var copy_value))
                            {
                                filter_folder.DoCopy = copy_value != 0;
                            }

                            var disabled_attr = rule.Attribute("Disabled");
                            if (disabled_attr != null && int.TryParse(disabled_attr.Value, out var disabled_value))
                            {
                                filter_folder.Disabled = disabled_value != 0;
                            }

                            var opened_attr = rule.Attribute("Opened");
                            if (opened_attr != null && int.TryParse(opened_attr.Value, out var opened_value))
                            {
                                filter_folder.Opened = opened_value != 0;
                            }

                            var flags_attr = rule.Attribute("Flags");
                            if (flags_attr != null && UInt64.TryParse(flags_attr.Value, out var flags_value))
                            {
                                filter_folder.Flags = flags_value;
                            }

                            var sub_folder_attr = rule.Attribute("SubFolder");
                            if (sub_folder_attr != null)
                            {
                                filter_folder.SubFolder = encoder.Decode(sub_folder_attr.Value);
                            }

                            var conds = rule.Elements("Condition");
                            if (conds != null)
                            {
                                result = load_conditions(filter_folder.TopCondition, conds, logger);
                                if (result == false)
                                {
                                    return result;
                                }
                            }
                        }

                        // A target is added only after all its Rule elements have loaded; a
                        // condition failure returns before this line, so that target is left out.
                        TargetFolders.Add(filter_folder);
                    }
                }
            }
            catch (Exception e)
            {
                logger?.put(e.Message, ELogLevel.ELOG_CRITICAL);
                result = false;
            }
            return result;
        }

        private bool load_conditions(STreeElement tree_parent, IEnumerable<XElement> conditions, SscLogger logger)
        {
            bool result = true;

            try
            {
                foreach (var condition in conditions)
                {
                    _Condition target_condition = new _Condition();

                    // Only Key children of Headers are read; the DisplayName attribute that Save
                    // puts on Headers is not read back.
                    var headers = condition.Elements("Headers");
                    if (headers != null)
                    {
                        foreach (var header in headers)
                        {
                            var keys = header.Elements("Key");
                            if (keys != null)
                            {
                                foreach (var key in keys)
                                {
                                    target_condition.Keys.Add(key.Value);
                                }
                            }
                        }
                    }

                    var text_attr = condition.Element("Text");
                    // A Condition without a Text element throws here; the catch below logs it and
                    // returns false.
                    target_condition.Text = encoder.Decode(text_attr.Value);

                    var match_type_attr = text_attr.Attribute("MatchType");
                    if (match_type_attr != null)
                    {
                        target_condition.MatchType = _Condition.MatchTypeFromString(match_type_attr.Value);
                    }

                    var comparison_type_attr = text_attr.Attribute("ComparisonType");
                    if (comparison_type_attr != null)
                    {
                        target_condition.ComparisonType = _Condition.ComparisonTypeFromString(comparison_type_attr.Value);
                    }

                    var ignore_case_attr = text_attr.Attribute("IgnoreCase");
                    // A missing attribute leaves the constructor default of true.
                    if (ignore_case_attr != null && int.TryParse(ignore_case_attr.Value, out var tmp))
                    {
                        target_condition.IgnoreCase = tmp != 0;
                    }

                    var not_exist_attr = text_attr.Attribute("NotExist");
                    if (not_exist_attr != null && int.TryParse(not_exist_attr.Value, out tmp))
                    {
                        target_condition.NotExist = tmp != 0;
                    }

                    var reg_exp_attr = text_attr.Attribute("RegExp");
                    if (reg_exp_attr != null && int.TryParse(reg_exp_attr.Value, out tmp))
                    {
                        target_condition.RegExp = tmp != 0;
                    }

                    // The node is labelled with DisplayName, which by now reflects the loaded keys
                    // and text.
                    var node = new STreeElement(target_condition.DisplayName);
                    node.Value = target_condition;
                    tree_parent.Add(node);

                    var child_conditions = condition.Elements("Condition");
                    if (child_conditions != null)
                    {
                        // Condition elements nested in this one become children of this node,
                        // matching the nesting that append_rule_tree writes.
                        result = load_conditions(node, child_conditions, logger);
                        if (result == false)
                        {
                            return result;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                logger?.put(e.Message, ELogLevel.ELOG_CRITICAL);
                result = false;
            }
            return result;
        }

        public bool Save(_FolderInfo trigger_folder, string filename, SscLogger logger)
        {
            bool result = false;

            try
            {
                XElement xml = new XElement("Folder");

                // The trigger folder's display name and path are encoded, but its EntryID is
                // written verbatim because Load compares it verbatim with the trigger folder's
                // EntryID.
                XAttribute name_attribute = new XAttribute("DisplayName", encoder.Encode(trigger_folder.DisplayName));
                xml.Add(name_attribute);

                XAttribute path_attribute = new XAttribute("FolderPath", encoder.Encode(trigger_folder.FolderPath));
                xml.Add(path_attribute);

                XAttribute entry_id_attribute = new XAttribute("EntryID", trigger_folder.EntryID);
                xml.Add(entry_id_attribute);

                foreach (_TargetFolder rule_folder in TargetFolders)
                {
                    XElement folder = new XElement("TargetFolder");

                    // Id
                    XAttribute id_attribute = new XAttribute("Id", rule_folder.Id);
                    folder.Add(id_attribute);

                    // ターゲットフォルダのパス
                    XAttribute folder_path_attribute = new XAttribute("FolderPath", encoder.Encode(rule_folder.FolderPath));
                    folder.Add(folder_path_attribute);

                    // ターゲットフォルダのEntryID
                    XAttribute folder_id_attribute = new XAttribute("EntryID", rule_folder.EntryID);
                    folder.Add(folder_id_attribute);

                    XElement rule = new XElement("Rule");
                    var rule_name_attr = new XAttribute("Name", encoder.Encode(rule_folder.Name));
                    rule.Add(rule_name_attr);

                    // Only true flags are written, as "1", and Flags only when nonzero; on load an
                    // absent attribute keeps the default false or 0.
                    if (rule_folder.DoCopy)
                    {
                        var flag_attr = new XAttribute("Copy", "1");
                        rule.Add(flag_attr);
                    }
                    if (rule_folder.Disabled)
                    {
                        var flag_attr = new XAttribute("Disabled", "1");
                        rule.Add(flag_attr);
                    }
                    if (rule_folder.Opened)
                    {
                        var flag_attr = new XAttribute("Opened", "1");
                        rule.Add(flag_attr);
                    }
                    if (rule_folder.Flags != 0)
                    {
                        var value_attr = new XAttribute("Flags", rule_folder.Flags);
                        rule.Add(value_attr);
                    }
                    // An empty SubFolder is not written, so it reloads as null rather than as an
                    // empty string.
                    if (string.IsNullOrEmpty(rule_folder.SubFolder) == false)
                    {
                        var value_attr = new XAttribute("SubFolder", encoder.Encode(rule_folder.SubFolder));
                        rule.Add(value_attr);
                    }

                    STreeElement cond_node = rule_folder.TopCondition;
                    // Writing starts at the root's first child, and append_rule_tree follows its
                    // NextSibling chain, writing each subtree.
                    if (cond_node != null && cond_node.HasChild)
                    {
                        append_rule_tree(rule, cond_node.ChildElements[0], logger);
                    }

                    folder.Add(rule);
                    xml.Add(folder);
                }

                // The document is rebuilt from TargetFolders alone and saved over filename, so
                // targets removed from the list disappear from the file.
                XDocument xml_doc = new XDocument(new XDeclaration("1.0", "utf-8", "true"));

                XElement elem = new XElement("XML");
                elem.Add(xml);
                xml_doc.Add(elem);

                xml_doc.Save(filename);
                result = true;
            }
            catch (Exception e)
            {
                logger?.put(e.Message, ELogLevel.ELOG_CRITICAL);
                result = false;
            }
            // Changed is cleared only when the file was written, so failed edits stay unsaved.
            if (result) Changed = false;
            return result;
        }

        private void append_rule_tree(XElement rule, STreeElement tree_element, SscLogger logger)
        {
            try
            {
                // Siblings are handled by this loop, and recursion happens only for children, so
                // the depth of the tree sets the recursion depth.
                while (tree_element != null)
                {
                    _Condition target_condition = tree_element.Value as _Condition;
                    // A node whose Value is not a _Condition is skipped together with its whole
                    // subtree, while its siblings are still written.
                    if (target_condition != null)
                    {
                        XElement condition = new XElement("Condition");

                        XElement headers = new XElement("Headers");
                        condition.Add(headers);

                        var display_name_attr = new XAttribute("DisplayName", encoder.Encode(target_condition.DisplayName));
                        headers.Add(display_name_attr);

                        foreach (string key in target_condition.Keys)
                        {
                            // Key values are written as plain element text without encoding, which
                            // matches load_conditions reading key.Value directly.
                            XElement header = new XElement("Key", key);
                            headers.Add(header);
                        }

                        XElement text = new XElement("Text", encoder.Encode(target_condition.Text));
                        condition.Add(text);

                        // Enum values are written with ToString and read back through
                        // MatchTypeFromString and ComparisonTypeFromString, which map unknown text
                        // to the defaults.
                        var match_type_attr = new XAttribute("MatchType", target_condition.MatchType.ToString());
                        text.Add(match_type_attr);

                        var comparison_type_attr = new XAttribute("ComparisonType", target_condition.ComparisonType.ToString());
                        text.Add(comparison_type_attr);

                        // Written whether true or false: a missing attribute loads as true.
                        var ignore_case_attr = new XAttribute("IgnoreCase", target_condition.IgnoreCase ? "1" : "0");
                        text.Add(ignore_case_attr);

                        if (target_condition.NotExist)
                        {
                            var not_exist_attr = new XAttribute("NotExist", "1");
                            text.Add(not_exist_attr);
                        }

                        if (target_condition.RegExp)
                        {
                            var reg_exp_attr = new XAttribute("RegExp", "1");
                            text.Add(reg_exp_attr);
                        }

                        if (tree_element.HasChild)
                        {
                            append_rule_tree(condition, tree_element.ChildElements[0], logger);
                        }
                        rule.Add(condition);
                    }
                    // 次にいく
                    tree_element = tree_element.NextSibling;
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining siblings but is only logged, so Save still
                // writes the document and returns true.
                logger?.put(e.Message, ELogLevel.ELOG_CRITICAL);
            }
        }
    }
}
