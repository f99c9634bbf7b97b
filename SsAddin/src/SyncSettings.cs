/*
 * Keeps a settings object of type T in step with a license server over HTTP. It can serialize the
 * object to XML and post it, ask whether the server holds newer settings than the local
 * last-update time, or download new settings, then store and reload them. Each async method first
 * needs an enabled license from the BizLogic instance. It then opens a short-lived HttpClient with
 * a 10-second timeout in the shared Client field and posts form values that include the activation
 * code. A body starting with "ERROR:" counts as a server error. Once inside its try block, each
 * method disposes the client and raises its completion event in finally. ErrorMessage is reset at
 * the start of each call, and calls on one instance must not overlap because they share Client.
 */
using Seal.General;
using Sealed;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace SsAddin
{
    /// <summary>
    /// Settings holder that adds server sync on top of the base class's file handling; T needs a
    /// parameterless constructor.
    /// </summary>
    public class SyncSettings<T> : SsSettings.SsEncryptSettings<T> where T : new()
    {
        /// <summary>
        /// Holds an HttpClient only while a server call is running; finally sets it back to null.
        /// </summary>
        private HttpClient Client;

        public SyncSettings(string filename, FTryDeserialize tryDeserialize = null) : base(filename, tryDeserialize)
        {
            // ServicePointManager.SecurityProtocol is static, so allowing TLS 1.0, 1.1 and 1.2
            // here changes it for every later connection in the process, not just this instance.
            System.Net.ServicePointManager.SecurityProtocol =
                System.Net.SecurityProtocolType.Tls |
                System.Net.SecurityProtocolType.Tls11 |
                System.Net.SecurityProtocolType.Tls12;
        }
        #region イベント
        /// <summary>
        /// 設定の情報を更新があるか確認完了後のイベント
        /// </summary>
        public event SsSettings.SettingEventHandler CheckNeedUpdateFinished;

        /// <summary>
        /// 設定の情報をサーバーに登録完了後のイベント
        /// </summary>
        public event SsSettings.SettingFinishedHandler RegistFinished;

        /// <summary>
        /// 設定の情報をサーバーから読み込んだ後のイベント
        /// </summary>
        public event SsSettings.SettingFinishedHandler UpdateFinished;
        #endregion

        #region デリゲート
        /// <summary>
        /// データを登録する処理用のデリゲート
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public delegate bool FuncSetData<T1>(T1 data);

        /// <summary>
        /// 設定の情報を読み込む処理用のデリゲート
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <returns></returns>
        public delegate bool FuncRead<T1>();

        /// <summary>
        /// 設定の情報を書き込む処理用のデリゲート
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <returns></returns>
        public delegate bool FuncWrite<T1>();
        #endregion

        #region サーバーに設定データの保存
        /// <summary>
        /// サーバーに設定データの保存
        /// </summary>
        /// <param name="logic"></param>
        /// <param name="data">リストもしくは、GLOBAL_SETTINGのクラスのデータ</param>
        /// <returns></returns>
        internal async Task<bool> SaveToServer(BizLogic logic, object data)
        {
            bool ret = false;
            ErrorMessage = "";
            // Without an enabled license the method returns false after a warning, before any HTTP
            // work and without raising RegistFinished.
            var info = logic.CheckLicense();
            if (!info.Enabled)
            {
                logic.WarningLog("Saving settings function needs license enabled.");
                return false;
            }
            // The system information supplies RegistSettingsURL, the target of the post below.
            var sys = logic.LicenseInspector.getSystemInformation();
            string content = null;
            using (StringWriter writer = new StringWriter())
            {
                // The serializer is built for T while data is typed object, so a value of another
                // type makes Serialize throw; the catch keeps that message in ErrorMessage and
                // leaves content null.
                XmlSerializer Serializer = new XmlSerializer(typeof(T));
                try
                {
                    Serializer.Serialize(writer, data);
                    content = writer.ToString();
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    content = null;
                }
            }
            // Null or empty XML ends the call here with false, so RegistFinished is not raised for
            // a serialization failure.
            if (string.IsNullOrEmpty(content))
            {
                logic.ErrorLog("Failed to create setting text");
                return false;  // シリアライズの失敗
            }
            // The client is made only once there is something to send; finally disposes it.
            Client = new HttpClient();
            Client.Timeout = TimeSpan.FromSeconds(10.0);
            Uri uri = new Uri(sys.RegistSettingsURL);
            try
            {
                // Each lambda supplies one posted value, and the last one carries the XML text
                // made above.
                var response = await Client.PostAsync(uri, Common.CreatePostContent(
                    oem => logic.AddinCompany,
                    product => logic.AddinFileNode,
                    code => info.ActivationCode,
                    settings => content
                    ));
                // Any status other than 200 throws, and the general catch turns this into
                // ErrorMessage "Cannot regist settings!".
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string res_xml = await response.Content.ReadAsStringAsync();
                    // 最初の文字がERROR:という文字で始まっていた場合には、エラーが発生したと見なす
                    if (res_xml.IndexOf("ERROR:", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Substring(6) drops the six characters of "ERROR:", so "ERROR: bad
                        // code\r\n" leaves " bad code" once line breaks are removed; ret stays
                        // false.
                        ErrorMessage = res_xml.Substring(6);
                        ErrorMessage = ErrorMessage.Replace("\r", "").Replace("\n", "");
                    }
                    else
                    {
                        logic.TraceLog("Successfully seved settings to server");
                        ret = true;
                    }
                }
                else
                {
                    throw new Exception("Cannot regist settings!");
                }
            }
            catch (HttpRequestException he)
            {
                ErrorMessage = he.Message;
                ret = false;
            }
            catch (TaskCanceledException te)
            {
                ErrorMessage = te.Message;
                ret = false;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                ret = false;
            }
            finally
            {
                if (Client != null) { Client.Dispose(); Client = null; }
                // ErrorMessage stays empty on success, and the second argument is always false
                // because saving has no update flag.
                RegistFinished?.Invoke(this, new SsSettings.SettingEventArgs(ErrorMessage, false));
            }

            return ret;
        }

        #endregion

        #region サーバーの設定データの保存確認
        /// <summary>
        /// サーバーの設定データの保存確認
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckNeedUpdate(BizLogic logic)
        {
            bool ret = false;
            bool need_update = false;
            ErrorMessage = "";
            var info = logic.CheckLicense();
            // The license gate here returns false silently, with no log and no
            // CheckNeedUpdateFinished event.
            if (!info.Enabled)
            {
                return false;
            }
            Client = new HttpClient();
            Client.Timeout = TimeSpan.FromSeconds(10.0);
            Uri uri = new Uri(logic.LicenseInspector.getSystemInformation().CheckNeedUpdateSettingsURL);
            var t = logic.globalSettings.Data.SettingLock.LastUpdate;
            // The date parts are not zero-padded, so hour 9, minute 5 and second 0 are sent as
            // "9:5:0".
            string last_updated = $"{t.Year}-{t.Month}-{t.Day} {t.Hour}:{t.Minute}:{t.Second}";
            try
            {
                var response = await Client.PostAsync(uri, Common.CreatePostContent(
                    oem => logic.AddinCompany,
                    product => logic.AddinFileNode,
                    code => info.ActivationCode,
                    last_date => last_updated
                    ));
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    if (body.IndexOf("ERROR:", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ErrorMessage = body.Substring(6);
                        ErrorMessage = ErrorMessage.Replace("\r", "").Replace("\n", "");
                    }
                    else
                    {
                        using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(body)))
                        {
                            // The assignment stores the parse result in ret; a false result,
                            // meaning no NeedUpdate element, is raised as HttpRequestException so
                            // the first catch records its message.
                            if (!(ret = deserialize_checkupdate(ms, ref need_update)))
                            {
                                throw new HttpRequestException("Cannot check update license!");
                            }
                        }
                    }
                }
                else
                {
                    // A status other than 200 sets ErrorMessage to "Cannot update settings!"
                    // through the general catch.
                    throw new Exception("Cannot update settings!");
                }
            }
            catch (HttpRequestException he)
            {
                ErrorMessage = he.Message;
                ret = false;
            }
            catch (TaskCanceledException te)
            {
                ErrorMessage = te.Message;
                ret = false;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                ret = false;
            }
            finally
            {
                if (Client != null) { Client.Dispose(); Client = null; }
                // need_update is true only when a nonzero value was parsed, and it stays false on
                // every error path.
                CheckNeedUpdateFinished?.Invoke(this, new SsSettings.SettingEventArgs(ErrorMessage, need_update));
            }

            return ret;
        }
        /// <summary>
        /// Reads the NeedUpdate child of the root element: empty text counts as 0 and any nonzero
        /// integer such as "2" means true. Text that is not an integer makes int.Parse throw, which
        /// is passed on to the caller's catch. A missing element returns false and leaves
        /// need_update untouched.
        /// </summary>
        private bool deserialize_checkupdate(MemoryStream ms, ref bool need_update)
        {
            bool ret = false;
            var doc = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the server response are
            // not fetched while loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load(ms);
                var node = doc.DocumentElement.SelectSingleNode("NeedUpdate");
                if (node != null)
                {
                    string s = node.InnerText;
                    int n = 0;
                    if (!string.IsNullOrEmpty(s))
                    {
                        n = int.Parse(s);
                    }
                    need_update = n != 0;
                    ret = true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return ret;
        }
        #endregion

        #region サーバーに設定データの読み込み
        /// <summary>
        /// サーバーに設定データの読み込み
        /// </summary>
        /// <param name="logic"></param>
        /// <returns></returns>
        internal async Task<bool> ReadFromServer(BizLogic logic)
        {
            bool ret = false;
            ErrorMessage = "";
            // Same license gate as saving: false plus a warning, and UpdateFinished is not raised.
            var info = logic.CheckLicense();
            if (!info.Enabled)
            {
                logic.WarningLog("Reading settings function needs license enabled.");
                return false;
            }
            Client = new HttpClient();
            Client.Timeout = TimeSpan.FromSeconds(10.0);
            // Posts the same fields as CheckNeedUpdate, including the local last-update time, but
            // to UpdateSettingsURL.
            Uri uri = new Uri(logic.LicenseInspector.getSystemInformation().UpdateSettingsURL);
            var t = logic.globalSettings.Data.SettingLock.LastUpdate;
            string last_updated = $"{t.Year}-{t.Month}-{t.Day} {t.Hour}:{t.Minute}:{t.Second}";
            try
            {
                var response = await Client.PostAsync(uri, Common.CreatePostContent(
                    oem => logic.AddinCompany,
                    product => logic.AddinFileNode,
                    code => info.ActivationCode,
                    last_date => last_updated
                    ));
                if(response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    if (body.IndexOf("ERROR:", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ErrorMessage = body.Substring(6);
                        ErrorMessage = ErrorMessage.Replace("\r", "").Replace("\n", "");
                    }
                    else
                    {
                        ret = false;
                        using (StringReader sr = new StringReader(body))
                        {
                            XmlSerializer Serializer = new XmlSerializer(typeof(T));
                            try
                            {
                                // 文字列をデシリアライズして、クラスに格納する
                                var newData = (T)Serializer.Deserialize(sr);
                                // Data is replaced only after deserialization succeeds; a body
                                // that is not valid XML for T throws first, leaving the current
                                // Data as it was.
                                Data = newData;
                                ret = true;
                            }
                            catch
                            {
                                throw;
                            }
                            if (ret)
                            {
                                // Write stores the downloaded Data through the base class, and
                                // only if that succeeds does Read load it back, so ret ends up as
                                // the result of Read.
                                if (ret = Write())
                                {
                                    ret = Read();
                                    if (ret)
                                    {
                                        logic.TraceLog("Successfully road settings from server");
                                    }
                                    // Once Write has succeeded, ErrorMessage becomes null even if
                                    // Read failed, so UpdateFinished then receives null instead of
                                    // an empty string.
                                    ErrorMessage = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception("Cannot update settings!");
                }
            }
            catch (HttpRequestException he)
            {
                ErrorMessage = he.Message;
                ret = false;
            }
            catch (TaskCanceledException te)
            {
                ErrorMessage = te.Message;
                ret = false;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                ret = false;
            }
            finally
            {
                if (Client != null) { Client.Dispose(); Client = null; }
                // The flag argument is always false here; the outcome shows only through
                // ErrorMessage and the return value.
                UpdateFinished?.Invoke(this, new SsSettings.SettingEventArgs(ErrorMessage, false));
            }

            // True only when the body deserialized and both Write and Read succeeded.
            return ret;
        }
        #endregion
    }
}
