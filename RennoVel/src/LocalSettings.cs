/*
 * Holds the per-user setting (locale, log level, settings version) and a settings file wrapper for
 * it. AddinLocalSettings<T>.Write raises OnAfterWrite with the outcome after SsSettings<T>.Write,
 * while WriteNoInvoke writes without raising the event.
 */
using Seal;
using System;
using SsSettings;
using System.Xml.Serialization;
using Seal.Slogger;

namespace RennoVel
{
  /// <summary>
  /// ソフト共通のローカル設定
  /// </summary>
  [Serializable()]
  public class AddinLocalSetting
  {
    [Serializable()]
    public class SecOption
    {
      public Seal.STranslator.ELocale Locale { get; set; }
      public int SettingsVersion { get; set; }
      /// <summary>
      /// Entries without a stored level fall back to warning level.
      /// </summary>
      public ELogLevel LogLevel { get; set; } = ELogLevel.ELOG_WARNING;
      public SecOption()
      {
      }
      public SecOption(SecOption src)
      {
        Locale = src.Locale;
        LogLevel = src.LogLevel;
        SettingsVersion = src.SettingsVersion;
      }
      /// <summary>
      /// Unlike the copy constructor, this leaves SettingsVersion unchanged, so copying user
      /// choices does not alter the stored version.
      /// </summary>
      public void CopyFrom(SecOption src)
      {
        this.Locale = src.Locale;
        this.LogLevel = src.LogLevel;
      }
    }

    public SecOption Option { get; set; }

    public AddinLocalSetting()
    {
      this.Option = new SecOption();
    }
    public AddinLocalSetting(AddinLocalSetting src)
    {
      // A new SecOption is made, so editing this copy leaves src untouched.
      this.Option = new SecOption(src.Option);
    }

  }

  /// <summary>
  /// ソフト使用の非記憶領域内の設定ファイルクラス
  /// </summary>
  public class AddinLocalSettings<T> : SsSettings<T>
    where T : new()
  {
    public event SettingEventHandler OnAfterWrite;
    public AddinLocalSettings(string filename)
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

    /// <summary>
    /// Returns the same result as Write, but handlers of OnAfterWrite are not called.
    /// </summary>
    public bool WriteNoInvoke()
    {
      return base.Write();
    }

  }
}
