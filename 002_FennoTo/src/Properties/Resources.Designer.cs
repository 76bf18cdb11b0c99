namespace FennoTo.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FennoTo.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        ///   このオーバーライドを使用して、すべてのリソース参照に現在のスレッドの
        ///   CurrentUICulture プロパティを使用して型指定されたリソース クラスを検索します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap ic_launcher {
            get {
                object obj = ResourceManager.GetObject("ic_launcher", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap ic_pr_lm {
            get {
                object obj = ResourceManager.GetObject("ic_pr_lm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   iOS検出不可･未対応のローカライズされた文字列を検索します。
        /// </summary>
        public static string iOSは未対応 {
            get {
                return ResourceManager.GetString("iOSは未対応", resourceCulture);
            }
        }
        
        /// <summary>
        ///   IPアドレス のローカライズされた文字列を検索します。
        /// </summary>
        public static string IPアドレス {
            get {
                return ResourceManager.GetString("IPアドレス", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オプション のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuオプション {
            get {
                return ResourceManager.GetString("Menuオプション", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サポートサイト のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuサポートサイト {
            get {
                return ResourceManager.GetString("Menuサポートサイト", resourceCulture);
            }
        }
        
        /// <summary>
        ///   すべて解除 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuすべて解除 {
            get {
                return ResourceManager.GetString("Menuすべて解除", resourceCulture);
            }
        }
        
        /// <summary>
        ///   すべて選択 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuすべて選択 {
            get {
                return ResourceManager.GetString("Menuすべて選択", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スマホアプリダウンロード のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuスマホアプリダウンロード {
            get {
                return ResourceManager.GetString("Menuスマホアプリダウンロード", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ツール のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuツール {
            get {
                return ResourceManager.GetString("Menuツール", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョン情報 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuバージョン情報 {
            get {
                return ResourceManager.GetString("Menuバージョン情報", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイル のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuファイル {
            get {
                return ResourceManager.GetString("Menuファイル", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルをアップロード のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuファイルをアップロード {
            get {
                return ResourceManager.GetString("Menuファイルをアップロード", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ヘルプ のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuヘルプ {
            get {
                return ResourceManager.GetString("Menuヘルプ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メディアナビホームページ のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuメディアナビホームページ {
            get {
                return ResourceManager.GetString("Menuメディアナビホームページ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザ登録 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menuユーザ登録 {
            get {
                return ResourceManager.GetString("Menuユーザ登録", resourceCulture);
            }
        }
        
        /// <summary>
        ///   使い方 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu使い方 {
            get {
                return ResourceManager.GetString("Menu使い方", resourceCulture);
            }
        }
        
        /// <summary>
        ///   写真を表示 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu写真を表示 {
            get {
                return ResourceManager.GetString("Menu写真を表示", resourceCulture);
            }
        }
        
        /// <summary>
        ///   動画を表示 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu動画を表示 {
            get {
                return ResourceManager.GetString("Menu動画を表示", resourceCulture);
            }
        }
        
        /// <summary>
        ///   手動接続 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu手動接続 {
            get {
                return ResourceManager.GetString("Menu手動接続", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu接続 {
            get {
                return ResourceManager.GetString("Menu接続", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続設定を削除 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu接続設定を削除 {
            get {
                return ResourceManager.GetString("Menu接続設定を削除", resourceCulture);
            }
        }
        
        /// <summary>
        ///   終了 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu終了 {
            get {
                return ResourceManager.GetString("Menu終了", resourceCulture);
            }
        }
        
        /// <summary>
        ///   編集 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu編集 {
            get {
                return ResourceManager.GetString("Menu編集", resourceCulture);
            }
        }
        
        /// <summary>
        ///   自動接続 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu自動接続 {
            get {
                return ResourceManager.GetString("Menu自動接続", resourceCulture);
            }
        }
        
        /// <summary>
        ///   表示 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu表示 {
            get {
                return ResourceManager.GetString("Menu表示", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品版へ移行 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu製品版へ移行 {
            get {
                return ResourceManager.GetString("Menu製品版へ移行", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品版の購入サイト のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu製品版購入ページ {
            get {
                return ResourceManager.GetString("Menu製品版購入ページ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   選択中のファイルをダウンロード のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu選択をダウンロード {
            get {
                return ResourceManager.GetString("Menu選択をダウンロード", resourceCulture);
            }
        }
        
        /// <summary>
        ///   音声を表示 のローカライズされた文字列を検索します。
        /// </summary>
        public static string Menu音声を表示 {
            get {
                return ResourceManager.GetString("Menu音声を表示", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap NoFile {
            get {
                object obj = ResourceManager.GetObject("NoFile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap Protected {
            get {
                object obj = ResourceManager.GetObject("Protected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   OK のローカライズされた文字列を検索します。
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Bg_776x653 {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Bg_776x653", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Audio_160x80_A {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Audio_160x80_A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Audio_160x80_C {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Audio_160x80_C", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Audio_160x80_D {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Audio_160x80_D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Audio_160x80_H {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Audio_160x80_H", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Audio_160x80_N {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Audio_160x80_N", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Check_110x40_A {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Check_110x40_A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Check_110x40_C {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Check_110x40_C", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Check_110x40_H {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Check_110x40_H", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Check_110x40_N {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Check_110x40_N", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Check_22x18 {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Check_22x18", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Connection_110x40_A {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Connection_110x40_A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Connection_110x40_C {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Connection_110x40_C", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Connection_110x40_H {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Connection_110x40_H", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Connection_110x40_N {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Connection_110x40_N", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Download_210x90_A {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Download_210x90_A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Download_210x90_C {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Download_210x90_C", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Download_210x90_D {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Download_210x90_D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Download_210x90_H {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Download_210x90_H", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Download_210x90_N {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Download_210x90_N", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Loupe_18x18_minus {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Loupe_18x18_minus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Loupe_18x18_plus {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Loupe_18x18_plus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Movie_160x80_A {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Movie_160x80_A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Movie_160x80_C {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Movie_160x80_C", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Movie_160x80_D {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Movie_160x80_D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Movie_160x80_H {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Movie_160x80_H", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Movie_160x80_N {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Movie_160x80_N", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Photo_160x80_A {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Photo_160x80_A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Photo_160x80_C {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Photo_160x80_C", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Photo_160x80_D {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Photo_160x80_D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Photo_160x80_H {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Photo_160x80_H", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Photo_160x80_N {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Photo_160x80_N", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Setting_120x40_A {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Setting_120x40_A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Setting_120x40_C {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Setting_120x40_C", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Setting_120x40_H {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Setting_120x40_H", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Setting_120x40_N {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Setting_120x40_N", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Upload210x50_A {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Upload210x50_A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Upload210x50_C {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Upload210x50_C", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Upload210x50_D {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Upload210x50_D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Upload210x50_H {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Upload210x50_H", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_Btn_Upload210x50_N {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_Btn_Upload210x50_N", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap CaltaLia_Win_PtnA_IntroMessage_660x380 {
            get {
                object obj = ResourceManager.GetObject("CaltaLia_Win_PtnA_IntroMessage_660x380", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon CaltaliaIcon_A {
            get {
                object obj = ResourceManager.GetObject("CaltaliaIcon_A", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap Sound {
            get {
                object obj = ResourceManager.GetObject("Sound", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap Wait {
            get {
                object obj = ResourceManager.GetObject("Wait", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   製品版の購入サイトの URL のローカライズされた文字列を検索します。
        /// </summary>
        public static string URLBuyHP {
            get {
                return ResourceManager.GetString("URLBuyHP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メディアナビホームページの URL のローカライズされた文字列を検索します。
        /// </summary>
        public static string URLMediaNaviHP {
            get {
                return ResourceManager.GetString("URLMediaNaviHP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スマホアプリダウンロードページの URL のローカライズされた文字列を検索します。
        /// </summary>
        public static string URLSmartphoneHP {
            get {
                return ResourceManager.GetString("URLSmartphoneHP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サポートサイトの URL のローカライズされた文字列を検索します。
        /// </summary>
        public static string URLSupportHP {
            get {
                return ResourceManager.GetString("URLSupportHP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザ登録ページの URL のローカライズされた文字列を検索します。
        /// </summary>
        public static string URLUserRegHP {
            get {
                return ResourceManager.GetString("URLUserRegHP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}」を製品版に移行する為、体験版のレジストリは削除されます。続けますか? のローカライズされた文字列を検索します。
        /// </summary>
        public static string Xを製品版に移行する為 {
            get {
                return ResourceManager.GetString("Xを製品版に移行する為", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップロード のローカライズされた文字列を検索します。
        /// </summary>
        public static string アップロード {
            get {
                return ResourceManager.GetString("アップロード", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}」のアップロードが完了しました のローカライズされた文字列を検索します。
        /// </summary>
        public static string アップロードが完了しました {
            get {
                return ResourceManager.GetString("アップロードが完了しました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップロード状況 のローカライズされた文字列を検索します。
        /// </summary>
        public static string アップロードタイトル {
            get {
                return ResourceManager.GetString("アップロードタイトル", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}」をアップロードをします のローカライズされた文字列を検索します。
        /// </summary>
        public static string アップロードメッセージ {
            get {
                return ResourceManager.GetString("アップロードメッセージ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   AnyComShareAndroid のローカライズされた文字列を検索します。
        /// </summary>
        public static string アプリ名 {
            get {
                return ResourceManager.GetString("アプリ名", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アルファベットのOと数字の0は自動判別します のローカライズされた文字列を検索します。
        /// </summary>
        public static string アルファベットのOと数字の0は自動判別します {
            get {
                return ResourceManager.GetString("アルファベットのOと数字の0は自動判別します", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オプション のローカライズされた文字列を検索します。
        /// </summary>
        public static string オプション {
            get {
                return ResourceManager.GetString("オプション", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル のローカライズされた文字列を検索します。
        /// </summary>
        public static string キャンセル {
            get {
                return ResourceManager.GetString("キャンセル", resourceCulture);
            }
        }
        
        /// <summary>
        ///   この製品シリアル番号でのユーザー登録が行なわれていません のローカライズされた文字列を検索します。
        /// </summary>
        public static string このシリアル番号でのユーザー登録が行なわれていません {
            get {
                return ResourceManager.GetString("このシリアル番号でのユーザー登録が行なわれていません", resourceCulture);
            }
        }
        
        /// <summary>
        ///   このまま送信を続ける場合でもいつも通りに使用していただけます。_x000A_送信に必要な秒数は画像取込設定メニューから変更可能です。_x000A_必要以上に低く設定している場合のみ、問題が生じる場合があります。_x000A_
        ///-----------------_x000A_
        ///続ける場合は[Y]キーを、キャンセルする場合は[N]キーを押してください。
        /// のローカライズされた文字列を検索します。
        /// </summary>
        public static string このまま送信を続けますか {
            get {
                return ResourceManager.GetString("このまま送信を続けますか", resourceCulture);
            }
        }
        
        /// <summary>
        ///   このライセンスキーは無効です のローカライズされた文字列を検索します。
        /// </summary>
        public static string このライセンスキーは無効です {
            get {
                return ResourceManager.GetString("このライセンスキーは無効です", resourceCulture);
            }
        }
        
        /// <summary>
        ///   この製品のユーザ登録が行われていないので、ユーザ登録をして下さい のローカライズされた文字列を検索します。
        /// </summary>
        public static string この製品のユーザー登録が行なわれていません {
            get {
                return ResourceManager.GetString("この製品のユーザー登録が行なわれていません", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品シリアル番号 のローカライズされた文字列を検索します。
        /// </summary>
        public static string シリアル番号 {
            get {
                return ResourceManager.GetString("シリアル番号", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スキップ のローカライズされた文字列を検索します。
        /// </summary>
        public static string スキップ {
            get {
                return ResourceManager.GetString("スキップ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード のローカライズされた文字列を検索します。
        /// </summary>
        public static string ダウンロード {
            get {
                return ResourceManager.GetString("ダウンロード", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}」のダウンロードが完了しました のローカライズされた文字列を検索します。
        /// </summary>
        public static string ダウンロードが完了しました {
            get {
                return ResourceManager.GetString("ダウンロードが完了しました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード状況 のローカライズされた文字列を検索します。
        /// </summary>
        public static string ダウンロードタイトル {
            get {
                return ResourceManager.GetString("ダウンロードタイトル", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロードをキャンセルします のローカライズされた文字列を検索します。
        /// </summary>
        public static string ダウンロードをキャンセルします {
            get {
                return ResourceManager.GetString("ダウンロードをキャンセルします", resourceCulture);
            }
        }
        
        /// <summary>
        ///   に接続中です のローカライズされた文字列を検索します。
        /// </summary>
        public static string に接続中です {
            get {
                return ResourceManager.GetString("に接続中です", resourceCulture);
            }
        }
        
        /// <summary>
        ///   のリストを取得中です のローカライズされた文字列を検索します。
        /// </summary>
        public static string のリストを取得中です {
            get {
                return ResourceManager.GetString("のリストを取得中です", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョン情報 のローカライズされた文字列を検索します。
        /// </summary>
        public static string バージョン情報 {
            get {
                return ResourceManager.GetString("バージョン情報", resourceCulture);
            }
        }
        
        /// <summary>
        ///   に現在接続中です のローカライズされた文字列を検索します。
        /// </summary>
        public static string は現在接続中です {
            get {
                return ResourceManager.GetString("は現在接続中です", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイル選択 のローカライズされた文字列を検索します。
        /// </summary>
        public static string ファイル選択 {
            get {
                return ResourceManager.GetString("ファイル選択", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダーの参照 のローカライズされた文字列を検索します。
        /// </summary>
        public static string フォルダーの参照 {
            get {
                return ResourceManager.GetString("フォルダーの参照", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ペアリング用ポート のローカライズされた文字列を検索します。
        /// </summary>
        public static string ペアリング用ポート {
            get {
                return ResourceManager.GetString("ペアリング用ポート", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ペアリング用ポートは半角の数字を入力してください のローカライズされた文字列を検索します。
        /// </summary>
        public static string ペアリング用ポートは半角の数字を入力してください {
            get {
                return ResourceManager.GetString("ペアリング用ポートは半角の数字を入力してください", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ペアリング設定 のローカライズされた文字列を検索します。
        /// </summary>
        public static string ペアリング設定 {
            get {
                return ResourceManager.GetString("ペアリング設定", resourceCulture);
            }
        }
        
        /// <summary>
        ///   手動接続のヘルプページの URL のローカライズされた文字列を検索します。
        /// </summary>
        public static string ヘルプ手動接続ページ {
            get {
                return ResourceManager.GetString("ヘルプ手動接続ページ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ポート番号 のローカライズされた文字列を検索します。
        /// </summary>
        public static string ポート番号 {
            get {
                return ResourceManager.GetString("ポート番号", resourceCulture);
            }
        }
        
        /// <summary>
        ///   もう一度接続する のローカライズされた文字列を検索します。
        /// </summary>
        public static string もう一度接続する {
            get {
                return ResourceManager.GetString("もう一度接続する", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザーID のローカライズされた文字列を検索します。
        /// </summary>
        public static string ユーザID {
            get {
                return ResourceManager.GetString("ユーザID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザー登録サイトへ のローカライズされた文字列を検索します。
        /// </summary>
        public static string ユーザー登録サイトへ {
            get {
                return ResourceManager.GetString("ユーザー登録サイトへ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   を削除しますか? のローカライズされた文字列を検索します。
        /// </summary>
        public static string を削除します {
            get {
                return ResourceManager.GetString("を削除します", resourceCulture);
            }
        }
        
        /// <summary>
        ///   体験版 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 体験版 {
            get {
                return ResourceManager.GetString("体験版", resourceCulture);
            }
        }
        
        /// <summary>
        ///   体験版の有効期間が終了しました のローカライズされた文字列を検索します。
        /// </summary>
        public static string 体験版の有効期間が終了しました {
            get {
                return ResourceManager.GetString("体験版の有効期間が終了しました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   体験版の有効期間はあとNN日です のローカライズされた文字列を検索します。
        /// </summary>
        public static string 体験版の有効期間はあとN日です {
            get {
                return ResourceManager.GetString("体験版の有効期間はあとN日です", resourceCulture);
            }
        }
        
        /// <summary>
        ///   保存先のフォルダを選択してください のローカライズされた文字列を検索します。
        /// </summary>
        public static string 保存先のフォルダを選択してください {
            get {
                return ResourceManager.GetString("保存先のフォルダを選択してください", resourceCulture);
            }
        }
        
        /// <summary>
        ///   写真 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 写真 {
            get {
                return ResourceManager.GetString("写真", resourceCulture);
            }
        }
        
        /// <summary>
        ///   写真選択 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 写真選択 {
            get {
                return ResourceManager.GetString("写真選択", resourceCulture);
            }
        }
        
        /// <summary>
        ///   切断 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 切断 {
            get {
                return ResourceManager.GetString("切断", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 削除 {
            get {
                return ResourceManager.GetString("削除", resourceCulture);
            }
        }
        
        /// <summary>
        ///   動画 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 動画 {
            get {
                return ResourceManager.GetString("動画", resourceCulture);
            }
        }
        
        /// <summary>
        ///   動画選択 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 動画選択 {
            get {
                return ResourceManager.GetString("動画選択", resourceCulture);
            }
        }
        
        /// <summary>
        ///   取込時に画像の向きを調整 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 取込時に画像の向きを調整 {
            get {
                return ResourceManager.GetString("取込時に画像の向きを調整", resourceCulture);
            }
        }
        
        /// <summary>
        ///   合言葉 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 合言葉 {
            get {
                return ResourceManager.GetString("合言葉", resourceCulture);
            }
        }
        
        /// <summary>
        ///   合言葉は10桁以内の英数字で入力してください のローカライズされた文字列を検索します。
        /// </summary>
        public static string 合言葉は10桁以内の英数字で入力してください {
            get {
                return ResourceManager.GetString("合言葉は10桁以内の英数字で入力してください", resourceCulture);
            }
        }
        
        /// <summary>
        ///   変更を保存します のローカライズされた文字列を検索します。
        /// </summary>
        public static string 変更を保存します {
            get {
                return ResourceManager.GetString("変更を保存します", resourceCulture);
            }
        }
        
        /// <summary>
        ///   手動接続の方法を確認する のローカライズされた文字列を検索します。
        /// </summary>
        public static string 手動接続の方法を確認する {
            get {
                return ResourceManager.GetString("手動接続の方法を確認する", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続 {
            get {
                return ResourceManager.GetString("接続", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続が切れました のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続が切れました {
            get {
                return ResourceManager.GetString("接続が切れました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続できませんでした のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続できませんでした {
            get {
                return ResourceManager.GetString("接続できませんでした", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続デバイス のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続デバイス {
            get {
                return ResourceManager.GetString("接続デバイス", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続先 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続先 {
            get {
                return ResourceManager.GetString("接続先", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続先URL のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続先URL {
            get {
                return ResourceManager.GetString("接続先URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続先のデバイスを起動し以下の事を確認ください のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続先のデバイスを起動し以下のことをご確認ください {
            get {
                return ResourceManager.GetString("接続先のデバイスを起動し以下のことをご確認ください", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続先設定 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続先設定 {
            get {
                return ResourceManager.GetString("接続先設定", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続名 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続名 {
            get {
                return ResourceManager.GetString("接続名", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続名を入力してください のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続名を入力してください {
            get {
                return ResourceManager.GetString("接続名を入力してください", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続設定を変更する のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続設定を変更する {
            get {
                return ResourceManager.GetString("接続設定を変更する", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続設定を開く のローカライズされた文字列を検索します。
        /// </summary>
        public static string 接続設定を開く {
            get {
                return ResourceManager.GetString("接続設定を開く", resourceCulture);
            }
        }
        
        /// <summary>
        ///   新しいフォルダの作成 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 新しいフォルダの作成 {
            get {
                return ResourceManager.GetString("新しいフォルダの作成", resourceCulture);
            }
        }
        
        /// <summary>
        ///   新規_手動接続 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 新規_手動接続 {
            get {
                return ResourceManager.GetString("新規_手動接続", resourceCulture);
            }
        }
        
        /// <summary>
        ///   新規_自動接続 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 新規_自動接続 {
            get {
                return ResourceManager.GetString("新規_自動接続", resourceCulture);
            }
        }
        
        /// <summary>
        ///   新規接続 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 新規接続 {
            get {
                return ResourceManager.GetString("新規接続", resourceCulture);
            }
        }
        
        /// <summary>
        ///   新規追加 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 新規追加 {
            get {
                return ResourceManager.GetString("新規追加", resourceCulture);
            }
        }
        
        /// <summary>
        ///   既に同じ接続名が使用されています のローカライズされた文字列を検索します。
        /// </summary>
        public static string 既に同じ接続名が使用されています {
            get {
                return ResourceManager.GetString("既に同じ接続名が使用されています", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最新バージョンが見つかりました のローカライズされた文字列を検索します。
        /// </summary>
        public static string 最新バージョンが見つかりました {
            get {
                return ResourceManager.GetString("最新バージョンが見つかりました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効期間が終了しました のローカライズされた文字列を検索します。
        /// </summary>
        public static string 有効期間が終了しました {
            get {
                return ResourceManager.GetString("有効期間が終了しました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   期限切れ のローカライズされた文字列を検索します。
        /// </summary>
        public static string 期限切れ {
            get {
                return ResourceManager.GetString("期限切れ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   次のデバイスに接続できませんでした のローカライズされた文字列を検索します。
        /// </summary>
        public static string 次のデバイスに接続できませんでした {
            get {
                return ResourceManager.GetString("次のデバイスに接続できませんでした", resourceCulture);
            }
        }
        
        /// <summary>
        ///   次のファイルは表示できない可能性があります のローカライズされた文字列を検索します。
        /// </summary>
        public static string 次のファイルは表示できない可能性があります {
            get {
                return ResourceManager.GetString("次のファイルは表示できない可能性があります", resourceCulture);
            }
        }
        
        /// <summary>
        ///   正しいURLを入力してください のローカライズされた文字列を検索します。
        /// </summary>
        public static string 正しいURLを入力してください {
            get {
                return ResourceManager.GetString("正しいURLを入力してください", resourceCulture);
            }
        }
        
        /// <summary>
        ///   残りNN日 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 残りN日 {
            get {
                return ResourceManager.GetString("残りN日", resourceCulture);
            }
        }
        
        /// <summary>
        ///   点 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 点 {
            get {
                return ResourceManager.GetString("点", resourceCulture);
            }
        }
        
        /// <summary>
        ///   現在の接続先URLまたは合言葉が変更されました。今接続先にURLまたは合言葉が正しく設定されていない状態で送信を行った場合、エラーとなる場合があります。以下の設定ファイルを確認しましょう。 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 現在の接続先URLまたは合言葉が変更されました {
            get {
                return ResourceManager.GetString("現在の接続先URLまたは合言葉が変更されました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   画像取り込み設定 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 画像取込設定 {
            get {
                return ResourceManager.GetString("画像取込設定", resourceCulture);
            }
        }
        
        /// <summary>
        ///   登録済みの接続設定 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 登録済みの接続設定 {
            get {
                return ResourceManager.GetString("登録済みの接続設定", resourceCulture);
            }
        }
        
        /// <summary>
        ///   短い製品シリアル番号が指定されました のローカライズされた文字列を検索します。
        /// </summary>
        public static string 短い製品シリアル番号が指定されました {
            get {
                return ResourceManager.GetString("短い製品シリアル番号が指定されました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   終了 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 終了 {
            get {
                return ResourceManager.GetString("終了", resourceCulture);
            }
        }
        
        /// <summary>
        ///   続ける のローカライズされた文字列を検索します。
        /// </summary>
        public static string 続ける {
            get {
                return ResourceManager.GetString("続ける", resourceCulture);
            }
        }
        
        /// <summary>
        ///   編集 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 編集 {
            get {
                return ResourceManager.GetString("編集", resourceCulture);
            }
        }
        
        /// <summary>
        ///   自動接続 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 自動接続 {
            get {
                return ResourceManager.GetString("自動接続", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品シリアル番号を入力して自動接続の設定をします のローカライズされた文字列を検索します。
        /// </summary>
        public static string 自動接続の設定をします {
            get {
                return ResourceManager.GetString("自動接続の設定をします", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品シリアル番号の確認ができませんでした のローカライズされた文字列を検索します。
        /// </summary>
        public static string 製品シリアル番号の確認ができませんでした {
            get {
                return ResourceManager.GetString("製品シリアル番号の確認ができませんでした", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品シリアル番号を登録しました のローカライズされた文字列を検索します。
        /// </summary>
        public static string 製品シリアル番号を登録しました {
            get {
                return ResourceManager.GetString("製品シリアル番号を登録しました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品の登録情報確認中にエラーが発生しました のローカライズされた文字列を検索します。
        /// </summary>
        public static string 製品の登録情報確認中にエラーが発生しました {
            get {
                return ResourceManager.GetString("製品の登録情報確認中にエラーが発生しました", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品版の購入サイト のローカライズされた文字列を検索します。
        /// </summary>
        public static string 製品版の購入サイト {
            get {
                return ResourceManager.GetString("製品版の購入サイト", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品版へ移行 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 製品版へ移行 {
            get {
                return ResourceManager.GetString("製品版へ移行", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品版をご購入頂く事で体験版の制限が解除されます のローカライズされた文字列を検索します。
        /// </summary>
        public static string 製品版をご購入頂く事で体験版の制限が解除されます {
            get {
                return ResourceManager.GetString("製品版をご購入頂く事で体験版の制限が解除されます", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 設定 {
            get {
                return ResourceManager.GetString("設定", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定を保存します のローカライズされた文字列を検索します。
        /// </summary>
        public static string 設定を保存します {
            get {
                return ResourceManager.GetString("設定を保存します", resourceCulture);
            }
        }
        
        /// <summary>
        ///   認証 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 認証 {
            get {
                return ResourceManager.GetString("認証", resourceCulture);
            }
        }
        
        /// <summary>
        ///   選択 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 選択 {
            get {
                return ResourceManager.GetString("選択", resourceCulture);
            }
        }
        
        /// <summary>
        ///   閉じる のローカライズされた文字列を検索します。
        /// </summary>
        public static string 閉じる {
            get {
                return ResourceManager.GetString("閉じる", resourceCulture);
            }
        }
        
        /// <summary>
        ///   音声 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 音声 {
            get {
                return ResourceManager.GetString("音声", resourceCulture);
            }
        }
        
        /// <summary>
        ///   音声選択 のローカライズされた文字列を検索します。
        /// </summary>
        public static string 音声選択 {
            get {
                return ResourceManager.GetString("音声選択", resourceCulture);
            }
        }
    }
}
