/*
 * Keeps the single in-memory catalogue of library items. It loads the catalogue from an XML file,
 * saves it back, and turns imported files or bitmaps into stored page images with thumbnails. All
 * items live in one list, and each item's Selected, Deleted, GroupId and StorageBox values drive
 * selection, grouping, moving and protection queries. A group is a GroupItem that shares its
 * GroupId with ImageItem members in the same list. Export expands selected groups into their
 * members, then either copies files to a folder or passes their paths to the PDF writer, which
 * downscales each page through ResizeImage. Most changes end with Save, which backs up the
 * previous XML before rewriting it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.Serialization;
using System.Drawing;
using System.Text;
using FennoTo.Classes;
using System.Windows.Input;

namespace FennoTo.Classes
{
	public class ContentsManager : INotifyPropertyChanged
	{
		#region private member

		/// <summary>
		/// Created lazily by Contents; the static Dispose clears it so the next access reads the
		/// catalogue from disk again.
		/// </summary>
		private static ContentsManager _Instance;

		private Category _CurrentCategory;

		/// <summary>
		/// Filled on first use by QuickPDF; it stays null when the library fails to load or unlock,
		/// so each access tries again.
		/// </summary>
		private DebenuPDFLibraryDLL1016.PDFLibrary _QuickPDF;

		#endregion private member

		#region public member

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Raised by SelectedItemChanged after the grouping properties have been notified.
		/// </summary>
		public event EventHandler SelecteChanged;

		#endregion public member

		#region private member

        private List<SCSItem> _AllItems = new List<SCSItem>();
        private List<string> _TagList = new List<string>();
        private List<string> _PlaceList = new List<string>();
        private List<string> _KindList = new List<string>();

		//検索・ソート用
        private List<string> _SelectedTags = new List<string>();
        /// <summary>
        /// Search and sort filters; their properties are XmlIgnore, so they start empty after every
        /// load.
        /// </summary>
        private List<string> _SelectedPlaces = new List<string>();
        private List<string> _SelectedKinds = new List<string>();
        private string _SelectedKeyword = string.Empty;

		private string _DefaultThreshold = string.Empty;
		private string _EffectDepth = string.Empty;

		/// <summary>
		/// True for a manager created fresh and set false only after a successful load from the XML
		/// file, so a loaded but empty catalogue is not treated as a first run by Empty.
		/// </summary>
		private bool _AtFirst = true;


		#endregion private member

		#region public member
		private ContentsManager()
		{
		}

		/// <summary>
		/// The first access reads the catalogue file; if it fails to deserialize, the manager
		/// starts empty with _AtFirst still true. When the file is missing, an empty file is
		/// created so that Save's FileMode.Truncate can open it later.
		/// </summary>
		public static ContentsManager Contents
		{
			get
			{
				if (_Instance == null)
				{ // 単独スレッドで初めてインスタンスを生成する
					if (File.Exists(App.ContentsInfoFilePath))
					{
						try
						{
                            var xmlSer = new XmlSerializer(typeof(ContentsManager));
							using (var fs = new FileStream(App.ContentsInfoFilePath, FileMode.Open))
							{
								_Instance = (ContentsManager)xmlSer.Deserialize(fs);
								_Instance._AtFirst = false;
							}
						}
						catch
						{
							// Unlike the missing-file branch, InitPassword is not called here, so
							// EffectDepth and DefaultThreshold stay empty, and _AtFirst stays true, so
							// Save keeps the unreadable entries in the backup.
							_Instance = new ContentsManager();
						}
					}
					else
					{
						if (!Directory.Exists(App.LocalUserAppDataPath)) Directory.CreateDirectory(App.LocalUserAppDataPath);
						File.Create(App.ContentsInfoFilePath).Dispose();
						_Instance = new ContentsManager();
						_Instance.InitPassword();
					}
				}
				return _Instance;
			}
		}

		public bool Empty
		{
			get { return _AllItems.Count <= 0 && _TagList.Count <= 0 && _PlaceList.Count <= 0 && _KindList.Count <=0 && _AtFirst; }
		}

		public void InitPassword()
		{
			EffectDepth = "ENCRYPTED_DEFAULT_PASSWORD_PLACEHOLDER";
			DefaultThreshold = "";
		}

		#endregion public member

		#region private method 

		/// <summary>
		/// Copies each file into today's contents folder, adding one tick value shared by the whole
		/// batch, so a.png imported at tick T becomes a_T.png. Each item is inserted at the front
		/// of both lists, so the last file ends up first. Two inputs with the same name collide,
		/// because File.Copy does not overwrite, and the second is counted as a failure. Failed
		/// files are skipped and reported once, after Save.
		/// </summary>
		public List<ImageItem> LoadContetnsData(string[] inFiles)
		{
			var ticks = DateTime.Now.Ticks.ToString();
			var strContentsSavePath = GetContentsSaveFolderPath();
			var strThumbnailSavePath = GetThumbnailSaveFolderPath();
			bool isNgFile = false;

            var retList = new List<ImageItem>();
			foreach (string inFile in inFiles)
			{
				string savePath = Path.Combine(strContentsSavePath, string.Format(@"{0}_{1}{2}", Path.GetFileNameWithoutExtension(inFile), ticks, Path.GetExtension(inFile)));
				try
				{
					File.Copy(inFile, savePath);
					var item = new ImageItem(savePath, strThumbnailSavePath);
					_AllItems.Insert(0, item);
					retList.Insert(0, item);
				}
				catch
				{
					isNgFile = true;
				}
			}
			Save();
			if (isNgFile)
				MessageBox.Show("一部のファイルの取り込みに失敗しました。", "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
            return retList;
		}

        /// <summary>
        /// Saves each bitmap as a JPEG at quality 100 named &lt;ticks&gt;_&lt;index&gt;.jpg and
        /// puts it in dest. Each item is inserted at insertIndex, so with insertIndex 2 and three
        /// bitmaps, positions 2 to 4 hold the third, second and first. The bitmaps are not disposed
        /// here.
        /// </summary>
        public List<ImageItem> LoadContetnsData(List<Bitmap> bmps, Category dest = Category.Non, int insertIndex = 0)
		{
			var ticks = DateTime.Now.Ticks.ToString();
			var strContentsSavePath = GetContentsSaveFolderPath();
			var strThumbnailSavePath = GetThumbnailSaveFolderPath();
			bool isNgFile = false;

            var retList = new List<ImageItem>();
            for(int i = 0 ; i < bmps.Count ; i ++)
			{
				string savePath = Path.Combine(strContentsSavePath, string.Format(@"{0}_{1}.jpg", ticks, i));
				try
				{
					// JPG保存
                    Bitmap bitmap = bmps[i];
					var ep = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);     // JPEG画質 0～100を指定
					var eps = new System.Drawing.Imaging.EncoderParameters(1);
					eps.Param[0] = ep;
					// When no JPEG encoder is found this is null, and the Save below then throws;
					// the item is counted as a failure.
					var ici = GetEncoderInfo(System.Drawing.Imaging.ImageFormat.Jpeg);
					bitmap.Save(savePath, ici, eps);
					var item = new ImageItem(savePath, strThumbnailSavePath);
                    item.StorageBox = dest;
                    _AllItems.Insert(insertIndex, item);
                    retList.Insert(0, item);
				}
				catch
				{
					isNgFile = true;
				}
			}
			Save();
            if (isNgFile)
                MessageBox.Show("一部の画像の取り込みに失敗しました。", "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
            return retList;
		}

		//Jpegエンコーダ情報を取得する
		private static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(System.Drawing.Imaging.ImageFormat f)
		{
			var encs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
			foreach (var enc in encs)
			{
				if (enc.FormatID == f.Guid)
				{
					return enc;
				}
			}
			return null;
		}

		/// <summary>
		/// Selected groups are replaced by their non-deleted members, in catalogue order. For PDF,
		/// folderPath is used as the full output file path. For folder export, the first failed
		/// copy ends the loop and returns false, and files copied before it stay in the folder.
		/// </summary>
		public bool ExportToFolderSelectedItems(string folderPath, ExportFormat format, Action<int, int> progressCallback = null)
		{
            bool ret = true;

			var exportItems = new List<ImageItem>();
			foreach (var item in this.SelectedItems)
			{
                if (item is GroupItem)
                {
                    foreach (var member in GetGroupMember(item.GroupId))
                        exportItems.Add(member as ImageItem);
                }
                else
                {
				    exportItems.Add(item as ImageItem);
                }
			}

			if (format == ExportFormat.Pdf)
			{
                var srcFiles = exportItems.Select(x => x.FilePath).ToList();
				ret = ExportPDF(srcFiles, folderPath, (int total, int currntNo) =>
				{
					if (progressCallback != null)
					{
						progressCallback(total, currntNo);
					}
				});
			}
			else
			{
				try
                {
					var maxCnt = exportItems.Count();
					var cnt = 0;
					foreach (var exportItem in exportItems)
					{
						var tmpPath = JalsaLia.Common.ValidFilePath(Path.Combine(folderPath, exportItem.ExportFileName));
						File.Copy(exportItem.FilePath, tmpPath);
						if (progressCallback != null)
						{
							progressCallback(maxCnt, ++cnt);
						}
					}
				}
				catch
				{
                    ret = false;
				}
			}
            return ret;
		}

		/// <summary>
		/// The rate is the percentage of the PdfRate entry chosen in the settings; at 100 or more,
		/// the source path is returned unchanged. Otherwise a scaled JPEG is written to the
		/// temporary folder, so a 2480x3508 page at 50 becomes 1240x1754. Any failure, such as an
		/// unreadable image, falls back to the source path.
		/// </summary>
		private string ResizeImage(string srcImg)
		{
			string desPath = Path.Combine(GetTemporaryFolderPath(), Path.GetFileNameWithoutExtension(srcImg) + DateTime.Now.Ticks.ToString());

			try
			{
				using (var bitmap = new Bitmap(srcImg))
				{
					//リサイズ倍率取得
					float resize_rate = ParameterManager.Params.PdfRate[Properties.Settings.Default.DefaultPdfRate].Rate / 100f;

					// リサイズ
					if (resize_rate >= 1)
					{ return srcImg; }
					// The casts truncate; a rate small enough to give 0 makes the Bitmap
					// constructor throw, and the catch then returns the original path.
					int imgW = (int)(bitmap.Width  * resize_rate);
					int imgH = (int)(bitmap.Height * resize_rate);
					using (Bitmap resizeImage = new Bitmap(imgW, imgH))
					using (Graphics g = Graphics.FromImage(resizeImage))
					{
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
						g.DrawImage(bitmap, 0, 0, imgW, imgH);
						resizeImage.Save(desPath, System.Drawing.Imaging.ImageFormat.Jpeg);
					}
				}
			}
			catch
			{
				desPath = srcImg;
			}
			return desPath;
		}

		public void ExportToCloudSelectedItems(ExportFormat format)
		{
		}

		/// <summary>
		/// Returns today's yyyyMMdd subfolder of the contents folder and creates it if needed. If
		/// creation fails, it shows an error and returns an empty string.
		/// </summary>
		private string GetContentsSaveFolderPath()
		{
			string savePathString = DateTime.Now.ToString(@"yyyyMMdd");
			string dirPath = Path.Combine(App.ContentsFolderPath, savePathString);
			if (!Directory.Exists(dirPath))
			{
				try
				{
					Directory.CreateDirectory(dirPath);
				}
				catch
				{
					MessageBox.Show("フォルダの作成に失敗しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
					return @"";
				}
			}
			return dirPath;
		}

		/// <summary>
		/// Same as the contents folder, but under the thumbnail folder; the result is handed to
		/// ImageItem to place the thumbnail.
		/// </summary>
		private string GetThumbnailSaveFolderPath()
		{
			string savePathString = DateTime.Now.ToString(@"yyyyMMdd");
			string dirPath = Path.Combine(App.ThumbnailFolderPath, savePathString);
			if (!Directory.Exists(dirPath))
			{
				try
				{
					Directory.CreateDirectory(dirPath);
				}
				catch
				{
					MessageBox.Show("フォルダの作成に失敗しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
					return @"";
				}
			}
			return dirPath;
		}

		/// <summary>
		/// Creates the folder on demand; if creation fails, it shows an error and returns an empty
		/// string. GetCooperativeFolderPath follows the same pattern.
		/// </summary>
		public static string GetTemporaryFolderPath()
		{
			string dirPath = App.TemporaryFolderPath;
			if (!Directory.Exists(dirPath))
			{
				try
				{
					Directory.CreateDirectory(dirPath);
				}
				catch
				{
					MessageBox.Show("フォルダの作成に失敗しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
					return @"";
				}
			}
			return dirPath;
		}

		public static string GetCooperativeFolderPath()
		{
			string dirPath = App.CooperativeFolderPath;
			if (!Directory.Exists(dirPath))
			{
				try
				{
					Directory.CreateDirectory(dirPath);
				}
				catch
				{
					MessageBox.Show("フォルダの作成に失敗しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
					return @"";
				}
			}
			return dirPath;
		}

        /// <summary>
        /// Shows the wait cursor, then on a worker task rewrites the page file and then its
        /// thumbnail, each rotated in place, and restores the cursor once the task ends. A Rotate
        /// value other than Rotate90 or Rotate270 leaves the image unturned but still saves it
        /// again. The page and the thumbnail are handled separately, so one can succeed while the
        /// other fails; either failure returns false.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> RotateImage(System.Windows.Window owner, ImageItem item, Rotate rotate)
        {
            if(item == null)
                return false;
            bool ret = true;
            var cursor = owner.Cursor;
            owner.Cursor = System.Windows.Input.Cursors.Wait;

			//回転
            System.Drawing.Bitmap image = null;
            await System.Threading.Tasks.Task.Run(() =>
            {

				//コンテンツ画像
				try
				{
                    // FileShare.Read lets other readers keep the file open while it is being
                    // decoded.
                    using (var stream = new FileStream(item.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        image = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(stream);
						switch (rotate)
						{
							case Rotate.Rotate90:
								image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
								break;
							case Rotate.Rotate270:
								image.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
								break;
                        }
                    }
                    image.Save(item.FilePath);
                }
				catch
				{
					ret = false;
					MessageBox.Show("画像の回転に失敗しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				finally
				{
					if (image != null)
						image.Dispose();
				}
				//サムネイル
				try
				{
                    using (var stream = new FileStream(item.ThumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        image = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(stream);
						switch (rotate)
						{
							case Rotate.Rotate90:
								image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
								break;
							case Rotate.Rotate270:
								image.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
								break;
						}
                    }
					image.Save(item.ThumbnailFilePath);
					// Reached only after the thumbnail was saved; it tells the item that its
					// thumbnail image changed.
					item.ThumbnailImageChanged();
                }
				catch
				{
					ret = false;
					MessageBox.Show("画像の回転に失敗しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				finally
				{
					if (image != null)
						image.Dispose();
				}
            });

            owner.Cursor = cursor;
            return ret;
        }

		#endregion private method

		#region public prop

        /// <summary>
        /// Has no setter, so XmlSerializer fills the existing list through Add; the two
        /// XmlArrayItem attributes let it write and read both item kinds.
        /// </summary>
        [XmlArrayItem(typeof(ImageItem))]
        [XmlArrayItem(typeof(GroupItem))]
        public List<SCSItem> AllItems
		{
			get { return _AllItems; }
		}

		public List<string> TagList
		{
			get { return _TagList; }
			set { _TagList = value; }
		}
		public List<string> PlaceList
		{
			get { return _PlaceList; }
			set { _PlaceList = value; }
		}
		public List<string> KindList
		{
			get { return _KindList; }
			set { _KindList = value; }
		}

		/// <summary>
		/// Persisted in the catalogue XML, and set by InitPassword when no catalogue file existed.
		/// </summary>
		public string DefaultThreshold
		{
			get { return _DefaultThreshold; }
			set { _DefaultThreshold = value; }
		}
		public string EffectDepth
		{
			get { return _EffectDepth; }
			set { _EffectDepth = value; }
		}


        [XmlIgnore]
        public List<string> SelectedTags
		{
			get { return _SelectedTags; }
			set { _SelectedTags = value; }
		}
		[XmlIgnore]
        public List<string> SelectedPlaces
		{
			get { return _SelectedPlaces; }
			set { _SelectedPlaces = value; }
		}
		[XmlIgnore]
        public List<string> SelectedKinds
		{
			get { return _SelectedKinds; }
			set { _SelectedKinds = value; }
		}
		[XmlIgnore]
		public string SelectedKeyword
		{
			get { return _SelectedKeyword; }
			set { _SelectedKeyword = value; }
		}
		[XmlIgnore]
		public List<SCSItem> SelectedItems
		{
			// Builds a new list on every read, so each use queries _AllItems again; deleted items
			// are never included, even when they are selected.
			get { return (_AllItems.Where(x => x.Selected && !x.Deleted).ToList()); }
		}
		[XmlIgnore]
		public List<SCSItem> SelectedItemsWithGroupMember
		{
			get 
			{
                var items = new List<SCSItem>();
                foreach (var item in SelectedItems)
                {
                    if (item is GroupItem)
                    {
                        items.AddRange(GetGroupMember(item.GroupId));
                    }
                    else
                    {
                        items.Add(item);
                    }
                }
                return items;
			}
		}
		[XmlIgnore]
		public SCSItem SingleSelectedItem
		{
			// Null unless exactly one non-deleted item is selected.
			get
			{
				SCSItem item = null;
				if (SelectedItems.Count == 1)
				{
					item = SelectedItems.First();
				}
				return item;
			}
		}

		[XmlIgnore]
		public Category CurrentCategory
		{
			get { return _CurrentCategory; }
			set { _CurrentCategory = value; }
		}
		[XmlIgnore]
		public bool HasSelectedItems
		{
			get { return SelectedItems.Count > 0; }
		}
		[XmlIgnore]
		public bool IsGroupable
		{
			// False in the Trash category; otherwise true for two or more selected items, or for a
			// single selected group.
			get
			{
				if (_CurrentCategory == Category.Trash)
					return false;
				if (SelectedItems.Count > 1)
					return true;

                if (SelectedItems.Where(x => x is GroupItem).Any())
					return true;
				return false;
			}
		}

		[XmlIgnore]
		public bool IsGroup
		{
			// True only when exactly one item is selected and it is a GroupItem; ReleaseGroup
			// relies on this.
			get
			{
				if (SelectedItems.Count == 1)
				{
                    return (SelectedItems.Where(x => x is GroupItem).Count() == 1);
				}
                return false;
            }
            set
            {
            }
        }

        [XmlIgnore]
        public bool SelectedItemsHasProtected
        {
            // Stops at the first selected item that is protected itself or is a group with a
            // protected member.
            get
            {
                bool ret = false;
                foreach( var item in this.SelectedItems )
                {
                    if( this.HasProtected(item) )
                    {
                        ret = true;
                        break;
                    }
                }
                return ret;
            }
        }
		#endregion public prop
		#region private prop

        [XmlIgnore]
		private DebenuPDFLibraryDLL1016.PDFLibrary QuickPDF
		{
			// Picks the 64-bit DLL when pointers are 8 bytes. If loading or unlocking fails, this
			// returns null, and ExportPDF then fails inside its try and reports an error.
			get
			{
				if (null == _QuickPDF)
				{
					string dllName = @"DebenuPDFLibraryDLL1016.dll";
					if (IntPtr.Size == 8)
					{
						dllName = @"DebenuPDFLibrary64DLL1016.dll";
					}
					_QuickPDF = new DebenuPDFLibraryDLL1016.PDFLibrary(dllName);

					if (_QuickPDF.LibraryLoaded())
					{
						//ライブラリのアンロック
						_QuickPDF.UnlockKey("YOUR_DEBENU_PDF_LICENSE_KEY");
						//パッケージのロック判定
						if (_QuickPDF.Unlocked() == 0)
						{
							_QuickPDF = null;
						}
					}
					else
					{
						_QuickPDF = null;
					}
				}
				return _QuickPDF;
			}
		}
		#endregion private prop

		#region public method

		/// <summary>
		/// Only drops the shared instance without saving, so the next Contents access reloads the
		/// last saved XML.
		/// </summary>
		public static void Dispose()
		{
			_Instance = null;
		}

		/// <summary>
		/// Copies the current file to the backup path first and ignores any failure there, then
		/// truncates and rewrites the file. When the file did not load at start, the copy is made
		/// only while there is no backup yet, so the unreadable entries it held stay in the backup
		/// instead of being overwritten by the next save. FileMode.Truncate needs the file to
		/// exist, which Contents ensures on a first run.
		/// </summary>
		public void Save()
		{
			try
			{
				if (!_AtFirst || !File.Exists(App.ContentsInfoBackupPath)) File.Copy(App.ContentsInfoFilePath, App.ContentsInfoBackupPath, true);
			}
			catch { }
			var xmlSer = new XmlSerializer(typeof(ContentsManager));
			using (var fs = new FileStream(App.ContentsInfoFilePath, FileMode.Truncate))
			{
				xmlSer.Serialize(fs, this);
			}
		}

		/// <summary>
		/// Notifies IsGroupable and IsGroup so bindings recompute them from the current selection.
		/// </summary>
		public void SelectedItemChanged()
		{
			OnPropertyChanged(@"IsGroupable");
			OnPropertyChanged(@"IsGroup");
			SelecteChanged(this, EventArgs.Empty);
		}
		public void InfomationChanged(string infoName)
		{
			OnPropertyChanged(infoName);
		}

		/// <summary>
		/// Moves each selected item into category. A group carries its members with it, while a
		/// plain item leaves any group because its GroupId is reset to 0.
		/// </summary>
		public void MoveSelectedItem(Category category)
		{
            foreach (var item in this.SelectedItems)
            {
                item.StorageBox = category;
                if (item is GroupItem)
                {
                    var groupItems = GetGroupMember(item.GroupId);
                    groupItems.ForEach(x => x.StorageBox = category);
                }
                else
                {
                    item.GroupId = 0;
                }
            }
			Save();
		}

		// 複雑化を避けるためグループを入れ子にはしない
		public void MakeGroupFromSelectedItems()
		{
			if (SelectedItems.Count <= 1)
				return;

			// グループアイテムを作成し現在表示しているカテゴリに追加する
            int index = AllItems.IndexOf(SelectedItems[0]);
			var groupItem = new GroupItem();
			//グループのほうが優先されるようになった
            groupItem.StorageBox = SelectedItems[0].StorageBox;
			_AllItems.Insert(index, groupItem);
			groupItem.CreateGroup(SelectedItems, _AllItems);
			Save();
		}

		/// <summary>
		/// Sets GroupId to 0 on every ImageItem of the group, including deleted ones. The GroupItem
		/// is only marked deleted and stays in _AllItems.
		/// </summary>
		public void ReleaseGroup()
		{
			if (!IsGroup)
				return;

            var item = SelectedItems[0];
			foreach (var member in _AllItems.Where(x => x is ImageItem && x.GroupId == item.GroupId))
			{
				member.GroupId = 0;
			}
			// グループアイテムを限定破棄する
			item.Deleted = true;

			Save();
        }

		#region グループ
		//アイテムが、保護を含めているか
        public bool HasProtected(SCSItem item)
        {
            bool ret = false;
            if(item is GroupItem){
                ret = AllItems.Where(x => x.GroupId == item.GroupId && x.Protected).Any();
            }else{
                ret = item.Protected;
            }
            return ret;
        }

        //グループ所属アイテムの取得
        public List<SCSItem> GetGroupMember(long groupId)
        {
            return _AllItems.Where(x => (x is ImageItem) && x.GroupId == groupId && !x.Deleted).ToList();
		}
		#endregion

		#endregion public method


		#region Export PDF
		/// <summary>
		/// Builds one document with a page for each file that still exists, then compresses it and
		/// saves it to _strFilePath. The page size comes from the original file's pixels read as
		/// 300 dpi and converted to 72-point units, so downscaling changes only the embedded image.
		/// For example, 2480x3508 pixels gives a 595.2 x 841.92 page.
		/// </summary>
		private bool ExportPDF(List<string> srcFiles, string _strFilePath, Action<int, int> progressCallback = null)
		{
			bool ret = true;
			try
			{
				//新規ファイルの作成
				var nDoc = QuickPDF.NewDocument();
				var maxCnt = srcFiles.Count();
				var cnt = 0;
				foreach (var file in srcFiles)
				{
					if (!File.Exists(file))
					{
						continue; // 途中で削除や移動された時
					}


					// PDFリサイズ設定確認
					var path = ResizeImage(file);


					// PDFの解像度(72dpi)に合わせるため 画像の解像度(300dpi)で合わせていては重すぎる

					//画像の実サイズを取得する
					float width, height;
					using (var stream = System.IO.File.OpenRead(file))
					using (var image = Image.FromStream(stream))
					{
						width = image.Width * 72 / 300f;
						height = image.Height * 72 / 300f;
					}

					// The first placed image uses the page the new document starts with. Because
					// cnt counts only placed pages, a missing first file does not leave an empty
					// page.
					if (cnt != 0)
					{	//新しいページを追加
						QuickPDF.NewPage();
					}

					QuickPDF.SetPageDimensions(width, height);

					QuickPDF.CompressImages(1);
					QuickPDF.CompressFonts(1);

					QuickPDF.SetPrecision(2);
					QuickPDF.SetJPEGQuality(1);//exportの時に限り画質を落す

					//PDFを追加
 					QuickPDF.AddImageFromFile(path, 5);

					//PDFのサイズを用紙サイズに合わせる
					QuickPDF.FitImage(0, height, width, height, 1, 1, 0);
					cnt++;
					if (progressCallback != null)
					{
						progressCallback(maxCnt, cnt);
					}
				}

				// Runs once after all pages have been placed, before the document is written out.
				QuickPDF.CompressContent();
				// 作成したPDFを保存する
				QuickPDF.SaveToFile(_strFilePath);
				QuickPDF.RemoveDocument(nDoc);

			}
			catch (Exception ex)
			{
				// Any failure, including an unavailable PDF library, ends the export with a
				// message and returns false.
				string mes = "PDFファイルの保存中にエラーが発生しました。\r\n" + ex.Message;
				MessageBox.Show(mes);
				ret = false;
			}
            return ret;
		}
		#endregion
	}
}
