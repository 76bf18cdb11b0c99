/*
 * Holds application settings as a lazily created singleton, stored in appinfo.xml under the user's
 * local app-data folder by XmlSerializer. The first read of Params loads that file, or creates the
 * folder and an empty file and starts from defaults; any deserialization failure, including on
 * that empty file, also gives defaults. Save rewrites the file with FileMode.Truncate, which needs
 * the file that Params creates, and Refresh drops the instance so the next Params read reloads it.
 * The password and hint are kept encrypted in ContentsManager.Contents rather than here, and the
 * mode, paper and recognition defaults come only from switches parsed by LoadStartupArg.
 */
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using CS = JalsaLia;
using JalsaLia;
using System.Linq;




namespace FennoTo.Classes
{
    /// <summary>
    /// アプリケーション情報管理ジェネレータ
    /// シングルトンで作成、変更時はSave()コールで保存
    /// XmlSerializerによってシリアライズ
    ///     ・プログラム直接使っている場合は<c>AppInfoManager.Params.プロパティ = XXX</c>
    ///     、<c>AppInfoManager.Params.Save()</c>で設定変更と保存ができる
    ///     ・ParameterManager参照のものは<c>AppInfoManager.Params.プロパティ = XXX</c>
    ///     、<c>AppInfoManager.Params.Save</c>に続き<c>ParameterManager.Params.Refresh()</c>で設定変更
    /// </summary>
    public class AppInfoManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Key for the EncryptString and DecryptString calls on the password and hint.
        /// </summary>
        private const string CryptPassword = "<crypt-password>";

        #region Singleton
        #region AppInfoManagerパラメータファイルパス
        static private string _XmlFile = App.LocalUserAppDataPath + @"\appinfo.xml";
        #endregion

        #region AppInfoManagerクラスシングルトンコード
        /// <summary>
        /// クラスシングルトンコード
        /// </summary>
        private static AppInfoManager _Instance;
        /// <summary>
        /// AppInfoManagerオブジェクト取得プロパティ（初回アクセスにインスタンス化を行う）
        /// 常駐するオブジェクトであるため、必要時には<c>AppInfoManager.Refresh()</c>で更新を行う
        /// </summary>
        public static AppInfoManager Params
        {
            // The empty file created here makes Deserialize throw on later starts, which the catch
            // turns into defaults, until Save writes real content.
            get
            {
                // パラメータオブジェクトが未作成なら作成
                if (_Instance == null)
                {
                    // Xmlファイルが存在するかチェック
                    if (File.Exists(_XmlFile))
                    {
                        //Xmlが存在するならデシリアライズに挑戦
                        try
                        {
                            // コントローラクラスのデシリアライザ
                            XmlSerializer serializer = new XmlSerializer(typeof(AppInfoManager));
                            // ファイルストリーム
                            using (FileStream fs = new FileStream(_XmlFile, FileMode.Open))
                            {
                                // デシリアライズしてインスタンス化
                                _Instance = (AppInfoManager)serializer.Deserialize(fs);
                            }
                        }
                        catch
                        {
                            // デシリアライズ失敗、新規で設定オブジェクトを作成
                            _Instance = new AppInfoManager();
                        }
                    }
                    else
                    {
                        // Xmlファイルが存在しないなら新規作成
                        // ディレクトリを確保しておく
                        if (!Directory.Exists(App.LocalUserAppDataPath))
                            Directory.CreateDirectory(App.LocalUserAppDataPath);
                        // ファイルを作成しておく
                        File.Create(_XmlFile).Dispose();
                        // 新規で設定オブジェクトを作成
                        _Instance = new AppInfoManager();
                    }
                }
                // インスタンスを提供する
                return _Instance;
            }
        }
        /// <summary>
        /// クラスシングルトンコードここまで、クラス内容を記述
        /// </summary>
        #endregion

        #region PropertyListオブジェクト参照取得メソッド
        public AppInfoManager Clone()
        { return (AppInfoManager)this.MemberwiseClone(); }
        #endregion
        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the CaltaLiaURL and CaltaLiaPassword setters raise this; the mode and default-value
        /// properties change silently.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// CaltaLiaURL and CaltaLiaPassword are the only public read/write properties not marked
        /// XmlIgnore, so they are the only values written to appinfo.xml.
        /// </summary>
        private string _CaltaLiaURL = string.Empty;
        private string _CaltaLiaPassword = string.Empty;

        public string CaltaLiaURL
        {
            set
            {
                // Only well-formed absolute URIs are kept; anything else, such as a relative path
                // "scan/upload" or null, is stored as an empty string.
                if (System.Uri.IsWellFormedUriString(value, System.UriKind.Absolute))
                {
                    _CaltaLiaURL = value;
                }
                else
                {
                    _CaltaLiaURL = "";
                }
                OnPropertyChanged("CaltaLiaURL");
            }
            get
            {
                return _CaltaLiaURL;
            }
        }

        public string CaltaLiaPassword
        {
            set
            {
                _CaltaLiaPassword = value;
                OnPropertyChanged("CaltaLiaPassword");
            }
            get
            {
                return _CaltaLiaPassword;
            }
        }



        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        private AppInfoManager()
        {
        }

        #region XmlSerializableセクション
        /// <summary>
        /// パスワードヒント
        /// </summary>
        [XmlIgnore]
        public string PasswordHint
        {
            get
            {
                return JalsaLia.Common.DecryptString(ContentsManager.Contents.DefaultThreshold, CryptPassword);
            }
            set
            {
                // Each set encrypts into ContentsManager.Contents.DefaultThreshold and saves that
                // store at once, without needing AppInfoManager.Save.
                ContentsManager.Contents.DefaultThreshold = JalsaLia.Common.EncryptString(value, CryptPassword);
                ContentsManager.Contents.Save();
            }
        }
        /// <summary>
        /// パスワード
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                // Returns the stored value with its FennoTo prefix, so it never equals what the
                // user typed; compare through CheckPassword.
                return JalsaLia.Common.DecryptString(ContentsManager.Contents.EffectDepth, CryptPassword);
            }
            set
            {
                //利用者が指定するパスワードの頭にシステムがFennoToを付けて保存
                string writeValue = "FennoTo" + value;
                // Example: setting "abc" encrypts "FennoToabc" into
                // ContentsManager.Contents.EffectDepth and saves it immediately.
                ContentsManager.Contents.EffectDepth = JalsaLia.Common.EncryptString(writeValue, CryptPassword);
                ContentsManager.Contents.Save();
            }
        }
        /// <summary>
        /// Not serialized, so it is false at every launch unless a /SCAN switch or code sets it.
        /// </summary>
        [XmlIgnore]
        public bool Mode_SCAN
        {
            set
            {
                _Mode_SCAN = value;
            }
            get
            {
                return _Mode_SCAN;
            }
        }


        [XmlIgnore]
        public bool Mode_REV
        {
            set
            {
                _Mode_REV = value;
            }
            get
            {
                return _Mode_REV;
            }
        }

        /// <summary>
        /// モード（スキャンのみ・再編集付）
        /// The start switches are static, so they survive Refresh, which drops the instance.
        /// </summary>
        private static bool _Mode_SCAN;
        private static bool _Mode_REV;

        /// <summary>
        /// Index into ParameterManager.Params.PaperSize; 0 unless LoadStartupArg accepts a /PPRSIZE
        /// value below that list's Count.
        /// </summary>
        [XmlIgnore]
        public int Default_PPRSIZE
        {
            set
            {
                _Default_PPRSIZE = value;
            }
            get
            {
                return _Default_PPRSIZE;
            }
        }

        /// <summary>
        /// Index into ParameterManager.Params.Recognize; 0 unless LoadStartupArg accepts a /RPARAM
        /// value below that list's Count.
        /// </summary>
        [XmlIgnore]
        public int Default_RPARAM
        {
            set
            {
                _Default_RPARAM = value;
            }
            get
            {
                return _Default_RPARAM;
            }
        }

        /// <summary>
        /// デフォルト読取用紙設定
        /// </summary>
        private static int _Default_PPRSIZE;
        /// <summary>
        /// デフォルト読取パラメータ
        /// </summary>
        private static int _Default_RPARAM;
        /// <summary>
        /// XmlSerializableセクションここまで（以下、通常のメソッドやプロパティ定義）
        /// </summary>
        #endregion

        #region publics
        #region 公開関数
        /// <summary>
        /// 起動時引数処理
        /// </summary>
        /// <param name="args"></param>
        public void LoadStartupArg(string[] args)
        {
            // Each argument is split on ':' and both parts are upper-cased, so /scan:yes and
            // /SCAN:Y act the same; text after a second ':' is ignored and an argument without ':'
            // is skipped. A later switch with the same name overwrites an earlier one.
            foreach (var item in args)
            {
                string[] values = item.Split(':');
                if (values.Count() >= 2)
                {
                    string paramName = values[0].ToUpper();
                    // The range checks below read ParameterManager.Params at this point; e.g. with
                    // three paper sizes, /PPRSIZE:2 stores 2 while /PPRSIZE:3 or /PPRSIZE:-1 leaves
                    // the default unchanged.
                    string paramValue = values[1].ToUpper();

                    //モード
                    if (paramName == "/SCAN")
                    { _Mode_SCAN = paramValue == "Y" || paramValue == "YES"; }
                    // Any value other than Y or YES, such as /REV:TRUE, sets the flag to false.
                    if (paramName == "/REV")
                    { _Mode_REV = paramValue == "Y" || paramValue == "YES"; }

                    //用紙設定
                    if (paramName == "/PPRSIZE" && paramValue.ToIntDef(0) >= 0 && ParameterManager.Params.PaperSize.Count > paramValue.ToIntDef(0))
                    { _Default_PPRSIZE = paramValue.ToIntDef(0); }

                    //読取パラメータ
                    if (paramName == "/RPARAM" && paramValue.ToIntDef(0) >= 0 && ParameterManager.Params.Recognize.Count > paramValue.ToIntDef(0))
                    { _Default_RPARAM = paramValue.ToIntDef(0); }
                }
            }
        }

        /// <summary>
        /// パスワードチェック
        /// </summary>
        /// <param name="inPassword"></param>
        /// <returns></returns>
        public bool CheckPassword(string inPassword)
        {
            //利用者が指定するパスワードの頭にシステムがFennoToを付けて保存しているので同様に付けて比較
            string checkValue = "FennoTo" + inPassword;
            // Example: after Password was set to "abc", CheckPassword("abc") builds
            // "FennoToabc", matches the stored value and returns true.
            return checkValue == Password;
        }
        #endregion

        #region AppInfoManager更新メソッド
        /// <summary>
        /// 更新メソッド
        /// </summary>
        public static void Refresh()
        {
            // Does not save: changes to the current instance are lost unless Save ran first (the
            // start switches stay), and code still holding the old instance keeps using it.
            _Instance = null;
        }
        #endregion

        #region AppInfoManager保存メソッド
        /// <summary>
        /// 保存メソッド
        /// </summary>
        public void Save()
        {
            // コントローラークラスのシリアライザ
            XmlSerializer serializer = new XmlSerializer(typeof(AppInfoManager));
            // ファイルストリーム
            using (FileStream fs = new FileStream(_XmlFile, FileMode.Truncate))
            {
                // シリアライズして保存
                serializer.Serialize(fs, this);
            }
        }
        #endregion

        #endregion //publicここまで
    }
}
