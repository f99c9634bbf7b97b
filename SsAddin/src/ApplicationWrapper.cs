using Microsoft.Office.Interop.Outlook;
using RennoVel;

namespace SsAddin
{
    /// <summary>アプリケーションのラッパークラス</summary>
    public class ApplicationWrapper : global::RennoVel.ApplicationWrapper
    {
        /// <summary>コンストラクタ</summary> 
        public ApplicationWrapper(AddinLogic logic, Microsoft.Office.Interop.Outlook.Application application) :
            base(logic, application)
        {
        }

        /// <summary>送信ボタンクリック時に発生するイベント</summary> 
        protected override void OnItemSend(object Item, ref bool Cancel)
        {
        }
    }
}
