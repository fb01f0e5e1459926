/*
 * Builds signed calls to the Flickr REST, auth and upload endpoints, and stores small text values
 * in files under a sysdata folder. Credentials sit in static properties shared by every instance,
 * and ApiKey, ApiSecret and, for uploads, AuthToken must be set before any call. Each API method
 * fills a Dictionary of parameters. CalculateUri hashes a sorted copy through
 * CalculateAuthSignature, appends the result as api_sig, encodes the values through
 * EscapeDataString, and DownloadData then performs the GET and returns the body or null. Uploads
 * sign their form fields the same way in UploadPictureDo, and UploadData sends those fields with
 * the image as one multipart POST.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace DownImg
{
    class FlickrAuth
    {

        public static string OAuthAccessToken { get; set; }
        public static string OAuthAccessTokenSecret { get; set; }
        /// <summary>
        /// Starts every signature input in CalculateAuthSignature; it is never placed in a request
        /// itself.
        /// </summary>
        public static string ApiSecret { get; set; }
        public static string ApiKey { get; set; }


        public static string AuthFrob { get; set; }
        /// <summary>
        /// Sent as auth_token only by UploadPictureDo, where it is also among the signed fields.
        /// </summary>
        public static string AuthToken { get; set; }
        /// <summary>
        /// Calculates the query data that will be passed along to the service.
        /// </summary>
        /// <param name="parameters">The neccessary parameters that will be formatted into the request.</param>
        /// <param name="includeSignature">Indicates that the signature value should be included in the querystring.</param>
        /// <returns>An url encoded query string.</returns>
        public string CalculateUri(Dictionary<string, string> parameters, bool includeSignature)
        {
            // The signature must be computed before api_sig is added, since every entry present at
            // that moment is hashed. The caller's dictionary is modified, so signing the same
            // dictionary twice throws on the duplicate api_sig key.
            if (includeSignature)
            {
                string signature = CalculateAuthSignature(parameters);
                parameters.Add("api_sig", signature);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("?");

            // Only values are escaped; keys are written as given. Pairs follow the dictionary's
            // enumeration order, and because the signature is computed over a sorted copy, this
            // order does not change api_sig.
            foreach (KeyValuePair<string, string> param in parameters)
            {
                // A null value becomes an empty string, so an unset key or token produces key=
                // instead of throwing.
                string encodedString = this.EscapeDataString(param.Value ?? "");

                sb.AppendFormat(
                    CultureInfo.InvariantCulture,
                    "{0}={1}&",
                    param.Key,
                    encodedString);
            }

            // Drops the trailing ampersand left by the loop; with no parameters and no signature
            // the result is just a question mark.
            return sb.ToString().Trim(new[] { '&' });
        }

        /// <summary>
        /// Calculates the signature for authenticated requests. This method will performe an ascending sort and then concatenate parameters.
        /// </summary>
        /// <param name="parameters">The values to calculate a signature from.</param>
        /// <returns>An MD5 has for the api_signature</returns>
        private string CalculateAuthSignature(Dictionary<string, string> parameters)
        {
            // The SortedList orders keys with the default string comparer; keys are already unique
            // because they come from a Dictionary.
            SortedList<string, string> orderedParameters = new SortedList<string, string>();

            foreach (var item in parameters)
            {
                orderedParameters.Add(item.Key, item.Value);
            }

            // Example: secret S with api_key=k and method=m hashes the string Sapi_keykmethodm,
            // because api_key sorts before method.
            StringBuilder sb = new StringBuilder(ApiSecret);

            foreach (KeyValuePair<string, string> param in orderedParameters)
            {
                sb.Append(param.Key);
                sb.Append(param.Value);
            }

            return this.MD5Hash(sb.ToString());
        }

        /// <summary>
        /// Returns an MD5 hash for the input data
        /// </summary>
        /// <param name="data">Data to hash</param>
        /// <returns>lower case md5 hash in string format</returns>
        private string MD5Hash(string data)
        {
            byte[] hash;
            using (var md5 = new MD5CryptoServiceProvider())
            {
                var rawBytes = Encoding.UTF8.GetBytes(data);
                hash = md5.ComputeHash(rawBytes, 0, rawBytes.Length);
            }

            // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes and
            // lowercasing yields the 32-character lowercase form sent as api_sig.
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower(
                CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Chunks the parameter into proper sizes for uploading.
        /// </summary>
        /// <param name="value">The data to chunk.</param>
        /// <returns>URL encoded string.</returns>
        private string EscapeDataString(string value)
        {
            // Uri.EscapeDataString is applied to pieces of at most 2000 characters, and the
            // escaped pieces are concatenated into one string of any length.
            int limit = 2000;

            StringBuilder sb = new StringBuilder(value.Length + (value.Length / 2));
            // Example: 4500 characters gives loops = 2, so characters 0–1999 and 2000–3999 take
            // the first branch and the last 500 the second. An exact multiple such as 4000 leaves
            // an empty final piece, and an empty value returns an empty string.
            int loops = value.Length / limit;

            for (int i = 0; i <= loops; i++)
            {
                if (i < loops)
                {
                    sb.Append(Uri.EscapeDataString(value.Substring(limit * i, limit)));
                }
                else
                {
                    sb.Append(Uri.EscapeDataString(value.Substring(limit * i)));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Downloads data from the specified url with the specified method.
        /// </summary>
        /// <param name="method">POST, GET or PUT</param>
        /// <param name="baseUrl">Url to call to.</param>
        /// <param name="data">NameValue pairs of data to pass along to the server.</param>
        /// <returns>The response text, or null on failure.</returns>
        private static string DownloadData(
            string method,
            string baseUrl,
            string data,
            string contentType,
            string authHeader)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(baseUrl);
            webRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:42.0) Gecko/20100101 Firefox/42.0";

            webRequest.Method = method;
            webRequest.Timeout = 30000;
            webRequest.KeepAlive = true;

            // Only POST writes a body; every caller in this class passes GET with empty data, so
            // the request carries just the URL.
            if (webRequest.Method == "POST")
            {
                byte[] postBytes = Encoding.UTF8.GetBytes(data);
                webRequest.ContentLength = postBytes.Length;

                // ContentLength is set before any stream is opened; with empty data it stays zero
                // and no request stream is written.
                if (data.Length > 0)
                {
                    webRequest.ContentType = "application/x-www-form-urlencoded";

                    using (Stream stream = webRequest.GetRequestStream())
                    {
                        stream.Write(postBytes, 0, postBytes.Length);
                    }
                }
                else
                {
                }
            }

            HttpWebResponse webResponse = null;

            // Only the response step is guarded. Errors from WebRequest.Create or from writing a
            // POST body reach the caller, while an HTTP error status, the 30-second timeout or a
            // network failure makes the method return null.
            try
            {
                webResponse = (HttpWebResponse)webRequest.GetResponse();

                string webResult = string.Empty;
                using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                {
                    webResult = sr.ReadToEnd();
                }

                return webResult;
            }
            catch
            {
                return null;
            }
        }



        /// <summary>
        /// Sends a signed flickr.auth.getFrob call and returns the raw response text, or null on
        /// failure; the frob still has to be read out of that text.
        /// </summary>
        public string AuthGetFrob()
        {
        

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("method", "flickr.auth.getFrob");
            parameters.Add("api_key", ApiKey);
            string signed = baseUri + CalculateUri(parameters, true);
         
            
                return DownloadData("GET", signed, "", "", "");
          
           

        }

        /// <summary>
        /// Downloads nothing, unlike the other API methods: it returns a signed URL on the auth
        /// endpoint asking for write permission for the given frob.
        /// </summary>
        public string AuthGetTokenURL(string _frob)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("perms", "write");
            parameters.Add("api_key", ApiKey);
            parameters.Add("frob", _frob);
            return authUrl + CalculateUri(parameters, true);
        }

        /// <summary>
        /// AuthGetToken and AuthGetAccessToken sign the same method, perms, api_key and frob fields
        /// in a different insertion order. The sorted signature input, and so api_sig, is identical
        /// for the same frob; only the query order differs.
        /// </summary>
        public string AuthGetToken(string _frob)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("method", "flickr.auth.getToken");
            parameters.Add("perms", "write");
            parameters.Add("api_key", ApiKey);
            parameters.Add("frob", _frob);
            string signed = baseUri + CalculateUri(parameters, true);
            
               
                return DownloadData("GET", signed, "", "", "");
            
        }




        /// <summary>
        /// Same request as AuthGetToken plus mini_token, which is also signed because every entry
        /// is hashed.
        /// </summary>
        public string AuthGetFullToken(string _frob,string _mini_token)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("method", "flickr.auth.getToken");
            parameters.Add("perms", "write");
            parameters.Add("api_key", ApiKey);
            parameters.Add("frob", _frob);
            parameters.Add("mini_token", _mini_token);
            string signed = baseUri + CalculateUri(parameters, true);
                return DownloadData("GET", signed, "", "", "");
            
        }


        public string AuthGetAccessToken(string _frob)
        {

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("method", "flickr.auth.getToken");
            parameters.Add("api_key", ApiKey);
            parameters.Add("frob", _frob);
            parameters.Add("perms", "write");
            string signed = baseUri + CalculateUri(parameters, true);

                return DownloadData("GET", signed, "", "", "");
           
        }



        /// <summary>
        /// Signed like the auth calls even though only tag and api_key are sent; the response text
        /// is returned unchanged, or null on failure.
        /// </summary>
        public string GetRelatedTags(string _tag)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("method", "flickr.tags.getRelated");
            parameters.Add("tag", _tag);
            parameters.Add("api_key", ApiKey);
            string signed = baseUri + CalculateUri(parameters, true);
          
                return DownloadData("GET", signed, "", "", "");
           
        }


        public string GetPhotoInfo(string _photoId)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("method", "flickr.photos.getInfo");
            parameters.Add("photo_id", _photoId);
            parameters.Add("api_key", ApiKey);
            string signed = baseUri + CalculateUri(parameters, true);

            return DownloadData("GET", signed, "", "", "");

        }



        /// <summary>
        /// Static initializers run before the class is first used, so these endpoints are set even
        /// though they are declared after the methods that read them.
        /// </summary>
        private static string baseUri = "https://api.flickr.com/services/rest/";
        private static string authUrl = "https://www.flickr.com/services/auth/";

        private static string upimgUrl = "https://up.flickr.com/services/upload/";

        /// <summary>
        /// Opens the file read-only while letting other processes read and write it, and uploads it
        /// with no title. A missing file throws from the FileStream constructor, which sits outside
        /// the try; any failure during the upload returns null.
        /// </summary>
        public string UploadPicture(string filePath, string filenetname, string description, string tags, bool isPublic, bool isFamily, bool isFriend)
        {
            using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                try
                {
                    string result = this.UploadPictureDo(stream, filenetname, null, description, tags, isPublic, isFamily, isFriend);
                    stream.Close();
                    return result;
                }
                catch
                {
                    return null;
                }
                
            }

           
        }


        /// <summary>
        /// Uploads a Picture to Flickr.
        /// </summary>
        /// <param name="stream">The picture stream/data.</param>
        /// <param name="fileName">The filename of the picture.</param>
        /// <param name="title">Title of the picture.</param>
        /// <param name="description">Descriptio of the picture.</param>
        /// <param name="tags">Associated tags for the picture.</param>
        /// <param name="isPublic">1 for publically available 0 for not.</param>
        /// <param name="isFamily">1 for family available 0 for not.</param>
        /// <param name="isFriend">1 for friend available 0 for not.</param>
        /// <returns>Result</returns>
        public string UploadPictureDo(
            System.IO.Stream stream,
            string fileName,
            string title,
            string description,
            string tags,
            bool isPublic,
            bool isFamily,
            bool isFriend)
                {
                    Uri uploadUri = new Uri(upimgUrl);

                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    // Null or empty title, description and tags are left out entirely, so they are
                    // neither signed nor posted.
                    if (!string.IsNullOrEmpty(title))
                    {
                        parameters.Add("title", title);
                    }

                    if (!string.IsNullOrEmpty(description))
                    {
                        parameters.Add("description", description);
                    }

                    if (!string.IsNullOrEmpty(tags))
                    {
                        parameters.Add("tags", tags);
                    }

                    // Each visibility flag is sent as the string 1 or 0.
                    parameters.Add("is_public", isPublic ? "1" : "0");
                    parameters.Add("is_friend", isFriend ? "1" : "0");
                    parameters.Add("is_family", isFamily ? "1" : "0");
                    parameters.Add("api_key", ApiKey);
                    // AuthToken is read from the shared static property at call time; a null value
                    // adds nothing to the hash and is written as an empty field.
                    parameters.Add("auth_token", AuthToken);

                    // Only these text fields are hashed, not the photo bytes. api_sig is added
                    // afterwards so it is not part of its own input.
                    string signature = this.CalculateAuthSignature(parameters);

                    parameters.Add("api_sig", signature);

                    return this.UploadData(stream, fileName, uploadUri, parameters);
                }
        /// <summary>
        /// Submits a http multipart data request to the specified uri.
        /// </summary>
        /// <param name="imageStream">Stream containing the image data.</param>
        /// <param name="fileName">Name of the file being uploaded.</param>
        /// <param name="uploadUri">The url to upload to.</param>
        /// <param name="parameters">The multipart parameters to send.</param>
        /// <returns>The response text.</returns>
                private string UploadData(
            System.IO.Stream imageStream,
            string fileName,
            Uri uploadUri,
            Dictionary<string, string> parameters)
        {
            // The boundary is a fixed prefix plus the current local time to the second.
            string boundary = "FLICKR_MIME_" + DateTime.Now.ToString("yyyyMMddhhmmss",
                DateTimeFormatInfo.InvariantInfo);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uploadUri);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ContentType = "multipart/form-data; boundary=" + boundary;

            string[] keys = new string[parameters.Keys.Count];
            parameters.Keys.CopyTo(keys, 0);

            // Fields are written in sorted key order; this is separate from the signature, which
            // was computed on its own sorted copy.
            Array.Sort(keys);

            MemoryStream requestPrefixStream = new MemoryStream();
            // UTF8Encoding(false) writes no byte order mark, so the body begins exactly at the
            // first boundary line.
            StreamWriter swr = new StreamWriter(requestPrefixStream, new UTF8Encoding(false));

            // Each field is written as a boundary line, a Content-Disposition header naming the
            // key, a blank line, then the value.
            foreach (string _key in keys)
            {
                swr.Write("--" + boundary + "\r\n");
                swr.Write("Content-Disposition: form-data; name=\"" + _key + "\"\r\n");
                swr.Write("\r\n");
                swr.Write(parameters[_key] + "\r\n");
            }

            // The photo part header comes last and is left open for the image bytes, which are
            // sent from a separate array. The part always claims image/jpeg, whatever the file
            // holds.
            swr.Write("--" + boundary + "\r\n");
            swr.Write("Content-Disposition: form-data; name=\"photo\"; filename=\"" + fileName + "\"\r\n");
            swr.Write("Content-Type: image/jpeg\r\n");
            swr.Write("\r\n");

            // Flush moves the writer's buffered text into the MemoryStream; without it ToArray
            // would miss the end of the headers.
            swr.Flush();

            byte[] requestPrefix = requestPrefixStream.ToArray();
            requestPrefixStream.Dispose();

            byte[] binaryImageData = StreamToBytes(imageStream);

            // CRLF ends the image data, then the boundary followed by two dashes closes the
            // multipart body.
            byte[] requestSuffix = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

            // The declared length must equal the sum of the three arrays and must be set before
            // GetRequestStream, because the body is sent with this Content-Length.
            request.ContentLength = requestPrefix.Length + binaryImageData.Length + requestSuffix.Length;

            using (Stream executeStream = request.GetRequestStream())
            {
                executeStream.Write(requestPrefix, 0, requestPrefix.Length);
                executeStream.Write(binaryImageData, 0, binaryImageData.Length);
                executeStream.Write(requestSuffix, 0, requestSuffix.Length);
                executeStream.Flush();
            }

            // There is no try here, so a WebException for an error status or timeout propagates;
            // UploadPicture turns it into null.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream responseStream = response.GetResponseStream();
            StreamReader srd = new StreamReader(responseStream);
            string result = srd.ReadToEnd();
            srd.Close();

            return result;
        }
		
		/// <summary>Converts a stream to a byte array.
		/// </summary>
		/// <param name="stream">The stream to convert</param> 
        /// <returns>byte array representation of the stream.</returns>
        public byte[] StreamToBytes(System.IO.Stream stream)
        {
            // The buffer is sized from stream.Length, so the stream must support Length and be
            // positioned at its start for the buffer to hold the whole content.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            // Rewinding lets the caller read the same stream again from the beginning.
            stream.Seek(0, SeekOrigin.Begin);

            return buffer;
        }



       

        /// <summary>
        /// Reads BaseDirectory plus sysdata\name.act with the system default encoding and returns
        /// its trimmed text, or an empty string when the file does not exist; writeSaveFile uses
        /// the same path and encoding.
        /// </summary>
        public string readSaveFile(string _fileName)
        {

            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\" + _fileName + ".act"))
            {
                string addressSave = AppDomain.CurrentDomain.BaseDirectory;
                FileStream fs = new FileStream(addressSave + "sysdata\\" + _fileName + ".act", FileMode.Open);
                StreamReader sr = new StreamReader(fs, Encoding.Default);
                string str = sr.ReadToEnd().Trim();

                sr.Close();
                fs.Close();
                return str;

            }

            return "";

        }

        public void writeSaveFile(string _fileName, string _str)
        {

            // Creates the file if needed at the same path readSaveFile reads; the sysdata folder
            // must already exist or FileStream throws.
            FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\" + _fileName + ".act", FileMode.OpenOrCreate);
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);
            fs.Seek(0, SeekOrigin.Begin);
            // Truncating to zero before writing means a shorter value fully replaces the old
            // content instead of leaving the old tail bytes behind.
            fs.SetLength(0);
            sw.Write(_str);

            sw.Close();
            fs.Close();
        }


    }
}
