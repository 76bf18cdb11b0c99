/*
 * The image editor's steps that run under Mono. ImageEditor's constructor builds a
 * List<RecognizedObject> (a class with a BitmapSource field), and ExtractObject (a WPF Polygon
 * underneath), ImageItem, RecognizedObject and ParameterManager (through App) cannot be loaded
 * without WPF, so these tests take an ImageEditor without running its constructor and call its
 * image steps (private) by reflection on images generated here: the shrink to the working size,
 * recognition and the effect stages. ParameterManager's nested parameter classes load on their own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using FennoTo.Classes;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Xunit;
using WinPoint = System.Windows.Point;

namespace FennoTo.Tests
{
    public class ImageEditorTests
    {
        // The default of the ProcessingImageSize setting.
        private const int ProcessingImageSize = 1600;
        private static readonly Color Dark = Color.FromArgb(40, 40, 40);
        private static readonly Color Light = Color.FromArgb(235, 235, 235);

        private static ImageEditor Editor(IplImage current)
        {
            var editor = (ImageEditor)FormatterServices.GetUninitializedObject(typeof(ImageEditor));
            typeof(ImageEditor).GetField("_CurrentIplImage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, current);
            return editor;
        }

        private static object Call(ImageEditor editor, string name, params object[] args)
        {
            return typeof(ImageEditor).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, args);
        }

        // GetRecognizedPoints as DoRecognition calls it, with the 標準 entry of scanparameters.xml.
        private static List<List<WinPoint>> Recognize(ImageEditor editor, bool reverse, out IplImage thumbnail)
        {
            var param = new ParameterManager.ParamRecognize { Threshold = 128, Accuracy = 60 };
            object[] args = { param.Threshold, param.AjustedAccuracy, reverse, null };
            var outlines = (List<List<WinPoint>>)Call(editor, "GetRecognizedPoints", args);
            thumbnail = (IplImage)args[3];
            return outlines;
        }

        // A photo file of the given size and background with the polygons filled in, read back as
        // the editor reads its scans.
        private static IplImage Photo(int width, int height, Color background, Color sheet, params Point[][] sheets)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (var bmp = new Bitmap(width, height))
                {
                    using (var g = Graphics.FromImage(bmp))
                    using (var brush = new SolidBrush(sheet))
                    {
                        g.Clear(background);
                        foreach (Point[] polygon in sheets) g.FillPolygon(brush, polygon);
                    }
                    bmp.Save(file);
                }
                return Cv.LoadImage(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static Point[] Rect(int x, int y, int width, int height)
        {
            return new[] { new Point(x, y), new Point(x, y + height), new Point(x + width, y + height), new Point(x + width, y) };
        }

        private static void AssertCorner(double x, double y, WinPoint actual)
        {
            Assert.InRange(actual.X, x - 3, x + 3);
            Assert.InRange(actual.Y, y - 3, y + 3);
        }

        [Fact]
        public void RecognitionOutlinesALightSheetOnTheWorkingCopy()
        {
            IplImage scan = Photo(2400, 1800, Dark, Light,
                new[] { new Point(600, 300), new Point(450, 1500), new Point(1800, 1650), new Point(1950, 450) });
            var working = (IplImage)Call(Editor(null), "GetResizeImage", scan, ProcessingImageSize);
            Assert.Equal(new[] { 1600, 1200 }, new[] { working.Width, working.Height });

            IplImage thumbnail;
            List<List<WinPoint>> outlines = Recognize(Editor(working), false, out thumbnail);

            // One outline, its corners on the working copy in the order the crop expects:
            // top-left, bottom-left, bottom-right, top-right.
            List<WinPoint> sheet = Assert.Single(outlines);
            Assert.Equal(4, sheet.Count);
            AssertCorner(400, 200, sheet[0]);
            AssertCorner(300, 1000, sheet[1]);
            AssertCorner(1200, 1100, sheet[2]);
            AssertCorner(1300, 300, sheet[3]);
            Assert.Equal(new[] { 180, 135 }, new[] { thumbnail.Width, thumbnail.Height });
        }

        [Fact]
        public void WorkingCopyKeepsItsShapeAndIsNeverEnlarged()
        {
            ImageEditor editor = Editor(null);
            Func<int, int, int, int[]> resize = (w, h, size) =>
            {
                var img = (IplImage)Call(editor, "GetResizeImage", new IplImage(w, h, BitDepth.U8, 3), size);
                return new[] { img.Width, img.Height };
            };
            Assert.Equal(new[] { 1600, 1066 }, resize(3000, 2000, 1600));
            Assert.Equal(new[] { 1066, 1600 }, resize(2000, 3000, 1600));
            Assert.Equal(new[] { 800, 600 }, resize(800, 600, 1600));
            Assert.Equal(new[] { 600, 800 }, resize(600, 800, 1600));
            Assert.Equal(new[] { 3000, 2000 }, resize(3000, 2000, 0));
        }

        [Fact]
        public void ReverseOutlinesADarkSheetOnALightBackground()
        {
            IplImage photo = Photo(1600, 1200, Light, Dark, Rect(300, 200, 900, 700));
            IplImage thumbnail;

            // Unreversed, the light background is the foreground and its outline is the frame.
            List<WinPoint> frame = Assert.Single(Recognize(Editor(photo), false, out thumbnail));
            AssertCorner(0, 0, frame[0]);
            AssertCorner(1599, 1199, frame[2]);

            List<WinPoint> sheet = Assert.Single(Recognize(Editor(photo), true, out thumbnail));
            AssertCorner(300, 200, sheet[0]);
            AssertCorner(1200, 900, sheet[2]);
        }

        [Fact]
        public void OnlyFourCorneredOutlinesOverTenThousandPixelsAreKept()
        {
            // A 102 px square encloses 101 x 101 = 10201 square pixels between its border pixels,
            // a 100 px square 9801, and a triangle has three corners.
            IplImage photo = Photo(1600, 1200, Dark, Light,
                Rect(100, 100, 102, 102), Rect(500, 100, 100, 100),
                new[] { new Point(900, 600), new Point(900, 1100), new Point(1500, 1100) });
            IplImage thumbnail;

            List<WinPoint> sheet = Assert.Single(Recognize(Editor(photo), false, out thumbnail));
            AssertCorner(100, 100, sheet[0]);
            AssertCorner(201, 201, sheet[2]);
        }

        [Fact]
        public void EffectStagesFollowTheirParameters()
        {
            // Left half level 50, right half 200.
            IplImage photo = Photo(8, 4, Color.FromArgb(50, 50, 50), Color.FromArgb(200, 200, 200), Rect(4, -1, 5, 6));
            ImageEditor editor = Editor(photo);
            Func<object, int, Color> pixel = (img, x) =>
            {
                using (Bitmap bmp = ((IplImage)img).ToBitmap()) return bmp.GetPixel(x, 1);
            };

            // 明るく: +30; くっきり: contrast 20 is a slope of 1.44 about the middle level.
            Assert.Equal(80, pixel(Call(editor, "GetBrightnessImage", photo, 30.0), 0).R);
            Assert.Equal(16, pixel(Call(editor, "GetContrastAdjustmentImage", photo, 20.0), 0).R);
            Assert.Equal(232, pixel(Call(editor, "GetContrastAdjustmentImage", photo, 20.0), 7).R);

            // セピア scales each channel by its component; black turns the image gray (one channel).
            Color sepia = new ParameterManager.ParamEffect { BaseColor = "#F0D2A0" }.EffectColor;
            Assert.Equal(Color.FromArgb(188, 165, 125), pixel(Call(editor, "GetColorEffectedImage", photo, sepia), 7));
            var gray = (IplImage)Call(editor, "GetColorEffectedImage", photo, Color.FromArgb(0, 0, 0));
            Assert.Equal(1, gray.NChannels);
            Assert.Equal(200, pixel(gray, 7).R);

            // Positive focus sharpens the edge, negative focus blurs it.
            Assert.True(pixel(Call(editor, "GetUnsharpMaskingImage", photo, 2f), 3).R < 50);
            Assert.True(pixel(Call(editor, "GetGaussianFilterImage", photo, -2), 3).R > 50);
        }
    }
}
