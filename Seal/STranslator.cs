/*
 * Translates UI text from English source strings into one target language read from XML, and
 * offers a dialog for choosing the UI language. XmlTranslator fills a global table and named group
 * tables from each loaded document, and later loads overwrite entries with equal sources. A caller
 * opens a group with beginGroup before translating a form and closes it with endGroup, so tr looks
 * in the innermost open group first, then in the global table, and otherwise returns the text
 * unchanged. tr_controls applies tr across a whole control tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Seal.Slogger;

namespace Seal.STranslator
{
    /// <summary>
    /// UI language choice; Auto (0) follows Outlook's UI language.
    /// </summary>
    public enum ELocale
    {
        Auto = 0,
        English,
        Japanese
    }

    public static class Translator
    {
        public static uint GetLcid(ELocale locale)
        {
            // Japanese gives 1041; every other value, Auto included, gives 1033, so resolving Auto
            // to Outlook's language happens elsewhere.
            return locale == ELocale.Japanese ? 1041u : 1033u;
        }
    }

    /// <summary>
    /// Maps English source texts to one target language, read from
    /// &lt;translations&gt;&lt;text source="..."&gt;...&lt;/text&gt;&lt;group name="..."&gt;...&lt;/group&gt;&lt;/translations&gt;.
    /// Lookups use the innermost open group first, then the global entries.
    /// </summary>
    public class XmlTranslator
    {
        private readonly Dictionary<string, string> Globals = new Dictionary<string, string>();
        private readonly Dictionary<string, Dictionary<string, string>> Groups = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Only the top of the stack is searched, so an inner group hides an outer one completely
        /// rather than falling back to it.
        /// </summary>
        private readonly Stack<string> GroupStack = new Stack<string>();

        public XmlTranslator(string filename)
        {
            Load(XDocument.Load(filename));
        }

        public XmlTranslator(StreamReader reader)
        {
            Load(XDocument.Load(reader));
        }

        /// <summary>
        /// Merges another translation file; its entries replace equal sources.
        /// </summary>
        public bool Include(StreamReader reader)
        {
            // A parse failure returns false here, while the constructors let the same exception
            // propagate.
            try
            {
                Load(XDocument.Load(reader));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Load(XDocument doc)
        {
            foreach (var element in doc.Root.Elements())
            {
                if (element.Name.LocalName == "text")
                {
                    AddText(Globals, element);
                }
                else if (element.Name.LocalName == "group")
                {
                    // A group without a name attribute goes into the "" table, the same one that
                    // beginGroup(null) selects.
                    string name = (string)element.Attribute("name") ?? "";
                    // Groups with the same name, in one file or across included files, merge into
                    // a single table.
                    if (!Groups.TryGetValue(name, out var group))
                    {
                        Groups[name] = group = new Dictionary<string, string>();
                    }
                    // Only direct text children are read, so a group nested inside a group is
                    // ignored.
                    foreach (var text in element.Elements("text"))
                    {
                        AddText(group, text);
                    }
                }
            }
        }

        private static void AddText(Dictionary<string, string> table, XElement text)
        {
            string source = (string)text.Attribute("source");
            // Entries without a source attribute are skipped; for a duplicate source the last one
            // read wins.
            if (source != null)
            {
                table[source] = text.Value;
            }
        }

        public void beginGroup(string name)
        {
            GroupStack.Push(name ?? "");
        }

        public void endGroup()
        {
            if (GroupStack.Count > 0)
            {
                GroupStack.Pop();
            }
        }

        public string tr(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Null becomes "" and an empty string stays empty, so callers never get null back.
                return text ?? "";
            }
            string result;
            // With group "FormLogLevel" open, "OK" returns that group's entry if there is one,
            // then the global entry, and otherwise "OK" itself.
            if (GroupStack.Count > 0 && Groups.TryGetValue(GroupStack.Peek(), out var group) && group.TryGetValue(text, out result))
            {
                return result;
            }
            return Globals.TryGetValue(text, out result) ? result : text;
        }

        /// <summary>
        /// Translates the control's text and, recursively, its children, menu and tool strip
        /// items, context menus and list view columns. Text boxes keep their content.
        /// </summary>
        public void tr_controls(Control control)
        {
            // Text boxes are skipped so user-entered content is never treated as a source string.
            if (!(control is TextBoxBase))
            {
                control.Text = tr(control.Text);
            }
            if (control is ToolStrip strip)
            {
                tr_items(strip.Items);
            }
            if (control.ContextMenuStrip != null)
            {
                tr_items(control.ContextMenuStrip.Items);
            }
            if (control is ListView list)
            {
                foreach (ColumnHeader column in list.Columns)
                {
                    column.Text = tr(column.Text);
                }
            }
            foreach (Control child in control.Controls)
            {
                tr_controls(child);
            }
        }

        private void tr_items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                // Text and combo boxes keep their content but still have their tooltips
                // translated.
                if (!(item is ToolStripTextBox || item is ToolStripComboBox))
                {
                    item.Text = tr(item.Text);
                }
                item.ToolTipText = tr(item.ToolTipText);
                if (item is ToolStripDropDownItem drop)
                {
                    tr_items(drop.DropDownItems);
                }
            }
        }
    }

    /// <summary>
    /// Lets the user choose the UI language (Auto, English or Japanese).
    /// </summary>
    public class FormLanguage : Form
    {
        private readonly ComboBox LocaleBox;
        /// <summary>
        /// The cast relies on the items being added in enum order (Auto, English, Japanese); with
        /// nothing selected it yields -1.
        /// </summary>
        public ELocale Locale => (ELocale)LocaleBox.SelectedIndex;

        public FormLanguage(ELocale current, XmlTranslator tr)
        {
            Name = "FormLanguage";
            Text = "Language";
            LocaleBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(12, 12), Width = 260 };
            LocaleBox.Items.AddRange(new object[] { "Auto", "English", "Japanese" });
            DialogFormLayout.Build(this, tr, LocaleBox);
            // The selection is set after Build has rewritten the items with their translations;
            // current must lie in 0..2.
            LocaleBox.SelectedIndex = (int)current;
        }
    }
}
