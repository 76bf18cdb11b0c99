/*
 * Holds one picture's record: metadata persisted through XML serialization, plus screen-only state
 * marked XmlIgnore. INotifyPropertyChanged lets WPF bindings refresh the comment, place, kind,
 * tags, protect flag, insert-line brush and thumbnail; the other setters raise nothing. Thumbnail is never
 * stored. It is rebuilt from ThumbnailFilePath on every read, or replaced by a placeholder when
 * Protected. CategoryIcon reads the shared ContentsManager state, so its result depends on which
 * category is currently shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace FennoTo.Classes
{
    public class SCSItem : System.ComponentModel.INotifyPropertyChanged
    {
        protected string _Title;                    //タイトル(ファイル名)
        protected BitmapImage _Thumbnail;   //絵柄となるサムネイル
        protected string _InfoComment;              //説明文(自由入力)
        protected string _InfoDatetime;             //画像情報から取得する撮影日(画像に情報がなければ、ファイルの作成日)
        protected List<string> _InfoTags;           //画像情報から読み取ったタグ(AukiPageInfoでも利用する)
        protected string _InfoPlace;                //物件名
        protected string _InfoKind;                //種別
        protected bool _Protected;                  //非表示フラグ(＝プロテクト[再編集メニュー表示判定])
        protected Category _StorageBox;             //格納庫(整理(StorageBoxSeiri)・思い出(StorageBoxOmoide)・アルバム(Album))
        protected bool _Selected;                   //選択
        protected string _ThumbnailFilePath;
        /// <summary>
        /// IsGroupMember is computed from _GroupId, not read from this field.
        /// </summary>
        protected bool _IsGroupMember;              //グループのメンバー/=_GroupId >= 0
        /// <summary>
        /// The constructor does not set this, so a new item starts at 0 and counts as ungrouped.
        /// </summary>
        protected long _GroupId;                    //グループmodelsyの id (0:非グループ/1以上グループID)
        protected bool _Deleted;                    //削除フラグ(ゴミ箱に入っている)

        public SCSItem()
        {
            // HH is the 24-hour clock, so an item created at 15:04:05 gets a title ending in
            // 150405.
            _Title = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            _Thumbnail = null;
            _InfoComment = string.Empty;
            _InfoDatetime = "";
            _InfoTags = new List<string>();
            _InfoPlace = string.Empty;
            _InfoKind = string.Empty;
            _Protected = false;
            _StorageBox = Category.Non;
            _IsGroupMember = false;
            _Deleted = false;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no listener is attached.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                   new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        private System.Windows.Media.Brush _InsertLineBrushe;   //挿入線のデザイン(登録-編集状態・解除)
        /// <summary>
        /// XmlIgnore keeps the brush out of the saved XML; it exists only for display.
        /// </summary>
        [XmlIgnore]
        public System.Windows.Media.Brush InsertLineBrushe
        {
            get { return _InsertLineBrushe; }
            set
            {
                _InsertLineBrushe = value;
                OnPropertyChanged("InsertLineBrushe");
            }
        }

        /// <summary>
        /// タイトル(ファイル名)
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        /// <summary>
        /// サムネイルイメージ(絵柄)
        /// </summary>
        [XmlIgnore]
        public virtual BitmapSource Thumbnail
        {
            // A failed read does not throw here; it yields null instead.
            get
            {
                BitmapSource src = null;

                try
                {
                    if (_Protected)
                    {
                        // Protected items never touch the thumbnail file and get the bundled
                        // placeholder through a relative URI.
                        var pngImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../Resources/Protected.png", UriKind.Relative));

                        src = pngImage;
                    }
                    else
                    {
                        // Reads the whole file into memory first, so the file is not kept open.
                        // The WriteableBitmap holds the decoded pixels, which lets the stream be
                        // closed right after.
                        var fileData = File.ReadAllBytes(_ThumbnailFilePath);
                        var mem = new MemoryStream(fileData);
                        src = new WriteableBitmap(BitmapFrame.Create(mem));
                        mem.Close();
                    }
                }
                catch
                {
                    //Serializeの呼出し時は例外になるが気にしない
                }

                // Stays null if _ThumbnailFilePath is null, the file is missing or it cannot be
                // decoded, so a binding shows no image.
                return src;
            }
        }

        /// <summary>
        /// サムネイルのファイル
        /// </summary>
        public string ThumbnailFilePath
        {
            // The setter raises nothing; call ThumbnailImageChanged after changing the path so
            // bindings reload the image.
            get { return _ThumbnailFilePath; }
            set { _ThumbnailFilePath = value; }
        }

        /// <summary>
        /// カテゴリーを表すロゴマークファイルのパス(StorageBox)
        /// </summary>
        public string CategoryIcon
        {
            // Icons appear only while the shared current category is File; in every other view all
            // items get Non.png. No notification is raised when that category or StorageBox
            // changes.
            get
            {
                //※ファイルアルバム以外はアイコンがつく(未分類[Non]はアイコンが着かない)
                if (ContentsManager.Contents.CurrentCategory == Category.File)
                {
                    // Example: an item in Omoide shows the Omoide icon in the File view, but
                    // Non.png elsewhere.
                    switch (_StorageBox)
                    {
                        case Category.Seiri:
                            return "/Resources/OmoiDigiBoxIcon_Seiri.png";
                        case Category.Omoide:
                            return "/Resources/OmoiDigiBoxIcon_Omoide.png";
                        case Category.Album:
                            return "/Resources/OmoiDigiBoxIcon_File.png";
                        // Non, and any category not listed above, falls back to the blank icon.
                        default:
                            return "/Resources/Non.png";
                    }
                }
                return "/Resources/Non.png";
            }
        }

        /// <summary>
        /// 説明文(自由入力)
        /// </summary>
        public string InfoComment
        {
            get { return _InfoComment; }
            set
            {
                _InfoComment = value;
                OnPropertyChanged("InfoComment");
            }
        }

        /// <summary>
        /// 日付＝撮影日(画像に情報がなければ、ファイルの作成日)
        /// </summary>
        public string InfoDatetime
        {
            get
            {
                return _InfoDatetime;
            }
            // Stored as the string given, with no parsing or notification.
            set
            {
                _InfoDatetime = value;
            }
        }

        /// <summary>
        /// タグリスト
        /// </summary>
        public List<string> InfoTags
        {
            get
            {
                return _InfoTags;
            }
            // Fires only when the whole list is replaced; adding to or removing from the existing
            // list raises nothing.
            set
            {
                _InfoTags = value;
                OnPropertyChanged("InfoTags");
            }
        }

        /// <summary>
        /// 場所(画像情報から読み取る任意の文字列)
        /// </summary>
        public string InfoPlace
        {
            get
            {
                return _InfoPlace;
            }
            set
            {
                _InfoPlace = value;
                OnPropertyChanged("InfoPlace");
            }
        }


        /// <summary>
        /// 種別(画像情報から読み取る任意の文字列)
        /// </summary>
        public string InfoKind
        {
            get
            {
                return _InfoKind;
            }
            set
            {
                _InfoKind = value;
                OnPropertyChanged("InfoKind");
            }
        }

        /// <summary>
        /// 非表示アイテムか
        /// </summary>
        public bool Protected
        {
            get
            {
                return _Protected;
            }
            set
            {
                _Protected = value;
                // Raises Thumbnail too, because the Thumbnail getter branches on this flag.
                OnPropertyChanged("Protected");
                OnPropertyChanged("Thumbnail");
            }
        }

        /// <summary>
        /// 格納庫/Non・StorageBoxSeiri・StorageBoxOmoide・Album
        /// </summary>
        public Category StorageBox
        {
            get
            {
                return _StorageBox;
            }
            // No notification, so CategoryIcon bindings are not refreshed when the box changes.
            set
            {
                _StorageBox = value;
            }
        }

        /// <summary>
        /// ゴミ箱格納アイテムか(アルバムページでは常にfalse)
        /// </summary>
        public bool Deleted
        {
            get
            {
                return _Deleted;
            }
            set
            {
                // No notification; views filtering on the trash flag must refresh themselves.
                _Deleted = value;
            }
        }

        /// <summary>
        /// グループの一員か判定
        /// </summary>
        [XmlIgnore]
        public bool IsGroupMember
        {
            get
            {
                // Recomputed on every read: 0 or a negative id means ungrouped, 1 and above means
                // a group member.
                return _GroupId > 0;
            }
        }

        /// <summary>
        /// グループID
        /// </summary>
        public long GroupId
        {
            get { return _GroupId; }
            set { _GroupId = value; }
        }

        /// <summary>
        /// 画像の選択状態
        /// </summary>
        [XmlIgnore]
        public bool Selected
        {
            // XmlIgnore means selection is not saved, and the setter raises no notification.
            get { return _Selected; }
            set { _Selected = value; }

        }

        /// <summary>
        /// Call after the file at ThumbnailFilePath is rewritten. The getter re-reads the file, so
        /// this notification alone makes bindings show the new image.
        /// </summary>
        public void ThumbnailImageChanged()
        {
            OnPropertyChanged("Thumbnail");
        }

    }

}
