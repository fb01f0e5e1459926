/*
 * Converts between GDI+ bitmaps and frozen WPF BitmapImages, and builds new 32-bit ARGB bitmaps at
 * 96 dpi for cropping, scaling, copying and layer stacking. Encoding goes through a memory stream:
 * BitmapToStream saves and rewinds it, and StreamToBitmapImage decodes it fully and disposes it.
 * File loads read all bytes first, so the file is not held open. The file loaders and
 * TryToBitmapImage return null on any failure instead of throwing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace ImageEditorEx.ImgEditorControl
{
    /// <summary>
    /// 编辑器用的图片转换与裁切
    /// </summary>
    internal static class ConvertImage
    {
        /// <summary>
        /// 底图转为显示用图片；分辨率定为96dpi，使画布单位等于位图像素
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(Bitmap _bitmap)
        {
            // This changes the caller's bitmap in place, so its resolution stays 96 dpi after this
            // call.
            if (_bitmap.HorizontalResolution != 96 || _bitmap.VerticalResolution != 96)
            {
                _bitmap.SetResolution(96, 96);
            }
            return StreamToBitmapImage(BitmapToStream(_bitmap, ImageFormat.Png));
        }

        public static BitmapImage BitmapPNGToBitmapImage(Bitmap _bitmap)
        {
            return TryToBitmapImage(_bitmap, ImageFormat.Png);
        }

        public static BitmapImage BitmapJPGToBitmapImage(Bitmap _bitmap)
        {
            return TryToBitmapImage(_bitmap, ImageFormat.Jpeg);
        }

        /// <summary>
        /// Any encode or decode exception becomes a null result, so callers must check for null.
        /// </summary>
        private static BitmapImage TryToBitmapImage(Bitmap _bitmap, ImageFormat _format)
        {
            try
            {
                return StreamToBitmapImage(BitmapToStream(_bitmap, _format));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 读文件到内存后再解码，不锁定文件
        /// </summary>
        public static BitmapImage FileToBitmapImage(string _path)
        {
            try
            {
                return StreamToBitmapImage(new MemoryStream(File.ReadAllBytes(_path)));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 载入文件的一份独立拷贝，不锁定文件
        /// </summary>
        public static Bitmap loadCloneBitmap(string _path)
        {
            try
            {
                // A Bitmap built from a stream needs that stream for its whole lifetime. So the
                // pixels are redrawn into a new canvas that outlives both using blocks.
                // Transparent areas end up over white, because KiCutX clears to white.
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(_path)))
                using (Bitmap src = new Bitmap(ms))
                {
                    return KiCutX(src, src.Width, src.Height, 0, 0, 0, 0, src.Width, src.Height);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 裁切：取出 (x, y, w, h) 区域，超出原图的部分去掉
        /// </summary>
        public static Bitmap KiCut(Bitmap _bitmap, int _x, int _y, int _w, int _h)
        {
            if (_bitmap == null)
            {
                return null;
            }
            // Example: on a 100x80 image, (-10, 20, 50, 100) intersects to (0, 20, 40, 60). The
            // result is 40x60, copied from source (0, 20). The part outside the image is dropped,
            // not padded.
            Rectangle rc = Rectangle.Intersect(new Rectangle(_x, _y, _w, _h), new Rectangle(0, 0, _bitmap.Width, _bitmap.Height));
            // No overlap, or a zero or negative size, gives an empty intersection and a null
            // result.
            if (rc.Width <= 0 || rc.Height <= 0)
            {
                return null;
            }
            return KiCutX(_bitmap, rc.Width, rc.Height, 0, 0, rc.X, rc.Y, rc.Width, rc.Height);
        }

        /// <summary>
        /// 缩放到 newW x newH
        /// </summary>
        public static Bitmap KiCut(Bitmap _bitmap, int _newW, int _newH)
        {
            if (_bitmap == null || _newW <= 0 || _newH <= 0)
            {
                return null;
            }
            Bitmap bmp = NewCanvas(_newW, _newH);
            using (Graphics g = Graphics.FromImage(bmp))
            using (ImageAttributes ia = new ImageAttributes())
            {
                // 防止缩放时边缘出现半透明的杂边
                ia.SetWrapMode(WrapMode.TileFlipXY);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // The source rectangle is the whole image, so the aspect ratio changes whenever
                // newW:newH differs from the original ratio.
                g.DrawImage(_bitmap, new Rectangle(0, 0, _newW, _newH), 0, 0, _bitmap.Width, _bitmap.Height, GraphicsUnit.Pixel, ia);
            }
            return bmp;
        }

        /// <summary>
        /// 新建 canvasW x canvasH 的白底画布，把原图 (srcX, srcY, w, h) 部分画到 (dstX, dstY)
        /// </summary>
        public static Bitmap KiCutX(Bitmap _bitmap, int _canvasW, int _canvasH, int _dstX, int _dstY, int _srcX, int _srcY, int _w, int _h)
        {
            // Only the canvas size is checked. A non-positive w or h skips the draw and returns a
            // plain white canvas.
            if (_bitmap == null || _canvasW <= 0 || _canvasH <= 0)
            {
                return null;
            }
            Bitmap bmp = NewCanvas(_canvasW, _canvasH);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                if (_w > 0 && _h > 0)
                {
                    // Destination and source are both w x h, so pixels are copied 1:1 without
                    // scaling.
                    g.DrawImage(_bitmap, new Rectangle(_dstX, _dstY, _w, _h), new Rectangle(_srcX, _srcY, _w, _h), GraphicsUnit.Pixel);
                }
            }
            return bmp;
        }

        /// <summary>
        /// 图层叠加：以第一层的大小为画布，各层依次按像素大小画在左上角
        /// </summary>
        public static Bitmap HeapBitMap(Bitmap[] _layers)
        {
            if (_layers == null || _layers.Length == 0 || _layers[0] == null)
            {
                return null;
            }
            // The first layer sets the canvas size. Larger later layers are clipped, and smaller
            // ones cover only the top-left area.
            Bitmap bmp = NewCanvas(_layers[0].Width, _layers[0].Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Layers are drawn in array order, each over the ones before it. The first layer
                // is drawn too and forms the base; null entries after it are skipped.
                foreach (Bitmap layer in _layers)
                {
                    if (layer != null)
                    {
                        // Explicit pixel rectangles draw each layer at its pixel size, whatever
                        // its dpi.
                        g.DrawImage(layer, new Rectangle(0, 0, layer.Width, layer.Height), new Rectangle(0, 0, layer.Width, layer.Height), GraphicsUnit.Pixel);
                    }
                }
            }
            return bmp;
        }

        private static Bitmap NewCanvas(int _w, int _h)
        {
            Bitmap bmp = new Bitmap(_w, _h, PixelFormat.Format32bppArgb);
            // At 96 dpi one WPF unit equals one bitmap pixel.
            bmp.SetResolution(96, 96);
            return bmp;
        }

        private static MemoryStream BitmapToStream(Bitmap _bitmap, ImageFormat _format)
        {
            MemoryStream ms = new MemoryStream();
            _bitmap.Save(ms, _format);
            // Rewind so the decoder reads from the start.
            ms.Position = 0;
            return ms;
        }

        private static BitmapImage StreamToBitmapImage(MemoryStream _ms)
        {
            using (_ms)
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                // OnLoad decodes everything during EndInit, so the stream can be disposed right
                // after. Freeze makes the image read-only and usable from other threads.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = _ms;
                bi.EndInit();
                bi.Freeze();
                return bi;
            }
        }
    }
}
