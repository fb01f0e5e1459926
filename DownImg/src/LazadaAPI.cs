/*
 * Wraps Lazada Open Platform calls: token creation and refresh, brand, category-tree and
 * category-attribute queries, product creation and image upload. Each method builds a request for
 * one API path, adds its parameters, runs it, and parses the body. The two token calls go to the
 * auth host, while the others use AppConfigConst.GetAPIUrl. They share the static AppKey and
 * AppSecret, and CreateProduct and the upload also read UserSession.access_token when they run.
 * The methods keep no state between calls, so they can be called in any order.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;

namespace DownImg
{
    /// <summary>
    /// Each call builds a fresh client and returns the parsed JSON body. An empty body or text that
    /// is not a JSON object gives null.
    /// </summary>
    public static class LazadaAPI
    {

        /// <summary>
        /// Both keys are public and static, so reassigning them changes the credentials used by
        /// every later call; each method reads them only when it builds its client.
        /// </summary>
        public static string AppKey = "YOUR_APP_KEY";
        public static string AppSecret = "YOUR_APP_SECRET";

        

        /// <summary>
        /// The token exchange goes to the fixed auth endpoint, not to AppConfigConst.GetAPIUrl.
        /// </summary>
        public static JObject GetAccess_token(string code)
        {
            Lazop.Api.LazopClient client = new Lazop.Api.LazopClient("https://auth.lazada.com/rest", AppKey, AppSecret);
            Lazop.Api.LazopRequest request = new Lazop.Api.LazopRequest("/auth/token/create");
            request.AddApiParameter("code", code);
            // Execute sits outside the try block, so an exception it throws reaches the caller
            // instead of becoming null. The same holds for every method except LazadaShangchuantu.
            Lazop.Api.LazopResponse response = client.Execute(request);
            string result = response.Body;
            

            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            try
            {
                return (JObject)JsonConvert.DeserializeObject(result);
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Same fixed auth endpoint as GetAccess_token; gives a new access_token and refresh_token.
        /// </summary>
        public static JObject RefreshAccess_token(string refreshToken)
        {
            // Refresh differs from creation only in the path and in sending refresh_token instead
            // of code.
            Lazop.Api.LazopClient client = new Lazop.Api.LazopClient("https://auth.lazada.com/rest", AppKey, AppSecret);
            Lazop.Api.LazopRequest request = new Lazop.Api.LazopRequest("/auth/token/refresh");
            request.AddApiParameter("refresh_token", refreshToken);
            Lazop.Api.LazopResponse response = client.Execute(request);
            string result = response.Body;
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            try
            {
                return (JObject)JsonConvert.DeserializeObject(result);
            }
            catch
            {
                return null;
            }
        }

        public static JObject GetBrands(string Offset)
        {
            // The query calls create an empty request and then set its name and method, unlike the
            // token calls, which pass the path to the constructor.
            Lazop.Api.ILazopClient client = new Lazop.Api.LazopClient(AppConfigConst.GetAPIUrl, AppKey, AppSecret);
            Lazop.Api.LazopRequest request = new Lazop.Api.LazopRequest();
            request.SetApiName("/brands/get");
            request.SetHttpMethod("GET");
            request.AddApiParameter("offset", Offset);
            // Pages are 1000 brands each; callers step Offset by that amount.
            request.AddApiParameter("limit", "1000");
            Lazop.Api.LazopResponse response = client.Execute(request);
            string result = response.Body;


            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            try
            {
                return (JObject)JsonConvert.DeserializeObject(result);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Takes no parameters and fetches the whole tree at once.
        /// LazadaData.GetCategoryFromNetAndSave tries it up to three times and keeps its "data"
        /// array.
        /// </summary>
        public static JObject GetCategory()
        {
            Lazop.Api.ILazopClient client = new Lazop.Api.LazopClient(AppConfigConst.GetAPIUrl, AppKey, AppSecret);
            Lazop.Api.LazopRequest request = new Lazop.Api.LazopRequest();
            request.SetApiName("/category/tree/get");
            request.SetHttpMethod("GET");
            Lazop.Api.LazopResponse response = client.Execute(request);
            string result = response.Body;


            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            try
            {
               return (JObject)JsonConvert.DeserializeObject(result);
            }
            catch
            {
                return null;
            }
        }



        /// <summary>
        /// The id goes out as primary_category_id, so a leaf's LeafId string from LazadaData can be
        /// passed as it stands.
        /// </summary>
        public static JObject GetCategoryAttributes(string categoryid)
        {
            Lazop.Api.ILazopClient client = new Lazop.Api.LazopClient(AppConfigConst.GetAPIUrl, AppKey, AppSecret);
            Lazop.Api.LazopRequest request = new Lazop.Api.LazopRequest();
            request.SetApiName("/category/attributes/get");
            request.SetHttpMethod("GET");
            request.AddApiParameter("primary_category_id", categoryid);
            Lazop.Api.LazopResponse response = client.Execute(request);
            string result = response.Body;


            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            try
            {
                return (JObject)JsonConvert.DeserializeObject(result);
            }
            catch
            {
                return null;
            }
        }

        public static JObject CreateProduct(string productxml)
        {
            Lazop.Api.ILazopClient client = new Lazop.Api.LazopClient(AppConfigConst.GetAPIUrl, AppKey, AppSecret);
            Lazop.Api.LazopRequest request = new Lazop.Api.LazopRequest();
            request.SetApiName("/product/create");
            // The payload is sent exactly as given, and no HTTP method is set here, unlike the GET
            // queries.
            request.AddApiParameter("payload", productxml);
            // Only product creation and image upload are signed with the session's access token;
            // the other calls send none.
            Lazop.Api.LazopResponse response = client.Execute(request, UserSession.access_token);
            string result = response.Body;


            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            try
            {
                return (JObject)JsonConvert.DeserializeObject(result);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uploads one local picture and returns its address; on any failure the local path comes back.
        /// </summary>
        public static string LazadaShangchuantu(string imgPath)
        {
            try
            {
                // Here the client, the file read and the parsing all sit inside the try, so a
                // missing file, a network error or an unparseable body each return the local path.
                Lazop.Api.ILazopClient client = new Lazop.Api.LazopClient(AppConfigConst.GetAPIUrl, AppKey, AppSecret);
                Lazop.Api.LazopRequest request = new Lazop.Api.LazopRequest();
                request.SetApiName("/image/upload");
                request.AddFileParameter("image", File.ReadAllBytes(imgPath));
                JObject result = (JObject)JsonConvert.DeserializeObject(client.Execute(request, UserSession.access_token).Body);
                // Only code "0" counts as success, and the address is read from data.image.url. A
                // caller can spot a failed upload because the returned string still equals
                // imgPath.
                if (result["code"].ToString() == "0")
                {
                    return result["data"]["image"]["url"].ToString();
                }
                return imgPath;
            }
            catch
            {
                return imgPath;
            }
        }

    }
}
