/*
 * Bundles a JSON array with a data row as two public fields set by the constructor.
 */
using Newtonsoft.Json.Linq;
using System.Data;

namespace DownImg
{
    public class SellerSkuForRecord
    {
        public JArray JASkus;
        public DataRow DR;
        public SellerSkuForRecord(JArray _ary, DataRow _dr)
        {
            this.JASkus = _ary;
            this.DR = _dr;
        }
    }
}
