/*
 * Creates the add-in's BizLogic once, on whichever comes first of Outlook's ribbon request and the
 * Startup event. It hands that one object both to the ribbon and to the startup code.
 * InternalStartup wires the Startup and Shutdown handlers.
 */
using System.Collections.Generic;
using System.Reflection;
using RennoVel;
using SsAddin.Ribbons;

namespace SsAddin
{
    public partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        internal BizLogic Logic { get; private set; }

        /// <summary>Outlook asks for the ribbon before Startup, so whichever comes first creates the logic.</summary>
        private BizLogic getLogic()
        {
            if (Logic == null)
            {
                // SetProduct runs before the BizLogic constructor, so the product is set when the
                // logic is built and when CreateRibbonExtensibilityObject later reads
                // ProductInformation.
                AddinLogic.SetProduct(new FilterProduct());
                Logic = new BizLogic(Assembly.GetExecutingAssembly());
            }
            return Logic;
        }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            BizLogic.AddIn_Startup(Application, getLogic());
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // Outlook no longer raises this event; the Application's Quit releases the wrappers.
        }

        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            BizLogic biz_logic = getLogic();
            // Only the Explorer ribbon gets definitions, holding the filter group and the about
            // group; the other five definition arguments passed to BizRibbon are null.
            var explorer_definitions = new TagDefinitions("Explorer",
                new List<GroupDefinition> { TagDefinitions.FilterExplorerGroup, TagDefinitions.AboutGroup });
            var ribbon = new BizRibbon(AddinLogic.ProductInformation.ProductNickname, explorer_definitions, null, null, null, null, null);
            // The ribbon is registered with the logic before it is returned to Outlook.
            biz_logic.setRibbon(ribbon);
            return ribbon;
        }

        #region VSTO で生成されたコード

        /// <summary>
        /// デザイナーのサポートに必要なメソッドです。
        /// このメソッドの内容をコード エディターで変更しないでください。
        /// </summary>
        protected override void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
