/*
 * Downloads a whole picture and describes its size, returning a fixed message instead of throwing
 * on failure.
 */
using System;
using System.Drawing;
using System.IO;

namespace DownImg
{
    /// <summary>
    /// Size of a picture on the net as text, e.g. "800x800 120KB".
    /// </summary>
    public static class ImageInfoHelper
    {
        public static string GetImageInfo(string url)
        {
            try
            {
                using (WebClientWithOutTime wc = new WebClientWithOutTime())
                {
                    byte[] data = wc.DownloadData(url);
                    using (Image img = Image.FromStream(new MemoryStream(data)))
                    {
                        // KB is the byte count divided by 1024 with the remainder dropped; e.g.
                        // 1500 bytes shows as 1KB.
                        return string.Format("{0}x{1} {2}KB", img.Width, img.Height, data.Length / 1024);
                    }
                }
            }
            catch (ArgumentException)
            {
                // Image.FromStream throws ArgumentException for data it cannot decode; other
                // failures, such as network errors, give 读取图片失败.
                return "不是图片";
            }
            catch
            {
                return "读取图片失败";
            }
        }
    }
}
