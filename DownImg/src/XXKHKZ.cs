/*
 * Fetches one product's data from the 1688 open API and related web pages, writes descriptions,
 * sizes and colour data into a shared DataRow, then downloads the product's main, colour and
 * detail images on background threads. The constructor takes the product id, source link and image
 * folder from the row. get1688productjson fills productjson, but only after the push-sync call in
 * hh_ifsendimgtogys succeeds. getjd must run after that: it parses productjson into tempimgs1688,
 * tempskus1688 and rContentImgUrls and starts the download threads. Those threads share the faniip
 * counters and update the row under a lock on its table. Any thread that finds the done counts
 * reaching the totals marks the row finished and saves its state.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Data;
using System.Collections;
using System.Net;
using System.Net.Cache;
using System.Threading;
using System.Drawing;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows;

namespace DownImg
{
    /// <summary>
    /// Per-product worker holding the parsed image tables and progress counters. getjd and the
    /// download threads it starts all read and write the same instance.
    /// </summary>
    class XXKHKZ
    {
        //后端数据库2
        private DataRow temprow;
        /// <summary>
        /// Local folder for this product's images. Every saved file path is this folder plus a
        /// backslash and a file name, for example folder + "\\Azt00.jpg".
        /// </summary>
        public string channelfilepath;
        /// <summary>
        /// Source page link. get1688pageshuju fetches it to read the title and price meta tags.
        /// </summary>
        public string oriurl;
        /// <summary>
        /// One row per main image: [i,0] is the download URL and [i,1] the local file path. It
        /// stays null until getjd runs with img1 set and the image list is not empty.
        /// </summary>
        public string[,] tempimgs1688;
        /// <summary>
        /// One row per distinct first-attribute value among the SKUs. [i,0] is the image URL or
        /// empty, [i,1] the local path, [i,2] the cleaned Chinese name and [i,3] the English name
        /// or empty. getjd sets it to null at the start of each colour pass.
        /// </summary>
        public string[,] tempskus1688;
        
        //后端数据库1688
        private JObject tempjson = new JObject();
        //产品编码
        public string productId = "";
        /// <summary>
        /// Raw HTML of the source page as last read by get1688pageshuju. It is empty when that
        /// fetch failed.
        /// </summary>
        private string tempori = "";

        //最终的1688json
        public JObject productjson = new JObject();

        /// <summary>
        /// Field initializers read these from MainWindow when the instance is created. The app key
        /// is appended to every API path, and the security key is the HMAC secret used by
        /// BulidAPISignUrl.
        /// </summary>
        private string myclient0818_appkey = MainWindow.my1688id;
        private string myclient0818_securitykey = MainWindow.my1688key;
        /// <summary>
        /// Paths of colour images that received drawn text. saveColorImg adds them under the table
        /// lock, and mergeColorImgs consumes them four at a time.
        /// </summary>
        public List<string> colorMarkedImgs = new List<string>();
        /// <summary>
        /// Number of colour entries that have an image URL. getjd only adds to it and never resets
        /// it, so calling getjd twice counts those entries again.
        /// </summary>
        private int qni1688 = 0;
        /// <summary>
        /// Detail image URLs, de-duplicated and only .jpg. Each carries a "?tnm=dNN" suffix giving
        /// its 1-based position.
        /// </summary>
        public ArrayList rContentImgUrls = new ArrayList();
        /// <summary>
        /// Distinct second-attribute values from the SKUs. If no colour got an English name and no
        /// second attribute was found, it holds the first-attribute values instead. get_lazada_kys
        /// reads it.
        /// </summary>
        private string[] pliuip2 = null;
        /// <summary>
        /// Progress slots: 0 main done, 1 main total, 2 colour done, 3 colours with an image, 4
        /// colour total, 5 detail done, 6 detail total, 7 colours given an English name. The done
        /// slots grow even after a final failed attempt, so done sums still reach the totals when
        /// downloads fail.
        /// </summary>
        private int[] faniip = new int[8];
        /// <summary>
        /// Plain-text description built from the product HTML. getjd appends to it rather than
        /// replacing it.
        /// </summary>
        private string pdes1688 = "";
        /// <summary>
        /// Comma-separated sizes that get_lazada_kys uses only when pliuip2 is null and this text
        /// is longer than one character.
        /// </summary>
        private string lazada2sizes = "";

        /// <summary>
        /// Copies the row's local image folder, source link and product id into fields. The row is
        /// kept because getjd and the download threads write their results back into it.
        /// </summary>
        public XXKHKZ(DataRow odrow, JObject ojson)
        {
            tempjson = ojson;
            temprow = odrow;
            channelfilepath = odrow["plocalimgpath"].ToString();
            oriurl = odrow["poriglink"].ToString();
            productId = odrow["ppid"].ToString();
        }
        
        #region 第一步，获取在线状态
        /// <summary>
        /// Loads product info into productjson and reports the listing state as a code. "0" means
        /// status published or online; "-4" any other status; "-3" productInfo present without a
        /// status; "-1" any request or parse exception; "-2" empty id or a failed push-sync call.
        /// </summary>
        public string get1688productjson()
        {

            // The && short-circuits, so the push-sync call is made only for a non-empty id. If it
            // fails, the caller gets the same "-2" as for a missing id.
            if (productId != "" && hh_ifsendimgtogys())
            {
                Dictionary<string, string> paramDic = new Dictionary<string, string>();
                paramDic.Add("productId", productId);
                string yeah_access_token5 = MainWindow.user1688AccessToken;
                paramDic.Add("access_token", yeah_access_token5);
                string apiInfo5 = "http://gw.open.1688.com/openapi/";
                // The signature covers this path plus the sorted parameters. The query string
                // built below must carry exactly the same values, or the gateway will compute a
                // different signature.
                string urlPath5 = "param2/" + "1" + "/com.alibaba.product/alibaba.cross.productInfo/" + myclient0818_appkey;
                string buildsign5 = BulidAPISignUrl(urlPath5, paramDic, myclient0818_securitykey);
                // The dictionary is only needed for signing. The request URL below is assembled by
                // hand from the same values.
                paramDic.Clear();
                string APIurl5 = apiInfo5 + urlPath5 + "?productId=" + productId+"&access_token=" + yeah_access_token5 + "&_aop_signature=" + buildsign5;
                try
                {
                    HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(APIurl5);
                    myReq.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                    myReq.Credentials = CredentialCache.DefaultCredentials;
                    myReq.Timeout = 8000;
                    WebResponse wr = myReq.GetResponse();
                    Stream receiveStream = wr.GetResponseStream();
                    StreamReader reader = new StreamReader(receiveStream, Encoding.UTF8);
                    string content5 = reader.ReadToEnd();
                    // Overwrites the push-sync response that hh_ifsendimgtogys left in
                    // productjson.
                    productjson = (JObject)JsonConvert.DeserializeObject(content5);
                    // If the response has no productInfo at all, indexing into null throws and the
                    // catch returns "-1". Only a productInfo without a status reaches "-3".
                    if (productjson["productInfo"][@"status"] == null)
                    {
                        return "-3";
                    }

                    // These two status strings are the only ones treated as live. Anything else,
                    // including an empty string, gives "-4".
                    if (productjson["productInfo"][@"status"].ToString() == "published" || productjson["productInfo"][@"status"].ToString() == "online")
                    {
                        return "0";
                    }
                    else
                    {
                        return "-4";
                    }
                }
                catch
                {
                    return "-1";
                }
            }
            else
            {
                return "-2";
            }
        }
        //发送铺货
        public bool hh_ifsendimgtogys()
        {
            if (productId != "")
            {
                Dictionary<string, string> paramDic = new Dictionary<string, string>();
                paramDic.Add("productIdList", "["+ productId+"]");
                string yeah_access_token5 = MainWindow.user1688AccessToken;
                paramDic.Add("access_token", yeah_access_token5);
                string apiInfo5 = "http://gw.open.1688.com/openapi/";
                string urlPath5 = "param2/" + "1" + "/com.alibaba.product.push/alibaba.cross.syncProductListPushed/" + myclient0818_appkey;
                string buildsign5 = BulidAPISignUrl(urlPath5, paramDic, myclient0818_securitykey);
                paramDic.Clear();
                string APIurl5 = apiInfo5 + urlPath5 + "?productIdList=["+ productId + "]&access_token=" + yeah_access_token5 + "&_aop_signature=" + buildsign5;
                try
                {
                    HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(APIurl5);
                    myReq.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                    myReq.Credentials = CredentialCache.DefaultCredentials;
                    myReq.Method = "GET";
                    myReq.Timeout = 8000;
                    WebResponse wr = myReq.GetResponse();
                    Stream receiveStream = wr.GetResponseStream();
                    StreamReader reader = new StreamReader(receiveStream, Encoding.UTF8);
                    string content5 = reader.ReadToEnd();
                    productjson = (JObject)JsonConvert.DeserializeObject(content5);

                    // A response without a "result" node throws here, and the empty catch turns
                    // that into false.
                    if (productjson["result"][@"success"] != null && (bool)productjson["result"][@"success"] == true)
                    {
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }
        /// <summary>
        /// Same return codes as get1688productjson, but it uses the agent product endpoint and
        /// skips the push-sync precondition. Note the parameter name productID and the extra
        /// webSite value.
        /// </summary>
        public string get1688productjson_red()
        {
            if (productId != "")
            {
                Dictionary<string, string> paramDic = new Dictionary<string, string>();
                paramDic.Add("productID", productId);
                paramDic.Add("webSite", "1688");
                string curr_access_token3 = MainWindow.user1688AccessToken;
                paramDic.Add("access_token", curr_access_token3);
                string urlPath3 = "param2/" + "1" + "/com.alibaba.product/alibaba.agent.product.get/" + myclient0818_appkey;
                string buildsign3 = BulidAPISignUrl(urlPath3, paramDic, myclient0818_securitykey);
                paramDic.Clear();
                // The hand-built query must repeat productID, webSite and access_token exactly as
                // they were signed above.
                string APIurl3 = "http://gw.open.1688.com/openapi/" + "param2/" + "1" + "/com.alibaba.product/alibaba.agent.product.get/" + myclient0818_appkey + "?productID=" + productId + "&webSite=1688&access_token=" + curr_access_token3 + "&_aop_signature=" + buildsign3;
                try
                {
                    HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(APIurl3);
                    myReq.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                    myReq.Credentials = CredentialCache.DefaultCredentials;
                    myReq.Timeout = 8000;
                    WebResponse wr = myReq.GetResponse();
                    Stream receiveStream = wr.GetResponseStream();
                    StreamReader reader = new StreamReader(receiveStream, Encoding.UTF8);
                    string content3 = reader.ReadToEnd();
                    productjson = (JObject)JsonConvert.DeserializeObject(content3);
                    if (productjson["productInfo"][@"status"] == null)
                    {
                        return "-3";
                    }
                    if (productjson["productInfo"][@"status"].ToString() == "published" || productjson["productInfo"][@"status"].ToString() == "online")
                    {
                        return "0";
                    }
                    else
                    {
                        return "-4";
                    }
                }
                catch
                {
                    return "-1";
                }
            }
            else
            {
                return "-2";
            }
        }
        #endregion

        #region 第二步，获取关键数据
        /// <summary>
        /// Parses productjson into the image and colour tables for the flags that are set, then
        /// fills the row's description and editor fields under the table lock. It sets the download
        /// wait time, and when MainWindow.downAllImg is true, starts one thread group per image
        /// type that produced data. Nothing happens when productjson or its productInfo is null.
        /// </summary>
        public void getjd(bool img1, bool img2, bool img3)
        {
            bool rlr1 = false;
            bool rlr2 = false;
            bool rlr3 = false;
            if (productjson != null)
            {
                if (productjson["productInfo"] != null)
                {
                    //处理原图
                    if (img1 == true)
                    {
                        // Reads the image array without a guard. A productInfo lacking the "image"
                        // node throws out of getjd.
                        if (((JArray)productjson["productInfo"]["image"][@"images"]).Count > 0)
                        {
                           JArray ssizes = (JArray)productjson["productInfo"]["image"][@"images"];

                            tempimgs1688 = new String[ssizes.Count, 2];
                            // faniip[1] is set to the main-image count here. It is also the loop
                            // bound and later counts toward the download total.
                            faniip[1] = ssizes.Count;
                            for (int i = 0; i < faniip[1]; i++)
                            {
                                string tempi = "";
                                // The first five images get an "A" prefix and the rest a "C"
                                // prefix, with two-digit indexes. Index 3 gives "Azt03.jpg" and
                                // index 7 gives "Czt07.jpg".
                                if (i < 5)
                                {
                                    tempi = "Azt" + i.ToString("0#") + ".jpg";
                                }
                                else
                                {
                                    tempi = "Czt" + i.ToString("0#") + ".jpg";
                                }

                                tempimgs1688[i, 0] = ssizes[i].ToString().Trim();
                                // Relative image paths are turned into full URLs by prefixing the
                                // CDN host.
                                if (!tempimgs1688[i, 0].StartsWith("http"))
                                {
                                    tempimgs1688[i, 0] = "http://cbu01.alicdn.com/" + tempimgs1688[i, 0];
                                }
                                tempimgs1688[i, 1] = channelfilepath + "\\" + tempi;
                            }
                            rlr1 = true;
                            // The first main image URL becomes the row's representative image.
                            temprow["pimgurl"] = tempimgs1688[0, 0];
                        }
                        else
                        {
                           rlr1 = false;
                        }
                    }

                    if (img2 == true)
                    {
                        tempskus1688 = null;
                        List<string> tempchcolors = new List<string>();
                        List<string> jmcolor = new List<string>();
                        Dictionary<string, string> dict1688img = new Dictionary<string, string>();
                        // Example SKUs (red,S), (red,M), (blue,S) give tempchcolors [red, blue]
                        // and jmcolor [S, M]. Only the first SKU seen for each first-attribute
                        // value supplies that colour's image URL.
                        if (productjson["productInfo"]["skuInfos"]!=null && ((JArray)productjson["productInfo"]["skuInfos"]).Count > 0)
                        {
                            JArray tempskus = (JArray)productjson["productInfo"]["skuInfos"];
                            for (int i = 0; i < tempskus.Count; i++)
                            {
                                if (((JArray)tempskus[i]["attributes"]).Count > 0)
                                {
                                    if (tempskus[i]["attributes"][0][@"attributeValue"] != null)
                                    {
                                        string temppp = ((tempskus[i]["attributes"][0][@"attributeValue"])).ToString().Trim();
                                        if (!tempchcolors.Contains(temppp))
                                        {
                                            tempchcolors.Add(temppp);
                                            if(tempskus[i]["attributes"][0][@"skuImageUrl"] != null)
                                            {
                                                string tempp = (tempskus[i]["attributes"][0][@"skuImageUrl"]).ToString().Trim();
                                                if (!tempp.StartsWith("http"))
                                                {
                                                    tempp = "http://cbu01.alicdn.com/" + tempp;
                                                }
                                                // The dictionary key is the colour name, and the
                                                // value is its image URL or "" when the SKU has
                                                // none. Duplicates cannot occur because of the
                                                // Contains check above.
                                                dict1688img.Add(temppp, tempp);
                                            }
                                            else
                                            {
                                                dict1688img.Add(temppp, "");
                                            }
                                            
                                        }
                                        // The second attribute is read only for SKUs whose first
                                        // attributeValue exists, because this block sits inside
                                        // that check.
                                        if (((JArray)tempskus[i]["attributes"]).Count > 1)
                                        {
                                            if (tempskus[i]["attributes"][1][@"attributeValue"] != null)
                                            {
                                                string tempkk = (tempskus[i]["attributes"][1][@"attributeValue"]).ToString().Trim();
                                                if (!jmcolor.Contains(tempkk))
                                                {
                                                    jmcolor.Add(tempkk);
                                                }
                                            }
                                        }
                                    }
                                }

                            }

                            if (dict1688img.Count > 0)
                            {
                                int tempik = -1;
                                int tempiz = dict1688img.Count();
                                // Columns: 0 URL, 1 local path, 2 cleaned name, 3 English name.
                                // All four start as "" so later code can compare against ""
                                // without null checks.
                                tempskus1688 = new String[tempiz, 4];
                                foreach (KeyValuePair<string, string> kvp in dict1688img)
                                {
                                    tempik += 1;
                                    tempskus1688[tempik, 0] = "";
                                    tempskus1688[tempik, 1] = "";
                                    tempskus1688[tempik, 2] = "";
                                    tempskus1688[tempik, 3] = "";

                                    if (!string.IsNullOrEmpty(kvp.Value))
                                    {
                                        // rlr2 becomes true only when at least one colour has an
                                        // image, which is what later allows the colour download
                                        // group to start.
                                        qni1688++;
                                        tempskus1688[tempik, 0] = kvp.Value;
                                        rlr2 = true;
                                    }

                                    if (!string.IsNullOrEmpty(kvp.Key))
                                    {
                                        // Strips a fixed set of Chinese filler words. The regex
                                        // then keeps only CJK characters, Latin letters, digits
                                        // and whitespace.
                                        string colorName = kvp.Key.Replace("色", "").Replace("的", "").Replace("款", "").Replace("如图", "").Replace("图片", "").Replace("图", "").Trim();
                                        string dd = Regex.Replace(colorName, "[^\\u4E00-\\u9FFFA-Za-z0-9\\s]+", "").Trim();
                                        tempskus1688[tempik, 2] = dd;
                                        // File names use a 1-based index. The second entry with
                                        // cleaned name "abc" becomes "Bys02abc.jpg".
                                        string tempjjj = "Bys" + (tempik + 1).ToString("0#") + tempskus1688[tempik, 2] + ".jpg";
                                        tempskus1688[tempik, 1] = channelfilepath + "\\" + tempjjj;
                                    }
                                }


                                faniip[4] = tempiz;
                                faniip[3] = qni1688;

                                //这里颜色匹配
                                if (ColorMatch.syscolor != "")
                                {
                                    List<string> jmcolor2 = new List<string>();
                                    int datafc = 0;
                                    // Runs only when ColorMatch.syscolor is not empty. It fills
                                    // the English name column and renames matched entries.
                                    for (int i = 0; i < tempskus1688.GetLength(0); i++)
                                    {
                                        string tk1 = tempskus1688[i, 2];
                                        if (string.IsNullOrEmpty(tk1))
                                        {
                                            // An entry whose cleaned name came out empty gets a
                                            // numbered placeholder name, for example index 0
                                            // becomes suffix "01". It gets no English lookup and
                                            // keeps its previous path.
                                            tempskus1688[i, 2] = "未知色" + (i + 1).ToString("0#");
                                            continue;
                                        }
                                        // jmcolor2 holds English names already assigned, passed to
                                        // getENcolor3 along with each Chinese name.
                                        string tk2 = ColorMatch.getENcolor3(tk1, jmcolor2).Trim();
                                        if (tk2 != "")
                                        {
                                            datafc++;
                                            jmcolor2.Add(tk2);
                                            tempskus1688[i, 3] = tk2;
                                            // Matched entries are renamed with a zero-based index
                                            // and the English name in title case without spaces or
                                            // "&". Index 1, name "abc", English "light blue" gives
                                            // "Bys01abc_LightBlue.jpg".
                                            string tempkk = "Bys" + i.ToString("0#") + tempskus1688[i, 2] + "_" + upperFirstWords(tempskus1688[i, 3].Replace("&", "")) + ".jpg";
                                            tempskus1688[i, 1] = channelfilepath + "\\" + tempkk;
                                        }

                                    }
                                    faniip[7] = datafc;
                                    jmcolor2.Clear();

                                    // When no colour matched and no second attribute exists, the
                                    // first-attribute values are used as the size list for
                                    // get_lazada_kys.
                                    if (datafc == 0 && jmcolor.Count < 1)
                                    {
                                        jmcolor = tempchcolors;
                                    }
                                }
                            }


                            if (jmcolor.Count > 0)
                            {
                                pliuip2 = jmcolor.ToArray();
                            }
                        }

                    }


                    if (img3 == true)
                    {
                        //页面和属性

                        string links = "";
                        // Descriptions of 10 characters or fewer are treated as empty, and no
                        // detail images are collected from them.
                        if (productjson["productInfo"][@"description"] != null)
                        {
                            if (productjson["productInfo"][@"description"].ToString().Length > 10)
                            {
                                int hfyunip3 = 0;
                                rlr3 = false;
                                links = productjson["productInfo"][@"description"].ToString();

                                // Extra detail HTML from the offer widget page is fetched and
                                // scanned for images together with the API description.
                                string hfyunss = getDetailDescHtml(productId);

                                // Anchor elements are removed first, so images wrapped in links
                                // are not collected and link text does not reach the plain-text
                                // description.
                                links = Regex.Replace(links, "<a.*?</a>", "").Trim();



                                Regex reg = new Regex("<img\\b[^<>]*?\\bsrc[\\s\\t\\r\\n]*=[\\s\\t\\r\\n]*[\"']?[\\s\\t\\r\\n]*(?<imgUrl>[^\\s\\t\\r\\n\"'<>]*)[^<>]*?/?[\\s\\t\\r\\n]*>", RegexOptions.IgnoreCase);
                                // Backslashes are removed before matching so escaped quotes in the
                                // fetched HTML do not break the src capture.
                                MatchCollection mc = reg.Matches((links + hfyunss).Replace("\\", ""));
                                if (mc.Count > 0)
                                {
                                    rContentImgUrls.Clear();
                                    foreach (Match di in mc)
                                    {
                                        // Drops the query string and any "_.webp" suffix, then
                                        // keeps only .jpg URLs. Protocol-relative ones such as
                                        // "//host/x.jpg" get "http:" prepended.
                                        string dtemp = di.Groups["imgUrl"].Value.Split('?')[0].Trim().Replace("_.webp", "");
                                        if (dtemp.ToLower().EndsWith(".jpg"))
                                        {
                                            if (!dtemp.ToLower().StartsWith("http"))
                                            {
                                                dtemp = "http:" + dtemp;
                                            }

                                            if (!rContentImgUrls.Contains(dtemp))
                                            {
                                                rContentImgUrls.Add(dtemp);
                                            }
                                        }

                                    }
                                    if (rContentImgUrls.Count > 0)
                                    {
                                        for (int i = 0; i < rContentImgUrls.Count; i++)
                                        {
                                            hfyunip3++;
                                            // Each URL is tagged with its position. The third URL
                                            // ends with "?tnm=d03".
                                            rContentImgUrls[i] = rContentImgUrls[i] + "?tnm=d" + hfyunip3.ToString("0#");
                                        }

                                        rlr3 = true;
                                        faniip[6] = hfyunip3;
                                    }
                                    else
                                    {
                                       rlr3 = false;
                                    }
                                }
                                else
                                {
                                    rlr3 = false;
                                }
                                // The following steps turn the description HTML into text: table
                                // cells become tabs, block ends and br tags become line breaks,
                                // entities become spaces and remaining tags are stripped.
                                links = Regex.Replace(links, "<td.*?>", @"<td>");
                                links = Regex.Replace(links, @"<td>(.*?)</p>(.*?)</td>", "\t$1$2\t");
                                links = links.Replace(@"</div>", "\r\n").Replace(@"</p>", "\r\n").Replace(@"<tr>", "\r\n").Replace(@"<td>", "\t").Replace(@"</td>", "\t").Replace(@"&lsquo;", " ").Replace(@"&lrquo;", " ");
                                links = Regex.Replace(links, @"<br.*?>", "\r\n");
                                links = Regex.Replace(links, @"&[^\s].*?;", @" ");
                                links = Regex.Replace(links, @"<.*?>", "").Trim();

                                // Keeps only trimmed lines longer than two characters that do not
                                // contain an image tag.
                                String[] strArr = links.Split(new Char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                                List<string> links2 = new List<string>();
                                foreach (String str in strArr)
                                {
                                    if (str.Trim() != "" && str.Trim().Length > 2 && !str.Contains("<img"))
                                    {
                                        links2.Add(str.Trim());
                                    }
                                }
                                pdes1688 += String.Join("\r\n", links2.ToArray());
                            }
                            else
                            {
                                rlr3 = false;
                            }
                        }
                        else
                        {
                            rlr3 = false;
                        }
                         
                    }

                    // Locked on the table because download threads from this and possibly other
                    // workers write rows of the same table concurrently.
                    lock (temprow.Table)
                    {
                        // Existing descriptions in the row are kept; only empty ones are filled
                        // from pdes1688.
                        if (string.IsNullOrEmpty(temprow["pdescription"].ToString()))
                            {
                            temprow["pdescription"] = pdes1688;
                            }
                        if (string.IsNullOrEmpty(temprow["lazadadescription"].ToString()))
                        {
                            // The Lazada description is the highlight text, a br tag, then the
                            // plain description with line feeds turned into br tags.
                            temprow["lazadadescription"] = temprow["lazadahighlight"].ToString()+"<br/>"+pdes1688.Replace("\n","<br/>");
                        }

                        
                        //以下是给编辑区域使用
                        temprow["psizes"] = get_lazada_kys();
                        temprow["pcolors"] = get_lazada_ysmc();
                        temprow["pcolormatch"] = get_lazada_ysbb();
                        temprow["punfanyiimgs"] = get_faniimgs();
                        // Shows matched colours over all colours. Five colours with three English
                        // names gives "[3/5]".
                        temprow["pfanyidcolors"] = "[" + faniip[7] + "/" + faniip[4] + "]";
                        temprow["porigimgsurl"] = getoriurlimgs();


                        
                        // The row is saved before pupedimg is set below, so the saved copy does
                        // not include the value computed in the next step.
                        upstatestr(temprow, "基本数据采集OK");
                        DBoprations.saveRowToDBprolist(temprow);
                        try
                        {
                            // Shows images remaining over images in total. With 6 main, 3 colour
                            // and 10 detail images, after 4 main and 2 colour are done it shows
                            // "[13/19]".
                            temprow["pupedimg"] = "[" + (faniip[1] + faniip[3] + faniip[6] - faniip[0] - faniip[2] - faniip[5]) + "/" + (faniip[1] + faniip[3] + faniip[6]) + "]";
                        }
                        catch { }
                    }


                    // The wait time is one unit per expected image plus 10. The same example gives
                    // 29; with no images it is 10.
                    if (faniip[1] + faniip[3] + faniip[6] > 0)
                    {
                        MainWindow.downImgWaitTime = (faniip[1] + faniip[3] + faniip[6]) + 10;
                    }
                    else
                    {
                        MainWindow.downImgWaitTime = 10;
                    }

                    if (MainWindow.downAllImg == true)
                    {
                        //按照图片类型开启三类不同下载线程
                        if (!Directory.Exists(channelfilepath))
                        {
                            Directory.CreateDirectory(channelfilepath);
                            Directory.CreateDirectory(channelfilepath + "\\Trash");
                        }
                        // Each started group raises StartNewTask.waitDownImgCount once here. The
                        // thread that handles that group's last item lowers it again.
                        if (img2 == true && rlr2 == true)
                        {
                            hv1dupszimgs();
                            Interlocked.Increment(ref StartNewTask.waitDownImgCount);
                        }
                        if (img1 == true && rlr1 == true)
                        {
                            hv4dupszimgs();
                            Interlocked.Increment(ref StartNewTask.waitDownImgCount);
                        }
                        if (img3 == true && rlr3 == true)
                        {
                            hv5dupszimgs();
                            Interlocked.Increment(ref StartNewTask.waitDownImgCount);
                        }

                    }


                }


            }



        }

        /// <summary>
        /// Requests the offer widget JSONP, pulls the first detail_url value out of it, fetches
        /// that page and returns its body with every "https" turned into "http". It returns "" when
        /// there is no match or on any error.
        /// </summary>
        private string getDetailDescHtml(string offerId)
        {
            string webStr = "https://laputa.1688.com/offer/ajax/widgetList.do?callback=jQuery17209&data=offerdetail_ditto_offerSatisfaction%2Cofferdetail_ditto_postage&offerId=" + offerId;
            try
            {
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(webStr);
                //用于身份验证的证书
                myReq.Credentials = CredentialCache.DefaultCredentials;
                myReq.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                myReq.Accept = "*/*";
                myReq.KeepAlive = true;
                myReq.Headers.Add("Accept-Language", "zh-cn,en-us;q=0.5");
                myReq.Timeout = 10000;
                if (!string.IsNullOrEmpty(AddCookie.my1688cookie))
                {
                    myReq.Headers.Add("cookie", AddCookie.my1688cookie);
                }
                WebResponse wr = myReq.GetResponse();
                string content = new StreamReader(wr.GetResponseStream(), Encoding.Default).ReadToEnd();
                // Captures the first quoted string after the key detail_url, for example
                // "//host/desc.html".
                string pattern = @"detail_url"".*?""(?<descData>.*?)""";
                Regex regex = new Regex(pattern, RegexOptions.Compiled);
                Match match = regex.Match(content);

                if (match.Success)
                {
                    try
                    {
                        // Forces plain http, then adds a scheme to protocol-relative links.
                        string u = match.Groups["descData"].Value.Trim().Replace("https", "http");
                        if (!u.StartsWith("http"))
                        {
                            u = "http:" + u;
                        }
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(u));
                        request.Timeout = 20000;
                        request.ReadWriteTimeout = 20000;
                        HttpWebResponse myResp = (HttpWebResponse)request.GetResponse();
                        Stream webs = myResp.GetResponseStream();
                        StreamReader js = new StreamReader(webs, Encoding.Default);
                        string rtstr = js.ReadToEnd();
                        js.Close();
                        webs.Close();
                        myResp.Close();
                        return rtstr.Replace("https", "http");
                    }
                    catch
                    { }

                }

            }
            catch
            { }
            return "";
        }

        //获得网址数据
        public string Getrurlcontent(string rurl)
        {
            if (string.IsNullOrEmpty(rurl))
            {
                return "";
            }
            try
            {
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(rurl);
                myReq.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                myReq.Accept = "*/*";
                myReq.KeepAlive = true;
                myReq.Headers.Add("Accept-Language", "zh-cn,en-us;q=0.5");
                if (!string.IsNullOrEmpty(AddCookie.my1688cookie))
                {
                    myReq.Headers.Add("cookie", AddCookie.my1688cookie);
                }
                HttpWebResponse myResp = (HttpWebResponse)myReq.GetResponse();
                Stream webs = myResp.GetResponseStream();
                StreamReader js = new StreamReader(webs, Encoding.Default);
                string rtstr = js.ReadToEnd();
                js.Close();
                webs.Close();
                myResp.Close();
                return rtstr;
            }
            catch
            {
                return "";
            }
        }
        //获得1688链接
        public string get1688pagejson()
        {

            if (productId != "")
            {
                string webStr = "https://laputa.1688.com/offer/ajax/widgetList.do?callback=jQuery17209&data=offerdetail_ditto_offerSatisfaction%2Cofferdetail_ditto_postage&offerId=" + productId;
                try
                {
                    HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(webStr);
                    //用于身份验证的证书
                    myReq.Credentials = CredentialCache.DefaultCredentials;
                    myReq.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                    myReq.Accept = "*/*";
                    myReq.KeepAlive = true;
                    myReq.Headers.Add("Accept-Language", "zh-cn,en-us;q=0.5");

                    myReq.Timeout = 8000;
                    if (!string.IsNullOrEmpty(AddCookie.my1688cookie))
                    {
                        myReq.Headers.Add("cookie", AddCookie.my1688cookie);
                    }
                    WebResponse wr = myReq.GetResponse();
                    string content = new StreamReader(wr.GetResponseStream(), Encoding.Default).ReadToEnd();

                    // Removes the callback name and surrounding parentheses: "jQuery17209({...})"
                    // becomes "{...}".
                    return content.Replace("jQuery17209", "").Trim().Trim("()".ToCharArray());
                }
                catch
                {
                    return "-1";
                }
            }
            else
            {
                return "-2";
            }
        }

        //获得retbuy数据
        public string get1688pageshuju()
        {

            if (productId != "")
            {

                tempori = Getrurlcontent(oriurl);

                if (string.IsNullOrEmpty(tempori))
                {
                    return "-1";
                }
                JObject json01 = new JObject();
                json01["title"] = "";
                json01["price"] = "999";


                string pattern1 = @"og:title""\s*?content=""(?<dtitle>.*?)""";
                Regex regex1 = new Regex(pattern1, RegexOptions.Compiled);
                Match match1 = regex1.Match(tempori);
                if (match1.Success)
                {
                    try
                    {
                        json01["title"] = match1.Groups["dtitle"].Value.Trim();
                    }
                    catch
                    {

                    }
                }
                string pattern2 = @"og:product:price""\s*?content=""(?<dprice>.*?)""";
                Regex regex2 = new Regex(pattern2, RegexOptions.Compiled);
                Match match2 = regex2.Match(tempori);
                if (match2.Success)
                {
                    try
                    {
                        json01["price"] = match2.Groups["dprice"].Value.Trim();
                    }
                    catch
                    {
                        json01["price"] = "999";
                    }
                }

                // Example result: {"title":"abc","price":"12.50"}, or the defaults for tags that
                // were not found.
                return JsonConvert.SerializeObject(json01);

            }
            else
            {
                return "-2";
            }
        }
        #endregion


        #region 第三步，下载关键数据
        //获得所有图片网址的组合
        private string getoriurlimgs()
        {
            List<string> tempimgsdraw = new List<string>();
            if (tempimgs1688 != null)
            {
                for (int i = 0; i < tempimgs1688.GetLength(0); i++)
                {
                    string tempimgoo = tempimgs1688[i, 0] + "?tnm=" + Path.GetFileNameWithoutExtension(tempimgs1688[i, 1]);
                    if (!tempimgsdraw.Contains(tempimgoo))
                    {
                        tempimgsdraw.Add(tempimgoo);
                    }
                }
            }
            if (tempskus1688 != null)
            {
                for (int i = 0; i < tempskus1688.GetLength(0); i++)
                {
                    if (tempskus1688[i, 0] != "")
                    {
                        string tempimgoo = tempskus1688[i, 0] + "?tnm=" + Path.GetFileNameWithoutExtension(tempskus1688[i, 1]);
                        if (!tempimgsdraw.Contains(tempimgoo))
                        {
                            tempimgsdraw.Add(tempimgoo);
                        }
                    }
                }
            }
            if (rContentImgUrls != null)
            {
                for (int i = 0; i < rContentImgUrls.Count; i++)
                {
                    if (!tempimgsdraw.Contains(rContentImgUrls[i].ToString()))
                    {
                        tempimgsdraw.Add(rContentImgUrls[i].ToString());
                    }
                }
            }
            // Comma-joined, so the result is "" when no table has entries.
            return string.Join(",", tempimgsdraw.ToArray());
        }

        //原图自动修剪美化
        private void newsb(string path0)
        {
            if (Directory.Exists(path0) == true)
            {
                ConvertImage.cutImg(path0, true, false);
                ConvertImage.cutImg(path0, true, true);
                ConvertImage.cutImg(path0, true, false);
                ConvertImage.AdjustToLarger(path0);
            }
        }


        //线程
        //下载原图
        private void hv4dupszimgs()
        {
            // Starts one background thread per main image and does not wait for any of them.
            // Progress is tracked only through faniip.
            Thread[] threads = new Thread[tempimgs1688.GetLength(0)];
            for (int j = 0; j < tempimgs1688.GetLength(0); j++)
            {
                DownAContentImg imgURL = new DownAContentImg(tempimgs1688[j, 0], tempimgs1688[j, 1], j);
                threads[j] = new Thread(downMainImg);
                threads[j].IsBackground = true;
                threads[j].Start(imgURL);
            }
        }

        /// <summary>
        /// Downloads one main image with up to three attempts two seconds apart. faniip[0] is
        /// incremented exactly once whether the image succeeded or finally failed, so the done
        /// total always reaches faniip[1].
        /// </summary>
        public void downMainImg(object threadNo11)
        {
            DownAContentImg sampo11 = (DownAContentImg)threadNo11;

            // The thread for the last index lowers the wait counter as soon as it starts, matching
            // the single increment made in getjd for this group.
            if (1 + sampo11.index == tempimgs1688.GetLength(0))
            {
                Interlocked.Decrement(ref StartNewTask.waitDownImgCount);
            }
            WebClientWithOutTime myWebClient = new WebClientWithOutTime();
            myWebClient.Headers.Add("User-Agent", "Chrome");
            try
            {
                myWebClient.DownloadFile(sampo11.webpath, sampo11.filepath);
                Interlocked.Increment(ref this.faniip[0]);
            }
            catch
            {
                Thread.Sleep(2000);
                try
                {
                    myWebClient.DownloadFile(sampo11.webpath, sampo11.filepath);
                    Interlocked.Increment(ref this.faniip[0]);
                }
                catch
                {
                    Thread.Sleep(2000);
                    try
                    {
                        myWebClient.DownloadFile(sampo11.webpath, sampo11.filepath);
                        Interlocked.Increment(ref this.faniip[0]);
                    }
                    catch
                    {
                        Interlocked.Increment(ref this.faniip[0]);
                    }
                }


            }
            myWebClient.Dispose();

            lock (temprow.Table)
            {
                // Status text lists the counters in slot order. For example "3/6, 1/3/5, 0/10"
                // means 3 of 6 main, 1 of 3 colour images out of 5 colours, and 0 of 10 detail
                // images.
                upstatestr(temprow, string.Format("{0}/{1}, {2}/{3}/{4}, {5}/{6}", this.faniip[0], this.faniip[1], this.faniip[2], this.faniip[3], this.faniip[4], this.faniip[5], this.faniip[6]));
                try
                {
                    temprow["pupedimg"] = "[" + (faniip[1] + faniip[3] + faniip[6] - faniip[0] - faniip[2] - faniip[5]) + "/" + (faniip[1] + faniip[3] + faniip[6]) + "]";
                }
                catch { }
                // Any thread that sees the done counts reach the totals marks the row finished and
                // saves its state. More than one thread may do this if counts finish together.
                if (this.faniip[0] + this.faniip[2] + this.faniip[5] >= this.faniip[1] + this.faniip[3] + this.faniip[6])
                {
                    upstatestr(temprow, "图片下载OK");
                    //只替换图片显示用
                    temprow["pupedimg"] = "[0/0]";
                    DBoprations.saveStateToDBprolist(temprow);
                }
            }

        }

        //生成缩略图
        private string makeThumbImg(string srcpath, string thumbpath)
        {
            if (!File.Exists(srcpath))
            {
                return "";
            }
            int thumbwidth = 100;
            Image srcimg = Image.FromFile(srcpath);
            // Integer division: a source much wider than 100 times its height gives height 0,
            // which the Bitmap constructor rejects.
            Bitmap thumbimg = new Bitmap(thumbwidth, thumbwidth * srcimg.Height / srcimg.Width);
            Graphics g = Graphics.FromImage(thumbimg);
            Rectangle srcrect = new Rectangle(0, 0, srcimg.Width, srcimg.Height);
            Rectangle destrect = new Rectangle(0, 0, thumbwidth, thumbimg.Height);
            g.InterpolationMode = InterpolationMode.Default;
            g.DrawImage(srcimg, destrect, srcrect, GraphicsUnit.Pixel);
            srcimg.Dispose();
            thumbimg.Save(thumbpath, ImageFormat.Jpeg);
            thumbimg.Dispose();
            if (File.Exists(thumbpath))
            {
                return thumbpath;
            }
            else
            {
                return "";
            }
        }

        //下载颜色图
        private void hv1dupszimgs()
        {
            // Starts one background thread per colour entry that has a URL. Entries without a URL
            // get no thread.
            Thread[] threads = new Thread[tempskus1688.GetLength(0)];
            for (int j = 0; j < tempskus1688.GetLength(0); j++)
            {
                if (tempskus1688[j, 0] == "")
                {
                    // When the last entry has no URL, no thread will reach the last index, so the
                    // group's wait counter is lowered here instead.
                    if (j + 1 == tempskus1688.GetLength(0))
                    {
                        Interlocked.Decrement(ref StartNewTask.waitDownImgCount);
                    }
                }
                else
                {
                    DownAContentImg imgURL = new DownAContentImg(tempskus1688[j, 0].ToString(), tempskus1688[j, 1].ToString(), j);
                    // MainWindow.markcolortext chooses between drawing the English name on the
                    // image and saving the download unchanged.
                    if (MainWindow.markcolortext == true)
                    {
                        threads[j] = new Thread(downColorImgMarked);
                    }
                    else
                    {
                        threads[j] = new Thread(downColorImg);
                    }
                    threads[j].IsBackground = true;
                    threads[j].Start(imgURL);
                }
            }
        }

        /// <summary>
        /// Downloads one colour image into memory with up to three attempts 1.5 seconds apart and
        /// hands it to saveColorImg. faniip[2] is counted once per entry whatever the outcome.
        /// </summary>
        public void downColorImgMarked(object threadNo12)
        {
            DownAContentImg sampo12 = (DownAContentImg)threadNo12;
            if (1 + sampo12.index == tempskus1688.GetLength(0))
            {
                Interlocked.Decrement(ref StartNewTask.waitDownImgCount);
            }
            WebClientWithOutTime myWebClient = new WebClientWithOutTime();
            myWebClient.Headers.Add("User-Agent", "Chrome");
            try
            {
                saveColorImg(new Bitmap(myWebClient.OpenRead(sampo12.webpath)), sampo12.index);
                Interlocked.Increment(ref this.faniip[2]);
            }
            catch
            {
                Thread.Sleep(1500);
                try
                {
                    saveColorImg(new Bitmap(myWebClient.OpenRead(sampo12.webpath)), sampo12.index);
                    Interlocked.Increment(ref this.faniip[2]);
                }
                catch
                {
                    Thread.Sleep(1500);
                    try
                    {
                        saveColorImg(new Bitmap(myWebClient.OpenRead(sampo12.webpath)), sampo12.index);
                        Interlocked.Increment(ref this.faniip[2]);
                    }
                    catch
                    {
                        Interlocked.Increment(ref this.faniip[2]);
                    }
                }
            }
            myWebClient.Dispose();

            lock (temprow.Table)
            {
                upstatestr(temprow, string.Format("{0}/{1}, {2}/{3}/{4}, {5}/{6}", this.faniip[0], this.faniip[1], this.faniip[2], this.faniip[3], this.faniip[4], this.faniip[5], this.faniip[6]));
                try
                {
                    temprow["pupedimg"] = "[" + (faniip[1] + faniip[3] + faniip[6] - faniip[0] - faniip[2] - faniip[5]) + "/" + (faniip[1] + faniip[3] + faniip[6]) + "]";
                }
                catch { }
                // Once every colour with an image has been processed, the marked images are
                // merged. Because faniip[2] keeps growing, later threads passing this check call
                // mergeColorImgs again on whatever is left.
                if (this.faniip[2] >= this.faniip[3])
                {
                    try
                    {
                        mergeColorImgs();
                        upstatestr(temprow, "已合并颜色图");
                    }
                    catch { }
                }
                if (this.faniip[0] + this.faniip[2] + this.faniip[5] >= this.faniip[1] + this.faniip[3] + this.faniip[6])
                {
                    upstatestr(temprow, "图片下载OK");
                    temprow["pupedimg"] = "[0/0]";
                    DBoprations.saveStateToDBprolist(temprow);
                }
            }
        }

        //保存颜色图，有英文颜色时写上颜色文字
        private void saveColorImg(Bitmap bmp, int index)
        {
            if (tempskus1688[index, 3].Trim() == "" || tempskus1688[index, 3].Trim() == "-")
            {
                bmp.Save(tempskus1688[index, 1], ImageFormat.Jpeg);
                bmp.Dispose();
            }
            else
            {
                Image markedimg = drawColorText(tempskus1688[index, 3], bmp);
                string dirpath = Path.GetDirectoryName(tempskus1688[index, 1]);
                string filename = Path.GetFileNameWithoutExtension(tempskus1688[index, 1]);
                if (!Directory.Exists(dirpath + "\\原图CI"))
                {
                    Directory.CreateDirectory(dirpath + "\\原图CI");
                }
                // An earlier copy is deleted first so the new save replaces it.
                if (File.Exists(dirpath + "\\原图CI\\" + filename + ".jpg"))
                {
                    File.Delete(dirpath + "\\原图CI\\" + filename + ".jpg");
                }
                bmp.Save(dirpath + "\\原图CI\\" + filename + ".jpg");
                if (markedimg != null)
                {
                    markedimg.Save(tempskus1688[index, 1], ImageFormat.Jpeg);
                    markedimg.Dispose();
                    // Locked because several colour threads add to this list at the same time.
                    lock (temprow.Table) colorMarkedImgs.Add(tempskus1688[index, 1]);
                }
                bmp.Dispose();
            }
        }

        /// <summary>
        /// Returns a copy of the image with the text drawn in yellow over a blue shadow offset by
        /// two pixels, near the top-left corner. The font size is a twelfth of the width with a
        /// minimum of 5: a 600-pixel image uses size 50. It returns null for a null image.
        /// </summary>
        public Image drawColorText(string colortext, Image srcimg)
        {
            if (srcimg == null)
            {
                return null;
            }
            // Drawing happens on a copy, so the caller's bitmap is left unchanged and can still be
            // saved as the original.
            Image newimg = new Bitmap(srcimg);
            Color forecolor = Color.Yellow;
            Color shadowcolor = Color.Blue;
            System.Drawing.Point textpoint = new System.Drawing.Point(1, 1);
            int fontsize = newimg.Width / 12;
            if (fontsize < 5)
            {
                fontsize = 5;
            }
            Graphics g = Graphics.FromImage(newimg);
            using (Font font = new Font("Verdana", fontsize))
            using (SolidBrush shadowbrush = new SolidBrush(shadowcolor), forebrush = new SolidBrush(forecolor))
            {
                g.DrawString(colortext, font, shadowbrush, new System.Drawing.Point(textpoint.X + 2, textpoint.Y + 2));
                g.DrawString(colortext, font, forebrush, textpoint);
            }
            g.Dispose();
            return newimg;
        }

        /// <summary>
        /// Same retry and progress handling as downColorImgMarked, but writes the download straight
        /// to the entry's path and never merges.
        /// </summary>
        public void downColorImg(object threadNo13)
        {
            DownAContentImg sampo13 = (DownAContentImg)threadNo13;
            if (1 + sampo13.index == tempskus1688.GetLength(0))
            {
                Interlocked.Decrement(ref StartNewTask.waitDownImgCount);
            }
            WebClientWithOutTime myWebClient = new WebClientWithOutTime();
            myWebClient.Headers.Add("User-Agent", "Chrome");
            try
            {
                myWebClient.DownloadFile(sampo13.webpath, sampo13.filepath);
                Interlocked.Increment(ref this.faniip[2]);
            }
            catch
            {
                Thread.Sleep(1500);
                try
                {
                    myWebClient.DownloadFile(sampo13.webpath, sampo13.filepath);
                    Interlocked.Increment(ref this.faniip[2]);
                }
                catch
                {
                    Thread.Sleep(1500);
                    try
                    {
                        myWebClient.DownloadFile(sampo13.webpath, sampo13.filepath);
                        Interlocked.Increment(ref this.faniip[2]);
                    }
                    catch
                    {
                        Interlocked.Increment(ref this.faniip[2]);
                    }
                }
            }
            myWebClient.Dispose();

            lock (temprow.Table)
            {
                try
                {
                    upstatestr(temprow, string.Format("{0}/{1}, {2}/{3}/{4}, {5}/{6}", this.faniip[0], this.faniip[1], this.faniip[2], this.faniip[3], this.faniip[4], this.faniip[5], this.faniip[6]));
                    temprow["pupedimg"] = "[" + (faniip[1] + faniip[3] + faniip[6] - faniip[0] - faniip[2] - faniip[5]) + "/" + (faniip[1] + faniip[3] + faniip[6]) + "]";
                }
                catch { }
                if (this.faniip[0] + this.faniip[2] + this.faniip[5] >= this.faniip[1] + this.faniip[3] + this.faniip[6])
                {
                    upstatestr(temprow, "图片下载OK");
                    temprow["pupedimg"] = "[0/0]";
                    DBoprations.saveStateToDBprolist(temprow);
                }
            }
        }

        //下载详情图，每个线程7张
        private void hv5dupszimgs()
        {
            Thread[] threads = new Thread[rContentImgUrls.Count / 7 + 1];
            int j = 0;
            while (j * 7 < rContentImgUrls.Count)
            {
                // Only the index is used by downContentImgs, which rebuilds each save path itself.
                DownAContentImg imgURL = new DownAContentImg(rContentImgUrls[j * 7].ToString(), channelfilepath + "\\d" + (j * 7 + 1).ToString("0#") + ".jpg", j);
                threads[j] = new Thread(downContentImgs);
                threads[j].IsBackground = true;
                threads[j].Start(imgURL);
                j++;
            }
        }

        /// <summary>
        /// Downloads the seven detail images starting at index × 7, each with up to three attempts
        /// one second apart. faniip[5] is counted once per image whatever the outcome.
        /// </summary>
        public void downContentImgs(object threadNo14)
        {
            DownAContentImg sampo14 = (DownAContentImg)threadNo14;
            int startno = sampo14.index * 7;
            int endno = startno + 7;
            // The chunk that reaches the end of the list lowers the group's wait counter once,
            // matching the increment in getjd.
            if (endno >= rContentImgUrls.Count)
            {
                endno = rContentImgUrls.Count;
                Interlocked.Decrement(ref StartNewTask.waitDownImgCount);
            }
            WebClientWithOutTime myWebClient = new WebClientWithOutTime();
            myWebClient.Headers.Add("User-Agent", "Chrome");
            for (int i = startno; i < endno; i++)
            {
                // Each image raises the wait counter while it is in progress and lowers it after
                // its status update.
                Interlocked.Increment(ref StartNewTask.waitDownImgCount);
                // Files are named by 1-based position, so index 0 is saved as "d01.jpg".
                string savepath = channelfilepath + "\\d" + (i + 1).ToString("0#") + ".jpg";
                try
                {
                    myWebClient.DownloadFile(rContentImgUrls[i].ToString(), savepath);
                    Interlocked.Increment(ref this.faniip[5]);
                }
                catch
                {
                    Thread.Sleep(1000);
                    try
                    {
                        myWebClient.DownloadFile(rContentImgUrls[i].ToString(), savepath);
                        Interlocked.Increment(ref this.faniip[5]);
                    }
                    catch
                    {
                        Thread.Sleep(1000);
                        try
                        {
                            myWebClient.DownloadFile(rContentImgUrls[i].ToString(), savepath);
                            Interlocked.Increment(ref this.faniip[5]);
                        }
                        catch
                        {
                            Interlocked.Increment(ref this.faniip[5]);
                        }
                    }
                }

                lock (temprow.Table)
                {
                    try
                    {
                        upstatestr(temprow, string.Format("{0}/{1}, {2}/{3}/{4}, {5}/{6}", this.faniip[0], this.faniip[1], this.faniip[2], this.faniip[3], this.faniip[4], this.faniip[5], this.faniip[6]));
                        temprow["pupedimg"] = "[" + (faniip[1] + faniip[3] + faniip[6] - faniip[0] - faniip[2] - faniip[5]) + "/" + (faniip[1] + faniip[3] + faniip[6]) + "]";
                    }
                    catch { }
                    if (this.faniip[0] + this.faniip[2] + this.faniip[5] >= this.faniip[1] + this.faniip[3] + this.faniip[6])
                    {
                        upstatestr(temprow, "图片下载OK");
                        temprow["pupedimg"] = "[0/0]";
                        DBoprations.saveStateToDBprolist(temprow);
                    }
                }
                Interlocked.Decrement(ref StartNewTask.waitDownImgCount);
            }
            myWebClient.Dispose();
        }

        //每4张颜色图合并为一张
        private void mergeColorImgs()
        {
            if (colorMarkedImgs == null)
            {
                return;
            }
            if (colorMarkedImgs.Count < 3)
            {
                return;
            }
            if (colorMarkedImgs.Count % 4 == 3)
            {
                string lastimg = colorMarkedImgs[colorMarkedImgs.Count - 1];
                colorMarkedImgs.Add(lastimg);
            }
            Image[] imgs = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                // A missing file leaves its slot null, and that null array entry is passed on to
                // ConvertImage.MergerImg.
                if (File.Exists(colorMarkedImgs[i]))
                {
                    Image fileimg = Image.FromFile(colorMarkedImgs[i]);
                    Image copyimg = new Bitmap(fileimg);
                    fileimg.Dispose();
                    imgs[i] = copyimg;
                }
            }
            Bitmap mergedimg = ConvertImage.MergerImg(800, 2, 2, imgs);
            if (mergedimg != null)
            {
                // The merged file is named after the first source plus a merge marker and a random
                // code, so repeated merges do not collide.
                string mergedpath = Path.ChangeExtension(colorMarkedImgs[0], null) + "合并X" + ConvertImage.CreateRandomCode() + ".jpg";
                if (File.Exists(mergedpath))
                {
                    File.Delete(mergedpath);
                }
                mergedimg.Save(mergedpath, ImageFormat.Jpeg);
                mergedimg.Dispose();
                // Sources are moved into Trash, replacing any file of the same name there. Errors
                // are ignored, so a file in use stays where it is.
                for (int i = 0; i < 4; i++)
                {
                    string imgpath = colorMarkedImgs[i];
                    if (File.Exists(imgpath))
                    {
                        string dirpath = Path.GetDirectoryName(imgpath);
                        if (!Directory.Exists(dirpath + "\\Trash"))
                        {
                            Directory.CreateDirectory(dirpath + "\\Trash");
                        }
                        try
                        {
                            File.Delete(dirpath + "\\Trash\\" + Path.GetFileName(imgpath));
                            File.Move(imgpath, dirpath + "\\Trash\\" + Path.GetFileName(imgpath));
                        }
                        catch { }
                    }
                }
            }
            // The four paths are removed even when no merged image was produced, so the recursion
            // always makes progress.
            for (int i = 0; i < 4; i++)
            {
                colorMarkedImgs.RemoveAt(0);
            }
            mergeColorImgs();
        }

        /// <summary>
        /// Returns the longest proper prefix of rrkp that occurs in both other strings, skipping
        /// prefixes that contain any of four listed markers. For "abcd" it tries "abc", "ab", then
        /// "a". It returns "" when nothing matches or rrkp is shorter than two characters.
        /// </summary>
        private string shuiyinInfo(string rrkp, string rrrxp, string rrrxp2)
        {
            if (rrkp.Length < 2)
            {
                return "";
            }
            for (int i = rrkp.Length - 1; i > 0; i--)
            {
                string tp1 = rrkp.Substring(0, i);
                if (tp1.Contains("深") || tp1.Contains("浅") || tp1.Contains("荧光") || tp1.Contains("淡"))
                {
                    continue;
                }
                if (rrrxp.Contains(tp1) && rrrxp2.Contains(tp1))
                {
                    return tp1;
                }

            }
            return "";
        }

        /// <summary>
        /// Returns the longest suffix of rrkp, starting after its first character and at least two
        /// characters long, that occurs in both other strings. For "abcd" it tries "bcd", then
        /// "cd". It returns "" for shorter input or no match.
        /// </summary>
        private string shuiyinInfo2(string rrkp, string rrrxp, string rrrxp2)
        {
            if (rrkp.Length < 3)
            {
                return "";
            }

            for (int i = 1; i < rrkp.Length - 1; i++)
            {
                string tp1 = rrkp.Substring(i);

                if (rrrxp.Contains(tp1) && rrrxp2.Contains(tp1))
                {
                    return tp1;
                }

            }
            return "";
        }
        /// <summary>
        /// Capitalizes each space-separated word, lower-cases the rest of it and joins the words
        /// without spaces: "light BLUE" becomes "LightBlue". Empty segments from repeated spaces
        /// are skipped.
        /// </summary>
        internal static string upperFirstWords(string ds1)
        {
            string tt1 = "";
            string[] tt0 = ds1.Split(' ');
            for (int i = 0; i < tt0.Length; i++)
            {
                if (tt0[i] != "")
                {
                    tt1 += tt0[i].Substring(0, 1).ToUpper() + tt0[i].Substring(1).ToLower();
                }
            }
            return tt1;
        }
        /// <summary>
        /// Writes a status text into the row's pstate column. It does nothing for a null row and
        /// ignores errors such as a missing column.
        /// </summary>
        public void upstatestr(DataRow odrows, string str)
        {
            if (odrows != null)
            {
                try
                {
                    odrows["pstate"] = str;
                }
                catch { }
            }
        }
        #endregion
        #region 第四步，获得数据集

        //左侧类目和页面属性借用的是本函数
        public string get_lazada_kys()
        {
            if (pliuip2 != null)
            {
                List<String> liutils = new List<String>();
                foreach (string s in pliuip2)
                {
                    if (s != "")
                    {
                        Regex reg1_3 = new Regex(@"[\^\[\]\-*×――()（）【】$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，,;；\""\‘\’“”≤]+");
                        string ptt = reg1_3.Replace(s, "").Trim().ToUpper();
                        if (ptt != "")
                        {
                            // Only values containing "XL" that are not already listed are
                            // rewritten to a single form, for example "2XL" becomes "XXL" and
                            // "XXXL" becomes "3XL". All other values are added as they are, even
                            // when repeated.
                            if (ptt.Contains("XL") && !liutils.Contains(ptt))
                            {
                                if (ptt.ToUpper() == "2XL")
                                {
                                    ptt = "XXL";
                                }
                                if (ptt.ToUpper() == "XXXL")
                                {
                                    ptt = "3XL";
                                }
                                if (ptt.ToUpper() == "XXXXL")
                                {
                                    ptt = "4XL";
                                }
                                if (ptt.ToUpper() == "XXXXXL")
                                {
                                    ptt = "5XL";
                                }
                                if (ptt.ToUpper() == "XXXXXXL")
                                {
                                    ptt = "6XL";
                                }
                                if (ptt.ToUpper() == "XXXXXXXL")
                                {
                                    ptt = "7XL";
                                }

                            }
                            liutils.Add(ptt);
                        }
                    }

                }
                return string.Join(", ", liutils.ToArray());
            }
            else
            {
                if (lazada2sizes.Length > 1)
                {
                    return string.Join(",", XWFSHY.XG6WapF8Cf(lazada2sizes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)));
                }
                else
                {
                    return "";
                }
            }
        }



   

        /// <summary>
        /// Serializes each colour entry as an object with an Id, Url, a one-item Paths array,
        /// ChName and EnName. It returns "" when the colour table is null.
        /// </summary>
        public string get_XXKHKZ_temp1688img()
        {
            if (tempskus1688 != null)
            {
                JArray test_tempimgarr = new JArray();
                for (int hfyt = 0; hfyt < tempskus1688.GetLength(0); hfyt++)
                {
                    JObject test_tempcor = new JObject();
                    // The Id is the current fraction-of-second digits plus the two-digit index:
                    // 0.1234 s and index 2 give "123402".
                    test_tempcor["Id"] = DateTime.Now.ToString("ffff")+ hfyt.ToString("0#");
                    test_tempcor["Url"] = tempskus1688[hfyt, 0];
                    test_tempcor["Paths"] = new JArray() { tempskus1688[hfyt, 1] };
                    test_tempcor["ChName"] = tempskus1688[hfyt, 2];
                    test_tempcor["EnName"] = tempskus1688[hfyt, 3];
                    test_tempimgarr.Add(test_tempcor);
                }
                return JsonConvert.SerializeObject(test_tempimgarr);
            }
            else
            {
                return "";
            }
        }
        #endregion


        /// <summary>
        /// Joins each colour's English name, or its Chinese name when there is no English one, with
        /// " , ". When both are empty, ll still holds the previous entry's text, so that text
        /// appears again.
        /// </summary>
        public string get_lazada_ysmc()
        {
            if (tempskus1688 != null)
            {
                string mergestr = "";
                string ll = "";
                for (int hfyt = 0; hfyt < tempskus1688.GetLength(0); hfyt++)
                {
                    if (tempskus1688[hfyt, 3] != "")
                    {
                        ll = tempskus1688[hfyt, 3];
                    }
                    else
                    {
                        if (tempskus1688[hfyt, 2] != "")
                        {
                            ll = tempskus1688[hfyt, 2];
                        }
                    }
                    if (mergestr == "")
                    {
                        mergestr = ll;
                    }
                    else
                    {
                        mergestr = mergestr + " , " + ll;
                    }
                }

                return mergestr;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Returns a JSON array of {chcolor, encolor} pairs in table order, or "" when the colour
        /// table is null.
        /// </summary>
        public string get_lazada_ysbb()
        {
            if (tempskus1688 != null)
            {
                JArray tempcolorarr = new JArray();

                for (int hfyt = 0; hfyt < tempskus1688.GetLength(0); hfyt++)
                {
                    JObject test_tempcor = new JObject();
                    tempcolorarr.Add(test_tempcor);
                    test_tempcor["chcolor"] = tempskus1688[hfyt, 2];

                    test_tempcor["encolor"] = tempskus1688[hfyt, 3];

                }

                return JsonConvert.SerializeObject(tempcolorarr);
            }
            else
            {
                return "";
            }

        }
        #region 获得翻译的颜色图片分量
        /// <summary>
        /// Lists, comma-separated, the local paths of colour entries that have an image URL but no
        /// English name or only "-". It returns "" when there are none or the colour table is null.
        /// </summary>
        public string get_faniimgs()
        {
            if (tempskus1688 != null)
            {
                ArrayList rsi = new ArrayList();
                for (int hfyt = 0; hfyt < tempskus1688.GetLength(0); hfyt++)
                {
                    if (tempskus1688[hfyt, 0].Trim().Length > 0 && (tempskus1688[hfyt, 3].Trim() == "" || tempskus1688[hfyt, 3].Trim() == "-"))
                    {
                        rsi.Add(tempskus1688[hfyt, 1]);
                    }
                }
                if (rsi.Count > 0)
                {
                    string jj1 = "";
                    for (int hfyt = 0; hfyt < rsi.Count; hfyt++)
                    {
                        jj1 = jj1 + rsi[hfyt] + ",";
                    }
                    return jj1.Trim(',');
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Returns "-2" for an empty id. Otherwise it delegates to get1688offer with the current
        /// MainWindow keys.
        /// </summary>
        public string get1688offerjson()
        {
            if (productId != "")
            {
                return get1688offer(productId, MainWindow.my1688id, MainWindow.my1688key);
            }
            else
            {
                return "-2";
            }
        }

        /// <summary>
        /// Calls the offer.get endpoint with a fixed field list and no access token. It returns the
        /// raw response text, or "-1" on any error.
        /// </summary>
        public static string get1688offer(string offerId, string appkey, string securitykey)
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("returnFields", "offerStatus,subject,priceRanges,productUnitWeight,gmtCreate,saledCount,imageList");
            paramDic.Add("offerId", offerId);
            string urlPath = "param2/" + "1" + "/cn.alibaba.open/offer.get/" + appkey;
            string buildsign = BulidAPISignUrl(urlPath, paramDic, securitykey);
            paramDic.Clear();
            // The commas of returnFields are percent-encoded in the URL, while the signature was
            // computed over the plain comma-separated value.
            string APIurl = "http://gw.open.1688.com:80/openapi/param2/1/cn.alibaba.open/offer.get/" + appkey + "?offerId=" + offerId + "&returnFields=offerStatus%2Csubject%2CpriceRanges%2CproductUnitWeight%2CgmtCreate%2CsaledCount%2CimageList&_aop_signature=" + buildsign;
            try
            {
                WebRequest myReq = WebRequest.Create(APIurl);
                myReq.Credentials = CredentialCache.DefaultCredentials;
                myReq.Timeout = 8000;
                WebResponse wr = myReq.GetResponse();
                return new StreamReader(wr.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }
            catch
            {
                return "-1";
            }
        }

        //生成接口签名
        private static string BulidAPISignUrl(string urlPath, Dictionary<string, string> paramDic, string securitykey)
        {
            byte[] signatureKey = Encoding.UTF8.GetBytes(securitykey);
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, string> kv in paramDic)
            {
                list.Add(kv.Key + kv.Value);
            }
            // Example: {productId=123, access_token=abc} gives "access_tokenabc" then
            // "productId123", so the signed text is urlPath + "access_tokenabc" + "productId123".
            list.Sort();
            string tmp = urlPath;
            foreach (string kvstr in list)
            {
                tmp = tmp + kvstr;
            }
            HMACSHA1 hmacsha1 = new HMACSHA1(signatureKey);
            hmacsha1.ComputeHash(Encoding.UTF8.GetBytes(tmp));
            byte[] hash = hmacsha1.Hash;
            // The 20-byte hash becomes a 40-character upper-case hex string.
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToUpper();
        }

    }
}
