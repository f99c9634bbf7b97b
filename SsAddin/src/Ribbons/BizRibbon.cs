/*
 * Serves the Office ribbon callbacks for several Outlook windows. GetCustomUI picks an embedded
 * ribbon XML resource by ribbon ID, and the get* callbacks answer each control's label, image,
 * visibility and tips from one of up to six TagDefinitions sets. Most callbacks pick that set by
 * the control's Tag and then find the button by the control's Id, while group callbacks search
 * every set by Id. Ribbon_Load must run before Refresh can invalidate anything, and setLogic must
 * run before button clicks or setting changes, since those call into Logic directly. BeginUpdate
 * and EndUpdate nest through a stack, so only the outermost EndUpdate invalidates the ribbon.
 */
using Microsoft.Office.Core;
using SsAddin.Settings;
using RennoVel;
using Sealed;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SsAddin.Ribbons
{
    [ComVisible(true)]
    public partial class BizRibbon : IRibbonExtensibility
    {
        string _explorer_nickname;
        BizLogic Logic;
        TagDefinitions explorerDefinitions;
        TagDefinitions mailDefinitions;
        TagDefinitions meetingDefinitions;
        TagDefinitions appoinmentDefinitions;
        TagDefinitions messageDefinitions;
        TagDefinitions contactDefinitions;
        /// <summary>
        /// Holds only the definition sets that were not null, in constructor order; group lookups
        /// scan it and stop at the first set whose Groups holds the control Id.
        /// </summary>
        List<TagDefinitions> Tags;
        protected IRibbonUI ribbon;
        /// <summary>
        /// Nesting depth for BeginUpdate and EndUpdate; the pushed values are not read, and only
        /// the count matters.
        /// </summary>
        Stack<bool> Updating;

        /// <summary>
        /// Any definitions argument may be null; that window's controls then resolve to nothing in
        /// getTagDefinitions, and the set is left out of Tags.
        /// </summary>
        public BizRibbon(string nickname,
                            TagDefinitions explorer_definitions,
                            TagDefinitions mail_definitions,
                            TagDefinitions meeting_definitions,
                            TagDefinitions appointment_definitions,
                            TagDefinitions message_definitions,
                            TagDefinitions contact_definitions)
        {
            _explorer_nickname = nickname;
            Tags = new List<TagDefinitions>();
            explorerDefinitions = explorer_definitions;
            mailDefinitions = mail_definitions;
            meetingDefinitions = meeting_definitions;
            appoinmentDefinitions = appointment_definitions;
            messageDefinitions = message_definitions;
            contactDefinitions = contact_definitions;

            if (explorerDefinitions != null) Tags.Add(explorerDefinitions);
            if (mailDefinitions != null) Tags.Add(mailDefinitions);
            if (meetingDefinitions != null) Tags.Add(meetingDefinitions);
            if (appoinmentDefinitions != null) Tags.Add(appoinmentDefinitions);
            if (messageDefinitions != null) Tags.Add(messageDefinitions);
            if (contactDefinitions != null) Tags.Add(contactDefinitions);
            Updating = new Stack<bool>();
        }

        public void setLogic(BizLogic logic)
        {
            Logic = logic;
        }

        public void BeginUpdate()
        {
            Updating.Push(true);
        }

        /// <summary>
        /// Pops one level and invalidates only when the stack is then empty: Begin, Begin, End, End
        /// invalidates once, at the second End. An End with no matching Begin makes Pop throw on
        /// the empty stack; the catch treats that as depth zero, so it still refreshes.
        /// </summary>
        public void EndUpdate()
        {
            int count = 0;
            try
            {
                Updating.Pop();
                count = Updating.Count;
            }
            catch
            {
                count = 0;
            }
            if (count == 0)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Invalidate makes Office call the get* callbacks again; until Ribbon_Load has stored the
        /// IRibbonUI this does nothing.
        /// </summary>
        public void Refresh()
        {
            ribbon?.Invalidate();
        }

        /// <summary>
        /// Looks the text up inside the "Ribbons" group and returns it unchanged when Logic or its
        /// LanguageTranslator is missing, so labels fall back to the definition text.
        /// </summary>
        protected string tr(string text)
        {
            if ((Logic != null) && (Logic.LanguageTranslator != null))
            {
                Logic.LanguageTranslator.beginGroup("Ribbons");
                text = Logic.LanguageTranslator.tr(text);
                Logic.LanguageTranslator.endGroup();
            }
            return text;
        }

        public string getTabLabel(IRibbonControl control)
        {
            return tr(_explorer_nickname);
        }

        /// <summary>
        /// Maps the control's Tag attribute to one definitions set. Unknown tags, and sets that
        /// were passed in as null, both give null, which every caller treats as no image, hidden,
        /// disabled, no tip or no action.
        /// </summary>
        private TagDefinitions getTagDefinitions(string tag)
        {
            TagDefinitions definitions = null;
            switch (tag)
            {
                case "Explorer":
                    definitions = explorerDefinitions;
                    break;
                case "Mail":
                    definitions = mailDefinitions;
                    break;
                case "Appointment":
                    definitions = appoinmentDefinitions;
                    break;
                case "Meeting":
                    definitions = meetingDefinitions;
                    break;
                case "Message":
                    definitions = messageDefinitions;
                    break;
                case "Contact":
                    definitions = contactDefinitions;
                    break;
                default:
                    definitions = null;
                    break;
            }
            return definitions;
        }

        /// <summary>
        /// Ignores the Tag and searches every set by Id, so a group Id present in two sets resolves
        /// to the first one in Tags order; no match gives an empty label.
        /// </summary>
        public string getGroupText(IRibbonControl control)
        {
            string ret ="";
            string name = control.Id;
            foreach (var def in Tags)
            {
                if (def?.Groups.ContainsKey(name) == true)
                {
                    ret = tr(def.Groups[name].Label);
                    break;
                }
            }
            return ret;
        }

         /// <summary>
         /// Uses the same first-match search as getGroupText; a group found in no set is hidden.
         /// </summary>
         public bool getGroupVisible(IRibbonControl control)
        {
            bool ret = false;
            string name = control.Id;
            foreach (var def in Tags)
            {
                if (def?.Groups.ContainsKey(name) == true)
                {
                    ret = def.Groups[name].Status.Visible;
                    break;
                }
            }
            return ret;
        }

        public Bitmap getRibbonButtonImage(IRibbonControl control)
        {
            Bitmap image = null;
            TagDefinitions definitions = getTagDefinitions(control.Tag);
            if (definitions != null)
            {
                image = definitions.getBitmap(control.Id);
            }
            return image;
        }

        public bool getVisible(IRibbonControl control)
        {
            bool ret = false;
            TagDefinitions definitions = getTagDefinitions(control.Tag);
            if (definitions != null)
            {
                ret = definitions.getVisible(control.Id);
            }
            return ret;
        }

        public bool getEnabled(IRibbonControl control)
        {
            bool ret = false;
            TagDefinitions definitions = getTagDefinitions(control.Tag);
            if (definitions != null)
            {
                ret = definitions.getVisible(control.Id);
            }
            return ret;
        }

        /// <summary>
        /// Labels reuse the screen tip text, so a button's caption and its tip are the same
        /// translated string.
        /// </summary>
        public string getLabelText(IRibbonControl control)
        {
            return getScreenTip(control);
        }

        public string getScreenTip(IRibbonControl control)
        {
            string ret = null;
            TagDefinitions definitions = getTagDefinitions(control.Tag);
            if (definitions != null)
            {
                ret = definitions.getScreenTip(control.Id);
            }
            if (ret != null)
            {
                ret = tr(ret);
            }
            return ret;
        }

        public string getSuperTip(IRibbonControl control)
        {
            string ret = null;
            TagDefinitions definitions = getTagDefinitions(control.Tag);
            if (definitions != null)
            {
                ret = definitions.getSuperTip(control.Id);
            }
            if (ret != null)
            {
                ret = tr(ret);
            }
            return ret;
        }

        /// <summary>
        /// Does nothing unless Logic reports the add-in enabled. The button's Function names a
        /// public method on Logic's runtime type that takes the control as its only argument. An
        /// empty name or a missing method does nothing. Exceptions from the lookup or the call,
        /// including those that Invoke wraps, are logged by message and not propagated.
        /// </summary>
        public void onRibbonButtonClick(IRibbonControl control)
        {
            if (!Logic.CheckAddinEnabled()) return;
            TagDefinitions definitions = getTagDefinitions(control.Tag);
            if (definitions != null)
            {
                string function = definitions.btnFunction(control.Id);
                if (!string.IsNullOrEmpty(function))
                {
                    try
                    {
                        var mi = Logic.GetType().GetMethod(function);
                        if (mi != null)
                            mi.Invoke(Logic, new object[] { control });
                    }
                    catch (Exception ex)
                    {
                        Logic?.ErrorLog(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Each supported Outlook window ID maps to its own XML resource. Any other ID returns an
        /// empty string, and a missing resource returns null from GetResourceText.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            string ret = "";

            if (ribbonID == "Microsoft.Outlook.Explorer")
            {
                ret = GetResourceText(path_build("BizRibbon.xml"));
            } else  if (ribbonID == "Microsoft.Outlook.Mail.Compose")
            {
                ret = GetResourceText(path_build("BizRibbonMail.xml"));
            }
            else if (ribbonID == "Microsoft.Outlook.MeetingRequest.Send")
            {
                ret = GetResourceText(path_build("BizRibbonMeeting.xml"));
            }
            else if (ribbonID == "Microsoft.Outlook.Appointment")
            {
                ret = GetResourceText(path_build("BizRibbonAppointment.xml"));
            }
            else if (ribbonID == "Microsoft.Outlook.Mail.Read")
            {
                ret = GetResourceText(path_build("BizRibbonMessage.xml"));
            }
            else if (ribbonID == "Microsoft.Outlook.Contact")
            {
                ret = GetResourceText(path_build("BizRibbonContact.xml"));
            }

            return ret;
        }

        /// <summary>
        /// Builds the manifest resource name; for example "BizRibbonMail.xml" becomes
        /// ResourceNamespaceName + ".Ribbons.BizRibbonMail.xml", which must match the embedded name
        /// exactly, case included.
        /// </summary>
        private string path_build(string v)
        {
            return ((BizProduct)AddinLogic.ProductInformation).ResourceNamespaceName + ".Ribbons." + v;
        }

        /// <summary>
        /// Static, so every BizRibbon shares it; it is loaded on first use from the assembly named
        /// by the product's AddinDll and cached afterwards.
        /// </summary>
        static Assembly _ResourceAssembly = null;
        static Assembly ResourceAssembly
        {
            get {
                if (_ResourceAssembly == null)
                {
                    _ResourceAssembly = Assembly.Load(((BizProduct)AddinLogic.ProductInformation).AddinDll);
                }
                return _ResourceAssembly; }
        }
        /// <summary>
        /// Returns null when no resource has that name or reading it throws; failures while loading
        /// the assembly or opening the stream happen outside the try and are not caught here.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            String result = null;
            using (Stream stream = ResourceAssembly.GetManifestResourceStream(resourceName))
            {
                try
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            result = reader.ReadToEnd();
                        }
                    }
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// The stored IRibbonUI is what Refresh later invalidates.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
        }

        /// <summary>
        /// Brackets the work in an update, so the nested OnLicenseChanged only drops the depth from
        /// two to one and the single invalidation happens at the final EndUpdate here. The license
        /// is checked again only when BizLogic.InitialLicenseInfo is set. Errors are logged, and
        /// finally still ends the update.
        /// </summary>
        public void OnSettingChanged()
        {
            try
            {
                BeginUpdate();

                var active = Logic.UseFilter;
                var prev = BizLogic.InitialLicenseInfo;
                if (prev != null)
                {
                    OnLicenseChanged(Logic.CheckLicense());
                }
            }
            catch (Exception ex)
            {
                Logic?.ErrorLog(ex.Message);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Sets the group's tab visibility and, separately, the visibility of only its context-menu
        /// buttons; other buttons keep their own state.
        /// </summary>
        private void setGroupAndContextVisible(GroupDefinition group, bool tab_visible, bool context_visible)
        {
            group.Status.Visible = tab_visible;
            foreach (var button in group.Buttons)
            {
                if (button.Value.IsContextMenu)
                {
                    button.Value.Status.Visible = context_visible;
                }
            }
        }

        /// <summary>
        /// The linfo argument is not read: visibility follows Logic.UseFilter alone. The three
        /// targets are static shared objects, so every group dictionary that references them sees
        /// the change once the outer EndUpdate invalidates the ribbon.
        /// </summary>
        public void OnLicenseChanged(LicenseInfo linfo)
        {
            try
            {
                BeginUpdate();

                var active = Logic.UseFilter;
                TagDefinitions.FilterExplorerGroup.Status.Visible = active;
                TagDefinitions.FilterContextCross.Status.Visible = active;
                TagDefinitions.FilterContextYield.Status.Visible = active;
            }
            catch (Exception ex)
            {
                Logic?.ErrorLog(ex.Message);
            }
            finally
            {
                EndUpdate();
            }
        }
    }

}
