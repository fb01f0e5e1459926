using System;
using System.Data;
using System.Data.SQLite;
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
                string reply = LazadaProductPublisher.SendProductRecord(new SellerSkuForRecord(new JArray(OutXLS.getSSkus(dr)), dr), includeMainData, false);
                return reply != null && reply.Contains("RecordSucceed");
            }
            catch
            {
                return false;
            }
        }
    }
}
