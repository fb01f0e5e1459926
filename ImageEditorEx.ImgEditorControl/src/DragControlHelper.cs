/*
 * A selection frame that sits on a Canvas and drives selecting, moving and corner-resizing of that
 * canvas's children through the canvas's mouse events. Three attached properties mark elements:
 * IsSelectable lets a click select them, IsEditable lets them be moved and resized, and
 * HasFontSize makes a resize change the font size instead of Width and Height. A press picks the
 * child that was hit. StartDrag captures the mouse and records the start rectangle, each move sets
 * Canvas.Left/Top and the size from that start, and release ends the drag. LayoutUpdated redraws
 * the frame when the target or the zoom changes, and deselects the target once it leaves the
 * canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ImageEditorEx.ImgEditorControl
{
    /// <summary>
    /// 画布上的选择框：单击可选的元素即选中并可拖动，拖边框移动，拖四角等比缩放；
    /// 有字号的元素（文字）缩放时改变字号。鼠标离开画布时选择框隐藏，保存与取色的渲染里不会带上它。
    /// </summary>
    public class DragControlHelper : FrameworkElement
    {
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.RegisterAttached("IsEditable", typeof(bool), typeof(DragControlHelper), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSelectableProperty =
            DependencyProperty.RegisterAttached("IsSelectable", typeof(bool), typeof(DragControlHelper), new PropertyMetadata(false));
        public static readonly DependencyProperty HasFontSizeProperty =
            DependencyProperty.RegisterAttached("HasFontSize", typeof(bool), typeof(DragControlHelper), new PropertyMetadata(false));

        public static bool GetIsEditable(UIElement _element) { return (bool)_element.GetValue(IsEditableProperty); }
        public static void SetIsEditable(UIElement _element, bool _value) { _element.SetValue(IsEditableProperty, _value); }
        public static bool GetIsSelectable(UIElement _element) { return (bool)_element.GetValue(IsSelectableProperty); }
        public static void SetIsSelectable(UIElement _element, bool _value) { _element.SetValue(IsSelectableProperty, _value); }
        public static bool GetHasFontSize(UIElement _element) { return (bool)_element.GetValue(HasFontSizeProperty); }
        public static void SetHasFontSize(UIElement _element, bool _value) { _element.SetValue(HasFontSizeProperty, _value); }

        /// <summary>
        /// This is the canvas whose mouse events are subscribed. Only AttachParent changes it, and
        /// it unsubscribes the old canvas first.
        /// </summary>
        private Canvas parentCanvas;
        private FrameworkElement target;
        /// <summary>
        /// lastRect and lastScale record what OnRender last drew, so LayoutUpdated can tell when a
        /// redraw is needed.
        /// </summary>
        private Rect lastRect = Rect.Empty;
        private double lastScale;
        // 拖动状态：sx、sy 为拖动的角（-1 左/上，1 右/下），都为0时是移动
        private bool dragging;
        private int sx, sy;
        private Point dragStart;
        private Rect startRect;
        private double startFontSize;

        public DragControlHelper()
        {
            // 选择框画在插入的元素之上
            Panel.SetZIndex(this, 1000);
            this.LayoutUpdated += new EventHandler(DragControlHelper_LayoutUpdated);
        }

        /// <summary>
        /// 挂上父画布的鼠标事件，并把选择框放到刚加入的文本框上
        /// </summary>
        public void ForceAttachParentEvents(Canvas _parent, TextBox _target)
        {
            // The parent must be hooked first. AttachParent calls DetachTarget when the canvas
            // changes, which would clear a target set before it.
            AttachParent(_parent);
            AttachTarget(_target);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // A parent that is not a Canvas gives null. That unhooks the old canvas and hides the
            // frame.
            AttachParent(VisualTreeHelper.GetParent(this) as Canvas);
        }

        private void AttachParent(Canvas _parent)
        {
            // Attaching the same canvas again returns early, so handlers are never subscribed
            // twice.
            if (parentCanvas == _parent)
            {
                return;
            }
            if (parentCanvas != null)
            {
                parentCanvas.MouseLeftButtonDown -= new MouseButtonEventHandler(Parent_MouseLeftButtonDown);
                parentCanvas.MouseMove -= new MouseEventHandler(Parent_MouseMove);
                parentCanvas.MouseLeftButtonUp -= new MouseButtonEventHandler(Parent_MouseLeftButtonUp);
                parentCanvas.MouseLeave -= new MouseEventHandler(Parent_MouseLeave);
            }
            DetachTarget();
            parentCanvas = _parent;
            if (parentCanvas != null)
            {
                parentCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(Parent_MouseLeftButtonDown);
                parentCanvas.MouseMove += new MouseEventHandler(Parent_MouseMove);
                parentCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(Parent_MouseLeftButtonUp);
                parentCanvas.MouseLeave += new MouseEventHandler(Parent_MouseLeave);
            }
        }

        private void AttachTarget(FrameworkElement _target)
        {
            target = _target;
            lastRect = Rect.Empty;
            this.Visibility = Visibility.Visible;
            InvalidateVisual();
        }

        private void DetachTarget()
        {
            target = null;
            if (dragging && parentCanvas != null)
            {
                parentCanvas.ReleaseMouseCapture();
            }
            dragging = false;
            this.Visibility = Visibility.Collapsed;
        }

        private void Parent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 找到被点的画布直接子元素
            DependencyObject hit = e.OriginalSource as DependencyObject;
            // Walks up to the canvas's direct child. Nodes that are not Visuals have no visual
            // parent, so their logical parent is used instead. If the walk passes the root, hit
            // becomes null and the final else clears the selection.
            while (hit != null && !(hit is Visual && VisualTreeHelper.GetParent(hit) == parentCanvas))
            {
                hit = (hit is Visual) ? VisualTreeHelper.GetParent(hit) : LogicalTreeHelper.GetParent(hit);
            }
            Point p = e.GetPosition(parentCanvas);
            // A hit on the helper itself means the transparent band around the target was pressed.
            // Near a corner it starts a resize; elsewhere it starts a move.
            if (hit == this && target != null)
            {
                StartDrag(p, HitCorner(p));
                e.Handled = true;
            }
            else if (hit is TextBox)
            {
                // 文本框普通点击只编辑文字，Ctrl/Alt点击时已由ForceAttachParentEvents选中；
                // 这里吃掉这次按下，免得外层把它当作拖动整张图
                if (hit != target)
                {
                    DetachTarget();
                }
                e.Handled = true;
            }
            else if (hit is FrameworkElement && GetIsSelectable((UIElement)hit))
            {
                AttachTarget((FrameworkElement)hit);
                StartDrag(p, new int[] { 0, 0 });
                e.Handled = true;
            }
            else
            {
                // A press on empty canvas or on an unmarked child clears the selection and leaves
                // the event unhandled.
                DetachTarget();
            }
        }

        private void StartDrag(Point _p, int[] _corner)
        {
            // Nothing starts for a target that is not editable, or when capture fails. The target
            // stays selected either way.
            if (!GetIsEditable(target) || !parentCanvas.CaptureMouse())
            {
                return;
            }
            dragging = true;
            sx = _corner[0];
            sy = _corner[1];
            dragStart = _p;
            startRect = TargetRect();
            // A rectangle under 1 unit wide or high is forced into a move, so the resize math
            // never divides by a near-zero size.
            if (startRect.Width < 1 || startRect.Height < 1)
            {
                sx = 0;
                sy = 0;
            }
            // This is read for every target, but it is only used when HasFontSize is set.
            startFontSize = (double)target.GetValue(TextElement.FontSizeProperty);
        }

        private void Parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (!dragging || target == null)
            {
                return;
            }
            Vector d = e.GetPosition(parentCanvas) - dragStart;
            if (sx == 0 && sy == 0)
            {
                Canvas.SetLeft(target, startRect.X + d.X);
                Canvas.SetTop(target, startRect.Y + d.Y);
                return;
            }
            // 四角等比缩放，对角保持不动
            double scale = Math.Max((startRect.Width + sx * d.X) / startRect.Width, 8 / Math.Min(startRect.Width, startRect.Height));
            double newW = startRect.Width * scale;
            double newH = startRect.Height * scale;
            // Targets marked HasFontSize scale their font size, floored at 1, instead of Width and
            // Height.
            if (GetHasFontSize(target))
            {
                target.SetValue(TextElement.FontSizeProperty, Math.Max(1.0, startFontSize * scale));
            }
            else
            {
                target.Width = newW;
                target.Height = newH;
            }
            // For a left or top corner, the origin shifts so the right or bottom edge stays fixed;
            // otherwise the origin stays where it was.
            Canvas.SetLeft(target, (sx < 0) ? startRect.Right - newW : startRect.X);
            Canvas.SetTop(target, (sy < 0) ? startRect.Bottom - newH : startRect.Y);
        }

        private void Parent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dragging)
            {
                dragging = false;
                parentCanvas.ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        private void Parent_MouseLeave(object sender, MouseEventArgs e)
        {
            // A drag in progress keeps its target when the pointer leaves the canvas; otherwise
            // the frame is cleared.
            if (!dragging)
            {
                DetachTarget();
            }
        }

        private void DragControlHelper_LayoutUpdated(object sender, EventArgs e)
        {
            if (target == null)
            {
                return;
            }
            // 元素被撤销、清除等移出画布时取消选择；位置大小或缩放变了就重画
            if (VisualTreeHelper.GetParent(target) != parentCanvas)
            {
                DetachTarget();
            }
            else if (TargetRect() != lastRect || ViewScale(this) != lastScale)
            {
                InvalidateVisual();
            }
        }

        private Rect TargetRect()
        {
            double left = Canvas.GetLeft(target);
            double top = Canvas.GetTop(target);
            // Canvas.Left and Canvas.Top are NaN until they are set, and the canvas places such an
            // element at 0, so NaN is read as 0.
            return new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top, target.ActualWidth, target.ActualHeight);
        }

        private int[] HitCorner(Point _p)
        {
            Rect r = TargetRect();
            double hs = 8 / ViewScale(this);
            for (int i = 0; i < 4; i++)
            {
                // i walks the corners in the order top-left, top-right, bottom-left, bottom-right.
                // Even i means the left edge and i below 2 means the top edge, which also gives
                // the signs returned.
                Point c = new Point((i % 2 == 0) ? r.Left : r.Right, (i < 2) ? r.Top : r.Bottom);
                if (Math.Abs(_p.X - c.X) <= hs && Math.Abs(_p.Y - c.Y) <= hs)
                {
                    return new int[] { (i % 2 == 0) ? -1 : 1, (i < 2) ? -1 : 1 };
                }
            }
            return new int[] { 0, 0 };
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (target == null)
            {
                return;
            }
            // 选择框直接画在画布坐标里（本元素在画布左上角），线宽按显示缩放换算成屏幕上固定的粗细
            lastRect = TargetRect();
            lastScale = ViewScale(this);
            double hs = 8 / ViewScale(this);
            // A transparent stroke hs wide still takes hits. It forms a grab band around the
            // target, and clicks in it hit the helper itself.
            dc.DrawRectangle(null, new Pen(Brushes.Transparent, hs), lastRect);
            Pen dash = new Pen(Brushes.DodgerBlue, 1.5 / lastScale);
            dash.DashStyle = DashStyles.Dash;
            dc.DrawRectangle(null, dash, lastRect);
            // Corner handles appear only for editable targets, which matches StartDrag refusing
            // all others.
            if (GetIsEditable(target))
            {
                Pen hp = new Pen(Brushes.DodgerBlue, 1 / lastScale);
                foreach (Point c in new Point[] { lastRect.TopLeft, lastRect.TopRight, lastRect.BottomLeft, lastRect.BottomRight })
                {
                    dc.DrawRectangle(Brushes.White, hp, new Rect(c.X - hs / 2, c.Y - hs / 2, hs, hs));
                }
            }
        }

        /// <summary>
        /// 元素坐标到屏幕的缩放比例（画布放在Viewbox里按比例显示）
        /// </summary>
        internal static double ViewScale(Visual _v)
        {
            DependencyObject top = _v;
            while (VisualTreeHelper.GetParent(top) != null)
            {
                top = VisualTreeHelper.GetParent(top);
            }
            // A detached element, or a root that is not a Visual, gets a scale of 1.
            if (top == _v || !(top is Visual))
            {
                return 1;
            }
            GeneralTransform t = _v.TransformToAncestor((Visual)top);
            // The scale is the length of a transformed unit vector. A canvas shown at half size in
            // a Viewbox gives 0.5, so 8 / 0.5 = 16 canvas units look like 8 screen pixels.
            // Near-zero lengths fall back to 1 so callers never divide by zero.
            double len = (t.Transform(new Point(1, 0)) - t.Transform(new Point(0, 0))).Length;
            return (len > 0.0001) ? len : 1;
        }
    }
}
