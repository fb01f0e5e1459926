/*
 * Shows a tip popup under a given element and fills it with text lines and elements. A single
 * popup is built on the first call and kept in static fields, along with its bordered panel and
 * pointing arrow. Every later call reuses it: it points the popup at the new target, clears and
 * refills the panel, then reopens it. The extension method returns early on a null element and
 * otherwise forwards to Show. The popup closes when the mouse leaves it or, because StaysOpen is
 * false, on a click outside it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows;
using System.Windows.Shapes;

namespace DownImg
{
    static class Extensions
    {
        /// <summary>
        /// 功能说明：显示一个提示弹窗
        /// </summary>
        /// <param name="_ui"></param>
        /// <param name="_objs">在弹窗里显示什么内容</param>
        public static void ShowTipPopup(this FrameworkElement _ui, params object[] _objs)
        {
            // Returns early on a null target; Show would throw when it reads the target's Width.
            if (_ui == null) return;
            TipPopup.Show(_ui, _objs);
        }

    }

    class TipPopup
    {
        /// <summary>
        /// Null until the first Show, which creates the popup, panel and arrow in one block, so stp
        /// and myPath are set whenever mypupop is.
        /// </summary>
        static Popup mypupop;
        static StackPanel stp;
        static Path myPath;

        /// <summary>
        /// Private so the type is used only through its static members.
        /// </summary>
        private TipPopup()
        {

        }
        /// <summary>
        /// 功能说明：显示一个提示弹窗
        /// </summary>
        /// <param name="_ui"></param>
        /// <param name="_objs"></param>
        public static void Show(FrameworkElement _ui, params object[] _objs)
        {
            #region 初始化目标弹窗（如果尚未初始化过）
            if (mypupop == null)
            {
                mypupop = new Popup();

                Grid g1 = new Grid();
                mypupop.Child = g1;

                #region 定义弹窗的边框内容
                Border b1 = new Border();
                // The 9-pixel top margin leaves room for the 10-pixel-high arrow, so the arrow's
                // base overlaps the border's top edge by one pixel.
                b1.Margin = new Thickness(0, 9, 0, 0);
                b1.BorderThickness = new Thickness(1);
                b1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 152, 156, 72));
                b1.CornerRadius = new CornerRadius(5);
                b1.Background = new SolidColorBrush(Color.FromArgb(255, 229, 237, 186));
                b1.Padding = new Thickness(15, 10, 15, 20);
                g1.Children.Add(b1);

                stp = new StackPanel();
                stp.Orientation = Orientation.Vertical;
                b1.Child = stp;
                #endregion

                #region 定义弹窗指向箭头
                // Triangle with its tip at (30,0) and its base from (20,10) to (40,10). The base
                // segment is not stroked, so the arrow's fill merges into the border below it.
                PathFigure myPathFigure = new PathFigure();
                myPathFigure.IsClosed = true;
                myPathFigure.StartPoint = new Point(20, 10);
                PathSegmentCollection mypathSegmentCollection = new PathSegmentCollection();
                mypathSegmentCollection.Add(new LineSegment(new Point(30, 0), true));
                mypathSegmentCollection.Add(new LineSegment(new Point(40, 10), true));
                mypathSegmentCollection.Add(new LineSegment(new Point(20, 10), false));
                myPathFigure.Segments = mypathSegmentCollection;

                PathFigureCollection myPathFigureCollection = new PathFigureCollection();
                myPathFigureCollection.Add(myPathFigure);
                PathGeometry myPathGeometry = new PathGeometry();
                myPathGeometry.Figures = myPathFigureCollection;

                myPath = new Path();
                myPath.Stroke = new SolidColorBrush(Color.FromArgb(255, 152, 156, 72));
                myPath.StrokeThickness = 1;
                myPath.Fill = new SolidColorBrush(Color.FromArgb(255, 229, 237, 186));
                myPath.Data = myPathGeometry;
                myPath.VerticalAlignment = VerticalAlignment.Top;
                myPath.HorizontalAlignment = HorizontalAlignment.Left;
                g1.Children.Add(myPath);
                #endregion

                mypupop.Placement = PlacementMode.Bottom;
                mypupop.PopupAnimation = PopupAnimation.Fade;
                mypupop.StaysOpen = false;
                // Transparency lets the area around the arrow and the rounded corners show
                // through, and the Fade animation needs it.
                mypupop.AllowsTransparency = true;

                #region 订阅离开鼠标的事件
                // Attached only once, inside the initialization block, so handlers do not pile up
                // across calls.
                mypupop.MouseLeave += (s, e) =>
                {
                    Popup _pupup = (Popup)s;
                    _pupup.IsOpen = false;
                };
                #endregion
            }
            #endregion

            mypupop.PlacementTarget = _ui;
            // The popup is reused, so the previous call's content is removed first.
            stp.Children.Clear();
            foreach (object _ob in _objs)
            {
                #region 显示字符串类型
                if (_ob is string)
                {
                    // Each newline-separated line becomes its own Label.
                    string[] _strlray = ((string)_ob).Split('\n');

                    foreach (string _st in _strlray)
                    {
                        Label _label = new Label();
                        // A Label reads a single underscore as an access-key marker and hides it,
                        // so doubling keeps "a_b" displayed as "a_b".
                        _label.Content = _st.Replace("_", "__");
                        stp.Children.Add(_label);

                    }
                }
                #endregion

                // Elements are added as they are, and objects that are neither strings nor
                // elements are ignored.
                if (_ob is FrameworkElement)
                {
                    stp.Children.Add((FrameworkElement)_ob);
                }

            }
            // For targets wider than 300 the arrow moves right by a quarter of the width, so a
            // width of 400 gives a margin of 100. An unset Width is NaN, which fails the
            // comparison and leaves the arrow at the left.
            myPath.Margin = new Thickness(_ui.Width > 300 ? (int)_ui.Width / 4 : 0, 0, 0, 0);

            // Closing and then reopening forces an already-open popup to reposition under the new
            // target and fade in again.
            mypupop.IsOpen = false;
            mypupop.IsOpen = true;

        }
    }
}
