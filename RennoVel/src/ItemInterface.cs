/*
 * Wraps one Outlook mail, meeting or appointment item so the rest of the add-in can act on it
 * without knowing its COM type. Most methods switch on ItemType, cast OutlookItem to the matching
 * interface and call the same-named Outlook member, so the item's real type must agree with
 * ItemType. Failures are caught and logged through Logger or Logic, and the method returns null,
 * false, 0 or leaves its ref arguments unchanged. Getters hand out COM objects that the caller
 * must pass to Logic.ReleaseComObject. Helpers that fetch such objects for their own use release
 * them in finally. Event hookups made by a set method are undone by the matching reset method
 * given the same delegate instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Text.RegularExpressions;

namespace RennoVel
{
    /// <summary>
    /// ItemInterfaceクラス
    /// </summary>
    public class ItemInterface : ItemAccessor
    {
        /// <summary>
        /// A one-element array whose only entry is Globals.SchemaNames, in the shape
        /// PropertyAccessor.GetProperties expects. existsHeader reads slot 0 of the result, so that
        /// slot lines up with this single entry.
        /// </summary>
        protected object[] SchemaNames = new object[] { Globals.SchemaNames };
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logic">AddinLogicクラス</param> 
        /// <param name="outlook_item">アイテム もしくは インスペクタのCurrentItem</param> 
        /// <param name="is_inline">フォーム表示の時 "true"。ポップアップ表示の時 "false"</param> 
        public ItemInterface(AddinLogic logic, dynamic outlook_item, bool is_inline) : base(logic, (object)outlook_item, is_inline) { }
        /// <summary>
        /// Decides from an Outlook message class string whether the item is one this code handles.
        /// Null or empty gives false. Comparisons are case-sensitive, so "ipm.note" is rejected.
        /// </summary>
        public virtual bool IsTargetMessageClass(string messageClass)
        {
            if (string.IsNullOrEmpty(messageClass))
                return false;

            // Mail is accepted only on an exact match, so a derived class such as "IPM.Note.X"
            // returns false.
            if (messageClass == "IPM.Note")
                return true;

            // Appointments and meeting messages are matched by prefix, because IndexOf returning 0
            // means the string starts there. So "IPM.Appointment.X" and
            // "IPM.Schedule.Meeting.Request" both return true.
            if (messageClass.IndexOf("IPM.Appointment") == 0)
                return true;
            if (messageClass.IndexOf("IPM.Schedule.Meeting") == 0)
                return true;

            return false;
        } // IsTargetMessageClass
        /// <summary>
        /// Replyイベントデリゲート
        /// </summary>
        /// <param name="handler">デリゲート</param>
        /// <returns>void</returns>
        public void setReplyDelegate(Microsoft.Office.Interop.Outlook.ItemEvents_10_ReplyEventHandler handler)
        {
            // Attaches a Reply handler to the COM item's ItemEvents_10_Event source. Only mail and
            // meeting items are hooked. Any other ItemType falls to the silent default, and any
            // exception is logged as a comment without being rethrown.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        // The cast uses 'as', so if OutlookItem is not really a MailItem, null
                        // reaches AddEventHandler and the resulting exception goes to the catch
                        // below.
                        Microsoft.Office.Interop.Outlook.MailItem mailItem = OutlookItem as Microsoft.Office.Interop.Outlook.MailItem;
                        Type type_mail = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        // ComAwareEventInfo binds to the event by its name on the COM event
                        // interface. The string must match an ItemEvents_10_Event member exactly,
                        // or the constructor cannot find it.
                        System.Runtime.InteropServices.ComAwareEventInfo e_mail = new System.Runtime.InteropServices.ComAwareEventInfo(type_mail, "Reply");
                        e_mail.AddEventHandler(mailItem, handler);
                        break;
                    case EItemType.MEETINGITEM:
                        Microsoft.Office.Interop.Outlook.MeetingItem meetingItem = OutlookItem as Microsoft.Office.Interop.Outlook.MeetingItem;
                        Type type_meeting = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_meeting = new System.Runtime.InteropServices.ComAwareEventInfo(type_meeting, "Reply");
                        e_meeting.AddEventHandler(meetingItem, handler);
                        break;
                    // Appointments and unknown types get no Reply hookup and no log entry here.
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog(e.Message);
                }
            }
        }
        /// <summary>
        /// Replyイベントデリゲートリセット
        /// </summary>
        /// <param name="handler">デリゲート</param>
        /// <returns>void</returns>
        public void resetReplyDelegate(Microsoft.Office.Interop.Outlook.ItemEvents_10_ReplyEventHandler handler)
        {
            // Removes a Reply handler. The delegate must be the same instance that was passed to
            // setReplyDelegate, or nothing is detached. Type handling and error logging mirror the
            // set method.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        Microsoft.Office.Interop.Outlook.MailItem mailItem = OutlookItem as Microsoft.Office.Interop.Outlook.MailItem;
                        Type type_mail = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_mail = new System.Runtime.InteropServices.ComAwareEventInfo(type_mail, "Reply");
                        e_mail.RemoveEventHandler(mailItem, handler);
                        break;
                    case EItemType.MEETINGITEM:
                        Microsoft.Office.Interop.Outlook.MeetingItem meetingItem = OutlookItem as Microsoft.Office.Interop.Outlook.MeetingItem;
                        Type type_meeting = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_meeting = new System.Runtime.InteropServices.ComAwareEventInfo(type_meeting, "Reply");
                        e_meeting.RemoveEventHandler(meetingItem, handler);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog(e.Message);
                }
            }
        }

        /// <summary>
        /// ReplyAllイベントデリゲート
        /// </summary>
        /// <param name="handler">デリゲート</param>
        /// <returns>void</returns>
        public void setReplyAllDelegate(Microsoft.Office.Interop.Outlook.ItemEvents_10_ReplyAllEventHandler handler)
        {
            // Same pattern as setReplyDelegate, but for the ReplyAll event. Only mail and meeting
            // items take part.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        Microsoft.Office.Interop.Outlook.MailItem mailItem = OutlookItem as Microsoft.Office.Interop.Outlook.MailItem;
                        Type type_mail = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_mail = new System.Runtime.InteropServices.ComAwareEventInfo(type_mail, "ReplyAll");
                        e_mail.AddEventHandler(mailItem, handler);
                        break;
                    case EItemType.MEETINGITEM:
                        Microsoft.Office.Interop.Outlook.MeetingItem meetingItem = OutlookItem as Microsoft.Office.Interop.Outlook.MeetingItem;
                        Type type_meeting = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_meeting = new System.Runtime.InteropServices.ComAwareEventInfo(type_meeting, "ReplyAll");
                        e_meeting.AddEventHandler(meetingItem, handler);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog(e.Message);
                }
            }
        }
        /// <summary>
        /// ReplyAllイベントデリゲートリセット
        /// </summary>
        /// <param name="handler">デリゲート</param>
        /// <returns>void</returns>
        public void resetReplyAllDelegate(Microsoft.Office.Interop.Outlook.ItemEvents_10_ReplyAllEventHandler handler)
        {
            // Detaches a ReplyAll handler added by setReplyAllDelegate. It needs the same delegate
            // instance to remove it.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        Microsoft.Office.Interop.Outlook.MailItem mailItem = OutlookItem as Microsoft.Office.Interop.Outlook.MailItem;
                        Type type_mail = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_mail = new System.Runtime.InteropServices.ComAwareEventInfo(type_mail, "ReplyAll");
                        e_mail.RemoveEventHandler(mailItem, handler);
                        break;
                    case EItemType.MEETINGITEM:
                        Microsoft.Office.Interop.Outlook.MeetingItem meetingItem = OutlookItem as Microsoft.Office.Interop.Outlook.MeetingItem;
                        Type type_meeting = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_meeting = new System.Runtime.InteropServices.ComAwareEventInfo(type_meeting, "ReplyAll");
                        e_meeting.RemoveEventHandler(meetingItem, handler);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog(e.Message);
                }
            }
        }
        /// <summary>
        /// Forwardイベントデリゲート
        /// </summary>
        /// <param name="handler">デリゲート</param>
        /// <returns>void</returns>
        public void setForwardDelegate(Microsoft.Office.Interop.Outlook.ItemEvents_10_ForwardEventHandler handler)
        {
            // Hooks the Forward event of a mail or meeting item. Other types are skipped without
            // logging.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        Microsoft.Office.Interop.Outlook.MailItem mailItem = OutlookItem as Microsoft.Office.Interop.Outlook.MailItem;
                        Type type_mail = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_mail = new System.Runtime.InteropServices.ComAwareEventInfo(type_mail, "Forward");
                        e_mail.AddEventHandler(mailItem, handler);
                        break;
                    case EItemType.MEETINGITEM:
                        Microsoft.Office.Interop.Outlook.MeetingItem meetingItem = OutlookItem as Microsoft.Office.Interop.Outlook.MeetingItem;
                        Type type_meeting = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_meeting = new System.Runtime.InteropServices.ComAwareEventInfo(type_meeting, "Forward");
                        e_meeting.AddEventHandler(meetingItem, handler);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog(e.Message);
                }
            }
        }
        /// <summary>
        /// Forwardイベントデリゲートリセット
        /// </summary>
        /// <param name="handler">デリゲート</param>
        /// <returns>void</returns>
        public void resetForwardDelegate(Microsoft.Office.Interop.Outlook.ItemEvents_10_ForwardEventHandler handler)
        {
            // Detaches a Forward handler added by setForwardDelegate. It needs the same delegate
            // instance.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        Microsoft.Office.Interop.Outlook.MailItem mailItem = OutlookItem as Microsoft.Office.Interop.Outlook.MailItem;
                        Type type_mail = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_mail = new System.Runtime.InteropServices.ComAwareEventInfo(type_mail, "Forward");
                        e_mail.RemoveEventHandler(mailItem, handler);
                        break;
                    case EItemType.MEETINGITEM:
                        Microsoft.Office.Interop.Outlook.MeetingItem meetingItem = OutlookItem as Microsoft.Office.Interop.Outlook.MeetingItem;
                        Type type_meeting = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                        System.Runtime.InteropServices.ComAwareEventInfo e_meeting = new System.Runtime.InteropServices.ComAwareEventInfo(type_meeting, "Forward");
                        e_meeting.RemoveEventHandler(meetingItem, handler);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog(e.Message);
                }
            }
        }
        /// <summary>
        /// 添付ファイルイベントデリゲート
        /// </summary>
        /// <param name="delegateBeforeAttachmentAdd">BeforeAttachmentAddイベント用デリゲート</param>
        /// <param name="delegateAttachmentAdd">AttachmentAddイベント用デリゲート</param>
        /// <param name="delegateAttachmentRemove">AttachmentRemoveイベント用デリゲート</param>
        /// <param name="delegateBeforeAttachmentSave">BeforeAttachmentSaveイベント用デリゲート</param>
        /// <returns>void</returns>
        public void setAttachmentDelegates(Microsoft.Office.Interop.Outlook.ItemEvents_10_BeforeAttachmentAddEventHandler delegateBeforeAttachmentAdd, Microsoft.Office.Interop.Outlook.ItemEvents_10_AttachmentAddEventHandler delegateAttachmentAdd, Microsoft.Office.Interop.Outlook.ItemEvents_10_AttachmentRemoveEventHandler delegateAttachmentRemove, Microsoft.Office.Interop.Outlook.ItemEvents_10_BeforeAttachmentSaveEventHandler delegateBeforeAttachmentSave)
        {
            // Hooks up to four attachment events in one call. Each delegate is optional: a null
            // one is skipped, so callers can subscribe to any subset. Unlike the reply and forward
            // methods, appointments are supported here, and an unsupported type is logged as an
            // error.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        if (delegateBeforeAttachmentAdd != null)
                        {
                            Type typeMail_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MailAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeMail_Add, "BeforeAttachmentAdd");
                            // A direct cast is used here, so a mismatch between ItemType and the
                            // real COM type throws InvalidCastException. The catch below logs it,
                            // and the delegates that were not yet processed stay unhooked.
                            e_MailAdd.AddEventHandler((Outlook.MailItem)OutlookItem, delegateBeforeAttachmentAdd);
                        }
                        if (delegateAttachmentAdd != null)
                        {
                            Type typeMail_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MailAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeMail_Add, "AttachmentAdd");
                            e_MailAdd.AddEventHandler((Outlook.MailItem)OutlookItem, delegateAttachmentAdd);
                        }
                        if (delegateAttachmentRemove != null)
                        {
                            Type typeMail_Remove = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MailRemove = new System.Runtime.InteropServices.ComAwareEventInfo(typeMail_Remove, "AttachmentRemove");
                            e_MailRemove.AddEventHandler((Outlook.MailItem)OutlookItem, delegateAttachmentRemove);
                        }
                        if (delegateBeforeAttachmentSave != null)
                        {
                            Type typeMail_Save = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MailSave = new System.Runtime.InteropServices.ComAwareEventInfo(typeMail_Save, "BeforeAttachmentSave");
                            e_MailSave.AddEventHandler((Outlook.MailItem)OutlookItem, delegateBeforeAttachmentSave);
                        }
                        break;
                    case EItemType.MEETINGITEM:
                        if (delegateBeforeAttachmentAdd != null)
                        {
                            Type typeMeeting_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MeetingAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeMeeting_Add, "BeforeAttachmentAdd");
                            e_MeetingAdd.AddEventHandler((Outlook.MeetingItem)OutlookItem, delegateBeforeAttachmentAdd);
                        }
                        if (delegateAttachmentAdd != null)
                        {
                            Type typeMeeting_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MeetingAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeMeeting_Add, "AttachmentAdd");
                            e_MeetingAdd.AddEventHandler((Outlook.MeetingItem)OutlookItem, delegateAttachmentAdd);
                        }
                        if (delegateAttachmentRemove != null)
                        {
                            Type typeMeeting_Remove = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MeetingRemove = new System.Runtime.InteropServices.ComAwareEventInfo(typeMeeting_Remove, "AttachmentRemove");
                            e_MeetingRemove.AddEventHandler((Outlook.MeetingItem)OutlookItem, delegateAttachmentRemove);
                        }
                        if (delegateBeforeAttachmentSave != null)
                        {
                            Type typeMeeting_Save = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MeetingSave = new System.Runtime.InteropServices.ComAwareEventInfo(typeMeeting_Save, "BeforeAttachmentSave");
                            e_MeetingSave.AddEventHandler((Outlook.MeetingItem)OutlookItem, delegateBeforeAttachmentSave);
                        }
                        break;
                    // Appointments expose the same ItemEvents_10_Event interface, so the same four
                    // event names are used with an AppointmentItem target.
                    case EItemType.APPOINTMENTITEM:
                        if (delegateBeforeAttachmentAdd != null)
                        {
                            Type typeAppointment_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_AppointmentAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeAppointment_Add, "BeforeAttachmentAdd");
                            e_AppointmentAdd.AddEventHandler((Outlook.AppointmentItem)OutlookItem, delegateBeforeAttachmentAdd);
                        }
                        if (delegateAttachmentAdd != null)
                        {
                            Type typeAppointment_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_AppointmentAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeAppointment_Add, "AttachmentAdd");
                            e_AppointmentAdd.AddEventHandler((Outlook.AppointmentItem)OutlookItem, delegateAttachmentAdd);
                        }
                        if (delegateAttachmentRemove != null)
                        {
                            Type typeAppointment_Remove = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_AppointmentRemove = new System.Runtime.InteropServices.ComAwareEventInfo(typeAppointment_Remove, "AttachmentRemove");
                            e_AppointmentRemove.AddEventHandler((Outlook.AppointmentItem)OutlookItem, delegateAttachmentRemove);
                        }
                        if (delegateBeforeAttachmentSave != null)
                        {
                            Type typeAppointment_Save = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_AppointmentSave = new System.Runtime.InteropServices.ComAwareEventInfo(typeAppointment_Save, "BeforeAttachmentSave");
                            e_AppointmentSave.AddEventHandler((Outlook.AppointmentItem)OutlookItem, delegateBeforeAttachmentSave);
                        }
                        break;
                    // An ItemType outside the three supported kinds attaches nothing and writes an
                    // error log line.
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function setAttachmentDelegates");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.commentLog(ex.Message);
                }
            }
        }
        /// <summary>
        /// 添付ファイルイベントデリゲートリセット
        /// </summary>
        /// <param name="delegateBeforeAttachmentAdd">BeforeAttachmentAddイベント用デリゲート</param>
        /// <param name="delegateAttachmentAdd">AttachmentAddイベント用デリゲート</param>
        /// <param name="delegateAttachmentRemove">AttachmentRemoveイベント用デリゲート</param>
        /// <param name="delegateBeforeAttachmentSave">BeforeAttachmentSaveイベント用デリゲート</param>
        /// <returns>void</returns>
        public void resetAttachmentDelegates(Microsoft.Office.Interop.Outlook.ItemEvents_10_BeforeAttachmentAddEventHandler delegateBeforeAttachmentAdd, Microsoft.Office.Interop.Outlook.ItemEvents_10_AttachmentAddEventHandler delegateAttachmentAdd, Microsoft.Office.Interop.Outlook.ItemEvents_10_AttachmentRemoveEventHandler delegateAttachmentRemove, Microsoft.Office.Interop.Outlook.ItemEvents_10_BeforeAttachmentSaveEventHandler delegateBeforeAttachmentSave)
        {
            // Detaches the attachment handlers. Pass the same non-null delegates that were given
            // to setAttachmentDelegates, because null arguments are skipped and only matching
            // instances are removed.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        if (delegateBeforeAttachmentAdd != null)
                        {
                            Type typeMail_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MailAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeMail_Add, "BeforeAttachmentAdd");
                            e_MailAdd.RemoveEventHandler((Outlook.MailItem)OutlookItem, delegateBeforeAttachmentAdd);
                        }
                        if (delegateAttachmentAdd != null)
                        {
                            Type typeMail_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MailAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeMail_Add, "AttachmentAdd");
                            e_MailAdd.RemoveEventHandler((Outlook.MailItem)OutlookItem, delegateAttachmentAdd);
                        }
                        if (delegateAttachmentRemove != null)
                        {
                            Type typeMail_Remove = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MailRemove = new System.Runtime.InteropServices.ComAwareEventInfo(typeMail_Remove, "AttachmentRemove");
                            e_MailRemove.RemoveEventHandler((Outlook.MailItem)OutlookItem, delegateAttachmentRemove);
                        }
                        if (delegateBeforeAttachmentSave != null)
                        {
                            Type typeMail_Save = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MailSave = new System.Runtime.InteropServices.ComAwareEventInfo(typeMail_Save, "BeforeAttachmentSave");
                            e_MailSave.RemoveEventHandler((Outlook.MailItem)OutlookItem, delegateBeforeAttachmentSave);
                        }
                        break;
                    case EItemType.MEETINGITEM:
                        if (delegateBeforeAttachmentAdd != null)
                        {
                            Type typeMeeting_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MeetingAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeMeeting_Add, "BeforeAttachmentAdd");
                            e_MeetingAdd.RemoveEventHandler((Outlook.MeetingItem)OutlookItem, delegateBeforeAttachmentAdd);
                        }
                        if (delegateAttachmentAdd != null)
                        {
                            Type typeMeeting_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MeetingAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeMeeting_Add, "AttachmentAdd");
                            e_MeetingAdd.RemoveEventHandler((Outlook.MeetingItem)OutlookItem, delegateAttachmentAdd);
                        }
                        if (delegateAttachmentRemove != null)
                        {
                            Type typeMeeting_Remove = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MeetingRemove = new System.Runtime.InteropServices.ComAwareEventInfo(typeMeeting_Remove, "AttachmentRemove");
                            e_MeetingRemove.RemoveEventHandler((Outlook.MeetingItem)OutlookItem, delegateAttachmentRemove);
                        }
                        if (delegateBeforeAttachmentSave != null)
                        {
                            Type typeMeeting_Save = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_MeetingSave = new System.Runtime.InteropServices.ComAwareEventInfo(typeMeeting_Save, "BeforeAttachmentSave");
                            e_MeetingSave.RemoveEventHandler((Outlook.MeetingItem)OutlookItem, delegateBeforeAttachmentSave);
                        }
                        break;
                    case EItemType.APPOINTMENTITEM:
                        if (delegateBeforeAttachmentAdd != null)
                        {
                            Type typeAppointment_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_AppointmentAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeAppointment_Add, "BeforeAttachmentAdd");
                            e_AppointmentAdd.RemoveEventHandler((Outlook.AppointmentItem)OutlookItem, delegateBeforeAttachmentAdd);
                        }
                        if (delegateAttachmentAdd != null)
                        {
                            Type typeAppointment_Add = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_AppointmentAdd = new System.Runtime.InteropServices.ComAwareEventInfo(typeAppointment_Add, "AttachmentAdd");
                            e_AppointmentAdd.RemoveEventHandler((Outlook.AppointmentItem)OutlookItem, delegateAttachmentAdd);
                        }
                        if (delegateAttachmentRemove != null)
                        {
                            Type typeAppointment_Remove = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_AppointmentRemove = new System.Runtime.InteropServices.ComAwareEventInfo(typeAppointment_Remove, "AttachmentRemove");
                            e_AppointmentRemove.RemoveEventHandler((Outlook.AppointmentItem)OutlookItem, delegateAttachmentRemove);
                        }
                        if (delegateBeforeAttachmentSave != null)
                        {
                            Type typeAppointment_Save = typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event);
                            System.Runtime.InteropServices.ComAwareEventInfo e_AppointmentSave = new System.Runtime.InteropServices.ComAwareEventInfo(typeAppointment_Save, "BeforeAttachmentSave");
                            e_AppointmentSave.RemoveEventHandler((Outlook.AppointmentItem)OutlookItem, delegateBeforeAttachmentSave);
                        }
                        break;
                    // An unsupported type removes nothing and is logged as an error.
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function resetAttachmentDelegates");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.commentLog(ex.Message);
                }
            }
        }
        /// <summary>
        /// アイテムの移動
        /// </summary>
        /// <param name="folder">出力先Outlookフォルダーオブジェクト</param>
        /// <returns>object</returns>
        public object MoveTo(Outlook.MAPIFolder folder)
        {
            // Moves the item into the given folder and returns the object Outlook gives back for
            // the item at its new location. It returns null for an unsupported type or a failure,
            // which Logic.ErrorLog records.
            object moved_item = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        // Move returns a new reference. Later operations on the moved item should
                        // use the returned object rather than OutlookItem.
                        moved_item = ((Outlook.MailItem)OutlookItem).Move(folder);
                        break;
                    case EItemType.MEETINGITEM:
                        moved_item = ((Outlook.MeetingItem)OutlookItem).Move(folder);
                        break;
                    case EItemType.APPOINTMENTITEM:
                        moved_item = ((Outlook.AppointmentItem)OutlookItem).Move(folder);
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function MoveTo");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("failed function MoveTo :" + e.Message);
            }
            return moved_item;
        } // MoveTo
        /// <summary>
        /// アイテムのコピー
        /// </summary>
        /// <param name="folder">出力先Outlookフォルダーオブジェクト</param>
        /// <returns>object</returns>
        public object CopyTo(Outlook.MAPIFolder folder)
        {
            // Duplicates the item and moves the duplicate into the target folder, so the original
            // stays where it is. It returns the moved duplicate, or null if copying, moving or the
            // type check fails.
            object moved_item = null;
            object copied_item = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        // Copy creates the duplicate first. Move is applied to it only if Copy
                        // returned something, so a null copy leaves moved_item null.
                        copied_item = ((Outlook.MailItem)OutlookItem).Copy();
                        if (copied_item != null)
                        {
                            moved_item = ((Outlook.MailItem)copied_item).Move(folder);
                        }
                        break;
                    case EItemType.MEETINGITEM:
                        copied_item = ((Outlook.MeetingItem)OutlookItem).Copy();
                        if (copied_item != null)
                        {
                            moved_item = ((Outlook.MeetingItem)copied_item).Move(folder);
                        }
                        break;
                    case EItemType.APPOINTMENTITEM:
                        copied_item = ((Outlook.AppointmentItem)OutlookItem).Copy();
                        if (copied_item != null)
                        {
                            moved_item = ((Outlook.AppointmentItem)copied_item).Move(folder);
                        }
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function CopyTo");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("failed function CopyTo :" + e.Message);
            }
            finally
            {
                // The intermediate copy reference is released whether or not the move succeeded.
                // The caller receives only the separate reference that Move returned.
                if (copied_item != null)
                {
                    Logic.ReleaseComObject(copied_item);
                }
            }
            return moved_item;
        } // CopyTo
        /// <summary>
        /// Gives the labels for the three recipient slots of the current item type. Mail uses To,
        /// Cc and Bcc, while meetings and appointments use Required, Optional and Resources. For
        /// any other type the ref arguments keep the values the caller passed in, and nothing is
        /// caught here.
        /// </summary>
        public void getHeaders(ref string to, ref string cc, ref string bcc)
        {
            switch (ItemType)
            {
                case EItemType.MAILITEM:
                    to = "To";
                    cc = "Cc";
                    bcc = "Bcc";
                    break;
                // Meeting and appointment items fall through to share one set of labels.
                case EItemType.MEETINGITEM:
                case EItemType.APPOINTMENTITEM:
                    to = "Required";
                    cc = "Optional";
                    bcc = "Resources";
                    break;
                default:
                    if (Logger != null)
                    {
                        Logger.errorLog("failed function getHeaders");
                    }
                    break;
            }
        }
        /// <summary>
        /// Outlookプロパティオブジェクトの取得
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.ItemProperties</returns>
        public Outlook.ItemProperties getItemProperties()
        {
            // Returns the item's ItemProperties collection, or null on an unsupported type or an
            // exception. The caller owns the returned COM object, as existsProperty shows by
            // releasing it.
            Outlook.ItemProperties properties = null;
            try
            { 
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        properties = ((Outlook.MailItem)OutlookItem).ItemProperties;
                        break;
                    case EItemType.MEETINGITEM:
                        properties = ((Outlook.MeetingItem)OutlookItem).ItemProperties;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        properties = ((Outlook.AppointmentItem)OutlookItem).ItemProperties;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function getPropertyAccessor");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog("Excepted function getItemProperties: " + e.Message);
                }
            }
            return properties;
        } // getItemProperties
        /// <summary>
        /// Key名確認
        /// </summary>
        /// <param name="key">Key名</param>
        /// <returns>true：成功,false：失敗</returns>
        public bool existsProperty(string key)
        {
            // Reports whether the named built-in or user property exists on the item and holds a
            // non-null value. A missing key, an unsupported item type or any exception yields
            // false.
            bool res = false;
            Outlook.ItemProperties properties = null;
            Outlook.ItemProperty property = null;
            try
            {
                properties = getItemProperties();
                // If properties is null, this indexer throws, and the empty catch turns that into
                // a false result.
                property = properties[key];
                if (property != null)
                {
                    // Returning from inside try still runs the finally block, so both COM objects
                    // are released on this path too.
                    return property.Value != null;
                }
            }
            catch
            {
                // do nothing...
            }
            finally
            {
                if (property != null)
                {
                    Logic.ReleaseComObject(property);
                }
                if (properties != null)
                {
                    Logic.ReleaseComObject(properties);
                }
            }
            return res;
        } // existsProperty
        /// <summary>
        /// Schema取得
        /// </summary>
        /// <param name="header">ヘッダー名</param>
        /// <returns>true：成功,false：失敗</returns>
        public bool existsHeader(string header)
        {
            // Looks for a line in the text value named by SchemaNames that starts with the given
            // header name, ignoring case. It returns true as soon as such a line exists and false
            // otherwise. The property accessor is released in finally.
            bool ret = false;
            object[] schema = null;
            Outlook.PropertyAccessor propertyAccessor = null;
            try
            {
                propertyAccessor = getPropertyAccessor();
                if (propertyAccessor != null)
                {
                    // GetProperties returns one value per requested name, in order, so schema[0]
                    // is the value for the single entry in SchemaNames.
                    schema = (object[])propertyAccessor.GetProperties(SchemaNames);
                    if (schema != null)
                    {
                        // A non-string value makes the cast throw, and the catch logs it.
                        // Splitting on both CRLF and LF handles either line ending, and a null
                        // value leaves headers null so the method returns false.
                        string[] headers = ((string)schema[0])!=null? ((string)schema[0]).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None):null;
                        if (headers != null)
                        {
                            // This is a prefix match, not an exact name match. For header "X-A",
                            // both "X-A: 1" and "X-AB: 2" count as hits, and so does "x-a: 3"
                            // because the comparison ignores case.
                            var hs = from h in headers
                                where h.StartsWith(header, StringComparison.OrdinalIgnoreCase) 
                                select h;
                            if (hs.Count() > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog("Excepted function existsSchema: " + e.Message);
                }
            }
            finally
            {
                if (propertyAccessor != null)
                {
                    Logic.ReleaseComObject(propertyAccessor);
                }
            }
            return ret;
        } // existsHeader
        /// <summary>
        /// Outlookプロパティアクセッサの取得
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.PropertyAccessor</returns>
        public Outlook.PropertyAccessor getPropertyAccessor()
        {
            // Returns the item's PropertyAccessor, or null for an unsupported type or on error.
            // Every caller in this class releases it in finally, and outside callers must do the
            // same.
            Outlook.PropertyAccessor propertyAccessor = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        propertyAccessor = ((Outlook.MailItem)OutlookItem).PropertyAccessor;
                        break;
                    case EItemType.MEETINGITEM:
                        propertyAccessor = ((Outlook.MeetingItem)OutlookItem).PropertyAccessor;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        propertyAccessor = ((Outlook.AppointmentItem)OutlookItem).PropertyAccessor;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function getPropertyAccessor");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.commentLog("Excepted function getPropertyAccessor : " + e.Message);
                }
            }
            return propertyAccessor;
        } // getPropertyAccessor
        /// <summary>
        /// 追加ヘッダー情報の読み込み
        /// </summary>
        /// <param name="header">ヘッダー加工前の文字列</param>
        /// <returns>ヘッダー加工後の文字列</returns>
        public string LoadExtraHeader(string header)
        {
            // Reads a custom string property whose schema name is Globals.SchemaAppendixHeader
            // followed by the header argument, the same name SaveExtraHeader writes. It returns
            // null when there is no accessor, the property is absent or unreadable, or the value
            // is not a string.
            string result = null;
            Outlook.PropertyAccessor propertyAccessor = null;
            string schemaName = Globals.SchemaAppendixHeader + header;
            try
            {
                propertyAccessor = getPropertyAccessor();
                if (propertyAccessor != null)
                {
                    try
                    {
                        // The 'as string' cast turns a value of any other type into null rather
                        // than throwing.
                        string buff = propertyAccessor.GetProperty(schemaName) as string;
                        if (buff != null)
                        {
                            // string.Copy yields a separate string instance from the one read off
                            // the COM property.
                            result = string.Copy(buff);
                        }
                    }
                    catch (System.Exception ) // プロパティは未作成の為、もしくは内容長さ異常時Excpetion
                    {
                        result = null;
                    }
                }    
            }
            catch (Exception ex)
            {
                result = null;
                if (Logger != null)
                {
                    Logger.errorLog(ex.Message);
                }
            }
            finally
            {
                if (propertyAccessor != null)
                {
                    Logic.ReleaseComObject(propertyAccessor);
                }
            }
            return result;
        } // LoadExtraHeader
        /// <summary>
        /// 追加ヘッダー情報の保管
        /// </summary>
        /// <param name="header">ヘッダー加工前の文字列</param>
        /// <param name="value">ヘッダー加工後の文字列</param>
        public void SaveExtraHeader(string header, string value)
        {
            // Writes value under Globals.SchemaAppendixHeader + header, so LoadExtraHeader with
            // the same header string reads it back. Any failure is swallowed, and the item is not
            // saved here; Save must be called for the change to be stored.
            Outlook.PropertyAccessor propertyAccessor = null;
            string schemaName = Globals.SchemaAppendixHeader + header;
            try
            {
                propertyAccessor = getPropertyAccessor();
                if (propertyAccessor != null)
                {
                    propertyAccessor.SetProperty(schemaName, value);
                }
            }
            catch
            {
                // do nothing... サーバーやアイテム還俗により保存を諦める
            }
            finally
            {
                if (propertyAccessor != null)
                {
                    Logic.ReleaseComObject(propertyAccessor);
                }
            }
            return;
        } // SaveExtraHeader
        /// <summary>
        /// Outlookユーザプロパティオブジェクトの取得
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.UserProperties</returns>
        public Outlook.UserProperties getUserProperties()
        {
            // Returns the UserProperties collection of the item, or null with an error log on an
            // unsupported type or an exception. The caller owns the returned object.
            Outlook.UserProperties userProperties = null;

            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        userProperties = ((Outlook.MailItem)OutlookItem).UserProperties;
                        break;
                    case EItemType.MEETINGITEM:
                        userProperties = ((Outlook.MeetingItem)OutlookItem).UserProperties;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        userProperties = ((Outlook.AppointmentItem)OutlookItem).UserProperties;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function getUserProperties");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.errorLog("failed function getUserProperties:" + e.Message);
                }
            }

            return userProperties;
        } // getUserProperties
        /// <summary>
        /// インスペクタの取得
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.Inspector</returns>
        public Outlook.Inspector getInspector()
        {
            // Searches the open inspector windows for the one whose current item is this wrapper's
            // OutlookItem. It returns that inspector, or null if none matches or the enumeration
            // fails.
            Outlook.Inspector retval = null;
            Outlook.Inspectors inspectors = null;
            try
            {
                inspectors = Logic.InspectorsManager.Inspectors;
                if (inspectors != null)
                {
                    foreach (Outlook.Inspector inspector in inspectors)
                    {
                        Object currentItem = null;
                        try
                        {
                            currentItem = inspector.CurrentItem;
                            // == on two object references is a reference comparison, so a match
                            // requires the inspector to hand back the very same runtime wrapper
                            // that OutlookItem holds.
                            if (currentItem == OutlookItem)
                            {
                                retval = inspector;
                                break;
                            }
                        }
                        finally
                        {
                            // This finally also runs when the loop breaks on a match, so every
                            // CurrentItem fetched is released, including the matching one.
                            if (currentItem != null)
                            {
                                Logic.ReleaseComObject(currentItem);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.errorLog("failed function getInspector:" + e.Message);
                }
            }
            finally
            {
                if (inspectors != null)
                {
                    Logic.ReleaseComObject(inspectors);
                }
            }
            return retval;
        } // getInspector
        /// <summary>
        /// 送信
        /// </summary>
        public void Send()
        {
            // Sends the item. Only mail and meeting items are sent; an appointment or other type
            // falls to the logged default and nothing is sent.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        Outlook.MailItem mail = (Outlook.MailItem)OutlookItem;
                        mail.Send();
                        break;
                    case EItemType.MEETINGITEM:
                        Outlook.MeetingItem meeting = (Outlook.MeetingItem)OutlookItem;
                        meeting.Send();
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function Send");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logic.ErrorLog("failed function Send :" + ex.Message);
            }
        } // Send
        /// <summary>
        /// 表示
        /// </summary>
        public void Display()
        {
            // Opens the item in its own window for all three supported types. Errors are reported
            // through Logic.ErrorLog.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        Outlook.MailItem mail = (Outlook.MailItem)OutlookItem;
                        mail.Display();
                        break;
                    case EItemType.MEETINGITEM:
                        Outlook.MeetingItem meeting = (Outlook.MeetingItem)OutlookItem;
                        meeting.Display();
                        break;
                    case EItemType.APPOINTMENTITEM:
                        Outlook.AppointmentItem appointment = (Outlook.AppointmentItem)OutlookItem;
                        appointment.Display();
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function Display");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logic.ErrorLog("failed function Display :" + ex.Message);
            }
        } // Display
        /// <summary>
        /// メールアドレス標準化
        /// </summary>
        /// <param name="name">メールアドレスNameの属性値文字列（こちらはでかくとか小文字でかくとかのなんちゃって文字列になる）</param>
        /// <param name="mail">メールアドレスMailの属性値文字列（こちらはオフィスが編集したなんちゃって文字列になる</param>
        /// <param name="name_part">を返す</param>
        /// <returns>true：正しく見つけた,false：条件合致せず、名称置き換え不要</returns>
        private static string regMailStyle = @"^(.+) \((.*)\)$";
        /// <summary>
        /// The pattern matches a display string made of some text, a space, and a parenthesised
        /// part, for example "Name (address)". The result is accepted only when the parenthesised
        /// part passes IsValidMailAddress. In that case name_part receives the text before the
        /// parentheses and the whole string is returned as the display name. In every other case
        /// name_part keeps the full name and the plain mail value is returned.
        /// </summary>
        public static string BuildDisplayName(string name, string mail, ref string name_part)
        {
            // name_part is set before matching, so on any non-matching input it already holds the
            // full name. A null name makes Regex.Match throw ArgumentNullException, so callers
            // must pass a string.
            name_part = name;
            Regex regex = new Regex(regMailStyle, RegexOptions.IgnoreCase);
            Match m = regex.Match(name);
            // The first group is greedy, so "A (b) (c)" splits into group 1 "A (b)" and group 2
            // "c". Only "c" is checked as a mail address. The Count test guards indexing
            // Groups[2].
            if (m.Success && 2 < m.Groups.Count && Globals.IsValidMailAddress(m.Groups[2].Value))
            {
                name_part = m.Groups[1].Value;
                return name;
            }
            return mail;
        } // BuildDisplayName
        /// <summary>
        /// 受信者リストチェック
        /// </summary>
        /// <param name="recipients">Outlook受信者オブジェクト</param>
        /// <param name="type">Outlook受信者種別</param>
        /// <param name="list">対象メールアドレスリスト</param>
        /// <param name="insiders">自社メールドレス数</param>
        /// <param name="outsiders">外部メールドレス数</param>
        /// <param name="groupDomains">共存ドメインリストSealではプロパティ参照先を保存する関係でオブジェクトとして定義。もとはというとSealのSplittingみたいなタイプ。ただオーナープロパティが使用出来ない時Applyを押すのではなく、ListEditorのOK押下で値が更新されてしまいApplyの勇姚使えない為...</param>
        /// <param name="outsideDomains">外部ドメインリストSealではプロパティ参照先を保存する関係でオブジェクトとして定義。もとはというとSealのSplittingみたいなタイプ。ただオーナープロパティが使用出来ない時Applyを押すのではなく、ListEditorのOK押下で値が更新されてしまいApplyの勇姚使えない為...</param>
        /// <returns>true：見つけた,false：見つけられない</returns>
        public bool analyzeRecipients(Outlook.Recipients recipients, int type, ref List<MailAddressDetail> list, ref int insiders, ref int outsiders, List<string> groupDomains, ref List<string> outsideDomains)
        {
            // Walks the item's recipients of one type, such as the integer for To. Each plain
            // recipient is appended to list and counted as an insider or an outsider by
            // MailAddressDetail.isFamily. Distribution lists are expanded through
            // recursiveRecipients. The return value is true if at least one recipient had members,
            // which marks a group.
            bool hasGroup = false;
            if (recipients == null)
            {
                return hasGroup;
            }
            // Skipped unsendable recipients are gathered here and written in a single Logger.put
            // call after the loop, rather than one log call per recipient.
            string msg_log = "";
            try
            {
                foreach (Outlook.Recipient recipient in recipients)
                {
                    Outlook.AddressEntry addressEntry = null;
                    Outlook.AddressEntries members = null;
                    try
                    {
                        if (!recipient.Sendable)
                        {// さまざまな事情により、Outlook接続不能になったレシピエント
                            msg_log += string.Format("Sendable false recipient : {0} \n", recipient.Address);
                            // continue still runs the finally block below, so skipped recipients
                            // are released too.
                            continue;
                        }
                        // For example, with type equal to the To value, Cc and Bcc recipients are
                        // skipped. A To list of one person plus a group of three adds four entries
                        // to list and raises insiders plus outsiders by four.
                        if (recipient.Type != type)
                        {
                            continue;
                        }
                        string address = recipient.Address;
                        try
                        {
                            // Reading AddressEntry or Members can throw for some entries. Any
                            // failure is treated as a non-group recipient, so processing
                            // continues.
                            addressEntry = recipient.AddressEntry;
                            if (addressEntry != null)
                            {
                                members = addressEntry.Members;
                            }
                        }
                        catch
                        {
                            members = null;
                        }
                        if (members != null) // グループの場合
                        {
                            hasGroup = true;
                            // Group members are added to the same list and counters. The group
                            // itself gets no MailAddressDetail entry.
                            recursiveRecipients(members, ref list, ref insiders, ref outsiders, groupDomains, ref outsideDomains);
                        }
                        else
                        {
                            string mail = null;
                            string name = null;
                            GetMailAndNameFromRecipients(recipient, ref mail, ref name);
                            // mail and name come from the recipient's SMTP property. If that
                            // lookup failed, both are null and only the raw Address and the
                            // address entry are available to MailAddressDetail.
                            MailAddressDetail addr = new MailAddressDetail(Logic, mail, name, address, addressEntry, groupDomains, ref outsideDomains, true);
                            list.Add(addr);
                            if (addr.isFamily())
                            {
                                insiders++;
                            }
                            else
                            {
                                outsiders++;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception for one recipient is traced, and the loop moves on to the
                        // next recipient.
                        Logic.TraceLog("analyzeRecipients ocuured exception : " + e.Message);
                    }
                    finally
                    {
                        if (members != null)
                        {
                            Logic.ReleaseComObject(members);
                        }
                        if (addressEntry != null)
                        {
                            Logic.ReleaseComObject(addressEntry);
                        }
                        Logic.ReleaseComObject(recipient);
                    }
                }
                // Logging happens only when something was skipped and a Logger exists.
                if (msg_log != "" && Logger != null)
                {
                    Logger.put(msg_log);
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("failed function analyzeRecipients :" + e.Message);
            }
            return hasGroup;
        } // analyzeRecipients
        /// <summary>
        /// 受信者リスト再帰チェック
        /// </summary>
        /// <param name="members">Outlookアドレスエントリ</param>
        /// <param name="list">対象メールアドレスリスト</param>
        /// <param name="insiders">自社メールドレス数</param>
        /// <param name="outsiders">外部メールドレス数</param>
        /// <param name="groupDomains">共存ドメインリストSealではプロパティ参照先を保存する関係でオブジェクトとして定義。もとはというとSealのSplittingみたいなタイプ。ただオーナープロパティが使用出来ない時Applyを押すのではなく、ListEditorのOK押下で値が更新されてしまいApplyの勇姚使えない為...</param>
        /// <param name="outsideDomains">外部ドメインリストSealではプロパティ参照先を保存する関係でオブジェクトとして定義。もとはというとSealのSplittingみたいなタイプ。ただオーナープロパティが使用出来ない時Applyを押すのではなく、ListEditorのOK押下で値が更新されてしまいApplyの勇姚使えない為...</param>
        /// <returns>なし</returns>
        private void recursiveRecipients(Outlook.AddressEntries members, ref List<MailAddressDetail> list, ref int insiders, ref int outsiders, List<string> groupDomains, ref List<string> outsideDomains)
        {
            // Expands an address-entry collection depth-first. A nested group recurses, and each
            // leaf entry is appended to list and counted as an insider or an outsider, just as
            // analyzeRecipients does for direct recipients.
            try
            {
                if (members == null)
                {
                    return;
                }
                foreach (Outlook.AddressEntry outlookAddressEntry in members)
                {
                    Outlook.AddressEntries nestedMembers = null;
                    try
                    {
                        try
                        {
                            // An entry whose Members cannot be read is treated as a single address
                            // rather than a group.
                            nestedMembers = outlookAddressEntry.Members;
                        }
                        catch
                        {
                            nestedMembers = null;
                        }
                        if (nestedMembers != null)
                        {
                            recursiveRecipients(nestedMembers, ref list, ref insiders, ref outsiders, groupDomains, ref outsideDomains);
                        }
                        else
                        {
                            string mail = null;
                            string name = null;
                            // Leaf members have no Recipient object, so mail and name stay null.
                            // The entry's display Name is passed in the raw-address position, and
                            // the address entry itself is passed along.
                            MailAddressDetail addr = new MailAddressDetail(Logic, mail, name, outlookAddressEntry.Name, outlookAddressEntry, groupDomains, ref outsideDomains, true);
                            list.Add(addr);
                            if (addr.isFamily())
                            {
                                insiders++;
                            }
                            else
                            {
                                outsiders++;
                            }
                        }
                    }
                    finally
                    {
                        if (nestedMembers != null)
                        {
                            Logic.ReleaseComObject(nestedMembers);
                        }
                        // Each member entry is released after use, whether or not it was a group.
                        Logic.ReleaseComObject(outlookAddressEntry);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from one entry ends the loop at this level only. A recursive call
                // catches its own errors, so the caller's loop goes on with the next member.
                Logic.ErrorLog("failed function recursiveRecipients :" + e.Message);
            }
        } // recursiveRecipients
        /// <summary>
        ///  Outlookユーザオブジェクトから相手先の名前、メールアドレスを取り出す（上書き取得は付帯条件としつつ、オーバーライドでなくする為、レシピエントオブジェクトを戻す。対象のメールアドレスリストmailsにはレシピエントに置き換える関係でレシピントオブジェクトで戻す）
        /// </summary>
        /// <param name="recip">Outlookユーザオブジェクト。メールアドレス文字列を、name文字列をset出来れば、他の付随属性チェックにより、上書きしたものを戻す。</param>
        /// <param name="mail">mailsのレシピエントと同じだけ、上書きされる。与える前は空白文字列でも良い</param>
        /// <param name="name">mailsのレシピエントと同じだけ、上書きされる。与える前は空白文字列でも良い</param>
        public void GetMailAndNameFromRecipients(Outlook.Recipient recip, ref string mail, ref string name)
        {
            // Fills mail with the recipient's SMTP address, read through the property named by
            // Globals.PR_SMTP_ADDRESS, and name with the recipient's display name. A null
            // recipient or accessor leaves both ref values as the caller passed them.
            Outlook.PropertyAccessor propertyAccessor = null;
            try
            {
                if (recip != null)
                {
                    propertyAccessor = recip.PropertyAccessor;
                    if (propertyAccessor != null)
                    {
                        // A null property value makes ToString throw, and the catch then clears
                        // both outputs. The name is read only after the mail value succeeds.
                        mail = propertyAccessor.GetProperty(Globals.PR_SMTP_ADDRESS).ToString();
                        name = recip.Name;
                    }
                }
            }
            catch
            {
                // On any failure both outputs are null together, so callers never see a name
                // paired with a stale mail value.
                mail = null;
                name = null;
            }
            finally
            {
                if (propertyAccessor != null)
                {
                    Logic.ReleaseComObject(propertyAccessor);
                }
            }
        } // GetMailAndNameFromRecipients
        /// <summary>
        /// Outlook受信者オブジェクトの取得
        /// </summary>
        /// <returns>Outlook.Recipient</returns>
        public Outlook.Recipients getRecipients()
        {
            // Returns the item's Recipients collection, or null on an unsupported type or an
            // exception. The caller must release it.
            Outlook.Recipients recipients = null;

            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        recipients = ((Outlook.MailItem)OutlookItem).Recipients;
                        break;
                    case EItemType.MEETINGITEM:
                        recipients = ((Outlook.MeetingItem)OutlookItem).Recipients;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        recipients = ((Outlook.AppointmentItem)OutlookItem).Recipients;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function getRecipients");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                recipients = null;
                Logic.ErrorLog("failed function getRecipients :" + e.Message);
            }
            return recipients;
        } // getRecipients
        /// <summary>
        /// 受信者数
        /// </summary>
        /// <returns>受信者数</returns>
        public int getRecipientsCount()
        {
            // Returns the number of recipients, or 0 when the collection is unavailable or reading
            // fails. The collection fetched here is released before returning.
            int count = 0;
            Outlook.Recipients recipients = null;
            try
            {
                recipients = getRecipients();
                if (recipients != null)
                {
                    count = recipients.Count;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("failed function getRecipientCount :" + e.Message);
            }
            finally
            {
                if (recipients != null)
                {
                    Logic.ReleaseComObject(recipients);
                }
            }
            return count;
        } // getRecipientsCount
        /// <summary>
        /// 受信者情報のコピー
        /// </summary>
        /// <param name="src">コピー元Outlook受信者オブジェクト</param>
        /// <param name="pre_clear">コピー先Outlook受信者オブジェクトの情報事前消去有効化フラグ（true：有効、false：無効）</param>
        /// <returns>true：成功,false：失敗</returns>
        public bool setRecipients(Outlook.Recipients src, bool pre_clear)
        {
            // Copies recipients from src into this item, optionally emptying the item's list
            // first. It returns the result of resolving all destination recipients, and false on
            // any outer failure.
            bool res = false;
            Outlook.Recipients dst = null;

            try
            {
                dst = getRecipients();
                if (pre_clear)
                {
                    try
                    {
                        // Outlook collections are 1-based and shift down after a removal, so
                        // removing index 1 repeatedly empties the list. With 2 entries: Remove(1)
                        // leaves 1, Remove(1) leaves 0.
                        while (dst.Count != 0)
                        {
                            dst.Remove(1);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logic.ErrorLog("failed remove recipients :" + e.Message);
                    }
                }
                // Count is read once and indexed from 1 to count inclusive. With 3 source
                // recipients, the loop reads src[1], src[2] and src[3].
                int count = src.Count;
                for (int i = 1; i <= count; i++)
                { // H28.12.25 use indexed item and store address string data
                    Outlook.Recipient src_item = null;
                    try
                    {
                        src_item = src[i];
                        string addr = null;
                        // The address string is copied out of the source. If there is no Address,
                        // the display Name is used instead, so the destination entry can still be
                        // resolved by name.
                        if (src_item.Address != null)
                        {
                            addr = string.Copy(src_item.Address);
                        }
                        if (addr == null && src_item.Name != null)
                        {
                            addr = string.Copy(src_item.Name);
                        }
                        // A failure on one source recipient is logged, and the loop continues with
                        // the next index.
                        Outlook.Recipient dst_item = dst.Add(addr);
                        if (dst_item != null)
                        {
                            dst_item.Type = src_item.Type;
                            // The source address entry is copied only when Outlook did not already
                            // attach one to the new recipient.
                            if (src_item.AddressEntry != null && dst_item.AddressEntry == null)
                            {
                                dst_item.AddressEntry = src_item.AddressEntry;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logic.ErrorLog("failed to add eecipients :" + e.Message);
                    }
                    finally
                    {
                        if (src_item != null)
                        {
                            Logic.ReleaseComObject(src_item);
                        }
                    }
                }
                // ResolveAll reports whether every destination recipient resolved. A false result
                // is logged as a warning but is still returned.
                res = dst.ResolveAll();
                if (res == false)
                {
                    Logic.WarningLog("failed to resolve recipients");
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("failed function setRecipients :" + e.Message);
            }
            finally
            {
                if (dst != null)
                {
                    Logic.ReleaseComObject(dst);
                }
            }
            return res;
        } // setRecipients
        /// <summary>
        /// 受信者情報のコピー
        /// </summary>
        /// <param name="to">メールアドレスリスト</param>
        /// <param name="cc">メールアドレスリスト</param>
        /// <param name="bcc">メールアドレスリスト</param>
        /// <returns>なし</returns>
        public void setRecipients(List<MailAddressDetail> to, List<MailAddressDetail> cc, List<MailAddressDetail> bcc)
        {
            // Appends the three lists to the item's recipients, typed as required, optional and
            // resource. Existing recipients are kept, since nothing is removed first.
            Outlook.Recipients recipients = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        recipients = ((Outlook.MailItem)OutlookItem).Recipients;
                        break;
                    case EItemType.MEETINGITEM:
                        recipients = ((Outlook.MeetingItem)OutlookItem).Recipients;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        recipients = ((Outlook.AppointmentItem)OutlookItem).Recipients;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function setRecipients");
                        }
                        break;
                }
                // Existing entries are resolved before the new ones are added. The second
                // ResolveAll after the additions resolves the appended names.
                recipients.ResolveAll();
                // The OlMeetingRecipientType values are used for all item types, so on a mail item
                // Required, Optional and Resource map onto the To, Cc and Bcc integer slots.
                setRecipient(recipients, to, (int)Outlook.OlMeetingRecipientType.olRequired);
                setRecipient(recipients, cc, (int)Outlook.OlMeetingRecipientType.olOptional);
                setRecipient(recipients, bcc, (int)Outlook.OlMeetingRecipientType.olResource);
                recipients.ResolveAll();
            }
            catch (Exception e)
            {
                Logic.ErrorLog("failed function setRecipients :" + e.Message);
            }
            finally
            {
                if (recipients != null)
                {
                    Logic.ReleaseComObject(recipients);
                }
            }
        }
        /// <summary>
        /// 受信者情報のコピー
        /// </summary>
        /// <param name="recipients">Outlook受信者オブジェクト</param>
        /// <param name="list">メールアドレスリスト</param>
        /// <param name="recpType">受信者種別</param>
        /// <returns>メールアドレスリスト</returns>
        public List<MailAddressDetail> setRecipient(Outlook.Recipients recipients, List<MailAddressDetail> list, int recpType)
        {
            // Adds each MailAddressDetail in list to recipients with the given type value. It
            // returns the details processed before any exception, so a failure on the third of
            // five entries returns the first two.
            List<MailAddressDetail> added = new List<MailAddressDetail>();
            try
            {
                if (list != null)
                {
                    foreach (MailAddressDetail addr in list)
                    {
                        string name_part = null;
                        // When Name looks like "text (address)" with a valid address in the
                        // parentheses, the full Name is used as the entry text; otherwise the
                        // plain Mail value is added.
                        string dname = BuildDisplayName(addr.Name, addr.Mail, ref name_part);
                        Outlook.Recipient recipient = recipients.Add(dname);
                        if (recipient != null)
                        {
                            recipient.Type = recpType;
                            Logic.ReleaseComObject(recipient);
                        }
                        // The detail is recorded as added even when Outlook returns null for the
                        // new recipient.
                        added.Add(addr);
                    }
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("failed function setRecipient :" + e.Message);
            }
            return added;
        } // setRecipient
        /// <summary>
        /// 全員に返信
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.MailItem</returns>
        public Outlook.MailItem ReplyAll()
        {
            // Creates a reply-to-all draft for a mail or meeting item, both of which return a
            // MailItem. Appointments and other types give null with an error log.
            Outlook.MailItem mail = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        mail = ((Outlook.MailItem)OutlookItem).ReplyAll();
                        break;
                    case EItemType.MEETINGITEM:
                        mail = ((Outlook.MeetingItem)OutlookItem).ReplyAll();
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function ReplyAll");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.errorLog("failed function ReplyAll :" + e.Message);
                }
            }
            return mail;
        } // ReplyAll
        /// <summary>
        /// 返信
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.MailItem</returns>
        public Outlook.MailItem Reply()
        {
            // Creates a reply draft for a mail or meeting item. Other types return null and are
            // logged.
            Outlook.MailItem mail = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        mail = ((Outlook.MailItem)OutlookItem).Reply();
                        break;
                    case EItemType.MEETINGITEM:
                        mail = ((Outlook.MeetingItem)OutlookItem).Reply();
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function Reply");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.errorLog("failed function Reply :" + e.Message);
                }
            }
            return mail;
        } // Reply
        /// <summary>
        /// アクティウインドウの取得
        /// </summary>
        /// <returns>Object</returns>
        public object getActiveWindow()
        {
            object window = null;
            try
            {
                // ActiveWindow returns whichever Outlook window is in front, explorer or
                // inspector, as a plain object, so callers must check its type.
                window = Logic.OutlookApplication.ActiveWindow();
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Get getActiveWindow failed : " + e.Message);
            }
            return window;
        } // getActiveWindow
        /// <summary>
        /// 添付ファイルオブジェクトの取得
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.Attachments</returns>
        public Outlook.Attachments getAttachments()
        {
            // Returns the item's Attachments collection, or null. The caller owns the returned
            // object, as getAttachment and getIndexedAttachment show by releasing it.
            Outlook.Attachments attachments = null;

            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        attachments = ((Outlook.MailItem)OutlookItem).Attachments;
                        break;
                    case EItemType.MEETINGITEM:
                        attachments = ((Outlook.MeetingItem)OutlookItem).Attachments;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        attachments = ((Outlook.AppointmentItem)OutlookItem).Attachments;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function getAttachments");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Get attachments failed : " + e.Message);
            }
            return attachments;
        } // getAttachments
        /// <summary>
        /// 添付ファイル数の取得
        /// </summary>
        /// <returns>添付ファイル数</returns>
        public int getAttachmentsCount()
        {
            // Returns the attachment count, or 0 for an unsupported type or on error. The
            // collection is fetched directly and released before returning.
            int count = 0;
            Outlook.Attachments attachments = null;

            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        attachments = ((Outlook.MailItem)OutlookItem).Attachments;
                        break;
                    case EItemType.MEETINGITEM:
                        attachments = ((Outlook.MeetingItem)OutlookItem).Attachments;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        attachments = ((Outlook.AppointmentItem)OutlookItem).Attachments;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function getAttachmentsCount");
                        }
                        break;
                }
                if (attachments != null)
                {
                    count = attachments.Count;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Get attachment count failed : " + e.Message);
            }
            finally
            {
                if (attachments != null)
                {
                    Logic.ReleaseComObject(attachments);
                }
            }
            return count;
        } // getAttachmentsCount
        /// <summary>
        /// 添付ファイルオブジェクトの取得
        /// </summary>
        /// <param name="index">インデックス値</param>
        /// <returns>Microsoft.Office.Interop.Outlook.Attachment</returns>
        public Outlook.Attachment getAttachment(Int32 index)
        {
            // Takes a zero-based index and converts it to Outlook's one-based indexing. With 3
            // attachments, index 0 gives the first and index 2 the third, while 3 or -1 give null.
            Outlook.Attachment attachment = null;
            Outlook.Attachments attachments = null;
            try
            {
                if (0 <= index)
                {
                    attachments = getAttachments();
                    if (attachments != null && 0 <= attachments.Count && index < attachments.Count)
                    {
                        // The +1 turns the zero-based argument into Outlook's one-based position.
                        attachment = attachments[index + 1];
                    }
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Get attachment failed : " + e.Message);
            }
            finally
            {
                if (attachments != null)
                {
                    Logic.ReleaseComObject(attachments);
                }
            }
            return attachment;
        } // getAttachment
        /// <summary>
        /// インデックスベース添付ファイルオブジェクトの取得
        /// </summary>
        /// <param name="attachment_index">インデックス値</param>
        /// <returns>Microsoft.Office.Interop.Outlook.Attachment</returns>
        public Outlook.Attachment getIndexedAttachment(Int32 attachment_index)
        {
            // Finds the attachment whose own Index property equals the argument. That value is
            // compared as Outlook reports it, not shifted as getAttachment does. The collection is
            // released in finally, and the caller owns the returned attachment.
            Outlook.Attachment attachment = null;
            Outlook.Attachments attachments = null;
            try
            {
                if (0 <= attachment_index)
                {
                    attachments = getAttachments();
                    if (attachments != null)
                    {
                        foreach (Outlook.Attachment att in attachments)
                        {
                            // A match breaks out before the release call, so the returned
                            // attachment stays live for the caller.
                            if (att.Index == attachment_index)
                            {
                                attachment = att;
                                break;
                            }
                            // Non-matching attachments are released as the loop passes them.
                            Logic.ReleaseComObject(att);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Get attachment failed : " + e.Message);
            }
            finally
            {
                if (attachments != null)
                {
                    Logic.ReleaseComObject(attachments);
                }
            }
            return attachment;
        } // getIndexedAttachment
        /// <summary>
        /// Returns the attachment's display name, falling back to FileName when DisplayName cannot
        /// be read. It returns null if both fail, including for a null attachment.
        /// </summary>
        public static string AttachmentFileName(Outlook.Attachment attachment)
        { // いまだに取得出来ない場合はあるっぽいので
            string attachmentFileName = null;
            try
            {
                attachmentFileName = string.Copy(attachment.DisplayName);
            }
            catch
            {
                try
                {
                    attachmentFileName = string.Copy(attachment.FileName);
                }
                catch
                {
                    attachmentFileName = null;
                }
            }
            return attachmentFileName;
        }
        /// <summary>
        /// 送信インターネットメールアカウントオブジェクトの取得
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.Account</returns>
        public Outlook.Account getAccount()
        {
            // Returns the SendUsingAccount of a mail, meeting or appointment item, the same value
            // as getSendUsingAccount, or null on an unsupported type or an error.
            Outlook.Account sendAccount = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        sendAccount = ((Outlook.MailItem)OutlookItem).SendUsingAccount;
                        break;
                    case EItemType.MEETINGITEM:
                        sendAccount = ((Outlook.MeetingItem)OutlookItem).SendUsingAccount;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        sendAccount = ((Outlook.AppointmentItem)OutlookItem).SendUsingAccount;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function getAccount");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("getAccount failed : " + e.Message);
            }
            return sendAccount;
        } // getAccount
        /// <summary>
        /// 送信者アドレスオブジェクトの取得
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.AddressEntry</returns>
        public Outlook.AddressEntry getSender()
        {
            // Only mail items expose Sender here. Meeting, appointment and unknown types return
            // null without logging.
            Outlook.AddressEntry sender = null;
            try
            {
                if(ItemType == EItemType.MAILITEM)
                {
                    sender = ((Outlook.MailItem)OutlookItem).Sender;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("getSender failed : " + e.Message);
            }
            return sender;
        } // getSender
        /// <summary>
        /// 送信者アドレスオブジェクトの設定
        /// </summary>
        /// <param name="value">送信者アドレスオブジェクト</param>
        public void setSender(Outlook.AddressEntry value)
        {
            // Assigns Sender on mail items only. For other types the call does nothing.
            try
            {
                if (ItemType == EItemType.MAILITEM)
                {
                    ((Outlook.MailItem)OutlookItem).Sender = value;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("getSender failed : " + e.Message);
            }
        } // setSender
        /// <summary>
        /// 送信インターネットメールアカウントオブジェクトの取得
        /// </summary>
        /// <returns>Microsoft.Office.Interop.Outlook.Account</returns>
        public Outlook.Account getSendUsingAccount()
        {
            // Returns the account the item will be sent from, or null when unavailable.
            Outlook.Account sendAccount = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        sendAccount = ((Outlook.MailItem)OutlookItem).SendUsingAccount;
                        break;
                    case EItemType.MEETINGITEM:
                        sendAccount = ((Outlook.MeetingItem)OutlookItem).SendUsingAccount;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        sendAccount = ((Outlook.AppointmentItem)OutlookItem).SendUsingAccount;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function getSendUsingAccount");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("getSendUsingAccount failed : " + e.Message);
            }
            return sendAccount;
        } // getSendUsingAccount
        /// <summary>
        /// 送信インターネットメールアカウントオブジェクトの設定
        /// </summary>
        /// <param name="value">送信インターネットメールアカウントオブジェクト</param>
        public void setSendUsingAccount(Outlook.Account value)
        {
            // Sets the sending account on any of the three supported types. An unknown type is
            // logged and left unchanged.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        ((Outlook.MailItem)OutlookItem).SendUsingAccount = value;
                        break;
                    case EItemType.MEETINGITEM:
                        ((Outlook.MeetingItem)OutlookItem).SendUsingAccount = value;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        ((Outlook.AppointmentItem)OutlookItem).SendUsingAccount = value;
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function setSendUsingAccount");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("setSendUsingAccount failed : " + e.Message);
            }
        } // setSendUsingAccount
        /// <summary>
        /// 上書き保存
        /// </summary>
        public void Save()
        {
            // Saves the item in place. The 'as' casts yield null on a type mismatch, and the
            // resulting exception is logged by the catch.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        Outlook.MailItem mailItem = OutlookItem as Outlook.MailItem;
                        mailItem.Save();
                        break;
                    case EItemType.MEETINGITEM:
                        Outlook.MeetingItem meetingItem = OutlookItem as Outlook.MeetingItem;
                        meetingItem.Save();
                        break;
                    case EItemType.APPOINTMENTITEM:
                        Outlook.AppointmentItem appointmentItem = OutlookItem as Outlook.AppointmentItem;
                        appointmentItem.Save();
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function Save");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Save failed : " + e.Message);
            }
        } // Save
        /// <summary>
        /// ファイル保存
        /// </summary>
        public void SaveAs(string path, object type)
        {
            // Saves the item to a file at path. The type argument is passed unchanged as the
            // Outlook save format, and unsupported item types are only logged.
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        ((Outlook.MailItem)OutlookItem).SaveAs(path, type);
                        break;
                    case EItemType.MEETINGITEM:
                        ((Outlook.MeetingItem)OutlookItem).SaveAs(path, type);
                        break;
                    case EItemType.APPOINTMENTITEM:
                        ((Outlook.AppointmentItem)OutlookItem).SaveAs(path, type);
                        break;
                    default:
                        if (Logger != null)
                        {
                            Logger.errorLog("failed function SaveAs");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("SaveAs failed : " + e.Message);
            }
        } // SaveAs
    } // class ItemInterface
}
