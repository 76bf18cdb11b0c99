/*
 * Holds the scan parameter lists (recognition, paper size, brightness effect, DPI and PDF rate
 * entries) as one object that XmlSerializer stores in scanparameters.xml in the executable's
 * folder. The Params property loads the file on first access and keeps the instance until Refresh
 * clears it; a missing file creates and saves an empty instance, while a file that cannot be read
 * gives an empty instance that is not saved. Every read of Params also copies the custom paper
 * height and width from the application settings into the last paper-size entry. Save writes the
 * current state back over the whole file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace FennoTo.Classes
{
    /// <summary>
    /// FennoToのパラメータ管理クラス
    /// </summary>
    /// <remarks>
    /// パラメータはXML形式で保存される。
    /// 読込にはシングルトンパターンを使用する。
    /// プロパティ変更についてはINotifyPropertyChangedを使用する。
    /// </remarks>
    public class ParameterManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed next to the executable, so Save needs write access to that folder.
        /// </summary>
        static readonly string _XmlFile = Path.Combine(App.ExecutableFolderPath, "scanparameters.xml");

        #region [ INotifyPropertyChanged Imprement ]
        /// <summary>
        /// プロパティ変更イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更イベントを発火させる
        /// </summary>
        private void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// ParameterManager インスタンス保持変数
        /// </summary>
        private static ParameterManager _Instance;

        /// <summary>
        /// The public list properties are what XmlSerializer reads and writes; each initialiser
        /// provides an empty list for a new instance.
        /// </summary>
        private List<ParamRecognize> _Recognize = new List<ParamRecognize>();
        /// <summary>
        /// 認識・検出パラメータ
        /// </summary>
        public List<ParamRecognize> Recognize
        {
            get { return _Recognize; }
            set { _Recognize = value; }
        }

        private List<ParamPaperSize> _PaperSize = new List<ParamPaperSize>();
        /// <summary>
        /// 用紙サイズ
        /// </summary>
        public List<ParamPaperSize> PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }

        private List<ParamEffect> _Effect = new List<ParamEffect>();
        /// <summary>
        /// 明暗補正パラメータ
        /// </summary>
        public List<ParamEffect> Effect
        {
            get { return _Effect; }
            set { _Effect = value; }
        }

        private List<ParamDpi> _Dpi = new List<ParamDpi>();
        /// <summary>
        /// DPIパラメータリスト
        /// </summary>
        public List<ParamDpi> Dpi
        {
            get { return _Dpi; }
            set { _Dpi = value; }
        }

        private List<ParamPdfRate> _PdfRate = new List<ParamPdfRate>();
        /// <summary>
        /// PDF圧縮率パラメータリスト
        /// </summary>
        public List<ParamPdfRate> PdfRate
        {
            get { return _PdfRate; }
            set { _PdfRate = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        ParameterManager() { }

        /// <summary>
        /// パラメータインスタンスを取得する
        /// </summary>
        public static ParameterManager Params
        {
            get
            {
                // Loaded once; later reads return the cached instance until Refresh sets it back
                // to null.
                if (_Instance == null)
                {
                    if (File.Exists(_XmlFile))
                    {
                        try
                        {
                            var xs = new XmlSerializer(typeof(ParameterManager));
                            using (var fs = new FileStream(_XmlFile, FileMode.Open, FileAccess.Read))
                            {
                                _Instance = (ParameterManager)xs.Deserialize(fs);
                            }
                        }
                        catch
                        {
                            // A file that fails to deserialize is replaced in memory only; the
                            // file on disk stays as it is until Save is called.
                            _Instance = new ParameterManager();
                        }
                    }
                    else
                    {
                        _Instance = new ParameterManager();
                        // On first run this writes a file that holds only empty lists.
                        _Instance.Save();
                    }
                }

                // Runs on every read, not only after loading, so the last paper-size entry always
                // carries the current CustomPaperHeight and CustomPaperWidth settings; with no
                // entries nothing changes.
                ParamPaperSize ps = _Instance.PaperSize.LastOrDefault();
                if (ps != null)
                {
                    ps.Height = Properties.Settings.Default.CustomPaperHeight;
                    ps.Width = Properties.Settings.Default.CustomPaperWidth;
                }

                return _Instance;
            }
        }

        /// <summary>
        /// クローンを取得する
        /// </summary>
        /// <returns>クローン</returns>
        public ParameterManager Clone()
        {
            // A shallow copy: the clone shares the same list objects and entries with the
            // original, so editing an entry through either one changes both, while assigning a new
            // list through a setter does not.
            return (ParameterManager)MemberwiseClone();
        }

        /// <summary>
        /// インスタンスを更新する
        /// </summary>
        public static void Refresh()
        {
            // The next Params read reloads scanparameters.xml and drops unsaved changes; code
            // still holding the old reference keeps using the old instance.
            _Instance = null;
        }

        /// <summary>
        /// XMLファイルにオブジェクトを保存する
        /// </summary>
        public void Save()
        {
            var xs = new XmlSerializer(typeof(ParameterManager));
            // FileMode.Create truncates an existing file, so the XML holds only what this instance
            // serializes.
            using (var fs = new FileStream(_XmlFile, FileMode.Create))
            {
                xs.Serialize(fs, this);
            }
        }

        #region > Class <
        /// <summary>
        /// 認識・検出設定パラメータ
        /// </summary>
        public class ParamRecognize
        {
            public string Caption { get; set; }
            public int Threshold { get; set; }
            public int Accuracy { get; set; }

            /// <summary>
            /// XmlIgnore keeps this computed value out of the saved file.
            /// </summary>
            [XmlIgnore]
            public int AjustedAccuracy
            {
                get
                {
                    // Scales Accuracy by ProcessingImageSize relative to 3200: a size of 1600 with
                    // Accuracy 40 gives rate 0.5 and a result of 20. A size of 0 gives rate 0,
                    // which becomes 1 so the raw Accuracy is returned; the cast truncates toward
                    // zero.
                    double rate = Properties.Settings.Default.ProcessingImageSize / 3200.0;
                    if (rate == 0) { rate = 1; }
                    return (int)(Accuracy * rate);
                }
            }
        }

        /// <summary>
        /// 用紙サイズ設定パラメータ
        /// </summary>
        public class ParamPaperSize
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public ParamPaperSize()
            {
                // The default caption for entries created in code; a Caption element in the XML
                // overwrites it during deserialization.
                Caption = "カスタム";
            }

            public string Caption { get; set; }
            /// <summary>
            /// AspectRatio is Height divided by Width, e.g. 297 by 210 gives about 1.414; a Width
            /// of 0 gives infinity or NaN instead of an exception.
            /// </summary>
            public double Height { get; set; }
            public double Width { get; set; }

            /// <summary>
            /// アスペクト比を取得する
            /// </summary>
            public double AspectRatio { get { return Height / Width; } }
        }

        /// <summary>
        /// CCD効果設定パラメータ
        /// </summary>
        public class ParamEffect
        {
            public string Caption { get; set; }
            public int Brightness { get; set; }
            public int Contrast { get; set; }
            public int Focus { get; set; }
            public string BaseColor { get; set; }

            [XmlIgnore]
            public Color EffectColor
            {
                // BaseColor takes HTML colour text such as "#FF0000" or a colour name.
                get { return ColorTranslator.FromHtml(BaseColor); }
            }
        }

        /// <summary>
        /// DPI設定パラメータ
        /// </summary>
        public class ParamDpi
        {
            public string Caption { get; set; }
            public int Dpi { get; set; }
        }

        /// <summary>
        /// PDF圧縮率設定パラメータ
        /// </summary>
        public class ParamPdfRate
        {
            public string Caption { get; set; }
            public int Rate { get; set; }
        }
        #endregion
    }
}
