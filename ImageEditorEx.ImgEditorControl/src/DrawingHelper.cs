/*
 * A transparent drawing overlay that records freehand strokes in its own coordinates and paints
 * them live. A left drag adds a stroke of points. Ctrl or Alt plus a click raises DipColor with
 * the clicked point instead. A right click ends the current stroke and raises TuyaOk with all
 * strokes rendered to a transparent bitmap. The static Pcolor brush is read when each stroke
 * starts, and while the hint is enabled, a help banner and a dot in that color follow the pointer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageEditorEx.ImgEditorControl
{
    /// <summary>
    /// 涂鸦层：盖在画布上，左键按住画线，Ctrl（或Alt）+单击用滴管取色，右键结束并交出线条图层
    /// </summary>
    public class DrawingHelper : FrameworkElement
    {
        /// <summary>
        /// 画笔颜色，滴管取色后由编辑器改写
        /// </summary>
        public static Brush Pcolor = new SolidColorBrush(Colors.Red);
        public event TuyaOkEventHandler TuyaOk;
        public event DipColorEventHandler DipColor;

        private class TuyaLine
        {
            /// <summary>
            /// Each stroke keeps the brush and width it started with, so later color or zoom
            /// changes do not restyle it.
            /// </summary>
            public Brush LineBrush;
            public double Thickness;
            public List<Point> Points = new List<Point>();
        }

        private List<TuyaLine> lines = new List<TuyaLine>();
        private TuyaLine currentLine;
        private bool showCursorShape = true;
        /// <summary>
        /// NaN marks the pointer as outside the overlay, which hides the cursor dot.
        /// </summary>
        private Point mousePos = new Point(double.NaN, double.NaN);

        public DrawingHelper()
        {
            this.Cursor = Cursors.Pen;
        }

        /// <summary>
        /// 显示或隐藏跟随鼠标的画笔色点与提示；取色渲染画布前先隐藏，免得混进取到的颜色
        /// </summary>
        public void SetCursorShape(bool _show)
        {
            showCursorShape = _show;
            InvalidateVisual();
            // UpdateLayout runs any pending layout before the caller continues.
            UpdateLayout();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            Point p = e.GetPosition(this);
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) || Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                if (DipColor != null)
                {
                    DipColor(this, new DipColorEventArgs(p));
                }
                return;
            }
            currentLine = new TuyaLine();
            // The stroke keeps a reference to the brush object itself; assigning a different brush
            // to Pcolor later leaves this stroke unchanged.
            currentLine.LineBrush = Pcolor;
            // 线宽按显示缩放换算，屏幕上约4像素
            currentLine.Thickness = 4 / DragControlHelper.ViewScale(this);
            currentLine.Points.Add(p);
            // The stroke is added at press time so it draws at once. Capture keeps points coming
            // when the pointer leaves the overlay.
            lines.Add(currentLine);
            CaptureMouse();
            InvalidateVisual();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            e.Handled = true;
            mousePos = e.GetPosition(this);
            if (currentLine != null)
            {
                // Moves always update the cursor dot, but points are added only while a stroke is
                // active.
                currentLine.Points.Add(mousePos);
            }
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            currentLine = null;
            ReleaseMouseCapture();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            mousePos = new Point(double.NaN, double.NaN);
            InvalidateVisual();
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            currentLine = null;
            ReleaseMouseCapture();
            if (TuyaOk != null)
            {
                TuyaOk(this, new TuyaOkEventArgs(RenderLines()));
            }
        }

        /// <summary>
        /// 只把线条渲染成与本层同大（即底图像素大小）的透明图层；没有线条时返回null
        /// </summary>
        private RenderTargetBitmap RenderLines()
        {
            // Sizes are rounded to whole pixels: 800.4 x 600.6 gives an 800 x 601 bitmap.
            int w = (int)Math.Round(ActualWidth);
            int h = (int)Math.Round(ActualHeight);
            if (lines.Count == 0 || w < 1 || h < 1)
            {
                return null;
            }
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                DrawLines(dc);
            }
            // At 96 dpi one unit is one pixel. Pbgra32 starts fully transparent, so only the
            // strokes show.
            RenderTargetBitmap rtb = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            return rtb;
        }

        private void DrawLines(DrawingContext dc)
        {
            foreach (TuyaLine line in lines)
            {
                // A press with no movement leaves one point, which is drawn as a dot whose
                // diameter is the stroke width.
                if (line.Points.Count == 1)
                {
                    dc.DrawEllipse(line.LineBrush, null, line.Points[0], line.Thickness / 2, line.Thickness / 2);
                    continue;
                }
                StreamGeometry geo = new StreamGeometry();
                using (StreamGeometryContext ctx = geo.Open())
                {
                    // The figure is open and unfilled; the rest of the points form one polyline,
                    // stroked with round caps and joins.
                    ctx.BeginFigure(line.Points[0], false, false);
                    ctx.PolyLineTo(line.Points.GetRange(1, line.Points.Count - 1), true, true);
                }
                Pen pen = new Pen(line.LineBrush, line.Thickness);
                pen.StartLineCap = PenLineCap.Round;
                pen.EndLineCap = PenLineCap.Round;
                pen.LineJoin = PenLineJoin.Round;
                dc.DrawGeometry(null, pen, geo);
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // 透明底使整层都能接收鼠标
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            // Strokes are drawn beneath the hint and cursor dot; RenderLines draws only the
            // strokes.
            DrawLines(dc);
            if (!showCursorShape)
            {
                return;
            }
            double scale = DragControlHelper.ViewScale(this);
            FormattedText ft = new FormattedText("涂鸦：左键画线，Ctrl+单击取色，右键完成", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface("Microsoft YaHei"), 12 / scale, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // The banner is the text size plus 4 units of padding on each side, all divided by the
            // view scale so it stays the same size on screen.
            dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x90, 0, 0, 0)), null, new Rect(0, 0, ft.Width + 8 / scale, ft.Height + 8 / scale));
            dc.DrawText(ft, new Point(4 / scale, 4 / scale));
            if (!double.IsNaN(mousePos.X))
            {
                dc.DrawEllipse(Pcolor, new Pen(Brushes.White, 1 / scale), mousePos, 4 / scale, 4 / scale);
            }
        }
    }
}
