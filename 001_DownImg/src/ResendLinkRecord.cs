using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// Sends the publish record of one row again, when the send after publishing got no
    /// "RecordSucceed". The row is read anew by its number.
    /// </summary>
    public class ResendLinkRecord
    {
        private string number;

        public ResendLinkRecord(string _number)
        {
            number = _number;
        }

        public bool StartSend()
        {
            try
            {
                DataSet ds = SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand("SELECT * FROM prolist WHERE number = @number", new SQLiteParameter("@number", number)));
                if (ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1) return false;
                DataRow dr = ds.Tables[0].Rows[0];
                // As after publishing, rows in state "6" or "7" send the record without the row data.
                bool includeMainData = dr["pstatetype"].ToString() != "6" && dr["pstatetype"].ToString() != "7";
                string reply = LazadaProductPublisher.SendProductRecord(new SellerSkuForRecord(getSellerSkus(dr), dr), includeMainData, false);
                return reply != null && reply.Contains("RecordSucceed");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The seller SKUs PublishProduct builds for the row: prefix + number + "-" + model + "-" +
        /// colour-size (one per size), or + all variant values joined.
        /// </summary>
        internal static JArray getSellerSkus(DataRow _dr)
        {
            JArray skus = new JArray();
            JArray skuImages = JsonConvert.DeserializeObject(_dr["lazadaskuimages"].ToString()) as JArray;
            if (skuImages == null) return skus;
            Regex rez = new Regex("[^a-zA-Z0-9]+");
            string head = _dr["pidprefix"].ToString() + _dr["number"].ToString() + "-" + XWFSHY.ATjWj6oy0m(rez.Replace(_dr["lazadaskuy"].ToString(), " ")).Trim() + "-";
            foreach (JToken entry in skuImages)
            {
                JArray props = entry["sku"] as JArray;
                if (props == null || props.Count < 1) continue;
                JToken color = props.FirstOrDefault(p => p["name"].ToString() == "color_family");
                JToken size = props.FirstOrDefault(p => p["name"].ToString() == "size");
                List<string> tails = new List<string>();
                if (props.Count == 2 && color != null && size != null)
                {
                    foreach (string s in size["value"].ToString().Split(new char[] { ',', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        tails.Add(rez.Replace(color["value"].ToString(), "") + "-" + rez.Replace(s.Trim(), ""));
                    }
                }
                else
                {
                    tails.Add(rez.Replace(string.Concat(props.Select(p => p["value"].ToString())), ""));
                }
                foreach (string t in tails)
                {
                    skus.Add((head + t).Replace(" ", "").Replace("--", "-").Replace("--", "-"));
                }
            }
            return skus;
        }
    }
}
