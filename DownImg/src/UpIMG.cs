/*
 * Uploads a data row's local image files to a chosen image host and rewrites the row's image
 * fields with the returned http URLs, updating status text and saving to the database.
 * startOneDRupimg scans the comma list in "pnewimgsurl" and every "leftimages" array in the
 * "lazadaskuimages" JSON, counting URLs, existing local files and missing ones. asnycLazadaUpImgXX
 * then starts one background thread per distinct local file. Each thread uploads through
 * LazadaUpOneImgDo, which dispatches on imageSpaceTyple, and then, under lockObj, records the
 * path-to-URL mapping and calls LazadaReplaceToNetAdress. That method substitutes URLs into both
 * fields, recounts, saves, and restarts the pass while errors and retries remain. Static helpers
 * manage AliExpress credentials kept in jAeKeys and a local file.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DownImg
{

    /// <summary>
    /// One instance serves one DataRow, and its counters and collections are per-pass state that
    /// startOneDRupimg resets. Instance fields are shared by every upload thread the instance
    /// starts.
    /// </summary>
    class UpIMG
    {
        /// <summary>
        /// The row that is read and rewritten throughout. The columns touched are number,
        /// pidprefix, pnewimgsurl, lazadaskuimages, pstate, pupedimg, pimgurl and lazadacolors.
        /// </summary>
        DataRow cupDR;
        /// <summary>
        /// Position-indexed working copy of the "pnewimgsurl" entries, used by tongyongtuUp and
        /// upOneImgDo.
        /// </summary>
        string[] imgsPaths;
        /// <summary>
        /// Chooses the branch in LazadaUpOneImgDo and upOneImgDo. Any value other than the listed
        /// cases falls through to the AE upload.
        /// </summary>
        string imageSpaceTyple = "ALIYUN";              // 默认阿里云
        /// <summary>
        /// Computed once at construction (two-digit year and month, a slash, two-digit day), so an
        /// instance that lives past midnight keeps using the folder of the day it was created.
        /// </summary>
        string netimgdir = DateTime.Today.ToString("yyMM/dd");
        /// <summary>
        /// Prefix "SYC" plus the row number, embedded in generated object names for most hosts.
        /// </summary>
        string partNetName = "";
        string imgsPath="";
        /// <summary>
        /// Serialized into "lazadacolors" by fengzhoutuUp and tongyongtuUp.
        /// </summary>
        JArray jskuimginfo = new JArray();
        /// <summary>
        /// Status counters shown as [errors/uploaded/all]. Entries that are already http URLs count
        /// as uploaded, and missing or failed local files count as errors.
        /// </summary>
        int updimgcount = 0;
        int allimgcount = 0;
        int errowimgcount = 0;
        /// <summary>
        /// Serializes the completion block of the upload threads, so that dictionary updates,
        /// haveUpZoushou and LazadaReplaceToNetAdress run one at a time.
        /// </summary>
        object lockObj = new object();
        /// <summary>
        /// Distinct local files of the current pass. A thread's position in this list sets its
        /// start delay.
        /// </summary>
        List<string> originPathXX = new List<string>();
        /// <summary>
        /// Maps each successfully uploaded local path, as written in the row, to its URL.
        /// </summary>
        Dictionary<string, string> upImgPathDicXX = new Dictionary<string, string>();
        /// <summary>
        /// needUpZoushou holds the jobs expected and haveUpZoushou the jobs finished.
        /// LazadaReplaceToNetAdress treats haveUpZoushou &gt;= needUpZoushou as the pass being
        /// complete.
        /// </summary>
        int needUpZoushou = 0;
        int haveUpZoushou = 0;
        /// <summary>
        /// Decremented at the start of every pass. With a start value of 3 there are at most three
        /// passes: the first pass plus two automatic retries.
        /// </summary>
        int retryCount = 3;
        /// <summary>
        /// Set to true after every database save made by this instance.
        /// </summary>
        bool havesaved = false;

        /// <summary>
        /// The row must be non-null and must carry a "number" column, because it is read
        /// immediately. The host stays at the default "ALIYUN".
        /// </summary>
        public UpIMG(DataRow _cDR)
        {
            cupDR = _cDR;
            partNetName = "SYC" + cupDR["number"].ToString();
        }

        /// <summary>
        /// Same as the other constructor, but with an explicit host type: "LAZADA_SG", "ALIYUN",
        /// "ALIYUN_2", "AE" or "FLICKR". Any other value uploads through AE.
        /// </summary>
        public UpIMG(DataRow _cDR, string _imgSpaceTyple)
        {
            cupDR = _cDR;
            imageSpaceTyple = _imgSpaceTyple;
            partNetName = "SYC" + cupDR["number"].ToString();
        }

        /// <summary>
        /// Runs one upload pass for the row. It either finishes synchronously with a saved status,
        /// or hands the local files to background threads and returns at once. The row is saved
        /// later, from those threads.
        /// </summary>
        public void startOneDRupimg()
        {
            // The decrement comes before any early return, so every call, including retries
            // started by LazadaReplaceToNetAdress, uses up one attempt.
            retryCount--;
            int tid = System.Threading.Thread.CurrentThread.ManagedThreadId;
            if (cupDR == null) return;
            if (cupDR["lazadaskuimages"] == null) return;
            // Fresh collections and zeroed counters, so that a retry pass starts from a clean
            // state instead of adding to the previous pass's results.
            originPathXX = new List<string>();
            upImgPathDicXX = new Dictionary<string, string>();
            allimgcount = 0;
            updimgcount = 0;
            errowimgcount = 0;
            needUpZoushou = 0;
            haveUpZoushou = 0;
            // With no sku image JSON, both status columns show zeros and nothing is saved to the
            // database.
            if (cupDR["lazadaskuimages"].ToString().Trim() == "")
            {
                cupDR["pstate"] = string.Format("上传图片[{0}/{1}/{2}]", 0, 0, 0);
                cupDR["pupedimg"] = string.Format("[{0}/{1}]", 0, 0);
            }
            else
            {
                try
                {
                    List<string> originPath = new List<string>();
                    // A value of 8 characters or fewer is treated as having no main images.
                    if (cupDR["pnewimgsurl"].ToString().Length > 8)
                    {
                        string[] imgspath = cupDR["pnewimgsurl"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (imgspath.Length >= 1)
                        {
                            foreach (string ip in imgspath)
                            {
                                if (ip.Trim().Length > 0)
                                {
                                    allimgcount++;
                                    string carip = ip.Trim();
                                    if (carip.StartsWith("http"))
                                    {
                                        updimgcount++;
                                    }
                                    else
                                    {
                                        if (File.Exists(carip))
                                        {
                                            // Files are de-duplicated here, so a file listed
                                            // twice, or in both fields, is uploaded once but still
                                            // counted in allimgcount at each occurrence.
                                            if (!originPath.Contains(carip)) originPath.Add(carip);
                                        }
                                        else
                                        {
                                            errowimgcount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A value that is not a JSON array fails the cast and ends in the catch below.
                    JArray skuImgArray = (JArray)JsonConvert.DeserializeObject(cupDR["lazadaskuimages"].ToString());
                    foreach (JToken oskuimg in skuImgArray)
                    {
                        //HasValues属性可判断数组是否是空数组
                        if (oskuimg["leftimages"] != null && oskuimg["leftimages"].HasValues)
                        {
                            foreach (JToken onecsimg in (JArray)oskuimg["leftimages"])
                            {
                                // An element that cannot convert to string throws, which also ends
                                // in the catch.
                                string carip = (string)onecsimg;
                                allimgcount++;
                                string carstr = carip.Trim();
                                if (carstr.StartsWith("http"))
                                {
                                    updimgcount++;
                                }
                                else
                                {
                                    if (File.Exists(carstr))
                                    {
                                        if (!originPath.Contains(carstr)) originPath.Add(carstr);
                                    }
                                    else
                                    {
                                        errowimgcount++;
                                    }
                                }
                            }
                        }
                    }
                    // There are local files to upload, so the status shows "uploading" and no save
                    // happens here. Saving is left to LazadaReplaceToNetAdress as the threads
                    // report back.
                    if (originPath.Count > 0)
                    {
                        cupDR["pstate"] = string.Format("图片上传中[{0}/{1}/{2}]", errowimgcount, updimgcount, allimgcount);
                        cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
                        asnycLazadaUpImgXX(originPath);
                    }
                    else
                    {
                        // Nothing is left to upload. Errors here mean local files named in the row
                        // no longer exist, and only the two status columns are persisted.
                        if (errowimgcount > 0)
                            cupDR["pstate"] = string.Format("传图出错[{0}/{1}/{2}]有{0}张备选本地图片不存在了", errowimgcount, updimgcount, allimgcount);
                        else
                        { cupDR["pstate"] = string.Format("OK传图完毕[{0}/{1}/{2}]图片已全上传，无错误", errowimgcount, updimgcount, allimgcount); }
                        cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
                        DBoprations.SavePartRowToDBprolist(cupDR, new string[] { "pupedimg", "pstate" });
                        havesaved = true;
                    }
                }
                catch
                {
                    // Parse or access failure: the error count is shown as 0 and only the status
                    // columns are saved.
                    cupDR["pstate"] = string.Format("传图出错[{0}/{1}/{2}]图片上传出错，可再次上传", 0, updimgcount, allimgcount);
                    cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
                    DBoprations.SavePartRowToDBprolist(cupDR, new string[] { "pupedimg", "pstate" });
                    havesaved = true;
                }
            }
        }

        /// <summary>
        /// The parameter is object-typed and cast to a list of distinct, existing local paths.
        /// needUpZoushou is set before any thread starts, so no early completion check can see a
        /// finished pass.
        /// </summary>
        private void asnycLazadaUpImgXX(object _originPath)
        {
            originPathXX = (List<string>)_originPath;
            needUpZoushou = originPathXX.Count;
            haveUpZoushou = 0;
            foreach (string cimg in originPathXX)
            {
                // One thread per file, with no cap on how many run at once.
                Thread t = new Thread(delegate (object _oimgpath)
                {
                    string carpath = (string)_oimgpath;
                    // Staggers start times by position, so a file at index i waits i*300 ms. With
                    // four files, the uploads begin at 0, 300, 600 and 900 ms. IndexOf is reliable
                    // because the list holds no duplicates.
                    int cari = originPathXX.IndexOf(carpath);
                    if (cari > 0) Thread.Sleep(cari * 300);
                    string thisImgsPath = LazadaUpOneImgDo((string)_oimgpath);
                    // The upload helpers return a non-URL, usually the input path, on failure, so
                    // the file gets one more try after 4 seconds.
                    if (!thisImgsPath.Trim().StartsWith("http"))
                    {
                        Thread.Sleep(4000);
                        thisImgsPath = LazadaUpOneImgDo((string)_oimgpath);
                    }
                    lock (lockObj)
                    {
                    if (thisImgsPath.Trim().StartsWith("http"))
                    {
                        // Failures are not recorded, so the local path stays in the row and is
                        // counted as an error by LazadaReplaceToNetAdress.
                        if (upImgPathDicXX.ContainsKey(carpath))
                        {
                            upImgPathDicXX[carpath] = thisImgsPath;
                        }
                        else
                        {
                            upImgPathDicXX.Add(carpath, thisImgsPath);
                        }
                    }
                        // Counted for success and failure alike, so completion is detected even
                        // when some uploads fail.
                        haveUpZoushou++;
                        // Called after every thread with all mappings gathered so far. The row is
                        // rewritten and saved progressively, and earlier substitutions stay in
                        // place as URLs.
                        LazadaReplaceToNetAdress(upImgPathDicXX);
                    }   
                });
                // Background threads do not keep the process alive, so closing the application
                // abandons uploads that are still running.
                t.IsBackground = true;
                t.Start(cimg);
            }
            
        }

        /// <summary>
        /// Sequential variant: each path is uploaded in order, then LazadaReplaceToNetAdress is
        /// called once with all mappings. Counters are added to the values left by the scan in
        /// startOneDRupimg.
        /// </summary>
        private void asnycLazadaUpImg(object _originPath)
        {
            List<string> originPath = (List<string>)_originPath;
            Dictionary<string, string> pathDic = new Dictionary<string, string>();
            for (int i = 0; i < originPath.Count; i++)
            {
                if (File.Exists(originPath[i]))
                {
                    FileInfo fi = new FileInfo(originPath[i]);
                    string upPath = originPath[i];
                    // Files above 2465792 bytes are converted first, and the original path is kept
                    // if conversion throws. fi still describes the original file, so the next size
                    // check uses the original size.
                    if (fi.Length > 2465792)
                    {
                        try
                        {
                            upPath = ConvertImage.convertToZaitu(originPath[i]);
                        }
                        catch { }
                    }
                    // Files of 5120 bytes or less are counted as errors, and the local file is
                    // deleted. A failed delete is ignored.
                    if (fi.Length > 5120)
                    {
                        string thisImgsPath = LazadaUpOneImgDo(upPath);
                        if (thisImgsPath.Trim().StartsWith("http"))
                        {
                            updimgcount++;
                            // The key is the original path, not the converted one, so it matches
                            // the strings stored in the row.
                            if (pathDic.ContainsKey(originPath[i]))
                            {
                                pathDic[originPath[i]] = thisImgsPath;
                            }
                            else
                            {
                                pathDic.Add(originPath[i], thisImgsPath);
                            }
                        }
                        else
                        {
                            errowimgcount++;
                        }
                    }
                    else
                    {
                        errowimgcount++;
                        try
                        {
                            File.Delete(originPath[i]);
                        }
                        catch { }
                    }
                }
                else
                {
                    errowimgcount++;
                }
                // Progress is shown in the row after each file but not saved until the final
                // replacement.
                cupDR["pstate"] = string.Format("上传图片[{0}/{1}/{2}]", errowimgcount, updimgcount, allimgcount);
                cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
            }
            LazadaReplaceToNetAdress(pathDic);
        }

        /// <summary>
        /// Substitutes uploaded URLs into "pnewimgsurl" and the sku "leftimages" arrays, recounts
        /// from the updated fields, writes status and the first image URL, and saves. When all
        /// threads have finished and errors remain, it may start another pass.
        /// </summary>
        private void LazadaReplaceToNetAdress(Dictionary<string, string> _pathDic)
        {
            if (cupDR == null) return;
            if (_pathDic == null) return;
            // Skips only when there is nothing to substitute and threads are still pending. For
            // example, if the first thread fails with three still running, this returns. Once all
            // threads have finished, it runs even with an empty map, so the final status is
            // written.
            if (_pathDic.Count < 1 && haveUpZoushou < needUpZoushou) return;
            // The counters are rebuilt from the fields themselves, because earlier calls may
            // already have turned local paths into URLs.
            allimgcount = 0;
            updimgcount = 0;
            errowimgcount = 0;
            try
            {
                if (cupDR["pnewimgsurl"].ToString().Length > 8)
                {
                    string[] imgspath = cupDR["pnewimgsurl"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (imgspath.Length >= 1)
                    {
                        allimgcount += imgspath.Length;
                        for (int i = 0; i < imgspath.Length; i++)
                        {
                            // Lookup uses the trimmed entry, matching how startOneDRupimg recorded
                            // the paths.
                            if (_pathDic.ContainsKey(imgspath[i].ToString().Trim()))
                            {
                                imgspath[i] = _pathDic[imgspath[i].ToString().Trim()];
                            }
                            if (imgspath[i].ToString().Trim().StartsWith("http"))
                            {
                                updimgcount++;
                            }
                            else
                            {
                                errowimgcount++;
                            }
                        }
                    }
                    // Written back even when nothing matched. Empty entries dropped by the split
                    // are not restored.
                    cupDR["pnewimgsurl"] = string.Join(",", imgspath);
                }
                string netfristimgpath = "";
                // The sku array is parsed fresh from the row, edited in place, and serialized back
                // further down.
                JArray skuImgArray = (JArray)JsonConvert.DeserializeObject(cupDR["lazadaskuimages"].ToString());
                foreach (JToken oskuimg in skuImgArray)
                {
                    //HasValues属性可判断数组是否是空数组
                    try
                    {
                        if (oskuimg["leftimages"] != null && oskuimg["leftimages"].HasValues && ((JArray)oskuimg["leftimages"]).Count > 0)
                        {
                            JArray csarray = (JArray)oskuimg["leftimages"];
                            allimgcount += csarray.Count;
                            for (int i = 0; i < csarray.Count; i++)
                            {
                                if (_pathDic.ContainsKey(csarray[i].ToString().Trim()))
                                {
                                    csarray[i] = _pathDic[csarray[i].ToString().Trim()];
                                }
                                if (csarray[i].ToString().Trim().StartsWith("http"))
                                {
                                    updimgcount++;
                                }
                                else
                                {
                                    errowimgcount++;
                                }
                                // Takes element 0 of the first "leftimages" array whose first
                                // element is a URL. If the first sku's first image is still local
                                // but the second sku's first image uploaded, the second sku
                                // supplies it. A length under 5 means it is not yet found.
                                if (netfristimgpath.Length < 5 && csarray[0].ToString().Trim().StartsWith("http")) netfristimgpath = csarray[0].ToString();
                            }
                        }
                    }
                    catch
                    {
                        // A failure inside any sku ends the whole call. Only the two status
                        // columns are saved, and the later steps, including the retry, are
                        // skipped.
                        cupDR["pstate"] = string.Format("图片上传中出现未知错误C，重新选择图片后上传");
                        cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
                        DBoprations.SavePartRowToDBprolist(cupDR, new string[] { "pupedimg", "pstate" });
                        havesaved = true;
                        return;
                    }
                }
                // While threads are still pending, the entries not yet reached are still local and
                // count as errors. The in-progress status therefore shows 0 errors, and the error
                // text appears only once every thread has reported.
                if (errowimgcount > 0) {
                    if (haveUpZoushou >= needUpZoushou)
                    {
                        cupDR["pstate"] = string.Format("传图完毕有错[{0}/{1}/{2}]图片上传操作已完成，但有错误，有{0}张备选图上传失败，可重试上传", errowimgcount, updimgcount, allimgcount);
                    }
                    else
                    {
                        cupDR["pstate"] = string.Format("图片上传中[{0}/{1}/{2}]", 0, updimgcount, allimgcount);
                    }
                }
                else
                    cupDR["pstate"] = string.Format("OK传图完毕[{0}/{1}/{2}]图片已全上传，无错误", errowimgcount, updimgcount, allimgcount);
                cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
                // pimgurl changes only when some "leftimages" array starts with a URL.
                if(netfristimgpath.Length>5) cupDR["pimgurl"] = netfristimgpath;
                cupDR["lazadaskuimages"] = JsonConvert.SerializeObject(skuImgArray);
                // Saved on every call, so partial progress persists even if later threads fail.
                DBoprations.saveNewimgsurlToDBprolist(cupDR);
                havesaved = true;
                if (errowimgcount > 0)
                {
                    // A retry needs remaining errors, attempts left and a finished pass. The new
                    // pass rescans the row, so only entries that are still local are uploaded
                    // again. It runs on this worker thread inside the lock and returns once its
                    // threads are launched, and their completion blocks wait for the lock.
                    if (retryCount > 0)
                    {
                        if (haveUpZoushou >= needUpZoushou)
                        {
                            cupDR["pstate"] = "传图有错,重试中...";
                            startOneDRupimg();
                        }
                    }
                }
            }
            catch
            {
                // Any other failure saves only the two status columns.
                cupDR["pstate"] = string.Format("图片上传中出现未知错误，重新选择图片后上传");
                cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
                DBoprations.SavePartRowToDBprolist(cupDR, new string[] { "pupedimg", "pstate" });
                havesaved = true;
            }
        }


        /// <summary>
        /// Processes one JObject whose "Paths" array lists images. Kept URLs stay as they are,
        /// existing local files are uploaded one after another, and "Paths" is rebuilt in place on
        /// the passed object. needUpZoushou counts pending jobs here, so callers must set it first,
        /// and the row is saved when it reaches zero.
        /// </summary>
        private void fengzhoutuUp(object _fengzou)
        {
            JObject oOneskuimg = (JObject)_fengzou;
            if (oOneskuimg["Paths"].HasValues)
            {
                JArray csarray = (JArray)oOneskuimg["Paths"];
                if (csarray.Count > 0)
                {
                    List<string> onelistipath = new List<string>();
                    // Only URLs and existing files survive the filter. Missing files are dropped
                    // without being counted as errors.
                    for (int i = 0; i < csarray.Count; i++)
                    {
                        if (csarray[i].ToString().Trim().StartsWith("http"))
                        {
                            onelistipath.Add(csarray[i].ToString());
                        }
                        else if (File.Exists(csarray[i].ToString()))
                        {
                            onelistipath.Add(csarray[i].ToString());
                        }
                    }
                    allimgcount += onelistipath.Count;
                    if (onelistipath.Count > 0)
                    {
                        for (int i = 0; i < onelistipath.Count; i++)
                        {
                            if (onelistipath[i].Trim().StartsWith("http"))
                            {
                                updimgcount++;
                            }
                            else
                            {
                                if (File.Exists(onelistipath[i]))
                                {
                                    FileInfo fi = new FileInfo(onelistipath[i]);
                                    // The conversion threshold here is 1232896 bytes. fi keeps the
                                    // original size for the 5120-byte check below.
                                    if (fi.Length > 1232896)
                                    {
                                        try
                                        {
                                            onelistipath[i] = ConvertImage.convertToZaitu(onelistipath[i]);
                                        }
                                        catch { }
                                    }
                                    if (fi.Length > 5120)
                                    {
                                        // On failure the helper returns a non-URL, typically the
                                        // local path, which stays in the rebuilt array.
                                        onelistipath[i] = LazadaUpOneImgDo(onelistipath[i]);
                                        if (onelistipath[i].Trim().StartsWith("http"))
                                        {
                                            updimgcount++;
                                        }
                                        else
                                        {
                                            errowimgcount++;
                                        }
                                    }
                                    else
                                    {
                                        // The error is counted only if the delete succeeds, and
                                        // the entry keeps its local path.
                                        try
                                        {
                                            File.Delete(onelistipath[i]);
                                            errowimgcount++;
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    // The file vanished after filtering. The empty string marks
                                    // the entry for removal when the array is rebuilt.
                                    onelistipath[i] = "";
                                    errowimgcount++;
                                }
                            }
                            cupDR["pstate"] = string.Format("上传图片[{0}/{1}/{2}]", errowimgcount, updimgcount, allimgcount);
                            cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
                        }
                        // Rebuilt from the processed list, with empty entries left out and each
                        // value trimmed.
                        csarray.Clear();
                        for (int i = 0; i < onelistipath.Count; i++)
                        {
                            if (!string.IsNullOrEmpty((onelistipath[i].ToString().Trim())))csarray.Add(onelistipath[i].ToString().Trim());
                        }
                    }
                    else
                    {
                        csarray.Clear();
                    }
                }
                else
                { }
            }
            // Serialized after every job, whether or not "Paths" had values.
            cupDR["lazadacolors"] = JsonConvert.SerializeObject(jskuimginfo);
            // Saves exactly when the last pending job finishes, so needUpZoushou must equal the
            // number of jobs started.
            needUpZoushou--;
            if (needUpZoushou == 0)
            {
                DBoprations.saveNewimgsurlToDBprolist(cupDR);
                havesaved = true;
            }
        }


        /// <summary>
        /// Same flow as fengzhoutuUp, applied to the comma list in "pnewimgsurl". URLs and existing
        /// files are kept, local ones are uploaded in order, and the list is rejoined.
        /// </summary>
        private void tongyongtuUp()
        {
            imgsPath = cupDR["pnewimgsurl"].ToString();
            imgsPaths = imgsPath.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> listipath = new List<string>();
            for (int i = 0; i < imgsPaths.Length; i++)
            {
                if (imgsPaths[i].Trim().StartsWith("http"))
                {
                    listipath.Add(imgsPaths[i]);
                }
                else if (File.Exists(imgsPaths[i]))
                {
                    listipath.Add(imgsPaths[i]);
                }
            }
            allimgcount += listipath.Count;
            imgsPaths = listipath.ToArray();
            // With no valid entries the column is cleared, as the else branch below shows.
            if (listipath.Count > 0)
            {
                for (int i = 0; i < imgsPaths.Length; i++)
                {
                    if (imgsPaths[i].Trim().StartsWith("http"))
                    {
                        updimgcount++;
                    }
                    else
                    {
                        if (File.Exists(imgsPaths[i]))
                        {
                            FileInfo fi = new FileInfo(imgsPaths[i]);
                            if (fi.Length > 1232896)
                            {
                                try
                                {
                                    imgsPaths[i] = ConvertImage.convertToZaitu(imgsPaths[i]);
                                }
                                catch { }
                            }
                            if (fi.Length > 5120)
                            {
                                imgsPaths[i] = LazadaUpOneImgDo(imgsPaths[i]);
                                if (imgsPaths[i].Trim().StartsWith("http"))
                                {
                                    updimgcount++;
                                }
                                else
                                {
                                    errowimgcount++;
                                }
                            }
                            else
                            {
                                try
                                {
                                    File.Delete(imgsPaths[i]);
                                    errowimgcount++;
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            imgsPaths[i] = "";
                            errowimgcount++;
                        }
                    }

                    cupDR["pstate"] = string.Format("上传图片[{0}/{1}/{2}]", errowimgcount, updimgcount, allimgcount);
                    cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, allimgcount);
                }
                // Failed uploads keep their local path, while vanished files leave an empty slot
                // that produces consecutive commas.
                cupDR["pnewimgsurl"] = string.Join(",", imgsPaths);
            }
            else
            {
                cupDR["pnewimgsurl"] = "";
            }
            cupDR["lazadacolors"] = JsonConvert.SerializeObject(jskuimginfo);
            // Shares the needUpZoushou countdown with fengzhoutuUp, and only the call that reaches
            // zero saves.
            needUpZoushou--;
            if (needUpZoushou == 0)
            {
                DBoprations.saveNewimgsurlToDBprolist(cupDR);
                havesaved = true;
            }
        }


        /// <summary>
        /// Uploads one file and returns its URL, or a non-URL when it fails. The OSS, AE and Flickr
        /// helpers return the input path in that case, so callers test StartsWith("http"). The
        /// default name joins the hashed user name, partNetName, the current file time, a GUID and
        /// a random code.
        /// </summary>
        public string LazadaUpOneImgDo(string _filepath)
        {
            string upIng = MainWindow.lgUserNameMD5 + partNetName + DateTime.Now.ToFileTimeUtc().ToString() + System.Guid.NewGuid().ToString("N") + PublicFunctions.CreateRandomCode() + ".jpg";
            string thisImgPath = "";
            switch (imageSpaceTyple)
            {
                case "LAZADA_SG":
                    thisImgPath = upImgToLazada(_filepath, upIng);
                    break;
                case "ALIYUN":
                    // The object key is the date folder followed by the generated name.
                    thisImgPath = upImgToAliyun(_filepath, netimgdir + "/" + upIng, MainWindow.lgUserName);
                    break;
                // The generated name is replaced completely: folder (myOSSdir, or the date folder
                // when empty), then pidprefix plus number, then file time, a dash and a random
                // code. Prefix "A" with number "12" gives ".../A12/<filetime>-<code>.jpg".
                case "ALIYUN_2":
                    if (string.IsNullOrEmpty(MainWindow.myOSSdir))
                    {
                        upIng = netimgdir + "/" + cupDR["pidprefix"].ToString() + cupDR["number"].ToString() + "/" + DateTime.Now.ToFileTimeUtc().ToString() + "-" + PublicFunctions.CreateRandomCode() + ".jpg";
                    }
                    else
                    {
                        upIng = MainWindow.myOSSdir + "/" + cupDR["pidprefix"].ToString() + cupDR["number"].ToString() + "/" + DateTime.Now.ToFileTimeUtc().ToString() + "-" + PublicFunctions.CreateRandomCode() + ".jpg";
                    }
                    thisImgPath = upImgToAliyun_2(_filepath, upIng, MainWindow.lgUserName);
                    break;
                case "AE":
                    thisImgPath = upImgToAE(_filepath, upIng);
                    break;
                case "FLICKR":
                    // The generated name becomes the Flickr title, with no description or tags.
                    thisImgPath = upImgToFlickr(_filepath, upIng, null, null);
                    break;
                default:
                    thisImgPath = upImgToAE(_filepath, upIng);
                    break;
            }
            return thisImgPath;
        }
        /// <summary>
        /// Index-based variant: it uploads imgsPaths[_ind] and overwrites that slot with the
        /// result. imgsPaths must be filled first, and _ind must be a boxed int inside its bounds.
        /// </summary>
        public void upOneImgDo(object _ind)
        {
            int o_ind = (int)_ind;
            // The format "0#" pads the index to two digits after a literal X, so index 3 yields
            // "X03". A GUID keeps names unique.
            string upIng = MainWindow.lgUserNameMD5 + partNetName + o_ind.ToString("X0#") + System.Guid.NewGuid().ToString("N") + PublicFunctions.CreateRandomCode() + ".jpg";
            switch (imageSpaceTyple)
            {
                case "LAZADA_SG":
                    imgsPaths[o_ind] = upImgToLazada(imgsPaths[o_ind], upIng);
                    break;
                case "ALIYUN"://阿里云
                    imgsPaths[o_ind] = upImgToAliyun(imgsPaths[o_ind], netimgdir + "/" + upIng, MainWindow.lgUserName);
                    break;
                case "ALIYUN_2"://阿里云
                    if (string.IsNullOrEmpty(MainWindow.myOSSdir))
                    {
                        // The index is padded to two digits, so index 3 gives "03". A random code
                        // separates repeated uploads of the same index.
                        upIng = netimgdir + "/" + cupDR["pidprefix"].ToString() + cupDR["number"].ToString() + "/" + o_ind.ToString("0#") + "-" + PublicFunctions.CreateRandomCode() + ".jpg";
                    }
                    else
                    {
                        upIng = MainWindow.myOSSdir + "/" + cupDR["pidprefix"].ToString() + cupDR["number"].ToString() + "/" + o_ind.ToString("0#") + "-" + PublicFunctions.CreateRandomCode() + ".jpg";
                    }
                    imgsPaths[o_ind] = upImgToAliyun_2(imgsPaths[o_ind], upIng, MainWindow.lgUserName);
                    break;
                case "AE":
                    imgsPaths[o_ind] = upImgToAE(imgsPaths[o_ind], upIng);
                    break;
                case "FLICKR":
                    imgsPaths[o_ind] = upImgToFlickr(imgsPaths[o_ind], upIng, null, null);
                    break;
                default:
                    imgsPaths[o_ind] = upImgToAE(imgsPaths[o_ind], upIng);
                    break;
            }
            // An error is counted only when the result is not a URL and still names an existing
            // file. Every other result counts as uploaded.
            if (!imgsPaths[o_ind].StartsWith("http") && File.Exists(imgsPaths[o_ind]))
            {
                errowimgcount++;
            }
            else { updimgcount++; }
            // Exceptions from writing the status columns are swallowed, so a row write failure
            // does not fail the upload.
            try
            {
                cupDR["pstate"] = string.Format("上传图片[{0}/{1}/{2}]", errowimgcount, updimgcount, imgsPaths.Length);
                cupDR["pupedimg"] = string.Format("[{0}/{1}]", updimgcount, imgsPaths.Length);
            }
            catch { }
        }

        public static string upImgToLazada(string _imgPath, string _imgNetName)
        {
            // The generated name is not used. The result is whatever LazadaShangchuantu returns
            // for the path.
            return LazadaAPI.LazadaShangchuantu(_imgPath);
        }

        /// <summary>
        /// Uploads to the user's own OSS bucket, using the endpoint, key and secret held in
        /// MainWindow. It tags the object with the user name and returns an http URL of the form
        /// bucket.endpoint/key. Any exception returns the input path.
        /// </summary>
        public static string upImgToAliyun_2(string _imgPath, string _imgNetName, string _uname)
        {
            var client = new Aliyun.OSS.OssClient("https://" + MainWindow.myOSSendpoint, MainWindow.myOSSkey, MainWindow.myOSSpwd);
            try
            {
                // FileMode.Open throws when the file is missing, and the catch turns that into the
                // input path.
                using (var fs = File.Open(_imgPath, FileMode.Open))
                {
                    var meta = new Aliyun.OSS.ObjectMetadata();
                    meta.ContentLength = fs.Length;
                    meta.ContentType = "image/jpeg";
                    meta.UserMetadata.Add("uname", _uname);
                    client.PutObject(MainWindow.myOSSbucketName, _imgNetName, fs, meta);
                }
                return "http://" + MainWindow.myOSSbucketName + "." + MainWindow.myOSSendpoint + "/" + _imgNetName;
            }
            catch
            {
                return _imgPath;
            }
        }

        /// <summary>
        /// Uploads to the application's shared bucket, with credentials read from
        /// MainWindow.someKeys. Building the client is inside the try, so missing keys also return
        /// the input path.
        /// </summary>
        public static string upImgToAliyun(string _imgPath, string _imgNetName, string _uname)
        {
            try
            {
                var client = new Aliyun.OSS.OssClient("https://" + MainWindow.endpoint, MainWindow.someKeys["OSSkey"].ToString(), MainWindow.someKeys["OSSsecret"].ToString());
                using (var fs = File.Open(_imgPath, FileMode.Open))
                {
                    var metadata = new Aliyun.OSS.ObjectMetadata();
                    metadata.ContentLength = fs.Length;
                    metadata.ContentType = "image/jpeg";
                    metadata.UserMetadata.Add("uname", _uname);
                    client.PutObject(MainWindow.bucketName, _imgNetName, fs, metadata);
                }
                return "http://" + MainWindow.bucketName + "." + MainWindow.endpoint + "/" + _imgNetName;
            }
            catch
            {
                return _imgPath;
            }
        }

        /// <summary>
        /// Validates AliExpress credentials, loading them from sysdata\aeauth.act when none are
        /// passed. All six fields must be non-empty before checkAlbumID runs. Every failure returns
        /// null.
        /// </summary>
        public static JObject isAeKeysAvailable(JObject _jAeKeys)
        {
            try
            {
                if (_jAeKeys == null)
                {
                    // OpenOrCreate creates an empty file when none exists. Its empty content
                    // deserializes to null, indexing then throws, and the method returns null.
                    FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\aeauth.act", FileMode.OpenOrCreate);
                    StreamReader m_streamReader = new StreamReader(fs, Encoding.Default);
                    string strAE = m_streamReader.ReadToEnd().Trim();
                    m_streamReader.Close(); fs.Close();
                    _jAeKeys = (JObject)JsonConvert.DeserializeObject(strAE);
                }
                if (_jAeKeys["albumid"].ToString().Length > 0 && _jAeKeys["appkey"].ToString().Length > 0 && _jAeKeys["appseceret"].ToString().Length > 0 && _jAeKeys["redirecturi"].ToString().Length > 0 && _jAeKeys["accesstoken"].ToString().Length > 0 && _jAeKeys["refreshtoken"].ToString().Length > 0)
                {
                    return checkAlbumID(_jAeKeys);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Posts a timestamp and its encrypted form to the server's "GiveWaitTime" endpoint. If the
        /// reply code is "GetSucceed", the decrypted message replaces the static jAeKeys. Every
        /// failure is swallowed and leaves jAeKeys unchanged.
        /// </summary>
        public static void getWaitTime()
        {
            try
            {
                JObject jo = new JObject();
                // The 'r' format gives the RFC1123 pattern, and a fixed suffix is appended before
                // the timestamp is encrypted.
                string dt = DateTime.Now.GetDateTimeFormats('r')[0].ToString()+"ASCD009";
                string Encrypt = XXTEA2.Encrypt(dt, "XXTEA_KEY_PLACEHOLDER");
                // The JSON is built by concatenation with single-quoted values, which
                // Json.NET-style parsers accept.
                string jsonstr = "{'arg1':'" + dt + "','arg2':'" + Encrypt + "','arg3':'EncrytDataContent'}";
                byte[] bs = Encoding.UTF8.GetBytes(jsonstr);
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(MainWindow.serverUrl + "GiveWaitTime");
                request.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.ContentType = "application/json; charset=utf-8";
                request.Timeout = 6000;
                request.Method = "POST";
                request.KeepAlive = true;
                request.ContentLength = bs.Length;
                Stream stream = request.GetRequestStream();
                stream.Write(bs, 0, bs.Length);
                stream.Close();

                WebResponse response = request.GetResponse();
                Stream stream2 = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream2, Encoding.UTF8);
                String responseString = reader.ReadToEnd();
                reader.Close();
                stream2.Close();
                response.Close();

                // The "d" property holds a JSON string, so it is parsed a second time to reach
                // rcode and msg.
                string resttestresult = ((JObject)JsonConvert.DeserializeObject(responseString))["d"].ToString();
                JObject jreslt = (JObject)JsonConvert.DeserializeObject(resttestresult);
                string rcode = jreslt["rcode"].ToString();
                string rmsg = jreslt["msg"].ToString();
                if (rcode == "GetSucceed")
                {
                    jAeKeys = (JObject)JsonConvert.DeserializeObject(XXTEA2.Decrypt(rmsg, ""));
                }
                else { }
            }
            catch { }
        }


        /// <summary>
        /// Uses the static jAeKeys. If any of the four TB or AlbumIDB fields is absent, it returns
        /// the input path, which callers count as a failure. The fields are renamed to the keys the
        /// three-argument overload reads.
        /// </summary>
        public static string upImgToAE(string _imgPath, string _imgNetName)
        {
            if (!(jAeKeys != null && jAeKeys["TBappkey"] != null && jAeKeys["TBappsecret"] != null && jAeKeys["TBaccessToken"] != null && jAeKeys["AlbumIDB"]!=null))return _imgPath;
            JObject jappKeys = new JObject();
            jappKeys["appkey"] = jAeKeys["TBappkey"];
            jappKeys["accesstoken"] = jAeKeys["TBaccessToken"];
            jappKeys["albumid"] = jAeKeys["AlbumIDB"];
            return upImgToAE(_imgPath, _imgNetName, jappKeys);
        }

        /// <summary>
        /// Reads the whole file into memory, signs the API path and parameters with
        /// SomeAuthorize.sign, and POSTs the raw bytes as an octet stream with a 20-second timeout.
        /// It returns "photobankUrl" from the JSON reply, or the input path on any failure.
        /// </summary>
        public static string upImgToAE(string _imgPath, string _imgNetName, JObject _Keys)
        {
            try
            {
                string appKey = _Keys["appkey"].ToString();
                string accessToken = _Keys["accesstoken"].ToString();
                string albumid = _Keys["albumid"].ToString();
                string imgPath = _imgPath;
                // An empty path or a missing file is returned unchanged, without a request being
                // made.
                if (imgPath == "") return imgPath;
                if (!File.Exists(imgPath)) return imgPath;
                string imgNetName = _imgNetName;
                FileStream fs = new FileStream(imgPath, FileMode.Open, FileAccess.Read);
                //二进制数据长度
                int postBytesLen = (int)fs.Length;
                //二进制数据属性
                byte[] postMessageBody = new byte[postBytesLen];
                //读取二进制数据
                fs.Read(postMessageBody, 0, postBytesLen);
                fs.Close();
                //定义signature里面必需参数的默认数值
                System.Collections.Generic.Dictionary<string, string> systemPara = new System.Collections.Generic.Dictionary<string, string>();
                systemPara.Add("groupId", albumid);
                systemPara.Add("fileName", imgNetName);
                systemPara.Add("access_token", accessToken);
                string apiPath = "param2/1/aliexpress.open/api.uploadImage/" + appKey;
                string signature = SomeAuthorize.sign(apiPath, systemPara);
                // The three signed parameters are repeated in the query string, followed by the
                // signature.
                string apiUrl = "https://gw.api.alibaba.com/openapi/" + apiPath + "?fileName=" + imgNetName + "&groupId=" + albumid + "&access_token=" + accessToken + "&_aop_signature=" + signature;

                string userAgent = "Mozilla/5.0 (Windows NT 5.1; rv:36.0) Gecko/20100101 Firefox/36.0";
                HttpWebRequest webrequest = null;
                webrequest = WebRequest.Create(apiUrl) as HttpWebRequest;
                webrequest.Method = "POST";
                webrequest.ContentType = "application/octet-stream";

                webrequest.ContentLength = postMessageBody.Length;
                webrequest.UserAgent = userAgent;
                webrequest.Timeout = 20000;
                webrequest.Accept = "*/*";
                using (Stream requestStream = webrequest.GetRequestStream())
                {
                    requestStream.Write(postMessageBody, 0, postMessageBody.Length);
                }
                HttpWebResponse httpWebResponse = (HttpWebResponse)webrequest.GetResponse();
                StreamReader streamReader = null;
                streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.Default);
                string responseContent = streamReader.ReadToEnd().ToString();
                streamReader.Dispose();
                streamReader = null;
                postMessageBody = null;
                // A reply without "photobankUrl" throws here, and the catch returns the input
                // path.
                return ((JObject)JsonConvert.DeserializeObject(responseContent))["photobankUrl"].ToString();
            }
            catch
            {
                return _imgPath;
            }
        }

        /// <summary>
        /// Fetches the album list. On failure it refreshes the access token, persists the keys and
        /// retries once, returning null if that also fails. When a list comes back but lacks the
        /// stored album id, albumid becomes "-1". A null list, meaning no groups, leaves albumid as
        /// it was.
        /// </summary>
        public static JObject checkAlbumID(JObject _jAeKeys)
        {
            Dictionary<string, string> albumlist = new Dictionary<string, string>();
            try
            {
                albumlist = AEgetAlbumList(_jAeKeys);
            }
            catch
            {
                try
                {
                    SomeAuthorize sa = new SomeAuthorize();
                    JObject jReStoken = sa.AEgetReToken(_jAeKeys);
                    _jAeKeys["accesstoken"] = jReStoken["access_token"];
                    saveAppKeys(_jAeKeys);
                    albumlist = AEgetAlbumList(_jAeKeys);
                }
                catch
                {
                    return null;
                }
            }
            if (albumlist != null)
            {
                if (!albumlist.Keys.Contains(_jAeKeys["albumid"].ToString()))
                {
                    _jAeKeys["albumid"] = "-1";
                }
            }
            return _jAeKeys;
        }

        /// <summary>
        /// Convenience overload over the static jAeKeys. It returns null when TB fields are missing
        /// or the request throws.
        /// </summary>
        public static Dictionary<string, string> AEgetAlbumList()
        {
            if (!(jAeKeys != null && jAeKeys["TBappkey"] != null && jAeKeys["TBappsecret"] != null && jAeKeys["TBaccessToken"] != null)) return null;
            JObject jappKeys = new JObject();
            jappKeys["appkey"] = jAeKeys["TBappkey"];
            jappKeys["accesstoken"] = jAeKeys["TBaccessToken"];
            try
            {
                return AEgetAlbumList(jappKeys);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// GETs the listGroup API and maps each groupId to its groupName. An empty group list gives
        /// null. Exceptions, such as a duplicate groupId or a reply without the list, are rethrown
        /// to the caller.
        /// </summary>
        public static Dictionary<string, string> AEgetAlbumList(JObject _jAeKeys)
        {
            string appKey = _jAeKeys["appkey"].ToString();
            string accessToken = _jAeKeys["accesstoken"].ToString();
            //定义signature里面必需参数的默认数值
            Dictionary<string, string> systemPara = new Dictionary<string, string>();
            systemPara.Add("access_token", accessToken);

            string apiPath = "param2/1/aliexpress.open/api.listGroup/" + appKey;
            string signature = SomeAuthorize.sign(apiPath, systemPara);
            string apiUrl = "https://gw.api.alibaba.com/openapi/" + apiPath + "?access_token=" + accessToken + "&_aop_signature=" + signature;
            string userAgent = "Mozilla/5.0 (Windows NT 5.1; rv:36.0) Gecko/20100101 Firefox/36.0";
            HttpWebRequest webrequest = null;
            webrequest = WebRequest.Create(apiUrl) as HttpWebRequest;
            webrequest.Method = "GET";
            webrequest.ContentType = "application/x-www-form-urlencoded";
            webrequest.UserAgent = userAgent;
            webrequest.Timeout = 20000;
            webrequest.Accept = "*/*";
            try
            {
                HttpWebResponse httpWebResponse = (HttpWebResponse)webrequest.GetResponse();
                StreamReader streamReader = null;
                streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.Default);
                string responseContent = streamReader.ReadToEnd().ToString();
                JObject jalbumlist = (JObject)JsonConvert.DeserializeObject(responseContent);
                Dictionary<string, string> albumlist = new Dictionary<string, string>();
                if (jalbumlist["photoBankImageGroupList"].Count()>0)
                {
                    for (int i = 0; i < jalbumlist["photoBankImageGroupList"].Count(); i++)
                    {
                        albumlist.Add(jalbumlist["photoBankImageGroupList"][i]["groupId"].ToString(), jalbumlist["photoBankImageGroupList"][i]["groupName"].ToString());
                    }
                }
                else
                {
                    return null;
                }
                return albumlist;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Posts an encrypted timestamp to "RefreshAccessToken" and returns the reply's msg exactly
        /// as received. Any failure returns the literal "Errow3".
        /// </summary>
        public static string refreshAcToken()
        {
            try
            {
                string dt = DateTime.Now.GetDateTimeFormats('r')[0].ToString() + "CUTIMG";
                string Encrypt = XXTEA2.Encrypt(dt, "XXTEA_KEY_PLACEHOLDER");
                string typ = "EncrytDataContent";
                string jsonstr = "{'arg1':'" + dt + "','arg2':'" + Encrypt + "','arg3':'" + typ + "'}";
                byte[] bs = Encoding.UTF8.GetBytes(jsonstr);
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(MainWindow.serverUrl + "RefreshAccessToken");
                request.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.ContentType = "application/json; charset=utf-8";
                // The timeout is longer than the 6 seconds used by getWaitTime.
                request.Timeout = 30000;
                request.Method = "POST";
                request.KeepAlive = true;
                Stream stream = request.GetRequestStream();
                stream.Write(bs, 0, bs.Length);
                stream.Close();

                WebResponse response = request.GetResponse();
                Stream stream2 = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream2, Encoding.UTF8);
                String responseString = reader.ReadToEnd();
                reader.Close();
                stream2.Close();
                response.Close();

                string resttestresult = ((JObject)JsonConvert.DeserializeObject(responseString))["d"].ToString();
                JObject jreslt = (JObject)JsonConvert.DeserializeObject(resttestresult);
                string rcode = jreslt["rcode"].ToString();
                string rmsg = jreslt["msg"].ToString();
                
                return rmsg;
            }
            catch
            {
                return "Errow3";
            }
        }

        /// <summary>
        /// Overwrites sysdata\aeauth.act with the keys as JSON, creating the file if absent.
        /// Exceptions propagate, for example when the sysdata folder does not exist.
        /// </summary>
        public static void saveAppKeys(JObject _jappKeys)
        {
            FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\aeauth.act", FileMode.OpenOrCreate);
            StreamWriter m_streamWriter = new StreamWriter(fs, Encoding.Default);
            // Truncating first ensures that shorter JSON leaves no trailing bytes from the
            // previous content.
            fs.Seek(0, SeekOrigin.Begin);
            fs.SetLength(0); //清空txt文件
            string strsave = JsonConvert.SerializeObject(_jappKeys);
            m_streamWriter.Write(strsave);
            m_streamWriter.Close(); fs.Close();
        }


        //flick上传
        public static string upImgToFlickr(string filePath, string title, string description, string tags)
        {
            // Makes up to four upload attempts, each retry triggered by a null result. It then
            // reads the photo id, tries up to four info lookups, and builds a static URL with the
            // "_h" size suffix. Failures return filePath, but LoadXml sits outside the try blocks,
            // so malformed XML propagates as an exception.
            FlickrAuth fa = new FlickrAuth();
            string uploadres = fa.UploadPicture(filePath, title, description, tags, true, false, false);
            if (uploadres == null) uploadres = fa.UploadPicture(filePath, title, description, tags, true, false, false);
            if (uploadres == null) uploadres = fa.UploadPicture(filePath, title, description, tags, true, false, false);
            if (uploadres == null) uploadres = fa.UploadPicture(filePath, title, description, tags, true, false, false);
            if (uploadres == null)
            {
                return filePath;
            }
            System.Xml.XmlDocument xmlDOM = new System.Xml.XmlDocument();
            xmlDOM.LoadXml(uploadres);

            string photoid = "";
            try
            {
                photoid = xmlDOM.SelectSingleNode("/rsp/photoid/text()").Value;
            }
            catch
            {
                return filePath;
            }

            string photoinfo = fa.GetPhotoInfo(photoid); // 获取图片信息。// 
            if (photoinfo == null) photoinfo = fa.GetPhotoInfo(photoid); // 获取图片信息。// 
            if (photoinfo == null) photoinfo = fa.GetPhotoInfo(photoid); // 获取图片信息。// 
            if (photoinfo == null) photoinfo = fa.GetPhotoInfo(photoid); // 获取图片信息。// 
            if (photoinfo == null)
            {
                return filePath;
            }
            System.Xml.XmlDocument pdom = new System.Xml.XmlDocument();
            pdom.LoadXml(photoinfo);
            try
            {
                string pid = pdom.SelectSingleNode("/rsp/photo").Attributes["id"].Value;
                string pfarm = pdom.SelectSingleNode("/rsp/photo").Attributes["farm"].Value;
                string pserver = pdom.SelectSingleNode("/rsp/photo").Attributes["server"].Value;
                string psecret = pdom.SelectSingleNode("/rsp/photo").Attributes["secret"].Value;
                string netFilepath = string.Format("http://farm{0}.staticflickr.com/{1}/{2}_{3}_h.jpg", pfarm, pserver, pid, psecret);
                return netFilepath;
            }
            catch
            {
                return filePath;
            }
        }

        /// <summary>
        /// A static field shared by all instances and threads. It starts as an empty object, so the
        /// two-argument upImgToAE returns the input path until getWaitTime fills it.
        /// </summary>
        public static JObject jAeKeys = new JObject();
    }
}
