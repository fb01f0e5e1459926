/*
 * Retries a product publish by sending the same request XML to LazadaAPI.CreateProduct again.
 */
using Newtonsoft.Json.Linq;

namespace DownImg
{
    public static partial class XVVbF0
    {
        //发布产品的第二次尝试：同一个 Lazada 请求再发一次
        public static JObject So0PD6gkLC(string _requestXml)
        {
            return LazadaAPI.CreateProduct(_requestXml);
        }
    }
}
