/*
 * Builds one grid cell for a content item: a drop-shadowed image sized by the manager's
 * ThumbnailSize and faded through the item's SelectStyle, plus a caption with file name and
 * timestamp for sound items. The image source and the selection checkbox are added only later,
 * when InitThumbnailImage runs directly or through the Thumbnail setter. Left-button presses
 * toggle the item's Selected flag while the manager is in select mode. The context menu opens a
 * preview, or selects or clears every item in the shared ContentManager.Content list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using JalsaLia;
using FennoTo.Classes;
using FennoTo.DataItem;

namespace FennoTo.Controls
{
	public class ThumbnailRenderer : Grid
	{
		#region <<<フィールド&プロパティ>>>

		private ContentManager _ContentManager = null;
		private ContentItem _Item = null;
		private Image _Image = null;

		public BitmapImage Thumbnail
		{
			get { return _Item.Thumbnail; }
			// Setting the thumbnail also shows it and adds a checkbox, because the setter calls
			// InitThumbnailImage.
			set { _Item.Thumbnail = value; InitThumbnailImage(); }
		}

		public ContentItem Item => _Item;

		#endregion

		#region <<<コンストラクタ>>>

		public ThumbnailRenderer(ContentManager manager, ContentItem item) : base()
		{
			//右クリックメニュー
			var ctx = new ContextMenu();
			var menuPreview = new MenuItem();
			var sep = new Separator();
			var menuSelectAll = new MenuItem();
			var menuReleaseAll = new MenuItem();
			menuPreview.Click += menuPreview_Click;
			menuSelectAll.Click += menuSelectAll_Click;
			menuReleaseAll.Click += menuReleaseAll_Click;
			menuPreview.Header = "プレビュー";
			menuSelectAll.Header = "すべて選択";
			menuReleaseAll.Header = "すべて解除";
			ctx.Items.Add(menuPreview);
			ctx.Items.Add(sep);
			ctx.Items.Add(menuSelectAll);
			ctx.Items.Add(menuReleaseAll);
			this.ContextMenu = ctx;

			//------------------------------

			_ContentManager = manager;
			_Item = item;
			_Image = new Image();
			// With the item as data context, the SelectStyle binding below resolves on the item,
			// while the size binding takes the manager as an explicit source.
			_Image.DataContext = item;
			_Image.SetBinding(UIElement.OpacityProperty, new Binding("SelectStyle"));
			var thSizeBinding = new Binding("ThumbnailSize");
			thSizeBinding.Source = _ContentManager;
			// Width and height share one binding, so the image gets a square box, and
			// Stretch.Uniform keeps the picture's aspect ratio inside it.
			_Image.SetBinding(FrameworkElement.WidthProperty, thSizeBinding);
			_Image.SetBinding(FrameworkElement.HeightProperty, thSizeBinding);
			_Image.Margin = new Thickness(10);
			_Image.Stretch = Stretch.Uniform;

			var efct = new DropShadowEffect();
			efct.ShadowDepth = 10; //影の奥行
			_Image.Effect = efct;

			this.Children.Add(_Image);

			//サウンドの場合は情報を追加
			if (item.ContentKind == ContentManager.ContentKind.Sound) {
				// The cast assumes that every item of kind Sound is a SoundItem; any other type
				// throws InvalidCastException here.
				var sndItem = (SoundItem)item;
				var txt = new TextBlock();
				txt.Margin = new Thickness(10);
				var date = item.UpdateDate.ToDateTimeDef(DateTime.MinValue);
				// The format yields three lines: file name, then date, then time.
				txt.Text = string.Format("{0}\r\n{1}", sndItem.FileName, date.ToString("yyyy/MM/dd\r\nHH:mm:ss"));
				this.Children.Add(txt);
			}

			this.MouseDown += (sender, e) => {
				// Right-button presses are ignored so that opening the context menu neither
				// toggles selection nor resets DoubleClickInvalid.
				if (e.RightButton == MouseButtonState.Pressed) return;

				if (_ContentManager.SelectMode) _Item.Selected = !_Item.Selected;
				_ContentManager.DoubleClickInvalid = false;
			};
		}

		#endregion

		#region <<<イベントハンドラ>>>

		private void menuPreview_Click(object sender, RoutedEventArgs e)
		{
			var viewer = new ImageViewer();
			ContentManager.Content.LoadImage(viewer.ImgImage, viewer.PrgProgress, Item);
			viewer.Show();
		}
		/// <summary>
		/// すべて選択
		/// </summary>
		private void menuSelectAll_Click(object sender, RoutedEventArgs e)
		{
			// Works on the shared ContentManager.Content rather than this renderer's own manager,
			// and marks every item in CurrentContent, not just this one.
			ContentManager.Content.SelectMode = true;
			ContentManager.Content.CurrentContent.ForEach(x => x.Selected = true);
		}

		/// <summary>
		/// すべて解除
		/// </summary>
		private void menuReleaseAll_Click(object sender, RoutedEventArgs e)
		{
			// Unlike select-all, this leaves SelectMode unchanged.
			ContentManager.Content.CurrentContent.ForEach(x => x.Selected = false);
		}

		#endregion

		/// <summary>
		/// サムネイル画像の初期化
		/// </summary>
		public void InitThumbnailImage()
		{
			_Image.Source = _Item.Thumbnail;
			// Each call appends another checkbox to the grid's children.
			var chk = CreateCheckbox(_Item);
			this.Children.Add(chk);
		}

		/// <summary>
		/// チェックボックスの作成
		/// </summary>
		private CheckBox CreateCheckbox(ContentItem item)
		{
			var chkContent = new CheckBox();
			chkContent.Style = (Style)FindResource("chkContentSelecter");

			var cwb = new Binding("ThumbnailSize");
			// The thumbnail is captured as the converter parameter when the binding is created, so
			// the checkbox size follows the image that was current when InitThumbnailImage ran.
			cwb.ConverterParameter = item.Thumbnail;
			cwb.Converter = new WidthConverter();
			chkContent.SetBinding(WidthProperty, cwb);

			var chb = new Binding("ThumbnailSize");
			chb.ConverterParameter = item.Thumbnail;
			chb.Converter = new HeightConverter();
			chkContent.SetBinding(HeightProperty, chb);

			chkContent.SetBinding(VisibilityProperty, new Binding("CheckBoxVisibility"));
			// The ThumbnailSize and CheckBoxVisibility bindings have no source, so they resolve
			// against this manager data context; Selected names the item as its source, and
			// IsChecked binds two-way by default, so ticking the box writes back to the item.
			chkContent.DataContext = _ContentManager;

			var cssb = new Binding("Selected");
			cssb.Source = item;
			chkContent.SetBinding(CheckBox.IsCheckedProperty, cssb);

			return chkContent;
		}

	}
}
