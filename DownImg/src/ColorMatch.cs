/*
 * Matches a Chinese colour name to an English one by scanning a colour table that is read once
 * when the type loads. A missing or unreadable table leaves it empty, so nothing matches.
 * getENcolor3 keeps the longest table name contained in the input and skips English names already
 * in _chosen. A caller that adds each result to _chosen therefore gets a different colour on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DownImg
{
    /// <summary>
    /// 中文颜色名配英文颜色名，颜色表是 data\colors.txt（每行“中文名,English”）
    /// </summary>
    public static class ColorMatch
    {
        //颜色表全文，为空时不做颜色匹配
        public static string syscolor = readColors();

        private static string readColors()
        {
            try
            {
                return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "colors.txt")).Trim();
            }
            catch { return ""; }
        }

        /// <summary>
        /// 英文颜色名：颜色表中被中文名包含的、最长的、还未选过的那个中文名所配的英文名；没有时返回""
        /// </summary>
        public static string getENcolor3(string _chColor, List<string> _chosen)
        {
            string best = "";
            int bestLen = 0;
            if (string.IsNullOrEmpty(_chColor)) return best;
            foreach (string line in syscolor.Split('\n'))
            {
                // Splits on the first ASCII or full-width comma only, so the English side may
                // itself contain commas.
                string[] kv = line.Split(new char[] { ',', '，' }, 2);
                if (kv.Length < 2) continue;
                // 色 is stripped from the table name, so the entry 红色 becomes 红 and matches the
                // input 深红.
                string ch = kv[0].Replace("色", "").Trim();
                string en = kv[1].Trim();
                // The check ch.Length <= bestLen makes a longer match win and keeps the first of
                // equally long matches.
                if (ch == "" || en == "" || ch.Length <= bestLen || !_chColor.Contains(ch)) continue;
                if (_chosen != null && _chosen.Contains(en)) continue;
                best = en;
                bestLen = ch.Length;
            }
            return best;
        }
    }
}
