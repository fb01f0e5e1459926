/*
 * A full-size overlay that dims its area and lets the user drag out a rectangle, move it by
 * dragging inside it, confirm it with a double-click inside it, or cancel with a right click.
 * Setting isShowCuteMark shows or hides the overlay and always clears the selection and the drag
 * state. Confirming or cancelling hides the overlay before CutAreaOk or CutAreaCancel is raised.
 * In Inner mode, points and moves are clamped to the mask's size; in Outter mode the selection may
 * extend beyond it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ImageEditorEx.ImgEditorControl
{
    /// <summary>
    /// 裁切遮罩：显示时盖住自身区域，鼠标拖出选区（拖选区内部可移动它），双击选区确认，右键取消。
    /// 内裁的选区限制在遮罩（即图片）以内；外裁的选区可超出图片，超出部分成为白边。
    /// </summary>
    public class CutImageMask : FrameworkElement
    {
        public CutInnerOrOutter InnerOrOutter { get; set; }
        public event CutAreaOkEventHandler CutAreaOk;
        public event CutAreaCancelEventHandler CutAreaCancel;

        private bool _isShowCuteMark;
        private Rect selRect = Rect.Empty;
        // 0 无拖动，1 拖出新选区，2 移动选区
        private int dragMode;
        /// <summary>
        /// Both are recorded at mouse-down, and every move rebuilds selRect from them rather than
        /// from the previous move.
        /// </summary>
        private Point dragStart;
        private Rect dragStartRect;

        public CutImageMask()
        {
            // Z-index 1001 sits above DragControlHelper's 1000, so the mask gets clicks before the
            // selection frame.
            Panel.SetZIndex(this, 1001);
            this.Visibility = Visibility.Collapsed;
            this.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// 显示遮罩开始选择；确认或取消后自动隐藏
        /// </summary>
        public bool isShowCuteMark
        {
            get { return _isShowCuteMark; }
            set
            {
                _isShowCuteMark = value;
                selRect = Rect.Empty;
                dragMode = 0;
                this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                InvalidateVisual();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            Point p = e.GetPosition(this);
            if (!selRect.IsEmpty && selRect.Contains(p))
            {
                // Confirming needs a double-click inside a selection of at least 2x2 units. A
                // double-click on a smaller box starts a move instead.
                if (e.ClickCount >= 2 && selRect.Width >= 2 && selRect.Height >= 2)
                {
                    // Copy the rectangle first, because the isShowCuteMark setter resets selRect
                    // to Empty.
                    Rect r = selRect;
                    isShowCuteMark = false;
                    if (CutAreaOk != null)
                    {
                        CutAreaOk(this, new CutAreaOkEventArgs(r));
                    }
                    return;
                }
                dragMode = 2;
            }
            else
            {
                dragMode = 1;
                // A press outside the selection starts a new zero-size rectangle at the clamped
                // press point.
                p = Limit(p);
                selRect = new Rect(p, p);
            }
            dragStart = p;
            dragStartRect = selRect;
            // Mouse capture keeps move and button-up events coming here when the pointer leaves
            // the mask.
            CaptureMouse();
            InvalidateVisual();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragMode == 0)
            {
                return;
            }
            e.Handled = true;
            Point p = e.GetPosition(this);
            if (dragMode == 1)
            {
                // Rect(Point, Point) normalizes its corners, so dragging up or left still gives a
                // positive width and height.
                selRect = new Rect(dragStart, Limit(p));
            }
            else
            {
                Vector d = p - dragStart;
                if (InnerOrOutter == CutInnerOrOutter.Inner)
                {
                    // Clamps the offset so the moved rectangle stays inside the mask. Example:
                    // with X=10 and Right=90 on a 100-wide mask, d.X can only range from -10 to
                    // 10.
                    d.X = Math.Max(-dragStartRect.X, Math.Min(d.X, ActualWidth - dragStartRect.Right));
                    d.Y = Math.Max(-dragStartRect.Y, Math.Min(d.Y, ActualHeight - dragStartRect.Bottom));
                }
                selRect = Rect.Offset(dragStartRect, d);
            }
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Releasing the button ends the drag but keeps the selection.
            dragMode = 0;
            ReleaseMouseCapture();
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            ReleaseMouseCapture();
            isShowCuteMark = false;
            if (CutAreaCancel != null)
            {
                CutAreaCancel(this, new CutAreaCancelEventArgs());
            }
        }

        /// <summary>
        /// 内裁时把点限制在遮罩范围内
        /// </summary>
        private Point Limit(Point _p)
        {
            if (InnerOrOutter != CutInnerOrOutter.Inner)
            {
                return _p;
            }
            return new Point(Math.Max(0, Math.Min(_p.X, ActualWidth)), Math.Max(0, Math.Min(_p.Y, ActualHeight)));
        }

        protected override void OnRender(DrawingContext dc)
        {
            double scale = DragControlHelper.ViewScale(this);
            Rect all = new Rect(0, 0, ActualWidth, ActualHeight);
            Brush dim = new SolidColorBrush(Color.FromArgb(0x90, 0, 0, 0));
            if (selRect.IsEmpty)
            {
                dc.DrawRectangle(dim, null, all);
            }
            else
            {
                // The union with the whole area keeps the dimming around a selection that extends
                // past the mask in Outter mode. Excluding selRect leaves the selection itself
                // undimmed.
                Rect outer = Rect.Union(all, selRect);
                dc.DrawGeometry(dim, null, new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(outer), new RectangleGeometry(selRect)));
                // Widths and sizes divided by the view scale stay the same on screen when the
                // canvas is zoomed.
                Pen pen = new Pen(Brushes.White, 1.5 / scale);
                pen.DashStyle = DashStyles.Dash;
                dc.DrawRectangle(Brushes.Transparent, pen, selRect);
            }
            string tip = (InnerOrOutter == CutInnerOrOutter.Inner)
                ? "内裁：拖出要保留的区域，双击区域确认，右键取消"
                : "外裁：拖出新画布的区域（可超出图片），双击区域确认，右键取消";
            if (!selRect.IsEmpty && InnerOrOutter == CutInnerOrOutter.Inner)
            {
                // 内裁遮罩与底图同大，选区单位即像素
                tip += string.Format("  {0:F0} x {1:F0}", selRect.Width, selRect.Height);
            }
            FormattedText ft = new FormattedText(tip, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface("Microsoft YaHei"), 12 / scale, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(ft, new Point(4 / scale, 4 / scale));
        }
    }
}
