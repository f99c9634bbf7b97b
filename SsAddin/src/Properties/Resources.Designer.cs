namespace SsAddin.Properties {
    /// <summary>
    ///   指定された型の厳密な型指定、リソース参照などを行うための、
    ///   ローカライズされた文字列などを検索するリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが、ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SsAddin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap add_contact {
            get {
                object obj = ResourceManager.GetObject("add_contact", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap add_contact_ps {
            get {
                object obj = ResourceManager.GetObject("add_contact_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap add_group {
            get {
                object obj = ResourceManager.GetObject("add_group", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap add_group_ps {
            get {
                object obj = ResourceManager.GetObject("add_group_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap addrbook_option {
            get {
                object obj = ResourceManager.GetObject("addrbook_option", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap book {
            get {
                object obj = ResourceManager.GetObject("book", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap book_ps {
            get {
                object obj = ResourceManager.GetObject("book_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap compact {
            get {
                object obj = ResourceManager.GetObject("compact", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap compact_ps {
            get {
                object obj = ResourceManager.GetObject("compact_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap copy {
            get {
                object obj = ResourceManager.GetObject("copy", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap copy_ps {
            get {
                object obj = ResourceManager.GetObject("copy_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap cut {
            get {
                object obj = ResourceManager.GetObject("cut", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap cut_ps {
            get {
                object obj = ResourceManager.GetObject("cut_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap delete {
            get {
                object obj = ResourceManager.GetObject("delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap delete_ps {
            get {
                object obj = ResourceManager.GetObject("delete_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap drop {
            get {
                object obj = ResourceManager.GetObject("drop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap edit {
            get {
                object obj = ResourceManager.GetObject("edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap edit_ps {
            get {
                object obj = ResourceManager.GetObject("edit_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap expand {
            get {
                object obj = ResourceManager.GetObject("expand", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap expand_ps {
            get {
                object obj = ResourceManager.GetObject("expand_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap find {
            get {
                object obj = ResourceManager.GetObject("find", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap find_ps {
            get {
                object obj = ResourceManager.GetObject("find_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap folder {
            get {
                object obj = ResourceManager.GetObject("folder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap folder_ps {
            get {
                object obj = ResourceManager.GetObject("folder_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap from_mail {
            get {
                object obj = ResourceManager.GetObject("from_mail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap from_mail_ps {
            get {
                object obj = ResourceManager.GetObject("from_mail_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap group {
            get {
                object obj = ResourceManager.GetObject("group", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap group_ps {
            get {
                object obj = ResourceManager.GetObject("group_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap mail {
            get {
                object obj = ResourceManager.GetObject("mail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap mail_box {
            get {
                object obj = ResourceManager.GetObject("mail_box", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap mail_box_ps {
            get {
                object obj = ResourceManager.GetObject("mail_box_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap mail_ps {
            get {
                object obj = ResourceManager.GetObject("mail_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap paste {
            get {
                object obj = ResourceManager.GetObject("paste", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap paste_ps {
            get {
                object obj = ResourceManager.GetObject("paste_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap property {
            get {
                object obj = ResourceManager.GetObject("property", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap property_ps {
            get {
                object obj = ResourceManager.GetObject("property_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap search {
            get {
                object obj = ResourceManager.GetObject("search", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap search_ps {
            get {
                object obj = ResourceManager.GetObject("search_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap send {
            get {
                object obj = ResourceManager.GetObject("send", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap send_ps {
            get {
                object obj = ResourceManager.GetObject("send_ps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Icon 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon ss {
            get {
                object obj = ResourceManager.GetObject("ss", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap trademark_s {
            get {
                object obj = ResourceManager.GetObject("trademark_s", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap 型の) ローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap upgrade {
            get {
                object obj = ResourceManager.GetObject("upgrade", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
