/*
 * Keeps five per-item flags and counters and stores them on a mail item as one comma-separated
 * extra header named by Header. Load reads the header through ItemInterface and parses it with
 * FromString. Save writes ToString back, so the two methods must keep the same field order.
 */
using System;

namespace SsAddin.Logic
{
    public partial class MailItemInfoHeader
    {
        public const string Header = "X-BizPlusInfo";
        BizLogic Logic;
        public bool IgnoreItemSend { get; set; }
        public uint Warnings { get; set; } // 警告通知回数(uint32warning)
        public bool AddedBcc { get; set; } // Bccを自動追加した(0:初期値、1切:)
        public bool AttachedOnce { get; set; } // 添付ファイルを一度処理した(0:初期値、1切:)
        public bool PassMail { get; set; } // 検査済みメール(1:切)

        public MailItemInfoHeader(BizLogic logic)
        {
            Logic = logic;
            IgnoreItemSend = false;
            Warnings = 0;
            AddedBcc = false;
            AttachedOnce = false;
            PassMail = false;
        }

        // 外部向け文字列
        // 1,22,0,0,0
        public override string ToString()
        {
            // Booleans become 1 or 0, and Warnings is written in decimal. With IgnoreItemSend set
            // and 22 warnings, the text is 1,22,0,0,0.
            return string.Format("{0},{1},{2},{3},{4}",
                    IgnoreItemSend ? "1" : "0",
                    Warnings,
                    AddedBcc ? "1" : "0",
                    AttachedOnce ? "1" : "0",
                    PassMail ? "1" : "0");
        }

        // 文字列から読み込む
        public void FromString(string str)
        {
            // Defaults are restored first, so a null string leaves every field at its initial
            // value.
            IgnoreItemSend = false;
            Warnings = 0;
            AddedBcc = false;
            AttachedOnce = false;
            PassMail = false;

            if (str != null)
            {
                try
                {
                    string[] values = str.Split(',');
                    uint value = 0;

                    // A failed TryParse sets value to 0, so a non-numeric field reads as false or
                    // zero. With fewer than five fields, the missing index throws and the catch
                    // swallows it, while fields already parsed keep their values. For example, 1,x
                    // gives IgnoreItemSend true and every other field at its default.
                    uint.TryParse(values[0], out value);
                    IgnoreItemSend = (0 != value);

                    uint.TryParse(values[1], out value);
                    Warnings = value;

                    uint.TryParse(values[2], out value);
                    AddedBcc = (0 != value);

                    uint.TryParse(values[3], out value);
                    AttachedOnce = (0 != value);

                    uint.TryParse(values[4], out value);
                    PassMail = (0 != value);
                }
                catch (Exception) { }
            }
        }

        // 読み込む
        public void Load(RennoVel.ItemInterface item)
        {
            string str = null;
            if (null != item)
            {
                // A null item skips the read, and FromString(null) then resets all fields.
                str = item.LoadExtraHeader(Header);
            }

            FromString(str);
        }

        public void Save(RennoVel.ItemInterface item)
        {
            item.SaveExtraHeader(Header, ToString());
        }
    }
}
