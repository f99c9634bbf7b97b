/*
 * Wraps one Outlook mail, meeting or appointment item and exposes its fields as properties, most
 * of them read from the COM object once and then cached in the underscore fields. Each getter
 * switches on ItemType to cast OutlookItem to the matching interop interface, and turns null
 * results or exceptions into empty values. Setters write through to the item, update the cache and
 * clear the size caches so the size estimate is rebuilt. Message-Id, In-Reply-To, Thread-Topic and
 * Thread-Index come first from LoadExtraHeader and then from the raw transport headers parsed by
 * GetHeaderValue. COM objects that the methods fetch are handed to Logic.ReleaseComObject once
 * they have been read.
 */
using System; //DateTime
using System.Collections.Generic;

namespace RennoVel
{
    public class ItemPropertyAccessor : ItemInterface
    {
        /// <summary>
        /// Each cache field uses null to mean "not loaded yet". Most string getters store "" rather
        /// than null after a read, so a failed or empty read is not retried until the field is
        /// cleared again.
        /// </summary>
        protected string _StoreEntryID;
        protected string _FolderEntryID;
        protected string _EntryID;
        protected string _Subject;
        protected string _From;
        protected string _Body;
        protected string _MessageId;
        /// <summary>
        /// Holds the estimate built by getMailSize. ChangedSize and ChangedAttachmentsProperies set
        /// it back to null, so the next read of MailSize recomputes it from the current To, Cc,
        /// Bcc, Subject, Body and attachments.
        /// </summary>
        protected ulong? _MailSize;
        //Clone Property
        protected int? _BodyFormat;
        protected string _ConversationID;
        protected string _ConversationIndex;
        protected string _HTMLBody;
        protected string _MessageClass;
        protected string _RTFBody;
        protected string _SenderEmailAddress;
        protected string _SenderEmailType;
        protected string _SenderName;
        protected int? _Size;
        protected string _To;
        protected string _Cc;
        protected string _Bcc;
        /// <summary>
        /// Nullable so that null can mean "not read yet". getUnRead stores false when the read
        /// fails, so an item whose read fails reports false until setUnRead stores a new value.
        /// </summary>
        protected bool? _UnRead;
        /// <summary>
        /// Filled by getAttachFiles with one entry per by-value attachment.
        /// ChangedAttachmentsProperies clears it together with the size caches, because the
        /// attachments feed the MailSize estimate.
        /// </summary>
        protected List<AttachFileInfo> _AttachFiles;
        protected DateTime? _DeferredDeliveryTime;
        protected List<MailAddressDetail> _ToList;
        protected List<MailAddressDetail> _CcList;
        protected List<MailAddressDetail> _BccList;
        //Property
        protected string _InReplyTo;
        protected string _ThreadTopic;
        protected string _ThreadIndex;
        protected List<string> Groups;

        #region public Properties
        /// <summary>
        /// Every property forwards to a private get or set method below. The getters cache their
        /// result on first use, except Sent and Parent, which go to the item on each read.
        /// </summary>
        public string StoreEntryID { get { return getStoreEntryID(); } }
        public string FolderEntryID { get { return getFolderEntryID(); } }
        public string EntryID { get { return getEntryID(); } }
        public string Subject { get { return getSubject(); } set { setSubject(value); } }
        public string From { get { return getFrom(); } }
        public string Body { get { return getBody(); } set { setBody(value); } }
        public string MessageId { get { return getMessageId(); } set { setMessageId(value); } }
        public string InReplyTo { get { return getInReplyTo(); } set { setInReplyTo(value); } }
        public string ThreadTopic { get { return getThreadTopic(); } set { setThreadTopic(value); } }
        public string ThreadIndex { get { return getThreadIndex(); } set { setThreadIndex(value); } }
        /// <summary>
        /// This is an estimate built from text lengths, fixed Globals allowances and attachment
        /// sizes. It is not the Size value that Outlook reports, and it is cached until a setter or
        /// ChangedAttachmentsProperies clears it.
        /// </summary>
        public ulong MailSize { get { return getMailSize(); } }
        //Clone Property
        public Microsoft.Office.Interop.Outlook.OlBodyFormat BodyFormat { get { return getBodyFormat(); } }
        public string ConversationID { get { return getConversationID(); } }
        public string ConversationIndex { get { return getConversationIndex(); } }
        public string HTMLBody { get { return getHTMLBody(); } set { setHTMLBody(value); } }
        public string RTFBody { get { return getRTFBody(); } set { setRTFBody(value); } }
        public string MessageClass { get { return getMessageClass(); } }
        public string SenderEmailAddress { get { return getSenderEmailAddress(); } }
        public string SenderEmailType { get { return getSenderEmailType(); } }
        public string SenderName { get { return getSenderName(); } }
        public int Size { get { return getSize(); } }
        public string To { get { return getTo(); } set { setTo(value); } }
        public string Cc { get { return getCc(); } set { setCc(value); } }
        public string Bcc { get { return getBcc(); } set { setBcc(value); } }
        public List<AttachFileInfo> AttachFiles { get { return getAttachFiles(); } }
        public DateTime? DeferredDeliveryTime { get { return getDeferredDeliveryTime(); } set { setDeferredDeliveryTime(value); } }
        public bool UnRead { get { return getUnRead(); } set { setUnRead(value); } }
        public List<MailAddressDetail> ToList { get { return getToList(); } set { setToList(value); } }
        public List<MailAddressDetail> CcList { get { return getCcList(); } set { setCcList(value); } }
        public List<MailAddressDetail> BccList { get { return getBccList(); } set { setBccList(value); } }
        /// <summary>
        /// Each read returns a new COM reference to the item's parent. getFolderEntryID and
        /// getStore pass the reference they get to Logic.ReleaseComObject once they have used it.
        /// </summary>
        public object Parent { get { return getParent(); } }
        /// <summary>
        /// Not cached, so every read goes back to the item. Appointment items and unknown item
        /// types always give false.
        /// </summary>
        public bool Sent { get { return getSent(); } }
        #endregion

        #region constructor
        /// <summary>
        /// Class initialize function
        /// </summary>
        /// <param name="logic">logic</param>
        /// <param name="outlook_item">outlook item</param>
        /// <param name="is_inline">is inline</param>
        public ItemPropertyAccessor(AddinLogic logic, object outlook_item, bool is_inline)
                                            : base(logic, outlook_item, is_inline)
        {
        }
        #endregion

        #region public Functions
        /// <summary>
        /// Is rich detector
        /// </summary>
        /// <returns></returns>
        public bool isRtf()
        {
            // Uses the cached BodyFormat, which is read only from mail items. Meeting and
            // appointment items therefore give false here and in isHtml, even though getFormat
            // treats them as rich text.
            return (this.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatRichText);
        }
        /// <summary>
        /// Is html detector
        /// </summary>
        /// <returns></returns>
        public bool isHtml()
        {
            return (this.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML);
        }
        /// <summary>
        /// Called after changing attachments properties
        /// </summary>
        public void ChangedAttachmentsProperies()
        {
            // Call this after attachments are added or removed. The attachment list and both size
            // caches are rebuilt on their next read, so MailSize counts the new attachments.
            _AttachFiles = null;
            _MailSize = null;
            _Size = null;
        }

        /// <summary>
        /// Used by every setter that changes text or recipients. Clearing both values makes
        /// MailSize and Size recompute from the item on the next read.
        /// </summary>
        private void ChangedSize()
        {
            _MailSize = null;
            _Size = null;
        }
        #endregion

        #region private Functions
        /// <summary>
        /// The ID comes from the Store of the parent folder. When getStore returns null, nothing is
        /// cached and the next call tries again. When an exception is thrown, "" is cached and the
        /// call is not retried.
        /// </summary>
        private string getStoreEntryID()
        {
            if (_StoreEntryID == null)
            {
                Microsoft.Office.Interop.Outlook.Store storeItem = null;
                try
                {
                    storeItem = getStore();
                    if (storeItem != null)
                    {
                        _StoreEntryID = storeItem.StoreID;
                    }
                }
                catch (Exception e)
                {
                    // getStore has no catch of its own, so any failure in reading the parent, the
                    // folder or StoreID ends here.
                    _StoreEntryID = "";
                }
                finally
                {
                    if (storeItem != null)
                        this.Logic.ReleaseComObject(storeItem, false);
                }
            }
            return _StoreEntryID;
        }

        /// <summary>
        /// Reads the EntryID of the folder that holds the item. A parent that is not a MAPIFolder
        /// leaves the cache null, so the lookup runs again on the next call. An exception caches
        /// "".
        /// </summary>
        private string getFolderEntryID()
        {
            if (_FolderEntryID == null)
            {
                Microsoft.Office.Interop.Outlook.MAPIFolder mailFolder = null;
                object parent = null;
                try
                {
                    parent = this.Parent;
                    mailFolder = parent as Microsoft.Office.Interop.Outlook.MAPIFolder;
                    if (mailFolder != null)
                    {
                        _FolderEntryID = mailFolder.EntryID;
                    }
                }
                catch (Exception e)
                {
                    _FolderEntryID = "";
                }
                finally
                {
                    // The folder comes from Parent, so it is released after its ID has been read;
                    // a parent that is not a folder is released too.
                    if (mailFolder != null)
                        this.Logic.ReleaseComObject(mailFolder, false);
                    else if (parent != null)
                        this.Logic.ReleaseComObject(parent, false);
                }
            }
            return _FolderEntryID;
        }

        /// <summary>
        /// Cached once; no method here clears _EntryID, so an empty value read early stays in place
        /// for the life of this object. Types other than mail, meeting and appointment give "".
        /// </summary>
        private string getEntryID()
        {
            if (_EntryID == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _EntryID = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).EntryID;
                            break;
                        case EItemType.MEETINGITEM:
                            _EntryID = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).EntryID;
                            break;
                        case EItemType.APPOINTMENTITEM:
                            _EntryID = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).EntryID;
                            break;
                        default:
                            _EntryID = "";
                            break;
                    }

                    // Outlook can return null here, so null is turned into "". Without this, the
                    // null check at the top would fire again and call into COM on every read.
                    if (_EntryID == null) _EntryID = "";
                }
                catch (Exception)
                {
                    _EntryID = "";
                }
            }
            return _EntryID;
        }

        /// <summary>
        /// The value is read live on each call, because the item's Sent state can change after this
        /// wrapper is created.
        /// </summary>
        private bool getSent()
        {
            bool sent = false;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        sent = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).Sent;
                        break;
                    case EItemType.MEETINGITEM:
                        sent = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).Sent;
                        break;
                    case EItemType.APPOINTMENTITEM:
                    default:
                        sent = false;
                        break;
                }
            }
            catch (Exception e)
            {
                sent = false;
            }
            return sent;
        }
        /// <summary>
        /// Follows the shared caching pattern: the value is read from the item once, null or a
        /// failed read becomes "", and the result is returned from the cache afterwards. setSubject
        /// replaces the cached value.
        /// </summary>
        private string getSubject()
        {
            if (_Subject == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _Subject = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).Subject;
                            break;
                        case EItemType.MEETINGITEM:
                            _Subject = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).Subject;
                            break;
                        case EItemType.APPOINTMENTITEM:
                            _Subject = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).Subject;
                            break;
                        default:
                            _Subject = "";
                            break;
                    }
                    // Outlook can return null for an empty subject. Storing "" keeps the value
                    // cached and keeps the size estimate from adding a null string.
                    if (_Subject == null) _Subject = "";
                }
                catch (Exception)
                {
                    _Subject = "";
                }
            }
            return _Subject;
        }
        /// <summary>
        /// For an unknown item type the error is logged, but the cache is still updated. If the COM
        /// write throws, the exception is swallowed and the old cached value and sizes stay
        /// unchanged.
        /// </summary>
        private void setSubject(string value)
        {
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).Subject = value;
                        break;
                    case EItemType.MEETINGITEM:
                        ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).Subject = value;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).Subject = value;
                        break;
                    default:
                        Logger?.errorLog("failed function setSubject");
                        break;
                }
                _Subject = value;
                // The subject length is part of getMailSize, so the size caches are cleared after
                // the write.
                this.ChangedSize();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Builds a display form of the sender from SenderName and SenderEmailAddress. Only mail
        /// and meeting items have a sender. For other item types both parts stay null, _From stays
        /// null, and the work is repeated on every call.
        /// </summary>
        private string getFrom()
        {
            if (_From == null)
            {
                string senderEmailAddress = null;
                string senderName = null;
                try
                {
                    switch (this.ItemType)
                    {
                        case EItemType.MAILITEM:
                            senderEmailAddress = this.SenderEmailAddress;
                            senderName = this.SenderName;
                            break;
                        case EItemType.MEETINGITEM:
                            senderEmailAddress = this.SenderEmailAddress;
                            senderName = this.SenderName;
                            break;
                    }
                    if(String.IsNullOrEmpty(senderEmailAddress))
                    {
                        _From = senderName;
                    } else if(!String.IsNullOrEmpty(senderName))
                    {
                        _From = String.Format("{0} ({1})", senderName, senderEmailAddress);
                    } else
                    {
                        _From = senderEmailAddress;
                    }
                }
                catch (Exception)
                {
                }
            }
            return _From;
        }
        /// <summary>
        /// Reads the plain-text Body of the item with the same cache-once pattern. This text length
        /// is what getMailSize adds for the body, whatever the item's format is.
        /// </summary>
        private string getBody()
        {
            if (_Body == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _Body = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).Body;
                            break;
                        case EItemType.MEETINGITEM:
                            _Body = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).Body;
                            break;
                        case EItemType.APPOINTMENTITEM:
                            _Body = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).Body;
                            break;
                        default:
                            _Body = "";
                            break;
                    }
                    if (_Body == null) _Body = "";
                }
                catch (Exception)
                {
                    _Body = "";
                }
            }
            return _Body;
        }
        /// <summary>
        /// Writes the item's Body, then caches the value and clears the size caches. A COM
        /// exception leaves both the cache and the size caches untouched.
        /// </summary>
        private void setBody(string value)
        {
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).Body = value;
                        break;
                    case EItemType.MEETINGITEM:
                        ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).Body = value;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).Body = value;
                        break;
                    default:
                        Logger?.errorLog("failed function setBody");
                        break;
                }
                _Body = value;
                this.ChangedSize();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses ConversationIndex length alone. It returns false only when the string is longer
        /// than 44 characters, so an empty or missing index counts as a first mail.
        /// </summary>
        public bool IsFirstMail()
        {
            //チェインの確認
            return (String.IsNullOrEmpty(this.ConversationIndex) || this.ConversationIndex.Length <= 44);
        }

        /// <summary>
        /// Builds a Message-Id in the form "&lt;time$machine$mail@domain&gt;". The time part is the
        /// first 12 hex digits of the current UTC time in DateTime binary form. The next two parts
        /// are the first 8 characters of StringHash of the machine name and of the mail argument.
        /// </summary>
        public string CreateMessageId(string mail, string domain)
        {
            string result = "";
            try
            {
                DateTime now = DateTime.UtcNow;
                string hex = now.ToBinary().ToString("x8").Substring(0, 12);
                // Substring(0, 8) needs StringHash to return at least 8 characters. A shorter
                // result throws, and the catch below returns the fallback value.
                string machine = Seal.General.StringFunc.StringHash(System.Environment.MachineName).Substring(0, 8);
                string mailhash = Seal.General.StringFunc.StringHash(mail).Substring(0, 8);
                result = String.Format("<{0}${1}${2}@{3}>", hex, machine, mailhash, domain);
                return result;
            } catch
            {
                // The fallback is the hash of a fixed text. It has no angle brackets and is the
                // same on every failure, so callers get a non-empty string either way.
                result = Seal.General.StringFunc.StringHash("Failed create message-id");
            }
            return result;
        }

        /// <summary>
        /// The stored extra header wins. Only when it is null or empty does the method fall back to
        /// the received transport headers. A null from both sources leaves the cache null, so the
        /// lookup runs again on the next call.
        /// </summary>
        private string getMessageId()
        {
            if (this._MessageId == null)
            {
                this._MessageId = this.LoadExtraHeader("Message-Id");
                //MessageIdのインターネットヘッダが存在しない場合はインターネットヘッダから取得
                if (String.IsNullOrEmpty(this._MessageId))
                {
                    // find_block is true, so the value comes back with its angle brackets, as in
                    // "<id@host>", or as null when the header is absent.
                    this._MessageId = getRecievedMessageId();
                }
            }
            return this._MessageId;
        }
        /// <summary>
        /// Updates the cache before saving, so a later read returns this value without calling
        /// LoadExtraHeader, even if SaveExtraHeader did not store it.
        /// </summary>
        private void setMessageId(string value)
        {
            this._MessageId = value;
            this.SaveExtraHeader("Message-Id", value);
        }
        /// <summary>
        /// The key must be lower case, because GetHeaderValue searches a lower-cased copy of the
        /// headers without lowering the key.
        /// </summary>
        private string getRecievedMessageId()
        {
            return GetHeaderValue("message-id", true);
        }

        /// <summary>
        /// Same two-stage lookup as getMessageId. The extra header is read first, then the
        /// bracketed block after "in-reply-to" in the transport headers.
        /// </summary>
        private string getInReplyTo()
        {
            if (this._InReplyTo == null)
            {
                this._InReplyTo = this.LoadExtraHeader("In-Reply-To");
                //InReplyToのインターネットヘッダが存在しない場合はインターネットヘッダから取得
                if (String.IsNullOrEmpty(this._InReplyTo))
                {
                    this._InReplyTo = getRecievedInReplyTo();
                }
            }
            return this._InReplyTo;
        }
        private void setInReplyTo(string value)
        {
            this._InReplyTo = value;
            this.SaveExtraHeader("In-Reply-To", value);
        }
        private string getRecievedInReplyTo()
        {
            return GetHeaderValue("in-reply-to", true);
        }

        /// <summary>
        /// Same lookup order as getMessageId. The header fallback also uses find_block, so it
        /// returns the first "&lt;...&gt;" text after the key, not the rest of the line.
        /// </summary>
        private string getThreadTopic()
        {
            if (this._ThreadTopic == null)
            {
                this._ThreadTopic = this.LoadExtraHeader("Thread-Topic");
                //ThreadTopicのインターネットヘッダが存在しない場合はインターネットヘッダから取得
                if (String.IsNullOrEmpty(this._ThreadTopic))
                {
                    this._ThreadTopic = getRecievedThreadTopic();
                }
            }
            return this._ThreadTopic;
        }
        private void setThreadTopic(string value)
        {
            this._ThreadTopic = value;
            this.SaveExtraHeader("Thread-Topic", value);
        }
        private string getRecievedThreadTopic()
        {
            return GetHeaderValue("thread-topic", true);
        }

        /// <summary>
        /// Same lookup order and the same bracket extraction for the header fallback as the other
        /// three header getters.
        /// </summary>
        private string getThreadIndex()
        {
            if (this._ThreadIndex == null)
            {
                this._ThreadIndex = this.LoadExtraHeader("Thread-Index");
                //ThreadIndexのインターネットヘッダが存在しない場合はインターネットヘッダから取得
                if (String.IsNullOrEmpty(this._ThreadIndex))
                {
                    this._ThreadIndex = getRecievedThreadIndex();
                }
            }
            return this._ThreadIndex;
        }
        private void setThreadIndex(string value)
        {
            this._ThreadIndex = value;
            this.SaveExtraHeader("Thread-Index", value);
        }
        private string getRecievedThreadIndex()
        {
            return GetHeaderValue("thread-index", true);
        }

        /// <summary>
        /// Makes a value of the requested length from the Base64 of
        /// "&lt;time$subject@OutlookAddin&gt;" in UTF-8. A length longer than the Base64 text, or a
        /// negative length, makes Substring throw, and then the hash fallback is returned instead.
        /// </summary>
        public string CreateThreadIndex(int length)
        {
            string result = "";
            try
            {
                DateTime now = DateTime.UtcNow;
                string hex = now.ToBinary().ToString("x8").Substring(0, 12);
                var text = String.Format("<{0}${1}@{2}>", hex, this.Subject, "OutlookAddin");
                // Example: a 4-character subject gives a text of 30 characters, whose Base64 is 40
                // characters long, so any length from 0 to 40 works.
                result = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)).Substring(0, length);
            }
            catch
            {
                result = Seal.General.StringFunc.StringHash("Failed create thread-index");
            }
            return result;
        }

        /// <summary>
        /// Searches the item's raw transport headers for the first place the key appears, ignoring
        /// case. It returns null when the key or the headers are missing, and "" when parsing or
        /// COM access throws. The property accessor is released in every case.
        /// </summary>
        public string GetHeaderValue(string key, bool find_block = false)
        {
            string result = null;
            Microsoft.Office.Interop.Outlook.PropertyAccessor propAccessor = null;
            try
            {
                int index = -1;
                string values = null;
                propAccessor = getPropertyAccessor();
                if (propAccessor != null)
                {
                    // If the property read returns null, ToString throws and the method returns
                    // "".
                    values = propAccessor.GetProperty(Globals.SchemaMailItemHeaders).ToString();
                    if (!String.IsNullOrEmpty(values))
                    {
                        // Only the header text is lowered for the search. The key is used as
                        // given, so a key with capital letters never matches.
                        var lower = values.ToLower();
                        if (lower.Contains(key))
                        {
                            index = lower.IndexOf(key);
                        }
                    }
                }
                if (find_block)
                {
                    if ((0 <= index) && !String.IsNullOrEmpty(values))
                    {
                        // find_block returns the first "<...>" pair after the key, brackets
                        // included. Example: "Message-ID: <a@b>\r\n" with key "message-id" gives
                        // "<a@b>".
                        int block_start = values.IndexOf("<", index);
                        // If no "<" follows the key, block_start is -1 and IndexOf throws. The
                        // catch then returns "".
                        int block_end = values.IndexOf(">", block_start);
                        result = values.Substring(block_start, block_end - block_start + 1);
                    }
                }
                else
                {
                    if ((0 <= index) && !String.IsNullOrEmpty(values))
                    {
                        // Without find_block, the value starts just after the first ":" that
                        // follows the key.
                        int block_start = values.IndexOf(":", index);
                        if (0 < block_start)
                        {
                            block_start++;
                        }

                        // The end is the next "\n", and Substring includes it. "Thread-Topic:
                        // Hi\r\n" therefore gives " Hi\r\n", with the leading space and the line
                        // break kept.
                        int block_end = values.IndexOf("\n", block_start);
                        if (block_end < 0)
                        {
                            // When there is no newline, the value runs to the end of the header
                            // text.
                            block_end = values.Length - 1;
                        }

                        result = values.Substring(block_start, block_end - block_start + 1);
                    }
                }
                // The early return keeps a null result, meaning "not found", apart from the ""
                // that the catch produces.
                return result;
            }
            catch
            {
                result = "";
            }
            finally
            {
                if (propAccessor != null)
                    this.Logic.ReleaseComObject(propAccessor, false);
            }
            return result;
        }

        /// <summary>
        /// Estimates the size of the outgoing message. It adds the character counts of To, Cc, Bcc,
        /// Subject and the plain Body, fixed header allowances from Globals, a per-attachment
        /// allowance, and the Globals encoded size of each attachment.
        /// </summary>
        private ulong getMailSize()
        {
            if (this._MailSize == null)
            {
                // The sum starts at 0 before the try, so a failure part way through caches a
                // partial sum rather than null. That partial sum stays until ChangedSize clears
                // it.
                this._MailSize = 0;
                //レポート＞送信量は
                //TO,CC,BCC,From,Subject,Header,Body,添付ファイル
                //の順番で集計値が増加していることからこれに基づき計算する
                try
                {
                    try { this._MailSize += this.headerStringLength(this.To); } catch { }
                    try { this._MailSize += this.headerStringLength(this.Cc); } catch { }
                    try { this._MailSize += this.headerStringLength(this.Bcc); } catch { }
                    try { this._MailSize += this.headerStringLength(this.Subject); } catch { }
                    try { this._MailSize += this.headerStringLength(this.Body); } catch { }
                    this._MailSize += (ulong)Globals.ALMOST_HEADER_SIZE;
                    // Uses the live getFormat, not the cached BodyFormat. Meeting and appointment
                    // items count as rich text here, so they get the HTML allowance too.
                    if (getFormat() != Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain)
                    {
                        this._MailSize += (ulong)Globals.ALMOST_HTML_HEADER_SIZE;
                    }
                    // The allowance is multiplied by the number of by-value attachments. Each
                    // attachment's Size is then passed through Globals.almostMimeEncodeSize and
                    // added in the loop.
                    this._MailSize += (ulong)(Globals.ALMOST_ATTACHMENT_HEADER_SIZE * this.AttachFiles.Count);
                    foreach (AttachFileInfo attachfile in this.AttachFiles)
                    {
                        this._MailSize += Globals.almostMimeEncodeSize(attachfile.Size);
                    }
                }
                catch
                {
                }
            }
            // Turns the nullable cache into a plain ulong for the property; a null value gives 0.
            ulong _size = 0;
            try
            {
                _size = this._MailSize.Value;
            } catch
            {
                _size = 0;
            }
            return _size;
        }

        /// <summary>
        /// Counts UTF-16 characters, not bytes, so "日本" adds 2. Null and empty strings add 0.
        /// </summary>
        private ulong headerStringLength(string header)
        {
            if (!String.IsNullOrEmpty(header))
            {
                return (ulong)header.Length;
            }
            return 0;
        }
        /// <summary>
        /// Adds 2 for each gap between addresses, plus the characters of every Name and Mail. For
        /// example, three addresses with 4-character names and 10-character mails give 4 + 3 × 14 =
        /// 46.
        /// </summary>
        private ulong addrDetailLength(List<MailAddressDetail> header)
        {
            ulong size = 0;
            try
            {
                if ((header != null) && (0 < header.Count))
                {
                    // (Count − 1) × 2 is the separator allowance between entries, so a single
                    // address adds nothing here.
                    size += (ulong)((header.Count - 1) * 2);

                    foreach (MailAddressDetail addr in header)
                    {

                        try { size += this.headerStringLength(addr.Name); } catch { }
                        try { size += this.headerStringLength(addr.Mail); } catch { }
                    }
                }
            }
            catch
            {
            }
            return size;
        }
        /// <summary>
        /// Read and cached only for mail items. Other item types cache olFormatUnspecified, stored
        /// as an int in _BodyFormat, and the cast back restores the enum.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.OlBodyFormat getBodyFormat()
        {
            if (_BodyFormat == null)
            {
                Microsoft.Office.Interop.Outlook.OlBodyFormat ret = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatUnspecified;
                try
                {
                    if (this.ItemType == EItemType.MAILITEM)
                        ret = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).BodyFormat;
                }
                catch (Exception)
                {
                }
                // The format is cached even when the read failed, so an item whose read fails
                // reports olFormatUnspecified until _BodyFormat is cleared.
                _BodyFormat = (int)ret;
            }

            Microsoft.Office.Interop.Outlook.OlBodyFormat _format = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatUnspecified;
            try
            {
                _format = (Microsoft.Office.Interop.Outlook.OlBodyFormat)_BodyFormat.Value;
            } catch
            {
                _format = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatUnspecified;
            }
            return _format;
        }
        /// <summary>
        /// Cached once with the shared pattern: null or an exception gives "". Nothing in this
        /// class clears _ConversationID.
        /// </summary>
        private string getConversationID()
        {
            if (_ConversationID == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _ConversationID = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).ConversationID;
                            break;
                        case EItemType.MEETINGITEM:
                            _ConversationID = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).ConversationID;
                            break;
                        case EItemType.APPOINTMENTITEM:
                            _ConversationID = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).ConversationID;
                            break;
                        default:
                            _ConversationID = "";
                            break;
                    }
                    if (_ConversationID == null) _ConversationID = "";
                }
                catch (Exception)
                {
                    _ConversationID = "";
                }
            }
            return _ConversationID;
        }
        /// <summary>
        /// Cached once; IsFirstMail relies on the "" that this method stores when the index is
        /// missing.
        /// </summary>
        private string getConversationIndex()
        {
            if (_ConversationIndex == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _ConversationIndex = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).ConversationIndex;
                            break;
                        case EItemType.MEETINGITEM:
                            _ConversationIndex = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).ConversationIndex;
                            break;
                        case EItemType.APPOINTMENTITEM:
                            _ConversationIndex = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).ConversationIndex;
                            break;
                        default:
                            _ConversationIndex = "";
                            break;
                    }
                    if (_ConversationIndex == null) _ConversationIndex = "";
                }
                catch (Exception)
                {
                    _ConversationIndex = "";
                }
            }
            return _ConversationIndex;
        }
        /// <summary>
        /// Only mail items expose HTMLBody here. Meetings and appointments cache "".
        /// </summary>
        private string getHTMLBody()
        {
            if (_HTMLBody == null)
            {
                try
                {
                    if (ItemType == EItemType.MAILITEM)
                        _HTMLBody = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).HTMLBody;
                    else
                        _HTMLBody = "";

                    if (_HTMLBody == null) _HTMLBody = "";
                }
                catch (Exception)
                {
                    _HTMLBody = "";
                }
            }
            return _HTMLBody;
        }
        /// <summary>
        /// For non-mail items nothing is written to the item, but the value is still cached and the
        /// sizes are cleared. A later getHTMLBody then returns this value instead of "".
        /// </summary>
        private void setHTMLBody(string value)
        {
            try
            {
                if (ItemType == EItemType.MAILITEM)
                {
                    ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).HTMLBody = value;
                }
                else
                {
                    Logger?.errorLog("failed function setHTMLBody");
                }
                _HTMLBody = value;
                this.ChangedSize();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads the RTFBody property of each of the three item types with the same cache-once
        /// pattern. A null or failed read gives "".
        /// </summary>
        private string getRTFBody()
        {
            if (_RTFBody == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _RTFBody = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).RTFBody;
                            break;

                        case EItemType.MEETINGITEM:
                            _RTFBody = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).RTFBody;
                            break;

                        case EItemType.APPOINTMENTITEM:
                            _RTFBody = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).RTFBody;
                            break;

                        default:
                            _RTFBody = "";
                            break;
                    }
                    if (_RTFBody == null) _RTFBody = "";
                }
                catch (Exception)
                {
                    _RTFBody = "";
                }
            }
            return _RTFBody;
        }
        /// <summary>
        /// Writes RTFBody through the matching interface, then updates the cache and clears the
        /// sizes. A COM exception skips all three steps.
        /// </summary>
        private void setRTFBody(string value)
        {
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).RTFBody = value;
                        break;

                    case EItemType.MEETINGITEM:
                        ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).RTFBody = value;
                        break;

                    case EItemType.APPOINTMENTITEM:
                        ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).RTFBody = value;
                        break;

                    default:
                        Logger?.errorLog("failed function setRTFBody");
                        break;
                }
                _RTFBody = value;
                this.ChangedSize();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Cached once; null or failures give "".
        /// </summary>
        private string getMessageClass()
        {
            if (_MessageClass == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _MessageClass = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).MessageClass;
                            break;

                        case EItemType.MEETINGITEM:
                            _MessageClass = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).MessageClass;
                            break;

                        case EItemType.APPOINTMENTITEM:
                            _MessageClass = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).MessageClass;
                            break;

                        default:
                            _MessageClass = "";
                            break;
                    }
                    if (_MessageClass == null) _MessageClass = "";
                }
                catch (Exception)
                {
                    _MessageClass = "";
                }
            }
            return _MessageClass;
        }
        /// <summary>
        /// Mail and meeting items only; appointments and unknown types cache "". getFrom reads this
        /// property.
        /// </summary>
        private string getSenderEmailAddress()
        {
            if (_SenderEmailAddress == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _SenderEmailAddress = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).SenderEmailAddress;
                            break;

                        case EItemType.MEETINGITEM:
                            _SenderEmailAddress = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).SenderEmailAddress;
                            break;

                        default:
                            _SenderEmailAddress = "";
                            break;
                    }
                    if (_SenderEmailAddress == null) _SenderEmailAddress = "";
                }
                catch (Exception)
                {
                    _SenderEmailAddress = "";
                }
            }
            return _SenderEmailAddress;
        }
        /// <summary>
        /// Mail and meeting items only, with the same cache rules as the sender address.
        /// </summary>
        private string getSenderEmailType()
        {
            if (_SenderEmailType == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _SenderEmailType = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).SenderEmailType;
                            break;

                        case EItemType.MEETINGITEM:
                            _SenderEmailType = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).SenderEmailType;
                            break;

                        default:
                            _SenderEmailType = "";
                            break;
                    }
                    if (_SenderEmailType == null) _SenderEmailType = "";
                }
                catch (Exception)
                {
                    _SenderEmailType = "";
                }
            }
            return _SenderEmailType;
        }
        /// <summary>
        /// Mail and meeting items only; getFrom uses the cached value.
        /// </summary>
        private string getSenderName()
        {
            if (_SenderName == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _SenderName = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).SenderName;
                            break;

                        case EItemType.MEETINGITEM:
                            _SenderName = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).SenderName;
                            break;

                        default:
                            _SenderName = "";
                            break;
                    }
                    if (_SenderName == null) _SenderName = "";
                }
                catch (Exception)
                {
                    _SenderName = "";
                }
            }
            return _SenderName;
        }
        /// <summary>
        /// Reads the Size that Outlook reports for the item, as opposed to the MailSize estimate.
        /// ChangedSize clears it, so it is read again after any setter.
        /// </summary>
        private int getSize()
        {
            if (_Size == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _Size = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).Size;
                            break;

                        case EItemType.MEETINGITEM:
                            _Size = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).Size;
                            break;

                        case EItemType.APPOINTMENTITEM:
                            _Size = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).Size;
                            break;

                        default:
                            _Size = 0;
                            break;
                    }
                    if (_Size == null) _Size = 0;
                }
                catch (Exception)
                {
                    _Size = 0;
                }
            }
            int _size = 0;
            try
            {
                _size = _Size.Value;
            } catch
            {
                _size = 0;
            }
            return _size;
        }

        /// <summary>
        /// Not cached, and reads the live value on each call. Unlike getBodyFormat, it reports
        /// meeting and appointment items as rich text. Unknown types log an error and give
        /// olFormatUnspecified.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.OlBodyFormat getFormat()
        {
            Microsoft.Office.Interop.Outlook.OlBodyFormat result = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatUnspecified;
            try
            {

                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        result = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).BodyFormat;
                        break;
                    case EItemType.MEETINGITEM:
                        result = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatRichText;
                        break;

                    case EItemType.APPOINTMENTITEM:
                        result = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatRichText;
                        break;

                    default:
                        Logger?.errorLog("failed function getFormat");
                        break;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Reads the display string of To, for mail items only. Other item types cache "".
        /// </summary>
        private string getTo()
        {
            if (_To == null)
            {
                try
                {
                    if (ItemType == EItemType.MAILITEM)
                    {
                        _To = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).To;
                    }
                    else
                    {
                        _To = "";
                    }
                    if (_To == null) _To = "";
                }
                catch (Exception)
                {
                    _To = "";
                }
            }
            return _To;
        }
        /// <summary>
        /// Writes the To string, caches it, and clears the sizes. The method skips the item write
        /// for non-mail types but still caches the value.
        /// </summary>
        private void setTo(string value)
        {
            try
            {
                if (ItemType == EItemType.MAILITEM)
                {
                    ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).To = value;
                }
                else
                {
                    Logger?.errorLog("failed function setTo");
                }
                _To = value;
                // The To list is rebuilt only if it was already loaded. If it was never loaded,
                // getToList builds it later from the recipients as the item now has them.
                if (_ToList != null)
                {
                    _ToList = rebuildReipient(1);
                }
                this.ChangedSize();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Mail items only; the interop property is named CC.
        /// </summary>
        private string getCc()
        {
            if (_Cc == null)
            {
                try
                {
                    if (ItemType == EItemType.MAILITEM)
                        _Cc = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).CC;
                    else
                        _Cc = "";

                    if (_Cc == null) _Cc = "";
                }
                catch (Exception)
                {
                    _Cc = "";
                }
            }
            return _Cc;
        }
        /// <summary>
        /// Same sequence as setTo, with recipient type 2 for the Cc list.
        /// </summary>
        private void setCc(string value)
        {
            try
            {
                if (ItemType == EItemType.MAILITEM)
                {
                    ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).CC = value;
                }
                else
                {
                    Logger?.errorLog("failed function setCc");
                }
                _Cc = value;
                if (_CcList != null)
                {
                    _CcList = rebuildReipient(2);
                }
                this.ChangedSize();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Mail items only; the interop property is named BCC.
        /// </summary>
        private string getBcc()
        {
            if (_Bcc == null)
            {
                try
                {
                    if (ItemType == EItemType.MAILITEM)
                        _Bcc = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).BCC;
                    else
                        _Bcc = "";

                    if (_Bcc == null) _Bcc = "";
                }
                catch (Exception)
                {
                    _Bcc = "";
                }
            }
            return _Bcc;
        }
        /// <summary>
        /// Same sequence as setTo, with recipient type 3 for the Bcc list.
        /// </summary>
        private void setBcc(string value)
        {
            try
            {
                if (ItemType == EItemType.MAILITEM)
                {
                    ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).BCC = value;
                }
                else
                {
                    Logger?.errorLog("failed function setBcc");
                }
                _Bcc = value;
                if (_BccList != null)
                {
                    _BccList = rebuildReipient(3);
                }
                this.ChangedSize();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Builds the list once from the item's attachments. Each Attachment is released inside the
        /// loop and the collection is released at the end, so no COM reference outlives the call.
        /// </summary>
        private List<AttachFileInfo> getAttachFiles()
        {
            if (_AttachFiles == null)
            {
                // The list is created before the COM work starts, so a failure leaves an empty or
                // partial list cached instead of null. A null attachments collection makes foreach
                // throw, and that also leaves the empty list.
                _AttachFiles = new List<AttachFileInfo>();
                Microsoft.Office.Interop.Outlook.Attachments attachments = null;
                try
                {
                    attachments = getAttachments();
                    foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in attachments)
                    {
                        try
                        {
                            // Only by-value attachments are listed. Other attachment types are
                            // skipped but still released.
                            if (attachment.Type == Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue)
                            {
                                AttachFileInfo attachFileInfo = new AttachFileInfo();
                                attachFileInfo.DisplayName = attachment.DisplayName;
                                attachFileInfo.FileName = attachment.FileName;
                                attachFileInfo.Size = (ulong)attachment.Size;
                                attachFileInfo.AttachmentIndex = attachment.Index;

                                _AttachFiles.Add(attachFileInfo);
                            }
                        }
                        finally
                        {
                            if (attachment != null)
                                this.Logic.ReleaseComObject(attachment, false);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    if (attachments != null)
                        this.Logic.ReleaseComObject(attachments, false);
                }
            }

            return _AttachFiles;
        }
        /// <summary>
        /// Mail and meeting items only. Because null is also the "not loaded" marker, an
        /// appointment or a failed read leaves the cache null and the item is read again on the
        /// next call.
        /// </summary>
        private DateTime? getDeferredDeliveryTime()
        {
            if (_DeferredDeliveryTime == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _DeferredDeliveryTime = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).DeferredDeliveryTime;
                            break;

                        case EItemType.MEETINGITEM:
                            _DeferredDeliveryTime = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).DeferredDeliveryTime;
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
            return _DeferredDeliveryTime;
        }
        /// <summary>
        /// A null value is not written to the item, but it is still cached. Since null means "not
        /// loaded", the next read goes back to the item and returns what the item still holds.
        /// </summary>
        private void setDeferredDeliveryTime(DateTime? value)
        {
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        if (value != null)
                        {
                            ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).DeferredDeliveryTime = value.Value;
                        }
                        break;

                    case EItemType.MEETINGITEM:
                        if (value != null)
                        {
                            ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).DeferredDeliveryTime = value.Value;
                        }
                        break;

                    default:
                        // This is the unknown-type branch of the deferred delivery setter. The
                        // value is still cached after the log call.
                        Logger?.errorLog("failed function setSubject");
                        break;
                }
                _DeferredDeliveryTime = value;
            }
            catch (Exception)
            {
            }
        }

        #region Property UnRead
        /// <summary>
        /// Read once for all three item types; unknown types and failures cache false.
        /// </summary>
        private bool getUnRead()
        {
            if (_UnRead == null)
            {
                try
                {
                    switch (ItemType)
                    {
                        case EItemType.MAILITEM:
                            _UnRead = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).UnRead;
                            break;

                        case EItemType.MEETINGITEM:
                            _UnRead = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).UnRead;
                            break;

                        case EItemType.APPOINTMENTITEM:
                            _UnRead = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).UnRead;
                            break;

                        default:
                            _UnRead = false;
                            break;
                    }
                    if (_UnRead == null) _UnRead = false;
                }
                catch (Exception)
                {
                    _UnRead = false;
                }
            }
            // Turns the nullable cache into a plain bool; this step also guards against a null
            // cache.
            bool unread = false;
            try
            {
                unread = _UnRead.Value;
            } catch
            {
                unread = false;
            }
            return unread;
        }
        /// <summary>
        /// Writes the item and then caches the value. An exception skips the cache update, so the
        /// old value stays.
        /// </summary>
        private void setUnRead(bool value)
        {
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).UnRead = value;
                        break;
                    case EItemType.MEETINGITEM:
                        ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).UnRead = value;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).UnRead = value;
                        break;
                    default:
                        Logger?.errorLog("failed function setUnRead");
                        break;
                }
                _UnRead = value;
            }
            catch (Exception)
            {
            }
        }
        #endregion Property UnRead

        #region Property Recipients
        /// <summary>
        /// Clears the recipient strings and lists. The next read of To, Cc, Bcc or any of the lists
        /// reloads it from the item, so callers can use this after the item's recipients change
        /// outside this class.
        /// </summary>
        public void ResetRecipientsProperties()
        {
            try
            {
                this._To = null;
                this._Cc = null;
                this._Bcc = null;
                this._ToList = null;
                this._CcList = null;
                this._BccList = null;
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Failed to rebuild recipients! :" + e.Message);
            }
        }

        /// <summary>
        /// Fills only the lists that are still null, in one pass over the item's recipients, and
        /// returns early when all three are already cached.
        /// </summary>
        private void setRecipientsProperty()
        {
            bool to = false;
            bool cc = false;
            bool bcc = false;
            // The empty lists are created before the recipients are read. If the read fails, they
            // stay cached empty and the list getters will not retry until
            // ResetRecipientsProperties clears them.
            if (_ToList == null)
            {
                _ToList = new List<MailAddressDetail>();
                to = true;
            }
            if (_CcList == null)
            {
                _CcList = new List<MailAddressDetail>();
                cc = true;
            }
            if (_BccList == null)
            {
                _BccList = new List<MailAddressDetail>();
                bcc = true;
            }
            if (!to && !cc && !bcc) return;

            Microsoft.Office.Interop.Outlook.Recipients recipients = null;
            try
            {
                recipients = getRecipients();
                if (recipients != null)
                {
                    int insiders = 0;
                    int outsiders = 0;
                    //アドレスの選択肢を設定
                    List<string> outside_domains = new List<string>();

                    if (to)
                    {
                        // The type numbers 1, 2 and 3 select To, Cc and Bcc. The counters and
                        // outside_domains are shared across the three calls and are dropped when
                        // this method ends.
                        analyzeRecipients(recipients, 1, ref this._ToList, ref insiders, ref outsiders, this.Groups, ref outside_domains);
                    }
                    if (cc)
                    {
                        analyzeRecipients(recipients, 2, ref this._CcList, ref insiders, ref outsiders, this.Groups, ref outside_domains);
                    }
                    if (bcc)
                    {
                        analyzeRecipients(recipients, 3, ref this._BccList, ref insiders, ref outsiders, this.Groups, ref outside_domains);
                    }
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Failed to analyze recipients property!" + e.Message);
            }
            finally
            {
                if (recipients != null)
                    this.Logic.ReleaseComObject(recipients, false);
            }
        }

        /// <summary>
        /// Any of the three list getters builds every missing list at once through
        /// setRecipientsProperty, so one recipient pass serves all three.
        /// </summary>
        private List<MailAddressDetail> getToList()
        {
            if (_ToList == null)
            {
                setRecipientsProperty();
            }
            return _ToList;
        }
        private List<MailAddressDetail> getCcList()
        {
            if (_CcList == null)
            {
                setRecipientsProperty();
            }
            return _CcList;
        }

        private List<MailAddressDetail> getBccList()
        {
            if (_BccList == null)
            {
                setRecipientsProperty();
            }
            return _BccList;
        }
        /// <summary>
        /// Writes the list through setRecipient and caches what it returns. The To string and the
        /// size caches are cleared, so the next reads see the new recipients.
        /// </summary>
        private void setToList(List<MailAddressDetail> value)
        {
            Microsoft.Office.Interop.Outlook.Recipients recipients = null;
            try
            {
                recipients = getRecipients();
                if (recipients != null)
                {
                    _ToList = setRecipient(recipients, value, 1);
                    _To = null;
                    this.ChangedSize();
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Failed to set recipients property!" + e.Message);
            }
            finally
            {
                if (recipients != null)
                    this.Logic.ReleaseComObject(recipients, false);
            }
        }

        /// <summary>
        /// Writes the list through setRecipient and caches what it returns. The Cc string and the
        /// size caches are cleared, so the next reads see the new recipients.
        /// </summary>
        private void setCcList(List<MailAddressDetail> value)
        {
            Microsoft.Office.Interop.Outlook.Recipients recipients = null;
            try
            {
                recipients = getRecipients();
                if (recipients != null)
                {
                    this._CcList = setRecipient(recipients, value, 2);
                    _Cc = null;
                    this.ChangedSize();
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Failed to set recipients property!" + e.Message);
            }
            finally
            {
                if (recipients != null)
                    this.Logic.ReleaseComObject(recipients, false);
            }
        }

        /// <summary>
        /// Writes the list through setRecipient and caches what it returns. The Bcc string and the
        /// size caches are cleared, so the next reads see the new recipients.
        /// </summary>
        private void setBccList(List<MailAddressDetail> value)
        {
            Microsoft.Office.Interop.Outlook.Recipients recipients = null;
            try
            {
                recipients = getRecipients();
                if (recipients != null)
                {
                    this._BccList = setRecipient(recipients, value, 3);
                    _Bcc = null;
                    this.ChangedSize();
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Failed to set recipients property!" + e.Message);
            }
            finally
            {
                if (recipients != null)
                    this.Logic.ReleaseComObject(recipients, false);
            }
        }

        /// <summary>
        /// Builds one list (1 To, 2 Cc, 3 Bcc) from the item's current recipients. It uses fresh
        /// counters and a null group list, and the counts are dropped after the call. On failure it
        /// returns whatever results holds, which is an empty list once allocated.
        /// </summary>
        private List<MailAddressDetail> rebuildReipient(int type)
        {
            Microsoft.Office.Interop.Outlook.Recipients recipients = null;
            List<MailAddressDetail> results = null;
            try
            {
                results = new List<MailAddressDetail>();
                recipients = getRecipients();
                if (recipients != null)
                {
                    int insiders = 0;
                    int outsiders = 0;
                    //アドレスの選択肢を設定
                    List<string> outside_domains = new List<string>();

                    analyzeRecipients(recipients, type, ref results, ref insiders, ref outsiders, null, ref outside_domains);
                }
            }
            catch (Exception e)
            {
                Logic.ErrorLog("Failed to set recipients property!" + e.Message);
            }
            finally
            {
                if (recipients != null)
                    this.Logic.ReleaseComObject(recipients, false);
            }
            return results;
        }
        #endregion Property Recipients
        /// <summary>
        /// Returns true when my_cvindex begins with bs_cvindex. An empty bs_cvindex matches any
        /// non-empty index, an empty my_cvindex never matches, and a null bs_cvindex makes
        /// StartsWith throw.
        /// </summary>
        public static bool isSameConversationIndex(string bs_cvindex, string my_cvindex)
        {
            //スレッドのひもづけ確認はconversatinindexの比較検討で実施。
            //conversationindexのはじめの22バイト分を取得すれば連携状態を確認できる。
            //https://msdn.microsoft.com/en-us/library/ee202481(v=exchg.80).aspx
            return (!String.IsNullOrEmpty(my_cvindex) && my_cvindex.StartsWith(bs_cvindex));
        }

        /// <summary>
        /// Returns the item's Parent, or null for unknown types or on failure. The caller owns the
        /// returned COM reference.
        /// </summary>
        private object getParent()
        {
            object parent = null;
            try
            {
                switch (ItemType)
                {
                    case EItemType.MAILITEM:
                        parent = ((Microsoft.Office.Interop.Outlook.MailItem)OutlookItem).Parent;
                        break;
                    case EItemType.MEETINGITEM:
                        parent = ((Microsoft.Office.Interop.Outlook.MeetingItem)OutlookItem).Parent;
                        break;
                    case EItemType.APPOINTMENTITEM:
                        parent = ((Microsoft.Office.Interop.Outlook.AppointmentItem)OutlookItem).Parent;
                        break;
                }
            }
            catch (Exception)
            {
                parent = null;
            }
            return parent;
        }

        /// <summary>
        /// Looks up the Store through the parent folder. The parent is released in finally and the
        /// Store is returned for the caller to release. No catch is present, so exceptions reach
        /// the caller.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Store getStore()
        {
            Microsoft.Office.Interop.Outlook.Store store = null;
            object parent = null;
            try
            {
                parent = this.getParent();
                if (parent != null)
                {
                    Microsoft.Office.Interop.Outlook.MAPIFolder mailFolder = parent as Microsoft.Office.Interop.Outlook.MAPIFolder;
                    if (mailFolder != null)
                    {
                        // mailFolder is the same object as parent, so Store is read before the
                        // finally block releases that reference.
                        store = mailFolder.Store;
                    }
                }
            }
            finally
            {
                if (parent != null)
                    this.Logic.ReleaseComObject(parent, false);
            }
            return store;
        }
        #endregion private Functions
    }
}
