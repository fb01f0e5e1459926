// TEMPORARY compile scaffold; replaced by the real types.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;
namespace ImageEditorEx.ImgEditorControl
{
    public class CutAreaOkEventArgs : EventArgs { public Rect CutAreaRect; }
    public class CutAreaCancelEventArgs : EventArgs { }
    public class TuyaOkEventArgs : EventArgs { public RenderTargetBitmap MyRenderTargetBitmap; }
    public class DragChangedEventArgs : EventArgs { }
    public class DipColorEventArgs : EventArgs { public Point InnerPoint; }
    public class EditImgOkEventArgs : RoutedEventArgs
    {
        public EditImgOkEventArgs(RoutedEvent e, string imgPath, RenderTargetBitmap rtb, Bitmap preBitmap) : base(e) { ImgPath = imgPath; MyRenderTargetBitmap = rtb; PreBitmap = preBitmap; }
        public string ImgPath { get; private set; }
        public RenderTargetBitmap MyRenderTargetBitmap { get; private set; }
        public Bitmap PreBitmap { get; private set; }
    }
    public class PropertyChangedEventArgs<T> : EventArgs { public T NewValue; public T OldValue; }
    public class DragControlHelper : FrameworkElement
    {
        public static void SetIsEditable(UIElement e, bool v) { }
        public static void SetIsSelectable(UIElement e, bool v) { }
        public static void SetHasFontSize(UIElement e, bool v) { }
        public void ForceAttachParentEvents(Canvas p, TextBox t) { }
    }
    public class CutImageMask : FrameworkElement
    {
        public CutInnerOrOutter InnerOrOutter; public bool isShowCuteMark;
        public event CutAreaOkEventHandler CutAreaOk; public event CutAreaCancelEventHandler CutAreaCancel;
    }
    public class DrawingHelper : FrameworkElement
    {
        public static SolidColorBrush Pcolor;
        public void SetCursorShape(bool b) { }
        public event TuyaOkEventHandler TuyaOk; public event DipColorEventHandler DipColor;
    }
    public class ColorPicker : Control { public event EventHandler<PropertyChangedEventArgs<Color>> SelectedColorChanged; }
    public static class ConvertImage
    {
        public static ImageSource BitmapToBitmapImage(Bitmap b) { throw new NotImplementedException(); }
        public static BitmapImage FileToBitmapImage(string p) { throw new NotImplementedException(); }
        public static Bitmap loadCloneBitmap(string p) { throw new NotImplementedException(); }
        public static ImageSource BitmapPNGToBitmapImage(Bitmap b) { throw new NotImplementedException(); }
        public static ImageSource BitmapJPGToBitmapImage(Bitmap b) { throw new NotImplementedException(); }
        public static Bitmap KiCut(Bitmap b, int x, int y, int w, int h) { throw new NotImplementedException(); }
        public static Bitmap KiCut(Bitmap b, int w, int h) { throw new NotImplementedException(); }
        public static Bitmap KiCutX(Bitmap b, int cw, int ch, int dx, int dy, int sx, int sy, int w, int h) { throw new NotImplementedException(); }
        public static Bitmap HeapBitMap(Bitmap[] l) { throw new NotImplementedException(); }
    }
}
