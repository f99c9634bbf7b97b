using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;

namespace SsAddin.Logic.Filter
{
    // アカウント別の設定
    public class AccountRuleManager
    {
        /// <summary>
        /// Set nowhere in the code shown.
        /// </summary>
        Accounts Accounts;
        public List<AccountRuleInformation> AccountList { get; set; }
    }
}
