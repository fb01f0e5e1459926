/*
 * Event argument types that carry data out of the editor's overlays: the confirmed crop rectangle,
 * the rendered stroke layer, the eyedropper point, a generic old/new value pair, and a routed save
 * event holding the image path, the rendered canvas and the original bitmap.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;

namespace ImageEditorEx.ImgEditorControl
{
    /// <summary>
    /// 裁切区域确定：选区在遮罩自身坐标中的矩形
    /// </summary>
    public class CutAreaOkEventArgs : EventArgs
    {
        /// <summary>
        /// Like every property in these types, it is set only by the constructor.
        /// </summary>
        public Rect CutAreaRect { get; private set; }
        public CutAreaOkEventArgs(Rect _cutAreaRect)
        {
            CutAreaRect = _cutAreaRect;
        }
    }

    public class CutAreaCancelEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 涂鸦结束：涂鸦线条渲染成的图层，没有线条时为null
    /// </summary>
    public class TuyaOkEventArgs : EventArgs
    {
        /// <summary>
        /// Null when no strokes were drawn or the overlay had no size.
        /// </summary>
        public RenderTargetBitmap MyRenderTargetBitmap { get; private set; }
        public TuyaOkEventArgs(RenderTargetBitmap _rtb)
        {
            MyRenderTargetBitmap = _rtb;
        }
    }

    public class DragChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 滴管取色：点击点在涂鸦层（即画布）坐标中的位置
    /// </summary>
    public class DipColorEventArgs : EventArgs
    {
        public Point InnerPoint { get; private set; }
        public DipColorEventArgs(Point _innerPoint)
        {
            InnerPoint = _innerPoint;
        }
    }

    /// <summary>
    /// 保存：图片路径、画布渲染结果与底图，交给宿主程序保存
    /// </summary>
    public class EditImgOkEventArgs : RoutedEventArgs
    {
        public string ImgPath { get; private set; }
        public RenderTargetBitmap MyRenderTargetBitmap { get; private set; }
        public Bitmap PreBitmap { get; private set; }
        public EditImgOkEventArgs(RoutedEvent _routedEvent, string _imgPath, RenderTargetBitmap _rtb, Bitmap _preBitmap)
            : base(_routedEvent)
        {
            ImgPath = _imgPath;
            MyRenderTargetBitmap = _rtb;
            PreBitmap = _preBitmap;
        }

        /// <summary>
        /// Calls a handler of type EditImgOkEventHandler directly; any other delegate type goes to
        /// the base implementation.
        /// </summary>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            EditImgOkEventHandler handler = genericHandler as EditImgOkEventHandler;
            if (handler != null)
            {
                handler(genericTarget, this);
            }
            else
            {
                base.InvokeEventHandler(genericHandler, genericTarget);
            }
        }
    }

    /// <summary>
    /// ColorPicker raises this with the previous and the newly picked color. OldValue can equal
    /// NewValue when the same swatch is picked twice.
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
        public PropertyChangedEventArgs(T _oldValue, T _newValue)
        {
            OldValue = _oldValue;
            NewValue = _newValue;
        }
    }
}
