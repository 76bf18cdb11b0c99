/*
 * Stand-in for the Debenu PDF library's PDFLibrary class: only the members ContentsManager calls,
 * handing the work on to PDFsharp. There is no native DLL to load, so the DLL name is not used,
 * and no licence of its own to guard, so any unlock key unlocks it. Units are points with the
 * origin at the bottom left of the selected page, as in the replaced library. Methods return 1
 * on success; PDFsharp's errors are thrown. CompressImages, CompressFonts, SetPrecision and
 * SetJPEGQuality have no PDFsharp counterpart here (PDFsharp always compresses images, keeps JPEG
 * files as they are and draws no text here) and change nothing.
 */
using System;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace DebenuPDFLibraryDLL1016
{
	public class PDFLibrary
	{
		private PdfDocument _Document;
		private int _DocumentId;
		private PdfPage _Page;
		private XImage _Image;
		private bool _Unlocked;

		public PDFLibrary(string dllName)
		{
		}

		public bool LibraryLoaded()
		{
			return true;
		}

		public int UnlockKey(string licenseKey)
		{
			_Unlocked = true;
			return 1;
		}

		public int Unlocked()
		{
			return _Unlocked ? 1 : 0;
		}

		/// <summary>Starts a new document with one page, selects it and returns its ID.</summary>
		public int NewDocument()
		{
			_Document = new PdfDocument();
			_Page = _Document.AddPage();
			_Image = null;
			return ++_DocumentId;
		}

		/// <summary>Adds a page at the end, selects it and returns the page count.</summary>
		public int NewPage()
		{
			_Page = _Document.AddPage();
			return _Document.PageCount;
		}

		public int SetPageDimensions(double newPageWidth, double newPageHeight)
		{
			_Page.Width = XUnit.FromPoint(newPageWidth);
			_Page.Height = XUnit.FromPoint(newPageHeight);
			return 1;
		}

		public int CompressImages(int compress)
		{
			return 1;
		}

		public int CompressFonts(int compress)
		{
			return 1;
		}

		public int SetPrecision(int newPrecision)
		{
			return 1;
		}

		public int SetJPEGQuality(int quality)
		{
			return 1;
		}

		/// <summary>Loads an image file (JPEG, PNG, BMP...) and selects it for FitImage.</summary>
		public int AddImageFromFile(string fileName, int options)
		{
			_Image = XImage.FromFile(fileName);
			return 1;
		}

		/// <summary>
		/// Draws the selected image on the selected page, as large as fits in the box whose top-left
		/// corner is (left, top), keeping its proportions; hAlign 0/1/2 puts it left/centre/right
		/// and vAlign 0/1/2 top/middle/bottom in the box left over. Only rotation 0 is supported.
		/// </summary>
		public int FitImage(double left, double top, double width, double height, int hAlign, int vAlign, int rotate)
		{
			if (rotate != 0)
				throw new NotSupportedException("FitImage: rotation is not supported by the stand-in.");
			var scale = Math.Min(width / _Image.PointWidth, height / _Image.PointHeight);
			var w = _Image.PointWidth * scale;
			var h = _Image.PointHeight * scale;
			var x = left + (width - w) * hAlign / 2;
			var y = _Page.Height.Point - top + (height - h) * vAlign / 2;
			using (var gfx = XGraphics.FromPdfPage(_Page, XGraphicsPdfPageOptions.Append))
			{
				gfx.DrawImage(_Image, x, y, w, h);
			}
			return 1;
		}

		public int CompressContent()
		{
			_Document.Options.CompressContentStreams = true;
			return 1;
		}

		public int SaveToFile(string fileName)
		{
			_Document.Save(fileName);
			return 1;
		}

		public int RemoveDocument(int documentId)
		{
			if (documentId == _DocumentId)
			{
				_Document = null;
				_Page = null;
				_Image = null;
			}
			return 1;
		}
	}
}
