using System;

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
                    return GetImageInfo(wc.DownloadData(url));
                }
            }
            catch
            {
                return "读取图片失败";
            }
        }

        //从 JPEG、PNG、GIF、BMP 文件头读宽高
        internal static string GetImageInfo(byte[] _data)
        {
            int w = 0, h = 0;
            if (_data.Length > 24 && _data[0] == 0x89 && _data[1] == 'P' && _data[2] == 'N' && _data[3] == 'G')
            {
                w = bigEndian(_data, 16, 4);
                h = bigEndian(_data, 20, 4);
            }
            else if (_data.Length > 10 && _data[0] == 'G' && _data[1] == 'I' && _data[2] == 'F')
            {
                w = _data[6] | _data[7] << 8;
                h = _data[8] | _data[9] << 8;
            }
            else if (_data.Length > 26 && _data[0] == 'B' && _data[1] == 'M')
            {
                w = BitConverter.ToInt32(_data, 18);
                h = Math.Abs(BitConverter.ToInt32(_data, 22));
            }
            else if (_data.Length > 4 && _data[0] == 0xFF && _data[1] == 0xD8)
            {
                // Walks the segments up to the first SOF marker, which holds height then width.
                int i = 2;
                while (i + 8 < _data.Length && _data[i] == 0xFF)
                {
                    byte m = _data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = bigEndian(_data, i + 5, 2);
                        w = bigEndian(_data, i + 7, 2);
                        break;
                    }
                    i += 2 + bigEndian(_data, i + 2, 2);
                }
            }
            if (w <= 0 || h <= 0) return "不是图片";
            return string.Format("{0}x{1} {2}KB", w, h, _data.Length / 1024);
        }

        private static int bigEndian(byte[] _data, int _pos, int _count)
        {
            int v = 0;
            for (int k = 0; k < _count; k++) v = v << 8 | _data[_pos + k];
            return v;
        }
    }
}
