/*
 * Represents one four-corner region kept twice: as display points in a WPF Polygon drawn on a
 * panel with four red corner handles, and as image points mapped through CoordinateManager. A
 * region is created by calling DrawStart, MoveTo and DrawFinish in that order, or it is built from
 * image points and mapped to display points. After a HitTest on a handle, MoveTo drags that
 * corner. DrawFinish and AdjustImagePoint push display changes into image points, and
 * AdjustDisplayPoint and Display push them back. Each corner's handle shares its index with its
 * points, so any reordering moves all three together.
 */
namespace JalsaLia.Draw
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;


    public class DrawObject
    {
        public DrawObject()
        {
            InitParam();
        }

        /// <summary>
        /// Takes the points as image coordinates, derives display points from them and normalizes
        /// the corner order. At least four points are needed, because the loops index them by the
        /// four display corners.
        /// </summary>
        public DrawObject(List<Point> points)
        {
            InitParam();
            iPoints.Points = new PointCollection(points);
            AdjustDisplayPoint();
            TreatPoints();
        }

        #region Param

        /// <summary>
        /// Offset added to the cursor when dragging a corner. HitTest and DrawFinish reset it to
        /// zero, so the grabbed corner follows the cursor exactly.
        /// </summary>
        private Point grabOffset;
        private Point cPoint;
        /// <summary>
        /// Distance from the last hit point to each display corner, filled by HitTest.
        /// </summary>
        private Point[] pointOffsets;
        /// <summary>
        /// Index of the handle grabbed in the last HitTest, or -1 when the body or nothing was hit.
        /// </summary>
        private int grabPointIndex;

        private List<Rectangle> handles;
        private bool selected;

        /// <summary>
        /// Display-coordinate outline, the shape that is added to the panel.
        /// </summary>
        private Polygon dPoints = new Polygon();
        /// <summary>
        /// Image-coordinate copy of the same corners; it is never added to a panel and is used only
        /// for its point collection.
        /// </summary>
        private Polygon iPoints = new Polygon();

        /// <summary>
        /// Panel set by AddTo or Display. RemoveObject and HitTest use it, so one of those two must
        /// run first.
        /// </summary>
        private Panel _TargeDisplay;

        #endregion Param

        #region Function

        private void InitParam()
        {
            dPoints.Fill = new SolidColorBrush(Colors.LightGreen) { Opacity = 0.1 };
            dPoints.Stroke = Brushes.LightGreen;
            dPoints.StrokeThickness = 2;

            // Corner order after SetEndPoint: 0 is the start, 1 is vertically aligned with it, 2
            // is the opposite corner and 3 is horizontally aligned with it.
            dPoints.Points = new PointCollection {
                new Point(), // A
                new Point(), // B
                new Point(), // C
                new Point()  // C-A
            };

            iPoints.Points = new PointCollection {
                new Point(), // A
                new Point(), // B
                new Point(), // C
                new Point()  // C-A
            };


            pointOffsets = new Point[] { new Point(), new Point(), new Point(), new Point() };
            // One handle per corner, matched to its corner by list index.
            handles = new List<Rectangle>(new Rectangle[] { new Rectangle(), new Rectangle(), new Rectangle(), new Rectangle() });
        }
        #endregion Function

        #region Property

        public bool IsCreating { get; set; }

        public bool Selected
        {
            get { return selected; }

            set
            {
                // Only this setter shows or hides handles; DrawStart sets the field directly and
                // leaves handle visibility unchanged.
                selected = value;
                if (selected)
                {
                    handles.ForEach(x => x.Visibility = Visibility.Visible);
                }
                else
                {
                    handles.ForEach(x => x.Visibility = Visibility.Collapsed);
                }
            }
        }

        /// <summary>
        /// True when corner 0 coincides with corner 1 or 3, that is, zero height or width. A click
        /// with no drag is one such case, because all four corners then equal the start point.
        /// </summary>
        public bool Invalid { get { return (dPoints.Points[0].Equals(dPoints.Points[1]) || dPoints.Points[0].Equals(dPoints.Points[3])); } }
        public List<Point> Vertexes
        {
            // Returns a copy of the image-coordinate corners.
            get { return iPoints.Points.ToList(); }
        }

        public Point CenterPoint
        {
            get { return cPoint; }
        }

        /// <summary>
        /// Relies on the order from TreatPoints, where 1 lies below 0 and 2 to the right of 1; the
        /// fraction is truncated.
        /// </summary>
        public int ActualHeight { get { return (int)(Vertexes[1].Y - Vertexes[0].Y); } }

        public int ActualWidth { get { return (int)(Vertexes[2].X - Vertexes[1].X); } }

        public int ActualWidthSmall
        {
            get {
                // Width of the narrower of the bottom edge (1 to 2) and the top edge (0 to 3): a
                // bottom edge of 300 and a top edge of 280 give 280.
                double iActualWidth = Math.Abs(Vertexes[2].X - Vertexes[1].X);
                if (iActualWidth > Math.Abs(Vertexes[3].X - Vertexes[0].X))
                {
                    iActualWidth = Math.Abs(Vertexes[3].X - Vertexes[0].X);
                }
                return (int)iActualWidth;
            }
        }

        #endregion Property


        public void RemoveObject()
        {
            // Removes the outline and every handle from the stored panel.
            _TargeDisplay.Children.Remove(dPoints);
            handles.ForEach(x => _TargeDisplay.Children.Remove(x));
        }

        #region Draw (Adjust)

        private void DrawHandles(Panel target = null)
        {
            SolidColorBrush handleBr = new SolidColorBrush(Colors.Red) { Opacity = 0.7 };
            // Handles are 9 by 9 and shifted by (9-1)/2 = 4, so each square is centred on its
            // corner.
            int HandleSize = 9;

            for (int i = 0; i < dPoints.Points.Count; i++)
            {
                // Size, fill and parenting happen only when a panel is passed, as from AddTo;
                // later calls only reposition the handles.
                if (target != null)
                {
                    handles[i].Width = HandleSize;
                    handles[i].Height = HandleSize;
                    handles[i].Fill = handleBr;
                    target.Children.Add(handles[i]);
                }
                Canvas.SetLeft(handles[i], dPoints.Points[i].X - (HandleSize - 1) / 2);
                Canvas.SetTop(handles[i], dPoints.Points[i].Y - (HandleSize - 1) / 2);
            }
        }

        /// <summary>
        /// 配置先ディスプレイの指定(複数指定可?)
        /// </summary>
        /// <param name="target"></param>
        public void AddTo(Panel target)
        {
            dPoints.Fill = new SolidColorBrush(Colors.LightGreen) { Opacity = 0.1 };

            _TargeDisplay = target;

            target.Children.Add(dPoints);
            DrawHandles(target);
        }

        public void DrawStart(Point startPoint)
        {
            // Marks the region as being created, so MoveTo stretches it rather than dragging a
            // corner.
            IsCreating = true;
            selected = true;
            dPoints.Points[0] = startPoint;
            // All four corners start at the press point, so the region stays Invalid until the
            // cursor moves.
            SetEndPoint(startPoint);
        }

        public void MoveTo(Point movePoint)
        {
            // During creation the cursor becomes the opposite corner. Otherwise the handle chosen
            // by HitTest is dragged, and a body hit (index -1) moves nothing.
            if (IsCreating)
            {
                SetEndPoint(movePoint);
            }
            else if (selected)
            {
                SetMovePoint(movePoint);
            }
            CalcInsidePoint();
        }

        private void CalcInsidePoint()
        {
            // The centre is the mean of the four display corners: (0,0), (0,10), (20,10) and
            // (20,0) give (10,5).
            cPoint = new Point();
            cPoint.X = dPoints.Points.Sum(x => x.X);
            cPoint.Y = dPoints.Points.Sum(x => x.Y);
            cPoint.X = cPoint.X / 4f;
            cPoint.Y = cPoint.Y / 4f;
        }

        public void DrawFinish()
        {
            // Clears the drag state left by HitTest before the next interaction.
            pointOffsets = new Point[] { new Point(), new Point(), new Point(), new Point() };
            grabOffset = new Point();

            for (int i = 0; i < dPoints.Points.Count; i++)
            {
                // Image points are recalculated before any reordering, so both point sets are
                // permuted together.
                iPoints.Points[i] = CoordinateManager.Coordinate.DisplayPoint2ImagePoint(dPoints.Points[i]);
            }

            if (IsCreating)
            {
                // Winding is corrected only for newly drawn regions; dragged corners keep their
                // indices and are only rotated by TreatPoints.
                TreatDirection();
            }

            TreatPoints();

            IsCreating = false;
        }

        /// <summary>
        /// Recomputes display corners from image corners and repositions the handles, for example
        /// after the view mapping changes.
        /// </summary>
        public void AdjustDisplayPoint()
        {
            for (int i = 0; i < dPoints.Points.Count; i++)
            {
                dPoints.Points[i] = CoordinateManager.Coordinate.ImagePoint2DisplayPoint(iPoints.Points[i]);
            }

            DrawHandles();
            CalcInsidePoint();
        }

        /// <summary>
        /// Pushes display edits into the image corners without reordering or redrawing.
        /// </summary>
        public void AdjustImagePoint()
        {
            for (int i = 0; i < dPoints.Points.Count; i++)
            {
                iPoints.Points[i] = CoordinateManager.Coordinate.DisplayPoint2ImagePoint(dPoints.Points[i]);
            }
        }

        /// <summary>
        /// Maps image corners using the given image size and panel rather than the shared
        /// Coordinate mapping. It draws the outline with a stronger fill and adds no handles.
        /// </summary>
        public void Display(int imageHeight, int imageWidth, Panel dispTarget)
        {
            dPoints.Fill = new SolidColorBrush(Colors.LightGreen) { Opacity = 0.5 };

            _TargeDisplay = dispTarget;
            for (int i = 0; i < dPoints.Points.Count; i++)
            {
                dPoints.Points[i] = CoordinateManager.ImagePoint2DisplayPoint(imageHeight, imageWidth, dispTarget, iPoints.Points[i]);
            }
            dispTarget.Children.Add(dPoints);
        }

        #endregion Draw

        #region Mouse event

        private void SetEndPoint(Point ep)
        {
            // Builds an axis-aligned rectangle: 1 shares the start's X, 3 shares its Y, and 2 is
            // the cursor.
            dPoints.Points[1] = new Point(dPoints.Points[0].X, ep.Y);
            dPoints.Points[3] = new Point(ep.X, dPoints.Points[0].Y);
            dPoints.Points[2] = new Point(ep.X, ep.Y);
            DrawHandles();
        }

        private void SetMovePoint(Point cp)
        {
            if (grabPointIndex >= 0)
            {
                Point adjustPt = cp;
                adjustPt.Offset(grabOffset.X, grabOffset.Y);
                dPoints.Points[grabPointIndex] = adjustPt;
            }
            DrawHandles();
        }

        /// <summary>
        /// A(0,0)系へ回転
        /// </summary>
        private void TreatDirection()
        {
            // The signs of the drag vector decide the winding. A drag from (10,10) to (50,5) gives
            // vecX 40 and vecY -5; their product is negative, so 1 and 3 swap, giving the same
            // winding as a down-right drag.
            int vecY = (int)(dPoints.Points[2].Y - dPoints.Points[0].Y);
            int vecX = (int)(dPoints.Points[2].X - dPoints.Points[0].X);

            // A zero component counts as 1, so a flat drag still gets a sign and the product is
            // never zero.
            vecX = vecX == 0 ? 1 : vecX;
            vecY = vecY == 0 ? 1 : vecY;
            if (vecY * vecX < 0)
            {
                Point dPoint1 = dPoints.Points[1];
                dPoints.Points[1] = dPoints.Points[3];
                dPoints.Points[3] = dPoint1;

                Point iPoint1 = iPoints.Points[1];
                iPoints.Points[1] = iPoints.Points[3];
                iPoints.Points[3] = iPoint1;

                // Handles swap with their corners so each one still sits on the corner of its
                // index.
                Rectangle rect = handles[1];
                handles[1] = handles[3];
                handles[3] = rect;
            }
        }

        private void TreatPoints()
        {
            PointCollection workPointsList = new PointCollection { new Point(), new Point(), new Point(), new Point() };
            PointCollection workIPointsList = new PointCollection { new Point(), new Point(), new Point(), new Point() };
            List<Rectangle> workhandles = new List<Rectangle>(new Rectangle[] { new Rectangle(), new Rectangle(), new Rectangle(), new Rectangle() });
            int offsetIndex = 0;
            // Picks a rotation from the dominant direction of edge 0 to 1: down gives 0, up gives
            // 2, right gives 1 and left gives 3.
            int offsetY = (int)(dPoints.Points[1].Y - dPoints.Points[0].Y);
            int offsetX = (int)(dPoints.Points[1].X - dPoints.Points[0].X);
            if (Math.Abs(offsetY) > Math.Abs(offsetX))
            {
                if (offsetY > 0)
                {
                    offsetIndex = 0;
                }
                else
                {
                    offsetIndex = 2;
                }
            }
            else
            {
                if (offsetX > 0)
                {
                    offsetIndex = 1;
                }
                else
                {
                    offsetIndex = 3;
                }
            }

            int nIndex = 0;
            for (int i = 0; i < dPoints.Points.Count; i++)
            {
                // Each corner moves to index (i + offsetIndex) mod 4. A drag starting top-right,
                // once TreatDirection has run, has edge 0 to 1 running left, so the offset is 3.
                // The result is 0 top-left, 1 bottom-left, 2 bottom-right and 3 top-right, the
                // order that ActualHeight and ActualWidth expect.
                nIndex = i + offsetIndex;
                if (nIndex > 3)
                {
                    nIndex -= dPoints.Points.Count;
                }
                workPointsList[nIndex] = dPoints.Points[i];
                workIPointsList[nIndex] = iPoints.Points[i];
                workhandles[nIndex] = handles[i];
            }
            // The new collections replace the old ones, keeping points, image points and handles
            // aligned.
            dPoints.Points = workPointsList;
            iPoints.Points = workIPointsList;
            handles = workhandles;
        }

        public bool HitTest(Point tPoint)
        {
            bool isHit = false;

            // Reset first, so a miss leaves no grabbed corner from an earlier hit.
            grabPointIndex = -1;
            grabOffset = new Point();

            for (int i = 0; i < pointOffsets.Length; i++)
            {
                pointOffsets[i] = new Point();
            }

            // Hit-tests the whole panel, so the topmost visual wins. Another region's polygon is a
            // miss, and its handle is a Rectangle not in this list, which gives -1, also a miss.
            // A point where no visual is hit gives no result, a miss as well.
            HitTestResult hitRes = VisualTreeHelper.HitTest(_TargeDisplay, tPoint);
            if (hitRes != null && hitRes.VisualHit.Equals(dPoints))
            {
                isHit = true;
            }
            else if (hitRes != null && hitRes.VisualHit is Rectangle)
            {
                grabPointIndex = handles.IndexOf((Rectangle)hitRes.VisualHit);
                if (grabPointIndex >= 0)
                {
                    isHit = true;
                }
                else
                {
                    isHit = false;
                }
            }

            if (isHit)
            {
                // Records each corner's offset from the hit point.
                for (int i = 0; i < dPoints.Points.Count; i++)
                {
                    pointOffsets[i].Offset(dPoints.Points[i].X - tPoint.X, dPoints.Points[i].Y - tPoint.Y);
                }
            }

            return isHit;
        }

        #endregion Mouse event
    }
}
