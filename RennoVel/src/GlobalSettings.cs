/*
 * Holds the program-wide setting, a SecOption whose LastUpdate starts at DateTime.MinValue, and a
 * settings file wrapper for it. AddinGlobalSettings<T>.Write delegates to SsSettings<T>.Write and
 * then raises OnAfterWrite with the outcome.
 */
using Seal;
using Seal.Slogger;
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using SsSettings;
using Microsoft.Win32;

namespace RennoVel
{
  /// <summary>
  /// ソフト共通のグローバル設定
  /// </summary>
  [Serializable()]
  public class AddinGlobalSetting
  {
    [Serializable()]
    public class SecOption
    {
      public SsType<DateTime> LastUpdate { get; set; }
      public SecOption()
      {
        LastUpdate = new SsType<DateTime>(DateTime.MinValue);
      }
      public SecOption(SecOption src)
      {
        LastUpdate = src.LastUpdate;
      }
    }
    
    public SecOption Option { get; set; }

    public AddinGlobalSetting()
    {
      this.Option = new SecOption();
    }
    public AddinGlobalSetting(AddinGlobalSetting src)
    {
      // SecOption is a class, so the copy shares src's Option instance, and changes through either
      // object affect both.
      this.Option = src.Option;
    }

  }

  /// <summary>
  /// ソフト使用の非記憶領域内の設定ファイルクラス
  /// </summary>
  public class AddinGlobalSettings<T> : SsSettings<T> where T : new()
  {
    public event SettingEventHandler OnAfterWrite;
    public AddinGlobalSettings(string filename)
      : base(filename)
    {
    }

    public override bool Write()
    {
      bool res = base.Write();
      if (OnAfterWrite != null)
        OnAfterWrite(this, new SettingEventArgs(res ? null : "Failed", false));
      return res;
    }    
  }
}
