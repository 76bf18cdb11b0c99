/*
 * Holds the result of one recognition pass: the outlines found as draw objects, a thumbnail, the
 * size of the image the points were measured on, and a caption that Discription joins with the
 * object count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalsaLia.Draw;
using System.Windows.Media.Imaging;

namespace FennoTo.Classes {
    public class RecognizedObject {

        //描画描込候補の抽出物
        public List<DrawObject> DrawObjects {
            get;
            set;
        }
        //編集器の初期値設定用
        public BitmapSource Image {
            get;
            set;
        }
        //画像縦サイズ
        public int OriginalImageHeight {
            get;
            set;
        }
        //画像横サイズ
        public int OriginalImageWidth {
            get;
            set;
        }
        //表示用の画像名
        public string Caption {
            get;
            set;
        }
        public string Discription {
            get {
                return string.Format("{0} 自動認識　{1}枚", this.Caption,this.DrawObjects.Count);
            }
        }

        public RecognizedObject() {
            // Starts with an empty list so Discription can count it before any objects are
            // assigned.
            this.DrawObjects = new List<DrawObject>();
            this.Image = null;
        }
    }
}
