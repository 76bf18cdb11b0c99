/*
 * Builds group items that put the selected items under one new group ID and give the group a
 * composite thumbnail. CreateGroup stamps that ID on each selected item and folds in the members
 * of any selected group. It then collects the ImageItems now carrying the ID and passes them to
 * MakeGroupThumbnail, which stacks up to three of their thumbnails into a 120×120 image. A
 * protected group shows a fixed resource image instead.
 */
using JalsaLia;
using System;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;

namespace FennoTo.Classes
{
    /// <summary>
    /// グループクラスです
    /// </summary>
    public class GroupItem : SCSItem
    {
        public GroupItem()
            : base()
        {
        }

        /// <summary>
        /// プレビュー/サムネイル画像を取得します
        /// </summary>
        public override BitmapSource Thumbnail
        {
            get
            {
                if (Protected)
                {
                    return new BitmapImage(new Uri("../Resources/Protected_G.png", UriKind.Relative));
                }
                return base.Thumbnail;
            }
        }

        /// <summary>
        /// グループを作成します
        /// </summary>
        public void CreateGroup(List<SCSItem> selectItems, List<SCSItem> allItems)
        {
            // グループIDを決定する
            _GroupId = DateTime.Now.Ticks;
 
            // 選択されているアイテムに反映する
            foreach (var item in selectItems)
            {
                // A selected group is flagged Deleted, and every item in allItems with its old ID
                // moves to the new one. Its members join the new group directly rather than
                // staying a group within it.
                if (item is GroupItem)
                {
                    item.Deleted = true;
                    var groupmember = (from x in allItems where x.GroupId == item.GroupId select x).ToList();
                    groupmember.ForEach(x => x.GroupId = _GroupId);
                }
                else
                {
                    item.GroupId = _GroupId;
                }
            }
            // イメージアイテムのみを対象とする
            var list = (from x in allItems where x.GroupId == _GroupId && x is ImageItem select x).ToList();

            // サムネイルファイルのパスを更新する
            string path = list[0].ThumbnailFilePath;
            // The composite is written next to the first image's thumbnail, under that name plus
            // '_' and the current tick count. Because of list[0], at least one ImageItem must end
            // up with the new ID.
            string outpath = Path.Combine(Path.GetDirectoryName(path),
                Path.GetFileNameWithoutExtension(path) +
                "_" + DateTime.Now.Ticks.ToString());
            MakeGroupThumbnail(list, outpath);
            _ThumbnailFilePath = outpath;
        }

        /// <summary>
        /// グルーブ用サムネイルを作成します
        /// </summary>
        public static void MakeGroupThumbnail(List<SCSItem> items, string outpath, bool withProtectedIcon = true)
        {
            using (Bitmap dest = new Bitmap(120, 120))
            {
                using (Graphics graph = Graphics.FromImage(dest))
                {
                    int i = 0;
                    // Only the last three items are drawn. With 5 items x runs 2..4; with 2 items
                    // x starts at -1, and the x >= 0 check skips that slot, so i counts only the
                    // images actually drawn.
                    for (int x = (items.Count - 3); x < items.Count; x++)
                    {
                        if (x >= 0)
                        {
                            var item = items[x];
                            Bitmap src;
                            if (item.Protected && withProtectedIcon)
                            {
                                src = Properties.Resources.Protected;
                            }
                            else
                            {
                                src = new Bitmap(item.ThumbnailFilePath);
                            }
                            // 合成
                            int size = 100;
                            // The size makes the last image end at the 120-pixel edge. One item is
                            // 120 at offset 0, two are 110 at offsets 0 and 10, and three or more
                            // are 100 at offsets 0, 10 and 20.
                            if (items.Count == 1)
                            {
                                size = 120;
                            }
                            else if (items.Count < 3)
                            {
                                size = 110;
                            }
                            // Each image is shifted 10 pixels further down and right and drawn
                            // over the previous one, so the last item in the list ends up on top.
                            graph.DrawImage(src, i * 10, i * 10, size, size);
                            // Each bitmap is a new one (the resource getter makes a copy too), so it
                            // is released here and the thumbnail file is not left locked.
                            src.Dispose();
                            graph.DrawRectangle(Pens.LightGray, i * 10, i * 10, size - 1, size - 1);

                            i++;
                        }
                    }
                    dest.Save(outpath);
                }
            }
        }
    }
}
