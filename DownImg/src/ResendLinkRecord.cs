using System;
using System.Data;
using System.Data.SQLite;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// Sends the publish record of one row again, with the row data, when the send after publishing got no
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
                string reply = LazadaProductPublisher.SendProductRecord(new SellerSkuForRecord(new JArray(OutXLS.getSSkus(dr)), dr), true, false);
                return reply != null && reply.Contains("RecordSucceed");
            }
            catch
            {
                return false;
            }
        }
    }
}
