/*
 * Describes one attachment and sums the sizes of Outlook attachments. getAttachmentSize walks an
 * Attachments collection, adds Size only for attachments stored by value, and releases each
 * attachment's COM wrapper as it goes.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Runtime.InteropServices;

namespace RennoVel
{
  public class AttachFileInfo
  {
    /// <summary>
    /// 表示用の名前
    /// </summary>
    public string DisplayName { get; set; }
    /// <summary>
    /// 添付ファイルのフルパス名
    /// </summary>
    public string FileName { get; set; }
    /// <summary>
    /// 添付ファイルのファイルサイズ
    /// </summary>
    public UInt64 Size { get; set; }
    /// <summary>
    /// 添付ファイルのインデックス番号
    /// </summary>
    public int AttachmentIndex { get; set; }
    /// <summary>
    /// ユーザー独自の付加情報
    /// </summary>
    public object Tag { get; set; }

    public AttachFileInfo()
    {
      this.DisplayName = null;
      this.FileName = null;
      this.Size = 0;
      // -1 is the value before any attachment index has been assigned.
      this.AttachmentIndex = -1;
      this.Tag = null;
    }

    public static UInt64 getAttachmentSize(Attachments attachments)
    {
      UInt64 size = 0;
      // A null collection gives a total of 0.
      if (attachments != null)
      {
        foreach (Attachment att in attachments)
        {
          try
          {
            if (att.Type == OlAttachmentType.olByValue)
              size += (UInt64)att.Size;
          }
          finally
          {
            // Runs even when reading Type or Size throws, so the exception still propagates but
            // the wrapper for that attachment is released first.
            if (Marshal.IsComObject(att)) Marshal.ReleaseComObject(att);
          }
        }
      }
      return size;
    }
  }
}
