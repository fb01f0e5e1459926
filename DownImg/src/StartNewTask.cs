/*
 * Recognises product links and collects one 1688 row on a worker thread. checkLinktype maps a link
 * to its source, product id and normal link. startOneLink marks the row, checks the product's
 * state through XXKHKZ, writes the title and original price from the page data, prices the row
 * with reCalcRowPrice and then hands off to kz.getjd. Failures go through endWithState, which
 * empties pnewprice and saves the row. Writes to a row are made under a lock on the row's
 * DataTable.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// 任务链接的识别和单行采集（采集线程）
    /// </summary>
    public static class StartNewTask
    {
        public static string saveFolder = "";
        public static int waitDownImgCount = 0;

        //链接类型：{来源, 正则}，正则的第1组是产品编号
        private static readonly string[,] linkKinds = new string[,]
        {
            { "1688", @"1688\.com/offer/(\d+)\.html" },
            { "SMT", @"aliexpress\.[a-z.]+/item/(?:[^/?#]*/)?(\d+)\.html" },
            { "WISH", @"wish\.com/(?:[^?#]*/)?(?:product|c)/([0-9a-zA-Z]+)" }
        };
        /// <summary>
        /// These are in the same order as the rows of linkKinds: a match in row i is formatted with
        /// normalLinks[i].
        /// </summary>
        private static readonly string[] normalLinks = new string[] { "https://detail.1688.com/offer/{0}.html", "https://www.aliexpress.com/item/{0}.html", "https://www.wish.com/c/{0}" };

        //get1688productjson 返回码对应的说明："-1".."-4"
        private static readonly string[] jsonErrows = new string[] { "请求或解析失败", "无产品编号或铺货失败", "无产品状态", "产品已下架" };

        /// <summary>
        /// 识别链接：null 为不认识的链接，否则 {来源, 产品编号, 规范链接}
        /// </summary>
        public static string[] checkLinktype(string _link)
        {
            if (string.IsNullOrEmpty(_link)) return null;
            for (int i = 0; i < linkKinds.GetLength(0); i++)
            {
                Match m = Regex.Match(_link.Trim(), linkKinds[i, 1], RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    return new string[] { linkKinds[i, 0], m.Groups[1].Value, string.Format(normalLinks[i], m.Groups[1].Value) };
                }
            }
            return null;
        }

        /// <summary>
        /// 按行的计价模板(pjisangongshi)计算价格：折扣价 pnewprice，运费 pshipfee（已含在折扣价公式中），
        /// 原价 lazadaprice，促销价 lazadapromprice。没有重量时用默认重量。计算不出时在 pcancsv 中说明并返回false
        /// </summary>
        public static bool reCalcRowPrice(DataRow _dr, decimal _defaultWeight)
        {
            // A blank weight is filled in on the row itself, so the default stays in
            // lazadapackageweight after this call.
            if (_dr["lazadapackageweight"].ToString().Trim() == "") _dr["lazadapackageweight"] = _defaultWeight.ToString();
            int[] re = null;
            try
            {
                // An exception in the template lookup or in the pricing is treated the same as a
                // null result.
                re = JJmod.reCalcPrice(JJmod.getCanuseJjmodData(_dr["pjisangongshi"].ToString()), _dr);
            }
            catch { }
            // On success pcancsv is cleared, so a row that failed pricing before loses its old
            // message.
            _dr["pcancsv"] = re == null ? "计价失败，请检查价格、重量和计价模板" : "";
            if (re == null) return false;
            // re[0] is both the discount price and the promotion price, re[1] is the shipping fee
            // and re[3] is the original price; re[2] is not used here.
            _dr["pnewprice"] = re[0].ToString();
            _dr["pshipfee"] = re[1].ToString();
            _dr["lazadaprice"] = re[3].ToString();
            _dr["lazadapromprice"] = re[0].ToString();
            return true;
        }

        /// <summary>
        /// 采集一行（线程）：1688 的行用 XXKHKZ 依次获取产品信息、标题价格、数据和图片，再按模板计价并保存
        /// </summary>
        public static void startOneLink(object _dataRow)
        {
            DataRow dr = (DataRow)_dataRow;
            DataTable dt = dr.Table;
            try
            {
                string fromtype = dr["pfromtype"].ToString();
                // Other sources that checkLinktype recognises are ended here at once with a
                // message.
                if (fromtype != "1688")
                {
                    endWithState(dr, "采集失败：暂不支持采集" + fromtype + "链接");
                    return;
                }
                lock (dt)
                {
                    dr["pstate"] = "采集中";
                }
                XXKHKZ kz = new XXKHKZ(dr, null);
                //第一步，获取在线状态
                string st = kz.get1688productjson();
                // "0" means the product can be collected. Codes "-1" to "-4" map to jsonErrows
                // indexes 0 to 3. Any other number, such as "-5" or "1", shows the raw code. A
                // code that is not a number throws and ends in the catch below.
                if (st != "0")
                {
                    int ei = -Convert.ToInt32(st) - 1;
                    endWithState(dr, "采集失败：" + (ei >= 0 && ei < jsonErrows.Length ? jsonErrows[ei] : st));
                    return;
                }
                //第二步，标题和价格（页面数据），返回"-1""-2"时解析失败
                JObject pageData = null;
                try
                {
                    // Parsing fails on the "-1" and "-2" answers and leaves pageData null; the row
                    // then keeps its title and original price and is priced from what it already
                    // holds.
                    pageData = JObject.Parse(kz.get1688pageshuju());
                }
                catch { }
                lock (dt)
                {
                    //不保留原数据时清空标题、描述和标签，由本次采集重新填写
                    if (!reLoadData.keepOldTDT)
                    {
                        dr["pnewtitle"] = "";
                        dr["pdescription"] = "";
                        dr["lazadadescription"] = "";
                        dr["ptags"] = "";
                    }
                    if (pageData != null)
                    {
                        // A title kept from before, when keepOldTDT is set, is not replaced by the
                        // page title.
                        if (dr["pnewtitle"].ToString().Trim() == "") dr["pnewtitle"] = pageData["title"].ToString();
                        dr["porigprice"] = pageData["price"].ToString();
                    }
                    // The result is not checked here; on failure reCalcRowPrice has already
                    // written the reason into pcancsv.
                    reCalcRowPrice(dr, reLoadData.defaultweight);
                }
                //第二步，关键数据：写入行并保存，再开始下载图片（第三步）
                kz.getjd(true, true, true);
            }
            catch
            {
                // Any exception in the steps above, including a key missing from the page data,
                // ends here.
                endWithState(dr, "采集失败：产品数据不完整");
            }
        }

        //结束采集（失败）：清空本次的价格，写状态并保存整行，"只重新采集失败的"据价格为空重新采集
        private static void endWithState(DataRow _dr, string _state)
        {
            lock (_dr.Table)
            {
                // The whole row is saved, not only the changed columns, under the same table lock
                // as the other writes.
                _dr["pnewprice"] = "";
                _dr["pstate"] = _state;
                DBoprations.saveRowToDBprolist(_dr);
            }
        }
    }
}
