/*
 * Puts this add-in's name and version at the front of the item's X-Mailer-Addin header and keeps
 * the entries others placed there. Save reads the current header, make_addin_header rebuilds it,
 * and the result is written back.
 */
using RennoVel;
using System;

namespace SsAddin.Logic
{
    // $X-Mailer-Addin使用
    public partial class MailerAddinHeader
    {
        public const string Header = "X-Mailer-Addin";
        BizLogic Logic;

        public MailerAddinHeader(BizLogic logic)
        {
            this.Logic = logic;
        }

        //文字列を作ってセットする
        // X-Mailer-Addin
        // %{X-Mailer-Addin}l,SsAddin1.0.0.0
        public void Save(ItemInterface item)
        {
            string addin_header = make_addin_header(item.LoadExtraHeader(Header));
            item.SaveExtraHeader(Header, addin_header);
        }

        //文字列を作る処理
        private string make_addin_header(string value)
        {
            // This stays empty if formatting fails, and the header is then saved empty.
            string result = "";
            if (value == null)
            {
                value = "";
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // This add-in's own earlier entry is removed with its comma, so a saved item
                    // carries it once.
                    int i = value.IndexOf(Logic.AddinFileNode + " ", StringComparison.OrdinalIgnoreCase);
                    if (0 <= i)
                    {
                        // Example with node N and version V: in A 1,N 0.9,B 2, N is found at 4 and
                        // the comma at 9. Removing N 0.9 with its comma leaves A 1,B 2, and the
                        // result is N V,A 1,B 2.
                        int j = value.IndexOf(',', i);
                        if (i < j)
                        {
                            value = value.Remove(i, j - i + 1);
                        }
                        else
                        {
                            // The entry was last, so everything from it onward is dropped, along
                            // with the comma before it: A 1,N 0.9 becomes A 1.
                            value = value.Remove(i).TrimEnd(',');
                        }
                    }
                }
            }
            try
            {
                string addin_entry = string.Format("{0} {1}", Logic.AddinFileNode, Logic.AddinVersion);

                if (!string.IsNullOrEmpty(value))
                {
                    result = string.Join(",", addin_entry, value);
                }
                else
                {
                    result = addin_entry;
                }
            }
            catch (Exception ex)
            {
                Logic.ErrorLog(ex.Message);
            }
            return result;
        }
    }
}
