/*
 * Holds the ribbon's state model. Each TagDefinitions set indexes GroupDefinition objects by name,
 * each group indexes ButtonDefinition objects by control Id, and each group or button carries a
 * mutable RibbonStatus. A set answers queries by searching all its groups for a button Id, so a
 * Status change shows once the ribbon is invalidated. The static definitions are single shared
 * objects, so a button listed under several Ids or in several sets shares one Status, and toggling
 * one toggles all. Images come from the add-in assembly's manifest resources under the Images
 * namespace.
 */
using RennoVel;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace SsAddin.Ribbons
{
    public class TagDefinitions
    {
        public string Name { get; set; }
        public Dictionary<string, GroupDefinition> Groups { get; set; }

        /// <summary>
        /// Duplicate group names make Dictionary.Add throw ArgumentException. The groups are stored
        /// by reference, so changes made through a group are seen by every set that holds it.
        /// </summary>
        public TagDefinitions(string name, List<GroupDefinition> groups)
        {
            Name = name;
            Groups = new Dictionary<string, GroupDefinition>();
            foreach (var group in groups)
            {
                Groups.Add(group.Name, group);
            }
        }

        /// <summary>
        /// An unknown group name gives an empty string, not null.
        /// </summary>
        public string getGroupText(string group_name)
        {
            string ret = "";
            if (Groups.ContainsKey(group_name))
            {
                ret = Groups[group_name].Label;
            }
            return ret;
        }

        public bool getGroupVisible(string group_name)
        {
            bool ret = false;
            if (Groups.ContainsKey(group_name))
            {
                ret = Groups[group_name].Status.Visible;
            }
            return ret;
        }

#region Button Definitions
        /// <summary>
        /// Arguments are visible, enabled, is-context-menu, method name on Logic, image resource
        /// suffix, screen tip and super tip; these menu buttons start visible but disabled.
        /// </summary>
        static public ButtonDefinition FilterMenuManager = new ButtonDefinition(true, false, false, "actionFilteringManager", "Filter.filter.png", "Filtering manager", "Show the filtering manager window");
        static public ButtonDefinition FilterMenuFilteringLog = new ButtonDefinition(true, false, false, "actionFilteringLog", "Filter.log.png", "Filtered log", "View filtered logs");
        static public ButtonDefinition FilterMenuYield = new ButtonDefinition(true, false, false, "actionYieldFilter", "Filter.do_filter.png", "Yield filter", "Execute yield filter on selected mail.");
        /// <summary>
        /// The context-menu variants share their Function with the menu buttons, but they are
        /// separate objects with their own Status and image.
        /// </summary>
        static public ButtonDefinition FilterContextYield = new ButtonDefinition(true, false, true, "actionYieldFilter", "Filter.do_filter_ps.png", "Yield filter(&Y)", "Execute yield filter on selected mail.");
        static public ButtonDefinition FilterMenuCross = new ButtonDefinition(true, false, false, "actionCrossFilter", "Filter.xross_filter.png", "Cross filter", "Edit cross filter rule associated with the specified folder.");
        static public ButtonDefinition FilterContextCross = new ButtonDefinition(true, false, true, "actionCrossFilter", "Filter.xross_filter_ps.png", "Cross filter(&X)", "Edit cross filter rule associated with the specified folder.");

        static GroupDefinition _FilterExplorerGroup = null;
        /// <summary>
        /// Created on first access and then reused. ctxBtnYieldFilter and ctxBtnYieldMultipleFilter
        /// map to the same FilterContextYield object, so they are shown and hidden together.
        /// </summary>
        static public GroupDefinition FilterExplorerGroup
        {
            get
            {
                if (_FilterExplorerGroup == null)
                {
                    // Group arguments are name, label, visible, enabled and buttons; this group
                    // starts visible but disabled.
                    _FilterExplorerGroup = new GroupDefinition("groupFilterExplorer", "Filter", true, false,
                        new Dictionary<string, ButtonDefinition>{
                        { "btnExplorerFilteringManager", TagDefinitions.FilterMenuManager},
                        {"btnExplorerFilterLog", TagDefinitions.FilterMenuFilteringLog},
                        {"ctxBtnYieldFilter", TagDefinitions.FilterContextYield},
                        {"ctxBtnYieldMultipleFilter", TagDefinitions.FilterContextYield},
                        {"ctxBtnXrossFilter", TagDefinitions.FilterContextCross}
                        });
                }
                return _FilterExplorerGroup;
            }
        }

        static public ButtonDefinition ButtonOptionLocale = new ButtonDefinition(true, false, false, "actionOptionLocale", "Common.locale.png", "Set locale", "Set the locale language to using addin.");
        static public ButtonDefinition ButtonOptionUpdateChecker = new ButtonDefinition(true, false, false, "actionOptionUpdateChecker", "Common.check_update.png", "Set periodic version check", "Set periodic version checker behavior.");
        static public ButtonDefinition ButtonOptionLogLevel = new ButtonDefinition(true, false, false, "actionOptionLogLevel", "Common.log.png", "Log Level", "Set the log level.");

        static GroupDefinition _AboutGroup = null;
        static public GroupDefinition AboutGroup
        {
            get
            {
                if (_AboutGroup == null)
                {
                    // Unlike the filter group, this one starts enabled. Several of its buttons are
                    // created inline, so they belong to this group alone. menuOption has an empty
                    // Function, so clicking it invokes nothing.
                    _AboutGroup = new GroupDefinition("groupAbout", "Other", true, true,
                        new Dictionary<string, ButtonDefinition>{
                        { "menuOption", new ButtonDefinition(true, true, false, "", "Common.global_setting.png", "Option", "The other options.")},
                        {"btnOptionLocale", TagDefinitions.ButtonOptionLocale},
                        {"btnOptionUpdateChecker", TagDefinitions.ButtonOptionUpdateChecker},
                        {"btnOptionLogLevel", TagDefinitions.ButtonOptionLogLevel},
                        { "btnHelp", new ButtonDefinition(true, true, false, "actionHelp", "Common.help.png", "Help", "View the help of this addin.")},
                        { "btnAbout", new ButtonDefinition(true, true, false, "actionAbout", "Common.about_s.png", "About", "About this addin")},
                        { "btnLicense", new ButtonDefinition(true, true, false, "actionLicense", "Common.license_s.png", "License", "Show your license information for to regist or update.")},
                        { "btnInformation", new ButtonDefinition(true, true, false, "actionInformation", "Common.information_s.png",  "Information", "Show the informations.")},
                        });
                }
                return _AboutGroup;
            }
        }

#endregion

#region private 
        /// <summary>
        /// A per-instance cache, unlike BizRibbon's static one; it loads the assembly named by the
        /// product's AddinDll on first use.
        /// </summary>
        Assembly _ResourceAssembly;
        private Assembly ResourceAssembly
        {
            get {
                if (_ResourceAssembly == null)
                {
                    _ResourceAssembly = Assembly.Load(((BizProduct)AddinLogic.ProductInformation).AddinDll);
                }
                return _ResourceAssembly;
            }
        }

        string _ResourceAssemblyName;
        private string ResourceAssemblyName
        {
            get
            {
                if (_ResourceAssemblyName == null)
                {
                    _ResourceAssemblyName = ResourceAssembly.GetName().Name;
                }
                return _ResourceAssemblyName;
            }
        }

        /// <summary>
        /// Resolves ResourceNamespaceName + ".Images." + name; for example "Filter.log.png" becomes
        /// ".Images.Filter.log.png" after the namespace. A missing resource gives a null stream,
        /// the Bitmap constructor then throws, and the catch turns that into a null image.
        /// </summary>
        private Bitmap getImageResource(string name)
        {
            Bitmap image = null;
            try
            {
                string resource_name = ((BizProduct)AddinLogic.ProductInformation).ResourceNamespaceName + ".Images."+name;
                image = new Bitmap(ResourceAssembly.GetManifestResourceStream(resource_name));
            } catch
            {
                image = null;
            }
            return image;
        }

        /// <summary>
        /// Scans every group and keeps the last match, so if two groups in this set hold the same
        /// Id, the one met last while enumerating Groups wins; no match gives null.
        /// </summary>
        private ButtonDefinition getButton(string id)
        {
            ButtonDefinition def = null;
            try
            {
                foreach (var group in Groups)
                {
                    var ui_group = group.Value;
                    if (ui_group.Buttons.ContainsKey(id))
                    {
                        def = ui_group.Buttons[id];
                    }
                }
            } catch
            {
                def = null;
            }
            return def;
        }
        #endregion

        #region public
        /// <summary>
        /// Unknown Ids read as hidden; setVisible and setEnabled do nothing for them.
        /// </summary>
        public bool getVisible(string id)
        {
            ButtonDefinition def = getButton(id);
            bool ret = (def != null) ? def.Status.Visible : false;
            return ret;
        }

        /// <summary>
        /// Because button objects are shared, this also changes every other Id and set that holds
        /// the same definition.
        /// </summary>
        public void setVisible(string id, bool flag)
        {
            ButtonDefinition def = getButton(id);
            if (def != null)
            {
                def.Status.Visible = flag;
            }
        }

        public bool getEnabled(string id)
        {
            ButtonDefinition def = getButton(id);
            bool ret = (def != null) ? def.Status.Enabled : false;
            return ret;
        }

        public void setEnabled(string id, bool flag)
        {
            ButtonDefinition def = getButton(id);
            if (def != null)
            {
                def.Status.Enabled = flag;
            }
        }


        /// <summary>
        /// Returns null for unknown Ids, so BizRibbon skips translation and hands Office no tip.
        /// </summary>
        public string getScreenTip(string id)
        {
            ButtonDefinition def = getButton(id);
            return (def != null) ? def.ScreenTip : null;
        }

        public string getSuperTip(string id)
        {
            ButtonDefinition def = getButton(id);
            return (def != null) ? def.SuperTip : null;
        }


        /// <summary>
        /// Null when the Id is unknown or its image resource cannot be loaded.
        /// </summary>
        public Bitmap getBitmap(string id)
        {
            ButtonDefinition def = getButton(id);
            Bitmap image = null;
            try
            {
                if (def != null)
                {
                    image = getImageResource(def.ImageName);
                }
            }
            catch
            {
                image = null;
            }
            return image;
        }


        /// <summary>
        /// Returns the method name that BizRibbon invokes on Logic by reflection: null for unknown
        /// Ids, and empty for buttons with no action.
        /// </summary>
        public string btnFunction(string id)
        {
            string ret = null;
            ButtonDefinition def = getButton(id);
            if (def != null)
            {
                ret = def.Function;
            }
            return ret;
        }
#endregion

    }

    /// <summary>
    /// Mutable flags held by reference; every holder of the same instance sees each change.
    /// </summary>
    public class RibbonStatus
    {
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public RibbonStatus(bool visible, bool enabled)
        {
            Visible = visible;
            Enabled = enabled;
        }
    }

    public class ButtonDefinition
    {
        public RibbonStatus Status { get;  set; }
        public bool IsContextMenu { get; set; }
        public string Function { get; set; }
        public string ImageName { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }

        public ButtonDefinition(bool visible, bool enabled, bool is_context, string function, string image_name, string screen_tip, string super_tip)
        {
            Status = new RibbonStatus(visible, enabled);
            IsContextMenu = is_context;
            Function = function;
            ImageName = image_name;
            ScreenTip = screen_tip;
            SuperTip = super_tip;
        }
    }

    public class GroupDefinition
    {
        public string Name { get; set; }
        public string Label { get; }
        public RibbonStatus Status { get; set; }
        public Dictionary<string, ButtonDefinition> Buttons { get; }

        public GroupDefinition(string name, string label, bool visible, bool enabled, Dictionary<string, ButtonDefinition> buttons)
        {
            Name = name;
            Label = label;
            Status = new RibbonStatus(visible, enabled);
            // Copies the dictionary itself, so later additions to the caller's dictionary do not
            // reach the group, but the ButtonDefinition values stay shared.
            Buttons = new Dictionary<string, ButtonDefinition>(buttons);
        }
    }
}
