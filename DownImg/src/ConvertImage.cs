/*
 * Reworks collected product JPGs in a folder, overwriting each file in place. cutImg trims uniform
 * borders found by contentBox, and AdjustToLarger pads small main pictures onto white squares
 * through drawFit. MergerImg tiles images into one grid, and convertToZaitu writes a reduced copy
 * for upload. In the folder methods a failing file is skipped, so the rest are still processed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace DownImg
{
    /// <summary>
    /// 采集图片的处理：修剪边框、放大主图、合并颜色图、上传用的小图
    /// </summary>
    public static class ConvertImage
    {
        /// <summary>
        /// Edge length in pixels: main pictures smaller than this on either side are padded up to
        /// it, and upload copies are shrunk to at most this.
        /// </summary>
        private const int bigSize = 800;

        //主图（原图）：Azt00..04、Czt05..
        private static bool isMainImg(string _path)
        {
            string n = Path.GetFileName(_path);
            return n.StartsWith("Azt") || n.StartsWith("Czt");
        }

        //读入图片（不锁定文件）
        private static Bitmap loadBitmap(string _path)
        {
            // Decodes from a memory copy of the bytes and clones the image into a new Bitmap. No
            // file handle outlives the call, so callers can save over the same path.
            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(_path)))
            using (Image img = Image.FromStream(ms))
            {
                return new Bitmap(img);
            }
        }

        /// <summary>
        /// 修剪文件夹中图片四周的边框：_mainOnly 只修剪主图；_anyColor 以左上角的颜色为边框色，否则只修剪白边
        /// </summary>
        public static void cutImg(string _dir, bool _mainOnly, bool _anyColor)
        {
            if (!Directory.Exists(_dir)) return;
            foreach (string f in Directory.GetFiles(_dir, "*.jpg"))
            {
                if (_mainOnly && !isMainImg(f)) continue;
                try
                {
                    Rectangle box;
                    using (Bitmap bmp = loadBitmap(f))
                    {
                        box = contentBox(bmp, _anyColor ? bmp.GetPixel(0, 0) : Color.White);
                        // Skips a box narrower or shorter than 2 pixels, including the empty box
                        // of a single-colour picture. It also skips a box as large as the whole
                        // picture, which has no border to trim.
                        if (box.Width < 2 || box.Height < 2 || box.Size == bmp.Size) continue;
                        // The cut is cloned as 24-bit RGB, since JPEG stores no alpha, and then
                        // overwrites the source file.
                        using (Bitmap cut = bmp.Clone(box, PixelFormat.Format24bppRgb))
                        {
                            cut.Save(f, ImageFormat.Jpeg);
                        }
                    }
                }
                catch { }
            }
        }

        //与边框色相差超过容差的像素所占的区域
        private static Rectangle contentBox(Bitmap _bmp, Color _border)
        {
            int w = _bmp.Width, h = _bmp.Height;
            // Locks the bitmap as 32-bit ARGB so each pixel is one int. Rows are copied one at a
            // time because Stride may be wider than w*4.
            BitmapData bd = _bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] px = new int[w * h];
            for (int y = 0; y < h; y++)
            {
                Marshal.Copy(bd.Scan0 + y * bd.Stride, px, y * w, w);
            }
            _bmp.UnlockBits(bd);
            // The edges start inverted (left=w, right=-1), so the first content pixel sets all
            // four; right stays -1 when no content pixel exists.
            int left = w, top = h, right = -1, bottom = -1;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color c = Color.FromArgb(px[y * w + x]);
                    // A pixel is content when any channel differs by more than 16; e.g. grey
                    // 240,240,240 against white differs by 15 and counts as border.
                    if (Math.Abs(c.R - _border.R) > 16 || Math.Abs(c.G - _border.G) > 16 || Math.Abs(c.B - _border.B) > 16)
                    {
                        if (x < left) left = x;
                        if (x > right) right = x;
                        if (y < top) top = y;
                        if (y > bottom) bottom = y;
                    }
                }
            }
            // Adding 1 to right and bottom makes the edges exclusive; e.g. content in columns
            // 10..89 gives a width of 80.
            return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        /// <summary>
        /// 主图宽或高小于800时，等比放大并居中画到白底方图上（边长为800与原宽高中的最大者）
        /// </summary>
        public static void AdjustToLarger(string _dir)
        {
            if (!Directory.Exists(_dir)) return;
            foreach (string f in Directory.GetFiles(_dir, "*.jpg"))
            {
                if (!isMainImg(f)) continue;
                try
                {
                    using (Bitmap bmp = loadBitmap(f))
                    {
                        if (bmp.Width >= bigSize && bmp.Height >= bigSize) continue;
                        // For 600x400 the side is 800, and the picture is scaled by 4/3 to
                        // 800x533. For 1000x500 the side is 1000, and the picture is drawn at its
                        // own size, centred vertically.
                        int side = Math.Max(bigSize, Math.Max(bmp.Width, bmp.Height));
                        using (Bitmap sq = new Bitmap(side, side))
                        {
                            drawFit(sq, bmp, new Rectangle(0, 0, side, side));
                            sq.Save(f, ImageFormat.Jpeg);
                        }
                    }
                }
                catch { }
            }
        }

        //把图片等比缩放后居中画进目标区域（区域先涂白）
        private static void drawFit(Bitmap _canvas, Image _img, Rectangle _cell)
        {
            using (Graphics g = Graphics.FromImage(_canvas))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.FillRectangle(Brushes.White, _cell);
                // k is the smaller of the two ratios, so the whole picture fits. The leftover
                // space is split evenly to centre it, and integer division drops an odd pixel.
                double k = Math.Min((double)_cell.Width / _img.Width, (double)_cell.Height / _img.Height);
                int w = (int)(_img.Width * k), h = (int)(_img.Height * k);
                g.DrawImage(_img, _cell.X + (_cell.Width - w) / 2, _cell.Y + (_cell.Height - h) / 2, w, h);
            }
        }

        /// <summary>
        /// 按 _cols 列 _rows 行把图片画进宽 _width 的方格图，空的图片留白；没有图片时返回null
        /// </summary>
        public static Bitmap MergerImg(int _width, int _cols, int _rows, Image[] _imgs)
        {
            if (_imgs == null || Array.TrueForAll(_imgs, i => i == null)) return null;
            // Cells are square and _width/_cols wide, and the height is cell*_rows. E.g. 800 wide
            // with 3 columns and 2 rows gives 266-pixel cells on an 800x532 canvas, with 2 white
            // pixels left on the right.
            int cell = _width / _cols;
            Bitmap re = new Bitmap(_width, cell * _rows);
            using (Graphics g = Graphics.FromImage(re))
            {
                g.Clear(Color.White);
            }
            // Image i goes to column i%_cols and row i/_cols; images beyond _cols*_rows are
            // ignored.
            for (int i = 0; i < _imgs.Length && i < _cols * _rows; i++)
            {
                if (_imgs[i] != null) drawFit(re, _imgs[i], new Rectangle(i % _cols * cell, i / _cols * cell, cell, cell));
            }
            return re;
        }

        public static string CreateRandomCode()
        {
            return PublicFunctions.CreateRandomCode();
        }

        /// <summary>
        /// 上传用的小图：最长边不超过800、质量85的JPG，存在图片所在文件夹的 zaitu 子文件夹中，返回其路径
        /// </summary>
        public static string convertToZaitu(string _imgPath)
        {
            string dir = Path.Combine(Path.GetDirectoryName(_imgPath), "zaitu");
            Directory.CreateDirectory(dir);
            string newPath = Path.Combine(dir, Path.GetFileNameWithoutExtension(_imgPath) + ".jpg");
            using (Bitmap bmp = loadBitmap(_imgPath))
            {
                // k is capped at 1, so only pictures longer than 800 shrink; e.g. 1600x1200 gives
                // k=0.5 and 800x600. Math.Max(1, …) keeps a very thin side at least 1 pixel.
                double k = Math.Min(1.0, (double)bigSize / Math.Max(bmp.Width, bmp.Height));
                using (Bitmap small = new Bitmap(bmp, Math.Max(1, (int)(bmp.Width * k)), Math.Max(1, (int)(bmp.Height * k))))
                {
                    EncoderParameters ep = new EncoderParameters(1);
                    ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 85L);
                    small.Save(newPath, Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid), ep);
                }
            }
            return newPath;
        }
    }
}
